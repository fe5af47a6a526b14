/*
 * Runs the companion (pet) and deity screens: the altar, the release popup, the chamber scroll
 * view, the info popups and the daily pet reward. On Awake it builds the pet name and description
 * lists, four per deity, from translation keys. On Start it lays out the altar for deity 0, may
 * queue a re-petrification of one deity, and may grant the daily pet. Petrification percentages,
 * pet counts and the daily reward dates live in Prefs, and each change there also bumps the
 * matching version counter. Pets are indexed everywhere as deity * 4 + rank.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class CompagnonsManager : MonoBehaviour {
	/// <summary>
	/// Cached singleton. The Instance getter fills it lazily with FindObjectOfType, so the first
	/// caller sets it.
	/// </summary>
	private static CompagnonsManager Instance__;
	// singleton accessor
	public static CompagnonsManager Instance {
		get {
			if(Instance__ == null)
				Instance__ = FindObjectOfType(typeof(CompagnonsManager)) as CompagnonsManager;
			return Instance__;
		}
	}

	// Compagnons Infos
	[Header("Compagnons Infos")]
	public Sprite[] compagnons;
	/// <summary>
	/// Filled in Awake so that index deity * 4 + rank lines up with the compagnons sprites.
	/// </summary>
	public List<string> names;
	public List<string> desc;

	// Autel
	[Header("Autel")]
	public Sprite[] Divinites;
	public Image img_divinite;
	public Animator divinityAnim;
	public Text[] Btn_diviniteNames;
	public Sprite[] DivinitesShadow;
	public Image img_diviniteGrey;
	public Image img_diviniteShadow;
	public Sprite[] DivinitesBanner;
	public Sprite[] DivinitesPortrait;
	public RectTransform mask_diviniteGrey;
	public RectTransform mask_diviniteShadow;
	public Color[] DiviniteColor;
	public Text titleDesc;
	public Text contentDesc;
	public List<string> diviniteNames;
	public List<string> diviniteDesc;
	/// <summary>
	/// Deity shown at the altar. clickDivinite sets it, and the release, mask and scroll code read
	/// it.
	/// </summary>
	int currentType;
	Vector3 initPosDivinity;
	public bool fromInGame = false;
	public GameObject lockAll;
	public AdvancedButton[] deityBtns;
	/// <summary>
	/// Height range of the altar masks in pixels. A deity at 0 percent petrified gets minMask, and
	/// one at 100 percent gets maxMask.
	/// </summary>
	float minMask = 50;
	float maxMask = 350;
	/// <summary>
	/// Deity queued to re-petrify, or -1 for none. ExecuteRepetrif and instantRepetrif consume it.
	/// </summary>
	public int DivinityIdNeedToRePetrif = -1;
	/// <summary>
	/// Parallel to startDelays. resetAnimsValues restores anims[i].delayIn from startDelays[i].
	/// </summary>
	public List<Pan.Anim> anims = new List<Pan.Anim>();
	public List<float> startDelays = new List<float>();

	// Release Popup
	[Header("Release Popup")]
	public Material grey;
	/// <summary>
	/// One entry per release slot in cases, holding (deity, rank) of the pet in it. (-1,-1) marks
	/// an empty slot.
	/// </summary>
	public List<Vector2> compagnonsUsed;
	public Compagnon[] BtnCompagnons;
	public GameObject[] cases;
	public Sprite[] BgColors;
	public AdvancedButton btnAutelRelease;
	public AdvancedButton btnPopupRelease;
	public AdvancedButton btnAutelContinue;
	public Text releaseDesc;

	//Chamber
	[Header("Chamber")]
	public RectTransform[] typeScreens;
	public RectTransform scrollContent;
	bool scrollViewIsSet = false;

	//Compagnons Infos Popup
	[Header("Compagnons Infos Popup")]
	public Image compagnonImage;
	public Text compagnonName;
	public Text compagnonDesc;

	// Daily Reward Popup
	[Header("Daily Reward Popup")]
	public Image compagnonObtainedImage;
	public Text compagnonObtainedName;
	public Text compagnonObtainedDesc;
	public GameObject icn_alert;

	// Others Screens
	[Header("Others Screens")]
	public Home home;

	/// <summary>
	/// Daily pet rarity by rank: ranks 0 to 3 are drawn with chances of about 40, 30, 20 and 10
	/// percent.
	/// </summary>
	float rarityPet1 = 0.4f;
	float rarityPet2 = 0.3f;
	float rarityPet3 = 0.2f;
	float rarityPet4 = 0.1f;

	void Awake() {
		// A second copy of this component removes itself, so the lists below are built only once.
		if(Instance != this) {
			Destroy(this);
			return;
		}

		int nbPetsByDeity = 4;
		for(int i = 0; i < Divinites.Length; i++) {
			for(int j = 0; j < nbPetsByDeity; j++) {
				// Example: deity index 1 and rank index 2 give the key "compagnon02-03_name" and
				// list index 6.
				names.Add(TextManager.translate["compagnon" + (i+1).ToString("D2") + "-" + (j+1).ToString("D2") + "_name"]);
				string descConst = TextManager.translate["compagnon" + (i+1).ToString("D2") + "-" + (j+1).ToString("D2") + "_desc"].
					Replace("%1s", TextManager.translate["service_of"].Replace("%1s", diviniteNames[i])) +
						"\n" + TextManager.translate["pet_rank"].Replace("%1s", (j + 1).ToString());
				desc.Add(descConst);
			}
			diviniteDesc.Add(TextManager.translate["divinity" + (i+1).ToString("D2") + "_desc"].Replace("%1s", diviniteNames[i]));
		}
	}

	void Start() {
		// Sizes compagnonsUsed to the slot count. Every slot starts empty.
		for(int i = 0; i < cases.Length; i++) {
			compagnonsUsed.Add(new Vector2(-1,-1));
		}

		// Stored before clickDivinite, which offsets deity 1 from this position.
		initPosDivinity = img_divinite.transform.localPosition;

		for(int i = 0; i < Btn_diviniteNames.Length; i++) {
			Btn_diviniteNames[i].text = diviniteNames[i];
			Btn_diviniteNames[i].color = DiviniteColor[i];
		}
		// Order matters: clickDivinite needs diviniteDesc from Awake, and the two checks after it
		// may push launch popups onto home.stackLaunchPopup.
		clickDivinite(0);
		checkRePetrif();
		checkDayForDailyReward();
	}

	/// <summary>
	/// Shows each home deity that is fully freed (percent &lt;= 0). The halo shows only when none
	/// is still petrified. With forceActive every deity is shown and the halo is on, because is100P
	/// is never cleared.
	/// </summary>
	public void checkHomeDivinities(bool forceActive = false) {
		bool is100P = true;
		for(int i = 0; i < home.divinities.Length; i++) {
			if(forceActive) {
				home.divinities[i].SetActive(true);
				continue;
			}

			if(Prefs.Instance.pref_percentDivinitePetrif[i] <= 0) {
				home.divinities[i].SetActive(true);
			}
			else {
				home.divinities[i].SetActive(false);
				is100P = false;
			}
		}

		home.halo.transform.localScale = Vector3.one;
		if(is100P) {
			home.halo.SetActive(true);
			ParticleSystem[] p_halo = home.halo.GetComponentsInChildren<ParticleSystem>();
			foreach(ParticleSystem child in p_halo) {
				child.loop = true;
			}
		} else home.halo.SetActive(false);
	}

	void checkRePetrif() {
		// Whole days since the last play. A gap of 1 keeps the victory count, and longer gaps zero
		// it first.
		int numDaysBetweenToday = (System.DateTime.Now - Prefs.Instance.pref_lastPlay.val).Days;

		if(numDaysBetweenToday > 1) {
			Prefs.Instance.pref_nbVictory.val = 0;
		}

		if(numDaysBetweenToday == 0) {
			return;
		}

		// With fewer than two victories, one deity that is not yet 100 percent petrified is picked
		// for re-petrification.
		if(Prefs.Instance.pref_nbVictory.val < 2) {
			bool isSet = false;
			// Example: rand 2 checks deity indices 2, 3, 0 and 1 in that order. The walk wraps
			// from Divinites.Length back to 1, and only the first match is kept.
			int rand = Random.Range(0, 4);
			for(int i = 0; i < Divinites.Length; i++) {
				rand++;
				if(rand > Divinites.Length) {
					rand = 1;
				}

				if(Prefs.Instance.pref_percentDivinitePetrif[rand - 1] != 100) {
					if(!isSet) {
						DivinityIdNeedToRePetrif = rand - 1;
						isSet = true;
					}
				}
			}

			if(isSet) {
				PluginScript.Instance.track("DeityPetrified/" + diviniteNames[DivinityIdNeedToRePetrif]);
				home.stackLaunchPopup.Add(home.rePetrifDivinities);
			}
		}

		// Victories are always zeroed once at least a day has passed, whether or not a deity was
		// queued.
		Prefs.Instance.pref_nbVictory.val = 0;
	}

	/// <summary>
	/// Undoes changes to delayIn made elsewhere, then empties both lists. startDelays needs at
	/// least as many entries as anims.
	/// </summary>
	public void resetAnimsValues() {

        if (anims.Count > 0) {
			for (int i = 0; i < anims.Count; i++) {
				anims[i].delayIn = startDelays[i];
			}

			anims.Clear();
			startDelays.Clear();
		}
	}

	/// <summary>
	/// Coroutine that re-petrifies one deity with a fade on the home screen. With firstAnim it
	/// skips the Prefs change and fades out every deity in turn, starting at 0 with a 1 second
	/// pause.
	/// </summary>
	public IEnumerator ExecuteRepetrif(bool firstAnim = false) {
		int divinityID = DivinityIdNeedToRePetrif;

		if(!firstAnim) {
			DivinityIdNeedToRePetrif = -1;
		}

		float delay = home.rePetrifDivinities.GetComponent<Pan>().anim[0].delayOut;

		if(firstAnim) {
			divinityID = 0;
			delay = 1;
		}
		else if(divinityID == -1) yield break;

		// Deity 3 climbs in steps of 8 with a last step of 28 (72 to 100). The others climb in
		// steps of 7 with a last step of 37 (63 to 100). From 0 that is ten calls to reach 100.
		if(!firstAnim){
			if(divinityID == 3) {
				if(Prefs.Instance.pref_percentDivinitePetrif[divinityID] == 72) {
					Prefs.Instance.pref_percentDivinitePetrif[divinityID] += 28;
					Prefs.Instance.pref_divinitiesVersion.val += 1;
				} else {
					Prefs.Instance.pref_percentDivinitePetrif[divinityID] += 8;
					Prefs.Instance.pref_divinitiesVersion.val += 1;
				}
			} else {
				if(Prefs.Instance.pref_percentDivinitePetrif[divinityID] == 63) {
					Prefs.Instance.pref_percentDivinitePetrif[divinityID] += 37;
					Prefs.Instance.pref_divinitiesVersion.val += 1;
				} else {
					Prefs.Instance.pref_percentDivinitePetrif[divinityID] += 7;
					Prefs.Instance.pref_divinitiesVersion.val += 1;
				}
			}
		}

		Image divinityBG = home.divinitiesBg.GetComponent<Image>();
		divinityBG.color = new Color(0,0,0,0);
		divinityBG.gameObject.SetActive(true);
		// Darkens the backdrop to alpha 2/3 at 0.5 per second, which takes about 1.3 seconds.
		while(divinityBG.color.a < 2 / 3f) {
			float alpha = Mathf.MoveTowards(divinityBG.color.a, 2 / 3f, Time.deltaTime * 0.5f);
			divinityBG.color = new Color(divinityBG.color.r, divinityBG.color.g, divinityBG.color.b, alpha);
			yield return 0;
		}

		yield return new WaitForSeconds(delay);

		Image currentDivinity = home.divinities[divinityID].GetComponent<Image>();
		
		SoundEventManager.I.PlayMulti(Sounds.Instance.divinityDisapear, 0);

		while(currentDivinity.color.a > 0) {
			float alpha = Mathf.MoveTowards(currentDivinity.color.a, 0, Time.deltaTime * 0.5f);
			currentDivinity.color = new Color(currentDivinity.color.r, currentDivinity.color.g, currentDivinity.color.b, alpha);
			yield return 0;
		}

		currentDivinity.gameObject.SetActive(false);
		// Alpha goes back to 1 after deactivation, so the image is opaque when checkHomeDivinities
		// shows it again.
		currentDivinity.color = new Color(currentDivinity.color.r, currentDivinity.color.g, currentDivinity.color.b, 1);


		if(firstAnim) {
			for(int i = 0; i < home.divinities.Length - 1; ++i) {
				divinityID++;
				currentDivinity = home.divinities[divinityID].GetComponent<Image>();
				
				SoundEventManager.I.PlayMulti(Sounds.Instance.divinityDisapear, 0);

				while(currentDivinity.color.a > 0) {
					float alpha = Mathf.MoveTowards(currentDivinity.color.a, 0, Time.deltaTime * 0.5f);
					currentDivinity.color = new Color(currentDivinity.color.r, currentDivinity.color.g, currentDivinity.color.b, alpha);
					yield return 0;
				}

				currentDivinity.gameObject.SetActive(false);
				currentDivinity.color = new Color(currentDivinity.color.r, currentDivinity.color.g, currentDivinity.color.b, 1);
			}
		}

		if (home.halo.activeSelf) {
			StartCoroutine(home.DisableHalo(3));
		}

		// Fades the backdrop out at the same rate, then hides it.
		while(divinityBG.color.a > 0) {
			float alpha = Mathf.MoveTowards(divinityBG.color.a, 0, Time.deltaTime / 2);
			divinityBG.color = new Color(divinityBG.color.r, divinityBG.color.g, divinityBG.color.b, alpha);
			yield return 0;
		}

		divinityBG.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Same Prefs change as ExecuteRepetrif, with no animation. The queued id is cleared before the
	/// check, so a second call does nothing.
	/// </summary>
	public void instantRepetrif() {
		int divinityID = DivinityIdNeedToRePetrif;
		DivinityIdNeedToRePetrif = -1;
		
		if(divinityID == -1) return;

		if(divinityID == 3) {
			if(Prefs.Instance.pref_percentDivinitePetrif[divinityID] == 72) {
				Prefs.Instance.pref_percentDivinitePetrif[divinityID] += 28;
				Prefs.Instance.pref_divinitiesVersion.val += 1;
			} else {
				Prefs.Instance.pref_percentDivinitePetrif[divinityID] += 8;
				Prefs.Instance.pref_divinitiesVersion.val += 1;
			}
		} else {
			if(Prefs.Instance.pref_percentDivinitePetrif[divinityID] == 63) {
				Prefs.Instance.pref_percentDivinitePetrif[divinityID] += 37;
				Prefs.Instance.pref_divinitiesVersion.val += 1;
			} else {
				Prefs.Instance.pref_percentDivinitePetrif[divinityID] += 7;
				Prefs.Instance.pref_divinitiesVersion.val += 1;
			}
		}
	}

	void checkDayForDailyReward() {
		// On the first launch, or before any game has been played, only the dates are reset.
		if(Prefs.Instance.pref_nbLaunched.val <= 1 || Prefs.Instance.pref_nbPlayed.val <= 0) {
			resetDailyValue();
			return;
		}

		int numDaysBetweenFirstLaunched = System.DateTime.Now.Subtract(Prefs.Instance.pref_firstPlay.val).Days;
		int numDaysBetweenToday = System.DateTime.Now.Subtract(Prefs.Instance.pref_lastPlay.val).Days;

		if(numDaysBetweenFirstLaunched <= 0) {
			return;
		}

		// The reward day cycles 1 to 4. Example: 6 days since first play give day 2, and 8 days
		// give day 4.
		if(numDaysBetweenFirstLaunched % 4 == 0) {
			Prefs.Instance.pref_dailyRewardDay.val = 4;
		} else {
			Prefs.Instance.pref_dailyRewardDay.val = numDaysBetweenFirstLaunched % 4;
		}

		if(numDaysBetweenToday <= 0) {
			return;
		}

		icn_alert.SetActive(false);

		// Reward of pets not claimed
		if(Prefs.Instance.pref_dailyRewardAlreadyShowed.val) {
			resetDailyValue();
		} else {
			Prefs.Instance.pref_lastPetID.val = -1;
			Prefs.Instance.pref_lastPlay.val = System.DateTime.Now.AddHours(- System.DateTime.Now.Hour).AddMinutes(- System.DateTime.Now.Minute).AddSeconds(- System.DateTime.Now.Second).AddMilliseconds(- System.DateTime.Now.Millisecond);
			dailyReward(Prefs.Instance.pref_dailyRewardDay.val);
		}

		// Pub
		if (numDaysBetweenToday > 1) {
			int videoDayNotClaimed = -1;
			if (Prefs.Instance.pref_dailyRewardDay.val - 2 < 0) {
				videoDayNotClaimed = 3;
			} else {
				videoDayNotClaimed = Prefs.Instance.pref_dailyRewardDay.val - 2;
			}

			float rand = Random.Range(0.0f, 1.0f);
			int adPetID = -1;

			if (rand <= rarityPet1) {
				adPetID = 0;
			} else if (rand > rarityPet1 && rand <= rarityPet1 + rarityPet2) {
				adPetID = 1;
			} else if (rand > rarityPet1 + rarityPet2 && rand <= rarityPet1 + rarityPet2 + rarityPet3) {
				adPetID = 2;
			} else if (rand > rarityPet1 + rarityPet2 + rarityPet3) {
				adPetID = 3;
			}

			bool adReady = (videoDayNotClaimed > -1 && VideoReward.Instance.IsReady());

			icn_alert.SetActive(adReady);
			// Example: missed deity index 1 and rank 2 store pet 6.
			Prefs.Instance.pref_lastPetID.val = 4 * videoDayNotClaimed + adPetID;
		}
	}

	/// <summary>
	/// Truncates Now to midnight by subtracting its hour, minute, second and millisecond. firstPlay
	/// is set only while the reward day is still 0.
	/// </summary>
	void resetDailyValue() {
		if(Prefs.Instance.pref_dailyRewardDay.val == 0) {
			Prefs.Instance.pref_firstPlay.val = System.DateTime.Now.AddHours(- System.DateTime.Now.Hour).AddMinutes(- System.DateTime.Now.Minute).AddSeconds(- System.DateTime.Now.Second).AddMilliseconds(- System.DateTime.Now.Millisecond);
		}
		
		Prefs.Instance.pref_lastPlay.val = System.DateTime.Now.AddHours(- System.DateTime.Now.Hour).AddMinutes(- System.DateTime.Now.Minute).AddSeconds(- System.DateTime.Now.Second).AddMilliseconds(- System.DateTime.Now.Millisecond);
		Prefs.Instance.pref_dailyRewardAlreadyShowed.val = false;
	}

	void Update() {
		
	}
	
	/// <summary>
	/// Grants one pet from the deity of the given 1-based reward day. The rank is rolled with the
	/// rarity thresholds.
	/// </summary>
	void dailyReward(int day) {
		float rand = Random.Range (0.0f, 1.0f);
		int petID = -1;

		if(rand <= rarityPet1) {
			petID = 0;
		} else if(rand > rarityPet1 && rand <= rarityPet1+rarityPet2) {
			petID = 1;
		} else if(rand > rarityPet1+rarityPet2 && rand <= rarityPet1+rarityPet2+rarityPet3) {
			petID = 2;
		} else if(rand > rarityPet1+rarityPet2+rarityPet3) {
			petID = 3;
		}

		// Example: day 3 and rank 2 give pet 10.
		int randCompanion = 4 * (day - 1) + petID;
		Prefs.Instance.pref_compagnonUnlocked[randCompanion] = true;
		Prefs.Instance.pref_numCompagnon[randCompanion] = Prefs.Instance.pref_numCompagnon[randCompanion] + 1;
		Prefs.Instance.pref_petsVersion.val++;
		
		compagnonObtainedImage.sprite = compagnons[randCompanion];
		
		compagnonObtainedName.text = TextManager.translate["dailyReward_desc"].Replace("%1s", names[randCompanion]);
		compagnonObtainedDesc.text = desc[randCompanion];
		
		// Rebuilds the 1-based key parts from the pet index. For 10 this gives ID 3, type
		// (10-2)/4+1 = 3, and the key "compagnon03-03_name". The name is looked up in English for
		// tracking.
		int ID = randCompanion % 4 + 1;
        int type = (randCompanion - (ID - 1)) / 4 + 1;

		string petName = TextManager.translate.english("compagnon" + type.ToString("D2") + "-" + ID.ToString("D2") + "_name");
		PluginScript.Instance.track("DailyReward/" + petName);

		home.stackLaunchPopup.Add(home.dailyReward);
		
		Prefs.Instance.pref_petCollected.val++;
		bool allUnlocked = true;
		
		for(int i = 0; i < compagnons.Length; i++) {
			if(!Prefs.Instance.pref_compagnonUnlocked[i]) {
				allUnlocked = false;
			}
		}
		
		// Counted on every reward once all pets are unlocked, not only the first time.
		if(allUnlocked) {
			Prefs.Instance.pref_allPetsUnlocked.val++;
		}
	}

	/// <summary>
	/// Puts the pet in the first empty slot, meaning its child 0 is inactive. Nothing happens if
	/// every slot is full.
	/// </summary>
	public void useCompagnon(int type, int ID) {
		for(int i = 0; i < cases.Length; i++) {
			if(!cases[i].transform.GetChild(0).gameObject.activeSelf) {
				cases[i].transform.GetChild(0).gameObject.SetActive(true);
				cases[i].transform.GetChild(0).GetComponent<Image>().sprite = BgColors[type];
				cases[i].transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().sprite = compagnons[type * 4 + ID];
				compagnonsUsed[i] = new Vector2(type,ID);
				
				return;
			}
		}
	}

	public void ShowAutel_FromGoodJob(int type) {
		clickDivinite(type);
	}
	
	public void showTutoRelease() {
		home.firstAutel.SetActive(false);
		home.tutoRelease.SetActive(true);
		Prefs.Instance.pref_firstSacredAltar.val = false;
	}

	/// <summary>
	/// Animates exactly one release step, from numRelease down to numRelease - 1, with the deity
	/// buttons and Continue locked.
	/// </summary>
	public void ReleaseByPart(int numRelease){
		for (int i = 0; i < deityBtns.Length; i++) {
			deityBtns[i].interactable = false;
		}
		btnAutelContinue.interactable = false;
		
		PluginScript.Instance.track("GoodJob/AskReleaseDeity/" + Instance.diviniteNames[currentType]);

		StartCoroutine (AnimRelease (numRelease, numRelease - 1));
	}

	public void Release() {
		PluginScript.Instance.track("SacredAltar/ReleaseDeity/" + Instance.diviniteNames[currentType]);
		
		// Release steps still left. At the default value this is 10, otherwise percent / 8 for
		// deity 3 and percent / 7 for the others. Example: 63 / 7 = 9.
		int numRelease = 0;

		if(currentType == 3) {
			if(Prefs.Instance.pref_percentDivinitePetrif[currentType] == Prefs.Instance.pref_percentDivinitePetrif.defaultValue) {
				numRelease = 10;
			} else {
				numRelease = Prefs.Instance.pref_percentDivinitePetrif[currentType] / 8;
			}
		} else {
			if(Prefs.Instance.pref_percentDivinitePetrif[currentType] == Prefs.Instance.pref_percentDivinitePetrif.defaultValue) {
				numRelease = 10;
			} else {
				numRelease = Prefs.Instance.pref_percentDivinitePetrif[currentType] / 7;
			}
		}

		StartCoroutine (AnimRelease (numRelease));
		// Passing true empties the slots without returning their pets, so the pets are spent on
		// the release.
		ClosePopup(true);
		btnAutelRelease.interactable = false;

        Prefs.Instance.pref_divinityUnlockedWithPet.val++;
	}

	/// <summary>
	/// Coroutine that lowers petrification one step at a time from currentState down to toState
	/// while the masks shrink. lockAll blocks input until it ends.
	/// </summary>
	IEnumerator AnimRelease(int currentState, int toState = 0) {
		lockAll.SetActive(true);
		
		float delay = 1.5f;
		divinityAnim.SetBool("canPlay", false);

		yield return new WaitForSeconds(0.5f);

		while (currentState > toState) {
			SoundEventManager.I.PlayMulti(Sounds.Instance.freeStone, 0);
			
			if(Prefs.Instance.pref_percentDivinitePetrif[currentType] > toState) {
				divinityAnim.SetBool("canPlay", true);
			}
			
			float start = Time.time;

			Vector2 mask_diviniteGrey_sizeDelta = mask_diviniteGrey.sizeDelta;
			Vector2 mask_diviniteShadow_sizeDelta = mask_diviniteShadow.sizeDelta;

			// The percentage drops only while the grey mask is taller than its minimum. The first
			// drop from the default value is 28 or 37, mirroring the last re-petrify step.
			if(mask_diviniteGrey.sizeDelta.y > minMask) {
				if(currentType == 3) {
                    if (Prefs.Instance.pref_percentDivinitePetrif[currentType] == Prefs.Instance.pref_percentDivinitePetrif.defaultValue) {
                    Prefs.Instance.pref_percentDivinitePetrif[currentType] -= 28;
						Prefs.Instance.pref_divinitiesVersion.val += 1;
					} else {
						Prefs.Instance.pref_percentDivinitePetrif[currentType] -= 8;
						Prefs.Instance.pref_divinitiesVersion.val += 1;
					}
				} else {
                    if (Prefs.Instance.pref_percentDivinitePetrif[currentType] == Prefs.Instance.pref_percentDivinitePetrif.defaultValue) {
                    Prefs.Instance.pref_percentDivinitePetrif[currentType] -= 37;
						Prefs.Instance.pref_divinitiesVersion.val += 1;
					} else {
						Prefs.Instance.pref_percentDivinitePetrif[currentType] -= 7;
						Prefs.Instance.pref_divinitiesVersion.val += 1;
					}
				}
			}

			while (Time.time - start < delay) {
				// bias stays 0 until 35 percent of delay has passed and reaches 1 at 85 percent,
				// so each mask slides late in the step.
				float bias = Mathf.Clamp01((((Time.time - start) / (delay / 2)) - 0.7f));

				mask_diviniteGrey.sizeDelta = Vector2.Lerp(mask_diviniteGrey_sizeDelta, maskDiviniteSize(true), bias);
				mask_diviniteShadow.sizeDelta = Vector2.Lerp(mask_diviniteShadow_sizeDelta, maskDiviniteSize(), bias);
				yield return 0;
			}

			// Each step gets shorter: 1.5, 1.25, 1.0, 0.75, 0.5, then 0.25 for every later step.
			if(delay - 0.25f >= 0.25f) delay -= 0.25f;

			if(divinityAnim.GetBool("canPlay")) {
				if(!divinityAnim.GetCurrentAnimatorStateInfo(0).IsName("DivinityIdle")) {
					divinityAnim.SetBool("canPlay", false);
				}
			}
			
			currentState -= 1;
		}

		yield return new WaitForSeconds(0.5f);
		divinityAnim.SetBool("canPlay", false);

		// When reached from the game, input stays locked and only Continue becomes usable.
		if(!fromInGame) {
			lockAll.SetActive(false);
		} else btnAutelContinue.interactable = true;

		// Clamps to 0 so later checks for freed deities (<= 0) hold, and plays the freed sound.
		if(Prefs.Instance.pref_percentDivinitePetrif[currentType] <= 0) {
			Prefs.Instance.pref_percentDivinitePetrif[currentType] = 0;
			Prefs.Instance.pref_divinitiesVersion.val++;
			SoundEventManager.I.Play(Sounds.Instance.freeDivinity, 0);
		}
	}

	/// <summary>
	/// Empties the matching slot and returns its pet to the pet count at index deity * 4 + rank.
	/// </summary>
	public void RemoveCompagnon(GameObject Case) {
		int countFilled = 0;
		for(int i = 0; i < cases.Length; i++) {
			if(cases[i] == Case) {
				cases[i].transform.GetChild(0).gameObject.SetActive(false);
                Prefs.Instance.pref_numCompagnon[(int) compagnonsUsed[i].x* 4 + (int) compagnonsUsed[i].y] = Prefs.Instance.pref_numCompagnon [(int) compagnonsUsed [i].x * 4 + (int) compagnonsUsed [i].y] + 1;
				Prefs.Instance.pref_petsVersion.val++;
				compagnonsUsed[i] = new Vector2(-1,-1);
				updateButtonsState();
				countFilled--;
            }else if(cases[i].transform.GetChild(0).gameObject.activeSelf) {
				countFilled++;
			}
        }

		if(countFilled < 10) {
			btnPopupRelease.interactable = false;
		}
	}

	/// <summary>
	/// Empties every filled slot. Unless the close comes from Release, each pet goes back to its
	/// count.
	/// </summary>
	public void ClosePopup(bool clickRelease = false) {
		home.goReleaseCompagnons ();

        for (int i = 0; i < cases.Length; i++)
        {
            if (cases[i].transform.GetChild(0).gameObject.activeSelf){
				cases[i].transform.GetChild(0).gameObject.SetActive(false);

				if(!clickRelease) {
					Prefs.Instance.pref_numCompagnon[(int) compagnonsUsed[i].x* 4 + (int) compagnonsUsed[i].y] = Prefs.Instance.pref_numCompagnon [(int) compagnonsUsed [i].x * 4 + (int) compagnonsUsed [i].y] + 1;
					Prefs.Instance.pref_petsVersion.val++;
				}
				
				compagnonsUsed[i] = new Vector2(-1,-1);
			}
        }
    }

    /// <summary>
    /// Refreshes the release text and every pet button for currentType, and turns the popup's
    /// release button off.
    /// </summary>
    public void updateButtonsState()
    {
		releaseDesc.text = TextManager.translate["releaseDivinity_desc"].Replace("%1s", diviniteNames[currentType]);

        for (int i = 0; i < BtnCompagnons.Length; i++)
        {
            BtnCompagnons[i].switchType();
        }
		
		btnPopupRelease.interactable = false;
    }
    
	/// <summary>
	/// Switching the mask object off and on reruns its OnDisable and OnEnable handlers before the
	/// new deity's sprites and mask sizes are set.
	/// </summary>
	public void clickDivinite(int type) {
		currentType = type;
		
		mask_diviniteGrey.gameObject.SetActive(false);
		mask_diviniteGrey.gameObject.SetActive(true);
		
		for(int i = 0; i < BtnCompagnons.Length; i++) {
			BtnCompagnons[i].type = type;
		}

		if(type == 1) {
			// Only deity 1 is drawn 33 units to the right.
			img_divinite.transform.localPosition = initPosDivinity + new Vector3(33, 0, 0);
		} else {
			img_divinite.transform.localPosition = initPosDivinity;
		}
		
		img_divinite.sprite = img_diviniteGrey.sprite = Divinites[type];
		img_diviniteShadow.sprite = DivinitesShadow[type];

		titleDesc.color = DiviniteColor[type];
		titleDesc.text = diviniteNames[type];

		contentDesc.text = diviniteDesc[type];

		mask_diviniteShadow.sizeDelta = maskDiviniteSize();
		mask_diviniteGrey.sizeDelta = maskDiviniteSize(true);

		// Release is offered only while the deity is still petrified and at least one pet has been
		// collected.
		if(Prefs.Instance.pref_percentDivinitePetrif[type] <= 0 || Prefs.Instance.pref_petCollected.val == 0) {
			btnAutelRelease.interactable = false;
		} else {
			btnAutelRelease.interactable = true;
		}
	}

	/// <summary>
	/// Mask height is minMask + percent * 300 / 100. While the deity is petrified the grey mask
	/// adds 10 percent. Example: 63 percent gives 239 for the shadow and 269 for the grey.
	/// </summary>
	Vector2 maskDiviniteSize(bool forGrey = false) {
		float intervalMask = maxMask - minMask;
		float actualMaskY = Prefs.Instance.pref_percentDivinitePetrif[currentType] * intervalMask / 100;

		if(forGrey && Prefs.Instance.pref_percentDivinitePetrif[currentType] > 0) {
			actualMaskY = (Prefs.Instance.pref_percentDivinitePetrif[currentType] + 10) * intervalMask / 100;
		} 

		float value = actualMaskY + minMask;
		return new Vector2(1024, value);
	}

    public void setScrollView()
    {
		// Height of the root canvas RectTransform, used as one page height.
		float screenHeight = typeScreens[0].transform.root.GetComponent<RectTransform>().sizeDelta.y;
		
        // On the first call only, stacks the deity screens one page apart and sizes the content to
        // hold them all.
        if(!scrollViewIsSet) {
	        for (int i = 0; i < typeScreens.Length; i++)
	        {
				typeScreens[i].gameObject.SetActive(true);
				typeScreens[i].transform.localPosition = new Vector3(0, screenHeight * i, 0);
				typeScreens[i].sizeDelta = new Vector2(500, screenHeight);
	        }

			scrollContent.sizeDelta = new Vector2(scrollContent.sizeDelta.x, screenHeight * typeScreens.Length);
	        scrollViewIsSet = true;
        }

        // Scrolls to the current deity. Example: a page height of 1920 and deity 2 give y = -3840.
        scrollContent.anchoredPosition = new Vector2(scrollContent.anchoredPosition.x, -(screenHeight * currentType));
    }

	/// <summary>
	/// Fills the info popup for the pet at index type * 4 + ID.
	/// </summary>
	public void setCompagnonInfosPopup(int type, int ID) {
		compagnonName.text = names[(type * 4) + ID];
		compagnonImage.sprite = compagnons[type*4 + ID];
		compagnonDesc.text = desc[type*4 + ID];
	}

	public void CloseChamberPopup() {
		home.goCompagnonInfos();
	}
}
