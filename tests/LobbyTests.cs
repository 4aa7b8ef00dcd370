using System.Linq;
using UnityEngine;
using Xunit;

public class LobbyTests
{
    [Fact]
    public void CharacterInfoShowsPricesByLevelAndUpgradesWithTheRightCoin()
    {
        using var world = new World();
        world.Login("Ace");
        world.Do("call CharacterInfo CharacterInfo.Set");
        world.Run(0.1f);
        string shown = world.Show("CharacterInfo");
        Assert.Contains("LevelText [[4/85]]", shown);
        Assert.Contains("LevelGoldPrice [13192]", shown);
        Assert.Contains("AttackText [2864]", shown);
        Assert.Contains("S0Price [3200]", shown);
        Assert.Contains("S0Coin <Sys/UI/Icons/Coins/Gold>", shown);
        Assert.Contains("S2Text [6/10]", shown);
        Assert.Contains("S2Price [2800]", shown);
        Assert.Contains("S2Coin <Sys/UI/Icons/Coins/Crystal>", shown);

        world.Do("call CharacterInfo CharacterInfo.UpLevel");
        world.Run(0.1f);
        Assert.Equal(5, world.Player("Ace").Characters["Luffy"].Lvl);
        Assert.Equal(90000 - 13192, world.Player("Ace").Gold);
        Assert.Contains("Text [Upgraded]", world.Show("NoticesP"));

        world.Do("call CharacterInfo CharacterInfo.Up_S2");
        world.Run(0.1f);
        Assert.Equal(7, world.Player("Ace").Characters["Luffy"].S[2]);
        Assert.Equal(5000 - 696 - 2800, world.Player("Ace").Crystal);
        Assert.Equal(90000 - 13192, world.Player("Ace").Gold);
        Assert.Contains("S2Text [7/10]", world.Show("CharacterInfo"));

        world.Player("Ace").Characters["Luffy"].S[0] = 10;
        world.Do("call CharacterInfo CharacterInfo.Set");
        world.Run(0.1f);
        world.Do("call CharacterInfo CharacterInfo.Up_S0");
        world.Do("call CharacterInfo CharacterInfo.Up_S3");
        world.Run(0.1f);
        Assert.Equal(new[] { 10, 2, 7, 2 }, world.Player("Ace").Characters["Luffy"].S);
    }

    [Fact]
    public void TooLittleCurrencyUpgradesNothing()
    {
        using var world = new World();
        world.Login("Lee");
        world.Do("call CharacterInfo CharacterInfo.Set");
        world.Run(0.1f);
        world.Do("call CharacterInfo CharacterInfo.Up_S0");
        world.Run(0.1f);
        Assert.Contains("Text [Currency is not enough]", world.Show("NoticesP"));
        Assert.Equal(1, world.Player("Lee").Characters["Luffy"].S[0]);
        Assert.Equal(500, world.Player("Lee").Gold);
    }

    [Fact]
    public void AchievementsCompleteAtTheirThresholdsAndPayTheirReward()
    {
        using var world = new World();
        world.Login("Ace");
        world.Run(1.5f);
        GameServer.PlayerRecord ace = world.Player("Ace");
        Assert.Equal("Receipt", ace.Missions["Kill1"]);
        Assert.Equal("Receipt", ace.Missions["Victory1"]);
        Assert.Equal("Receipt", ace.Missions["Power10"]);
        Assert.Equal("Available", ace.Missions["Kill10"]);
        Assert.Equal("Available", ace.Missions["Victory5"]);
        Assert.Equal("Available", ace.Missions["Power50"]);
        Assert.True(world.Has("NoticeIcon"));

        world.Do("call Kill1 AchievementsInfo.Receipt");
        world.Run(1.5f);
        Assert.Equal("Completed", ace.Missions["Kill1"]);
        Assert.Equal(90500, ace.Gold);
        Assert.Equal(5005, ace.Crystal);
        Assert.Contains("State [Completed]", world.Show("Kill1"));

        Assert.True(world.Has("OpenLink"));
        world.Do("call Link1 AchievementsInfo.OpenLink");
        world.Run(1.5f);
        Assert.Equal("Receipt", ace.Missions["Link1"]);
    }

