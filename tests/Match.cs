// Helpers: a run of the example's scenes from a fresh engine, with a fixed seed.
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Match
{
    /// <summary>Plays the input script from the given scene (1: the arena) and returns what was printed.</summary>
    public static string[] Play(int scene, params string[] script)
    {
        Engine.Reset();
        Engine.echo = false;
        UnityEngine.Random.InitState(1);
        Program.Play(script, scene);
        return Engine.log.ToArray();
    }

    /// <summary>Readies the four pads and waits out the countdown: the match runs from about 5 s.</summary>
    public static readonly string[] Started = { "0.1 0 A 1", "0.1 1 A 1", "0.1 2 A 1", "0.1 3 A 1", "5.2 0 A 0" };

    public static void Frames(float seconds)
    {
        for (float t = 0; t < seconds; t += 1f / 60) Engine.Step();
    }

    public static int Index(string[] log, string text) => System.Array.FindIndex(log, l => l.Contains(text));
}
