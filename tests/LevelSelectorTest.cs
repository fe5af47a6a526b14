// The level selector and the tutorial screen, from the example's scene
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the whole game scene through the level selector and the tutorial screen. Launch seeds
/// PlayerPrefs with a progress and loads the scene, and Play.Click presses named buttons. The
/// asserts then check which panels are active, the chapter title, and each level button's state and
/// look. Launch starts from Host.Reset, so a test may call it again to restart with another
/// progress.
/// </summary>
public class LevelSelectorTest
{
    // A launch with that progress: tutorials 1..tutos done, the first `levels` levels unlocked ("TTFT" the first)
    static void Launch(int tutos, int levels, int nbPlayed = 1)
    {
        // Resetting first lets a second Launch in the same test start from a fresh host. Every
        // preference below is written before GameScene.Load, so the loaded scene starts with them.
        Host.Reset();
        PlayerPrefs.SetInt("pref_firstAnimPlayed", 1);
        PlayerPrefs.SetInt("pref_nbPlayed", nbPlayed);
        // With tutos = 3, entries 1 to 3 get "TT", entry 4 gets "TF", and the rest up to
        // Prefs.nbTutos get "FF". With tutos = 0, only tutorial 1 gets "TF".
        for (int i = 1; i <= Prefs.nbTutos; i++)
            PlayerPrefs.SetString("pref_tutosData" + i, i <= tutos ? "TT" : i == tutos + 1 ? "TF" : "FF");
        // Level keys count from 0 while buttons count from 1. Launch(3, 2) writes pref_levelsData0
        // and pref_levelsData1, shown on buttons 1 and 2. Button 3 has no entry and stays locked.
        for (int i = 0; i < levels; i++)
            PlayerPrefs.SetString("pref_levelsData" + i, i == 0 ? "TTFT" : "TFFF");
        GameScene.Load();
        Host.Run(3f);
    }

    static SwitchChapter Sc => GameScene.SwitchChapter;

    // The button of that level on the chapter page shown in the middle
    static LevelButton Level(int n)
    {
        // Several chapter pages can be active at once, so the one shown is picked by a local
        // position of exactly zero. First throws if no page sits there.
        Chapter page = Sc.chapters.Select(c => c.GetComponent<Chapter>())
            .First(c => c.gameObject.activeInHierarchy && c.transform.localPosition == Vector3.zero);
        // Passing true includes inactive buttons, so hidden ones are found too.
        return page.GetComponentsInChildren<LevelButton>(true).First(b => b.levelNum == n);
    }

    static bool Playing(RefAudioClip clip) => SoundEventManager.I.findcfg(clip).isPlaying;

