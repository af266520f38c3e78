// The start: plays the Unity player's part on Android. Loads scene Main and runs frames until the
// game asks to quit (Application.Quit) or the time limit passes; the game's log prints as it goes.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    static int Main(string[] args)
    {
        float limit = args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 60f;
        string scene = "Main";
        Host.LoadScene(scene);
        Console.WriteLine("[host] scene " + scene + " loaded");
        Host.RunUntil(() =>
        {
            string now = SceneManager.GetActiveScene().name;
            if (now != scene) { scene = now; Console.WriteLine("[host] scene " + scene + " loaded"); }
            return Host.QuitRequested;
        }, limit);
        Console.WriteLine(Host.QuitRequested
            ? "[host] Application.Quit() requested after " + Host.FrameCount + " frames"
            : "[host] time limit of " + limit + " s reached");
        return 0;
    }
}
