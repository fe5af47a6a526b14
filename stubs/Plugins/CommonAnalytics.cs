// Stand-in for the CommonAnalytics plugin (analytics are not rebuilt): each call only logs its event.
public static class CommonAnalytics
{
    public enum T
    {
        HomeSettings
    }

    // Le niveau joué : chapitre et niveau
    public class PackLevel
    {
        public int chapter;
        public int level;

        public PackLevel(int chapter, int level)
        {
            this.chapter = chapter;
            this.level = level;
        }

        public override string ToString()
        {
            return chapter.ToString("D3") + "-" + level.ToString("D3");
        }
    }

    static void log(string e, object arg = null)
    {
        StandIns.Log("CommonAnalytics." + e + (arg == null ? "" : " " + arg));
    }

    public static void Track(T t) { log("Track", t); }

    public static void TrackHome() { log("TrackHome"); }
    public static void TrackPlay() { log("TrackPlay"); }
    public static void TrackLevelSelector() { log("TrackLevelSelector"); }
    public static void TrackHomeToQuit() { log("TrackHomeToQuit"); }
    public static void TrackQuitYes() { log("TrackQuitYes"); }
    public static void TrackQuitNo() { log("TrackQuitNo"); }
    public static void TrackGameServices(string from) { log("TrackGameServices", from); }

    public static void ShowAsk4RateHome() { log("ShowAsk4RateHome"); }
    public static void ShowAsk4RateIngame() { log("ShowAsk4RateIngame"); }
    public static void Ask4RateNeverAgain() { log("Ask4RateNeverAgain"); }

    public static void TrackSettingsMusicOn() { log("TrackSettingsMusicOn"); }
    public static void TrackSettingsMusicOff() { log("TrackSettingsMusicOff"); }
    public static void TrackSettingsSoundOn() { log("TrackSettingsSoundOn"); }
    public static void TrackSettingsSoundOff() { log("TrackSettingsSoundOff"); }
    public static void TrackPauseSoundOn() { log("TrackPauseSoundOn"); }
    public static void TrackPauseSoundOff() { log("TrackPauseSoundOff"); }

    public static void TrackNewGame(PackLevel p) { log("TrackNewGame", p); }
    public static void TrackGoodJob(PackLevel p) { log("TrackGoodJob", p); }
    public static void TrackGoodJobRetry(PackLevel p) { log("TrackGoodJobRetry", p); }
    public static void TrackGoodJobNext(PackLevel p) { log("TrackGoodJobNext", p); }
    public static void TrackGoodJobHome(PackLevel p) { log("TrackGoodJobHome", p); }
    public static void TrackPause(PackLevel p) { log("TrackPause", p); }
    public static void TrackPauseResume(PackLevel p) { log("TrackPauseResume", p); }
    public static void TrackPauseRetry(PackLevel p) { log("TrackPauseRetry", p); }
    public static void TrackPauseHome(PackLevel p) { log("TrackPauseHome", p); }
    public static void TrackEndScreen() { log("TrackEndScreen"); }
    public static void TrackEndScreenRate() { log("TrackEndScreenRate"); }
    public static void TrackEndScreenHome() { log("TrackEndScreenHome"); }

    public static void HintOK24h(PackLevel p) { log("HintOK24h", p); }
    public static void HintRequest24(PackLevel p) { log("HintRequest24", p); }

    public static void TrackUnityAds(string place) { log("TrackUnityAds", place); }
    public static void TrackUnityAdsYes(string place) { log("TrackUnityAdsYes", place); }
    public static void TrackUnityAdsNo(string place) { log("TrackUnityAdsNo", place); }
    public static void TrackUnityAdsReward(string place) { log("TrackUnityAdsReward", place); }
    public static void TrackUnityAdsSkipped(string place) { log("TrackUnityAdsSkipped", place); }
    public static void TrackUnityAdsFailed(string place) { log("TrackUnityAdsFailed", place); }
}
