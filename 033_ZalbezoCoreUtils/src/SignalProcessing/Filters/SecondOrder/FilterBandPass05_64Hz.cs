// ReSharper disable once CheckNamespace
namespace Zalbezo.CoreUtils.SignalProcessing.Filters.SecondOrder
{
    public static class FilterBandPass05_64Hz
    {
        /// <summary>
        /// Filter subtracts a[k] times the output from k+1 calls earlier, so the twenty entries
        /// reach back twenty outputs.
        /// </summary>
        private static readonly double[] a = new[]
                                             {
                                                 -9.7131, 43.6005, -121.3657, 238.3149,
                                                 -356.9426, 429.179, -426.6535, 355.5221,
                                                 -250.1652, 149.5802, -76.1026, 32.7188,
                                                 -11.8003, 3.5597, -0.878, 0.1684,
                                                 -0.0257, 0.0031, -0.0001, 0.0
                                             };

        /// <summary>
        /// Filter adds b[k] times the input from k calls earlier, with b[0] taking the current
        /// sample, across all 21 history slots.
        /// </summary>
        private static readonly double[] b = new[]
                                             {
                                                 0.0033, 0.0,    -0.0328, 0.0,           0.1476,
                                                 0.0,                   -0.3937, 0.0,   0.689, 0.0,
                                                 -0.8268,   0.0,                   0.689, 0.0, -0.3937,
                                                 0.0,                   0.1476,   0.0,  -0.0328, 0.0,
                                                 0.0033
                                             };

        /// <summary>
        /// The histories and the index are static, so every caller shares one filter state and the
        /// samples of one signal must arrive in order.
        /// </summary>
        private static readonly double[] xhist = new double[21];
        private static readonly double[] yhist = new double[21];
        private static          int      bufindex;

        public static double Filter(double x_n)
        {
            var next = 0.0;

            // After this step bufindex points one past the newest input.
            xhist[bufindex++] = x_n;
            if (bufindex >= 21) bufindex = 0;

            var j = bufindex;
            foreach (var xval in b)
            {
                if (--j < 0) j = 20;
                next += xhist[j] * xval;
            }

            j = bufindex;
            foreach (var yval in a)
            {
                if (--j < 0) j = 20;
                next -= yhist[j] * yval;
            }

            // Stored where the next call steps back to first, which makes it the previous output
            // there; from empty histories an input of 1 yields 0.0033.
            yhist[bufindex] = next;
            return next;
        }
    }
}
