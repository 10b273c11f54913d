// Stand-in for the print-document engine (C1.FenleVel): the document serializer. Objects are
// written as XML by reflection over the members marked [XmlAttribute]/[XmlElement] (text XML for
// .c1d/.c1dx, binary XML for .c1db), shared objects by reference, and objects that serialize
// themselves natively (IC1NativeSerializable) as tagged values in the binary format.
// Compiled into C1.PrintDocument.8 (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;
using C1.FenleVel.NativeSerialization;
using C1.FenleVel.Util;

namespace C1.FenleVel
{
    /// <summary>Version of the format a document was read in.</summary>
    public class C1FormatVersion
    {
        internal C1FormatVersion(string version)
        {
            Version = version;
        }

        public string Version { get; private set; }
    }

    /// <summary>The system a document was written on.</summary>
    public class SystemInfo
    {
        internal SystemInfo(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }
    }
}

namespace C1.FenleVel.Serialization
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class C1ClassSerializationAttribute : Attribute
    {
        public C1ClassSerializationAttribute(bool serializable) { Serializable = serializable; }
        public bool Serializable { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class C1CollectionSerializationAttribute : Attribute
    {
        public C1CollectionSerializationAttribute(bool serializeCount, bool serializeItemType) { }
    }

    public enum C1TypeSerializationEnum
    {
        /// <summary>The member's value is created anew when read.</summary>
        None,
        /// <summary>The member's value is read into the instance it already holds.</summary>
        Content,
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class C1TypeSerializationAttribute : Attribute
    {
        public C1TypeSerializationAttribute(C1TypeSerializationEnum value) { Value = value; }
        public C1TypeSerializationEnum Value { get; private set; }
    }

    /// <summary>Not written; set on reading to the nearest enclosing object of the member's type.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class C1ParentReferenceAttribute : Attribute
    {
    }

    /// <summary>Written as the id of an object written elsewhere in the same document.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class C1ReferenceAttribute : Attribute
    {
    }

    /// <summary>The member's value may be referred to from elsewhere.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class C1ReferenceDestAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class C1OpenXmlSerializationAttribute : Attribute
    {
        public C1OpenXmlSerializationAttribute(bool separatePart, string partName) { PartName = partName; }
        public string PartName { get; private set; }
    }

    /// <summary>The member is written in the C1dx format only.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class C1OpenXmlOnlySerializableAttribute : Attribute
    {
    }

    /// <summary>An object told of its parent and of the end of reading.</summary>
    public interface IC1SerializableObject
    {
        void SetParent(object parent);
        void AfterDeserialization(SerializerBase serializer);
        string Text { get; set; }
    }

    /// <summary>Stored bytes, given in memory or as a file.</summary>
    public class ReportDataBlob
    {
        readonly byte[] _contents;
        readonly string _filePath;
        Stream _data;

        public ReportDataBlob(byte[] contents, string filePath)
        {
            _contents = contents;
            _filePath = filePath;
        }

        /// <summary>The bytes as a stream (the same stream on every call), or null when there are none.</summary>
        public Stream Data
        {
            get
            {
                if (_data == null)
                {
                    if (_contents != null)
                        _data = new MemoryStream(_contents, false);
                    else if (!string.IsNullOrEmpty(_filePath) && File.Exists(_filePath))
                        _data = new MemoryStream(File.ReadAllBytes(_filePath), false);
                }
                return _data;
            }
        }
    }

    /// <summary>The document serializer: see the file header.</summary>
    public class Serializer : SerializerBase
    {
        const string FormatVersionText = "1.0";
        readonly Type _rootType;

        // State of one run.
        Dictionary<object, string> _ids;
        HashSet<object> _written;
        Dictionary<string, object> _read;
        List<KeyValuePair<object, MemberInfo>> _refMembers;
        List<string> _refIds;
        List<object> _stack;
        List<object> _loaded;

        public Serializer() : this(null)
        {
        }

        internal Serializer(Type rootType)
        {
            _rootType = rootType;
        }

        #region Members

        class ByReference : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
            public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        static readonly Dictionary<Type, List<MemberInfo>> _members = new Dictionary<Type, List<MemberInfo>>();

        /// <summary>The serialized members of a type, base class first.</summary>
        static List<MemberInfo> GetMembers(Type t)
        {
            lock (_members)
            {
                List<MemberInfo> list;
                if (_members.TryGetValue(t, out list))
                    return list;
                list = t.BaseType != null ? new List<MemberInfo>(GetMembers(t.BaseType)) : new List<MemberInfo>();
                foreach (MemberInfo m in t.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((m is FieldInfo || m is PropertyInfo) && (Has<XmlAttributeAttribute>(m) || Has<XmlElementAttribute>(m) || Has<C1ParentReferenceAttribute>(m)))
                        list.Add(m);
                _members[t] = list;
                return list;
            }
        }

        static bool Has<T>(MemberInfo m) where T : Attribute
        {
            return m.IsDefined(typeof(T), false);
        }

        static T Get<T>(MemberInfo m) where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(m, typeof(T), false);
        }

        static Type MemberType(MemberInfo m)
        {
            return m is FieldInfo ? ((FieldInfo)m).FieldType : ((PropertyInfo)m).PropertyType;
        }

        static object GetValue(MemberInfo m, object o)
        {
            return m is FieldInfo ? ((FieldInfo)m).GetValue(o) : ((PropertyInfo)m).GetValue(o, null);
        }

        static void SetValue(MemberInfo m, object o, object value)
        {
            if (m is FieldInfo)
                ((FieldInfo)m).SetValue(o, value);
            else if (((PropertyInfo)m).CanWrite)
                ((PropertyInfo)m).SetValue(o, value, null);
        }

        static string XmlName(MemberInfo m)
        {
            XmlAttributeAttribute a = Get<XmlAttributeAttribute>(m);
            if (a != null)
                return string.IsNullOrEmpty(a.AttributeName) ? m.Name : a.AttributeName;
            XmlElementAttribute e = Get<XmlElementAttribute>(m);
            return e == null || string.IsNullOrEmpty(e.ElementName) ? m.Name : e.ElementName;
        }

        /// <summary>Whether the member is written: skips defaults and what its ShouldSerialize{XmlName} rejects.</summary>
        bool ShouldWrite(MemberInfo m, object owner, object value)
        {
            if (Has<C1ParentReferenceAttribute>(m) || value == null)
                return false;
            if (Has<C1OpenXmlOnlySerializableAttribute>(m) && Format != C1DocumentFormatEnum.C1dx)
                return false;
            DefaultValueAttribute d = Get<DefaultValueAttribute>(m);
            if (d != null && Equals(d.Value, value))
                return false;
            MethodInfo should = m.DeclaringType.GetMethod("ShouldSerialize" + XmlName(m),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return should == null || (bool)should.Invoke(owner, null);
        }

        #endregion

        #region Values

        static bool IsSimple(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(Guid))
                return true;
            TypeConverter c = TypeDescriptor.GetConverter(t);
            return IsCustomConverter(c) && c.CanConvertTo(typeof(string)) && c.CanConvertFrom(typeof(string));
        }

        static string ToText(object value)
        {
            if (value is Enum)
                return value.ToString();
            if (value is float)
                return ((float)value).ToString("R", CultureInfo.InvariantCulture);
            if (value is double)
                return ((double)value).ToString("R", CultureInfo.InvariantCulture);
            if (value is IConvertible && !(value is Enum))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            return TypeDescriptor.GetConverter(value).ConvertToInvariantString(value);
        }

        static object FromText(string text, Type t)
        {
            if (t.IsEnum)
                return Enum.Parse(t, text);
            if (t.IsPrimitive || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime))
                return Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
            return TypeDescriptor.GetConverter(t).ConvertFromInvariantString(text);
        }

        string TypeName(Type t)
        {
            string name;
            if (!TryGetAlias(t, out name))
            {
                TypeAliasInfo info = GetAliasInfo(t);
                name = info != null ? info.Alias : GetQualifiedTypeName(t);
                CacheTypeAlias(t, name);
            }
            return name;
        }

        Type ResolveType(string name)
        {
            return GetTypeByAlias(name) ?? Utils.FindType(name);
        }

        static Type ItemType(object collection)
        {
            OwnedCollection oc = collection as OwnedCollection;
            if (oc != null)
                return oc.GetItemType();
            for (Type t = collection.GetType(); t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericArguments().Length == 1)
                    return t.GetGenericArguments()[0];
            return typeof(object);
        }

        static bool IsCollection(object o)
        {
            return o is IList || o is FastList;
        }

        #endregion

        #region Writing

        protected override void InternalSerialize(Stream stream, object o)
        {
            _ids = new Dictionary<object, string>(new ByReference());
            _written = new HashSet<object>(new ByReference());
            XmlWriter w = Format == C1DocumentFormatEnum.C1db
                ? XmlDictionaryWriter.CreateBinaryWriter(stream, null, null, false)
                : XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, CloseOutput = false });
            try
            {
                WriteObject(w, XmlConvert.EncodeName(o.GetType().FullName), o, null, true);
            }
            finally
            {
                w.Flush();
                _ids = null;
                _written = null;
            }
        }

        string IdOf(object o)
        {
            string id;
            if (!_ids.TryGetValue(o, out id))
            {
                id = (_ids.Count + 1).ToString(CultureInfo.InvariantCulture);
                _ids.Add(o, id);
            }
            return id;
        }

        internal void WriteObject(XmlWriter w, string name, object value, Type declared, bool root = false)
        {
            w.WriteStartElement(name);
            Type t = value.GetType();
            if (!t.IsValueType)
            {
                if (_written.Contains(value))
                {
                    w.WriteAttributeString("ref", IdOf(value));
                    w.WriteEndElement();
                    return;
                }
                _written.Add(value);
                w.WriteAttributeString("id", IdOf(value));
            }
            if (root)
            {
                w.WriteAttributeString("FormatVersion", FormatVersionText);
                w.WriteAttributeString("SystemInfo", Environment.OSVersion + "; CLR " + Environment.Version);
            }
            if (t != declared)
                w.WriteAttributeString("type", TypeName(t));
            CheckSerializeProgress(value);

            if (IsSimple(t))
                w.WriteString(ToText(value));
            else if (value is byte[])
                w.WriteBase64((byte[])value, 0, ((byte[])value).Length);
            else if (value is ReportDataBlob)
            {
                Stream data = ((ReportDataBlob)value).Data;
                if (data != null)
                {
                    MemoryStream ms = new MemoryStream();
                    Utils.CopyStream(data, ms);
                    w.WriteBase64(ms.GetBuffer(), 0, (int)ms.Length);
                }
            }
            else if (Format == C1DocumentFormatEnum.C1db && value is IC1NativeSerializable)
                ((IC1NativeSerializable)value).Serialize(new NativeSerializationWriter(this, w));
            else
            {
                List<MemberInfo> members = GetMembers(t);
                foreach (MemberInfo m in members)
                    if (Has<XmlAttributeAttribute>(m))
                    {
                        object v = GetValue(m, value);
                        if (ShouldWrite(m, value, v))
                            w.WriteAttributeString(XmlName(m), Has<C1ReferenceAttribute>(m) ? IdOf(v) : ToText(v));
                    }
                foreach (MemberInfo m in members)
                    if (Has<XmlElementAttribute>(m))
                    {
                        object v = GetValue(m, value);
                        if (ShouldWrite(m, value, v))
                            WriteObject(w, XmlName(m), v, MemberType(m));
                    }
                if (IsCollection(value))
                {
                    Type itemType = ItemType(value);
                    foreach (object item in (IEnumerable)value)
                        if (item == null)
                        {
                            w.WriteStartElement("Item");
                            w.WriteAttributeString("null", "1");
                            w.WriteEndElement();
                        }
                        else
                            WriteObject(w, "Item", item, itemType);
                }
            }
            w.WriteEndElement();
        }

        #endregion

        #region Reading

        protected override object InternalDeserialize(Stream stream, object o, Type type)
        {
            _read = new Dictionary<string, object>();
            _refMembers = new List<KeyValuePair<object, MemberInfo>>();
            _refIds = new List<string>();
            _stack = new List<object>();
            _loaded = new List<object>();
            XmlReader r = Format == C1DocumentFormatEnum.C1db
                ? XmlDictionaryReader.CreateBinaryReader(stream, XmlDictionaryReaderQuotas.Max)
                : XmlReader.Create(stream, new XmlReaderSettings { IgnoreWhitespace = true, CloseInput = false });
            try
            {
                r.MoveToContent();
                string version = r.GetAttribute("FormatVersion");
                if (version != null)
                    FormatVersion = new C1FormatVersion(version);
                string system = r.GetAttribute("SystemInfo");
                if (system != null)
                    SystemInfo = new SystemInfo(system);
                Type rootType = o != null ? o.GetType() : type;
                if (rootType == null)
                {
                    Type named = Utils.FindType(Utils.DecodeTypeName(r.LocalName));
                    rootType = named != null && (_rootType == null || _rootType.IsAssignableFrom(named)) ? named : _rootType;
                }
                object result = ReadObject(r, rootType, o);

                for (int i = 0; i < _refMembers.Count; i++)
                {
                    object target;
                    if (_read.TryGetValue(_refIds[i], out target))
                        SetValue(_refMembers[i].Value, _refMembers[i].Key, target);
                }
                foreach (object loaded in _loaded)
                {
                    if (loaded is IC1SerializableObject)
                        ((IC1SerializableObject)loaded).AfterDeserialization(this);
                    if (loaded is C1PrintDocument)
                        ((C1PrintDocument)loaded).AfterLoad();
                }
                return result;
            }
            finally
            {
                _read = null;
                _refMembers = null;
                _refIds = null;
                _stack = null;
                _loaded = null;
            }
        }

        object FindParent(Type t, int below)
        {
            for (int i = below - 1; i >= 0; i--)
                if (t.IsInstanceOfType(_stack[i]))
                    return _stack[i];
            return null;
        }

        /// <summary>Reads the element at the reader into a new object, or into <paramref name="existing"/> when its type fits.</summary>
        internal object ReadObject(XmlReader r, Type declared, object existing)
        {
            if (r.GetAttribute("null") == "1")
            {
                r.Skip();
                return null;
            }
            string refId = r.GetAttribute("ref");
            if (refId != null)
            {
                r.Skip();
                object target;
                return _read.TryGetValue(refId, out target) ? target : null;
            }
            string typeName = r.GetAttribute("type");
            Type t = typeName != null ? ResolveType(typeName) : null;
            if (t == null)
                t = existing != null ? existing.GetType() : declared;
            if (t == null)
                throw new InvalidDataException("Unknown type " + typeName);

            if (IsSimple(t))
                return FromText(r.ReadElementContentAsString(), t);
            if (t == typeof(byte[]))
                return Convert.FromBase64String(r.ReadElementContentAsString());
            if (t == typeof(ReportDataBlob))
                return new ReportDataBlob(Convert.FromBase64String(r.ReadElementContentAsString()), null);

            object obj = existing != null && !t.IsValueType && t.IsInstanceOfType(existing)
                ? existing
                : Activator.CreateInstance(t, true);
            string id = r.GetAttribute("id");
            if (id != null)
                _read[id] = obj;
            CheckDeserializeProgress(obj);

            _stack.Add(obj);
            int level = _stack.Count - 1;
            List<MemberInfo> members = GetMembers(t);
            foreach (MemberInfo m in members)
                if (Has<C1ParentReferenceAttribute>(m))
                {
                    object parent = FindParent(MemberType(m), level);
                    if (parent != null)
                        SetValue(m, obj, parent);
                }
            if (obj is IC1SerializableObject)
                ((IC1SerializableObject)obj).SetParent(level > 0 ? _stack[level - 1] : null);

            bool native = Format == C1DocumentFormatEnum.C1db && obj is IC1NativeSerializable;
            if (!native)
                foreach (MemberInfo m in members)
                    if (Has<XmlAttributeAttribute>(m))
                    {
                        string text = r.GetAttribute(XmlName(m));
                        if (text == null)
                            continue;
                        if (Has<C1ReferenceAttribute>(m))
                        {
                            _refMembers.Add(new KeyValuePair<object, MemberInfo>(obj, m));
                            _refIds.Add(text);
                        }
                        else
                            SetValue(m, obj, FromText(text, MemberType(m)));
                    }

            bool collection = IsCollection(obj);
            if (collection && obj == existing)
            {
                if (obj is FastList)
                    ((FastList)obj).Clear();
                else
                    ((IList)obj).Clear();
            }

            if (r.IsEmptyElement)
                r.Read();
            else
            {
                r.Read();
                if (native)
                    ((IC1NativeSerializable)obj).Deserialize(new NativeSerializationReader(this, r, level > 0 ? _stack[level - 1] : null));
                else
                {
                    Type itemType = collection ? ItemType(obj) : null;
                    while (r.NodeType != XmlNodeType.EndElement)
                    {
                        if (r.NodeType != XmlNodeType.Element)
                        {
                            r.Read();
                            continue;
                        }
                        if (collection && r.LocalName == "Item")
                        {
                            object item = ReadObject(r, itemType, null);
                            if (obj is OwnedCollection)
                                ((OwnedCollection)obj).AddLoaded(item);
                            else if (obj is FastList)
                                ((FastList)obj).AddLoaded(item);
                            else
                                ((IList)obj).Add(item);
                            continue;
                        }
                        MemberInfo member = members.Find(m => Has<XmlElementAttribute>(m) && XmlName(m) == r.LocalName);
                        if (member == null)
                        {
                            r.Skip();
                            continue;
                        }
                        object current = MemberType(member).IsValueType ? null : GetValue(member, obj);
                        object value = ReadObject(r, MemberType(member), current);
                        if (!ReferenceEquals(value, current))
                            SetValue(member, obj, value);
                    }
                }
                r.ReadEndElement();
            }
            _stack.RemoveAt(level);
            if (obj is IC1SerializableObject || obj is C1PrintDocument)
                _loaded.Add(obj);
            return obj;
        }

        #endregion
    }
}

