using Xunit;

public class ServerTests
{
    [Fact]
    public void PlayerDataAnswersASeededPlayerAndRefusesAnUnknownOne()
    {
        using var world = new World();
        Assert.StartsWith("data is : ID:1,Name:Ace,PlayCharacter:Luffy,State:null,Party:p1,SID:null,Lvl:3,CharacterLvl:4,", world.Post("Sys/PlayerData.php", "Name=Ace&ID=null"));
        Assert.Contains("Name:Nia", world.Post("Sys/PlayerData.php", "Name=x&ID=2"));
        Assert.Equal("Player Not Exist", world.Post("Sys/PlayerData.php", "Name=Nobody&ID=null"));
    }
}
