/*
 * Drives whole matches through the Match helpers and Rewired's players, then checks behaviour
 * mostly through the lines written to the log. It covers movement, chest sequences shown as
 * vibrations on the teammate's pad, scoring, the driver swap, chest and power-up spawning with
 * their timings, and the power-up effects. WalkIntoAChest and Answer are shared steps: the first
 * puts a character on a chest and waits for its prompt, and the second answers the whole sequence
 * right or wrong. Pads 0 and 1 belong to Blue's team and pads 2 and 3 to Red's, as the driver
 * swaps and the power-up collectors show.
 */
using System.Linq;
using Rewired;
using UnityEngine;
using Xunit;

/// <summary>Moving, opening chests by their sequences, chest spawning and power-ups.</summary>
public class ChestTests
{
    /// <summary>
    /// Teleports the player onto the first chest found and allows 0.6 s for that chest's PressA
    /// prompt to appear in the log; otherwise the test fails.
    /// </summary>
    static Chest WalkIntoAChest(PlayerBehaviour player)
    {
        Chest chest = Object.FindObjectsOfType<Chest>().First();
        player.transform.position = chest.transform.position;
        Assert.Contains(Match.Frames(0.6f), l => l.EndsWith(chest.name + "/PressA"));
        return chest;
    }

    /// <summary>
    /// Presses LT when a step's vibration equals right and RT otherwise, so right = true answers
    /// every step correctly, since a true step buzzes the left motor; for example, [true, false]
    /// with right = true presses LT, then RT.
    /// </summary>
    static string[] Answer(Chest chest, int pad, bool right) =>
        chest.sequence.vibrations.SelectMany(v => Match.Press(pad, v == right ? "LT" : "RT")).ToArray();

    [Fact]
    public void TheDrivingPadMovesItsCharacterOnlyDuringTheMatch()
    {
        Match.Play(1, "0.1 0 A 1", "0.1 1 A 1", "0.1 2 A 1", "0.1 3 A 1", "1 0 LeftStickX 1", "4 0 A 0");
        PlayerBehaviour blue = Match.Character("Blue");
        Assert.Equal(new Vector3(-4, 0, 0), blue.transform.position);
        string[] log = Match.Frames(1.5f);
        // After 1.5 s of full stick on x, Blue moves at 6.5 units a second with yaw 90 (+x), plays
        // steps and sets smoke emission to 30, while Red stays at its start.
        Assert.Equal(6.5f, blue.GetComponent<CharacterController>().velocity.magnitude, 3);
        Assert.Equal(90, blue.transform.eulerAngles.y, 3);
        Assert.Contains(log, l => l.Contains("sound step"));
        Assert.Contains(log, l => l.EndsWith("Blue/Smoke emission 30"));
        Assert.Equal(new Vector3(4, 0, 0), Match.Character("Red").transform.position);
        ReInput.players.GetPlayer(0).SetAction("LeftStickX", 0);
        ReInput.players.GetPlayer(0).SetAction("LeftStickY", -1);
        // Stick y at -1 with x back at 0 turns Blue to yaw 180.
        Match.Frames(0.5f);
        Assert.Equal(180, blue.transform.eulerAngles.y, 3);
    }

