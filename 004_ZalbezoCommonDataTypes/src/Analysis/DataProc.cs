/*
 * Shared analysis constants: a default sampling rate, a 19-channel count, five frequency bands
 * with their edges, and a 2D position for each channel.
 */
namespace Zalbezo.Common.DataTypes.Analysis
{
    public static class DataProc
    {
        public const int DefaultSamplingRate = 250;
        public const int NCHAN1020 = 19;
        public const int NEEGBAND = 5;

        /// <summary>
        /// Row b holds the lower and upper edge of band b. The five rows match NEEGBAND, and
        /// adjacent bands share an edge; for example, 8 ends row 1 and starts row 2.
        /// </summary>
        public static int[,] BANDFreqs = new int[,]
                  {
                      { 0, 4 },
                      { 4, 8 },
                      { 8, 13 },
                      { 13, 32 },
                      { 32, 64}
                  };

        //Electrode locations to build SCC and COH
        public static double[] ElectrodeLocsX = { -0.144, 0.144, -0.3826, 0.3826, -0.2328, 0.2325, -0.4755, 0.4755,
                                                    -0.2939,0.2939, -0.3826, 0.3826, -0.2328, 0.2325, -0.144, 0.144,
                                                    0, 0, 0};
        /// <summary>
        /// Has 19 entries, like ElectrodeLocsX, so index i in both arrays gives one channel's (x,
        /// y) point.
        /// </summary>
        public static double[] ElectrodeLocsY = { 0.4457, 0.4457, 0.2791, 0.2791, 0.2782, 0.2784, 0, 0, 0, 0,
                                                    -0.2791, -0.2791, -0.2782, -0.2784, -0.4457, -0.4457, 0.2809, 0, -0.2809 };
    } //ends DataProc
}
