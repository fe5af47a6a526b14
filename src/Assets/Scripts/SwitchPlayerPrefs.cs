using UnityEngine;
using UnityEngine.UI;

// Un interrupteur lié à un champ PlayerPreferenceBool d'un script (ex. Prefs, "pref_useAnimations") :
// son texte montre l'état gardé, un clic sur son bouton l'inverse.
public class SwitchPlayerPrefs:MonoBehaviour
{
    public MonoBehaviour script;
    public string field;
    public Text label;
    public string textOn;
    public string textOff;

    PlayerPreferenceBool preference
    {
        get { return (PlayerPreferenceBool)script.GetType().GetField(this.field).GetValue(script); }
    }

    void OnEnable()
    {
        showState();
    }

    public void switchChanged()
    {
        preference.val = !preference.val;
        showState();
    }

    void showState()
    {
        label.text = preference.val ? textOn : textOff;
    }
}
