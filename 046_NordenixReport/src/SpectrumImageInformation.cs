using System.Collections.Generic;

namespace Nordenix.Report
{
    /// <summary>
    /// Includes information about the spectrum image and what peaks it contains.
    /// </summary>
    public class SpectrumImageInformation
    {
        /// <summary>
        /// The name of the folder holding all the spectrums. The folders in the folder should be named in Label (e.g. 0_AVG)
        /// format, so that sorting becomes possible. The folder names will not be printed.
        /// Inside each folder, 19 patient head maps contain file names identical to the last name 
        /// of the file in the spectrum folder (e.g. 0_AVG\1_A2_A1.png, 1_A2\AVG.png, and so on...)
        /// Maximum number of supported folders is currently unlimited.
        /// </summary>
        public string FolderName { get; set; }

        /// <summary>
        /// The head map image file names. These should have been same for each spectrum.
        /// The spectrums are expected to be stacked in the graph, in the same order as given in this parameter.
        /// </summary>
        public List<string> FileNames { get; set; }

        /// <summary>
        /// The peaks to be printed under every spectrum. The index of the peak indicated which of the spectrum file names given above and given in
        /// the same index here should hold the respective peak. Can be a collection of all zeros or ones if the goal is not to print peaks.
        /// </summary>
        public List<double[]> PeakFrequencies { get; set; }
    }
}
