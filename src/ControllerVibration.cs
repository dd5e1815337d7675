/*
 * Starts vibration on each joystick owned by the given Rewired player that supports it, using the
 * same duration for both motors.
 */
using UnityEngine;
using Rewired;

public static class ControllerVibration
{
    public static void Vibrate(Player controller, float leftAmplitude, float rightAmplitude, float duration)
    {
        foreach (var joystick in controller.controllers.Joysticks)
        {
            if (!joystick.supportsVibration) continue;

            joystick.SetVibration(leftAmplitude, rightAmplitude, duration, duration);
        }
    }
}
