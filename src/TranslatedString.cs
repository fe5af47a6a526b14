using System;

// Un texte désigné par sa clé (réglée dans la scène) ; str est sa traduction.
[Serializable]
public class TranslatedString
{
    public string key;

    public string str
    {
        get { return TextManager.translate[key]; }
    }
}
