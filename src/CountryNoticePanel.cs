/*
 * Open turns each queued raid record into one text line naming the raiding AI and the coin and
 * power taken. It then clears the queue and shows the panel from the country package. Both buttons
 * call Close, whose closeAct unregisters and disposes the panel, so every Open builds it again.
 */
using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// Tells of the raids made on the base since the player last looked (queued in waitShow by
/// CountryHistoryPanel's raid simulation): who raided and what they took. Open shows nothing when
/// the queue is empty.
/// </summary>
public class CountryNoticePanel : GPanelBase
{
    private static CountryNoticePanel _instance;
    /// <summary>
    /// Filled elsewhere; null and empty both mean there is nothing to tell. Open sets it back to
    /// null, so each queued raid is told only once.
    /// </summary>
    public List<CountryFightRecordSave> waitShow;

    public static CountryNoticePanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new CountryNoticePanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);
        GObject sureBtn = c.GetChild("SureBtn");
        sureBtn.onClick.Add(Close);
        List<TVBtnG> buttons = new List<TVBtnG>();
        buttons.Add(UIManager.GetInstance().AddTvBtnG(sureBtn));
        control.refreshButtonsTable(buttons, 1, 1, 0, 0, 0);
    }

    public void Open()
    {
        if (waitShow == null || waitShow.Count == 0)
        {
            return;
        }
        string text = "";
        for (int i = 0; i < waitShow.Count; i++)
        {
            CountryFightRecordSave r = waitShow[i];
            // Lines are joined with a newline and there is none at the end, e.g. two records give
            // "A…\nB…".
            text += (i > 0 ? "\n" : "") + r.GetAiInfo().name + "掠夺了您的主公府，抢走铜钱" + r.robbedCoin + "，包子" + r.robbedPower;
        }
        waitShow = null;
        Show(true);
        // The text is set after Show(true) because the component may only exist once Show has
        // built it.
        gcom.GetChild("des").text = text;
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            GComponent com = UIPackage.CreateObject("country", "CountryNoticePanel").asCom;
            GRoot.inst.AddChild(com);
            Init(com);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            closeAct = () =>
            {
                UIControlG.GetInstance().closeUI(transform.gameObject);
                Dispose();
            };
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
    }
}
