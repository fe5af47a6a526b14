/*
 * Shows localized tutorial panels chosen by ID, and for ID 1 at step 2 an animated hand that
 * slides from each monster's cell toward the cell on its right while fading out. step counts every
 * showTuto call and is never reset here, so which content appears depends on call order. Start
 * finds the UI and Level3D objects by name. A mouse press hides whatever is showing unless the
 * pause panel is active.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{
    public GameObject tuto;
    public Text tutoTitle;
    public Text tutoContent;

    public RectTransform tutoHand;
    public Transform tutoHandSR;

    public int step;

    RefAudioClip sfxBack;

    Level3D lvl;


    public void showTuto(int ID)
    {
        step++;

        // Keys are built by concatenation: ID 1 gives tuto01_title, and content keys tuto01-1 and
        // tuto01-3 for steps 1 and 3.
        tutoTitle.text = TextManager.translate["tuto0" + ID + "_title"];
        
        if (ID > 0 && ID <= 6)
        {
            // IDs above 1 show content only when this is the first showTuto call on this instance.
            if ((ID == 1 && step > 0 && step <= 3) || (ID > 1 && step == 1)) // <- bizarre quand même
            {
                if (ID == 1)
                {
                    if (step != 2) // si oui on le fait pas, ce bout de code sans le if est appelé 2 fois
                    {
                        tutoContent.text = TextManager.translate["tuto0" + ID + "-" + step];
                    }

                    if (step == 2) // show hand
                    {
                        foreach (var monsterLst in lvl.monsters)
                        {
                            foreach (Monster monster in monsterLst)
                            {
                                // on recup les position des monstre et du bat

                                Vector3 from = lvl.roots[monster.x, monster.y].transform.position + new Vector3(0f, 1.5f, 0f);
                                // Each monster starts its own hand coroutine, but all of them read
                                // the shared fromTarget and toTarget, so after this loop they
                                // follow the last monster's positions. x+1 must stay within roots.
                                Vector3 to = lvl.roots[monster.x+1, monster.y].transform.position + new Vector3(0f, 1.5f, 0f);
                                lvl.highlights[monster.color].SetActive(false);
                                showHand(from, to);
                            }
                        }
                    }
                }
                else
                {
                    tutoContent.text = TextManager.translate["tuto0" + ID];
                }
                // At step 2 only the hand is shown.
                if (step != 2) // on s'en fout si on affiche le hand, puisque le tuto ne s'affiche pas dans ce cas
                    tuto.SetActive(true);
            }
        }
    }

    public void hideTuto()
    {
        SoundEventManager.I.PlayMulti(sfxBack,0f);
        // Hiding the hand is also what stops handAnim from restarting.
        tutoHandSR.gameObject.SetActive(false);
        tuto.SetActive(false);
    }

    void Start()
    {
        sfxBack = GameObject.Find("UI").GetComponent<UI>().sfxBack;

        lvl = GameObject.Find("Level3D").GetComponent<Level3D>();
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if(tuto.activeSelf || tutoHandSR.gameObject.activeSelf)
            if(!lvl.pause.activeSelf)
                hideTuto();
        }
    }

    float timeAnim = 1.5f;
    AnimationCurve curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    Vector3 fromTarget;
    Vector3 toTarget;

    public void showHand(Vector3 from,Vector3 to)
    {
        fromTarget = from;
        toTarget = to;

        tutoHandSR.gameObject.SetActive(true);

        StartCoroutine(handAnim());
    }

    IEnumerator handAnim()
    {
        Color fromC = Color.white;
        Color toC = new Color(1f,1f,1f,0f);

        tutoHandSR.position = fromTarget;
        tutoHandSR.GetComponentInChildren<SpriteRenderer>().color = fromC;

        float startTime = Time.time;

        float lerp = 0;

        while (Time.time - startTime < timeAnim)
        {
            lerp += 1f / timeAnim * Time.deltaTime;
            lerp = Mathf.Clamp01(lerp);

            tutoHandSR.position = (fromTarget + (toTarget - fromTarget) * curve.Evaluate(lerp));
            tutoHandSR.GetComponentInChildren<SpriteRenderer>().color = (fromC + (toC - fromC) * curve.Evaluate(lerp));

            yield return 0;
        }

        // Restarts while the hand is active, so the slide repeats until hideTuto.
        if (tutoHandSR.gameObject.activeSelf)
            StartCoroutine(handAnim());
    }
}
