/*
 * Drives one level-select button: updateState is called from outside with a state and three star
 * flags, then sets the sprite, size, text, collider, stars and click sound. The parent object must
 * carry a Chapter whose pack.lvls supplies level data, and levelNum is 1-based. In tutorial mode,
 * Awake takes Home and the button only toggles interactable. Otherwise Awake takes SwitchChapter
 * and the Animator, and Update enables the animation only between LS.left and LS.right. ClickLevel
 * copies the level into the inGame object and calls goInGame.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour {
	public enum LevelStates {
		locked,
		unlocked,
		lastUnlocked
	};
	
	[Header("Elements")]
	public Image background;
	public Text num;
	public GameObject starsHolder;
	public Image star1;
	public Image star2;
	public Image star3;
	public RectTransform collider;
	public GameObject locked;

	[Header("Sprites")]
	public Color textColorUnlocked;
	public Color outlineColorUnlocked;
	public Color textColorLastUnlocked;
	public Color outlineColorLastUnlocked;
	public Sprite levelLocked;
	public Sprite levelUnlocked;
	public Sprite lastLevelUnlocked;
	public Sprite starOn;
	public Sprite starOff;

	private Vector2	initMinColliderSize;
	private Vector2 initMaxColliderSize;

	[Header("Other")]
	public float scaleLock = 125f;
	public float scaleUnlock = 150f;
	public float scaleLastLevel = 300f;
	public float starsPosLastLevel = 15f;
	public int textSizeLastLevel = 60;
	public int initTextSize = -1;
	
	public int levelNum;
	public LevelStates levelState;
	public LevelData lvlData;
	private SwitchChapter LS;
	private Animator anim;
	public bool isTuto;
	private Home home;
	AdvancedButton btn;
	/// <summary>
	/// Tutorial buttons never set LS or anim, so Update and the non-tutorial branch of ClickLevel
	/// must not run for them.
	/// </summary>
	void Awake () {
		if (isTuto) {
			home = CompagnonsManager.Instance.home;
		} else {
			LS = FindObjectOfType<SwitchChapter> ();
			anim = GetComponent<Animator> ();
			anim.SetBool ("Enabled", false);
		}
	}
	void Start () {
	}
	public void updateState (LevelStates states, bool haveStar1 = false, bool haveStar2 = false, bool haveStar3 = false) {
		levelState = states;
		// A levelNum past the end of the pack forces locked with no stars; otherwise it indexes
		// lvls at levelNum-1, e.g. level 1 reads lvls[0].
		if (levelNum > transform.parent.GetComponent<Chapter> ().pack.lvls.Count) { // lock it !!!
			levelState = LevelStates.locked;
			haveStar3 = haveStar2 = haveStar1 = false;
		} else
			lvlData = transform.parent.GetComponent<Chapter> ().pack.lvls [levelNum - 1];
		// The button is looked up once and cached: tutorial buttons carry AdvancedButton
		// themselves, the others carry it on the collider.
		if (btn == null) {
			if (isTuto)
				btn = GetComponent<AdvancedButton> ();
			else
				btn = collider.GetComponent<AdvancedButton> ();
		}
		// Tutorial buttons stop here, so none of the visual setup below applies to them.
		if (isTuto && btn != null) {
			switch (levelState) {
			case LevelStates.locked:
				btn.interactable = false;
				break;
			case LevelStates.unlocked:
			case LevelStates.lastUnlocked:
				btn.interactable = true;
				break;
			default:
				break;
			}
			return;
		}
		if (!isTuto && btn != null) {
			switch (levelState) {
			case LevelStates.locked:
				btn.clipSound = Sounds.Instance.sfx_locked;
				break;
			case LevelStates.unlocked:
			case LevelStates.lastUnlocked:
				btn.clipSound = Sounds.Instance.sfx_click;
				break;
			default:
				break;
			}
		}
		if (btn != null && btn.ui == null) {
			btn.ui = FindObjectOfType<UI> ();
		}
		// The -1 sentinel makes the first call record the prefab's text size and collider offsets,
		// so the unlocked case can restore them after a lastUnlocked call has changed them.
		if (initTextSize == -1) {
			initTextSize = num.resizeTextMaxSize;
			initMinColliderSize = collider.offsetMin;
			initMaxColliderSize = collider.offsetMax;
		}
		num.text = levelNum.ToString ();

		// The button is hidden when the pack has fewer levels than levelNum, and shown again
		// otherwise because an earlier call may have hidden it.
		if (transform.parent.GetComponent<Chapter> ().pack.lvls.Count < levelNum) {
			gameObject.SetActive (false);
			return;
		} else if (!gameObject.activeSelf)
			gameObject.SetActive (true);
		switch (levelState) {
		case LevelStates.locked:
			background.sprite = levelLocked;
			num.gameObject.SetActive (false);
			starsHolder.SetActive (false);
			locked.SetActive (true);
			background.rectTransform.sizeDelta = new Vector2 (scaleLock, scaleLock);
			break;

		case LevelStates.unlocked:
			background.sprite = levelUnlocked;
			num.gameObject.SetActive (true);
			starsHolder.SetActive (true);
			locked.SetActive (false);
			background.rectTransform.sizeDelta = new Vector2 (scaleUnlock, scaleUnlock);
			num.color = textColorUnlocked;
			num.GetComponent<Outline> ().effectColor = outlineColorUnlocked;
			starsHolder.GetComponent<RectTransform> ().offsetMax = new Vector2 (0f, 0f);
			num.rectTransform.offsetMin = new Vector2 (0f, 0f);
			num.resizeTextMaxSize = initTextSize;
			collider.offsetMin = initMinColliderSize;
			collider.offsetMax = initMaxColliderSize;
			break;

		case LevelStates.lastUnlocked:
			background.sprite = lastLevelUnlocked;
			num.gameObject.SetActive (true);
			starsHolder.SetActive (true);
			locked.SetActive (false);
			background.rectTransform.sizeDelta = new Vector2 (scaleLastLevel, scaleLastLevel);
			num.color = textColorLastUnlocked;
			num.GetComponent<Outline> ().effectColor = outlineColorLastUnlocked;
			// Stars and number move down by starsPosLastLevel to fit the larger background.
			starsHolder.GetComponent<RectTransform> ().offsetMax = new Vector2 (0, -starsPosLastLevel);
			num.rectTransform.offsetMin = new Vector2 (0, -starsPosLastLevel);
			num.resizeTextMaxSize = textSizeLastLevel;
			// With the defaults, 150/300*9 = 4.5, so the collider offsets grow to 4.5 times their
			// recorded values.
			collider.offsetMin = initMinColliderSize * (scaleUnlock / scaleLastLevel) * 9f;
			collider.offsetMax = initMaxColliderSize * (scaleUnlock / scaleLastLevel) * 9f;
			break;

		default:
			break;
		}
		// HANDLE STARS
		if (transform.parent.GetComponent<Chapter> ().numChapter == 0) {
			num.rectTransform.offsetMin = new Vector2 (0, -(starsPosLastLevel * 2f));
			star1.gameObject.SetActive (false);
			star2.gameObject.SetActive (false);
			star3.gameObject.SetActive (false);
		} else {
			if (!haveStar1) {
				star1.sprite = starOff;
			} else {
				star1.sprite = starOn;
			}
			if (!haveStar2) {
				star2.sprite = starOff;
			} else {
				star2.sprite = starOn;
			}
			if (!haveStar3) {
				star3.sprite = starOff;
			} else {
				star3.sprite = starOn;
			}
		}
	}

	void Update () {
		if (isTuto) {
			return;
		}
		// The animator flag is true only while the button's x lies between the LS.left and
		// LS.right markers.
		if (transform.position.x < LS.left.position.x || transform.position.x > LS.right.position.x) {
			anim.SetBool ("Enabled", false);
		} else {
			anim.SetBool ("Enabled", true);
		}
	}

	public void ClickLevel () {
		if (isTuto) {
			// For tutorial levels 1 to 3, launchTuto is false if any of pref_tutosData entries 1
			// to 3 differs from "TT"; any other level sets it true.
			if ((levelNum == 1 || levelNum == 2 || levelNum == 3) &&
				(Prefs.Instance.pref_tutosData[1] != "TT" ||
				Prefs.Instance.pref_tutosData[2] != "TT" ||
				Prefs.Instance.pref_tutosData[3] != "TT")) {
				home.inGame.launchTuto = false;
			} else {
				home.inGame.launchTuto = true;
			}
			home.inGame.currentChapter = 0;
			home.inGame.currentLevel = levelNum;
			home.inGame.database = transform.parent.GetComponent<Chapter> ().pack;
			home.inGame.levelData = lvlData;
			home.goInGame ();
		} else {
			// A click only starts a level that is not locked and only while the chapter canvas
			// alpha is exactly 1.
			if (levelState != LevelStates.locked && LS.LScanvas.alpha == 1f) {
				LS.inGame.launchTuto = false;
				LS.inGame.currentLevel = levelNum;
				LS.inGame.database = transform.parent.GetComponent<Chapter> ().pack;
				LS.inGame.levelData = lvlData;
				LS.goInGame ();
			}
		}
	}
}
