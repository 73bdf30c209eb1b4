/*
 * Deserializes XML text into the requested stream-info type by passing it to
 * SerializationHelper.FromXmlString.
 */
using Zalbezo.CoreUtils.Lsl;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class StreamInfoFactory
    {
        public static T FromXMLString<T>(string xml) where T : LSLStreamInfoBase
        {
            return SerializationHelper.FromXmlString<T>(xml);
        }
    }
}
