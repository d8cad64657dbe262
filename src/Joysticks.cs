using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Runs the control tutorial: each step enables the stick that carries a control, shows its arrow
/// and waits until the control has been held long enough.
/// </summary>
public class Joysticks : MonoBehaviour {

    #region Variables
    [Header("Tutorial")]
    [SerializeField]
    private JoystickTutorial m_LeftJoystick = null;

    [SerializeField]
    private JoystickTutorial m_RightJoystick = null;

    /// <summary>
    /// Both must be RadioControllJoystick instances; the tutorial casts them with as and calls
    /// SetAxis.
    /// </summary>
    public Joystick LeftJoystick;
    public Joystick RightJoystick;

    private RectTransform m_RectTransform = null;

    /// <summary>
    /// Hold time for the current wait; each wait resets it, so only one wait may run at a time.
    /// </summary>
    private float m_ButtonPressedTime = 0.0f;

    /// <summary>
    /// Stays null until the first KeyPressed event; the wait routines poll until then.
    /// </summary>
    private List<PressedKey> m_LastPressKeys = null;
    #endregion // Variables

    #region Methods
    /// <summary>
    /// All four arrows and the stick must be assigned in both entries; Awake hides every arrow
    /// without null checks.
    /// </summary>
    [System.Serializable]
    private class JoystickTutorial
    {
        public GameObject UpArrow;
        public GameObject DownArrow;
        public GameObject LeftArrow;
        public GameObject RightArrow;

        public Joystick Joystick;
    }
    #endregion // Methods

    #region Default Methods
    private void Awake()
    {
        // Registered in Awake and dropped in OnDestroy, so a disabled object still gets the event.
        EventManager.RegisterListener(Events.TutorialStarted, TutorialStarted);

        m_LeftJoystick.UpArrow.gameObject.SetActive(false);
        m_LeftJoystick.DownArrow.gameObject.SetActive(false);
        m_LeftJoystick.LeftArrow.gameObject.SetActive(false);
        m_LeftJoystick.RightArrow.gameObject.SetActive(false);

        m_RightJoystick.UpArrow.gameObject.SetActive(false);
        m_RightJoystick.DownArrow.gameObject.SetActive(false);
        m_RightJoystick.LeftArrow.gameObject.SetActive(false);
        m_RightJoystick.RightArrow.gameObject.SetActive(false);
    }
        
    // When the tutorial starts
    private void TutorialStarted(object instigator, object parameters)
    {
        // Each TutorialStarted starts a separate run; runs would share the hold timer and the last
        // key list.
        StartCoroutine(Tutorial_Corutine());
    }

    // Use this for initialization
    private void Start ()
    {
    }

    private void OnDestroy()
    {
        EventManager.UnregisterListener(Events.TutorialStarted, TutorialStarted);
        EventManager.UnregisterListener(Events.KeyPressed, OnPressedKeys);
    }
    #endregion // Default Methods

