/*
 * Loads and saves NFBProtocol objects as XML with XmlSerializer, reporting failures in result
 * objects rather than throwing. Load reads the file and passes the text to LoadFromXml, which
 * rejects blank text, cleans it with ProtocolXmlSanitizer before deserializing, and treats a null
 * result as empty. SaveFile serializes the object straight into a new file.
 */
using Nordenix.Common.Cloud;
using Nordenix.Common.Scenarios.Interfaces;
using Zalbezo.Common.DataTypes.Results;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using System;
using System.IO;
using System.Xml.Serialization;

namespace Nordenix.Common.Scenarios.Implementations
{
    public class XmlNFBProtocolService : INFBProtocolService
    {
        public DataResult<NFBProtocol> Load(string filePath)
        {
            try
            {
                string xml = File.ReadAllText(filePath);
                return LoadFromXml(xml);
            }
            catch (Exception ex)
            {
                return new DataResult<NFBProtocol>
                {
                    Exception = ex
                };
            }
        }

        public DataResult<NFBProtocol> LoadFromXml(string xml)
        {
            var result = new DataResult<NFBProtocol>();
            try
            {
                // Thrown into the local catch so that blank input is reported the same way as a
                // parse error.
                if (string.IsNullOrWhiteSpace(xml))
                {
                    throw new InvalidDataException("The protocol is empty.");
                }
                var serializer = new XmlSerializer(typeof(NFBProtocol));
                using (StringReader reader = new StringReader(ProtocolXmlSanitizer.Clean(xml)))
                {
                    result.Data = (NFBProtocol)serializer.Deserialize(reader);

                    if (result.Data == null)
                    {
                        throw new InvalidDataException("The protocol is empty.");
                    }
                    // Set only after a non-null object is confirmed, so callers can rely on Data
                    // whenever IsSuccessful is true.
                    result.IsSuccessful = true;
                }
            }
            catch (Exception ex)
            {
                result.Exception = ex;
            }
            return result;
        }

        public Result SaveFile(NFBProtocol nfbProtocol, string filePath)
        {
            var result = new Result();
            try
            {
                XmlSerializer s = new XmlSerializer(typeof(NFBProtocol));
                // File.Create overwrites an existing file, so a failed serialization can leave a
                // partly written file behind.
                using (FileStream f = File.Create(filePath))
                {
                    s.Serialize(f, nfbProtocol);

                    result.IsSuccessful = true;
                }
            }
            catch (Exception ex)
            {
                result.Exception = ex;
            }
            return result;
        }
    }
}
