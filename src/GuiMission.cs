/*
 * Mission UI frontend: it opens the HUD on start and, when the mission finished event arrives,
 * replaces the HUD with a success or failure screen.
 */
using UnityEngine;

public class GuiMission : GuiFrontend
{
    protected override void OnInitialze()
    {
        EventManager.RegisterListener(Events.MissionFinished, OnMissionFinished);
    }

    protected override void OnEnabled()
    {

    }

    protected override void OnStart()
    {
        OpenView(typeof(HUD));
    }

    protected override void OnDisabled()
    {

    }

    protected override void OnDeinitialze()
    {
        EventManager.UnregisterListener(Events.MissionFinished, OnMissionFinished);
    }
    private void OnMissionFinished(object instigator, object parameters)
    {
        CloseView(typeof(HUD));

        // The event parameter carries the result as a number. Restarted and Quit open nothing, and
        // any value other than those and Succeed shows the failure screen.
        var result = (LevelResult)System.Convert.ToInt32(parameters);

        switch (result)
        {
            case LevelResult.Succeed:
                OpenView(typeof(SucceedScreen));
                break;
            case LevelResult.Restared:
            case LevelResult.Quit:
                break;
            default:
                OpenView(typeof(FailedScreen));
                break;
        }
    }
}
