// The device's side of the native stand-ins, for the host (tests and the example): installed apps,
// apps launched, purchases, answers to native dialogs, the player's actions on an ad, push deliveries and ad no-fill.
using System.Collections.Generic;
using UnityEngine;

namespace UnityHost
{
    public static class Device
    {
        internal static void Reset()
        {
            AppLovin.Reset();
            EtceteraAndroid.Reset();
            EtceteraAndroidManager.Reset();
            PushNotificationsIOS.Reset();
            PMWKTagsBinding.readyTags.Clear();
            PMWKTagsBinding.shownTags.Clear();
            InstalledApps.apps.Clear();
            AndroidUtilitiesManager.launchedApps.Clear();
            AndroidBilling.owned.Clear();
        }

        public static void SetInstalledApps(params string[] appIds) { InstalledApps.apps.Clear(); InstalledApps.apps.UnionWith(appIds); }
        public static IList<string> LaunchedApps { get { return AndroidUtilitiesManager.launchedApps; } }
        public static void AddPurchase(string sku) { AndroidBilling.owned.Add(sku); }
        public static IList<string> OwnedProducts { get { return AndroidBilling.owned; } }

        public static EtceteraDialog Dialog { get { return EtceteraAndroid.lastDialog; } }
        public static void ClickDialogButton(string button) { EtceteraAndroid.lastDialog = null; EtceteraAndroidManager.AlertButtonClicked(button); }
        public static void FinishPrompt(string text) { EtceteraAndroid.lastDialog = null; EtceteraAndroidManager.PromptFinished(text); }
        public static void FinishPrompt(string text1, string text2) { EtceteraAndroid.lastDialog = null; EtceteraAndroidManager.PromptFinished(text1, text2); }
        public static void SetSmsAvailable(bool available) { EtceteraAndroid.smsAvailable = available; }

        public static void SetAdsCanFill(bool canFill) { AppLovin.canFill = canFill; }
        public static string AppLovinSdkKey { get { return AppLovin.initialized ? AppLovin.sdkKey : null; } }
        public static bool AppLovinBannerVisible { get { return AppLovin.bannerVisible; } }
        public static Vector2 AppLovinBannerPosition { get { return AppLovin.bannerPosition; } }
        public static void CloseAppLovinAd() { AppLovin.Send("HIDDENINTER"); }
        public static void ClickAppLovinAd() { AppLovin.Send("CLICKED"); }
        public static void FinishAppLovinVideo() { AppLovin.Send("VIDEOSTOPPED"); }

        public static IList<string> ShownTags { get { return PMWKTagsBinding.shownTags; } }

        public static bool PushAlertEnabled { get { return PushNotificationsIOS.alertEnabled; } }
        public static void DeliverPush(string json, string when) { PushNotificationsIOS.DeliverPush(json, when); }
        public static void DeliverPushWithParams(string text, string data, string type) { PushNotificationsIOS.DeliverPushWithParams(text, data, type); }
        public static void DeliverLocalNotification(string when, Dictionary<string, object> userInfo) { PushNotificationsIOS.DeliverLocalNotification(when, userInfo); }
    }
}
