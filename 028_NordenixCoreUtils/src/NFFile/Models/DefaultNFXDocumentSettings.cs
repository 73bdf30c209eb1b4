/*
 * Holds the marker label list that serves as a document's default settings.
 */
using Nordenix.Common.CascadeProcessing;

namespace Nordenix.CoreUtils.NFFile.Models
{
    public class DefaultNFXDocumentSettings
    {
        #region Properties
        public NFMarkerLabelList NFMarkerLabelList { get; set; }
        #endregion
    }
}
