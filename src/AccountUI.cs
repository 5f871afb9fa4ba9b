using FairyGUI;

/// <summary>
/// The account bar: coin, diamonds and stamina of the player, with the lord's name, best hero and
/// fight power; Refresh with values shows another lord in the same bar.
/// </summary>
public class AccountUI : GPanelBase {

    public void Refresh() {
        gcom.GetChild("coin").text = GameManager.savedata.account.coin.ToString();
        gcom.GetChild("diamond").text = GameManager.savedata.account.diamond.ToString();
        gcom.GetChild("power").text = GameManager.savedata.account.power.ToString();
        // An empty team (every hero taken off) has no best hero to show.
        HeroInfo best = GameManager.GetInstance().GetTeamBest();
        Refresh(best == null ? string.Empty : best.icon, GameManager.savedata.account.nickname, GameManager.GetInstance().GetFightPower());
    }

    public void Refresh(string icon, string name, int fightpower) {
        gcom.GetChild("icon").icon = "ui://Lib/" + icon;
        gcom.GetChild("name").text = name;
        gcom.GetChild("fightpower").text = fightpower.ToString();
    }
}
