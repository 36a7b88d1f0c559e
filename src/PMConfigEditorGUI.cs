/// <summary>
/// Allows to view xml config, download another and overwrite plist value.
/// </summary>
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using PM.Utils;
using System.IO;

/// <summary>
/// MonoBehaviour that draws an on-screen IMGUI editor for a flat key/value config held as the child
/// elements of an XML document's root. configDict is the editable copy shown in the list; the XML
/// document is only rewritten from it by Apply changes or Save to file. Config downloads and
/// campaign downloads run through two helper components whose events call back into this class.
/// </summary>
public class PMConfigEditorGUI : MonoBehaviour
{
    //Constants
	private const string scriptName = "PMConfigEditorGUI";
    /// <summary>
    /// Control name given to the custom URL text field with SetNextControlName, so
    /// ClearCustomConfigUrlOnClick can tell when that field has focus.
    /// </summary>
    private const string customConfigUrlName = "custConfName";
    /// <summary>
    /// Placeholder text for the custom URL field; it is cleared only when the field is focused and
    /// still holds exactly this text.
    /// </summary>
    private const string customConfigUrlDefault = "Custom config url";
    //GUI
    private int guiBeginHeight;
    /// <summary>
    /// Pixel sizes are computed from the ratio fields in CreateStyles and keep their old values
    /// until initialized is reset and the next visible OnGUI runs.
    /// </summary>
    private int scrollbarWidth;
    private int smallButtonHeight;
    private int fieldHeight;
    private int labelWidth;
    private int headerHeight;
    private int listWidth;
    private int listHeight;
    //flow
    private bool initialized;
    /// <summary>
    /// Gates PopupButtonClicked, so popup answers are acted on only after this class has opened a
    /// popup that expects a choice.
    /// </summary>
    private bool waitingForChoice;

    // GUI config
    private enum ConfigType
    {
        /// <summary>
        /// Chooses which URL SwitchConfig loads: the plist value, the production URL, the
        /// production URL plus the test suffix, or the custom text field.
        /// </summary>
        Original, Production, Test, Custom
    };

    //version
    private System.Version version = new System.Version(1,7,2);

    //general
    private string testConfigSuffix = "_TEST";
    /// <summary>
    /// Passed to buttonArranger both when it is created and whenever CreateStyles runs.
    /// </summary>
    private int buttonsInRow = 6;

    //getters
    public string CurrentConfigUrl
    {
        get { return currentConfigUrl; }
    }

    //GUI style
    public Texture2D NonTransparentBackgroundTexture;
    private Texture2D backgroundColorTex;
    private GUIStyle buttonStyle;
    private GUIStyle textFieldStyle;
    private GUIStyle labelStyle;
    /// <summary>
    /// Kept between frames so the list does not jump back to the top; AddToConfig also sets it to
    /// bring an entry into view.
    /// </summary>
    private Vector2 scrollPosition = Vector2.zero;
    private Color backgroundColor = new Color(0.0f, 0.5f, 0.5f, 0.8f);
    /// <summary>
    /// These ratios are fractions of the screen width or height and are turned into pixels by
    /// GetWidth and GetHeight.
    /// </summary>
    private float buttonsStartHeightRatio = 0.7f;
    private PMGUIButtonArranger buttonArranger;
    private float guiBeginHeightRatio = 0.15f;
    private float smallButtonHeightRatio = 0.07f;
    private float buttonHeightRatio = 0.075f;
    private float fieldHeightRatio = 0.05f;
    private float labelWidthRatio = 0.1f;
    private float headerHeightRatio = 0.08f;
    private float listWidthRatio = 1.0f;
    private float listHeightRatio = 0.335f;
    private float scrollBarWidthRatio = 0.06f;

    //GUI
    private PMProvidersGUI providersOnGUI;

    // config
    private static XmlDocument doc = new XmlDocument();
    private static XmlNode root = null;
    private string originalConfigUrl;
    /// <summary>
    /// Set by GetConfigUrls and used by the Production and Test choices in SwitchConfig.
    /// </summary>
    private string configUrlProduction = string.Empty;
    private string configUrlTest;
    private string currentConfigUrl;

    // name of focused gui element
    private string focusedGUIElemName;

    // name of the campaign being downloaded
    private string downloadingCampaingName;

    // stores data
    private string key;
    /// <summary>
    /// Holds the text returned by the current row's value field, so it can be compared with the
    /// stored value once the row has been drawn.
    /// </summary>
    private string value;
    private string customConfigUrlText = customConfigUrlDefault;
    private string fileName = string.Empty;
    private string editedKey = "new_key";
    private string editedValue = "new_value";
    /// <summary>
    /// Keys confirmed in the Remove popup wait here until the row loop in DisplayConfigScrollView
    /// has finished, and only then are they removed from configDict.
    /// </summary>
    List<string> keysToRemove = new List<string>();
    Dictionary<string, string> keysToAdd = new Dictionary<string, string>();
    private string keyToRemove;
    /// <summary>
    /// Sorted, so rows are listed alphabetically by key and AddToConfig can find a row's scroll
    /// offset from its position in that order.
    /// </summary>
    SortedDictionary<string, string> configDict = new SortedDictionary<string, string>();