namespace C1.FenleVel.NativeSerialization
{
    /// <summary>An object that writes and reads itself as tagged values.</summary>
    public interface IC1NativeSerializable
    {
        void Serialize(NativeSerializationWriter stream);
        void Deserialize(NativeSerializationReader stream);
    }

    /// <summary>Writes tagged values, each as an element carrying its tag.</summary>
    public class NativeSerializationWriter
    {
        readonly Serialization.Serializer _serializer;
        readonly XmlWriter _w;

        internal NativeSerializationWriter(Serialization.Serializer serializer, XmlWriter w)
        {
            _serializer = serializer;
            _w = w;
        }

        void WriteValue(int tag, string text)
        {
            _w.WriteStartElement("v");
            _w.WriteAttributeString("t", tag.ToString(CultureInfo.InvariantCulture));
            _w.WriteString(text);
            _w.WriteEndElement();
        }

        /// <summary>Writes the value unless it equals the default, which the reader leaves in place.</summary>
        public void Write(int tag, int value, int defaultValue)
        {
            if (value != defaultValue)
                WriteRequired(tag, value);
        }

        public void WriteRequired(int tag, int value)
        {
            WriteValue(tag, value.ToString(CultureInfo.InvariantCulture));
        }

        public void WriteEnum(int tag, int value, int defaultValue)
        {
            Write(tag, value, defaultValue);
        }

