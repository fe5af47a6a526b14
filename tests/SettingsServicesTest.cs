// Settings, quit, game services, rating, ad banners
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts from Host.Reset, through Launch or by hand, so no prefs or scene state carry
/// over between tests. Host and GameScene are reached through static members, and the
/// CollectionBehavior attribute in Play.cs keeps these tests from running in parallel.
/// </summary>
public class SettingsServicesTest
{
    // A player back today (intro and tutorials done, played earlier today), with saved prefs "key", value, ...
    static void Launch(params object[] prefs)
    {
        // Clears everything first, so the defaults written below and the caller's pairs are the
        // only saved prefs.
        Host.Reset();
        for (int i = 1; i <= Prefs.nbTutos; i++)
            PlayerPrefs.SetString("pref_tutosData" + i, "TT");
        PlayerPrefs.SetInt("pref_firstAnimPlayed", 1);
        PlayerPrefs.SetInt("pref_nbLaunched", 1);
        // The time is saved as a tick count in a string; StartTest saves pref_firstPlay and
        // pref_lastPlay the same way.
        PlayerPrefs.SetString("pref_lastPlay", DateTime.Now.Ticks.ToString());
        // The pairs come in as key then value, so the array's length must be even. An int value
        // goes through SetInt and any other value is cast to string. Because the caller's pairs
        // are written after the defaults, they override them: Launch("pref_nbLaunched", 9)
        // replaces the 1 written above.
        for (int i = 0; i < prefs.Length; i += 2)
            if (prefs[i + 1] is int v) PlayerPrefs.SetInt((string)prefs[i], v);
            else PlayerPrefs.SetString((string)prefs[i], (string)prefs[i + 1]);
        // The prefs are all written before the scene loads, so they are already in place when it
        // loads.
        GameScene.Load();
        Host.Run(3f);
    }

    /// <summary>
    /// Looked up again on each call and limited to active objects, so the slider on the panel now
    /// showing is the one found. First throws if no such slider is shown.
    /// </summary>
    static Slider Slider(string name) =>
        Host.Objects.First(go => go.name == name && go.activeInHierarchy && go.GetComponent<Slider>() != null).GetComponent<Slider>();

    // A drag through these values, then the release
    static void Drag(string name, params float[] values)
    {
        // Each value gets its own frame, so Drag(name, 0.2f, 0f) passes through 0.2 before it
        // lands on 0. The mouse-up afterwards stands for letting go of the slider.
        foreach (float v in values) { Slider(name).value = v; Host.Frame(); }
        Host.MouseUp(Vector3.zero);
        Host.Run(0.1f);
    }

    /// <summary>
    /// The AudioSource behind a clip's sound config, used to check isPlaying and volume.
    /// </summary>
    static AudioSource Source(RefAudioClip c) => SoundEventManager.I.findcfg(c).source;
    static bool Logged(string line) => StandIns.logged.Contains(line);
    static bool Shown(GameObject go) => go.activeInHierarchy;
    static Home H => GameScene.Home;

    // The open level won by its stored solution
    static void Win()
    {
        // Replays the level's stored solution, one colour button per second through Play.Click.
        // The 5 s wait covers the divinity banner and then the Good Job.
        foreach (int c in GameScene.Level3D.levelData.solution)
            Play.Click("button " + c);
        Host.Run(5f);
        Assert.True(Shown(GameScene.Level3D.goodJob));
    }

    [Fact]
    public void SettingsSlidersSetTheVolumes()
    {
        Launch();
        Play.Click("Settings");
        Assert.Equal(1f, Slider("Music").value);
        AudioSource music = Source(GameScene.Sounds.music_menu);
        Assert.True(music.isPlaying);
        // Only the last value of the drag, 0.4, should end up in the pref and in the music already
        // playing.
        Drag("Music", 0.6f, 0.4f);
        Assert.Equal(0.4f, GameScene.Prefs.pref_volumeMusic.val);
        Assert.Equal(0.4f, music.volume);
        Drag("Effects", 0.5f, 0.2f);
        Assert.Equal(0.2f, GameScene.Prefs.pref_volumeSFX.val);
        Assert.True(Source(GameScene.Sounds.sfx_click).isPlaying);
        Assert.Equal(0.2f, Source(GameScene.Sounds.sfx_click).volume);
        // Music stays at 0.4 after the Effects drag, so each slider sets only its own volume.
        Assert.Equal(0.4f, music.volume);
    }

