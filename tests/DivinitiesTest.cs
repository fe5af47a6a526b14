// Sacred altar and release, PetrifState, companions chamber, daily reward, re-petrification, missed companion, from the example's scene
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class DivinitiesTest
{
    static Prefs P => GameScene.Prefs;
    static CompagnonsManager CM => GameScene.Compagnons;

    /// <summary>
    /// Midnight of the day that many days before today, written as DateTime ticks, the form the
    /// lastPlay and firstPlay keys are stored in. Day counts in these tests are therefore whole
    /// calendar days.
    /// </summary>
    static string Ticks(int daysAgo) => DateTime.Now.Date.AddDays(-daysAgo).Ticks.ToString();

    // A launch after some play: lastPlay/firstPlay that many days ago, nbVictory wins yesterday, petrification of the four divinities
    static void Launch(int firstDays = 0, int lastDays = 0, int victories = 2, int[] petrif = null, Action prefs = null)
    {
        // Reset also clears PlayerPrefs, so the keys written after it are exactly what the scene
        // reads when GameScene.Load runs below. Writing them before the Reset, or after the Load,
        // would have no effect on the launch.
        Host.Reset();
        PlayerPrefs.SetInt("pref_firstAnimPlayed", 1);
        PlayerPrefs.SetInt("pref_nbLaunched", 5);
        PlayerPrefs.SetInt("pref_nbPlayed", 4);
        PlayerPrefs.SetInt("pref_nbVictory", victories);
        PlayerPrefs.SetString("pref_firstPlay", Ticks(firstDays));
        PlayerPrefs.SetString("pref_lastPlay", Ticks(lastDays));
        // With petrif null the four petrification keys stay unset and the scene uses its own
        // starting values.
        for (int i = 0; petrif != null && i < 4; i++)
            PlayerPrefs.SetInt("pref_percentDivinitePetrif" + i, petrif[i]);
        // Runs after the default keys, so a test can override one of them, such as pref_nbPlayed,
        // as well as add its own.
        prefs?.Invoke();
        GameScene.Load();
        // Three seconds of frames let the Starts and launch coroutines settle, such as the daily
        // reward and re-petrification popups, before any assert.
        Host.Run(3f);
    }

    // n pets of that companion (type*4+id), unlocked and collected
    static void Pets(int pet, int n)
    {
        // The pet index is type*4+id. For example, Pets(6, 1) gives one companion of type 1, id 2,
        // which the chamber test clicks as "Companion 2-3".
        PlayerPrefs.SetInt("pref_compagnonUnlocked" + pet, 1);
        PlayerPrefs.SetInt("pref_numCompagnon" + pet, n);
        PlayerPrefs.SetInt("pref_petCollected", 1);
    }

    static void ToAltar()
    {
        Play.Click("Play");
        Play.Click("SacredAltar");
    }

    // The cases holding a pet
    static int Filled() => CM.cases.Count(c => c.transform.GetChild(0).gameObject.activeSelf);

    // Frames for that long: how many times the clip started, on any of its sources
    static int Heard(RefAudioClip clip, float seconds)
    {
        // A source counts as one start when it begins playing, or when its time goes back while
        // still playing, which is a restart. A clip looping or held across frames is counted only
        // once.
        AudioClipConfig c = SoundEventManager.I.findcfg(clip);
        Dictionary<AudioSource, float> last = new Dictionary<AudioSource, float>();
        int n = 0;
        // t grows by Time.deltaTime once per Host.Frame, so seconds maps to a whole number of
        // frames.
        for (float t = 0; t < seconds; t += Time.deltaTime)
        {
            Host.Frame();
            // Prepend puts the main source first, with the clip's other sources after it.
            foreach (AudioSource s in c.others.Prepend(c.source))
            {
                float was;
                if (s.isPlaying && (!last.TryGetValue(s, out was) || s.time < was))
                    n++;
                // A stopped source is forgotten, so its next play counts again as a new start.
                if (s.isPlaying) last[s] = s.time; else last.Remove(s);
            }
        }
        return n;
    }

    [Fact]
    public void AltarShowsTheDivinityAndReleasesItWithTenCompanions()
    {
        // Ten pets of companion 0, the first of divinity 0, which is enough for one release.
        Launch(prefs: () => Pets(0, 10));
        ToAltar();
        Assert.True(GameScene.Home.autel.activeSelf);
        Assert.Equal("divinity 0", CM.img_divinite.sprite.name);
        Assert.Equal("Sylva", CM.titleDesc.text);
        Assert.Equal(CM.DiviniteColor[0], CM.titleDesc.color);
        Assert.Equal("Sylva sleeps in stone. Gather companions to release it.", CM.contentDesc.text);
        // At full petrification the shadow mask is 350 high and the grey mask 380; after the
        // release both are 50.
        Assert.Equal(350f, CM.mask_diviniteShadow.sizeDelta.y);
        Assert.Equal(380f, CM.mask_diviniteGrey.sizeDelta.y);
        Assert.True(CM.btnAutelRelease.interactable);
        // the first visit: firstAutel, then the release tutorial, once
        Assert.True(GameScene.Home.firstAutel.activeSelf);
        Play.Click("FirstAltarOk");
        Assert.True(GameScene.Home.tutoRelease.activeSelf);
        Assert.False(P.pref_firstSacredAltar.val);

        // Deity buttons are numbered from 1, so "Deity 4" shows divinity 3.
        Play.Click("Deity 4");
        Assert.Equal("Aqua", CM.titleDesc.text);
        Assert.Equal("divinity shadow 3", CM.img_diviniteShadow.sprite.name);
        Play.Click("Deity 1");

        Play.Click("Release");
        Assert.Equal("Release Sylva with the help of the companions?", CM.releaseDesc.text);
        // The release button stays off until the tenth pet is placed; each click waits 0.2 s.
        for (int i = 0; i < 10; i++)
        {
            Assert.False(CM.btnPopupRelease.interactable);
            Play.Click("Pet 1", 0.2f);
        }
        Assert.Equal(10, Filled());
        Assert.Equal("case colour 0", CM.cases[9].transform.GetChild(0).GetComponent<Image>().sprite.name);
        Assert.Equal("companion 0", CM.cases[9].GetComponentsInChildren<Image>(true).Last().sprite.name);
        // Pets in cases are taken off the count, so companion 0 goes from 10 to 0 and its button
        // turns grey.
        Assert.Equal(0, P.pref_numCompagnon[0]);
        Assert.Equal(Color.grey, CM.BtnCompagnons[0].compagnon.color);
        Play.Click("ReleaseDeity", 3f);
        Assert.False(GameScene.Home.releaseCompagnons.activeSelf);
        Assert.True(CM.lockAll.activeSelf);
        // Read mid-animation: the first step has taken the value below 63 but not yet to 0.
        Assert.InRange(P.pref_percentDivinitePetrif[0], 1, 62);
        Assert.InRange(CM.mask_diviniteShadow.sizeDelta.y, 51f, 349f);
        // Six seconds of frames finish the release, with the freeDivinity sound started once.
        Assert.Equal(1, Heard(GameScene.Sounds.freeDivinity, 6f));
        Assert.Equal(0, P.pref_percentDivinitePetrif[0]);
        Assert.Equal(50f, CM.mask_diviniteGrey.sizeDelta.y);
        Assert.Equal(50f, CM.mask_diviniteShadow.sizeDelta.y);
        Assert.Equal(1, P.pref_divinityUnlockedWithPet.val);
        Assert.Equal(1, P.pref_unlockDivinity.val);
        Assert.False(CM.lockAll.activeSelf);
        Assert.False(CM.btnAutelRelease.interactable);
    }

    // Release steps: -37 then -7 (-28 then -8 for divinity 3), one per step, down to 0
    [Theory]
    [InlineData(0, 100, new[] { 63, 56, 49, 42, 35, 28, 21, 14, 7, 0 })]
    [InlineData(3, 100, new[] { 72, 64, 56, 48, 40, 32, 24, 16, 8, 0 })]
    [InlineData(2, 21, new[] { 14, 7, 0 })]
    [InlineData(3, 16, new[] { 8, 0 })]
    public void ReleaseStepsEndAtZero(int d, int start, int[] steps)
    {
        int[] petrif = { 100, 100, 100, 100 };
        petrif[d] = start;
        // Companion d*4+1 is the second of divinity d, clicked below as "Pet 2".
        Launch(petrif: petrif, prefs: () => Pets(d * 4 + 1, 10));
        ToAltar();
        Play.Click("Deity " + (d + 1));
        List<int> seen = new List<int>();
        // The handler is added after the launch, so only changes made by this release are
        // recorded.
        P.pref_percentDivinitePetrif.onchange += (i, v) => { if (i == d) seen.Add(v); };
        Play.Click("Release");
        for (int i = 0; i < 10; i++)
            Play.Click("Pet 2", 0.3f);
        // Zero wait, so Heard counts the stone sound from the first step. Each step plays
        // freeStone once. For example, with divinity 0 from 100 that is 100→63, then −7 per step
        // to 0: ten steps.
        Play.Click("ReleaseDeity", 0f);
        Assert.Equal(steps.Length, Heard(GameScene.Sounds.freeStone, 10f));
        // Distinct drops repeated notifications of one value, leaving one entry per step in order.
        Assert.Equal(steps, seen.Distinct());
        // PetrifState: one stone part per step done
        Play.Click("LevelSelector");
        Play.Click("SacredAltar");
        Assert.Equal(10, CM.deityBtns[d].GetComponentInChildren<PetrifState>().states.Count(s => s.activeSelf));
        Assert.Equal(0, CM.deityBtns[(d + 1) % 4].GetComponentInChildren<PetrifState>().states.Count(s => s.activeSelf));
    }

    [Fact]
    public void PetsComeBackOnACaseClickAndOnClose()
    {
        // Setting pref_firstSacredAltar to 0 skips the first-visit popup. Companion 2 has three
        // pets, companion 3 one, and companion 0 none.
        Launch(prefs: () => { Pets(2, 3); Pets(3, 1); PlayerPrefs.SetInt("pref_firstSacredAltar", 0); });
        ToAltar();
        Assert.False(GameScene.Home.firstAutel.activeSelf);
        Play.Click("Release");
        // A companion never unlocked is drawn black, and clicking it fills no case.
        Assert.Equal(Color.black, CM.BtnCompagnons[0].compagnon.color);
        Play.Click("Pet 1");
        Assert.Equal(0, Filled());
        Play.Click("Pet 3");
        Play.Click("Pet 3");
        Play.Click("Pet 4");
        Assert.Equal(3, Filled());
        Assert.Equal("1", CM.BtnCompagnons[2].number.text);
        // Companion 3 is grey once its only pet sits in a case.
        Assert.Equal(Color.grey, CM.BtnCompagnons[3].compagnon.color);
        int version = P.pref_petsVersion.val;
        // Giving back one pet restores its count and raises pref_petsVersion by one.
        Play.Click("Case 1");
        Assert.Equal(2, P.pref_numCompagnon[2]);
        Assert.Equal("2", CM.BtnCompagnons[2].number.text);
        Assert.Equal(version + 1, P.pref_petsVersion.val);
        Assert.Equal(2, Filled());
        Play.Click("CloseRelease");
        Assert.False(GameScene.Home.releaseCompagnons.activeSelf);
        Assert.Equal(0, Filled());
        Assert.Equal(3, P.pref_numCompagnon[2]);
        Assert.Equal(1, P.pref_numCompagnon[3]);
        // Closing gives back the two pets still in cases, each raising the version once: +3 in
        // all.
        Assert.Equal(version + 3, P.pref_petsVersion.val);
        Play.Click("Release");
        Assert.Equal(Color.white, CM.BtnCompagnons[3].compagnon.color);
    }

    [Fact]
    public void GoodJobReleasesOneStepThenGoesBack()
    {
        Launch(prefs: () =>
        {
            PlayerPrefs.SetInt("pref_nbPlayed", 2);
            for (int i = 1; i <= Prefs.nbTutos; i++)
                PlayerPrefs.SetString("pref_tutosData" + i, "TT");
        });
        Play.Click("Play");
        // pref_nbPlayed 2 and every tutorial at "TT" let Level 1 open without a tutorial; the
        // solution clicks then win it.
        Play.Click("Level 1", 3f);
        foreach (int c in GameScene.Level3D.levelData.solution.ToList())
            Play.Click("button " + c);
        Host.Run(5f);
        Assert.True(GameScene.Level3D.askReleaseGod.activeSelf);
        Assert.Equal(new[] { "Sylva", "Ignis", "Umbra", "Aqua" }, GameScene.Level3D.godBtn.Select(t => t.text));
        // "ReleaseGod 4" picks divinity 3 and opens its altar over the Good Job. Continue stays
        // off until that one step, 100→72, is done.
        Play.Click("ReleaseGod 4", 1f);
        Assert.True(GameScene.Home.autel.activeSelf);
        Assert.False(GameScene.Level3D.goodJob.activeSelf);
        Assert.Equal("Aqua", CM.titleDesc.text);
        Assert.False(CM.btnAutelContinue.interactable);
        Assert.False(GameScene.Home.btnRelease.activeSelf);
        Host.Run(2f);
        Assert.Equal(72, P.pref_percentDivinitePetrif[3]);
        Assert.True(CM.btnAutelContinue.interactable);
        Assert.False(GameScene.Level3D.goodJob.activeSelf);
        // With the 2 s run above, this makes five seconds at the altar, after which the Good Job
        // returns.
        Host.Run(2.5f); // five seconds: back to the Good Job
        Assert.True(GameScene.Level3D.goodJob.activeSelf);
        Assert.False(GameScene.Home.autel.activeSelf);
    }

    [Fact]
    public void ChamberShowsThePagesAndTheCompanionInfo()
    {
        Launch(prefs: () => Pets(6, 1));
        ToAltar();
        // Opening the chamber from divinity 1's altar scrolls to that divinity's page.
        Play.Click("Deity 2");
        Play.Click("Companions");
        Assert.True(GameScene.Home.chamber.activeSelf);
        Assert.True(GameScene.Home.firstChamber.activeSelf);
        Assert.Equal(-1920f, CM.scrollContent.anchoredPosition.y);
        Compagnon[] pets = CM.typeScreens[1].GetComponentsInChildren<Compagnon>();
        Assert.Equal(new[] { Color.black, Color.black, Color.white, Color.black }, pets.Select(p => p.compagnon.color));
        Play.Click("CloseFirstChamber");
        // Companion 2-1 is not collected, so clicking it opens no info.
        Play.Click("Companion 2-1");
        Assert.False(GameScene.Home.compagnonInfos.activeSelf);
        Play.Click("Companion 2-3");
        Assert.True(GameScene.Home.compagnonInfos.activeSelf);
        Assert.Equal("Crocodile", CM.compagnonName.text);
        Assert.Equal("companion 6", CM.compagnonImage.sprite.name);
        Assert.Equal("A river guard in the service of Ignis.\nRank 3", CM.compagnonDesc.text);
        Play.Click("CloseInfos");
        Assert.False(GameScene.Home.compagnonInfos.activeSelf);
        // a second visit: no first-visit popup
        Play.Click("LevelSelector");
        Play.Click("Companions");
        Assert.False(GameScene.Home.firstChamber.activeSelf);
    }

    // The companions of divinity d unlocked since the launch
    static int[] NewPets(int d) => Enumerable.Range(4 * d, 4).Where(i => P.pref_numCompagnon[i] > 0).ToArray();

    [Fact]
    public void DailyRewardGivesAPetOfTheDay()
    {
        // The first play was two days ago and the last yesterday. Every pet is unlocked, but none
        // is collected, so the day's pet is the only one NewPets finds.
        Launch(2, 1, prefs: () => { for (int i = 0; i < Prefs.nbPets; i++) PlayerPrefs.SetInt("pref_compagnonUnlocked" + i, 1); });
        Assert.Equal(2, P.pref_dailyRewardDay.val);
        int pet = Assert.Single(NewPets(1));
        Assert.Equal(1, P.pref_numCompagnon[pet]);
        Assert.True(GameScene.Home.dailyReward.activeSelf);
        Assert.Equal(CM.names[pet] + " joins you!", CM.compagnonObtainedName.text);
        Assert.Equal(CM.desc[pet], CM.compagnonObtainedDesc.text);
        Assert.Equal("companion " + pet, CM.compagnonObtainedImage.sprite.name);
        Assert.Equal(1, P.pref_petCollected.val);
        Assert.Equal(1, P.pref_petsVersion.val);
        Assert.Equal(1, P.pref_allPetsUnlocked.val);
        Assert.Equal(DateTime.Now.Date, P.pref_lastPlay.val.Date);
        // The last play was yesterday, so no day was missed and pref_lastPetID stays at -1.
        Assert.Equal(-1, P.pref_lastPetID.val);
        Play.Click("CloseDailyReward");
        Assert.False(GameScene.Home.dailyReward.activeSelf);
        // Closing the reward leaves no other launch popup waiting.
        Assert.Empty(GameScene.Home.stackLaunchPopup);
    }

    // Day = days since the first play, 4 when a multiple of 4; a reward from that day's divinity when lastPlay is before today;
    // after more than a day away, the missed pet is the day before's (alert icon with a ready video)
    [Theory]
    [InlineData(4, 2, 4, 3, 2, true)]
    [InlineData(7, 3, 3, 2, 1, false)]
    [InlineData(5, 2, 1, 0, 3, true)]
    [InlineData(3, 0, 3, -1, -1, false)]
    [InlineData(0, 1, 0, -1, -1, false)]
    public void DailyRewardDayAndDivinity(int firstDays, int lastDays, int day, int rewarded, int missed, bool ad)
    {
        // Traces: 4 days since the first play gives day 4, so divinity 3 is rewarded, and a
        // two-day gap misses day 3's divinity 2. Seven days gives day 3, so divinity 2, and the
        // day before is day 2's divinity 1. Five days gives day 1, so divinity 0, and the day
        // before wraps to day 4's divinity 3. A last play today gives no reward. Day 0 gives none
        // either.
        Launch(firstDays, lastDays, prefs: () => { if (ad) VideoReward.MakeReady(ShowResult.Finished); });
        Assert.Equal(day, P.pref_dailyRewardDay.val);
        for (int d = 0; d < 4; d++)
            Assert.Equal(d == rewarded ? 1 : 0, NewPets(d).Length);
        Assert.Equal(rewarded >= 0, GameScene.Home.dailyReward.activeSelf);
        Assert.Equal(rewarded >= 0 ? 1 : 0, P.pref_petCollected.val);
        Assert.Equal(0, P.pref_allPetsUnlocked.val);
        // The missed pet is checked only by its divinity, pet/4.
        Assert.Equal(missed, P.pref_lastPetID.val < 0 ? -1 : P.pref_lastPetID.val / 4);
        // The alert shows only when a pet was missed and a video is ready.
        Assert.Equal(ad && missed >= 0, CM.icn_alert.activeSelf);
    }

    [Fact]
    public void NoDailyRewardBeforeAFirstWin()
    {
        // With pref_nbPlayed 0 there is no reward, and both firstPlay and lastPlay are moved to
        // today.
        Launch(3, 1, prefs: () => PlayerPrefs.SetInt("pref_nbPlayed", 0));
        Assert.Equal(0, P.pref_petCollected.val);
        Assert.False(GameScene.Home.dailyReward.activeSelf);
        Assert.Equal(DateTime.Now.Date, P.pref_firstPlay.val.Date);
        Assert.Equal(DateTime.Now.Date, P.pref_lastPlay.val.Date);
    }

    [Fact]
    public void RePetrificationAfterADayWithFewWins()
    {
        // One win yesterday with divinity 0 fully released: the popup shows before any step is
        // applied.
        Launch(0, 1, 1, new[] { 0, 100, 100, 100 });
        Assert.Equal(0, P.pref_nbVictory.val);
        Assert.True(GameScene.Home.rePetrifDivinities.activeSelf);
        Assert.True(GameScene.Home.divinities[0].activeSelf);
        Assert.Equal(0, P.pref_percentDivinitePetrif[0]);
        Play.Click("CloseRePetrif");
        // Closing the popup applies the step 0→7 and raises the divinities version.
        Assert.Equal(7, P.pref_percentDivinitePetrif[0]);
        Assert.Equal(1, P.pref_divinitiesVersion.val);
        Assert.True(GameScene.Home.divinitiesBg.activeSelf);
        // Six seconds of frames end the re-petrification display.
        Host.Run(6f);
        Assert.False(GameScene.Home.divinities[0].activeSelf);
        Assert.False(GameScene.Home.divinitiesBg.activeSelf);
    }

    // Fewer than two wins and a new day: one divinity not fully petrified takes back a step (+37 at 63, else +7; +28 at 72, else +8 for divinity 3)
    [Theory]
    [InlineData("63,100,100,100", 1, 1, "100,100,100,100")]
    [InlineData("100,100,100,72", 0, 1, "100,100,100,100")]
    [InlineData("100,100,100,64", 1, 1, "100,100,100,72")]
    [InlineData("0,100,56,100", 5, 2, "7,100,56,100|0,100,63,100")]
    [InlineData("100,100,100,100", 0, 1, "100,100,100,100")]
    [InlineData("0,100,100,100", 2, 1, "0,100,100,100")]
    [InlineData("0,100,100,100", 0, 0, "0,100,100,100")]
    public void WhichDivinityRePetrifiesAndByHowMuch(string before, int victories, int lastDays, string after)
    {
        // Traces: 63→100 is +37, and 72→100 is +28 for divinity 3; 64→72 is +8. With 0 and 56
        // either divinity may step, so either result passes. In the 5-wins case the last play was
        // two days ago, and the step still happens. All at 100, two wins yesterday, or a last play
        // today change nothing. pref_nbVictory ends at 0 in every case.
        Launch(0, lastDays, victories, before.Split(',').Select(int.Parse).ToArray());
        bool changes = before != after;
        Assert.Equal(changes, GameScene.Home.rePetrifDivinities.activeSelf);
        if (changes)
            Play.Click("CloseRePetrif");
        Assert.Contains(string.Join(",", Enumerable.Range(0, 4).Select(i => P.pref_percentDivinitePetrif[i])), after.Split('|'));
        Assert.Equal(0, P.pref_nbVictory.val);
    }

    // The missed pet 5 offered in the chamber; the 15 others unlocked
    static void Missed(int result)
    {
        // Pet 5 is locked and marked missed, and the first-visit popup of the chamber is skipped.
        // A negative result leaves no video ready.
        Launch(prefs: () =>
        {
            PlayerPrefs.SetInt("pref_lastPetID", 5);
            PlayerPrefs.SetInt("pref_firstPetsRoom", 0);
            for (int i = 0; i < Prefs.nbPets; i++)
                PlayerPrefs.SetInt("pref_compagnonUnlocked" + i, i == 5 ? 0 : 1);
            if (result >= 0)
                VideoReward.MakeReady((ShowResult)result);
        });
        Play.Click("Play");
        Play.Click("Companions");
    }

    [Fact]
    public void MissedCompanionThroughAVideo()
    {
        Missed((int)ShowResult.Finished);
        CompagnonMissed m = GameScene.Home.chamber.GetComponent<CompagnonMissed>();
        Assert.True(m.popupVideoReward.activeSelf);
        Assert.Equal("companion 5", m.petIcn.sprite.name);
        Assert.Equal(Color.black, m.petIcn.color);
        Assert.Equal("???", m.popupTitle.text);
        Assert.Equal("You missed a companion! Watch a video to get it?", m.popupDesc.text);
        // Child 1 of type screen 1 is pet 5 (1*4+1), still black while locked.
        Assert.Equal(Color.black, CM.typeScreens[1].GetComponentsInChildren<Compagnon>()[1].compagnon.color);
        Play.Click("WatchVideo");
        Assert.Equal(CM.names[5] + " joins you!", m.popupTitle.text);
        Assert.Equal(CM.desc[5], m.popupDesc.text);
        Assert.Equal(Color.white, m.petIcn.color);
        Assert.True(P.pref_compagnonUnlocked[5]);
        Assert.Equal(1, P.pref_numCompagnon[5]);
        Assert.Equal(-1, P.pref_lastPetID.val);
        Assert.Equal(1, P.pref_petCollected.val);
        Assert.Equal(1, P.pref_allPetsUnlocked.val);
        Assert.Equal(Color.white, CM.typeScreens[1].GetComponentsInChildren<Compagnon>()[1].compagnon.color);
        // Once the pet is given, the same button closes the popup.
        Play.Click("WatchVideo");
        Assert.False(m.popupVideoReward.activeSelf);
    }

    // Failed (as Skipped): no pet, the "no video" text; No closes; no ad ready (-1): no popup
    [Theory]
    [InlineData((int)ShowResult.Failed)]
    [InlineData(-1)]
    public void MissedCompanionWithoutAFinishedVideo(int result)
    {
        Missed(result);
        CompagnonMissed m = GameScene.Home.chamber.GetComponent<CompagnonMissed>();
        Assert.Equal(result >= 0, m.popupVideoReward.activeSelf);
        if (result >= 0)
        {
            Play.Click("WatchVideo");
            Assert.Equal("No video is available right now. Try again later.", m.popupDesc.text);
            Assert.Equal("???", m.popupTitle.text);
            Play.Click("CloseCompanionMissed");
            Assert.False(m.popupVideoReward.activeSelf);
        }
        // Without a finished video the pet stays locked and stays offered: pref_lastPetID keeps 5.
        Assert.False(P.pref_compagnonUnlocked[5]);
        Assert.Equal(5, P.pref_lastPetID.val);
    }
}
