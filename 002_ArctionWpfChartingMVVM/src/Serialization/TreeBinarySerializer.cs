/*
 * Converts an object graph into a tree of ItemDataSet nodes and rebuilds objects from such a tree.
 * GetSerialized first tries BinaryFormatter on serializable types. When that is not possible or
 * fails, it records fields and/or properties (chosen by SerializationSelection) as child nodes by
 * calling itself on each member value. Loops are cut by tagging each object walked member by
 * member through TypeDescriptor with a SerializationKeyAttribute carrying this instance's Key.
 * Desrialize walks the tree back: binary dumps are deserialized directly, and other nodes are
 * created with a parameterless constructor and filled member by member, with errors swallowed.
 */
using System;
using System.Runtime;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using System.IO.Compression;
using System.Windows.Media.Converters;
using System.Xaml;
using System.Collections.Concurrent;
using System.Threading;

namespace Arction.Wpf.ChartingMVVM.Serialization
{
    // Stores object trees as binary item data sets and restores them.
    [Serializable]
    internal class TreeBinarySerializer : IDisposable
    {
        /// <summary>
        /// Marks which walk tagged an object; two serializers sharing a Key treat each other's
        /// visited objects as already seen.
        /// </summary>
        [NonSerialized]
        public int Key;
    /// <summary>
    /// Process-wide key counter; Interlocked.Increment hands out distinct values across threads,
    /// starting at 1.
    /// </summary>
    private static int m_iProcessKey = 0;

        [NonSerialized]
        internal static TreeBinarySerializer Default = new TreeBinarySerializer();
        [NonSerialized]
        private static string _dbgFilePath = ryehn.relyo(39241);

        public TreeBinarySerializer() : this(0)
        {
        }

        /// <summary>
        /// A key of 0 means "take the next counter value", so the first counter-assigned key is 1.
        /// Any nonzero key is used as given, even if another instance already holds it.
        /// </summary>
        public TreeBinarySerializer(int key)
        {
            if (key == 0)
            {
                Key = Interlocked.Increment(ref m_iProcessKey);
                return;
            }
            Key = key;
        }

        /// <summary>
        /// Keeps retrying for about 1000 ms of TickCount and swallows every exception, such as a
        /// locked file. Each successful write replaces the whole file, because StreamWriter(path)
        /// overwrites.
        /// </summary>
        static void _Debug(string s)
        {
            int ticks = Environment.TickCount;
            bool written = false;
            while (!written && Environment.TickCount <= ticks + 1000)
            {
                try
                {
                    using (StreamWriter txt = new StreamWriter(_dbgFilePath))
                    {
                        txt.WriteLine(s);
                    }
                    written = true;
                }
                catch
                { }
            }
        }
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Has no body, so Dispose releases nothing.
        /// </summary>
        void Dispose(bool disposing)
        {

        }

        #endregion
        /// <summary>
        /// Defaults to fields only, so properties are recorded only if the Properties flag is also
        /// set.
        /// </summary>
        public ItemTypes SerializationSelection = ItemTypes.Fields;

        /// <summary>
        /// Flags allow both to be combined: Properties | Fields gives 3, and HasFlag then passes
        /// for each.
        /// </summary>
        [Flags]
        public enum ItemTypes
        {
            Properties = 0x1,
            Fields = 0x2,
        }
        /// <summary>
        /// One node of the stored tree; TypeName holds the runtime full name that Desrialize uses
        /// to recreate the object.
        /// </summary>
        [Serializable]
        public class ItemDataSet
        {
            public string TypeName = "";
            public string ItemName = "";
            public ItemTypes ItemType;
            public byte[] BinDump;
            public bool Null;
            public bool Skipped;

