/*
 * Base class for settings assets under Resources/Configuration/. Subclasses load them by name; for
 * example, fileName Audio with subdirectory Game/ resolves to Configuration/Game/Audio.
 */
using UnityEngine;

namespace DataManagement {

    public class ScriptableObjectSettings : ScriptableObject {

        #region Members

        protected static readonly string SettingsDirectory = "Configuration/";

        protected static string DirectoryPath {
            get {
                return "Assets/Resources/" + SettingsDirectory;
            }
        }

        #endregion

        #region Load Method

        protected static T LoadSettingsResource<T>( string fileName, string subdirectory = "" ) where T : ScriptableObjectSettings {
            // The parts are joined directly, so subdirectory needs a trailing '/'; a missing asset
            // or a wrong type yields null through as.
            return Resources.Load(SettingsDirectory + subdirectory + fileName) as T;
        }

        #endregion

    }
}
