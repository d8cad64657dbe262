/*
 * Popup whose button selects the helicopter the level requires and then swaps the map screen for
 * the hangar.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyBetterHeliPopup : PopupView
{
    [SerializeField]
    private Button m_OpenHangarButton;

    public LevelSettings Settings { get; set; }

    protected override void OnEnabled()
    {
        base.OnEnabled();

        m_OpenHangarButton.onClick.AddListener(() =>
        {
            OpenHangar();
        });
    }

    protected override void OnDisabled()
    {
        // Removing the listener on disable keeps a reopened popup from adding a second one.
        m_OpenHangarButton.onClick.RemoveAllListeners();

        base.OnDisabled();
    }

    private void OpenHangar()
    {
        // Settings must be assigned before the button is pressed.
        Player.SetHeliIndex(Settings.RequiredHeli);
        Close();
        Frontend.CloseView(typeof(MapScreen));
        Frontend.OpenView(typeof(HangarScreen));
    }
}