            public bool Collection;
            /// <summary>
            /// Field children come first, then property children appended after them.
            /// </summary>
            public ItemDataSet[] Childs;
            /// <summary>
            /// Prefixes the item name, or the type name when the item has no name, and then adds
            /// one marker chosen in the order Null, Skipped, BinDump, Collection. A node with none
            /// of these set gets only the prefix.
            /// </summary>
            public override string ToString()
            {
                string str = "";
                if (!string.IsNullOrEmpty(ItemName))
                    str = ItemName + ryehn.relyo(39215);
                else
                    str = TypeName + ryehn.relyo(39212);

                if (Null)
                    str += ryehn.relyo(39209);
                else if (Skipped)
                    str += ryehn.relyo(39220);
                else if (BinDump != null)
                    str += ryehn.relyo(39228) + BinDump.Length.ToString() + ryehn.relyo(39174);
                else if (Collection)
                    str += ryehn.relyo(39183) + Childs.Length.ToString() + ryehn.relyo(39184);
                return str;

            }
            /// <summary>
            /// Writes the whole tree, since Childs is an array of the same [Serializable] class.
            /// </summary>
            public void Save(Stream stream)
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(stream, this);
            }
            public static ItemDataSet Load(Stream stream)
            {
                BinaryFormatter bf = new BinaryFormatter();
                // Returns null when the stream's root object is not an ItemDataSet.
                return bf.Deserialize(stream) as ItemDataSet;
            }
        }
        /// <summary>
        /// Check for the skipped attribute.
        /// Add it if it didn't exist.
        /// Returns false if not exist.
        /// </summary>
        static bool CheckSkip(object obj, int iKey)
        {
            SerializationKeyAttribute skipAtt = TypeDescriptor.GetAttributes(obj)[typeof(SerializationKeyAttribute)] as SerializationKeyAttribute;
            // Only a tag with this exact key counts; an object tagged by another serializer is
            // treated as unvisited and tagged again.
            if (skipAtt != null && skipAtt.Key == iKey) return true;

            //It didn't exist, need to add it now
            Attribute[] attributes = new Attribute[] { new SerializationKeyAttribute(iKey) };
            // The tag stays on the object after the walk ends, so serializing the same non-binary
            // object again with the same instance yields a Skipped root.
            TypeDescriptor.AddAttributes(obj, attributes);
            return false;
        }

        public ItemDataSet GetSerialized(object obj)
        {
            ItemDataSet ret = new ItemDataSet();

            // A null value gives a Null node with an empty TypeName, which Desrialize turns back
            // into null.
            if (obj == null)
            {
                ret.Null = true;
                return ret;
            }

            Type type = obj.GetType();

            ret.TypeName = type.FullName;
            // Covers [Serializable] types, including primitives and strings.
            bool serialized = type.IsSerializable;
            if (serialized)
            {
                Exception exc = null;
                // If Bin fails, for example because a nested field's type is not serializable,
                // serialized becomes false and the object falls through to the member walk below.
                serialized = Bin(obj, ref ret.BinDump, out exc);
                if (serialized)
                {
                    ret.Null = (ret.BinDump == null);

                }
                ret.Collection = false;
            }
            if (!serialized)
            {
                // Only objects walked field by field can loop; a binary dump is whole, so a
                // string or object met again is dumped again.
                ret.Skipped = CheckSkip(obj, Key);
                if (ret.Skipped)
                {
                    return ret; //No need to go futher on this object & childs
                }
                // Properties are appended after the field children, so the order of the walk is
                // fixed: fields, then properties.
                FieldSerialization(obj, ret);
                PropertySerialization(obj, ret);
            }

            return ret;
        }

        void FieldSerialization(object obj, ItemDataSet elem)
        {
            if (!SerializationSelection.HasFlag(ItemTypes.Fields))
                return;
            // Static fields are included, so their values are recorded with every instance.
            FieldInfo[] fields = obj.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);

