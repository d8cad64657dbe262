/*
 * A label that shows the mission time from MissionTimerChanged as minutes and seconds, and clears
 * itself when the mission finishes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MissionTimer : MonoBehaviour
{
    private Text m_Text;

    private void Awake()
    {
        m_Text = GetComponent<Text>();
        m_Text.text = string.Empty;
        EventManager.RegisterListener(Events.MissionTimerChanged, OnMissionTimerChanged);
        EventManager.RegisterListener(Events.MissionFinished, OnMissionFinished);
    }

    private void OnDestroy()
    {
        EventManager.UnregisterListener(Events.MissionTimerChanged, OnMissionTimerChanged);
        EventManager.UnregisterListener(Events.MissionFinished, OnMissionFinished);
    }

    private void OnMissionTimerChanged(object insigator, object parameters)
    {
        // The payload is converted through double, so any boxed numeric type works. For example,
        // 125.7 seconds shows "02:05". The Minutes component drops whole hours, so 3700 seconds
        // shows "01:40".
        float seconds = (float)System.Convert.ToDouble(parameters);
        var timeSpan = TimeSpan.FromSeconds(seconds);
        
        m_Text.text = string.Format("{0:00}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
    }

    private void OnMissionFinished(object insigator, object parameters)
    {
        m_Text.text = string.Empty;
    }
}
