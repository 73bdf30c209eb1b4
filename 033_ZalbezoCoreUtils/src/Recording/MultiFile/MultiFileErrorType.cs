/*
 * Error categories for multi-file loading. Each Description gives display text, and None (0)
 * covers both success and unclassified.
 */
using System.ComponentModel;

namespace Zalbezo.CoreUtils.Recording.MultiFile
{
    public enum MultiFileErrorType
    {
        [Description("Not Classified Or Success")]
        None,

        [Description("Failed to Read File")]
        FileLoadError,

        [Description("File Not found")]
        FileNotFound,

        [Description("Incompatible")]
        Incompatible,

        [Description("Duplicated")]
        Duplicated
    }
}
