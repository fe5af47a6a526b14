// Job 21 (cloud save of progress) and the own classes it rests on: preferences, Undo
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class CloudSaveTest
{
    // One world's progress played to the cloud (fill), a second world's Prefs syncing it
    [Theory]
    [InlineData(3, 7)] // server pets newer, divinities older
    [InlineData(8, 1)] // server pets older, divinities newer
    public void SyncTakesNewerVersionsAndMoreProgress(int localPets, int localDivinities)
    {
        Play.Start();
        Prefs p = GameScene.Prefs;
        p.pref_petsVersion.val = 5;
        for (int i = 0; i < Prefs.nbPets; i++)
            p.pref_numCompagnon[i] = i + 1;
        p.pref_divinitiesVersion.val = 2;
        p.pref_percentDivinitePetrif[1] = 0;
        p.pref_percentDivinitePetrif[3] = 63;
        p.pref_tutosData[1] = "TT";
        p.pref_tutosData[2] = "TF";
        p.pref_tutosData[6] = "TT";
        p.pref_levelsData[0] = "TTTF";
        p.pref_levelsData[1] = "TFFF";
        p.pref_levelsData[Prefs.nbLevels - 1] = "TTTT";
        int size = p.length();
        byte[] data = new byte[3 + size];
        p.fill(data, 3);
        Assert.Equal("TTTT", Encoding.UTF8.GetString(data, 3 + size - 4, 4)); // the last level ends the bytes

        Host.Reset();
        GameScene.Load();
        Host.Run(3f);
        Prefs q = GameScene.Prefs;
        q.pref_petsVersion.val = localPets;
        q.pref_divinitiesVersion.val = localDivinities;
        q.pref_tutosData[1] = "TF";
        q.pref_tutosData[2] = "TT";
        q.pref_levelsData[1] = "TTFF";
        q.sync(data, 3, size, null);

        bool pets = localPets < 5, divinities = localDivinities < 2;
        Assert.Equal(Math.Max(localPets, 5), q.pref_petsVersion.val);
        Assert.Equal(pets ? 1 : 0, q.pref_numCompagnon[0]);
        Assert.Equal(pets ? 16 : 0, q.pref_numCompagnon[15]);
        Assert.Equal(Math.Max(localDivinities, 2), q.pref_divinitiesVersion.val);
        Assert.Equal(divinities ? 0 : 100, q.pref_percentDivinitePetrif[1]);
        Assert.Equal(divinities ? 63 : 100, q.pref_percentDivinitePetrif[3]);
        Assert.Equal(divinities ? 1 : 0, q.pref_unlockDivinity.val);
        Assert.Equal("TT", q.pref_tutosData[1]);  // more 'T's: taken
        Assert.Equal("TT", q.pref_tutosData[2]);  // fewer: kept
        Assert.Equal("TT", q.pref_tutosData[6]);
        Assert.Equal("FF", q.pref_tutosData[3]);
        Assert.Equal("TTTF", q.pref_levelsData[0]);
        Assert.Equal("TTFF", q.pref_levelsData[1]);
        Assert.Equal("FFFF", q.pref_levelsData[2]);
        Assert.Equal("TTTT", q.pref_levelsData[Prefs.nbLevels - 1]);
    }

    // Array preferences raise onchange with index and value (the game's listeners and the cloud's), and every kind
    // persists through PlayerPrefs to a relaunch of the scene
    [Fact]
    public void PreferencesRaiseOnchangeAndPersistAcrossALaunch()
    {
        string file = Path.Combine(Path.GetTempPath(), "cloudsave-prefs.txt");
        File.Delete(file);
        Host.Reset();
        Host.PlayerPrefsFile = file;
        GameScene.Load();
        Host.Run(1f);
        Prefs p = GameScene.Prefs;
        var seen = new List<string>();
        p.pref_percentDivinitePetrif.onchange += (i, v) => seen.Add(i + "=" + v);
        int cloud = 0;
        p.register_onchange(() => cloud++);
        p.pref_percentDivinitePetrif[2] = 0;
        p.pref_nbPlayed.val = 4;
        p.pref_levelsData[5] = "TTFT";
        p.pref_tutosData[4] = "TF";
        p.pref_volumeSFX.val = 0.25f;
        p.pref_useAnimations.val = false;
        DateTime used = new DateTime(2020, 5, 6, 7, 8, 9);
        p.pref_lastHintUsed.val = used;
        Assert.Equal(new[] { "2=0" }, seen);
        Assert.Equal(1, p.pref_unlockDivinity.val);
        Assert.Equal(2, cloud);

        Host.Reset();
        Host.PlayerPrefsFile = file;
        GameScene.Load();
        Host.Run(1f);
        p = GameScene.Prefs;
        Assert.Equal(2, p.pref_nbLaunched.val);
        Assert.Equal(0, p.pref_percentDivinitePetrif[2]);
        Assert.Equal(100, p.pref_percentDivinitePetrif[1]);
        Assert.Equal(1, p.pref_unlockDivinity.val);
        Assert.Equal(4, p.pref_nbPlayed.val);
        Assert.Equal("TTFT", p.pref_levelsData[5]);
        Assert.Equal("TF", p.pref_tutosData[4]);
        Assert.Equal(0.25f, p.pref_volumeSFX.val);
        Assert.False(p.pref_useAnimations.val);
        Assert.Equal(used, p.pref_lastHintUsed.val);
        Host.Reset();
        File.Delete(file);
    }

    // Undo records only changed states: a blocked colour move is no move, the button steps back one real move
    [Fact]
    public void UndoRecordsOnlyChangedStates()
    {
        Host.Reset();
        PlayerPrefs.SetInt("pref_firstAnimPlayed", 1);
        PlayerPrefs.SetInt("pref_nbPlayed", 1);
        for (int i = 1; i <= 3; i++)
            PlayerPrefs.SetString("pref_tutosData" + i, "TT");
        GameScene.Load();
        Host.Run(3f);
        Play.Click("Play", 2f);
        Play.Click("Level 1", 3f);
        Level3D l = GameScene.Level3D;
        Func<int> purpleY = () => l.getState().Find(s => s.color == 1).y;
        Assert.Equal(4, purpleY());
        Assert.False(l.btn_undo.interactable);

        Play.Click("button 1"); // purple steps down onto its target
        Assert.Equal(5, purpleY());
        Assert.Equal(1, l.numberMove);
        Assert.True(l.btn_undo.interactable);
        Play.Click("button 1"); // the wall below: nothing moves
        Assert.Equal(5, purpleY());
        Assert.Equal(1, l.numberMove);

        Play.Click("Undo");
        Assert.Equal(4, purpleY());
        Assert.Equal(1, l.haveUsedUndo);
        Assert.False(l.btn_undo.interactable);
    }
}
