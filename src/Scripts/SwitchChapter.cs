using System.Collections;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Chapter carousel. Slot 0 holds the tutorial. Slots 1–3 are reused in rotation as previous,
/// centre and next, and a numChapter of -1 marks an empty slot.
/// </summary>
public class SwitchChapter : MonoBehaviour
{
    public RectTransform[] chapters;
    public LevelDataBase[] packs;
    public RectTransform scrollContent;
    float scrollContentPos;

    public bool switchAnim = false;
    public Text chapter;
    public int currentChapter = 1;
    int lastChapter = 1;
    public Transform left;
    public Transform right;
    public AdvancedButton btn_left;
    public AdvancedButton btn_right;
    bool isFirstShow = true;                    // pour lancer directement au dernier niveau non passé

    [Header("Ecrans")]
    public GameObject levelSelector;
    public CanvasGroup LScanvas;

    [Header("Others Scenes")]
    public GameObject home;
    public Level3D inGame;

    public float timeAnimSwitch = 0.25f;
    public AnimationCurve curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    void Start()
    {
     
    }

    void OnEnable()
    {
        // a chaque fois que la scene est active
        int lastLevelNotPlayed = 1;
        int realLevelID = 0;
        bool find = false;
        // First display only: picks the first chapter holding a level whose save string starts
        // with "F". Levels are numbered 10 per chapter, so chapter 2, index 0 is entry 11. Each
        // chapter scanned without a match adds 1. With no match at all, the result is nbChapters.
        if (isFirstShow)
        {
            for (int i = 1; i < Prefs.nbChapters; i++)
            {
                for (int j = 0; j < packs[i].lvls.Count; j++)
                {
                    if (Prefs.Instance.pref_levelsData[(i - 1)*10 + (j + 1)].Substring(0, 1) == "F")
                    {
                        realLevelID = ((i - 1) * 10 + (j + 1));
                        find = true;
                        break;
                    }
                }
                if (find)
                    break;
                lastLevelNotPlayed++;
            }
            currentChapter = lastChapter = lastLevelNotPlayed;
        }

        // Arrows are valid only inside 1..nbChapters.
        btn_left.interactable = (currentChapter > 1);
        btn_right.interactable = (currentChapter < Prefs.nbChapters);

        if (isFirstShow)
            goToChapter(lastLevelNotPlayed); // on envoi le premier level pas encore complété.
        else
            goToChapter(currentChapter);
        
        isFirstShow = false;
    }

