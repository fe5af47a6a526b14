using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

// Historique des états des monstres : chaque changement est un coup, le bouton revient d'un coup
public class Undo : MonoBehaviour
{
	public Level lvl;
	public Selectable button;

	List<List<Level.MonsterStates>> states = new List<List<Level.MonsterStates>> ();

	public void reset ()
	{
		states.Clear ();
		updateButton ();
	}

	public void goCheckMonsters ()
	{
		List<Level.MonsterStates> state = lvl.getState ();
		if (states.Count > 0 && same (states [states.Count - 1], state)) {
			return;
		}
		states.Add (state);
		if (states.Count > 1 && lvl is Level3D) { // le premier état n'est pas un coup
			((Level3D)lvl).numberMove++;
		}
		updateButton ();
	}

	public void click ()
	{
		if (states.Count < 2 || !lvl.canMove || lvl.isMoving) {
			return;
		}
		states.RemoveAt (states.Count - 1);
		lvl.isPlayingUndo = true;
		lvl.applyState (states [states.Count - 1]);
		if (lvl is Level3D) {
			((Level3D)lvl).haveUsedUndo++;
		}
		updateButton ();
	}

	static bool same (List<Level.MonsterStates> a, List<Level.MonsterStates> b)
	{
		if (a.Count != b.Count) {
			return false;
		}
		foreach (Level.MonsterStates s in b) {
			Level.MonsterStates o = a.Find (x => x.monster == s.monster);
			if (o == null || o.color != s.color || o.x != s.x || o.y != s.y || o.sens != s.sens) {
				return false;
			}
		}
		return true;
	}

	// rien à annuler (ou solution en cours) : bouton inactif
	void updateButton ()
	{
		if (button == null) {
			return;
		}
		Level3D l3d = lvl as Level3D;
		button.interactable = states.Count > 1 && !(l3d != null && l3d.isPlayingSolution);
	}
}
