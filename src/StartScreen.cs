/*
 * Start menu whose quit button ends the application; the reset-save button is hidden when the view
 * initialises and gets no listener.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class StartScreen : MenuView {
    
    [SerializeField]
    private Button m_QuitButton;

    [SerializeField]
    private Button m_ResetSaveButton;

    protected override void OnInitialze() {
        base.OnInitialze();
        m_QuitButton.onClick.AddListener(Quit);
        m_ResetSaveButton.gameObject.SetActive(false);
    }

    protected override void OnDeinitialze() {
        // Only the Quit listener added in OnInitialze is removed here.
        m_QuitButton.onClick.RemoveListener(Quit);
        base.OnDeinitialze();
    }

    private void Quit() {
        Application.Quit();
    }
}
