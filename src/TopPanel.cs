/*
 * Builds the arena ranking. Each AI from localdata and the player become a name and rank pair, and
 * the pairs are sorted by rank value from high to low. Each row shows its place, its name and the
 * rank's name from GetRankInfo, and the player's place is written to myindex. Refresh runs on
 * every Show(true), after base.Show, so the list matches the current save each time the panel
 * opens.
 */
using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// The arena rank list: the arena lords and the player, highest rank first.
/// </summary>
public class TopPanel : GPanelBase
{
    private static TopPanel _instance;
    public ControlUITVG control;

    public static TopPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new TopPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closeBtn = c.GetChild("CloseBtn");
        closeBtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);
    }

    private void Refresh()
    {
        AccountSave a = GameManager.savedata.account;
        List<KeyValuePair<string, int>> rows = new List<KeyValuePair<string, int>>();
        foreach (AiInfo ai in GameManager.localdata.ais)
            rows.Add(new KeyValuePair<string, int>(ai.name, ai.rank));
        rows.Add(new KeyValuePair<string, int>(a.nickname, a.rank));
        // Sorts in descending order, since y is compared to x; a rank of 12 comes before a rank of
        // 5.
        rows.Sort((x, y) => y.Value.CompareTo(x.Value));
        GList list = gcom.GetChild("list").asList;
        // Rows go back to the pool, and AddItemFromPool reuses them below.
        list.RemoveChildrenToPool();
        for (int i = 0; i < rows.Count; i++)
        {
            GComponent item = list.AddItemFromPool().asCom;
            item.GetChild("index").text = (i + 1) + string.Empty;
            item.GetChild("name").text = rows[i].Key;
            item.GetChild("rank").text = GameManager.localdata.GetRankInfo(rows[i].Value).name;
            // The player's row is found by matching both the nickname and the rank.
            if (rows[i].Key == a.nickname && rows[i].Value == a.rank)
                gcom.GetChild("myindex").text = (i + 1) + string.Empty;
        }
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/arena");
            GComponent c = UIPackage.CreateObject("arena", "TopPanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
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
            Refresh();
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
    }
}
