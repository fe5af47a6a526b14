// Stand-in helper for the game's services (ads, sign-in, analytics, cloud are not rebuilt): their shared log and their reset.
using System.Collections.Generic;
using UnityEngine;

public static class StandIns
{
    // Tout ce que les services auraient fait, dans l'ordre (aussi écrit par Debug.Log)
    public static List<string> logged = new List<string>();

    public static void Log(string line)
    {
        logged.Add(line);
        Debug.Log(line);
    }

    // Appelé par Host.Reset : oublie l'état statique des services
    public static void Reset()
    {
        logged.Clear();
        PluginScript.Instance = null;
        VideoReward.Instance = null;
        VideoReward.ready = false;
        AndroidPlugin.GameServices.signedIn = false;
        CollectionEventManager.Reset();
    }
}
