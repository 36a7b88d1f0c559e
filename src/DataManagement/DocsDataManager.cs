/*
 * Loads and saves serialized objects by key, storing them as Base64 strings through
 * RemotePrefsAgent. On read, a file at IOUtils.DataPath + path + .txt, if present, has its bytes
 * copied into prefs and is then deleted; the value is then read from prefs. LoadData returns
 * default(T) when nothing is stored, and SaveData skips null or empty serializations.
 */
using UnityEngine;
using System.IO;
using Polenter.Serialization;
using System;

namespace DataManagement {
    public class DocsDataManager {

        #region Members

        protected readonly string fileExtension = ".txt";

        protected readonly string loadingError = "====DATA LOADING: File not found at ";

        #endregion

        /// <summary>
        /// populated with data from file or default data if no file exists
        /// </summary>
        /// <returns>content of file in Documents folder</returns>
        /// <param name="path">path of file located inside Documents directory</param>
        public T LoadData<T>( string path ) {

            byte[] dataBlob = ReadData(path);
            T data = default(T);

            // A missing blob gives default(T), which is null for reference types, and logs the
            // path.
            if(dataBlob != null) {

                data = Deserialize<T>(dataBlob);

            }else {
                Debug.Log(loadingError + path);
            }

            return data;
        }

        #region Read Methods

        protected virtual byte[] ReadData( string path ) {

            byte[] dataBlob;

            dataBlob = ReadDataFile(path);
            // The file is written into prefs under the same key and then deleted, so later reads
            // use prefs only.
            if(dataBlob != null) {

                SaveData(dataBlob, path);
                ClearOldDataFile(path);
            }

            // Reading from prefs even right after the copy means every load comes from the same
            // store.
            return ReadDataPrefs(path);
        }

        protected virtual byte[] ReadDataFile( string path ) {

            string filePath = IOUtils.DataPath + path + fileExtension;
            if(File.Exists(filePath)) {
                byte[] fileData = File.ReadAllBytes(filePath);
                return fileData;
            }

            return null;
        }

        protected virtual void ClearOldDataFile( string path ) {

            string filePath = IOUtils.DataPath + path + fileExtension;
            if(File.Exists(filePath)) {
                File.Delete(filePath);
            }
        }

        protected virtual byte[] ReadDataPrefs( string path ) {

            string readString = PluginAgents.RemotePrefsAgent.GetString(path, string.Empty);
            if(!string.IsNullOrEmpty(readString)) {
                // Stored values are Base64 text; Convert.FromBase64String throws a FormatException
                // on malformed input.
                return Convert.FromBase64String(readString);
            }
            return null;
        }

        #endregion

        #region Save Methods

        /// <summary>
        /// saves the data to file (overwrites file > "path")
        /// </summary>
        /// <param name="path">path of file located inside Documents directory</param>
        /// <param name="data">data to save to file</param>
        public void SaveData<T>( string path, T data ) {

            byte[] serialized = Serialize<T>(data);
            // Null or zero-length output is not written, so any stored value stays as it was.
            if(serialized != null && serialized.Length > 0) {
                SaveData(serialized, path);
            }

        }

        private void SaveData( byte[] serialized, string path ) {

            SaveDataPrefs(serialized, path);
        }

        private void SaveDataFile( byte[] serialized, string path ) {

            path = IOUtils.DataPath + path + fileExtension;

            // The directory is everything before the last '/' of the full path and is created
            // before the write.
            string directoryPath = path.Substring(0, path.LastIndexOf('/'));
            IOUtils.CreateDirectory(directoryPath);

            File.WriteAllBytes(path, serialized);

        }

        private void SaveDataPrefs( byte[] serialized, string path ) {

            PluginAgents.RemotePrefsAgent.SetString(path, Convert.ToBase64String(serialized));
            PluginAgents.RemotePrefsAgent.Save();
        }

        protected string GetFullDirectory( string dataPathRelativeDirectory ) {
            return IOUtils.DataPath + dataPathRelativeDirectory;
        }
        #endregion

        protected byte[] Serialize<T>( T toSerialize ) {
            return Serializer.Serialize(toSerialize);
        }

        protected T Deserialize<T>( byte[] serializedData ) {
            return Serializer.Deserialize<T>(serializedData);
        }
    }

}