    /// <summary>
    /// Added in Awake; its download result comes back through ConfigDownloaded or
    /// ConfigDownloadFailed.
    /// </summary>
    private PMConfigDownloader configDownloader;

    private PMXmlDownloader xmlDownloader;

    // campaign show event - can be used by ad plugins
    public delegate void CampaignDownloadedDelegate (string name, string url, Dictionary<string, string> dict);
    /// <summary>
    /// Raised with the campaign name, its URL and the dictionary parsed by xmlDownloader.
    /// </summary>
    public CampaignDownloadedDelegate CampaignDownloadedEvent;

    // for switching autoloadSavedConfigUrl on popup
    public bool AlwaysLoadSavedConfigUrl = false;

    /// <summary>
    /// Starts true, so OnGUI draws nothing until ShowConfigEditorGUI is called.
    /// </summary>
    private bool hidden = true;

    private bool haveConfig
    {
        get
        {
            // True only when configDict has at least one entry. DownloadConfig clears the
            // dictionary first, so a rejected or failed download leaves this false and the next
            // ShowConfigEditorGUI tries to download again.
            return (configDict != null ? configDict.Count > 0 : false);
        }
        set {}
    }

    //PM methods
    private void OnEnable()
    {
        // Subscribed only while enabled; OnDisable removes the handler, so popup answers are not
        // handled by a disabled editor.
        PluginManager.PopupButtonClickEvent += PopupButtonClicked;
    }

    private void OnDisable()
    {
        PluginManager.PopupButtonClickEvent -= PopupButtonClicked;
    }

    void Awake()
    {
        // A 1x1 texture in backgroundColor, used as the box background when
        // NonTransparentBackgroundTexture is not assigned.
        backgroundColorTex = PMUtils.CreateColorTexture(1, 1, backgroundColor);
        // Both downloaders are added to this GameObject and their events are wired here, before
        // any download can be started from the GUI.
        configDownloader = gameObject.AddComponent<PMConfigDownloader>();
        configDownloader.ConfigDownloadedEvent += ConfigDownloaded;
        configDownloader.ConfigDownloadFailedEvent += ConfigDownloadFailed;

        xmlDownloader = gameObject.AddComponent<PMXmlDownloader>();
        xmlDownloader.XmlDownloadedEvent += OnCampaignDownloaded;
        xmlDownloader.XmlDownloadFailedEvent += CampaignDownloadFailed;
    }

    void Start()
    {
        // CreateStyles calls SetParameters on this arranger, so it has to exist before the first
        // visible OnGUI frame.
        buttonArranger = new PMGUIButtonArranger(buttonsInRow, buttonHeightRatio, buttonsStartHeightRatio);
    }

    void OnGUI()
    {
        if (!hidden)
        {
            // Styles are copied from GUI.skin, which is used here inside OnGUI. The same step also
            // recomputes all pixel sizes, and it runs again whenever initialized is reset.
            if (!initialized)
            {
                CreateStyles();
                initialized = true;
            }
            GUI.depth = 1;
            DisplayConfigEditorGUI();
        }
    }
    
    public void HideConfigEditorGUI()
    {
        if (PMLogger.DEBUG) PMLogger.Log("HideConfigEditor", PMLogLevel.LOW, this);
        hidden = true;
    }

    public void ShowConfigEditorGUI(string testConfigSuffix, float startHeightRatio)
    {
        // Refreshes the URLs, downloads a config only if none is loaded yet, and forces the layout
        // to be recomputed with the new start height.
        if (PMLogger.DEBUG) PMLogger.Log("ShowConfigEditorGUI v." + version, this);
        guiBeginHeightRatio = startHeightRatio;
        this.testConfigSuffix = testConfigSuffix;
        GetConfigUrls();
        // Existing entries, including unapplied edits, are kept when the editor is shown again; a
        // new download happens only when the list is empty.
        if (!haveConfig)
        {
            DownloadConfig(currentConfigUrl);
            customConfigUrlText = currentConfigUrl;
        }
        // Clears initialized, so the next frame recomputes guiBeginHeight from the new
        // guiBeginHeightRatio.
        RecalculateScreenSizeNow();
        hidden = false;
    }

    public void RecalculateScreenSizeNow()
    {
        initialized = false;
    }

    //GUI
    private void DisplayConfigEditorGUI()
    {
        DisplayConfigScrollView();
        DisplayLoadSaveButtons();
    }

