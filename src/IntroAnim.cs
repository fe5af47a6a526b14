/*
 * Plays the intro as a series of text steps. OnEnable holds back the home panel animations by
 * pushing their delayIn far ahead, greys the divinity images, and starts step 0. Each Next
 * advances currentState, and delayResartAnim shows that step's text after a pause. Steps 0, 1 and
 * 2 have extra effects: one animation and the home divinities are restored, then the re-petrify
 * animation runs, then the button icon changes. After the last step, Next restores the other
 * delays, marks the intro as played, resets the skybox and shows the launch popups.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using AndroidPlugin;

public class IntroAnim : MonoBehaviour
{
    public TranslatedString[] intro;
    public Text text;
    public AdvancedButton btnNext;
    public Image btnNextImage;
    public Image btnIcn;
    public Sprite[] icns;
    public GameObject holder;
    public GameObject content;

    /// <summary>
    /// Time at which the intro was enabled; restored delays add the time elapsed since then.
    /// </summary>
    float beginTime;

    /// <summary>
    /// -1 means no step is shown yet; Next moves it to 0 first.
    /// </summary>
    public int currentState = -1;
    private List<Image> divList = new List<Image>();

    void Start()
    {
    }

    void Update()
    {
        // Escape acts as Next only when the button is visible, interactable and fully opaque.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (btnNext.gameObject.activeSelf)
            {
                if (btnNext.interactable)
                {
                    if (btnNextImage != null)
                    {
                        if (btnNextImage.color.a == 1f)
                        {
                            SoundEventManager.I.Play(Sounds.Instance.sfx_click);
                            Next();
                        }
                    }
                }
            }
        }
    }

    void OnEnable()
    {
        beginTime = Time.time;
        // Only on the first run: anims[2] to anims[6] of the home Pan are stored, and their
        // original delays are saved in startDelays in the same order.
        if (CompagnonsManager.Instance.anims.Count == 0)
        {
            CompagnonsManager.Instance.anims.Add(CompagnonsManager.Instance.home.home.GetComponent<Pan>().anim[2]);
      
            CompagnonsManager.Instance.anims.Add(CompagnonsManager.Instance.home.home.GetComponent<Pan>().anim[3]);
     
            CompagnonsManager.Instance.anims.Add(CompagnonsManager.Instance.home.home.GetComponent<Pan>().anim[4]);
       
            CompagnonsManager.Instance.anims.Add(CompagnonsManager.Instance.home.home.GetComponent<Pan>().anim[5]);
    
            CompagnonsManager.Instance.anims.Add(CompagnonsManager.Instance.home.home.GetComponent<Pan>().anim[6]);

            foreach (Pan.Anim anim in CompagnonsManager.Instance.anims)
            {
                CompagnonsManager.Instance.startDelays.Add(anim.delayIn);
                anim.delayIn += 9999999999f;
            }
        }

        divList.Clear();
        foreach (GameObject go in CompagnonsManager.Instance.home.divinities)
        {
            // Each image gets its own Material copy, which the final branch of Next destroys.
            go.GetComponent<Image>().material = new Material(CompagnonsManager.Instance.grey);
            divList.Add(go.GetComponent<Image>());
        }

        content.gameObject.SetActive(false);
        btnNext.interactable = false;
        btnNextImage = btnNext.GetComponent<Image>();
        btnIcn.sprite = icns[0];
        btnIcn.rectTransform.offsetMin = new Vector2(17, 15);
        currentState = -1;
        btnNextImage.color = Color.white;
        btnNext.interactable = true;
        text.text = string.Empty;
        Next();
    }

    public void Next()
    {
        if (btnNextImage != null)
        {
            // Ignored while the button is faded.
            if (btnNextImage.color.a < 1f)
            {
                return;
            }
        }
        if (currentState < intro.Length - 1)
        {
            currentState++;
            content.gameObject.SetActive(false);
            btnNext.interactable = false;
            float delay = 1f;
            // The first step waits 2 seconds, and later steps wait 1 second.
            if (currentState == 0)
            {
                delay = 2f;
            }
            StartCoroutine(delayResartAnim(delay));
        }
        else
        {
            content.SetActive(false);
            holder.SetActive(false);
            btnNext.interactable = false;
            foreach (Image im in divList)
            {
                Destroy(im.material);
                im.material = null;
            }

            Prefs.Instance.pref_firstAnimPlayed.val = true;
            CompagnonsManager.Instance.home.setSkyboxState();

            // The loop stops before the last entry, anims[4], which step 0 has already restored.
            // For example, with a start at 10 s, now 40 s and an original delay of 0.5, the delay
            // becomes 30.5.
            for (int i = 0; i < CompagnonsManager.Instance.anims.Count - 1; i++)
            {
                CompagnonsManager.Instance.anims[i].delayIn = Time.time - beginTime + CompagnonsManager.Instance.startDelays[i];
            }

            CompagnonsManager.Instance.home.startShowStackPopup();
        }
    }

    private IEnumerator delayResartAnim(float delay)
    {
        yield return new WaitForSeconds(delay);

        // Step 2 waits until the divinities background has been hidden.
        if (currentState == 2)
        {
            while (CompagnonsManager.Instance.home.divinitiesBg.activeSelf)
            {
                yield return 0;
            }
        }

        text.text = intro[currentState].str;

        content.gameObject.SetActive(true);
        btnNext.interactable = true;
        if (currentState == 0)
        {
            // Placeholders %1s to %4s take the first four divinity names.
            text.text = text.text.Replace("%1s", CompagnonsManager.Instance.diviniteNames[0])
                .Replace("%2s", CompagnonsManager.Instance.diviniteNames[1])
                .Replace("%3s", CompagnonsManager.Instance.diviniteNames[2])
                .Replace("%4s", CompagnonsManager.Instance.diviniteNames[3]);

            CompagnonsManager.Instance.anims[4].delayIn = Time.time - beginTime + CompagnonsManager.Instance.startDelays[4];
            CompagnonsManager.Instance.checkHomeDivinities(true);
        }
        else if (currentState == 1)
        {
            StartCoroutine(CompagnonsManager.Instance.ExecuteRepetrif(true));
        }
        else if (currentState == 2)
        {
            btnIcn.sprite = icns[1];
            btnIcn.rectTransform.offsetMin = new Vector2(15, 15);
        }
    }
}
