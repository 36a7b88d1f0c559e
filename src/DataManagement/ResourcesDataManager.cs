using UnityEngine;

namespace DataManagement {

    /// <summary>
    /// Base for read-only loaders of Resources TextAssets. Subclasses choose the serialization
    /// format.
    /// </summary>
    public abstract class ResourcesDataManager {

        #region Abstract Methods

        protected abstract byte[] Serialize<T>( T toSerialize );

        protected abstract T Deserialize<T>( byte[] serializedData );

        #endregion

        #region Members

        protected readonly string loadingError = "==== DATA LOADING: Error loading at ";

        #endregion

        /// <summary>
        /// populated with data from file or default data if no file exists
        /// </summary>
        /// <returns>content of file in Resources folder</returns>
        /// <param name="path">path of file located inside Resources directory</param>
        public T LoadData<T>( string path ) {

            byte[] dataBlob = ReadDataFile(path);
            T data = default(T);

            if(dataBlob != null) {

                // A missing asset, or one that is not a TextAsset, yields default(T) with no log
                // message.
                data = Deserialize<T>(dataBlob);

            }

            return data;
        }

        #region Read Methods

        protected virtual byte[] ReadDataFile( string path ) {
            // The path is relative to a Resources folder and has no file extension.
            TextAsset fileData = Resources.Load(path) as TextAsset;
            if(fileData != null) {
                return fileData.bytes;
            }

            return null;
        }

        #endregion


    }

}
