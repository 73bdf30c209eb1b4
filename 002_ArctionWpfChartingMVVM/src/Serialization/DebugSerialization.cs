using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

namespace Arction.Wpf.ChartingMVVM.Serialization
{
    #region DebugPropertySerialization
    /// <summary>
    /// Marks an object as visited by the serialization pass with the given key.
    /// </summary>
    internal class SerializationKeyAttribute : Attribute
    {
        /// <summary>
        /// Key identifies one serialization pass. An object carrying an attribute with the current
        /// key has already been written in that pass.
        /// </summary>
        public int Key = 0;
        /// <summary>
        /// PrintIndex is incremented before it is printed, so the first back-reference to an object
        /// prints 2.
        /// </summary>
        public int PrintIndex = 1;
        public SerializationKeyAttribute(int key) { Key = key; }
    }

    /// <summary>
    /// Class for debugging how objects are serialized. Can be used to see complete object tree structure in text format. Converts the object you give into 
    /// multi-line string.
    /// </summary>
    internal class DebugPropertySerialization
    {

        #region Public methods

        /// <summary>
        /// Serializes this instance recursively to file path given as 2. parameter.
        /// </summary>
        /// <param name="includeMemoryAddress">Not used; <see cref="IncludeMemoryAddress"/> controls the memory addresses.</param>
        /// <param name="filePath">Text file path.</param>
        public void Serialize(bool includeMemoryAddress, string filePath)
        {
            Serialize(this, includeMemoryAddress, filePath);
        }

