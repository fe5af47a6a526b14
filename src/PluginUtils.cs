using UnityEngine;

// Appels du jeu vers les services (Google Play Games) et réglage "ne plus demander de noter"
public class PluginUtils : MonoBehaviour
{
    public PlayerPreferenceBool ask4Rate_never = new PlayerPreferenceBool("ask4Rate_never", false);

    public void PlayServicesLogin()
    {
        AndroidPlugin.GameServices.signIn();
    }

    public void PlayServicesLogout()
    {
        AndroidPlugin.GameServices.signOut();
    }

    public void LoadAchievments()
    {
        AndroidPlugin.GameServices.showAchievements();
    }

    public void LoadLeaderboards()
    {
        AndroidPlugin.GameServices.showLeaderboards();
    }
}
