// 2D level view, level tools (generator, LevelData, PlaySolution), UI effects
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Builds small scenes by hand, or loads the game scene, to check the 2D level view, the level-data
/// tools, the monster generator with solution playback, tweens, teleporter particles and the
/// shader-alpha component. Editor assembles a Canvas with a Level2D and its colour buttons, text
/// and Undo, plus an optional LevelGenerator sharing the same LevelData. Lvl and Empty supply that
/// data, either from the stored packs or from scratch. Timed checks advance Host.Run by set seconds
/// and accept ranges around the expected interpolation.
/// </summary>
public class LevelToolsTest
{
    /// <summary>
    /// Levels.Load runs on each call. Indices count from 0, so Lvl(0, 1) is the second level of
    /// pack 0.
    /// </summary>
    static LevelData Lvl(int pack, int i) => Levels.Load()[pack].lvls[i];

    static GameObject Go(string name, GameObject parent = null)
    {
        GameObject g = new GameObject(name, typeof(RectTransform));
        g.transform.SetParent(parent?.transform, false);
        return g;
    }

    // The level editor's scene: a Canvas with the Level2D (lower half), its buttons, text, undo; a LevelGenerator if asked
    static Level2D Editor(LevelData d, bool generator = false)
    {
        Host.Reset();
        Level2D l = null;
        Host.LoadScene(() =>
        {
            GameObject canvas = Go("Canvas").AddComponent<Canvas>().gameObject;
            GameObject board = Go("Level2D", canvas);
            board.GetComponent<RectTransform>().anchorMin = Vector2.zero;
            // Anchored to the full width and lower half, the board is 1920 by 540 in the cell-size
            // check below.
            board.GetComponent<RectTransform>().anchorMax = new Vector2(1f, 0.5f);
            board.AddComponent<GridLayoutGroup>();
            l = board.AddComponent<Level2D>();
            // Sprites are indexed by BG and FG values cast to int, as the checks below do with
            // BG.mur and FG.target.
            l.textures = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
            l.levelText = Go("Level text", canvas).AddComponent<Text>();
            l.buttons = Go("Buttons", canvas);
            // All four buttons start named "Colour"; the check on "button 3" shows Level2D renames
            // them by index.
            for (int i = 0; i < 4; i++)
                Go("Colour", l.buttons).AddComponent<Image>().gameObject.AddComponent<Button>();
            l.undo = Go("Undo", canvas).AddComponent<Undo>();
            l.undo.lvl = l;
            l.levelData = d;
            if (generator)
            {
                LevelGenerator g = Go("LevelGenerator").AddComponent<LevelGenerator>();
                g.level = l;
                g.modele = d;
            }
        });
        Host.Frame();
        return l;
    }

    [Fact]
    public void Level2DShowsAndMovesTheLevel()
    {
        Level2D l = Editor(Lvl(0, 1)); // tuto 2, 7x5: row 2 holds M0> M1v T0 T1
        Assert.Equal(Level.colors.Select(c => (Color)c), l.buttons.GetComponentsInChildren<Image>().Select(i => i.color));
        Assert.Equal("button 3", l.buttons.transform.GetChild(3).name);
        Assert.Equal("LEVEL 2", l.levelText.text);
        Assert.Equal(108f, l.grid.cellSize.x, 2); // min(1920/7, 540/5)
        Assert.Equal(5, l.grid.constraintCount);
        Assert.Same(l.textures[(int)BG.mur], l.roots[0, 0].GetComponent<Image>().sprite);
        // roots is indexed [x, y], so roots[4, 2] is column 4 of row 2; its first child holds the
        // foreground image.
        Image target = l.roots[4, 2].transform.GetChild(0).GetComponent<Image>();
        Assert.Same(l.textures[(int)FG.target], target.sprite);
        Assert.Equal((Color)Level.colors[1], target.color);
        Monster2D[] m = l.GetComponentsInChildren<Monster2D>();
        Assert.True(Host.Click(l.buttons.transform.GetChild(0).gameObject)); // colour 0 pushes colour 1
        Host.Frame();
        Assert.True(Host.Click(m[0].gameObject)); // its own button
        Host.Frame();
        // After colour 0 and then monster 0 are clicked, monster 0 stands at 3,2 facing right.
        // Monster 1 stands at 4,2, the colour-1 target checked above, so the level counts as won.
        Assert.Equal("background 3,2", m[0].transform.parent.name);
        Assert.Equal(90f, m[0].transform.localEulerAngles.z); // right
        Assert.Equal("background 4,2", m[1].transform.parent.name);
        Assert.True(l.isGoodJob);
    }

