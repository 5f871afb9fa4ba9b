/*
 * Rank description screen that is filled once in Init from rank data. Six tier rows use ranks 3,
 * 6, …, 18, and a seventh row uses rank 19; each row shows a name, icon and discount in its own
 * color. Show builds the view from the "arena" package when none exists and registers it with
 * UIControlG, and closing unregisters and disposes it.
 */
using FairyGUI;
using UnityEngine;

public class RankNotePanel : GPanelBase
{
    private static RankNotePanel _instance;
    private ControlUITVG control;
    private MonoComponent mono;
    private GComponent des;

    /// <summary>
    /// Row i uses colors[i - 1] for rows 1 to 6; the seventh row hardcodes the same color as the
    /// last entry.
    /// </summary>
    public string[] colors = { "#7A491B", "#5F9DE8", "#F07878", "#FCA160", "#1A6FD7", "#F648FC", "#FF9C00" };

    public RankNotePanel()
    {

    }

    public static RankNotePanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new RankNotePanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closeBtn = c.GetChild("CloseBtn");
        // The close button calls the base Close directly, without a panel-specific handler.
        closeBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);

        mono = gcom.displayObject.gameObject.AddComponent<MonoComponent>();

        des = gcom.GetChild("scaler").asCom.GetChild("des").asCom;

        for (int i = 1; i <= 6; i++)
        {
            // 3 * i picks ranks 3, 6, 9, 12, 15 and 18, one per tier row.
            RankInfo info = GameManager.localdata.GetRankInfo(3 * i);
            string[] split = info.name.Split('I');

            des.GetChild("level" + i).text = "[color=" + colors[i - 1] + "]" + split[0] + "III-I[/color]";
            des.GetChild("level" + i).icon = "ui://Lib/" + info.icon;
            des.GetChild("level" + i).asCom.GetChild("icon2").icon = "ui://Lib/" + info.icon;
            // The discount is stored in tenths: a value of 85 is shown as 8.5 followed by 折.
            des.GetChild("level" + i).asCom.GetChild("disCount").text = "[color=" + colors[i - 1] + "]" + info.discount / 10f + "折[/color]";
        }

        RankInfo highinfo = GameManager.localdata.GetRankInfo(19);
        des.GetChild("level7").text = "[color=#FF9C00]" + highinfo.name + "[/color]";
        des.GetChild("level7").asCom.GetChild("icon2").icon = "ui://Lib/" + highinfo.icon;
        des.GetChild("level7").icon = "ui://Lib/" + highinfo.icon;
        des.GetChild("level7").asCom.GetChild("disCount").text = "[color=#FF9C00]" + highinfo.discount / 10f + "折[/color]";
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            GComponent gcom_ = UIPackage.CreateObject("arena", "RankNotePanel").asCom;
            GRoot.inst.AddChild(gcom_);

            Init(gcom_);

            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);

        if (b)
        {
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }
    }
}