            // Set even when the type has no fields, which leaves an empty Childs array.
            elem.Collection = true;
            elem.Childs = new ItemDataSet[fields.Length];
            int iCount = 0;
            foreach (FieldInfo fieldinfo in fields)
            {
                ItemDataSet child = new ItemDataSet();
                try
                {
                    child.ItemType = ItemTypes.Fields;
                    child.ItemName = fieldinfo.Name;
                    bool serialized = false;
                    // [NonSerialized] fields become Skipped nodes that keep their name but have no
                    // TypeName.
                    if (fieldinfo.Attributes.HasFlag(FieldAttributes.NotSerialized))
                    {
                        serialized = true;
                        child.Skipped = true;
                    }
                    if (!serialized)
                    {
                        // The recursion uses the same Key, so a shared or looping reference inside
                        // the tree is cut at its second visit.
                        child = GetSerialized(fieldinfo.GetValue(obj));
                        child.ItemType = ItemTypes.Fields;
                        child.ItemName = fieldinfo.Name;
                        child.Skipped = false;
                        serialized = true;
                    }
                }
                catch (Exception)
                {
                    // A failing GetValue or nested walk leaves a Skipped node that carries the
                    // declared field type.
                    child.TypeName = fieldinfo.FieldType.FullName;
                    child.Skipped = true;
                }
                elem.Childs[iCount++] = child;
            }
            Array.Resize(ref elem.Childs, iCount);
        }
        void PropertySerialization(object obj, ItemDataSet elem)
        {
            if (!SerializationSelection.HasFlag(ItemTypes.Properties))
                return;
            // Returns public properties only, instance and static alike.
            PropertyInfo[] properties = obj.GetType().GetProperties();
            elem.Collection = true;
            int iCount = elem.Childs == null ? 0 : elem.Childs.Length;
            // Grows the array so that property children land after the field children already
            // stored.
            Array.Resize(ref elem.Childs, iCount + properties.Length);
            foreach (PropertyInfo property in properties)
            {
                ItemDataSet child = new ItemDataSet();
                child.ItemType = ItemTypes.Properties;
                try
                {
                    child.ItemName = property.Name;

                    // An indexer throws here because no index arguments are passed; the catch
                    // records it as a Skipped node.
                    child = GetSerialized(property.GetValue(obj, null));
                    child.ItemType = ItemTypes.Properties;
                    child.ItemName = property.Name;
                    child.Skipped = false;
                }
                catch (Exception)
                {
                    child.TypeName = property.PropertyType.FullName;
                    child.Skipped = true;
                }
                elem.Childs[iCount++] = child;
            }
        }

        /// <summary>
        /// Gets a fresh key from the counter; an argument that is not an ItemDataSet yields null.
        /// </summary>
        public static object Desrialize(object val)
        {
            TreeBinarySerializer tracker = new TreeBinarySerializer();
            return tracker.Desrialize(val as ItemDataSet);
        }

        public object Desrialize(ItemDataSet wItem)
        {
            // Returns null for null or skipped nodes, unresolved types, types without a
            // parameterless constructor, and any failure.
            if (wItem == null || wItem.Skipped)
                return null;
            try
            {
                // A binary dump takes precedence; Childs is not looked at for such nodes.
                if (wItem.BinDump != null)
                {
                    BinaryFormatter bf = new BinaryFormatter();

                    MemoryStream stream = new MemoryStream(wItem.BinDump);
                    object val = bf.Deserialize(stream);
                    stream.Dispose();
                    return val;
                }
                if (wItem.TypeName != "")
                {
                    // A full name without an assembly resolves only in the calling assembly or
                    // mscorlib, so the loop below searches every loaded assembly. Both lookups
                    // ignore case.
                    Type t = Type.GetType(wItem.TypeName, false, true);
                    if (t == null)
                    {
                        foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            t = asm.GetType(wItem.TypeName, false, true);
                            if (t != null)
                                break;
                        }
                    }
                    if (t == null)
                    {
                        return null;
                    }
                    object val = null;
                    try
                    {
                        val = Activator.CreateInstance(t);
                    }
                    catch (Exception)
                    {//Missing default constructor
                        return null;
                    }
                    if (wItem.Collection)
                    {
                        // Each member is restored on its own, so one failure leaves that member at
                        // its constructor value and the others still load.
                        foreach (ItemDataSet child in wItem.Childs)
                        {
                            try
                            {
                                if (child.ItemType == ItemTypes.Properties)
                                {
                                    PropertyLoad(val, t, child);
                                }
                                else if (child.ItemType == ItemTypes.Fields)
                                {
                                    FieldLoad(val, t, child);
                                }
                            }
                            catch (Exception)
                            {
                                //All errors ignored since internals can differ. 
                            }
                        }
                    }
                    return val;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        void FieldLoad(object obj, Type t, ItemDataSet item)
        {
            if (item.ItemType != ItemTypes.Fields)
                return;
            // Public fields are tried first; private instance fields are searched only for items
            // that are not Skipped, so a skipped private field keeps its constructor value.
            FieldInfo _fieldinfo = t.GetField(item.ItemName);
            if (_fieldinfo == null && !item.Skipped)
                _fieldinfo = t.GetField(item.ItemName, BindingFlags.NonPublic | BindingFlags.Instance);
            if (_fieldinfo != null)
            {
                object value = Desrialize(item);
                _fieldinfo.SetValue(obj, value);
            }
        }

        void PropertyLoad(object obj, Type t, ItemDataSet item)
        {
            if (item.ItemType != ItemTypes.Properties)
                return;
            // Read-only or non-public properties are left at the values the constructor gave them.
            PropertyInfo info = t.GetProperty(item.ItemName);
            if (info != null && info.CanWrite)
            {
                object value = Desrialize(item);
                info.SetValue(obj, value, null);
            }
        }

        /// <summary>
        /// On success, bin holds the full BinaryFormatter payload and retexc is null. On failure,
        /// bin is left as it was and the exception is handed back.
        /// </summary>
        static bool Bin(object obj, ref byte[] bin, out Exception retexc)
        {
            try
            {
                // Create a memory stream to save the object binary representation.
                BinaryFormatter _srlzr = new BinaryFormatter();
                MemoryStream stream = new MemoryStream();
                _srlzr.Serialize(stream, obj);
                bin = stream.ToArray();
                stream.Dispose();
            }
            catch (Exception exc)
            {
                retexc = exc;
                return false;
            }
            retexc = null;
            return true;
        }


    }
}
