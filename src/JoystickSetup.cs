/*
 * Static lookup tables that map the axes of the left and right on-screen sticks to flight
 * controls, with one table per control mode. The static constructor builds four tables and selects
 * Mode1. SetMode swaps the active table, and GetControl and GetJoystick query only that active
 * table.
 */
using System.Collections.Generic;

public static class JoystickSetup
{
    /// <summary>
    /// Holds the axis-to-control entries for one mode. Add returns this, so a mode is built by
    /// chaining four calls.
    /// </summary>
    private class JoystickDefinition
    {
        private List<ControlDefinition> m_ControlDefinitions = new List<ControlDefinition>(4);

        public JoystickDefinition Add(EJoystickType joystickType, EJoystickAxis axis, EControls controls)
        {
            ControlDefinition controlDefinition = new ControlDefinition() { JoystickType = joystickType, Axis = axis, Controls = controls };
            m_ControlDefinitions.Add(controlDefinition);
            return this;
        }

        /// <summary>
        /// Linear search for the first entry with both the given stick and the given axis. If
        /// nothing matches, Find returns null and reading Controls throws a NullReferenceException.
        /// </summary>
        public EControls GetControl(EJoystickType joystickType, EJoystickAxis axis)
        {
            return m_ControlDefinitions.Find(obj => obj.JoystickType == joystickType && obj.Axis == axis).Controls;
        }

        /// <summary>
        /// Returns the stick of the first entry that carries this control. For example, in Mode2
        /// Throttle gives Left.
        /// </summary>
        public EJoystickType GetJoystick(EControls control)
        {
            return m_ControlDefinitions.Find(obj => obj.Controls == control).JoystickType;
        }
    }

    private class ControlDefinition
    {
        public EJoystickType JoystickType;
        public EJoystickAxis Axis;
        public EControls Controls;
    }

    /// <summary>
    /// Each mode uses every stick/axis pair once. Mode2 swaps elevator and throttle compared with
    /// Mode1. Mode3 and Mode4 are Mode1 and Mode2 with rudder and aileron swapped.
    /// </summary>
    static JoystickSetup()
    {
        m_ModeDefinition = new Dictionary<EModeType, JoystickDefinition>();
        m_ModeDefinition.Add(EModeType.Mode1, (new JoystickDefinition())
            .Add(EJoystickType.Left, EJoystickAxis.Vertical, EControls.Elevator)
            .Add(EJoystickType.Left, EJoystickAxis.Horizontal, EControls.Rudder)
            .Add(EJoystickType.Right, EJoystickAxis.Vertical, EControls.Throttle)
            .Add(EJoystickType.Right, EJoystickAxis.Horizontal, EControls.Aileron));

        m_ModeDefinition.Add(EModeType.Mode2, (new JoystickDefinition())
           .Add(EJoystickType.Left, EJoystickAxis.Vertical, EControls.Throttle)
           .Add(EJoystickType.Left, EJoystickAxis.Horizontal, EControls.Rudder)
           .Add(EJoystickType.Right, EJoystickAxis.Vertical, EControls.Elevator)
           .Add(EJoystickType.Right, EJoystickAxis.Horizontal, EControls.Aileron));

        m_ModeDefinition.Add(EModeType.Mode3, (new JoystickDefinition())
           .Add(EJoystickType.Left, EJoystickAxis.Vertical, EControls.Elevator)
           .Add(EJoystickType.Left, EJoystickAxis.Horizontal, EControls.Aileron)
           .Add(EJoystickType.Right, EJoystickAxis.Vertical, EControls.Throttle)
           .Add(EJoystickType.Right, EJoystickAxis.Horizontal, EControls.Rudder));

        m_ModeDefinition.Add(EModeType.Mode4, (new JoystickDefinition())
           .Add(EJoystickType.Left, EJoystickAxis.Vertical, EControls.Throttle)
           .Add(EJoystickType.Left, EJoystickAxis.Horizontal, EControls.Aileron)
           .Add(EJoystickType.Right, EJoystickAxis.Vertical, EControls.Elevator)
           .Add(EJoystickType.Right, EJoystickAxis.Horizontal, EControls.Rudder));

        m_CurrentDefinition = m_ModeDefinition[EModeType.Mode1];
    }
    private static Dictionary<EModeType, JoystickDefinition> m_ModeDefinition;
    private static JoystickDefinition m_CurrentDefinition;
    
    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for any mode that the static constructor
    /// did not add.
    /// </summary>
    public static void SetMode(EModeType mode)
    {
        m_CurrentDefinition = m_ModeDefinition[mode];
    }

    public static EControls GetControl(EJoystickType joystickType, EJoystickAxis axis)
    {
        return m_CurrentDefinition.GetControl(joystickType, axis);
    }

    public static EJoystickType GetJoystick(EControls control)
    {
        return m_CurrentDefinition.GetJoystick(control);
    }
}
