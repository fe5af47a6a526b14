/*
 * Turns a drag on a monster's collider into a move. A press over it records the start point, and
 * leaving the collider while held compares the drag's main axis with the monster's sens. A match
 * calls colorClicked for its color. The monster comes from this object's Monster3D or its
 * parent's.
 */
using UnityEngine;

public class MonsterClick : MonoBehaviour {

	Vector3 startPos;
	Vector3 endPos;
	bool isClicked;
	Monster m;
	Level3D lvl;
	void Start () {
		if(GetComponent<Monster3D>())
		{
			m = GetComponent<Monster3D>().monster;
		}
		else
		{
			m = transform.parent.gameObject.GetComponent<Monster3D>().monster;
		}

		if(m.lvl.GetComponent<Level3D>())
		{
			lvl = m.lvl.GetComponent<Level3D>();
		}
	}
	
	void Update () {
		if(isClicked)
		if(Input.GetMouseButtonUp(0))
		{
			isClicked = false;
		}
	}

	void OnMouseOver()
	{
		if(Input.GetMouseButtonDown(0))
		{
			// Presses count only without a Level3D, or in top view with the game panel shown and
			// the target panel hidden.
			if(lvl == null || (lvl != null && lvl.isTopView && lvl.inGame.activeSelf && !lvl.onTarget.activeSelf))
			{
				isClicked = true;
				startPos = Input.mousePosition;
			}
		}
	}
	
	void OnMouseExit()
	{
			if(isClicked)
			{
				if(lvl == null || !lvl.isPlayingSolution || (lvl.isPlayingSolution && lvl.highlights[m.color].activeSelf))
				{
					endPos = Input.mousePosition;
					// The drag's longer axis decides; equal x and y distances do nothing. Screen y
					// grows upward, so an upward drag must match Sens.Top.
					float x = Vector2.Distance(new Vector2(startPos.x, 0), new Vector2(endPos.x, 0));
					float y = Vector2.Distance(new Vector2(0, startPos.y), new Vector2(0, endPos.y));
					
					Vector2 res = endPos - startPos;
					if(x> y)
					{
						if(res.x > 0 && m.sens == Sens.Right)
						{
							m.lvl.colorClicked(m.color);
							// During solution playback only the highlighted color reaches here; a
							// valid drag advances the solution step and refreshes the hint.
							if(lvl != null && lvl.isPlayingSolution && lvl.highlights[m.color].activeSelf)
	                        {
	                            lvl.currentMoveInSolution+=1;
	                            lvl.BtnHint();
	                        }
						}
						else if(res.x < 0 && m.sens == Sens.Left)
						{
							m.lvl.colorClicked(m.color);
							if(lvl != null && lvl.isPlayingSolution && lvl.highlights[m.color].activeSelf)
	                        {
	                            lvl.currentMoveInSolution+=1;
	                            lvl.BtnHint();
	                        }
						}
					}
					else if(y > x)
					{
						if(res.y > 0 && m.sens == Sens.Top)
						{
							m.lvl.colorClicked(m.color);
							if(lvl != null && lvl.isPlayingSolution && lvl.highlights[m.color].activeSelf)
	                        {
	                            lvl.currentMoveInSolution+=1;
	                            lvl.BtnHint();
	                        }
						}
						else if(res.y < 0 && m.sens == Sens.Bottom)
						{
							m.lvl.colorClicked(m.color);
							if(lvl != null && lvl.isPlayingSolution && lvl.highlights[m.color].activeSelf)
	                        {
	                            lvl.currentMoveInSolution+=1;
	                            lvl.BtnHint();
	                        }
						}
					}
				}
				isClicked = false;
			}
	}
}
