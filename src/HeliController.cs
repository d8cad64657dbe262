using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Flies the mission helicopter from the pressed keys of the sticks: engine power lifts it along
/// its up direction, elevator and aileron tilt it so the lift moves it, the rudder turns it. A solid
/// hit faster than the crash speed raises HeliCrashed once.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public sealed class HeliController : MonoBehaviour
{
    [Header("Engine")]
    [SerializeField] private float m_MaxLift = 15f;
    [SerializeField] private float m_PowerChangeSpeed = 0.3f;

    [Header("Controls")]
    [SerializeField] private float m_MaxTilt = 20f;
    [SerializeField] private float m_TiltSpeed = 40f;
    [SerializeField] private float m_TurnSpeed = 60f;

    [Header("Crash")]
    [SerializeField] private float m_CrashSpeed = 8f;

    private Rigidbody m_Rigidbody;
    /// <summary>
    /// 0 to 1; lift at full power is m_MaxLift metres per second squared.
    /// </summary>
    private float m_EnginePower;
    private float m_PowerInput;
    private float m_PitchInput;
    private float m_RollInput;
    private float m_TurnInput;
    private float m_Pitch;
    private float m_Roll;
    private float m_Yaw;
    private bool m_Crashed;

    private void Awake()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        m_Yaw = transform.rotation.eulerAngles.y;
        EventManager.RegisterListener(Events.KeyPressed, OnKeyPressed);
    }

    private void OnDestroy()
    {
        EventManager.UnregisterListener(Events.KeyPressed, OnKeyPressed);
    }

    /// <summary>
    /// The list is the sender's and is cleared next frame, so only the summed inputs are kept.
    /// </summary>
    private void OnKeyPressed(object instigator, object parameters)
    {
        var pressedKeys = (List<PressedKey>)parameters;
        m_PowerInput = m_PitchInput = m_RollInput = m_TurnInput = 0f;
        for (int i = 0; i < pressedKeys.Count; i++)
        {
            var key = pressedKeys[i];
            switch (key.Code)
            {
                case PressedKeyCode.EnginePowerUp: m_PowerInput += key.Value; break;
                case PressedKeyCode.EnginePowerDown: m_PowerInput -= key.Value; break;
                case PressedKeyCode.ElevatorUp: m_PitchInput += key.Value; break;
                case PressedKeyCode.ElevatorDown: m_PitchInput -= key.Value; break;
                case PressedKeyCode.AileronRightPressed: m_RollInput += key.Value; break;
                case PressedKeyCode.AileronLeftPressed: m_RollInput -= key.Value; break;
                case PressedKeyCode.TurnRightPressed: m_TurnInput += key.Value; break;
                case PressedKeyCode.TurnLeftPressed: m_TurnInput -= key.Value; break;
            }
        }
    }

    private void FixedUpdate()
    {
        float deltaTime = Time.deltaTime;
        m_EnginePower = Mathf.Clamp01(m_EnginePower + m_PowerInput * m_PowerChangeSpeed * deltaTime);

        // Elevator up tilts the nose down and aileron right rolls right; with the stick let go the
        // tilt eases back to level.
        m_Pitch = Mathf.MoveTowards(m_Pitch, m_PitchInput * m_MaxTilt, m_TiltSpeed * deltaTime);
        m_Roll = Mathf.MoveTowards(m_Roll, m_RollInput * m_MaxTilt, m_TiltSpeed * deltaTime);
        m_Yaw += m_TurnInput * m_TurnSpeed * deltaTime;
        m_Rigidbody.rotation = Quaternion.Euler(m_Pitch, m_Yaw, -m_Roll);

        m_Rigidbody.AddForce(transform.up * (m_EnginePower * m_MaxLift * m_Rigidbody.mass));

        // Keys arrive every frame while the mission runs; none means the sticks are let go.
        m_PowerInput = m_PitchInput = m_RollInput = m_TurnInput = 0f;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (m_Crashed || collision.relativeVelocity.magnitude < m_CrashSpeed)
            return;

        m_Crashed = true;
        EventManager.Invoke(Events.HeliCrashed, this);
    }
}
