/*
 * Keeps a UI element on its Monster's cell: each onChange reparents it to that cell's root, except
 * during play-time generation, and turns it to the monster's sens.
 */
using UnityEngine;

public class Monster2D : MonoBehaviour {

	Monster m;
	public Monster monster{get{return m;}set{ if(m!=null){m.onChange-= monsterChanged;} m=value; m.onChange+=monsterChanged;}}
	void monsterChanged(int moveKey){
		if(Application.isPlaying && !LevelGenerator.GLOBALGENERATION){
			r.transform.SetParent(m.lvl.roots[m.x,m.y].transform);
			r.anchoredPosition = Vector2.zero;
		}
		m.lvl.tourne(transform , m.sens);
	}

	RectTransform r_;
	RectTransform r{get{if(r_==null)r_=GetComponent<RectTransform>();return r_;}}

	void Update () {
		
	}
}
