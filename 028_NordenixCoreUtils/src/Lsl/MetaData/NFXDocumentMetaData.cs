using System.Collections.Generic;
using System.Xml.Serialization;
using Nordenix.CoreUtils.NFFile;
using Nordenix.CoreUtils.Neurofeedback.Protocol;

namespace Nordenix.CoreUtils.Lsl.MetaData
{
    /// <summary>
    /// Root of the document metadata; XML names set the element layout.
    /// </summary>
    [XmlType("nfx-document")]
    public class NFXDocumentMetaData
    {
        #region Properties
        /// <summary>
        /// A various and basic information about NFX Document.
        /// </summary>
        [XmlElement("document-summary")]
        public NFSummary DocumentSummary { get; set; }

        /// <summary>
        /// NFB Protocol information if exists
        /// <seealso cref="NFBProtocol"/>
        /// </summary>
        [XmlElement("nfb-protocol")]
        public NFBProtocol NFBProtocol { get; set; }

        [XmlArray("eeg-channels"), XmlArrayItem("eeg-channel")]
        public List<string> EEGChannels { get; set; }

        [XmlArray("feedback-channels"), XmlArrayItem("feedback-channel")]
        public List<string> FeedbackChannels { get; set; }
        #endregion
    }
}