    #region Methods
    /// <summary>
    /// The main coroutine
    /// </summary>
    private IEnumerator Tutorial_Corutine()
    {
        // Wait for a key to be pressed.
        EventManager.RegisterListener(Events.KeyPressed, OnPressedKeys);

        // Hide all anchor joistics for now
        LeftJoystick.gameObject.SetActive(false);
        (LeftJoystick as RadioControllJoystick).SetAxis(false, false, false, false);
        RightJoystick.gameObject.SetActive(false);
        (RightJoystick as RadioControllJoystick).SetAxis(false, false, false, false);





        // Throttle UP
        //*******************************

        // enable the throttle anchor joystick
        EJoystickType throttleJoystickType = JoystickSetup.GetJoystick(EControls.Throttle);
        JoystickTutorial throttleJoystickTutorial = GetJoystickTutorial(throttleJoystickType);
        throttleJoystickTutorial.Joystick.gameObject.SetActive(true);
        (throttleJoystickTutorial.Joystick as RadioControllJoystick).SetAxis(false, false, true, false);

        // Show throttle UP arrow
        PressedKeyCode ThrottleUp = EControls.Throttle.ToKeyCode(true);
        // Throttle up must be held 4.5 s in total, longer than the 1.5 s of most later steps.
        throttleJoystickTutorial.UpArrow.gameObject.SetActive(true);

        // Wait for a key to be pressed
        yield return WaitForKeyPress(ThrottleUp, 4.5f);

        // Hide arrow
        throttleJoystickTutorial.UpArrow.gameObject.SetActive(false);
        (throttleJoystickTutorial.Joystick as RadioControllJoystick).SetAxis(false, false, false, true);

        //*******************************





        // Throttle DOWN
        //*******************************

        // Show throttle DOWN arrow
        PressedKeyCode ThrottleDown = EControls.Throttle.ToKeyCode(false);
        throttleJoystickTutorial.DownArrow.gameObject.SetActive(true);

        // Wait for a key to be pressed
        yield return WaitForKeyPress(ThrottleDown, 1.5f);

        // Hide arrow
        throttleJoystickTutorial.DownArrow.gameObject.SetActive(false);
        (throttleJoystickTutorial.Joystick as RadioControllJoystick).SetAxis(false, false, false, false);

        //*******************************





        // Rudder RIGHT
        //*******************************

        // Show anchor joystick
        EJoystickType rudderJostick = JoystickSetup.GetJoystick(EControls.Rudder);
        // When rudder sits on the same stick as throttle, both steps use the same arrows and the
        // same Joystick.
        JoystickTutorial rudderJoystickTutorial = GetJoystickTutorial(rudderJostick);
        rudderJoystickTutorial.Joystick.gameObject.SetActive(true);
        (rudderJoystickTutorial.Joystick as RadioControllJoystick).SetAxis(true, false, false, false);

        // Show rudder RIGHT arrow
        PressedKeyCode RudderRight = EControls.Rudder.ToKeyCode(true);
        rudderJoystickTutorial.RightArrow.gameObject.SetActive(true);

        // Wait for a key to be pressed
        yield return WaitForKeyPress(RudderRight, 1.5f);

        // Hide arrow
        rudderJoystickTutorial.RightArrow.gameObject.SetActive(false);
        (rudderJoystickTutorial.Joystick as RadioControllJoystick).SetAxis(false, true, false, false);

        //*******************************





        // Rudder LEFT
        //*******************************

        // Show rudder LEFT arrow
        PressedKeyCode RudderLeft = EControls.Rudder.ToKeyCode(false);
        rudderJoystickTutorial.LeftArrow.gameObject.SetActive(true);

        // Wait for a key to be pressed
        yield return WaitForKeyPress(RudderLeft, 1.5f);

        // Hide arrow
        rudderJoystickTutorial.LeftArrow.gameObject.SetActive(false);
        (rudderJoystickTutorial.Joystick as RadioControllJoystick).SetAxis(false, false, false, false);

        //*******************************




        // Aileron RIGHT
        //*******************************

        // Show anchor joystick
        EJoystickType aileronJostick = JoystickSetup.GetJoystick(EControls.Aileron);
        JoystickTutorial aileronJoystickTutorial = GetJoystickTutorial(aileronJostick);
        aileronJoystickTutorial.Joystick.gameObject.SetActive(true);
        (aileronJoystickTutorial.Joystick as RadioControllJoystick).SetAxis(true, false, false, false);

        // Show aileron RIGHT arrow
        PressedKeyCode AileronRight = EControls.Aileron.ToKeyCode(true);
        aileronJoystickTutorial.RightArrow.gameObject.SetActive(true);

        // Wait for a key to be pressed
        yield return WaitForKeyPress(AileronRight, 1.5f);

        // Hide arrow
        aileronJoystickTutorial.RightArrow.gameObject.SetActive(false);
        (aileronJoystickTutorial.Joystick as RadioControllJoystick).SetAxis(false, true, false, false);

        //*******************************





        // Aileron LEFT
        //*******************************

        // Show aileron LEFT arrow
        PressedKeyCode AileronLeft = EControls.Aileron.ToKeyCode(false);
        aileronJoystickTutorial.LeftArrow.gameObject.SetActive(true);

        // Wait for a key to be pressed
        yield return WaitForKeyPress(AileronLeft, 1.5f);

        // Hide arrow
        aileronJoystickTutorial.LeftArrow.gameObject.SetActive(false);
        (aileronJoystickTutorial.Joystick as RadioControllJoystick).SetAxis(false, false, false, false);

        //*******************************





        // Elevator UP
        //*******************************

        // Show anchor joystick
        EJoystickType elevatorJostick = JoystickSetup.GetJoystick(EControls.Elevator);
        JoystickTutorial elevatorJoystickTutorial = GetJoystickTutorial(elevatorJostick);
        elevatorJoystickTutorial.Joystick.gameObject.SetActive(true);
        (elevatorJoystickTutorial.Joystick as RadioControllJoystick).SetAxis(false, false, true, false);

        // Show elevator UP arrow
        PressedKeyCode ElevatorUp = EControls.Elevator.ToKeyCode(true);
        // Elevator up is first held alone for 0.8 s, then together with throttle up for 1.5 s
        // more.
        elevatorJoystickTutorial.UpArrow.gameObject.SetActive(true);

        // Wait for a key to be pressed
        yield return WaitForKeyPress(ElevatorUp, 0.8f);




        // Show throttle UP arrow
        throttleJoystickTutorial.UpArrow.gameObject.SetActive(true);
        (throttleJoystickTutorial.Joystick as RadioControllJoystick).SetAxis(false, false, true, false);

        // Wait for a key to be pressed
        yield return WaitForDoubleKeyPressed(ElevatorUp, ThrottleUp, 1.5f);

        // Hide throttle UP arrow
        throttleJoystickTutorial.UpArrow.gameObject.SetActive(false);
        (throttleJoystickTutorial.Joystick as RadioControllJoystick).SetAxis(false, false, false, false);

        // Hide elevator arrow
        elevatorJoystickTutorial.UpArrow.gameObject.SetActive(false);
        (elevatorJoystickTutorial.Joystick as RadioControllJoystick).SetAxis(false, false, false, true);

        //*******************************





        // Elevator DOWN
        //*******************************

        // Show elevator DOWN arrow
        PressedKeyCode ElevatorDown = EControls.Elevator.ToKeyCode(false);
        // Same two stages as elevator up: 0.8 s alone, then 1.5 s together with throttle up.
        elevatorJoystickTutorial.DownArrow.gameObject.SetActive(true);

        // Wait for a key to be pressed
        yield return WaitForKeyPress(ElevatorDown, 0.8f);




        // Show throttle UP arrow
        throttleJoystickTutorial.UpArrow.gameObject.SetActive(true);
        (throttleJoystickTutorial.Joystick as RadioControllJoystick).SetAxis(false, false, true, false);

        // Wait for a key to be pressed
        yield return WaitForDoubleKeyPressed(ElevatorDown, ThrottleUp, 1.5f);






        // Hide throttle UP arrow
        throttleJoystickTutorial.UpArrow.gameObject.SetActive(false);

        // Hide elevator arrow
        elevatorJoystickTutorial.DownArrow.gameObject.SetActive(false);

        //*******************************






        // Finsh the tutorial
        //===============================

        // Show all joystics
        (LeftJoystick as RadioControllJoystick).SetAxis(true, true, true, true);
        (RightJoystick as RadioControllJoystick).SetAxis(true, true, true, true);


        // TutorialFinished is raised while KeyPressed is still heard; m_LastPressKeys keeps the
        // last list afterwards.
        EventManager.Invoke(Events.TutorialFinished, this, null);
        EventManager.UnregisterListener(Events.KeyPressed, OnPressedKeys);
    }
    // Wait until a key has been held for the given time
    private IEnumerator WaitForKeyPress(PressedKeyCode code, float time)
    {
        // Polls once per frame until a key list has arrived; there is no timeout.
        while (m_LastPressKeys == null)
        {
            yield return null;
            continue;
        }

        // Time adds up only over frames where the value exceeds 0.8; letting go pauses the count
        // but does not reset it. At 60 fps, 1.5 s needs about 90 such frames, not necessarily in a
        // row.
        m_ButtonPressedTime = 0.0f;
        while (m_ButtonPressedTime < time)
        {
            PressedKey p = m_LastPressKeys.Find(x => x.Code == code);
            if (p.Value > 0.8f)
            {
                m_ButtonPressedTime += Time.deltaTime;
            }

            yield return null;
        }
    }

