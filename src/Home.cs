/*
 * Runs the home-screen menus: it switches which screen GameObjects are active, records analytics
 * for each navigation, and keeps the skybox and the Level3D materials matched to day or night.
 * Start may sign in to game services on first launch outside Amazon, subscribes to sign-in events,
 * may queue the rate prompt, and then calls goHome. Launch popups are queued in stackLaunchPopup
 * and shown one at a time from index 0. checkStackPopup closes the head, shows the next one, and
 * runs the re-petrify animation once the queue is empty. Several navigation methods also shrink
 * the halo through DisableHalo.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class Home : MonoBehaviour
{
    #region VARIABLES

    [Header("Ecrans")]
    public GameObject home;
    public GameObject divinitiesBg;
    public GameObject halo;
    public GameObject[] divinities;
    public GameObject settings;
    public GameObject quit;
    public GameObject confirmQuit;
    public Text LBL_confirmQuit;
    public GameObject autel;
    public GameObject btnLS;
    public GameObject btnCompagnons;
    public GameObject btnRelease;
    public GameObject btnContinue;
    public GameObject chamber;

    [Header("Popups")]
    public GameObject gameServices;
    public Image btn_GS;
    public Sprite icn_GS_c;
    public Sprite icn_GS_dc;
    public Sprite icn_GC;
    public Text btn_GS_connexion;
    public AdvancedButton btn_GS_achievements;
    public AdvancedButton btn_GS_leaderboards;
    public GameObject ask4rate;
    public Text lbl_ask4rate;
    /// <summary>
    /// The rate prompt is queued on every launch count divisible by this value, for example
    /// launches 10, 20 and 30.
    /// </summary>
    private int nbAsk4Rate = 10;
    /// <summary>
    /// Upper bound for the click-sound length returned by length.
    /// </summary>
    private float maxTime = 0.3f;
    public GameObject releaseCompagnons;
    public GameObject compagnonInfos;
    public GameObject dailyReward;
    public GameObject rePetrifDivinities;
    /// <summary>
    /// Queue of popups shown at launch. Only element 0 is active; checkStackPopup removes it and
    /// activates the next one.
    /// </summary>
    public List<GameObject> stackLaunchPopup;
    public GameObject tutoRelease;
    public GameObject firstAutel;
    public GameObject firstChamber;
    public GameObject intro;

    [Header("Other Scenes")]
    public Level3D inGame;
    public LevelData levelTuto;
    public LevelDataBase packTuto;
    public GameObject levelSelector;
    public GameObject tutorial;
    public SwitchChapter sc;

    [Header("Skybox")]
    public Material skybox_jour;
    public Material skybox_nuit;
    /// <summary>
    /// Current skybox rotation in degrees, wrapped into the range 0 to 360 in Update.
    /// </summary>
    float curRot;
    /// <summary>
    /// Rotation advances by 1/skyboxSpeed degrees per second, so 2 gives 0.5 degrees per second,
    /// which is a full turn in 720 seconds.
    /// </summary>
    public float skyboxSpeed;
    public Transform directionalLight;
    public bool isNight;

    [Header("Other")]
    public UI ui;
    public PluginUtils pluginUtils;
    public Text version;

    [Header("Debug")]
    public GameObject btnResetCloud;

    /// <summary>
    /// Smoothed frame time, where each frame moves it 10 percent toward Time.deltaTime.
    /// </summary>
    float deltaTime = 0.0f;
    #endregion

    #region METHOD

    public CamAnim camAnim;
    public bool introFromSettings;
    /// <summary>
    /// Set when rePetrifDivinities leaves the head of the queue; it is consumed and cleared once
    /// the queue empties.
    /// </summary>
    private bool needToPlayAnimRePetrif;

    void Awake()
    {
        // Awake precedes Start, so the skybox and scene materials already match the time of day
        // when the menu first appears.
        setSkyboxState();
    }

    void Start()
    {
        inGame.targetCam.localEulerAngles = Vector3.zero;
        if (!CheckAmazon.isAmazon())
        {
            // Automatic sign-in is only attempted on the very first launch; later launches only
            // reflect the current state.
            if (Prefs.Instance.pref_nbLaunched.val == 1)
            {
                if (!AndroidPlugin.GameServices.isSignedIn())
                    pluginUtils.PlayServicesLogin();
            }

            // Sets the button state once now; the three subscribed events keep it current
            // afterwards.
            check_GSstate(AndroidPlugin.GameServices.isSignedIn());
            CollectionEventManager.eventGameServices_onSignInSucceeded += isConnected;
            CollectionEventManager.eventGameServices_onSignInFailed += isDisconnected;
            CollectionEventManager.eventGameServices_onSignInCanceled += isDisconnected;
        }

        if (!pluginUtils.ask4Rate_never.val)
        {
            // For example, launch 20 queues the prompt and launch 21 does not. Passing true queues
            // it rather than showing it at once.
            if (Prefs.Instance.pref_nbLaunched.val % nbAsk4Rate == 0)
            {
                goAsk4Rate(true);
            }
        }

        goHome();
        version.text = "v " + PluginScript.Instance.versionCode;
        Destroy(btnResetCloud);
    }

    /// <summary>
    /// Called when the app pauses or resumes. On resume, a running level is paused unless a popup
    /// or the tutorial is already showing. The skybox is then re-evaluated because the hour may
    /// have changed while paused.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            if (inGame.inGame.activeSelf)
            {
                if (inGame.currentPopup == null)
                {
                    if (!inGame.tuto.tuto.activeSelf)
                        inGame.BtnPause();
                }
            }
            setSkyboxState();
        }
    }

    /// <summary>
    /// Before the intro has played, it is always night. After that, night covers 18:00 through
    /// 08:59; for example hour 8 is night, 9 is day and 18 is night.
    /// </summary>
    public void setSkyboxState()
    {
        if (!Prefs.Instance.pref_firstAnimPlayed.val)
        {
            isNight = true;
        }
        else
        {
            if (DateTime.Now.Hour < 9 || DateTime.Now.Hour >= 18)
            {
                isNight = true;
            }
            else
            {
                isNight = false;
            }
        }
        switchRenderer();
    }

    /// <summary>
    /// Applies isNight to the skybox and to every element in inGame.elementsSwitch. Each element's
    /// material is picked from nightMats or dayMats by its type cast to int. Materials are only
    /// reassigned when inGame.isNight differs from the target, so repeated calls do nothing. When
    /// elementsSwitch is empty, inGame.isNight is left unchanged.
    /// </summary>
    public void switchRenderer()
    {
        if (isNight)
        {
            if (RenderSettings.skybox != skybox_nuit)
            {
                RenderSettings.skybox = skybox_nuit;
            }

            if (inGame.elementsSwitch.Count > 0)
            {
                if (!inGame.isNight)
                {
                    for (int i = 0; i < inGame.elementsSwitch.Count; i++)
                    {
                        inGame.elementsSwitch[i].renderer.material = inGame.nightMats[(int)inGame.elementsSwitch[i].type];
                    }
                }
                inGame.isNight = isNight;
            }
        }
        else
        {
            if (RenderSettings.skybox != skybox_jour)
            {
                RenderSettings.skybox = skybox_jour;
            }

            if (inGame.elementsSwitch.Count > 0)
            {
                if (inGame.isNight)
                {
                    for (int i = 0; i < inGame.elementsSwitch.Count; i++)
                    {
                        inGame.elementsSwitch[i].renderer.material = inGame.dayMats[(int)inGame.elementsSwitch[i].type];
                    }
                }
                inGame.isNight = isNight;
            }
        }
    }

    /// <summary>
    /// Rotates whichever skybox is active each frame and handles the Escape key.
    /// </summary>
    void Update()
    {
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        curRot += 1.0f / skyboxSpeed * Time.deltaTime;
        curRot %= 360.0f;
        // Negated so that the skybox turns in the opposite direction to curRot's growth.
        RenderSettings.skybox.SetFloat("_Rotation", -curRot);

        // The three checks below are independent, so more than one can act on the same key press.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (autel.activeSelf)
            {
                // Acts only when neither the release panel nor the chamber panel covers the altar.
                // It returns to the level if the altar was opened from one, otherwise to the level
                // selector.
                if (!releaseCompagnons.GetComponent<Pan>().anim[0].toDisable.activeSelf && !chamber.GetComponent<Pan>().anim[0].toDisable.activeSelf)
                {
                    if (isFromInGame)
                    {
                        inGame.backToGame();
                    }
                    else
                    {
                        goLevelSelector();
                    }
                }
            }
            if (home.activeSelf)
            {
                // Closes the head launch popup, but not while a UI animation is running.
                if (stackLaunchPopup.Count > 0)
                {
                    if (!ui.inAnim)
                    {
                        SoundEventManager.I.Play(Sounds.Instance.sfx_back);
                        checkStackPopup(stackLaunchPopup[0]);
                    }
                }
            }
            // On the level-complete screen, Escape closes the rate prompt.
            if (inGame.goodJob.activeSelf)
            {
                if (ask4rate.activeSelf)
                {
                    SoundEventManager.I.Play(Sounds.Instance.sfx_back);
                    checkStackPopup(ask4rate);
                }
            }
        }
    }

    /// <summary>
    /// Leaving the quit screen this way is tracked as a "no" answer. On the first run the intro
    /// plays instead of the popups; IntroAnim shows the popups once it finishes.
    /// </summary>
    public void goHome()
    {
        if (quit.activeSelf)
        {
            CommonAnalytics.TrackQuitNo();
        }
        else
        {
            CommonAnalytics.TrackHome();
        }

        if (!Prefs.Instance.pref_firstAnimPlayed.val)
        {
            intro.SetActive(true);
        }
        else
        {
            startShowStackPopup();
            CompagnonsManager.Instance.resetAnimsValues();
        }

        // Moves the camera to the home view and menu zoom, then hides every other screen.
        camAnim.startAnimCamView(inGame.homeView);
        camAnim.startAnimCamZoom(inGame.menuZoom);

        Sounds.Instance.SwitchMusic_Home();

        home.SetActive(true);
        levelSelector.SetActive(false);
        settings.SetActive(false);
        quit.SetActive(false);
        gameServices.SetActive(false);
        tutorial.SetActive(false);
    }

    /// <summary>
    /// Clearing the flag makes setSkyboxState choose night and makes goHome open the intro again.
    /// </summary>
    public void ReplayIntro()
    {
        PluginScript.Instance.track("Settings/ReplayIntro");
        Prefs.Instance.pref_firstAnimPlayed.val = false;
        setSkyboxState();

        goHome();
    }

    /// <summary>
    /// Refreshes the home divinities, then reorders the queue into a fixed priority: ask4rate, then
    /// rePetrifDivinities, then dailyReward. For example, [dailyReward, ask4rate] becomes
    /// [ask4rate, dailyReward]. The copy in temp keeps membership checks correct while the list is
    /// being overwritten.
    /// </summary>
    public void startShowStackPopup()
    {
        CompagnonsManager.Instance.checkHomeDivinities(false);
        if (stackLaunchPopup.Count > 0)
        {
            if (stackLaunchPopup.Count > 1)
            {
                List<GameObject> temp = new List<GameObject>();
                foreach (GameObject go in stackLaunchPopup)
                {
                    temp.Add(go);
                }

                int idx = 0;
                if (temp.Contains(ask4rate))
                {
                    stackLaunchPopup[idx] = ask4rate;
                    idx++;
                }
                if (temp.Contains(rePetrifDivinities))
                {
                    stackLaunchPopup[idx] = rePetrifDivinities;
                    idx++;
                }
                if (temp.Contains(dailyReward))
                {
                    stackLaunchPopup[idx] = dailyReward;
                    idx++;
                }
            }

            // Only the head is activated; the rest wait for checkStackPopup.
            stackLaunchPopup[0].SetActive(true);
        }
    }

    /// <summary>
    /// Turning off looping lets the live particles finish. The x scale then shrinks by 1/time per
    /// second, so from a scale of 1 it takes time seconds (0.5 s from the menu calls), and the halo
    /// is then deactivated. If the halo is already inactive, it only waits one frame.
    /// </summary>
    public IEnumerator DisableHalo(float time = 3)
    {
        if (halo.activeSelf)
        {
            ParticleSystem[] haloFX = halo.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem part in haloFX)
            {
                part.loop = false;
            }

            while (halo.transform.localScale.x > 0)
            {
                float scale = Mathf.MoveTowards(halo.transform.localScale.x, 0, Time.deltaTime / time);
                halo.transform.localScale = new Vector3(scale, 1, 1);
                yield return 0;
            }

            halo.SetActive(false);
        }
        else
        {
            yield return 0;
        }
    }

    public void resetCloud()
    {
    }

    /// <summary>
    /// The launch popups are deactivated but stay in stackLaunchPopup, so the next goHome shows the
    /// head again.
    /// </summary>
    public void goSettings()
    {
        CommonAnalytics.Track(CommonAnalytics.T.HomeSettings);
        home.SetActive(false);
        StartCoroutine(DisableHalo(0.5f));
        settings.SetActive(true);
        quit.SetActive(false);
        gameServices.SetActive(false);
        dailyReward.SetActive(false);
        rePetrifDivinities.SetActive(false);
        ask4rate.SetActive(false);
    }

    /// <summary>
    /// Only records the current animation preference as ON or OFF for analytics.
    /// </summary>
    public void clickSwitchAnimation()
    {
        string switchValue = string.Empty;
        if (Prefs.Instance.pref_useAnimations.val)
        {
            switchValue = "ON";
        }
        else
        {
            switchValue = "OFF";
        }
        PluginScript.Instance.track("Settings/Animations/" + switchValue);
    }

    /// <summary>
    /// Quitting is refused while any launch popup is still queued.
    /// </summary>
    public void goQuit()
    {
        if (stackLaunchPopup.Count > 0)
        {
            return;
        }

        CommonAnalytics.TrackHomeToQuit();
        home.SetActive(false);
        StartCoroutine(DisableHalo(0.5f));
        settings.SetActive(false);
        quit.SetActive(true);
        gameServices.SetActive(false);
        dailyReward.SetActive(false);
        rePetrifDivinities.SetActive(false);
        ask4rate.SetActive(false);
    }

    /// <summary>
    /// Length of the configured click sound, or 0 when no config is found.
    /// </summary>
    float SoundLength
    {
        get
        {
            AudioClipConfig a = SoundEventManager.I.findcfg(Sounds.Instance.sfx_click);
            return a == null ? 0f : a.length;
        }
    }

    /// <summary>
    /// For example, a 0.5-second click sound with maxTime 0.3 gives 0.3.
    /// </summary>
    float length { get { return Mathf.Min(SoundLength, maxTime); } }

    /// <summary>
    /// Toggles the game services panel, and records analytics only when it is opening.
    /// </summary>
    public void goGameServices()
    {
        if (!gameServices.activeSelf)
        {
            CommonAnalytics.TrackGameServices("Home");
        }
        gameServices.SetActive(!gameServices.activeSelf);
    }

    private void isConnected()
    {
        check_GSstate(true);
    }

    private void isDisconnected()
    {
        check_GSstate(false);
    }

    /// <summary>
    /// Called with no argument, it shows the disconnected state.
    /// </summary>
    private void check_GSstate(bool isConnected = false)
    {
        if (isConnected)
        {
            btn_GS_connexion.text = TextManager.translate["res_google_disconnect"];
            btn_GS.sprite = icn_GS_c;
            btn_GS_achievements.interactable = true;
            btn_GS_leaderboards.interactable = true;
        }
        else
        {
            btn_GS_connexion.text = TextManager.translate["res_google_connect"];
            btn_GS.sprite = icn_GS_dc;
            btn_GS_achievements.interactable = false;
            btn_GS_leaderboards.interactable = false;
        }
    }

    /// <summary>
    /// Logout updates the button at once. Login relies on the sign-in events to call isConnected or
    /// isDisconnected.
    /// </summary>
    public void Click_GameServices()
    {
        if (PluginScript.Instance.isSignedIn())
        {
            pluginUtils.PlayServicesLogout();
            check_GSstate();
        }
        else
        {
            pluginUtils.PlayServicesLogin();
        }
    }

    public void Click_Achievements()
    {
        pluginUtils.LoadAchievments();
    }

    public void Click_Leaderboards()
    {
        pluginUtils.LoadLeaderboards();
    }

    /// <summary>
    /// On the home screen, it ignores the call when the queue is empty or when popupQuit is not the
    /// head, so only the visible popup can close. Elsewhere the popup is always hidden. On the
    /// level-complete screen it returns before changing the queue, because the rate prompt there
    /// was never queued.
    /// </summary>
    public void checkStackPopup(GameObject popupQuit)
    {
        if (home.activeSelf)
        {
            if (stackLaunchPopup.Count == 0)
            {
                return;
            }
            else
            {
                if (stackLaunchPopup.Count > 0)
                {
                    if (stackLaunchPopup[0] != popupQuit)
                    {
                        return;
                    }
                }
            }
        }

        popupQuit.SetActive(false);

        if (inGame.goodJob.activeSelf)
        {
            return;
        }

        // Checked before RemoveAt, because the head is about to be dropped.
        if (stackLaunchPopup[0] == rePetrifDivinities)
        {
            needToPlayAnimRePetrif = true;
        }

        stackLaunchPopup.RemoveAt(0);
        if (stackLaunchPopup.Count > 0)
        {
            stackLaunchPopup[0].SetActive(true);
        }
        else
        {
            // Once the queue has emptied, the re-petrify effect plays. It is animated only on home
            // when the divinity's petrify percentage is 0; otherwise it is applied instantly.
            if (needToPlayAnimRePetrif)
            {
                if (home.activeSelf && Prefs.Instance.pref_percentDivinitePetrif[CompagnonsManager.Instance.DivinityIdNeedToRePetrif] == 0)
                {
                    StartCoroutine(CompagnonsManager.Instance.ExecuteRepetrif(false));
                }
                else
                {
                    CompagnonsManager.Instance.instantRepetrif();
                }
                needToPlayAnimRePetrif = false;
            }
        }
    }

    /// <summary>
    /// The %1s placeholder is replaced with the app name. From home the prompt is queued; from a
    /// level it appears immediately.
    /// </summary>
    public void goAsk4Rate(bool fromHome = false)
    {
        lbl_ask4rate.text = TextManager.translate["res_ask4rate"].Replace("%1s", TextManager.translate["app_name"]);

        if (fromHome)
        {
            CommonAnalytics.ShowAsk4RateHome();
            stackLaunchPopup.Add(ask4rate);
        }
        else
        {
            CommonAnalytics.ShowAsk4RateIngame();
            ask4rate.SetActive(true);
        }
    }

    public void checkNeverAsk4Rate()
    {
        if (pluginUtils.ask4Rate_never.val)
        {
            CommonAnalytics.Ask4RateNeverAgain();
        }
    }

    /// <summary>
    /// On the very first play, if any of tutorial slots 1 to 3 is not "TT", the player goes
    /// straight into chapter 1, level 1 and skips the selector.
    /// </summary>
    public void clickPlay()
    {
        CommonAnalytics.TrackPlay();
        if (Prefs.Instance.pref_nbPlayed.val == 0)
        {
            if ((Prefs.Instance.pref_tutosData[1] != "TT")
                || (Prefs.Instance.pref_tutosData[2] != "TT")
                || (Prefs.Instance.pref_tutosData[3] != "TT"))
            {
                inGame.currentChapter = 1;
                inGame.currentLevel = 1;
                inGame.database = inGame.allPacks[inGame.currentChapter];
                // currentLevel is 1-based, so level 1 reads lvls[0].
                inGame.levelData = inGame.database.lvls[inGame.currentLevel - 1];

                goInGame();
            }
            else
            {
                goLevelSelector();
            }
        }
        else
        {
            goLevelSelector();
        }
    }

    /// <summary>
    /// The top view is used only when animations are enabled.
    /// </summary>
    public void goInGame()
    {
        if (Prefs.Instance.pref_useAnimations.val)
        {
            inGame.isTopView = true;
        }
        else
        {
            inGame.isTopView = false;
        }

        home.SetActive(false);
        StartCoroutine(DisableHalo(0.5f));
        settings.SetActive(false);
        quit.SetActive(false);
        gameServices.SetActive(false);
        dailyReward.SetActive(false);
        rePetrifDivinities.SetActive(false);
        ask4rate.SetActive(false);
        tutorial.SetActive(false);
        // The level is built only after the home panel's first out-animation delay, so the
        // transition can finish.
        StartCoroutine(delay_GoInGame(home.GetComponent<Pan>().anim[0].delayOut));
    }

    private IEnumerator delay_GoInGame(float delay)
    {
        yield return new WaitForSeconds(delay);
        inGame.createLevel();
    }

    /// <summary>
    /// Before any level has been played, leaving tutorial levels 1 to 3 of chapter 0 with an
    /// unfinished tutorial slot sends the player home instead.
    /// </summary>
    public void goLevelSelector()
    {
        if (Prefs.Instance.pref_nbPlayed.val == 0)
        {
            if (inGame.currentChapter == 0)
            {
                if (inGame.currentLevel == 1
                    || inGame.currentLevel == 2
                    || inGame.currentLevel == 3)
                {
                    if ((Prefs.Instance.pref_tutosData[1] != "TT")
                        || (Prefs.Instance.pref_tutosData[2] != "TT")
                        || (Prefs.Instance.pref_tutosData[3] != "TT"))
                    {
                        goHome();
                        return;
                    }
                }
            }
        }

        CommonAnalytics.TrackLevelSelector();
        camAnim.startAnimCamView(inGame.menuView);
        camAnim.startAnimCamZoom(inGame.menuZoom);
        home.SetActive(false);
        StartCoroutine(DisableHalo(0.5f));
        settings.SetActive(false);
        quit.SetActive(false);
        gameServices.SetActive(false);
        dailyReward.SetActive(false);
        rePetrifDivinities.SetActive(false);
        ask4rate.SetActive(false);
        levelSelector.SetActive(true);
        autel.SetActive(false);
        chamber.SetActive(false);
        releaseCompagnons.SetActive(false);
        compagnonInfos.SetActive(false);
        tutorial.SetActive(false);
    }

    public void goTutorial()
    {
        tutorial.SetActive(true);
        levelSelector.SetActive(false);

        camAnim.startAnimCamView(inGame.menuView);
        camAnim.startAnimCamZoom(inGame.menuZoom);
        home.SetActive(false);
        StartCoroutine(DisableHalo(0.5f));
        settings.SetActive(false);
        quit.SetActive(false);
        gameServices.SetActive(false);
        dailyReward.SetActive(false);
        rePetrifDivinities.SetActive(false);
        ask4rate.SetActive(false);
        autel.SetActive(false);
        chamber.SetActive(false);
        releaseCompagnons.SetActive(false);
        compagnonInfos.SetActive(false);
    }

    /// <summary>
    /// Read by Update's Escape handling to choose between backToGame and the level selector.
    /// </summary>
    public bool isFromInGame;

    /// <summary>
    /// Every deity button is re-enabled first. From a level, the level UI and rate prompt are
    /// hidden, only the continue button is shown, and inGame's auto_backToInGame coroutine is
    /// started by name. From the menu, the camera moves, divinity 0 is selected, and the
    /// first-visit popup is shown once, only after at least one pet is collected.
    /// </summary>
    public void goAutel(bool fromInGame = false)
    {
        for (int i = 0; i < CompagnonsManager.Instance.deityBtns.Length; i++)
        {
            CompagnonsManager.Instance.deityBtns[i].interactable = true;
        }

        PluginScript.Instance.track("LevelSelector/SacredAltar");
        isFromInGame = fromInGame;
        CompagnonsManager.Instance.lockAll.SetActive(false);

        if (fromInGame)
        {
            inGame.goodJob.SetActive(false);
            inGame.inGame.SetActive(false);
            inGame.Close_AskReleasePopup();
            ask4rate.SetActive(false);
            btnLS.SetActive(false);
            btnCompagnons.SetActive(false);
            btnRelease.SetActive(false);
            btnContinue.SetActive(true);

            inGame.StartCoroutine("auto_backToInGame");
        }
        else
        {
            camAnim.startAnimCamView(inGame.menuView);
            camAnim.startAnimCamZoom(inGame.menuZoom);
            btnLS.SetActive(true);
            btnCompagnons.SetActive(true);
            btnRelease.SetActive(true);
            btnContinue.SetActive(false);
            tutorial.SetActive(false);
            CompagnonsManager.Instance.clickDivinite(0);
            if (Prefs.Instance.pref_firstSacredAltar.val && Prefs.Instance.pref_petCollected.val > 0)
            {
                firstAutel.SetActive(true);
                Prefs.Instance.pref_firstSacredAltar.val = false;
            }
            else
            {
                firstAutel.SetActive(false);
                tutoRelease.SetActive(false);
            }
        }
        levelSelector.SetActive(false);
        chamber.SetActive(false);
        autel.SetActive(true);
    }


    /// <summary>
    /// Shows the chamber. The first-visit popup appears only once, because the preference is
    /// cleared here.
    /// </summary>
    public void goChamberCompagnons()
    {
        PluginScript.Instance.track("LevelSelector/CompanionsRoom");
        camAnim.startAnimCamView(inGame.menuView);
        camAnim.startAnimCamZoom(inGame.menuZoom);
        if (home.activeSelf)
        {
            home.SetActive(false);
        }
        levelSelector.SetActive(false);
        chamber.SetActive(true);
        autel.SetActive(false);

        compagnonInfos.SetActive(false);
        CompagnonsManager.Instance.setScrollView();

        if (Prefs.Instance.pref_firstPetsRoom.val)
        {
            firstChamber.SetActive(true);
            Prefs.Instance.pref_firstPetsRoom.val = false;
        }
        else
        {
            firstChamber.SetActive(false);
        }
    }

    /// <summary>
    /// Toggles the release panel and refreshes the companion button states for it.
    /// </summary>
    public void goReleaseCompagnons()
    {
        releaseCompagnons.SetActive(!releaseCompagnons.activeSelf);
        CompagnonsManager.Instance.updateButtonsState();
    }

    public void goCompagnonInfos()
    {
        compagnonInfos.SetActive(!compagnonInfos.activeSelf);
    }

    /// <summary>
    /// With fewer than 2 victories, the button gets the fixed 0.3-second maxTime; from 2 victories
    /// on, maxTime follows the scaled click-sound length.
    /// </summary>
    public void checkQuitYesBtn(ExternAdvancedButton btn)
    {
        if (Prefs.Instance.pref_nbVictory.val < 2)
        {
            btn.isExternButton = false;
        }
        else
        {
            btn.isExternButton = true;
        }
        btn.volChange(btn.prefVolumeSFX.f.val);
    }

    public void checkGameServicesBtn(ExternAdvancedButton btn)
    {
        btn.isExternButton = false;
        btn.volChange(btn.prefVolumeSFX.f.val);
    }

    /// <summary>
    /// With fewer than 2 victories, the first press opens a confirmation showing how many victories
    /// remain (0 victories shows 2). A press while that confirmation is open quits.
    /// </summary>
    public void Click_QuitYes()
    {
        if (Prefs.Instance.pref_nbVictory.val < 2
            && !confirmQuit.activeSelf)
        {
            LBL_confirmQuit.text = TextManager.translate["quit_desc"].Replace("%1s", (2 - Prefs.Instance.pref_nbVictory.val).ToString()).Replace("%2s", TextManager.translate["app_name"]);
            confirmQuit.SetActive(true);
        }
        else
        {
            CommonAnalytics.TrackQuitYes();
            Application.Quit();
        }
    }

    #endregion
}
