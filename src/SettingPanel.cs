/*
 * Lets the player upload or download the cloud save through ServerSaveData and shows the current
 * save account. Init wires Close, Save and Load into a two-column TV button table and fills the
 * account label. Each button's server answer is judged by Ok and reported through NoticePanel.
 */
using System.Collections.Generic;
using FairyGUI;
using LitJson;

/// <summary>
/// The cloud save's setting: the save account, upload and download (ServerSaveData). MainMenu opens it
/// only for a player who has paid or already has a save account.
/// </summary>
public class SettingPanel : GPanelBase {
    private static SettingPanel _instance;

    public static SettingPanel GetInstance() {
        if (_instance == null) {
            _instance = new SettingPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c) {
        base.Init(c);
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject closeBtn = c.GetChild("CloseBtn");
        GObject saveBtn = c.GetChild("SaveBtn");
        GObject loadBtn = c.GetChild("LoadBtn");
        closeBtn.onClick.Add(Close);
        saveBtn.onClick.Add(SaveBtn);
        loadBtn.onClick.Add(LoadBtn);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(closeBtn);
        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(saveBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(loadBtn));
        control.refreshButtonsTable(btns, btns.Count, 2);
        Refresh();
    }

    private void Refresh() {
        AccountSave a = GameManager.savedata.account;
        // The value "0" marks that no account exists yet and shows a placeholder. Otherwise
        // account and id are joined, for example "abc / 12".
        gcom.GetChild("account").text = a.saveaccount == "0" ? "无" : a.saveaccount + " / " + a.saveid;
    }

    private static bool Ok(string result) {
        // Returns false for the "Error" that ServerSaveData returns when the player hasn't paid or
        // there is no answer, and for any nonzero status.
        return !result.Equals("Error") && (int)JsonMapper.ToObject(result)["status"] == 0;
    }

    private void SaveBtn() {
        // Without an account, one is created first. On success CreateSaveAccount has already
        // stored saveaccount and saveid, so calling SaveBtn again takes the upload path below.
        if (GameManager.savedata.account.saveaccount == "0" || GameManager.savedata.account.saveid == 0) {
            ServerSaveData.GetInstance().CreateSaveAccount(delegate (string result) {
                if (Ok(result)) {
                    SaveBtn();
                } else {
                    NoticePanel.GetInstance().Refresh("创建存档失败！");
                }
            });
            return;
        }
        ServerSaveData.GetInstance().UpdateSaveData(delegate (string result) {
            // The panel may have been closed and disposed while the upload was pending, so the
            // label is refreshed only if the panel still exists.
            if (gcom != null && transform != null) {
                Refresh();
            }
            NoticePanel.GetInstance().Refresh(Ok(result) ? "存档成功！" : "存档失败！");
        });
    }

    private void LoadBtn() {
        ServerSaveData.GetInstance().DownloadSaveData(delegate (string result) {
            if (Ok(result)) {
                // DownloadSaveData has already replaced GameManager.savedata, so the shared
                // account displays are refreshed from the new save.
                UIManager.GetInstance().RefreshAccount();
                NoticePanel.GetInstance().Refresh("读档成功！");
            } else {
                NoticePanel.GetInstance().Refresh("读档失败！");
            }
        });
    }

    public override void Show(bool b) {
        if (gcom == null || transform == null) {
            UIPackage.AddPackage("ui/setting");
            GComponent _main = UIPackage.CreateObject("setting", "SettingPanel").asCom;
            GRoot.inst.AddChild(_main);
            Init(_main);
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b) {
            UIControlG.GetInstance().addUI(transform.gameObject);
        } else {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }
    }
}
