// The game scene, built in code as Unity would load it (the example does the host's part): every object and field the scripts use, blank placeholders for art and silent clips for sound.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class GameScene
{
    /// <summary>
    /// Copied into the plugin's versionCode in Build; nothing else in the scene reads it.
    /// </summary>
    public const int VersionCode = 12;

    // The scene's main objects, for the start and the tests
    public static Prefs Prefs;
    /// <summary>
    /// Every Clip call adds its config to this manager's configs, so Build creates it before the
    /// first Clip.
    /// </summary>
    public static SoundEventManager Sound;
    public static Sounds Sounds;
    public static PluginScript Plugin;
    public static PluginUtils PluginUtils;
    public static UI UI;
    public static CamAnim CamAnim;
    public static Level3D Level3D;
    public static Undo Undo;
    public static Tutorial Tutorial;
    public static CompagnonsManager Compagnons;
    public static Home Home;
    public static IntroAnim Intro;
    public static SwitchChapter SwitchChapter;
    /// <summary>
    /// The Chapter on the tutorial screen, with chapter number 0 and Packs[0]; it is not among the
    /// level selector's chapter pages.
    /// </summary>
    public static Chapter TutorialChapter;
    /// <summary>
    /// Filled by Levels.Load in Build. Index 0 feeds the tutorial, and index 1 feeds the starting
    /// level and chapter pages 1 to 3, so the load must return at least two packs.
    /// </summary>
    public static LevelDataBase[] Packs;
    /// <summary>
    /// Every object made by Screen, in creation order; Describe prints the active ones in this
    /// order.
    /// </summary>
    public static List<GameObject> Screens;

    /// <summary>
    /// Parent of the screens, popups, banner and backdrops. Build sets it before the first Screen
    /// or Backdrop call, because both read it.
    /// </summary>
    static Transform canvas;

    public static void Load()
    {
        // The host runs Build to create the scene. The static fields above are assigned only by
        // Build.
        Host.LoadScene(Build);
    }

    // The object of that name holding a button: the one that can be clicked if any, else an active one
    public static GameObject Button(string name)
    {
        // Holds the first match so far. A later match replaces it only if that match is active in
        // the hierarchy and the held one is not, so the first active one wins; a clickable match
        // ends the search at once.
        GameObject found = null;
        foreach (GameObject go in Host.Objects)
            if (go.name == name && go.GetComponent<Button>() != null)
            {
                // A clickable match returns immediately. For example, of two "Home" buttons where
                // only the settings screen's one is showing and interactable, that one is returned
                // even if the pause popup's comes first.
                if (Clickable(go))
                    return go;
                if (found == null || (go.activeInHierarchy && !found.activeInHierarchy))
                    found = go;
            }
        // Null when no object of that name has a Button; Btn's AdvancedButton is found here only
        // if it derives from Button.
        return found;
    }

    // The buttons that can be clicked: active, interactable and on the screen
    public static List<GameObject> Clickable()
    {
        // Kept in Host.Objects order. Several buttons can share a name, so the list may repeat
        // names; Describe removes the repeats.
        List<GameObject> list = new List<GameObject>();
        foreach (GameObject go in Host.Objects)
            if (Clickable(go))
                list.Add(go);
        return list;
    }

    static bool Clickable(GameObject go)
    {
        Button b = go.GetComponent<Button>();
        // IsActive is the UI behaviour's enabled-and-active-in-hierarchy test, so a button under a
        // hidden screen fails even if its own object is active.
        return b != null && b.IsActive() && b.interactable && OnScreen(go);
    }

    // Within the canvas (1080 x 1920 around the origin): not a page or a panel slid aside
    public static bool OnScreen(GameObject go)
    {
        // World position, compared against half the canvas size set in Build: 1080 / 2 = 540
        // across, 1920 / 2 = 960 up.
        Vector3 p = go.transform.position;
        // The bounds are inclusive. The level selector's edge nodes at x = ±540 still count as on
        // screen, while a panel held one width aside at x = 1080 does not.
        return Mathf.Abs(p.x) <= 540f && Mathf.Abs(p.y) <= 960f;
    }

    // What the screen shows: the active screens with their visible texts, then the buttons that can be clicked
    public static string Describe()
    {
        // Each screen maps to its visible texts, in Host.Objects order.
        Dictionary<GameObject, List<string>> texts = new Dictionary<GameObject, List<string>>();
        foreach (GameObject go in Host.Objects)
        {
            Text t = go.GetComponent<Text>();
            // Empty labels are skipped; Label's default text is empty, so a label the scripts
            // never fill never shows, nor does the NeverAgain check when its preference is off.
            if (t == null || !t.IsActive() || t.text == "" || !OnScreen(go))
                continue;
            // The walk starts at the text's own object and climbs the parents. A text ends up
            // under its nearest listed screen, so the quit confirmation's text goes to that popup,
            // not to the quit screen holding it.
            Transform s = go.transform;
            while (s != null && !Screens.Contains(s.gameObject))
                s = s.parent;
            // Texts under no listed screen, such as ones placed straight on the canvas, are left
            // out.
            if (s == null)
                continue;
            if (!texts.ContainsKey(s.gameObject))
                texts[s.gameObject] = new List<string>();
            // Line breaks become " / " so that each text keeps to one line of the description.
            texts[s.gameObject].Add("\"" + t.text.Replace("\n", " / ") + "\"");
        }
        StringBuilder sb = new StringBuilder();
        // A screen prints only if it and all its parents are active, so a nested popup under a
        // hidden screen is left out. A shown screen with no texts still prints its bracketed name.
        foreach (GameObject screen in Screens)
            if (screen != null && screen.activeInHierarchy)
            {
                sb.AppendLine("[" + screen.name + "]");
                if (texts.ContainsKey(screen))
                    foreach (string t in texts[screen])
                        sb.AppendLine("  " + t);
            }
        // Names are kept in order of first appearance, so two clickable "Home" buttons list once.
        List<string> names = new List<string>();
        foreach (GameObject go in Clickable())
            if (!names.Contains(go.name))
                names.Add(go.name);
        // With no clickable button the last line reads "Buttons: " alone. No newline follows it.
        sb.Append("Buttons: " + string.Join(", ", names));
        return sb.ToString();
    }

    static void Build()
    {
        // A new list each time, so a second Build does not add to the screens of an earlier one.
        Screens = new List<GameObject>();
        // Loaded before anything else because Level3D, the chapter pages and the tutorial chapter
        // all index it.
        Packs = Levels.Load();

        // Preferences first: every script reads them
        Prefs = new GameObject("Prefs").AddComponent<Prefs>();

        // Sound: a config for each clip Sounds names
        Sound = new GameObject("SoundEventManager").AddComponent<SoundEventManager>();
        // Every clip below both registers a config in Sound and gives Sounds a reference by the
        // same name.
        Sounds = new GameObject("Sounds").AddComponent<Sounds>();
        Sounds.musics_ingame = new[] { Clip("music_ingame_1", 30f), Clip("music_ingame_2", 30f), Clip("music_ingame_3", 30f) };
        Sounds.music_menu = Clip("music_menu", 30f);
        Sounds.jingle = Clip("jingle", 2f);
        Sounds.rockInTarget = Clip("rock_in_target", 0.8f);
        Sounds.sfx_rockInTarget = new[] { Clip("rock_in_target_0", 1f), Clip("rock_in_target_1", 1f), Clip("rock_in_target_2", 1f), Clip("rock_in_target_3", 1f) };
        Sounds.sfx_rockMove = Clip("rock_move", 0.4f);
        Sounds.teleport = Clip("teleport", 0.6f);
        Sounds.freeDivinity = Clip("free_divinity", 1f);
        Sounds.freeStone = Clip("free_stone", 0.5f);
        Sounds.divinityDisapear = Clip("divinity_disappear", 1f);
        Sounds.sfx_back = Clip("back", 0.2f);
        Sounds.sfx_click = Clip("click", 0.2f);
        Sounds.sfx_locked = Clip("locked", 0.3f);

        // Services: plugin, video ads, the ad banner
        GameObject services = new GameObject("Services");
        // The plugin, VideoReward, PluginUtils and RemovePub all sit on the one Services object;
        // VideoReward gets no fields here.
        Plugin = services.AddComponent<PluginScript>();
        Plugin.versionCode = VersionCode;
        services.AddComponent<VideoReward>();
        PluginUtils = services.AddComponent<PluginUtils>();
        // Same size as OnScreen's bounds: 1080 x 1920 around the origin.
        GameObject canvasGo = new GameObject("Canvas", typeof(RectTransform));
        canvasGo.AddComponent<Canvas>();
        canvas = canvasGo.transform;
        ((RectTransform)canvas).sizeDelta = new Vector2(1080, 1920);
        Image banner = Img("Banner", canvas);
        // The banner image starts disabled. Its AdsSprite is registered with the plugin and shared
        // by the in-game HUD and the level selector through their PanAdsSprite components.
        banner.enabled = false;
        AdsSprite ads = banner.gameObject.AddComponent<AdsSprite>();
        ads.declancherPub = true;
        Plugin.listAds.Add(ads);
        // Kept in a local variable until the level selector section, where both PanAdsSprite
        // components it needs exist.
        RemovePub removePub = services.AddComponent<RemovePub>();

        // Must come before the first Btn call: Btn hands every button this UI and reads Sounds'
        // click and back clips.
        UI = new GameObject("UI").AddComponent<UI>();
        UI.sfxBack = Sounds.sfx_back;

        // The camera, under Level3D's target
        GameObject lvlGo = new GameObject("Level3D");
        // Hierarchy is Level3D, then targetCam, then Main Camera, set 11 up and 75 back from the
        // target. Moving targetCam carries the camera with it.
        Transform targetCam = new GameObject("targetCam").transform;
        targetCam.SetParent(lvlGo.transform, false);
        GameObject camGo = new GameObject("Main Camera");
        // The MainCamera tag is what Unity's Camera.main looks up.
        camGo.tag = "MainCamera";
        camGo.transform.SetParent(targetCam, false);
        camGo.transform.localPosition = new Vector3(0, 11, -75);
        camGo.AddComponent<Camera>();
        CamAnim = camGo.AddComponent<CamAnim>();
        CamAnim.cam = camGo.transform;

        // The level, its HUD and popups
        Level3D l = Level3D = lvlGo.AddComponent<Level3D>();
        CamAnim.lvl = l;
        // Level3D and Undo reference each other; both are set before either is used.
        Undo = lvlGo.AddComponent<Undo>();
        Undo.lvl = l;
        l.undo = Undo;
        l.targetCam = targetCam;
        l.allPacks = Packs;
        // The game starts at chapter 1, level 1. Level 1 maps to index 0 of the pack's lvls, and
        // chapter 1 to Packs[1].
        l.currentChapter = 1;
        l.currentLevel = 1;
        l.database = Packs[1];
        l.levelData = Packs[1].lvls[0];
        l.elementsSwitch = new List<Level3D.ElementsSwitch>();
        l.stackOnTarget = new List<int>();
        // Eight materials each, named after the Level3D.SwitchType values 0 to 7.
        l.nightMats = Mats("night", 8);
        l.dayMats = Mats("day", 8);
        // a teleported monster shrinks, jumps, and is back at full size in one frame (Monster3D needs it so)
        l.monstersMoveSpeed = 8f;
        l.monstersScaleTo0Speed = 2f;
        l.monstersScaleTo1Speed = 100f;
        l.pluginUtils = PluginUtils;
        // Fills the arena, element, target, monster and decoration prefabs on l.
        Prefabs(l);

        GameObject inGame = l.inGame = Screen("In-game HUD", canvas);
        l.levelText = Label("Level", inGame.transform);
        l.buttons = Node("Colour buttons", inGame.transform);
        // Four colour slots. Under "Colour buttons" the children alternate Spacing i (hidden) and
        // button i, and each button holds its hidden Highlight i.
        l.spacings = new GameObject[4];
        l.highlights = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            l.spacings[i] = Node("Spacing " + i, l.buttons.transform, false);
            GameObject b = Node("button " + i, l.buttons.transform, false);
            // Unlike Btn, these get a plain Image and Button with no listener and no click sound
            // attached here.
            b.AddComponent<Image>();
            b.AddComponent<Button>();
            l.highlights[i] = Img("Highlight " + i, b.transform).gameObject;
            l.highlights[i].SetActive(false);
        }
        Btn("View", inGame.transform, l.SwitchView);
        Btn("Pause", inGame.transform, l.BtnPause);
        l.btn_hint = Btn("Hint", inGame.transform, l.BtnHint);
        l.btn_undo = Btn("Undo", inGame.transform, Undo.click);
        // Undo gets the same button as the level's btn_undo, so both hold one object.
        Undo.button = l.btn_undo;
        PanAdsSprite inGameAds = inGame.AddComponent<PanAdsSprite>();
        inGameAds.adsSprite = ads;

        GameObject pause = l.pause = Screen("Pause popup", canvas);
        Btn("Resume", pause.transform, l.BtnPause);
        Btn("Retry", pause.transform, l.BtnReset);
        // The last argument, true, gives the button the back sound instead of the click sound; the
        // same holds for every Btn call below that passes it.
        Btn("Home", pause.transform, l.goHome, true);
        Btn("LevelSelector", pause.transform, l.goLevelSelector, true);
        // One slider writes both volume preferences, while the settings screen has a separate
        // slider for each.
        VolumeSlider("Volume", pause.transform, "pref_volumeMusic", "pref_volumeSFX");

        GameObject goodJob = l.goodJob = Screen("Good Job popup", canvas);
        l.lbl_goodJob = Label("Title", goodJob.transform);
        // Three slots, one per star. Each has a star image, an objective holding an icon, and a
        // score label with an outline.
        l.stars = new Image[3];
        l.objectifs = new Image[3];
        l.lbl_star = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            l.stars[i] = Img("Star " + (i + 1), goodJob.transform);
            GameObject objective = Node("Objective " + (i + 1), goodJob.transform);
            l.objectifs[i] = Img("Icon", objective.transform);
            l.lbl_star[i] = Label("Score", objective.transform);
            l.lbl_star[i].gameObject.AddComponent<Outline>();
        }
        // Each of these sprite sets has two entries, and lblStarColor has two colours; the level
        // script picks between them.
        l.star = Sprites("star", 2);
        l.objectif1 = Sprites("objective time", 2);
        l.objectif2 = Sprites("objective moves", 2);
        l.objectif3 = Sprites("objective undo", 2);
        l.lblStarColor = new[] { new Color(1f, 0.8f, 0.2f), Color.grey };
        l.goodJob_btns = Node("Buttons", goodJob.transform);
        l.btnNext = Btn("Next", l.goodJob_btns.transform, l.BtnPass);
        Btn("Retry", l.goodJob_btns.transform, l.BtnReset);
        Btn("Home", l.goodJob_btns.transform, l.goHome, true);
        Btn("LevelSelector", l.goodJob_btns.transform, l.goLevelSelector, true);
        // Starts hidden. It holds the text, Rate and Home shown in place of the usual buttons.
        l.lastLevel_holder = Node("Last level", goodJob.transform, false);
        l.lbl_lastLevel = Label("Text", l.lastLevel_holder.transform);
        Btn("Rate", l.lastLevel_holder.transform, l.EndGameRate);
        Btn("Home", l.lastLevel_holder.transform, l.goHome, true);

        GameObject hint = l.popupHint = Screen("Hint popup", canvas);
        l.hintPopupDesc = Label("Text", hint.transform);
        l.icnVideo = Img("Video icon", hint.transform).gameObject;
        // The OK label is a child of the OK button. OK closes the hint popup with true, and
        // CloseHint closes it with false.
        l.hintPopupOk = Label("Label", Btn("HintOk", hint.transform, () => l.closePopupHint(true)).transform);
        Btn("CloseHint", hint.transform, () => l.closePopupHint(false), true);

        GameObject askRelease = l.askReleaseGod = Screen("Ask release popup", canvas);
        l.godBtn = new Text[4];
        for (int i = 0; i < 4; i++)
        {
            // A per-iteration copy. The lambda would otherwise capture the single loop variable i
            // and see 4 on every button after the loop ends.
            int d = i;
            l.godBtn[i] = Label("Name", Btn("ReleaseGod " + (i + 1), askRelease.transform, () =>
            {
                // Home and Compagnons are assigned further down Build. The lambda reads them only
                // when clicked, so they are set by then.
                Home.goAutel(true);
                Compagnons.ShowAutel_FromGoodJob(d);
                Compagnons.ReleaseByPart(1);
            }).transform);
        }
        Btn("CloseAskRelease", askRelease.transform, l.Close_AskReleasePopup, true);

        GameObject onTarget = l.onTarget = Screen("Divinity banner", canvas);
        l.bannerOnTarget = Img("Banner", onTarget.transform);
        l.bannerFX = Img("Banner FX", onTarget.transform).rectTransform;
        Image rays = Img("Rays", onTarget.transform);
        l.divinityPortraitOnTarget = Img("Portrait", onTarget.transform);
        l.divinityNameOnTarget = Label("Name", onTarget.transform);
        Label("Subtitle", l.divinityNameOnTarget.transform);
        // No backdrop. Five targets slide in with delays from 0 to 0.4 seconds, alternating sides.
        AddPan(onTarget, null, l.bannerOnTarget.rectTransform, l.bannerFX, rays.rectTransform,
            l.divinityPortraitOnTarget.rectTransform, l.divinityNameOnTarget.rectTransform);

        // The Tutorial component sits on a plain node on the canvas. Only its popup is a listed
        // screen, so Describe shows the popup and not the node.
        Tutorial = l.tuto = Node("Tutorial", canvas).AddComponent<Tutorial>();
        GameObject tuto = Tutorial.tuto = Screen("Tutorial popup", canvas);
        Tutorial.tutoTitle = Label("Title", tuto.transform);
        Tutorial.tutoContent = Label("Text", tuto.transform);
        Btn("CloseTuto", tuto.transform, Tutorial.hideTuto, true);
        // The hand is a 2D sprite object outside the canvas, hidden at start. Tutorial gets the
        // parent's transform, and the sprite is a child of it.
        GameObject hand = new GameObject("Tutorial hand");
        hand.SetActive(false);
        GameObject handSprite = new GameObject("Sprite");
        handSprite.transform.SetParent(hand.transform, false);
        handSprite.AddComponent<SpriteRenderer>().sprite = Blank("hand");
        Tutorial.tutoHandSR = hand.transform;

        // The companions and divinities (before Home: their Start stacks the launch popups Home's Start shows)
        CompagnonsManager cm = Compagnons = new GameObject("CompagnonsManager").AddComponent<CompagnonsManager>();
        // Sixteen sprites, as many as the companions room's 4 pages of 4 buttons.
        cm.compagnons = Sprites("companion", 16);
        cm.names = new List<string>();
        cm.desc = new List<string>();
        cm.Divinites = Sprites("divinity", 4);
        cm.DivinitesShadow = Sprites("divinity shadow", 4);
        cm.DivinitesBanner = Sprites("divinity banner", 4);
        cm.DivinitesPortrait = Sprites("divinity portrait", 4);
        // Four colours in the same index order as the divinity sprite sets, the names and the
        // altar's four deity buttons.
        cm.DiviniteColor = new Color[] { new Color32(139, 211, 62, 255), new Color32(243, 100, 49, 255),
            new Color32(204, 109, 246, 255), new Color32(49, 159, 229, 255) };
        cm.diviniteNames = new List<string> { "Sylva", "Ignis", "Umbra", "Aqua" };
        cm.diviniteDesc = new List<string>();
        cm.grey = new Material(Shader.Find("Custom/HSVShader"));
        cm.compagnonsUsed = new List<Vector2>();
        cm.BgColors = Sprites("case colour", 4);

        // Home is linked both ways with the manager and Level3D. It is built after the manager, as
        // the comment above requires.
        Home h = Home = new GameObject("Home").AddComponent<Home>();
        cm.home = h;
        l.home = h;
        h.inGame = l;
        h.ui = UI;
        h.pluginUtils = PluginUtils;
        h.camAnim = CamAnim;
        h.stackLaunchPopup = new List<GameObject>();
        h.skybox_jour = Mat("skybox day");
        h.skybox_nuit = Mat("skybox night");
        h.skyboxSpeed = 100f;
        h.icn_GS_c = Blank("game services connected");
        h.icn_GS_dc = Blank("game services disconnected");

        // Home screen
        GameObject home = h.home = Screen("Home screen", canvas);
        Image logo = Img("Logo", home.transform);
        h.version = Label("Version", home.transform);
        AdvancedButton play = Btn("Play", home.transform, h.clickPlay);
        // Scales the Play button between 1 and 1.1 and back from the start.
        UITweenScale playPulse = play.gameObject.AddComponent<UITweenScale>();
        playPulse.from = Vector3.one;
        playPulse.to = new Vector3(1.1f, 1.1f, 1f);
        playPulse.playOnStart = Tween.PlayOnStart.Play;
        playPulse.effect = Tween.Effect.Pong;
        AdvancedButton settingsBtn = Btn("Settings", home.transform, h.goSettings);
        AdvancedButton quitBtn = Btn("Quit", home.transform, h.goQuit);
        AdvancedButton gsBtn = Btn("GameServices", home.transform, h.goGameServices);
        h.btn_GS = gsBtn.GetComponent<Image>();
        GameObject divinities = Node("Divinities", home.transform);
        h.divinitiesBg = Img("Divinities background", divinities.transform).gameObject;
        h.divinitiesBg.SetActive(false);
        h.halo = Node("Halo", divinities.transform, false);
        h.halo.AddComponent<ParticleSystem>();
        // Turns the halo a full 360 degrees every 10 seconds, repeating from the start.
        UITweenRotation haloTurn = h.halo.AddComponent<UITweenRotation>();
        haloTurn.to = new Vector3(0, 0, 360);
        haloTurn.time = 10f;
        haloTurn.playOnStart = Tween.PlayOnStart.Play;
        haloTurn.effect = Tween.Effect.Loop;
        h.divinities = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            // Four divinity images, all hidden at start, each with SetShaderAlpha.
            h.divinities[i] = Img("Divinity " + (i + 1), divinities.transform).gameObject;
            h.divinities[i].AddComponent<SetShaderAlpha>();
            h.divinities[i].SetActive(false);
        }
        h.btnResetCloud = Btn("ResetCloud", home.transform, h.resetCloud).gameObject;
        // IntroAnim holds anims 2 to 6 back: the menu, then the divinities
        AddPan(home, null, logo.rectTransform, h.version.rectTransform, Rect(play), Rect(settingsBtn), Rect(quitBtn), Rect(gsBtn),
            (RectTransform)divinities.transform);

        GameObject intro = h.intro = Screen("Intro", canvas);
        Intro = intro.AddComponent<IntroAnim>();
        // Keys are built as "intro0" + (i + 1), which gives intro01 to intro04; the pattern holds
        // only while the count stays below 10.
        Intro.intro = new TranslatedString[4];
        for (int i = 0; i < 4; i++)
        {
            Intro.intro[i] = new TranslatedString();
            Intro.intro[i].key = "intro0" + (i + 1);
        }
        Intro.holder = intro;
        Intro.content = Node("Content", intro.transform);
        Intro.text = Label("Text", Intro.content.transform);
        Intro.btnNext = Btn("IntroNext", Intro.content.transform, Intro.Next);
        Intro.btnNextImage = Intro.btnNext.GetComponent<Image>();
        Intro.btnIcn = Img("Icon", Intro.btnNext.transform);
        Intro.icns = Sprites("intro next", 2);

        GameObject settings = h.settings = Screen("Settings screen", canvas);
        VolumeSlider("Music", settings.transform, "pref_volumeMusic");
        VolumeSlider("Effects", settings.transform, "pref_volumeSFX");
        AdvancedButton animations = Btn("Animations", settings.transform, null);
        // The label shows Prefs' pref_useAnimations as ON or OFF. Switch adds its own flip
        // listener before clickSwitchAnimation is added.
        Switch(animations, "State", Prefs, "pref_useAnimations", "ON", "OFF");
        animations.onClick.AddListener(h.clickSwitchAnimation);
        Btn("ReplayIntro", settings.transform, h.ReplayIntro);
        Btn("Home", settings.transform, h.goHome, true);

        GameObject quit = h.quit = Screen("Quit screen", canvas);
        AdvancedButton quitYes = Btn("QuitYes", quit.transform, h.Click_QuitYes);
        // The lambda passes the button's own ExternAdvancedButton to Home's check.
        Extern(quitYes, ext => h.checkQuitYesBtn(ext));
        AdvancedButton quitNo = Btn("QuitNo", quit.transform, h.goHome, true);
        // The confirmation is nested in the quit screen, so it can show only while that screen is
        // active.
        h.confirmQuit = Screen("Quit confirmation", quit.transform);
        // QuitNo both goes home and hides the confirmation, so the confirmation is closed the next
        // time the quit screen opens.
        quitNo.onClick.AddListener(() => h.confirmQuit.SetActive(false));
        h.LBL_confirmQuit = Label("Text", h.confirmQuit.transform);

        GameObject gs = h.gameServices = Screen("Game services popup", canvas);
        AdvancedButton connect = Btn("Connect", gs.transform, h.Click_GameServices);
        h.btn_GS_connexion = Label("Label", connect.transform);
        Extern(connect, ext => h.checkGameServicesBtn(ext));
        h.btn_GS_achievements = Btn("Achievements", gs.transform, h.Click_Achievements);
        h.btn_GS_leaderboards = Btn("Leaderboards", gs.transform, h.Click_Leaderboards);
        Btn("CloseGameServices", gs.transform, h.goGameServices, true);

        GameObject ask4rate = h.ask4rate = Screen("Ask for rating popup", canvas);
        h.lbl_ask4rate = Label("Text", ask4rate.transform);
        // Rating and declining differ only in the plugin's rate call. Both then check the
        // never-again preference and pass the popup to Home's popup stack.
        Btn("RateYes", ask4rate.transform, () =>
        {
            Plugin.rate();
            h.checkNeverAsk4Rate();
            h.checkStackPopup(ask4rate);
        });
        Btn("RateNo", ask4rate.transform, () =>
        {
            h.checkNeverAsk4Rate();
            h.checkStackPopup(ask4rate);
        }, true);
        // A switch on PluginUtils' ask4Rate_never that shows X when the preference is on and
        // nothing when it is off.
        Switch(Btn("NeverAgain", ask4rate.transform, null), "Check", PluginUtils, "ask4Rate_never", "X", "");

        GameObject daily = h.dailyReward = Screen("Daily reward popup", canvas);
        // This popup's picture, name and description belong to the companions manager, which fills
        // them.
        cm.compagnonObtainedImage = Img("Picture", daily.transform);
        cm.compagnonObtainedName = Label("Name", daily.transform);
        cm.compagnonObtainedDesc = Label("Description", daily.transform);
        Btn("CloseDailyReward", daily.transform, () => h.checkStackPopup(daily), true);

        GameObject rePetrif = h.rePetrifDivinities = Screen("Re-petrification popup", canvas);
        // Only the picture slides in, with no delay and no backdrop.
        AddPan(rePetrif, null, Img("Picture", rePetrif.transform).rectTransform);
        Btn("CloseRePetrif", rePetrif.transform, () => h.checkStackPopup(rePetrif), true);

        // Sacred altar
        GameObject autel = h.autel = Screen("Sacred altar screen", canvas);
        cm.img_divinite = Img("Divinity", autel.transform);
        cm.divinityAnim = cm.img_divinite.gameObject.AddComponent<Animator>();
        cm.divinityAnim.stateName = "DivinityIdle";
        // Rect works here because Node objects carry a RectTransform. The masks hold the grey and
        // shadow divinity images as their children.
        cm.mask_diviniteGrey = Rect(Node("Grey mask", autel.transform).AddComponent<Mask>());
        cm.img_diviniteGrey = Img("Grey divinity", cm.mask_diviniteGrey);
        cm.img_diviniteGrey.material = new Material(Shader.Find("Custom/HSVRangeShader"));
        // isAutelDiv is set only on this image; the home screen's divinities keep the default.
        cm.img_diviniteGrey.gameObject.AddComponent<SetShaderAlpha>().isAutelDiv = true;
        cm.mask_diviniteShadow = Rect(Node("Shadow mask", autel.transform).AddComponent<Mask>());
        cm.img_diviniteShadow = Img("Divinity shadow", cm.mask_diviniteShadow);
        cm.titleDesc = Label("Title", autel.transform);
        cm.contentDesc = Label("Description", autel.transform);
        cm.deityBtns = new AdvancedButton[4];
        cm.Btn_diviniteNames = new Text[4];
        for (int i = 0; i < 4; i++)
        {
            // A per-iteration copy, for the same reason as the release buttons in the in-game
            // section.
            int d = i;
            cm.deityBtns[i] = Btn("Deity " + (i + 1), autel.transform, () => cm.clickDivinite(d));
            cm.Btn_diviniteNames[i] = Label("Name", cm.deityBtns[i].transform);
            // Each deity button holds a petrification node with type i, the four type sprites and
            // ten state images.
            PetrifState petrif = Node("Petrification", cm.deityBtns[i].transform).AddComponent<PetrifState>();
            petrif.type = i;
            petrif.types = Sprites("petrification", 4);
            petrif.states = new GameObject[10];
            for (int k = 0; k < 10; k++)
                petrif.states[k] = Img("State " + (k + 1), petrif.transform).gameObject;
        }
        h.btnLS = Btn("LevelSelector", autel.transform, h.goLevelSelector, true).gameObject;
        h.btnCompagnons = Btn("Companions", autel.transform, h.goChamberCompagnons).gameObject;
        // Home and the manager hold the same Release and Continue buttons, one as the button and
        // one as its object.
        cm.btnAutelRelease = Btn("Release", autel.transform, h.goReleaseCompagnons);
        h.btnRelease = cm.btnAutelRelease.gameObject;
        cm.btnAutelContinue = Btn("Continue", autel.transform, l.backToGame);
        h.btnContinue = cm.btnAutelContinue.gameObject;
        cm.lockAll = Img("Lock", autel.transform).gameObject;
        cm.lockAll.SetActive(false);
        // Both popups are nested in the altar screen and hidden, so they show only with it.
        h.firstAutel = Screen("First altar popup", autel.transform);
        Btn("FirstAltarOk", h.firstAutel.transform, cm.showTutoRelease);
        h.tutoRelease = Screen("Release tutorial popup", autel.transform);
        Btn("CloseTutoRelease", h.tutoRelease.transform, () => h.tutoRelease.SetActive(false), true);

        GameObject release = h.releaseCompagnons = Screen("Release popup", canvas);
        // The backdrop is placed on the canvas, not in the popup, and is the toDisable of the
        // frame's slide.
        AddPan(release, Backdrop("Release backdrop"), Img("Frame", release.transform).rectTransform);
        cm.releaseDesc = Label("Text", release.transform);
        cm.cases = new GameObject[10];
        for (int k = 0; k < 10; k++)
        {
            // slot is declared inside the loop body, so each Case button's lambda removes from its
            // own slot.
            GameObject slot = cm.cases[k] = Img("Slot " + (k + 1), release.transform).gameObject;
            AdvancedButton pet = Btn("Case " + (k + 1), slot.transform, () => cm.RemoveCompagnon(slot));
            // Each slot's Case button starts hidden. A masked picture sits under it.
            pet.gameObject.SetActive(false);
            Img("Picture", Rect(Node("Mask", pet.transform).AddComponent<Mask>()));
        }
        cm.BtnCompagnons = new Compagnon[4];
        for (int i = 0; i < 4; i++)
        {
            // Btn gets no click here; the Compagnon component is added first so that its Click can
            // be wired as the listener.
            AdvancedButton b = Btn("Pet " + (i + 1), release.transform, null);
            Compagnon c = cm.BtnCompagnons[i] = b.gameObject.AddComponent<Compagnon>();
            c.ID = i;
            c.compagnon = Img("Picture", b.transform);
            c.number = Label("Number", b.transform);
            c.name = Label("Name", b.transform);
            b.onClick.AddListener(c.Click);
        }
        cm.btnPopupRelease = Btn("ReleaseDeity", release.transform, cm.Release);
        Btn("CloseRelease", release.transform, () => cm.ClosePopup(false), true);

        // Companions room, its pages and the missed companion offer
        GameObject chamber = h.chamber = Screen("Companions room screen", canvas);
        AddPan(chamber, Backdrop("Chamber backdrop"), Img("Frame", chamber.transform).rectTransform);
        Transform up = Node("Top edge", chamber.transform).transform;
        // The edges sit at ±960, the canvas's top and bottom in OnScreen's terms.
        up.localPosition = new Vector3(0, 960, 0);
        Transform down = Node("Bottom edge", chamber.transform).transform;
        down.localPosition = new Vector3(0, -960, 0);
        cm.scrollContent = (RectTransform)Node("Scroll content", chamber.transform).transform;
        cm.typeScreens = new RectTransform[4];
        for (int t = 0; t < 4; t++)
        {
            cm.typeScreens[t] = (RectTransform)Node("Page " + (t + 1), cm.scrollContent).transform;
            for (int i = 0; i < 4; i++)
            {
                AdvancedButton b = Btn("Companion " + (t + 1) + "-" + (i + 1), cm.typeScreens[t], null);
                // Buttons sit at y = 300, 100, -100 and -300 for i = 0 to 3.
                b.transform.localPosition = new Vector3(0, 300 - 200 * i, 0);
                b.gameObject.AddComponent<Animator>();
                Compagnon c = b.gameObject.AddComponent<Compagnon>();
                // Each companion carries its page as type and its row as ID, along with both
                // edges.
                c.type = t;
                c.ID = i;
                c.fromChamber = true;
                c.up = up;
                c.down = down;
                c.compagnon = Img("Picture", b.transform);
                b.onClick.AddListener(c.ClickOnChamber);
            }
        }
        Btn("LevelSelector", chamber.transform, h.goLevelSelector, true);
        h.firstChamber = Screen("First companions room popup", chamber.transform);
        Btn("CloseFirstChamber", h.firstChamber.transform, () => h.firstChamber.SetActive(false), true);
        // The missed-companion offer is on the room screen, and its popup is a hidden screen
        // nested inside it.
        CompagnonMissed missed = chamber.AddComponent<CompagnonMissed>();
        missed.popupVideoReward = Screen("Missed companion popup", chamber.transform);
        missed.petIcn = Img("Picture", missed.popupVideoReward.transform);
        missed.videoIcn = Img("Video icon", missed.popupVideoReward.transform).gameObject;
        missed.popupTitle = Label("Title", missed.popupVideoReward.transform);
        missed.popupDesc = Label("Text", missed.popupVideoReward.transform);
        Btn("WatchVideo", missed.popupVideoReward.transform, missed.clickYes);
        Btn("CloseCompanionMissed", missed.popupVideoReward.transform, missed.clickNo, true);

        GameObject infos = h.compagnonInfos = Screen("Companion info popup", canvas);
        cm.compagnonImage = Img("Picture", infos.transform);
        cm.compagnonName = Label("Name", infos.transform);
        cm.compagnonDesc = Label("Description", infos.transform);
        Btn("CloseInfos", infos.transform, cm.CloseChamberPopup, true);

        // Level selector: four chapter pages of ten levels (page 0 the tutorial's)
        GameObject ls = h.levelSelector = l.levelSelector = Screen("Level selector screen", canvas);
        SwitchChapter sc = SwitchChapter = ls.AddComponent<SwitchChapter>();
        sc.levelSelector = ls;
        sc.LScanvas = ls.AddComponent<CanvasGroup>();
        sc.home = home;
        sc.inGame = l;
        sc.packs = Packs;
        sc.chapter = Label("Chapter", ls.transform);
        sc.left = Node("Left edge", ls.transform).transform;
        sc.left.localPosition = new Vector3(-540, 0, 0);
        sc.right = Node("Right edge", ls.transform).transform;
        sc.right.localPosition = new Vector3(540, 0, 0);
        sc.btn_left = Btn("Left", ls.transform, sc.click_Left);
        sc.btn_right = Btn("Right", ls.transform, sc.click_Right);
        sc.scrollContent = (RectTransform)Node("Scroll content", ls.transform).transform;
        sc.scrollContent.sizeDelta = Vector2.zero; // stretched over the screen: offsets 0 at rest, a drag moves them
        sc.chapters = new RectTransform[4];
        for (int c = 0; c < 4; c++)
        {
            GameObject page = Node("Chapter page " + c, sc.scrollContent, false);
            sc.chapters[c] = (RectTransform)page.transform;
            sc.chapters[c].sizeDelta = new Vector2(1080, 1920);
            Chapter chapter = page.AddComponent<Chapter>();
            // Page 0 is the tutorial's, with chapter number 0 and Packs[0]. Pages 1 to 3 get -1
            // and all share Packs[1].
            chapter.numChapter = c == 0 ? 0 : -1;
            chapter.pack = Packs[c == 0 ? 0 : 1];
            for (int n = 1; n <= 10; n++)
                ChapterLevel(page.transform, n);
        }
        Btn("Home", ls.transform, h.goHome, true);
        Btn("SacredAltar", ls.transform, () => h.goAutel(false));
        AdvancedButton companions = Btn("Companions", ls.transform, h.goChamberCompagnons);
        // The alert starts hidden on the Companions button.
        cm.icn_alert = Img("Alert", companions.transform).gameObject;
        cm.icn_alert.SetActive(false);
        Btn("Tutorial", ls.transform, h.goTutorial);
        PanAdsSprite lsAds = ls.AddComponent<PanAdsSprite>();
        lsAds.adsSprite = ads;
        // Now that both PanAdsSprite components exist, RemovePub gets them and the banner.
        removePub.banners = new[] { banner.rectTransform };
        removePub.adsSprites = new[] { lsAds, inGameAds };

        // Tutorial screen: its six levels
        GameObject tutoScreen = h.tutorial = Screen("Tutorial screen", canvas);
        TutorialChapter = Node("Tutorial levels", tutoScreen.transform).AddComponent<Chapter>();
        TutorialChapter.numChapter = 0;
        TutorialChapter.pack = Packs[0];
        // Six levels numbered 1 to 6. The number label is filled at once, so Describe lists it
        // even before any script runs.
        for (int n = 1; n <= 6; n++)
        {
            AdvancedButton b = Btn("Tuto " + n, TutorialChapter.transform, null);
            LevelButton lb = b.gameObject.AddComponent<LevelButton>();
            lb.isTuto = true;
            lb.levelNum = n;
            Label("Number", b.transform, n.ToString());
            b.onClick.AddListener(lb.ClickLevel);
        }
        Btn("LevelSelector", tutoScreen.transform, h.goLevelSelector, true);
    }

    // A level of a chapter page: its number, stars, lock, and the button over it
    static void ChapterLevel(Transform page, int n)
    {
        GameObject go = Node("Level button " + n, page);
        // Five per row, 150 apart, with rows 300 apart using integer division. For example, n = 1
        // gives (-300, 300), n = 5 gives (300, 300), n = 6 gives (-300, 0) and n = 10 gives (300,
        // 0).
        go.transform.localPosition = new Vector3(-300 + 150 * ((n - 1) % 5), 300 - 300 * ((n - 1) / 5), 0);
        go.AddComponent<Animator>();
        LevelButton b = go.AddComponent<LevelButton>();
        b.levelNum = n;
        b.background = go.AddComponent<Image>();
        b.num = Label("Number", go.transform);
        b.num.gameObject.AddComponent<Outline>();
        b.starsHolder = Node("Stars", go.transform);
        b.star1 = Img("Star 1", b.starsHolder.transform);
        b.star2 = Img("Star 2", b.starsHolder.transform);
        b.star3 = Img("Star 3", b.starsHolder.transform);
        b.locked = Img("Lock", go.transform).gameObject;
        // The collider is the RectTransform of a full button child named "Level n", whose click is
        // ClickLevel.
        b.collider = Rect(Btn("Level " + n, go.transform, b.ClickLevel));
        b.levelLocked = Blank("level locked");
        b.levelUnlocked = Blank("level unlocked");
        b.lastLevelUnlocked = Blank("last level unlocked");
        b.starOn = Blank("star on");
        b.starOff = Blank("star off");
        b.textColorUnlocked = Color.white;
        b.outlineColorUnlocked = Color.black;
        b.textColorLastUnlocked = Color.yellow;
        b.outlineColorLastUnlocked = Color.black;
    }

    // The prefabs createLevel instantiates, shaped as it walks them
    static void Prefabs(Level3D l)
    {
        GameObject arena = new GameObject("Arena");
        Mesh("Arena floor", Node3D("Floor", arena.transform));
        Transform stones = Node3D("Stones", arena.transform);
        // Two rows, "Stones 0" and "Stones 1", each of three stone meshes, under the Stones node
        // of the arena.
        for (int side = 0; side < 2; side++)
        {
            Transform row = Node3D("Stones " + side, stones);
            for (int i = 0; i < 3; i++)
                Mesh("Stone " + i, row);
        }
        // Each prefab is built as a live object, then handed to Host.Prefab, whose result is what
        // the level gets.
        l.arena = Host.Prefab(arena);

        // Entries 0 and 1 are null, and entries 2 and 3 are the two teleporter kinds.
        l.elements = new GameObject[] { null, null, Teleporter("TP"), Teleporter("TPForceDir") };
        l.targetPerfabs = new GameObject[4];
        l.monsterPerfabs = new GameObject[4];
        // One target and one monster prefab for each of the four colours. Each monster has an Eyes
        // sprite child.
        for (int c = 0; c < 4; c++)
        {
            GameObject target = new GameObject("Target " + c);
            target.AddComponent<SpriteRenderer>().sprite = Blank("target");
            l.targetPerfabs[c] = Host.Prefab(target);
            GameObject monster = Mesh("Monster " + c, null).gameObject;
            GameObject eyes = new GameObject("Eyes");
            eyes.transform.SetParent(monster.transform, false);
            eyes.AddComponent<SpriteRenderer>().sprite = Blank("eyes");
            l.monsterPerfabs[c] = Host.Prefab(monster);
        }
        // Five decorations; the column carries four part meshes as children.
        GameObject column = Mesh("Column", null).gameObject;
        for (int i = 0; i < 4; i++)
            Mesh("Column part " + i, column.transform);
        l.decorations = new GameObject[] { Host.Prefab(column), Host.Prefab(Mesh("Brasero", null).gameObject),
            Host.Prefab(Mesh("Wall 1", null).gameObject), Host.Prefab(Mesh("Wall 2", null).gameObject), Host.Prefab(Mesh("Sun", null).gameObject) };
    }

    // A teleporter: its stone (child 0) and its particle sprite (child 1)
    static GameObject Teleporter(string name)
    {
        GameObject tp = new GameObject(name);
        Mesh("Stone", tp.transform);
        GameObject particle = new GameObject("Particle");
        particle.transform.SetParent(tp.transform, false);
        particle.AddComponent<SpriteRenderer>();
        // Four teleporter sprites, shared by the particle of this teleporter only, since each call
        // makes new ones.
        particle.AddComponent<TP_particle>().sprites = Sprites("teleporter", 4);
        return Host.Prefab(tp);
    }

    static Transform Node3D(string name, Transform parent)
    {
        // A plain Transform, not a RectTransform, because these are 3D objects. A null parent
        // leaves it at the root.
        Transform t = new GameObject(name).transform;
        t.SetParent(parent, false);
        return t;
    }

    static Transform Mesh(string name, Transform parent)
    {
        Transform t = Node3D(name, parent);
        // Each mesh's material is named after its object; no mesh is assigned.
        t.gameObject.AddComponent<MeshRenderer>().sharedMaterial = Mat(name);
        return t;
    }

    // A silent clip of that length, its config, and the reference Sounds holds
    static RefAudioClip Clip(string name, float seconds)
    {
        AudioClipConfig cfg = new AudioClipConfig();
        cfg.name = name;
        // A mono clip at 44100 Hz with seconds × 44100 samples, truncated: 0.8 s gives 35280
        // samples and 0.2 s gives 8820.
        cfg.clip = AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        Sound.configs.Add(cfg);
        // The reference carries only the name, the same string as the config's.
        RefAudioClip r = new RefAudioClip();
        r.name = name;
        return r;
    }

    static Sprite Blank(string name)
    {
        // An empty sprite with no texture; only its name is set.
        Sprite s = new Sprite();
        s.name = name;
        return s;
    }

    static Sprite[] Sprites(string name, int n)
    {
        Sprite[] s = new Sprite[n];
        // Names run "name 0" to "name n-1".
        for (int i = 0; i < n; i++)
            s[i] = Blank(name + " " + i);
        return s;
    }

    static Material Mat(string name)
    {
        Material m = new Material(Shader.Find("Standard"));
        m.name = name;
        return m;
    }

    static Material[] Mats(string name, int n)
    {
        Material[] m = new Material[n];
        for (int i = 0; i < n; i++)
            m[i] = Mat(name + " " + (Level3D.SwitchType)i);
        return m;
    }

    static GameObject Node(string name, Transform parent, bool active = true)
    {
        // Every UI node gets a RectTransform, which is what lets Rect and the RectTransform casts
        // in Build succeed.
        GameObject go = new GameObject(name, typeof(RectTransform));
        // With false, the node keeps its local values under the parent instead of holding its
        // world position.
        go.transform.SetParent(parent, false);
        if (!active)
            go.SetActive(false);
        return go;
    }

    static RectTransform Rect(Component c)
    {
        // Throws if the transform is a plain Transform, so it is used only on objects made by
        // Node.
        return (RectTransform)c.transform;
    }

    // A screen or popup: hidden at start, listed by Describe
    static GameObject Screen(string name, Transform parent)
    {
        GameObject go = Node(name, parent, false);
        // Listing here is what makes Describe print the screen and group its texts.
        Screens.Add(go);
        return go;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        Text t = Node(name, parent).AddComponent<Text>();
        // Defaults to empty, so Describe skips the label until it is filled.
        t.text = text;
        return t;
    }

    static Image Img(string name, Transform parent)
    {
        Image i = Node(name, parent).AddComponent<Image>();
        // The blank sprite takes the node's name.
        i.sprite = Blank(name);
        return i;
    }

    // A button, its click wired as the scene's persistent listener; back buttons sound sfx_back
    static AdvancedButton Btn(string name, Transform parent, UnityAction click, bool back = false)
    {
        GameObject go = Node(name, parent);
        go.AddComponent<Image>().sprite = Blank(name);
        AdvancedButton b = go.AddComponent<AdvancedButton>();
        // Reads Sounds and UI, so it must run after both are created in Build.
        b.clipSound = back ? Sounds.sfx_back : Sounds.sfx_click;
        b.ui = UI;
        // With a null click no listener is added; callers add their own afterwards, as Switch and
        // Compagnon do.
        if (click != null)
            b.onClick.AddListener(click);
        return b;
    }

    static void Extern(AdvancedButton b, System.Action<ExternAdvancedButton> check)
    {
        ExternAdvancedButton ext = b.gameObject.AddComponent<ExternAdvancedButton>();
        // The external button's SFX volume reads Prefs' pref_volumeSFX.
        ext.prefVolumeSFX = PrefField("pref_volumeSFX");
        ext.checkExternButton = new UnityEvent();
        // The lambda captures ext, so the check always receives this button's own component.
        ext.checkExternButton.AddListener(() => check(ext));
    }

    // A switch button: its label shows a PlayerPreferenceBool of a script, its click flips it
    static void Switch(AdvancedButton b, string label, MonoBehaviour script, string field, string on, string off)
    {
        SwitchPlayerPrefs s = b.gameObject.AddComponent<SwitchPlayerPrefs>();
        // The label is a child of the button, named by the label argument.
        s.label = Label(label, b.transform);
        s.script = script;
        s.field = field;
        s.textOn = on;
        s.textOff = off;
        // Added after any listener Btn already wired, so a click runs that first.
        b.onClick.AddListener(s.switchChanged);
    }

    static ScriptFieldPlayerPreferenceFloat PrefField(string field)
    {
        ScriptFieldPlayerPreferenceFloat f = new ScriptFieldPlayerPreferenceFloat();
        // Every preference field in the scene points at the one Prefs component.
        f.script = Prefs;
        f.field = field;
        return f;
    }

    static void VolumeSlider(string name, Transform parent, params string[] fields)
    {
        GameObject go = Node(name, parent);
        Slider slider = go.AddComponent<Slider>();
        SliderPlayerPrefs prefs = go.AddComponent<SliderPlayerPrefs>();
        prefs.preferences = new List<ScriptFieldPlayerPreferenceFloat>();
        // One entry per field. The pause slider passes two, so one move sets both music and SFX
        // volume.
        foreach (string f in fields)
            prefs.preferences.Add(PrefField(f));
        // Only the slider's changes reach the preferences; no starting value is set here.
        slider.onValueChanged.AddListener(prefs.sliderChanged);
    }

    // A dark backdrop shown with a popup (its Pan's toDisable)
    static GameObject Backdrop(string name)
    {
        // Placed on the canvas rather than inside the popup, and hidden.
        GameObject go = Img(name, canvas).gameObject;
        go.SetActive(false);
        return go;
    }

    // A Pan sliding its targets in one after the other, the first with the popup's backdrop
    static Pan AddPan(GameObject panel, GameObject toDisable, params RectTransform[] targets)
    {
        Pan pan = panel.AddComponent<Pan>();
        pan.anim = new Pan.Anim[targets.Length];
        for (int i = 0; i < targets.Length; i++)
        {
            Pan.Anim a = pan.anim[i] = new Pan.Anim();
            a.target = targets[i];
            // Even targets move left and odd targets move right, starting one canvas width aside:
            // +1080 for even and -1080 for odd.
            a.mode = i % 2 == 0 ? Pan.Transition.MoveToLeft : Pan.Transition.MoveToRight;
            a.startPos = i % 2 == 0 ? 1080f : -1080f;
            // Entries come in 0.1 s apart: the fourth target (i = 3) waits 0.3 s. Every target
            // leaves after 0.3 s.
            a.delayIn = 0.1f * i;
            a.delayOut = 0.3f;
            if (i == 0)
                a.toDisable = toDisable;
        }
        return pan;
    }
}
