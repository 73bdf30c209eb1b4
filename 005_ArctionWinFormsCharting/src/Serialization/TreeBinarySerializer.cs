/*
 * Turns an object graph into a tree of ItemDataSet nodes and rebuilds objects from such a tree.
 * SerializeToBinTreeMethod1 first tries BinaryFormatter on a serializable object and keeps the
 * bytes. Otherwise it walks the object's fields and, if selected, its public properties by
 * reflection, recursing into each value and adding one child node per member. A process key
 * stamped on visited objects through TypeDescriptor attributes stops the walk from entering an
 * object twice. DeserializeFromBinTree reverses this: it deserializes a byte dump directly, or
 * resolves the node's type, creates an instance and fills it member by member through
 * WriteFieldValue and WritePropertyValue, which recurse back into it.
 */
using System;

using System.ComponentModel;
using System.Reflection;
using Arction.WinForms.Charting.Extensions;
using System.Runtime.Serialization.Formatters.Binary;

using Arction.WinForms.Charting.Views.View3D;
using Arction.WinForms.Charting.ViewsEventArgs;

namespace Arction.WinForms.Charting.Serialization
{
    #region Tree Binary Serializer

    /// <summary>
    /// One instance should serve a whole walk, because the key it stamps on objects decides what
    /// counts as already visited.
    /// </summary>
    [Serializable]
    internal class TreeBinarySerializer : IDisposable
    {
        //Prevent loops
        [NonSerialized]
        public int m_iProcessKey;

        [NonSerialized]
        internal static TreeBinarySerializer DebugInstance = new TreeBinarySerializer();

        #region IDisposable Members

        /// <summary>
        /// The Dispose(bool) overload has an empty body, so disposing releases nothing.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        void Dispose(bool bDisposed)
        {

        }

        /// <summary>
        /// The values are separate bits, so Properties | Fields selects both member kinds, while a
        /// node's ItemType holds a single value naming the kind of member it came from.
        /// </summary>
        [Flags]
        public enum ParseType
        {
            Properties = 1,
            Fields = 2,
        }

        /// <summary>
        /// Shared by all instances, and Interlocked.Increment gives each key-0 instance a distinct
        /// value even when instances are built on several threads.
        /// </summary>
        static int s_iProcessKeyCounter = 0;
        public TreeBinarySerializer() : this(0) { }

        /// <summary>
        /// Only fields are walked by default; properties are walked only when the caller adds the
        /// Properties flag.
        /// </summary>
        public ParseType SerializationSelection = ParseType.Fields;

        /// <summary>
        /// Zero means draw a fresh key from the counter; any other value is used as given, so new
        /// TreeBinarySerializer(7) treats objects already stamped with 7 as visited.
        /// </summary>
        public TreeBinarySerializer(int iProcessKey)
        {
            if (iProcessKey == 0)
                m_iProcessKey = System.Threading.Interlocked.Increment(ref s_iProcessKeyCounter);
            else
                m_iProcessKey = iProcessKey;
        }
        /// <summary>
        /// Returns true only when oTarget already carries an ObjectVisitAttribute with this key;
        /// otherwise it stamps one and returns false, so the first call marks an object and any
        /// later call with the same key reports it as seen.
        /// </summary>
        static bool isProccIDSame(object oTarget, int iProcIDToCompare)
        {
            ObjectVisitAttribute attrobjSerNameAT = TypeDescriptor.GetAttributes(oTarget)[typeof(ObjectVisitAttribute)] as ObjectVisitAttribute;

            if (attrobjSerNameAT != null && attrobjSerNameAT.ProcessId == iProcIDToCompare)
            {
                return true;
            }

            //Add new attr
            Attribute[] tmpAttArr = new Attribute[] { new ObjectVisitAttribute(iProcIDToCompare) };
            TypeDescriptor.AddAttributes(oTarget, tmpAttArr);
            return false;
        }

