// Playing a level from the example's scene, and the moving and scoring rules it rests on.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class PlayLevelTest
{
    static Level3D L => GameScene.Level3D;
    static Prefs P => GameScene.Prefs;

    // A launch past the intro, the six tutorials done (saved before it), then Play and chapter 1's level 1
    static void Level1(Action saved = null)
    {
        // Prefs are written after the reset and before Load, so the scene starts from them.
        Host.Reset();
        PlayerPrefs.SetInt("pref_firstAnimPlayed", 1);
        // Tutorials are numbered from 1 to Prefs.nbTutos, and "TT" marks one as done.
        for (int i = 1; i <= Prefs.nbTutos; i++)
            PlayerPrefs.SetString("pref_tutosData" + i, "TT");
        // This runs after the defaults above, so a test's saved prefs can override them.
        saved?.Invoke();
        GameScene.Load();
        Host.Run(3);
        Play.Click("Play");
        Play.Click("Level 1", 2);
    }

    // A board of levels.txt's tokens (rows split by '/', walls added around) made chapter 1 level 1 and created as the game does
    static void Board(string grid, params int[] solution)
    {
        // Each row gets a wall token at both ends, and extra spaces are dropped. With the wall
        // rows added below, the first token sits at 1,1. For example, "M0> . T0" becomes "# M0> .
        // T0 #".
        List<string[]> rows = grid.Split('/').Select(r => ("# " + r + " #").Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToList();
        // The wall's length comes from the first row, so every row is expected to have the same
        // number of tokens.
        string[] wall = Enumerable.Repeat("#", rows[0].Length).ToArray();
        rows.Insert(0, wall);
        rows.Add(wall);
        // The solution goes in as a "solution" line of colour tokens, as levels.txt gives it.
        LevelData d = Levels.Level(rows, 0, solution.Select(i => i.ToString()).Prepend("solution").ToArray());
        // As chapter 1 level 1, its stars are saved in pref_levelsData[0].
        L.currentChapter = 1;
        L.currentLevel = 1;
        L.levelData = d;
        L.createLevel();
        Host.Run(1.5f);
    }

    // Colour buttons pressed one after the other, a second each
    static void Press(params int[] cs)
    {
        // Each click runs a second, so one move lands before the next press; a press during a
        // slide is dropped.
        foreach (int c in cs)
            Play.Click("button " + c);
    }

    // The monsters' cells, colour by colour
    static string Cells() => string.Join(" ", L.monsters.SelectMany(ms => ms).Select(m => m.x + "," + m.y));

    static bool Shown(GameObject go) => go.activeInHierarchy;

    static bool Playing(RefAudioClip clip) => SoundEventManager.I.findcfg(clip).isPlaying;

    /// <summary>
    /// First throws if no stone has that colour.
    /// </summary>
    static Monster3D Stone(int c) => UnityEngine.Object.FindObjectsOfType<Monster3D>().First(m => m.monster.color == c);

    [Fact]
    public void PlayALevelToGoodJobWithThreeStars()
    {
        Level1();
        Assert.True(Shown(L.inGame) && L.canShowInGame);
        Assert.Equal("Pause Chapter 1 - Level 1", L.levelText.text);
        Assert.Contains(Sounds.Instance.musics_ingame, c => Playing(c));
        Assert.Equal("1,4 2,1", Cells());
        Assert.Equal(L.isoView, L.targetCam.localEulerAngles); // animations on: iso view
        Play.Click("View");
        Assert.Equal(L.topView, L.targetCam.localEulerAngles);

        // the stone slides over frames and no click is taken before it lands
        Host.Click(GameScene.Button("button 2"));
        Host.Frame();
        Assert.True(L.isMoving && Playing(Sounds.Instance.sfx_rockMove));
        Host.Click(GameScene.Button("button 1"));
        Host.Run(1);
        // Only colour 2 moved; the dropped click on button 1 would have moved 1,4.
        Assert.Equal("1,4 3,1", Cells());
        Assert.False(L.isMoving);

        // Four moves in all, matching the solution's four and giving "4/4".
        Press(1, 2, 2);
        Host.Run(4); // the divinity banner, then the Good Job
        Assert.True(Shown(L.goodJob) && !Shown(L.inGame) && !L.canMove);
        Assert.True(Playing(Sounds.Instance.jingle));
        Assert.Equal("Good job!", L.lbl_goodJob.text);
        Assert.Equal(new[] { "4/4", "0/0" }, new[] { L.lbl_star[1].text, L.lbl_star[2].text });
        // All three star images show the first sprite.
        Assert.All(L.stars, s => Assert.Same(L.star[0], s.sprite));
        // The first letter is no star: the total counts the T's minus one.
        Assert.Equal("TTTT", P.pref_levelsData[0]);
        Assert.Equal("TFFF", P.pref_levelsData[1]);
        Assert.Equal(new[] { 1, 1, 1, 3, 1 }, new[] { P.pref_nbPlayed.val, P.pref_nbVictory.val, P.pref_levelsInARow.val, P.pref_totalStars.val, P.pref_threeStars.val });
        Assert.False(Shown(L.askReleaseGod));
    }

    [Theory]
    [InlineData("M0> M1v M2^ .", "2,1 3,1 4,1")]         // a chain is pushed
    [InlineData(". M0> # .", "2,1")]                      // a wall stops
    [InlineData("M0> M1v # .", "1,1 2,1")]                // a blocked chain stops
    [InlineData(". . . ./M0> P0v . P0^", "4,1")]          // out of the other teleporter, its way
    [InlineData(". . . ./M0> F0v P0< F0^", "4,1")]        // TPForceDir pairs with its own kind
    [InlineData(". . . #/M0> F0v . F0^", "1,2")]          // a wall at its way out stops
    [InlineData(". . . . ./M0> M1v P0v . P0^", "2,2 5,1")] // a pushed monster goes through
    public void Rules_Moves(string grid, string cells)
    {
        Level1();
        Board(grid);
        // The count is read before the click, because the move may raise it.
        int teleports = P.pref_useTeleport.val;
        bool tp = grid.Contains('P') || grid.Contains('F');
        Host.Click(GameScene.Button("button 0"));
        // The teleport sound starts on the click itself, before the move finishes.
        Assert.Equal(tp, Playing(Sounds.Instance.teleport));
        Host.Run(1);
        Assert.Equal(cells, Cells());
        Assert.Equal(Sens.Right, L.monsters[0][0].sens); // moved or not, it faces its way
        // This counts a teleported move even when the exit is walled and M0 stays at 1,2.
        Assert.Equal(tp ? teleports + 1 : teleports, P.pref_useTeleport.val);
    }

    // The stars: time under 60 s, moves no more than the solution (the undo's case is in UndoStepsBackAndLosesTheUndoStar, the hint's in HintPlaysTheSolutionAndTakesTheStars)
    [Theory]
    [InlineData(61, 2, "TFTT")]
    [InlineData(0, 1, "TTFT")]
    public void Rules_Stars(int wait, int solution, string stars)
    {
        Level1();
        // Only the solution's length matters here. Two presses reach the target, so a solution of
        // 2 keeps the moves star and 1 loses it.
        Board("M0> . T0", new int[solution]);
        // 61 seconds goes past the 60 s limit, so the time star, the second letter, is lost.
        Host.Run(wait);
        Press(0, 0);
        Host.Run(4); // the divinity banner, then the Good Job
        Assert.True(Shown(L.goodJob));
        Assert.Equal(stars, P.pref_levelsData[0]);
        Assert.Equal(stars.Count(s => s == 'T') - 1, P.pref_totalStars.val);
    }

    [Fact]
    public void WithoutAnimationsTheStoneJumps()
    {
        Level1(() => PlayerPrefs.SetInt("pref_useAnimations", 0));
        Host.Click(GameScene.Button("button 2"));
        Host.Frame();
        // Only x and z are compared, because the height can differ.
        Vector3 stone = Stone(2).transform.position, root = L.roots[3, 1].transform.position;
        Assert.Equal(new Vector2(root.x, root.z), new Vector2(stone.x, stone.z));
        Assert.Equal(L.topView, L.targetCam.localEulerAngles); // animations off: top view
    }

    // A press over a monster, moved, then out of it
    static void Swipe(int c, float dx, float dy)
    {
        // The press has to start over this monster's MonsterClick.
        Host.PointerOver = UnityEngine.Object.FindObjectsOfType<MonsterClick>().First(m => m.GetComponent<Monster3D>().monster.color == c).gameObject;
        Host.MouseDown(new Vector3(500, 500, 0));
        Host.Frame();
        Host.MouseMove(new Vector3(500 + dx, 500 + dy, 0));
        // The move is read with the pointer off the monster, and no release is sent.
        Host.PointerOver = null;
        Host.Frame();
        Host.Run(1);
    }

    [Fact]
    public void SwipeAMonsterTheWayItFaces()
    {
        Level1();
        // The swipes below are given with the top view on.
        if (!L.isTopView)
            Play.Click("View");
        // Swiping up or left moves nothing, because colour 2 faces right.
        Swipe(2, 0, 200);
        Swipe(2, -200, 0);
        Assert.Equal("1,4 2,1", Cells());
        // A swipe that is mostly to the right is enough, even with a dy of 30.
        Swipe(2, 200, 30);
        Assert.Equal("1,4 3,1", Cells());
        // Swiping down the screen moves grid y up by one, from 1,4 to 1,5.
        Swipe(1, 0, -200);
        Assert.Equal("1,5 3,1", Cells());
    }

    [Fact]
    public void UndoStepsBackAndLosesTheUndoStar()
    {
        Level1();
        // Undo can't be clicked before any move, and again once undone back to the start.
        Assert.False(Host.Click(GameScene.Button("Undo")));
        Press(2);
        Play.Click("Undo");
        Assert.Equal("1,4 2,1", Cells());
        Assert.False(Host.Click(GameScene.Button("Undo")));
        Press(1, 2, 2, 2);
        Host.Run(4); // the divinity banner, then the Good Job
        // One undo against the 0 allowed loses the last star letter.
        Assert.Equal("1/0", L.lbl_star[2].text);
        Assert.Equal('F', P.pref_levelsData[0][3]);
    }

    // Undo records only changed states: a colour click that moves nothing is no move
    [Fact]
    public void UndoRecordsOnlyChangedStates()
    {
        Level1();
        Press(1, 1); // purple steps down onto its target, then the wall below stops it
        Assert.Equal("1,5 2,1", Cells());
        // The second press left everything in place, so only one move counts.
        Assert.Equal(1, L.numberMove);
    }

    [Fact]
    public void PauseRetryNextHomeAndLevelSelector()
    {
        Level1();
        Play.Click("Pause");
        Assert.True(Shown(L.pause) && !Shown(L.inGame));
        Play.Click("Resume");
        Assert.True(!Shown(L.pause) && Shown(L.inGame));
        // Five retries in one level set pref_fiveRetries once the level is won.
        for (int i = 0; i < 5; i++)
        {
            Press(2);
            Play.Click("Pause");
            Play.Click("Retry");
            Assert.Equal("1,4 2,1", Cells());
            Assert.True(!Shown(L.pause) && Shown(L.inGame));
        }
        Press(1, 2, 2, 2);
        Host.Run(4); // the divinity banner, then the Good Job
        Assert.Equal(1, P.pref_fiveRetries.val);
        Play.Click("Next", 2);
        Assert.Equal("Pause Chapter 1 - Level 2", L.levelText.text);
        Play.Click("Pause");
        Play.Click("Home", 2);
        Assert.True(Shown(GameScene.Home.home) && !Shown(L.inGame));
        Assert.True(Playing(Sounds.Instance.music_menu));
        // Leaving for Home without a win resets the streak that the earlier win set to 1.
        Assert.Equal(0, P.pref_levelsInARow.val);
        Play.Click("Play");
        Play.Click("Level 2", 2);
        Play.Click("Pause");
        Play.Click("LevelSelector");
        Assert.True(Shown(L.levelSelector) && !Shown(L.inGame));
    }

    // Next: the tutorial's order into the chapters, and the next chapter after a pack's last level
    [Theory]
    [InlineData(0, 1, 0, 2)]
    [InlineData(0, 3, 1, 1)]
    [InlineData(0, 4, 1, 2)]
    [InlineData(0, 5, 2, 1)]
    [InlineData(0, 6, 2, 2)]
    [InlineData(1, 10, 2, 1)]
    public void Rules_NextLevel(int chapter, int level, int nextChapter, int nextLevel)
    {
        Level1();
        L.currentChapter = chapter;
        L.currentLevel = level;
        // BtnPass reads the current pack, so the database has to match the chapter.
        L.database = GameScene.Packs[chapter];
        L.BtnPass();
        Assert.Equal((nextChapter, nextLevel), (L.currentChapter, L.currentLevel));
        // lvls is indexed from 0 and levels from 1, and levelData is the pack's own object.
        Assert.Same(GameScene.Packs[nextChapter].lvls[nextLevel - 1], L.levelData);
    }

    [Fact]
    public void HintPlaysTheSolutionAndTakesTheStars()
    {
        Level1(() => PlayerPrefs.SetInt("pref_NbHints", 1));
        Press(2);
        Play.Click("Hint");
        // The hint first takes the board back to its start.
        Assert.Equal("1,4 2,1", Cells());
        Assert.Equal(0, P.pref_NbHints.val);
        Assert.True(P.pref_levelWithHintUsed[0]);
        Assert.True((DateTime.Now - P.pref_lastHintUsed.val).TotalMinutes < 1);
        foreach (int c in L.levelData.solution)
        {
            Assert.True(L.highlights[c].activeSelf);
            // With level 1's colours 1 and 2, 3 - c is the other colour, and only the highlighted
            // one can be clicked.
            Assert.False(Host.Click(GameScene.Button("button " + (3 - c))));
            Press(c);
        }
        Host.Run(4); // the divinity banner, then the Good Job
        Assert.True(Shown(L.goodJob));
        // A hinted win keeps no star and counts no victory.
        Assert.Equal("TFFF", P.pref_levelsData[0]);
        Assert.Equal(0, P.pref_nbVictory.val);
    }

    // No hint left: the countdown, the video (finished, or failed as skipped), or the new hint 8 hours later
    [Theory]
    [InlineData(-1)]
    [InlineData(-8)]
    [InlineData((int)ShowResult.Finished)]
    [InlineData((int)ShowResult.Failed)]
    public void Rules_HintWithoutAFreeOne(int video)
    {
        Level1(() =>
        {
            PlayerPrefs.SetInt("pref_nbLaunched", 1);
            // Nine hours back is past the 8-hour wait, and one hour back leaves about 7 hours.
            PlayerPrefs.SetString("pref_lastHintUsed", DateTime.Now.AddHours(video == -8 ? -9 : -1).Ticks.ToString());
        });
        // The negative cases make no video ready.
        if (video >= 0)
            VideoReward.MakeReady((ShowResult)video);
        Play.Click("Hint");
        Text text = L.hintPopupDesc;
        if (video == -8)
            Assert.True(L.highlights[L.levelData.solution[0]].activeSelf && !Shown(L.popupHint));
        else if (video == -1)
        {
            // The loading and the click use a few seconds, so the seconds digits vary.
            Assert.Matches("^Next free hint in 06:5[89]:[0-5][0-9]$", text.text);
            // Moving the last use a minute earlier takes a minute off the countdown on the next
            // update.
            P.pref_lastHintUsed.val = P.pref_lastHintUsed.val.AddMinutes(-1);
            Host.Run(1);
            Assert.Matches("in 06:5[78]:", text.text);
            Play.Click("CloseHint");
            Assert.False(Shown(L.popupHint));
        }
        else
        {
            Assert.Equal("No free hint left. Watch a video to see the solution?", text.text);
            Play.Click("HintOk");
            if (video == (int)ShowResult.Finished)
                Assert.True(L.highlights[L.levelData.solution[0]].activeSelf && !Shown(L.popupHint));
            else
                Assert.Equal("No video is available right now. Try again later.", text.text);
        }
    }

    [Fact]
    public void TutorialLevelsOnAFirstLaunch()
    {
        Play.Start();
        foreach (string b in new[] { "IntroNext", "IntroNext", "IntroNext", "IntroNext", "Play" })
        {
            // This waits up to 20 s in half-second steps for the intro button; Play.Click fails if
            // it never shows.
            for (float s = 0; s < 20 && !GameScene.Clickable().Exists(go => go.name == b); s += 0.5f)
                Host.Run(0.5f);
            Play.Click(b, 2);
        }
        // A first launch opens tutorial level 0,1 and opens tutorial 1 as "TF".
        Assert.Equal((0, 1, "TF"), (L.currentChapter, L.currentLevel, P.pref_tutosData[1]));
        Assert.False(L.btn_hint.interactable);
        Assert.True(L.highlights[0].activeSelf);
        Tutorial t = GameScene.Tutorial;
        Press(0);
        Assert.True(Shown(t.tuto));
        Assert.Equal(("Tutorial 1: Moving", "Press a colour button: every monster of that colour moves one cell the way it faces."), (t.tutoTitle.text, t.tutoContent.text));
        // A click anywhere closes the tutorial text.
        Host.MouseDown(Vector3.zero); // a click anywhere
        Host.Frame();
        Assert.True(!Shown(t.tuto) && Playing(GameScene.UI.sfxBack));
        Press(0);
        Assert.True(Shown(t.tutoHandSR.gameObject) && !Shown(t.tuto) && !L.highlights[0].activeSelf);
        Host.MouseDown(Vector3.zero);
        Host.Frame();
        Assert.False(Shown(t.tutoHandSR.gameObject));
        Press(0);
        Assert.Equal("Bring each monster onto the target of its colour to win.", t.tutoContent.text);
        Press(0);
        Host.Run(4); // the divinity banner, then the Good Job
        Assert.True(Shown(L.goodJob));
        // Winning marks tutorial 1 done and opens tutorial 2.
        Assert.Equal(("TT", "TF"), (P.pref_tutosData[1], P.pref_tutosData[2]));
        Play.Click("Next", 2);
        Assert.Equal((0, 2), (L.currentChapter, L.currentLevel));
        Press(0);
        Assert.Equal("A moving monster pushes the monsters in front of it.", t.tutoContent.text);
    }

    // A colour all on its targets shows its divinity; one landing while it shows waits its turn, and the Good Job waits for both
    [Fact]
    public void DivinityBannersOneAfterTheOther()
    {
        Level1();
        Board("M0> T0/M1> T1");
        Press(0);
        Assert.True(Shown(L.onTarget));
        Assert.Equal(("Sylva", "Sylva is on target!"), (L.divinityNameOnTarget.text, L.divinityNameOnTarget.transform.GetChild(0).GetComponent<Text>().text));
        Assert.Same(GameScene.Compagnons.DivinitesPortrait[0], L.divinityPortraitOnTarget.sprite);
        Assert.Equal(Pan.Transition.MoveToLeft, L.onTarget.GetComponent<Pan>().anim[3].mode);
        Press(1);
        // The second colour waits in the queue while the first banner shows.
        Assert.Equal(new List<int> { 0, 2 }, L.stackOnTarget);
        // A click dismisses the showing banner, and the queued one follows half a second later.
        Host.MouseDown(Vector3.zero);
        Host.Frame();
        Assert.False(Shown(L.onTarget));
        Host.Run(0.5f);
        Assert.Equal("Umbra", L.divinityNameOnTarget.text);
        Assert.Same(GameScene.Compagnons.DivinitesBanner[2], L.bannerOnTarget.sprite);
        // The banners slide out to alternating sides.
        Assert.Equal(Pan.Transition.MoveToRight, L.onTarget.GetComponent<Pan>().anim[3].mode);
        Assert.False(Shown(L.goodJob));
        // The Good Job waits for the last banner and then a further 1.5 s.
        Host.Run(L.animLenght);
        Assert.True(!Shown(L.onTarget) && !Shown(L.goodJob));
        Host.Run(1.5f);
        Assert.True(Shown(L.goodJob));
    }
}
