using Xunit;

// Job tests 16-22 through the host.
[Collection("Engine")]
public class CountryJobTests
{
    static string Seed(int countryGuide)
    {
        SaveData save = new SaveData();
        for (int i = 0; i < save.account.guide.Length; i++) save.account.guide[i] = 9;
        save.account.guide[8] = countryGuide;
        return LitJson.JsonMapper.ToJson(save);
    }

    [Fact]
    public void BaseMinesHaveNothingToCollect()
    {
        using (var play = new Play(Seed(3)))
        {
            play.Do("click MainMenu/CountryBtn", "wait 1", "click CountryPanel/MineBtn", "wait 1");
            Assert.Contains("BuildingPanel", play.Show());
            play.Do("click BuildingPanel/scaler/CoinMine", "wait 1");
            Assert.Equal(0, (int)GameManager.savedata.countrysave.coinMemory);
        }
    }

    [Fact]
    public void MissionWithoutHeroesIsRefused()
    {
        using (var play = new Play(Seed(3)))
        {
            play.Do("click MainMenu/CountryBtn", "wait 1", "click CountryPanel/SendBtn", "wait 1", "key Return", "wait 1", "click MissionDetailPanel/scaler/SureBtn", "wait 1");
            Assert.Contains("Notice", play.Show());
            Assert.All(GameManager.savedata.countrymissionsaves, m => Assert.Equal(0, m.state));
        }
    }

    [Fact]
    public void FightWithAnEmptyTeamIsRefused()
    {
        using (var play = new Play(Seed(3)))
        {
            GameManager.savedata.account.teamlist.Clear();
            play.Do("click MainMenu/CountryBtn", "wait 1", "click CountryPanel/FightBtn", "wait 2", "key Return", "wait 1", "click CountryFightDetailPanel/fightBtn", "wait 1");
            Assert.Contains("CountryFightDetailPanel", play.Show());
        }
    }
}
