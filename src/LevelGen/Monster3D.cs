/*
 * Animates the 3D view of a Monster. Each onChange appends a MonsterMove to a queue whose entry 0
 * is where the view stands. Update slides toward entry 1, or for steps longer than one cell
 * shrinks to zero, snaps and grows back, then pops entry 0. The static list all lets an instance
 * wait for others holding earlier moveKeys. Along the way it sets the level's isMoving and
 * isPlayingUndo flags and plays target sounds and animations. With animations off, positions snap
 * at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One queued step: world target, facing and the moveKey that caused it.
/// </summary>
[Serializable]
public class MonsterMove
{
	public Vector3 monsterPos;
	public Sens sens;

	public int moveKey;
}

public class Monster3D : MonoBehaviour {

	Monster m;
	public bool isMoving;
	public List<MonsterMove> monsterMove;
	/// <summary>
	/// Length in cells of the pending step, 0 when none; baseDistance is the gap between two
	/// adjacent cell roots.
	/// </summary>
	float moveDistance = 0;
	float baseDistance;
	/// <summary>
	/// Every enabled instance, so HaveToWait can inspect the others' queues.
	/// </summary>
	static List<Monster3D> all;
	public Monster monster{get{return m;}set{ if(m!=null){m.onChange-= monsterChanged;} m=value; m.onChange+=monsterChanged;}}
	void OnEnable()
	{
		if(all==null)all=new List<Monster3D>();
		all.Add(this);
	}

	void OnDisable()
	{
		all.Remove(this);
	}

	void Start()
	{
		// Seeds the queue with the current position, so entry 0 is where the view stands and entry
		// 1 the next target.
		baseDistance = Vector3.Distance(m.lvl.roots[0,0].transform.position, m.lvl.roots[1,0].transform.position);
		monsterMove = new List<MonsterMove>();
		MonsterMove defaultMove = new MonsterMove();
		defaultMove.monsterPos = m.lvl.roots[m.x,m.y].transform.position;
		defaultMove.sens = m.sens;
		monsterMove.Add(defaultMove);
	}

	void monsterChanged(int moveKey) {
		SoundEventManager.I.Play(Sounds.Instance.sfx_rockMove);
		m.lvl.isMoving = true;
		if(Prefs.Instance.pref_useAnimations.val)
		{
			haveToRescale = true;
			isOnNextPos = false;
			isMoving = true;
			r.transform.SetParent(m.lvl.roots[m.x,m.y].transform);
			MonsterMove mm = new MonsterMove();
			mm.monsterPos = m.lvl.roots[m.x,m.y].transform.position;
			mm.sens = m.sens;
			mm.moveKey=moveKey;
			monsterMove.Add(mm);
			// Set here only when no step was pending; otherwise Update computes it on popping. A
			// step across 3 cell widths gives 3, which Update treats as a jump.
			if(moveDistance == 0)
				moveDistance = Vector3.Distance(monsterMove[0].monsterPos, monsterMove[1].monsterPos)/baseDistance;
		}
		else
		{
			isOnNextPos = false;
			isMoving = true;
			r.transform.SetParent(m.lvl.roots[m.x,m.y].transform);
			r.localPosition = Vector2.zero;
			m.lvl.tourne(transform , m.sens);
		}
	}
	
	Transform r_;
	Transform r{get{if(r_==null)r_=transform;return r_;}}

	public bool haveToRescale = false;

	public bool isOnTarget;
	public bool isOnNextPos = true;

	/// <summary>
	/// True while any instance has a pending step with a smaller moveKey, so steps play in key
	/// order across monsters.
	/// </summary>
	bool HaveToWait(int i)
	{
		foreach(var m in all)
		{
			if(m.monsterMove!=null && m.monsterMove.Count >=2 && m.monsterMove[1].moveKey < i)
				return true;
		}
		return false;
	}

	void Update () {

		if(m.lvl.level[m.x,m.y].fg != FG.target || m.lvl.level[m.x,m.y].color != m.color)
			isOnTarget =false;
		else if(m.lvl.level[m.x,m.y].fg == FG.target && m.lvl.level[m.x,m.y].color == m.color)
		{
			// Without animations, arrival plays the target sound if idle or past 0.5 s; the color
			// sound plays only if all other monsters of this color are also on matching targets.
			if(!Prefs.Instance.pref_useAnimations.val)
			{
				if(isMoving)
				{
					if(!SoundEventManager.I.findcfg(Sounds.Instance.rockInTarget).isPlaying || (SoundEventManager.I.findcfg(Sounds.Instance.rockInTarget).isPlaying && SoundEventManager.I.findcfg(Sounds.Instance.rockInTarget).playedTime > 0.5f))
					{
						SoundEventManager.I.PlayMulti(Sounds.Instance.rockInTarget);
					}
					
					bool canVib=true;
					if(m.lvl.monsters[m.color].Count >1)
					{
						for(int i = 0; i < m.lvl.monsters[m.color].Count; i++)
						{
						  if(m.lvl.monsters[m.color][i] != m)
						  {
						  	Monster mons = m.lvl.monsters[m.color][i];
							if(m.lvl.level[mons.x,mons.y].fg != FG.target || 
							   m.lvl.level[mons.x,mons.y].color != m.color)
							   canVib = false;
						  }
						}
					}
					if(canVib)
					{
						if(!SoundEventManager.I.findcfg(Sounds.Instance.sfx_rockInTarget[m.color]).isPlaying || (SoundEventManager.I.findcfg(Sounds.Instance.sfx_rockInTarget[m.color]).isPlaying && SoundEventManager.I.findcfg(Sounds.Instance.sfx_rockInTarget[m.color]).playedTime > 0.5f))
						{
							SoundEventManager.I.PlayMulti(Sounds.Instance.sfx_rockInTarget[m.color]);
						}
					}
				}
			}
					
			if(!Prefs.Instance.pref_useAnimations.val)
				isOnTarget = true;		
		}
		
		// Without animations positions were snapped in monsterChanged, so each frame just clears
		// the moving and undo flags.
		if(!Prefs.Instance.pref_useAnimations.val)
		{
			isMoving = false;
			isOnNextPos = true;
			if(isOnNextPos)
			{
				m.lvl.isPlayingUndo = false;
				m.lvl.isMoving = false;
			}
			return;
		}

		if(isMoving)
		{
			// An empty queue ends the animation; in chapter 0 the tutorial for the current level
			// is shown.
			if(monsterMove.Count<2)
			{
				isMoving = false;
				m.lvl.isMoving = false;
				if(m.lvl.GetComponent<Level3D>().currentChapter == 0)
					m.lvl.GetComponent<Level3D>().tuto.showTuto(m.lvl.GetComponent<Level3D>().currentLevel);
				if(isOnNextPos)
				{
					if(m.lvl.isPlayingUndo)
						m.lvl.isPlayingUndo = false;
				}
				return ;
			}

			if(HaveToWait(monsterMove[1].moveKey))return;
	
			if(!isOnNextPos)
			{
				// Steps of at most one cell slide; longer ones shrink to zero, snap, then grow
				// back.
				if(moveDistance <= 1.01f)
				{
					transform.position = Vector3.MoveTowards(
					transform.position, 
					new Vector3(monsterMove[1].monsterPos.x, transform.position.y, monsterMove[1].monsterPos.z), 
					Time.deltaTime * m.lvl.monstersMoveSpeed);
				}
				else
				{
					transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.zero, Time.deltaTime * m.lvl.monstersScaleTo0Speed);
					if(transform.localScale == Vector3.zero)
					{
						transform.position = new Vector3(monsterMove[1].monsterPos.x, transform.position.y, monsterMove[1].monsterPos.z);
					}
				}
			}

			// Arrival ignores height: only the horizontal gap to the target must fall below 0.01.
			Vector3 posTest = transform.position - monsterMove[1].monsterPos;
			posTest.y = 0;
			if(posTest.magnitude < 0.01f)
			{
				if(transform.localScale == Vector3.zero)
				{
					haveToRescale = true;
				}

				m.lvl.tourne(transform , monsterMove[1].sens);

				// monsterChanged sets haveToRescale, so even a plain step spends an arrival frame
				// here before its entry is popped.
				if(haveToRescale)
				{
					transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.one, Time.deltaTime * m.lvl.monstersScaleTo1Speed);
					if(transform.localScale == Vector3.one)
					{
						haveToRescale = false;
					}
				}
				else
				{
					monsterMove.RemoveAt(0);
					if(monsterMove.Count >= 2)
						moveDistance = Vector3.Distance(monsterMove[0].monsterPos, monsterMove[1].monsterPos)/baseDistance;
					else
						moveDistance = 0;
					if(m.lvl.level[m.x,m.y].fg == FG.target && m.lvl.level[m.x,m.y].color == m.color && moveDistance ==0 )
					{
						if(!SoundEventManager.I.findcfg(Sounds.Instance.rockInTarget).isPlaying || (SoundEventManager.I.findcfg(Sounds.Instance.rockInTarget).isPlaying && SoundEventManager.I.findcfg(Sounds.Instance.rockInTarget).playedTime > 0.5f))
						{
							SoundEventManager.I.PlayMulti(Sounds.Instance.rockInTarget);
							
							bool canVib=true;
							if(m.lvl.monsters[m.color].Count >1)
							{
								for(int i = 0; i < m.lvl.monsters[m.color].Count; i++)
								{
								  if(m.lvl.monsters[m.color][i] != m)
								  {
								  	Monster mons = m.lvl.monsters[m.color][i];
									if(m.lvl.level[mons.x,mons.y].fg != FG.target || 
									   m.lvl.level[mons.x,mons.y].color != m.color)
									   canVib = false;
								  }
								}
							}
							if(canVib)
							{
								// Maps color to a target animation index (color 1 gives 2, 2 gives
								// 3, 3 gives 1) and adds it to stackOnTarget only if absent before
								// starting the animation.
								int index = 0;
								switch(m.color)
								{
									case 0:
									index = 0;
									break;
									
									case 1:
									index = 2;
									break;
									
									case 2:
									index = 3;
									break;
									
									case 3:
									index = 1;
									break;
								}
								if( (m.lvl.GetComponent<Level3D>().stackOnTarget.Count > 0 && !m.lvl.GetComponent<Level3D>().stackOnTarget.Contains(index) ) ||(m.lvl.GetComponent<Level3D>().stackOnTarget.Count == 0)
								   )
								{
									m.lvl.GetComponent<Level3D>().stackOnTarget.Add(index);
									m.lvl.GetComponent<Level3D>().goPlay_TargetAnim();
								}
							}
						}
						isOnTarget = true;
					}
					else
						isOnTarget = false;

					isOnNextPos = true;
				}
			}
			else
				isOnNextPos = false;
		}
	}
	
}
