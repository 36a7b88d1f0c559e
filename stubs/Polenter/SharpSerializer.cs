// Stand-in for Polenter.Serialization.SharpSerializer (not served by NuGet): a small binary serializer that
// writes each value with its type (primitives, strings, enums, arrays, lists, dictionaries, and objects by
// their public fields and read/write properties) and reads back the type it wrote.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Polenter.Serialization
{
    public class SharpSerializer
    {
        public SharpSerializer(bool binarySerialization) { }

        public void Serialize(object data, Stream stream)
        {
            using (BinaryWriter writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, true)) Write(writer, data);
        }

        public object Deserialize(Stream stream)
        {
            using (BinaryReader reader = new BinaryReader(stream, System.Text.Encoding.UTF8, true)) return Read(reader);
        }

        private static MemberInfo[] Members(Type t)
        {
            return t.GetFields(BindingFlags.Public | BindingFlags.Instance).Cast<MemberInfo>()
                .Concat(t.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
                .OrderBy(m => m.Name, StringComparer.Ordinal).ToArray();
        }

        private static void Write(BinaryWriter w, object value)
        {
            w.Write(value != null);
            if (value == null) return;
            Type t = value.GetType();
            w.Write(t.AssemblyQualifiedName);
            if (t.IsEnum) { w.Write(Convert.ToInt64(value)); return; }
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Boolean: w.Write((bool)value); return;
                case TypeCode.Byte: w.Write((byte)value); return;
                case TypeCode.Char: w.Write((char)value); return;
                case TypeCode.Int16: w.Write((short)value); return;
                case TypeCode.Int32: w.Write((int)value); return;
                case TypeCode.Int64: w.Write((long)value); return;
                case TypeCode.Single: w.Write((float)value); return;
                case TypeCode.Double: w.Write((double)value); return;
                case TypeCode.String: w.Write((string)value); return;
            }
            if (value is IDictionary dict)
            {
                w.Write(dict.Count);
                foreach (DictionaryEntry e in dict) { Write(w, e.Key); Write(w, e.Value); }
            }
            else if (value is IList list)
            {
                w.Write(list.Count);
                foreach (object item in list) Write(w, item);
            }
            else
            {
                MemberInfo[] members = Members(t);
                w.Write(members.Length);
                foreach (MemberInfo m in members)
                {
                    w.Write(m.Name);
                    Write(w, m is FieldInfo f ? f.GetValue(value) : ((PropertyInfo)m).GetValue(value));
                }
            }
        }

        private static object Read(BinaryReader r)
        {
            if (!r.ReadBoolean()) return null;
            Type t = Type.GetType(r.ReadString(), true);
            if (t.IsEnum) return Enum.ToObject(t, r.ReadInt64());
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Boolean: return r.ReadBoolean();
                case TypeCode.Byte: return r.ReadByte();
                case TypeCode.Char: return r.ReadChar();
                case TypeCode.Int16: return r.ReadInt16();
                case TypeCode.Int32: return r.ReadInt32();
                case TypeCode.Int64: return r.ReadInt64();
                case TypeCode.Single: return r.ReadSingle();
                case TypeCode.Double: return r.ReadDouble();
                case TypeCode.String: return r.ReadString();
            }
            int count = r.ReadInt32();
            if (t.IsArray)
            {
                Array array = Array.CreateInstance(t.GetElementType(), count);
                for (int i = 0; i < count; i++) array.SetValue(Read(r), i);
                return array;
            }
            object obj = Activator.CreateInstance(t, true);
            if (obj is IDictionary dict)
            {
                for (int i = 0; i < count; i++) { object k = Read(r); dict[k] = Read(r); }
            }
            else if (obj is IList list)
            {
                for (int i = 0; i < count; i++) list.Add(Read(r));
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    MemberInfo m = t.GetMember(r.ReadString()).FirstOrDefault();
                    object v = Read(r);
                    if (m is FieldInfo f) f.SetValue(obj, v);
                    else if (m is PropertyInfo p) p.SetValue(obj, v);
                }
            }
            return obj;
        }
    }
}
