/*
 * Hangar menu view that shows the player's selected helicopter with its stats, type, lock state
 * and price, along with unlock counters and an animated money counter. The button handlers only
 * change the player's selected index or spend money and do not redraw. Redrawing happens in the
 * handlers for the heli changed and money changed events. Enabling the view raises hangar open,
 * which the hangar model listens to, and reads fresh money and selection from Player. Disabling
 * stops the money animation and raises hangar closed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public sealed class HangarScreen : MenuView
{
    [SerializeField] private Button m_PreviousHeliButton = null;
    [SerializeField] private Button m_NextHeliButton = null;
    [SerializeField] private Button m_BuyButton = null;

    [Header("Info")]
    [SerializeField] private Image m_LockedIcon = null;
    [SerializeField] private Text m_NameText = null;
    [SerializeField] private Text m_HeliIndexText = null;
    [SerializeField] private Text m_LevelIndexText = null;

    [SerializeField] private HeliInfo m_SpeedInfo;
    [SerializeField] private HeliInfo m_AccInfo;
    [SerializeField] private HeliInfo m_ControlsInfo;
    [SerializeField] private HeliInfo m_RatingInfo;


    [Header("Type")]
    [SerializeField] private Image m_BasicSelected;
    [SerializeField] private Image m_MediumSelected;
    [SerializeField] private Image m_HeavySelected;
    [SerializeField] private Image m_LimitedSelected;

    [Header("HeliPrice")]
    [SerializeField] private RectTransform m_Price;
    [SerializeField] private Text m_PriceText;
    [SerializeField] private RectTransform m_UnlockPreviousHeliFirstText;

    [Header("Money")]
    [SerializeField] private Button m_MonetizationButton;
    [SerializeField] private RectTransform m_MoneyBox;

    [SerializeField] private Text m_MoneyText;
    [SerializeField] private AudioClip m_MoneyChangedAudio;
    /// <summary>
    /// Minimum number of seconds between coin sounds while the money counter animates.
    /// </summary>
    [SerializeField] private float m_CoinSoundMinDelay = 0.1f;

    Coroutine m_ChangeMoneyCoroutine;
    private float m_NextCoinSound = 0;
    /// <summary>
    /// The number currently displayed, which the count animation moves toward the real balance.
    /// </summary>
    private int m_CurrentMoneyShowed;

    protected override void OnInitialze()
    {
        base.OnInitialze();

        m_PreviousHeliButton.onClick.AddListener(OnPreviousHeliClicked);
        m_NextHeliButton.onClick.AddListener(OnNextHeliClicked);
        m_BuyButton.onClick.AddListener(OnBuyButtonClicked);
        m_MonetizationButton.onClick.AddListener(OnMonetizationButtonClicked);

        EventManager.RegisterListener(Events.HeliChanged, OnHeliChanged);
        EventManager.RegisterListener(Events.HeliUnlocked, OnHeliUnlocked);
        EventManager.RegisterListener(Events.MoneyChanged, OnMoneyChanged);
    }

    protected override void OnEnabled()
    {
        base.OnEnabled();

        EventManager.Invoke(Events.HangarOpen, this, null);
        m_CurrentMoneyShowed = Player.GetMoney();
        m_MoneyText.text = m_CurrentMoneyShowed.ToString("N0");
        var heliIndex = Player.GetHeliIndex();
        SetHeliInfo(heliIndex);
    }

    protected override void OnDisabled()
    {
        base.OnDisabled();
        // Stopping the animation leaves the shown number mid count; OnEnabled reads it again from
        // Player.
        if (m_ChangeMoneyCoroutine != null)
            StopCoroutine(m_ChangeMoneyCoroutine);
        EventManager.Invoke(Events.HangarClosed, this, null);
    }

    protected override void OnDeinitialze()
    {
        base.OnDeinitialze();

        m_PreviousHeliButton.onClick.RemoveAllListeners();
        m_NextHeliButton.onClick.RemoveAllListeners();
        m_BuyButton.onClick.RemoveAllListeners();

        EventManager.UnregisterListener(Events.HeliChanged, OnHeliChanged);
        EventManager.UnregisterListener(Events.HeliUnlocked, OnHeliUnlocked);
        EventManager.UnregisterListener(Events.MoneyChanged, OnMoneyChanged);
    }

    private void OnPreviousHeliClicked()
    {
        var heliIndex = Player.GetHeliIndex();
        // No bounds check here; SetHeliInfo disables these buttons at either end of the list.
        Player.SetHeliIndex(heliIndex - 1);
    }

    private void OnNextHeliClicked()
    {
        var heliIndex = Player.GetHeliIndex();
        Player.SetHeliIndex(heliIndex + 1);
    }

    private void OnBuyButtonClicked()
    {
        var heliIndex = Player.GetHeliIndex();

        var heli = Game.HeliSettings[heliIndex];
        var currMoney = Player.GetMoney();

        // With enough money, the price is subtracted and the helicopter unlocked. Otherwise the
        // not-enough-money event is raised and the monetization popup opens over this view.
        if (currMoney >= heli.Price)
        {
            Player.AddMoney(-heli.Price);
            Player.SetHeliUnlocked(heliIndex);
        }
        else
        {
            EventManager.Invoke(Events.MonetizationNotEnoughMoney, this, null);
            Frontend.OpenView(typeof(MonetizationPopup));
        }

    }

    private void OnHeliChanged(object instigator, object parameters)
    {
        // The event parameter is the newly selected helicopter index.
        var heliIndex = System.Convert.ToInt32(parameters);
        SetHeliInfo(heliIndex);
    }

    private void OnMonetizationButtonClicked()
    {
        EventManager.Invoke(Events.MonetizationButtonClicked, this, null);
        Frontend.OpenView(typeof(MonetizationPopup));
    }

    private void OnHeliUnlocked(object instigator, object parameters)
    {
    }

    private void OnMoneyChanged(object instigator, object parameters)
    {
        var currMoney = Player.GetMoney();

        if (m_ChangeMoneyCoroutine != null)
            StopCoroutine(m_ChangeMoneyCoroutine);

        m_ChangeMoneyCoroutine = StartCoroutine(ChangeMoney_Coroutine(currMoney));
    }

    private void SetHeliInfo(int index)
    {
        var unlockedAllHelis = Player.AllHeliesUnlocked();
        m_MonetizationButton.gameObject.SetActive(!unlockedAllHelis);
        m_MoneyBox.gameObject.SetActive(!unlockedAllHelis);

        var heliSettings = Game.HeliSettings;
        var allHelisCount = heliSettings.Count;

        // Only the upper end is clamped: an index past the last helicopter shows the last one.
        index = Mathf.Min(index, allHelisCount - 1);

        var heliSetting = Game.HeliSettings[index];

        // Scans down from allHelisCount to 1 for the highest unlocked index. Index 0 is not
        // checked, so with nothing above 0 unlocked the count stays 0 and displays as 1. Example:
        // five helicopters with indices 0 to 2 unlocked gives 2, displayed as 3 / 5.
        int currentUnlockedHeliCount = 0;
        for (int i = allHelisCount; i > 0; i--)
        {
            var unlocked = Player.IsHeliUnlocked(i);
            if (!unlocked)
                continue;
            currentUnlockedHeliCount = i;
            break;
        }

        m_NameText.text = heliSetting.Name;
        m_HeliIndexText.text = string.Format("{0} / {1}", currentUnlockedHeliCount + 1, allHelisCount);
        var levelSettings = Game.LevelSettings;
        // The level counter shows the player's top unlocked level index plus one over the total
        // number of levels.
        m_LevelIndexText.text = string.Format("{0} / {1}", Player.TopLevelUnlockedIndex + 1, levelSettings.Count);

        m_SpeedInfo.SetValue(heliSetting.Properties.Speed);
        m_AccInfo.SetValue(heliSetting.Properties.Acceleration);
        m_ControlsInfo.SetValue(heliSetting.Properties.Controls);
        m_RatingInfo.SetValue(heliSetting.Properties.Overall);

        bool isInitial = index == 0;
        m_PreviousHeliButton.interactable = !isInitial;
        m_NextHeliButton.interactable = index < allHelisCount - 1;

        // Every state-dependent widget is hidden first, then one branch below turns on what
        // applies. An unlocked helicopter shows the next button, and a locked one with a locked
        // predecessor shows the lock and a hint. Otherwise it shows the lock, the buy button and
        // the price.
        m_BuyButton.gameObject.SetActive(false);
        m_LockedIcon.gameObject.SetActive(false);
        m_NextButton.gameObject.SetActive(false);
        m_Price.gameObject.SetActive(false);
        m_UnlockPreviousHeliFirstText.gameObject.SetActive(false);

        SetHeliTypeSelected(heliSetting);

        bool currHeliUnlocked = Player.IsHeliUnlocked(index);
        if (currHeliUnlocked)
        {
            m_NextButton.gameObject.SetActive(true);
            return;
        }

        m_LockedIcon.gameObject.SetActive(true);

        // The first helicopter has no predecessor, so when index 0 is locked it can be bought.
        bool previousHeliUnlocked = index > 0 ? Player.IsHeliUnlocked(index - 1) : true;
        if (!previousHeliUnlocked)
        {
            m_UnlockPreviousHeliFirstText.gameObject.SetActive(true);
            return;
        }

        m_BuyButton.gameObject.SetActive(true);
        m_Price.gameObject.SetActive(true);
        m_PriceText.text = heliSetting.Price.ToString("N0");

    }

    private void SetHeliTypeSelected(HeliSettings heliSettings)
    {
        // All markers are cleared first, so a type not listed below shows none.
        m_BasicSelected.gameObject.SetActive(false);
        m_MediumSelected.gameObject.SetActive(false);
        m_HeavySelected.gameObject.SetActive(false);
        m_LimitedSelected.gameObject.SetActive(false);

        switch (heliSettings.HeliType)
        {
            case HeliType.Basic:
                m_BasicSelected.gameObject.SetActive(true);
                break;
            case HeliType.Medium:
                m_MediumSelected.gameObject.SetActive(true);
                break;
            case HeliType.Heavy:
                m_HeavySelected.gameObject.SetActive(true);
                break;
            case HeliType.Limited:
                m_LimitedSelected.gameObject.SetActive(true);
                break;
        }
    }

    IEnumerator ChangeMoney_Coroutine(int desiredValue)
    {
        // When adding, the target is desired + 0.5 so the floored value can reach desired from
        // below. When subtracting, flooring reaches desired once the float drops under desired +
        // 1. Example: from 100 to 200, each frame Lerp closes 2 × deltaTime of the gap to 200.5,
        // and the loop ends when the floor reaches 200.
        var addingMoney = desiredValue > m_CurrentMoneyShowed;
        float currentMoneyShowedFloat = m_CurrentMoneyShowed;
        float currentDesiredValue = desiredValue;
        currentDesiredValue += addingMoney ? 0.5f: 0;

        while (m_CurrentMoneyShowed != desiredValue)
        {
            currentMoneyShowedFloat = Mathf.Lerp(currentMoneyShowedFloat, currentDesiredValue, 2 * Time.deltaTime);

            int newMoneyShowedInt = Mathf.FloorToInt(currentMoneyShowedFloat);

            if (m_CurrentMoneyShowed != newMoneyShowedInt)
            {
                // Coin sounds are throttled to at most one every m_CoinSoundMinDelay seconds,
                // however many steps the count makes.
                if (m_NextCoinSound < Time.timeSinceLevelLoad)
                {
                    Frontend.PlayOneShot(m_MoneyChangedAudio);
                    m_NextCoinSound = Time.timeSinceLevelLoad + m_CoinSoundMinDelay;
                }
                m_CurrentMoneyShowed = newMoneyShowedInt;
            }

            m_MoneyText.text = m_CurrentMoneyShowed.ToString("N0");
            yield return null;
        }

    }
}
