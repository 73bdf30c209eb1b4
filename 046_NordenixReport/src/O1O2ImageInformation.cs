using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Nordenix.Report
{
    /// <summary>
    /// Holds spectrum image information for specialized visualization
    /// of O1 and O2 channel spectrums.
    /// </summary>
    public class O1O2ImageInformation
    {
        /// <summary>
        /// The file name of the O1 channel frontal.
        /// </summary>
        private readonly string _o1FileName;

        /// <summary>
        /// The file name of the O2 channel frontal.
        /// </summary>
        private readonly string _o2FileName;

        /// <summary>
        /// The name of the folder holding the files.
        /// </summary>
        private readonly string _folderName;

        /// <summary>
        /// Path of the O1 file.
        /// </summary>
        public string O1FilePath => Path.Combine(_folderName, _o1FileName);

        /// <summary>
        /// Path of the O2 file.
        /// </summary>
        public string O2FilePath => Path.Combine(_folderName, _o2FileName);

        /// <summary>
        /// Creates an instance out of a given regular stacked spectrum image information
        /// object. Throws an exception if the given spectrum image information is null.
        /// </summary>
        /// <param name="spectrumImageInformation"></param>
        public O1O2ImageInformation(SpectrumImageInformation spectrumImageInformation)
        {
            // Checked up front, so a missing argument fails here and not later on a null
            // dereference.
            if (spectrumImageInformation == null)
            {
                throw new ArgumentNullException(nameof(spectrumImageInformation));
            }
            
            // The file name is matched case-insensitively against "o1" and then "o2". The test for
            // "o1" comes first, so a name containing both is taken as O1. If several files match,
            // the last one wins.
            foreach (var file in spectrumImageInformation.FileNames)
            {
                var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(file);
                if (fileNameWithoutExtension.ToLower(CultureInfo.InvariantCulture).Contains("o1"))
                {
                    _o1FileName = file;
                }
                else if (fileNameWithoutExtension.ToLower(CultureInfo.InvariantCulture).Contains("o2"))
                {
                    // If no file matches, that name stays null and the path property will throw
                    // when Path.Combine is given the null.
                    _o2FileName = file;
                }
            }

            // Only the folder is stored; the paths are built each time the properties are read.
            _folderName = spectrumImageInformation.FolderName;
        }
    }
}