    [Fact]
    public void PlayShowsTheLevelsStatesAndStars()
    {
        Launch(3, 2);
        Play.Click("Play");
        Assert.True(GameScene.Home.levelSelector.activeSelf);
        Assert.False(GameScene.Home.home.activeSelf);
        Assert.Equal("Chapter 1", Sc.chapter.text);

        // The three states differ in sprite, background width, number colour and collider reach.
        // Unlocked is 150 wide and white, the last unlocked is 300 wide and yellow, and locked is
        // 125 wide with its number and stars hidden behind the lock.
        LevelButton l1 = Level(1), l2 = Level(2), l3 = Level(3);
        Assert.Equal(LevelButton.LevelStates.unlocked, l1.levelState);
        Assert.Equal("level unlocked", l1.background.sprite.name);
        Assert.Equal(150f, l1.background.rectTransform.sizeDelta.x);
        Assert.Equal(Color.white, l1.num.color);
        Assert.Equal(50f, l1.collider.offsetMax.x);
        Assert.Equal(new[] { "star on", "star off", "star on" }, new[] { l1.star1, l1.star2, l1.star3 }.Select(s => s.sprite.name));

        Assert.Equal(LevelButton.LevelStates.lastUnlocked, l2.levelState);
        Assert.Equal("last level unlocked", l2.background.sprite.name);
        Assert.Equal(300f, l2.background.rectTransform.sizeDelta.x);
        Assert.Equal(Color.yellow, l2.num.color);
        Assert.Equal(225f, l2.collider.offsetMax.x);
        Assert.True(l2.num.gameObject.activeSelf && l2.starsHolder.activeSelf && !l2.locked.activeSelf);
        Assert.Equal("2", l2.num.text);

        Assert.Equal(LevelButton.LevelStates.locked, l3.levelState);
        Assert.Equal("level locked", l3.background.sprite.name);
        Assert.Equal(125f, l3.background.rectTransform.sizeDelta.x);
        Assert.True(!l3.num.gameObject.activeSelf && !l3.starsHolder.activeSelf && l3.locked.activeSelf);

        // the tutorial's page: no stars, levels beyond its pack of six hidden
        LevelButton[] tuto = Sc.chapters[0].GetComponentsInChildren<LevelButton>(true);
        Assert.All(tuto.Where(b => b.levelNum <= 6), b => Assert.False(b.star1.gameObject.activeSelf));
        Assert.All(tuto, b => Assert.Equal(b.levelNum <= 6, b.gameObject.activeSelf));
        // tuto[3] is the fourth button. With three tutorials done it is the last unlocked, the
        // tutorial Launch marks "TF".
        Assert.Equal(LevelButton.LevelStates.lastUnlocked, tuto[3].levelState);
    }

    [Fact]
    public void OpensOnTheLastUnfinishedChapterThenTheLastSeen()
    {
        // Twelve level entries put the last unlocked level at chapter 2's level 2. The selector
        // opens on that chapter with both arrows usable.
        Launch(6, 12);
        Play.Click("Play");
        Assert.Equal("Chapter 2", Sc.chapter.text);
        Assert.True(Sc.btn_left.interactable && Sc.btn_right.interactable);
        Assert.Equal(LevelButton.LevelStates.lastUnlocked, Level(2).levelState);

        // After moving to chapter 1 and going home, Play reopens on chapter 1, the page last seen,
        // not the chapter of the last unlocked level.
        Play.Click("Left");
        Assert.Equal("Chapter 1", Sc.chapter.text);
        Assert.False(Sc.btn_left.interactable);
        Play.Click("Home", 3f);
        Play.Click("Play");
        Assert.Equal("Chapter 1", Sc.chapter.text);
        Assert.Equal(LevelButton.LevelStates.unlocked, Level(10).levelState);

        // next to the last chapter: right leads to it, then no further
        Launch(6, 202);
        // With 202 entries the last unlocked level falls in chapter 21. One step right reaches
        // chapter 22, after which the right arrow is off, so no chapter follows.
        Play.Click("Play");
        Assert.Equal("Chapter 21", Sc.chapter.text);
        Play.Click("Right");
        Assert.Equal("Chapter 22", Sc.chapter.text);
        Assert.False(Sc.btn_right.interactable);
    }

    // A finger drags the scroll content (as its ScrollRect moves it) and lifts
    static void Drag(float dx)
    {
        // The content is shifted by dx, as a dragging ScrollRect would leave it, and the mouse is
        // released over one frame. The content is then put back at rest and a second runs for the
        // page change. Here +150 leads back a chapter and -150 forward one.
        Sc.scrollContent.anchoredPosition = new Vector2(dx, 0);
        Host.MouseUp(Vector3.zero);
        Host.Frame();
        Sc.scrollContent.anchoredPosition = Vector2.zero;
        Host.Run(1f);
    }

