using System.Linq;
using Xunit;

public class ReadyTests
{
    [Fact]
    public void EachPadCountsOnceAndTheCountdownFollows()
    {
        string[] log = Match.Play(1, "0.1 0 A 1", "0.2 0 A 0", "0.3 0 A 1", "0.4 1 A 1", "0.5 2 A 1", "0.6 3 A 1", "1.55 0 A 0");
        Assert.Equal(4, log.Count(l => l.Contains("sound click")));
        Assert.Single(log, l => l.Contains("A0 animator ok"));
        Assert.DoesNotContain(log, l => l.Contains("show CountdownPanel"));
        Match.Frames(0.1f);
        Assert.Contains(UnityEngine.Engine.log, l => l.Contains("hide ReadyPanel"));
        Assert.Contains(UnityEngine.Engine.log, l => l.Contains("show CountdownPanel"));
    }
}