    [Theory]
    [InlineData("Music", "Music")]
    [InlineData("Effects", "Sound")]
    public void SliderTracksSoundOnAndOffOnlyWhenCrossingZero(string slider, string track)
    {
        Launch();
        Play.Click("Settings");
        // The drag from 1 to 0.5 crosses no zero, so nothing is tracked. The next drag goes
        // through 0.2 to 0 and logs only the Off line.
        Drag(slider, 0.5f);
        Drag(slider, 0.2f, 0f);
        Assert.True(Logged("CommonAnalytics.TrackSettings" + track + "Off"));
        Assert.DoesNotContain(StandIns.logged, l => l.EndsWith(track + "On"));
        Drag(slider, 0.3f);
        Assert.True(Logged("CommonAnalytics.TrackSettings" + track + "On"));
        // Exactly two TrackSettings lines: Off on reaching 0, then On on leaving it for 0.3. The
        // slider and track names differ here, since the Effects slider logs "Sound".
        Assert.Equal(2, StandIns.logged.Count(l => l.StartsWith("CommonAnalytics.TrackSettings")));
    }

    [Fact]
    public void PauseSliderSetsBothVolumes()
    {
        Launch();
        Play.Click("Play");
        Play.Click("Level 1", 3f);
        Play.Click("Pause");
        Assert.Equal(1f, Slider("Volume").value);
        // The pause menu has one Volume slider, and dragging it to 0 zeroes both the music and the
        // effects prefs.
        Drag("Volume", 0.5f, 0f);
        Assert.Equal(0f, GameScene.Prefs.pref_volumeMusic.val);
        Assert.Equal(0f, GameScene.Prefs.pref_volumeSFX.val);
        Assert.True(Logged("CommonAnalytics.TrackPauseSoundOff"));
    }

    // QuitYes waits the click's length only with two wins and sound; Connect always 0.3 s
    [Theory]
    [InlineData(0, 1f, 0.3f)]
    [InlineData(2, 1f, 0.2f)]
    [InlineData(2, 0f, 0.3f)]
    public void ExternButtonWaitFollowsEffectsVolume(int wins, float sfx, float wait)
    {
        // Worked cases: with 0 wins Yes waits 0.3 s whatever the volume. With 2 wins it waits 0.2
        // s at volume 1 and 0.3 s once effects are at 0. The last argument of Assert.Equal
        // compares to 3 decimal places.
        Launch("pref_nbVictory", wins);
        Play.Click("Quit");
        // The same AdvancedButton is checked again after the panel is closed and reopened below.
        AdvancedButton yes = GameScene.Button("QuitYes").GetComponent<AdvancedButton>();
        Assert.Equal(wins < 2 ? 0.3f : 0.2f, yes.maxTime, 3);
        Play.Click("QuitNo", 2f);
        Play.Click("Settings");
        Drag("Effects", 0.5f, sfx);
        Play.Click("Home", 2f);
        Play.Click("Quit");
        Assert.Equal(wait, yes.maxTime, 3);
        // Setting the pref directly, with no slider, must still reach the button while the panel
        // shows.
        GameScene.Prefs.pref_volumeSFX.val = 0f; // a change while it shows again reaches it
        Assert.Equal(0.3f, yes.maxTime, 3);
        Play.Click("QuitNo", 2f);
        Play.Click("GameServices");
        Assert.Equal(0.3f, GameScene.Button("Connect").GetComponent<AdvancedButton>().maxTime, 3);
    }

    [Fact]
    public void AnimationsSwitchIsSavedAndTracked()
    {
        Launch();
        Play.Click("Settings");
        Play.Click("Animations");
        Assert.False(GameScene.Prefs.pref_useAnimations.val);
        Assert.True(Logged("PluginScript.track Settings/Animations/OFF"));
        // The switch's OFF label has to show up, in quotes, in the scene's description.
        Assert.Contains("\"OFF\"", GameScene.Describe());
    }