        public void WriteBranch(int tag, object value)
        {
            WriteBranch(tag, value, true, true);
        }

        /// <summary>Writes an object under the tag; nothing when it is null.</summary>
        public void WriteBranch(int tag, object value, bool canBeNull, bool isCompound)
        {
            if (value == null)
                return;
            _w.WriteStartElement("b");
            _w.WriteAttributeString("t", tag.ToString(CultureInfo.InvariantCulture));
            _serializer.WriteObject(_w, "o", value, null);
            _w.WriteEndElement();
        }

        public void WriteArrayOfValues(int tag, int[] values)
        {
            if (values == null)
                return;
            WriteValue(tag, string.Join(" ", Array.ConvertAll(values, v => v.ToString(CultureInfo.InvariantCulture))));
        }
    }

    /// <summary>Reads what <see cref="NativeSerializationWriter"/> wrote, value by value.</summary>
    public class NativeSerializationReader
    {
        readonly Serialization.Serializer _serializer;
        readonly XmlReader _r;
        bool _pending;

        internal NativeSerializationReader(Serialization.Serializer serializer, XmlReader r, object owner)
        {
            _serializer = serializer;
            _r = r;
            Owner = owner;
        }

        /// <summary>The object that holds the one being read.</summary>
        public object Owner { get; private set; }

