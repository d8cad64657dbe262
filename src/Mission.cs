/*
 * Runs one mission. On Start it replaces the placeholder transform with the player's chosen
 * helicopter prefab, points the follow camera at it, and runs a startup countdown or tutorial
 * before raising MissionStart. Crash, finished checkpoints, timeout, leaving the area, restart and
 * quit all lead into MissionFinished, which accepts only the first result, broadcasts it and then
 * slows time down. A success then loads the main menu, while any other result leaves scaled time
 * at zero. Listeners registered in Awake are removed in OnDestroy, which also resets the time
 * scale.
 */
using UnityEngine;

/// <summary>
/// Payload of StartupProgressChanged: seconds elapsed so far and the total startup length.
/// </summary>
public class MissionStartProgress
{
    public float Elapsed;
    public float Duration;
}

public class Mission : MonoBehaviour
{
    [Header("MissionStart")]
    public float MissionStartUpInSeconds = 3f;
    [Header("MissionEnd")]
    public float MissionEndDelay = .49f;
    public float MissionEndSlowdownEnds = 1.2f;
    public float MissionEndTimeScale = .3f;
    private bool Started;
    private bool Finished;

    public Transform HelicopterDefaultTransform;

    private LevelResult m_LevelResult;
    

    private void Awake()
    {
        Finished = false;
        EventManager.RegisterListener(Events.HeliCrashed, OnHeliCrashed);
        EventManager.RegisterListener(Events.CheckpointsFinished, OnCheckPointsFinished);
        EventManager.RegisterListener(Events.MissionRestart, OnMissionRestart);
        EventManager.RegisterListener(Events.MissionQuit, OnMissionQuit);
        EventManager.RegisterListener(Events.MissionTimeOut, OnMissionTimeOut);
        EventManager.RegisterListener(Events.MissionPause, OnMissionPause);
        EventManager.RegisterListener(Events.PlayerAreaDeathChanged, OnPlayerAreaDeathChanged);
    }

    

    private void Start()
    {
        var missionHeliPosition = HelicopterDefaultTransform.position;
        var missionHeliRotation = HelicopterDefaultTransform.rotation;
        // Position and rotation are copied before the placeholder is destroyed, because its
        // transform is gone afterwards.
        DestroyImmediate(HelicopterDefaultTransform.gameObject);
        GameObject go = InstantiateHeli(missionHeliPosition, missionHeliRotation);
        FollowTargetCamera followCamera = FindObjectOfType<FollowTargetCamera>();
        followCamera.transform.position = go.transform.position;
        followCamera.Target = go.transform;

        StartCoroutine(MissionStart_Coroutine());
    }

    private GameObject InstantiateHeli(Vector3 position, Quaternion rotation)
    {
        var heliIndex = Player.GetHeliIndex();
        var heliPrefab = Game.HeliSettings[heliIndex].MissionPrefab;
        var heli = Instantiate(heliPrefab, position, rotation);
        heli.transform.parent = this.transform;
        EventManager.Invoke(Events.HeliSpawned, this, heli);
        return heli;
    }

    private void OnDestroy()
    {
        // Restores normal speed so a slowed or frozen time scale does not persist after this
        // object is gone.
        Time.timeScale = 1f;
        EventManager.UnregisterListener(Events.HeliCrashed, OnHeliCrashed);
        EventManager.UnregisterListener(Events.CheckpointsFinished, OnCheckPointsFinished);
        EventManager.UnregisterListener(Events.MissionRestart, OnMissionRestart);
        EventManager.UnregisterListener(Events.MissionQuit, OnMissionQuit);
        EventManager.UnregisterListener(Events.MissionTimeOut, OnMissionTimeOut);
        EventManager.UnregisterListener(Events.MissionPause, OnMissionPause);
        EventManager.UnregisterListener(Events.PlayerAreaDeathChanged, OnPlayerAreaDeathChanged);
    }

  

    private void OnPlayerAreaDeathChanged(object instigator, object parameters)
    {
        // The boxed payload is read as a bool. True means the player is still inside the area, so
        // only leaving it ends the mission.
        bool inArea = System.Convert.ToBoolean(parameters);
        if (inArea)
        {
            return;
        }
        MissionFinished(LevelResult.LeavedArea);
    }

    private void MissionFinished(LevelResult result)
    {
        // This guard makes the first result win. For example, a crash after the checkpoints have
        // finished is ignored.
        if (Finished)
        {
            return;
        }

        Finished = true;

        m_LevelResult = result;

        EventManager.Invoke(Events.MissionFinished, this, result);
        bool succeed = result == LevelResult.Succeed;
        if (succeed)
        {

            StartCoroutine(MissionSucceed_Coroutine());
        }
        else
        {
            StartCoroutine(MissionFailed_Coroutine());
        }
    }

