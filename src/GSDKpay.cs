/*
 * Drives purchases through the GSDK payment API. Init builds the channel-specific shop list from
 * the fixed prop table and, when the SDK enables order checking, registers a handler that records
 * returned order ids. CallPay first resolves an account id through testHttp. onpay then fills the
 * shared PayInfo from the prop row and starts the SDK payment. The cancontrol flag blocks a second
 * payment until the SDK answers, except on two named channels. On success, BuySuccess turns the
 * row's diamond and coin amounts into shown rewards, adds to the pay count and saves, and the
 * recorded order id is deleted.
 */
using System;
using System.Collections.Generic;
using GSDKUnityLib;
using UnityEngine;
using GSDKUnityLib.Pay;
using LitJson;

/// <summary>
/// One parsed prop row. price is in hundredths of a unit, and ExchangeName/ExchangePrice are the
/// display currency and amount computed in strToPayProp.
/// </summary>
public class PayProp
{
    public int id;
    public int price;
    public String Name;
    public String Des;
    public int addDiamond;
    public int addCoin;

    public String ExchangeName;
    public float ExchangePrice;
}

public class GSDKpay
{
    //是否开启补单信息。只有在角色信息提交成功后才允许开启
    public static bool IsCheckOrder = false;

    /// <summary>
    /// When true on Windows, every SDK result is overwritten with PAY_FAILED, so BuySuccess never
    /// runs and the recorded order id is not deleted.
    /// </summary>
    private static bool openWindowsCheckOrder = false;

    /// <summary>
    /// A positive value replaces the price sent to the SDK; the rewards still come from the prop
    /// row.
    /// </summary>
    public static int openTestPay = 0;

    private static GSDKpay _instance = new GSDKpay();
    /// <summary>
    /// A single PayInfo is reused for every payment; returnCheckOrder records against whatever
    /// onpay last filled in.
    /// </summary>
    private GSDKUnityLib.Pay.PayInfo payinfo = new GSDKUnityLib.Pay.PayInfo();
    /// <summary>
    /// Cleared when a payment starts and set again in the SDK result callback and in BuySuccess;
    /// while false, trueCallPay and CallPay refuse new payments.
    /// </summary>
    private bool cancontrol = true;

    public List<PayProp> myPayPropList = new List<PayProp>();

    /// <summary>
    /// Entries are 1-based row numbers into prop; GetPropList picks one list per channel.
    /// </summary>
    private int[] propIDList1 = new int[] { 1, 2, 3, 4, 5, 6 };
    private int[] propIDList2 = new int[] { 1, 2, 7, 4, 5, 8 };
    private int[] propIDList3 = new int[] { 1, 2, 2, 4, 5, 5 };

    public static GSDKpay GetInstance()
    {
        return _instance;
    }

    /// <summary>
    /// Columns: id, price in hundredths, name, description, diamonds added, coins added. The row
    /// index is id - 1, so "007" is prop[6].
    /// </summary>
    public String[][] prop = new string[][]{
        new string[] {"001","500","50元宝","购买","50","0"},
        new string[] {"002","1000","100元宝","购买","100","0"},
        new string[] {"003","2000","250元宝","购买","250","0"},
        new string[] {"004","500","5万铜钱","购买","0","50000"},
        new string[] {"005","1000","10万铜钱","购买","0","100000"},
        new string[] {"006","2000","25万铜钱","购买","0","250000"},
        new string[] {"007","1500","200元宝","购买","200","0"},
        new string[] {"008","1500","20万铜钱","购买","0","200000"}
    };

    public System.Action<PayInfo, PayResultInfo> payCallback;

    public String[][] myShopList;

    /// <summary>
    /// The shop list is built before order checking is set up, so myPayPropList is ready even when
    /// the SDK disables checking.
    /// </summary>
    public void Init()
    {
        Debug.Log("GSDKChannelName:" + GSDK.Instance.GSDKChannelName);
        Debug.Log("IsInternalNetworkPlatform:" + GSDK.Instance.IsInternalNetworkPlatform());
        GetShopList();

        if (PlatformConfig.isOnlyKeyUp())
        {
            ControlUITVG.iscyber = true;
        }
        IsCheckOrder = GSDK.Instance.GetIsOpenCheckOrder();
        Debug.Log("GSDK.Instance.GetIsOpenCheckOrder() :: " + IsCheckOrder);

        if (IsCheckOrder)
        {
            GSDK.Instance.SetReturnCheckOrder(new System.Action<string>(returnCheckOrder));
        }
    }

