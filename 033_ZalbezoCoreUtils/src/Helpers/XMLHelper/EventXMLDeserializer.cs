/*
 * Deserializes XML strings with XmlSerializer and raises AfterDeserialization after each
 * successful result.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Zalbezo.CoreUtils.Helpers.XMLHelper;

public class EventXMLDeserializer
{
    public event EventHandler<EventArgs> AfterDeserialization;

    public T Deserialize<T>(string xml)
    {
        var serializer = new XmlSerializer(typeof(T));
        using var reader = new StringReader(xml);
        var result = (T)serializer.Deserialize(reader);
        // The event is raised only after Deserialize returns, so an exception skips it.
        OnAfterDeserialization();
        return result;
    }

    /// <summary>
    /// This is virtual so subclasses can add to or replace the notification.
    /// </summary>
    protected virtual void OnAfterDeserialization()
    {
        AfterDeserialization?.Invoke(this, EventArgs.Empty);
    }
}
