/*
 * Strips advertising from the scene at start. When removePub is set, it hides each ad slot listed
 * by PluginScript and clears the plugin's pub flag. It then pins each banner rect to a full-width
 * top anchor and disables every PanAdsSprite. When removePub is not set, the component only
 * destroys itself.
 */
using UnityEngine;

public class RemovePub:MonoBehaviour
{
    public RectTransform[] banners;
    public PanAdsSprite[] adsSprites;
    bool removePub = false;

    void Start()
    {
        // Destroy(this) removes only this component; the game object and the banners stay
        // untouched.
        if(!removePub)
        {
            Destroy(this);
            return;
        }

        for(int i = 0;i < 10;i++)
            {
                Debug.LogError("IL Y A UN REMOVE PUB !!!!!!!!!!!!!!!!!!!!!");
            }

        for(int i = 0;i < PluginScript.Instance.listAds.Count;i++)
            {
                PluginScript.Instance.hidePub(i);
            }
        PluginScript.Instance.pub = false;

        for (int i = 0; i < banners.Length; i++)
        {
            // The anchors stretch across the full width at the top edge, and the banner sits 10
            // units below that edge.
            banners[i].anchorMax = new Vector3(1f,1f);
            banners[i].anchorMin = new Vector3(0f,1f);
            banners[i].localPosition = new Vector3(banners[i].localPosition.x,-10f,banners[i].localPosition.z);
        }

        for(int i = 0;i < adsSprites.Length;i++)
        {
            adsSprites[i].adsSprite.declancherPub = false;
            adsSprites[i].adsSprite.useForBG = false;
            adsSprites[i].showPub = false;
            adsSprites[i].enabled = false;

            adsSprites[i].adsSprite.gameObject.SetActive(false);
        }
    }

    void Update()
    {

    }
}
