namespace PluginAgents {
    /// <summary>
    /// Prefs kept in the cloud key-value store (CloudSave).
    /// </summary>
    public static class RemotePrefsAgent {
        public static string GetString(string key, string defaultValue) {
            return CloudSave.GetString(key, defaultValue);
        }

        public static void SetString(string key, string value) {
            CloudSave.SetString(key, value);
        }

        public static void Save() {
            CloudSave.Save();
        }
    }
}
