/*
 * Displays one companion slot and lets the player place or inspect that companion. The slot's
 * sprite, name and stored count come from index type * 4 + ID into the CompagnonsManager arrays
 * and the Prefs arrays. Its tint shows the state: white when owned, grey when unlocked but none
 * are left, black when locked. The slot redraws itself when the stored count at its index changes.
 * Outside the chamber, Click puts one companion into a free case and lowers the count. In the
 * chamber, the slot toggles its animator by vertical position and opens the info popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class Compagnon : MonoBehaviour
{
    public Image compagnon;
    public Text number;
    public Text name;

    public int type;
    public int ID;

    public bool fromChamber;
    public Transform up;
    public Transform down;

    private Animator anim;

    private CompagnonsManager CM_;

    /// <summary>
    /// Looked up on first use and cached. A destroyed Unity object tests false, so the instance is
    /// fetched again in that case.
    /// </summary>
    private CompagnonsManager CM
    {
        get
        {
            if (!CM_)
            {
                CM_ = CompagnonsManager.Instance;
            }
            return CM_;
        }
    }

    private void Awake()
    {
        anim = GetComponent<Animator>();

        switchType();
    }

    private void Start()
    {
        // The count event fires for every index, and PetAdded filters it down to this slot's own
        // index.
        Prefs.Instance.pref_numCompagnon.onchange += PetAdded;
    }

    private void PetAdded(int index, int value)
    {
       
        // The shared index packs four IDs per type; for example type 2 and ID 1 give 2 * 4 + 1 =
        // 9.
        if (index == type * 4 + ID)
        {
            switchType();
        }
    }

    void Update()
    {
        if (fromChamber)
        {
            // The animator's "Enabled" flag is true only while the slot's y lies within [down.y,
            // up.y], bounds included.
            if (transform.position.y < down.position.y || transform.position.y > up.position.y)
            {
                anim.SetBool("Enabled", false);
            }
            else
            {
                anim.SetBool("Enabled", true);
            }
        }
    }

    public void switchType()
    {
        compagnon.sprite = CM.compagnons[type * 4 + ID];

        if (!fromChamber)
        {
            name.text = CM.names[type * 4 + ID];
            number.text = Prefs.Instance.pref_numCompagnon[type * 4 + ID].ToString();

            // A locked slot shows black whatever its count. A slot that is unlocked but has a
            // count of 0 gets the grey material and colour.
            if (Prefs.Instance.pref_numCompagnon[type * 4 + ID] == 0 || !Prefs.Instance.pref_compagnonUnlocked[type * 4 + ID])
            {
                if (Prefs.Instance.pref_numCompagnon[type * 4 + ID] == 0 && Prefs.Instance.pref_compagnonUnlocked[type * 4 + ID])
                {
                    compagnon.material = CM.grey;
                    compagnon.color = Color.grey;
                }
                if (!Prefs.Instance.pref_compagnonUnlocked[type * 4 + ID])
                {
                    compagnon.material = null;
                    compagnon.color = Color.black;
                }
            }
            else
            {
                compagnon.material = null;
                compagnon.color = Color.white;
            }
        }
        else
        {
            // In the chamber the count is ignored, and only the unlock flag picks black or white.
            if (!Prefs.Instance.pref_compagnonUnlocked[type * 4 + ID])
            {
                compagnon.material = null;
                compagnon.color = Color.black;
            }
            else
            {
                compagnon.material = null;
                compagnon.color = Color.white;
            }
        }
    }

    // Function Click
    public void Click()
    {
        // Test emplacement libre
        bool spaceFree = false;
        int numCompagnonInCase = 0;

        // A case counts as occupied when its first child is active. Any inactive first child marks
        // free space.
        for (int i = 0; i < CM.cases.Length; i++)
        {
            if (!CM.cases[i].transform.GetChild(0).gameObject.activeSelf)
            {
                spaceFree = true;
            }
            else
            {
                numCompagnonInCase += 1;
            }
        }

        if (!spaceFree)
        {
            return;
        }

        if (Prefs.Instance.pref_numCompagnon[type * 4 + ID] == 0)
        {
            return;
        }

        // The count is taken before this placement, so Release becomes interactable only if at
        // least 9 cases were already occupied.
        if (numCompagnonInCase < 9)
        {
            CM.btnPopupRelease.interactable = false;
        }
        else
        {
            CM.btnPopupRelease.interactable = true;
        }

        CM.useCompagnon(type, ID);

        // pref_petsVersion is bumped on every change to the pet counts.
        Prefs.Instance.pref_numCompagnon[(type*4)+ID] -= 1;
        Prefs.Instance.pref_petsVersion.val++;
		
        number.text = Prefs.Instance.pref_numCompagnon[type * 4 + ID].ToString();

        // Using the last copy greys the slot right away, the same way switchType would.
        if (Prefs.Instance.pref_numCompagnon[type * 4 + ID] == 0)
        {
		    compagnon.material = CM.grey;
            compagnon.color = Color.grey;
        }
    }

    public void ClickOnChamber()
    {
         // Clicks on locked companions in the chamber do nothing.
         if (Prefs.Instance.pref_compagnonUnlocked[type * 4 + ID])
         {
             CM.setCompagnonInfosPopup(type, ID);
             CM.home.goCompagnonInfos();
         }
    }
}
