/*
 * Maps one value per EEG channel onto a head-map grid. Channel positions are derived once, at
 * construction, from the row labels of input 0. Each call takes column 0 of the input as the
 * per-channel values and returns the generator's grid.
 */
using System.Collections.Generic;
using Zalbezo.CoreUtils.HeadMap;
using Zalbezo.CoreUtils.Helpers;


namespace Zalbezo.CascadeProcessing.Engines.SignalProcessing
{
    public class EEGLocationsToRectangleImageInterpolatorEngine: ProcessingBlockBase
    {
        private readonly HeadMapGeneratorBase _headMapGeneratorBase; 

        public EEGLocationsToRectangleImageInterpolatorEngine(ProcessingBlockSettingsBase settings, IGridHelper gridHelper) : base(settings)
        {
            PointXY[] channelLocations =
                PointXY.GenerateChannelLocationsFromChannelNames(Settings.GetInputLabels(0).RowLabels);
            _headMapGeneratorBase = new HeadMapGeneratorBase(gridHelper, channelLocations);
        }

        protected override double[,] DoProcessing(List<double[,]> inputData)
        {
            int nData = inputData[0].GetLength(0);
            double[] data = new double[nData];
            // Only the first column is read; any other columns are ignored.
            for (int i = 0; i < nData; i++)
                data[i] = inputData[0][i, 0];

            return _headMapGeneratorBase.GenerateHeadMapValues(data);
        }
    }
}
