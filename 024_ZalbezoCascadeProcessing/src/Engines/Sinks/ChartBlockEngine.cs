/*
 * Tracks the value range of the first channel of the first input and an X-axis scale, and raises a
 * metadata event whenever either changes. A bound widens only if its auto flag was set at
 * construction and a new extreme appears, so the range never narrows. The X scale is chosen once,
 * from spectrum metadata on the first port if present, otherwise as a plain sample count. The
 * first input is returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.SignalProcessing;
using Zalbezo.CascadeProcessing.Settings.Sinks;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing.Engines.Sinks
{
    public class ChartBlockMetaData
    {
        public double YMinimum { get; set; }
        public double YMaximum { get; set; }
        public bool UseChannelLabels { get; set; }
        public double XMin { get; set; }
        public double DeltaX { get; set; }
        public string XUnit { get; set; }
        public int SampleLength { get; set; }
    }

    public class ChartBlockEngine:ProcessingBlockBase
    {
        private double _axisMin;
        private double _axisMax;
        /// <summary>
        /// Set once the X scale is chosen, so InputMetaData[0] is read only on the first call.
        /// </summary>
        private bool _xaxisResolved;
        private double _xmin;
        private double _deltax;
        private string _xunit;
        private readonly bool _autoMinCalc;
        private readonly bool _autoMaxCalc;

        public ChartBlockEngine(ChartBlockSettings settings) : base(settings)
        {
           _axisMax = Double.NegativeInfinity;
           _axisMin = Double.PositiveInfinity;

           _autoMinCalc = settings.IsMinimumAuto;
           _autoMaxCalc = settings.IsMaximumAuto;
        }

        protected override double[,] DoProcessing(List<double[,]> inputdata)
        {
            var redrawAxis = false;

            var row = ArrayHelpers.GetRow(inputdata[0], 0); //take 0th channel only
            if (_autoMinCalc)
            {
                var min = row.Min();
                if(min < _axisMin)
                {
                    _axisMin = min;
                    redrawAxis = true;
                }
            }

            if (_autoMaxCalc)
            {
                var max = row.Max();
                if (max > _axisMax)
                {
                    redrawAxis = true;
                    _axisMax = max;
                }
            }

            // When the bounds coincide, e.g. a constant row of 5.0 giving min = max = 5.0, they
            // are padded to 4.99 and 5.01 so the axis has a nonzero span.
            if (redrawAxis && Math.Abs(_axisMax - _axisMin) < double.Epsilon)
            {
                _axisMax += 0.01;
                _axisMin -= 0.01;
            }

            // Reset on every call and cleared only on the call that resolves spectrum metadata, so
            // later redraws report true.
            var useChannelLabels = true;
            if (!_xaxisResolved)
            {
                if (InputMetaData[0].ProcMetaData.MetaData is SpectrumMetaData specMeta)
                {
                    _xmin = 0;
                    // Bin spacing in Hz, e.g. a 1000 Hz time-domain rate with Nfft 250 gives 4 Hz
                    // per bin.
                    _deltax = specMeta.TimeDomainSamplingRate/ (specMeta.Nfft);
                    _xunit = "Hz";
                    useChannelLabels = false;
                }
                else
                {
                    _xmin = 0;
                    _deltax = 1.0;
                    _xunit = "";
                }

                _xaxisResolved = true;
                redrawAxis = true;
            }



            // Fires on the first call and on any call that moved a bound; SampleLength is the
            // column count of the first input.
            if (redrawAxis)
            {

                OnMetaDataReady(new MetaDataEventArgs
                {
                    ProcMetaData = new BlockMetaData
                    {
                        MetaData = new ChartBlockMetaData
                        {
                            YMinimum = _axisMin,
                            YMaximum = _axisMax,
                            XMin = _xmin,
                            DeltaX = _deltax,
                            SampleLength = inputdata[0].GetLength(1),
                            XUnit = _xunit,
                            UseChannelLabels = useChannelLabels,
                        }
                    }
                });

            }


            return inputdata[0];

        }
    }
}
