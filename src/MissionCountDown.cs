/*
 * A text label that shows the whole seconds left in the startup countdown, then "Start" for one
 * second when MissionStart arrives. After the start it shows a "Return to race area" warning
 * whenever the player leaves the area. It listens only while enabled and clears its text each time
 * it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionCountDown : MonoBehaviour
{
    private Text m_Text;
    private int m_DisplayingSeconds;
    private bool m_Started;

    private void OnEnable()
    {
        m_Text = GetComponent<Text>();
        DisplayMessage(string.Empty);
        EventManager.RegisterListener(Events.MissionStart, MissionStart);
        EventManager.RegisterListener(Events.StartupProgressChanged, StartupProgessChanged);
        EventManager.RegisterListener(Events.PlayerAreaWarningChanged, PlayerAreaWarningChanged);
    }

    private void OnDisable()
    {
        EventManager.UnregisterListener(Events.MissionStart, MissionStart);
        EventManager.UnregisterListener(Events.StartupProgressChanged, StartupProgessChanged);
        EventManager.UnregisterListener(Events.PlayerAreaWarningChanged, PlayerAreaWarningChanged);
    }

   

    private void PlayerAreaWarningChanged(object instigator, object parameters)
    {
        // Area warnings before the mission starts are ignored, so they cannot replace the
        // countdown digits.
        if (!m_Started)
        {
            return;
        }
        bool inArea = System.Convert.ToBoolean(parameters);
        if (!inArea)
        {
            DisplayMessage("Return to race area");
            return;
        }

        DisplayMessage(string.Empty);
    }

    private void MissionStart(object instigator, object parameters)
    {
        m_Started = true;
        if (!this.enabled)
        {
            return;
        }
        StartCoroutine(ShowStartText());
    }

    private void StartupProgessChanged(object instigator,object parameters)
    {
        MissionStartProgress missionStartProgress = parameters as MissionStartProgress;
        // The ceiling turns elapsed time into the digit shown. With Duration 3 and Elapsed 0.4,
        // 2.6 rounds up to 3; at Elapsed 2.1 it shows 1.
        int remainingSeconds = Mathf.CeilToInt(missionStartProgress.Duration - missionStartProgress.Elapsed);

        // The text is rewritten only when the whole-second value changes, not on every progress
        // event.
        if (m_DisplayingSeconds == remainingSeconds)
        {
            return;
        }
        m_DisplayingSeconds = remainingSeconds;

        DisplayMessage(remainingSeconds.ToString());
    }

    private void DisplayMessage(string message)
    {

        m_Text.text = message;
    }

    private System.Collections.IEnumerator ShowStartText()
    {
        DisplayMessage("Start");

        yield return new WaitForSeconds(1f);
        DisplayMessage(string.Empty);
    }
}
