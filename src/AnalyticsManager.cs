/*
 * Turns game events from EventManager into Unity Analytics custom events, subscribing in Awake and
 * unsubscribing in OnDestroy. Each handler clears one shared dictionary, fills it with that
 * event's parameters and sends it under a fixed event name, so data from one event does not carry
 * into the next. Between events the component keeps a checkpoint count and an average frame rate
 * updated in Update, and both are restarted when a level starts. The count is reported on a failed
 * level, while the average is reported when the menu closes and when a level ends. Level and
 * helicopter indices are sent one-based.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;

public sealed class AnalyticsManager : MonoBehaviour
{
    /// <summary>
    /// Event names passed to Analytics.CustomEvent; renaming one sends later events under a
    /// different name than earlier data.
    /// </summary>
    private const string LEVEL_START                = "LevelStart";
    private const string LEVEL_SUCCEED              = "LevelSucceed";
    private const string LEVEL_FAILED               = "LevelFailed";
    private const string MENU_CLOSED                = "MenuClosed";
    private const string REWARD_AD_CLICKED          = "RewardAdClicked";
    private const string DOUBLE_REWARD_AD_CLICKED   = "DoubleRewardAdClicked";
    private const string HELI_UNLOCKED              = "HeliUnlocked";
    private const string MONETIZATION_BUTTON_CLICKED = "MonetizationButtonClicked";
    private const string MONETIZATION_NOT_ENOUGH_MONEY = "MonetizationNotEnoughMoney";
    private const string MONETIZATION_IAP_SUCCEED   = "IAPSucceed";
    private const string MONETIZATION_IAP_FAILED    = "IAPFailed";


    /// <summary>
    /// Parameter keys used inside each event's dictionary.
    /// </summary>
    private const string LEVEL_INDEX                = "LevelIndex";
    private const string AVARAGE_FPS                = "AvarageFPS";
    private const string GAME_TIME                  = "Time";
    private const string HELI_INDEX                 = "HeliIndex";
    private const string REASON                     = "Reason";
    private const string CHECK_POINTS_COUNT         = "CheckPointsCount";
    private const string TOP_LEVEL_UNLOCKED         = "TopLevelUnlocked";
    private const string HAS_AD_READY               = "HasAdReady";

    /// <summary>
    /// Reused for every event: each handler clears it first and then adds its own keys, so Add
    /// never meets a key left over from an earlier event.
    /// </summary>
    private Dictionary<string, object> m_EventData;

    /// <summary>
    /// Frames sampled into m_CurrentAvgFPS since the last reset; zero means the next sampled frame
    /// seeds the average.
    /// </summary>
    private uint  m_FrameCount;
    /// <summary>
    /// Checkpoints reached since the last level start, sent only with a failed level.
    /// </summary>
    private int   m_CheckPointsCount;
    private float m_CurrentAvgFPS;

    public void Awake()
    {
        EventManager.RegisterListener(Events.MissionStart, OnLevelStart);
        EventManager.RegisterListener(Events.MissionFinished, OnMissionFinished);
        EventManager.RegisterListener(Events.CheckpointActivated, OnCheckPointActivated);
        EventManager.RegisterListener(Events.MenuOpened, OnMenuOpened);
        EventManager.RegisterListener(Events.MenuClosed, OnMenuClosed);
        EventManager.RegisterListener(Events.RewardAdClicked, OnRewardAdClicked);
        EventManager.RegisterListener(Events.DoubleRewardAdClicked, OnDoubleRewardAdClicked);
        EventManager.RegisterListener(Events.HeliUnlocked, OnHeliUnlocked);
        EventManager.RegisterListener(Events.MonetizationButtonClicked, OnMonetizationButtonClicked);
        EventManager.RegisterListener(Events.MonetizationNotEnoughMoney, OnMonetizationNotEnoughMoney);
        EventManager.RegisterListener(Events.IAPSucceed, OnIAPSucceed);
        EventManager.RegisterListener(Events.IAPFailed, OnIAPFailed);

        // Capacity 10 covers the five keys that the largest event, a failed level, adds.
        m_EventData = new Dictionary<string, object>(10);
    }

    private void OnDestroy()
    {
        // Removes each of the twelve handlers added in Awake, pair for pair.
        EventManager.UnregisterListener(Events.MissionStart, OnLevelStart);
        EventManager.UnregisterListener(Events.MissionFinished, OnMissionFinished);
        EventManager.UnregisterListener(Events.CheckpointActivated, OnCheckPointActivated);
        EventManager.UnregisterListener(Events.MenuOpened, OnMenuOpened);
        EventManager.UnregisterListener(Events.MenuClosed, OnMenuClosed);
        EventManager.UnregisterListener(Events.RewardAdClicked, OnRewardAdClicked);
        EventManager.UnregisterListener(Events.DoubleRewardAdClicked, OnDoubleRewardAdClicked);
        EventManager.UnregisterListener(Events.HeliUnlocked, OnHeliUnlocked);
        EventManager.UnregisterListener(Events.MonetizationButtonClicked, OnMonetizationButtonClicked);
        EventManager.UnregisterListener(Events.MonetizationNotEnoughMoney, OnMonetizationNotEnoughMoney);
        EventManager.UnregisterListener(Events.IAPSucceed, OnIAPSucceed);
        EventManager.UnregisterListener(Events.IAPFailed, OnIAPFailed);
    }

    private void OnMonetizationNotEnoughMoney(object instigator, object parameters)
    {
        m_EventData.Clear();
        // The raw unlocked index is zero-based, so an index of 0 is sent as 1.
        m_EventData.Add(TOP_LEVEL_UNLOCKED, Player.GetTopLevelUnlockedIndexRaw() + 1);
        m_EventData.Add(HAS_AD_READY, Game.Monetization.IsAdReady());

        Analytics.CustomEvent(MONETIZATION_NOT_ENOUGH_MONEY, m_EventData);
    }

    private void OnMonetizationButtonClicked(object instigator, object parameters)
    {
        m_EventData.Clear();
        m_EventData.Add(TOP_LEVEL_UNLOCKED, Player.GetTopLevelUnlockedIndexRaw() + 1);
        m_EventData.Add(HAS_AD_READY, Game.Monetization.IsAdReady());

        Analytics.CustomEvent(MONETIZATION_BUTTON_CLICKED, m_EventData);
    }

    private void OnHeliUnlocked(object instigator, object parameters)
    {
        m_EventData.Clear();
        m_EventData.Add(TOP_LEVEL_UNLOCKED, Player.GetTopLevelUnlockedIndexRaw() + 1);
        Analytics.CustomEvent(HELI_UNLOCKED, m_EventData);
    }

    private void OnDoubleRewardAdClicked(object instigator, object parameters)
    {
        m_EventData.Clear();
        m_EventData.Add(TOP_LEVEL_UNLOCKED, Player.GetTopLevelUnlockedIndexRaw() + 1);
        Analytics.CustomEvent(DOUBLE_REWARD_AD_CLICKED, m_EventData);
    }

    private void OnRewardAdClicked(object instigator, object parameters)
    {
        m_EventData.Clear();
        m_EventData.Add(TOP_LEVEL_UNLOCKED, Player.GetTopLevelUnlockedIndexRaw() + 1);
        Analytics.CustomEvent(REWARD_AD_CLICKED, m_EventData);
    }

    private void OnMenuClosed(object instigator, object parameters)
    {
        m_EventData.Clear();
        m_EventData.Add(GAME_TIME, Time.timeSinceLevelLoad);
        m_EventData.Add(AVARAGE_FPS, m_CurrentAvgFPS);
        Analytics.CustomEvent(MENU_CLOSED, m_EventData);
    }

    private void OnMenuOpened(object instigator, object parameters)
    {
        // Restarts the frame average, so the value sent on MenuClosed covers only frames sampled
        // since the menu opened.
        m_FrameCount = 0;
    }

    private void OnCheckPointActivated(object instigator, object parameters)
    {
        m_CheckPointsCount += 1;
    }

    private void OnMissionFinished(object instigator, object parameters)
    {
        // A negative level index sends nothing, the same check OnLevelStart makes.
        if (Game.LevelInfo.Index < 0) return;

        m_EventData.Clear();
        m_EventData.Add(GAME_TIME, Time.timeSinceLevelLoad);
        m_EventData.Add(AVARAGE_FPS, m_CurrentAvgFPS);
        m_EventData.Add(LEVEL_INDEX, Game.LevelInfo.Index + 1);

        // parameters carries the LevelResult boxed as a number or as the enum itself;
        // Convert.ToInt32 accepts either before the cast back to LevelResult.
        LevelResult result = (LevelResult)System.Convert.ToInt32(parameters);
        bool is_success = result == LevelResult.Succeed;
        if (is_success)
        {
            Analytics.CustomEvent(LEVEL_SUCCEED, m_EventData);
        }
        else
        {
            // Only failures report how many checkpoints were reached and the result value itself
            // as the reason.
            m_EventData.Add(CHECK_POINTS_COUNT, m_CheckPointsCount);
            m_EventData.Add(REASON, result);
            Analytics.CustomEvent(LEVEL_FAILED, m_EventData);
        }
    }

    private void OnLevelStart(object instigator, object parameters)
    {
        if (Game.LevelInfo.Index < 0) return;

        // Both counters restart so a level that ends reports only this attempt's checkpoints and
        // frame rate.
        m_CheckPointsCount = 0;
        m_FrameCount       = 0;

        m_EventData.Clear();
        m_EventData.Add(HELI_INDEX, Player.GetHeliIndex() + 1);
        m_EventData.Add(LEVEL_INDEX, Game.LevelInfo.Index + 1);

        Analytics.CustomEvent(LEVEL_START, m_EventData);
    }

    public void Update()
    {
        UpdateCumulativeMovingAverageFPS();
    }

    private void UpdateCumulativeMovingAverageFPS()
    {
        // Frames shorter than 10 ms, that is above 100 FPS, are left out of the average;
        // unscaledDeltaTime keeps time scaling such as slow motion or pause from changing the
        // measured rate.
        if(Time.unscaledDeltaTime < 0.01f)
        {
            return;
        }

        if (m_FrameCount == 0)
        {
            // The first sampled frame after a reset seeds the average with its own rate.
            m_CurrentAvgFPS = 1.0f / Time.unscaledDeltaTime;
            m_FrameCount++;
            return;
        }

        m_FrameCount++;
        var fps         = 1.0f / Time.unscaledDeltaTime;
        // Cumulative moving average, new = old + (fps - old) / n. With old 60, n 2 and a 30 FPS
        // frame: 60 + (30 - 60) / 2 = 45.
        m_CurrentAvgFPS = m_CurrentAvgFPS + (fps - m_CurrentAvgFPS) / m_FrameCount;
    }

    private void OnIAPSucceed(object instigator, object parameters)
    {
        m_EventData.Clear();
        // Purchases report only the one-based level index that is current when the purchase result
        // arrives.
        m_EventData.Add(LEVEL_INDEX, Game.LevelInfo.Index + 1);

        Analytics.CustomEvent(MONETIZATION_IAP_SUCCEED, m_EventData);
    }

    private void OnIAPFailed(object instigator, object parameters)
    {
        m_EventData.Clear();
        m_EventData.Add(LEVEL_INDEX, Game.LevelInfo.Index + 1);

        Analytics.CustomEvent(MONETIZATION_IAP_FAILED, m_EventData);
    }
}