    void goToChapter(int goChapter, bool playAnim = false)
    {
        currentChapter = goChapter;
        inGame.currentChapter = currentChapter;
        // "%1s" in the translation is replaced by the chapter number. Chapter 0 uses the tutorial
        // title instead.
        chapter.text = TextManager.translate["chapter"].Replace("%1s", currentChapter.ToString());
        if (currentChapter == 0)
        {
            chapter.text = TextManager.translate["res_tutorial"];
        }

        // on met les bons chapter.
        int initC = -1;
        int prevC = -1;
        int nextC = -1;

        // init
        if (currentChapter == 1)
        {
            prevC = 0;
            chapters[prevC].gameObject.SetActive(true);
        }

        // chapter 0
        if (currentChapter == 0)
        {
            chapters[0].gameObject.SetActive(true);
            initC = 0;

            // Coming to the tutorial, the slot that still shows the previous chapter becomes
            // "next".
            for (int i = 1; i < 4; i++) // on prend le bon chapter pour next
            {
                if (chapters[i].GetComponent<Chapter>().numChapter == lastChapter)
                {
                    nextC = i;
                }
            }
        }

        // last chapter
        else if (currentChapter == Prefs.nbChapters)
        {
            // The last chapter uses a fixed layout: slot 3 in the centre, slot 2 on the left, and
            // slot 1 emptied with -1 so later loops skip it.
            chapters[0].gameObject.SetActive(false);

            chapters[1].GetComponent<Chapter>().numChapter = -1;
            chapters[1].gameObject.SetActive(false);
            prevC = 2;
            initC = 3;
        }
        else
        {
            if(currentChapter > 1)
                chapters[0].gameObject.SetActive(false); // on masque le chapter 0
            // Without animation, slot 2 is forced to be the centre. With animation, the loop below
            // finds the slot already holding the target number.
            if (!playAnim)
            {
                initC = 2; // chapter centré
                chapters[initC].GetComponent<Chapter>().numChapter = currentChapter; // on le renseigne
            }

            // on decide des autre chapter voisins en fonction du gauche ou droite.
            for (int i = 1; i < 4; i++)
            {
                if (chapters[i].GetComponent<Chapter>().numChapter == currentChapter)
                {
                    initC = i;
                    if (currentChapter > 1) // 2 et plus
                    {
                        if (i - 1 < 1)
                            prevC = 3;
                        else
                            prevC = i - 1;
                    }
                    if (i + 1 > 3)
                    {
                        nextC = 1;
                    }
                    else
                    {
                        nextC = i + 1;
                    }
                }
            }
        }
        // lastC is -1 when moving to a higher chapter and 1 otherwise, including the same chapter.
        // For example, going from 3 to 4 gives -1.
        int lastC = lastChapter - goChapter; // -1 : va a gauche  ou 1 reste a droite
        if (lastC < 0)
            lastC = -1;
        else
            lastC = 1;

        // on change le chapter du centre.
        chapters[initC].GetComponent<Chapter>().numChapter = currentChapter;
        
        // anim du chapter.
        if (playAnim) // si on change oui.
            StartCoroutine(animSwitchChapter(chapters[initC], Vector3.zero, new Vector3(chapters[initC].sizeDelta.x*-lastC,0f,0f)));
        else // sinon on masque ou on les position juste.
            chapters[initC].localPosition = Vector3.zero;

        // on affiche celui à droite qu'il soit caché ou visible pour les chapters qui changent.
        if (nextC > -1)
        {
            chapters[nextC].GetComponent<Chapter>().numChapter = currentChapter + 1;
            // Moving back: the old centre, now "next", slides out to the right. The incoming side
            // stays hidden until the animation coroutine reactivates it.
            if (playAnim && lastC == 1) // on affiche l'elément à droite seulement si le chapter precedent est a genche
            {
                chapters[nextC].gameObject.SetActive(true);
                StartCoroutine(animSwitchChapter(chapters[nextC], new Vector3(chapters[initC].sizeDelta.x, 0f, 0f),Vector3.zero));
            }
            else
            {
                if (lastC == -1)
                    chapters[nextC].gameObject.SetActive(false);
                else
                    chapters[nextC].gameObject.SetActive(true);
                chapters[nextC].localPosition = new Vector3(chapters[initC].sizeDelta.x, 0f, 0f);
            }
        }

        // on affiche celui à gauche qu'il soit caché ou visible pour les chapters qui changent.
        if (prevC > -1)
        {
            chapters[prevC].GetComponent<Chapter>().numChapter = currentChapter - 1;
            // Moving forward: the old centre, now "previous", slides out to the left.
            if (playAnim && lastC == -1) // on affiche l'élément seulement si le chapter precedent est a droite
            {
                chapters[prevC].gameObject.SetActive(true);
                StartCoroutine(animSwitchChapter(chapters[prevC], new Vector3(-chapters[initC].sizeDelta.x, 0f, 0f), Vector3.zero));
            }
            else
            {
                if (lastC == 1)
                    chapters[prevC].gameObject.SetActive(false);
                else
                    chapters[prevC].gameObject.SetActive(true);
                chapters[prevC].localPosition = new Vector3(-chapters[initC].sizeDelta.x, 0f, 0f);
            }
        }

        // on met les étoiles.
        for (int i = 1; i < 4; i++)
        {
            Chapter chap = chapters[i].GetComponent<Chapter>();
            // packs is indexed by chapter number, with packs[0] being the tutorial. Slots at -1
            // are skipped.
            if (chap.numChapter > -1)
            {
                chap.pack = packs[chap.numChapter];
                chap.updateLevelsStates(chap.numChapter);
            }
        }
        
        // on ferme celui en trop quand render normal.
        if (!playAnim)
        {
            int left = currentChapter - 1;
            int center = currentChapter;
            int right = currentChapter + 1;
            bool displayLeft = false;
            bool displayCenter = false;
            bool displayRight = false;

            // chapter 0
            Chapter chap0 = chapters[0].GetComponent<Chapter>();
            chap0.pack = packs[0];
            chap0.updateLevelsStates(0);
            // The tutorial slot is always parked left of the centre.
            chapters[0].localPosition = new Vector3(-chapters[initC].sizeDelta.x, 0f, 0f);

            for (int i = 1; i < 4; i++)
            {
                Chapter chap = chapters[i].GetComponent<Chapter>();
                

                if (chap.numChapter > -1) // on doit l'afficher sinon on retire
                {
                    chap.gameObject.SetActive(true);
                }

                if (chap.gameObject.activeSelf) // sinon on s'en occupe pas
                {
                    if (chap.numChapter == left && !displayLeft) // on teste avant pour ne pas faire d'eureurs (on a besoin du else)
                    {
                        if (chapters[i].localPosition == new Vector3(-chapters[initC].sizeDelta.x, 0f, 0f)) // on a besoin de la bonne pos pour savoir si correspond au bon l
                        {
                            displayLeft = true;
                            continue;
                        }
                    }
                    if ( chap.numChapter == left) // si on arrive pas à afficher celui la a gauche
                    {
                        if ( displayLeft || chapters[i].localPosition != new Vector3(-chapters[initC].sizeDelta.x, 0f, 0f) ) // on teste si celui la n'a pas été trouvé avant et si il est a la bonne place, sinon on supprime
                        {
                            
                            chap.gameObject.SetActive(false);
                        }
                    }

                    if (chap.numChapter == center && !displayCenter) // on teste avant pour ne pas faire d'eureurs (on a besoin du else)
                    {
                        if (chapters[i].localPosition == Vector3.zero) // on a besoin de la bonne pos pour savoir si correspond au bon l
                        {
                            displayCenter = true;
                            continue;
                        }
                    }
                    if (chap.numChapter == center)
                    {
                        if(displayCenter || chapters[i].localPosition != Vector3.zero) // on teste si celui la n'a pas été trouvé avant et si il est a la bonne place, sinon on supprime
                         chap.gameObject.SetActive(false);
                    }

                    if (chap.numChapter == right && !displayRight) // on teste avant pour ne pas faire d'eureurs (on a besoin du else)
                    {
                        if (chapters[i].localPosition == new Vector3(chapters[initC].sizeDelta.x, 0f, 0f)) // on a besoin de la bonne pos pour savoir si correspond au bon l
                        {
                            displayRight = true;
                            continue;
                        }
                    }
                    if (chap.numChapter == right)
                    {
                        if (displayRight || chapters[i].localPosition != new Vector3(chapters[initC].sizeDelta.x, 0f, 0f)) // ecart oblige une verif en plus
                        {
                            chap.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }

        // Updated last, so the direction is always computed against the previous chapter.
        lastChapter = goChapter; 
    }

    /// <summary>
    /// The loop ends on elapsed time, and lerp can fall short of 1, so the final position is set
    /// after the loop. The end also re-shows every filled slot and clears switchAnim, which blocks
    /// clicks and swipes.
    /// </summary>
    IEnumerator animSwitchChapter(RectTransform chap, Vector3 target, Vector3 initPos)
    {
        float startTime = Time.time;

        float lerp = 0;

        Vector3 from = initPos;
        Vector3 to = target;
        while (Time.time - startTime < timeAnimSwitch)
        {
            lerp += 1f / timeAnimSwitch * Time.deltaTime;
            lerp = Mathf.Clamp01(lerp);

            chap.localPosition = from + (to - from) * curve.Evaluate(lerp);

            yield return 0;
        }
        chap.localPosition = to;

        for (int i = 1; i < 4; i++) // on prend le bon chapter pour next
        {
            if (chapters[i].GetComponent<Chapter>().numChapter > -1)
            {
                chapters[i].gameObject.SetActive(true);
            }
        }

        switchAnim = false;
    }

    void Update()
    {
        // Swipe: releasing the mouse beyond ±100 on offsetMax.x changes chapter. A negative offset
        // (dragged left) goes to the next chapter.
        scrollContentPos = scrollContent.offsetMax.x;

        if ((scrollContentPos < -100f || scrollContentPos > 100f) )
        {
            if (!switchAnim && Input.GetMouseButtonUp(0))
            {
                if (scrollContentPos < -100f)
                {
                    click_Right();
                }
                else if (scrollContentPos > 100f)
                {
                    click_Left();
                }
            }
        }
    }
    
    public void click_Left()
    {
        if (currentChapter > 1 && !switchAnim)
        {
            goToChapter(currentChapter - 1, true);
            switchAnim = true;
            btn_right.interactable = true;
        }


        // Checked after the move. For example, going from 2 to 1 makes currentChapter 1, which
        // disables the left arrow.
        if (currentChapter - 1 < 1)
        {
            btn_left.interactable = false;
        }
    }
    public void click_Right()
    {
        if (currentChapter < Prefs.nbChapters && !switchAnim)
        {
            goToChapter(currentChapter + 1, true);
            switchAnim = true;
            btn_left.interactable = true;
        }

        if (currentChapter + 1 > Prefs.nbChapters)
        {
            btn_right.interactable = false;
        }
    }

    public void goInGame()
    {
        // Top view is used only when animations are enabled in the preferences.
        if (Prefs.Instance.pref_useAnimations.val) 
        {
            inGame.isTopView = true;   // si jamais on peu faire une amin la caméra sera en topview pour cette animation sauf si reglage du jeu ou device
        }
        else
        {
            inGame.isTopView = false;
        }
        levelSelector.SetActive(false);
        inGame.createLevel();
    }

    IEnumerator delay_GoInGame(float delay)
    {
        yield return new WaitForSeconds(delay);
        inGame.createLevel();
    }
}
