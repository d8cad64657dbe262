/*
 * Collects joystick input into a list of pressed keys and publishes it through the KeyPressed
 * event each frame, but only between MissionStart and MissionFinished. The joysticks come from a
 * prefab instantiated in Awake, and their objects are shown or hidden along with this component's
 * enabled state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ControlPanel : MonoBehaviour
{
    [Header("Mobile UI References")]
    [SerializeField]
    private Joysticks m_JoysiticksPrefab;

    private Joystick LeftJoystick;
    private Joystick RightJoystick;

    [SerializeField]
    private KeyCode SpeedUp = KeyCode.Space;
    [SerializeField]
    private KeyCode SpeedDown = KeyCode.C;
    [SerializeField]
    private KeyCode Forward = KeyCode.W;
    [SerializeField]
    private KeyCode Back = KeyCode.S;
    [SerializeField]
    private KeyCode Left = KeyCode.A;
    [SerializeField]
    private KeyCode Right = KeyCode.D;
    [SerializeField]
    private KeyCode TurnLeft = KeyCode.Q;
    [SerializeField]
    private KeyCode TurnRight = KeyCode.E;

    private KeyCode[] keyCodes;
    /// <summary>
    /// Reused every frame, so all KeyPressed listeners receive the same list instance, whose
    /// contents are replaced on the next Update.
    /// </summary>
    private List<PressedKey> m_PressedKeys = new List<PressedKey>(8);

    private bool m_UpdateInput;

    private void Awake()
    {
        keyCodes = new KeyCode[] { SpeedUp, SpeedDown, Forward, Back, Left, Right, TurnLeft, TurnRight };

        EventManager.RegisterListener(Events.MissionStart, MissionStart);
        EventManager.RegisterListener(Events.MissionFinished, MissionFinished);

        // Done in Awake, which Unity runs before OnEnable, so the joystick references are set by
        // the time OnEnable first uses them.
        var joysticks = Object.Instantiate(m_JoysiticksPrefab);
        this.LeftJoystick = joysticks.LeftJoystick;
        this.RightJoystick = joysticks.RightJoystick;
    }

    void Start()
    {
    }

    public void OnEnable()
    {
        this.LeftJoystick.gameObject.SetActive(true);
        this.RightJoystick.gameObject.SetActive(true);
    }

    public void OnDisable()
    {
        this.LeftJoystick.gameObject.SetActive(false);
        this.RightJoystick.gameObject.SetActive(false);
    }

    void Update()
    {
        // Outside a mission no event is raised at all, not even with an empty list.
        if (!m_UpdateInput) return;

        var pressedKeys = GetInputs();

        EventManager.Invoke(Events.KeyPressed, this, pressedKeys);
    }

    private void OnDestroy()
    {
        EventManager.UnregisterListener(Events.MissionStart, MissionStart);
        EventManager.UnregisterListener(Events.MissionFinished, MissionFinished);
    }

    private List<PressedKey> GetInputs()
    {
        // Clearing first keeps only this frame's keys; left stick keys come before right stick
        // keys.
        m_PressedKeys.Clear();

        // For device
        m_PressedKeys.AddRange(this.LeftJoystick.GetPressedKeys());
        m_PressedKeys.AddRange(this.RightJoystick.GetPressedKeys());

        return m_PressedKeys;
    }

    private void MissionStart(object instigator, object parameters)
    {
        m_UpdateInput = true;
    }

    private void MissionFinished(object instigator, object parameters)
    {
        m_UpdateInput = false;
    }
}
