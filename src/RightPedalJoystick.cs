/*
 * Any touch on this joystick, wherever it lands, reports a full-strength right turn.
 */
using System.Collections.Generic;
using UnityEngine;

public class RightPedalJoystick : Joystick {

    protected override void GetPressedKeysNonAlloc(Vector2 localPos, List<PressedKey> pressedKeys) {
        var pk = new PressedKey() {
            Code = PressedKeyCode.TurnRightPressed,
            Value = 1.0f
        };

        pressedKeys.Add(pk);
    }

}
