/*
 * Holds the marker label list that new documents are given by default.
 */
namespace Nordenix.CoreUtils.NFFile
{
    public class DefaultNFXDocumentSettings
    {
        #region Properties

        public NFMarkerLabelList NFMarkerLabelList { get; set; }
        #endregion
    }
}