    // Wait for double button press
    private IEnumerator WaitForDoubleKeyPressed(PressedKeyCode code1, PressedKeyCode code2, float time)
    {
        while (m_LastPressKeys == null)
        {
            yield return null;
            continue;
        }

        m_ButtonPressedTime = 0.0f;
        while (m_ButtonPressedTime < time)
        {
            PressedKey p1 = m_LastPressKeys.Find(x => x.Code == code1);
            PressedKey p2 = m_LastPressKeys.Find(x => x.Code == code2);

            // Both controls must pass 0.8 in the same frame for that frame to count.
            if (p1.Value > 0.8f && p2.Value > 0.8f)
            {
                m_ButtonPressedTime += Time.deltaTime;
            }

            yield return null;
        }
    }
    // Listen for pressed keys
    private void OnPressedKeys(object instigator, object parameters)
    {
        // Keeps the sender's list reference; each later read sees what that list holds at that
        // moment.
        m_LastPressKeys = parameters as List<PressedKey>;
    }

    /// <summary>
    /// Any type other than Left, including unknown values, maps to the right stick entry.
    /// </summary>
    private JoystickTutorial GetJoystickTutorial(EJoystickType type)
    {
        switch (type)
        {
            case EJoystickType.Left:
                return m_LeftJoystick;

            case EJoystickType.Right:
            default:
                return m_RightJoystick;
        }
    }
    #endregion // Methods
}