    [Fact]
    public void EachChatSendsWhatIsTypedInItsOwnFieldAndShowsNewRowsWithSenderAvatarAndVip()
    {
        using var world = new World();
        world.Login("Ace");
        world.Post("OutGame/Chat/Send.php", "ID=p1&Sender=Nia&Messege=hello&PlayCharacter=YoRHa&VIP=2");
        world.Run(1.5f);
        world.Do("type PartyMessegeField");
        world.Do("call PartyChat PartyChat.Send");
        world.Run(0.5f);
        Assert.Single(world.Server.Rooms["p1"]);
        foreach (string chat in new[] { "Party", "Friends", "Server" })
        {
            world.Do("type " + chat + "MessegeField hi " + chat);
            world.Do("call " + chat + "Chat " + chat + "Chat.Send");
        }
        world.Run(2f);
        Assert.Equal("Sender:Ace,Messege:hi Party,PlayCharacter:Luffy,VIP:1", world.Server.Rooms["p1"][1]);
        Assert.Equal("Sender:Ace,Messege:hi Friends,PlayCharacter:Luffy,VIP:1", world.Server.Rooms["friends"].Single());
        Assert.Equal("Sender:Ace,Messege:hi Server,PlayCharacter:Luffy,VIP:1", world.Server.Rooms["null"].Single());
        string shown = world.Show("PartyChat");
        Assert.Contains("OtherMessege(Clone)\n      Text [hello : Nia]\n      Avatar <Characters/YoRHa/YoRHa>\n      VIP", shown);
        Assert.Contains("MyMessege(Clone)\n      Text [Ace : hi Party]\n      Avatar <Characters/Luffy/Luffy>\n      VIP\n  PartyMessegeField {}", shown);
        Assert.Contains("Text [Ace : hi Friends]", world.Show("FriendsChat"));
        Assert.Contains("ServerMyMessege(Clone)\n      Text [Ace : hi Server]", world.Show("ServerChat"));
        world.Run(6f);
        Assert.Equal(2, world.Show("PartyChat").Split('\n').Count(l => l.Contains("Messege(Clone)")));
    }

    [Fact]
    public void FriendsChatRowsStayBesideThePartyChatRows()
    {
        using var world = new World();
        world.Login("Ace");
        world.Post("OutGame/Chat/Send.php", "ID=p1&Sender=Nia&Messege=one&PlayCharacter=YoRHa&VIP=0");
        world.Post("OutGame/Chat/Send.php", "ID=p1&Sender=Nia&Messege=two&PlayCharacter=YoRHa&VIP=0");
        world.Post("OutGame/Chat/Send.php", "ID=friends&Sender=Kai&Messege=three&PlayCharacter=GokuBlackRose&VIP=4");
        world.Post("OutGame/Chat/Send.php", "ID=null&Sender=Kai&Messege=all&PlayCharacter=GokuBlackRose&VIP=4");
        world.Post("OutGame/Chat/Send.php", "ID=p1&Sender=Nia&Messege=two&PlayCharacter=YoRHa&VIP=0");
        System.IO.TextWriter console = System.Console.Out;
        var printed = new System.IO.StringWriter();
        System.Console.SetOut(printed);
        world.Run(8f);
        System.Console.SetOut(console);
        Assert.DoesNotContain("Exception", printed.ToString());
        Assert.Contains("Text [three : Kai]", world.Show("FriendsChat"));
        Assert.Single(world.Show("PartyChat").Split('\n'), l => l.Contains("Text [two : Nia]"));
    }

