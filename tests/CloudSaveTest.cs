// Cloud save of progress (Prefs' length, fill, sync and register_onchange)
using System;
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
        // The three spare bytes in front check that fill and sync use the start offset rather than
        // index 0.
        byte[] data = new byte[3 + size];
        p.fill(data, 3);
        Assert.Equal("TTTT", Encoding.UTF8.GetString(data, 3 + size - 4, 4)); // the last level ends the bytes

        // Reset clears PlayerPrefs, so the second world starts from defaults and only sync carries
        // p's progress over.
        Host.Reset();
        GameScene.Load();
        Host.Run(3f);
        Prefs q = GameScene.Prefs;
        q.pref_petsVersion.val = localPets;
        q.pref_divinitiesVersion.val = localDivinities;
        q.pref_tutosData[1] = "TF";
        q.pref_tutosData[2] = "TT";
        q.pref_levelsData[1] = "TTFF";
        int changes = 0;
        q.register_onchange(() => changes++);
        q.sync(data, 3, size, null);
        Assert.Equal(5, changes); // the newer version, tutorials 1 and 6, levels 0 and the last

        // A block is taken whole only when its server version (5 for pets, 2 for divinities) is
        // above the local one.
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
}
