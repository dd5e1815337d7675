// The scene files and prefabs of the game, built in code: the menu (build index 0) and the arena (1 to 3).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ELRENOR;
using SYBEZO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Engine.Load sets its loading flag, calls Build, clears the flag, and only then calls WakeSelf on
/// the scene's objects.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Index i pairs the i-th environment with the i-th button in Menu, and only index 0's
    /// environment starts active.
    /// </summary>
    public static readonly string[] levelNames = { "Meadow", "Canyon", "Glacier" };

    /// <summary>
    /// Arena turns each id into a one-second clip with that name. ACSoundMgr.PlaySoundClip finds
    /// clips by exact, case-sensitive name, so an id not listed here only logs a warning and plays
    /// nothing.
    /// </summary>
    static readonly string[] soundIds = { "click", "startchest", "bell", "wrong", "finish", "bonusapparition", "POP",
        "Jingle_Common_epicView", "openEpicArtefact", "giantArtefact", "openMagicArtefact", "key", "Lockbreak", "Scream" };

    public static void Build(int index)
    {
        // Every index other than 0, out-of-range ones included, builds the same Arena, so the
        // arena indices differ only in the number given to LoadScene.
        if (index == 0) Menu(); else Arena();
    }

    static void Menu()
    {
        var menu = Obj("MainMenu").AddComponent<MainMenu>();
        menu.gameObject.AddComponent<Animator>();
        menu.levelNames = levelNames;
        menu.environments = levelNames.Select((n, i) => Obj("Environment_" + n, null, i == 0)).ToArray();
        menu.buttons = levelNames.Select(n => { var b = Obj("Button_" + n); b.AddComponent<Animator>(); return b.AddComponent<Button>(); }).ToArray();
        menu.levelText = Obj("LevelName").AddComponent<TextMeshProUGUI>();
        // One sixth of a second is ten frames at Engine.Step's default step of 1/60 s.
        menu.changeButtonDelay = 1f / 6;
    }

    static void Arena()
    {
        Obj("TimeController").AddComponent<TimeController>();
        // Clip(id, 1) gives 44100 samples at 44100 Hz, so each sound lasts one second of unscaled
        // time.
        Obj("SoundManager").AddComponent<ACSoundMgr>().clips = soundIds.Select(id => Clip(id, 1)).ToArray();

        var gm = Obj("GameManager").AddComponent<GameManager>();
        gm.gameDuration = 40;
        gm.timerText = Obj("Timer", gm.transform).AddComponent<TextMeshProUGUI>();
        // HUD, ResultPanel, CountdownPanel and every child created inactive below are skipped by
        // the wake at load, because WakeSelf returns early for objects not active in the
        // hierarchy.
        var hud = Obj("HUD", null, false).AddComponent<HUDPanel>();
        hud.blueScore = Obj("BlueScore", hud.transform).AddComponent<TextMeshProUGUI>();
        hud.redScore = Obj("RedScore", hud.transform).AddComponent<TextMeshProUGUI>();
        hud.x2blue = Obj("x2Blue", hud.transform, false);
        hud.x2red = Obj("x2Red", hud.transform, false);
        hud.keyblue = Obj("KeyBlue", hud.transform, false);
        hud.keyred = Obj("KeyRed", hud.transform, false);
        gm.HUD = hud.gameObject;
        var result = Obj("ResultPanel", null, false).AddComponent<ResultScreen>();
        // The label's object starts inactive; ResultScreen.Init sets its localization id and then
        // activates it.
        var winner = Obj("WinnerText", result.transform, false);
        winner.AddComponent<Text>().fontStyle = FontStyle.Italic;
        result.winnerText = winner.AddComponent<TextLocalizer>();
        // Set finds a non-public instance field by reflection. A name matching no such field makes
        // GetField return null and the SetValue call throw a NullReferenceException, so these
        // strings must equal the field names exactly.
        Set(result.winnerText, "toUpperInvariant", true);
        gm.resultPanel = result.gameObject;
        gm.music = gm.gameObject.AddComponent<AudioSource>();
        // 120 s at 44100 Hz is 5,292,000 samples, well inside int. Because it loops with
        // playOnAwake, it starts when the load wakes this AudioSource and Enabled calls Play.
        gm.music.clip = Clip("music", 120);
        gm.music.loop = gm.music.playOnAwake = true;
        gm.music.volume = 0.5f;
        var score = Obj("ScoreText");
        score.AddComponent<FeedbackText>().scoreText = Obj("Text", score.transform).AddComponent<TextMeshPro>();
        // A clone's Animator enters Normal when it is woken, so DestroySelf reaches each spawned
        // score text after about one second of scaled time. The template itself never ticks once
        // Prefab takes it out of the scene.
        score.AddComponent<Animator>().AddEvent("Normal", 1, "DestroySelf");
        gm.scoreFeedback = Prefab(score);

        var ready = Obj("ReadyPanel").AddComponent<ReadyPanel>();
        ready.gameObject.AddComponent<CameraShake>();
        ready.aAnimator = Enumerable.Range(0, 4).Select(i => Obj("A" + i, ready.transform).AddComponent<Animator>()).ToArray();
        var countdown = Obj("CountdownPanel", null, false).AddComponent<Countdown>();
        countdown.text = Obj("Text", countdown.transform).AddComponent<TextMeshProUGUI>();
        var clip = countdown.gameObject.AddComponent<Animator>();
        // Events at times 0, 1 and 2 show 3, 2 and 1; at time 3, GO! and then StartGame are sent,
        // in the order added. The first Tick moves the clip time from -1 to 0, so 3 appears on the
        // first frame the panel is active.
        for (int i = 0; i < 3; i++) clip.AddEvent("Normal", i, "SetText", (3 - i).ToString());
        clip.AddEvent("Normal", 3, "SetText", "GO!");
        clip.AddEvent("Normal", 3, "StartGame");
        ready.countdownPanel = countdown.gameObject;

        // Blue carries Rewired player ids 0 and 1, and Red carries 2 and 3, which covers the four
        // players the input layer creates. The two start 8 units apart on x.
        var blue = Character("Blue", 0, 1, new Vector3(-4, 0, 0));
        var red = Character("Red", 2, 3, new Vector3(4, 0, 0));

        var chests = Obj("ChestSpawner").AddComponent<ChestSpawner>();
        chests.chestParent = Spots("ChestSpots", new Vector3(-6, 0, 6), new Vector3(0, 0, 8), new Vector3(6, 0, 6), new Vector3(-8, 0, -4), new Vector3(8, 0, -4), new Vector3(0, 0, -7));
        Set(chests, "commonChest", ChestPrefab("Chest_Common", Chest.ChestRarity.Common, 100, 300));
        Set(chests, "rareChest", ChestPrefab("Chest_Rare", Chest.ChestRarity.Rare, 300, 600));
        Set(chests, "epicChest", ChestPrefab("Chest_Epic", Chest.ChestRarity.Epic, 600, 1000));
        Set(chests, "megaChest", ChestPrefab("Chest_Mega", Chest.ChestRarity.Mega, 1000, 2000));
        // The four drop rates sum to 1 (0.5 + 0.3 + 0.15 + 0.05).
        Set(chests, "commonChestDropRate", 0.5f);
        Set(chests, "rareChestDropRate", 0.3f);
        Set(chests, "epicChestDropRate", 0.15f);
        Set(chests, "megaChestDropRate", 0.05f);
        // Each read of Value draws a fresh float between the two ends, so Range(2, 4) may give
        // 3.41.
        chests.ChestNumber = Range(2, 4);
        chests.spawnDelay = Range(4, 8);
        chests.spawnRotations = new[] { Vector3.zero, new Vector3(0, 90, 0) };
        chests.startChestNumber = 2;

        var powerUps = Obj("PowerUpSpawner").AddComponent<PowerUpSpawner>();
        powerUps.powerUpParent = Spots("PowerUpSpots", new Vector3(-3, 0, 3), new Vector3(3, 0, -3), new Vector3(0, 0, 3));
        var collected = Prefab(Obj("CollectEffect"));
        powerUps.B_ScoreMultiplier = PowerUpPrefab("PowerUp_x2", PowerUp.PowerUpType.B_ScoreMultiplier, collected);
        powerUps.B_InstantOpen = PowerUpPrefab("PowerUp_Key", PowerUp.PowerUpType.B_InstantOpen, collected);
        powerUps.B_InstantScore = PowerUpPrefab("PowerUp_Score", PowerUp.PowerUpType.B_InstantScore, collected);
        powerUps.spawnDelay = Range(5, 10);

        var rig = Obj("CameraRig").AddComponent<GameCamera>();
        rig.multiplayer = true;
        rig.zoomMin = 10;
        rig.zoomMax = 18;
        rig.zoomTriggerMinFrame = new Vector3(6, 0, 4);
        rig.zoomTriggerMaxFrame = new Vector3(16, 0, 10);
        // The rig's private delay and players list are set by reflection; the list holds the two
        // character transforms built above.
        Set(rig, "delay", 2f);
        Set(rig, "players", new List<Transform> { blue, red });
        var cam = Obj("Camera", rig.transform, true, new Vector3(0, 0, -6));
        cam.AddComponent<Camera>();
        cam.AddComponent<CameraShake>();
    }

    /// <summary>
    /// Both swap events sit at time 0. After SetTrigger("swap"), the next Tick therefore sends
    /// ChangeModel and then SlowMo in the same frame, and because 0 is also the clip's last time,
    /// the state returns to Normal at once.
    /// </summary>
    static Transform Character(string name, int id, int mate, Vector3 at)
    {
        var go = Obj(name, null, true, at);
        go.tag = "Player";
        // This is also the character's collider. Engine.Triggers tests only CharacterControllers
        // against triggers, so this component is what lets a character touch chests and power-ups.
        go.AddComponent<CharacterController>();
        var anim = go.AddComponent<Animator>();
        anim.AddEvent("swap", 0, "ChangeModel");
        anim.AddEvent("swap", 0, "SlowMo");
        var player = go.AddComponent<PlayerBehaviour>();
        player.playerID = id;
        player.teamMateID = mate;
        player.smokeParticle = Obj("Smoke", go.transform).AddComponent<ParticleSystem>();
        player.swapExplosion = Obj("SwapExplosion", go.transform).AddComponent<ParticleSystem>();
        player.head1 = Obj("Head1", go.transform);
        player.head2 = Obj("Head2", go.transform, false);
        player.footStepsClips = new[] { Clip("step1", 0.2f), Clip("step2", 0.2f) };
        player.source = go.AddComponent<AudioSource>();
        return go.transform;
    }

    /// <summary>
    /// The template leaves the scene through Prefab, and the Chest component is returned.
    /// Engine.Clone maps each component to its counterpart in the copy, so instantiating this Chest
    /// yields the new chest's own Chest.
    /// </summary>
    static Chest ChestPrefab(string name, Chest.ChestRarity rarity, float min, float max)
    {
        var go = Obj(name);
        var chest = go.AddComponent<Chest>();
        chest.rarity = rarity;
        chest.score = Range(min, max);
        chest.sequence = new Chest.Sequence { sequenceLenght = Range(2, 4), vibrations = new List<bool>() };
        chest.pressA = Obj("PressA", go.transform, false);
        chest.treasureMesh = Obj("Treasure", go.transform);
        chest.coinParticle = Obj("Coins", go.transform).AddComponent<ParticleSystem>();
        chest.pulseParticle = Obj("Pulse", go.transform).AddComponent<ParticleSystem>();
        var anim = go.AddComponent<Animator>();
        // Landed fires half a second of scaled time after a spawned chest wakes; PlayCoinParticle
        // fires 0.3 s after an Opened trigger.
        anim.AddEvent("Normal", 0.5f, "Landed");
        anim.AddEvent("Opened", 0.3f, "PlayCoinParticle");
        go.AddComponent<AudioSource>().clip = Clip("chestland", 0.5f);
        // A character's half-size is 0.5 by 1 by 0.5, and both centres sit 1 above their
        // positions. On flat ground the chest is therefore touched once |dx| and |dz| are each at
        // most 1 + 0.5 = 1.5.
        Trigger(go, new Vector3(2, 2, 2));
        Prefab(go);
        return chest;
    }

    static PowerUp PowerUpPrefab(string name, PowerUp.PowerUpType type, GameObject collected)
    {
        var go = Obj(name);
        var powerUp = go.AddComponent<PowerUp>();
        powerUp.type = type;
        powerUp.collected = collected;
        Trigger(go, new Vector3(1.5f, 2, 1.5f));
        Prefab(go);
        return powerUp;
    }

    static void Trigger(GameObject go, Vector3 size)
    {
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = size;
        // A centre 1 up makes a 2-high box stand on the object's position, level with the
        // character's own centre.
        box.center = new Vector3(0, 1, 0);
    }

    static Transform Spots(string name, params Vector3[] spots)
    {
        var parent = Obj(name).transform;
        for (int i = 0; i < spots.Length; i++) Obj("Spot" + i, parent, true, spots[i]);
        return parent;
    }

    /// <summary>
    /// With a null parent the object is a root, and Engine.Load destroys only roots at the next
    /// load, taking their children with them.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, bool active = true, Vector3 at = default)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.localPosition = at;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// MakePrefab takes go and its children out of the scene and clears inScene, so WakeSelf never
    /// wakes them; only clones made from them run.
    /// </summary>
    static GameObject Prefab(GameObject go)
    {
        Engine.MakePrefab(go);
        return go;
    }

    /// <summary>
    /// The length comes back as samples / 44100, so seconds is truncated to a whole sample; 0.2
    /// gives 8820 samples.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);

    static MinMaxRange Range(float start, float end) => new MinMaxRange { rangeStart = start, rangeEnd = end };

    /// <summary>Sets a private serialized field, as the scene file does.</summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