    /// <summary>
    /// The SDK supplies only the order id; the prop id comes from the shared payinfo.
    /// </summary>
    public void returnCheckOrder(string checkorder)
    {
        Debug.Log("gsdkpay returnCheckOrder:" + checkorder);
        //返回内容
        if (!string.IsNullOrEmpty(checkorder))
        {
            GSDKUnityLib.Pay.PayResultInfo payResult = new GSDKUnityLib.Pay.PayResultInfo();
            payResult.OrderIDStr = checkorder;
            RecordPayStr(payinfo, payResult);
        }
    }

    public static void RecordPayStr(GSDKUnityLib.Pay.PayInfo payInfo, GSDKUnityLib.Pay.PayResultInfo payResult)
    {
        if (IsCheckOrder || Application.platform == RuntimePlatform.WindowsEditor)
        {
            // An empty order id is not stored; a stored entry starts with hasSendMessage false.
            if (payResult.OrderIDStr != string.Empty)
            {
                paystrInfo data = new paystrInfo();
                data.hasSendMessage = false;
                data.orderid = payResult.OrderIDStr;
                data.propid = payInfo.PropID;
                Debug.Log("记录订单号" + payResult.OrderIDStr + "订单字符串长度" + payResult.OrderIDStr.Length);
                GameManager.savedata.InsertPayStr(data);
            }
        }
    }

    /// <summary>
    /// 获取押金信息列表
    /// </summary>
    /// <returns></returns>
    public int[] GetPropList()
    {
        // Channels not named here get propIDList1. propIDList3 repeats rows 2 and 5, so that
        // channel's shop shows those entries twice.
        int[] ss = propIDList1;
        if (GSDK.Instance.GSDKChannelName == "HneGameTV")
        {
            ss = propIDList2;
        }
        else if (GSDK.Instance.GSDKChannelName == "AheGameTV")
        {
            ss = propIDList3;
        }
        return ss;
    }

    /// <summary>
    /// 获取押金信息
    /// </summary>
    /// <param name="propid"></param>
    /// <returns></returns>
    public PayProp getProp(int propid)
    {
        // propid is 1-based; only 1 to 8 index into the table.
        PayProp prop = strToPayProp(this.prop[propid - 1]);
        return prop;
    }

    public PayProp strToPayProp(string[] strs)
    {
        PayProp prop = new PayProp();
        prop.id = Int32.Parse(strs[0]);
        prop.price = Int32.Parse(strs[1]);
        prop.Name = strs[2];
        prop.Des = strs[3];
        prop.addDiamond = Int32.Parse(strs[4]);
        prop.addCoin = Int32.Parse(strs[5]);

        if (GSDK.Instance.GetExchangeName() == "Currency")
        {
            prop.ExchangeName = "元";
            // price / 100 is integer division before the float conversion, so 1500 gives 15. The
            // table's prices are all multiples of 100, so nothing is dropped for them.
            prop.ExchangePrice = prop.price / 100;
        }
        else
        {
            prop.ExchangeName = GSDK.Instance.GetExchangeName();
            prop.ExchangePrice = GSDK.Instance.GetExchangePrice(prop.price);
        }
        return prop;
    }

    void GetShopList()
    {
        int[] ss = GetPropList();
        // Each myShopList entry refers to the same row array as prop. Clearing the list first
        // keeps a repeated call from duplicating entries.
        myShopList = new string[ss.Length][];
        myPayPropList.Clear();
        for(int i = 0;i<ss.Length;i++)
        {
            myShopList[i] = prop[ss[i] - 1];
            PayProp p = strToPayProp(myShopList[i]);
            myPayPropList.Add(p);
        }
    }

    public void CallPay(int propID)
    {

        // The returned id is ignored; onpay reads the account id from savedata, which
        // toGetAccountID updates when it resolves one.
        testHttp.GetInstance().toGetAccountID((string idstr) =>
        {
            if (cancontrol || GSDK.Instance.GSDKChannelName == "leTV" || GSDK.Instance.GSDKChannelName == "miTV")
            {
                cancontrol = false;
            }
            else
            {
                return;
            }
            // This overload clears any callback left over from the callback-taking overload.
            payCallback = null;
            onpay(propID);
        }
        );



    }

