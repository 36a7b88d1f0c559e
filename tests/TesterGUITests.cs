using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Tests
{
    public class TesterGUITests : TestScene
    {
        private static readonly Vector2 Center = new Vector2(640, 360), TL = new Vector2(50, 700), TR = new Vector2(1230, 700),
            BR = new Vector2(1230, 20), BL = new Vector2(50, 20);

        private const string Config = "<PM_TESTER_GUI_ON>TRUE</PM_TESTER_GUI_ON><ADS_CAMPAIGN>spring.xml</ADS_CAMPAIGN><LEVELS>12</LEVELS>";

        /// <summary>The game scene's PMTesterGUI, started as a scene starts it; the Plugin Manager gets ready.</summary>
        private static PMTesterGUI StartTesterGUI(string sequence = "TL;TR;BR;", string config = Config)
        {
            if (config != null) Serve(ConfigPath, "<appstore>" + config + "</appstore>");
            PMTesterGUI gui = new GameObject("PMTesterGUI").AddComponent<PMTesterGUI>();
            gui.Sequence = sequence;
            Assert.True(Host.RunUntil(() => PluginManager.IsPluginManagerReady, 10));
            Host.Frame();
            return gui;
        }

        private static void Swipe(params Vector2[] corners)
        {
            Host.SetTouch(Center, TouchPhase.Began);
            Host.Frame();
            foreach (Vector2 corner in corners)
            {
                Host.SetTouch(corner, TouchPhase.Moved);
                Host.Frame();
            }
            Host.SetTouch(Center, TouchPhase.Ended);
            Host.Frame();
        }

        private static PMTesterGUI ShownTesterGUI()
        {
            PMTesterGUI gui = StartTesterGUI();
            Swipe(TL, TR, BR);
            Assert.True(PMTesterGUI.IsShown);
            return gui;
        }

        [Fact]
        public void CornerSequenceShowsAndHidesTheTesterGUI()
        {
            int shown = 0, touchesDisabled = 0, touchesEnabled = 0;
            PMTesterGUI.WasShownEvent += () => shown++;
            PluginManager.DisableAllTouchesEvent += () => touchesDisabled++;
            PluginManager.EnableAllTouchesEvent += () => touchesEnabled++;
            PMTesterGUI gui = StartTesterGUI();
            Assert.True(gui.EnableGUI);

            Swipe(TL, BR, TR);
            Assert.False(PMTesterGUI.IsShown);

            Swipe(TL, TR, BR);
            Assert.True(PMTesterGUI.IsShown && PMTesterGUI.WasShown);
            Assert.Equal(1, shown);
            Assert.Equal(1, touchesDisabled);
            Assert.True(Host.IsDrawn("Open HELP") && Host.IsDrawn("Show Providers"));

            Swipe(BL, TL, TR, BR);
            Assert.False(PMTesterGUI.IsShown);
            Assert.Equal(1, touchesEnabled);
            Assert.False(Host.IsDrawn("Open HELP"));
        }

        [Fact]
        public void Sequence_OldTagsAreConverted_WithTheMouseInTheEditor()
        {
            Host.SetEditor(true);
            PMTesterGUI gui = StartTesterGUI("ul;ur;dr");
            Assert.Equal("TL;TR;BR", gui.Sequence);

            Host.SetMouse(Center, true);
            Host.Frame();
            foreach (Vector2 corner in new[] { TL, TR, BR })
            {
                Host.SetMouse(corner, true);
                Host.Frame();
            }
            Assert.True(PMTesterGUI.IsShown);
        }

        [Fact]
        public void Sequence_InvalidOnlyWarns_AndNeverUnlocks()
        {
            StartTesterGUI("TL;XX;BR;");
            Assert.True(Host.Logged("Sequence is invalid"));

            Swipe(TL, BR);
            Assert.False(PMTesterGUI.IsShown);
        }

        [Fact]
        public void RemoteSwitch_PM_TESTER_GUI_ON_EnablesOrDisablesTheGUI()
        {
            PMTesterGUI gui = StartTesterGUI(config: "<PM_TESTER_GUI_ON>false</PM_TESTER_GUI_ON>");
            Assert.False(gui.EnableGUI);
            Swipe(TL, TR, BR);
            Assert.False(PMTesterGUI.IsShown);

            Serve(ConfigPath, "<appstore><PM_TESTER_GUI_ON>true</PM_TESTER_GUI_ON></appstore>");
            PluginManager.RefreshConfig(new Dictionary<string, string> { { "PM_TESTER_GUI_ON", "true" } });
            Assert.True(gui.EnableGUI);
            Swipe(TL, TR, BR);
            Assert.True(PMTesterGUI.IsShown);

            PluginManager.RefreshConfig(new Dictionary<string, string>());
            Assert.False(gui.EnableGUI);
            Assert.False(PMTesterGUI.IsShown);
        }

        [Fact]
        public void Buttons_DoWhatTheySay()
        {
            PMTesterGUI gui = ShownTesterGUI();
            int back = 0, inappsReset = 0;
            PluginManager.BackFromBackgroundEvent += () => back++;
            PMTesterGUI.ResetInappsEvent += () => inappsReset++;

            Assert.True(Host.Click("Open HELP"));
            Assert.Equal("https://docs.example/plugin-manager/tester-gui-help/", Host.OpenedUrls.Last());

            PlayerPrefs.SetInt("coins", 5);
            CloudSave.SetString("progress", "3");
            Host.Click("Clear all Prefs");
            Assert.False(PlayerPrefs.HasKey("coins"));
            Assert.Equal("none", CloudSave.GetString("progress", "none"));

            Host.Click("Back From Background Event");
            Assert.Equal(1, back);

            Host.Click("Toggle FPS");
            Host.Frames(40);
            Assert.Contains(Host.Drawn, c => c.text.StartsWith("FPS: 60.0"));
            Host.Click("Toggle FPS");
            Host.Frame();
            Assert.DoesNotContain(Host.Drawn, c => c.text.StartsWith("FPS:"));

            Device.AddPurchase("remove_ads");
            Device.AddPurchase("coins_pack");
            Host.Click("Reset\nInapps");
            Assert.Empty(Device.OwnedProducts);
            Assert.Equal(1, inappsReset);

            Host.Click("Quit game");
            Assert.True(Host.QuitRequested);

            Host.Click("FORCE DEBUG");
            Assert.True(PM.Utils.PMLogger.DEBUG);
            Host.Frame();
            Assert.False(Host.IsDrawn("FORCE DEBUG"));
            Host.Click("Last Ad: none");
            Assert.True(Host.Click("DEBUG"));
            Host.Frame();
            Assert.True(Host.IsDrawn("CLOSE DEBUG"));
            Assert.Contains(Host.Drawn, c => c.text.Contains("Last Ad was: none"));

            Host.Click("HIDE Tester GUI 1.8");
            Assert.False(PMTesterGUI.IsShown);
        }

        [Fact]
        public void ConfigEditor_ListsEditsAddsRemovesAndAppliesTheConfig()
        {
            ShownTesterGUI();
            Assert.True(Host.IsDrawn("LEVELS") && Host.IsDrawn("12"));
            Assert.True(Host.IsDrawn("https://config.example/configs/parking_driver.xml"));

            Host.Type("12", "14");
            Host.Type("new_key", "BONUS");
            Host.Type("new_value", "3");
            Host.Click("EDIT/ADD");
            Assert.Equal("Added entry", Device.Dialog.title);
            Device.ClickDialogButton("OK");
            Host.Click("EDIT/ADD");
            Assert.Equal("Value changed", Device.Dialog.title);
            Device.ClickDialogButton("OK");

            Host.Type("BONUS", "ADS_CAMPAIGN", 1);
            Host.Click("REMOVE");
            Assert.Equal(new[] { "Remove", "Cancel" }, Device.Dialog.buttons);
            Device.ClickDialogButton("Cancel");
            Host.Frame();
            Assert.Contains(Host.Drawn, c => c.kind == "Button" && c.text == "ADS_CAMPAIGN");
            Host.Click("REMOVE");
            Device.ClickDialogButton("Remove");
            Host.Frames(2);
            Assert.DoesNotContain(Host.Drawn, c => c.kind == "Button" && c.text == "ADS_CAMPAIGN");

            int changed = 0;
            PlatformPluginManager.ConfigurationWasChangedEvent += () => changed++;
            Host.Click("Apply changes");
            Assert.Equal(1, changed);
            Assert.Equal("14", PluginManager.GetRemoteParameter("LEVELS"));
            Assert.Equal("3", PluginManager.GetRemoteParameter("BONUS"));
            Assert.Equal(string.Empty, PluginManager.GetRemoteParameter("ADS_CAMPAIGN"));
        }

        [Fact]
        public void ConfigEditor_KeyStartingWithADigit_BlocksApplyAndSave()
        {
            ShownTesterGUI();
            Host.Type("new_key", "1BAD");
            Host.Click("EDIT/ADD");
            int changed = 0;
            PlatformPluginManager.ConfigurationWasChangedEvent += () => changed++;

            Host.Click("Apply changes");
            Host.Click("Save to file");

            Assert.Equal(0, changed);
            Assert.False(File.Exists(XmlLoader.GetXmlDirectoryPath() + "/parking_driver.xml"));
        }

        [Fact]
        public void ConfigEditor_SavesAndLoadsTheConfigFile()
        {
            ShownTesterGUI();
            Host.Click("Load from file");
            Assert.True(Host.IsDrawn("12"));
            Host.Type("12", "20");
            Host.Click("Save to file");
            Assert.Contains("<LEVELS type=\"Standard\">20</LEVELS>", File.ReadAllText(XmlLoader.GetXmlDirectoryPath() + "/parking_driver.xml"));

            Host.Type("20", "30");
            Host.Click("Load from file");
            Host.Frame();
            Assert.True(Host.IsDrawn("20"));
            Assert.Equal("20", PluginManager.GetRemoteParameter("LEVELS"));
        }

        [Fact]
        public void ConfigEditor_SwitchesTestOriginalProductionAndCustomConfigs()
        {
            Serve("configs/parking_driver.xml_TEST", "<appstore><PM_TESTER_GUI_ON>TRUE</PM_TESTER_GUI_ON><LEVELS>99</LEVELS></appstore>");
            Serve("configs/other.xml", "<appstore><PM_TESTER_GUI_ON>TRUE</PM_TESTER_GUI_ON><LEVELS>7</LEVELS></appstore>");
            ShownTesterGUI();

            Host.Click("Load Test config");
            Host.Frames(2);
            Assert.True(Host.IsDrawn("https://config.example/configs/parking_driver.xml_TEST"));
            Assert.Equal("99", PluginManager.GetRemoteParameter("LEVELS"));

            Host.Click("Load Original config");
            Host.Frames(2);
            Assert.Equal("12", PluginManager.GetRemoteParameter("LEVELS"));

            Host.Type("https://config.example/configs/parking_driver.xml", "https://cdn.config.example/configs/other.xml", 1);
            Host.Click("Load custom config");
            Host.Frames(2);
            Assert.True(Host.IsDrawn("https://config.example/configs/other.xml"));
            Assert.Equal("7", PluginManager.GetRemoteParameter("LEVELS"));

            Host.Click("Load Production config");
            Host.Frames(2);
            Assert.Equal("12", PluginManager.GetRemoteParameter("LEVELS"));

            Host.Type("https://config.example/configs/other.xml", "ftp://files.example/x.xml");
            Host.Click("Load custom config");
            Assert.Equal("Config download FAIL!", Device.Dialog.title);
            Assert.Contains("Provide config url starting with http://", Device.Dialog.message);
        }

        [Fact]
        public void ConfigEditor_SavesTheUrlForTheNextLaunch_OnceOrAlways_AndResetsIt()
        {
            ShownTesterGUI();
            Host.Click("Load this url on next launch");
            Assert.Equal(new[] { "Once", "Always" }, Device.Dialog.buttons);
            Device.ClickDialogButton("Always");
            Assert.Equal("Config url saved", Device.Dialog.title);
            Assert.EndsWith("- ALWAYS", Device.Dialog.message);
            Assert.Equal("https://config.example/configs/parking_driver.xml", PlayerPrefs.GetString("PM_TEST_CONFIG_URL"));
            Device.ClickDialogButton("OK");

            Host.Click("Reset saved url");
            Assert.Equal("Config url restored", Device.Dialog.title);
            Assert.False(PlayerPrefs.HasKey("PM_TEST_CONFIG_URL"));
        }

        [Fact]
        public void CampaignKey_DownloadsTheCampaign_AndShowsItOnTheCampaignScreen()
        {
            Serve("campaigns/spring.xml", "<campaign><title>Spring</title><banner_url>https://cdn.example/b.png</banner_url></campaign>");
            ShownTesterGUI();

            Host.Click("ADS_CAMPAIGN");
            Host.Frames(2);

            Assert.True(Host.IsDrawn("ADS_CAMPAIGN") && Host.IsDrawn("https://config.example/campaigns/spring.xml"));
            Assert.True(Host.IsDrawn("title") && Host.IsDrawn("Spring") && Host.IsDrawn("banner_url"));
            Assert.False(Host.IsDrawn("EDIT/ADD"));
            Host.Click("Show Config Editor");
            Host.Frame();
            Assert.True(Host.IsDrawn("EDIT/ADD"));
        }

        [Fact]
        public void Campaign_RelativeUrlsClimbFromTheFtpUrl_ErrorsAndEmptyXmlFail()
        {
            Serve("shared.xml", "<campaign><owner>studio</owner></campaign>");
            Serve("campaigns/empty.xml", string.Empty);
            ShownTesterGUI();

            Assert.True(Host.Type("spring.xml", "../shared.xml"));
            Host.Click("ADS_CAMPAIGN");
            Host.Frames(2);
            Assert.True(Host.IsDrawn("https://config.example/shared.xml") && Host.IsDrawn("studio"));

            Host.Click("Show Config Editor");
            Assert.True(Host.Type("../shared.xml", "empty.xml"));
            Host.Click("ADS_CAMPAIGN");
            Host.Frames(2);
            Assert.Equal("Campaign download FAILED!", Device.Dialog.title);
            Assert.Contains("Downloaded XML is empty!", Device.Dialog.message);

            Assert.True(Host.Type("empty.xml", "/missing.xml"));
            Host.Click("ADS_CAMPAIGN");
            Host.Frames(2);
            Assert.Contains("404", Device.Dialog.message);
            Assert.Contains("https://config.example/missing.xml", Device.Dialog.message);
        }

        [Fact]
        public void ProvidersScreen_CachesAndShowsAds_HidesWhileAnAdShows()
        {
            ShownTesterGUI();
            Host.Click("Show Providers");
            Host.Frame();
            Assert.True(Host.IsDrawn("AL") && Host.IsDrawn("EB") && Host.IsDrawn("MZ") && Host.IsDrawn("PW"));
            Assert.Equal(2, Host.Drawn.Count(c => c.text == "FALSE"));

            Host.Click("Cache AD");
            Host.RunFor(2.1f);
            Host.Click("Cache VIDEO");
            Host.RunFor(2.1f);
            Assert.True(Host.IsDrawn("Show VIDEO"));
            Assert.True(Host.Click("Show AD"));
            Host.Frame();
            Assert.False(Host.IsDrawn("PROVIDER"));
            Assert.Equal("interstitial AL", PMActivityTracker.LastAdDisplayed);
            Device.CloseAppLovinAd();
            Host.Frame();
            Assert.True(Host.IsDrawn("PROVIDER"));

            Host.Click("Show BANNER");
            Assert.True(Device.AppLovinBannerVisible);
            Host.Click("Hide BANNER");
            Assert.False(Device.AppLovinBannerVisible);

            int reward = 0;
            PluginManager.VideoWatchedWithSuccessEvent += points => reward = points;
            Host.Click("Show VIDEO");
            Host.Frame();
            Assert.False(Host.IsDrawn("PROVIDER"));
            Device.FinishAppLovinVideo();
            Host.Frame();
            Assert.True(Host.IsDrawn("PROVIDER"));
            Assert.Equal(1, reward);
        }

        [Fact]
        public void PlistScreen_ListsTheLocalParametersSorted()
        {
            ShownTesterGUI();
            Host.Click("Show Plist");
            Host.Frame();

            List<string> keys = Host.Drawn.Where(c => c.kind == "TextField").Select(c => c.text)
                .Where(t => PlatformPluginManager.GetLocalParameters().ContainsKey(t)).ToList();
            Assert.Equal(PlatformPluginManager.GetLocalParameters().Keys.OrderBy(k => k), keys);
            Assert.True(Host.IsDrawn("com.valvitix.parkingdriver"));
        }
    }
}
