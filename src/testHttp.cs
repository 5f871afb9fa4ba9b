/*
 * Singleton HTTP helper for game-server requests. Get and Post start WebRequests whose responses
 * arrive on worker threads. The response callback puts each body, or "Error", into a locked queue.
 * Update, hooked to a MonoComponent on "Main Camera" by Init, drains that queue and runs each
 * action on Unity's main thread, so Init must have run before any action fires. toGetAccountID
 * chains getsave and, if no account exists, CreateNewCharacter, signing both requests with an MD5
 * token of their parameters, a timestamp and key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using LitJson;
using System.IO;
using System;
using System.Security.Cryptography;
using System.Text;
using GSDKUnityLib;
using System.Linq;

/// <summary>
/// A struct, so it is boxed as the AsyncState; the callback sets html on its own copy and enqueues
/// that copy.
/// </summary>
struct HttpGetStringQueueInfo
{
    public WebRequest request;
    public Action<string> action;
    public string html;
    public HttpGetStringQueueInfo(WebRequest rs, Action<string> a)
    {
        action = a;
        request = rs;
        html = string.Empty;
    }
}

public class testHttp
{
    private static testHttp _instance;
    MonoComponent mono;
    /// <summary>
    /// Written from worker threads and read in Update; every Enqueue and Dequeue takes a lock on
    /// this queue.
    /// </summary>
    private Queue<HttpGetStringQueueInfo> httpgetstringqueue = new Queue<HttpGetStringQueueInfo>();

    /// <summary>
    /// The GAME_SERVER_URL environment variable overrides the default base address; every request
    /// path is appended to it.
    /// </summary>
    string baseurl = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://gateway.game.example/";
    /// <summary>
    /// Appended to each token source before hashing in getsave and CreateNewCharacter.
    /// </summary>
    string key = "<API_SIGN_KEY>";


    public testHttp()
    {
    }

    /// <summary>
    /// Adds the component only once; later calls leave the existing Update hook in place.
    /// </summary>
    public void Init()
    {
        if (mono == null)
        {
            mono = GameObject.Find("Main Camera").AddComponent<MonoComponent>();
            mono.OnUpdate = Update;
        }
    }

    public static testHttp GetInstance()
    {
        if (_instance == null)
        {
            _instance = new testHttp();
        }
        return _instance;
    }

    public void Get(string url, Action<string> action)
    {
        WebRequest request = WebRequest.Create(url);
        request.Timeout = 5000;
        request.Method = "GET";
        // The action is not called here; GetResponseCallback queues the result, and Update calls
        // the action later on the main thread.
        request.BeginGetResponse(new AsyncCallback(GetResponseCallback), new HttpGetStringQueueInfo(request, action));
    }

    public bool Post(string url, string param, Action<string> action)
    {
        byte[] bs = Encoding.UTF8.GetBytes(param);

        WebRequest request = WebRequest.Create(url);

        request.ContentType = "application/x-www-form-urlencoded";
        request.ContentLength = bs.Length;
        request.Timeout = 5000;
        request.Method = "POST";
        // The request body is written synchronously. A failure here still queues "Error" for the
        // action and returns false without sending.
        try
        {
            using (Stream reqStream = request.GetRequestStream())
            {
                reqStream.Write(bs, 0, bs.Length);

                reqStream.Close();
            }
        }
        catch (Exception ex)
        {
            HttpGetStringQueueInfo info = new HttpGetStringQueueInfo();
            info.html = "Error";
            info.action = action;
            lock (httpgetstringqueue)
            {
                httpgetstringqueue.Enqueue(info);
            }

            Debug.Log("PostToHttp try fail:" + ex);
            return false;
        }


        request.BeginGetResponse(new AsyncCallback(GetResponseCallback), new HttpGetStringQueueInfo(request, action));
        return true;
    }

    private void Update()
    {
        // Results are delivered in the order they were queued.
        while (httpgetstringqueue.Count > 0)
        {
            HttpGetStringQueueInfo info;
            lock (httpgetstringqueue)
            {
                info = httpgetstringqueue.Dequeue();
            }
            // The loading panel is hidden once the last queued result has been taken, before its
            // action runs.
            if (httpgetstringqueue.Count == 0 && HttpLoadingPanel.GetInstance().transform != null)
            {
                HttpLoadingPanel.GetInstance().Show(false);
            }
            info.action(info.html);
        }
    }

    void GetResponseCallback(IAsyncResult asyncResult)
    {
        // Runs on a worker thread, so it only queues the result and never calls the action
        // directly.
        HttpGetStringQueueInfo info = (HttpGetStringQueueInfo)asyncResult.AsyncState;

        try
        {
            WebRequest request = info.request;
            WebResponse response = request.EndGetResponse(asyncResult);
            Stream stream = response.GetResponseStream();
            StreamReader reader = new StreamReader(stream, Encoding.UTF8);
            string html = reader.ReadToEnd();
            stream.Close();

            info.html = html;

            lock (httpgetstringqueue)
            {
                httpgetstringqueue.Enqueue(info);
            }

        }
        catch (Exception ex)
        {
            info.html = "Error";
            lock (httpgetstringqueue)
            {
                httpgetstringqueue.Enqueue(info);
            }
            Debug.LogError("GetResponseCallback " + ex.Message);
        }

    }

    public static Int32 ConvertDateTimeInt(DateTime time)
    {
        // ToLocalTime treats the epoch as UTC, so startTime is the epoch in local time.
        // Subtracting it from a local time gives Unix seconds; in UTC+8 startTime is 1970-01-01
        // 08:00.
        DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        return (Int32)(time - startTime).TotalSeconds;
    }

    public static string GetMD5HashFromFile(string input)
    {
        MD5 md5Hash = MD5.Create();
        // Convert the input string to a byte array and compute the hash.
        byte[] data = Encoding.UTF8.GetBytes(input);
        byte[] hash = md5Hash.ComputeHash(data);

        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        StringBuilder sBuilder = new StringBuilder();
        // Loop through each byte of the hashed data  
        // and format each one as a hexadecimal string.
        for (int i = 0; i < hash.Length; i++)
        {
            sBuilder.Append(hash[i].ToString("X2"));
        }
        // Hashes the UTF-8 bytes of the string itself and returns 32 lowercase hex characters.
        return sBuilder.ToString().ToLower();
    }

    public void GetNotice(Action<JsonData> backAction)
    {
        string url = baseurl + "api/getannounce?";
        GetInstance().Get(url, (doc) =>
        {

            // On "Error" or a false status, backAction is not called.
            if (doc.Equals("Error"))
            {
            }
            else
            {
                JsonData data = JsonMapper.ToObject(doc);
                bool heisstate = (bool)data["status"];

                if (heisstate == true)
                {
                    backAction(data);
                }
                else
                {
                    //反馈数据异常
                }
            }

        });
    }


    public void toGetAccountID(Action<string> getback)
    {
        // A stored account id other than "0" is returned at once, without any request.
        if (GameManager.savedata.account.AccountID != null && GameManager.savedata.account.AccountID != string.Empty && GameManager.savedata.account.AccountID != "0")
        {
            getback(GameManager.savedata.account.AccountID);
            return;
        }

        // Only Android looks the account up on the server; other platforms get "0" immediately.
        if (Application.platform != RuntimePlatform.Android)
        {
            getback("0");
            return;
        }
        string cdk_uid = Guid.NewGuid().ToString() + string.Empty;
        // A stored cdk_uid is reused; otherwise a new Guid is saved first, so a later attempt
        // looks up the same name.
        if (GameManager.savedata.account.cdk_uid != null && GameManager.savedata.account.cdk_uid != string.Empty && GameManager.savedata.account.cdk_uid != "0")
        {
            cdk_uid = GameManager.savedata.account.cdk_uid;
        }
        else
        {
            GameManager.savedata.SetCdkUid(cdk_uid);
        }


        // The catch covers only starting getsave; the callbacks below run later from Update,
        // outside this try.
        try
        {
            GetInstance().getsave(cdk_uid, (doc) =>
            {
                if ((int)doc["staut"] == 1)
                {
                    // An AccountID of "-1" with staut 1 means the query found no account, so one
                    // is created under cdk_uid.
                    if ((string)doc["AccountID"] == "-1")
                    {
                        GetInstance().CreateNewCharacter(cdk_uid, (doc1) =>
                        {
                            if ((int)doc1["staut"] == 1)
                            {
                                string str = (string)doc1["AccountID"];
                                // getback runs only when an id was obtained; every failure path
                                // ends without calling it.
                                if (str != "-1")
                                {
                                    GameManager.savedata.SetAccountID(str);
                                    getback(GameManager.savedata.account.AccountID);
                                }
                                else
                                {
                                    //处理过程中发送异常
                                }

                            }
                            else
                            {

                                //处理过程中发送异常
                            }
                        });
                    }
                    else
                    {
                        string str = (string)doc["AccountID"];
                        GameManager.savedata.SetAccountID(str);
                        //获取帐户成功
                        getback(GameManager.savedata.account.AccountID);
                    }
                }
                else
                {
                    //处理过程中发送异常

                }

            });

        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }

    public void getsave(string accountName, Action<JsonData> backAction)
    {
        // On an internal network platform this returns without calling backAction.
        if (GSDK.Instance.IsInternalNetworkPlatform())
        {
            return;
        }
        // Defaults sent back on any failure: staut -1 and AccountID "-1".
        JsonData returndate = new JsonData();
        returndate["staut"] = -1;
        returndate["AccountID"] = "-1";

        try
        {
            // Ensures the Update hook exists, since the result is delivered only by Update.
            GetInstance().Init();
            Int32 _timestamp = ConvertDateTimeInt(System.DateTime.Now);
            string _key = key;

            Dictionary<string, string> keyValues = new Dictionary<string, string>();
            keyValues["AccountName"] = accountName;

            // For accountName "abc" the Where value is {"AccountName":"abc"}, which appears in
            // both the token source and the URL.
            JsonData keyValueJd = (JsonData)JsonMapper.ToJson(keyValues);

            string _tokenSource = "account" + keyValueJd.ToString() + _timestamp + _key;
            string token = GetMD5HashFromFile(_tokenSource);

            string url = baseurl + "api/getdata1?TableName=account&Where=" + keyValueJd.ToString() + "&time=" + _timestamp + "&token=" + token;

            Debug.Log(" getsave url:" + url);

            // Update hides this panel once the response has been queued and the queue is empty.
            HttpLoadingPanel.GetInstance().Show(true);

            GetInstance().Get(url, (doc) =>
            {
                Debug.Log(" getsave doc:" + doc);

                if (!doc.Equals("Error"))
                {
                    JsonData jd = JsonMapper.ToObject(doc);
                    int resultinformation = (int)jd["status"];
                    if (resultinformation == 1)
                    {
                        returndate["staut"] = 1;
                        //查询成功
                        //查询角色信息
                        if (jd["data"].Count > 0)
                        {
                            string pid = jd["data"][0]["AccountID"].ToString();
                            returndate["AccountID"] = pid;
                            Debug.Log("该账户已存在:" + pid);
                            backAction(returndate);
                        }
                        else
                        {
                            Debug.Log("没有账号");
                            backAction(returndate);
                        }
                    }
                    else
                    {
                        Debug.Log("获取帐号失败");
                        backAction(returndate);
                    }

                }
                else
                {
                    backAction(returndate);
                }
            });
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
            backAction(returndate);
        }
    }

    public void CreateNewCharacter(string accoutName, Action<JsonData> backAction)
    {
        // On an internal network platform this returns without calling backAction.
        if (GSDK.Instance.IsInternalNetworkPlatform())
        {
            return;
        }
        JsonData returndate = new JsonData();
        returndate["staut"] = -1;
        returndate["AccountID"] = "-1";
        try
        {
            string timestamp = (ConvertDateTimeInt(DateTime.Now)).ToString();
            // Here the token source is the account name, timestamp and key, without the table name
            // used in getsave.
            string _tokenSource = accoutName + timestamp + key;
            string token = GetMD5HashFromFile(_tokenSource);

            string url = baseurl + "account/createrole?AccountName=" + accoutName + "&time=" + timestamp + "&token=" + token;
            Debug.Log("提交创建新角色" + url);
            HttpLoadingPanel.GetInstance().Show(true);
            GetInstance().Get(url, (doc) =>
            {
                Debug.Log("CreateNewCharacter doc:" + doc);
                if (!doc.Equals("Error"))
                {
                    JsonData jd = JsonMapper.ToObject(doc);
                    int status = (int)jd["status"];
                    // The server status is passed through, so toGetAccountID sees -2 or any other
                    // code as a failure; only status 1 replaces the default "-1" id.
                    returndate["staut"] = status;

                    if (status == 1)
                    {
                        //成功
                        string accountid = jd["data"]["accountID"].ToString();
                        returndate["AccountID"] = accountid;

                        backAction(returndate);
                    }
                    else if (status == -2)
                    {
                        Debug.Log("账户已存在");
                        backAction(returndate);
                    }
                    else
                    {
                        //返回 报错 请重新发送
                        backAction(returndate);
                    }
                }
                else
                {
                    backAction(returndate);
                }
            });
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
            backAction(returndate);
        }
    }
}
