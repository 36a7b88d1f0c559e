/*
 * Wraps the Etcetera Android plugin's native dialogs, text prompts, update popup and mail and SMS
 * composers. Initialize subscribes this class's handlers to EtceteraAndroidManager's static
 * events, and the handlers raise this class's own events again for the rest of the program. Most
 * show methods first raise FalseBackFromBackgroundEvent and then open the native UI. The update
 * popup shares the alert-button callback with ordinary popups, and OnPopupClick separates the two
 * by button label.
 */
using UnityEngine;

public class AndroidEtceteraProvider : MonoBehaviour {
    //Popups block
    public event AdAction FalseBackFromBackgroundEvent;

    private void OnFalseBackFromBackground() {
        if (FalseBackFromBackgroundEvent != null) {
            FalseBackFromBackgroundEvent();
        }
    }

    public event AdActionString PopupButtonClickEvent;
    public event AdAction PopupCancelledEvent;
    public event AdActionString PromptWithOneFieldFinishedEvent;
    public event AdActionDoubleString PromptWithTwoFieldFinishedEvent;
    public event AdAction PromptCancelledEvent;

    public event AdAction UpdatePopupFinnishedEvent;

    public void OnUpdatePopupFinnished() {
        if (UpdatePopupFinnishedEvent != null) {
            UpdatePopupFinnishedEvent();
        }
    }

    public void OnPopupClick(string button) {
        // These two labels belong to the update popup, so any alert that uses them is handled as
        // the update popup and PopupButtonClickEvent is not raised. "Update Now" opens the store
        // page for the app id in the local parameters. Either choice then raises
        // UpdatePopupFinnishedEvent.
        if (button == "Wait" || button == "Update Now") {
            if (string.Equals(button, "Update Now")) {
                Application.OpenURL("market://details?id=" + PluginManager.GetLocalParameter("appId"));
            }
            OnUpdatePopupFinnished();
        } else {
            if (PopupButtonClickEvent != null) {
                PopupButtonClickEvent(button);
            }
        }
    }

    /// <summary>
    /// There are two overloads, one per prompt kind. Initialize subscribes each one to the matching
    /// manager event by its parameter count.
    /// </summary>
    public void OnPomptFinished(string text) {
        if (PromptWithOneFieldFinishedEvent != null) {
            PromptWithOneFieldFinishedEvent(text);
        }
    }

    public void OnPomptFinished(string text1, string text2) {
        if (PromptWithTwoFieldFinishedEvent != null) {
            PromptWithTwoFieldFinishedEvent(text1, text2);
        }
    }

    public void OnPopupCancelled() {
        if (PopupCancelledEvent != null) {
            PopupCancelledEvent();
        }
    }

    public void OnPomptCancelled() {
        if (PromptCancelledEvent != null) {
            PromptCancelledEvent();
        }
    }

    public void MailComposerFinnished(string text) {
        if (PM.Utils.PMLogger.DEBUG) {
            PM.Utils.PMLogger.Log("MailComposerFinnished with text=" + text);
        }
    }


    /// <summary>
    /// Call this before any show method, so that the plugin's results reach the handlers above. It
    /// also initialises the plugin's text-to-speech and sets the dialog theme.
    /// </summary>
    public void Initialize(Transform parent) {
        if (parent != null) {
            transform.parent = parent;
        }
        EtceteraAndroidManager.alertButtonClickedEvent += OnPopupClick;
        EtceteraAndroidManager.promptFinishedWithTextEvent += OnPomptFinished;
        EtceteraAndroidManager.twoFieldPromptFinishedWithTextEvent += OnPomptFinished;
        EtceteraAndroidManager.promptCancelledEvent += OnPomptCancelled;
        EtceteraAndroidManager.alertCancelledEvent += OnPopupCancelled;

        EtceteraAndroid.initTTS();

        EtceteraAndroid.setAlertDialogTheme(3);
    }

    public void Initialize() {
        Initialize(null);
    }

    public void ShowPopup(string title, string message, string[] buttons) {
        OnFalseBackFromBackground();
        // With two or more labels, only the first two are used. With one label, a single-button
        // alert is shown. An empty array throws IndexOutOfRangeException.
        if (buttons.Length >= 2) {
            EtceteraAndroid.showAlert(title, message, buttons[0], buttons[1]);
        } else {
            EtceteraAndroid.showAlert(title, message, buttons[0]);
        }
    }

