/*
 * Contract for saving an NFBProtocol to a file and loading one from a file or an XML string, each
 * returning a result object.
 */
using Zalbezo.Common.DataTypes.Results;
using Nordenix.CoreUtils.Neurofeedback.Protocol;

namespace Nordenix.Common.Scenarios.Interfaces
{
    public interface INFBProtocolService
    {
        Result SaveFile(NFBProtocol nfbProtocol, string filePath);
        DataResult<NFBProtocol> Load(string filePath);
        DataResult<NFBProtocol> LoadFromXml(string xml);
    }
}
