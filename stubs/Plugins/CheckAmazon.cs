// Stand-in for the plugin's CheckAmazon (store detection is not rebuilt): this is the Google Play build.
public static class CheckAmazon
{
    public static bool isAmazon()
    {
        return false;
    }
}
