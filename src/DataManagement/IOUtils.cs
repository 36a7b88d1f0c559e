using System.IO;
using UnityEngine;

namespace DataManagement {
    public static class IOUtils {

        public static string DataPath {
            get {
                return Application.persistentDataPath + "/";
            }
        }

        public static void CreateDirectory( string directoryPath ) {
            if(!Directory.Exists(directoryPath)) {
                Directory.CreateDirectory(directoryPath);
            }
        }
    }
}
