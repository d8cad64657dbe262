/*
 * A Joystick variant that reports a full-strength TurnLeftPressed key wherever it is touched,
 * ignoring the touch position.
 */
using System.Collections.Generic;
using UnityEngine;

public class LeftPedalJoystick : Joystick
{
    protected override void GetPressedKeysNonAlloc(Vector2 localPos, List<PressedKey> pressedKeys)
    {
        var pk = new PressedKey()
        {
            Code = PressedKeyCode.TurnLeftPressed,
            Value = 1f,
        };
        pressedKeys.Add(pk);
    }
}
