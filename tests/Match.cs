// Helpers: runs of the example's scenes from a fresh engine with a fixed seed, and the pads between frames.
using System.Linq;
using Rewired;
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

    /// <summary>The arena with the four pads readied and the countdown waited out: the match runs from about 4.2 s.</summary>
    public static string[] Started(params string[] more) =>
        Play(1, new[] { "0.1 0 A 1", "0.1 1 A 1", "0.1 2 A 1", "0.1 3 A 1", "0.2 0 A 0", "0.2 1 A 0", "0.2 2 A 0", "0.2 3 A 0", "4.3 0 A 0" }.Concat(more).ToArray());

    public static string[] Frames(float seconds)
    {
        int mark = Engine.log.Count;
        for (float t = 0; t < seconds; t += 1f / 60) Engine.Step();
        return Engine.log.Skip(mark).ToArray();
    }

    /// <summary>Presses and releases an action of a pad, a tenth of a second each.</summary>
    public static string[] Press(int pad, string action)
    {
        Player player = ReInput.players.GetPlayer(pad);
        player.SetAction(action, 1);
        string[] log = Frames(0.1f);
        player.SetAction(action, 0);
        return log.Concat(Frames(0.1f)).ToArray();
    }

    public static PlayerBehaviour Character(string name) => Object.FindObjectsOfType<PlayerBehaviour>().Single(p => p.name == name);

    public static T One<T>() where T : Object => Object.FindObjectsOfType<T>().Single();
}
