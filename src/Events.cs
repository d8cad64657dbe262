/// <summary>
/// These ids key EventManager's dictionary, so each must be unique; two events sharing a number
/// would reach the same listeners. The trailing comments give the object listeners receive as
/// parameters.
/// </summary>
public static class Events {
    /// <summary>
    /// Has no initializer, so its value is 0.
    /// </summary>
    public static int NextButtonPressed;           //no param
    public static int PreviousButtonPressed = 1;   //no param

    public static int HangarOpen = 2;              // no params
    public static int HangarClosed = 3;            //no params

    /// <summary>
    /// Player raises this, LevelUnlocked, HeliUnlocked and MoneyChanged with the new int value.
    /// </summary>
    public static int HeliChanged = 4;             //param int(heliIndex)
    public static int LevelUnlocked = 5;           //param int(levelIndex)
    public static int HeliUnlocked = 6;            //param int(heliIndex)

    public static int MoneyChanged = 7;             //param int: amount of money

    public static int RewardAdClicked = 8;            //param Callback(l)
    public static int DoubleRewardAdClicked = 9;      //param int: amount of reward 
    public static int MonetizationButtonClicked = 10;  //params string(purchaseID)
    public static int MonetizationNotEnoughMoney = 11; //params int(heliIndex)
    public static int MenuOpened = 12;              //params MenuView(m)
    public static int MenuClosed = 13;              //params MenuView(m)

    public static int IAPSucceed = 14;
    public static int IAPFailed = 15;

    public static int TutorialStarted = 16;
    public static int TutorialFinished = 17;


    /// <summary>
    /// Flight events start at 100, apart from the menu and progress ids below.
    /// </summary>
    public static int EnginePowerChanged = 100;     //param float(power)
    public static int MissionStart = 101;           //no param
    public static int MissionFinished = 102;        //param bool(success)
    public static int CheckpointActivated = 103;    //param index(success)
    public static int KeyPressed = 104;             //params Key(key), float(value)
    public static int MissionRestart = 105;
    public static int MissionQuit = 106;
    public static int MissionPause = 107;
    public static int StartupProgressChanged = 108; //param float(progress)
    public static int HeliCrashed = 109;
    public static int CheckpointsFinished = 110;      //param bool(success)
    /// <summary>
    /// Sent true on entering the trigger area and false on leaving it.
    /// </summary>
    public static int PlayerAreaDeathChanged = 111;      //param bool(inside area without death)
    public static int PlayerAreaWarningChanged = 112;    //param bool(inside area without warning)
    public static int MissionTimeOut = 113;
    public static int MissionTimerChanged = 114;      //param float(timeLeft)
    public static int HeliSpawned = 115;      //param float(heli PlayerManager)
}
