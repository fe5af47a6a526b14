/*
 * Loads Resources/texts.txt once, the first time translate is read, into a dictionary mapping key
 * to text. The indexer and english both look texts up there.
 */
using System.Collections.Generic;
using UnityEngine;

// Les textes du jeu, en anglais seulement : Resources/texts.txt, une ligne "clé=texte" chacune.
public class TextManager
{
    static TextManager translate__;
    public static TextManager translate
    {
        get
        {
            if (translate__ == null)
                translate__ = new TextManager();
            return translate__;
        }
    }

    Dictionary<string, string> texts = new Dictionary<string, string>();

    TextManager()
    {
        TextAsset asset = Resources.Load<TextAsset>("texts");
        foreach (string line in asset.text.Split('\n'))
        {
            int eq = line.IndexOf('=');
            // eq > 0 skips lines with no "=" and lines starting with "=". The key is trimmed, but
            // the text keeps any spaces after "=". A repeated key keeps the last line's text.
            if (eq > 0)
                texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).TrimEnd('\r');
        }
    }

    public string this[string key]
    {
        // A key not in the file throws KeyNotFoundException.
        get { return texts[key]; }
    }

    // La seule langue est l'anglais
    public string english(string key)
    {
        return this[key];
    }
}