    private void OnHeliCrashed(object instigator, object parameters)
    {
        
        MissionFinished(LevelResult.Crashed);
    }

  

    private void OnCheckPointsFinished(object instigator, object parameters)
    {
        MissionFinished(LevelResult.Succeed);
    }

    private void OnMissionTimeOut(object instigator,object parameters)
    {
        MissionFinished(LevelResult.TimeOut);
    }
    /// <summary>
    /// A restart during a running mission first records Restared so that MissionFinished is raised.
    /// After any earlier result, the level simply restarts.
    /// </summary>
    private void OnMissionRestart(object instigator, object parameters)
    {
        if (m_LevelResult == LevelResult.Undefined)
        {
            MissionFinished(LevelResult.Restared);
        }
        Game.RestartLevel();
    }

    private void OnMissionQuit(object instigator,object parameters)
    {
        // If the mission has already ended, that result is handed to LevelInfo; otherwise Quit is
        // recorded and broadcast.
        if (m_LevelResult != LevelResult.Undefined)
        {
            Game.LevelInfo.Result = m_LevelResult;
        }
        else
        {
            Game.LevelInfo.Result = LevelResult.Quit;
            MissionFinished(LevelResult.Quit);
        }
        Game.LoadMainMenu();
    }

    private void OnMissionPause(object instigator,object parameters)
    {
        bool pause = System.Convert.ToBoolean(parameters);
        // True freezes scaled time and false restores it to exactly 1.
        Time.timeScale = pause ? 0f : 1f;
    }

    private System.Collections.IEnumerator MissionStart_Coroutine()
    {
        float t = 0;
        yield return null;
        yield return null;
        // Level index 0 raises TutorialStarted instead of running a countdown, and the mission
        // starts immediately.
        if (Game.LevelInfo.Index != 0)
        {
            MissionStartProgress missionStartProgress = new MissionStartProgress();
            missionStartProgress.Duration = this.MissionStartUpInSeconds;

            // floor(t) < duration holds exactly while t < duration. With 3 seconds, Elapsed is
            // reported from 0 up to just under 3.
            while (Mathf.FloorToInt(t) < MissionStartUpInSeconds)
            {
                missionStartProgress.Elapsed = t;
                EventManager.Invoke(Events.StartupProgressChanged, this, missionStartProgress);
                // Uses scaled delta time, so a pause (time scale 0) holds the countdown.
                t += Time.deltaTime;
                yield return null;
            }

        }
        else
        {
            EventManager.Invoke(Events.TutorialStarted, this, null);
        }

        Started = true;
        EventManager.Invoke(Events.MissionStart, this, null);


    }

    private System.Collections.IEnumerator MissionSucceed_Coroutine()
    {
        yield return MissionEndSlowDown();
        Game.LevelInfo.Result = LevelResult.Succeed;
        Game.LoadMainMenu();
    }

    private System.Collections.IEnumerator MissionFailed_Coroutine()
    {
        yield return MissionEndSlowDown();
        // A failed mission ends with scaled time frozen at zero.
        Time.timeScale = 0f;
    }

    private System.Collections.IEnumerator MissionEndSlowDown()
    {
        // The follow camera is found through the main camera's parent, and its mode is switched
        // before the delay.
        FollowTargetCamera followCamera = Camera.main.transform.parent.GetComponent<FollowTargetCamera>();
        followCamera.FollowMode = FollowMode.RotateOnPlace;
        yield return new WaitForSeconds(MissionEndDelay);
        float actualTime = 0f;
        // A zero or negative length is replaced by Epsilon to avoid dividing by zero. The loop
        // then exits on its second pass at the target scale.
        float slowDownIn = MissionEndSlowdownEnds > 0f ? MissionEndSlowdownEnds : Mathf.Epsilon;
        while (true)
        {
            // Progress uses unscaled time because the time scale itself is being lowered. With 1.2
            // s and a target of 0.3, after 0.6 s t is 0.5 and the scale is 0.65. The loop stops
            // once t passes 0.99, leaving the scale between 0.3 and about 0.307.
            float t =  actualTime / slowDownIn;
            Time.timeScale = Mathf.Lerp(1f, MissionEndTimeScale, t);

            if (t > .99f)
            {
                break;
            }

            yield return null;
            actualTime += Time.unscaledDeltaTime;
        }
    }
}
