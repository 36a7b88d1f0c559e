using System.IO;
using System.Xml.Serialization;
using Polenter.Serialization;

namespace DataManagement {
    public static class Serializer {

        public static byte[] Serialize<T>( T toSerialize ) {
            using(MemoryStream stream = new MemoryStream()) {
                new SharpSerializer(true).Serialize(toSerialize, stream);
                return stream.ToArray();
            }
        }

        public static T Deserialize<T>( byte[] serializedData ) {
            using(MemoryStream stream = new MemoryStream(serializedData)) {
                return (T)new SharpSerializer(true).Deserialize(stream);
            }
        }

        public static byte[] SerializeXML<T>( T toSerialize ) {
            using(MemoryStream stream = new MemoryStream()) {
                new XmlSerializer(typeof(T)).Serialize(stream, toSerialize);
                return stream.ToArray();
            }
        }

        public static T DeserializeXML<T>( byte[] serializedData ) {
            using(MemoryStream stream = new MemoryStream(serializedData)) {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
