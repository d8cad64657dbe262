/*
 * A popup with four toggles that read and write Player.CurrentControls. When it opens, it switches
 * on the toggle matching the stored mode, and switching any toggle on stores that toggle's mode.
 * Listeners are attached in OnInitialze and removed in OnDeinitialze, so toggles only write back
 * between those two calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class JoystickSettingsScreen : PopupView
{
    [SerializeField]private Toggle Mode1;
    [SerializeField] private Toggle Mode2;
    [SerializeField] private Toggle Mode3;
    [SerializeField] private Toggle Mode4;

    protected override void OnInitialze()
    {
        base.OnInitialze();
        Mode1.onValueChanged.AddListener(OnMode1Changed);
        Mode2.onValueChanged.AddListener(OnMode2Changed);
        Mode3.onValueChanged.AddListener(OnMode3Changed);
        Mode4.onValueChanged.AddListener(OnMode4Changed);
    }

    protected override void OnEnabled()
    {
        base.OnEnabled();

        // Setting isOn here fires onValueChanged, so the matching handler writes the same mode
        // back to Player.CurrentControls. A value outside the four cases leaves every toggle as it
        // was.
        switch (Player.CurrentControls)
        {
            case EModeType.Mode1:
                Mode1.isOn = true;
                break;

            case EModeType.Mode2:
                Mode2.isOn = true;
                break;

            case EModeType.Mode3:
                Mode3.isOn = true;
                break;

            case EModeType.Mode4:
                Mode4.isOn = true;
                break;
        }
    }

    protected override void OnDeinitialze()
    {
        base.OnDeinitialze();
        Mode1.onValueChanged.RemoveAllListeners();
        Mode2.onValueChanged.RemoveAllListeners();
        Mode3.onValueChanged.RemoveAllListeners();
        Mode4.onValueChanged.RemoveAllListeners();
    }

    /// <summary>
    /// Only the switch-on call stores a mode, so a toggle being switched off never changes the
    /// stored mode.
    /// </summary>
    private void OnMode1Changed(bool value)
    {
        if (value)
        {
            Player.CurrentControls = EModeType.Mode1;
            
        }
    }
    private void OnMode2Changed(bool value)
    {
        if (value)
        {
            Player.CurrentControls = EModeType.Mode2;
        }
    }
    private void OnMode3Changed(bool value)
    {
        if (value)
        {
            Player.CurrentControls = EModeType.Mode3;
        }
    }
    private void OnMode4Changed(bool value)
    {
        if (value)
        {
            Player.CurrentControls = EModeType.Mode4;
        }
    }
}
