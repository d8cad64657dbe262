/*
 * A base menu view that turns optional previous and next buttons into PreviousButtonPressed and
 * NextButtonPressed events, sent with this view as instigator. Either button may be left
 * unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class MenuView : View
{
    [SerializeField] protected Button m_PrevoiusButton;
    [SerializeField] protected Button m_NextButton;

    protected override void OnInitialze()
    {
        if (m_PrevoiusButton != null)
        {
            m_PrevoiusButton.onClick.AddListener(() => { EventManager.Invoke(Events.PreviousButtonPressed, this, null); });
        }

        if (m_NextButton != null)
        {
            m_NextButton.onClick.AddListener(() => { EventManager.Invoke(Events.NextButtonPressed, this, null); });
        }
    }
    protected override void OnEnabled()
    {
    }

    protected override void OnDisabled()
    {

    }

    /// <summary>
    /// RemoveAllListeners also clears any listener that a subclass added to these same buttons.
    /// </summary>
    protected override void OnDeinitialze()
    {
        if (m_PrevoiusButton != null)
        {
            m_PrevoiusButton.onClick.RemoveAllListeners();
        }
        if (m_NextButton != null)
        {
            m_NextButton.onClick.RemoveAllListeners();
        }
        
    }
}
