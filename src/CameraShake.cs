/*
 * Jitters this object's local position around the spot where a shake began, and a single
 * scene-wide instance serves every caller. Shake saves that rest position and schedules
 * StopShaking. Update then adds a random offset to the saved position on every frame while the
 * flag stays set.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    protected static CameraShake _instance;

    private Vector3 initialPosition;
    private float _amplitude;

    private bool isShaking;

    public static CameraShake Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        _instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        if (isShaking)
        {
            transform.localPosition = initialPosition + Random.insideUnitSphere * _amplitude;     
        }
    }

    public void Shake(float amplitude, float duration)
    {
        // A call made while a shake is running is ignored. The first shake's amplitude and
        // duration stand, and the saved rest position is not replaced by an already displaced one.
        if (isShaking) return;
        _amplitude = amplitude;
        initialPosition = transform.localPosition;
        isShaking = true;
        // Clears any earlier scheduled stop so that only this shake's duration ends it.
        CancelInvoke();
        Invoke("StopShaking", duration);        
    }

    public void StopShaking()
    {
        CancelInvoke();
        // Restoring the saved position removes the last random offset, whether the timer or a
        // direct call ends the shake.
        transform.localPosition = initialPosition;
        isShaking = false;
    }
}
