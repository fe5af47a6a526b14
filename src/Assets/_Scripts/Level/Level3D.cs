/*
 * Builds and runs one 3D puzzle board for the shared Level base class, then scores it. createLevel
 * first calls ResetAll to clear per-run state and DestroyArena to clear the previous board. It
 * then builds the arena, walls, one cell root per grid cell, floor tiles and monsters, adds random
 * decorations, and fits the camera through resizeGame. Renderers are gathered by category in
 * elementsSwitch before home.switchRenderer is called. Update stays idle until isGenerate is set,
 * then tracks time and clicks and starts delay_GoodJob once. delay_GoodJob writes stars and
 * unlocks into the Prefs strings. The hint flow (BtnHint, HintUsed, the video popup) replays
 * levelData.solution by highlighting one colour button at a time, and stackOnTarget queues deity
 * banners that are shown one after another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO.Compression;
using UnityEngine.Advertisements;

public class Level3D : Level {

	/// <summary>
	/// When true, BtnPass and delay_GoodJob walk the tutorial levels in order instead of returning
	/// to the chapter level that redirected to them; it is cleared once the tutorial run ends or
	/// Next is blocked.
	/// </summary>
	public bool launchTuto = false;
	/// <summary>
	/// Chapter and level pair sent with every analytics event for the current board; rebuilt in
	/// createLevel after any tutorial redirect, so it names the level actually loaded.
	/// </summary>
	public CommonAnalytics.PackLevel levelInfo;

	//-------- Prefab ---------//
	[Header("3D Elements")]
	public GameObject[] elements;
	/// <summary>
	/// Indexed by a cell's colour value, so each array must hold one prefab per colour in use.
	/// </summary>
	public GameObject[] monsterPerfabs;
	public GameObject[] targetPerfabs;
	public GameObject[] decorations;

	/// <summary>
	/// Only set when the random decoration roll picks 4 or 5 in daytime; ResetAll destroys it
	/// before the next board is built.
	/// </summary>
	public GameObject currentSun;
	public GameObject arena;
	public GameObject currentGame;

	//-------- Mat ------------//
	[Header("Materials")]
	public bool isNight = false;
	public Material[] nightMats;
	public Material[] dayMats;
	/// <summary>
	/// Pairs a renderer with its category so the renderers of each kind of board piece can be found
	/// again after the board is built.
	/// </summary>
	[Serializable]
	public class ElementsSwitch {
		public SwitchType type;
		public MeshRenderer	renderer;
	}
	/// <summary>
	/// Categories stored in elementsSwitch; decorate picks one from the wall model's name,
	/// createLevel sets the arena, column and teleporter kinds.
	/// </summary>
	public enum SwitchType {colonne, floor, arenaStones, arenaFloor, walls, obstacle, tp, tpDir}
	/// <summary>
	/// Cleared in ResetAll and refilled during createLevel, so it only ever holds renderers of the
	/// current board.
	/// </summary>
	public List<ElementsSwitch> elementsSwitch;


	//------ Promenade / Camera ------//
	[Header("Camera")]
	public Transform targetCam;

	private float coefZoom; 
	
	
	/// <summary>
	/// Toggled by every SwitchView call; false selects isoView with minZoom next, true selects
	/// topView with maxZoom.
	/// </summary>
	public bool isTopView = false;
	/// <summary>
	/// The view vectors below are Euler angles for the camera animator; the zoom vectors are camera
	/// offsets passed to startAnimCamZoom.
	/// </summary>
	public Vector3 homeView = Vector3.zero;
	public Vector3 menuView = new Vector3(-40, 0, 0);
	public Vector3 topView = new Vector3(90, 0, 0);
	public Vector3 isoView = new Vector3(35, 45, 0);
	public Vector3 menuZoom = new Vector3(0, 11, -75);
	/// <summary>
	/// Overwritten by resizeGame with a preset that depends on board size, so this default only
	/// applies to sizes outside 6 to 12.
	/// </summary>
	public Vector3 maxZoom = new Vector3(0, 0, -9.5f);
	public Vector3 minZoom = new Vector3(0, 2.4f, -30f);
	public float animLenght = 2f;

	/// <summary>
	/// createLevel only sets the target objects below: left and right when the board is at least as
	/// wide as it is tall, otherwise bottom and top.
	/// </summary>
	private GameObject camLeft, camRight, camUp, camBot;
	private GameObject camLeftTarget, camRightTarget, camUpTarget, camBotTarget;
	RectTransform mainCanvas;

	//------ Buttons ------//
	[Header("Buttons")]
	public AdvancedButton btn_hint;
	public AdvancedButton btn_undo;

	//------ Hints ------//
	[Header("Hints")]
	public GameObject[] highlights;
	/// <summary>
	/// Parallel to highlights by colour index; shown together with a colour's button when that
	/// colour has a monster on the board.
	/// </summary>
	public GameObject[] spacings;
	/// <summary>
	/// True while the player follows the hint solution; colour buttons then accept only the
	/// highlighted colour.
	/// </summary>
	public bool isPlayingSolution = false;
	/// <summary>
	/// Index into levelData.solution of the next move the player must make; reset to 0 by ResetAll.
	/// </summary>
	public int currentMoveInSolution = 0;
	/// <summary>
	/// Set by HintUsed and kept through the reset that HintUsed triggers. While true, no star is
	/// awarded, nbVictory is not counted and resizeGame skips SwitchView.
	/// </summary>
	private bool useHint = false;
	//popup
	public GameObject popupHint;
	public Text hintPopupDesc;
	public Text hintPopupOk;
	public GameObject icnVideo;

	//------ Ecrans ------//
	[Header("Ecrans")]
	public GameObject inGame;

	//------ GoodJob ------//
	[Header("GoodJob")]
	private float startTimer;
	/// <summary>
	/// Whole seconds of this value are shown as the time objective; under 60 earns the first star.
	/// </summary>
	public float gameTimer = 0;

	/// <summary>
	/// Compared with levelData.solution.Count for the second star; equal or fewer moves earn it.
	/// </summary>
	public int numberMove = 0;

	/// <summary>
	/// Must stay 0 for the third star; reset by ResetAll.
	/// </summary>
	public int haveUsedUndo = 0;


	/// <summary>
	/// stars, objectifs and lbl_star are indexed 0 time, 1 moves, 2 undo. The sprite and colour
	/// arrays use index 0 for an earned objective and 1 for a missed one.
	/// </summary>
	public Image[] stars;
	public Image[] objectifs;
	public Text[] lbl_star;
	public Sprite[] star;
	public Sprite[] objectif1;
	public Sprite[] objectif2;
	public Sprite[] objectif3;
	public Color[] lblStarColor;

	public Text lbl_goodJob;
	public Text lbl_lastLevel;
	public GameObject goodJob_btns;
	public GameObject lastLevel_holder;
	public AdvancedButton btnNext;

	//------ Pauses & Popups ------//
	[Header("Popups")]
	public GameObject pause;
	public GameObject goodJob;
	/// <summary>
	/// The rate prompt is offered when the total played count is a multiple of this value, e.g. on
	/// the 5th, 10th and 15th level.
	/// </summary>
	private int nbAsk4Rate = 5;
	public GameObject askReleaseGod;
	public Text[] godBtn;

	public GameObject currentPopup;

	public GameObject onTarget;
	/// <summary>
	/// Queue of deity indices (0 to 3) whose banner is waiting; element 0 is the one on screen, and
	/// hide_OnTargetNow removes it.
	/// </summary>
	public List<int> stackOnTarget;
	public Image bannerOnTarget;
	public RectTransform bannerFX;
	public Image divinityPortraitOnTarget;
	public Text divinityNameOnTarget;

	public PluginUtils pluginUtils;
	public Tutorial tuto;

	//--- Other scenes ---//
	[Header("Other Scenes")]
	public Home home;
	public GameObject levelSelector;

	// Destruction arene & repose camera pour hint
	bool isGenerate = false;
	/// <summary>
	/// Root of the generated board; created in createLevel after DestroyArena, so the old board is
	/// gone before the new one is parented.
	/// </summary>
	private GameObject plateau;
	/// <summary>
	/// Gates the per-size arena offsets and zoom presets in resizeGame; the arena scale is applied
	/// regardless.
	/// </summary>
	private bool needReposGame = true;

	/// <summary>
	/// Raised by HintUsed around its BtnReset call so that ResetAll keeps useHint true during the
	/// restart.
	/// </summary>
	private bool fromHint = false;

	/// <summary>
	/// Seconds since the last click, updated only until it passes 60; after that it stays frozen,
	/// and a value of 60 or more counts toward the thinker stat on a no-undo win.
	/// </summary>
	private float inactiveTime;
	private float lastTimeClick;

	/// <summary>
	/// Makes Update start the good-job coroutine only once per board, even though isGoodJob stays
	/// true on every later frame.
	/// </summary>
	private bool GoodJobChecked;
	/// <summary>
	/// Counts consecutive restarts; five or more before a win adds to the fiveRetries stat, and it
	/// returns to 0 on win, next, home or level select.
	/// </summary>
	private int retriesInARow = 0;

	/// <summary>
	/// Becomes true only after a hint starts the solution; closing the pause popup shows the
	/// in-game UI again only when it is set.
	/// </summary>
	public bool canShowInGame = false;

	/// <summary>
	/// Set by the video reward callback so that its own call to closePopupHint does not log a
	/// declined video; closePopupHint clears it on every call.
	/// </summary>
	private bool videoWatched = false;

	/// <summary>
	/// Analytics suffix built as chapter and level padded to three digits, e.g. chapter 2 level 3
	/// gives "002-003".
	/// </summary>
	string levelTrack = string.Empty;

	// Tableau					//
	// Appliquer les mouvements //
	protected override TableauBrique getLevel() {
		// The base class reads the board grid through this override, so level is always the grid
		// of the current levelData.
		return levelData.level;
	}

	//--------- Clic Button ------------//
	public override void Start() {
		// Overwrites the shared colour table the base class uses; colour index 0 to 3 also indexes
		// the monster, target and button arrays.
		Level.colors[0] = new Color32(139,211,62,255);
		Level.colors[1] = new Color32(204,109,246,255);
		Level.colors[2] = new Color32(49,159,229,255);
		Level.colors[3] = new Color32(243,100,49,255);

		// The colour buttons are the odd children 1, 3, 5, 7 of the buttons container; button i is
		// renamed "button i" and sends colour i.
		for (int i = 0; i < maxColor; i++) { // 4 boutons de couleurs
			buttons.transform.GetChild(i*2+1).name = "button " + i;
			int localI = i;
			// button génère changeColor mais le joueur doit cliquer le monstre sur lequel il met la couleur
			buttons.transform.GetChild(i*2+1).GetComponent<Button>().onClick.AddListener(() => { 
				// While the solution plays, a click only counts on the highlighted colour; outside
				// the solution, any colour works once no move is running and moves are allowed.
				if (!isPlayingSolution || (isPlayingSolution && highlights[localI].activeSelf)) {
					if (!isMoving && canMove) {
						colorClicked(localI);
						// Advancing currentMoveInSolution and then calling BtnHint makes BtnHint
						// go straight to HintUsed, which lights the button for the next solution
						// step.
						if (isPlayingSolution && highlights[localI].activeSelf) {
							currentMoveInSolution++;
							BtnHint();
						}
					}
				}
			});
		}
	}

	// MAJ.bg <=> Redécore
	public void decorate() {

		//-------- Parcours mur ------//
		for (int i = 0; i < levelData.modeles.Count; i++) {
			// Each wall model i is placed using positions[i]; the position's y and x are swapped
			// into local x and z because the plateau is later turned 90 degrees.
			GameObject mur = Instantiate(levelData.modeles[i].gameObject) as GameObject;
			mur.transform.SetParent(plateau.transform);
			// Wall positions use plain grid coordinates, with no 1.5 offset like the cells, so the
			// walls line up with cell edges rather than cell centres.
			mur.transform.localPosition = new Vector3(levelData.positions[i].y, 0f, levelData.positions[i].x);
			mur.transform.localScale = Vector3.one;
			mur.layer = LayerMask.NameToLayer("3D");
			// The name checks run in this order, so a model whose name holds both "floor" and a
			// wall pattern is filed as floor; any unmatched name falls through to walls.
			if (mur.name.Contains("floor")) {
				ElementsSwitch eS = new ElementsSwitch();
				eS.type = SwitchType.floor;
				eS.renderer = mur.GetComponent<MeshRenderer>();
				elementsSwitch.Add(eS);
			} else if (mur.name.Contains("horizontal_three") || mur.name.Contains("horizontal_two") || mur.name.Contains("vertical_three") || mur.name.Contains("vertical_two")) {
				ElementsSwitch eS = new ElementsSwitch();
				eS.type = SwitchType.colonne;
				eS.renderer = mur.GetComponent<MeshRenderer>();
				elementsSwitch.Add(eS);
			} else if (mur.name.Contains("horizontal_one") || mur.name.Contains("vertical_one")) {
				ElementsSwitch eS = new ElementsSwitch();
				eS.type = SwitchType.obstacle;
				eS.renderer = mur.GetComponent<MeshRenderer>();
				elementsSwitch.Add(eS);
			} else {
				ElementsSwitch eS = new ElementsSwitch();
				eS.type = SwitchType.walls;
				eS.renderer = mur.GetComponent<MeshRenderer>();
				elementsSwitch.Add(eS);
			}
		}
	}

	/// <summary>
	/// The order of steps matters: ResetAll, optional tutorial redirect, analytics, grid arrays,
	/// DestroyArena, arena, walls, cells, random decorations, colour buttons, then camera fit. Each
	/// later step relies on the state the earlier ones set.
	/// </summary>
	public override void createLevel() {
		// Clears elementsSwitch and the popups first, so every renderer added below belongs to
		// this board.
		ResetAll();
		Sounds.Instance.SwitchMusic_InGame();

		// Opening chapter 1 level 1 loads the first unfinished tutorial among 1, 2 and 3 instead
		// (chapter 0). Its tutosData entry gets first letter T while the second letter is kept;
		// "TT" means finished.
		if (currentChapter == 1 && currentLevel == 1) {
			// Example: tutosData[1] is "TT" and tutosData[2] is "FF", so the second branch runs,
			// loads tutorial 2 and stores "TF" in tutosData[2].
			if (Prefs.Instance.pref_tutosData[1] != "TT") {
				currentChapter = 0;
				currentLevel = 1;
				database = allPacks[currentChapter];
				levelData = database.lvls[currentLevel - 1];
				// The Substring(1, 1) call requires the stored entry to have at least two
				// characters.
				Prefs.Instance.pref_tutosData[1] = "T" + Prefs.Instance.pref_tutosData[1].Substring(1, 1);
			} else if (Prefs.Instance.pref_tutosData[1] == "TT" && Prefs.Instance.pref_tutosData[2] != "TT") {
				currentChapter = 0;
				currentLevel = 2;
				database = allPacks[currentChapter];
				levelData = database.lvls[currentLevel - 1];
				Prefs.Instance.pref_tutosData[2] = "T" + Prefs.Instance.pref_tutosData[2].Substring(1, 1);
			} else if (Prefs.Instance.pref_tutosData[1] == "TT" && Prefs.Instance.pref_tutosData[2] == "TT" && Prefs.Instance.pref_tutosData[3] != "TT") {
				currentChapter = 0;
				currentLevel = 3;
				database = allPacks[currentChapter];
				levelData = database.lvls[currentLevel - 1];
				Prefs.Instance.pref_tutosData[3] = "T" + Prefs.Instance.pref_tutosData[3].Substring(1, 1);
			}
		} else if (currentChapter == 1 && currentLevel == 2) {
			if (Prefs.Instance.pref_tutosData[4] != "TT") {
				currentChapter = 0;
				currentLevel = 4;
				database = allPacks[currentChapter];
				levelData = database.lvls[currentLevel - 1];
				Prefs.Instance.pref_tutosData[4] = "T" + Prefs.Instance.pref_tutosData[4].Substring(1, 1);
			}
		} else if (currentChapter == 2 && currentLevel == 1) {
			if (Prefs.Instance.pref_tutosData[5] != "TT") {
				currentChapter = 0;
				currentLevel = 5;
				database = allPacks[currentChapter];
				levelData = database.lvls[currentLevel - 1];
				Prefs.Instance.pref_tutosData[5] = "T" + Prefs.Instance.pref_tutosData[5].Substring(1, 1);
			}
		} else if (currentChapter == 2 && currentLevel == 2) {
			if (Prefs.Instance.pref_tutosData[6] != "TT") {
				currentChapter = 0;
				currentLevel = 6;
				database = allPacks[currentChapter];
				levelData = database.lvls[currentLevel - 1];
				Prefs.Instance.pref_tutosData[6] = "T" + Prefs.Instance.pref_tutosData[6].Substring(1, 1);
			}
		}

		// Tutorial boards keep the hint button disabled; ResetAll re-enables it on every board, so
		// this runs after it.
		if (currentChapter == 0) {//disable hint if tuto level
			btn_hint.interactable = false;
		}
			 
		// Built after the redirect, so analytics names the tutorial level actually shown and not
		// the chapter level that was asked for.
		levelInfo = new CommonAnalytics.PackLevel (currentChapter, currentLevel);
		CommonAnalytics.TrackNewGame(levelInfo);

		//init all values
		if (currentChapter > 0) { levelText.text = TextManager.translate ["res_pause"] + " " + TextManager.translate ["chapter"].Replace ("%1s", currentChapter.ToString ()) + " - " + TextManager.translate ["res_level"].Replace ("%1s", currentLevel.ToString ()); } 
		else { levelText.text = TextManager.translate ["res_pause"] + " " + TextManager.translate ["res_tutorial"] + " " + currentLevel; }
		//init matrix & level size

		moveKey = 0;
		// All per-cell arrays are sized from the grid of the levelData chosen above; roots holds
		// one empty cell object per grid position.
		roots = new GameObject[level.sx, level.sy];
		cache_monsters = new Monster[level.sx, level.sy];
		monsters = new List<Monster>[maxColor];
		for (int i = 0; i < maxColor; i++) {
			monsters[i] = new List<Monster>();
		}
			
		// Runs before the new plateau exists, so only the previous board's objects are removed.
		DestroyArena();

		//--------- Plateau ---------------//
		plateau = new GameObject("Plateau");
		// The plateau and arena are both children of this object, which lets DestroyArena remove
		// them on the next call.
		plateau.transform.SetParent(transform);
		plateau.transform.localPosition = Vector3.zero;
		plateau.transform.localScale = Vector3.one;

		//------- Arena ---------//
		GameObject act = (GameObject)(Instantiate (arena, Vector3.zero, Quaternion.identity));
		// The arena is turned 90 degrees about Y to match the plateau rotation applied after the
		// cells are built.
		act.name = "Arena";
		act.layer = LayerMask.NameToLayer("3D");
		act.transform.SetParent(transform);
		act.transform.localPosition = Vector3.zero;
		act.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		act.transform.localScale = Vector3.one;

		//Add to switch element
		ElementsSwitch eS = new ElementsSwitch();
		eS.type = SwitchType.arenaFloor;
		// Assumes the arena prefab layout: child 0/0 is the floor mesh, and children 1/0 and 1/1
		// hold the stone meshes looped over below.
		eS.renderer = act.transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>();
		elementsSwitch.Add(eS);
		// Every stone under both stone groups is registered as arenaStones.
		foreach(Transform tr in act.transform.GetChild(1).GetChild(0)) {
			ElementsSwitch eS2 = new ElementsSwitch();
			eS2.type = SwitchType.arenaStones;
			eS2.renderer = tr.GetComponent<MeshRenderer>();
			elementsSwitch.Add(eS2);
		}
		foreach(Transform tr in act.transform.GetChild(1).GetChild(1)) {
			ElementsSwitch eS2 = new ElementsSwitch();
			eS2.type = SwitchType.arenaStones;
			eS2.renderer = tr.GetComponent<MeshRenderer>();
			elementsSwitch.Add(eS2);
		}

		//--------- Decorate ---------------//
		decorate();

		//--------- Generate ---------------//
		for (int y = 0; y < level.sy; y++) {
			for (int x = 0; x < level.sx; x++) {

				// VIEW Camera target LEFT	
				if(level.sx >= level.sy) {
					// Targets sit 0.75 inside the board edge on the long axis at the middle row;
					// e.g. sx 8 gives x of -3.25 and 3.25.
					if (x == 0 && y == (int)(level.sy / 2f)) {
						camLeftTarget = new GameObject("camLeftTarget");
						camLeftTarget.transform.SetParent(transform);
						camLeftTarget.transform.localPosition = new Vector3(-(((float)level.sx) / 2f) + 0.75f, 0, 0);
					}

					// VIEW Camera MID RIGHT	
					if (x == level.sx - 1 && y == (int)(level.sy / 2f)) {
						camRightTarget = new GameObject("camRightTarget");
						camRightTarget.transform.SetParent(transform);
						camRightTarget.transform.localPosition = new Vector3((((float)level.sx) / 2f) - 0.75f, 0, 0);
					}
				} else {
					// VIEW Camera target UP	
					if (x == (int)(level.sx / 2f) && y == 0) {
						// On a tall board (sy > sx) the targets go on the z axis instead; e.g. sy
						// 9 gives z of -3.75 and 3.75.
						camBotTarget = new GameObject("camBotTarget");
						camBotTarget.transform.SetParent(transform);
						camBotTarget.transform.localPosition = new Vector3(0, 0, -(((float)level.sy) / 2f) + 0.75f);
					}

					// VIEW Camera MID RIGHT	
					if (x == (int)(level.sx / 2f) && y == level.sy - 1) {
						camUpTarget = new GameObject("camUpTarget");
						camUpTarget.transform.SetParent(transform);
						camUpTarget.transform.localPosition = new Vector3(0, 0, (((float)level.sy) / 2f) - 0.75f);
					}
				}
				//------------ Incrustation des images ------------//
				GameObject background = new GameObject("background " + x + "," + y);
				background.transform.SetParent(plateau.transform);
				background.transform.localPosition = new Vector3(y + 1.5f, 0f, x + 1.5f);
				background.transform.localScale = Vector3.one;
				roots[x, y] = background;

        //------ Incrustation FG (target / switch / TP) ------//
        if (level[x, y].fg != FG.vide) { //if different than empty
					// Targets take their prefab from targetPerfabs by cell colour; every other
					// non-empty foreground uses elements indexed by the FG enum value.
					GameObject fg = null;
					if (level[x, y].fg == FG.target) {
						fg = Instantiate (targetPerfabs [level [x, y].color], Vector3.zero, Quaternion.identity) as GameObject;                 
					} else {
						fg = Instantiate (elements [(int)level [x, y].fg], Vector3.zero, Quaternion.identity) as GameObject;
					}
					// Converts the SpriteRenderer lookup to bool through Unity's object test, so
					// it is true only when the prefab has a sprite.
					bool is2D = fg.GetComponent<SpriteRenderer>();

					fg.transform.SetParent (background.transform);
					fg.transform.localScale = new Vector3 (1f, 1f, 1f);
					// Targets are lifted 0.1 above the cell; other foregrounds sit at the cell
					// origin.
					if (level[x, y].fg == FG.target) {
						fg.transform.localPosition = new Vector3 (0, 0.1f, 0);
					} else {
						fg.transform.localPosition = Vector3.zero;
					}
					// Sprite foregrounds are tilted 90 degrees on X to lie flat and are tinted
					// with their cell colour. tourne keeps X and Z, so the tilt survives the yaw
					// set next.
					if (is2D) {
						fg.transform.localRotation = Quaternion.Euler (90, 0, 0);
						fg.GetComponent<SpriteRenderer>().color = colors[level[x,y].color];
					}
					// Every foreground first faces Top; only the two teleporter kinds are then
					// turned to the cell's own direction.
					tourne (fg.transform, Sens.Top);
					// The TP prefab must have its mesh as child 0 and a TP_particle as child 1.
					// The cell colour doubles as the pair id, cast to TPcouple.
					if (level[x, y].fg == FG.TP) {
						fg.transform.GetChild(1).GetComponent<TP_particle>().type = TP_particle.TPtype.tp;
						fg.transform.GetChild(1).GetComponent<TP_particle>().couple = (TP_particle.TPcouple)level[x, y].color;
						ElementsSwitch eS2 = new ElementsSwitch ();
						eS2.type = SwitchType.tp;
						eS2.renderer = fg.transform.GetChild (0).GetComponent<MeshRenderer> ();
						elementsSwitch.Add (eS2);
						tourne (fg.transform, level [x, y].sens);
					} else if (level[x, y].fg == FG.TPForceDir) {
						fg.transform.GetChild(1).GetComponent<TP_particle>().type = TP_particle.TPtype.tpDir;
						fg.transform.GetChild(1).GetComponent<TP_particle>().couple = (TP_particle.TPcouple)level[x, y].color;
						ElementsSwitch eS2 = new ElementsSwitch ();
						eS2.type = SwitchType.tpDir;
						eS2.renderer = fg.transform.GetChild (0).GetComponent<MeshRenderer> ();
						elementsSwitch.Add (eS2);
						tourne (fg.transform, level [x, y].sens);
					}
				}

				//-------------- Incrustation monstre ------------//
				if (level[x, y].monster) {
					// Monster prefab chosen by cell colour; whether its name contains "Monster"
					// decides how it is placed, tinted and clicked.
					GameObject monster = Instantiate(monsterPerfabs[level[x, y].color], Vector3.zero, Quaternion.identity) as GameObject;
					bool isMonster = monsterPerfabs[level[x, y].color].name.Contains("Monster");
					monster.transform.SetParent(background.transform);
					monster.transform.localScale = Vector3.one;
					// Name-matched monster prefabs stand 0.57 above the cell and have both their
					// mesh material and their child sprite set to the cell colour; other prefabs
					// stay at the cell origin untinted.
					if (isMonster) {
						monster.transform.localPosition = new Vector3(0, 0.57f, 0);
						Material m = monster.GetComponent<MeshRenderer>().material;
						Color c = colors[level [x, y].color];
						monster.GetComponentInChildren<SpriteRenderer>().color = c;
						m.color = c;
					} else {
						monster.transform.localPosition = Vector3.zero;
					}
					tourne(monster.transform, level[x, y].sens);
					// The Monster3D component links the scene object to the logic Monster created
					// just below; the click handler sits on the prefab itself or on its first
					// child.
					Monster3D m3d = monster.AddComponent<Monster3D> ();
					if (isMonster) {
						monster.AddComponent<MonsterClick>();
					} else {
						monster.transform.GetChild(0).gameObject.AddComponent<MonsterClick>();
					}
					// The logic monster keeps its grid coordinates, direction and colour, and goes
					// into the list for its colour, which the colour buttons act on.
					Monster m1 = new Monster (this, x, y);
					m3d.monster = m1;
					m1.sens = level[x, y].sens;  
					m1.color = level[x, y].color;
					monsters[level[x, y].color].Add(m1);	// tous les monstres sont ajoutés pour éviter qu'un joueur clique avant de looser
				}

      }
		}

		//---------- Set location plateau -------//
		plateau.transform.rotation = Quaternion.Euler(0, 90, 0);
		// Centres the plateau, e.g. sx 8 and sy 6 place it at (-5, 0, 4).
		plateau.transform.localPosition = new Vector3(-((level.sx + 2) / 2f), 0f, ((level.sy + 2) / 2f));

		//------ Create braseros ------//
		int rand = UnityEngine.Random.Range(0,2);
		// Random.Range with ints excludes the max, so rand is 0 or 1: a 50% chance of one brazier
		// on a wall picked from 0 to 3.
		if (rand > 0) {
			int chooseWall = UnityEngine.Random.Range(0,4);

			if (chooseWall == 0) {
				GameObject brasero1 = (GameObject)(Instantiate (decorations[1], Vector3.zero, Quaternion.identity));
				brasero1.name = "brasero1";
				brasero1.transform.localScale = Vector3.one;
				// Each brazier is positioned in arena space first and then moved under the
				// plateau. SetParent keeps the world pose by default, so it stays where the arena
				// placed it.
				brasero1.transform.SetParent(act.transform);
				// Keeps the brazier 1.7 away from each end of the wall; e.g. sy 6 gives a range of
				// -1.3 to 1.3.
				float rand3 = UnityEngine.Random.Range(-((float)level.sy) / 2f + 0.7f + 1f, (((float)level.sy) / 2f) - 0.7f - 1f);
				brasero1.transform.localPosition = new Vector3(rand3, 0.5f, -(float)level.sx / 2f + 0.7f);
				brasero1.transform.SetParent(plateau.transform);
			} if (chooseWall == 1) {
				GameObject brasero2 = (GameObject)(Instantiate (decorations[1], Vector3.zero, Quaternion.identity));
				brasero2.name = "brasero2";
				brasero2.transform.localScale = Vector3.one;
				brasero2.transform.SetParent(act.transform);
				float rand3 = UnityEngine.Random.Range(-((float)level.sx) / 2f + 0.7f + 1f, (((float)level.sx) / 2f) - 0.7f - 1f);
				brasero2.transform.localPosition = new Vector3((float)level.sy / 2f - 0.7f, 0.5f, rand3);
				brasero2.transform.SetParent(plateau.transform);
			} if (chooseWall == 2) {
				GameObject brasero3 = (GameObject)(Instantiate (decorations[1], Vector3.zero, Quaternion.identity));
				brasero3.name = "brasero3";
				brasero3.transform.localScale = Vector3.one;
				brasero3.transform.SetParent(act.transform);
				float rand3 = UnityEngine.Random.Range(-((float)level.sx) / 2f + 0.7f + 1f, (((float)level.sx) / 2f) - 0.7f - 1f);
				brasero3.transform.localPosition = new Vector3(-(float)level.sy / 2f + 0.7f, 0.5f, rand3);
				brasero3.transform.SetParent(plateau.transform);
			} if (chooseWall == 3) {
				GameObject brasero4 = (GameObject)(Instantiate (decorations[1], Vector3.zero, Quaternion.identity));
				brasero4.name = "brasero4";
				brasero4.transform.SetParent(act.transform);
				brasero4.transform.localScale = Vector3.one;
				float rand3 = UnityEngine.Random.Range(-((float)level.sy) / 2f + 0.7f + 1f, (((float)level.sy) / 2f) - 0.7f - 1f);
				brasero4.transform.localPosition = new Vector3(rand3, 0.5f, (float)level.sx / 2f - 0.7f);
				brasero4.transform.SetParent(plateau.transform);
			}
		}

		//------ Create columns ----//
		int randCol = UnityEngine.Random.Range(1,11);
		// randCol (1 to 10) selects the column variant below and also the ceiling or sun
		// decoration further down; maxCol (0 to 2) is how many corner columns are placed.
		int maxCol = UnityEngine.Random.Range(0,3);

		// column1 is any corner 0 to 3; column2 is drawn from 0 to 2 and bumped by one when it
		// hits column1, which keeps the two corners different.
		if (maxCol > 0) {
			int column1 = 0, column2 = -1, column3 = -1, column4 = -1;

			column1 = UnityEngine.Random.Range(0,4);

			if (maxCol > 1) {
				column2 = UnityEngine.Random.Range(0,3);
				if (column2 == column1) {
					column2 += 1;
				}
			}

			if (maxCol > 2) {
				column3 = UnityEngine.Random.Range(0,3);
				if (column3 == column1) {
					column3 += 1;
				}
				if (column3 == column2) {
					column3 += 1;
				}
			}

			if (maxCol > 3) {
				column4 = UnityEngine.Random.Range(0,3);
				if (column4 == column1) {
					column4 += 1;
				}
				if (column4 == column2) {
					column4 += 1;
				}
				if (column4 == column3) {
					column4 += 1;
				}
			}

			// Each corner block builds one column when any chosen index names that corner. Blocks
			// 0 to 3 sit at the four corners, 0.7 in from the arena edge.
			if ((column1 == 0) || (column2 == 0) || (column3 == 0) || (column4 == 0)) {
				GameObject column = Instantiate(decorations[0], Vector3.zero, Quaternion.identity) as GameObject;
				Transform colPos = column.transform;
				// The column prefab has four variant children and only one is kept. For randCol 3
				// and 6 it is child 3, for 4 and 9 child 2, for 1 and 5 child 1, for 2 and 7 child
				// 0; 8 and 10 remove all four.
				switch (randCol) {
				case 3:
				case 6:
					Destroy(colPos.GetChild(0).gameObject);
					Destroy(colPos.GetChild(1).gameObject);
					Destroy(colPos.GetChild(2).gameObject);
					break;
				case 4:
				case 9:
					Destroy(colPos.GetChild(0).gameObject);
					Destroy(colPos.GetChild(1).gameObject);
					Destroy(colPos.GetChild(3).gameObject);
					break;
				case 1:
				case 5:
					Destroy(colPos.GetChild(0).gameObject);
					Destroy(colPos.GetChild(2).gameObject);
					Destroy(colPos.GetChild(3).gameObject);
					break;
				case 2:
				case 7:
					Destroy(colPos.GetChild(1).gameObject);
					Destroy(colPos.GetChild(2).gameObject);
					Destroy(colPos.GetChild(3).gameObject);
					break;
				default:
					Destroy(colPos.GetChild(0).gameObject);
					Destroy(colPos.GetChild(1).gameObject);
					Destroy(colPos.GetChild(2).gameObject);
					Destroy(colPos.GetChild(3).gameObject);
					break;
				}
				column.name = "colonne1";
				column.transform.SetParent(act.transform);
				column.transform.localScale = Vector3.one;
				column.transform.localPosition = new Vector3(-(float)level.sy / 2f + 0.7f, 0.5f, -(float)level.sx / 2f + 0.7f);
				// The int overload of Random.Range gives a whole-degree yaw from 0 to 359 for each
				// column.
				float randRot = UnityEngine.Random.Range(0,360);
				column.transform.localRotation = Quaternion.Euler(0, randRot, 0);
				ElementsSwitch eS2 = new ElementsSwitch ();
				eS2.type = SwitchType.colonne;
				eS2.renderer = column.GetComponent<MeshRenderer> ();
				elementsSwitch.Add (eS2);
				// Registered as colonne before reparenting, so the renderer stays in
				// elementsSwitch wherever the column ends up.
				column.transform.SetParent(plateau.transform);

			} if ((column1 == 1) || (column2 == 1) || (column3 == 1) || (column4 == 1)) {
				GameObject column = Instantiate(decorations[0], Vector3.zero, Quaternion.identity) as GameObject;
				Transform colPos = column.transform;
				switch (randCol) {
				case 3:
				case 6:
					Destroy(colPos.GetChild(0).gameObject);
					Destroy(colPos.GetChild(1).gameObject);
					Destroy(colPos.GetChild(2).gameObject);
					break;
				case 4:
				case 9:
					Destroy(colPos.GetChild(0).gameObject);
					Destroy(colPos.GetChild(1).gameObject);
					Destroy(colPos.GetChild(3).gameObject);
					break;
				case 1:
				case 5:
					Destroy(colPos.GetChild(0).gameObject);
					Destroy(colPos.GetChild(2).gameObject);
					Destroy(colPos.GetChild(3).gameObject);
					break;
				case 2:
				case 7:
					Destroy(colPos.GetChild(1).gameObject);
					Destroy(colPos.GetChild(2).gameObject);
					Destroy(colPos.GetChild(3).gameObject);
					break;
				default:
					Destroy(colPos.GetChild(0).gameObject);
					Destroy(colPos.GetChild(1).gameObject);
					Destroy(colPos.GetChild(2).gameObject);
					Destroy(colPos.GetChild(3).gameObject);
					break;
				}
				column.name = "colonne2";
				column.transform.SetParent(act.transform);
				column.transform.localScale = Vector3.one;
				column.transform.localPosition = new Vector3((float)level.sy / 2f - 0.7f, 0.5f, -(float)level.sx / 2f + 0.7f);
				float randRot = UnityEngine.Random.Range(0,360);
				column.transform.localRotation = Quaternion.Euler(0, randRot, 0);
				ElementsSwitch eS2 = new ElementsSwitch ();
				eS2.type = SwitchType.colonne;
				eS2.renderer = column.GetComponent<MeshRenderer> ();
				elementsSwitch.Add (eS2);
				column.transform.SetParent(plateau.transform);

			} if ((column1 == 2) || (column2 == 2) || (column3 == 2) || (column4 == 2)) {
				GameObject column = Instantiate(decorations[0], Vector3.zero, Quaternion.identity) as GameObject;
				Transform colPos = column.transform;
				switch (randCol) {
				case 3:
				case 6:
					Destroy(colPos.GetChild(0).gameObject);
					Destroy(colPos.GetChild(1).gameObject);
					Destroy(colPos.GetChild(2).gameObject);
					break;
				case 4:
				case 9:
					Destroy(colPos.GetChild(0).gameObject);
					Destroy(colPos.GetChild(1).gameObject);
					Destroy(colPos.GetChild(3).gameObject);
					break;
				case 1:
				case 5:
					Destroy(colPos.GetChild(0).gameObject);
					Destroy(colPos.GetChild(2).gameObject);
					Destroy(colPos.GetChild(3).gameObject);
					break;
				case 2:
				case 7:
					Destroy(colPos.GetChild(1).gameObject);
					Destroy(colPos.GetChild(2).gameObject);
					Destroy(colPos.GetChild(3).gameObject);
					break;
				default:
					Destroy(colPos.GetChild(0).gameObject);
					Destroy(colPos.GetChild(1).gameObject);
					Destroy(colPos.GetChild(2).gameObject);
					Destroy(colPos.GetChild(3).gameObject);
					break;
				}
				column.name = "colonne3";
				column.transform.SetParent(act.transform);
				column.transform.localScale = Vector3.one;
				column.transform.localPosition = new Vector3(-(float)level.sy / 2f + 0.7f, 0.5f, (float)level.sx / 2f - 0.7f);
				float randRot = UnityEngine.Random.Range(0,360);
				column.transform.localRotation = Quaternion.Euler(0, randRot, 0);
				ElementsSwitch eS2 = new ElementsSwitch ();
				eS2.type = SwitchType.colonne;
				eS2.renderer = column.GetComponent<MeshRenderer> ();
				elementsSwitch.Add (eS2);
				column.transform.SetParent(plateau.transform);

			} if ((column1 == 3) || (column2 == 3) || (column3 == 3) || (column4 == 3)) {
				GameObject column = Instantiate(decorations[0], Vector3.zero, Quaternion.identity) as GameObject;
				Transform colPos = column.transform;
				switch (randCol) {
				case 3:
				case 6:
					Destroy(colPos.GetChild(0).gameObject);
					Destroy(colPos.GetChild(1).gameObject);
					Destroy(colPos.GetChild(2).gameObject);
					break;
				case 4:
				case 9:
					Destroy(colPos.GetChild(0).gameObject);
					Destroy(colPos.GetChild(1).gameObject);
					Destroy(colPos.GetChild(3).gameObject);
					break;
				case 1:
				case 5:
					Destroy(colPos.GetChild(0).gameObject);
					Destroy(colPos.GetChild(2).gameObject);
					Destroy(colPos.GetChild(3).gameObject);
					break;
				case 2:
				case 7:
					Destroy(colPos.GetChild(1).gameObject);
					Destroy(colPos.GetChild(2).gameObject);
					Destroy(colPos.GetChild(3).gameObject);
					break;
				default:
					Destroy(colPos.GetChild(0).gameObject);
					Destroy(colPos.GetChild(1).gameObject);
					Destroy(colPos.GetChild(2).gameObject);
					Destroy(colPos.GetChild(3).gameObject);
					break;
				}
				column.name = "colonne4";
				column.transform.SetParent(act.transform);
				column.transform.localScale = Vector3.one;
				column.transform.localPosition = new Vector3((float)level.sy / 2f - 0.7f, 0.5f, (float)level.sx / 2f - 0.7f);
				float randRot = UnityEngine.Random.Range(0,360);
				column.transform.localRotation = Quaternion.Euler(0, randRot, 0);
				ElementsSwitch eS2 = new ElementsSwitch ();
				eS2.type = SwitchType.colonne;
				eS2.renderer = column.GetComponent<MeshRenderer> ();
				elementsSwitch.Add (eS2);
				column.transform.SetParent(plateau.transform);
			}
		}

		//------ Create Lantern ------//
		int maxSize = 0;
		// The longer side of the grid picks the camera preset in resizeGame.
		if (level.sx >= level.sy) {
			maxSize = level.sx;
		} else {
			maxSize = level.sy;
		}
		GameObject wall = null;
		// Reuses randCol, so the ceiling piece depends on the same roll as the column variant: 4
		// or 5 add a sun in daytime, 8 and 9 add one of two ceiling pieces, and every other value
		// adds nothing.
		switch (randCol) {
		case 4:
		case 5:
			if (home.isNight == false) {
				currentSun = (GameObject)(Instantiate(decorations[4], Vector3.zero, Quaternion.identity));
				// The sun is parented to the main camera, so it follows the view; ResetAll
				// destroys it.
				currentSun.transform.SetParent(Camera.main.transform);
				currentSun.transform.localScale = new Vector3 (1f, 2.5f, 1f);
				currentSun.transform.localPosition = new Vector3(0f, 0.24f, 0.6f);
				currentSun.transform.localRotation = Quaternion.identity;
			}
			break;
		case 7:
		case 10:
			break;
		case 8:
			wall = (GameObject)(Instantiate(decorations[3], Vector3.zero, Quaternion.identity));
			wall.transform.SetParent(act.transform);
			wall.transform.localScale = Vector3.one;
			// Ceiling pieces are placed 10 units above the arena in world space, laid flat by a 90
			// degree X turn, then kept in place under the plateau.
			wall.transform.position = act.transform.position + new Vector3(0f, 10f, 0f);
			wall.transform.localRotation = Quaternion.Euler(90,0,0);
			wall.transform.SetParent(plateau.transform);
			break;
		case 9:
			wall = (GameObject)(Instantiate(decorations[2], Vector3.zero, Quaternion.identity));
			wall.transform.SetParent(act.transform);
			wall.transform.localScale = Vector3.one;
			wall.transform.position = act.transform.position + new Vector3(0f, 10f, 0f);
			wall.transform.localRotation = Quaternion.Euler(90,0,0);
			wall.transform.SetParent(plateau.transform);
			break;
		}
	
		// Enables the colour button and spacing of every colour that has at least one monster,
		// with a grey disabled tint at alpha 200 where ResetAll uses alpha 0. Colours without
		// monsters stay hidden.
		foreach (List<Monster> ms in monsters) {
			foreach (Monster monster in ms) {
				Button btn = highlights [monster.color].transform.parent.GetComponent<Button> ();
				btn.gameObject.SetActive (true);
				spacings [monster.color].SetActive (true);
				btn.interactable = true;
				ColorBlock cb = new ColorBlock ();
				cb = btn.colors;
				cb.disabledColor = new Color32 (96, 96, 96, 200);
				btn.colors = cb;
				Prefs.Instance.switchBtnChildColor (btn);
				// On the first tutorial every colour button in use is highlighted.
				if (currentChapter == 0 && currentLevel == 1) {
					highlights [monster.color].SetActive (true);
				}
			}
		}
			
		// Runs after all monsters are registered so the undo helper sees the full starting board.
		undo.goCheckMonsters ();
		// Opens Update for this board; until now Update returns at once.
		isGenerate = true;
		isNight = false;
		currentGame = plateau;
		// Called only after elementsSwitch is complete for this board.
		home.switchRenderer();
		// The camera fit needs the final arena and plateau transforms, so it runs last.
		resizeGame(maxSize, act.transform, plateau.transform, Camera.main.transform);

	}

	/// <summary>
	/// Applies a hand-tuned arena offset, scale and maxZoom per board size. Sizes 6 to 12 have
	/// presets; any other size leaves the arena and zoom unchanged.
	/// </summary>
	private void resizeGame(int maxSize, Transform arena, Transform plateau, Transform camera) {
		//-------------- Fit Set all element on Camera ---------------//

		if (maxSize == 6) {
			// The zoom written here is the one SwitchView uses when it moves to the top view just
			// after.
			if (needReposGame) {
				arena.localPosition = new Vector3(-0.11f, -0.47f, 0.22f);
				maxZoom = new Vector3(-0.04f, 0.38f, -8.51f);
			}
			arena.localScale = new Vector3(0.423459f, 0.423459f, 0.423459f);
		} else if (maxSize == 7) {
			if (needReposGame) {
				arena.localPosition = new Vector3(-0.02f, -0.33f, -0.08f);
				maxZoom = new Vector3(-0.04f, 0.38f, -8.51f);
			}
			arena.localScale = new Vector3(0.3745399f, 0.3745399f, 0.3745399f);
		} else if (maxSize == 8) {
			if (needReposGame) {
				arena.localPosition = new Vector3(0.05f, -0.39f, 0.11991f);
				maxZoom = new Vector3(-0.04f, 0.53f, -10.15f);
			}
			arena.localScale = new Vector3(0.4319338f, 0.4319338f, 0.4319338f);
		} else if (maxSize == 9) {
			if (needReposGame) {
				arena.localPosition = new Vector3(-0.22f, -0.54f, -0.31f);
				maxZoom = new Vector3(0, 0.62f, -11f);
			}
			arena.localScale = new Vector3(0.4689779f, 0.4689779f, 0.4689779f);
		} else if (maxSize == 10) {
			if (needReposGame) {
				arena.localPosition = new Vector3(0.02f, -0.44f, -0.63f);
				maxZoom = new Vector3(0, 0.62f, -12.75f);
			}
			arena.localScale = new Vector3(0.546866f, 0.546866f, 0.546866f);
		} else if (maxSize == 11) {
			if (needReposGame) {
				arena.localPosition = new Vector3(0.12f, -0.45f, -0.43f);
				maxZoom = new Vector3(0, 0.71f, -14.68f);
			}
			arena.localScale = new Vector3(0.6302643f, 0.6302643f, 0.6302643f);
		} else if (maxSize == 12) {
			if (needReposGame) {
				arena.localPosition = new Vector3(0.13f, -0.71f, -0.32f);
				maxZoom = new Vector3(0, 0.71f, -16.12f);
			}
			arena.localScale = new Vector3(0.683296f, 0.683296f, 0.683296f);
		}

		// After a normal build, isTopView is false from the previous board's return to iso, so
		// SwitchView moves to topView with maxZoom. A hinted restart skips this and keeps the
		// current view.
		if (!useHint) {
			SwitchView();
		}
	}

	/// <summary>
	/// Returns all per-board state to its start values; createLevel, goHome and goLevelSelector
	/// call it before tearing down or building a board.
	/// </summary>
	public void ResetAll() {
		if (currentSun != null) {
			Destroy(currentSun);
		}
		isMoving = false;
		startTimer = Time.time;
		lastTimeClick = Time.time;
		inactiveTime = 0;
		gameTimer = 0;
		numberMove = 0;
		// Keeps useHint when the reset comes from HintUsed, so a hinted run stays marked through
		// its restart.
		if (!fromHint) { useHint = false; }

		haveUsedUndo = 0;

		// Must run before createLevel adds renderers; otherwise old renderers of destroyed objects
		// would stay in the list.
		elementsSwitch.Clear();
		stackOnTarget.Clear();
		isGenerate = false;

		canShowInGame = false;

		// Closes the pause popup through BtnPause so currentPopup and the in-game panel are
		// handled the same way as a manual resume.
		if (pause.activeSelf) {
			BtnPause ();
		}
		if (goodJob.activeSelf) { goodJob.SetActive(false); }
		currentPopup = null;
		GoodJobChecked = false;
		canMove = true;
		undo.reset();
		isPlayingSolution = false;
		currentMoveInSolution = 0;
		// Every colour button is hidden, disabled and given a transparent disabled tint;
		// createLevel re-enables only the colours present on the new board.
		for(int i = 0; i < highlights.Length; i++) {
			Button buttonHighlight = highlights [i].transform.parent.GetComponent<Button>();
			buttonHighlight.gameObject.SetActive(false);
			spacings [i].SetActive (false);
			highlights [i].SetActive (false);
			buttonHighlight.interactable = false;
			ColorBlock cb = new ColorBlock ();
			cb = buttonHighlight.colors;
			cb.disabledColor = new Color32(96, 96, 96, 0);
			buttonHighlight.colors = cb;
			Prefs.Instance.switchBtnChildColor(buttonHighlight);
		}
		// Re-enabled on every reset; createLevel turns it off again for tutorial boards.
		btn_hint.interactable = true;

		btnNext.interactable = true;
		// Returns the tutorial to its first step for each new board.
		tuto.step = 0;
	}

	/// <summary>
	/// True only when every monster's Monster3D reports isOnTarget, and also true when there are no
	/// monsters. The running counter pairs the found components with the monster lists in order.
	/// </summary>
	public bool endAnims {
		get {
			bool endAnim = true;
			// The found array must hold at least as many Monster3D objects as there are monsters
			// in all colour lists.
			Monster3D[] mns = FindObjectsOfType<Monster3D>();
			int i = 0;
			foreach (List<Monster> ms in monsters) {
				foreach (Monster monster in ms) {
					endAnim = endAnim && mns[i].isOnTarget;
					i++;
				}
			}
			return endAnim;
		}
	}

	/// <summary>
	/// Sets only the yaw and keeps the current X and Z angles: Bottom -90, Left 0, Right -180, Top
	/// 90 degrees; any other value leaves the transform unchanged.
	/// </summary>
	public override void tourne(Transform tr, Sens s) {
		switch (s) {
		case Sens.Bottom :
			tr.localRotation = Quaternion.Euler(tr.localEulerAngles.x, -90, tr.localEulerAngles.z);
			break;
		case Sens.Left:
			tr.localRotation = Quaternion.Euler(tr.localEulerAngles.x, 0, tr.localEulerAngles.z);
			break;
		case Sens.Right:
			tr.localRotation = Quaternion.Euler(tr.localEulerAngles.x, -180, tr.localEulerAngles.z);
			break;
		case Sens.Top :
			tr.localRotation = Quaternion.Euler(tr.localEulerAngles.x, 90, tr.localEulerAngles.z);
			break;
		}
	}

	/// <summary>
	/// Does nothing until a board is generated; then each frame tracks inactivity and play time,
	/// hides the deity banner on click, and starts the win sequence once.
	/// </summary>
	void Update() {
		if (!isGenerate) return;

		// Inactivity is only measured in chapters above 0 while in game with no banner showing.
		if (inGame.activeSelf && !onTarget.activeSelf && currentChapter > 0) {
			// Once more than 60 seconds pass without a click, this block stops running, so
			// inactiveTime freezes at that value for the rest of the board.
			if (inactiveTime <= 60) {
				inactiveTime = Time.time - lastTimeClick;
				if (Input.GetMouseButtonDown(0)) {
					lastTimeClick = Time.time;
				}
			}
		}

		// Any click while the banner shows skips its wait and moves to the next queued banner.
		if (Input.GetMouseButtonDown(0) && onTarget.activeSelf) {	// on click disparaît oe divinity unlocked
			hide_OnTargetNow ();
		}
		// Recomputed from startTimer rather than summed, so when updating resumes the timer again
		// counts all the time since the board was built.
		if (inGame.activeSelf && !onTarget.activeSelf) {
			gameTimer = Time.time - startTimer;
		}
		// When the base reports the puzzle solved, highlights go out and moves stop. The win popup
		// waits until every monster is on target, no banner is up or queued, and the game is not
		// paused.
		if (isGoodJob) {
			for(int i = 0; i < highlights.Length; i++) {
				highlights [i].SetActive (false);
			}
			canMove = false;
			// Sets GoodJobChecked before starting the coroutine, so later frames cannot start it
			// again; SwitchView returns the camera to the iso view.
			if (endAnims && !GoodJobChecked && !onTarget.activeSelf && stackOnTarget.Count == 0 && !pause.activeSelf) {
				GoodJobChecked = true;
				SwitchView();
				StartCoroutine(delay_GoodJob(1f));
			}
		}
	}

	/// <summary>
	/// A restart breaks the levelsInARow streak and adds to the retry count; the analytics event
	/// depends on which popup was open.
	/// </summary>
	public override void BtnReset() {
		Prefs.Instance.pref_levelsInARow.val = 0;
		retriesInARow++;
		if (goodJob.activeSelf) {
			CommonAnalytics.TrackGoodJobRetry(levelInfo);
		} else if (pause.activeSelf){
			CommonAnalytics.TrackPauseRetry(levelInfo);
		}
		base.BtnReset();
	}

	public override void BtnPass() {
		retriesInARow = 0;
		CommonAnalytics.TrackGoodJobNext(levelInfo);
		// During a tutorial run, Next uses the base behaviour while the next tutorial entry
		// contains "T" or when there is no next level in the pack; past the end of the pack it
		// also ends the run.
		if (launchTuto) {
			if ((currentLevel + 1) <= pack.Count && Prefs.Instance.pref_tutosData[currentLevel + 1].Contains("T")
				|| ((currentLevel + 1) > pack.Count)) {
				if ((currentLevel + 1) > pack.Count) {
					launchTuto = false;
				}
				base.BtnPass();
				return;
			}
		}
		// Tutorials 3 to 6 return to the chapter level that redirected to them, e.g. tutorial 3
		// goes back to chapter 1 level 1. createLevel then checks tutosData again and loads the
		// next unfinished tutorial, if any.
		if (currentChapter == 0) {
			switch (currentLevel) {
			case 1 :
				base.BtnPass();
				break;
			case 2 :
				base.BtnPass();
				break;
			case 3 :
				currentChapter = 1; currentLevel = 1; database = allPacks [currentChapter]; levelData = allPacks [currentChapter].lvls [currentLevel - 1];
				createLevel();
				break;
			case 4 :
				currentChapter = 1; currentLevel = 2; database = allPacks [currentChapter]; levelData = allPacks [currentChapter].lvls [currentLevel - 1];
				createLevel();
				break;
			case 5 :
				currentChapter = 2; currentLevel = 1; database = allPacks [currentChapter]; levelData = allPacks [currentChapter].lvls [currentLevel - 1];
				createLevel();
				break;
			case 6 :
				currentChapter = 2; currentLevel = 2; database = allPacks [currentChapter]; levelData = allPacks [currentChapter].lvls [currentLevel - 1];
				createLevel();
				break;
			}
		} else {
			base.BtnPass();
		}
	}

	/// <summary>
	/// Waits the given delay, then shows the win popup, updates stats, marks tutorial progress or
	/// awards up to three stars, and may open the rate or deity prompts.
	/// </summary>
	private IEnumerator delay_GoodJob(float delay) {
		yield return new WaitForSeconds (delay);

		// Five or more restarts before this win add one to fiveRetries; the counter then starts
		// again for the next board.
		if (retriesInARow >= 5) {
			Prefs.Instance.pref_fiveRetries.val++;
		}
		retriesInARow = 0;

		Sounds.Instance.StopCurrentMusic();
		SoundEventManager.I.Play(Sounds.Instance.jingle);
		currentPopup = goodJob;

		CommonAnalytics.TrackGoodJob( levelInfo );
		goodJob.SetActive(true);
		inGame.SetActive(false);

		// Played and streak counts only grow for chapter levels; a win counts as a victory only
		// when no hint was used.
		if (currentChapter != 0) {
			Prefs.Instance.pref_nbPlayed.val++;
			Prefs.Instance.pref_levelsInARow.val++;
			if (!useHint) {
				Prefs.Instance.pref_nbVictory.val++;
			}
		}

		// Tutorial wins hide stars and objectives and mark the tutorial "TT"; tutorials 1 and 2
		// also set the first letter of the next tutorial to T.
		if (currentChapter == 0) { // TUTORIEL
			lbl_goodJob.text = TextManager.translate ["res_good_job"];
			goodJob_btns.SetActive (true);
			lastLevel_holder.SetActive (false);
			foreach (Image img in stars) {
				img.gameObject.SetActive (false);
			}
			foreach (Text lbl in lbl_star) {
				lbl.transform.parent.gameObject.SetActive (false);
			}
			Prefs.Instance.pref_tutosData [currentLevel] = "TT";
			switch (currentLevel) {
			case 1:
			case 2:
				if (Prefs.Instance.pref_tutosData[currentLevel+1] != "TT") {
					Prefs.Instance.pref_tutosData [currentLevel + 1] = "T" + Prefs.Instance.pref_tutosData [currentLevel + 1].Substring (1, 1);
				}
				break;
			case 3:
			case 4:
			case 5:
				// On tutorials 3 to 5 during a tutorial run, Next is disabled and the run ends if
				// the following tutorial is not finished; tutorial 6 always ends a run this way.
				if (launchTuto && Prefs.Instance.pref_tutosData[currentLevel+1] != "TT") {
					btnNext.interactable = false;
					launchTuto = false;
				}
				break;
			case 6 :
				if (launchTuto) {
					btnNext.interactable = false;
					launchTuto = false;
				}
				break;
			}
		} else { 									// classique
			foreach (Image img in stars) {
				img.gameObject.SetActive (true);
			}
			foreach (Text lbl in lbl_star) {
				lbl.transform.parent.gameObject.SetActive (true);
			}
			// Objective labels show value and goal, e.g. "07/60" for 7 seconds, "12/10" for 12
			// moves against a 10-move solution, and "0/0" for undos.
			lbl_star [0].text = ((int)gameTimer).ToString("D2") + "/60";
			lbl_star [1].text = numberMove + "/" + levelData.solution.Count;
			lbl_star [2].text = haveUsedUndo.ToString() + "/0";
			// Each chapter has 10 slots, so the save index is (chapter - 1) * 10 + level - 1; e.g.
			// chapter 2 level 3 is entry 12. Letter 0 marks the level unlocked and letters 1 to 3
			// hold the three stars.
			string currentLevelData = Prefs.Instance.pref_levelsData[(currentChapter - 1) * 10 + currentLevel - 1];
			// The level is not the last one when index + 1 is below nbLevels; the next entry
			// (index + 1) then gets its first letter set to T to unlock it.
			if ((currentChapter - 1) * 10 + currentLevel < Prefs.nbLevels) { //si c'est pas le dernier level
				lbl_goodJob.text = TextManager.translate ["res_good_job"];
				goodJob_btns.SetActive (true);
				lastLevel_holder.SetActive (false);
				string nextLevelData = Prefs.Instance.pref_levelsData[(currentChapter - 1) * 10 + currentLevel];
				// Finishing level 10 while the next entry is still "FFFF" marks this chapter
				// complete, so this is only recorded the first time.
				if (currentLevel == 10 && nextLevelData == "FFFF") {
					Prefs.Instance.pref_chapterComplete.val = currentChapter;
				}
				Prefs.Instance.pref_levelsData[(currentChapter - 1) * 10 + currentLevel] = "T" + nextLevelData.Substring(1, nextLevelData.Length - 1);
			} else {
				// On the last level, the end screen replaces the Next buttons, and the chapter is
				// marked complete.
				CommonAnalytics.TrackEndScreen();
				lbl_goodJob.text = TextManager.translate ["res_congratulations"];
				lbl_lastLevel.text = TextManager.translate ["res_endgames"].Replace ("%1s", TextManager.translate ["app_name"]);
				goodJob_btns.SetActive (false);
				lastLevel_holder.SetActive (true);
				Prefs.Instance.pref_chapterComplete.val = currentChapter;
				// lastLevelWithAlDivinities grows only when every deity's petrification percent is
				// 0 or below.
				bool allDivinitiesActivate = true;
				for (int i = 0; i < CompagnonsManager.Instance.Divinites.Length; i++) {
					if (Prefs.Instance.pref_percentDivinitePetrif [i] > 0)
						allDivinitiesActivate = false;
				}
				if (allDivinitiesActivate)
					Prefs.Instance.pref_lastLevelWithAlDivinities.val++;
			}
			// Counts the stars earned on this win; anything under 3 resets the three-stars streak.
			int starCount = 0;

			//calcul du temps
			if (gameTimer < 60 && !useHint) {
				// Time star: under 60 seconds with no hint. It sets letter 1 of this level's entry
				// and adds to total stars and the fast stat each time it is earned, even on a
				// replay.
				stars [0].sprite = star [0];
				objectifs [0].sprite = objectif1 [0];
				lbl_star [0].color = lblStarColor [0];
				lbl_star [0].GetComponent<Outline>().enabled = false;
				starCount++;
				Prefs.Instance.pref_levelsData[(currentChapter - 1) * 10 + currentLevel - 1] = currentLevelData.Substring(0, 1) + "T" + currentLevelData.Substring(2, currentLevelData.Length - 2);
				// Reread after each write so the next Substring edits the updated string; without
				// this, a later star would put the earlier letter back.
				currentLevelData = Prefs.Instance.pref_levelsData[(currentChapter - 1) * 10 + currentLevel - 1];
				Prefs.Instance.pref_totalStars.val++;
				Prefs.Instance.pref_fast.val++;
			}
			else {
				stars [0].sprite = star [1];
				objectifs [0].sprite = objectif1 [1];
				lbl_star [0].color = lblStarColor [1];
				lbl_star [0].GetComponent<Outline>().enabled = true;
			}
			//calcul des mouvements
			if (numberMove <= levelData.solution.Count && !useHint) {
				// Move star: a move count at most the solution length with no hint sets letter 2.
				stars [1].sprite = star [0];
				objectifs [1].sprite = objectif2 [0];
				lbl_star [1].color = lblStarColor [0];
				lbl_star [1].GetComponent<Outline>().enabled = false;
				starCount++;
				Prefs.Instance.pref_levelsData[(currentChapter - 1) * 10 + currentLevel - 1] = currentLevelData.Substring(0, 2) + "T" + currentLevelData.Substring(3, currentLevelData.Length - 3);
				currentLevelData = Prefs.Instance.pref_levelsData[(currentChapter - 1) * 10 + currentLevel - 1];
				Prefs.Instance.pref_totalStars.val++;
			}
			else {
				stars [1].sprite = star [1];
				objectifs [1].sprite = objectif2 [1];
				lbl_star [1].color = lblStarColor [1];
				lbl_star [1].GetComponent<Outline>().enabled = true;
			}
			//calcul des undo
			if (haveUsedUndo == 0 && !useHint) {
				// Undo star: no undo and no hint sets letter 3. If the player also went 60 seconds
				// without clicking, the thinker stat grows.
				if (inactiveTime >= 60) {
					Prefs.Instance.pref_thinker.val++;
				}
				stars [2].sprite = star [0];
				objectifs [2].sprite = objectif3 [0];
				lbl_star [2].color = lblStarColor [0];
				lbl_star [2].GetComponent<Outline>().enabled = false;
				starCount++;
				Prefs.Instance.pref_levelsData[(currentChapter - 1) * 10 + currentLevel - 1] = currentLevelData.Substring(0, 3) + "T" + currentLevelData.Substring(4, currentLevelData.Length - 4);
				currentLevelData = Prefs.Instance.pref_levelsData[(currentChapter - 1) * 10 + currentLevel - 1];
				Prefs.Instance.pref_totalStars.val++;
				Prefs.Instance.pref_noUndo.val++;
			}
			else {
				stars [2].sprite = star [1];
				objectifs [2].sprite = objectif3 [1];
				lbl_star [2].color = lblStarColor [1];
				lbl_star [2].GetComponent<Outline>().enabled = true;
			}

			if (starCount != 3) {
				Prefs.Instance.pref_threeStarsInARow.val = 0;
			}

			// Message final (ask4rate ou queteUnlock)
			if (!pluginUtils.ask4Rate_never.val && Prefs.Instance.pref_nbPlayed.val % nbAsk4Rate == 0) { // tous les 5 jeux
				// Offers the rate prompt every 5th played level unless the player chose never; the
				// deity prompt below is skipped whenever this prompt is showing.
				home.goAsk4Rate (false);
			}
			bool ask4rate = home.ask4rate.activeSelf;
			// Every 3rd played level, the deity release prompt opens if any of the four deities
			// still has a petrification percent above 0.
			if (Prefs.Instance.pref_nbPlayed.val % 3 == 0 && !ask4rate) {	// tous les 3 level
				if (Prefs.Instance.pref_percentDivinitePetrif[0] > 0
				||  Prefs.Instance.pref_percentDivinitePetrif[1] > 0
				||  Prefs.Instance.pref_percentDivinitePetrif[2] > 0
				||  Prefs.Instance.pref_percentDivinitePetrif[3] > 0) {
					PluginScript.Instance.track ("GoodJob/AskReleaseDeity");
					askReleaseGod.SetActive (true);
					for (int i = 0; i < godBtn.Length; i++) {
						godBtn [i].text = CompagnonsManager.Instance.diviniteNames [i];
						godBtn [i].color = CompagnonsManager.Instance.DiviniteColor [i];
						// A deity's button is enabled only while its percent is above 0, so
						// already released deities cannot be picked.
						if (Prefs.Instance.pref_percentDivinitePetrif [i] <= 0) {
							AdvancedButton advBtn = godBtn [i].transform.parent.GetComponent<AdvancedButton> ();
							advBtn.interactable = false;
						}else {
							AdvancedButton advBtn = godBtn [i].transform.parent.GetComponent<AdvancedButton> ();
							advBtn.interactable = true;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Logs the end-screen rating choice, then hands over to the platform rating call.
	/// </summary>
	public void EndGameRate() {
		CommonAnalytics.TrackEndScreenRate();
		PluginScript.Instance.rate ();
	}

	public void Close_AskReleasePopup() {
		askReleaseGod.SetActive (false);
	}

	// View Est IsoTop
	public void SwitchView() {
		// Alternates between top view with maxZoom and iso view with minZoom; each call moves to
		// the view opposite the current isTopView.
		if (isTopView == false) {
			home.camAnim.startAnimCamView (topView);
			home.camAnim.startAnimCamZoom(maxZoom);

			isTopView = true;
		} else {
			home.camAnim.startAnimCamView (isoView);
			home.camAnim.startAnimCamZoom(minZoom);

			isTopView = false;
		}
	}
			
	/// <summary>
	/// Toggles the pause popup. Opening is refused while moves are blocked, e.g. during the win
	/// sequence. Closing shows the in-game panel again only when canShowInGame is set.
	/// </summary>
	public void BtnPause() {
		bool isPaused = pause.activeSelf;
		if (!isPaused) {
			if (!canMove) { return; }
			CommonAnalytics.TrackPause( levelInfo );
			currentPopup = pause;
			inGame.SetActive(false);
		}
		else {
			currentPopup = null;
			if (canShowInGame) {
				CommonAnalytics.TrackPauseResume(levelInfo);
				inGame.SetActive(true);
			}
		}
		pause.SetActive(!isPaused);
	}

	public void BtnHint() {
		// Once a solution is under way, the button only advances the highlight, without spending a
		// hint again.
		if (currentMoveInSolution != 0 || isPlayingSolution) {	// si déjà commencé la solution
			HintUsed();
			return;
		}
		// Not allowed while moves are blocked.
		if (!canMove) {
			return;
		}
		// Refreshes the hint count before it is checked.
		Prefs.Instance.checkForNewHint ();

		// A level already paid for, by hint or by video, uses the save flag at the same (chapter -
		// 1) * 10 + level - 1 index as the stars, and replays for free.
		if (Prefs.Instance.pref_NbHints.val > 0 || Prefs.Instance.pref_levelWithHintUsed [(currentChapter - 1) * 10 + currentLevel - 1]) {

			// The first hint on a level spends one hint, stamps the time and marks the level as
			// paid.
			if (!Prefs.Instance.pref_levelWithHintUsed [(currentChapter - 1) * 10 + currentLevel - 1]) {
				Prefs.Instance.pref_lastHintUsed.val = System.DateTime.Now;
				CommonAnalytics.HintOK24h (levelInfo);
				Prefs.Instance.pref_NbHints.val--;
				Prefs.Instance.pref_levelWithHintUsed [(currentChapter - 1) * 10 + currentLevel - 1] = true;
			}
			HintUsed();
			canShowInGame = true;
		} else if (Prefs.Instance.pref_NbHints.val == 0 && !Prefs.Instance.pref_levelWithHintUsed [(currentChapter - 1) * 10 + currentLevel - 1]) {
			// With no hints left, a ready reward video is offered in the hint popup; otherwise the
			// countdown popup starts, and the null check keeps only one countdown running.
			if (VideoReward.Instance.IsReady()) {
				// e.g. chapter 2 level 3 gives "002-003".
				levelTrack = currentChapter.ToString ("D3") + "-" + currentLevel.ToString ("D3");

				CommonAnalytics.TrackUnityAds ("Hint/" + levelTrack);

				hintPopupDesc.text = TextManager.translate ["res_video_solution"];
				hintPopupOk.text = TextManager.translate ["res_quit_yes"];
				icnVideo.SetActive (true);
				popupHint.SetActive (true);
				currentPopup = popupHint;
			} else {
				CommonAnalytics.HintRequest24(levelInfo);
				if (courHintCounter == null) {
					StartCoroutine (courHintCounter = hintCounter (0));
				}
			}
		}
	}

	/// <summary>
	/// Handle of the running countdown; stored so closePopupHint can stop it and so BtnHint does
	/// not start a second one.
	/// </summary>
	private IEnumerator courHintCounter = null;
	/// <summary>
	/// Clears its handle after the wait. If there are still no hints and no video, it shows the
	/// time left and restarts itself every second. When a hint or video becomes available, it stops
	/// without closing the popup.
	/// </summary>
	private IEnumerator hintCounter(float delay) {
		yield return new WaitForSeconds (delay);
		courHintCounter = null;
		Prefs.Instance.checkForNewHint ();
		if ((Prefs.Instance.pref_NbHints.val <= 0 && !VideoReward.Instance.IsReady())) {
			DateTime dt = Prefs.Instance.pref_lastHintUsed.val;
			// Time left is 8 hours from the last hint used, as HH:MM:SS; e.g. last use 6 h 30 min
			// ago shows about 01:30:00.
			TimeSpan dif = dt.AddHours(8) - DateTime.Now;
			string timeLeft = String.Format ("{0:D2}:{1:D2}:{2:D2}", dif.Hours, dif.Minutes, dif.Seconds);
			hintPopupDesc.text = TextManager.translate ["hintDelay"].Replace ("%1s", timeLeft);
			hintPopupOk.text = TextManager.translate ["res_next"];
			icnVideo.SetActive (false);
			popupHint.SetActive (true);
			currentPopup = popupHint;
			StartCoroutine (courHintCounter = hintCounter (1));
		}
	}

	/// <summary>
	/// The OK button on the video popup (matched by its text) starts the reward video when no hints
	/// are left. Any other close hides the popup and logs a declined video if the video offer was
	/// showing and not watched.
	/// </summary>
	public void closePopupHint(bool isOkButton = false) {
		if (courHintCounter != null) {
			StopCoroutine (courHintCounter);
			courHintCounter = null;
		}
		// The popup text identifies the video offer, because the Skipped and Failed callbacks
		// change the text; after such a change, OK just closes the popup.
		if (isOkButton && Prefs.Instance.pref_NbHints.val == 0 && hintPopupDesc.text == TextManager.translate ["res_video_solution"]) {
			if (VideoReward.Instance.IsReady()) {
				CommonAnalytics.TrackUnityAdsYes ("Hint/" + levelTrack);
				VideoReward.Instance.Show(videoHintCallBack);
			} else {
				popupHint.SetActive (false);
				if (currentPopup == popupHint) {
					currentPopup = null;
				}
			}
		} else {
			if (icnVideo.activeSelf && !videoWatched) {
				CommonAnalytics.TrackUnityAdsNo ("Hint/" + levelTrack);
			}
			popupHint.SetActive (false);
			if (currentPopup == popupHint) {
				currentPopup = null;
			}
		}
		// Cleared on every close, so the next video offer starts as not watched.
		videoWatched = false;
	}

	/// <summary>
	/// Handles the ad result. Finished marks the level paid, closes the popup and starts the
	/// solution. Skipped and Failed keep the popup open with a no-video message.
	/// </summary>
	private void videoHintCallBack(ShowResult result)
	{
		switch (result)
		{
		// videoWatched is set before closePopupHint so the close does not log a decline.
		case ShowResult.Finished:
			CommonAnalytics.TrackUnityAdsReward ("Hint/" + levelTrack);
			Prefs.Instance.pref_levelWithHintUsed [(currentChapter - 1) * 10 + currentLevel - 1] = true;
			videoWatched = true;
			closePopupHint ();
			HintUsed();
			canShowInGame = true;
			break;
		case ShowResult.Skipped:
			CommonAnalytics.TrackUnityAdsSkipped ("Hint/" + levelTrack);
			hintPopupDesc.text = TextManager.translate ["res_UnityAds_novideoavaible"];
			hintPopupOk.text = TextManager.translate ["res_next"];
			break;
		case ShowResult.Failed:
			CommonAnalytics.TrackUnityAdsFailed ("Hint/" + levelTrack);
			hintPopupDesc.text = TextManager.translate ["res_UnityAds_novideoavaible"];
			hintPopupOk.text = TextManager.translate ["res_next"];
			break;
		}
	}

	/// <summary>
	/// Starts or continues the solution. The first time, it resets the board to its start; then
	/// only the button of the colour at solution[currentMoveInSolution] stays enabled and lit.
	/// </summary>
	private void HintUsed() {
		// fromHint must be true before BtnReset so that ResetAll keeps useHint set.
		fromHint = true;
		useHint = true;
		// Only the first call resets the board; later calls come from the colour listener after a
		// correct move and must keep the progress.
		if (currentMoveInSolution == 0 && !isPlayingSolution) {
			BtnReset();
		}
		btn_hint.interactable = false;
		btn_undo.interactable = false;
		isPlayingSolution = true;
		// After the last solution move, currentMoveInSolution equals Count and no button changes,
		// so the highlights from the final step stay until the win clears them.
		if (levelData.solution.Count > 0 && currentMoveInSolution < levelData.solution.Count) {
			for(int i = 0; i < highlights.Length; i++) {
				if (i != levelData.solution [currentMoveInSolution]) {
					highlights [i].SetActive (false);
					highlights [i].transform.parent.GetComponent<Button> ().interactable = false;
					Prefs.Instance.switchBtnChildColor (highlights [i].transform.parent.GetComponent<Button> ());
				} else {
					highlights [i].SetActive (true);
					highlights [i].transform.parent.GetComponent<Button> ().interactable = true;
					Prefs.Instance.switchBtnChildColor (highlights [i].transform.parent.GetComponent<Button> ());
				}
			}
		}
		// Cleared here so that later ordinary resets reset useHint again.
		fromHint = false;
	}

	/// <summary>
	/// Returns from the deity screen to the win popup and clears the fromInGame flag that
	/// auto_backToInGame set.
	/// </summary>
	public void backToGame() {
		// Stops the string-named coroutine, which only affects a run started by that same name.
		StopCoroutine("auto_backToInGame");
		goodJob.SetActive(true);
		home.autel.SetActive(false);
		CompagnonsManager.Instance.fromInGame = false;
	}

	/// <summary>
	/// Flags the deity screen as opened from the game, then returns to the win popup after 5
	/// seconds.
	/// </summary>
	public IEnumerator auto_backToInGame() {
		CompagnonsManager.Instance.fromInGame = true;
		yield return new WaitForSeconds (5.0f);
		backToGame();
	}

	public void goHome() {
		// Which analytics event is sent depends on whether the end screen is showing.
		if (lastLevel_holder.activeSelf) {
			CommonAnalytics.TrackEndScreenHome();
		} else {
			CommonAnalytics.TrackGoodJobHome (levelInfo);
		}
		retriesInARow = 0;
		Prefs.Instance.pref_levelsInARow.val = 0;
		goodJob.SetActive(false);
		ResetAll();
		DestroyArena();
		inGame.SetActive(false);

		home.goHome();
	}

	/// <summary>
	/// Leaves the board for the level selector and moves the camera to the menu angle and zoom. A
	/// new player in tutorials 1 to 3 with any of them unfinished gets the tutorial screen instead.
	/// </summary>
	public void goLevelSelector() {
		if (goodJob.activeSelf) {
			CommonAnalytics.TrackGoodJobHome (levelInfo);
		} else if (pause.activeSelf){
			CommonAnalytics.TrackPauseHome (levelInfo);
		}
		retriesInARow = 0;
		Prefs.Instance.pref_levelsInARow.val = 0;
		home.camAnim.startAnimCamView (menuView);
		home.camAnim.startAnimCamZoom (menuZoom);

		ResetAll();
		DestroyArena();
		inGame.SetActive(false);
		// nbPlayed is 0 only when no chapter level has been won yet, since delay_GoodJob counts
		// only chapter wins.
		if (Prefs.Instance.pref_nbPlayed.val == 0 && currentChapter == 0 && (currentLevel == 1 || currentLevel == 2 || currentLevel == 3) && 
			(Prefs.Instance.pref_tutosData [1] != "TT" 
				|| Prefs.Instance.pref_tutosData [2] != "TT" 
				|| Prefs.Instance.pref_tutosData [3] != "TT")) {
			home.tutorial.SetActive (true);
		} else {
			levelSelector.SetActive(true);
		}

		Sounds.Instance.SwitchMusic_Home();
	}

	/// <summary>
	/// Removes every child except targetCam in play mode; in the editor it destroys all children at
	/// once. With only one child, nothing is removed.
	/// </summary>
	private void DestroyArena () {
		if (transform.childCount > 1) {
			foreach (Transform tr in transform) {
				// Destroy is deferred to the end of the frame during play, so the children are
				// still there while this loop runs.
				if (Application.isPlaying) {
					if (tr != targetCam)
						Destroy(tr.gameObject);
				} else {
					DestroyImmediate(tr.gameObject);
				}
			}
		}
	}

	/* TARGET DIVINITE */
	public void goPlay_TargetAnim () {
		// Shows the banner for the deity at the head of stackOnTarget only when none is showing;
		// queued entries wait for hide_OnTargetNow to show them in turn.
		if (!onTarget.activeSelf) {
			bannerOnTarget.sprite = CompagnonsManager.Instance.DivinitesBanner [stackOnTarget [0]];
			bannerFX.localPosition = new Vector2 (0, bannerFX.localPosition.y);
			divinityPortraitOnTarget.sprite = CompagnonsManager.Instance.DivinitesPortrait [stackOnTarget [0]];
			divinityNameOnTarget.text = CompagnonsManager.Instance.diviniteNames [stackOnTarget[0]];
			divinityNameOnTarget.transform.GetChild(0).GetComponent<Text>().text = TextManager.translate["onTarget"].Replace ("%1s", divinityNameOnTarget.text);
			divinityNameOnTarget.color = CompagnonsManager.Instance.DiviniteColor [stackOnTarget[0]];
			// Deities 0 and 1 anchor the name on the right and slide the portrait in from the
			// left; 2 and 3 mirror this. Each sets its own portrait size and offset.
			switch (stackOnTarget [0]) { 
			case 0:
					divinityNameOnTarget.rectTransform.anchorMax = divinityNameOnTarget.rectTransform.anchorMin = new Vector2 (1, 0.5f);
					divinityNameOnTarget.rectTransform.pivot = new Vector2 (1, 0);
					divinityNameOnTarget.rectTransform.anchoredPosition = new Vector2 (-50, 30);
					divinityPortraitOnTarget.rectTransform.sizeDelta = new Vector2 (650, 854);
					divinityPortraitOnTarget.rectTransform.anchoredPosition = new Vector2 (-20, 135); 
					onTarget.GetComponent<Pan>().anim[3].mode = Pan.Transition.MoveToLeft;
					onTarget.GetComponent<Pan>().anim[3].startPos = -(Screen.width * 1.7f);
					onTarget.GetComponent<Pan>().anim[3].init();
					onTarget.GetComponent<Pan>().anim[4].mode = Pan.Transition.MoveToRight;
					onTarget.GetComponent<Pan>().anim[4].init();
				break;
			case 1:
					divinityNameOnTarget.rectTransform.anchorMax = divinityNameOnTarget.rectTransform.anchorMin = new Vector2 (1, 0.5f);
					divinityNameOnTarget.rectTransform.pivot = new Vector2 (1, 0);
					divinityNameOnTarget.rectTransform.anchoredPosition = new Vector2 (-50, 30);
					divinityPortraitOnTarget.rectTransform.sizeDelta = new Vector2 (875, 854);
					divinityPortraitOnTarget.rectTransform.anchoredPosition = new Vector2 (107, 100);
					onTarget.GetComponent<Pan>().anim[3].mode = Pan.Transition.MoveToLeft;
					onTarget.GetComponent<Pan>().anim[3].startPos = -(Screen.width * 2.2f);
					onTarget.GetComponent<Pan>().anim[3].init();
					onTarget.GetComponent<Pan>().anim[4].mode = Pan.Transition.MoveToRight;
					onTarget.GetComponent<Pan>().anim[4].init();
				break;
			case 2:
					divinityNameOnTarget.rectTransform.anchorMax = divinityNameOnTarget.rectTransform.anchorMin = new Vector2 (0, 0.5f);
					divinityNameOnTarget.rectTransform.pivot = new Vector2 (0, 0);
					divinityNameOnTarget.rectTransform.anchoredPosition = new Vector2(50, 30);
					divinityPortraitOnTarget.rectTransform.sizeDelta = new Vector2(825, 854);
					divinityPortraitOnTarget.rectTransform.anchoredPosition = new Vector2(65, 90);
					onTarget.GetComponent<Pan>().anim[3].mode = Pan.Transition.MoveToRight;
					onTarget.GetComponent<Pan>().anim[3].startPos = Screen.width * 1.7f;
					onTarget.GetComponent<Pan>().anim[3].init();
					onTarget.GetComponent<Pan>().anim[4].mode = Pan.Transition.MoveToLeft;
					onTarget.GetComponent<Pan>().anim[4].init();
				break;
			case 3:
					divinityNameOnTarget.rectTransform.anchorMax = divinityNameOnTarget.rectTransform.anchorMin = new Vector2 (0, 0.5f);
					divinityNameOnTarget.rectTransform.pivot = new Vector2 (0, 0);
					divinityNameOnTarget.rectTransform.anchoredPosition = new Vector2(50, 30);
					divinityPortraitOnTarget.rectTransform.sizeDelta = new Vector2(840, 854);
					divinityPortraitOnTarget.rectTransform.anchoredPosition = new Vector2(85, 14);
					onTarget.GetComponent<Pan>().anim[3].mode = Pan.Transition.MoveToRight;
					onTarget.GetComponent<Pan>().anim[3].startPos = Screen.width * 1.7f;
					onTarget.GetComponent<Pan>().anim[3].init();
					onTarget.GetComponent<Pan>().anim[4].mode = Pan.Transition.MoveToLeft;
					onTarget.GetComponent<Pan>().anim[4].init();
				break;
			}
			// The deity's rock sound plays unless that same sound started less than half a second
			// ago, so quick repeats do not stack.
			if (!SoundEventManager.I.findcfg (Sounds.Instance.sfx_rockInTarget[ stackOnTarget[0]]).isPlaying ||
				(SoundEventManager.I.findcfg (Sounds.Instance.sfx_rockInTarget [stackOnTarget [0]]).isPlaying && SoundEventManager.I.findcfg (Sounds.Instance.sfx_rockInTarget [stackOnTarget [0]]).playedTime > 0.5f)) {
				SoundEventManager.I.PlayMulti (Sounds.Instance.sfx_rockInTarget [stackOnTarget [0]]);
			}
			SoundEventManager.I.PlayMulti (Sounds.Instance.freeDivinity);
			onTarget.SetActive (true);
			// Counts banners shown in one chain; hide_OnTargetNow resets it once the queue is
			// empty.
			Prefs.Instance.pref_divinitiesInOneMove.val++;
			// Started by name so that hide_OnTargetNow can cancel it with StopCoroutine by the
			// same name.
			StartCoroutine ("delayHide_OnTarget", animLenght);
		}
	}

	/// <summary>
	/// Needs at least one queued entry, since it removes the head. It is only reached while the
	/// banner is up, after goPlay_TargetAnim has read that head.
	/// </summary>
	public void hide_OnTargetNow () {
		StopCoroutine ("delayHide_OnTarget");
		onTarget.SetActive (false);
		stackOnTarget.RemoveAt (0);
		// The next banner waits for the panel's first exit delay plus 0.1 s so the closing
		// animation can finish first.
		if (stackOnTarget.Count > 0) {
			StartCoroutine (delayShowAgain_OnTarget (onTarget.GetComponent<Pan> ().anim [0].delayOut + 0.1f));
		} else {
			Prefs.Instance.pref_divinitiesInOneMove.val = 0;
		}
	}

	/// <summary>
	/// Auto-hides the banner after animLenght seconds (2 by default) unless a click hides it first.
	/// </summary>
	private IEnumerator delayHide_OnTarget (float delay) {
		yield return new WaitForSeconds (delay);
		hide_OnTargetNow ();
	}

	/// <summary>
	/// Shows the next queued banner after the delay; onTarget is already hidden, so
	/// goPlay_TargetAnim passes its check.
	/// </summary>
	private IEnumerator delayShowAgain_OnTarget (float delay) {
		yield return new WaitForSeconds (delay);
		goPlay_TargetAnim ();
	}
}
