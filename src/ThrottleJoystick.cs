/*
 * Reads a touch offset as on/off throttle and turn keys. Offsets inside dead zones are ignored,
 * and those zones are sized from Screen.dpi so they scale with screen density.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThrottleJoystick : Joystick {

    private float m_MinRawValueUpDown;
    private float m_MinRawValueLeftRight;
    

    protected override void Awake() {
        base.Awake();

        // The horizontal dead zone is twice the vertical one, so a turn needs double the offset
        // that a throttle change needs. Screen.dpi is 0 when Unity cannot determine it, which
        // leaves no dead zone.
        float mult = Screen.dpi * INCH_TO_CM;
        m_MinRawValueUpDown = mult * 0.15f;
        m_MinRawValueLeftRight = mult * 0.30f;        
    }

    protected override void GetPressedKeysNonAlloc(Vector2 localPos, List<PressedKey> pressedKeys) {
        AddUpDownKeys(localPos, pressedKeys);
        AddLeftRightKeys(localPos, pressedKeys);
    }

    private void AddUpDownKeys(Vector2 localPos, List<PressedKey> pressedKeys) {

        float absY = Mathf.Abs(localPos.y);
        // An offset exactly at the threshold still counts as pressed, and the key value is always
        // 1, not proportional to the offset.
        if (absY < m_MinRawValueUpDown) {
            return;
        }

        bool upPressed = localPos.y > 0.0f;
        PressedKey pressedKey = new PressedKey() {
            Code = upPressed ? PressedKeyCode.EnginePowerUp : PressedKeyCode.EnginePowerDown,
            Value = 1.0f
        };
        pressedKeys.Add(pressedKey);
    }

    private void AddLeftRightKeys(Vector2 localPos, List<PressedKey> pressedKeys) {
        float absX = Mathf.Abs(localPos.x);
        if (absX < m_MinRawValueLeftRight) {
            return;
        }

        bool rightPressed = localPos.x > 0.0f;
        PressedKey pressedKey = new PressedKey() {
            Code = rightPressed ? PressedKeyCode.TurnRightPressed : PressedKeyCode.TurnLeftPressed,
            Value = 1.0f
        };
        pressedKeys.Add(pressedKey);
    }
}
