using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Zalbezo.Common.DataTypes.Eeg;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CoreUtils.SignalProcessing.Filters.SecondOrder
{
    public class FilterIIR2ndOrder
    {
        /// <summary>
        /// These are the feed-forward coefficients b0..b2 and the feedback coefficients a1 and a2,
        /// already divided by a0, so the leading output coefficient is taken as 1.
        /// </summary>
        private readonly double _b0;
        private readonly double _b1;
        private readonly double _b2;
        private readonly double _a1;
        private readonly double _a2;
        /// <summary>
        /// Filter memory: _x1 and _x2 hold the previous two inputs, _y1 and _y2 the previous two
        /// outputs. All start at zero, so the first outputs of a new instance show a start-up
        /// transient.
        /// </summary>
        private double _x1;
        private double _x2;
        private double _y1;
        private double _y2;

        /// <summary>
        /// Takes b as [b0, b1, b2] and a as [a1, a2] without a0; a leading 1 in a would be read as
        /// a1.
        /// </summary>
        public FilterIIR2ndOrder(IReadOnlyList<double> b, IReadOnlyList<double> a)
        {
            _b0 = b[0];
            _b1 = b[1];
            _b2 = b[2];
            _a1 = a[0];
            _a2 = a[1];
        }

        /// <summary>
        /// Reads the six-element layout [b0, b1, b2, a0, a1, a2]. Index 3 (a0) is skipped and
        /// treated as 1; every factory in this class passes 1 there.
        /// </summary>
        public FilterIIR2ndOrder(IReadOnlyList<double> ba)
        {
            _b0 = ba[0];
            _b1 = ba[1];
            _b2 = ba[2];
            _a1 = ba[4];
            _a2 = ba[5];
        }

        public double Filter(double xN)
        {
            // Difference equation with a0 normalized to 1. It reads the history before the shift
            // below updates it, so the shift must stay after this line.
            var yN = _b0 * xN + _b1 * _x1 + _b2 * _x2 - _y1 * _a1 - _y2 * _a2;

            _x2 = _x1;
            _x1 = xN;

            _y2 = _y1;
            _y1 = yN;

            return yN;
        }
        /// <summary>
        /// Runs the double path and narrows the result. It shares the same state, so float and
        /// double calls on one instance form a single stream.
        /// </summary>
        public float Filter(float xN)
        {
            return (float)Filter((double)xN);
        }
        /// <summary>
        /// Clears the history so the next sample is filtered as if the stream had just started; the
        /// coefficients are kept.
        /// </summary>
        public void Reset()
        {
            _x1 = 0;
            _x2 = 0;
            _y1 = 0;
            _y2 = 0;
        }
        /// <summary>
        /// Writes into a new output array and leaves arr untouched. History carries over from
        /// earlier calls and afterwards holds the last two samples of arr; an empty arr returns an
        /// empty array and leaves the state as it was.
        /// </summary>
        public double[] Filter(double[] arr)
        {
            int len = arr.Length;
            double[] output = new double[len];

            for (int i = 0; i < len; i++)
            {
                output[i] = Filter(arr[i]);
            }

            return output;
        }
        public float[] Filter(float[] arr)
        {
            int len = arr.Length;
            float[] output = new float[len];

            for (int i = 0; i < len; i++)
            {
                output[i] = Filter(arr[i]);
            }

            return output;
        }
        /// <summary>
        /// Passes one sample through every section in list order, each section's output feeding the
        /// next; an empty list returns value unchanged.
        /// </summary>
        public static double Filter(List<FilterIIR2ndOrder> filters, double value)
        {
            foreach (var filter in filters)
            {
                value = filter.Filter(value);
            }

            return value;
        }
        /// <summary>
        /// Runs the cascade sample by sample, writing into the array returned by
        /// ArrayHelpers.DeepCopy instead of into arr. Because every section has its own state, this
        /// gives the same result as filtering the whole array with the first section and then with
        /// the next.
        /// </summary>
        public static double[] Filter(List<FilterIIR2ndOrder> filters, double[] arr)
        {
            int len = arr.Length;
            var inputs = ArrayHelpers.DeepCopy(arr);

            for (var i = 0; i < len; i++)
            {
                foreach (var filter in filters)
                {
                    inputs[i] = filter.Filter(inputs[i]);
                }
            }

            return inputs;
        }
        public static float[] Filter(List<FilterIIR2ndOrder> filters, float[] arr)
        {
            int len = arr.Length;
            var inputs = ArrayHelpers.DeepCopy(arr);

            for (var i = 0; i < len; i++)
            {
                foreach (var filter in filters)
                {
                    inputs[i] = filter.Filter(inputs[i]);
                }
            }

            return inputs;
        }

        // [Channel][Sample]
        public static List<double[]> Filter(Dictionary<int, List<FilterIIR2ndOrder>> allFilters, List<double[]> multiChannelData)
        {
            int nCh = multiChannelData.Count;
            var output = new List<double[]>(nCh);

            for (int ch = 0; ch < nCh; ch++)
            {
                output.Add(Filter(allFilters[ch], multiChannelData[ch]));
            }

            return output;
        }
        // [Channel][Sample]
        public static double[,] Filter(Dictionary<int, List<FilterIIR2ndOrder>> allFilters, double[,] multiChannelData)
        {
            int nCh = multiChannelData.GetLength(0);
            int nSp = multiChannelData.GetLength(1);

            double[,] output = new double[nCh, nSp];
            for (int i = 0; i < nCh; i++)
            {
                for (int j = 0; j < nSp; j++)
                {
                    output[i, j] = Filter(allFilters[i], multiChannelData[i, j]);
                }
            }

            return output;
        }

        /// <summary>
        /// IIR-filter based on matlab code via https://exstrom.com/journal/sigproc/dsigproc.html#:~:text=The%20formula%20for%20implementing%20the,y0%3Dx0*b0%2Bx1*b1%2Bx2*b2
        /// </summary>
        public static FilterIIR2ndOrder LPFFactory(double fs, double fc)
        {
            // A Q of about 1/sqrt(2) gives the maximally flat (Butterworth) second-order response.
            const double Q = 0.7071;
            var w0 = 2 * Math.PI * fc / fs; // Normalized cut-off frequency
            var cosW0 = Math.Cos(w0);
            // alpha sets the pole damping, and dividing each coefficient by a0 normalizes the
            // leading denominator term to 1.
            var alpha = Math.Sin(w0) / (2 * Q);
            var a0 = 1 + alpha;

            var a1 = -2 * cosW0 / a0;
            var a2 = (1 - alpha) / a0;

            // Example with fs 250 and fc 48: w0 is about 1.206, cos about 0.356 and alpha about
            // 0.661, so a0 is about 1.661, a1 about -0.429, a2 about 0.204, b1 about 0.388 and b0
            // = b2 about 0.194. The numerator and the denominator both sum to about 0.775, so the
            // DC gain is 1.
            var b1 = (1 - cosW0)/ a0;
            var b0 = b1/2;
            var b2 = b0;

            return new FilterIIR2ndOrder(new[] { b0, b1, b2, 1, a1, a2 });
        }
        /// <summary>
        /// IIR-filter based on matlab code via https://exstrom.com/journal/sigproc/dsigproc.html#:~:text=The%20formula%20for%20implementing%20the,y0%3Dx0*b0%2Bx1*b1%2Bx2*b2
        /// </summary>
        public static FilterIIR2ndOrder HPFFactory(double fs, double fc)
        {
            const double Q = 0.7071;
            var w0 = 2 * Math.PI * fc / fs; // Normalized cut-off frequency
            var cosW0 = Math.Cos(w0);
            var alpha = Math.Sin(w0) / (2 * Q);
            var a0 = 1 + alpha;

            var a1 = -2 * cosW0 / a0;
            var a2 = (1 - alpha) / a0;

            // b0 = b2 = -b1/2 makes b0 + b1 + b2 = 0, so a constant input decays to zero output.
            // The poles match those of the low-pass with the same fc.
            var b1 = -(1 + cosW0) / a0;
            var b0 = -b1 / 2;
            var b2 = b0;

            return new FilterIIR2ndOrder(new[] { b0, b1, b2, 1, a1, a2 });
        }
        public static FilterIIR2ndOrder NotchFactory(double fs, double fc)
        {
            const double Q = 0.7071;
            var w0 = 2 * Math.PI * fc / fs; // Normalized cut-off frequency
            var cosW0 = Math.Cos(w0);
            var alpha = Math.Sin(w0) / (2 * Q);
            var a0 = 1 + alpha;

            var a1 = -2 * cosW0 / a0;
            var a2 = (1 - alpha) / a0;

            // b1 equal to a1, with b0 = b2 = 1/a0, puts both zeros on the unit circle at w0, so a
            // tone at fc is removed. At DC the numerator (2 - 2cos w0)/a0 equals the denominator
            // sum, which gives unity gain; the notch width follows from the fixed Q.
            var b1 = a1;
            var b0 = 1 / a0;
            var b2 = b0;

            return new FilterIIR2ndOrder(new[] { b0, b1, b2, 1, a1, a2 });
        }
        public static FilterIIR2ndOrder BPFFactory(double fs, double f1, double f2)
        {
            // Degenerate bands fall back to simpler filters: both edges at or below 0 give a 0.5
            // Hz low-pass, a lower edge at or below 0 gives a low-pass at f2, and an upper edge at
            // or above Nyquist gives a high-pass at f1.
            if (f1 <= 0 && f2 <= 0) { return LPFFactory(fs: fs, fc: 0.5); }
            if (f1 <= 0){ return LPFFactory(fs: fs, fc: f2); }
            if (f2 >= fs / 2){ return HPFFactory(fs: fs, fc: f1); }

            // The centre is the geometric mean of the edges, and the bandwidth is measured in
            // octaves; f1 = 8 and f2 = 12 give f0 of about 9.80 Hz and about 0.585 octaves.
            var f0 = Math.Sqrt(f1 * f2);
            var w0 = 2 * Math.PI * f0 / fs; // Normalized cut-off frequency
            var sinW0 = Math.Sin(w0);
            var cosW0 = Math.Cos(w0);

            var bandwidth = Math.Log(f2 / f1) / Math.Log(2);
            // Converts the octave bandwidth to alpha, with w0/sin w0 correcting for the bilinear
            // frequency warping.
            var alpha = sinW0 * Math.Sinh(Math.Log(2) / 2 * bandwidth * w0 / sinW0);
            var a0 = 1 + alpha;

            var a1 = -2 * cosW0 / a0;
            var a2 = (1 - alpha) / a0;

            // b0 = alpha/a0, b1 = 0 and b2 = -b0 put zeros at DC and at Nyquist and give unity
            // gain at f0.
            var b0 = alpha / a0;
            var b1 = 0;
            var b2 = -b0;

            return new FilterIIR2ndOrder(new[] { b0, b1, b2, 1, a1, a2 });
        }
        /// <summary>
        /// Builds nChannels separate band-pass sections with identical coefficients, one per
        /// channel, so each keeps its own state.
        /// </summary>
        public static List<FilterIIR2ndOrder> BPFFactory(double fs, double f1, double f2, int nChannels)
        {
            var output = new List<FilterIIR2ndOrder>(nChannels);

            for (int i = 0; i < nChannels; i++)
            {
                output.Add(BPFFactory(fs, f1, f2));
            }

            return output;
        }
        /// <summary>
        /// Creates one section per band, in Bands order, each designed from that band's FMinHz and
        /// FMaxHz through the fallback rules of BPFFactory.
        /// </summary>
        public static List<FilterIIR2ndOrder> BPFFactory(double fs, BandDefinitions bandDefinitions)
        {
            int len = bandDefinitions.Bands.Count;
            var output = new List<FilterIIR2ndOrder>(len);

            for (int i = 0; i < len; i++)
            {
                output.Add(BPFFactory(fs, bandDefinitions.Bands[i].FMinHz, bandDefinitions.Bands[i].FMaxHz));
            }

            return output;
        }
        /// <summary>
        /// Maps each listed smoothing choice to a fixed table entry; any other value throws
        /// NotImplementedException.
        /// </summary>
        public static FilterIIR2ndOrder SmoothingFilterFactory(Common.DataTypes.Enums.SmoothingFilterType sFilter)
        {
            switch (sFilter)
            {
                case Common.DataTypes.Enums.SmoothingFilterType.FILTER_0_1HZ:
                    return FilterFactory(PredefinedSingleStageIIRFilters.LowPass_10Hz_0p1Hz);
                case Common.DataTypes.Enums.SmoothingFilterType.FILTER_0_2HZ:
                    return FilterFactory(PredefinedSingleStageIIRFilters.LowPass_10Hz_0p2Hz);
                case Common.DataTypes.Enums.SmoothingFilterType.FILTER_0_4HZ:
                    return FilterFactory(PredefinedSingleStageIIRFilters.LowPass_10Hz_0p4Hz);
                case Common.DataTypes.Enums.SmoothingFilterType.FILTER_0_6HZ:
                    return FilterFactory(PredefinedSingleStageIIRFilters.LowPass_10Hz_0p6Hz);
                case Common.DataTypes.Enums.SmoothingFilterType.FILTER_0_8HZ:
                    return FilterFactory(PredefinedSingleStageIIRFilters.LowPass_10Hz_0p8Hz);
                case Common.DataTypes.Enums.SmoothingFilterType.FILTER_1_0HZ:
                    return FilterFactory(PredefinedSingleStageIIRFilters.LowPass_10Hz_1Hz);
                case Common.DataTypes.Enums.SmoothingFilterType.FILTER_2_0HZ:
                    return FilterFactory(PredefinedSingleStageIIRFilters.LowPass_10Hz_2Hz);
                case Common.DataTypes.Enums.SmoothingFilterType.FILTER_3_0HZ:
                    return FilterFactory(PredefinedSingleStageIIRFilters.LowPass_10Hz_3Hz);
                case Common.DataTypes.Enums.SmoothingFilterType.FILTER_4_0HZ:
                    return FilterFactory(PredefinedSingleStageIIRFilters.LowPass_10Hz_4Hz);
                default:
                    throw new NotImplementedException("filter not implemented.");
            }
        }

        /// <summary>
        /// Returns a new section built from fixed coefficients in [b0, b1, b2, a0, a1, a2] order,
        /// so the entry at index 3 is not read. Each call starts from zeroed state, and types not
        /// listed throw NotImplementedException.
        /// </summary>
        public static FilterIIR2ndOrder FilterFactory(PredefinedSingleStageIIRFilters type)
        {
            switch (type)
            {
                case PredefinedSingleStageIIRFilters.BandPass_256_05_64:
                    return new FilterIIR2ndOrder(new[] { 0.496931999921188, 0.0, -0.496931999921188, 1, -0.993863999842377, 0.006136000157623 });
                case PredefinedSingleStageIIRFilters.BandPass_250_05_64:
                    return new FilterIIR2ndOrder(new[] { 0.50628351606169, 0.0, -0.50628351606169, 1, -0.974631046610233, -0.01256703212338 });
                case PredefinedSingleStageIIRFilters.BandPass_1000_05_64:
                    return new FilterIIR2ndOrder(new[] { 0.168178027294555, 0.0, -0.168178027294555, 1, -1.662579043691943, 0.663643945410891 });
                case PredefinedSingleStageIIRFilters.Notch_250Hz_60Hz_3Hz:
                    return new FilterIIR2ndOrder(new[] { 0.981169225360951, -0.123216250813176, 0.981169225360951, 1, -0.123216250813176, 0.962338450721902 });
                case PredefinedSingleStageIIRFilters.Notch_250Hz_50Hz_3Hz:
                    return new FilterIIR2ndOrder(new[] { 0.981169225360951, -0.606395929988473, 0.981169225360951, 1, -0.606395929988473, 0.962338450721902 });
                case PredefinedSingleStageIIRFilters.Notch_256Hz_50Hz_3Hz:
                    return new FilterIIR2ndOrder(new[] { 0.964476236685184, -0.650285159200145, 0.964476236685184, 1, -0.650285159200145, 0.928952473370368 });
                case PredefinedSingleStageIIRFilters.Notch_256Hz_100Hz_3Hz:
                    return new FilterIIR2ndOrder(new[] { 0.964476236685183, 1.492111503706012, 0.964476236685183, 1, 1.492111503706012, 0.928952473370367 });
                case PredefinedSingleStageIIRFilters.Notch_256Hz_60Hz_3Hz:
                    return new FilterIIR2ndOrder(new[] { 0.964476236685184, -0.18919860916483, 0.964476236685184, 1, -0.18919860916483, 0.928952473370367 });
                case PredefinedSingleStageIIRFilters.Notch_500Hz_60Hz_3Hz:
                    return new FilterIIR2ndOrder(new[] { 0.981497025475108, -1.431215330953669, 0.981497025475108, 1, -1.431215330953669, 0.962994050950216 });
                case PredefinedSingleStageIIRFilters.HighPass_128_0p16Hz:
                    return new FilterIIR2ndOrder(new[] { 0.994461788958195, -1.98892357791639, 0.994461788958195, 1, -1.988892905899653, 0.988954249933127 });
                case PredefinedSingleStageIIRFilters.LowPass_10Hz_1Hz:
                    return new FilterIIR2ndOrder(new[] { 0.0675, 0.135, 0.0675, 1, -1.143, 0.4128 });
                case PredefinedSingleStageIIRFilters.LowPass_10Hz_0p1Hz:
                    return new FilterIIR2ndOrder(new[] { 0.00094469184384, 0.00188938368768, 0.00094469184384, 1, -1.911197067426073, 0.914975834801434 });
                case PredefinedSingleStageIIRFilters.LowPass_10Hz_0p2Hz:
                    return new FilterIIR2ndOrder(new[] { 0.003621681514929, 0.007243363029857, 0.003621681514929, 1, -1.822694925196308, 0.837181651256023 });
                case PredefinedSingleStageIIRFilters.LowPass_10Hz_0p4Hz:
                    return new FilterIIR2ndOrder(new[] { 0.013359200027857, 0.026718400055713, 0.013359200027857, 1, -1.647459981076977, 0.700896781188403 });
                case PredefinedSingleStageIIRFilters.LowPass_10Hz_0p6Hz:
                    return new FilterIIR2ndOrder(new[] { 0.027859766117136, 0.055719532234272, 0.027859766117136, 1, -1.475480443592646, 0.58691950806119 });
                case PredefinedSingleStageIIRFilters.LowPass_10Hz_0p8Hz:
                    return new FilterIIR2ndOrder(new[] { 0.046131802093313, 0.092263604186626, 0.046131802093313, 1, -1.307285028849323, 0.491812237222575 });
                case PredefinedSingleStageIIRFilters.LowPass_10Hz_2Hz:
                    return new FilterIIR2ndOrder(new[] { 0.206572083826148, 0.413144167652296, 0.206572083826148, 1, -0.369527377351241, 0.195815712655833 });
                case PredefinedSingleStageIIRFilters.LowPass_10Hz_3Hz:
                    return new FilterIIR2ndOrder(new[] { 0.391335772501769, 0.782671545003537, 0.391335772501769, 1, 0.369527377351241, 0.195815712655833 });
                case PredefinedSingleStageIIRFilters.LowPass_10Hz_4Hz:
                    return new FilterIIR2ndOrder(new[] { 0.638945525159022, 1.277891050318045, 0.638945525159022, 1, 1.142980502539901, 0.412801598096189 });
                default:
                    throw new NotImplementedException("filter not implemented.");
            }
        }
    }
}
