using System;
using System.IO;
using LitJson;

/// <summary>
/// Cloud save on the game server: a save account (saveaccount, saveid) made for the player, the save
/// uploaded to it and downloaded from it. Only a player who has paid may use it. Every answer is the
/// server's JSON, or "Error" when there is none.
/// </summary>
public class ServerSaveData {
    private static ServerSaveData _instance;
    private string baseurl = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://gateway.game.example/";

    public static ServerSaveData GetInstance() {
        if (_instance == null) {
            _instance = new ServerSaveData();
        }
        return _instance;
    }

    private bool Paid() {
        return int.Parse(GameManager.savedata.GetAction("pay")) != 0;
    }

    private void Post(string api, string param, Action<string> back) {
        if (!Paid()) {
            back("Error");
            return;
        }
        testHttp.GetInstance().Init();
        HttpLoadingPanel.GetInstance().Show(true);
        testHttp.GetInstance().Post(baseurl + api, param, back);
    }

    /// <summary>Makes the save account once; status 0 with saveaccount and saveid, which the save keeps.</summary>
    public void CreateSaveAccount(Action<string> back) {
        Post("save/create", "AccountID=" + Uri.EscapeDataString(GameManager.savedata.account.AccountID), delegate (string result) {
            if (!result.Equals("Error")) {
                JsonData jd = JsonMapper.ToObject(result);
                if ((int)jd["status"] == 0) {
                    GameManager.savedata.account.saveaccount = (string)jd["saveaccount"];
                    GameManager.savedata.account.saveid = (int)jd["saveid"];
                    GameManager.savedata.Save();
                }
            }
            back(result);
        });
    }

    private string Account() {
        return "saveaccount=" + Uri.EscapeDataString(GameManager.savedata.account.saveaccount) + "&saveid=" + GameManager.savedata.account.saveid;
    }

    /// <summary>Uploads the save; status 0 when the server keeps it.</summary>
    public void UpdateSaveData(Action<string> back) {
        GameManager.savedata.account.autoSaveTime = DateTime.Now;
        GameManager.savedata.Save();
        Post("save/upload", Account() + "&data=" + Uri.EscapeDataString(JsonMapper.ToJson(GameManager.savedata)), back);
    }

    /// <summary>Downloads the save kept on the server and makes it the player's save; status 0 when there was one.</summary>
    public void DownloadSaveData(Action<string> back) {
        Post("save/download", Account(), delegate (string result) {
            if (!result.Equals("Error")) {
                JsonData jd = JsonMapper.ToObject(result);
                if ((int)jd["status"] == 0) {
                    File.WriteAllText(SaveData.GetPath(), (string)jd["data"]);
                    GameManager.savedata = SaveData.Load();
                }
            }
            back(result);
        });
    }
}
