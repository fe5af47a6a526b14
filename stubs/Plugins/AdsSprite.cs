// Stand-in for the ad plugin's AdsSprite (the place of a banner; the ad service is not rebuilt): settings only.
using UnityEngine;

public class AdsSprite : MonoBehaviour
{
    public int indexPubPluginScript;
    public bool useForBG;
    public bool declancherPub;
}
