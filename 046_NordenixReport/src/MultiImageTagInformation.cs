using System.Collections.Generic;

namespace Nordenix.Report
{
    /// <summary>
    /// Holds images in a folder, 
    /// plus, in the case of comparison reports, optionally including subfolders
    /// containing filenames that will be used to tag images in the folder before and after comparison.
    /// </summary>
    public class MultiImageTagInformation : MultiImageInformation
    {
        /// <summary>
        /// Tags to show on images specific to comparison
        /// </summary>
        public List<string> Tags { get; set; } 
    }
}