        /// <summary>
        /// Serializes recursively the object given as 1. parameter to file path given as 3. parameter. 
        /// Produces multi-line text file representing the structure of the object. 
        /// Names of the properties are tabulated and shows names of the properties and values in string format. 
        /// </summary>
        /// <param name="obj">Object instance.</param>
        /// <param name="includeMemoryAddress">Not used; <see cref="IncludeMemoryAddress"/> controls the memory addresses.</param>
        /// <param name="filePath">Text file path.</param>
        public static void Serialize(object obj, bool includeMemoryAddress, string filePath)
        {
            DateTime startTime = DateTime.Now;
            string dbPath = filePath;
            // Each call gets a fresh random key, so marks left on objects by earlier passes do not
            // match and those objects are written again in full.
            Random rd = new Random((int)System.DateTime.Now.ToFileTime());
            int key = rd.Next();

            // The whole tree is built in memory first. The file is then created or overwritten in
            // one write.
            string res = Serialize(obj, "", 0, key);
            using (StreamWriter sw = new StreamWriter(dbPath))
            {
                sw.WriteLine(res);
                sw.Flush();
            }
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// If true, the property's memory address is included in the property string.
        /// Use this if you want to differenciate two similar properties, and 
        /// want to find out which of them is the latter copy. The memory address of the 
        /// latter copy is different.
        /// </summary>
        public static bool IncludeMemoryAddress = false;

        /// <summary>
        /// If true, properties hidden with DesignerSerializationVisibility attribute are skipped.
        /// Otherwise properties of types in <see cref="SkipSerialization"/> are skipped.
        /// </summary>
        public static bool UseAttributes = false;

        /// <summary>
        /// Property types that are skipped when attributes are not used.
        /// </summary>
        public static List<Type> SkipSerialization = new List<Type>() { typeof(System.Windows.Forms.AccessibleObject) };

        /// <summary>
        /// Property types whose values are written as strings, like primitive types.
        /// </summary>
        public static List<Type> UseGetPropertyDump = new List<Type>() { typeof(String) };

        public DebugPropertySerialization()
        {
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Serializes the object recursively into text, starting from the given tab and tree level.
        /// Objects already visited with the same key are written as references.
        /// </summary>
        public static string Serialize(object obj, string curTab, int level, int key)
        {
            // The SerializationKeyAttribute is attached per instance through TypeDescriptor. A
            // matching key means a cycle or a shared reference, and the object is written as a
            // reference instead of being walked again.
            SerializationKeyAttribute att = (TypeDescriptor.GetAttributes(obj)[typeof(SerializationKeyAttribute)] as SerializationKeyAttribute);
            if (att != null && att.Key == key)
            {
                return ryehn.relyo(39915) + (att.PrintIndex += 1).ToString() + ryehn.relyo(39890) + obj.ToString() + ryehn.relyo(39902);
            }

            // A depth cap of 100 stops the walk on chains of distinct objects that the key marks
            // cannot catch.
            if (level >= 100)
                return ryehn.relyo(39900);

            // The object is marked before its children are walked, so a cycle that leads back here
            // takes the reference branch instead of recursing.
            Attribute[] attributes = new Attribute[] { new SerializationKeyAttribute(key) };
            TypeDescriptor.AddAttributes(obj, attributes);

            string content = "";

            string newLine = ryehn.relyo(39823);
            // nt is the indentation for child values, one step deeper than curTab.
            string nt = curTab + ryehn.relyo(39820);
            string childStrings = "";

            Type type = obj.GetType();
            string typeNamespace = type.Namespace;
            // Only the root gets the header with the type name and a timestamp.
            if (level == 0)
            {
                content = type.Name + ryehn.relyo(39818) + (IncludeMemoryAddress ? ryehn.relyo(39834) + obj.GetHashCode().ToString() + ryehn.relyo(39015) : "");
                content = content + newLine + ryehn.relyo(39013) + DateTime.Now.ToString();
                content = content + newLine + ryehn.relyo(39016) + newLine + newLine;
            }
            // Objects whose namespace does not contain this text are written only through
            // ToString; their properties are not walked.
            if (!typeNamespace.Contains(ryehn.relyo(38981)))
            {
                //Return only readable name
                content += ryehn.relyo(39902) + obj.ToString() + ryehn.relyo(39902);
                return content;
            }

            if (type.IsPrimitive)
            {
                content += ryehn.relyo(39902) + obj.ToString() + ryehn.relyo(39902);
                return content;
            }

            // GetProperties() returns public properties only, static ones included.
            var properties = type.GetProperties();
            string propertyString = "";

            if (properties.Length == 0)
            {
                content += ryehn.relyo(39902) + obj.ToString() + ryehn.relyo(38988);
            }
            else
            {
                content += ryehn.relyo(39002) + properties.Length.ToString() + ryehn.relyo(39000);
            }

            int count = 0;
            foreach (PropertyInfo prop in properties)
            {
                count += 1;
                // The counter is 1-based and gives each property's position in the output.
                propertyString = newLine + curTab + ryehn.relyo(38955) + count.ToString() + ryehn.relyo(38953) + prop.Name + (IncludeMemoryAddress ? ryehn.relyo(39834) + prop.GetHashCode().ToString() + ryehn.relyo(39015) : "") + ryehn.relyo(38953);
                #region Is serializeble
                if (prop.CanRead)
                {
                    //Look if hidden with DesignerSerializationVisibility attribute or does it belong to blacklist
                    bool isHidden = false;
                    string hiddenAttribute = "";
                    // UseAttributes chooses one hiding rule: either the designer attribute or the
                    // SkipSerialization type list. The two are never combined.
                    if (UseAttributes)
                    {
                        object[] attributesDes = prop.GetCustomAttributes(typeof(DesignerSerializationVisibilityAttribute), true);
                        if (attributesDes.Length > 0)
                        {
                            DesignerSerializationVisibilityAttribute vis = attributesDes[0] as DesignerSerializationVisibilityAttribute;
                            isHidden = (vis.Visibility == DesignerSerializationVisibility.Hidden);
                            if (isHidden)
                                hiddenAttribute = ryehn.relyo(38966);
                        }
                    }
                    else
                    {
                        if (SkipSerialization.Contains(prop.PropertyType))
                        {
                            isHidden = true;
                            hiddenAttribute = ryehn.relyo(39137);
                        }
                    }

                    #region Output if not hidden
                    if (!isHidden)
                    {

                        if (prop.PropertyType.IsPrimitive || UseGetPropertyDump.Contains(prop.PropertyType))
                        {
                            #region Read
                            try
                            {
                                // Indexed properties cannot be read without arguments, so only
                                // their signature is written.
                                if (prop.GetIndexParameters().Length != 0)
                                    propertyString += ryehn.relyo(39902) + prop.ToString() + ryehn.relyo(39109);
                                else
                                    propertyString += ryehn.relyo(39902) + prop.GetValue(obj, null)?.ToString() + ryehn.relyo(39902);
                            }
                            catch (Exception ex)
                            {
                                // A getter that throws has its exception written into the output;
                                // the rest of the walk continues.
                                propertyString += string.Format(ryehn.relyo(39120), ex.ToString());
                            }
                            #endregion
                        }
                        else
                        {
                            #region Write
                            try
                            {
                                object val = prop.GetValue(obj, null);
                                // The list check comes first. A null value is not an IList, so it
                                // falls through to the null branch.
                                if (val is IList)
                                {
                                    IList lst;
                                    lst = (val as IList);
                                    propertyString += ryehn.relyo(39090) + lst.Count.ToString() + ryehn.relyo(39096);
                                    int iCnt = 0;

                                    // nt is deepened only for the list items and restored
                                    // afterwards, so properties after the list keep the original
                                    // indent.
                                    string tempString = nt;
                                    nt = nt + ryehn.relyo(39820);

                                    foreach (object o in lst)
                                    {
                                        iCnt++;
                                        propertyString += newLine + tempString + ryehn.relyo(38955) + iCnt.ToString() + ryehn.relyo(38953) + (IncludeMemoryAddress ? ryehn.relyo(39834) + o.GetHashCode().ToString() + ryehn.relyo(39015) : "") + Serialize(o, nt, level + 1, key);
                                    }


                                    nt = tempString;

                                }
                                else if (val != null)
                                {
                                    // A value of the same type as its owner is written inline
                                    // instead of walked, so self-similar chains do not recurse.
                                    if (val.GetType() != obj.GetType())
                                        propertyString += Serialize(val, nt, level + 1, key);
                                    else
                                        propertyString += ryehn.relyo(39902) + val.ToString() + ryehn.relyo(39040);
                                }
                                else //Means null
                                {
                                    propertyString += ryehn.relyo(39276);
                                }


                            }
                            catch (Exception ex)
                            {
                                propertyString += string.Format(ryehn.relyo(39120), ex.ToString());
                            }
                            #endregion

                        }
                    }
                    #endregion
                    else
                    {
                        propertyString += string.Format(ryehn.relyo(39287), hiddenAttribute);

                    }
                }
                else
                    propertyString += ryehn.relyo(39239);

                if (propertyString != "")
                {
                    childStrings += propertyString;
                }

                #endregion
            }


            return content + childStrings;
        }
        #endregion
    }
    #endregion
}
