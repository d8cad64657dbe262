/*
 * Checkpoint that swaps between active and inactive visuals and enables its trigger collider only
 * while active. Anything entering the trigger raises CheckpointActivated with the checkpoint as
 * instigator.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    [SerializeField]
    private GameObject m_Active;
    [SerializeField]
    private GameObject m_Inactive;

    private Renderer[] m_Renderers;
    private Collider m_Collider;

    /// <summary>
    /// Needs Awake to have run first, since m_Collider is looked up there.
    /// </summary>
    public void SetActive()
    {
        m_Active.SetActive(true);
        m_Inactive.SetActive(false);
        m_Collider.enabled = true;
    }

    public void SetInactive()
    {
        m_Active.SetActive(false);
        m_Inactive.SetActive(true);
        m_Collider.enabled = false;
    }

    private void Awake()
    {
        m_Collider = GetComponent<Collider>();
        EventManager.RegisterListener(Events.MissionFinished, OnMissionFinished);
    }

	void OnDestroy ()
    {
        EventManager.UnregisterListener(Events.MissionFinished, OnMissionFinished);
    }
	
	void Update () {
	
	}

    private void OnTriggerEnter()
    {
        // Nothing filters what entered the trigger, so every entry raises the event.
        EventManager.Invoke(Events.CheckpointActivated, this);
    }

    private void OnMissionFinished(object insigator, object parameters)
    {
        this.enabled = false;
    }
}
