/*
 * Turns a touch offset from the stick centre into up to two analogue key presses, one per axis,
 * for the controls that JoystickSetup assigns to this joystick type's vertical and horizontal
 * axes. Each axis value is divided by HalfWidth, clamped to 0..1 and reshaped by the smoothing
 * curve. SetAxis can switch off either direction of either axis.
 */
using System.Collections.Generic;
using UnityEngine;

public class RadioControllJoystick : Joystick {

    [SerializeField]
    private EJoystickType m_Joysticktype;

    [SerializeField]
    private AnimationCurve m_SmoothingCurve;

    [Header("Axis")]
    private bool m_HorizontalPositive = true;
    private bool m_HorizontalNegative = true;
    private bool m_VerticalPositive = true;
    /// <summary>
    /// These flags are not serialized, so they stay true unless SetAxis changes them.
    /// </summary>
    private bool m_VerticalNegative = true;

    public void SetAxis(bool horizontalPositive, bool horizontalNegative, bool verticalPositive, bool verticalNegative) {
        m_HorizontalPositive = horizontalPositive;
        m_HorizontalNegative = horizontalNegative;
        m_VerticalPositive = verticalPositive;
        m_VerticalNegative = verticalNegative;
    }


    protected override void Awake() {
        base.Awake();
    }

    protected override void GetPressedKeysNonAlloc( Vector2 localPos, List<PressedKey> pressedKeys ) {
        AddVerticalKeys(localPos, pressedKeys);
        AddHorizontalKeys(localPos, pressedKeys);
    }

    private void AddVerticalKeys( Vector2 localPos, List<PressedKey> pressedKeys ) {
        // Zero counts as the negative direction, so a centred touch still adds a negative key,
        // valued at the curve's start, if that side is allowed.
        var positive = localPos.y > 0.0f;
        if( positive && !m_VerticalPositive ) {
            return;
        }

        if( !positive && !m_VerticalNegative ) {
            return;
        }

        float val = Mathf.Abs(localPos.y);
        // For example, HalfWidth 100 and y -50 give 0.5 before the curve, sent as the negative key
        // of the vertical control; offsets beyond HalfWidth clamp to 1.
        float normalized = val / HalfWidth;
        normalized = Mathf.Clamp01(normalized);
        normalized = m_SmoothingCurve.Evaluate(normalized);

        var control = JoystickSetup.GetControl(m_Joysticktype, EJoystickAxis.Vertical);
        var pk = new PressedKey {
            Code = control.ToKeyCode(positive),
            Value = normalized
        };

        pressedKeys.Add(pk);
    }

    private void AddHorizontalKeys( Vector2 localPos, List<PressedKey> pressedKeys ) {
        var positive = localPos.x > 0.0f;
        if( positive && !m_HorizontalPositive ) {
            return;
        }

        if( !positive && !m_HorizontalNegative ) {
            return;
        }

        float val = Mathf.Abs(localPos.x);
        float normalized = val / HalfWidth;
        normalized = Mathf.Clamp01(normalized);
        normalized = m_SmoothingCurve.Evaluate(normalized);

        var control = JoystickSetup.GetControl(m_Joysticktype, EJoystickAxis.Horizontal);
        var pk = new PressedKey
        {
            Code = control.ToKeyCode( positive ),
            Value = normalized
        };

        pressedKeys.Add(pk);
    }
}
