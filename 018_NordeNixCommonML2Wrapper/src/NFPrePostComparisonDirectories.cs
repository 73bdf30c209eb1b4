/*
 * Builds the paths and file names of the figures that a pre/post comparison stores under one
 * working folder. Every folder derives from FiguresFolder, which sits inside the working folder.
 * Paths are computed without touching the disk, except ChannelERPFiles, which lists files that
 * already exist. The channel count picks the 19- or 37-channel name set, and band file names come
 * from band definitions loaded once for the whole type.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.DataTypes.Eeg;

namespace NordeNix.Common.ML2Wrapper
{
    public class NFPrePostComparisonDirectories
    {
        private readonly string _workingFolder;
        private readonly int _nChannels;
        /// <summary>
        /// Loaded once in the static constructor and shared by all instances, so
        /// BandHeadMapFileNames and BandHeadMapTags list the bands in the same order.
        /// </summary>
        private static readonly BandDefinitions _bandDefinitions;

        static NFPrePostComparisonDirectories()
        {
            _bandDefinitions = BandDefinition.NordenixBandDefinitions();
        }

        public NFPrePostComparisonDirectories(string workingFolder, int nChannels)
        {
            _workingFolder = workingFolder;
            _nChannels = nChannels;
        }

        #region Figures

        public string FiguresFolder => Path.Combine(_workingFolder, "figures");

        #region Heatmaps and Percentage Change Plots
        public string HeadMapsFolder => Path.Combine(FiguresFolder, "HeadMapPlots");
        
        /// <summary>
        /// Returns nRecording - 1 paths numbered from 2, one for each recording after the first.
        /// For nRecording = 3 this gives SpectrumPercentageChange2.jpeg and
        /// SpectrumPercentageChange3.jpeg. With 1 the list is empty. With 0 the capacity is -1, and
        /// List throws ArgumentOutOfRangeException.
        /// </summary>
        public List<string> GetPercentageChangeImagePaths(int nRecording)
        {
            var list = new List<string>(nRecording-1);
            for (var i = 1; i < nRecording; i++)
            {
                list.Add(Path.Combine(HeadMapsFolder, "SpectrumPercentageChange" + (i + 1) + ".jpeg"));
            }
            return list;
        }
        /// <summary>
        /// Has the same count and the same edge cases as GetPercentageChangeImagePaths.
        /// </summary>
        public List<string> GetBandPowerZScoreChangeImagePaths(int nRecording)
        {
            var list = new List<string>(nRecording-1);
            for (var i = 1; i < nRecording; i++)
            {
                // Numbered from 2: i = 1 gives "ZScoresChange2.jpeg", i = 2 gives
                // "ZScoresChange3.jpeg", matching the percentage change names above.
                list.Add(Path.Combine(HeadMapsFolder, "ZScoresChange" + (i + 1) + ".jpeg"));
            }
            return list;
        }
        #endregion Heatmaps and Percentage Change Plots

        #region ChannelSpectrum Plots
        public string ChannelSpectrumsFolder => Path.Combine(FiguresFolder, "ChannelSpectrumPlots");
        /// <summary>
        /// Exactly 19 channels selects the 19-channel names; any other count selects the 37-channel
        /// names. Each name becomes EChannelSpectrum_ plus the name plus .jpeg.
        /// </summary>
        public List<string> ChannelSpectrumFileNames => (_nChannels == 19 ? EEG1020Helper.NordenixChannelNames19 : EEG1020Helper.NordenixChannelNames37).Select(x => "EChannelSpectrum_" + x + ".jpeg").ToList();
        #endregion ChannelSpectrum Plots

        #region BandHeatMap
        public static List<string> BandHeadMapFileNames => _bandDefinitions.Bands.Select(definition => "HeadMap_" + definition.Label + ".jpeg").ToList();
        public static List<string> BandHeadMapTags => _bandDefinitions.Bands.Select(definition => definition.Label).ToList();
        #endregion BandHeatMap

        #region ERP Plots
        public string ChannelERPsFolder => Path.Combine(FiguresFolder, "ChannelERPPlots");
        /// <summary>
        /// Reads the disk on every access and throws DirectoryNotFoundException when the folder
        /// does not exist. The order is whatever Directory.GetFiles returns.
        /// </summary>
        public List<string> ChannelERPFiles => Directory.GetFiles(ChannelERPsFolder, "*.jpeg").ToList();
        #endregion ERP Plots

        #region ERP Images
        public string ERPImagesFolder => Path.Combine(FiguresFolder, "ChannelERPImages");
        public static List<string> GenerateERPImageFileNames(IEnumerable<string> channels)
        {
            // Each name is the prefix, then a two-digit index starting at 1, then the channel name
            // with no separator. Channels "Fz" and "Cz" give ERPImage01Fz.jpeg and
            // ERPImage02Cz.jpeg. The index comes from position, so channel order decides the
            // numbering.
            return channels.Select((t, iChannel) => $"ERPImage{iChannel+1:D2}" + t + ".jpeg").ToList();
        }
        #endregion ERP Images

        #region ERSPTF Images
        public string ERSPTFImagesFolder => Path.Combine(FiguresFolder, "ChannelERSPTFImages");

        public static List<string> GenerateERSPTFImageFileNames(IEnumerable<string> channels)
        {
            // Same numbering as the ERP image names, with the ERSPTFImage prefix.
            return channels.Select((t, iChannel) => $"ERSPTFImage{iChannel+1:D2}" + t + ".jpeg").ToList();
        }
        #endregion ERSPTF Images

        #region ITC Images
        public string ITCImagesFolder => Path.Combine(FiguresFolder, "ChannelITCImages");

        public static List<string> GenerateITCImageFileNames(IEnumerable<string> channels)
        {
            // Same numbering again, with the ITCImage prefix.
            return channels.Select((t, iChannel) => $"ITCImage{iChannel+1:D2}" + t + ".jpeg").ToList();
        }
        #endregion ITC Images

        #region CurrentRecording Topography

        /// <summary>
        /// The three topography images sit in the head map folder, not in their channel image
        /// folders.
        /// </summary>
        public string P300TopographyImagePath => Path.Combine(HeadMapsFolder, "P300Topography.jpeg");
        public string ERSPTopographyImagePath => Path.Combine(HeadMapsFolder, "ERSPTopography.jpeg");
        public string ITCTopographyImagePath => Path.Combine(HeadMapsFolder, "ITCTopography.jpeg");
        #endregion

        #endregion Figures
    }
}
