/*
 * Runs the nickname panel: a singleton that, when shown, builds its view, wires the confirm,
 * random and input controls into a ControlUITVG button table, and fills three name-part lists from
 * an SQLite file in streaming assets. Names are filtered against a banned-word table loaded in the
 * same pass, a random three-part name is prefilled, and confirming saves the typed nickname and
 * closes the panel. Closing removes the UI package, clears all lists and runs the guide check.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using UnityEngine.EventSystems;
using System.IO;

/// <summary>
/// 命名
/// </summary>
public class NamePanel : GPanelBase
{
    GObject SureBtn;
    GObject RandomBtn;
    GObject InputText;

    static NamePanel _instance;

    string filename = "sgrydata.db";
    /// <summary>
    /// Three pools of name parts; RandName joins one random entry from each, in order.
    /// </summary>
    List<string> name01list = new List<string>();
    List<string> name02list = new List<string>();
    List<string> name03list = new List<string>();

    List<string> wrongnamelist = new List<string>();
    bool firstRandom = true;
    public NamePanel()
    {

    }
    new public static NamePanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new NamePanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);

        ControlUITVG con = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        SureBtn = gcom.GetChild("SureBtn");
        RandomBtn = gcom.GetChild("RandomBtn");
        InputText = gcom.GetChild("input").asCom.GetChild("title");

        SureBtn.onClick.Add(Ok);
        RandomBtn.onClick.Add(RandName);
        List<TVBtnG> btns = new List<TVBtnG>();
        //随机按钮先生成 确认按钮后生成 均为非浮动按钮
        InputText.onClick.Add(InputBtn);
        // The input field's button is typed INPUT; the entries in btns go to the controller table
        // in the order added.
        TVBtnG but = UIManager.GetInstance().AddTvBtnG(gcom.GetChild("input"));
        but.btntype = TVBtnG.btnType.INPUT;
        GTextInput input = InputText.asTextInput;

        input.onFocusOut.Add(OnFocusOut);
        input.onFocusIn.Add(RefreshColor);
        btns.Add(but);
        btns.Add(UIManager.GetInstance().AddTvBtnG(RandomBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(SureBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(SureBtn));
        con.isGetOldBut = false;
        con.refreshButtonsTable(btns, btns.Count, 2, 0, 1, 0);
        // Lists are empty on first use and after Dispose clears them, so the data file is read
        // again then.
        if (name01list.Count == 0)
        {
            LoadName();
        }
    }
    void RefreshColor()
    {
        gcom.GetChild("input").asCom.GetController("c1").selectedIndex = 0;
    }
    void RefreshGreyColor()
    {
        // Controller c1 index 1 is applied only to an empty field; focus or a random name sets
        // index 0.
        if (InputText.text.Equals(string.Empty))
        {
            gcom.GetChild("input").asCom.GetController("c1").selectedIndex = 1;
        }
    }
    void InputBtn()
    {
        InputText.asTextInput.RequestFocus();
    }
    void OnFocusOut()
    {
        Debug.Log("输入文字为：" + InputText.text);
        RefreshGreyColor();
    }
    void LoadName()
    {
        SQLiteDB db = new SQLiteDB();
        string path = string.Empty;
        path = Path.Combine(Application.streamingAssetsPath, filename);
        WWW www = new WWW(path);

        // The loop blocks the calling frame until the request finishes.
        while (!www.isDone)
        {

        }

        if (www.bytes.Length > 0)
        {
            MemoryStream ms = new MemoryStream();
            ms.Write(www.bytes, 0, www.bytes.Length);
            db.OpenStream("stream2", ms);
            SQLiteQuery qr;
            // WrongName is read before Name so IsNameOK can already drop banned parts from the
            // pools.
            qr = new SQLiteQuery(db, "SELECT * FROM WrongName");
            while (qr.Step())
            {
                wrongnamelist.Add(qr.GetString("Name"));
            }
            qr.Release();

            qr = new SQLiteQuery(db, "SELECT * FROM Name");
            while (qr.Step())
            {
                if (IsNameOK(qr.GetString("Name01")))
                {
                    name01list.Add(qr.GetString("Name01"));
                }
                if (IsNameOK(qr.GetString("Name02")))
                {
                    name02list.Add(qr.GetString("Name02"));
                }
                if (IsNameOK(qr.GetString("Name03")))
                {
                    name03list.Add(qr.GetString("Name03"));
                }
            }
            qr.Release();
            db.Close();
        }
        else
            Debug.LogError("没有找到data");
        db.Close();
        RandName();
    }
    void RandName()
    {
        // Random.Range with ints excludes the upper bound, so each index lies in 0 to Count minus
        // 1.
        string s1 = name01list[UnityEngine.Random.Range(0, name01list.Count)] + name02list[UnityEngine.Random.Range(0, name02list.Count)] + name03list[UnityEngine.Random.Range(0, name03list.Count)];
        InputText.text = s1;
        RefreshColor();
    }
    void Ok()
    {
        // Emptiness is checked on trimmed text, but the untrimmed text is validated and saved.
        if (!String.IsNullOrEmpty(InputText.text.Trim()))
        {
            if (IsNameOK(InputText.text))
            {
                GameManager.savedata.SetNickName(InputText.text);
                Show(false);
            }
            else
            {
                NoticePanel.GetInstance().Refresh("包含非法字符!", false, null);
            }
        }
        else
        {
            NoticePanel.GetInstance().Refresh("昵称不能为空!", false, null);
        }
    }

    /// <summary>
    /// 名字是否OK
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    bool IsNameOK(string str)
    {
        // Substring match: a name is rejected if any banned entry appears anywhere in it.
        for (int i = 0; i < wrongnamelist.Count; i++)
        {
            if (str.Contains(wrongnamelist[i]))
            {
                return false;
            }
        }
        return true;
    }

    public override void Dispose()
    {
        name01list.Clear();
        name02list.Clear();
        name03list.Clear();
        wrongnamelist.Clear();
        base.Dispose();
    }
    public override void Show(bool b)
    {

        // Builds the view the first time, or again when no component or transform is left.
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/nickname");
            GComponent obj = UIPackage.CreateObject("nickname", "NamePanel").asCom;
            GRoot.inst.AddChild(obj);
            Init(obj);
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
            // After hiding, the package and the name lists are released, then the guide check
            // runs.
            UIPackage.RemovePackage("ui/nickname");
            Dispose();
            GameManager.GetInstance().CheckGuide();
        }
    }
}
