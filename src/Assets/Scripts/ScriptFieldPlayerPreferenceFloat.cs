using System;
using UnityEngine;

// Désigne un champ PlayerPreferenceFloat d'un script (ex. Prefs, "pref_volumeSFX") ; f est cet objet même, lu par réflexion.
[Serializable]
public class ScriptFieldPlayerPreferenceFloat
{
    public MonoBehaviour script;
    public string field;

    public PlayerPreferenceFloat f
    {
        get
        {
            if (script == null)
                return null;
            return (PlayerPreferenceFloat)script.GetType().GetField(this.field).GetValue(script);
        }
    }
}
