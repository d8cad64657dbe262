/*
 * A popup offering a purchase and three rewarded ads. A successful purchase unlocks and selects
 * the last helicopter in Game.HeliSettings and then closes; a failed one opens IAPFailedPopup.
 * Each ad slot's reward comes from the settings of the player's top unlocked level. Each slot's
 * state comes from the number of reward ads watched and is refreshed on enable and after every
 * watched ad.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class MonetizationPopup : PopupView
{
    [SerializeField] private AdBehavior m_Ad1;
    [SerializeField] private AdBehavior m_Ad2;
    [SerializeField] private AdBehavior m_Ad3;
    
    

    protected override void OnEnabled()
    {
        base.OnEnabled();
        FillAdButtons();
    }

    public void OnIAPSucceed(Product product)
    {
        Player.HasIAP = true;
        Player.SetHeliUnlocked(Game.HeliSettings.Count - 1);
        Player.SetHeliIndex(Game.HeliSettings.Count - 1);
        EventManager.Invoke(Events.IAPSucceed, this);
        Close();
    }

    public void OnIAPFailed()
    {
        EventManager.Invoke(Events.IAPFailed, this);
        Frontend.OpenView(typeof(IAPFailedPopup));
    }
    /// <summary>
    /// Slots are numbered 1 to 3 and compared with Player.RewardAdsCount. With a count of 2, slot 1
    /// is Completed, slot 2 Active and slot 3 Locked.
    /// </summary>
    private AdBehavior.EState GetAdState(int index)
    {
        int rewardADsCount = Player.RewardAdsCount;
        if (index == rewardADsCount)
        {
            return AdBehavior.EState.Active;
        }

        if (index > rewardADsCount)
        {
            return AdBehavior.EState.Locked;
        }

      

        return AdBehavior.EState.Completed;
    }

    private void OnAdWatched()
    {
        // The event carries the count before the increment. Refilling afterwards moves the Active
        // state to the next slot.
        EventManager.Invoke(Events.RewardAdClicked, this, Player.RewardAdsCount);
        Player.IncremetRewardAdsIndex();
        FillAdButtons();
    }

    private void FillAdButtons()
    {
        var levelIndex = Player.GetTopLevelUnlockedIndex();
        var levelSettings = Game.LevelSettings[levelIndex];

        //Ad1
        var info = new AdBehavior.Info()
        {
            Reward = levelSettings.Ad1Reward,
            State = GetAdState(1),
        };
        m_Ad1.Set(info, OnAdWatched);
        //Ad2
        var infoAd2 = new AdBehavior.Info()
        {
            Reward = levelSettings.Ad2Reward,
            State = GetAdState(2),
        };
        m_Ad2.Set(infoAd2, OnAdWatched);

        //Ad3
        var infoAd3 = new AdBehavior.Info()
        {
            Reward = levelSettings.Ad3Reward,
            State = GetAdState(3),
        };
        m_Ad3.Set(infoAd3, OnAdWatched);
    }
}
