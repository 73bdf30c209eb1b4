/*
 * Sets up head-map generation for a channel view. It scales the electrode offsets into a 100-unit
 * head image and passes them, with a grid helper, to the base generator. GetDummyGridData produces
 * a grid from all-zero channel values, sized to the view's channel count.
 */
using Nordenix.Common.CascadeProcessing;
using Zalbezo.Common.ComplexOperations;
using Zalbezo.CoreUtils.HeadMap;

namespace Nordenix.CoreUtils.HeadMap
{
    public class NFHeadMapGenerator : HeadMapGeneratorBase
    {
        #region Static Methods

        /// <summary>
        /// Calculates positions of the electrodes of a view for optimal unscaled visualization
        /// </summary>
        public static PointXY[] GetNFHeadMapChannelLocations(ChannelViewType viewType, bool includeGridData)
        {
            // impossible to generate map without input data (no channels)
            if (!includeGridData) return new PointXY[0];

            // Each offset is scaled by 1.25 and shifted by (46, 40). For example, Cz (0, 0) maps
            // to (46, 40) and Fp1 (-11, 27) maps to (32.25, 73.75).
            HeadMap2DElectrodeList elecList = HeadMap2DElectrodeList.Factory(viewType);
            var list = new PointXY[elecList.Count];
            for (int i = 0; i < elecList.Count; i++)
                list[i] = new NFDataPoint { X = 46 + 1.25 * elecList[i].X, Y = 40 + 1.25 * elecList[i].Y };
            return list;
        }

        #endregion

        public NFHeadMapGenerator(ChannelViewType viewType) : this(viewType, true) { }

        public NFHeadMapGenerator(ChannelViewType viewType, bool includeGridData)
            : base(new GridHelper(),
                GetNFHeadMapChannelLocations(viewType, includeGridData),
                new HeadImageInfo { PMax = 95, PMin = 0, Size = 100 })
        {
        }

        /// <summary>
        /// ViewRaw returns an empty 0×0 grid before any generator is built, because Factory throws
        /// for it.
        /// </summary>
        public static double[,] GetDummyGridData(ChannelViewType channelViewType)
        {
            if (channelViewType==ChannelViewType.ViewRaw)
                return new double[0, 0];

            var map = new NFHeadMapGenerator(channelViewType);
            // The counts 37, 19 and 18 match the lengths of the combined, ViewA and ViewB layouts.
            var numCh = channelViewType == ChannelViewType.ViewAAndB
                ? 37
                : channelViewType == ChannelViewType.ViewA ? 19 : 18;
            return map.GenerateHeadMapValues(new double[numCh]);
        }
    }
}
