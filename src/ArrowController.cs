/*
 * Points this object at the current checkpoint each frame after the other updates have run. It is
 * hidden when a mission finishes or a tutorial starts, and shown again when the tutorial finishes.
 */
using UnityEngine;

public class ArrowController : MonoBehaviour {
    public bool smooth = true;
    /// <summary>
    /// Maximum turn in degrees per second, used only when smooth is on.
    /// </summary>
    public float RotationSpeed = 180f;

    private void Awake()
    {
        EventManager.RegisterListener(Events.MissionFinished, OnMissionFinished);
        EventManager.RegisterListener(Events.TutorialStarted, OnTutorialStarted);
        EventManager.RegisterListener(Events.TutorialFinished, OnTutorialFinished);
    }

    private void OnDestroy()
    {
        EventManager.UnregisterListener(Events.MissionFinished, OnMissionFinished);
        EventManager.UnregisterListener(Events.TutorialStarted, OnTutorialStarted);
        EventManager.UnregisterListener(Events.TutorialFinished, OnTutorialFinished);
    }

    private void OnMissionFinished(object instigator, object parameters)
    {
        gameObject.SetActive(false);
    }

    private void OnTutorialStarted(object instigator, object parameters)
    {
        gameObject.SetActive(false);
    }

    private void OnTutorialFinished(object instigator, object parameters)
    {
        gameObject.SetActive(true);
    }

	void LateUpdate ()
    {
        // With no current checkpoint the rotation is left unchanged.
        Transform target = CheckpointController.CurrentCheckpoint != null ? CheckpointController.CurrentCheckpoint.transform : null;
        if (target != null)
        {
            var rot = Quaternion.LookRotation(target.position - transform.position);
            if(smooth)
            {
                // RotateTowards caps each step at Time.deltaTime * RotationSpeed degrees, so at
                // 180 and 60 FPS the arrow turns at most 3 degrees per frame and does not
                // overshoot.
                transform.rotation = Quaternion.RotateTowards(transform.rotation, rot, Time.deltaTime * RotationSpeed);
            }
            else
            {
                transform.rotation = rot;
            }
        }
    }
}
