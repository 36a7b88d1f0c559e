using UnityEngine;

// Delegates, enums and provider interfaces shared by the Plugin Manager and its providers.

public delegate void AdAction();
public delegate void AdActionString(string value);
public delegate void AdActionDoubleString(string first, string second);
public delegate void AdActionTripleString(string first, string second, string third);
public delegate void AdActionInt(int value);
public delegate void AdAction<T1, T2>(T1 first, T2 second);

public enum BannerPosition { bottom_center, bottom_left, bottom_right, up_center, up_left, up_right }

public enum PMVideoAvailability { after_cache }

public enum PMAdType { interstitial, banner, video }

public enum PMImpressionType { more_games_banner, more_games_icon }

public interface IProvider {
    bool IsProviderEnable { get; set; }
    event AdAction FalseBackFromBackgroundEvent;
    void Initialize(Transform parent, string[] ids);
}

public interface IAdsProvider {
    event AdAction AdFailEvent;
    event AdAction EndOfAdEvent;
    event AdAction EndOfMoreGamesEvent;
    bool ShowAd(string variant);
    bool ShowMoreGames(string variant);
    bool IsAdShowed { get; }
}

public interface IBannerProvider {
    bool ShowBanner(BannerPosition bannerPosition);
    bool HideBanner();
    bool IsBannerShowed { get; }
}

public interface IKillShowedAd {
    void KillShowedAd();
}

public interface ICachedInterstitial {
    void CacheInterstitial(string variant);
    bool IsInterstitialCached();
}

public interface IVideoAds {
    event AdActionInt VideoWatchedWithSuccessEvent;
    event AdAction FailWhileWathchingVideoEvent;
    event AdAction VideoWatchingCaneceledEvent;
    bool IsVideoAvailable();
    void CacheVideo(string variant);
    void ShowVideoForCoin(string variant);
    PMVideoAvailability Availability { get; }
    bool IsVideoEnable { get; set; }
}

public interface IInterstitialTracking {
    event AdActionDoubleString GetInterstitialRequestEvent;
    event AdActionString InterstitialCachedSuccessfulEvent;
    event AdActionString InterstitialCachedFailEvent;
    event AdActionString InterstitialClickedEvent;
    event AdActionString InterstitialDisplayEvent;
}

public interface IVideoTracking {
    event AdActionDoubleString GetVideoRequestEvent;
    event AdActionString VideoCachedSuccessfulEvent;
    event AdActionString VideoCachedFailEvent;
    event AdActionString VideoClickEvent;
    event AdActionString VideoDisplayEvent;
}

public interface IPopupWithIcon {
    event AdAction DisableAllTouchesEvent;
    event AdAction EnableAllTouchesEvent;
    event AdActionString ClickButtonEvent;
    void Initialize(Transform parent, string[] apps);
    void ShowPopup(string appId, string title, string message, string[] buttons);
}

public interface IPopupWithImg {
    event AdAction DisableAllTouchesEvent;
    event AdAction EnableAllTouchesEvent;
    event AdAction FalseBackFromBackgroundEvent;
    event AdActionString ClickButtonEvent;
    void Initialize(Transform parent);
    void ShowPopup(string imgUrl, string title, string message, string[] buttons);
}

namespace PM {
    public delegate void PMAction();
    public delegate void PMAction<T1, T2>(T1 first, T2 second);
}