        /// <summary>The tag of the current value.</summary>
        public int Tag { get; private set; }

        /// <summary>Moves to the next value; false at the end of the object.</summary>
        public bool CanReadMore()
        {
            if (_pending)
                _r.Skip();
            _pending = false;
            while (_r.NodeType != XmlNodeType.Element && _r.NodeType != XmlNodeType.EndElement && !_r.EOF)
                _r.Read();
            if (_r.NodeType != XmlNodeType.Element)
                return false;
            Tag = int.Parse(_r.GetAttribute("t"), CultureInfo.InvariantCulture);
            _pending = true;
            return true;
        }

        string ReadText()
        {
            _pending = false;
            return _r.ReadElementContentAsString();
        }

        public int ReadInt32()
        {
            return int.Parse(ReadText(), CultureInfo.InvariantCulture);
        }

        public int ReadEnum()
        {
            return ReadInt32();
        }

        public int[] ReadArrayOfValues()
        {
            string text = ReadText().Trim();
            return text.Length == 0 ? new int[0]
                : Array.ConvertAll(text.Split(' '), s => int.Parse(s, CultureInfo.InvariantCulture));
        }

        /// <summary>Reads the object under the current tag, into <paramref name="current"/> when it fits.</summary>
        public T GetRef<T>(T current)
        {
            return (T)GetRefTyped(current, null, typeof(T));
        }

        public object GetRefTyped(object current, object context, Type type)
        {
            _pending = false;
            if (_r.IsEmptyElement)
            {
                _r.Read();
                return null;
            }
            _r.Read();
            while (_r.NodeType != XmlNodeType.Element)
                _r.Read();
            object value = _serializer.ReadObject(_r, type, current);
            while (_r.NodeType != XmlNodeType.EndElement)
                _r.Read();
            _r.ReadEndElement();
            return value;
        }
    }
}
