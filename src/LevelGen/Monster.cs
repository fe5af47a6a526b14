/*
 * A grid piece with a color and direction whose position is mirrored in lvl.cache_monsters. doit
 * steps it one cell along its sens. move follows teleporters, pushes any monster in the way
 * recursively and counts collisions and teleports, and onChange fires after each successful step.
 */
using UnityEngine;
using System;

public class Monster
{

	public Level lvl ;
	public Sens sens;
	int x_,y_;
	public int color;


	public Monster(Level lvl , int x , int y ){
		this.lvl= lvl;
		set_xy(x,y);
	}

	public int x {get{return x_;}}
	public int y {get{return y_;}}

	public bool differentPos(
	int newColor,
	int newX,
	int newY,
	Sens newSens
	){
		if( color 	!= 	newColor 	||
			x_ 		!= 	newX 		||
			y_ 		!= 	newY		||
			sens	!= 	newSens		)
		return true;
		
		return false;			
	}


	public void set_xy(int x , int y){
		x_=x;
		y_=y;
		lvl.cache_monsters[x_,y_] = this;
	}

	public void update_xy(int x, int y){
		lvl.cache_monsters[x_,y_]=null;
		x_=x;
		y_=y;
		lvl.cache_monsters[x_,y_] = this;
	}

	public event Action<int> onChange = (int i)=>{};

	int lastMoveKey = -1;

	public bool doit(int moveKey, ref int nbr_collisions , ref int nbr_tp_used){
		var dx = lvl.sensDx[(int)sens];
		var dy = lvl.sensDy[(int)sens];
		return move(dx,dy,moveKey,ref nbr_collisions, ref nbr_tp_used);
	}

	bool move(int dx , int dy , int moveKey , ref int nbr_collisions, ref int nbr_tp_used)
	{
		// moveKey lets each monster act at most once per move; the key is stored even when the
		// move then fails, so later tries with that key also fail.
		if(moveKey == lastMoveKey)return false;
		var save_sens = sens;
		lastMoveKey = moveKey;
		int px = x + dx;
		int py = y + dy;
		bool tpUsed = false;
		if(lvl.level[px,py].fg == FG.TP || lvl.level[px,py].fg == FG.TPForceDir)
		{
			if(UnityEngine.Application.isPlaying)
			{
				if(Prefs.Instance)
					Prefs.Instance.pref_useTeleport.val++;
				if(SoundEventManager.I != null && Sounds.Instance != null)SoundEventManager.I.PlayMulti(Sounds.Instance.teleport,0);
			}
			int ntx,nty;
			// On a linked teleporter the step continues from the partner cell along the partner's
			// sens.
			if(lvl.otherTP(px,py, out ntx,out nty,lvl.level[px,py].fg )) // tp existe
			{
				dx = lvl.sensDx[(int)lvl.level[ntx,nty].sens];
				dy = lvl.sensDy[(int)lvl.level[ntx,nty].sens];
				sens = lvl.level[px,py].fg == FG.TPForceDir ? lvl.level[ntx,nty].sens : sens;
				px = ntx + dx;
				py = nty + dy;
				tpUsed=true;
			}
		}

		var m = lvl.monster(px,py);
		if(lvl.wall(px,py)){sens=save_sens;return false;}
		
		if(m!=null)//solid
		{
			// A blocking monster is pushed in the same, possibly teleport-redirected, direction;
			// if it cannot move, neither can this one.
			if(!m.move(dx,dy,moveKey, ref nbr_collisions , ref nbr_tp_used)){
				sens=save_sens;
				return false;
			}
			
			nbr_collisions = nbr_collisions + 1;
		}
		if(tpUsed){
			nbr_tp_used = nbr_tp_used + 1;
		}

		update_xy(px,py);
		sens=save_sens;
		onChange(moveKey);
		return true;
	}

	public void changed(int i){onChange(i);}

}
