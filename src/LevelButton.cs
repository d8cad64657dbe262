using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One level on the map: its number and image, locked until the player has unlocked the level. A
/// click starts the level, or offers a better helicopter when the level needs one not yet owned.
/// </summary>
public sealed class LevelButton : MonoBehaviour
{
    [SerializeField] private Button m_Button = null;
    [SerializeField] private Text m_LevelText = null;
    [SerializeField] private Image m_Image = null;
    [SerializeField] private Image m_LockIcon = null;

    private MapScreen m_MapScreen;
    private LevelSettings m_Settings;
    private int m_Index;

    private void Awake()
    {
        m_Button.onClick.AddListener(OnClicked);
    }

    private void OnDestroy()
    {
        m_Button.onClick.RemoveListener(OnClicked);
    }

    public void SetData(MapScreen mapScreen, LevelSettings settings, int index)
    {
        m_MapScreen = mapScreen;
        m_Settings = settings;
        m_Index = index;

        // Named by its number, so each copy can be told apart.
        name = "Level" + (index + 1);
        m_LevelText.text = (index + 1).ToString();
        m_Image.sprite = settings.Image;
        Refresh();
    }

    public void Refresh()
    {
        bool unlocked = Player.IsLevelUnlocked(m_Index);
        m_Button.interactable = unlocked;
        m_LockIcon.gameObject.SetActive(!unlocked);
    }

    private void OnClicked()
    {
        bool heliMissing = !string.IsNullOrEmpty(m_Settings.RequiredHeli) && !Player.IsHeliUnlocked(m_Settings.RequiredHeli);
        if (heliMissing)
        {
            var popup = (BuyBetterHeliPopup)m_MapScreen.Frontend.OpenView(typeof(BuyBetterHeliPopup));
            popup.Settings = m_Settings;
            return;
        }

        Game.LevelInfo.Index = m_Index;
        Game.LoadLevel(m_Settings.Level);
    }
}
