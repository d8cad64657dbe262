/*
 * A pause popup whose buttons raise MissionRestart or MissionQuit, or open the joystick settings
 * screen. Closing it reopens the HUD and sends MissionPause with false, which Mission turns into a
 * time scale of 1.
 */
using UnityEngine;
using UnityEngine.UI;
public class PauseScreen : PopupView
{
    [SerializeField] private Button m_RestartPauseButton;
    [SerializeField] private Button m_SettingsButton;
    [SerializeField] private Button m_QuitPauseButton;
    protected override void OnClose()
    {
        Frontend.OpenView(typeof(HUD));
        EventManager.Invoke(Events.MissionPause, this, false);
        base.OnClose();
    }

    protected override void OnInitialze()
    {
        base.OnInitialze();

        // Each lambda passes this popup as instigator and no payload.
        m_RestartPauseButton.onClick.AddListener(() => { EventManager.Invoke(Events.MissionRestart, this, null); });
        m_SettingsButton.onClick.AddListener(() => { Frontend.OpenView(typeof(JoystickSettingsScreen)); });
        m_QuitPauseButton.onClick.AddListener(() => { EventManager.Invoke(Events.MissionQuit, this, null); });

    }

    protected override void OnDeinitialze()
    {
        m_RestartPauseButton.onClick.RemoveAllListeners();
        m_QuitPauseButton.onClick.RemoveAllListeners();
    }
}
