/*
 * Checks start-up and login against the test server. Saved preferences, passed to World as JSON,
 * must set language, volume, quality and music, and login must fill PlayerData from the player
 * record and store the name. Further tests cover network loss, a login elsewhere, pausing and
 * logout. Several tests make one route fail with Break, count how often the host resends it, then
 * let it through and check that the outcome appears only afterwards.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartAppliesSavedSettingsOpensTheLauncherAndWatchesTheNetwork()
    {
        // Volume and quality are saved as strings. Low gives quality level 0, and with
        // BackGroundMusic false the music object is not active.
        using var world = new World("{\"Volume\":\"0.25\",\"BackGroundMusic\":\"false\",\"Quality\":\"Low\"}");
        // No language was saved, so the default US ends up in the prefs.
        Assert.Equal("US", PlayerPrefs.GetString("Language"));
        Assert.Equal(0.25f, AudioListener.volume);
        Assert.Equal(0, QualitySettings.level);
        Assert.False(world.Has("BackGroundMusic"));
        Assert.True(world.Has("Launcher"));
        // The network is switched off and back on, and the check screen must follow within a tenth
        // of a second each way.
        world.Do("network off");
        world.Run(0.1f);
        Assert.True(world.Has("CheckInternetScreen"));
        world.Do("network on");
        world.Run(0.1f);
        Assert.False(world.Has("CheckInternetScreen"));
    }

    [Fact]
    public void LoginLoadsThePlayerAndOpensTheLobby()
    {
        // Under a comma-decimal culture the fractional EXP 1500.5 must still be read back
        // unchanged.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        using var world = new World();
        world.Player("Ace").EXP = 1500.5f;
        // While State.php fails, the host resends it 5 to 12 times in 2.5 seconds and keeps the
        // lobby closed.
        world.Break("OutGame/LoginSystem/Player/State.php");
        world.Login("Ace");
        world.Run(2.5f);
        Assert.InRange(world.Requests["OutGame/LoginSystem/Player/State.php"], 5, 12);
        Assert.False(world.Has("OutGame"));
        world.Break();
        world.Run(1.5f);
        Assert.True(world.Has("OutGame"));
        Assert.False(world.Has("Launcher"));
        Assert.False(world.Has("LoadingScreen"));
        Assert.Equal("True", world.Get("BackGroundMusic", "AudioSource.isPlaying"));
        var data = world.Find<PlayerData>("GameController");
        Assert.Equal(26, data.Power);
        Assert.Equal(2864f, data.ATK);
        Assert.Equal(1, data.VIP);
        Assert.Equal(4000f, data.AllExp);
        Assert.Equal(1500.5f, data.EXP);
        Assert.Equal("Ace", PlayerPrefs.GetString("Name"));
    }

    [Fact]
    public void AnEmptyNameDoesNothingAndAnUnknownNameComesBackToTheLauncher()
    {
        using var world = new World();
        // With the name field left empty, Login stays in the Launching state and PlayerData's name
        // remains the string "null".
        world.Do("call Launcher Launcher.Login");
        Assert.Equal("Launching", world.Get("GameController", "GameController.state"));
        Assert.Equal("null", world.Get("GameController", "PlayerData.Name"));
        world.Run(2.5f);
        Assert.True(world.Has("Launcher"));
        // An unknown name also ends up back at the Launcher, with no name saved.
        world.Login("Nobody");
        world.Run(0.5f);
        Assert.True(world.Has("Launcher"));
        Assert.False(world.Has("OutGame"));
        Assert.Equal("", PlayerPrefs.GetString("Name"));
    }

    [Fact]
    public void ASavedNameLogsInAtOnce()
    {
        // A name already in the saved prefs logs in without Login being pressed.
        using var world = new World("{\"Name\":\"Nia\"}");
        world.Run(2.5f);
        Assert.True(world.Has("OutGame"));
        Assert.Equal("Nia", world.Find<PlayerData>("GameController").Name);
    }

    [Fact]
    public void FirstLoginGivesYoRHaAndTheRewardPanelCloses()
    {
        using var world = new World();
        // While FirstLogin.php fails it is resent and the reward panel stays hidden. Once it
        // succeeds, the record reads NO and owns YoRHa.
        world.Break("OutGame/LoginSystem/Player/FirstLogin.php");
        world.Login("Zed");
        world.Run(2f);
        Assert.InRange(world.Requests["OutGame/LoginSystem/Player/FirstLogin.php"], 2, 5);
        Assert.False(world.Has("LoginRewardCharacterUI"));
        world.Break();
        world.Run(1.5f);
        Assert.Contains("Name [YoRHa]", world.Show("LoginRewardCharacterUI"));
        Assert.Equal("NO", world.Player("Zed").FirstLogin);
        Assert.True(world.Player("Zed").Characters.ContainsKey("YoRHa"));
        // Receipt must close the panel without a frame being run.
        world.Do("call GameController GameController.ReceiptLoginRewardCharacter");
        Assert.False(world.Has("LoginRewardCharacterUI"));
    }

    [Fact]
    public void LoggingInElsewhereShowsTheAlertAndStopsTime()
    {
        using var world = new World();
        world.Login("Ace");
        Assert.False(world.Has("AlertOtherLoggedScreen"));
        // Ace's state is set on the server to Online with another device's suffix. Within 1.5
        // seconds the host must show the alert and freeze time.
        world.Post("OutGame/LoginSystem/Player/State.php", "Name=Ace&State=Online%20another-device");
        world.Run(1.5f);
        Assert.True(world.Has("AlertOtherLoggedScreen"));
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void CurrencyOverTheLimitIsReportedAndLogsOut()
    {
        using var world = new World();
        // The report to Hack.php is resent while it fails, and meanwhile the lobby is already
        // open.
        world.Break("Sys/Hack.php");
        world.Login("Rich");
        world.Run(2f);
        Assert.InRange(world.Requests["Sys/Hack.php"], 2, 5);
        Assert.True(world.Has("OutGame"));
        world.Break();
        world.Run(1.5f);
        // Once the report lands, the record is flagged and its gold stays at 1299999. The host
        // returns to the Launcher and clears the saved name.
        Assert.True(world.Player("Rich").Cheating);
        Assert.Equal(1299999, world.Player("Rich").Gold);
        Assert.True(world.Has("Launcher"));
        Assert.Equal("", PlayerPrefs.GetString("Name"));
    }

    [Fact]
    public void EnoughExpRaisesTheLevelOnceWithOneNotice()
    {
        using var world = new World();
        world.Login("Kai");
        // Login raises Kai's level, and exactly one notice line appears. The server reads level 3
        // at once; two seconds later PlayerData matches and the notice is gone.
        Assert.Single(world.Show("NoticesP").Split('\n'), l => l.Contains("UpLevelNotice"));
        Assert.Contains("UpLevelNotice(Clone)\n    Text [Level Up]", world.Show("NoticesP"));
        Assert.Equal(3, world.Player("Kai").Lvl);
        world.Run(2f);
        Assert.Equal(3, world.Find<PlayerData>("GameController").Lvl);
        Assert.DoesNotContain("UpLevelNotice", world.Show("NoticesP"));
    }

    [Fact]
    public void PauseSetsOfflineAndResumeSetsOnline()
    {
        using var world = new World();
        world.Login("Ace");
        // Pausing sends Offline. While State.php fails, the record still reads Online and the
        // update keeps being resent.
        world.Break("Sys/Player/State.php");
        world.Do("pause");
        world.Run(3f);
        Assert.InRange(world.Requests["Sys/Player/State.php"], 2, 5);
        Assert.StartsWith("Online", world.Player("Ace").State);
        world.Break();
        world.Run(1.5f);
        Assert.Equal("Offline", world.Player("Ace").State);
        // The host's own Offline state must not trigger the logged-elsewhere alert.
        world.Run(1.5f);
        Assert.False(world.Has("AlertOtherLoggedScreen"));
        world.Do("resume");
        // Resume must post Online followed by this session's StartID, checked without running a
        // frame.
        Assert.Equal("Online " + world.Find<PlayerData>("GameController").StartID, world.Player("Ace").State);
    }

    [Fact]
    public void LogOutClearsThePrefsAndRestartLogsBackIn()
    {
        using var world = new World();
        world.Login("Ace");
        // Restart reloads and logs back in through the saved name; LogOut returns to the Launcher
        // and clears that name.
        world.Do("call GameController GameController.Restart");
        world.Run(2.5f);
        Assert.True(world.Has("OutGame"));
        world.Do("call GameController GameController.LogOut");
        world.Run(1f);
        Assert.True(world.Has("Launcher"));
        Assert.Equal("", PlayerPrefs.GetString("Name"));
    }
}
