/*
 * While enabled with an adsSprite and showPub set, waits 0.5 s, enables the sprite's image and
 * shows ad slot ID through PluginScript. On disable it hides the image, stops a pending show and
 * hides that slot. ID comes from adsSprite.indexPubPluginScript, and useForBG is true only for
 * slot 0.
 */
using UnityEngine;
using System.Collections;

public class PanAdsSprite : MonoBehaviour {
	public AdsSprite adsSprite;
	private UnityEngine.UI.Image img;
	private int ID;
	public bool showPub = true;
	private IEnumerator cour;
	void Start () {
	
	}
	
	void Update () {
	
	}
	
	void OnEnable()
    {
		if(adsSprite == null || !showPub)
			return;
		
        if (img == null)
        {
            img = adsSprite.GetComponent<UnityEngine.UI.Image>();
        }
		
		ID = adsSprite.indexPubPluginScript;
		adsSprite.useForBG = (ID==0);

        // cour blocks starting a second delayed show; delayPub clears it when done.
        if (cour == null)
            StartCoroutine(cour = delayPub());
    }

    IEnumerator delayPub()
    {
        yield return new WaitForSeconds(0.5f);

        if (img != null)
            img.enabled = true;

        PluginScript.Instance.showPub(ID, 0, 0);
        cour = null;
    }
	
	void OnDisable()
    {	
		if(adsSprite == null || !showPub)
			return;
		
        if (img != null)
            img.enabled = false;
		if(PluginScript.Instance!=null){
	        if(cour != null)
	        {
	            StopCoroutine(cour);
	            cour = null;
	        }
	        PluginScript.Instance.hidePub(ID);
		}
		cour = null;
	}
}