    [Fact]
    public void SwitchesChapterByButtonsAndDragThenOpensALevelButNotALockedOne()
    {
        Launch(6, 11);
        Play.Click("Play");
        Assert.Equal("Chapter 2", Sc.chapter.text);
        Drag(150);
        Assert.Equal("Chapter 1", Sc.chapter.text);
        Assert.Equal(LevelButton.LevelStates.unlocked, Level(10).levelState);
        Drag(-150);
        Assert.Equal("Chapter 2", Sc.chapter.text);
        Play.Click("Right");
        Assert.Equal("Chapter 3", Sc.chapter.text);
        Assert.Equal(LevelButton.LevelStates.locked, Level(1).levelState);

        // The click must land on the locked button's collider. It plays sfx_locked, and two
        // seconds later the selector is still up and no level has started.
        Assert.True(Host.Click(Level(1).collider.gameObject));
        Assert.True(Playing(GameScene.Sounds.sfx_locked));
        Host.Run(2f);
        Assert.True(Sc.gameObject.activeSelf);
        Assert.False(GameScene.Level3D.inGame.activeSelf);

        Play.Click("Left");
        Assert.Equal(LevelButton.LevelStates.lastUnlocked, Level(1).levelState);
        // The same button number on chapter 2 is the last unlocked one. It plays sfx_click, hides
        // the selector and opens the 3D level titled with its chapter and level.
        Assert.True(Host.Click(Level(1).collider.gameObject));
        Assert.True(Playing(GameScene.Sounds.sfx_click));
        Host.Run(2f);
        Assert.False(Sc.gameObject.activeSelf);
        Assert.True(GameScene.Level3D.inGame.activeSelf);
        Assert.Equal("Pause Chapter 2 - Level 1", GameScene.Level3D.levelText.text);
    }

    [Fact]
    public void TutorialScreenDuringTheFirstTutorials()
    {
        // With no tutorial done and nbPlayed at 0, Play skips the selector and goes straight into
        // tutorial 1.
        Launch(0, 1, 0);
        Play.Click("Play", 3f);
        Assert.Equal("Pause Tutorial 1", GameScene.Level3D.levelText.text);
        Play.Click("Pause");
        // From the pause menu, LevelSelector opens the tutorial screen instead of the chapter
        // pages, and only the first tutorial can be picked.
        Play.Click("LevelSelector");
        Assert.True(GameScene.Home.tutorial.activeSelf);
        Assert.False(Sc.gameObject.activeSelf);
        Assert.True(GameScene.Button("Tuto 1").GetComponent<AdvancedButton>().interactable);
        Assert.False(GameScene.Button("Tuto 2").GetComponent<AdvancedButton>().interactable);

        Play.Click("Tuto 1", 3f);
        Assert.Equal("Pause Tutorial 1", GameScene.Level3D.levelText.text);
        Assert.False(GameScene.Level3D.launchTuto);
        Play.Click("Pause");
        Play.Click("LevelSelector");
        // The second click hits the tutorial screen's own LevelSelector button, which goes back to
        // the home screen.
        Play.Click("LevelSelector");
        Assert.True(GameScene.Home.home.activeSelf);
        Assert.False(GameScene.Home.tutorial.activeSelf || Sc.gameObject.activeSelf);
    }

    [Fact]
    public void TutorialScreenFromTheSelectorOpensATutorial()
    {
        Launch(6, 1);
        GameScene.Packs[0].lvls.RemoveAt(5); // a tutorial of five levels: its sixth button stays locked
        Play.Click("Play");
        // With every tutorial done the selector shows chapters, and its Tutorial button swaps them
        // for the tutorial screen.
        Play.Click("Tutorial");
        Assert.True(GameScene.Home.tutorial.activeSelf);
        Assert.False(Sc.gameObject.activeSelf);
        Assert.Equal(new[] { true, true, true, true, true, false }, GameScene.TutorialChapter.GetComponentsInChildren<AdvancedButton>().Select(b => b.interactable));
        Play.Click("Tuto 5", 3f);
        Assert.Equal("Pause Tutorial 5", GameScene.Level3D.levelText.text);
        Assert.True(GameScene.Level3D.launchTuto);
        Assert.False(GameScene.Home.tutorial.activeSelf);
    }
}
