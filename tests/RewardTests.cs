/*
 * Checks what a mission's success pays and unlocks, the double-reward offer on the paywall, the
 * rate-us popup, Player's paywall rules, the coin shop's rewarded ads, the in-app purchase and the
 * analytics lines. Succeed skips the flying by raising CheckpointsFinished itself, so each test
 * starts from the menu that follows a success. Advertisement.s_Ready and Store.s_Pays are static
 * switches that the tests set to choose whether an ad is ready and whether a purchase is paid.
 * Player state is set directly before acting, as in the other test classes.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

public class RewardTests
{
    /// <summary>
    /// Plays the level to its last checkpoint and waits for the menu.
    /// </summary>
    static string Succeed(Session session, int level)
    {
        // The output offset is taken after the level has started, so only the log of the success
        // itself is returned.
        session.StartLevel(level);
        int start = session.Output.Length;
        EventManager.Invoke(Events.CheckpointsFinished, null, true);
        // The success screen shows for about three seconds before the menu loads.
        session.Run("wait 3");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        return session.Output.Substring(start);
    }

    /// <summary>
    /// The reward is the played level's, also when a later level is already unlocked.
    /// </summary>
    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void ASuccessPaysTheRewardAndUnlocksTheNextLevel(int topLevelUnlocked)
    {
        using var session = Session.Returning();
        Player.SetLevelUnlocked(topLevelUnlocked);
        // Level 2 pays 150 in both cases, and with level 2 already unlocked the raw top index
        // stays at 2.
        Succeed(session, 2);

        var shown = session.Run("show");
        Assert.Contains("HangarScreen", shown);
        Assert.Contains("RewardText: 150", shown);
        session.Run("click CloseButton", "wait 0.5");
        // Starting from 0 coins, closing the popup leaves the 150 reward.
        Assert.Equal(150, Player.GetMoney());
        Assert.Equal(2, Player.GetTopLevelUnlockedIndexRaw());
        Assert.DoesNotContain("RewardPopup", session.Run("show"));
    }

    [Fact]
    public void WithEveryHelicopterOwnedASuccessUnlocksTheNextLevelWithoutThePopup()
    {
        using var session = Session.Returning();
        // With index 3, the last of the four helicopters, owned, the success skips the reward
        // popup and the money stays at 0.
        Player.SetHeliUnlocked(3);
        Player.SetLevelUnlocked(1);
        Succeed(session, 2);

        var shown = session.Run("show");
        Assert.Contains("HangarScreen", shown);
        Assert.DoesNotContain("RewardPopup", shown);
        Assert.Equal(2, Player.GetTopLevelUnlockedIndexRaw());
        Assert.Equal(0, Player.GetMoney());
    }

    /// <summary>
    /// Level 4 needs the second helicopter, so a top level of 4 is the paywall. The offer needs a
    /// ready ad and an even count of successes there.
    /// </summary>
    [Theory]
    [InlineData(true, 2, true)]
    [InlineData(true, 1, false)]
    [InlineData(false, 2, false)]
    public void TheDoubleRewardIsOfferedOnEverySecondSuccessOnThePaywall(bool adReady, int successesOnPaywall, bool offered)
    {
        using var session = Session.Returning();
        // SetLevelUnlocked(3) makes level 4 the top level, which is the paywall, and playing level
        // 3 pays 200.
        Player.SetLevelUnlocked(3);
        // The count is set one below, because this success adds one: with 2 passed in, 1 plus 1
        // gives 2, which is even, so the ad is offered.
        Player.LevelsSuccedOnPaywall = successesOnPaywall - 1;
        Advertisement.s_Ready = adReady;
        Succeed(session, 3);

        var shown = session.Run("show");
        Assert.Contains("RewardText: 200", shown);
        Assert.Equal(offered, shown.Contains("[DoubleRewardButton]"));
        if (!offered)
            return;
        var log = session.Run("click DoubleRewardButton", "wait 0.5");
        Assert.Contains("Analytics: DoubleRewardAdClicked", log);
        // Watching the ad doubles the 200 reward to 400.
        Assert.Equal(400, Player.GetMoney());
    }

    [Fact]
    public void TheDoubleRewardIsNotOfferedOffThePaywall()
    {
        using var session = Session.Returning();
        Player.SetLevelUnlocked(1);
        Player.LevelsSuccedOnPaywall = 1;
        Succeed(session, 2);

        Assert.DoesNotContain("[DoubleRewardButton]", session.Run("show"));
        // A success off the paywall resets LevelsSuccedOnPaywall to 0.
        Assert.Equal(0, Player.LevelsSuccedOnPaywall);
    }

    [Theory]
    [InlineData("RateUsButton", true)]
    [InlineData("RemindMeLaterButton", false)]
    [InlineData("NoThanksButton", true)]
    public void TheRateUsPopupRatesRemindsADayLaterOrNeverAsksAgain(string button, bool never)
    {
        using var session = Session.Returning();
        Player.SetHeliUnlocked(1);
        Player.SetLevelUnlocked(1);
        // One earlier success plus this one makes the two successes the rate-us rule needs, and
        // owning Hornet gives the second helicopter.
        Player.LevelsSucceed = 1;
        Succeed(session, 2);
        session.Run("click CloseButton", "wait 0.5");
        Assert.Contains("RateUsPopup", session.Run("show"));

        var log = session.Run("click " + button, "wait 0.5");
        Assert.Equal(button == "RateUsButton", log.Contains("Application.OpenURL: market://details?id=com.example.helicopter"));
        if (never)
            Assert.Equal(DateTime.MaxValue, Player.NextRateUsTime);
        else
            Assert.InRange(Player.NextRateUsTime, DateTime.Now.AddHours(23), DateTime.Now.AddDays(1));
        Assert.False(Player.NeedShowRateUs());
        Assert.DoesNotContain("RateUsPopup", session.Run("show"));
    }

    [Fact]
    public void TheRateUsRuleNeedsTheTimeTwoHelicoptersAndTwoSuccesses()
    {
        using var session = Session.Returning();
        // Each step below changes one condition, starting from a state that meets the rest: two
        // successes, two helicopters and a next time already past.
        Player.LevelsSucceed = 2;
        Assert.False(Player.NeedShowRateUs());
        Player.SetHeliUnlocked(1);
        Assert.True(Player.NeedShowRateUs());
        Player.LevelsSucceed = 1;
        Assert.False(Player.NeedShowRateUs());
        Player.LevelsSucceed = 2;
        Player.NextRateUsTime = DateTime.Now.AddMinutes(1);
        Assert.False(Player.NeedShowRateUs());
    }

    [Fact]
    public void ThePaywallReportsTheLevelBeforeItAndUnlocksIgnoreWhatIsDone()
    {
        using var session = Session.Returning();
        Player.SetLevelUnlocked(3);
        // With a raw top index of 3 and only Scout owned, the player is on the paywall, and the
        // reported top index drops by one to 2.
        Assert.True(Player.IsOnPaywall());
        Assert.Equal(2, Player.GetTopLevelUnlockedIndex());

        var log = CaptureOf(session, () =>
        {
            // Neither the lower level 2 nor level 6 moves the raw top from 3, and unlocking the
            // already owned helicopter 0 also logs a warning.
            Player.SetLevelUnlocked(2);
            Player.SetLevelUnlocked(6);
            Player.SetHeliUnlocked(0);
        });
        Assert.Equal(3, Player.GetTopLevelUnlockedIndexRaw());
        Assert.Contains("Trying to finish allready finished mission", log);
        Assert.Contains("Trying to obtaine allready obtained mission", log);

        Player.SetHeliUnlocked(1);
        Assert.False(Player.IsOnPaywall());
        // Owning Hornet lifts the paywall, so the reported index matches the raw 3.
        Assert.Equal(3, Player.GetTopLevelUnlockedIndex());
    }

    static string CaptureOf(Session session, Action action)
    {
        // Returns only the log written while the action runs.
        int start = session.Output.Length;
        action();
        return session.Output.Substring(start);
    }

    [Fact]
    public void TheCoinShopPaysThreeAdsInTurnAndNeedsAReadyAd()
    {
        using var session = Session.Returning();
        session.Run("click NextButton", "wait 0.3", "click MonetizationButton", "wait 0.3");

        var shown = session.Run("show");
        // The newline right after the name shows that Ad1Button has no (disabled) mark.
        Assert.Contains("[Ad1Button]\n", shown);
        Assert.Contains("[Ad2Button] (disabled)", shown);
        Assert.Contains("<Ad2LockIcon>", shown);
        // Clicking Ad1 makes Ad2 clickable at once, so both ads pay, 50 and then 75.
        var log = session.Run("click Ad1Button", "click Ad2Button", "wait 0.5");
        Assert.Contains("Analytics: RewardAdClicked", log);
        Assert.Equal(50 + 75, Player.GetMoney());
        shown = session.Run("show");
        Assert.Contains("<Ad1CompletedIcon>", shown);
        Assert.Contains("[Ad3Button]\n", shown);

        session.Run("click Ad3Button", "wait 0.1");
        // The third ad completes the cycle, and RewardAdsCount is back to 1 with Ad1 open again.
        Assert.Equal(1, Player.RewardAdsCount);
        Assert.Contains("[Ad1Button]\n", session.Run("show"));

        Advertisement.s_Ready = false;
        // With no ad ready, Ad1 is replaced by a not-available notice after a short wait.
        shown = session.Run("wait 0.1", "show");
        Assert.DoesNotContain("[Ad1Button]", shown);
        Assert.Contains("<Ad1NotAviableText>", shown);
    }

    [Fact]
    public void AnUnpaidPurchaseFailsAndAPaidOneUnlocksTheLastHelicopterForGood()
    {
        var session = Session.Returning();
        session.Run("click NextButton", "wait 0.3", "click MonetizationButton", "wait 0.3");

        var log = session.Run("click PurchaseButton", "wait 0.3");
        // Store does not pay until s_Pays is set, so the first purchase fails as unpaid, logs
        // IAPFailed and opens a popup.
        Assert.Contains("unpaid", log);
        Assert.Contains("Analytics: IAPFailed", log);
        Assert.Contains("IAPFailedPopup", session.Run("show"));
        Assert.False(Player.HasIAP);

        session.Run("click CloseButton", "wait 0.3");
        Store.s_Pays = true;
        log = session.Run("click PurchaseButton", "wait 0.5");
        Assert.Contains("Analytics: IAPSucceed", log);
        // A paid purchase unlocks every helicopter and selects Phantom, index 3.
        Assert.True(Player.AllHeliesUnlocked());
        Assert.Equal(3, Player.GetHeliIndex());
        Assert.Equal("Phantom", session.Shown("NameText:"));

        using (session = session.Restart())
        {
            // HasIAP and the unlock are still there after a Restart, so both are saved.
            Assert.True(Player.HasIAP);
            Assert.True(Player.IsHeliUnlocked(3));
        }
    }

    [Fact]
    public void GameEventsReachTheAnalyticsServiceWithTheirData()
    {
        using var session = Session.Returning();
        Player.SetLevelUnlocked(2);

        var log = session.Run("click NextButton", "wait 0.3", "click MonetizationButton", "wait 0.3", "click CloseButton", "wait 0.3");
        // TopLevelUnlocked is 3 here after SetLevelUnlocked(2), one above the raw index.
        Assert.Contains("Analytics: MonetizationButtonClicked {TopLevelUnlocked=3, HasAdReady=True}", log);
        log = session.Run("click NextButton", "wait 0.3", "click Level2", "wait 3.5");
        // Leaving the menu logs how long it was open and its average frame rate.
        Assert.Matches(@"Analytics: MenuClosed \{Time=[0-9.]+, AvarageFPS=[0-9.]+\}", log);
        Assert.Contains("Analytics: LevelStart {HeliIndex=1, LevelIndex=2}", log);

        log = CaptureOf(session, () => EventManager.Invoke(Events.HeliCrashed, null));
        // A crash logs the time, the frame rate, level index 2, 0 checkpoints passed and the
        // Crashed reason.
        Assert.Matches(@"Analytics: LevelFailed \{Time=[0-9.]+, AvarageFPS=[0-9.]+, LevelIndex=2, CheckPointsCount=0, Reason=Crashed\}", log);
    }
}
