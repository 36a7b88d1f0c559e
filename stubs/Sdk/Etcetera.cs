// Stand-in for the Etcetera Android native plug-in (native dialogs, text-to-speech, mail and SMS composers).
// It records the dialog or composer shown; the host answers a dialog through UnityHost.Device, which
// raises EtceteraAndroidManager's events as the plug-in does.
using System;

public class EtceteraDialog
{
    public string kind, title, message;
    public string[] buttons, fields;
}

public static class EtceteraAndroid
{
    internal static EtceteraDialog lastDialog;
    internal static bool smsAvailable = true;

    internal static void Reset() { lastDialog = null; smsAvailable = true; }

    private static void Show(string kind, string title, string message, string[] buttons, params string[] fields)
    {
        lastDialog = new EtceteraDialog { kind = kind, title = title, message = message, buttons = buttons, fields = fields };
    }

    public static void initTTS() { }
    public static void setAlertDialogTheme(int theme) { }
    public static void showAlert(string title, string message, string positiveButton) { Show("alert", title, message, new[] { positiveButton }); }
    public static void showAlert(string title, string message, string positiveButton, string negativeButton) { Show("alert", title, message, new[] { positiveButton, negativeButton }); }

    public static void showAlertPrompt(string title, string message, string promptHint, string promptText, string positiveButton, string negativeButton)
    {
        Show("prompt", title, message, new[] { positiveButton, negativeButton }, promptText);
    }

    public static void showAlertPromptWithTwoFields(string title, string message, string promptHint1, string promptText1, string promptHint2, string promptText2, string positiveButton, string negativeButton)
    {
        Show("prompt2", title, message, new[] { positiveButton, negativeButton }, promptText1, promptText2);
    }

    public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML) { Show("mail", subject, text, new string[0], toAddress); }
    public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML, string attachmentFilePath) { Show("mail", subject, text, new string[0], toAddress, attachmentFilePath); }
    public static bool isSMSComposerAvailable() { return smsAvailable; }
    public static void showSMSComposer(string body) { Show("sms", string.Empty, body, new string[0]); }
    public static void showSMSComposer(string body, string[] recipients) { Show("sms", string.Empty, body, new string[0], recipients); }
}

public static class EtceteraAndroidManager
{
    public static event Action<string> alertButtonClickedEvent;
    public static event Action alertCancelledEvent;
    public static event Action<string> promptFinishedWithTextEvent;
    public static event Action<string, string> twoFieldPromptFinishedWithTextEvent;
    public static event Action promptCancelledEvent;

    internal static void Reset()
    {
        alertButtonClickedEvent = null;
        alertCancelledEvent = null;
        promptFinishedWithTextEvent = null;
        twoFieldPromptFinishedWithTextEvent = null;
        promptCancelledEvent = null;
    }

    internal static void AlertButtonClicked(string button) { if (alertButtonClickedEvent != null) alertButtonClickedEvent(button); }
    internal static void PromptFinished(string text) { if (promptFinishedWithTextEvent != null) promptFinishedWithTextEvent(text); }
    internal static void PromptFinished(string text1, string text2) { if (twoFieldPromptFinishedWithTextEvent != null) twoFieldPromptFinishedWithTextEvent(text1, text2); }
}
