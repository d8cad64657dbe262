/*
 * Checks each of the four stick layouts by turning the control that JoystickSetup puts on each
 * stick axis into the key of its positive push, and checks that the throttle's negative push gives
 * EnginePowerDown in every layout.
 */
using Xunit;

public class JoystickSetupTests
{
    /// <summary>
    /// Left vertical, left horizontal, right vertical and right horizontal, pushed up or right.
    /// </summary>
    [Theory]
    [InlineData(EModeType.Mode1, PressedKeyCode.ElevatorUp, PressedKeyCode.TurnRightPressed, PressedKeyCode.EnginePowerUp, PressedKeyCode.AileronRightPressed)]
    [InlineData(EModeType.Mode2, PressedKeyCode.EnginePowerUp, PressedKeyCode.TurnRightPressed, PressedKeyCode.ElevatorUp, PressedKeyCode.AileronRightPressed)]
    [InlineData(EModeType.Mode3, PressedKeyCode.ElevatorUp, PressedKeyCode.AileronRightPressed, PressedKeyCode.EnginePowerUp, PressedKeyCode.TurnRightPressed)]
    [InlineData(EModeType.Mode4, PressedKeyCode.EnginePowerUp, PressedKeyCode.AileronRightPressed, PressedKeyCode.ElevatorUp, PressedKeyCode.TurnRightPressed)]
    public void EveryLayoutGivesEachStickAxisItsControlsKey(EModeType mode, PressedKeyCode leftVertical, PressedKeyCode leftHorizontal, PressedKeyCode rightVertical, PressedKeyCode rightHorizontal)
    {
        // SetMode is static and later lookups read it, so each case sets the layout before asking
        // for any control.
        JoystickSetup.SetMode(mode);

        Assert.Equal(leftVertical, JoystickSetup.GetControl(EJoystickType.Left, EJoystickAxis.Vertical).ToKeyCode(true));
        Assert.Equal(leftHorizontal, JoystickSetup.GetControl(EJoystickType.Left, EJoystickAxis.Horizontal).ToKeyCode(true));
        Assert.Equal(rightVertical, JoystickSetup.GetControl(EJoystickType.Right, EJoystickAxis.Vertical).ToKeyCode(true));
        Assert.Equal(rightHorizontal, JoystickSetup.GetControl(EJoystickType.Right, EJoystickAxis.Horizontal).ToKeyCode(true));
        // GetJoystick finds the stick that holds the throttle in the current layout: the left
        // stick in Mode2 and Mode4 and the right stick in Mode1 and Mode3, going by the cases
        // above. Passing false gives EnginePowerDown here, where true gave EnginePowerUp for the
        // same control.
        Assert.Equal(PressedKeyCode.EnginePowerDown, JoystickSetup.GetControl(JoystickSetup.GetJoystick(EControls.Throttle), EJoystickAxis.Vertical).ToKeyCode(false));
    }
}
