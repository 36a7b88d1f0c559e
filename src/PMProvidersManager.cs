using System.Collections.Generic;
using UnityEngine;
using PM.Utils;

/// <summary>
/// A provider configured in the local settings: its name, ids and platform.
/// </summary>
public class PMProvider {
    public string name;
    public string[] ids;
    public RuntimePlatform platform;

    public PMProvider(string name, string[] ids, RuntimePlatform platform) {
        this.name = name;
        this.ids = ids;
        this.platform = platform;
    }
}

/// <summary>
/// Keeps the providers of the local settings ("providers_&lt;platform&gt;" = "NAME:id1,id2;NAME2:id") and creates,
/// as its children, those of the running platform; their events are handed on to the PluginManager.
/// </summary>
public class PMProvidersManager : MonoBehaviour {

    private const string providersKeyPrefix = "providers_";

    private Dictionary<string, PMProvider> providersData = new Dictionary<string, PMProvider>();
    private Dictionary<string, IProvider> providers = new Dictionary<string, IProvider>();

    public IProvider this[string providerName] {
        get {
            IProvider provider;
            return providers.TryGetValue(providerName, out provider) ? provider : null;
        }
    }

    public Dictionary<string, IProvider> GetProviders() {
        return providers;
    }

    public Dictionary<string, PMProvider> GetProvidersData() {
        return providersData;
    }

    public void Initialize(RuntimePlatform platform) {
        gameObject.name = "PMProvidersManager";
        ReadProvidersData(platform);

        foreach (PMProvider data in providersData.Values) {
            if (data.platform == platform) {
                CreateProvider(data);
            }
        }

        AndroidEtceteraProvider popups = AddChild<AndroidEtceteraProvider>("EtceteraProvider");
        popups.FalseBackFromBackgroundEvent += PluginManager.OnFalseBackFromBackground;
        popups.PopupButtonClickEvent += PluginManager.OnPopupButtonClick;
        popups.Initialize(transform);

        if (platform == RuntimePlatform.Android) {
            AddChild<AndroidStoreKitProvider>("StoreKitProvider").Initialize(transform);
        } else if (platform == RuntimePlatform.IPhonePlayer) {
            IPopupWithIcon popupWithIcon = AddChild<IOSPopupWithIcon>("PopupWithIcon");
            popupWithIcon.DisableAllTouchesEvent += PluginManager.OnDisableAllTouches;
            popupWithIcon.EnableAllTouchesEvent += PluginManager.OnEnableAllTouches;
            popupWithIcon.Initialize(transform, SplitIds(PluginManager.GetLocalParameter("popupAppIds")));

            IPopupWithImg popupWithImg = AddChild<IOSPopupWithImg>("PopupWithImg");
            popupWithImg.DisableAllTouchesEvent += PluginManager.OnDisableAllTouches;
            popupWithImg.EnableAllTouchesEvent += PluginManager.OnEnableAllTouches;
            popupWithImg.FalseBackFromBackgroundEvent += PluginManager.OnFalseBackFromBackground;
            popupWithImg.Initialize(transform);

            AddChild<IOSiCloudProvider>("iCloudProvider").Initialize(transform);
            AddChild<IOSPauseCollector>("PauseCollector");
        }
    }

    private void ReadProvidersData(RuntimePlatform current) {
        foreach (KeyValuePair<string, string> parameter in PlatformPluginManager.GetLocalParameters()) {
            if (!parameter.Key.StartsWith(providersKeyPrefix)) {
                continue;
            }
            RuntimePlatform platform = (RuntimePlatform)System.Enum.Parse(typeof(RuntimePlatform), parameter.Key.Substring(providersKeyPrefix.Length));
            foreach (string entry in parameter.Value.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries)) {
                string[] parts = entry.Split(':');
                string name = parts[0].Trim();
                if (!providersData.ContainsKey(name) || platform == current) {
                    providersData[name] = new PMProvider(name, SplitIds(parts.Length > 1 ? parts[1] : string.Empty), platform);
                }
            }
        }
    }

    private static string[] SplitIds(string ids) {
        return ids.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
    }

    private T AddChild<T>(string childName) where T : Component {
        T child = new GameObject(childName).AddComponent<T>();
        child.transform.parent = transform;
        return child;
    }

    private void CreateProvider(PMProvider data) {
        IProvider provider = null;
        switch (data.name) {
            case "AL":
                provider = AddChild<AndroidAppLovinProvider>(data.name);
                break;
            case "EB":
                provider = AddChild<AndroidEverbadgeProvider>(data.name);
                break;
            case "MZ":
                provider = AddChild<IOSPMWKTagsProvider>(data.name);
                break;
            case "PW":
                provider = AddChild<IOSPushwooshProvider>(data.name);
                break;
        }
        if (provider == null) {
            PMLogger.LogWarning("No provider for " + data.name + " on " + data.platform, this);
            return;
        }

        provider.FalseBackFromBackgroundEvent += PluginManager.OnFalseBackFromBackground;
        if (provider is IAdsProvider) {
            (provider as IAdsProvider).EndOfAdEvent += PluginManager.OnEnableAllTouches;
            (provider as IAdsProvider).EndOfMoreGamesEvent += PluginManager.OnEnableAllTouches;
        }
        if (provider is IVideoAds) {
            IVideoAds video = provider as IVideoAds;
            video.VideoWatchedWithSuccessEvent += PluginManager.OnVideoWatchedWithSuccess;
            video.FailWhileWathchingVideoEvent += PluginManager.OnFailWhileWatchingVideo;
            video.VideoWatchingCaneceledEvent += PluginManager.OnVideoWatchingCancelled;
        }
        if (provider is IInterstitialTracking) {
            (provider as IInterstitialTracking).InterstitialDisplayEvent += tag => PMActivityTracker.LastAdDisplayed = "interstitial " + tag;
        }
        if (provider is IVideoTracking) {
            (provider as IVideoTracking).VideoDisplayEvent += tag => PMActivityTracker.LastAdDisplayed = "video " + tag;
        }

        provider.Initialize(transform, data.ids);
        providers[data.name] = provider;
    }
}
