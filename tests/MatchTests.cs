/*
 * Drives full online matches through World: each test logs a hero in, enters a match on the test
 * server, then steers the host with commands, stick and mouse input while stepping frames with
 * Run. EnterMatch queues a second player by posting SoloJoin straight to the server before the
 * host joins, so the session it returns holds both players. Assertions read both sides: the host's
 * scene through Show, Get and Host.Find, and the server's session and member records. Tests also
 * write to those records to set up HP, positions or kills.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class MatchTests
{
    /// <summary>The host's player and another queue at the place; the match starts on the host.</summary>
    static GameServer.Session EnterMatch(World world, string name, string other)
    {
        // Login itself steps 2.5 seconds of frames; one more second passes in the lobby before the
        // other player is queued.
        world.Login(name);
        world.Run(1f);
        // The second player is queued through the server route with its record's ID and the same
        // place, so the host's Join finds it waiting.
        world.Post("OutGame/Play/SoloJoin.php", "ID=" + world.Player(other).ID + "&RandomSID=s1&Place=Floating Island");
        world.Do("call Play Play.Join");
        world.Run(3f);
        // Single fails the test unless joining produced exactly one session.
        return world.Server.Sessions.Single();
    }

    /// <summary>
    /// Finds a member of the server's session by player name; Single throws if the name is missing
    /// or appears twice.
    /// </summary>
    static GameServer.Member Member(GameServer.Session session, string name) => session.Members.Single(m => m.Player.Name == name);

    [Fact]
    public void EnteringTheMatchShowsBothHeroesAndTheTarget()
    {
        using var world = new World();
        GameServer.Session session = EnterMatch(world, "Kai", "Lee");
        Assert.Equal("Playing", session.State);
        // Show prints the hierarchy indented two spaces per level. The local hero carries the
        // camera, while the other hero gets a name canvas and an enemy marker.
        string players = world.Show("Players");
        Assert.Contains("Kai (Idle)\n    Camera\n", players);
        Assert.Contains("Lee (Idle)\n    Canvas(Clone)\n      Name [Lee]\n    EnemyMap(Clone)", players);
        Assert.Contains("TargetUI\n    Avatar <Characters/Luffy/Luffy>\n    Name [Lee]\n    HP [56800/56800]", world.Show("InGame"));
        Assert.Contains("HP [57360/57360]", world.Show("Status"));
        // The hero's own camera must be the one Camera.main returns.
        Assert.Same(Host.Find("Camera").GetComponent<Camera>(), Camera.main);
    }

    [Fact]
    public void APartyEntersTogetherWithItsMembersOnThePartyPanel()
    {
        using var world = new World();
        // Marking player 6 online before Ace logs in is the only setup. No SoloJoin post is made,
        // yet the session must hold exactly Ace and Lee.
        world.Post("Sys/Player/State.php", "ID=6&State=Online%20other");
        world.Login("Ace");
        world.Run(1f);
        world.Do("call Play Play.Join");
        world.Run(3f);
        GameServer.Session session = world.Server.Sessions.Single();
        Assert.Equal(new[] { "Ace", "Lee" }, session.Members.Select(m => m.Player.Name).OrderBy(n => n));
        // In a party match Lee carries the friendly marker rather than the enemy one seen in the
        // solo test.
        Assert.Contains("FriendMap(Clone)", world.Show("Lee"));
        // The party panel is checked only after 2.5 more seconds.
        world.Run(2.5f);
        Assert.Contains("Member(Clone)\n      Avatar <Characters/Luffy/Luffy>\n      Name [Lee]\n      HP [56800/56800]", world.Show("Party"));
    }

    [Fact]
    public void TheJoystickWalksAndADragTurnsAndRestCameraPutsItBack()
    {
        // The test runs under a culture whose decimal separator is a comma; the synced positions
        // checked below must still match.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        using var world = new World();
        GameServer.Session session = EnterMatch(world, "Kai", "Lee");
        Transform hero = Host.Find("Kai").transform;
        Vector3 start = hero.position;
        world.Do("stick 0 1");
        world.Run(1f);
        // Holding the stick forward for one second moves the hero about one unit along z. The 0.8
        // to 1.2 window allows for frame steps.
        Assert.InRange(hero.position.z - start.z, 0.8f, 1.2f);
        // The server's copy of the hero's z must stay within a quarter unit of the host, so the
        // host is reporting its position.
        Assert.InRange(Member(session, "Kai").pz, hero.position.z - 0.25f, hero.position.z + 0.25f);
        // Sync in the other direction: Lee's x is written on the server, and Lee's model on the
        // host must follow within half a second.
        Member(session, "Lee").px = 2.5f;
        world.Run(0.5f);
        Assert.InRange(Host.Find("Lee").transform.position.x, 2.4f, 2.6f);
        Assert.Equal("RunForward", world.Get("Kai", "Animator.state"));
        Assert.True(world.Has("Run"));
        world.Do("stick 0 0");
        // The stick is released before the drag so the animator falls back to Idle. The drag from
        // x 640 to x 1280 must turn the hero to a yaw between 70 and 80 degrees.
        world.Do("mouse down 640 360");
        world.Run(0.01f);
        world.Do("mouse to 1280 360");
        world.Run(0.01f);
        world.Do("mouse up");
        world.Run(0.1f);
        Assert.Equal("Idle", world.Get("Kai", "Animator.state"));
        Assert.InRange(hero.eulerAngles.y, 70f, 80f);
        world.Do("call InGame PlayerUI.RestCamera");
        // No frame runs after RestCamera, so it must reset the yaw at once.
        Assert.InRange(hero.eulerAngles.y, 0f, 0.01f);
    }

    [Theory]
    [InlineData("Ace")]
    [InlineData("Nia")]
    [InlineData("Zed")]
    [InlineData("Kai")]
    public void EachCharactersFourMovesDamageTheTargetOnTheServer(string name)
    {
        using var world = new World();
        // Both parties are cleared so each hero enters solo, as EnterMatch expects.
        world.Player(name).Party = "null";
        world.Player("Lee").Party = "null";
        GameServer.Session session = EnterMatch(world, name, "Lee");
        GameServer.Member lee = Member(session, "Lee");
        world.Run(5f);
        Player hero = Host.Find(name).GetComponent<Player>();
        foreach (string move in new[] { "S0", "S1", "S2", "S3" })
        {
            // Each move's damage stat is a public field of Skills with the move's name, read and
            // written by reflection.
            var stat = typeof(Skills).GetField(move);
            object own = stat.GetValue(hero.skills);
            // Only this move's field is raised to 100000, and Lee's HP is refilled to 10,000,000
            // each round. A drop of more than 90000 therefore ties the hit to this move's own
            // field, not to earlier moves.
            stat.SetValue(hero.skills, 100000f);
            lee.HP = 10000000;
            world.Do("call InGame PlayerUI." + move);
            world.Run(16f);
            Assert.True(lee.HP < 10000000 - 90000, move + " of " + name + " did not hit with its own stat");
            // The field is restored so the next move is measured against its own boost alone.
            stat.SetValue(hero.skills, own);
        }
        // Respawn is pressed half a second into a cast. It must clear Busy and LookAtTarget and
        // hand movement back to root motion.
        world.Do("call InGame PlayerUI.S0");
        world.Run(0.5f);
        world.Do("call InGame PlayerUI.Respawn");
        world.Run(0.2f);
        Assert.False(hero.Busy);
        Assert.False(hero.LookAtTarget);
        Assert.True(hero.anim.applyRootMotion);
    }

    [Fact]
    public void TheKillingHitCountsAKillAndEndsTheGameInVictory()
    {
        using var world = new World();
        GameServer.Session session = EnterMatch(world, "Kai", "Lee");
        world.Run(5f);
        Member(session, "Lee").HP = 100;
        // While MinusHP.php answers with errors, S0's hit is sent 3 to 15 times in three seconds,
        // yet Lee stays Alive. The failed requests change nothing, and the host keeps resending
        // them.
        world.Break("InGame/MinusHP.php");
        world.Do("call InGame PlayerUI.S0");
        world.Run(3f);
        Assert.InRange(world.Requests["InGame/MinusHP.php"], 3, 15);
        Assert.Equal("Alive", Member(session, "Lee").State);
        // Once the route works again a resent hit lands, Lee dies and Kai is credited with the
        // kill.
        world.Break();
        world.Run(5f);
        Assert.Equal("Dead", Member(session, "Lee").State);
        Assert.Equal(1, Member(session, "Kai").Kills);
        string over = world.Show("GameOverUI");
        Assert.Contains("Killed [1]", over);
        Assert.Contains("Rank [1]", over);
        // Victory, Killed and Gold are read from Kai's server record after the game-over screen.
        // The record's gold must be 15000 plus the gold earned in the match.
        Assert.Equal(7, world.Player("Kai").Victory);
        Assert.Equal(13, world.Player("Kai").Killed);
        Assert.Equal(15000 + (int)world.Find<PlayerUI>("InGame").Gold, world.Player("Kai").Gold);
    }

    [Fact]
    public void DyingEndsTheGameInLossAndSureOutGoesBackToTheLobby()
    {
        using var world = new World();
        GameServer.Session session = EnterMatch(world, "Kai", "Lee");
        Player kai = Host.Find("Kai").GetComponent<Player>();
        // Lee's attack is posted straight to the server with an ATK large enough to kill Kai
        // outright.
        world.Post("InGame/MinusHP.php", "SID=" + session.SID + "&Name=Lee&Target=Kai&ATK=60000");
        world.Run(0.2f);
        Assert.Equal("Dead", kai.anim.state);
        // Fallen is written over the state and must still be there a moment later, so Dead is
        // entered once and not re-entered every frame.
        kai.anim.state = "Fallen";
        world.Run(0.2f);
        Assert.Equal("Fallen", kai.anim.state);
        world.Run(2f);
        Assert.Contains("Rank [2]", world.Show("GameOverUI"));
        Assert.Equal(3, world.Player("Kai").Loss);
        // Lee's kill may be in the server record or still in the session, so the two together must
        // add up to one.
        Assert.Equal(1, world.Player("Lee").Killed + Member(session, "Lee").Kills);
        // ToSureOut opens the confirmation and SureOut leaves. Afterwards the record's SID holds
        // the string "null" and the lobby is active.
        world.Do("call Map Map.ToSureOut");
        world.Do("call Map Map.SureOut");
        world.Run(3f);
        Assert.Equal("null", world.Player("Kai").SID);
        Assert.True(world.Has("OutGame"));
    }

    [Fact]
    public void PlusHpHealsTenThousandUpToFullEveryTenSeconds()
    {
        using var world = new World();
        GameServer.Session session = EnterMatch(world, "Kai", "Lee");
        GameServer.Member kai = Member(session, "Kai");
        kai.HP = 30000;
        world.Do("call InGame PlayerUI.PlusHP");
        Assert.Equal(30000, kai.HP);
        // The call made straight after entering must leave HP at 30000. Five seconds later the
        // same call adds 10000, taking it from 30000 to 40000.
        world.Run(5f);
        world.Do("call InGame PlayerUI.PlusHP");
        world.Run(0.2f);
        Assert.Equal(40000, kai.HP);
        // An immediate repeat must not heal again.
        world.Do("call InGame PlayerUI.PlusHP");
        Assert.Equal(40000, kai.HP);
        // 55000 plus 10000 would pass the maximum, so after the ten-second wait the heal stops at
        // the full 57360.
        kai.HP = 55000;
        world.Run(10f);
        world.Do("call InGame PlayerUI.PlusHP");
        world.Run(0.2f);
        Assert.Equal(57360, kai.HP);
        Assert.Contains("Count [23]", world.Show("Skills"));
    }

    [Fact]
    public void TheNineEmotesPlayAndRespawnFreesTheHero()
    {
        using var world = new World();
        EnterMatch(world, "Kai", "Lee");
        Player kai = Host.Find("Kai").GetComponent<Player>();
        // Each emote method is paired with the animator state it must set; method names are used
        // exactly as the host spells them.
        var emotes = new (string method, string state)[] { ("DanceAnim", "Dance"), ("Waving3Anim", "Waving3"), ("Waving2Anim", "Waving2"), ("Waving1Anim", "Waving1"),
            ("UnderKickAnim", "UnderKick"), ("TalkMobileAnim", "TalkMobile"), ("CryAnim", "Cry"), ("VectoryAnim", "Victory"), ("HaHaAnim", "HaHa") };
        foreach (var (method, state) in emotes)
        {
            world.Do("call InGame PlayerUI.OpenAnimList");
            Assert.Equal("Open", world.Get("AnimList", "Animator.state"));
            world.Do("call InGame PlayerUI." + method);
            Assert.Equal(state, kai.anim.state);
            Assert.Equal(state, kai.Doing);
            Assert.True(kai.Busy);
            // 9.5 seconds after it starts, every emote must have released the hero.
            world.Run(9.5f);
            Assert.False(kai.Busy);
        }
        // Forcing Busy brings up the respawn button, and Respawn must clear the flag again.
        kai.Busy = true;
        world.Run(0.1f);
        Assert.True(world.Has("RespownButton"));
        world.Do("call InGame PlayerUI.Respawn");
        world.Run(0.1f);
        Assert.False(kai.Busy);
    }

    [Fact]
    public void RestartShowsAnAdThenGoesBackToTheLobby()
    {
        using var world = new World();
        EnterMatch(world, "Kai", "Lee");
        // The first Restart keeps the match scene open. Only the second leads to the lobby within
        // three seconds and clears the SID.
        world.Do("call InGame PlayerUI.Restart");
        world.Run(0.1f);
        Assert.True(world.Has("InGame"));
        world.Do("call InGame PlayerUI.Restart");
        world.Run(3f);
        Assert.True(world.Has("OutGame"));
        Assert.Equal("null", world.Player("Kai").SID);
    }
}