    [Fact]
    public void QuitAsksConfirmationThenQuits()
    {
        // Launch writes no pref_nbVictory, so this player has no wins and Quit asks for
        // confirmation.
        Launch();
        Play.Click("Quit");
        Assert.True(Shown(H.quit));
        Play.Click("QuitYes");
        Assert.True(Shown(H.confirmQuit));
        Assert.Equal("Win 2 more level(s) today, or a divinity will turn back to stone! Really quit Stone Monsters?", H.LBL_confirmQuit.text);
        Assert.False(Host.QuitRequested);
        // No hides the confirmation: a new Quit asks again
        Play.Click("QuitNo", 2f);
        Assert.True(Shown(H.home));
        Assert.True(Logged("CommonAnalytics.TrackQuitNo"));
        Play.Click("Quit");
        // After No the confirmation is inactive again. So the next QuitYes only shows it, and the
        // one after that quits.
        Assert.False(H.confirmQuit.activeSelf);
        Play.Click("QuitYes");
        Assert.False(Host.QuitRequested);
        Play.Click("QuitYes");
        Assert.True(Host.QuitRequested);
        Assert.True(Logged("CommonAnalytics.TrackQuitYes"));
    }

    [Fact]
    public void QuitConfirmationOnlyUnderTwoWins()
    {
        // With 2 wins no confirmation appears, and the first QuitYes quits.
        Launch("pref_nbVictory", 2);
        Play.Click("Quit");
        Play.Click("QuitYes");
        Assert.False(Shown(H.confirmQuit));
        Assert.True(Host.QuitRequested);
    }

    // 10th launch: the popup is stacked, Quit waits; Escape (not while a Pan plays) closes it with the back sound
    [Fact]
    public void EscapeClosesLaunchPopupBeforeQuit()
    {
        Host.Reset();
        // Only the intro flag and a launch count of 9 are saved here, with no tutorial data.
        PlayerPrefs.SetInt("pref_nbLaunched", 9);
        PlayerPrefs.SetInt("pref_firstAnimPlayed", 1);
        GameScene.Load();
        Host.Frame();
        // Pressed one frame after load, while a panel animation is still running (inAnim), so the
        // popup stays open.
        Host.KeyDown(KeyCode.Escape);
        Host.Frame();
        Assert.True(GameScene.UI.inAnim);
        Assert.True(Shown(H.ask4rate));
        Host.Run(3f);
        // While the rating popup shows, Quit does not open its panel.
        Play.Click("Quit");
        Assert.False(Shown(H.quit));
        Host.KeyDown(KeyCode.Escape);
        Host.Frame();
        Assert.False(Shown(H.ask4rate));
        Assert.True(Source(GameScene.Sounds.sfx_back).isPlaying);
        // Once the popup is closed, Quit opens its panel as usual.
        Play.Click("Quit");
        Assert.True(Shown(H.quit));
    }

    [Fact]
    public void GameServicesSignInAndOut()
    {
        // The saved launch count of 1 makes this launch the second. StartTest shows that a second
        // launch starts signed out, with the disconnected icon.
        Launch();
        Play.Click("GameServices");
        Assert.Equal("Sign in", H.btn_GS_connexion.text);
        Assert.False(H.btn_GS_achievements.interactable);
        // Connect toggles the sign-in: the first press signs in and the second signs out.
        // Achievements and Leaderboards can only be used while signed in.
        Play.Click("Connect");
        Assert.Equal("Sign out", H.btn_GS_connexion.text);
        Assert.Same(H.icn_GS_c, H.btn_GS.sprite);
        Play.Click("Achievements");
        Play.Click("Leaderboards");
        Assert.True(Logged("GameServices.showAchievements: the achievements page would open"));
        Assert.True(Logged("GameServices.showLeaderboards: the leaderboards page would open"));
        Play.Click("Connect");
        Assert.True(Logged("GameServices.signOut"));
        Assert.Equal("Sign in", H.btn_GS_connexion.text);
        Assert.Same(H.icn_GS_dc, H.btn_GS.sprite);
        Assert.False(H.btn_GS_leaderboards.interactable);
        Play.Click("CloseGameServices");
        Assert.False(Shown(H.gameServices));
    }

    [Fact]
    public void AskForRatingOnTenthLaunchAndNeverAgain()
    {
        Launch("pref_nbLaunched", 9);
        Assert.True(Shown(H.ask4rate));
        Assert.Equal("Do you enjoy Stone Monsters? Please take a moment to rate it!", H.lbl_ask4rate.text);
        // NeverAgain is set before RateYes, so this one answer both opens the store and stores
        // ask4Rate_never as 1.
        Play.Click("NeverAgain");
        Play.Click("RateYes");
        Assert.True(Logged("PluginScript.rate: the store page would open"));
        Assert.True(Logged("CommonAnalytics.Ask4RateNeverAgain"));
        Assert.False(Shown(H.ask4rate));
        Assert.Equal(1, PlayerPrefs.GetInt("ask4Rate_never"));
    }

