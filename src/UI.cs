using UnityEngine;

// Objet "UI" de la scène : son de retour et état des animations des panneaux
public class UI : MonoBehaviour
{
    public RefAudioClip sfxBack;

    // vrai tant qu'une anim d'un Pan déplace sa cible (pas pendant son attente)
    public bool inAnim
    {
        get
        {
            foreach (Pan pan in FindObjectsOfType<Pan>())
            {
                if (pan.inAnim)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
