using System.Collections.Generic;

/// <summary>
/// Tracks the Plugin Manager's activity: the last ad displayed and the More Games impressions.
/// </summary>
public static class PMActivityTracker {

    public static string LastAdDisplayed = "none";

    private static Dictionary<string, int> impressions = new Dictionary<string, int>();

    public static void TrackAppImpression(string appId, PMImpressionType type) {
        string key = appId + ":" + type;
        int count;
        impressions.TryGetValue(key, out count);
        impressions[key] = count + 1;

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("appId", appId);
        parameters.Add("type", type.ToString());
        PluginManager.LogEvent("MoreGames Impression", parameters);
    }

    public static int GetAppImpressions(string appId, PMImpressionType type) {
        int count;
        return impressions.TryGetValue(appId + ":" + type, out count) ? count : 0;
    }
}