        /// <summary>
        /// Builds one node: a null input gives Null set and an empty TypeName, and any other input
        /// records its full type name. The returned node has an empty ItemName, which the member
        /// walkers fill in.
        /// </summary>
        public ItemDataSet SerializeToBinTreeMethod1(object obj)
        {
            ItemDataSet tmpIDMroot = new ItemDataSet();

            if (obj == null)
            {
                tmpIDMroot.Null = true;
            }
            else
            {
                Type tmpType = obj.GetType();
                tmpIDMroot.TypeName = tmpType.FullName;


                // A string or int is serializable and becomes a byte dump, while a class without
                // [Serializable] is walked member by member.
                bool bBinaryEnabled = tmpType.IsSerializable;

                if (bBinaryEnabled)
                {
                    Exception exRet = null;
                    bBinaryEnabled = SerializeObjectToByteArrayFormatter(obj, ref tmpIDMroot.BinDump, out exRet);
                    if (bBinaryEnabled)
                    {
                        // After a successful dump ms.ToArray yields an array, so Null normally
                        // stays false here.
                        tmpIDMroot.Null = (tmpIDMroot.BinDump == null);
                    }

                    tmpIDMroot.Collection = false;
                }

                // Also reached when BinaryFormatter threw, for example for a [Serializable] object
                // holding a field of a non-serializable type.
                if (!bBinaryEnabled)
                {
                    //Check proccess ID here... Only objects walked field by field can loop; a
                    //binary dump is whole, so a string or object met again is dumped again.
                    tmpIDMroot.Skipped = isProccIDSame(obj, m_iProcessKey);
                    if (tmpIDMroot.Skipped)
                    {
                        return tmpIDMroot;
                    }

                    // Fields must come first: ProcessFields allocates Childs afresh, and
                    // ProcessProperties appends after the existing children, so the reverse order
                    // would drop the property nodes.
                    ProcessFields(obj, tmpIDMroot);
                    ProcessProperties(obj, tmpIDMroot);
                }
            }

            return tmpIDMroot;
        }

        private void ProcessFields
            (object objSource, ItemDataSet tmpIDMTarget)
        {
            if (!SerializationSelection.HasFlag(ParseType.Fields))
                return;

            // Static and non-public fields of the runtime type are included along with instance
            // fields.
            FieldInfo[] fi = objSource.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public |
                BindingFlags.NonPublic | BindingFlags.Static);

            tmpIDMTarget.Collection = true;
            // Each field yields exactly one child, including failed or skipped ones, so the final
            // Resize keeps this length.
            tmpIDMTarget.Childs = new ItemDataSet[fi.Length];

            int iCount = 0;

            foreach (FieldInfo item in fi)
            {
                ItemDataSet tmpIMDField = new ItemDataSet();

                try
                {
                    tmpIMDField.ItemType = ParseType.Fields;
                    tmpIMDField.ItemName = item.Name;

                    bool notSerialized = false;
                    // A [NonSerialized] field gives a skipped node holding only its name; its
                    // value is never read.
                    if (item.Attributes.HasFlag(FieldAttributes.NotSerialized))
                    {
                        notSerialized = true;
                        tmpIMDField.Skipped = true;
                    }

                    if (!notSerialized)
                    {
                        // The recursion returns a new node, so the kind and name are set again on
                        // it; if GetValue or the recursion throws, the catch marks the earlier
                        // node skipped with the field's declared type.
                        tmpIMDField = SerializeToBinTreeMethod1(item.GetValue(objSource));
                        tmpIMDField.ItemType = ParseType.Fields;
                        tmpIMDField.ItemName = item.Name;
                        tmpIMDField.Skipped = false;
                        notSerialized = true;
                    }
                }
                catch (Exception)
                {
                    tmpIMDField.TypeName = item.FieldType.FullName;
                    tmpIMDField.Skipped = true;
                }

                tmpIDMTarget.Childs[iCount++] = tmpIMDField;
            }

            System.Array.Resize(ref tmpIDMTarget.Childs, iCount);

        }

