/*
 * Saves and loads objects three ways: as XML text, as length-prefixed UTF-8 XML inside a stream,
 * or in BinaryFormatter form in files and streams. The stream pair belongs together:
 * SerializeAsXmlString writes a four-byte byte count before the text, and DeserializeFromXmlString
 * reads that count back to know how many bytes to decode.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Serialization;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class SerializationHelper
    {
        public static string ToXmlString<T>(T obj)
        {
            if (obj == null)
                return null;
            // Uses the runtime type, so a derived object is written with its own members, while
            // FromXmlString always reads with typeof(T).
            var serializer = new XmlSerializer(obj.GetType());
            using var writer = new StringWriter();
            serializer.Serialize(writer, obj);
            return writer.ToString();
        }
        
        public static T FromXmlString<T>(string xmlText)
        {
            if (xmlText.IsNullOrEmpty())
                return default;
            // string must start with 
            /*
             <?xml version="1.0" encoding="utf-16"?>
             <DeviceInfo xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns:xsd="http://www.w3.org/2001/XMLSchema">
             */

            using var stringReader = new StringReader(xmlText);
            // DTDs are refused with an XmlException, and with no resolver no external resources
            // are fetched during reading.
            using var xmlReader = XmlReader.Create(stringReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
            var serializer = new XmlSerializer(typeof(T));
            return (T)serializer.Deserialize(xmlReader);            
        }
        
        public static void SerializeAsXmlString<T>(T obj, Stream stream)
        {
            var xml = ToXmlString(obj);
            var buffer = Encoding.UTF8.GetBytes(xml);
            // Disposing the BinaryWriter also closes the caller's stream, so nothing more can be
            // written to it afterward.
            using var writer = new BinaryWriter(stream);
            // The Int32 prefix is written little-endian and counts UTF-8 bytes, not characters.
            writer.Write(buffer.Length);
            writer.Write(buffer);
        }

        public static T DeserializeFromXmlString<T>(T obj, Stream stream)
        {
            using var reader = new BinaryReader(stream);
            int length = reader.ReadInt32();
            // Reads the byte count given by the prefix and decodes those bytes as UTF-8. Disposing
            // this reader also closes the stream.
            var buffer = reader.ReadBytes(length);
            return FromXmlString<T>(Encoding.UTF8.GetString(buffer)); 
        }
        
        /// <summary>
        /// Save binary.
        /// </summary>
        /// <param name="obj">Object to serialize.</param>
        /// <param name="savePath">Path of the file to save.</param>
        public static void SaveBinary(object obj, string savePath)
        {
            // File.Create overwrites any existing file, and the formatter writes straight to the
            // file stream.
            using var file = File.Create(savePath);
            using var bw = new BinaryWriter(file);
            var binaryFormatter = new BinaryFormatter();
            binaryFormatter.Serialize(file, obj);
        }

        /// <summary>
        /// Load binary. e.g classify to existing class, e.g. string to string, but string of differenty version, classifies.
        /// </summary>
        /// <param name="loadPath">Path of the file to load.</param>
        public static T LoadBinary<T>(string loadPath, System.Runtime.Serialization.SerializationBinder binder = null)
        {
            using var file = File.OpenRead(loadPath);
            // A null binder leaves type resolution to the formatter's default. A supplied binder
            // can map stored type names to other types.
            var binaryFormatter = new BinaryFormatter {Binder = binder};
            return (T)binaryFormatter.Deserialize(file);
        }

        /// <summary>
        /// Load binary.
        /// </summary>
        /// <param name="fileStream">Stream of the file to load.</param>
        public static T LoadFromStream<T>(FileStream fileStream, System.Runtime.Serialization.SerializationBinder binder = null)
        {
            var binaryFormatter = new BinaryFormatter { Binder = binder };
            // Reads from the stream's current position and leaves the stream open for the caller.
            return (T)binaryFormatter.Deserialize(fileStream);
        }
    }

}
