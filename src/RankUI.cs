using FairyGUI;
using UnityEngine;

/// <summary>
/// An arena rank badge: the rank's icon and name and its stars (0-3). The style is page of c1
/// (0 arena, 1 win, 2 finding an opponent, 3 loss). GoUp/GoDown play the badge's change to the
/// player's present rank.
/// </summary>
public class RankUI : GPanelBase {

    /// <summary>The top rank: the last of the rank table.</summary>
    public int HighestID {
        get { return GameManager.localdata.ranklist[GameManager.localdata.ranklist.Count - 1].id; }
    }

    public void InitFx() {
        GameObject fx = (GameObject)Object.Instantiate(Resources.Load("sgry/fx/ui/rankup"));
        gcom.GetChild("fx").asGraph.SetNativeObject(new GoWrapper(fx));
        gcom.GetChild("fx").visible = false;
    }

    /// <summary>Shows the player's own rank and stars.</summary>
    public void Refresh(bool showName, int style) {
        Refresh(GameManager.savedata.account.rank, GameManager.savedata.account.rankstar, showName, style);
    }

    public void Refresh(int rank, int star, bool showName, int style) {
        RankInfo info = GameManager.localdata.GetRankInfo(rank);
        gcom.GetChild("icon").icon = "ui://Lib/" + info.icon;
        gcom.GetChild("name").text = info.name;
        SetControllerState("star", star);
        SetControllerState("showName", showName ? 1 : 0);
        SetControllerState("c1", style);
    }

    public void GoUp() {
        Change("up");
    }

    public void GoDown() {
        Change("down");
    }

    void Change(string transition) {
        GObject fx = gcom.GetChild("fx");
        if (fx != null) fx.visible = true;
        gcom.GetTransition(transition).Play(delegate {
            if (fx != null) fx.visible = false;
            Refresh(GetControllerIndex("showName") == 1, GetControllerIndex("c1"));
        });
    }
}