    [Fact]
    public void ServerChatIsEmptiedAt951Messages()
    {
        using var world = new World();
        world.Login("Ace");
        world.Server.Rooms["null"] = Enumerable.Range(0, 951).Select(i => "Sender:Nia,Messege:m" + i + ",PlayCharacter:YoRHa,VIP:0").ToList();
        world.Run(1.5f);
        Assert.Empty(world.Server.Rooms);
        Assert.Contains("ServerOtherMessege(Clone)\n      Text [m0 : Nia]", world.Show("ServerChat"));
    }

    [Fact]
    public void AChatRowOpensThatSendersProfile()
    {
        using var world = new World();
        world.Login("Ace");
        world.Post("OutGame/Chat/Send.php", "ID=p1&Sender=Kai&Messege=hey&PlayCharacter=GokuBlackRose&VIP=4");
        world.Run(1.5f);
        world.Do("call OtherMessege MessegeInfo.GetPlayerInfo");
        world.Run(0.1f);
        Assert.Equal("PlayerInfoUI\n  Avatar <Characters/GokuBlackRose/GokuBlackRose>\n  Name [Kai]\n  Level [2]\n  VIP [VIP 4]\n  Victory [6]\n  Loss [2]\n  Killed [12]\n", world.Show("PlayerInfoUI"));
        world.Do("call OutGame PlayerInfo.Close");
        Assert.False(world.Has("PlayerInfoUI"));
    }

    [Fact]
    public void JoinQueuesAndCountsAndOutLeaves()
    {
        using var world = new World();
        world.Login("Nia");
        world.Run(1f);
        world.Do("call Play Play.Join");
        world.Run(2.5f);
        Assert.NotEqual("null", world.Player("Nia").SID);
        Assert.Equal("WaitUI\n  PlayersCount [1/2]\n", world.Show("WaitUI"));
        world.Do("call Play Play.Out");
        world.Run(1.5f);
        Assert.Equal("null", world.Player("Nia").SID);
        Assert.False(world.Has("WaitUI"));
    }

    [Fact]
    public void APartyWithAMemberOfflineIsNotReady()
    {
        using var world = new World();
        world.Login("Ace");
        world.Run(1f);
        world.Do("call Play Play.Join");
        world.Run(0.1f);
        Assert.Contains("Text [The party is not ready]", world.Show("NoticesP"));
        Assert.Equal("null", world.Player("Ace").SID);
    }

    [Fact]
    public void OfflineOptionsShowPlaceAndDifficultyInTheChosenLanguage()
    {
        using var world = new World("{\"Language\":\"EG\"}");
        world.Login("Ace");
        world.Do("call OfflineMode OfflineMode.Options");
        world.Do("call OfflineMode OfflineMode.NextDifficulty");
        world.Run(0.1f);
        Assert.Equal("OptionUI\n  Place [الجزيرة العائمة]\n  Difficulty [متوسط]\n", world.Show("OptionUI"));
        world.Do("call OfflineMode OfflineMode.NextDifficulty");
        world.Do("call OfflineMode OfflineMode.NextDifficulty");
        world.Do("call OfflineMode OfflineMode.BackPlace");
        world.Run(0.1f);
        Assert.Contains("Difficulty [صعب]", world.Show("OptionUI"));
        world.Do("call OfflineMode OfflineMode.CloseOptions");
        Assert.False(world.Has("OptionUI"));
    }

    [Fact]
    public void ARewardedAdPaysAndShowsItsReward()
    {
        using var world = new World();
        world.Login("Nia");
        world.Break("Sys/GetRewardAds.php");
        world.Do("call GameController AdsController.RewardAds");
        world.Run(3f);
        Assert.InRange(world.Requests["Sys/GetRewardAds.php"], 2, 5);
        Assert.False(world.Has("RewardUI"));
        world.Break();
        world.Run(1.5f);
        Assert.Equal("RewardUI\n  CrystalReward [+20]\n  GoldReward [+500]\n", world.Show("RewardUI"));
        Assert.Equal(320, world.Player("Nia").Crystal);
        Assert.Equal(2500, world.Player("Nia").Gold);
        world.Do("call GameController AdsController.CloseRewardUI");
        Assert.False(world.Has("RewardUI"));
    }
}
