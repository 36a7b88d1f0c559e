using System.Collections.Generic;
using System.Linq;
using BRANODEX.MoreGames;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;
using Xunit;

namespace Tests
{
    public class MoreGamesTests : TestScene
    {
        private static AppBanner banner;

        private static string ShownBanner
        {
            get
            {
                Texture t = banner.transform.GetChild(0).GetChild(0).GetComponent<RawImage>().texture;
                return t == null ? null : t.name;
            }
        }

        private static float BannerHeight { get { return banner.transform.parent.GetComponent<LayoutElement>().minHeight; } }

        private static ValvitixMoreGamesWindowManager OpenWindow()
        {
            ValvitixMoreGamesWindowManager window = Scenes.MoreGamesWindow();
            banner = window.banner;
            return window;
        }

        [Fact]
        public void BannerShowsAfterItsAnimation_RotatesEveryRefreshRate_ClickOpensTheStore()
        {
            OpenWindow();
            Host.Frames(3);
            Assert.Equal("trucks", ShownBanner);
            Assert.True(BannerHeight > 0 && BannerHeight < 250);
            Host.Frames(5);
            Assert.Equal(250, BannerHeight);
            Assert.Equal(1, PMActivityTracker.GetAppImpressions("com.valvitix.trucks", PMImpressionType.more_games_banner));

            Host.RunFor(19f);
            Assert.Equal("trucks", ShownBanner);
            Host.RunFor(2f);
            Assert.Equal("boats", ShownBanner);
            Assert.Equal(1, PMActivityTracker.GetAppImpressions("com.valvitix.boats", PMImpressionType.more_games_banner));

            Host.ClickUI(banner.gameObject);
            Assert.Equal("market://details?id=com.valvitix.boats&referrer=utm_source%3Dmore_games%26utm_campaign%3Dcom.valvitix.parkingdriver", Host.OpenedUrls.Last());
            Assert.True(Host.Logged("Event: MoreGames DisplayStore {appId=com.valvitix.boats}"));
            Host.RunFor(1f);
            Assert.Equal("bikes", ShownBanner);
        }

        [Fact]
        public void Banner_SkipsInstalledApps_AndFollowsTheRemoteRefreshRate()
        {
            Device.SetInstalledApps("com.valvitix.trucks", "com.valvitix.bikes");
            PluginManager.RefreshConfig(new Dictionary<string, string> { { "PM_MG_REFRESH_RATE", "5" } });
            OpenWindow();
            Host.RunFor(1f);
            Assert.Equal("boats", ShownBanner);

            Host.RunFor(5f);
            Assert.Equal("boats", ShownBanner);
            Assert.Equal(0, PMActivityTracker.GetAppImpressions("com.valvitix.trucks", PMImpressionType.more_games_banner));
            Assert.Equal(2, PMActivityTracker.GetAppImpressions("com.valvitix.boats", PMImpressionType.more_games_banner));
        }

        [Fact]
        public void Banner_StaysCollapsedInPortrait_WhenNoBannerLoads()
        {
            Host.SetScreen(720, 1280, ScreenOrientation.Portrait);
            Device.SetInstalledApps("com.valvitix.trucks", "com.valvitix.boats", "com.valvitix.bikes");
            OpenWindow();
            Host.RunFor(1f);

            Assert.Null(ShownBanner);
            Assert.Equal(0, BannerHeight);
        }

        [Fact]
        public void Banner_Collapses_WhenTheFirstBannerFailsToLoad()
        {
            Host.RegisterResource("MoreGames/MoreGamesApps", new TextAsset(System.Text.Encoding.UTF8.GetBytes(
                "<apps><banner appId=\"com.valvitix.planes\" title=\"Plane Parking\" iconInResources=\"MoreGames/Banners/planes\" /></apps>")));
            OpenWindow();
            Host.RunFor(1f);

            Assert.False(banner.transform.parent.gameObject.activeSelf);
        }

        [Fact]
        public void IconsShowTitleFrameStarsAndTexture_ClickOpensTheStoreOrTheInstalledApp()
        {
            Device.SetInstalledApps("com.valvitix.trucks");
            ValvitixMoreGamesWindowManager window = OpenWindow();

            Assert.Equal(new[] { "Truck Parking", "Boat Parking", "Bike Parking" }, window.ShownIcons.Select(i => i.appName.text));
            AppIcon trucks = window.ShownIcons[0], boats = window.ShownIcons[1], bikes = window.ShownIcons[2];
            Assert.True(trucks.HasApp.activeSelf && !trucks.DontHaveApp.activeSelf);
            Assert.True(boats.DontHaveApp.activeSelf && !boats.HasApp.activeSelf);
            Assert.Equal("boats", boats.icon.texture.name);
            Assert.True(boats.icon.enabled);
            Assert.Equal(1, PMActivityTracker.GetAppImpressions("com.valvitix.boats", PMImpressionType.more_games_icon));

            float[] Fill(AppIcon icon) => Enumerable.Range(5, 5).Select(i => icon.transform.GetChild(0).Find("Stars").GetChild(i).GetComponent<Image>().fillAmount).ToArray();
            Assert.Equal(new[] { 1f, 1f, 1f, 0.5f, 0f }, Fill(boats));
            Assert.Equal(new[] { 1f, 1f, 1f, 1f, 0.5f }, Fill(trucks));
            Assert.False(bikes.transform.GetChild(0).Find("Stars").gameObject.activeSelf);

            Host.ClickUI(boats.gameObject);
            Assert.StartsWith("market://details?id=com.valvitix.boats&", Host.OpenedUrls.Last());
            Host.ClickUI(trucks.gameObject);
            Assert.Single(Host.OpenedUrls);
            Assert.Equal(new[] { "com.valvitix.trucks" }, Device.LaunchedApps);
        }

        [Fact]
        public void OnIOS_BannerAndIconClicksOpenTheAppStorePageOfTheNumericId()
        {
            Host.SetPlatform(RuntimePlatform.IPhonePlayer);
            ValvitixMoreGamesWindowManager window = OpenWindow();
            Host.RunFor(1f);

            Host.ClickUI(banner.gameObject);
            Host.ClickUI(window.ShownIcons[1].gameObject);

            Assert.Equal(new[] { "itms-apps://itunes.apple.com/app/id1001", "itms-apps://itunes.apple.com/app/id1002" }, Host.OpenedUrls);
        }

        [Fact]
        public void Icon_WhoseImageFailsToLoad_LeavesTheWindow()
        {
            ValvitixMoreGamesWindowManager window = OpenWindow();
            AppIcon icon = window.ShownIcons[2];

            icon.SetAndLoad(new PMMGAppInfo { appId = "com.valvitix.planes", title = "Plane Parking", iconInResources = "MoreGames/Icons/planes", rating = 2 });
            Host.Frame();

            Assert.Equal(2, window.ShownIcons.Count);
            Assert.False(icon);
        }
    }
}
