/*
 * Builds a puzzle by placing numbersOfMonsters[i] monsters of each color on random free floor
 * cells. It then searches breadth-first over sequences of color clicks, up to limMoves deep, and
 * keeps states where no monster stands on a flagged starting cell. One of those states is picked
 * at random and applied, and its click sequence becomes the solution. Its cells are marked as
 * same-colored targets. The search coroutines share currentL and yield every 1000 tries so it
 * spreads over frames.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LevelGenerator : MonoBehaviour
{
	public Level level;
	public LevelData modele;
	public static LevelGenerator instance_;
	public int[] numbersOfMonsters;
	public LevelDataBase db;

	public int limMoves=12;

	public bool keepMonsters;

	public TableauBrique workingLevel {get {return modele.level;}}

	public static LevelGenerator instance {
		get {
			if (!instance_)
			{
				instance_ = FindObjectOfType<LevelGenerator>();
			}
			return instance_;
		}
	}

	public static bool GLOBALGENERATION {
		get { return instance!=null && instance.enabled;}
	}


	/// <summary>
	/// Search node: a monster snapshot, the color clicked to reach it and its parent node, so a
	/// chain of nodes spells the moves from the start.
	/// </summary>
	class LvlState{
		public List<Level.MonsterStates> monsterStates;
		public int lastColorMoved;
		public LvlState lastState;
	}

	/// <summary>
	/// Compares snapshots element by element in list order; the hash skips sens, which can only
	/// cause collisions, never different hashes for equal lists.
	/// </summary>
	class CmpMonsters : EqualityComparer<List<Level.MonsterStates>>{
		public override int GetHashCode(List<Level.MonsterStates> l) {
			var i = 0;
			foreach(var m in l){
				i= i*13+m.x+m.y*97+m.color*1337;
			}
			return i;
		}

		bool sameshit(Level.MonsterStates a, Level.MonsterStates b){
			return a.color==b.color && a.x==b.x && a.y==b.y && a.sens==b.sens; 
		}
		
		public override bool Equals(List<Level.MonsterStates> a, List<Level.MonsterStates> b) {
			if(a.Count != b.Count)return false;
			for(int i=0 ; i<a.Count ; i++){
				if(!sameshit(a[i],b[i]))return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Expands one layer: each unseen node is marked seen, every color is tried from its restored
	/// snapshot, and unseen results for which colorClicked returns nonzero go to o.
	/// </summary>
	System.Collections.IEnumerator avance(
		HashSet<List<Level.MonsterStates>> dejavu, List<LvlState> current,
		List<LvlState> o)
	{
		foreach(var m in current){
			if(!dejavu.Contains(m.monsterStates)){
				dejavu.Add(m.monsterStates);
				for(int i=0 ; i<Level.maxColor ; i++){
					avancen++;
					if(avancen%(1000)==0)yield return 1;
					level.applyState(m.monsterStates);
					if(level.colorClicked(i)!=0){
						var m2=new LvlState();
						m2.monsterStates = level.getState();
						m2.lastColorMoved = i;
						m2.lastState=m;
						if(!dejavu.Contains(m2.monsterStates))
							o.Add(m2);
					}
				}
			}			
		}
	}

	int avancen;

	System.Collections.Generic.List<LvlState> currentL;

	private System.Collections.IEnumerator OnGenerateMonstersFromPositionAUX()
	{
		var current = new LvlState();
		current.monsterStates = level.getState();
		var dejavu = new HashSet<List<Level.MonsterStates>>(new CmpMonsters());
		currentL = new List<LvlState>();
		currentL.Add(current);
		int i;
		// Runs at most limMoves+1 layers; currentL keeps the last non-empty layer, so it ends
		// holding the deepest states reached.
		for(i=0 ;i<= limMoves ;i++){
			var next = new List<LvlState>();
			var ie = avance(dejavu, currentL, next);
			while(ie.MoveNext()){
				yield return ie.Current;
			}
			if(next.Count>0){ currentL=next;}
			else {
				if(i>10){
					Debug.Log("profondeur : "+i+" "+currentL.Count);
				}
				break;
			}
			Debug.Log("profondeur : "+i+" "+currentL.Count+" dejavu := "+dejavu.Count);
		}
		Debug.Log("i="+i+" cleaning current state : "+currentL.Count);
		// Drops states where any monster stands on a cell still flagged as holding a monster.
		currentL = currentL.FindAll(x=>
		{
				foreach( var m in x.monsterStates){
					if(level.level[m.x,m.y].monster)return false;
				}
				return true;
			}
		);

		// With limMoves 12, a search that ran dry before depth 9 is rejected by nulling currentL.
		if(i<(limMoves-3)){
			Debug.Log("Impossible de générer un niveau plus profond que "+i);
			currentL=null;
		}
	}
	
	/// <summary>
	/// Follows parent links back to the root, whose lastState is null, and reverses, giving the
	/// colors in play order.
	/// </summary>
	List<int> getSolution(LvlState a){
		var l = new List<int>();
		while(a.lastState!=null){
			l.Add(a.lastColorMoved);
			a=a.lastState;
		}
		l.Reverse();
		return l;
	}

	/// <summary>
	/// Draws random cells until one is floor with no foreground and no monster flag; the color
	/// index is also cast to the direction.
	/// </summary>
	void insertMonster(int i){
		while(true){
			var x = UnityEngine.Random.Range(0,level.level.sx);
			var y = UnityEngine.Random.Range(0,level.level.sy);
			if(level.level[x,y].bg == BG.sol 
				&& level.level[x,y].fg ==FG.None
				&& level.level[x,y].monster==false){
				level.level[x,y].monster=true;
				level.level[x,y].sens = ((Sens)i);
				level.level[x,y].color = i;
				break;
			}
		}
	}

	/// <summary>
	/// Same draw as insertMonster for an existing Monster, whose position is set on every draw, not
	/// just the accepted one.
	/// </summary>
	void deplace(Monster m){
		while(true){
			int x = UnityEngine.Random.Range(0,level.level.sx);
			int y = UnityEngine.Random.Range(0,level.level.sy);
			m.set_xy(x,y);
			if(level.level[x,y].bg == BG.sol 
				&& level.level[x,y].fg ==FG.None
				&& level.level[x,y].monster==false){
				level.level[x,y].monster=true;
				level.level[x,y].sens = m.sens;
				level.level[x,y].color = m.color;
				break;
			}
		}		
	}



	private System.Collections.IEnumerator OnGenerateMonsters()
	{
		for(var x=0 ; x<level.level.sx ; x++)
			for(var y=0 ; y<level.level.sy ; y++){
				level.level[x,y].monster = false;
				if( level.level[x,y].fg == FG.target)
					level.level[x,y].fg = FG.None;
			}
		for(var i=0 ; i<Level.maxColor ; i++){
			for(var j=0 ; j<numbersOfMonsters[i] ; j++){
				insertMonster(i);
			}
		}
		level.createLevel();
		List<int> solution=null;
		bool invalid ;
		// On failure each monster moves to a fresh random cell and the search reruns from there.
		do{
			var ie = OnGenerateMonstersFromPositionAUX();
			while(ie.MoveNext())yield return ie.Current;
			if(currentL==null){invalid =true;}
			else if(currentL.Count==0){
				invalid=true;
			}
			else{
				var picked = currentL[UnityEngine.Random.Range(0,currentL.Count)];
				level.applyState(picked.monsterStates);
				solution = getSolution(picked);
				invalid=false;
			}
			
			// Also invalid if a monster ends on a flagged cell, so no target lands on a starting
			// cell.
			foreach(var lms in level.monsters)
			foreach(var m in lms)
			{
				if(level.level[m.x,m.y].monster){
					invalid=true;
				}
			}
			if(invalid)
			{
				solution =null;
				for(int i=0 ; i<level.level.sx ; i++)
					for(int j=0 ; j<level.level.sy ; j++)
						level.level[i,j].monster = false;	
				foreach(var lms in level.monsters)
				foreach(var m in lms){

					deplace(m); 
				}
			}
		}while(invalid);
		modele.solution = solution;
		foreach(var lms in level.monsters)
		foreach(var m in lms){

			level.level[m.x,m.y].fg = FG.target;
			level.level[m.x,m.y].color = m.color;	
		}	
		
		level.createLevel();
	}
}
