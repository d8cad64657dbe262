/*
 * End-of-level popup that shows the level's reward and, on some paywall runs when an ad is ready,
 * a button that doubles the reward for watching an ad.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardPopup : PopupView {

    [SerializeField]
    private Text m_RewardText;

    [SerializeField]
    private Button m_DoubleRewardButton;

    /// <summary>
    /// Pays the reward of the level just played.
    /// </summary>
    protected override void OnClose() {
        
        // The reward comes from the settings of the level just played; closing then unlocks the
        // next level and may open the rate prompt.
        int reward = Game.LevelSettings[Game.LevelInfo.Index].Reward;
        Player.AddMoney(reward);

        int unlockedIndex = Game.LevelInfo.Index + 1; //advance to next level
        bool levelAllreadyUnlocked = Player.IsLevelUnlocked(unlockedIndex);
        // Checking first avoids the error log from SetLevelUnlocked when an earlier level is
        // replayed; past the last level, SetLevelUnlocked does nothing.
        if( !levelAllreadyUnlocked ) {
            Player.SetLevelUnlocked(unlockedIndex);
        }

        if( Player.NeedShowRateUs() ) {
            Frontend.OpenView(typeof(RateUsPopup));
        }
    }

    protected override void OnInitialze() {
        base.OnInitialze();
        m_DoubleRewardButton.onClick.AddListener(OnDoubleRewardClick);
    }

    protected override void OnEnabled() {
        base.OnEnabled();

        int reward = Game.LevelSettings[Game.LevelInfo.Index].Reward;
        m_RewardText.text = reward.ToString("N0");

        bool showDoubleReward = ShowDoubleReward();
        m_DoubleRewardButton.gameObject.SetActive(showDoubleReward);
    }

    protected override void OnDisabled() {
        base.OnDisabled();
    }

    private bool ShowDoubleReward() {
        bool advReady = Game.Monetization.IsAdReady();
        if( !advReady ) {
            return false;
        }

        bool onPaywall = Player.IsOnPaywall();
        if( !onPaywall ) {
            return false;
        }

        // Shown only on every second paywall success: counts 2, 4 and 6 pass, while 0, 1 and 3 do
        // not.
        if( Player.LevelsSuccedOnPaywall <= 0 ) {
            return false;
        }

        if( Player.LevelsSuccedOnPaywall % 2 != 0 ) {
            return false;
        }

        return true;
    }

    private void OnDoubleRewardClick() {

        int reward = Game.LevelSettings[Game.LevelInfo.Index].Reward;
        EventManager.Invoke(Events.DoubleRewardAdClicked, this, reward);
        Game.Monetization.ShowAd(OnDoubleRewardWatched, OnDoubeRewardNotWatched);
    }

    /// <summary>
    /// The reward is added once here and again by OnClose inside Close, so a reward of 100 pays 200
    /// in total.
    /// </summary>
    private void OnDoubleRewardWatched() {
        int reward = Game.LevelSettings[Game.LevelInfo.Index].Reward;
        Player.AddMoney(reward);
        Close();
    }

    /// <summary>
    /// If the ad is not watched, the popup stays open and pays only the normal reward when it
    /// closes.
    /// </summary>
    private void OnDoubeRewardNotWatched() {
        
    }
}
