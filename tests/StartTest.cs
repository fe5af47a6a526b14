// The start to the home screen, the first-launch intro and its replay
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Saves PlayerPrefs to a file in the temp folder, so a later Launch(false) in the same test starts
/// from what the previous launch left, like a real relaunch.
/// </summary>
public class StartTest
{
    /// <summary>
    /// One fixed path for the whole class; a fresh launch deletes the file, and File.Delete does
    /// not throw if it is missing.
    /// </summary>
    static readonly string file = Path.Combine(Path.GetTempPath(), "StartTest.PlayerPrefs.txt");
    static Home H => GameScene.Home;
    static IntroAnim I => GameScene.Intro;
    static bool Can(string name) => GameScene.Clickable().Exists(b => b.name == name);

    // A launch with the PlayerPrefs of the last one (fresh: none, then these "key", value, ...)
    static void Launch(bool fresh, params object[] prefs)
    {
        Host.Reset();
        if (fresh) File.Delete(file);
        // Without the delete above, the file keeps the prefs of the last launch and its
        // write-back; the pairs below are written on top of them.
        Host.PlayerPrefsFile = file;
        for (int i = 0; i < prefs.Length; i += 2)
            if (prefs[i + 1] is int v) PlayerPrefs.SetInt((string)prefs[i], v);
            else PlayerPrefs.SetString((string)prefs[i], (string)prefs[i + 1]);
        GameScene.Load();
        Host.Run(3f);
    }

    static void Until(Func<bool> done)
    {
        // Polls for up to 1200 frames, then asserts, so a wait that never ends fails instead of
        // passing silently.
        for (int i = 0; i < 1200 && !done(); i++) Host.Frame();
        Assert.True(done());
    }

    // The intro's next text, when its button can be pressed
    static string Next()
    {
        // Waits until Next can be clicked and no UI animation is running, then waits until the
        // intro has either closed or shown its content again. After the last page it returns
        // whatever text is left.
        Until(() => Can("IntroNext") && !GameScene.UI.inAnim);
        Host.Click(I.btnNext.gameObject);
        Host.Run(0.5f);
        Until(() => !I.holder.activeSelf || I.content.activeSelf);
        return I.text.text;
    }

    [Fact]
    public void StartShowsTheHomeScreen()
    {
        Launch(true, "pref_firstAnimPlayed", 1);
        Assert.True(H.home.activeSelf);
        Assert.False(H.intro.activeSelf);
        Assert.True(Can("Play") && Can("Settings") && Can("Quit") && Can("GameServices"));
        Assert.True(SoundEventManager.I.findcfg(GameScene.Sounds.music_menu).isPlaying);
        Assert.Equal("v " + PluginScript.Instance.versionCode, H.version.text);
        Assert.Equal(1, GameScene.Prefs.pref_nbLaunched.val);
        Assert.Same(H.icn_GS_c, H.btn_GS.sprite);
        // The count is kept in the file, so it goes from 1 to 2. This second launch starts with
        // the disconnected icon.
        Launch(false);
        Assert.Equal(2, GameScene.Prefs.pref_nbLaunched.val);
        Assert.Same(H.icn_GS_dc, H.btn_GS.sprite);
        Assert.Equal("Sign in", H.btn_GS_connexion.text);
    }

    // Stacked by CompagnonsManager first (re-petrification, daily reward), the rating is still shown first
    [Fact]
    public void TenthLaunchShowsAskForRatingBeforeTheOtherPopups()
    {
        // Nine earlier launches, a divinity at 63, a first play three days ago and a last play
        // yesterday: together these stack three launch popups.
        Launch(true, "pref_firstAnimPlayed", 1, "pref_nbLaunched", 9, "pref_nbPlayed", 1, "pref_percentDivinitePetrif0", 63,
            "pref_firstPlay", DateTime.Now.AddDays(-3).Ticks.ToString(), "pref_lastPlay", DateTime.Now.AddDays(-1).Ticks.ToString());
        Assert.Equal(new[] { H.ask4rate, H.rePetrifDivinities, H.dailyReward }, H.stackLaunchPopup);
        Assert.True(H.ask4rate.activeSelf);
        Assert.False(H.rePetrifDivinities.activeSelf || H.dailyReward.activeSelf);
        // Only the head of the stack shows, and closing it brings up the next one.
        Play.Click("RateNo");
        Assert.True(H.rePetrifDivinities.activeSelf);
    }

