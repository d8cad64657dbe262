/*
 * Keeps one checkpoint lit at a time and runs the mission clock through EventManager. MissionStart
 * loads m_TimeLimit, Update counts it down with Time.deltaTime, and MissionFinished stops it. Each
 * frame the clock runs raises MissionTimerChanged with the time left, and reaching zero raises
 * MissionTimeOut once. A CheckpointActivated event sent by the current checkpoint moves on to the
 * next one. After the last, CheckpointsFinished is raised with true.
 */
using UnityEngine;

/// <summary>
/// Lights the level's checkpoints one at a time, in order, and times the mission from its start.
/// </summary>
public sealed class CheckpointController : MonoBehaviour
{
    [SerializeField] private Checkpoint[] m_Checkpoints = null;
    [SerializeField] private float m_TimeLimit = 60f;

    /// <summary>
    /// Null once the last checkpoint has been passed.
    /// </summary>
    public static Checkpoint CurrentCheckpoint { get; private set; }

    /// <summary>
    /// m_CurrentIndex holds the position of CurrentCheckpoint in m_Checkpoints.
    /// </summary>
    private int m_CurrentIndex;
    private float m_TimeLeft;
    private bool m_TimerRunning;

    private void Awake()
    {
        EventManager.RegisterListener(Events.CheckpointActivated, OnCheckpointActivated);
        EventManager.RegisterListener(Events.MissionStart, OnMissionStart);
        EventManager.RegisterListener(Events.MissionFinished, OnMissionFinished);
    }

    private void Start()
    {
        // Start runs after every checkpoint's Awake, which SetActive and SetInactive need.
        for (int i = 0; i < m_Checkpoints.Length; i++)
            m_Checkpoints[i].SetInactive();

        m_CurrentIndex = 0;
        // Needs at least one checkpoint, because an empty array throws here.
        CurrentCheckpoint = m_Checkpoints[0];
        CurrentCheckpoint.SetActive();
    }

    private void Update()
    {
        if (!m_TimerRunning)
            return;

        // The clamp makes the last frame report exactly 0. With 0.01 left and a delta of 0.02, the
        // time becomes 0 and the mission times out.
        m_TimeLeft = Mathf.Max(0f, m_TimeLeft - Time.deltaTime);
        EventManager.Invoke(Events.MissionTimerChanged, this, m_TimeLeft);
        if (m_TimeLeft > 0f)
            return;

        // Stopping the clock before the event makes MissionTimeOut fire only once.
        m_TimerRunning = false;
        EventManager.Invoke(Events.MissionTimeOut, this);
    }

    private void OnDestroy()
    {
        EventManager.UnregisterListener(Events.CheckpointActivated, OnCheckpointActivated);
        EventManager.UnregisterListener(Events.MissionStart, OnMissionStart);
        EventManager.UnregisterListener(Events.MissionFinished, OnMissionFinished);
    }

    private void OnCheckpointActivated(object instigator, object parameters)
    {
        // Only the current checkpoint counts.
        if (CurrentCheckpoint == null || !ReferenceEquals(instigator, CurrentCheckpoint))
            return;

        CurrentCheckpoint.SetInactive();
        // With three checkpoints, passing index 2 raises the index to 3. CurrentCheckpoint becomes
        // null and CheckpointsFinished is raised.
        m_CurrentIndex++;
        if (m_CurrentIndex < m_Checkpoints.Length)
        {
            CurrentCheckpoint = m_Checkpoints[m_CurrentIndex];
            CurrentCheckpoint.SetActive();
            return;
        }

        CurrentCheckpoint = null;
        EventManager.Invoke(Events.CheckpointsFinished, this, true);
    }

    private void OnMissionStart(object instigator, object parameters)
    {
        m_TimeLeft = m_TimeLimit;
        m_TimerRunning = true;
    }

    private void OnMissionFinished(object instigator, object parameters)
    {
        m_TimerRunning = false;
    }
}