    [Fact]
    public void TheSequencePlaysOnTheTeammatesPadAndAWrongTriggerOrBEndsTheTry()
    {
        Match.Started();
        PlayerBehaviour blue = Match.Character("Blue");
        Chest chest = WalkIntoAChest(blue);
        // A on the chest starts the try: pad 1, Blue's teammate, gets one vibration per step, a
        // true step as left 0.5 and a false step as right 0.5.
        string[] log = Match.Press(0, "A").Concat(Match.Frames(3)).ToArray();
        Assert.Contains(log, l => l.EndsWith("sound startchest volume 0.5"));
        Assert.Contains(log, l => l.EndsWith(chest.name + "/Pulse particles play"));
        Assert.Equal(chest.sequence.vibrations.Select(v => v ? "left 0.5 right 0" : "left 0 right 0.5"),
            log.Where(l => l.Contains("pad 1 vibrates")).Select(l => l.Split("vibrates ")[1].Split(" for")[0]));

        // During the try the stick no longer moves Blue.
        Vector3 at = blue.transform.position;
        ReInput.players.GetPlayer(0).SetAction("LeftStickX", 1);
        Match.Frames(0.3f);
        ReInput.players.GetPlayer(0).SetAction("LeftStickX", 0);
        Assert.Equal(at, blue.transform.position);
        // The trigger opposite to the first step is wrong: the try ends with the wrong sound and
        // the Error animation, and 0.1 s later the prompt is back with Blue still on the chest, so
        // A can start again.
        log = Match.Press(0, chest.sequence.vibrations[0] ? "RT" : "LT");
        Assert.Contains(log, l => l.EndsWith("sound wrong volume 0.5"));
        Assert.Contains(log, l => l.EndsWith("animator Error"));
        Match.Frames(0.1f);
        Assert.True(chest.pressA.activeSelf && blue.currentChest == chest);

        Assert.Contains(Match.Press(0, "A"), l => l.Contains("startchest"));
        // B abandons the new try, so even a fully correct answer afterwards rings no bell.
        Match.Press(0, "B");
        Assert.DoesNotContain(Answer(chest, 0, true), l => l.Contains("bell"));
    }

    [Fact]
    public void AnOpenedChestScoresSwapsTheDriverAndIsRemoved()
    {
        Match.Started();
        PlayerBehaviour blue = Match.Character("Blue");
        Chest chest = WalkIntoAChest(blue);
        Match.Press(0, "A");
        string[] log = Answer(chest, 0, true);
        // A correct answer rings one bell per step.
        Assert.Equal(chest.sequence.vibrations.Count, log.Count(l => l.Contains("sound bell")));
        // The score is read from the floating text line: a text ending in "+350" gives 350, which
        // must lie in the chest's range and equal Blue's total.
        int score = int.Parse(log.Single(l => l.Contains("ScoreText(Clone)/Text")).Split('+')[1].Split('"')[0]);
        Assert.True(score >= chest.score.rangeStart && score <= chest.score.rangeEnd);
        Assert.Equal(score, GameManager.Instance.blueScore);
        Assert.Contains(log, l => l.EndsWith("animator Opened"));
        Assert.Contains(log, l => l.EndsWith("show Blue/Head2"));
        // Opening swaps the driver: Blue's playerID becomes 1 with 0 as teammate, Head2 is shown
        // and slow motion starts.
        Assert.Equal((1, 0), (blue.playerID, blue.teamMateID));
        Assert.True(Time.timeScale < 0.5f);

        Transform spot = chest.transform.parent;
        // Eight seconds later time runs normally again, and the chest has played coins,
        // disappeared and been destroyed under its spot.
        log = Match.Frames(8);
        Assert.Equal(1, Time.timeScale);
        Assert.Contains(log, l => l.EndsWith(chest.name + "/Coins particles play"));
        Assert.Contains(log, l => l.EndsWith("animator Disappear"));
        Assert.Contains(log, l => l.EndsWith("destroy " + spot.name + "/" + chest.name));

        // After another 10 s a new chest exists; pad 1 now drives Blue, so its A press vibrates
        // pad 0.
        Match.Frames(10);
        chest = WalkIntoAChest(blue);
        Assert.Contains(Match.Press(1, "A").Concat(Match.Frames(0.1f)), l => l.Contains("pad 0 vibrates"));
    }

