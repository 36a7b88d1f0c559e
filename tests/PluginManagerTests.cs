using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Tests
{
    public class PluginManagerTests : TestScene
    {
        private static T Provider<T>() where T : Object { return Object.FindObjectOfType<T>(); }

        [Fact]
        public void Start_ReadsSettingsAndConfig_CreatesPlatformProviders_RaisesReady_AndRefreshesConfig()
        {
            int ready = 0, changed = 0;
            PluginManager.PluginManagerIsReadyEvent += () => ready++;
            PlatformPluginManager.ConfigurationWasChangedEvent += () => changed++;

            StartPluginManager(RuntimePlatform.Android, "<AL_POINTS_FOR_VIDEO>5</AL_POINTS_FOR_VIDEO><app_name>Remote</app_name>");

            Assert.Equal(1, ready);
            Assert.Equal("5", PluginManager.GetRemoteParameter("AL_POINTS_FOR_VIDEO"));
            Assert.Equal("com.valvitix.parkingdriver", PluginManager.GetLocalParameter("appId"));
            PMProvidersManager manager = GameObject.Find("PMProvidersManager").GetComponent<PMProvidersManager>();
            Assert.Equal(new[] { "AL", "EB" }, manager.GetProviders().Keys.OrderBy(k => k));
            Assert.Equal(new[] { "AL", "EB", "MZ", "PW" }, manager.GetProvidersData().Keys.OrderBy(k => k));
            Assert.Equal("applovin-sdk-key", Device.AppLovinSdkKey);
            Assert.NotNull(Provider<AndroidEtceteraProvider>());
            Assert.NotNull(Provider<AndroidStoreKitProvider>());
            Assert.Null(Provider<IOSPushwooshProvider>());

            PluginManager.RefreshConfig(new Dictionary<string, string> { { "PM_TESTER_GUI_ON", "TRUE" } });
            Assert.Equal(1, changed);
            Assert.Equal("TRUE", PluginManager.GetRemoteParameter("PM_TESTER_GUI_ON"));
            Assert.Equal(string.Empty, PluginManager.GetRemoteParameter("AL_POINTS_FOR_VIDEO"));
        }

        [Fact]
        public void Parameters_RemoteOverLocal_MissingKeyIsEmpty()
        {
            StartPluginManager(RuntimePlatform.Android, "<app_name>Remote</app_name>");

            Assert.Equal("Remote", PluginManager.GetParameter("app_name"));
            Assert.Equal("ParkingDriver", PluginManager.GetLocalParameter("app_name"));
            Assert.Equal("https://config.example/campaigns/", PluginManager.GetParameter("ftp_url"));
            Assert.Equal(string.Empty, PluginManager.GetParameter("NOT_THERE"));
        }

        [Fact]
        public void ConfigDownloadFailure_StillMakesThePMReadyWithoutRemoteParameters()
        {
            StartPluginManager(RuntimePlatform.Android, null);

            Assert.True(Host.Logged("Config download failed: https://cdn.config.example/configs/parking_driver.xml - 404"));
            Assert.Equal(string.Empty, PluginManager.GetRemoteParameter("app_name"));
            Assert.Equal("ParkingDriver", PluginManager.GetParameter("app_name"));
        }

        [Fact]
        public void TestConfigUrl_OnceIsUsedAtTheNextStartOnly_AlwaysUntilCancelled()
        {
            Serve("configs/test.xml", "<appstore><WHICH>test</WHICH></appstore>");
            StartPluginManager(RuntimePlatform.Android, "<WHICH>production</WHICH>");
            PlatformPluginManager.SetNewStartConfigForTest(true, "https://config.example/configs/test.xml");

            RestartGame();
            StartPluginManager(RuntimePlatform.Android, null);
            Assert.Equal("test", PluginManager.GetRemoteParameter("WHICH"));
            Assert.Equal("https://config.example/configs/test.xml", PlatformPluginManager.XmlUrl);

            RestartGame();
            StartPluginManager(RuntimePlatform.Android, null);
            Assert.Equal("production", PluginManager.GetRemoteParameter("WHICH"));

            PlatformPluginManager.SetNewStartConfigForTest(false, "https://config.example/configs/test.xml");
            RestartGame();
            StartPluginManager(RuntimePlatform.Android, null);
            RestartGame();
            StartPluginManager(RuntimePlatform.Android, null);
            Assert.Equal("test", PluginManager.GetRemoteParameter("WHICH"));

            PlatformPluginManager.CancelNewStartConfigForTest();
            RestartGame();
            StartPluginManager(RuntimePlatform.Android, null);
            Assert.Equal("production", PluginManager.GetRemoteParameter("WHICH"));
        }

        [Fact]
        public void AppLovin_InterstitialBannerAndRewardedVideo()
        {
            StartPluginManager(RuntimePlatform.Android, "<AL_POINTS_FOR_VIDEO>25</AL_POINTS_FOR_VIDEO>");
            AndroidAppLovinProvider al = Provider<AndroidAppLovinProvider>();
            int touchesEnabled = 0, reward = 0;
            PluginManager.EnableAllTouchesEvent += () => touchesEnabled++;
            PluginManager.VideoWatchedWithSuccessEvent += points => reward = points;

            Assert.False(al.ShowAd("menu"));
            Assert.True(al.IsInterstitialCached());
            Assert.True(al.ShowAd("menu"));
            Assert.True(al.IsAdShowed);
            Assert.Equal("interstitial AL", PMActivityTracker.LastAdDisplayed);
            Device.CloseAppLovinAd();
            Assert.False(al.IsAdShowed);
            Assert.Equal(1, touchesEnabled);

            al.CacheInterstitial("menu");
            al.ShowAd("menu");
            Device.ClickAppLovinAd();
            Assert.True(PluginManager.IsBackgroundAdActive);
            Assert.Equal(2, touchesEnabled);

            var positions = new Dictionary<BannerPosition, Vector2> {
                { BannerPosition.bottom_center, new Vector2(-10000, -50000) }, { BannerPosition.bottom_left, new Vector2(-20000, -50000) },
                { BannerPosition.bottom_right, new Vector2(-30000, -50000) }, { BannerPosition.up_center, new Vector2(-10000, -40000) },
                { BannerPosition.up_left, new Vector2(-20000, -40000) }, { BannerPosition.up_right, new Vector2(-30000, -40000) } };
            foreach (var p in positions)
            {
                Assert.True(al.ShowBanner(p.Key));
                Assert.True(Device.AppLovinBannerVisible);
                Assert.Equal(p.Value, Device.AppLovinBannerPosition);
                Assert.True(al.HideBanner());
                Assert.False(Device.AppLovinBannerVisible);
            }
            Assert.False(al.HideBanner());

            al.CacheVideo("shop");
            Assert.True(al.IsVideoAvailable());
            al.ShowVideoForCoin("shop");
            Assert.Equal("video AL", PMActivityTracker.LastAdDisplayed);
            Device.FinishAppLovinVideo();
            Assert.Equal(25, reward);
        }

        [Fact]
        public void AppLovin_NoFill_AndVideoNotCached_Fail()
        {
            StartPluginManager(RuntimePlatform.Android, string.Empty);
            AndroidAppLovinProvider al = Provider<AndroidAppLovinProvider>();
            int failed = 0, bannerNotShown = 0, reward = 0, interstitialFailed = 0;
            PluginManager.FailWhileWathchingVideoEvent += () => failed++;
            PluginManager.VideoWatchedWithSuccessEvent += points => reward = points;
            al.BannerIsNotShownEvent += () => bannerNotShown++;
            al.InterstitialCachedFailEvent += tag => interstitialFailed++;
            al.ShowBanner(BannerPosition.bottom_center);
            Device.SetAdsCanFill(false);

            Assert.False(al.ShowAd("menu"));
            Assert.False(al.IsInterstitialCached());
            Assert.Equal(1, interstitialFailed);
            Assert.True(al.IsBannerShowed);
            Assert.Equal(0, bannerNotShown);
            al.HideBanner();
            al.ShowBanner(BannerPosition.bottom_center);
            Assert.Equal(1, bannerNotShown);
            Assert.False(al.IsBannerShowed);

            al.ShowVideoForCoin("shop");
            Assert.Equal(0, failed);
            Host.Frame();
            Assert.Equal(1, failed);
            Assert.False(al.IsVideoAvailable());

            Device.SetAdsCanFill(true);
            al.CacheVideo("shop");
            al.ShowVideoForCoin("shop");
            Device.FinishAppLovinVideo();
            Assert.Equal(1, reward);
        }

        [Fact]
        public void Everbadge_OpensMoreGamesPage_AndEndsTheAdLater()
        {
            StartPluginManager(RuntimePlatform.Android, string.Empty);
            int touchesEnabled = 0, endOfMoreGames = 0;
            PluginManager.EnableAllTouchesEvent += () => touchesEnabled++;
            Provider<AndroidEverbadgeProvider>().EndOfMoreGamesEvent += () => endOfMoreGames++;

            Assert.True(Provider<AndroidEverbadgeProvider>().ShowMoreGames("menu"));

            Assert.Equal("http://android.gamesandapps.com/everbadge-7?source=ParkingDriver", Host.OpenedUrls.Last());
            Assert.True(PluginManager.IsBackgroundAdActive);
            Host.RunFor(0.15f);
            Assert.Equal(0, touchesEnabled);
            Host.RunFor(0.1f);
            Assert.Equal(1, touchesEnabled);
            Assert.Equal(1, endOfMoreGames);
        }

        [Fact]
        public void Etcetera_PopupsPromptsAndComposers_ClicksReachThePluginManager()
        {
            StartPluginManager(RuntimePlatform.Android, "<UPDATE_POPUP_ON>TRUE</UPDATE_POPUP_ON>");
            AndroidEtceteraProvider etcetera = Provider<AndroidEtceteraProvider>();
            List<string> clicks = new List<string>();
            PluginManager.PopupButtonClickEvent += clicks.Add;
            string prompt = null, prompt2 = null;
            etcetera.PromptWithOneFieldFinishedEvent += text => prompt = text;
            etcetera.PromptWithTwoFieldFinishedEvent += (a, b) => prompt2 = a + "|" + b;

            PluginManager.ShowPopup("Rate us", "Do you like the game?", new[] { "Yes", "Later" });
            Assert.Equal(new[] { "Yes", "Later" }, Device.Dialog.buttons);
            Assert.True(PluginManager.IsBackgroundAdActive);
            Device.ClickDialogButton("Yes");
            Assert.Equal(new[] { "Yes" }, clicks);

            etcetera.ShowPrompt("Name", "Your name", new[] { "name" }, false);
            Assert.Equal("prompt", Device.Dialog.kind);
            Device.FinishPrompt("Ana");
            etcetera.ShowPrompt("Login", "Your login", new[] { "user", "password" }, false);
            Assert.Equal("prompt2", Device.Dialog.kind);
            Device.FinishPrompt("ana", "secret");
            Assert.Equal("Ana", prompt);
            Assert.Equal("ana|secret", prompt2);

            Assert.True(etcetera.ShowMailComposer("help@valvitix.example", "Support", "Hi", false));
            Assert.Equal("mail", Device.Dialog.kind);
            Assert.True(etcetera.ShowSMSComposer("Play this!"));
            Assert.Equal("sms", Device.Dialog.kind);
            Device.SetSmsAvailable(false);
            Assert.False(etcetera.ShowSMSComposer(new[] { "123" }, "Play this!"));
        }

        [Fact]
        public void Etcetera_UpdatePopupIsShownOnce_AndItsButtonsStayInside()
        {
            StartPluginManager(RuntimePlatform.Android, "<UPDATE_POPUP_ON>true</UPDATE_POPUP_ON>");
            AndroidEtceteraProvider etcetera = Provider<AndroidEtceteraProvider>();
            List<string> clicks = new List<string>();
            PluginManager.PopupButtonClickEvent += clicks.Add;
            int finished = 0;
            etcetera.UpdatePopupFinnishedEvent += () => finished++;

            etcetera.ShowUpdatePopup("2.1", "New cars");
            Assert.Equal("What's new in 2.1", Device.Dialog.title);
            Assert.Equal("alert", Device.Dialog.kind);
            Assert.Equal("New cars", Device.Dialog.message);
            Device.ClickDialogButton("Update Now");
            Assert.Equal("market://details?id=com.valvitix.parkingdriver", Host.OpenedUrls.Last());
            Assert.Equal(1, finished);
            Assert.Empty(clicks);

            etcetera.ShowUpdatePopup("2.1", "New cars");
            Assert.Null(Device.Dialog);
            Assert.Equal(2, finished);
        }

        [Fact]
        public void Etcetera_UpdatePopupOffRemotely_IsNotShown()
        {
            StartPluginManager(RuntimePlatform.Android, "<UPDATE_POPUP_ON>FALSE</UPDATE_POPUP_ON>");
            int finished = 0;
            Provider<AndroidEtceteraProvider>().UpdatePopupFinnishedEvent += () => finished++;

            Provider<AndroidEtceteraProvider>().ShowUpdatePopup("2.1", "New cars");

            Assert.Null(Device.Dialog);
            Assert.Equal(1, finished);
        }

        [Fact]
        public void WKTags_FetchesTagFiles_CachesAndShowsInterstitialAndVideo()
        {
            Serve("Tags/spring_inter", "<div>inter</div>");
            Serve("Tags/spring_video", "<div>video</div>");
            int touchesEnabled = 0, reward = 0;
            PluginManager.EnableAllTouchesEvent += () => touchesEnabled++;
            PluginManager.VideoWatchedWithSuccessEvent += points => reward += points;

            StartPluginManager(RuntimePlatform.IPhonePlayer, "<PM_WK_TAG_FILE>spring</PM_WK_TAG_FILE>");
            Host.Frames(2);
            Assert.Equal("<div>inter</div>", File.ReadAllText(XmlLoader.GetXmlDirectoryPath() + "/default_wk_inter_tag"));

            IOSPMWKTagsProvider tags = Provider<IOSPMWKTagsProvider>();
            int cached = 0;
            tags.InterstitialCachedSuccessfulEvent += tag => cached++;
            for (int i = 1; i <= 2; i++)
            {
                tags.CacheInterstitial("menu");
                Assert.False(tags.IsInterstitialCached());
                Host.Frame();
                Assert.Equal(i, cached);
                Assert.True(tags.IsInterstitialCached());
                tags.ShowAd("menu");
                Host.Frame();
                Assert.Equal("interstitial MZ", PMActivityTracker.LastAdDisplayed);
                Assert.Equal(i, touchesEnabled);

                tags.CacheVideo("shop");
                Host.Frame();
                Assert.True(tags.IsVideoAvailable());
                tags.ShowVideoForCoin("shop");
                Host.Frame();
                Assert.Equal(i, reward);
            }
            Assert.Equal(new[] { "default_wk_inter_tag", "default_wk_video_tag", "default_wk_inter_tag", "default_wk_video_tag" }, Device.ShownTags);
        }

        [Fact]
        public void WKTags_RemoteOff_DropsTheTags_AndAnAdWithoutTagFails()
        {
            Serve("Tags/spring_inter", "<div>inter</div>");
            Serve("Tags/spring_video", "<div>video</div>");
            StartPluginManager(RuntimePlatform.IPhonePlayer, "<PM_WK_TAG_FILE>spring</PM_WK_TAG_FILE>");
            Host.Frames(2);
            Assert.True(PlayerPrefs.HasKey("default_wk_inter_tag"));

            PluginManager.RefreshConfig(new Dictionary<string, string> { { "PM_WK_TAGS_REMOTE_ON", "FALSE" } });

            Assert.False(PlayerPrefs.HasKey("default_wk_inter_tag"));
            Assert.False(PlayerPrefs.HasKey("default_wk_video_tag"));
            IOSPMWKTagsProvider tags = Provider<IOSPMWKTagsProvider>();
            int failed = 0;
            tags.AdFailEvent += () => failed++;
            tags.CacheInterstitial("menu");
            Assert.False(tags.IsInterstitialCached());
            tags.ShowAd("menu");
            Host.Frame();
            Assert.Equal(1, failed);
        }

        private static void ServeAppLookups()
        {
            Serve("lookup?id=1001", "{\"results\":[{\"artworkUrl60\":\"https://is1.example/icons/1001.png\",\"bundleId\":\"com.valvitix.trucks\"}]}");
            Serve("lookup?id=1002", "{\"results\":[{\"artworkUrl60\":\"https://is1.example/icons/missing.png\",\"bundleId\":\"com.valvitix.boats\"}]}");
            Serve("icons/1001.png", "\u0089PNG\r\n\u001a\n\0\0\0\rIHDR\0\0\0\u0040\0\0\0\u0040");
        }

        [Fact]
        public void PopupWithIcon_LooksUpIcons_DrawsThePopupWithIcon_ClicksComeBack()
        {
            ServeAppLookups();
            Host.SetOperatingSystem("iPhone OS 9.3");
            StartPluginManager(RuntimePlatform.IPhonePlayer, "<PROMPT_POPUP_ICONS_ON>TRUE</PROMPT_POPUP_ICONS_ON>");
            Host.Frames(4);
            IOSPopupWithIcon popup = Provider<IOSPopupWithIcon>();
            string clicked = null;
            int touchesDisabled = 0;
            popup.ClickButtonEvent += b => clicked = b;
            PluginManager.DisableAllTouchesEvent += () => touchesDisabled++;
            Assert.False(popup.IsAppInstalled("1001"));
            Device.SetInstalledApps("1001");
            Assert.True(popup.IsAppInstalled("1001"));

            popup.ShowPopup("1001", "Trucks", "Try our truck game", new[] { "Get it", "No" });
            Host.Frame();

            Assert.Equal(1, touchesDisabled);
            Assert.True(Host.IsDrawn("Trucks") && Host.IsDrawn("Try our truck game"));
            Assert.Contains(Host.Drawn, c => c.kind == "Texture");
            Assert.True(Host.Click("Get it"));
            Assert.Equal("Get it", clicked);
            Host.Frame();
            Assert.False(Host.IsDrawn("Trucks"));
        }

        [Fact]
        public void PopupWithIcon_FallsBackToThePMPopup_WhenTheIconCantBeHad()
        {
            ServeAppLookups();
            StartPluginManager(RuntimePlatform.IPhonePlayer, "<PROMPT_POPUP_ICONS_ON>TRUE</PROMPT_POPUP_ICONS_ON>");
            Host.Frames(4);
            IOSPopupWithIcon popup = Provider<IOSPopupWithIcon>();

            popup.ShowPopup("1002", "Boats", "Try our boat game", new[] { "Get it", "No" });
            Host.Frame();
            Assert.Equal("Boats", Device.Dialog.title);

            popup.ShowPopup("9999", "Unknown", "No icon", new[] { "OK" });
            Assert.Equal("Unknown", Device.Dialog.title);
        }

        [Fact]
        public void PopupsWithIconOrImage_BelowIOS7_AreShownAsThePMPopup()
        {
            ServeAppLookups();
            Host.SetOperatingSystem("iPhone OS 6.1");
            StartPluginManager(RuntimePlatform.IPhonePlayer, "<PROMPT_POPUP_ICONS_ON>TRUE</PROMPT_POPUP_ICONS_ON>");
            Host.Frames(4);
            List<string> clicks = new List<string>();
            Provider<IOSPopupWithImg>().ClickButtonEvent += clicks.Add;

            Provider<IOSPopupWithIcon>().ShowPopup("1001", "Trucks", "Try our truck game", new[] { "Get it", "No" });
            Host.Frame();
            Assert.Equal("Trucks", Device.Dialog.title);

            Provider<IOSPopupWithImg>().ShowPopup("https://cdn.example/icons/1001.png", "Sale", "50% off", new[] { "Buy", "Close" });
            Host.Frame();
            Assert.Equal("Sale", Device.Dialog.title);
            Device.ClickDialogButton("Buy");
            Assert.Equal(new[] { "Buy" }, clicks);
        }

        [Fact]
        public void PopupWithImage_DrawsTheImagePopup_OrForwardsTheClickOfThePMPopup()
        {
            Serve("img/promo.png", "\u0089PNG\r\n\u001a\n\0\0\0\rIHDR\0\0\u0001\0\0\0\0\u0080");
            StartPluginManager(RuntimePlatform.IPhonePlayer, string.Empty);
            IOSPopupWithImg popup = Provider<IOSPopupWithImg>();
            List<string> clicks = new List<string>();
            popup.ClickButtonEvent += clicks.Add;

            popup.ShowPopup("https://cdn.example/img/promo.png", "Sale", "50% off", new[] { "Buy", "Close" });
            Host.Frame();
            Assert.True(Host.IsDrawn("Sale"));
            Host.Click("Close");

            popup.ShowPopup(string.Empty, "Sale", "50% off", new[] { "Buy", "Close" });
            Assert.Equal("Sale", Device.Dialog.title);
            Device.ClickDialogButton("Buy");
            PluginManager.ShowPopup("Other", "Another popup", "OK");
            Device.ClickDialogButton("OK");

            Assert.Equal(new[] { "Close", "Buy" }, clicks);

            popup.ShowPopup("https://cdn.example/img/missing.png", "Sale", "50% off", new[] { "Buy", "Close" });
            Host.Frame();
            Assert.Equal("Sale", Device.Dialog.title);
            Device.ClickDialogButton("Buy");
            Assert.Equal(new[] { "Close", "Buy", "Buy" }, clicks);
        }

        [Fact]
        public void Pushwoosh_ForwardsPushesAndLocalNotifications_TogglesAlerts()
        {
            StartPluginManager(RuntimePlatform.IPhonePlayer, string.Empty);
            IOSPushwooshProvider push = Provider<IOSPushwooshProvider>();
            List<string> received = new List<string>();
            push.ReceivePushEvent += (json, when) => received.Add(json + "@" + when);
            push.ReceivePushWithParamsEvent += (text, data, type) => received.Add(text + "/" + data + "/" + type);
            push.ReceivedLocalNotifEvent += (when, info) => received.Add(when + ":" + info["level"]);

            Device.DeliverPush("{\"m\":\"hi\"}", "background");
            Device.DeliverPushWithParams("New level", "{\"l\":3}", "level");
            Device.DeliverLocalNotification("foreground", new Dictionary<string, object> { { "level", 4 } });
            push.SetPushwooshAlertEnable(false);

            Assert.Equal(new[] { "{\"m\":\"hi\"}@background", "New level/{\"l\":3}/level", "foreground:4" }, received);
            Assert.False(Device.PushAlertEnabled);
            Assert.NotNull(GameObject.Find("PushNotificationsIOS"));
        }

        [Fact]
        public void iCloudInitialized_PauseCollectorRaisesItsEvent()
        {
            PM.Utils.PMLogger.DEBUG = true;
            StartPluginManager(RuntimePlatform.IPhonePlayer, string.Empty);
            int pauses = 0;
            Provider<IOSPauseCollector>().PMMakePauseEvent += () => pauses++;

            Provider<IOSPauseCollector>().gameObject.SendMessage("CollectPause");

            Assert.True(Host.Logged("----> iCloud Init"));
            Assert.Equal("PMProvidersManager", Provider<IOSiCloudProvider>().transform.parent.name);
            Assert.Equal(1, pauses);
        }
    }
}
