// Stand-in for the native plugin's CollectionEventManager (Google Play Games is not rebuilt): the sign-in events.
using System;

public static class CollectionEventManager
{
    public static event Action eventGameServices_onSignInSucceeded;
    public static event Action eventGameServices_onSignInFailed;
    public static event Action eventGameServices_onSignInCanceled;

    internal static void SignInSucceeded()
    {
        if (eventGameServices_onSignInSucceeded != null)
            eventGameServices_onSignInSucceeded();
    }

    internal static void Reset()
    {
        eventGameServices_onSignInSucceeded = null;
        eventGameServices_onSignInFailed = null;
        eventGameServices_onSignInCanceled = null;
    }
}
