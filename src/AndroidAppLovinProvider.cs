/*
 * Bridges the AppLovin SDK to the plugin's ad interfaces for three ad types: interstitials, a
 * banner and rewarded videos. Calls go out to the static AppLovin API, and results come back as
 * string codes to onAppLovinEventReceived, which routes each code to a handler. The handlers
 * update private flags and raise this class's C# events. ShowAd and CacheInterstitial share the
 * hasCachedInterstitial and whileCachingInterstitial flags with the interstitial handlers, and the
 * video methods share isVideoAdCached, whileCaching and videoForCoinShowed in the same way.
 * Initialize must run before any other call, because it sets the SDK key and registers the
 * listener.
 */
using UnityEngine;
using System.Collections;
using PM.Utils;

public class AndroidAppLovinProvider : MonoBehaviour, IProvider, IAdsProvider, IBannerProvider, IKillShowedAd, IVideoAds, ICachedInterstitial, IVideoTracking, IInterstitialTracking {
    /// <summary>
    /// True from the moment ShowAd starts an interstitial until a hide, click, failure, video end
    /// or KillShowedAd clears it. It gates every EndOfAdEvent raised by the SDK handlers.
    /// </summary>
    private bool isAdShow;
    private bool isBannerShow;
    private bool hasCachedInterstitial;
    private bool whileCachingInterstitial;
    /// <summary>
    /// Set only while a rewarded video started by ShowVideoForCoin is playing. Only while it is set
    /// does a video end pay out, or a failure get reported to the player.
    /// </summary>
    private bool videoForCoinShowed;
    private bool whileCaching;
    private bool isVideoAdCached;
    private bool isProviderEnable = true;

    public event AdAction FalseBackFromBackgroundEvent;

    /// <summary>
    /// Raised on an ad click and at the end of a rewarded video, before the other events for that
    /// action.
    /// </summary>
    private void OnFalseBackFromBackground() {
        if (FalseBackFromBackgroundEvent != null) {
            FalseBackFromBackgroundEvent();
        }
    }

    public event AdAction AdFailEvent;

    private void OnAdFail() {
        if (AdFailEvent != null) {
            AdFailEvent();
        }
    }

    public event AdAction EndOfAdEvent;

    private void OnEndOfAd() {
        if (EndOfAdEvent != null) {
            EndOfAdEvent();
        }
    }

    public event AdAction EndOfMoreGamesEvent;

    private void OnEndOfMoreGames() {
        if (EndOfMoreGamesEvent != null) {
            EndOfMoreGamesEvent();
        }
    }

    public event AdAction BannerHideEvent;
    public event AdAction BannerIsNotShownEvent;

    private void OnBannerHide() {
        if (BannerHideEvent != null) {
            BannerHideEvent();
        }
    }

    private void OnBannerNotShown() {
        if (BannerIsNotShownEvent != null) {
            BannerIsNotShownEvent();
        }
    }

    public event AdActionString ClickOnBannerEvent;

    private void ClickOnBanner() {
        if (ClickOnBannerEvent != null) {
            ClickOnBannerEvent("AL");
        }
    }

