/*
 * Walks an object graph through reflection and writes it as an indented text tree, with one
 * numbered line per public property, optionally saved to a file. DumpToFile draws a random key for
 * the walk and hands it to DumpObject. DumpObject recurses into property values and list items,
 * tagging each instance it visits with an ObjectVisitAttribute that holds the key, attached
 * through TypeDescriptor. An instance met again under the same key gets a short back-reference
 * instead of a second expansion, and depth is capped at 100. The static fields are shared settings
 * for every walk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

/// <summary>
/// Writes a readable tree of an object's properties, for debugging.
/// </summary>
internal class ObjectTreeDumper
{
    /// <summary>
    /// When true, hash codes are appended to the root header, to each property line and to each
    /// list item line.
    /// </summary>
    public static bool ShowHashCodes = false;
    /// <summary>
    /// When true, properties marked DesignerSerializationVisibility.Hidden are skipped, and the
    /// HiddenTypes test is not made at all, because the two tests are exclusive.
    /// </summary>
    public static bool UseDesignerVisibility = false;
    /// <summary>
    /// Property types whose values are never read; such properties get only a line with the hidden
    /// reason, and only while UseDesignerVisibility is false.
    /// </summary>
    public static List<Type> HiddenTypes = new List<Type>() { typeof(AccessibleObject) };
    /// <summary>
    /// Non-primitive types written through ToString on one line, as primitives are, instead of
    /// being expanded; string is listed so text is not broken into its properties.
    /// </summary>
    public static List<Type> DirectValueTypes = new List<Type>() { typeof(string) };

    public ObjectTreeDumper()
    {
    }

    public void DumpToFile(bool reserved, string fileName)
    {
        DumpToFile(this, reserved, fileName);
    }

    public static void DumpToFile(object obj, bool reserved, string fileName)
    {
        // A fresh key per walk stops attributes left on objects by an earlier walk from counting
        // as visits in this one, because only a matching ProcessId marks a revisit.
        int visitKey = new Random((int)DateTime.Now.ToFileTime()).Next();
        string text = DumpObject(obj, "", 0, visitKey);
        // The StreamWriter(string) constructor creates the file or overwrites an existing one.
        using (StreamWriter writer = new StreamWriter(fileName))
        {
            writer.WriteLine(text);
            writer.Flush();
        }
    }

    public static string DumpObject(object obj, string indent, int depth, int visitKey)
    {
        // TypeDescriptor returns attributes added to this very instance by AddAttributes below, so
        // the mark stays with the object without changing its type.
        ObjectVisitAttribute visit = TypeDescriptor.GetAttributes(obj)[typeof(ObjectVisitAttribute)] as ObjectVisitAttribute;

        //Already visited in this walk
        if (visit != null && visit.ProcessId == visitKey)
        {
            // The attribute starts at 1 for the first visit, so the first repeat shows 2, the next
            // 3, and so on.
            visit.VisitCount++;
            return eexkz.snhnm(15269) + visit.VisitCount.ToString() + eexkz.snhnm(15358) + obj.ToString() + eexkz.snhnm(15346);
        }

        if (depth >= 100)
        {
            return eexkz.snhnm(15348);
        }

        // Marking happens before any property is read, so a property that leads back to this
        // object hits the revisit branch instead of recursing forever.
        TypeDescriptor.AddAttributes(obj, new Attribute[] { new ObjectVisitAttribute(visitKey) });

        string newLine = eexkz.snhnm(15105);
        string childIndent = indent + eexkz.snhnm(15108);
        string result = "";
        Type type = obj.GetType();
        string typeNamespace = type.Namespace ?? "";

        if (depth == 0)
        {
            result = type.Name + eexkz.snhnm(15110) + (ShowHashCodes ? eexkz.snhnm(15158) + obj.GetHashCode().ToString() + eexkz.snhnm(15145) : "");
            result = result + newLine + eexkz.snhnm(15147) + DateTime.Now.ToString();
            result = result + newLine + eexkz.snhnm(15192) + newLine + newLine;
        }

        // Types whose namespace does not contain the marker string are written through ToString;
        // only types inside it have their properties listed.
        if (!typeNamespace.Contains(eexkz.snhnm(15179)))
        {
            result = result + eexkz.snhnm(15346) + obj.ToString() + eexkz.snhnm(15346);
        }
        else if (type.IsPrimitive)
        {
            result = result + eexkz.snhnm(15346) + obj.ToString() + eexkz.snhnm(15346);
        }
        else
        {
            PropertyInfo[] properties = type.GetProperties();
            string line = "";

            if (properties.Length == 0)
            {
                result = result + eexkz.snhnm(15346) + obj.ToString() + eexkz.snhnm(15172);
            }
            else
            {
                result = result + eexkz.snhnm(15222) + properties.Length.ToString() + eexkz.snhnm(15208);
            }

            int propertyIndex = 0;
            foreach (PropertyInfo property in properties)
            {
                propertyIndex++;
                line = newLine + indent + eexkz.snhnm(15205) + propertyIndex.ToString() + eexkz.snhnm(15207) + property.Name
                    + (ShowHashCodes ? eexkz.snhnm(15158) + property.GetHashCode().ToString() + eexkz.snhnm(15145) : "")
                    + eexkz.snhnm(15207);

                if (property.CanRead)
                {
                    bool hidden = false;
                    string hiddenReason = "";

                    if (UseDesignerVisibility)
                    {
                        object[] attributes = property.GetCustomAttributes(typeof(DesignerSerializationVisibilityAttribute), true);
                        if (attributes.Length != 0)
                        {
                            hidden = (attributes[0] as DesignerSerializationVisibilityAttribute).Visibility == DesignerSerializationVisibility.Hidden;
                            if (hidden)
                            {
                                hiddenReason = eexkz.snhnm(15002);
                            }
                        }
                    }
                    else if (HiddenTypes.Contains(property.PropertyType))
                    {
                        hidden = true;
                        hiddenReason = eexkz.snhnm(15023);
                    }

                    if (!hidden)
                    {
                        if (property.PropertyType.IsPrimitive || DirectValueTypes.Contains(property.PropertyType))
                        {
                            try
                            {
                                if (property.GetIndexParameters().Length != 0)
                                {
                                    line = line + eexkz.snhnm(15346) + property.ToString() + eexkz.snhnm(15051);
                                }
                                else
                                {
                                    line = line + eexkz.snhnm(15346) + property.GetValue(obj, null)?.ToString() + eexkz.snhnm(15346);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A getter that throws does not stop the dump; the exception text
                                // goes into that property's line.
                                line += string.Format(eexkz.snhnm(15088), ex);
                            }
                        }
                        else
                        {
                            try
                            {
                                object value = property.GetValue(obj, null);
                                IList list = value as IList;
                                if (list != null)
                                {
                                    line = line + eexkz.snhnm(14878) + list.Count.ToString() + eexkz.snhnm(14856);
                                    int itemIndex = 0;
                                    // List items sit one indent unit deeper than child objects.
                                    // childIndent is widened for the items and restored
                                    // afterwards, so later properties keep the original depth.
                                    string savedIndent = childIndent;
                                    childIndent += eexkz.snhnm(15108);
                                    foreach (object item in list)
                                    {
                                        itemIndex++;
                                        line = line + newLine + savedIndent + eexkz.snhnm(15205) + itemIndex.ToString() + eexkz.snhnm(15207)
                                            + (ShowHashCodes ? eexkz.snhnm(15158) + item.GetHashCode().ToString() + eexkz.snhnm(15145) : "")
                                            + DumpObject(item, childIndent, depth + 1, visitKey);
                                    }
                                    childIndent = savedIndent;
                                }
                                else if (value != null)
                                {
                                    // A value of the same type as its owner is written through
                                    // ToString instead of being recursed, so a chain of same-type
                                    // objects does not open a new level for each link.
                                    if (value.GetType() != obj.GetType())
                                    {
                                        line += DumpObject(value, childIndent, depth + 1, visitKey);
                                    }
                                    else
                                    {
                                        line = line + eexkz.snhnm(15346) + value.ToString() + eexkz.snhnm(14848);
                                    }
                                }
                                else
                                {
                                    line += eexkz.snhnm(14884);
                                }
                            }
                            catch (Exception ex)
                            {
                                line += string.Format(eexkz.snhnm(15088), ex);
                            }
                        }
                    }
                    else
                    {
                        line += string.Format(eexkz.snhnm(14937), hiddenReason);
                    }
                }
                else
                {
                    line += eexkz.snhnm(14921);
                }

                if (line != "")
                {
                    result += line;
                }
            }
        }

        return result;
    }
}
