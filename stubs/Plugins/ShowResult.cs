// Stand-in for UnityEngine.Advertisements.ShowResult (Unity Ads is not rebuilt): how a video ended.
namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }
}
