/*
 * Static XML file helpers. One flattens a document's top-level elements into a dynamic object, and
 * the others serialize and deserialize structs or any type with XmlSerializer.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Zalbezo.CoreUtils.Helpers.XMLHelper;

public static class FileXMLHelper
{
    public static dynamic DeserializeXmlToDynamic(string filePath)
    {
        var doc = new XmlDocument();
        // A null resolver stops the document from resolving external resources while it loads.
        doc.XmlResolver = null;
        if (File.Exists(filePath))
        {
            doc.Load(filePath);
        }
        else
        {
            throw new FileNotFoundException($"The file '{filePath}' was not found.");
        }

        dynamic dynamicObject = new ExpandoObject();
        var dynamicDict = (IDictionary<string, Object>)dynamicObject;

        foreach (XmlNode node in doc.DocumentElement.ChildNodes)
        {
            // Only direct child nodes of the root are read, each becoming a string member holding
            // its InnerText with nested text joined together, and a repeated name keeps the last
            // value.
            dynamicDict[node.Name] = node.InnerText;
        }

        return dynamicObject;
    }

    public static void WriteStructToXml<T>(T myStruct, string filePath) where T : struct
    {
        var serializer = new XmlSerializer(typeof(T));
        // StreamWriter replaces any existing file content.
        using var writer = new StreamWriter(filePath);
        serializer.Serialize(writer, myStruct);
    }

    public static T DeserializeStructFromXml<T>(string filePath) where T : struct
    {
        var serializer = new XmlSerializer(typeof(T));
        // FileMode.Open throws if the file does not exist.
        using var reader = new FileStream(filePath, FileMode.Open);
        return (T)serializer.Deserialize(reader);
    }

    public static void WriteFile<T>(string path, T obj)
    {
        var serializer = new XmlSerializer(typeof(T));
        // File.Create creates the file or truncates an existing one.
        var writer = File.Create(path);

        serializer.Serialize(writer, obj);
        writer.Close();
    }

    public static T ReadFile<T>(string path)
    {
        T obj = default(T);

        // A missing file gives default(T), which is null for reference types, instead of throwing.
        if (!File.Exists(path))
        {
            return obj;
        }

        var serializer = new XmlSerializer(typeof(T));
        var reader = new StreamReader(path);

        obj = (T)serializer.Deserialize(reader);
        reader.Close();

        return obj;
    }
}
