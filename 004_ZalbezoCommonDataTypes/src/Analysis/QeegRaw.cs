/*
 * Holds qEEG measures for one recording: band-by-channel arrays for power, relative power and peak
 * frequency, and band-by-channel-pair arrays for coherence and phase. ToArray flattens them into
 * one vector. The constructor decides whether the arrays exist, and ToArray needs them to.
 */
using Zalbezo.Common.DataTypes.Analysis;

namespace Zalbezo.Common.DataTypes.Analysis
{
    public class QEEGRaw
    {
        public double[,] MagV; // [Band][Channel] : absolute power
        public double[,] RelV; // [Band][Channel] : relative power
        public double[,] PKF; // [Band][Channel] : peak frequency hz

        public double[,,] SCC; // [Band][Channel1][Channel2] :coherence
        public double[,,] PH; // [Band][Channel1][Channel2] :phase

        readonly int _nChannel;

        /// <summary>
        /// With fInitRawcores false, all five arrays stay null and must be assigned before ToArray
        /// is called. nchannel sizes every channel dimension.
        /// </summary>
        public QEEGRaw(bool fInitRawcores, int nchannel = DataProc.NCHAN1020)
        {
            _nChannel = nchannel;

            if (!fInitRawcores)
                return;

            MagV = new double[DataProc.NEEGBAND, _nChannel];
            RelV = new double[DataProc.NEEGBAND, _nChannel];
            PKF = new double[DataProc.NEEGBAND, _nChannel];

            SCC = new double[DataProc.NEEGBAND, _nChannel, _nChannel];
            PH = new double[DataProc.NEEGBAND, _nChannel, _nChannel];
        }

        public double[] ToArray()
        {
            // The length assumes 19 channels and 5 bands: 4 blocks × 5 × 19 = 380 values, plus 2
            // blocks × 5 × 171 channel pairs (19 × 18 / 2) = 1710, for 2090 in all.
            var arr = new double[19 * 5 * 4 + 19 * 18 / 2 * 5 * 2];
            int cnt = 0;

            for (int k = 0; k < 4; k++)
            {
                double[,] zarr = null;
                switch (k)
                {
                    case 0: zarr = MagV; break;
                    case 1: zarr = RelV; break;
                    case 2: zarr = PKF; break;
                    case 3: zarr = PKF; break;
                }

                // Band-major order: all channels of band 0, then all of band 1, and so on.
                for (var b = 0; b < 5; b++)
                    for (var i = 0; i < _nChannel; i++)
                        arr[cnt++] = zarr[b, i];

            }

            for (var k = 0; k < 2; k++)
            {
                double[,,] zarr = null;
                switch (k)
                {
                    case 0: zarr = SCC; break;
                    case 1: zarr = PH; break;
                }

                // Reads [b, j, i] with j > i, the entry below the diagonal, so each unordered
                // channel pair appears once per band.
                for (var b = 0; b < 5; b++)
                    for (var i = 0; i < _nChannel; i++)
                        for (var j = i + 1; j < _nChannel; j++)
                            arr[cnt++] = zarr[b, j, i];

            }

            return arr;
        }
    }//ends QEEGRaw
} //ends namespace
