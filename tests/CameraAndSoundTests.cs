/*
 * Starts the first scene with one scripted input line through the Match helpers. It then checks
 * the camera rig's follow and zoom, the camera shake, the slow-motion recovery and the sound
 * manager, mostly by reading transforms, Time.timeScale and the lines written to Engine.log.
 */
using SYBEZO;
using UnityEngine;
using Xunit;

/// <summary>The following camera, the shake, the slow motion and the sound manager.</summary>
public class CameraAndSoundTests
{
    [Fact]
    public void TheRigFollowsTheCharactersAndZoomsWithTheirSpread()
    {
        Match.Play(1, "0.1 0 A 0");
        GameCamera rig = Match.One<GameCamera>();
        Transform blue = Match.Character("Blue").transform, red = Match.Character("Red").transform;
        Assert.Equal(11.6f, rig.zoom, 3);

        blue.position = new Vector3(-10, 0, 4);
        red.position = new Vector3(10, 0, 4);
        // CheckModifications makes the height react at once to the 20-unit spread, giving 18,
        // while z is still on its way between 0.1 and 0.2; five seconds later the rig rests over
        // the midpoint (0, 0, 4) at height 18.
        rig.CheckModifications();
        Assert.Equal(18, rig.transform.position.y, 3);
        Assert.InRange(rig.transform.position.z, 0.1f, 0.2f);
        Match.Frames(5);
        Assert.InRange((rig.transform.position - new Vector3(0, 18, 4)).magnitude, 0, 0.01f);

        blue.position = new Vector3(-1, 0, 4);
        red.position = new Vector3(1, 0, 4);
        Match.Frames(0.1f);
        Assert.Equal(10, rig.transform.position.y, 3);
        Camera cam = rig.GetComponentInChildren<Camera>();
        // The pitch is atan2(10, 6) in degrees, about 59.04, at height 10.
        Assert.Equal(Mathf.Atan2(10, 6) * Mathf.Rad2Deg, cam.transform.eulerAngles.x, 3);
        Vector3 frustum = rig.CalculateCameraFrustrum(Vector3.zero);
        // The frustum depth is 2 · 10 · tan 30°, about 11.55, at height 10, and its width is that
        // times 16/9, about 20.53.
        Assert.Equal(2 * 10 * Mathf.Tan(30 * Mathf.Deg2Rad), frustum.z, 3);
        Assert.Equal(frustum.z * 16 / 9, frustum.x, 3);

        rig.multiplayer = false;
        rig.CheckModifications();
        Match.Frames(0.1f);
        // Without multiplayer the rig sits straight above Blue at the zoom height, and the pitch
        // is unchanged.
        Assert.InRange((rig.transform.position - blue.position - Vector3.up * rig.zoom).magnitude, 0, 0.001f);
        Assert.Equal(Mathf.Atan2(10, 6) * Mathf.Rad2Deg, cam.transform.eulerAngles.x, 3);
    }

    [Fact]
    public void AShakeMovesTheCameraWithinItsAmplitudeThenPutsItBack()
    {
        Match.Play(1, "0.1 0 A 0");
        CameraShake shake = CameraShake.Instance;
        Assert.NotNull(shake.GetComponent<Camera>());
        Vector3 home = shake.transform.localPosition;
        // The first argument bounds the offset, so halfway through, the offset must be non-zero
        // and within 0.5.
        shake.Shake(0.5f, 1);
        Match.Frames(0.5f);
        Vector3 offset = shake.transform.localPosition - home;
        Assert.InRange(offset.magnitude, 0.0001f, 0.5f);
        shake.Shake(3, 10);
        Match.Frames(0.6f);
        // The larger Shake(3, 10), asked for mid-shake, does not prolong the first: 1.1 s after
        // the first call the camera is exactly back home.
        Assert.Equal((home.x, home.y, home.z), (shake.transform.localPosition.x, shake.transform.localPosition.y, shake.transform.localPosition.z));
    }

    [Fact]
    public void SlowMotionRecoversOverTheSlowdownLength()
    {
        Match.Play(1, "0.1 0 A 0");
        TimeController.Instance.DoSlowmotion();
        Assert.Equal(0.05f, Time.timeScale);
        Match.Frames(1);
        // The ranges fit a linear climb from 0.05 to 1 over two seconds: at one second, 0.05 +
        // 0.95 / 2 = 0.525.
        Assert.InRange(Time.timeScale, 0.5f, 0.6f);
        Match.Frames(1);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void SoundsPlayByNameAndTheirHandlesTellWhileTheyPlay()
    {
        Match.Play(1, "0.1 0 A 0");
        ACAudioSourceHandle bell = ACSoundMgr.PlaySoundClip("bell", 0.3f, false);
        ACAudioSourceHandle pop = ACSoundMgr.PlaySoundClip("POP", 0.2f, true);
        Assert.EndsWith("sound POP volume 0.2 looping", Engine.log[^1]);
        Assert.EndsWith("sound bell volume 0.3", Engine.log[^2]);
        Assert.True(bell.IsValid && pop.IsValid);
        // After 1.1 s the one-shot bell's handle is no longer valid while the looping pop's still
        // is; an unknown name gives null and a warning line.
        Match.Frames(1.1f);
        Assert.False(bell.IsValid);
        Assert.True(pop.IsValid);
        Assert.Null(ACSoundMgr.PlaySoundClip("nothing", 1, false));
        Assert.Contains("warning", Engine.log[^1]);
    }
}