    [Fact]
    public void FirstLaunchPlaysTheIntro()
    {
        Launch(true);
        Assert.True(H.home.activeSelf && I.holder.activeSelf && I.content.activeSelf);
        Assert.Equal("Long ago, four divinities watched over the temples: Sylva, Ignis, Umbra and Aqua.", I.text.text);
        Assert.False(Can("Play"));
        Assert.Same(H.skybox_nuit, RenderSettings.skybox);
        foreach (GameObject d in H.divinities)
        {
            Material m = d.GetComponent<Image>().material;
            // Each divinity has its own material, distinct from grey but using grey's shader.
            Assert.True(d.activeSelf && m != null && m != GameScene.Compagnons.grey);
            Assert.Same(GameScene.Compagnons.grey.shader, m.shader);
        }
        Assert.Equal("But a curse turned them to stone, and their monsters froze on the temple floors.", Next());
        Image first = H.divinities[0].GetComponent<Image>();
        // The image's colour fades first, and one frame later the material's _Alpha follows it.
        Until(() => first.color.a < 0.9f);
        Host.Frame();
        Assert.True(first.material.GetFloat("_Alpha") < 0.9f);
        Assert.Equal("Move the monsters onto the targets of their colour to gather the divinities' power.", Next());
        Assert.False(Array.Exists(H.divinities, d => d.activeSelf));
        Assert.Equal("Collect companions and release the divinities at the sacred altar!", Next());
        Next();
        Assert.False(I.holder.activeSelf);
        Assert.True(GameScene.Prefs.pref_firstAnimPlayed.val);
        // Night skybox before 9 h or from 18 h, the day skybox otherwise.
        Assert.Same(DateTime.Now.Hour < 9 || DateTime.Now.Hour >= 18 ? H.skybox_nuit : H.skybox_jour, RenderSettings.skybox);
        Until(() => Can("Play"));

        Launch(false);
        Assert.False(I.holder.activeSelf);
        Assert.True(Can("Play"));
        Play.Click("Settings");
        // Replaying clears pref_firstAnimPlayed and brings back the night sky and the first text.
        Play.Click("ReplayIntro", 3f);
        Assert.False(GameScene.Prefs.pref_firstAnimPlayed.val);
        Assert.Same(H.skybox_nuit, RenderSettings.skybox);
        Assert.True(I.holder.activeSelf && I.content.activeSelf);
        Assert.StartsWith("Long ago", I.text.text);
    }

    // Escape, as Next, goes on only once a text shows; the third waits for the divinities to vanish
    [Fact]
    public void EscapeGoesOnOnlyAfterTheTextsDelay()
    {
        Launch(true);
        // The first Escape moves the intro to state 1, but Next stays unclickable until the text
        // shows.
        Host.KeyDown(KeyCode.Escape);
        Host.Frame();
        Assert.Equal(1, I.currentState);
        Assert.False(Host.Click(I.btnNext.gameObject));
        // This Escape comes before the text's delay ends, so the state is still 1 after 1.5 s.
        Host.KeyDown(KeyCode.Escape);
        Host.Run(1.5f);
        Assert.Equal(1, I.currentState);
        Assert.StartsWith("But a curse", I.text.text);
        Host.KeyDown(KeyCode.Escape);
        Host.Run(3f);
        Assert.Equal(2, I.currentState);
        Assert.False(I.content.activeSelf);
        // The third text waits until the divinities are gone, so their background is hidden by
        // then.
        Until(() => I.content.activeSelf);
        Assert.False(H.divinitiesBg.activeSelf);
        Assert.StartsWith("Move the monsters", I.text.text);
    }

    // A launch popup stacked while the intro plays shows after it
    [Fact]
    public void LaunchPopupsWaitForTheIntro()
    {
        // A fresh tenth launch: the rating popup is stacked during the intro but stays hidden. The
        // four Next presses end the intro, and then the popup shows.
        Launch(true, "pref_nbLaunched", 9);
        Assert.Equal(H.ask4rate, H.stackLaunchPopup[0]);
        Assert.False(H.ask4rate.activeSelf);
        for (int i = 0; i < 4; i++) Next();
        Assert.True(H.ask4rate.activeSelf);
    }
}
