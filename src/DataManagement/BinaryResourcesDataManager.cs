/*
 * Reads Resources text assets as bytes and converts them with Serializer's binary methods.
 */
using UnityEngine;

namespace DataManagement {
    public class BinaryResourcesDataManager : ResourcesDataManager {

        protected override byte[] Serialize<T>( T toSerialize ) {

            return Serializer.Serialize(toSerialize);
        }

        protected override T Deserialize<T>( byte[] serializedData ) {

            return Serializer.Deserialize<T>(serializedData);
        }

    }

}
