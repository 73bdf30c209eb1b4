using System.Collections.Generic;
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.Report
{
    /// <summary>
    /// Convenience class for holding images in a folder, 
    /// plus, in the case of comparison reports, optionally including subfolders
    /// containing filenames that will be used to tag images in the folder.
    /// </summary>
    public class MultiImageInformation
    {
        /// <summary>
        /// The folder containing the images.
        /// </summary>
        public string FolderName { get; set; }

        /// <summary>
        /// The file in the folder.
        /// </summary>
        public List<string> FileNames { get; set; }

        /// <summary>
        /// Use this message if images do not exist.
        /// </summary>
        public string AlternateText { get; set; }

        /// <summary>
        /// If not null, this title will be printed for the images.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// If <see cref="Title"/> is not empty; this text will be printed after a ",",
        /// otherwise, it will be printed as it is.
        /// </summary>
        public string TextAfterTitle { get; set; }

        /// <summary>
        /// True if there is no folder or no image file to show.
        /// </summary>
        /// <returns></returns>
        public bool NoHeadMap()
        {
            return FolderName.IsNullOrEmpty() || FileNames.IsNullOrEmpty();
        }
    }
}