    private void DisplayConfigScrollView()
    {
        //save box bg
        Texture2D b = GUI.skin.box.normal.background;
        // The shared skin's box background is swapped only for this method's drawing and set back
        // to the saved texture once the edit area has been drawn.
        if (NonTransparentBackgroundTexture != null)
        {
            GUI.skin.box.normal.background = NonTransparentBackgroundTexture;
        }
        else
        {
            GUI.skin.box.normal.background = backgroundColorTex;
        }

        // Three areas are stacked from guiBeginHeight downward: the header, then the list at
        // +headerHeight, then the edit area at +headerHeight+listHeight. For example, at a screen
        // height of 1000 with ratio 0.15, the header starts at 150, the list at 230 and the edit
        // area at 565.
        GUILayout.BeginArea(new Rect(0, guiBeginHeight, listWidth, headerHeight));
        GUILayout.BeginVertical("box");
        GUILayout.BeginHorizontal();
        GUILayout.Label("Config:", labelStyle, GUILayout.Height(fieldHeight), GUILayout.Width(labelWidth));
        // The value returned by this field is discarded, so typing into it never changes
        // currentConfigUrl; it only displays the URL.
        GUILayout.TextField(currentConfigUrl, labelStyle, GUILayout.Width(GetWidth(0.5f * listWidthRatio)), GUILayout.Height(smallButtonHeight));
        if (GUILayout.Button("Load this url on next launch", buttonStyle, GUILayout.Height(smallButtonHeight)))
        {
            LoadUrlOnNextLaunchPopup();
        }
        if (GUILayout.Button("Reset saved url", buttonStyle, GUILayout.Height(smallButtonHeight)))
        {
            ResetConfigUrlToLoad();
        }
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        GUILayout.EndArea();

        //setup scrollview size and position
        GUI.skin.verticalScrollbar.fixedWidth = scrollbarWidth * listWidthRatio;
        GUI.skin.verticalScrollbarThumb.fixedWidth = scrollbarWidth * listWidthRatio;
        // The scrollable content height is configDict.Count*(fieldHeight+4). For example, 20
        // entries with fieldHeight 50 gives 1080 pixels, which sets how far the list can scroll.
        scrollPosition = GUI.BeginScrollView(new Rect(0f, guiBeginHeight + headerHeight, listWidth, listHeight), scrollPosition, new Rect(0f, 0f, GetWidth(listWidthRatio - scrollBarWidthRatio), configDict.Count * (fieldHeight + 4)));
        GUILayout.BeginVertical("box");

        foreach (var kvp in configDict)
        {
            GUILayout.BeginHorizontal();
            key = kvp.Key;
            // Keys containing these markers are drawn as buttons; clicking one downloads the
            // campaign whose URL is the entry's value.
            if (key.Contains(@"ADS_CAMPAIGN") || key.Contains(@"LOCATION_CAMPAIGN"))
            {
                //campaign name
                if (GUILayout.Button(key, buttonStyle, GUILayout.Width(GetWidth(0.42f * listWidthRatio)), GUILayout.Height(fieldHeight)))
                {
                    ShowCampaign(key, kvp.Value);
                }
            }
            else
            {
                // key
                GUILayout.TextField(key, textFieldStyle, GUILayout.Width(GetWidth(0.42f * listWidthRatio)), GUILayout.Height(fieldHeight));
            }

            // value
            value = GUILayout.TextField(kvp.Value, textFieldStyle, GUILayout.Width(GetWidth(0.41f * listWidthRatio)), GUILayout.Height(fieldHeight));

            // edit
            if (GUILayout.Button("E", buttonStyle, GUILayout.Width(GetWidth(0.07f * listWidthRatio)), GUILayout.Height(fieldHeight)))
            {
                EditEntry(key, kvp.Value);
            }

            GUILayout.EndHorizontal();
            // When a value has changed, it is written back and the loop stops at once, so
            // enumeration does not go on over a collection that was just modified. Rows after this
            // one are drawn again in the next frame.
            if (value != kvp.Value)
            {
                configDict[key] = value;
                break;
            }
        }
        GUILayout.EndVertical();
        GUI.EndScrollView();

        // The edit area is 3.5 field heights tall, room for one row of text fields and one row of
        // buttons.
        GUILayout.BeginArea(new Rect(0, guiBeginHeight + headerHeight + listHeight, listWidth, (int)(3.5f * fieldHeight)));
        GUILayout.BeginVertical("box");
        GUILayout.BeginHorizontal();
        editedKey = GUILayout.TextField(editedKey, textFieldStyle, GUILayout.Height(fieldHeight), GUILayout.Width(GetWidth(0.49f * listWidthRatio)));
        editedValue = GUILayout.TextField(editedValue, textFieldStyle, GUILayout.Height(fieldHeight), GUILayout.Width(GetWidth(0.49f * listWidthRatio)));
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("EDIT/ADD", buttonStyle, GUILayout.Height(smallButtonHeight)))
        {
            // Takes effect immediately, adding the key or overwriting its value in configDict.
            AddToConfig(editedKey, editedValue);
        }
        if (GUILayout.Button("REMOVE", buttonStyle, GUILayout.Height(smallButtonHeight)))
        {
            // Only opens a confirmation popup; the key is removed later, after the "Remove" answer
            // has queued it in keysToRemove.
            RemoveConfirm(editedKey);
        }
        if (GUILayout.Button("Apply changes", buttonStyle, GUILayout.Height(smallButtonHeight)))
        {
            // The bool result is ignored; on failed validation or with no config loaded, nothing
            // changes except a debug log.
            ApplyChanges();
        }
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        GUILayout.EndArea();

