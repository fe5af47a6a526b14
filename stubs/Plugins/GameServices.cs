// Stand-in for AndroidPlugin.GameServices (Google Play Games is not rebuilt): signing in succeeds at once with no account; the pages only log.
namespace AndroidPlugin
{
    public static class GameServices
    {
        internal static bool signedIn;

        public static bool isSignedIn()
        {
            return signedIn;
        }

        public static void signIn()
        {
            signedIn = true;
            StandIns.Log("GameServices.signIn");
            CollectionEventManager.SignInSucceeded();
        }

        public static void signOut()
        {
            signedIn = false;
            StandIns.Log("GameServices.signOut");
        }

        public static void showAchievements()
        {
            StandIns.Log("GameServices.showAchievements: the achievements page would open");
        }

        public static void showLeaderboards()
        {
            StandIns.Log("GameServices.showLeaderboards: the leaderboards page would open");
        }
    }
}