    public void ShowPrompt(string title, string message, string[] placeHolders, bool autocomplete) {
        // Only one or two placeholders are supported. Each field starts empty, with its
        // placeholder as the hint. Any other count shows nothing and raises no event.
        if (placeHolders.Length == 1) {
            OnFalseBackFromBackground();
            EtceteraAndroid.showAlertPrompt(title, message, string.Empty, placeHolders[0], "OK", "NO");
        } else if (placeHolders.Length == 2) {
            OnFalseBackFromBackground();
            EtceteraAndroid.showAlertPromptWithTwoFields(title, message, string.Empty, placeHolders[0], string.Empty, placeHolders[1], "OK", "NO");
        }
    }

    public void ShowUpdatePopup(string actualVersion, string updateDescription) {
        Debug.Log("[PM] updatePopupOn=" + PluginManager.GetLocalParameter("updatePopupOn"));
        // The popup shows only if the remote UPDATE_POPUP_ON is "TRUE" (in any letter case) and
        // the stored counter is still 0. Otherwise UpdatePopupFinnishedEvent is raised at once, so
        // the caller's flow goes on as if the popup had closed.
        if ((!string.Equals(PluginManager.GetRemoteParameter("UPDATE_POPUP_ON").ToUpper(), "TRUE"))
            || PlayerPrefs.GetInt("updatePopupCounter", 0) > 0) {
            if (PM.Utils.PMLogger.DEBUG) {
                PM.Utils.PMLogger.Log("NOT SHOW UPDATE POPUP with updatePopupOn=" + PluginManager.GetRemoteParameter("UPDATE_POPUP_ON") + " and popup counter="+ PlayerPrefs.GetInt("updatePopupCounter", 0));
            }
            OnUpdatePopupFinnished();
        } else {
            Debug.Log("[PM] Try To Show UpdatePopup");
            OnFalseBackFromBackground();
            // The counter is set before the alert is shown, so the popup appears at most once for
            // as long as PlayerPrefs keeps the value.
            PlayerPrefs.SetInt("updatePopupCounter", 1);
            EtceteraAndroid.showAlert("What's new in " + actualVersion, updateDescription, "Wait", "Update Now");
        }
    }

    public bool ShowMailComposer(string toAddress, string subject, string text, bool isHTML) {
        OnFalseBackFromBackground();
        if (PM.Utils.PMLogger.DEBUG) {
            PM.Utils.PMLogger.Log("showMailComposer");
        }
		EtceteraAndroid.showEmailComposer (toAddress, subject, text, isHTML);
        return true;
    }

    public bool ShowMailComposer(string toAddress, string subject, string text, string imageUrl) {
        OnFalseBackFromBackground();
        if (PM.Utils.PMLogger.DEBUG) {
            PM.Utils.PMLogger.Log("showMailComposer");
        }
		// Adds the image URL as an HTML img tag after two line breaks, so this overload always
		// sends an HTML body.
		EtceteraAndroid.showEmailComposer(toAddress, subject, text + "<br /><br /><img src='" + imageUrl + "' alt='' />", true);
        return true;
    }

    public bool ShowMailComposerWithAttachment(string filePathToAttachment, string attachmentMimeType, string toAddress, string subject, string body, bool isHTML) {
        OnFalseBackFromBackground();
        if (PM.Utils.PMLogger.DEBUG) {
            PM.Utils.PMLogger.Log("ShowMailComposerWithAttachment: '" + filePathToAttachment + "'", PM.Utils.PMLogLevel.LOW, this);
        }
		EtceteraAndroid.showEmailComposer (toAddress, subject, body, isHTML, filePathToAttachment);
        return true;
    }

    public bool ShowSMSComposer(string body) {
        // When no SMS composer is available, returns false without raising any event.
        if (EtceteraAndroid.isSMSComposerAvailable()) {
            OnFalseBackFromBackground();
            EtceteraAndroid.showSMSComposer(body);
            return true;
        }
        return false;
    }

    public bool ShowSMSComposer(string[] recipients, string body) {
        if (EtceteraAndroid.isSMSComposerAvailable()) {
            OnFalseBackFromBackground();
            EtceteraAndroid.showSMSComposer(body, recipients);
            return true;
        }
        return false;
    }

    public bool IsSMSAvailable() {
        return EtceteraAndroid.isSMSComposerAvailable();
    }

    public bool IsEmailAvaileable() {
        return true;
    }
}