    [Fact]
    public void GeneratedLevelWonByStoredSolution()
    {
        LevelData d = Lvl(0, 1); // tuto 2's floor (monsters and targets dropped)
        // Clearing the solution makes the generator write a new one, which is checked as non-empty
        // after a second.
        d.solution = null;
        Level2D l = Editor(d, true);
        LevelGenerator g = LevelGenerator.instance;
        Assert.True(LevelGenerator.GLOBALGENERATION);
        // This asks for one monster of colour 0, two of colour 1, none of colour 2 and one of
        // colour 3. That is why both lists below sort to 0, 1, 1, 3.
        g.numbersOfMonsters = new[] { 1, 2, 0, 1 };
        g.limMoves = 6;
        g.StartCoroutine("OnGenerateMonsters");
        Host.Run(1f);
        Assert.NotEmpty(d.solution);
        Brique[] cells = d.level.content;
        // Monsters and targets give the same sorted colours, so each monster has a target of its
        // own colour.
        foreach (var on in new Func<Brique, bool>[] { c => c.monster, c => c.fg == FG.target })
            Assert.Equal(new[] { 0, 1, 1, 3 }, cells.Where(on).Select(c => c.color).OrderBy(c => c));
        Assert.DoesNotContain(cells, c => c.monster && c.fg == FG.target); // ends away from the starts
        g.enabled = false;
        Assert.False(LevelGenerator.GLOBALGENERATION);
        l.BtnReset();
        Host.Frame();
        // Console.Error is swapped for a StringWriter during playback, so nothing written to the
        // error stream can go unnoticed. The original writer is put back before the asserts.
        var stderr = Console.Error;
        var log = new System.IO.StringWriter();
        Console.SetError(log);
        l.PlaySolution();
        // Each move gets 0.7 s, plus 1.5 s to settle. A solution of six moves, for instance, gets
        // 0.7 * 6 + 1.5 = 5.7 s.
        Host.Run(0.7f * d.solution.Count + 1.5f);
        Console.SetError(stderr);
        Assert.True(l.isGoodJob);
        Assert.Equal("", log.ToString());
    }

    static LevelData Empty(int sx, int sy)
    {
        LevelData d = ScriptableObject.CreateInstance<LevelData>();
        d.level = new TableauBrique { sx = sx, sy = sy, content = new Brique[sx * sy] };
        // Every cell is set to a new Brique. Cell x,y sits at index y * sx + x, as Floor reads it
        // back.
        for (int i = 0; i < sx * sy; i++) d.level.content[i] = new Brique();
        return d;
    }

    // The floor's cells as x,y
    static (int x, int y)[] Floor(LevelData d) =>
        Enumerable.Range(0, d.level.sx * d.level.sy).Where(i => d.level.content[i].bg == BG.sol).Select(i => (i % d.level.sx, i / d.level.sx)).ToArray();

