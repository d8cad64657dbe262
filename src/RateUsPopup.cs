/*
 * Rate prompt with three choices, each of which moves Player.NextRateUsTime so that NeedShowRateUs
 * stays false: to the maximum date when the player rates or refuses, or one day ahead for a
 * reminder. Rating also opens the store page for this app's identifier, and every choice then
 * closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateUsPopup : PopupView {
        
    [SerializeField]
    private Button m_RateUsButton;

    [SerializeField]
    private Button m_RemindMeLaterButton;

    [SerializeField]
    private Button m_NoThanksButton;

    protected override void OnInitialze() {
        base.OnInitialze();

        m_RateUsButton.onClick.AddListener(RateUs);
        m_RemindMeLaterButton.onClick.AddListener(RemindMeLater);
        m_NoThanksButton.onClick.AddListener(NoThanks);
    }

    protected override void OnDeinitialze() {
        m_RateUsButton.onClick.RemoveAllListeners();
        m_RemindMeLaterButton.onClick.RemoveAllListeners();
        m_NoThanksButton.onClick.RemoveAllListeners();

        base.OnDeinitialze();
    }

    private void NoThanks() {
        // DateTime.Now can never reach MaxValue, so the prompt does not return while this value is
        // kept.
        Player.NextRateUsTime = System.DateTime.MaxValue;
        Close();
    }

    private void RemindMeLater() {
        Player.NextRateUsTime = System.DateTime.Now.AddDays(1.0);
        Close();
    }

    private void RateUs() {
        Player.NextRateUsTime = System.DateTime.MaxValue;
        Application.OpenURL("market://details?id=" + Application.identifier);
        Close();
    }
}