    /// <summary>
    /// The SDK delivers its events here by name, and Initialize registers "AppLovinProvider" as the
    /// listener. The tests do not use else, but the codes are all different, so at most one handler
    /// runs. An unknown code is only logged.
    /// </summary>
    public void onAppLovinEventReceived(string evt) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("PM_AppLovin EVENT: " + evt);
        }

        if (evt == "HIDDENINTER") {
            AdWasHidden(evt);
        }

        if (evt == "CLICKED") {
            AdWasClicked(evt);
        }

        if (evt == "LOADFAILED") {
            AdDidFail(evt);
        }

        if (evt == "LOADEDBANNER") {
            BannerDidLoad(evt);
        }

        if (evt == "LOADEDINTER") {
            InterestitalDidLoad(evt);
        }

        if (evt == "LOADINTERFAILED") {
            InterstitialFailedToLoad(evt);
        }

        if (evt == "DISPLAYEDINTER") {
            InterstitialDisplayed(evt);
        }

        //videos
        if (evt == "LOADEDREWARDED") {
            VideoAdDidLoad(evt);
        }

        if (evt == "LOADREWARDEDFAILED") {
            VideoAdLoadFailed(evt);
        }

        if (evt == "VIDEOBEGAN") {
            VideoPlaybackBegin(evt);
        }

        if (evt == "VIDEOSTOPPED") {
            VideoPlaybackEnd(evt);
        }
    }

    //inter events
    public void AdWasDisplayed(string text) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("PM_AppLovin AdWasDisplayed = " + text);
        }
    }

    /// <summary>
    /// A hide with no interstitial shown through ShowAd changes nothing and raises no EndOfAdEvent.
    /// </summary>
    public void AdWasHidden(string text) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("PM_AppLovin AdWasHidden = " + text);
        }

        if (isAdShow) {
            hasCachedInterstitial = false;
            OnEndOfAd();
            isAdShow = false;
        }
    }

    public void AdWasClicked(string text) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("PM_AppLovin AdWasClicked = " + text);
        }

        // Raised on every click, even when no interstitial is marked as showing.
        OnFalseBackFromBackground();

        // A click closes the interstitial in this bookkeeping, so a later HIDDENINTER finds
        // isAdShow false and does not raise EndOfAdEvent a second time.
        if (isAdShow) {
            hasCachedInterstitial = false;
            OnEndOfAd();
            isAdShow = false;
            OnInterstitialClickedEvent("AL");
        }
    }

    public void AdDidFail(string text) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("PM_AppLovin AdDidFail = " + text);
        }

        // Any load failure ends a pending interstitial preload, so that CacheInterstitial can
        // request a new one.
        if (whileCachingInterstitial) {
            whileCachingInterstitial = false;
            hasCachedInterstitial = false;
        }

        // A single failure code is shared by all ad types, so it is assigned by priority: banner
        // first, then a showing interstitial, then video. If a banner and an interstitial are both
        // marked as showing, only the banner is notified and isAdShow stays true.
        if (isBannerShow) {
            isBannerShow = false;
            OnBannerNotShown();
        } else if (isAdShow) {
            //inter
            hasCachedInterstitial = false;
            isAdShow = false;
            OnAdFail();
        } else {
            //video
            VideoAdDidFail(text);
        }
    }

    public void BannerDidLoad(string text) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("PM_AppLovin BannerDidLoad = " + text);
        }

        // HideBanner may have run while the banner was loading. Hiding again here keeps a late
        // load from putting the banner on screen.
        if (!isBannerShow) {
            AppLovin.HideAd();
        }
    }

    public void InterestitalDidLoad(string text) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("PM_AppLovin InterestitalDidLoad = " + text);
        }

        OnInterstitialCachedSuccessfulEvent("AL");

        whileCachingInterstitial = false;
        hasCachedInterstitial = true;
    }

    public void InterstitialFailedToLoad(string text) {
        PMLogger.Log("PM_AppLovin Failed To load Interstitial event: " + text);
        OnInterstitialCachedFailEvent("AL");
        whileCachingInterstitial = false;
        hasCachedInterstitial = false;
    }

    public void InterstitialDisplayed(string text) {
        PMLogger.Log("PM_AppLovin Interstitial Displayed = " + text);
        OnInterstitialDisplayEvent("AL");
        // The interstitial has been used up once it is displayed, so the next ShowAd starts a new
        // preload.
        hasCachedInterstitial = false;

    }

    public void AdDidLoad(string text) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("PM_AppLovin AdDidLoad = " + text);
        }
    }


    ////video events
    public void VideoAdDidFail(string text) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("PM_AppLovin VideoAdDidFail = " + text);
        }

        // A failure while nothing reward-bearing is playing is not reported to listeners. In both
        // cases whileCaching is cleared, so CacheVideo can retry.
        if (videoForCoinShowed) {
            videoForCoinShowed = false;
            OnFailWhileWathchingVideo();

        }
        whileCaching = false;
    }

    public void VideoAdDidLoad(string text) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("PM_AppLovin VideoAdDidLoad = " + text);
        }

        isVideoAdCached = true;
        whileCaching = false;

        OnVideoCachedSuccessfulEvent("AL");
    }

    public void VideoAdLoadFailed(string text) {
        PMLogger.Log("PM_AppLovin VideoLoadFailed = " + text);
        whileCaching = false;
        isVideoAdCached = false;
        OnVideoCachedFailEvent("AL");
    }

    public void VideoPlaybackBegin(string text) {
        // Once playback starts, the loaded video counts as used, and IsVideoAvailable reports
        // false until another load finishes.
        isVideoAdCached = false;
        if (PMLogger.DEBUG) {
            PMLogger.Log("PM_AppLovin VideoPlaybackBegin = " + text);
        }
        OnVideoDisplayEvent("AL");
    }

    public void VideoPlaybackEnd(string text) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("PM_AppLovin VideoPlaybackEnd = " + text);
        }
        isVideoAdCached = false;

        if (isAdShow) {
            isAdShow = false;
            OnEndOfAd();
        }

        if (videoForCoinShowed) {
            OnFalseBackFromBackground();
            videoForCoinShowed = false;
            // The reward is worked out once and then reused. pointsForVideo starts at -1, so the
            // first completed video reads the remote parameter. If that parameter is "5", this
            // video and every later one pay 5; if it is empty, "0" or "abc", they pay 1. Later
            // changes to the parameter are not picked up.
            if (pointsForVideo <= 0) {
                pointsForVideo = CalculatePointsForVideo();
            }
			OnVideoWatchedWithSuccess(pointsForVideo);
        }
    }

    /// <summary>
    /// Sets the SDK key from the first entry of ids, then initialises the SDK. Verbose SDK logging
    /// follows the debug flag.
    /// </summary>
    public void Initialize(Transform parent, string[] ids) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("Start AppLovin Initialization");
        }

        if (parent != null) {
            transform.parent = parent;
        }

        // The name must stay the same as the listener name passed to SetUnityAdListener below,
        // because that name is how the SDK's events reach onAppLovinEventReceived.
        gameObject.name = "AppLovinProvider";

        AppLovin.SetSdkKey(ids[0]);
        AppLovin.InitializeSdk();

        if (PMLogger.DEBUG) {
            AppLovin.SetVerboseLoggingOn("true");
        } else {
            AppLovin.SetVerboseLoggingOn("false");
        }


        AppLovin.SetUnityAdListener("AppLovinProvider");

        if (PMLogger.DEBUG) {
            PMLogger.Log("End AppLovin Initialization");
        }

    }

    public void Initialize(string[] ids) {
        Initialize(null, ids);
    }

    /// <summary>
    /// Returns true only if a preloaded interstitial is shown. Otherwise it starts a preload
    /// (unless one is already running) and returns false, so the caller has to try again later. The
    /// cache flag is cleared before the show, so a second call cannot show the same ad again.
    /// </summary>
    public bool ShowAd(string variant) {
        if (hasCachedInterstitial) {
            isAdShow = true;
            hasCachedInterstitial = false;
            AppLovin.ShowInterstitial();
            return true;
        } else {
            CacheInterstitial(variant);
            return false;
        }
    }

    public bool ShowMoreGames(string variant) {
        return ShowAd(variant);
    }

    /// <summary>
    /// Each listed position is sent to the SDK as a fixed pair of values. A position not listed
    /// here still sets isBannerShow and returns true, but calls nothing. The flag is set before the
    /// call, so BannerDidLoad and AdDidFail treat the banner as wanted.
    /// </summary>
    public bool ShowBanner(BannerPosition bannerPosition) {
        Debug.Log("PM_AppLovin ShowBanner: " + bannerPosition.ToString());
        isBannerShow = true;
        if (bannerPosition == BannerPosition.bottom_center) {
            AppLovin.ShowAd(-10000, -50000);
        } else if (bannerPosition == BannerPosition.bottom_left) {
            AppLovin.ShowAd(-20000, -50000);
        } else if (bannerPosition == BannerPosition.bottom_right) {
            AppLovin.ShowAd(-30000, -50000);
        } else if (bannerPosition == BannerPosition.up_center) {
            AppLovin.ShowAd(-10000, -40000);
        } else if (bannerPosition == BannerPosition.up_left) {
            AppLovin.ShowAd(-20000, -40000);
        } else if (bannerPosition == BannerPosition.up_right) {
            AppLovin.ShowAd(-30000, -40000);
        }

        return true;
    }

    /// <summary>
    /// Returns false, and raises no event, when the banner is not marked as shown.
    /// </summary>
    public bool HideBanner() {
        if (isBannerShow) {
            isBannerShow = false;
            AppLovin.HideAd();
            OnBannerHide();
            return true;
        }
        return false;
    }

    public bool IsAdShowed {
        get { return isAdShow; }
    }

    public bool IsBannerShowed {
        get { return isBannerShow; }
    }

    public bool IsProviderEnable {
        get {
            return isProviderEnable;
        }
        set {
            isProviderEnable = value;
        }
    }

    private bool isBannerEnable = true;

    public bool IsBannerEnable {
        get { return isBannerEnable; }
        set { isBannerEnable = value; }
    }

    private bool isCached = true;

    public bool IsCached {
        get { return isCached; }
    }

    public void CacheInterstitial(string variant) {
        // Guards against duplicate requests. The request event is raised and a preload started
        // only when nothing is cached and no load is in progress; the flags are cleared again by
        // the load and fail handlers.
        if (!hasCachedInterstitial && !whileCachingInterstitial) {
            OnGetInterstitialRequestEvent("AL", variant);
            whileCachingInterstitial = true;
            AppLovin.PreloadInterstitial();
        }
    }

    public bool IsInterstitialCached() {
        return hasCachedInterstitial;
    }

    /// <summary>
    /// Ends the interstitial in local state and notifies listeners. It does not ask the SDK to
    /// close anything.
    /// </summary>
    public void KillShowedAd() {
        if (isAdShow) {
            isAdShow = false;
            OnEndOfAd();
        }
    }

    private int pointsForVideo = -1;

    private int CalculatePointsForVideo() {
        if (PMLogger.DEBUG) {
            Debug.Log("PM_AppLovin CalculatePointsForVideo ");
        }
        int points;
        // A positive integer in the remote parameter wins. Anything else gives 1, so a reward is
        // never zero or negative.
        if (!string.Equals(PluginManager.GetRemoteParameter("AL_POINTS_FOR_VIDEO"), System.String.Empty) &&
        int.TryParse(PluginManager.GetRemoteParameter("AL_POINTS_FOR_VIDEO"), out points) &&
            points > 0) {
            return points;
        }
        return 1;
    }

    public event AdActionInt VideoWatchedWithSuccessEvent;
    public event AdAction FailWhileWathchingVideoEvent;
    public event AdAction VideoWatchingCaneceledEvent;

    private void OnVideoWatchedWithSuccess(int points) {
        if (VideoWatchedWithSuccessEvent != null) {
            VideoWatchedWithSuccessEvent(points);
        }
    }

    private void OnFailWhileWathchingVideo() {
        if (FailWhileWathchingVideoEvent != null) {
            FailWhileWathchingVideoEvent();
        }
    }

    public PMVideoAvailability Availability {
        get { return PMVideoAvailability.after_cache; }
    }

    ///////// VideoCache Block ////////////////////
    private bool isVideoEnable = true;

    public bool IsVideoEnable {
        get { return isVideoEnable; }
        set { isVideoEnable = value; }
    }

    /// <summary>
    /// Reports only whether a loaded video is waiting. A load in progress still returns false.
    /// </summary>
    public bool IsVideoAvailable() {
        if (PMLogger.DEBUG) {
            PMLogger.Log("PM_AppLovin IsVideoAvailable: isVideoAdCached ->" + isVideoAdCached +" whileCaching -> "+ whileCaching);
        }
        return isVideoAdCached;
    }

    public void CacheVideo(string variant) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("PM_AppLovin CacheVideo: isVideoAdCached ->" + isVideoAdCached + " whileCaching -> " + whileCaching);
        }
        // The same guard as CacheInterstitial, applied to the video flags: at most one rewarded
        // load is in progress at a time, and none starts while a video is already loaded.
        if (!isVideoAdCached && !whileCaching) {
            OnGetVideoRequestEvent("AL", variant);
            PMLogger.Log("PM_AppLovin CacheVideoAd ");
            whileCaching = true;
            AppLovin.LoadRewardedInterstitial();
        }
    }

    public void ShowVideoForCoin(string variant) {
        PMLogger.Log(string.Format("-----> ShowVideoForCoin: isVideoAdCached: {0}, whileCaching {1}", isVideoAdCached, whileCaching));
        // The cached flag is cleared and the reward flag set before the SDK call, so the playback
        // handlers see a reward-bearing video.
        if (isVideoAdCached) {
            isVideoAdCached = false;
            videoForCoinShowed = true;
            if (PMLogger.DEBUG) {
                PMLogger.Log("SHOW PM_AppLovin VIDEO FOR COIN YEAH");
            }
            AppLovin.ShowRewardedInterstitial();
        } else {
            // With no video ready, a load is started for next time, and this call is reported as
            // failed.
            if (!whileCaching) {
                CacheVideo(variant);
            }
            StartCoroutine(WaitBeforeFailWatching());
        }
    }

    /// <summary>
    /// Waits until the end of the current frame before raising the failure, so listeners hear about
    /// it after ShowVideoForCoin has returned, not during the call. The coroutine runs on this
    /// component, so it needs the GameObject to be active.
    /// </summary>
    private IEnumerator WaitBeforeFailWatching(){
        yield return new WaitForEndOfFrame();
        OnFailWhileWathchingVideo();
    }

    public event AdActionString VideoCachedSuccessfulEvent;
    public event AdActionString VideoCachedFailEvent;
    public event AdActionString VideoClickEvent;
    public event AdActionString VideoDisplayEvent;
    public event AdActionDoubleString GetVideoRequestEvent;

    /// <summary>
    /// Each raiser checks for subscribers before invoking. Callers in this class always pass "AL"
    /// as the provider tag.
    /// </summary>
    protected virtual void OnGetVideoRequestEvent(string providerTag, string variant) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("-----> Reporting OnGetVideoRequestEvent for: "+ providerTag);
        }
        if (GetVideoRequestEvent != null) {
            GetVideoRequestEvent(providerTag, variant);
        }
    }

    protected virtual void OnVideoCachedSuccessfulEvent(string providerTag) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("-----> Reporting OnVideoCachedSuccessfulEvent for: " + providerTag);
        }
        if (VideoCachedSuccessfulEvent != null) {
            VideoCachedSuccessfulEvent(providerTag);
        }
    }

    protected virtual void OnVideoCachedFailEvent(string providerTag) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("-----> Reporting OnVideoCachedFailEvent for: " + providerTag);
        }
        if (VideoCachedFailEvent != null) {
            VideoCachedFailEvent(providerTag);
        }

    }

    protected virtual void OnVideoClickEvent(string providerTag) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("-----> Reporting OnVideoClickEvent for: " + providerTag);
        }
        if (VideoClickEvent != null) {
            VideoClickEvent(providerTag);
        }

    }

    protected virtual void OnVideoDisplayEvent(string providerTag) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("-----> Reporting OnVideoDisplayEvent for: " + providerTag);
        }
        if (VideoDisplayEvent != null) {
            VideoDisplayEvent(providerTag);
        }

    }

    public event AdActionString InterstitialCachedSuccessfulEvent;
    public event AdActionString InterstitialCachedFailEvent;
    public event AdActionString InterstitialClickedEvent;
    public event AdActionString InterstitialDisplayEvent;
    public event AdActionDoubleString GetInterstitialRequestEvent;

    /// <summary>
    /// Raised only by CacheInterstitial, and only when a new preload actually starts.
    /// </summary>
    private void OnGetInterstitialRequestEvent(string providerTag, string variant) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("-----> Reporting GetInterstitialRequestEvent for: " + providerTag);
        }
        if (GetInterstitialRequestEvent != null) {
            GetInterstitialRequestEvent(providerTag, variant);
        }
    }

    private void OnInterstitialCachedSuccessfulEvent(string providerTag) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("-----> Reporting OnInterstitialCachedSuccessfulEvent for: " + providerTag);
        }
        if (InterstitialCachedSuccessfulEvent != null) {
            InterstitialCachedSuccessfulEvent(providerTag);
        }
    }

    private void OnInterstitialCachedFailEvent(string providerTag) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("-----> Reporting OnInterstitialCachedFailEvent for: " + providerTag);
        }
        if (InterstitialCachedFailEvent != null) {
            InterstitialCachedFailEvent(providerTag);
        }
    }

    private void OnInterstitialClickedEvent(string providerTag) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("-----> Reporting OnInterstitialClickedEvent for: " + providerTag);
        }
        if (InterstitialClickedEvent != null) {
            InterstitialClickedEvent(providerTag);
        }
    }

    private void OnInterstitialDisplayEvent(string providerTag) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("-----> Reporting OnInterstitialDisplayEvent for: " + providerTag);
        }
        if (InterstitialDisplayEvent != null) {
            InterstitialDisplayEvent(providerTag);
        }
    }
}