    [Fact]
    public void GridAndMazeCarveInsideWallsFillEmptyWalls()
    {
        Host.Reset();
        // Sizes cycle through 6 to 10 by 5 to 8. Even rounds use newGrid(50) and odd ones
        // newMaze(50, …) with a second argument of 0, 4 or 8. For k = 7 that is an 8x8 maze with
        // 4.
        for (int k = 0; k < 60; k++)
        {
            int sx = 6 + k % 5, sy = 5 + k % 4;
            LevelData d = Empty(sx, sy);
            if (k % 2 == 0) d.newGrid(50f); else d.newMaze(50f, k % 3 * 4f);
            // i % sx % (sx - 1) == 0 picks columns 0 and sx - 1, and i / sx % (sy - 1) == 0 picks
            // rows 0 and sy - 1. With sx = 6, x = 5 gives 5 % 5 = 0.
            foreach (int i in Enumerable.Range(0, sx * sy).Where(i => i % sx % (sx - 1) == 0 || i / sx % (sy - 1) == 0))
                Assert.Equal(BG.mur, d.level.content[i].bg); // the border
            Assert.Contains(d.level.content, c => c.bg == BG.sol);
            Assert.DoesNotContain(d.level.content, c => c.bg == BG.vide);
        }
        // two cells of floor (7x4 at 24%): the way down or up, listed last, is taken too;
        // a maze of long corridors (5x5 at 60%) goes on from its last corridor, not only across its start
        bool[] vertical = new bool[2];
        bool offCross = false;
        // Generation is random, so each flag only has to turn true in one of the thirty rounds.
        for (int k = 0; k < 30; k++)
        {
            LevelData g = Empty(7, 4), m = Empty(7, 4), x = Empty(5, 5);
            g.newGrid(24f);
            m.newMaze(24f, 0f);
            x.newMaze(60f, 100f);
            vertical[0] |= Floor(g).Select(c => c.y).Distinct().Count() > 1;
            vertical[1] |= Floor(m).Select(c => c.y).Distinct().Count() > 1;
            var f = Floor(x);
            offCross |= !f.Any(a => f.Any(b => f.All(c => c.x == a.x || c.y == b.y))); // no column and row hold it all
        }
        Assert.Equal(new[] { true, true }, vertical);
        Assert.True(offCross);

        LevelData e = Lvl(0, 0);
        // level[x, y] indexes the grid. An emptied corner becomes wall under FillEmpty, while the
        // floor at 1,1 stays floor.
        e.level[0, 0].bg = BG.vide;
        e.FillEmpty();
        Assert.Equal(BG.mur, e.level[0, 0].bg);
        Assert.Equal(BG.sol, e.level[1, 1].bg);
    }

    [Theory, InlineData("Randomize"), InlineData("Transpose"), InlineData("FlipH"), InlineData("FlipV")]
    public void TransformedLevelsWonBySolution(string tool)
    {
        Level2D l = Editor(Lvl(0, 0));
        LevelDataBase[] packs = Levels.Load();
        foreach (LevelData d in packs[0].lvls.Concat(packs[1].lvls))
        {
            // The tool is found by name as a public parameterless method of LevelData. It runs in
            // place on each level of packs 0 and 1 before the view is rebuilt.
            typeof(LevelData).GetMethod(tool).Invoke(d, null);
            l.levelData = d;
            l.createLevel();
            Host.Frame();
            foreach (int c in d.solution)
                Assert.NotEqual(0, l.colorClicked(c));
            Assert.True(l.isGoodJob, tool + " " + d.index);
        }
    }

    [Fact]
    public void DecorateCoversBoardNamesAreStable()
    {
        Host.Reset();
        LevelData d = Lvl(1, 0);
        GameObject pieces = new GameObject("Pieces");
        // Every Tile3D.Place gets a wall piece, and Center also gets a floor piece, each a 1x1
        // grid holding its wall flag.
        foreach (Tile3D.Place p in Enum.GetValues(typeof(Tile3D.Place)))
            foreach (bool wall in new[] { true, false })
                if (wall || p == Tile3D.Place.Center) // wall pieces, a floor piece inside
                {
                    Tile3D t = new GameObject(p + " " + wall).AddComponent<Tile3D>();
                    t.transform.SetParent(pieces.transform);
                    t.p = p;
                    t.grid = new TableauBool { sx = 1, sy = 1, content = new[] { wall } };
                }
        Assert.True(d.decorate(pieces));
        Assert.True(d.validDecoration);
        d.positions.RemoveAt(0);
        Assert.False(d.validDecoration);

        LevelData same = Lvl(1, 0), other = Lvl(1, 1);
        // Two loads of the same level give the same uniq, and another level gives a different one.
        Assert.Equal(d.uniq, same.uniq);
        Assert.NotEqual(d.uniq, other.uniq);
        same.level[0, 0].color = 3; // a wall's colour is no part of the level
        Assert.Equal(d.uniq, same.uniq);
    }

