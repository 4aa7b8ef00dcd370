/*
 * Covers offline play, where the host runs the match itself against objects tagged Bot rather than
 * a server session. PlayOffline logs in, steps through the difficulty options and starts play.
 * Tests then read and write the PlayerUIOffline and SkillsOffline components directly for HP,
 * kills and stats. Approach walks the hero into the bots' reach, which the attack tests need
 * first. The end-of-game report still goes to the test server, so Break is used to check that a
 * failed report is resent.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class OfflineTests
{
    /// <summary>Logs in, picks the difficulty (0 Easy, 1 Medium, 2 Hard) and plays offline.</summary>
    static PlayerUIOffline PlayOffline(World world, string name, int difficulty)
    {
        world.Login(name);
        world.Do("call OfflineMode OfflineMode.Options");
        // NextDifficulty is pressed once per step, so 0 stays on the first difficulty, Easy.
        for (int i = 0; i < difficulty; i++) world.Do("call OfflineMode OfflineMode.NextDifficulty");
        world.Do("call OfflineMode OfflineMode.PlayOffline");
        world.Run(0.5f);
        // The returned UI component holds the hero's HP, kill count and gold.
        return world.Find<PlayerUIOffline>("UI");
    }

    /// <summary>
    /// Only objects tagged Bot count; each carries its stats in SkillsOffline.
    /// </summary>
    static SkillsOffline[] Bots() => GameObject.FindGameObjectsWithTag("Bot").Select(b => b.GetComponent<SkillsOffline>()).ToArray();

    /// <summary>Walks the hero up to the bots.</summary>
    static void Approach(World world)
    {
        // Two seconds of stick forward bring the hero to the bots. Releasing the stick and running
        // a little longer stops it.
        world.Do("stick 0 1");
        world.Run(2f);
        world.Do("stick 0 0");
        world.Run(0.2f);
    }

    [Fact]
    public void PlayingOfflineLoadsTheHeroAndNineteenBotsOfTheEasyDifficulty()
    {
        using var world = new World();
        PlayerUIOffline ui = PlayOffline(world, "Nia", 0);
        Assert.False(world.Has("OutGame"));
        Assert.False(world.Has("LoadingScreen"));
        Assert.NotNull(ui.player);
        Assert.Equal(56960f, ui.HP);
        SkillsOffline[] bots = Bots();
        // Easy spawns 19 bots with ATK within 2839 to 2887 and HP of ATK times 20; for example,
        // 2864 ATK gives 57280 HP.
        Assert.Equal(19, bots.Length);
        Assert.All(bots, b => Assert.InRange(b.ATK, 2839f, 2887f));
        Assert.All(bots, b => Assert.InRange(b.S0Lvl, 1, 2));
        Assert.All(bots, b => Assert.Equal(b.ATK * 20, b.HP));
        Assert.Contains("Alive [Alive : 19]", world.Show("UI"));
    }

    [Fact]
    public void HardBotsAreStronger()
    {
        using var world = new World();
        PlayOffline(world, "Nia", 2);
        Assert.All(Bots(), b => Assert.InRange(b.ATK, 3838f, 14837f));
        Assert.All(Bots(), b => Assert.InRange(b.CharacterLvl, 50, 254));
        Assert.All(Bots(), b => Assert.InRange(b.S3Lvl, 7, 9));
    }

    [Fact]
    public void BotsNearTheHeroAttackIt()
    {
        using var world = new World();
        PlayerUIOffline ui = PlayOffline(world, "Nia", 0);
        // Three seconds at the spawn point leave the hero untouched, so the damage after Approach
        // comes from the bots being near.
        world.Run(3f);
        Assert.Equal(ui.FullHP, ui.HP);
        Approach(world);
        world.Run(6f);
        Assert.True(ui.HP < ui.FullHP);
        Assert.Contains("TargetUI", world.Show("UI"));
    }

    [Theory]
    [InlineData("Ace")]
    [InlineData("Nia")]
    [InlineData("Zed")]
    [InlineData("Kai")]
    public void EachCharactersFourOfflineMovesHurtTheBots(string name)
    {
        using var world = new World();
        PlayerUIOffline ui = PlayOffline(world, name, 0);
        Approach(world);
        SkillsOffline skills = ui.player.GetComponent<SkillsOffline>();
        foreach (string move in new[] { "S0", "S1", "S2", "S3" })
        {
            var stat = typeof(SkillsOffline).GetField(move);
            object own = stat.GetValue(skills);
            // Same reflection scheme as online: only this move's field is boosted. The hero's HP
            // is raised so the bots can't kill it, and bot HP is refilled before each round; the
            // drop summed over all bots must exceed 90000.
            stat.SetValue(skills, 100000f);
            ui.HP = 1e9f;
            foreach (SkillsOffline bot in Bots()) bot.HP = 1e7f;
            float before = Bots().Sum(b => b.HP);
            world.Do("call UI PlayerUIOffline." + move);
            world.Run(15f);
            Assert.True(Bots().Sum(b => b.HP) < before - 90000, move + " of " + name + " did not hit with its own stat");
            stat.SetValue(skills, own);
        }
    }

    [Fact]
    public void ADeadBotCountsAsAKillAndLeavesTheAliveCount()
    {
        using var world = new World();
        PlayerUIOffline ui = PlayOffline(world, "Kai", 0);
        Approach(world);
        ui.HP = 1e9f;
        // One-HP bots die from any hit. The range requires S0 to kill at least one bot but not all
        // 19.
        foreach (SkillsOffline bot in Bots()) bot.HP = 1;
        world.Do("call UI PlayerUIOffline.S0");
        world.Run(4f);
        Assert.InRange(ui.Killed, 1, 18);
        // Alive counts down as 19 minus the kills.
        Assert.Contains("Alive [Alive : " + (19 - ui.Killed) + "]", world.Show("UI"));
        Assert.Contains("Killed [Killed : " + ui.Killed + "]", world.Show("UI"));
    }

    [Fact]
    public void PlusHpAddsTenThousandUpToFullAndRespownFreesTheHero()
    {
        using var world = new World();
        PlayerUIOffline ui = PlayOffline(world, "Nia", 0);
        ui.HP = 20000;
        // Offline PlusHP applies at once, from 20000 to 30000, and a repeat straight after changes
        // nothing.
        world.Do("call UI PlayerUIOffline.PlusHP");
        Assert.Equal(30000f, ui.HP);
        world.Do("call UI PlayerUIOffline.PlusHP");
        Assert.Equal(30000f, ui.HP);
        // 100 below full plus 10000 would pass the maximum, so after the ten-second wait the heal
        // stops at FullHP.
        ui.HP = ui.FullHP - 100;
        world.Run(10f);
        world.Do("call UI PlayerUIOffline.PlusHP");
        Assert.Equal(ui.FullHP, ui.HP);
        world.Run(0.5f);
        Assert.Contains("Count [23]", world.Show("Skills"));

        Approach(world);
        // S2 leaves the hero busy and brings up RespawnUI; Respown, named as the host has it, must
        // free the hero.
        world.Do("call UI PlayerUIOffline.S2");
        world.Run(0.5f);
        Assert.True(ui.player.Busy);
        Assert.True(world.Has("RespawnUI"));
        world.Do("call UI PlayerUIOffline.Respown");
        world.Run(0.2f);
        Assert.False(ui.player.Busy);
    }

    [Fact]
    public void TheHeroAtZeroHpLosesAndOutRestartsThroughAnAd()
    {
        using var world = new World();
        PlayerUIOffline ui = PlayOffline(world, "Nia", 0);
        // While Reward.php fails, the loss report is resent 2 to 5 times in three seconds, and the
        // record's Loss stays at 3 throughout.
        world.Break("InGame/Reward.php");
        // Kills are set before HP drops to zero, so the game-over panel must show 3.
        ui.Killed = 3;
        ui.HP = 0;
        world.Run(3f);
        Assert.InRange(world.Requests["InGame/Reward.php"], 2, 5);
        Assert.Equal(3, world.Player("Nia").Loss);
        world.Break();
        world.Run(1.5f);
        // The hero object is gone after the loss; Unity's overloaded == null covers a destroyed
        // object.
        Assert.True(ui.player == null);
        Assert.Contains("GameOverUI\n    Killed [3]", world.Show("UI"));
        // Only after the report lands does the record change: one more loss, Killed 4, and the
        // match gold added to 2000.
        Assert.Equal(4, world.Player("Nia").Loss);
        Assert.Equal(4, world.Player("Nia").Killed);
        Assert.Equal(2000 + (int)ui.Gold, world.Player("Nia").Gold);
        // The first Out keeps the UI scene; the second returns to the lobby within three seconds.
        world.Do("call UI PlayerUIOffline.Out");
        world.Run(0.1f);
        Assert.True(world.Has("UI"));
        world.Do("call UI PlayerUIOffline.Out");
        world.Run(3f);
        Assert.True(world.Has("OutGame"));
    }

    [Fact]
    public void NineteenKillsWinAndSureOutEndsTheGame()
    {
        using var world = new World();
        PlayerUIOffline ui = PlayOffline(world, "Nia", 0);
        // Setting 19 kills, one per bot, ends the game in a win that the server record counts.
        ui.Killed = 19;
        world.Run(0.5f);
        Assert.Equal(1, world.Player("Nia").Victory);
        Assert.Equal(20, world.Player("Nia").Killed);

        // A second world starts a fresh game for Zed, who leaves at once through the sure-out pair
        // and so loses with no kills and no gold.
        using var second = new World();
        PlayOffline(second, "Zed", 0);
        second.Do("call Map Map.ToSureOut");
        second.Do("call Map Map.SureOut");
        second.Run(0.5f);
        Assert.Contains("GameOverUI\n    Killed [0]\n    Gold [0]", second.Show("UI"));
        Assert.Equal(1, second.Player("Zed").Loss);
    }
}
