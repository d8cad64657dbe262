/*
 * Drives the menu through Session, which starts the game, runs text commands such as wait, click,
 * touch, mouse and show, and returns the log those commands write. A new Session is a first launch
 * that goes on to the tutorial level, while Session.Returning stays on the start screen. Player
 * state is static, so most tests set it directly before acting. Where saving matters, the state is
 * checked only after Restart, the next start of the game. The tests then compare the active scene,
 * the Player values and the lines that show prints for the current screens.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    [Fact]
    public void FirstLaunchGoesThroughTheLoadingScreenToTheTutorial()
    {
        using var session = new Session();

        // The menu holds for less than 0.01 seconds of game time before switching to the loading
        // screen, and one second later the tutorial level Level1 is active.
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        session.Run("wait 0.01");
        Assert.Equal("LoadingScreen", SceneManager.GetActiveScene().name);
        var log = session.Run("wait 1");

        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        // The analytics line counts helicopters and levels from one, while LevelInfo.Index counts
        // from zero, so level 1 is index 0 here.
        Assert.Contains("Analytics: LevelStart {HeliIndex=1, LevelIndex=1}", log);
        Assert.Equal(0, Game.LevelInfo.Index);
    }

    [Fact]
    public void ProgressIsSavedEncryptedAndReadBackOnTheNextStart()
    {
        // Everything set below is checked only after Restart, so these asserts show what the next
        // start reads back.
        var session = Session.Returning();
        Player.AddMoney(120);
        Player.SetLevelUnlocked(2);
        Player.SetHeliUnlocked(1);
        Player.SetHeliIndex(0);
        // One increment takes RewardAdsCount from its starting value to the 2 that is checked
        // after the restart.
        Player.IncremetRewardAdsIndex();
        Player.NextRateUsTime = new DateTime(2030, 1, 2);
        Player.HasIAP = true;
        Player.CurrentControls = EModeType.Mode3;

        session = session.Restart();
        using (session)
        {
            session.Run("wait 0.1");
            var save = File.ReadAllBytes(Path.Combine(session.DataPath, "Save"));
            // The save must not hold the field name Money as readable UTF-8 text, which is how
            // this test tells that the contents are encrypted.
            Assert.DoesNotContain("Money", System.Text.Encoding.UTF8.GetString(save));
            Assert.Equal(120, Player.GetMoney());
            // SetLevelUnlocked(2) gives a raw top index of 2. RewardTests compares this with
            // GetTopLevelUnlockedIndex, which the paywall can lower.
            Assert.Equal(2, Player.GetTopLevelUnlockedIndexRaw());
            Assert.True(Player.IsHeliUnlocked(1));
            Assert.False(Player.IsHeliUnlocked(2));
            Assert.Equal(0, Player.GetHeliIndex());
            Assert.Equal(2, Player.RewardAdsCount);
            Assert.Equal(new DateTime(2030, 1, 2), Player.NextRateUsTime);
            Assert.True(Player.HasIAP);
            Assert.Equal(EModeType.Mode3, Player.CurrentControls);
            session.Run("click NextButton", "wait 0.3");
            // Shown takes a label prefix and returns the text after it on the current screens, or
            // null when no such label is shown.
            Assert.Equal("120", session.Shown("MoneyText:"));
        }
    }

    /// <summary>
    /// A save from a build whose helicopter list had other IDs keeps what still exists and falls
    /// back to the top unlocked helicopter.
    /// </summary>
    [Fact]
    public void ASaveFromAnOlderHelicopterListLoadsWhatStillExists()
    {
        var dataPath = Directory.CreateTempSubdirectory("heli").FullName;
        // Reads Player's private constant KEY by reflection, so the hand-written save is encrypted
        // with the same key the game uses.
        var key = (string)typeof(Player).GetField("KEY", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetRawConstantValue();
        // Levels and helicopters are stored as ID strings. level-old and heli-old are not in the
        // current lists, and SelectedHeli names one of these missing IDs.
        var json = "{\"LevelsFinished\":[\"level-1\",\"level-old\",\"level-2\"],\"HeliesUnlocked\":[\"heli-scout\",\"heli-old\",\"heli-hornet\"],"
            + "\"SelectedHeli\":\"heli-old\",\"RewardAdsCount\":7,\"Money\":55,\"NextRateUsTimeTicks\":0,\"HasIAP\":false}";
        using (var writer = new BinaryWriter(File.Open(Path.Combine(dataPath, "Save"), FileMode.Create)))
            writer.Write(EncryptionHelper.Encrypt(json, key));

        using var session = new Session(dataPath);

        // The selected ID no longer exists, so the selection falls back to the top unlocked
        // helicopter, which is index 1.
        Assert.Equal(1, Player.GetHeliIndex());
        Assert.True(Player.IsHeliUnlocked(1));
        Assert.False(Player.IsHeliUnlocked(2));
        // The two finished levels that still exist give a raw top index of 1.
        Assert.Equal(1, Player.GetTopLevelUnlockedIndexRaw());
        // A stored RewardAdsCount of 7 loads as 3.
        Assert.Equal(3, Player.RewardAdsCount);
        Assert.Equal(55, Player.GetMoney());
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void NextAndPreviousStepThroughTheMenuAndQuitEndsTheProgram()
    {
        using var session = Session.Returning();

        Assert.Contains("StartScreen", session.Run("show"));
        session.Run("click NextButton", "wait 0.3");
        Assert.Contains("HangarScreen", session.Run("show"));
        session.Run("click NextButton", "wait 0.3");
        Assert.Contains("MapScreen", session.Run("show"));
        // Two presses step back from the map through the hangar to the start screen, and the
        // hangar must no longer be shown.
        session.Run("click PrevoiusButton", "wait 0.3", "click PrevoiusButton", "wait 0.3");
        var shown = session.Run("show");
        Assert.Contains("StartScreen", shown);
        Assert.DoesNotContain("HangarScreen", shown);

        // Quitting shows both as a logged Application.Quit call and as the Engine.IsQuitting flag.
        Assert.Contains("Application.Quit", session.Run("click QuitButton"));
        Assert.True(Engine.IsQuitting);
    }

    [Fact]
    public void TheHangarShowsEachHelicopterWithItsPriceState()
    {
        using var session = Session.Returning();
        Player.AddMoney(50);
        // 50 coins are below Hornet's price of 300, yet a Buy button still shows for it further
        // down.
        session.Run("click NextButton", "wait 0.3");

        var owned = session.Run("show");
        Assert.Contains("NameText: Scout", owned);
        // Both counters count from one: Scout is helicopter 1 of 4, and the map has 6 levels.
        Assert.Contains("HeliIndexText: 1 / 4", owned);
        Assert.Contains("LevelIndexText: 1 / 6", owned);
        Assert.Contains("SpeedInfoTextValue: 4.0", owned);
        Assert.Contains("<BasicSelected>", owned);
        Assert.Contains("[NextButton]", owned);
        Assert.DoesNotContain("<LockedIcon>", owned);
        // In the show output, buttons appear in square brackets and images in angle brackets, and
        // a button that cannot be pressed gets (disabled). The first helicopter has no previous
        // one.
        Assert.Contains("[PreviousHeliButton] (disabled)", owned);

        session.Run("click NextHeliButton", "wait 0.3");
        var buyable = session.Run("show");
        Assert.Contains("NameText: Hornet", buyable);
        Assert.Contains("<MediumSelected>", buyable);
        Assert.Contains("<LockedIcon>", buyable);
        Assert.Contains("[BuyButton]", buyable);
        Assert.Contains("PriceText: 300", buyable);
        // NextButton is hidden while a locked helicopter is selected, so the player cannot go on
        // to the map with it.
        Assert.DoesNotContain("[NextButton]", buyable);

        session.Run("click NextHeliButton", "wait 0.3");
        var afterLocked = session.Run("show");
        Assert.Contains("NameText: Titan", afterLocked);
        // Titan comes after a locked Hornet, so it shows a notice in place of the price and the
        // Buy button.
        Assert.Contains("UnlockPreviousHeliFirstText: Unlock the previous helicopter first", afterLocked);
        Assert.DoesNotContain("[BuyButton]", afterLocked);
        Assert.DoesNotContain("PriceText", afterLocked);

        session.Run("click NextHeliButton", "wait 0.3");
        // The fourth helicopter is the last one, which is Phantom in RewardTests, so
        // NextHeliButton is disabled there.
        Assert.Contains("[NextHeliButton] (disabled)", session.Run("show"));
    }

    /// <summary>
    /// The display slides to the selection and turns by itself and by drag, but not while the
    /// selection is locked.
    /// </summary>
    [Fact]
    public void TheHangarDisplayFollowsTheSelectionAndTurnsOwnedHelicopters()
    {
        using var session = Session.Returning();
        session.Run("click NextButton", "wait 0.3");
        // Child 0 of the rotator is the part that turns, and its own child 0 is the helicopter
        // model cloned from a prefab.
        var rotation = GameObject.FindObjectOfType<HangarRotator>().transform.GetChild(0);
        Assert.Equal("ScoutHangar(Clone)", rotation.GetChild(0).name);
        float before = rotation.rotation.eulerAngles.y;
        session.Run("wait 1");
        // Idle turning is about 20 degrees a second, and the range allows for the step size of the
        // frames.
        Assert.InRange(rotation.rotation.eulerAngles.y - before, 15f, 25f);

        // 160 pixels at 160 dpi are 2.54 cm, at 60 degrees a centimetre.
        float beforeDrag = rotation.rotation.eulerAngles.y;
        session.Run("mouse down 100 0", "mouse down 260 0", "mouse up 260 0");
        float dragged = rotation.rotation.eulerAngles.y;
        // A rightward drag lowers the angle by 152.4 degrees. Adding 360 and taking the remainder
        // keeps the expected value between 0 and 360, as eulerAngles returns it.
        Assert.Equal((beforeDrag - 152.4f + 360f) % 360f, dragged, 1);
        session.Run("wait 2");
        // Once dragged, the display no longer turns by itself, so the angle is the same two
        // seconds later.
        Assert.Equal(dragged, rotation.rotation.eulerAngles.y, 3);

        session.Run("click NextHeliButton");
        // Just after the click, the first child is still away from the centre on the negative x
        // side.
        Assert.InRange(rotation.GetChild(0).position.x, -6f, -0.1f);
        session.Run("wait 2");
        var heli = rotation.GetChild(0);
        Assert.Equal("HornetHangar(Clone)", heli.name);
        Assert.Equal(Vector3.zero, heli.position);
        float locked = rotation.rotation.eulerAngles.y;
        session.Run("wait 4");
        // Hornet is locked here, so the display does not turn during four seconds.
        Assert.Equal(locked, rotation.rotation.eulerAngles.y, 3);
    }

    [Fact]
    public void BuyingTakesThePriceAndUnlocksOrOpensTheCoinShop()
    {
        using var session = Session.Returning();
        // 400 coins pay Hornet's 300 and leave 100, which is too little for Titan later in this
        // test.
        Player.AddMoney(400);
        session.Run("click NextButton", "wait 0.3", "click NextHeliButton", "wait 0.3");

        var log = session.Run("click BuyButton", "wait 0.5");
        Assert.Equal(100, Player.GetMoney());
        Assert.True(Player.IsHeliUnlocked(1));
        Assert.Equal(1, Player.GetHeliIndex());
        Assert.Contains("Analytics: HeliUnlocked", log);
        Assert.Contains("Sound: coins", log);
        Assert.Contains("[NextButton]", session.Run("wait 4", "show"));
        Assert.Equal("100", session.Shown("MoneyText:"));

        session.Run("click NextHeliButton", "wait 0.3");
        // Titan costs more than the 100 coins left, so Buy opens the coin shop popup and charges
        // nothing.
        log = session.Run("click BuyButton", "wait 0.3");
        Assert.Contains("Analytics: MonetizationNotEnoughMoney", log);
        Assert.Contains("MonetizationPopup", session.Run("show"));
        Assert.Equal(100, Player.GetMoney());
        Assert.False(Player.IsHeliUnlocked(2));
    }

    [Fact]
    public void TheMapPagesLevelsStartsUnlockedOnesAndOffersABetterHelicopter()
    {
        using var session = Session.Returning();
        // With this unlock Level4 can be clicked, while the selected helicopter is still Scout.
        Player.SetLevelUnlocked(3);
        session.Run("click NextButton", "wait 0.3", "click NextButton", "wait 0.3");

        var firstPage = session.Run("show");
        // The map shows four levels a page, so Level4 ends page 0 and Level5 starts page 1.
        Assert.Contains("[Level4]", firstPage);
        Assert.DoesNotContain("[Level5]", firstPage);
        Assert.Contains("[PreviousPageButton] (disabled)", firstPage);
        session.Run("click NextPageButton");
        var secondPage = session.Run("show");
        // Level5 and Level6 are above the top level, so they are shown but disabled.
        Assert.Contains("[Level5] (disabled)", secondPage);
        Assert.Contains("[Level6] (disabled)", secondPage);
        Assert.DoesNotContain("[Level4]", secondPage);
        Assert.Contains("[NextPageButton] (disabled)", secondPage);

        session.Run("click PreviousPageButton", "click Level4", "wait 0.3");
        // Level4 needs a better helicopter than Scout, so clicking it opens a popup instead of
        // starting the level.
        Assert.Contains("BuyBetterHeliPopup", session.Run("show"));
        session.Run("click OpenHangarButton", "wait 0.5");
        // OpenHangarButton closes the map and opens the hangar on Hornet, the helicopter the level
        // needs.
        Assert.Equal("Hornet", session.Shown("NameText:"));
        Assert.DoesNotContain("MapScreen", session.Run("show"));

        // Going back to Scout and picking Level3 starts that level, and its zero-based
        // LevelInfo.Index is 2.
        session.Run("click PreviousHeliButton", "click NextButton", "wait 0.3", "click Level3", "wait 0.3");
        Assert.Equal("Level3", SceneManager.GetActiveScene().name);
        Assert.Equal(2, Game.LevelInfo.Index);
    }

    /// <summary>
    /// Page 0 holds levels 1 to 4, so a top level of 5 opens the map on page 1.
    /// </summary>
    [Fact]
    public void TheMapOpensOnThePageOfTheTopLevel()
    {
        using var session = Session.Returning();
        Player.SetHeliUnlocked(1);
        // SetLevelUnlocked(4) gives the top level of 5 named in the summary above.
        Player.SetLevelUnlocked(4);
        session.Run("click NextButton", "wait 0.3", "click NextButton", "wait 0.3");

        var shown = session.Run("show");
        Assert.Contains("[Level5]", shown);
        Assert.DoesNotContain("[Level1]", shown);
        Assert.Contains("[PreviousPageButton]", shown);
        Assert.DoesNotContain("[PreviousPageButton] (disabled)", shown);
    }

    [Fact]
    public void AButtonWithEffectsPlaysTheClickAndScalesOnPressAndRelease()
    {
        using var session = Session.Returning();
        // The click sound shows in the log as "Sound: click".
        Assert.Contains("Sound: click", session.Run("click NextButton", "wait 0.3"));

        var button = GameObject.FindObjectsOfType<ButtonEffects>().First(b => b.name == "NextHeliButton").transform;
        // touch presses the button without releasing it, so the scale stays at 1.3 until the
        // release.
        session.Run("touch NextHeliButton 0 0", "wait 0.3");
        Assert.Equal(1.3f, button.localScale.x, 3);
        session.Run("release NextHeliButton", "wait 0.3");
        Assert.Equal(1f, button.localScale.x, 3);
    }
}