    [Theory]
    [InlineData(8, 0)]
    [InlineData(19, 1)]
    public void AskForRatingEveryTenthLaunchUnlessNever(int launched, int never)
    {
        // 8 makes this the 9th launch, which is not a tenth. 19 makes it the 20th, which would be
        // asked, but ask4Rate_never 1 stops it.
        Launch("pref_nbLaunched", launched, "ask4Rate_never", never);
        Assert.False(Shown(H.ask4rate));
    }

    // Every 5th win the Good Job asks, unless never again
    [Theory]
    [InlineData(4, 0, true)]
    [InlineData(4, 1, false)]
    [InlineData(5, 0, false)]
    public void AskForRatingOnFifthWin(int played, int never, bool asked)
    {
        // The win adds one to pref_nbPlayed, as in PlayLevelTest where a first win leaves it at 1.
        // So 4 becomes 5 and asks, 5 becomes 6 and does not, and a never flag of 1 blocks the ask
        // at 5.
        Launch("pref_nbPlayed", played, "ask4Rate_never", never);
        Play.Click("Play");
        Play.Click("Level 1", 3f);
        Win();
        Assert.Equal(asked, Shown(H.ask4rate));
    }

    [Fact]
    public void EndScreenRates()
    {
        // Key/value pairs: each level's key sits at an even index with the value "TFFF" after it,
        // and the last pair, at index 2*nbLevels, sets pref_nbPlayed to 1.
        object[] prefs = new object[2 * Prefs.nbLevels + 2];
        for (int i = 0; i < Prefs.nbLevels; i++) { prefs[2 * i] = "pref_levelsData" + i; prefs[2 * i + 1] = "TFFF"; }
        prefs[2 * Prefs.nbLevels] = "pref_nbPlayed"; prefs[2 * Prefs.nbLevels + 1] = 1;
        Launch(prefs);
        Play.Click("Play");
        // With every level already marked as won, winning Level 10 brings up the end screen
        // instead of the usual Good Job buttons.
        Play.Click("Level 10", 3f);
        Win();
        Level3D l = GameScene.Level3D;
        Assert.True(Shown(l.lastLevel_holder) && !Shown(l.goodJob_btns));
        Assert.Equal("Congratulations!", l.lbl_goodJob.text);
        Assert.Contains("finished every level", l.lbl_lastLevel.text);
        Assert.Equal(Prefs.nbChapters, GameScene.Prefs.pref_chapterComplete.val);
        Play.Click("Rate");
        Assert.True(Logged("PluginScript.rate: the store page would open"));
    }

    [Fact]
    public void BannerShowsHalfASecondAfterItsScreen()
    {
        // No RemovePub object is found, and Plugin.pub is true, so ads are on for this launch.
        Launch("pref_nbPlayed", 1);
        Assert.Null(UnityEngine.Object.FindObjectOfType<RemovePub>());
        Assert.True(GameScene.Plugin.pub);
        Image banner = GameScene.Plugin.listAds[0].GetComponent<Image>();
        // At 0.5 s after Play the banner has not shown yet. It shows after another 0.5 s, and
        // going Home hides it again.
        Play.Click("Play", 0.5f);
        Assert.Empty(GameScene.Plugin.shown);
        Host.Run(0.5f);
        Assert.Equal(new[] { 0 }, GameScene.Plugin.shown);
        Assert.True(banner.enabled);
        Play.Click("Home");
        Assert.Empty(GameScene.Plugin.shown);
        Assert.False(banner.enabled);
    }

    [Fact]
    public void ShowPubOffShowsNothing()
    {
        Launch("pref_nbPlayed", 1);
        // Turning showPub off on the chapter screen's PanAdsSprite keeps banner 0 hidden even 2 s
        // after Play.
        GameScene.SwitchChapter.GetComponent<PanAdsSprite>().showPub = false;
        Play.Click("Play", 2f);
        Assert.Empty(GameScene.Plugin.shown);
        Assert.False(GameScene.Plugin.listAds[0].GetComponent<Image>().enabled);
    }
}
