/*
 * Plays missions through Session. Session.InLevel starts a level directly, touch holds an
 * on-screen stick at an x and y offset until release, and wait advances game time. Each test
 * drives a mission to one of its endings, or through a popup inside it, and then checks the
 * helicopter's transform, the HUD text, the log lines that game events write, and the scene that
 * follows. The stick directions assume the default Mode2 layout unless a test changes it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MissionTests
{
    /// <summary>
    /// Looks the helicopter up again on every read, because reloading the level creates a new one.
    /// </summary>
    static Transform Heli => Object.FindObjectOfType<HeliController>().transform;

    [Fact]
    public void TheMissionSpawnsTheHelicopterCountsDownAndStarts()
    {
        using var session = Session.Returning();
        Player.SetLevelUnlocked(1);
        session.Run("click NextButton", "wait 0.3", "click NextButton", "wait 0.3", "click Level2", "wait 0.1");

        // The helicopter spawns at height 0.5, and the follow camera targets it.
        Assert.Equal(new Vector3(0f, 0.5f, 0f), Heli.position);
        Assert.Equal(Heli, Object.FindObjectOfType<FollowTargetCamera>().Target);
        var shown = new List<string>();
        // Samples the countdown every 0.1 seconds for four seconds and keeps a text only when it
        // changes, so the list gives the order of the texts. Empty texts are dropped in the
        // assert.
        for (int i = 0; i < 40; i++)
        {
            var text = session.Shown("CountDown:");
            if (shown.LastOrDefault() != text)
                shown.Add(text);
            session.Run("wait 0.1");
        }
        Assert.Equal(new[] { "3", "2", "1", "Start" }, shown.Where(t => t != "").ToArray());
    }

    [Fact]
    public void TheSticksClimbFlyForwardAndTurnTheHelicopter()
    {
        using var session = Session.InLevel(2);

        // Left stick up is engine power in Mode2, so holding it for three seconds climbs above
        // 1.5.
        session.Run("touch LeftStick 0 90", "wait 3", "release LeftStick", "wait 1");
        Assert.True(Heli.position.y > 1.5f);
        var climbed = Heli.position;
        // Right stick up is the elevator in Mode2, and it moves the helicopter forward along z.
        session.Run("touch RightStick 0 90", "wait 2", "release RightStick");
        Assert.True(Heli.position.z > climbed.z + 3f);
        // Left stick right turns the helicopter in Mode2, and one second of it gives a heading of
        // 40 to 60 degrees.
        session.Run("touch LeftStick 90 0", "wait 1", "release LeftStick");
        Assert.InRange(Heli.rotation.eulerAngles.y, 40f, 60f);

        Assert.True(float.Parse(session.Shown("Speed:"), CultureInfo.InvariantCulture) > 0f);
        // FlightLevel shows the height in feet, which is metres times 3.28, here within three
        // feet.
        Assert.InRange(float.Parse(session.Shown("FlightLevel:"), CultureInfo.InvariantCulture), Heli.position.y * 3.28f - 3f, Heli.position.y * 3.28f + 3f);
    }

    [Fact]
    public void PassingEveryCheckpointSucceedsAndReturnsToTheMenu()
    {
        using var session = Session.InLevel(2);
        var arrow = Object.FindObjectOfType<ArrowController>().transform;
        // CurrentCheckpoint is static and holds the next checkpoint to pass. It becomes null once
        // all checkpoints are passed.
        Assert.Equal("Checkpoint1", CheckpointController.CurrentCheckpoint.name);

        // These timings climb, level off and then fly through Checkpoint1, with the right stick
        // still held forward afterwards.
        session.Run("touch LeftStick 0 90", "wait 2.6", "release LeftStick", "wait 1", "touch RightStick 0 90", "wait 6");
        var second = CheckpointController.CurrentCheckpoint;
        Assert.Equal("Checkpoint2", second.name);
        // The guide arrow must point within 10 degrees of the next checkpoint.
        Assert.True(Quaternion.Angle(arrow.rotation, Quaternion.LookRotation(second.transform.position - arrow.position)) < 10f);

        // Waits in quarter seconds, for ten seconds at most, while the forward stick carries the
        // helicopter through the remaining checkpoints.
        for (int i = 0; i < 40 && CheckpointController.CurrentCheckpoint != null; i++)
            session.Run("wait 0.25");
        Assert.Null(CheckpointController.CurrentCheckpoint);
        Assert.Contains("Analytics: LevelSucceed", session.Output);
        Assert.Contains("SucceedScreen", session.Run("show"));
        session.Run("wait 3");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(LevelResult.Succeed, Game.LevelInfo.Result);
        // The time scale is back to 1 once the menu has loaded.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void AHardLandingCrashesAndRestartReloadsTheLevel()
    {
        using var session = Session.InLevel(2);

        // Climbing for six seconds and then diving for eight hits the ground hard enough to count
        // as a crash.
        var log = session.Run("touch LeftStick 0 90", "wait 6", "release LeftStick", "touch LeftStick 0 -90", "wait 8");
        Assert.Contains("Reason=Crashed", log);
        Assert.Contains("FailedScreen", session.Run("wait 2", "show"));

        log = session.Run("click RestartFailedButton", "wait 4");
        Assert.Equal("Level2", SceneManager.GetActiveScene().name);
        // The restart logs a new LevelStart, and the new helicopter is back at the spawn point.
        Assert.Contains("Analytics: LevelStart {HeliIndex=1, LevelIndex=2}", log);
        Assert.Equal(new Vector3(0f, 0.5f, 0f), Heli.position);
    }

    [Fact]
    public void LeavingTheRaceAreaWarnsThenFailsAndQuitReturnsToTheHangar()
    {
        using var session = Session.InLevel(2);

        session.Run("touch LeftStick 0 90");
        // Keeps climbing until a height of 82, where the warning to return shows.
        while (Heli.position.y < 82f)
            session.Run("wait 0.5");
        Assert.Equal("Return to race area", session.Shown("CountDown:"));
        // Six more seconds outside the area end the mission with the LeavedArea reason.
        var log = session.Run("wait 6");
        Assert.Contains("Reason=LeavedArea", log);

        session.Run("release LeftStick", "click QuitFailedButton", "wait 1");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(LevelResult.LeavedArea, Game.LevelInfo.Result);
        var shown = session.Run("show");
        Assert.Contains("HangarScreen", shown);
        // Quitting after a failure opens the hangar with no reward popup.
        Assert.DoesNotContain("RewardPopup", shown);
    }

    [Fact]
    public void TheTimerCountsDownAndItsEndFailsTheMission()
    {
        using var session = Session.InLevel(2);

        session.Run("wait 10");
        // After ten seconds the timer reads 00:49, and 51 more seconds, 61 in all, run it out.
        Assert.Equal("00:49", session.Shown("MissionTimer:"));
        var log = session.Run("wait 51");
        Assert.Contains("Reason=TimeOut", log);
        Assert.Contains("FailedScreen", session.Run("wait 2", "show"));
    }

    /// <summary>
    /// A crash ends the mission; a time-out after it changes nothing.
    /// </summary>
    [Fact]
    public void TheFirstResultWins()
    {
        using var session = Session.InLevel(2);

        // Only the log written after this offset is read, so lines from the level start cannot
        // match.
        int start = session.Output.Length;
        // The crash and the time-out are raised directly through EventManager, one after the
        // other, with no frame between them.
        EventManager.Invoke(Events.HeliCrashed, null);
        EventManager.Invoke(Events.MissionTimeOut, null);
        var log = session.Output.Substring(start);

        // Exactly one LevelFailed line must be logged, and it must carry the crash reason.
        Assert.Single(log.Split('\n'), line => line.Contains("LevelFailed"));
        Assert.Contains("Reason=Crashed", log);
    }

    [Fact]
    public void PauseStopsTimeAndItsPopupResumesOpensSettingsRestartsAndQuits()
    {
        using var session = Session.InLevel(2);

        session.Run("click PauseButton", "wait 0.3");
        // Pause sets the time scale to 0, so the helicopter stays put during the two-second wait.
        Assert.Equal(0f, Time.timeScale);
        var position = Heli.position;
        Assert.Contains("PauseScreen", session.Run("wait 2", "show"));
        Assert.Equal(position, Heli.position);

        session.Run("click SettingsButton", "wait 0.3");
        Assert.Contains("JoystickSettingsScreen", session.Run("show"));
        // The first CloseButton leaves the settings and the second closes the pause popup, which
        // resumes the HUD at time scale 1.
        session.Run("click CloseButton", "wait 0.3", "click CloseButton", "wait 0.3");
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("HUD", session.Run("show"));

        var log = session.Run("click PauseButton", "wait 0.3", "click RestartPauseButton", "wait 0.2");
        // Restarting from the pause popup logs a failure with the Restared reason and sets the
        // time scale back to 1.
        Assert.Contains("Reason=Restared", log);
        Assert.Equal(1f, Time.timeScale);

        session.Run("wait 3.5", "click PauseButton", "wait 0.3", "click QuitPauseButton", "wait 0.2");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(LevelResult.Quit, Game.LevelInfo.Result);
    }

    [Fact]
    public void AStickLayoutChosenInTheSettingsAppliesAtOnceAndIsKept()
    {
        var session = Session.InLevel(2);
        session.Run("click PauseButton", "wait 0.3", "click SettingsButton", "wait 0.3");
        // The settings mark the chosen layout with (x), and Mode2 is the default.
        Assert.Equal("Mode2", session.Shown("(x)"));

        session.Run("toggle Mode1");
        Assert.Equal("Mode1", session.Shown("(x)"));
        Assert.Equal(EModeType.Mode1, Player.CurrentControls);
        // In Mode1 the left stick's vertical axis is the elevator, as in JoystickSetupTests.
        Assert.Equal(EControls.Elevator, JoystickSetup.GetControl(EJoystickType.Left, EJoystickAxis.Vertical));

        // The layout is still Mode1 after a Restart, so the choice is saved.
        using (session = session.Restart())
            Assert.Equal(EModeType.Mode1, Player.CurrentControls);
    }

    [Fact]
    public void TheTutorialTeachesEachControlInTurnWithTheTimerHidden()
    {
        using var session = new Session();
        session.Run("wait 0.5");
        // The tutorial has no mission timer, so Shown gives null for its label, and no guide arrow
        // exists yet.
        Assert.Null(session.Shown("MissionTimer:"));
        Assert.False(Object.FindObjectsOfType<ArrowController>().Any());

        // Each step gives the prompt expected on a stick, the touch that answers it and how long
        // to hold it: 4.6 seconds for the first climb and 1.6 seconds for the others.
        var steps = new[]
        {
            ("LeftStick UpArrow", "touch LeftStick 0 90", 4.6f),
            ("LeftStick DownArrow", "touch LeftStick 0 -90", 1.6f),
            ("LeftStick RightArrow", "touch LeftStick 90 0", 1.6f),
            ("LeftStick LeftArrow", "touch LeftStick -90 0", 1.6f),
            ("RightStick RightArrow", "touch RightStick 90 0", 1.6f),
            ("RightStick LeftArrow", "touch RightStick -90 0", 1.6f),
        };
        foreach (var (arrow, touch, seconds) in steps)
        {
            Assert.Contains("stick " + arrow, session.Run("show"));
            // The second word of the touch command is the stick's name, which is used to release
            // it.
            session.Run(touch, "wait " + seconds, "release " + touch.Split(' ')[1]);
        }
        foreach (var direction in new[] { "UpArrow", "DownArrow" })
        {
            Assert.Contains("stick RightStick " + direction, session.Run("show"));
            // While right stick up or down is held, the tutorial prompts for left stick up. Both
            // sticks are released only after that climb.
            session.Run("touch RightStick 0 " + (direction == "UpArrow" ? 90 : -90), "wait 0.9");
            Assert.Contains("stick LeftStick UpArrow", session.Run("show"));
            session.Run("touch LeftStick 0 90", "wait 1.6", "release LeftStick", "release RightStick");
        }

        // After the last step, the HUD tells the player to fly through checkpoints and the guide
        // arrow appears.
        Assert.Equal("Fly through checkpoints", session.Shown("CountDown:"));
        Assert.True(Object.FindObjectsOfType<ArrowController>().Any());
    }
}
