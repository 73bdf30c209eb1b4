using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.IO;
using System.Xml;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class JsonHelper
    {
        /// <summary>
        /// Serializes a .NET object to its JSON string representation.
        /// </summary>
        /// <typeparam name="T">The type of the object to serialize.</typeparam>
        /// <param name="obj">The object to serialize.</param>
        /// <param name="indented">Whether to format the JSON with indentation for readability.</param>
        /// <returns>A JSON string representing the object.</returns>
        /// <exception cref="ArgumentNullException">Thrown if the object to serialize is null.</exception>
        public static string SerializeToJson<T>(T obj, Boolean indented = true)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            // Configure JSON serializer settings
            var settings = new JsonSerializerSettings
            {
                Formatting = indented ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None, // Indented JSON for readability
                NullValueHandling = NullValueHandling.Ignore,                 // Skip null values
                TypeNameHandling = TypeNameHandling.Auto                      // Include type information for deserialization
            };

            // Serialize the object to JSON
            return JsonConvert.SerializeObject(obj, settings);
        }

        /// <summary>
        /// Converts a JSON string to its equivalent XML representation.
        /// </summary>
        /// <param name="json">The JSON string to convert.</param>
        /// <param name="rootElementName">The name of the root element in the resulting XML (default is "Root").</param>
        /// <returns>An XML string representation of the input JSON.</returns>
        /// <exception cref="ArgumentException">Thrown when the JSON input is null or empty.</exception>
        public static string ConvertJsonToXml(string json, string rootElementName = "Root")
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                throw new ArgumentException("JSON input cannot be null or empty.", nameof(json));
            }

            // Deserialize the JSON string into an XmlDocument
            XmlDocument xmlDoc = JsonConvert.DeserializeXmlNode(json, rootElementName);

            using (var stringWriter = new StringWriter())
            using (var xmlTextWriter = new XmlTextWriter(stringWriter) { Formatting = System.Xml.Formatting.Indented })
            {
                // Write the XML document to the StringWriter
                xmlDoc.WriteTo(xmlTextWriter);

                return stringWriter.ToString();
            }
        }
    }
}