    static T NewTween<T>(Vector3 from, Vector3 to, Tween.Effect effect) where T : Tween
    {
        T t = Go(typeof(T).Name).AddComponent<T>();
        t.from = from;
        t.to = to;
        t.effect = effect;
        // Each tween plays on start; the delay and curve set on t after LoadScene are in place
        // before the first Run.
        t.playOnStart = Tween.PlayOnStart.Play;
        return t;
    }

    [Fact]
    public void TweensDelayCurveReverseLoopPong()
    {
        Host.Reset();
        UITweenScale t = null, s = null;
        UITweenRotation r = null;
        Host.LoadScene(() =>
        {
            t = NewTween<UITweenScale>(Vector3.one, 3f * Vector3.one, Tween.Effect.None);
            r = NewTween<UITweenRotation>(Vector3.zero, new Vector3(0f, 0f, 90f), Tween.Effect.Loop);
            s = NewTween<UITweenScale>(Vector3.one, 2f * Vector3.one, Tween.Effect.Pong);
        });
        t.delay = 0.5f;
        t.curve = AnimationCurve.Linear(0f, 0f, 0.5f, 1f); // all the way by half the time
        int done = 0, loops = 0, pongs = 0;
        t.OnFinish += () => done++;
        r.OnFinish += () => loops++;
        s.OnFinish += () => pongs++;
        Host.Run(0.5f);
        Assert.Equal(Vector3.one, t.transform.localScale);
        // At 0.75 s, t is 0.25 s past its delay. The curve, with slope 2, gives 0.5, so the scale
        // is about 1 + 0.5 * 2 = 2.
        Host.Run(0.25f);
        Assert.InRange(t.transform.localScale.x, 1.8f, 2.2f);
        // At 1.15 s the curve is past its last key at 0.5 and holds 1, so the scale is exactly 3.
        Host.Run(0.4f);
        Assert.Equal(3f, t.transform.localScale.x);
        Host.Run(0.35f); // 1.5 s
        Assert.Equal(1, loops);
        // At 1.5 s the rotation has finished one loop and stands near 45°, half of its 90°.
        Assert.InRange(r.transform.localEulerAngles.z, 40f, 50f);
        Assert.InRange(s.transform.localScale.x, 1.4f, 1.6f); // on its way back
        Host.Run(0.25f);
        Assert.False(t.isPlaying);
        Assert.Equal(1, done);
        // PlayReverse runs t back from 3 to 1; it is there by 3.5 s and fires OnFinish a second
        // time.
        t.PlayReverse();
        Host.Run(0.5f);
        Assert.Equal(2, pongs);
        Assert.InRange(s.transform.localScale.x, 1.15f, 1.35f); // forward again
        Host.Run(1.25f);
        Assert.Equal(Vector3.one, t.transform.localScale);
        Assert.Equal(2, done);
    }

    static TP_particle Particle(TP_particle.TPcouple couple)
    {
        GameObject g = new GameObject("Particle");
        g.AddComponent<SpriteRenderer>();
        TP_particle p = g.AddComponent<TP_particle>();
        p.couple = couple;
        p.sprites = new Sprite[4];
        p.scale = p.rotate = p.lerpColor = true;
        p.fromS = Vector3.one;
        p.toS = 2f * Vector3.one;
        // Scale ping-pongs from 1 to 2, rotation loops from 0 to 100°, and colour goes to white
        // once after a 0.5 s delay, each over one second.
        p.timeS = p.timeR = p.timeC = 1f;
        p.animS = TP_particle.TypeAnim.pingPong; // colour: once
        p.animR = TP_particle.TypeAnim.loop;
        p.toR = new Vector3(0f, 0f, 100f);
        p.toC = Color.white;
        p.delayC = 0.5f;
        return p;
    }

