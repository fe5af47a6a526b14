/*
 * Holds the shared grid-puzzle logic: a level is built into per-color monster lists plus a cell
 * cache, and a color button moves every monster of that color in one step. Button clicks go
 * through colorClicked, which hands each monster the current moveKey and counts how many moved,
 * then asks undo to check the monsters. getState and applyState snapshot and restore monster
 * positions. BtnPass advances through the level packs, and IEPlaySolution replays a stored
 * solution to check it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public abstract class Level : MonoBehaviour
{
	public Text levelText;

	public int currentLevel;
	public int currentChapter;
	/// <summary>
	/// Indexed by color (0 to maxColor-1); each list holds the monsters that move when that color
	/// is clicked.
	/// </summary>
	public List<Monster>[] monsters;
	public GameObject[,] roots;
	public GameObject buttons;
	/// <summary>
	/// Grid lookup by cell used by monster(x, y) and free; it is filled per cell and replaced by a
	/// fresh empty grid in applyState.
	/// </summary>
	public Monster[,] cache_monsters;

	[HideInInspector]
	public int[] sensDx = new int[] { -1,0,1,0};
	[HideInInspector]
	public int[] sensDy = new int[] { 0,-1,0,1};

	[Header ("Undo")]
	public Undo undo;
	public bool isPlayingUndo;

	[Header ("Monsters")]
	public bool canMove = true;

	[Header ("Pack")]
	public LevelData levelData;
	public LevelDataBase database;
	public LevelDataBase[] allPacks;

	public float monstersMoveSpeed;
	public float monstersScaleTo0Speed;
	public float monstersScaleTo1Speed;

	public bool isMoving;

	public static Color32[] colors = new Color32[] {
		new Color32 (  0,   0, 255, 255),
		new Color32 (  0, 255,   0, 255),
		new Color32 (255,   0,   0, 255),
		new Color32 (255, 255,   0, 255),
	};

	[HideInInspector]
	public static int maxColor = 4;

	/// <summary>
	/// Incremented before each move and each state restore, so every monster receives the same key
	/// for that step.
	/// </summary>
	protected int moveKey;

	public TableauBrique level {
		get {
			return getLevel ();
		}
	}

	/// <summary>
	/// During global generation the generator's working level is used instead of the pack's level
	/// data, so every grid lookup below follows whichever source is active.
	/// </summary>
	protected virtual TableauBrique getLevel ()
	{
		if (LevelGenerator.GLOBALGENERATION) {
			return LevelGenerator.instance.workingLevel;
		} else {
			return levelData.level;
		}
	}


	public abstract void createLevel ();

	public List<LevelData> pack {
		get {
			return database.lvls;
		}
	}

	public virtual void Start ()
	{
		for (int i = 0; i < maxColor; i++) {
			buttons.transform.GetChild (i).name = "button " + i;
			buttons.transform.GetChild (i).GetComponent<Image> ().color = colors [i];
			// Copies the loop index so each listener keeps its own color; capturing i directly
			// would make every button use the value left at the end of the loop.
			int ix = i;
			buttons.transform.GetChild (i).GetComponent<Button> ().onClick.AddListener (() => {
				colorClicked (ix);
			});
		}

		// In edit mode the buttons are still wired, but no level is built.
		if (!Application.isPlaying) {
			return;
		}

		createLevel ();
	}

	public virtual int colorClicked (int c)
	{
		int nbr_collisions = 0, nbr_tp_used = 0;
		return colorClicked (c, ref nbr_collisions, ref nbr_tp_used);
	}

	/// <summary>
	/// Returns 0 without touching any monster while moves are locked or an animation is running.
	/// Otherwise it returns how many monsters of color c reported a move, and the ref counters are
	/// passed on to each monster so their tallies add up across the whole step.
	/// </summary>
	public int colorClicked (int c, ref int nbr_collisions, ref int nbr_tp_used)
	{
		if (!canMove)
			return 0;

		if (isMoving)
			return 0;

		int moved = 0;

		moveKey++;

		foreach (Monster m in monsters[c]) {
			if (m.doit (moveKey, ref nbr_collisions, ref nbr_tp_used)) {
				moved++;
			}
		}

		// Undo tracking is skipped while the generator runs levels and when no Undo is assigned.
		if (!LevelGenerator.GLOBALGENERATION && undo) {
			undo.goCheckMonsters ();
		}
		return moved;
	}

	public Monster monster (int x, int y)
	{
		return cache_monsters [x, y];
	}

	/// <summary>
	/// A cell counts as free only if no monster occupies it and its background is BG.sol.
	/// </summary>
	public bool free (int x, int y)
	{
		if (monster (x, y) != null) {
			return false;
		}

		return level [x, y].bg == BG.sol;
	}

	public bool wall (int x, int y)
	{
		if (level [x, y].bg == BG.mur) {
			return true;
		} else
			return false;
	}

	/// <summary>
	/// Scans column by column (x outer) for the first cell other than (px, py) whose foreground is
	/// type and whose color matches the cell at (px, py). If there is no match it returns false and
	/// sets x and y to 0.
	/// </summary>
	public bool otherTP (int px, int py, out int x, out int y, FG type)
	{
		for (int xx = 0; xx < level.sx; xx++) {
			for (int yy = 0; yy < level.sy; yy++) {
				if (level [xx, yy].fg == type && level [xx, yy].color == level [px, py].color) {
					if (px == xx && py == yy) {
						continue;
					}
					x = xx;
					y = yy;
					return true;
				}
			}
		}
		x = 0;
		y = 0;
		return false;
	}

	/// <summary>
	/// Bottom is the unrotated pose; Left, Right and Top turn by -90, 90 and 180 degrees around z.
	/// </summary>
	public virtual void tourne (Transform transform, Sens s)
	{
		switch (s) {
		case Sens.Bottom:
			transform.localRotation = Quaternion.Euler (0, 0, 0);
			break;
		case Sens.Left:
			transform.localRotation = Quaternion.Euler (0, 0, -90);
			break;
		case Sens.Right:
			transform.localRotation = Quaternion.Euler (0, 0, 90);
			break;
		case Sens.Top:
			transform.localRotation = Quaternion.Euler (0, 0, 180);
			break;
		}
	}

	/// <summary>
	/// Scans row by row for the first TP cell with direction s and the given color; if none exists,
	/// x2 and y2 stay 0.
	/// </summary>
	void findTp (int color, Sens s, out int x2, out int y2)
	{
		x2 = 0;
		y2 = 0;

		for (int y = 0; y < level.sy; y++) {
			for (int x = 0; x < level.sx; x++) {
				if (level [x, y].fg == FG.TP) {
					if (level [x, y].sens == s) {
						if (level [x, y].color == color) {
							x2 = x;
							y2 = y;
							return;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// True only when every monster stands on a target cell of its own color; with no monsters at
	/// all it is true.
	/// </summary>
	public bool isGoodJob {
		get {
			for (int i = 0; i < monsters.Length; i++) {
				for (int j = 0; j < monsters [i].Count; j++) {
					Monster m = monsters [i] [j];

					if (level [m.x, m.y].fg != FG.target) {
						return false;
					}

					if (level [m.x, m.y].color != m.color) {
						return false;
					}
				}
			}

			return true;
		}
	}

	public virtual void BtnReset ()
	{
		createLevel ();
	}

	public virtual void BtnPass ()
	{
		// currentLevel is 1-based, hence pack[currentLevel - 1]; with 5 levels, level 5 moves on
		// to chapter currentChapter + 1 at level 1.
		if (currentLevel + 1 <= pack.Count) {
			currentLevel++;
			levelData = pack [currentLevel - 1];

			createLevel ();
		} else {
			currentLevel = 1;
			currentChapter++;
			database = allPacks [currentChapter];
			levelData = pack [currentLevel - 1];

			createLevel ();
		}
	}


	[Serializable]
	public class MonsterStates
	{
		public int x;
		public int y;
		public int color;
		public Sens sens;
		public Monster monster;
	}

	/// <summary>
	/// The monster reference is stored alongside the values so applyState can write them back onto
	/// the same object.
	/// </summary>
	public List<MonsterStates> getState ()
	{
		List<Level.MonsterStates> list = new List<Level.MonsterStates> ();

		foreach (List<Monster> li in monsters) {
			foreach (Monster m in li) {
				Level.MonsterStates s = new Level.MonsterStates ();
				s.color = m.color;
				s.x = m.x;
				s.y = m.y;
				s.sens = m.sens;
				s.monster = m;
				list.Add (s);
			}
		}
		// Orders by y, then by x, while x differences stay under 100; for a=(3,1) and b=(5,0), -2
		// + 100 = 98, so b comes first.
		list.Sort (new Comparison<MonsterStates> ((a, b) => {
			return (a.x - b.x) + (a.y - b.y) * 100;
		}));
		return list;
	}

	/// <summary>
	/// differentPos is called before the fields are overwritten, so it compares against the old
	/// state; only monsters that actually change are notified, using the new key.
	/// </summary>
	public void applyState (List<MonsterStates> li)
	{
		cache_monsters = new Monster[level.sx, level.sy];
		moveKey++;
		foreach (MonsterStates s in li) {
			bool different = s.monster.differentPos (s.color, s.x, s.y, s.sens);
			s.monster.color = s.color;
			s.monster.set_xy (s.x, s.y);
			s.monster.sens = s.sens;
			if (different) {
				s.monster.changed (moveKey);
			}
		}
	}

	public void PlaySolution ()
	{
		StartCoroutine (IEPlaySolution ());
	}

	/// <summary>
	/// Plays each stored move 0.7 s apart and logs an error for any move that moved nothing, then
	/// waits once more and logs if the level did not end solved.
	/// </summary>
	public IEnumerator IEPlaySolution ()
	{
		foreach (var move in levelData.solution) {
			if (colorClicked (move) == 0) {
				Debug.LogError ("FAIL SOLUTION MOVE ! " + levelData.index);
			}
			yield return new WaitForSeconds (0.7f);
		}
		yield return new WaitForSeconds (0.7f);
		if (isGoodJob) {
			yield break;
		} else {
			Debug.LogError ("END SOLUTION WITHOUT A VALID LEVEL !" + levelData.index);
		}
	}
}