        //restore box bg
        GUI.skin.box.normal.background = b;

        // Queued removals are applied here, after the foreach over configDict has ended.
        if (keysToRemove.Count > 0)
        {
            RemoveDictEntry();
        }

        if (keysToAdd.Count > 0)
        {
            AddDictEntry();
        }
    }

    private void DisplayLoadSaveButtons()
    {
        // Each control takes its Rect from buttonArranger, FirstButton for the first control and
        // NextButton for the rest, so reordering these calls moves the controls on screen.
        if (GUI.Button(buttonArranger.FirstButton(), "Load Test config", buttonStyle))
        {
            SwitchConfig(ConfigType.Test);
        }
        // The edited suffix is used the next time Load Test config is pressed and by IsTestConfig.
        testConfigSuffix = GUI.TextField(buttonArranger.NextButton(), testConfigSuffix, textFieldStyle);
        if (GUI.Button(buttonArranger.NextButton(), "Load Original config", buttonStyle))
        {
            SwitchConfig(ConfigType.Original);
        }
        if (GUI.Button(buttonArranger.NextButton(), "Load Production config", buttonStyle))
        {
            SwitchConfig(ConfigType.Production);
        }

        //save to file
        if (GUI.Button(buttonArranger.NextButton(), "Save to file", buttonStyle))
        {
            SaveConfigToFile();
        }

        //load from file
        if (GUI.Button(buttonArranger.NextButton(), "Load from file", buttonStyle))
        {
            LoadConfigFromFile();
        }

        //custom url load button
        if (GUI.Button(buttonArranger.NextButton(), "Load custom config", buttonStyle))
        {
            SwitchConfig(ConfigType.Custom);
        }

        //custom url text field
        Vector2 pos = buttonArranger.GetNextPosRatio();
        // Must come just before the TextField so the name is attached to that field.
        GUI.SetNextControlName(customConfigUrlName);
        customConfigUrlText = GUI.TextField(PluginManager.MakeRect(pos.x, pos.y, 1f - pos.x, buttonHeightRatio), customConfigUrlText, textFieldStyle);
        ClearCustomConfigUrlOnClick();
    }

    private void ShowCampaign(string campaignName, string campaignUrl)
    {
        // With an empty URL, nothing is downloaded and downloadingCampaingName keeps its previous
        // value.
        if (string.IsNullOrEmpty(campaignUrl))
        {
            if(PMLogger.DEBUG) PMLogger.Log("Can't show campaign. Campaign url is null!");
            return;
        }

        //add campaign name
        downloadingCampaingName = campaignName;

        // Base location that relative campaign paths are resolved against.
        string ftpUrl = PluginManager.GetLocalParameter("ftp_url"); //campaign
        if (PMLogger.DEBUG) PMLogger.Log("ShowCampaign: " + campaignUrl + ", xmlUrl: " + ftpUrl, this);

        // Absolute http and https URLs are downloaded as they are.
        if (campaignUrl.StartsWith("http://") || campaignUrl.StartsWith("https://"))
        {
            xmlDownloader.DownloadXml(campaignUrl);
        }
        else
        {
            // Drops a trailing slash so each loop step below removes exactly one path segment.
            if (ftpUrl.EndsWith("/"))
            {
                ftpUrl = ftpUrl.Substring(0, ftpUrl.LastIndexOf(@"/"));
            }

            // Each leading "/" or "../" strips one prefix from campaignUrl and one trailing
            // segment from ftpUrl. For example, a base ending "/a/b/" with "../c.xml" becomes a
            // base ending "/a" and "c.xml", which Path.Combine then joins.
            while (campaignUrl.StartsWith("/") || campaignUrl.StartsWith("../"))
            {
                campaignUrl = campaignUrl.Substring(campaignUrl.IndexOf("/") + 1);
                ftpUrl = ftpUrl.Substring(0, ftpUrl.LastIndexOf(@"/"));
            }

            xmlDownloader.DownloadXml(Path.Combine(ftpUrl, campaignUrl));
        }
    }

    // remove text from custom url text field
    private void ClearCustomConfigUrlOnClick()
    {
        //get current focused element
        if (Event.current.type.Equals(EventType.Repaint))
        {
            focusedGUIElemName = GUI.GetNameOfFocusedControl();
            if (focusedGUIElemName.Equals(customConfigUrlName) && customConfigUrlText.Equals(customConfigUrlDefault))
            {
                customConfigUrlText = string.Empty;
            }
        }
    }

    private void LoadUrlOnNextLaunchPopup()
    {
        // These labels must match the "Once" and "Always" cases in PopupButtonClicked.
        string[] buttons = { "Once", "Always" };
        PluginManager.ShowPopup("Load url on next launch", "Load config from current url on next launch", buttons);
        waitingForChoice = true;
    }

    private void SaveConfigUrlToLoadOnNextLaunch (string configUrl)
    {
        if (PMLogger.DEBUG) PMLogger.Log("SaveConfigUrlToLoadOnNextLaunch: " + configUrl + ", ALWAYS: " + AlwaysLoadSavedConfigUrl, PMLogLevel.NORMAL, this);
        // A null URL only logs a warning and shows no popup.
        if (configUrl != null)
        {
            // The first argument is the negation of AlwaysLoadSavedConfigUrl, so it is true for
            // the Once choice.
            PlatformPluginManager.SetNewStartConfigForTest(!AlwaysLoadSavedConfigUrl, configUrl);
            PluginManager.ShowPopup("Config url saved", "You can now quit the game and start again. The game will be loaded with config: " + configUrl + (AlwaysLoadSavedConfigUrl ? " - ALWAYS" : " - ONCE"), "OK");
        }
        else if (PMLogger.DEBUG) PMLogger.LogWarning("Config url is null!", this);
    }

    private void ResetConfigUrlToLoad()
    {
        // The confirmation popup names originalConfigUrl, the value read from the local xmlUrl
        // parameter.
        PlatformPluginManager.CancelNewStartConfigForTest();
        PluginManager.ShowPopup("Config url restored", "You can now quit the game and start again. The game will be loaded with config: " + originalConfigUrl, "OK");
    }

    /// <summary>
    /// Each case sets currentConfigUrl, then the file name is taken from it and a download is
    /// started; the list is emptied until the download succeeds.
    /// </summary>
    void SwitchConfig(ConfigType targetConfig)
    {
        switch (targetConfig)
        {
            case ConfigType.Original:
                currentConfigUrl = originalConfigUrl;
                if (PMLogger.DEBUG) PMLogger.Log("PLIST CONFIG: " + PluginManager.GetLocalParameter("xmlUrl"), PMLogLevel.HIGH, this);
                break;
            case ConfigType.Production:
                currentConfigUrl = configUrlProduction;
                break;
            case ConfigType.Test:
                // For example, production ".../config.xml" with suffix "_TEST" gives
                // ".../config.xml_TEST", using whatever suffix the text field holds.
                currentConfigUrl = configUrlProduction + testConfigSuffix;
                break;
            case ConfigType.Custom:
                // The stripped URL is also written back into the text field, so the user sees what
                // is loaded.
                customConfigUrlText = StripCdnFromUrl(customConfigUrlText);
                currentConfigUrl = customConfigUrlText;
                break;
        }
        // Save to file and Load from file use this name, so they follow the most recently selected
        // URL.
        fileName = GetFileName(currentConfigUrl);
        DownloadConfig(currentConfigUrl);
    }

    private string StripCdnFromUrl(string configUrl)
    {
        // Replace changes every "//cdn." occurrence, so "//cdn.x/" becomes "//x/".
        if (configUrl.Contains("//cdn."))
        {
            if(PMLogger.DEBUG) PMLogger.Log("Strip config url of 'cdn.': " + configUrl, this);
            return configUrl.Replace("//cdn.", "//");
        }
        return configUrl;
    }

    void DownloadConfig(string url)
    {
        if (PMLogger.DEBUG) PMLogger.Log("Download config: " + url, PMLogLevel.HIGH, this);
        // Cleared before the URL is checked, so even a rejected URL leaves the list empty.
        configDict.Clear();

        // Any URL beginning with "http" passes, which includes https.
        if (!url.StartsWith(@"http"))
        {
            ConfigDownloadFailed(url, "Provide config url starting with http://");
            return;
        }
        // The download result comes back through ConfigDownloaded or ConfigDownloadFailed, wired
        // in Awake.
        configDownloader.DownloadConfig(url);
    }

    void ConfigDownloaded(string url, XmlDocument xmlDoc)
    {
        if (PMLogger.DEBUG) PMLogger.Log("Config downloaded SUCCESSFULLY: " + url, PMLogLevel.HIGH, this);
        // Replaces the static document, so GetConfigDictionary and later saves work from the
        // downloaded XML.
        doc = xmlDoc;
        root = doc.DocumentElement;

        //reload config dictionary
        XmlNodeList configList = root.ChildNodes;
        foreach (XmlNode node in configList)
        {
            // Uses the indexer, so when two elements share a name the later one's text is kept.
            configDict[node.Name] = node.InnerText;
        }

        // Pushes the new values to PluginManager.RefreshConfig right away, as a plain Dictionary
        // copy.
        ApplyConfig(configDict);
    }

    void ConfigDownloadFailed(string url, string message)
    {
        string toLog = "Download of config FAILED!!! Config: " + url + "\n" + message;
        PMLogger.LogWarning(toLog, this);
        PluginManager.ShowPopup("Config download FAIL!", toLog, "OK");
    }

    void OnCampaignDownloaded(string url, Dictionary<string, string> dict)
    {
        if (PMLogger.DEBUG) PMLogger.Log("Campaign downloaded successfully: " + url, this);

        // Checked for null because the event has no subscribers until some other code attaches
        // one.
        if (CampaignDownloadedEvent != null)
        {
            CampaignDownloadedEvent(downloadingCampaingName, url, dict);
        }
    }

    void CampaignDownloadFailed(string url, string error)
    {
        if (PMLogger.DEBUG) PMLogger.LogWarning("Campaign download FAILED! Error: " + error + ". Campaign url: " + url, this);
        PluginManager.ShowPopup("Campaign download FAILED!", "Error: " + error + ". Campaign url: " + url, "OK");
    }

    bool IsTestConfig(string url)
    {
        // A null URL counts as not a test config.
        if (url != null && url.EndsWith(testConfigSuffix)) return true;
        return false;
    }

    void GetConfigUrls()
    {
        // The original URL comes from the local xmlUrl parameter, while the current one comes from
        // PlatformPluginManager.XmlUrl; both have "//cdn." removed.
        originalConfigUrl = StripCdnFromUrl(PluginManager.GetLocalParameter("xmlUrl"));
        currentConfigUrl = PlatformPluginManager.XmlUrl;
        currentConfigUrl = StripCdnFromUrl(currentConfigUrl);

        //determine curent config url
        if (IsTestConfig(currentConfigUrl))
        {
            configUrlTest = currentConfigUrl;
            // LastIndexOf removes only the trailing suffix: ".../config.xml_TEST" becomes
            // ".../config.xml".
            configUrlProduction = currentConfigUrl.Remove(currentConfigUrl.LastIndexOf(testConfigSuffix));
        }
        else
        {
            configUrlProduction = currentConfigUrl;
            configUrlTest = currentConfigUrl + testConfigSuffix;
        }

        if (PMLogger.DEBUG)
        {
            PMLogger.Log("Production config: " + configUrlProduction, PMLogLevel.NORMAL, this);
            PMLogger.Log("Test config: " + configUrlTest, PMLogLevel.NORMAL, this);
            PMLogger.Log("Current config: " + currentConfigUrl, PMLogLevel.HIGH, this);
            PMLogger.Log("Plist config: " + PluginManager.GetLocalParameter("xmlUrl"), PMLogLevel.HIGH, this);
        }

        //get filename
        fileName = GetFileName(currentConfigUrl);

        //get parent node we don't know if configDict will be loaded before this
        root = doc.DocumentElement;
    }

    string GetFileName(string url)
    {
        // Takes the text after the last "/": ".../dir/config.xml" gives "config.xml". With no
        // slash, LastIndexOf returns -1, so the whole string is returned.
        return url.Substring(url.LastIndexOf(@"/") + 1);
    }

    //store modified values, all entries should have valid key-value strings
    bool ApplyChanges()
    {
        // Stops before touching the XML if any key fails ValidateKeys, so an invalid key never
        // reaches CreateElement.
        if (!ValidateKeys())
        {
            return false;
        }

        root = doc.DocumentElement;
        //check if we have downloaded config
        if (root == null)
        {
            if(PMLogger.DEBUG) PMLogger.Log("Download config first!", this);
            return false;
        }

        
        root.RemoveAll(); // destroy old appstore/xml children and attributes

        // add children to appstore node (XML)
        foreach (KeyValuePair<string, string> entry in configDict)
        {
            // Every entry becomes an element named by its key, with attribute type="Standard" and
            // the value as its text, in configDict's sorted order.
            XmlElement elem = doc.CreateElement(entry.Key);
            elem.SetAttribute("type", "Standard");
            elem.InnerText = entry.Value;
            root.AppendChild(elem);                 // Appending the node to <appstore> node in document
        }

        // The parameterless overload reads the values back from the XML through
        // GetConfigDictionary, so PluginManager gets exactly what the document now holds.
        ApplyConfig();
        return true;
    }

    void ApplyConfig()
    {
        ApplyConfig(GetConfigDictionary());
    }

    void ApplyConfig(SortedDictionary<string, string> sortedDict)
    {
        // Copies the sorted dictionary into a plain Dictionary, the type RefreshConfig takes.
        ApplyConfig(new Dictionary<string, string>(sortedDict));
    }

    void ApplyConfig(Dictionary<string, string> dict)
    {
        PluginManager.RefreshConfig(dict);
    }

    //stores xml content to a file
    void SaveConfigToFile()
    {
        if (!ValidateKeys())
        {
            return;
        }

        //get parent node
        root = doc.DocumentElement;

        //check if we have downloaded config
        if (root == null)
        {
            if(PMLogger.DEBUG) PMLogger.Log("Download config first!", this);
        }
        else
        {
            //clear nodes from first save on
            while (root.ChildNodes.Count > 0)
            {
                root.RemoveChild(root.ChildNodes[0]);
            }

            //add new nodes 
            foreach (KeyValuePair<string, string> entry in configDict)
            {
                XmlElement elem = doc.CreateElement(entry.Key);
                elem.SetAttribute("type", "Standard");
                elem.InnerText = entry.Value;
                root.AppendChild(elem);                 // Appending the node to <appstore> node in document
            }
            // Writes the root element's XML under fileName through configDownloader. The rebuilt
            // values are not passed to PluginManager here.
            configDownloader.SaveConfigToFile(fileName, root.OuterXml);
        }
    }

    //loads xml content from a file
    void LoadConfigFromFile()
    {
        // Reads the file named after the current config URL; a null result leaves the document and
        // list unchanged.
        XmlDocument loadedDoc = configDownloader.LoadConfigFromFile(fileName);
        if (loadedDoc != null)
        {
            // Cleared before filling, so keys missing from the file disappear from the list.
            configDict.Clear();
            doc = loadedDoc;
            root = doc.DocumentElement;
            XmlNodeList configList = root.ChildNodes;
            foreach (XmlNode node in configList)
            {
                configDict[node.Name] = node.InnerText;
            }
            if (PMLogger.DEBUG) PMLogger.Log("Config loaded from file SUCCESSFULLY: " + fileName, this);
            // Applies the file's values to PluginManager, read back from the new document.
            ApplyConfig();
        }
    }

    //checks if new keys are not empty or start with a number
    bool ValidateKeys()
    {
        // Copied into a list so each key can be reported by its index.
        List<string> keys = new List<string>(configDict.Keys);

        for (int i = 0; i < keys.Count; i++)
        {
            if (string.IsNullOrEmpty(keys[i]))
            {
                if(PMLogger.DEBUG) PMLogger.Log("The key with index " + i + " is empty.", this);
                return false;
            }

            // Only the first character is checked here; any other invalid characters are caught by
            // the encoding test below.
            if (char.IsNumber(keys[i][0]))
            {
                if(PMLogger.DEBUG) PMLogger.Log("The key " + keys[i] + " starts with a number, which is not allowed.", this);
                return false;
            }

            // EncodeLocalName escapes characters that are not allowed in an XML name, such as "my
            // key" becoming "my_x0020_key", so any change means the key cannot be used as an
            // element name.
            if (XmlConvert.EncodeLocalName(keys[i]) != keys[i])
            {
                if(PMLogger.DEBUG) PMLogger.Log("The key " + keys[i] + " is not a valid XML name.", this);
                return false;
            }
        }
        return true;
    }

    public string GetConfigXML()
    {
        // Requires a loaded config, since root is null until a download or file load sets it.
        return root.OuterXml;
    }

    public static Dictionary<string, string> GetConfigDictionary()
    {
        // Static and built from the shared document rather than from configDict. When element
        // names repeat, the first occurrence is kept and the rest are only logged.
        Dictionary<string, string> newConfigDict = new Dictionary<string, string>();
        root = doc.DocumentElement;
        XmlNodeList configList = root.ChildNodes;
        foreach (XmlNode node in configList)
        {
            if (!newConfigDict.ContainsKey(node.Name))
            {
                newConfigDict.Add(node.Name, node.InnerText);
            }
            else
            {
                if (PMLogger.DEBUG) PMLogger.Log("PMConfigEditorGUI : The key " + node.Name + " already exists.");
            }
        }
        if(PMLogger.DEBUG) PMLogger.Log("PMConfigEditorGUI : Config dictionary LOADED. Entries: " + newConfigDict.Count);

        return newConfigDict;
    }

    // edit or delete controls
    void EditEntry(string key, string value)
    {
        // Only fills the edit fields; nothing changes until EDIT/ADD or REMOVE is pressed.
        editedKey = key;
        editedValue = value;
    }

    void RemoveConfirm(string key)
    {
        // Kept until the popup is answered, because the answer arrives later through
        // PopupButtonClicked.
        keyToRemove = key;
        waitingForChoice = true;
        PluginManager.ShowPopup("Remove key", "Really remove '" + key + "'?", new string[] { "Remove", "Cancel" });
    }

    void PopupButtonClicked(string button)
    {
        // Popups not opened by this class are ignored, as are labels with no case below, which
        // leave waitingForChoice set.
        if (!waitingForChoice) return;

        switch (button)
        {
            case "Always":
                AlwaysLoadSavedConfigUrl = true;
                waitingForChoice = false;
                SaveConfigUrlToLoadOnNextLaunch(currentConfigUrl);
                break;
            case "Once":
                AlwaysLoadSavedConfigUrl = false;
                waitingForChoice = false;
                SaveConfigUrlToLoadOnNextLaunch(currentConfigUrl);
                break;
            case "Remove":
                // An empty key returns without clearing waitingForChoice, so a later answer can
                // still be handled.
                if (string.IsNullOrEmpty(keyToRemove)) return;
                // Only queued; the entry is removed after the list has been drawn in
                // DisplayConfigScrollView.
                keysToRemove.Add(keyToRemove);
                keyToRemove = string.Empty;
                waitingForChoice = false;
                break;
            case "Cancel":
                waitingForChoice = false;
                break;
        }
    }

    void RemoveDictEntry()
    {
        for (int i = 0; i < keysToRemove.Count; i++)
        {
            if(PMLogger.DEBUG) PMLogger.Log("Remove: " + keysToRemove[i], this);
            // Removing a key that is not present does nothing.
            configDict.Remove(keysToRemove[i]);
        }
        keysToRemove.Clear();
    }

    void AddDictEntry()
    {
        foreach (var kp in keysToAdd)
        {
            // Keys already in configDict are not overwritten; they only log a warning.
            if (!configDict.ContainsKey(kp.Key))
            {
                if(PMLogger.DEBUG) PMLogger.Log("AddDictEntry: " + kp.Key + ", " + kp.Value, this);
                configDict.Add(kp.Key, kp.Value);
            }
            else
            {
                PMLogger.LogWarning("Key: " + kp.Key + " already in config, can't add!", this);
            }
        }
        // Emptied after each pass, so queued entries are merged once.
        keysToAdd.Clear();
    }

    //modify values and the main XmlDocument
    void AddToConfig(string key, string value)
    {
        // The popup text depends on whether the key existed before the assignment below.
        if (!configDict.ContainsKey(key))
        {
            PluginManager.ShowPopup("Added entry", "Added key '" + key + "' with value '" + value + "'.", "OK");
            if (PMLogger.DEBUG) PMLogger.Log("Added: " + key + " - " + value, this);
        }
        else
        {
            PluginManager.ShowPopup("Value changed", "The key '" + key + "' has new value '" + value + "'.", "OK");
            if(PMLogger.DEBUG) PMLogger.Log("The key '" + key + "' has new value '" + value + "'.", this);
        }

        // The indexer adds a new key or overwrites an existing one; this runs from the edit area
        // after the row loop has finished.
        configDict[key] = value;

        //scroll to new entry
        int i = 0;
        // Finds the key's position in sorted order, which is its row position in the list.
        foreach (var kp in configDict)
        {
            if (kp.Key.Equals(key)) break; //found entry
            i++;
        }
        // Scrolls so the entry is at the top: the third key (i = 2) with fieldHeight 50 gives y =
        // 2*54 = 108.
        scrollPosition = new Vector2(0, i * (fieldHeight + 4));
    }

    //GUI
    int GetWidth(float screenWidthPortion)
    {
        // Converts a fraction of the screen width to pixels through PMUtils.
        return PMUtils.GetPixelWidth(screenWidthPortion);
    }

    int GetHeight(float screenHeightPortion)
    {
        return PMUtils.GetPixelHeight(screenHeightPortion);
    }

    void CreateStyles()
    {
        // Each style is made from the current skin's style, so these have to be rebuilt from
        // within OnGUI.
        buttonStyle = PMUtils.CreateStyle(GUI.skin.button);
        textFieldStyle = PMUtils.CreateStyle(GUI.skin.textField);
        labelStyle = PMUtils.CreateStyle(GUI.skin.label);

        //calculate sizes for screen in portrait mode
        guiBeginHeight = GetHeight(guiBeginHeightRatio);
        smallButtonHeight = GetHeight(smallButtonHeightRatio);
        fieldHeight = GetHeight(fieldHeightRatio);
        labelWidth = GetWidth(labelWidthRatio);
        headerHeight = GetHeight(headerHeightRatio);
        listWidth = GetWidth(listWidthRatio);
        listHeight = GetHeight(listHeightRatio);
        scrollbarWidth = GetWidth(scrollBarWidthRatio);

        // Keeps the arranger's layout in step with the recomputed screen sizes.
        buttonArranger.SetParameters(buttonsInRow, buttonHeightRatio, buttonsStartHeightRatio);
    }
}
