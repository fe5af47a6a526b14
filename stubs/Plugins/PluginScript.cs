// Stand-in for the native PluginScript (ad banners, tracking, store; the service is not rebuilt): keeps which banners show; tracked events go to StandIns' log.
using System.Collections.Generic;
using UnityEngine;

public class PluginScript : MonoBehaviour
{
    public static PluginScript Instance;

    public int versionCode;
    public bool pub = true;
    public List<AdsSprite> listAds = new List<AdsSprite>();

    // Bannières affichées (id), pour que les tests regardent
    public List<int> shown = new List<int>();

    void Awake()
    {
        Instance = this;
    }

    public void showPub(int id, int x, int y)
    {
        if (!pub || shown.Contains(id))
            return;
        shown.Add(id);
        StandIns.Log("PluginScript.showPub " + id);
    }

    public void hidePub(int id)
    {
        if (shown.Remove(id))
            StandIns.Log("PluginScript.hidePub " + id);
    }

    public void track(string e)
    {
        StandIns.Log("PluginScript.track " + e);
    }

    public bool isSignedIn()
    {
        return AndroidPlugin.GameServices.isSignedIn();
    }

    public void rate()
    {
        StandIns.Log("PluginScript.rate: the store page would open");
    }
}
