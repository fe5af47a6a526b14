// The start: loads the game scene on the engine stand-in, runs it, prints what the screen shows, and clicks the buttons named on the command line.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        // The game's Debug.Log lines stay out of the way; the services' actions are told
        TextWriter output = Console.Out;
        Console.SetOut(TextWriter.Null);
        // PlayerPrefs beside the example: a second start is a second launch
        Host.PlayerPrefsFile = Path.Combine(ExampleFolder(), "PlayerPrefs.txt");
        GameScene.Load();
        Settle();
        Print(output);
        foreach (string name in args)
        {
            if (Host.QuitRequested)
                break;
            GameObject button = GameScene.Clickable().Find(b => b.name == name);
            output.WriteLine();
            if (button == null)
            {
                output.WriteLine("> " + name + ": no such button to click");
                continue;
            }
            output.WriteLine("> " + name);
            // a tap: the finger down for a frame, then up on the button
            Host.MouseDown(button.transform.position);
            Host.Frame();
            Host.MouseUp(button.transform.position);
            Host.Click(button);
            Settle();
            Print(output);
        }
        if (Host.QuitRequested)
            output.WriteLine("The game quit.");
    }

    static int told;

    // What the services did (ads, sign-in, store; not the analytics), then the screen
    static void Print(TextWriter output)
    {
        for (; told < StandIns.logged.Count; told++)
        {
            string line = StandIns.logged[told];
            if (!line.StartsWith("CommonAnalytics.") && !line.StartsWith("PluginScript.track"))
                output.WriteLine("(" + line + ")");
        }
        output.WriteLine(GameScene.Describe());
    }

    // A second of frames, then more while the screen still changes or something is on its way (at most 20 s)
    static void Settle()
    {
        Host.Run(1f);
        string last = GameScene.Describe();
        float still = 0f;
        for (float t = 0f; t < 20f && !Host.QuitRequested && (still < 1.5f || Busy()); t += 0.5f)
        {
            Host.Run(0.5f);
            string now = GameScene.Describe();
            still = now == last ? still + 0.5f : 0f;
            last = now;
        }
    }

    // Nothing to click yet, a panel sliding, monsters moving, the divinity banner up, or a divinity being released at the altar
    static bool Busy()
    {
        Level3D l = GameScene.Level3D;
        CompagnonsManager cm = GameScene.Compagnons;
        return GameScene.Clickable().Count == 0 || GameScene.UI.inAnim || l.isMoving || l.onTarget.activeInHierarchy
            || (cm.lockAll.activeInHierarchy && !(cm.btnAutelContinue.IsActive() && cm.btnAutelContinue.interactable));
    }

    // The folder holding Example.csproj, above the build output
    static string ExampleFolder()
    {
        for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "Example.csproj")))
                return d.FullName;
        return Directory.GetCurrentDirectory();
    }
}