    public void CallPay(int propID, System.Action<PayInfo, PayResultInfo> Callback)
    {
        // A stored, non-"0" account id or an internal network platform pays at once; otherwise
        // payment starts only if toGetAccountID calls back.
        if (GameManager.savedata.account.AccountID != null && GameManager.savedata.account.AccountID != string.Empty && GameManager.savedata.account.AccountID != "0")
        {
            trueCallPay(propID, Callback);
            return;
        }
        else if (GSDK.Instance.IsInternalNetworkPlatform())
        {
            trueCallPay(propID, Callback);
            return;
        }

        testHttp.GetInstance().toGetAccountID((string idstr) =>
        {
            trueCallPay(propID, Callback);
        }
        );

    }

    void trueCallPay(int propID, System.Action<PayInfo, PayResultInfo> Callback)
    {
        if (cancontrol || GSDK.Instance.GSDKChannelName == "leTV" || GSDK.Instance.GSDKChannelName == "miTV")
        {
            cancontrol = false;
        }
        else
        {
            return;
        }
        payCallback = Callback;
        onpay(propID);
    }

    void onpay(int propID)
    {
        // PropID keeps the row's string id, e.g. "004", which BuySuccess parses back to a row
        // number.
        payinfo.PropID = this.prop[propID - 1][0];
        payinfo.PriceInCurrency = long.Parse(this.prop[propID - 1][1]);
        if (openTestPay > 0)
        {
            payinfo.PriceInCurrency = openTestPay;
        }
        payinfo.PropName = this.prop[propID - 1][2];
        payinfo.PropDesc = this.prop[propID - 1][3];
        // With no account id, both user fields fall back to "0"; ServerID is always "0".
        payinfo.UserID = GameManager.savedata.account.AccountID != null ? GameManager.savedata.account.AccountID : "0";
        payinfo.ServerID = "0";
        payinfo.UserAccount = GameManager.savedata.account.AccountID != null ? GameManager.savedata.account.AccountID : "0";
        GSDK.Instance.StartPayAsync(payinfo, delegate (PayResultInfo payResult)
        {
            // The guard is released for every result status, including cancel and failure.
            cancontrol = true;
            //是否开启Windows补单测试
            if (Util.IsPlatformWindows() && openWindowsCheckOrder)
            {
                Debug.Log("补单测试,使支付失败！");
                payResult.Status = EPayResultStatus.PAY_FAILED;
            }
            if (payResult.Status == EPayResultStatus.OK)
            {
                Debug.Log("支付成功~~");
                BuySuccess(payinfo);
                // A successful order removes the id that RecordPayStr stored.
                GameManager.savedata.DeletePayStr(payResult.OrderIDStr);
                if (payCallback != null)
                {
                    payCallback(payinfo, payResult);
                    payCallback = null;
                }
            }
            else if (payResult.Status == EPayResultStatus.CANCEL)
            {
                Debug.Log("支付取消~~");
            }
            else
            {
                Debug.Log("支付失败~~");
            }

            // Clearing the callback here also covers cancel and failure, so a later payment never
            // invokes an earlier caller's callback.
            if (payCallback != null)
            {
                payCallback = null;
            }
        });
    }

    public void BuySuccess(PayInfo info)
    {
        cancontrol = true;
        // "007" parses to 7. A value above the 8 table rows returns after the guard reset,
        // granting nothing.
        if (int.Parse(info.PropID) > prop.Length)
        {
            return;
        }
        string[] idstrs = prop[int.Parse(info.PropID) - 1];
        int rmb = int.Parse(idstrs[1]) / 100;
        int getDiamond = int.Parse(idstrs[4]);
        int getCoin = int.Parse(idstrs[5]);
        /////买成功了，触发事件
        Debug.Log("充值成功 PropID = " + info.PropID + " rmb(分)= " + idstrs[1] + " getDiamond:" + getDiamond + " getCoin:" + getCoin);

        // The pay count grows in whole units: a price of "1500" adds 15.
        GameManager.savedata.AddPayCount(int.Parse(idstrs[1]) / 100);


        List<Reward> rs = new List<Reward> ();
        // Only non-zero amounts become rewards. Row 007 (200 diamonds, 0 coins) yields one Diamond
        // reward.
        if(getDiamond > 0)
        {
            Reward r = new Reward(RewardType.Diamond, 0, getDiamond);
            rs.Add(r);
        }
        if(getCoin > 0)
        {
            Reward r = new Reward(RewardType.Coin, 0, getCoin);
            rs.Add(r);
        }
        if(rs.Count>0)
        {
            List<RewardProcess> rps = GameManager.GetInstance().ToGetReward(rs, true);
            ShowAllRewardManager.GetInstance().BeginShow(rps, false, null, false);
        }

        MainMenu.GetInstance().SaveGame();
    }
}
