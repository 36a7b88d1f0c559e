/*
 * An ad provider without interstitials: ShowAd always returns false. ShowMoreGames opens an
 * external web page built from the stored id and the local app_name parameter, then reports the
 * end of more games shortly afterwards. Initialize only stores the first id; if ids is empty, the
 * id stays an empty string.
 */
using UnityEngine;
using PM.Utils;

public class AndroidEverbadgeProvider : MonoBehaviour, IProvider, IAdsProvider {
    private bool isAdShow;
    private bool isProviderEnable = true;

    private string everbadgeId = string.Empty;

    public event AdAction FalseBackFromBackgroundEvent;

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

    public void Initialize(Transform parent, string[] ids) {
        if (PMLogger.DEBUG) {
            PMLogger.Log("Start Everbadge Initialization");
        }

        if (parent != null) {
            transform.parent = parent;
        }

        if (ids.Length > 0) {
            everbadgeId = ids[0];
        }

        if (PMLogger.DEBUG) {
            PMLogger.Log("Finish Everbadge Initialization");
        }

    }

    public void Initialize(string[] ids) {
        Initialize(null, ids);
    }

    public bool ShowAd(string variant) {
        return false;
    }

    public bool ShowMoreGames(string variant) {
        Application.OpenURL("http://android.gamesandapps.com/" + everbadgeId + "?source=" + PluginManager.GetLocalParameter("app_name"));
        OnFalseBackFromBackground();
        if (PMLogger.DEBUG) {
            PMLogger.Log("EVERBADGE");
        }
        // Invoke looks the method up by name and calls it 0.2 seconds later, so renaming
        // OnEndOfMoreGames would stop EndOfMoreGamesEvent from being raised, with no compile
        // error.
        Invoke("OnEndOfMoreGames", 0.2f);
        return true;
    }

    public bool IsAdShowed {
        get { return isAdShow; }
    }

    public bool IsBannerShowed {
        get { return false; }
    }

    public bool IsProviderEnable {
        get {
            return isProviderEnable;
        }
        set {
            isProviderEnable = value;
        }
    }
}
