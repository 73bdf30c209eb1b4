using Nordenix.CoreUtils.EEGProcessing;
using Nordenix.CoreUtils.HeadMap;
using Nordenix.CoreUtils.PowerProcessing;
using Nordenix.CoreUtils.ZScoreProcessing.BlobAgeFit;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Zalbezo.Common.DataTypes.Eeg;

namespace Nordenix.CoreUtils.ZScoreProcessing
{
    /// <summary>
    /// Base class that turns per-band channel values into titled head-map sets.
    /// </summary>
    public class NordenixHeadMappedAnalysis
    {
        
        private static readonly BandDefinitions Bands = BandDefinition.NordenixBandDefinitions();
        /// <summary>
        /// Generated the band-based multi headmap data based on the provide band data (power, relative power, etc) of each channel.
        /// This is used for generating Power or RelativePower z-scores headmaps or qEEG power maps.
        /// The 1hz bands are generated on a separate call.
        /// </summary>
        /// <param name="data">The band-based data inout</param>
        /// <param name="channelViewType">Channel view.</param>
        /// <param name="includeGridData"> Include all grid data of every headmap in the mutli headmap data. This
        /// is a n by n grid data that includes all data on the head map (inside and outside) and is used in certain head map analysis. Default is true.</param>
        /// <returns>the multi headmap data</returns>
        protected MultiHeadMapData GenerateBandedMultiHeadMapData(double[][] data, ChannelViewType channelViewType, bool includeGridData = true)
        {
            // data must have at least as many rows as there are defined bands; extra rows are
            // ignored.
            var nBand = Bands.Bands.Count;
            var headMapGen = new NFHeadMapGenerator(channelViewType, includeGridData);
            var multiHeadMap = new MultiHeadMapData(nBand);

            for (var i = 0; i < nBand; i++)
            {
                var headmapData = new HeadMapData
                {
                    Title = Bands.Bands[i].Label,
                    ChannelData = data[i]
                };
                
                // Grid generation is skipped when not requested, leaving GridData unset, to save
                // work.
                if (includeGridData)
                {
                    var gridData = headMapGen.GenerateHeadMapValues(data[i]);
                    headmapData.GridData = gridData;
                }

                multiHeadMap.Add(headmapData);
            }

            return multiHeadMap;
        }

        /// <summary>
        /// Generate a 12 head map data for the full resolution 1 hz bands. This is used for the z-score calculation and power displays.
        /// </summary>
        /// <param name="data">the 1hz power data for each channel</param>
        /// <param name="iGroup">the group index. The full 1hz data has 60 bands, so the data is browsed 12 at a time with the group number.</param>
        /// <param name="channelViewType">Channel View</param>
        /// <returns>The 12-headmap 1hz multi head map data</returns>
        protected MultiHeadMapData Generate1HzMultiHeadMapData(double[][] data, int iGroup, ChannelViewType channelViewType)
        {
            // Always builds 12 maps with grid data, ignoring any includeGridData setting.
            var multiHeadMap = new MultiHeadMapData(12);
            var headMapGen = new NFHeadMapGenerator(channelViewType);

            // Group 2 covers bands 24 to 35, titled F25 to F36; data needs at least (iGroup +
            // 1)*12 rows.
            var i0 = iGroup*12;
            var i1 = (iGroup + 1)*12;
            for (var i = i0; i < i1; i++)
            {
                var gridData = headMapGen.GenerateHeadMapValues(data[i]);
                multiHeadMap.Add(new HeadMapData { Title = "F" + (i + 1), ChannelData = data[i], GridData = gridData });
            }

            return multiHeadMap;
        }

        /// <summary>
        /// Generate the multi headmap data for Power ratios info of each channel.
        /// This is used to generate headmaps for PowerRatio.
        /// </summary>
        /// <param name="data">Power ratio data for each channel</param>
        /// <param name="viewType">The channel view to generate the headmap</param>
        /// <param name="includeGridData"> Include all grid data of every headmap in the mutli headmap data. This
        /// is a n by n grid data that includes all data on the head map (inside and outside) and is used in certain head map analysis. Default is true.</param>
        /// <returns>Multi headmap for power ratio.</returns>
        protected MultiHeadMapData GeneratePowerRatioMultiHeadMapData(double[][] data, ChannelViewType viewType, bool includeGridData = true)
        {
            //The calculator has the power ratio labels such as Theta/Beta
            var calculator = new NordenixPowerBasedSpectralVariableCalculator();
            // This generator is built without the includeGridData flag, unlike the banded one,
            // even though grids may still be skipped below.
            var headMapGen = new NFHeadMapGenerator(viewType);

            // The ratio count comes from the calculator, so data must have at least that many rows
            // in the same order as its labels.
            var nRatio = calculator.NBandRatio;

            var multiHeadMap = new MultiHeadMapData(nRatio);

            for (var i = 0; i < nRatio; i++)
            {
                var headmapData = new HeadMapData
                {
                    Title = calculator.GetPowerRatioLabel(i),
                    ChannelData = data[i]
                };

                if (includeGridData)
                {
                    var gridData = headMapGen.GenerateHeadMapValues(data[i]);
                    headmapData.GridData = gridData;
                }
                
                multiHeadMap.Add(headmapData);
            }
            return multiHeadMap;
        }

        public NordenixHeadMappedAnalysis() { }
    }
}
