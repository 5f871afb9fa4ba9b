/*
 * Shows one fight-history row. Init wires the TV button and the click event. Refresh fills fight
 * power, name, hero icon, a relative time, the robbed coin and power, and the record-type state
 * from a CountryFightRecordSave. Choosing a row resizes the rows and the list, then scrolls
 * through onchoose or directly without animation.
 */
using System;
using UnityEngine;
using FairyGUI;
using DG.Tweening;
using LitJson;

public class FightRecordItem : GPanelBase {

    public CountryFightRecordSave save;

    public int tvIndex;
    public TVBtnG tvbtn;
    public Action onchoose;
    public Action onclick;

    private GObject nametext;
    private GObject timetext;
    private GObject robText;
    private GObject fightpower;

    public FightRecordItem()
    {
        
    }

    // Use this for initialization
    public override void Init(GComponent c)
    {
        base.Init(c);
        tvbtn = UIManager.GetInstance().AddTvBtnG(c);
        tvbtn.tvonchoose = onChoose;
        this.gcom.onClick.Add(this.onClick);
        nametext = c.GetChild("nametext");
        timetext = c.GetChild("timetext");
        robText = c.GetChild("robText");
        fightpower = c.GetChild("fightpower");
    }

    public void Refresh(CountryFightRecordSave _save)
    {
        save = _save;
        fightpower.text = save.GetAiInfo().GetFightPower()+string.Empty;
        nametext.text = save.GetAiInfo().name;
        gcom.GetChild("heroicon").icon = "ui://Lib/"+save.GetAiInfo().GetBestHero().icon;

        // Up to one minute shows 1 minute, under an hour shows whole minutes, under a day shows
        // whole hours, and anything longer shows whole days; for example, 150 minutes gives 2
        // hours.
        TimeSpan t = DateTime.Now - save.fightTime;
        if(t.TotalMinutes<= 1)
        {
            timetext.text = "1分钟前";

        }
        else if (t.TotalMinutes < 60)
        {
            timetext.text = (int)t.TotalMinutes + "分钟前";
        }
        else if (t.TotalMinutes < 60 * 24)
        {
            timetext.text = (int)t.TotalMinutes / 60 + "小时前";
        }
        else
        {
            timetext.text = (int)t.TotalMinutes / (60*24) + "天前";
        }

        robText.text = GameManager.GetInstance().GetPictrue(RewardType.Coin)+ "X" + save.robbedCoin+
            " "+ GameManager.GetInstance().GetPictrue(RewardType.Power) + "X" + save.robbedPower;
        // recordType selects controller c1; CountryHistoryPanel.OnClickItem reacts only to type 1.
        SetControllerState("c1",save.recordType);
        // Only raises new to 1; a record with isNew false leaves new as it already was.
        if(save.isNew)
        {
            SetControllerState("new", 1);
        }
    }

    /// <summary>
    /// Resets every list row to 477 by 104. This row then becomes 117 high with the list at 431
    /// when c1 is 1, or 104 high with the list at 416 otherwise.
    /// </summary>
    private void onChoose()
    {
        for (int i=0;i < CountryHistoryPanel.GetInstance().listui.GetChildren().Length;i++)
        {
            CountryHistoryPanel.GetInstance().listui.GetChildAt(i).size = new Vector2(477,104);
        }
        bool issimple = false;
        // Rows whose tvIndex exceeds the button count minus 3, or any row while a backID is
        // pending, scroll directly without animation. Others call onchoose, which the panel wires
        // to an animated scroll. For example, with 10 rows, tvIndex 8 to 10 are simple.
        if (tvIndex > CountryHistoryPanel.GetInstance().btns.Count - 3 ||
            CountryHistoryPanel.GetInstance().backID != -1)
        {
            issimple = true;
        }
        if (GetControllerIndex("c1") == 1)
        {
            gcom.size = new Vector2(477, 117);
            CountryHistoryPanel.GetInstance().listui.size = new Vector2(499, 431);         
        }
        else
        {
            gcom.size = new Vector2(477, 104);
            CountryHistoryPanel.GetInstance().listui.size = new Vector2(499, 416);
        }

        if (!issimple)
        {
            if (onchoose != null)
            {
                onchoose();
            }

        }
        else
        {
            CountryHistoryPanel.GetInstance().chooseItem(this, false);
        }
        
        
    }

    private void onClick()
    {
        if(onclick!=null)
        {
            onclick();
        }
    }
}
