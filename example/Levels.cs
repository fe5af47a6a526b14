// Reads the levels file (src/Assets/Resources/levels.txt, see its header) into the game's LevelData and LevelDataBase: pack 0 the tutorial, packs 1 to 22 the ten chapter levels.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Levels
{
    /// <summary>
    /// Parses the levels text asset line by line. A "level &lt;pack&gt; &lt;index&gt;" line starts
    /// a new grid, and the lines after it are grid rows of cells. A "solution" line turns the rows
    /// gathered so far into a LevelData. Levels whose pack is "tuto" go to one list; every other
    /// level goes to a single shared chapter list.
    /// </summary>
    public static LevelDataBase[] Load()
    {
        List<LevelData> tuto = new List<LevelData>();
        List<LevelData> chapter = new List<LevelData>();
        List<string[]> rows = null;
        string pack = null;
        int index = 0;
        foreach (string raw in Resources.Load<TextAsset>("levels").text.Split('\n'))
        {
            string line = raw.Trim();
            // Trim runs first, so a lone "\r" from CRLF line endings also counts as blank. Lines
            // starting with // are skipped.
            if (line.Length == 0 || line.StartsWith("//"))
                continue;
            // Cells may be separated by any number of spaces, so columns can be padded to line up.
            string[] t = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (t[0] == "level")
            {
                pack = t[1];
                index = int.Parse(t[2]);
                rows = new List<string[]>();
            }
            else if (t[0] == "solution")
                (pack == "tuto" ? tuto : chapter).Add(Level(rows, index, t));
            else
                rows.Add(t);
        }
        LevelDataBase[] packs = new LevelDataBase[Prefs.nbChapters + 1];
        for (int i = 0; i < packs.Length; i++)
        {
            packs[i] = ScriptableObject.CreateInstance<LevelDataBase>();
            // Pack 0 gets the tutorial levels. Each of packs 1 to nbChapters gets its own copy of
            // the same chapter list, holding the very same LevelData objects, so every chapter
            // pack lists every non-tutorial level.
            packs[i].lvls = new List<LevelData>(i == 0 ? tuto : chapter);
        }
        return packs;
    }

    public static LevelData Level(List<string[]> rows, int index, string[] solution)
    {
        LevelData d = ScriptableObject.CreateInstance<LevelData>();
        d.index = index;
        d.solution = new List<int>();
        // Token 0 is the word "solution", so the numbers start at 1. For example, "solution 3 1 2"
        // gives [3, 1, 2].
        for (int i = 1; i < solution.Length; i++)
            d.solution.Add(int.Parse(solution[i]));
        d.modeles = new List<Tile3D>();
        d.positions = new List<LevelData.Position2>();
        d.level = new TableauBrique();
        // Width comes from the first row. A later row with fewer cells throws when x passes its
        // end. Extra cells in a longer row are ignored.
        d.level.sx = rows[0].Length;
        d.level.sy = rows.Count;
        d.level.content = new Brique[d.level.sx * d.level.sy];
        for (int y = 0; y < d.level.sy; y++)
            for (int x = 0; x < d.level.sx; x++)
                d.level[x, y] = Cell(rows[y][x]);
        return d;
    }

    // #  .  Tc  Mcd  Pcd  Fcd
    static Brique Cell(string t)
    {
        Brique b = new Brique();
        // Only the exact token "#" is a wall. Every other token, including ".", "T3" or "M2>", is
        // floor.
        b.bg = t == "#" ? BG.mur : BG.sol;
        if (t.Length > 1)
            b.color = t[1] - '0';
        if (t.Length > 2)
            b.sens = (Sens)"<^>v".IndexOf(t[2]);
        // The first letter picks what stands on the cell. "." and "#" match none of these and keep
        // the defaults.
        if (t[0] == 'T')
            b.fg = FG.target;
        else if (t[0] == 'P')
            b.fg = FG.TP;
        else if (t[0] == 'F')
            b.fg = FG.TPForceDir;
        else if (t[0] == 'M')
            b.monster = true;
        return b;
    }
}
