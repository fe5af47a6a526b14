/*
 * Offers a rewarded video to recover the pet stored in pref_lastPetID, which is -1 when there is
 * none. The offer appears each time this object is enabled and a video is ready, and the pet is
 * shown as a black "???" silhouette. clickYes plays the video. The callback either grants the pet
 * or shows a no-video message, then sets videoWatched so that the next Yes just closes the popup.
 * A finished video unlocks the pet, adds one to its count, clears pref_lastPetID and updates the
 * collection counters.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System;

public class CompagnonMissed : MonoBehaviour
{
    public GameObject popupVideoReward;

    public Image petIcn;
    public GameObject videoIcn;

    public Text popupTitle;
    public Text popupDesc;

    bool videoWatched = false;

    void Start()
    {

    }

    void Update()
    {

    }

    void OnEnable()
    {
        checkNeedVideoReward();
    }

    void checkNeedVideoReward()
    {
        // Reset on every enable so the first Yes tries to play a video instead of closing the
        // popup.
        videoWatched = false;

        if (Prefs.Instance.pref_lastPetID.val > -1 && VideoReward.Instance.IsReady())
        {
            CommonAnalytics.TrackUnityAds("CompanionMissed");
            popupVideoReward.SetActive(true);
            videoIcn.SetActive(true);
            petIcn.sprite = CompagnonsManager.Instance.compagnons[Prefs.Instance.pref_lastPetID.val];
            petIcn.color = Color.black;
            popupTitle.text = "???";
            popupDesc.text = TextManager.translate["video_companionMissed"];
        }
        else
        {
            popupVideoReward.SetActive(false);
        }
    }

    public void clickYes()
    {
        // Once a result or message is showing, Yes acts as a close button.
        if (!videoWatched)
        {
            CommonAnalytics.TrackUnityAdsYes("CompanionMissed");
            if (VideoReward.Instance.IsReady())
            {
                VideoReward.Instance.Show(VideoReward_CallBack);
            }
            else
            {
                popupDesc.text = TextManager.translate["res_UnityAds_novideoavaible"];
                videoWatched = true;
            }
        }
        else
        {
            popupVideoReward.SetActive(false);
        }
    }

    public void clickNo()
    {
        CommonAnalytics.TrackUnityAdsNo("CompanionMissed");
        popupVideoReward.SetActive(false);
    }
    void VideoReward_CallBack(ShowResult result)
    {
        videoIcn.SetActive(false);
        switch (result)
        {
            case ShowResult.Finished:
                {
                    // Rebuilds the collection and rank from the flat ID for the English analytics
                    // name. For example ID 9 gives rank 2 and collection (9 - 1) / 4 + 1 = 3,
                    // which makes "compagnon03-02_name".
                    int petRank = ((Prefs.Instance.pref_lastPetID.val) % 4) + 1;
                    int idcollection = ((Prefs.Instance.pref_lastPetID.val - (petRank - 1)) / 4) + 1;
                    string compagnon_name = TextManager.translate.english("compagnon"+ idcollection.ToString("D2")+ "-"+ petRank.ToString("D2") + "_name");
                    CommonAnalytics.TrackUnityAdsReward("CompanionMissed/" + compagnon_name);
                    popupTitle.text = TextManager.translate["dailyReward_desc"].Replace("%1s", CompagnonsManager.Instance.names[Prefs.Instance.pref_lastPetID.val]);
                    popupDesc.text = CompagnonsManager.Instance.desc[Prefs.Instance.pref_lastPetID.val];
                    petIcn.color = Color.white;

                    // The reward is granted even if the pet was already unlocked, in which case
                    // only its count rises.
                    Prefs.Instance.pref_compagnonUnlocked[Prefs.Instance.pref_lastPetID.val] = true;
                    Prefs.Instance.pref_numCompagnon[Prefs.Instance.pref_lastPetID.val]++;
                    Prefs.Instance.pref_petsVersion.val++;

                    // Clearing the ID to -1 stops the offer from appearing on the next enable.
                    Prefs.Instance.pref_lastPetID.val = -1;

                    Prefs.Instance.pref_petCollected.val++;

                    bool all = true;
                    // Checks every companion index against the unlock flags.
                    for (int i = 0; i < CompagnonsManager.Instance.compagnons.Length; i++)
                    {
                        if (!Prefs.Instance.pref_compagnonUnlocked[i])
                        {
                            all = false;
                        }
                    }

                    if (all)
                    {
                        // The counter rises on each finished reward that leaves all pets unlocked,
                        // not only the first time.
                        Prefs.Instance.pref_allPetsUnlocked.val++;
                    }
                }
                break;

            case ShowResult.Skipped:
                CommonAnalytics.TrackUnityAdsSkipped("CompanionMissed");
                popupDesc.text = TextManager.translate["res_UnityAds_novideoavaible"];
                break;

            case ShowResult.Failed:
                CommonAnalytics.TrackUnityAdsFailed("CompanionMissed");
                popupDesc.text = TextManager.translate["res_UnityAds_novideoavaible"];
                break;
        }

        // Set for every result, including Skipped and Failed, so the next Yes closes the popup.
        videoWatched = true;
    }
}
