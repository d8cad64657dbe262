/*
 * Failure screen whose two buttons raise MissionRestart or MissionQuit with the screen as
 * instigator. Listeners are added on initialize and removed on deinitialize, and enabling or
 * disabling the screen does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class FailedScreen : View
{
    [SerializeField]
    private Button m_RestartFailedButton;
    [SerializeField]
    private Button m_QuitFailedButton;

    protected override void OnInitialze()
    {
        m_RestartFailedButton.onClick.AddListener(() =>
        {
            EventManager.Invoke(Events.MissionRestart, this);
        });

        m_QuitFailedButton.onClick.AddListener(() =>
        {
            EventManager.Invoke(Events.MissionQuit, this);
        });
    }

    protected override void OnEnabled()
    {

    }

    protected override void OnDisabled()
    {
        
    }

    protected override void OnDeinitialze()
    {
        m_RestartFailedButton.onClick.RemoveAllListeners();
        m_QuitFailedButton.onClick.RemoveAllListeners();
    }
}