    [Fact]
    public void AKeyOpensAtOnceAndTheMultiplierDoublesTheScore()
    {
        Match.Started();
        PlayerBehaviour red = Match.Character("Red");
        // With a key and the multiplier, A opens the chest at once with no sequence; the key is
        // used up and its HUD icon hidden.
        GameManager.Instance.AddKey("red");
        GameManager.Instance.MultiplyScore("red");
        Chest chest = WalkIntoAChest(red);
        string[] log = Match.Press(2, "A");
        Assert.DoesNotContain(log, l => l.Contains("startchest"));
        Assert.Contains(log, l => l.EndsWith("hide HUD/KeyRed"));
        Assert.False(GameManager.Instance.redHasKey);
        int score = int.Parse(log.Single(l => l.Contains("ScoreText(Clone)/Text")).Split('+')[1].Split('"')[0]);
        // A doubled score is even and lies between twice the range's ends; a range of 100 to 300
        // allows 200 to 600.
        Assert.True(score % 2 == 0 && score >= 2 * chest.score.rangeStart && score <= 2 * chest.score.rangeEnd);
        Assert.Equal(score, GameManager.Instance.redScore);
        // Pad 2 drove Red, so the swap leaves Red at playerID 3, and a second A on the opened
        // chest starts nothing.
        Assert.Equal(3, red.playerID);
        Assert.DoesNotContain(Match.Press(2, "A"), l => l.Contains("startchest"));
    }

    [Fact]
    public void ChestsSpawnOnFreeSpotsUpToTheRangeEnd()
    {
        Match.Started();
        Assert.Equal(2, Object.FindObjectsOfType<Chest>().Length);
        // Two chests exist at the start; the first spawn comes between 4.5 and 5.5 s later, and
        // only one in that second.
        Assert.DoesNotContain(Match.Frames(4.5f), l => l.Contains("spawn Chest_"));
        Assert.Single(Match.Frames(1), l => l.Contains("spawn Chest_"));
        Match.Frames(20);
        Chest[] chests = Object.FindObjectsOfType<Chest>();
        // After 20 s more the count stops at 4, each chest on its own spot; every chest, the first
        // two included, played chestland once, and each Epic or Mega spawn played the epic jingle.
        Assert.Equal(4, chests.Length);
        Assert.Equal(4, chests.Select(c => c.transform.parent).Distinct().Count());
        string[] log = Engine.log.ToArray();
        Assert.Equal(4, log.Count(l => l.Contains("sound chestland")));
        Assert.Equal(log.Count(l => l.Contains("spawn Chest_Epic") || l.Contains("spawn Chest_Mega")), log.Count(l => l.Contains("Jingle_Common_epicView")));
    }

    [Fact]
    public void TheSpawnersPublicCallsChangeRatesRefillStopAndStart()
    {
        Match.Started();
        ChestSpawner spawner = ChestSpawner.Instance;
        // Rates (0, 0, 0, 1) allow only Mega chests, so destroying a random chest frees a spot
        // that gets a Mega within 0.4 s.
        spawner.ChangeDropRates(0, 0, 0, 1);
        spawner.SelectRandomChestToDestroy();
        string[] log = Match.Frames(0.4f);
        Assert.Contains(log, l => l.Contains("destroy Spot"));
        Assert.Contains(log, l => l.Contains("spawn Chest_Mega"));

        spawner.ChangeDropRates(0.5f, 0.5f, 0.5f, 0);
        // With spawning stopped, 8 s are allowed for anything already under way, then 15 s pass
        // with no spawn; after a restart a spawn comes within 15 s and, with the last rate at 0,
        // it is not a Mega.
        spawner.StopChestSpawn();
        Match.Frames(8);
        Assert.DoesNotContain(Match.Frames(15), l => l.Contains("spawn Chest_"));
        spawner.StartChestSpawn();
        Assert.Contains(Match.Frames(15), l => l.Contains("spawn Chest_") && !l.Contains("Mega"));
    }

