/// <summary>
/// Maps a control axis and a direction to the pressed-key code that drives it, with positive
/// meaning up or right, and throws ArgumentOutOfRangeException for any control other than throttle,
/// rudder, elevator or aileron.
/// </summary>
public static class Extensions {

    public static PressedKeyCode ToKeyCode( this EControls control, bool positive ) {
        if(control == EControls.Throttle ) {
            return positive ? PressedKeyCode.EnginePowerUp : PressedKeyCode.EnginePowerDown;
        } else if( control == EControls.Rudder ) {
            return positive ? PressedKeyCode.TurnRightPressed : PressedKeyCode.TurnLeftPressed;
        } else if( control == EControls.Elevator ) {
            return positive ? PressedKeyCode.ElevatorUp : PressedKeyCode.ElevatorDown;
        } else if( control == EControls.Aileron ) {
            return positive ? PressedKeyCode.AileronRightPressed : PressedKeyCode.AileronLeftPressed;
        }
        throw new System.ArgumentOutOfRangeException("control");
    }
}
