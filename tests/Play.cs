// Test helper: a fresh world with the example's scene loaded, and a user's clicks on it.
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    // A new world (no PlayerPrefs) and the game's scene, run for a few seconds
    public static void Start(float seconds = 3f)
    {
        // Reset comes first, so prefs set after it and before Load are the ones the scene reads.
        Host.Reset();
        GameScene.Load();
        Host.Run(seconds);
    }

    // A user's click on the button of that name, then some frames
    public static void Click(string name, float seconds = 1f)
    {
        GameObject button = GameScene.Button(name);
        // Host.Click returns false for a button that can't be clicked now.
        Assert.True(button != null && Host.Click(button), "no button to click: " + name);
        Host.Run(seconds);
    }
}