    [Fact]
    public void PowerUpsComeOneAtATimeAndACharacterCollectsThem()
    {
        Match.Started();
        // The first power-up appears between 19.7 and 20.2 s after the start.
        Assert.DoesNotContain(Match.Frames(19.7f), l => l.Contains("bonusapparition"));
        Assert.Contains(Match.Frames(0.5f), l => l.Contains("spawn PowerUp_"));
        PowerUp powerUp = Match.One<PowerUp>();
        Match.Character("Red").transform.position = powerUp.transform.position;
        string[] log = Match.Frames(0.2f);
        Assert.Contains(log, l => l.Contains("spawn CollectEffect(Clone)"));
        // The expected destroy line rebuilds the spot's name: for a parent named Spot3,
        // Substring(4) gives 3, so the path starts with Spot3/.
        Assert.Contains(log, l => l.EndsWith("destroy Spot" + powerUp.transform.parent.name.Substring(4) + "/" + powerUp.name));
        // The collected kind is random, so any of its three effects is accepted: multiplier 2, a
        // key or 2000 points.
        Assert.True(GameManager.Instance.redMultiplier == 2 || GameManager.Instance.redHasKey || GameManager.Instance.redScore == 2000);
        Assert.Empty(Object.FindObjectsOfType<PowerUp>());
        // The next power-up comes about 10 s after the collection.
        Assert.Contains(Match.Frames(10.1f), l => l.Contains("spawn PowerUp_"));

        PowerUpSpawner.Instance.DeletePowerUp();
        PowerUpSpawner.Instance.StopPowerUpSpawn();
        // Deleting the current power-up and stopping keeps any from spawning for 12 s; with
        // instantSpawn set, a restart spawns one within 0.4 s.
        Assert.DoesNotContain(Match.Frames(12), l => l.Contains("spawn PowerUp_"));
        PowerUpSpawner.Instance.instantSpawn = true;
        PowerUpSpawner.Instance.StartPowerUpSpawn();
        Assert.Contains(Match.Frames(0.4f), l => l.Contains("spawn PowerUp_"));
    }

    [Fact]
    public void EachPowerUpKindHasItsEffectForTheCollectorsTeamAndFreesItsSpot()
    {
        Match.Started();
        PowerUpSpawner.Instance.instantSpawn = true;
        Match.Frames(19.9f);
        // Each power-up is forced to a kind and collected by pad index: 3 (Red) gets instant
        // score, 0 (Blue) instant open and 2 (Red) the multiplier; with instantSpawn, each next
        // one appears within 0.4 s.
        foreach ((PowerUp.PowerUpType type, int player) in new[] { (PowerUp.PowerUpType.B_InstantScore, 3), (PowerUp.PowerUpType.B_InstantOpen, 0), (PowerUp.PowerUpType.B_ScoreMultiplier, 2) })
        {
            Match.Frames(0.4f);
            PowerUp powerUp = Match.One<PowerUp>();
            powerUp.type = type;
            powerUp.Collect(player);
        }
        Match.Frames(0.1f);
        string[] log = Engine.log.ToArray();
        // So Red has 2000 and Blue 0, only Blue holds a key, and only Red's score is doubled.
        Assert.Equal((0, 2000), (GameManager.Instance.blueScore, GameManager.Instance.redScore));
        Assert.True(GameManager.Instance.blueHasKey && !GameManager.Instance.redHasKey);
        Assert.Contains(log, l => l.EndsWith("show HUD/KeyBlue"));
        Assert.Equal((1, 2), (GameManager.Instance.blueMultiplier, GameManager.Instance.redMultiplier));
        Assert.Contains(log, l => l.EndsWith("show HUD/x2Red"));
        // The x2 lasts between 14.8 and 15.1 s after its collection, counting the 0.1 s already
        // run, so it is hidden only in the last 0.3 s window.
        Assert.DoesNotContain(Match.Frames(14.7f), l => l.EndsWith("hide HUD/x2Red"));
        Assert.Contains(Match.Frames(0.3f), l => l.EndsWith("hide HUD/x2Red"));
        Assert.Equal(1, GameManager.Instance.redMultiplier);
        // One power-up is on the field again, and no exception was logged.
        Assert.Single(Object.FindObjectsOfType<PowerUp>());
        Assert.DoesNotContain(Engine.log, l => l.Contains("exception"));
    }
}