        void ProcessProperties(object objSource, ItemDataSet tmpIDMTarget)
        {
            if (!SerializationSelection.HasFlag(ParseType.Properties))
                return;

            // Without binding flags this returns public instance and static properties; an
            // indexer's GetValue with no index throws and ends in a skipped node.
            PropertyInfo[] fi = objSource.GetType().GetProperties();

            tmpIDMTarget.Collection = true;
            // Example: with 3 field children and 2 properties the array grows to 5, and the
            // properties fill slots 3 and 4.
            int iCount = tmpIDMTarget.Childs == null ? 0 : tmpIDMTarget.Childs.Length;
            System.Array.Resize(ref tmpIDMTarget.Childs, iCount + fi.Length);

            foreach (PropertyInfo item in fi)
            {
                // ItemType is set before the try so a node built in the catch is still marked as a
                // property.
                ItemDataSet tmpIMDProp = new ItemDataSet();
                tmpIMDProp.ItemType = ParseType.Properties;

                try
                {
                    tmpIMDProp.ItemName = item.Name;

                    //This will trigger exception, eg index etc...
                    tmpIMDProp = SerializeToBinTreeMethod1(item.GetValue(objSource, null));
                    tmpIMDProp.ItemType = ParseType.Properties;
                    tmpIMDProp.ItemName = item.Name;
                    tmpIMDProp.Skipped = false;
                }
                catch (Exception)
                {
                    tmpIMDProp.TypeName = item.PropertyType.FullName;
                    tmpIMDProp.Skipped = true;
                }

                tmpIDMTarget.Childs[iCount++] = tmpIMDProp;
            }
        }

        /// <summary>
        /// Uses a fresh serializer; input that is not an ItemDataSet becomes null and yields null.
        /// </summary>
        public static object DeserializeObject(object o)
        {
            TreeBinarySerializer tbs = new TreeBinarySerializer();
            return tbs.DeserializeFromBinTree(o as ItemDataSet);
        }


        /// <summary>
        /// A null or skipped node gives null, and so does a Null node, since it has no dump and an
        /// empty TypeName. Any exception while rebuilding also ends in null.
        /// </summary>
        public object DeserializeFromBinTree(ItemDataSet idMagicObj)
        {
            if (idMagicObj == null)
                return null;

            if (idMagicObj.Skipped)
                return null;

            try
            {

                if (idMagicObj.BinDump != null)
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    System.IO.MemoryStream ms = new System.IO.MemoryStream(idMagicObj.BinDump);

                    object o = bf.Deserialize(ms);
                    ms.Dispose();
                    return o;
                }
                else if (idMagicObj.TypeName != "")
                {
                    //Write object 
                    Type idType = Type.GetType(idMagicObj.TypeName, false, true);
                    // A full name without an assembly is looked up only in the calling assembly
                    // and mscorlib, so every loaded assembly is then searched, ignoring case.
                    if (idType == null)
                    {
                        foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            idType = asm.GetType(idMagicObj.TypeName, false, true);
                            if (idType != null)
                                break;
                        }
                    }
                    if (idType == null)
                        return null;

                    //Create new instance
                    object o = null;
                    // Needs a public parameterless constructor (or a value type); otherwise the
                    // node yields null.
                    try
                    { o = Activator.CreateInstance(idType); }
                    catch (Exception)
                    {
                        return null;
                    }

                    //Check fields

                    if (idMagicObj.Collection)
                    {
                        // Each child's exception is swallowed, so one bad member keeps its default
                        // value and the rest are still written.
                        foreach (var item in idMagicObj.Childs)
                        {
                            try
                            {
                                if (item.ItemType == ParseType.Properties)
                                    WritePropertyValue(o, idType, item);
                                else if (item.ItemType == ParseType.Fields)
                                    WriteFieldValue(o, idType, item);
                            }
                            catch (Exception) { }
                        }
                    }

