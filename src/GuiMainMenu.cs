/*
 * Drives the main menu as the sequence StartScreen, HangarScreen, MapScreen: next and previous
 * button events close the sending view and open its neighbour in that sequence. Each time the menu
 * is enabled, it waits one frame and then chooses the opening screen from the last level result.
 * After a won level, it also updates the player's counters and unlock state.
 */
using UnityEngine;
using System.Collections;
using System;

public class GuiMainMenu : GuiFrontend
{
    Type[] m_MenuFlow;

    protected override void OnInitialze()
    {
        // The order of this array defines what next and previous lead to.
        m_MenuFlow = new Type[] { typeof(StartScreen), typeof(HangarScreen), typeof(MapScreen) };

        EventManager.RegisterListener(Events.NextButtonPressed, OnNextButtonPressed);
        EventManager.RegisterListener(Events.PreviousButtonPressed, OnPreviousButtonPressed);
    }

    protected override void OnEnabled()
    {
        EventManager.Invoke(Events.MenuOpened, this, null);
        StartCoroutine(SolveDefaultScreens_Coroutines());
    }

    protected override void OnDisabled()
    {
        EventManager.Invoke(Events.MenuClosed, this, null);
    }

    protected override void OnStart()
    {
    }

    protected override void OnDeinitialze()
    {
        EventManager.UnregisterListener(Events.NextButtonPressed, OnNextButtonPressed);
        EventManager.UnregisterListener(Events.PreviousButtonPressed, OnPreviousButtonPressed);
    }

    private void OnNextButtonPressed(object instigator, object parameters)
    {
        // The sender's own type names both the view to close and its place in the flow; a sender
        // outside the flow is closed and nothing opens. Example: next from HangarScreen (index 1)
        // opens MapScreen, while next from MapScreen closes it and opens nothing.
        var currViewType = instigator.GetType();
        CloseView(currViewType);

        var currIndex = Array.FindIndex(m_MenuFlow, x => x == currViewType);
        if (currIndex < 0)
            return;
        currIndex++;

        if (currIndex >= m_MenuFlow.Length)
            return;

        var nextView = m_MenuFlow[currIndex];
        OpenView(nextView);
    }

    private void OnPreviousButtonPressed(object instigator, object parameters)
    {
        // Mirror of the next handler: previous from StartScreen (index 0) closes it and opens
        // nothing.
        var currViewType = instigator.GetType();
        CloseView(currViewType);

        var currIndex = Array.FindIndex(m_MenuFlow, x => x == currViewType);
        if (currIndex < 0)
            return;
        currIndex--;

        if (currIndex < 0)
            return;

        var nextView = m_MenuFlow[currIndex];
        OpenView(nextView);
    }

    IEnumerator SolveDefaultScreens_Coroutines()
    {
        yield return null;

        // No result yet means a fresh start, so the start screen opens; any other result goes
        // straight to the hangar.
        if (Game.LevelInfo.Result == LevelResult.None)
        {
            OpenView(typeof(StartScreen));
            yield break;
        }

        OpenView(typeof(HangarScreen));
        // Counters change only for a recorded level that succeeded. While any helicopter is still
        // locked, the reward popup opens and the method ends before the next level is unlocked or
        // the rate popup is considered.
        if (Game.LevelInfo.Index >= 0 && Game.LevelInfo.Result == LevelResult.Succeed)
        {
            Player.LevelsPlayed++;
            Player.LevelsSucceed++;

            // Wins made while on the paywall add to this counter, and any win off the paywall
            // resets it to zero.
            if (Player.IsOnPaywall())
                Player.LevelsSuccedOnPaywall++;
            else
                Player.LevelsSuccedOnPaywall = 0;

            //Check if we can give a new heli reward
            if (!Player.AllHeliesUnlocked())
            {
                OpenView(typeof(RewardPopup));
                yield break;
            }

            //Check if level is succeded for the first time
            var nextlevel = Game.LevelInfo.Index + 1;
            var levelAlreadyPlayed = Player.IsLevelUnlocked(nextlevel);

            if (!levelAlreadyPlayed)
                Player.SetLevelUnlocked(nextlevel);

            //Check if we need show Rate US popup
            if (Player.NeedShowRateUs())
                OpenView(typeof(RateUsPopup));
        }

    }
}
