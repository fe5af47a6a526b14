// Stand-in for the rewarded video of Unity Ads (the ad service is not rebuilt): no ad is ever ready unless a test readies one.
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class VideoReward : MonoBehaviour
{
    public static VideoReward Instance;

    // Une vidéo prête, et ce qu'elle répondra (seulement par un test)
    internal static bool ready;
    internal static ShowResult result;

    void Awake()
    {
        Instance = this;
    }

    // Pour les tests : la prochaine vidéo est prête et répondra r
    public static void MakeReady(ShowResult r)
    {
        ready = true;
        result = r;
    }

    public bool IsReady()
    {
        return ready;
    }

    // La vidéo "se joue" tout de suite : une seule par MakeReady
    public void Show(Action<ShowResult> callback)
    {
        ShowResult r = ready ? result : ShowResult.Failed;
        ready = false;
        StandIns.Log("VideoReward.Show " + r);
        if (callback != null)
            callback(r);
    }
}
