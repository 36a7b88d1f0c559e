using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace CyroRex {
    /// <summary>
    /// Uploads files to the game server (GameSettings.uploadUrl).
    /// </summary>
    public class ServerConnect : MonoBehaviour {

        public static event Action<string> FailedWhenConnectingWithServer;

        public static void UploadFile( string folder, string fileName, string extension, string mimeType ) {
            ServerConnect connection = new GameObject("ServerConnect").AddComponent<ServerConnect>();
            connection.StartCoroutine(connection.Upload(folder, fileName, extension, mimeType));
        }

        private IEnumerator Upload( string folder, string fileName, string extension, string mimeType ) {
            string url = Settings.GameSettings.Instance.uploadUrl;
            string path = folder + fileName + extension;
            if(!File.Exists(path)) {
                OnFailed("File not found: " + path);
                Destroy(gameObject);
                yield break;
            }

            WWWForm form = new WWWForm();
            form.AddField("name", fileName + extension);
            form.AddBinaryData("file", File.ReadAllBytes(path), fileName + extension, mimeType);
            WWW www = new WWW(url + fileName + extension, form);
            yield return www;

            if(!string.IsNullOrEmpty(www.error)) {
                OnFailed(www.error);
            } else {
                Debug.Log("Uploaded " + fileName + extension + " to " + url);
            }
            www.Dispose();
            Destroy(gameObject);
        }

        private static void OnFailed( string message ) {
            if(FailedWhenConnectingWithServer != null) {
                FailedWhenConnectingWithServer(message);
            }
        }
    }
}
