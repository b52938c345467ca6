using System;
using UnityEngine;

/// <summary>
/// Plays the engine's part for a boot object: creates the object that holds it, gives it what the
/// boot scene would (blank textures, plain styles), then runs the frame loop.
/// Usage: host [frames] [Corto|CutsceneViewer|RiddleViewer]
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        int iFrames = args.Length > 0 ? int.Parse(args[0]) : 600;
        string strBoot = args.Length > 1 ? args[1] : "Corto";

        GameObject boot = new GameObject(strBoot);
        switch (strBoot)
        {
            case "Corto":
                Corto corto = boot.AddComponent<Corto>();
                corto.texBlack = new Texture2D(1, 1);
                corto.styleBT = new GUIStyle();
                corto.styleBTDev = new GUIStyle();
                break;
            case "CutsceneViewer":
                CutsceneViewer cutsceneViewer = boot.AddComponent<CutsceneViewer>();
                cutsceneViewer.texBlack = new Texture2D(1, 1);
                cutsceneViewer.tex = new Texture2D(1, 1);
                cutsceneViewer.styleBT = new GUIStyle();
                cutsceneViewer.styleBTDev = new GUIStyle();
                break;
            case "RiddleViewer":
                RiddleViewer riddleViewer = boot.AddComponent<RiddleViewer>();
                riddleViewer.texBlack = new Texture2D(1, 1);
                riddleViewer.styleBT = new GUIStyle();
                break;
            default:
                Console.Error.WriteLine("Unknown boot object " + strBoot);
                return 2;
        }

        int iFrame = 0;
        while (iFrame < iFrames && !Application.isQuitRequested)
        {
            Engine.Frame();
            iFrame++;
        }
        Console.WriteLine("Stopped after " + iFrame + " frames" + (Application.isQuitRequested ? " (quit)." : "."));
        return 0;
    }
}