                    return o;
                }
            }
            catch (Exception)
            {

            }

            return null;
        }

        /// <summary>
        /// Looks for a public field first, then a non-public instance field unless the node is
        /// skipped; a skipped node that still matches a field sets it to null, since
        /// DeserializeFromBinTree returns null for it.
        /// </summary>
        void WriteFieldValue(object o, Type t, ItemDataSet idFieldObj)
        {
            if (idFieldObj.ItemType != ParseType.Fields)
                return;

            FieldInfo fi = t.GetField(idFieldObj.ItemName);
            if (fi == null && !idFieldObj.Skipped)
                fi = t.GetField(idFieldObj.ItemName, BindingFlags.NonPublic | BindingFlags.Instance);
            if (fi != null)
            {
                object oValue = DeserializeFromBinTree(idFieldObj);
                fi.SetValue(o, oValue);
            }
        }

        /// <summary>
        /// Only public, writable properties are set; read-only ones in the tree are ignored.
        /// </summary>
        void WritePropertyValue(object o, Type t, ItemDataSet idPropObj)
        {
            if (idPropObj.ItemType != ParseType.Properties)
                return;

            PropertyInfo pi = t.GetProperty(idPropObj.ItemName);
            if (pi != null)
            {
                if (pi.CanWrite)
                {
                    object oValue = DeserializeFromBinTree(idPropObj);
                    pi.SetValue(o, oValue, null);
                }
            }
        }

        /// <summary>
        /// On success binData holds the stream's bytes and exRet is null; on an exception binData
        /// is left as it was and false is returned.
        /// </summary>
        static bool SerializeObjectToByteArrayFormatter(object oSrcObject, ref byte[] binData, out Exception exRet)
        {
            try
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                System.IO.MemoryStream ms = new System.IO.MemoryStream();

                bf.Serialize(ms, oSrcObject);

                binData = ms.ToArray();

                ms.Dispose();
            }
            catch (Exception ex)
            {
                exRet = ex;
                return false;
            }

            exRet = null;
            return true;
        }

        //Public data


        /// <summary>
        /// Public data..
        /// </summary>

        [Serializable]
        public class ItemDataSet
        {
            /// <summary>
            /// Says whether the node came from a field or a property.
            /// </summary>
            public ParseType ItemType;

            /// <summary>
            /// Whole BinaryFormatter image of the value; when set, the rebuild ignores all other
            /// members.
            /// </summary>
            public byte[] BinDump;

            public bool Null;
            public bool Skipped;

            /// <summary>
            /// Set once members were walked; Childs then holds one node per field and property.
            /// </summary>
            public bool Collection;
            public ItemDataSet[] Childs;

            /// <summary>
            /// The empty string means no type, which the rebuild treats as nothing to create.
            /// </summary>
            public string TypeName = "";
            public string ItemName = "";


            /// <summary>
            /// Starts from ItemName, or TypeName for an unnamed root, and adds a suffix for the
            /// first matching state in the order Null, Skipped, BinDump, Collection; a dump shows
            /// its byte length and a collection its child count.
            /// </summary>
            public override string ToString()
            {
                string sRet = "";

                if (!String.IsNullOrEmpty(ItemName))
                    sRet = ItemName + eexkz.snhnm(14945);
                else
                    sRet = TypeName + eexkz.snhnm(14948);

                if (Null)
                    sRet += eexkz.snhnm(14951);
                else if (Skipped)
                    sRet += eexkz.snhnm(14748);
                else if (BinDump != null)
                    sRet += eexkz.snhnm(14740) + BinDump.Length + eexkz.snhnm(14730);
                else if (Collection)
                    sRet += eexkz.snhnm(14721) + Childs.Length + eexkz.snhnm(14768);

                return sRet;
            }

            /// <summary>
            /// Writes the whole tree, since child nodes are the same serializable class.
            /// </summary>
            public void Serialize(System.IO.Stream fs)
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(fs, this);
            }

            /// <summary>
            /// The as cast yields null when the stream holds something other than an ItemDataSet.
            /// </summary>
            public static ItemDataSet Deserialize(System.IO.Stream fs)
            {
                BinaryFormatter bf = new BinaryFormatter();
                return bf.Deserialize(fs) as ItemDataSet;
            }
        }
    }
    #endregion
}
