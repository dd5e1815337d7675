// The start: plays Unity's part on the console. It loads the menu, steps 60 frames a second and feeds the
// pads and keys from an input script ("<seconds> <player> <action> <value>" or "<seconds> key <KeyCode>").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rewired;
using SYBEZO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        UnityEngine.Random.InitState(args.Length > 1 ? int.Parse(args[1]) : Environment.TickCount);
        Play(File.ReadAllLines(args[0]));
    }

    /// <summary>Runs from the given scene until the game quits or the script's last line has passed; prints the
    /// camera rig's place, and the time scale while the game is slowed, once a second.</summary>
    public static void Play(IEnumerable<string> script, int scene = 0)
    {
        var events = script.Select(line => line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries))
            .Where(e => e.Length > 0).OrderBy(e => float.Parse(e[0])).ToList();
        SceneManager.sceneBuilder = Scenes.Build;
        SceneManager.LoadScene(scene);
        for (int next = 0, frame = 1; !Engine.quit && next < events.Count; frame++)
        {
            for (; next < events.Count && float.Parse(events[next][0]) <= Time.unscaledTime + 0.001f; next++)
            {
                string[] e = events[next];
                if (e[1] == "key") Input.Press(Enum.Parse<KeyCode>(e[2]));
                else ReInput.players.GetPlayer(int.Parse(e[1])).SetAction(e[2], float.Parse(e[3]));
            }
            Engine.Step();
            if (frame % 60 != 0) continue;
            foreach (GameCamera rig in UnityEngine.Object.FindObjectsOfType<GameCamera>()) Engine.Print("camera rig at " + rig.transform.position);
            if (Time.timeScale < 1) Engine.Print($"time scale {Time.timeScale:0.00}");
        }
    }
}
