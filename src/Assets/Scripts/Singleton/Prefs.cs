/*
 * Holds the game's persistent preferences as one scene singleton and packs part of them into a
 * byte block for cloud sync. Awake claims the instance, updates launch data, opens the first level
 * and the first level of a newly added chapter, then keeps the released-divinity and three-star
 * counters current through onchange handlers. length, fill and sync share one layout: pet version
 * and pets, divinity version and divinities, tuto count and tutos, level count and levels, with
 * each string prefixed by its byte length. sync merges instead of overwriting, taking server data
 * only when it has a higher version or more T flags.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cloud;

/// <summary>
/// Each field is a PlayerPreference wrapper built from a key string and a default value; the array
/// kinds are read and written by index.
/// </summary>
public class Prefs:Cloud.DataBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later copy destroys its game object.
    /// </summary>
    public static Prefs Instance;

    [HeaderAttribute("Preferences")]

    public PlayerPreferenceFloat pref_volumeSFX = new PlayerPreferenceFloat("pref_volumeSFX", 1f);

    public PlayerPreferenceFloat pref_volumeMusic = new PlayerPreferenceFloat("pref_volumeMusic", 1f);

    public PlayerPreferenceBool pref_useAnimations = new PlayerPreferenceBool("pref_useAnimations", true);

	public PlayerPreference pref_nbPlayed = new PlayerPreference("pref_nbPlayed", 0);

    public PlayerPreference pref_nbLaunched = new PlayerPreference("pref_nbLaunched", 0);

	/// <summary>
	/// Holds one int per pet slot; fill and sync cover indices 0 to nbPets - 1.
	/// </summary>
	public PlayerPreferenceArrayInt pref_numCompagnon = new PlayerPreferenceArrayInt("pref_numCompagnon", 0);

	public PlayerPreferenceArrayBool pref_compagnonUnlocked = new PlayerPreferenceArrayBool("pref_compagnonUnlocked", false);

    public PlayerPreferenceArrayBool pref_levelWithHintUsed = new PlayerPreferenceArrayBool("pref_levelWithHintUsed", false);

	/// <summary>
	/// Defaults to 100; checkAllDivinitiesReleased counts a divinity as released when its entry is
	/// 0.
	/// </summary>
	public PlayerPreferenceArrayInt pref_percentDivinitePetrif = new PlayerPreferenceArrayInt("pref_percentDivinitePetrif", 100);

	/// <summary>
	/// Holds one four-character T/F string per level. Awake sets the first character of level 0 to
	/// T, and an entry equal to TTTT counts as a three-star level.
	/// </summary>
	public PlayerPreferenceArrayString pref_levelsData = new PlayerPreferenceArrayString("pref_levelsData", "FFFF");

	/// <summary>
	/// Holds two-character T/F strings. Serialization uses indices 1 to nbTutos, so index 0 is not
	/// part of the cloud block.
	/// </summary>
	public PlayerPreferenceArrayString pref_tutosData = new PlayerPreferenceArrayString("pref_tutosData", "FF");

	public PlayerPreferenceDateTime pref_firstPlay = new PlayerPreferenceDateTime("pref_firstPlay", DateTime.MinValue);

    public PlayerPreferenceDateTime pref_lastPlay = new PlayerPreferenceDateTime("pref_lastPlay", DateTime.MinValue);

    public PlayerPreference pref_dailyRewardDay = new PlayerPreference("pref_dailyRewardDay", 0);

    public PlayerPreferenceBool pref_dailyRewardAlreadyShowed = new PlayerPreferenceBool("pref_dailyRewardAlreadyShowed", false);

    public PlayerPreferenceBool pref_firstSacredAltar = new PlayerPreferenceBool("pref_firstSacredAltar", true);

    public PlayerPreferenceBool pref_firstPetsRoom = new PlayerPreferenceBool("pref_firstPetsRoom", true);

    public PlayerPreferenceDateTime pref_lastHintUsed = new PlayerPreferenceDateTime("pref_lastHintUsed", DateTime.MinValue);

    /// <summary>
    /// checkForNewHint sets this to 1 once eight hours have passed since pref_lastHintUsed.
    /// </summary>
    public PlayerPreference pref_NbHints = new PlayerPreference("pref_NbHints", 0);

    public PlayerPreference pref_NbHintsRecover = new PlayerPreference("pref_NbHintsRecover", 0);

    public PlayerPreference pref_lastPetID = new PlayerPreference("pref_lastPetID", -1);

    public PlayerPreference pref_nbVictory = new PlayerPreference("pref_nbVictory", 0);

    public PlayerPreferenceBool pref_firstAnimPlayed = new PlayerPreferenceBool("pref_firstAnimPlayed", false);

    /// <summary>
    /// sync takes the server's pet block only when the server version is higher than this one;
    /// pref_divinitiesVersion gates the divinity block the same way.
    /// </summary>
    public PlayerPreference pref_petsVersion = new PlayerPreference("pref_petsVersion", 0);

    public PlayerPreference pref_divinitiesVersion = new PlayerPreference("pref_divinitiesVersion", 0);

    [HeaderAttribute("Achievements")]
    public PlayerPreference pref_levelsInARow = new PlayerPreference("pref_levelsInARow", 0);
    public PlayerPreference pref_undecided = new PlayerPreference("pref_undecided", 0);
    public PlayerPreference pref_useTeleport = new PlayerPreference("pref_useTeleport", 0);
    /// <summary>
    /// Overwritten by checkAllDivinitiesReleased with the number of released divinities.
    /// </summary>
    public PlayerPreference pref_unlockDivinity = new PlayerPreference("pref_unlockDivinity", 0);
    public PlayerPreference pref_petCollected = new PlayerPreference("pref_petCollected", 0);
    public PlayerPreference pref_allPetsUnlocked = new PlayerPreference("pref_allPetsUnlocked", 0);
    public PlayerPreference pref_divinityUnlockedWithPet = new PlayerPreference("pref_divinityUnlockedWithPet", 0);
    public PlayerPreference pref_noUndo = new PlayerPreference("pref_noUndo", 0);
    /// <summary>
    /// Overwritten by checkAllLevelsWith3Stars with the count of TTTT level entries.
    /// </summary>
    public PlayerPreference pref_threeStars = new PlayerPreference("pref_threeStars", 0);
    public PlayerPreference pref_fast = new PlayerPreference("pref_fast", 0);
    public PlayerPreference pref_threeStarsInARow = new PlayerPreference("pref_threeStarsInARow", 0);
    public PlayerPreference pref_chapterComplete = new PlayerPreference("pref_chapterComplete", 0);
    public PlayerPreference pref_divinitiesInOneMove = new PlayerPreference("pref_divinitiesInOneMove", 0);
    public PlayerPreference pref_fiveRetries = new PlayerPreference("pref_fiveRetries", 0);
    public PlayerPreference pref_lastLevelWithAlDivinities = new PlayerPreference("pref_lastLevelWithAlDivinities", 0);
    public PlayerPreference pref_thinker = new PlayerPreference("pref_thinker", 0);

    [HeaderAttribute("Leaderboard")]

    public PlayerPreference pref_totalStars = new PlayerPreference("pref_totalStars", 0);

    /// <summary>
    /// True while a delayCheck coroutine is pending; further level changes during that time are
    /// only counted.
    /// </summary>
    bool alreadyCheckingStars = false;

    /// <summary>
    /// Counts the level changes skipped while a recount was pending.
    /// </summary>
    int numChange = 0;

    public static int nbDivinities = 4;
    /// <summary>
    /// nbDivinities times four, so 16 pets.
    /// </summary>
    public static int nbPets = nbDivinities*4;
    public static int nbTutos = 6;
    public static int nbChapters = 22;
    /// <summary>
    /// 220 levels at ten per chapter, so the first level of chapter index c is c * 10.
    /// </summary>
    public static int nbLevels = nbChapters*10;

    /// <summary>
    /// Selects the chapter count that lastNbChapMax returns; with the value 1 that count is 20.
    /// </summary>
    public static int lastVersion = 1;

    /// <summary>
    /// Maps lastVersion to a chapter count: 0 gives 0, 1 gives 20, 2 gives 22, and any other value
    /// falls back to 0.
    /// </summary>
    public int lastNbChapMax()
    {
        switch(lastVersion)
        {
            case 0:
                return 0;
            case 1:
                return 20;
            case 2:
                return 22;
        }

        return 0;
    }

    /// <summary>
    /// Only the first instance continues; a later one destroys its whole game object before
    /// touching any preference.
    /// </summary>
    void Awake()
    {
        if(Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        // On the first launch, the last-play and last-hint times start at now, so the eight-hour
        // hint wait counts from that launch.
        if(pref_nbLaunched.val == 0)
        {
            pref_lastPlay.val = DateTime.Now;
            pref_lastHintUsed.val = DateTime.Now;
        }

        pref_nbLaunched.val++;

	    // Forces the first flag of level 0 to T and keeps the other three, so FFFF becomes TFFF.
	    if(pref_levelsData[0].Substring(0,1) == "F")
	    {
		    pref_levelsData[0] = "T"+pref_levelsData[0].Substring(1,pref_levelsData[0].Length-1);
	    }

        // With lastVersion 1, lastNbChapMax is 20 and firstNewLevel is 200. If
        // pref_chapterComplete equals 20 and level 200 starts with F, its first flag becomes T. A
        // firstNewLevel of 0 skips the step.
        int firstNewLevel = lastNbChapMax() * 10;

        if(firstNewLevel > 0 && pref_chapterComplete.val == lastNbChapMax() && pref_levelsData[firstNewLevel].Substring(0,1) == "F")
        {
            pref_levelsData[firstNewLevel] = "T"+pref_levelsData[firstNewLevel].Substring(1,pref_levelsData[firstNewLevel].Length-1);
        }

        // The counters are computed once here and then recomputed on each change of the watched
        // arrays; the handlers ignore their arguments.
        checkAllDivinitiesReleased(0,0);
        pref_percentDivinitePetrif.onchange += checkAllDivinitiesReleased;

        checkAllLevelsWith3Stars(0,String.Empty);
        pref_levelsData.onchange += checkAllLevelsWith3Stars;
    }

    /// <summary>
    /// When no hint is in stock, checks at startup whether the eight-hour wait has passed.
    /// </summary>
    void Start()
    {
        if(pref_NbHints.val == 0)
        {
            checkForNewHint();
        }
    }

    /// <summary>
    /// Removes the handlers that Awake attached to this object's preference arrays.
    /// </summary>
    void OnDestroy()
    {
        if(Instance)
        {
            pref_percentDivinitePetrif.onchange -= checkAllDivinitiesReleased;

            pref_levelsData.onchange -= checkAllLevelsWith3Stars;
        }
    }

    /// <summary>
    /// Counts the entries equal to 0 across nbDivinities; for example, values 0, 50, 0, 100 set
    /// pref_unlockDivinity to 2.
    /// </summary>
    void checkAllDivinitiesReleased(int index , int value)
    {
        int released = 0;
        for(int i = 0;i < nbDivinities;i++)
        {
            if(pref_percentDivinitePetrif[i] == 0)
            released++;
        }
        pref_unlockDivinity.val = released;
    }

    /// <summary>
    /// Performs a debounced recount. The first change scans all nbLevels entries at once and starts
    /// delayCheck; changes that arrive before that frame ends only increase numChange.
    /// </summary>
    void checkAllLevelsWith3Stars(int index , string value)
    {
        if(alreadyCheckingStars == true)
        {
            numChange++;
            return;
        }

        // Resets the counter and counts up, so it ends equal to the number of TTTT entries.
        pref_threeStars.val = 0;

        for(int i = 0;i < nbLevels;i++)
        {
            if(pref_levelsData[i] == "TTTT")
            pref_threeStars.val++;
        }

        StartCoroutine(delayCheck());
    }

    /// <summary>
    /// Holds the guard until the end of the frame, then runs one more recount if any changes were
    /// skipped. A burst of writes in one frame therefore costs one scan at the first write and one
    /// at frame end.
    /// </summary>
    IEnumerator delayCheck()
    {
        alreadyCheckingStars = true;
        yield return new WaitForEndOfFrame();

        alreadyCheckingStars = false;

        if(numChange > 0)
        {
            checkAllLevelsWith3Stars(0,String.Empty);

            numChange = 0;
        }
    }

    void Update()
    {

    }

    /// <summary>
    /// Once started, polls every second and restarts itself after each check, granting a hint while
    /// none is held.
    /// </summary>
    IEnumerator secondCheck()
    {
        yield return new WaitForSeconds(1);
        if(pref_NbHints.val == 0)
        {
            checkForNewHint();
        }

        StartCoroutine(secondCheck());
    }

    /// <summary>
    /// Measures the hours since the last hint use as a float. A use 9.5 hours ago gives 9.5, which
    /// meets the 8-hour threshold and sets the stock to 1 instead of adding one.
    /// </summary>
    public void checkForNewHint()
    {
        float timeLastHintUsed = (float)(DateTime.Now - pref_lastHintUsed.val).TotalHours;
        
        if(timeLastHintUsed >= 8)
            {
                pref_NbHints.val = 1;
            }
    }
    //--L'ETAT DU BOUTON QUI SE CHANGE POUR SES CHILD 
    public void switchBtnChildColor(Button Btn)
    {
        // Recolors each direct child to match the button state. Images take the full normal or
        // disabled color, while texts keep their RGB and take only that color's alpha.
        foreach (Transform child in Btn.transform)
        {
            if(Btn.interactable)
            {
                if(child.GetComponent<Image>())
                {
                    // For a child carrying a Mask, the tint goes to its first child instead of the
                    // mask image.
                    Transform childMask = child;
                    if(child.GetComponent<Mask>())
                        childMask = child.GetChild(0);

                    Image imageChild = childMask.GetComponent<Image>();
                    imageChild.color = Btn.colors.normalColor;
                }
                if(child.GetComponent<Text>())
                {
                    Text textChild = child.GetComponent<Text>();
                    textChild.color = new Color(textChild.color.r,textChild.color.g,textChild.color.b, Btn.colors.normalColor.a);
                }
            }
            else
            {
                if(child.GetComponent<Image>())
                {
                    Transform childMask = child;
                    if(child.GetComponent<Mask>())
                        childMask = child.GetChild(0);

                    Image imageChild = childMask.GetComponent<Image>();
                    imageChild.color = Btn.colors.disabledColor;
                }
                if(child.GetComponent<Text>())
                {
                    Text textChild = child.GetComponent<Text>();
                    textChild.color = new Color(textChild.color.r,textChild.color.g,textChild.color.b, Btn.colors.disabledColor.a);
                }
            }
        }
    }

    /// <summary>
    /// Does the same recoloring as the Button overload, reading interactable and colors from an
    /// AdvancedButton.
    /// </summary>
    public void switchBtnChildColor(AdvancedButton advBtn)
    {
        foreach (Transform child in advBtn.transform)
        {
            if(advBtn.interactable)
            {
                if(child.GetComponent<Image>())
                {
                    Transform childMask = child;
                    if(child.GetComponent<Mask>())
                        childMask = child.GetChild(0);

                    Image imageChild = childMask.GetComponent<Image>();
                    imageChild.color = advBtn.colors.normalColor;
                }
                if(child.GetComponent<Text>())
                {
                    Text textChild = child.GetComponent<Text>();
                    textChild.color = new Color(textChild.color.r,textChild.color.g,textChild.color.b, advBtn.colors.normalColor.a);
                }
            }
            else
            {
                if(child.GetComponent<Image>())
                {
                    Transform childMask = child;
                    if(child.GetComponent<Mask>())
                        childMask = child.GetChild(0);

                    Image imageChild = childMask.GetComponent<Image>();
                    imageChild.color = advBtn.colors.disabledColor;
                }
                if(child.GetComponent<Text>())
                {
                    Text textChild = child.GetComponent<Text>();
                    textChild.color = new Color(textChild.color.r,textChild.color.g,textChild.color.b, advBtn.colors.disabledColor.a);
                }
            }
        }
    }

    /// <summary>
    /// Gives the fixed size of the cloud block. Each int takes 4 bytes, a tuto takes 4 length bytes
    /// plus 2 characters, and a level takes 4 plus 4. With 16 pets, 4 divinities, 6 tutos and 220
    /// levels, that is 4+64+4+16+4+36+4+1760 = 1892 bytes. These sizes hold while each stored
    /// string keeps its default character count in one-byte characters.
    /// </summary>
    public override int length()
    {
        return 4 + nbPets * 4 + 4 + nbDivinities * 4 + 4 + nbTutos*6 + 4 + nbLevels*8;
    }
    
    /// <summary>
    /// Writes from start in the order that sync reads. start is a local copy, so the caller's
    /// offset does not move.
    /// </summary>
    public override void fill(byte[] data, int start)
    {
        // BitConverter uses the machine's byte order, and sync reads the ints back with the same
        // class.
        byte[] version = BitConverter.GetBytes(pref_petsVersion.val);
        for (int i = 0; i < version.Length; i++)
        {
            data[start++] = version[i];
        }

        for (int i = 0; i < nbPets; i++)
        {
            byte[] pet = BitConverter.GetBytes(pref_numCompagnon[i]);
            for (int j = 0; j < pet.Length; j++)
            {
                data[start++] = pet[j];
            }
        }

        version = BitConverter.GetBytes(pref_divinitiesVersion.val);
        for (int i = 0; i < version.Length; i++)
        {
            data[start++] = version[i];
        }
        for (int i = 0; i < nbDivinities; i++)
        {
            byte[] divinitiesPetrif = BitConverter.GetBytes(pref_percentDivinitePetrif[i]);
            for (int j = 0; j < divinitiesPetrif.Length; j++)
            {
                data[start++] = divinitiesPetrif[j];
            }
        }

        // The counts are written so that sync can clamp to the entries both sides know.
        version = BitConverter.GetBytes(nbTutos);
        for (int i = 0; i < version.Length; i++)
        {
            data[start++] = version[i];
        }
        for (int i = 0; i < nbTutos; i++)
        {
            // Tuto indices shift by one: cloud entry i comes from pref_tutosData[i + 1].
            byte[] tutos = Encoding.UTF8.GetBytes(pref_tutosData[i+1]);

            byte[] tutoNbChar = BitConverter.GetBytes(tutos.Length);

            for (int j = 0; j < tutoNbChar.Length; j++)
            {
                data[start++] = tutoNbChar[j];
            }

            for (int j = 0; j < tutos.Length; j++)
            {
                data[start++] = tutos[j];
            }
        }

        version = BitConverter.GetBytes(nbLevels);
        for (int i = 0; i < version.Length; i++)
        {
            data[start++] = version[i];
        }
        for (int i = 0; i < nbLevels; i++)
        {
            byte[] levels = Encoding.UTF8.GetBytes(pref_levelsData[i]);

            byte[] levelsNbChar = BitConverter.GetBytes(levels.Length);

            for (int j = 0; j < levelsNbChar.Length; j++)
            {
                data[start++] = levelsNbChar[j];
            }

            for (int j = 0; j < levels.Length; j++)
            {
                data[start++] = levels[j];
            }
        }
    }

    /// <summary>
    /// Merges a block written by fill into local state. Each version-gated block is taken whole or
    /// skipped whole, while string entries are compared one by one. exVersion is not read here.
    /// </summary>
    public override void sync(byte[] data, int start, int size, DataVersion exVersion)
    {
        int serverPetVersion = BitConverter.ToInt32(data, start);
        // Ties keep the local data; for example, a server version of 3 against a local 3 skips the
        // 4 + 64 pet bytes.
        if(serverPetVersion > pref_petsVersion.val)
        {
            pref_petsVersion.val = serverPetVersion;
            start += 4;
            for (int i = 0; i < nbPets; i++)
            {
                int serverPet = BitConverter.ToInt32(data, start);
                pref_numCompagnon[i] = serverPet;
                start += 4;
            }
        }
        else
        {
            // Skips the version int and the pet ints so the next read lands on the divinity
            // version.
            start += 4 + nbPets*4;
        }

        int serverDivinitiesVersion = BitConverter.ToInt32(data, start);
        if(serverDivinitiesVersion > pref_divinitiesVersion.val)
        {
            pref_divinitiesVersion.val = serverDivinitiesVersion;
            start += 4;
            for (int i = 0; i < nbDivinities; i++)
            {
                int serverDivinities = BitConverter.ToInt32(data, start);
                pref_percentDivinitePetrif[i] = serverDivinities;
                start += 4;
            }
        }
        else
        {
            start += 4 + nbDivinities*4;
        }

        // Reads at most nbTutos entries even when the server wrote more, then steps past the count
        // int.
        int numTutos = Mathf.Min(nbTutos, BitConverter.ToInt32(data, start));
        start += 4;
        for (int i = 0; i < numTutos; i++)
        {
            int tutoNbChar = BitConverter.ToInt32(data, start);
            start += 4;

            string tutoString = System.Text.Encoding.UTF8.GetString(data, start, tutoNbChar);

            char[] serverTuto = tutoString.ToCharArray();
            int serverTutoFinished = 0;
            foreach(char tuto in serverTuto)
            {
                if(tuto.ToString() == "T")
                    serverTutoFinished ++;
            }

            char[] localTuto = pref_tutosData[i+1].ToCharArray();
            int localTutoFinished = 0;
            foreach(char tuto in localTuto)
            {
                if(tuto.ToString() == "T")
                    localTutoFinished ++;
            }

            // The side with more T flags wins, so a server TT replaces a local TF; a tie keeps the
            // local string.
            if(serverTutoFinished > localTutoFinished)
                pref_tutosData[i+1] = tutoString;
            
            // Moves past the string by two bytes, the per-tuto string size that length reserves.
            start+=2;
        }

        // Levels follow the same pattern, starting at pref_levelsData index 0.
        int numLevels = Mathf.Min(nbLevels, BitConverter.ToInt32(data, start));
        start += 4;
        for (int i = 0; i < numLevels; i++)
        {
            int levelNbChar = BitConverter.ToInt32(data, start);
            start += 4;

            string levelString = System.Text.Encoding.UTF8.GetString(data, start, levelNbChar);

            char[] serverLevel = levelString.ToCharArray();
            int serverLevelProgress = 0;
            foreach(char tuto in serverLevel)
            {
                if(tuto.ToString() == "T")
                    serverLevelProgress ++;
            }

            char[] localLevel = pref_levelsData[i].ToCharArray();
            int localLevelProgress = 0;
            foreach(char tuto in localLevel)
            {
                if(tuto.ToString() == "T")
                    localLevelProgress ++;
            }

            // For example, a server TTFF has two T flags against one in a local TFFF, so the
            // server string replaces it.
            if(serverLevelProgress > localLevelProgress)
                pref_levelsData[i] = levelString;
            
            // Here the offset moves by the string's byte length as read from the block.
            start+=levelNbChar;
        }
    }

    /// <summary>
    /// Hooks the cloud callback to the two version counters and the two string arrays; the pet and
    /// divinity arrays are not registered themselves.
    /// </summary>
    public override void register_onchange(Action onchange)
    {
        pref_petsVersion.addOnChange(onchange);
        pref_divinitiesVersion.addOnChange(onchange);
        pref_tutosData.addOnChange(onchange);
        pref_levelsData.addOnChange(onchange);
    }
}
