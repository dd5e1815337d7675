/*
 * Provides a brief slow motion through one scene-wide instance. DoSlowmotion drops the time scale
 * to slowdownFactor and scales the physics step with it. Each Update then raises the scale
 * linearly back to 1 over slowdownLenght real seconds, so with the defaults, 0.05 climbs to 1 in
 * 1.9 s.
 */
using UnityEngine;

public class TimeController : MonoBehaviour
{
    public float slowdownFactor = 0.05f;
    public float slowdownLenght = 2f;

    private static TimeController _instance;

    public static TimeController Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        _instance = this;
    }

    private void Update()
    {
        // Unscaled delta keeps the recovery rate from being slowed by the slow motion itself. The
        // clamp holds the scale at 1 during normal play.
        Time.timeScale += (1f / slowdownLenght) * Time.unscaledDeltaTime;
        Time.timeScale = Mathf.Clamp(Time.timeScale, 0f, 1f);
    }

    public void DoSlowmotion()
    {
        Time.timeScale = slowdownFactor;
        // Scaling the 0.02 s step keeps the same number of physics steps per real second while
        // slowed.
        Time.fixedDeltaTime = Time.timeScale * 0.02f;
    }
}
