/*
 * Defines the abstract base for document serializers. All public Serialize and Deserialize
 * overloads end in Serialize(Stream, object, format) or Deserialize(Stream, object, Type, format);
 * these record the format, reset the per-run state and then call the abstract InternalSerialize or
 * InternalDeserialize that subclasses implement. When no format is given, it comes from the file
 * extension, or is C1d for streams and strings. A per-instance registry maps each type to a unique
 * alias and numeric id, with a separate cache of type-to-alias strings. Progress comes from
 * subclasses calling CheckSerializeProgress or CheckDeserializeProgress once per object; these
 * count objects and raise the LongOperation event with a fraction computed from ProgressMax or
 * from fixed bands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.ComponentModel;
using C1.FenleVel.Localization;
using C1.Win;

namespace C1.FenleVel
{
    /// <summary>
    /// Provides methods and properties to serialize objects in different document formats.
    /// </summary>
    public abstract class SerializerBase
    {
        /// <summary>
        /// Groups a type with its alias and numeric id as a single value.
        /// </summary>
        internal struct TypeAliasEntry
        {
            public Type TargetType;
            public string Alias;
            public int Id;

            public TypeAliasEntry(Type targetType, string alias, int id)
            {
                this.TargetType = targetType;
                this.Alias = alias;
                this.Id = id;
            }
        }

        /// <summary>
        /// Holds the alias and id recorded for one registered type; ToString joins them with a
        /// colon, so alias "Foo" with id 12 gives "Foo:12".
        /// </summary>
        internal class TypeAliasInfo
        {
            string alias;
            int id;

            public TypeAliasInfo(string alias, int id)
            {
                this.alias = alias;
                this.id = id;
            }

            public override string ToString()
            {
                return String.Concat(alias, ":", id);
            }

            public string Alias
            {
                get { return alias; }
            }

            public int Id
            {
                get { return id; }
            }
        }

        /// <summary>
        /// Keeps three lookups in step: alias to type, id to type, and type to alias info. Each
        /// method locks on the registry instance, so registration and lookups on one serializer do
        /// not interleave.
        /// </summary>
        internal class TypeAliasRegistry
        {
            Dictionary<string, Type> typesByAlias = new Dictionary<string, Type>();
            Dictionary<int, Type> typesById = new Dictionary<int, Type>();
            Dictionary<Type, TypeAliasInfo> aliasesByType = new Dictionary<Type, TypeAliasInfo>();

            /// <summary>
            /// Throws if the alias, the id or the type is already taken. All checks run before any
            /// map is changed, so a rejected registration leaves the registry as it was.
            /// </summary>
            public void Register(Type type, string alias, int id)
            {
                lock (this)
                {
                    if (typesByAlias.ContainsKey(alias))
                        throw new Exception(String.Format(Strings.Serializer.Errors.AliasAlreadyUsed, alias, type));
                    if (typesById.ContainsKey(id))
                        throw new Exception(String.Format(Strings.Serializer.Errors.IdAlreadyUsed, alias, id));
                    if (aliasesByType.ContainsKey(type))
                        throw new Exception(String.Format(Strings.Serializer.Errors.TypeAlreadyAliased, alias, type));

                    typesByAlias.Add(alias, type);
                    // Id 0 (the null type id) is never stored, so any number of types may register
                    // with id 0 and FindTypeById(0) returns null.
                    if (id != 0)
                        typesById.Add(id, type);
                    aliasesByType.Add(type, new TypeAliasInfo(alias, id));
                }
            }

            /// <summary>
            /// Returns true only when the alias, the id and the type are all unused. Because id 0
            /// is never stored, id 0 never makes this false on its own.
            /// </summary>
            public bool IsAvailable(Type type, string alias, int id)
            {
                lock (this)
                {
                    return (!typesByAlias.ContainsKey(alias) && !typesById.ContainsKey(id) && !aliasesByType.ContainsKey(type));
                }
            }

            public TypeAliasInfo FindByType(Type type)
            {
                lock (this)
                {
                    TypeAliasInfo info;
                    if (aliasesByType.TryGetValue(type, out info))
                        return info;
                    return null;
                }
            }

            public Type FindTypeByAlias(string alias)
            {
                lock (this)
                {
                    Type t;
                    if (typesByAlias.TryGetValue(alias, out t))
                        return t;
                    return null;
                }
            }

            public Type FindTypeById(int id)
            {
                lock (this)
                {
                    Type t;
                    if (typesById.TryGetValue(id, out t))
                        return t;
                    return null;
                }
            }
        }

        /// <summary>
        /// Indicates a null type.
        /// Do not call this member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const int c_NullTypeId = 0;

        /// <summary>
        /// Returns true when a converter exists and its exact runtime type is none of the five
        /// framework base converters listed. The comparison uses Equals on the type, so a class
        /// derived from ExpandableObjectConverter still counts as custom.
        /// </summary>
        internal static bool IsCustomConverter(TypeConverter converter)
        {
            if (null == converter)
                return false;
            Type t = converter.GetType();
            if (t.Equals(typeof(TypeConverter)) ||
                t.Equals(typeof(ComponentConverter)) ||
                t.Equals(typeof(ExpandableObjectConverter)) ||
                t.Equals(typeof(CollectionConverter)) ||
                t.Equals(typeof(ArrayConverter)))
                return false;
            return true;
        }

        /// <summary>
        /// Each serializer instance has its own registry, so aliases registered on one instance are
        /// not visible to another.
        /// </summary>
        private TypeAliasRegistry aliasRegistry = new TypeAliasRegistry();
        /// <summary>
        /// Maps types to alias strings. It is separate from the registry and has no lock;
        /// CacheTypeAlias throws on a type that is already present.
        /// </summary>
        private Dictionary<Type, string> typeAliasCache = new Dictionary<Type, string>();

        /// <summary>
        /// Builds "FullName,AssemblyName" using the simple assembly name with no version or key,
        /// e.g. "MyNs.Foo,MyLib". Types from assemblies in shortNameAssemblies (mscorlib) drop the
        /// suffix, so System.String gives "System.String".
        /// </summary>
        internal static string BuildTypeName(Type type, bool qualify)
        {
            string asm = null;
            if (qualify)
            {
                asm = type.Assembly.GetName().Name;

                if (shortNameAssemblies.ContainsKey(asm.ToLower()))
                    qualify = false;
            }
            // For generics, the framework's FullName already has bracketed, fully qualified
            // arguments; the name is cut at the first '[' and each argument is rebuilt
            // recursively. For example, List<int> becomes
            // "System.Collections.Generic.List`1[[System.Int32]]". The argument names use the
            // qualify flag after any mscorlib clearing above.
            if (type.IsGenericType)
            {
                StringBuilder sb = new StringBuilder();

                string s = type.FullName;
                s = s.Substring(0, s.IndexOf('['));

                sb.Append(qualify ? s + "," + asm : s);
                sb.Append('[');
                foreach (Type gt in type.GetGenericArguments())
                {
                    sb.Append('[');
                    sb.Append(BuildTypeName(gt, qualify));
                    sb.Append(']');
                }
                sb.Append(']');

                return sb.ToString();
            }

            return qualify ? type.FullName + "," + asm : type.FullName;
        }

        internal static string GetQualifiedTypeName(Type type)
        {
            return BuildTypeName(type, true);
        }

        /// <summary>
        /// A null or empty name gives C1d. The extension is compared in lower case, so "doc.C1DX"
        /// gives C1dx. Any other extension, or none, falls back to C1d.
        /// </summary>
        internal static C1DocumentFormatEnum GetFormatFromFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return C1DocumentFormatEnum.C1d;

            string ext = Path.GetExtension(fileName).ToLower();
            switch (ext)
            {
                case ".c1dx": return C1DocumentFormatEnum.C1dx;
                case ".c1db": return C1DocumentFormatEnum.C1db;
                default: return C1DocumentFormatEnum.C1d;
            }
        }

        /// <summary>
        /// Band limits used when ProgressMax is not set. The fraction is the count divided by the
        /// first limit that is not below it, so a count of 50 gives 0.5, 100 gives 1.0 and 101
        /// gives 0.101. Past 100000, int.MaxValue is the divisor and the fraction stays near zero.
        /// </summary>
        static int[] progressSteps = new int[] { 100, 1000, 10000, 100000 };
        /// <summary>
        /// Keys are lowercase simple assembly names whose types are written without an assembly
        /// suffix.
        /// </summary>
        static Dictionary<string, bool> shortNameAssemblies = new Dictionary<string, bool>() { { "mscorlib", true } };

        /// <summary>
        /// Initializes a new instance of the <see cref="SerializerBase"/> class.
        /// </summary>
        protected SerializerBase()
        {
        }

        /// <summary>
        /// Called when a <see cref="LongOperation"/> is performed.
        /// Do not use this member in your code, instead use the <see cref="Serializer.LongOperation"/> event.
        /// </summary>
        /// <param name="complete">0.0 - 1.0.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void OnLongOperation(double complete)
        {
            // The handler receives the completed fraction, normally between 0 and 1.
            if (null != longOperation) longOperation(this, new LongOperationEventArgs(complete));
        }

        /// <summary>
        /// Backing delegate for the LongOperation event. When it is null, both progress checks
        /// return before counting.
        /// </summary>
        LongOperationEventHandler longOperation;

        int progressCount;

        /// <summary>
        /// Last fraction reported in the ProgressMax mode. Serialize resets progressCount but not
        /// this field, so a new run compares against the last value reported by the previous run.
        /// </summary>
        double lastProgress;

        /// <summary>
        /// Do not call this member.  Used internally by objects that
        /// serialize to determine if a <see cref="LongOperation"/>
        /// callback is desired.
        /// </summary>
        /// <param name="o">The object being checked.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal void CheckSerializeProgress(object o)
        {
            // With no subscriber the object is not counted at all, so attaching a handler during a
            // run starts the count from that point.
            if (null == longOperation)
                return;
            // A null ProgressTypes counts every object. A non-null array counts only instances of
            // its types, and an empty array counts none.
            if (null != progressTypes)
            {
                if (!IsProgressType(o))
                    return;
            }

            progressCount++;
            // With ProgressMax set, events are thinned: one is raised only when the fraction moves
            // by more than 0.009 or hits exactly 1. With ProgressMax 1000, the first event comes
            // at the 10th object (0.01), and counts past 1000 raise nothing.
            if (progressMax > 0)
            {
                if (progressCount > progressMax)
                    return;
                double d = (double)progressCount / progressMax;
                if (Math.Abs(d - lastProgress) > .009 || progressCount == progressMax)
                {
                    OnLongOperation(d);
                    lastProgress = d;
                }
            }
            else
            {
                // Without ProgressMax, every counted object raises an event using the banded
                // divisor from progressSteps.
                int i = 0;
                for (; i < (int)progressSteps.GetLength(0) && progressCount > (int)progressSteps[i]; i++)
                { }
                int m = i >= (int)progressSteps.GetLength(0) ? int.MaxValue : (int)progressSteps[i];
                OnLongOperation((double)progressCount / (double)m);
            }
        }

        /// <summary>
        /// Do not call this member.  Used internally by objects that
        /// serialize to determine if a <see cref="LongOperation"/>
        /// callback is desired.
        /// </summary>
        /// <param name="o">The object being checked.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal void CheckDeserializeProgress(object o)
        {
            if (null == longOperation)
                return;
            if (null != progressTypes)
            {
                if (!IsProgressType(o))
                    return;
            }

            // Deserialization ignores ProgressMax and always uses the banded fraction, raising an
            // event for every counted object.
            progressCount++;

            int i = 0;
            for (; i < (int)progressSteps.GetLength(0) && progressCount > (int)progressSteps[i]; i++)
            { }
            int j = i >= (int)progressSteps.GetLength(0) ? int.MaxValue : (int)progressSteps[i];

            OnLongOperation((double)progressCount / (double)j);
        }

        internal DoubleRange ProgressRange
        {
            get { return options; }
            set { options = value; }
        }

        /// <summary>
        /// Do not call this member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public C1DocumentFormatEnum Format
        {
            get { return currentFormat; }
        }

        /// <summary>
        /// Do not call this member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public C1FormatVersion FormatVersion
        {
            get { return formatVersion; }
            internal set { formatVersion = value; }
        }

        C1DocumentFormatEnum currentFormat;
        C1FormatVersion formatVersion;

        /// <summary>
        /// Do not call this member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SystemInfo SystemInfo
        {
            get { return systemInfo; }
            internal set { systemInfo = value; }
        }

        SystemInfo systemInfo;

        /// <summary>
        /// Starts as DoubleRange.NaNRange; read and written only through ProgressRange.
        /// </summary>
        DoubleRange options = DoubleRange.NaNRange;
        Type[] progressTypes = null;
        /// <summary>
        /// Zero or negative selects the banded progress mode during serialization.
        /// </summary>
        int progressMax = 0;

        /// <summary>
        /// Do not call this member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public int ProgressMax
        {
            get { return progressMax; }
            set { progressMax = value; }
        }

        /// <summary>
        /// Do not call this member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Type[] ProgressTypes
        {
            get { return progressTypes; }
            set { progressTypes = value; }
        }

        /// <summary>
        /// Forwards subscriptions to the private delegate that OnLongOperation invokes.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event LongOperationEventHandler LongOperation
        {
            add { longOperation += value; }
            remove { longOperation -= value; }
        }

        /// <summary>
        /// Do not call this member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsTypeAliasValid(Type type, string alias, int id)
        {
            // Lets callers check an alias before RegisterTypeAlias, which throws on any clash.
            return aliasRegistry.IsAvailable(type, alias, id);
        }

        /// <summary>
        /// Do not call this member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void RegisterTypeAlias(Type type, string alias, int id)
        {
            // Virtual so subclasses can extend registration; the base call throws if the alias, id
            // or type is already taken.
            aliasRegistry.Register(type, alias, id);
        }

        /// <summary>
        /// Do not call this member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Serialize(Stream stream, object o, C1DocumentFormatEnum format)
        {
            // The format is stored for the subclass to read through Format during
            // InternalSerialize.
            currentFormat = format;

            progressCount = 0;
            // FormatVersion and SystemInfo are cleared so they show only what the current run sets
            // through their internal setters.
            formatVersion = null;
            systemInfo = null;

            this.InternalSerialize(stream, o);
        }

        /// <summary>
        /// Do not call this member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object Deserialize(Stream stream, object o, Type type, C1DocumentFormatEnum format)
        {
            currentFormat = format;

            progressCount = 0;
            formatVersion = null;
            systemInfo = null;

            return this.InternalDeserialize(stream, o, type);
        }

        /// <summary>
        /// Do not call this member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Serialize(string fileName, object o)
        {
            Serialize(fileName, o, GetFormatFromFileName(fileName));
        }

        /// <summary>
        /// Do not call this member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Serialize(Stream stream, object o)
        {
            Serialize(stream, o, C1DocumentFormatEnum.C1d);
        }

        /// <summary>
        /// Do not call this member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Serialize(string fileName, object o, C1DocumentFormatEnum format)
        {
            // FileMode.Create truncates an existing file before writing.
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                Serialize(fs, o, format);
        }

        /// <summary>
        /// Do not call this member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string SerializeToString(object o, C1DocumentFormatEnum format)
        {
            // Stays empty when nothing is written to the stream.
            string s = string.Empty;
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, o, format);

                if (ms.Length > 0)
                {
                    // Rewinds before reading. StreamReader uses a byte order mark if one is
                    // present and otherwise reads UTF-8.
                    ms.Position = 0;
                    StreamReader sr = new StreamReader(ms);
                    s = sr.ReadToEnd();
                    sr.Close();
                }
            }

            return s;
        }

        /// <summary>
        /// Do not call this member.
        /// </summary>
        public object Deserialize(string fileName, object o, Type type, C1DocumentFormatEnum format)
        {
            // The file is closed when the call returns; the result is whatever the stream overload
            // returns.
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                return Deserialize(fs, o, type, format);
        }

        /// <summary>
        /// Do not call this member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Deserialize(string fileName, object o)
        {
            // The target's runtime type becomes the expected type, so o must not be null here.
            Deserialize(fileName, o, o.GetType(), GetFormatFromFileName(fileName));
        }

        /// <summary>
        /// Do not call this member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object Deserialize(string fileName, Type type)
        {
            // Passes a null target, leaving InternalDeserialize to create the object of the given
            // type.
            return Deserialize(fileName, null, type, GetFormatFromFileName(fileName));
        }

        /// <summary>
        /// Do not call this member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Deserialize(Stream stream, object o)
        {
            // Stream overloads without a format always assume C1d, unlike the file overloads,
            // which read the extension.
            Deserialize(stream, o, o.GetType(), C1DocumentFormatEnum.C1d);
        }

        /// <summary>
        /// Do not call this member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object Deserialize(Stream stream, Type type)
        {
            // Passes a null target, leaving InternalDeserialize to create the object.
            return Deserialize(stream, null, type, C1DocumentFormatEnum.C1d);
        }

        /// <summary>
        /// Do not call this member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Deserialize(string fileName, object o, C1DocumentFormatEnum format)
        {
            // Uses the target's runtime type, so o must not be null.
            Deserialize(fileName, o, o.GetType(), format);
        }

        /// <summary>
        /// Do not call this member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object Deserialize(string fileName, Type type, C1DocumentFormatEnum format)
        {
            return Deserialize(fileName, null, type, format);
        }

        /// <summary>
        /// Do not call this member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Deserialize(Stream stream, object o, C1DocumentFormatEnum format)
        {
            // Uses the target's runtime type, so o must not be null.
            Deserialize(stream, o, o.GetType(), format);
        }

        /// <summary>
        /// Do not call this member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object Deserialize(Stream stream, Type type, C1DocumentFormatEnum format)
        {
            return Deserialize(stream, null, type, format);
        }

        /// <summary>
        /// Do not call this member.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object DeserializeFromString(string s, Type type)
        {
            // The string is written as UTF-8 by StreamWriter's default encoding and always read as
            // C1d.
            using (MemoryStream ms = new MemoryStream())
            {
                using (StreamWriter sw = new StreamWriter(ms))
                {
                    sw.Write(s);
                    // Flush pushes the buffered characters into the memory stream, and the rewind
                    // that follows lets reading start at the first byte.
                    sw.Flush();
                    ms.Seek(0, SeekOrigin.Begin);
                    // Returning inside both using blocks disposes the writer and stream only after
                    // deserialization finishes.
                    return Deserialize(ms, null, type, C1DocumentFormatEnum.C1d);
                }
            }
        }

        internal bool TryGetAlias(Type type, out string alias)
        {
            return typeAliasCache.TryGetValue(type, out alias);
        }

        /// <summary>
        /// Dictionary.Add throws for a type that is already cached, so callers check TryGetAlias
        /// first.
        /// </summary>
        internal void CacheTypeAlias(Type type, string alias)
        {
            typeAliasCache.Add(type, alias);
        }

        internal TypeAliasInfo GetAliasInfo(Type type)
        {
            return aliasRegistry.FindByType(type);
        }

        internal Type GetTypeByAlias(string alias)
        {
            return aliasRegistry.FindTypeByAlias(alias);
        }

        internal Type GetTypeById(int id)
        {
            // Id 0 is never stored, so it always returns null.
            return aliasRegistry.FindTypeById(id);
        }

        bool IsProgressType(object o)
        {
            // Returns true for the first listed type that o is an instance of; a null o matches
            // none.
            foreach (Type t in progressTypes)
            {
                if (t.IsInstanceOfType(o))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Do not call this member.  Called internally by objects that serialize.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected abstract void InternalSerialize(Stream stream, object o);

        /// <summary>
        /// Do not call this member.  Called internally by objects that deserialize.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected abstract object InternalDeserialize(Stream stream, object o, Type type);
    }
}
