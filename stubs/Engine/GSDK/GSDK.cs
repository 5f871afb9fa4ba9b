// Stand-in for the channel payment SDK (GSDKUnityLib): every payment ends unpaid; platform answers are plain defaults.
using System;
using System.Collections;
using GSDKUnityLib.Pay;
using UnityEngine;

namespace GSDKUnityLib.Pay
{
    public enum EPayResultStatus { OK, CANCEL, PAY_FAILED }

    public class PayInfo
    {
        public string PropID, PropName, PropDesc, UserID, ServerID, UserAccount;
        public long PriceInCurrency;
    }

    public class PayResultInfo
    {
        public string OrderIDStr = string.Empty;
        public EPayResultStatus Status;
    }
}

namespace GSDKUnityLib
{
    public class GSDK
    {
        public static readonly GSDK Instance = new GSDK();
        static EPayResultStatus payResult = EPayResultStatus.PAY_FAILED;

        /// <summary>For tests only: the status the next payments answer with (the SDK answers PAY_FAILED).</summary>
        public static void TestSetPayResult(EPayResultStatus status) { payResult = status; }

        public string GSDKChannelName { get { return string.Empty; } }
        public bool IsInternalNetworkPlatform() { return false; }
        public bool GetIsOpenCheckOrder() { return false; }
        public void SetReturnCheckOrder(Action<string> callback) { }
        public string GetExchangeName() { return "Currency"; }
        public float GetExchangePrice(int price) { return price / 100f; }
        public bool hasPlatformExitGame() { return false; }
        public void platformExitGame(Action<bool> callback) { }
        public void OnAppExiting() { }

        /// <summary>Answers through callback on a later frame.</summary>
        public void StartPayAsync(PayInfo info, Action<PayResultInfo> callback)
        {
            var runner = new GameObject("GSDKPay").AddComponent<PayAnswer>();
            runner.StartCoroutine(Answer(runner, callback, payResult));
        }

        static IEnumerator Answer(PayAnswer runner, Action<PayResultInfo> callback, EPayResultStatus status)
        {
            int frame = Time.frameCount;
            while (Time.frameCount == frame) yield return null;
            UnityEngine.Object.Destroy(runner.gameObject);
            callback(new PayResultInfo { Status = status });
        }

        class PayAnswer : MonoBehaviour { }
    }
}

// `using GSDK;` needs a namespace GSDK, which then hides the class GSDKUnityLib.GSDK from `GSDK.Instance`;
// this static class answers those calls through the SDK object.
namespace GSDK
{
    public static class Instance
    {
        static GSDKUnityLib.GSDK sdk { get { return GSDKUnityLib.GSDK.Instance; } }
        public static string GSDKChannelName { get { return sdk.GSDKChannelName; } }
        public static bool IsInternalNetworkPlatform() { return sdk.IsInternalNetworkPlatform(); }
        public static bool GetIsOpenCheckOrder() { return sdk.GetIsOpenCheckOrder(); }
        public static void SetReturnCheckOrder(Action<string> callback) { sdk.SetReturnCheckOrder(callback); }
        public static string GetExchangeName() { return sdk.GetExchangeName(); }
        public static float GetExchangePrice(int price) { return sdk.GetExchangePrice(price); }
        public static bool hasPlatformExitGame() { return sdk.hasPlatformExitGame(); }
        public static void platformExitGame(Action<bool> callback) { sdk.platformExitGame(callback); }
        public static void StartPayAsync(PayInfo info, Action<PayResultInfo> callback) { sdk.StartPayAsync(info, callback); }
    }
}
