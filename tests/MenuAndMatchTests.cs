/*
 * Drives the menu scene and the arena through the Match helpers, which reset the engine, seed the
 * random generator, replay a timed input script and return every printed line. The assertions then
 * pick lines out of that log by substring and parse the names and quoted texts within them.
 * Several tests continue after a Play call by stepping further frames, pressing pads or editing
 * GameManager fields, so they rely on the scene state left behind by that call.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The menu, the ready panel, the countdown, the match timer and the result panel.</summary>
public class MenuAndMatchTests
{
    [Fact]
    public void MenuSelectionWrapsMovesOneStepAStickPushAndLoadsTheLevel()
    {
        // From Meadow, DPadUp wraps to Glacier. The stick is held for 0.4 s but must move only one
        // step, to Meadow. DPadDown then reaches Canyon, and A loads that level.
        string[] log = Match.Play(0, "0.1 0 DPadUp 1", "0.2 0 DPadUp 0", "0.5 0 LeftStickY -1", "0.9 0 LeftStickY 0",
            "1.2 0 DPadDown 1", "1.3 0 DPadDown 0", "1.6 0 A 1", "1.7 0 A 0", "1.8 0 A 0");
        // The level name is the text between the first underscore and the next space, so a line
        // like "..._Canyon ..." yields "Canyon".
        Assert.Equal(new[] { "Meadow", "Glacier", "Meadow", "Canyon" }, log.Where(l => l.Contains("animator Selected")).Select(l => l.Split('_')[1].Split(' ')[0]));
        // There is one Deselected line for each of the three moves.
        Assert.Equal(3, log.Count(l => l.Contains("animator Deselected")));
        Assert.EndsWith("LevelName text \"Canyon\"", log.Last(l => l.Contains("LevelName")));
        Assert.Contains(log, l => l.EndsWith("show Environment_Canyon"));
        Assert.Contains(log, l => l.EndsWith("load scene 2"));

        // Pressing X and then A must end the run with a quit line.
        Assert.Contains("quit", Match.Play(0, "0.1 0 X 1", "0.2 0 X 0", "1 0 A 0").Last());
    }

    [Fact]
    public void EachPadCountsOnceAndTheCountdownFollows()
    {
        // Pad 0 presses A twice, but each pad may click only once, so four pads give four clicks.
        string[] log = Match.Play(1, "0.1 0 A 1", "0.2 0 A 0", "0.3 0 A 1", "0.4 1 A 1", "0.5 2 A 1", "0.6 3 A 1", "1.55 0 A 0");
        Assert.Equal(4, log.Count(l => l.Contains("sound click")));
        Assert.Single(log, l => l.Contains("A0 animator ok"));
        // At 1.55 s the countdown has not appeared yet. The next 0.1 s of frames must hide the
        // ready panel and show it.
        Assert.DoesNotContain(log, l => l.Contains("show CountdownPanel"));
        log = Match.Frames(0.1f);
        Assert.Contains(log, l => l.EndsWith("hide ReadyPanel"));
        Assert.Contains(log, l => l.EndsWith("show CountdownPanel"));

        Match.Play(1, "0.1 0 A 1", "0.2 0 A 0");
        // Once the arena is left for the menu, a pad 1 press must no longer produce a click or an
        // exception.
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        Match.Frames(0.1f);
        Assert.DoesNotContain(Match.Press(1, "A"), l => l.Contains("click") || l.Contains("exception"));
    }

    [Fact]
    public void TheCountdownStartsTheMatch()
    {
        string[] log = Match.Started();
        string[] texts = log.Where(l => l.Contains("CountdownPanel/Text")).Select(l => l.Split('"')[1]).ToArray();
        Assert.Equal(new[] { "3", "2", "1", "GO!" }, texts);
        int go = System.Array.FindIndex(log, l => l.Contains("GO!"));
        // Each of these checks looks only at lines after "GO!", so it fails if the change comes
        // during the countdown.
        Assert.Contains(log.Skip(go), l => l.EndsWith("music volume 0.15"));
        Assert.Equal(2, log.Skip(go).Count(l => l.Contains("spawn Chest_")));
        Assert.Contains(log.Skip(go), l => l.EndsWith("show HUD"));
        Assert.Contains(log.Skip(go), l => l.EndsWith("HUD/BlueScore text \"0\""));
        Assert.Contains(log.Skip(go), l => l.EndsWith("HUD/RedScore text \"0\""));
        Assert.All(Object.FindObjectsOfType<PlayerBehaviour>(), p => Assert.False(p.lockAllInputs));
    }

    [Fact]
    public void TheTimerEndsTheMatchAndNamesTheWinner()
    {
        Match.Play(1, "0.1 0 A 1", "0.1 1 A 1", "0.1 2 A 1", "0.1 3 A 1", "1 0 A 0");
        // The duration is set before the countdown ends, so the timer starts from 2.5 s and shows
        // "00:02", then "00:01", then "00:00".
        GameManager.Instance.gameDuration = 2.5f;
        string[] log = Match.Frames(6);
        Assert.Equal(new[] { "00:02", "00:01", "00:00" }, log.Where(l => l.Contains("Timer text")).Select(l => l.Split('"')[1]));
        int end = System.Array.FindIndex(log, l => l.Contains("sound finish"));
        Assert.True(end > 0);
        Assert.Contains(log.Skip(end), l => l.EndsWith("hide HUD"));
        // Both scores are zero here, and the expected winner is red.
        Assert.Contains(log.Skip(end), l => l.EndsWith("WinnerText text \"RED TEAM WINS!\""));
        Assert.All(Object.FindObjectsOfType<PlayerBehaviour>(), p => Assert.True(p.lockAllInputs && p.input == Vector3.zero));

        Match.Play(1, "0.1 0 A 1", "0.1 1 A 1", "0.1 2 A 1", "0.1 3 A 1", "1 0 A 0");
        GameManager.Instance.gameDuration = 2.5f;
        Match.Frames(4);
        // Blue scores before the timer runs out, so the result should name blue.
        GameManager.Instance.blueScore = 1;
        Assert.Contains(Match.Frames(2), l => l.EndsWith("WinnerText text \"BLUE TEAM WINS!\""));
    }

    [Fact]
    public void ScoreShortcutsWorkOnlyDuringTheMatch()
    {
        // The key presses at 1 s and 1.1 s fall before the match starts and must not count. The
        // three presses after 5 s each add 1,000: A to blue, B twice to red.
        string[] log = Match.Started("1 key A", "1.1 key B", "5 key A", "5.1 key B", "5.2 key B");
        Assert.Equal(1000, GameManager.Instance.blueScore);
        Assert.Equal(2000, GameManager.Instance.redScore);
        Assert.Equal(3, log.Count(l => l.EndsWith("ScoreText(Clone)/Text text \"+1,000\"")));
        Assert.Contains(log, l => l.EndsWith("HUD/RedScore text \"2,000\""));
    }

    [Fact]
    public void TheWinnerLabelShowsItsLocalizedText()
    {
        Match.Play(1, "0.1 0 A 0");
        GameManager.Instance.resultPanel.SetActive(true);
        ResultScreen result = GameManager.Instance.resultPanel.GetComponent<ResultScreen>();
        // Passing 0 must give the blue team's text in bold italic.
        result.Init(0);
        Text label = result.winnerText.GetComponent<Text>();
        Assert.Equal("BLUE TEAM WINS!", label.text);
        Assert.Equal(FontStyle.BoldAndItalic, label.fontStyle);
    }
}