    [Fact]
    public void TeleporterParticlesAnimateFromCouplePhase()
    {
        Host.Reset();
        TP_particle a = null, b = null;
        Host.LoadScene(() =>
        {
            a = Particle(TP_particle.TPcouple.spriral);
            b = Particle(TP_particle.TPcouple.soleil); // half a cycle ahead
        });
        SpriteRenderer ar = a.GetComponent<SpriteRenderer>();
        // At 0.25 s, a is a quarter into its cycle, at about scale 1.25 and 25°. b is three
        // quarters in, at about 1.75 and 75°. a's red is still 0 because its colour delay has not
        // ended.
        Host.Run(0.25f);
        Assert.InRange(a.transform.localScale.x, 1.15f, 1.35f);
        Assert.InRange(b.transform.localScale.x, 1.65f, 1.85f);
        Assert.InRange(a.transform.localEulerAngles.z, 15f, 35f);
        Assert.InRange(b.transform.localEulerAngles.z, 65f, 85f);
        Assert.Equal(0f, ar.color.r); // after its delay
        // At 1.25 s, a is on its way back at about 1.75 and b is at about 1.25. a's colour is 0.75
        // s past its delay, so its red is about 0.75.
        Host.Run(1f);
        Assert.InRange(a.transform.localScale.x, 1.65f, 1.85f); // ping-pong back
        Assert.InRange(b.transform.localScale.x, 1.15f, 1.35f);
        Assert.InRange(ar.color.r, 0.65f, 0.85f);
        Host.Run(1f);
        Assert.True(ar.color.r > 0.9f); // once
    }

    [Fact]
    public void LevelTeleportersGetCoupleAndSprite()
    {
        Host.Reset();
        PlayerPrefs.SetInt("pref_firstAnimPlayed", 1);
        for (int i = 1; i <= Prefs.nbTutos; i++) PlayerPrefs.SetString("pref_tutosData" + i, "TT");
        // With every tutorial done and key 9 set, level 10 is open, since keys count from 0.
        PlayerPrefs.SetString("pref_levelsData9", "TFFF");
        GameScene.Load();
        Host.Run(3f);
        Play.Click("Play");
        Play.Click("Level 10", 3f); // TP pairs 0, 1
        TP_particle[] tps = Host.Objects.Select(o => o.GetComponent<TP_particle>()).Where(p => p != null).ToArray();
        Assert.Equal(new[] { 0, 0, 1, 1 }, tps.Select(p => (int)p.couple).OrderBy(c => c));
        // Each particle's sprite is the entry of its sprites array at its couple's index.
        Assert.All(tps, p => Assert.Same(p.sprites[(int)p.couple], p.GetComponent<SpriteRenderer>().sprite));
    }

    static Image Shaded(GameObject parent, string shader, bool autel = false)
    {
        GameObject g = Go(shader, parent);
        Image img = g.AddComponent<Image>();
        img.material = new Material(Shader.Find(shader));
        img.color = new Color(1f, 1f, 1f, 0.5f);
        g.AddComponent<SetShaderAlpha>().isAutelDiv = autel;
        return img;
    }

    [Fact]
    public void SetShaderAlphaFromImageOrGroup()
    {
        Host.Reset();
        Image plain = null, grouped = null, autel = null, other = null;
        Host.LoadScene(() =>
        {
            plain = Shaded(null, "Custom/HSVShader");
            other = Shaded(null, "UI/Default");
            GameObject group = Go("Group");
            group.AddComponent<CanvasGroup>().alpha = 0.3f;
            grouped = Shaded(group, "Custom/HSVShader");
            autel = Shaded(group, "Custom/HSVRangeShader", true);
        });
        Host.Frame();
        // Every image starts at alpha 0.5, which the plain one reports; for images under the
        // group, the group's 0.3 is reported instead.
        Assert.Equal(0.5f, plain.material.GetFloat("_Alpha"));
        Assert.Equal(0.3f, grouped.material.GetFloat("_Alpha"));
        // The autel image gets _HSVAAdjust instead. Its last component fits group alpha minus one:
        // 0.3 - 1 = -0.7, and 1 - 1 = 0 after the fade.
        Assert.Equal(new Vector4(0f, -1f, -0.2f, -0.7f), autel.material.GetVector("_HSVAAdjust"));
        Assert.Equal(0f, other.material.GetFloat("_Alpha"));
        // faded in to exactly 1
        plain.color = grouped.color = autel.color = Color.white;
        grouped.GetComponentInParent<CanvasGroup>().alpha = 1f;
        Host.Frame();
        Assert.Equal(new[] { 1f, 1f }, new[] { plain, grouped }.Select(i => i.material.GetFloat("_Alpha")));
        Assert.Equal(new Vector4(0f, -1f, -0.2f, 0f), autel.material.GetVector("_HSVAAdjust"));
    }
}
