/*
 * Forwards the first half of the rows of its input as a spectrum view and, on the first call,
 * publishes x-axis and fixed y-range metadata for it. The x axis is derived once from the upstream
 * metadata and then kept for the life of the block.
 */
using Nordenix.Common.CascadeProcessing.Settings;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Engines.SignalProcessing;
using Zalbezo.CoreUtils.Helpers;
using System;
using System.Collections.Generic;

namespace Nordenix.Common.CascadeProcessing.Engines
{
    /// <summary>
    /// Axis description for a spectrum display; the engine fills every property except XMax, which
    /// stays null.
    /// </summary>
    public class SpectrumViewBlockMetaData
    {
        public double XMin { get; set; }

        public double? XMax { get; set; }

        public double DeltaX { get; set; }

        public double YMin { get; set; }

        public double YMax { get; set; }

        public string XUnit { get; set; }
    }

    public class SpectrumViewBlockEngine : ProcessingBlockBase
    {
        private bool _xAxisResolved;

        private double _xAxisMinimum;

        private double _deltaX;

        private string _xAxisUnit;

        public SpectrumViewBlockEngine(ProcessingBlockSettingsBase settings) : base(settings)
        {
        }

        protected override double[,] DoProcessing(List<double[,]> inputData)
        {
            // SettingsChangeType of setting must be retrieved here because it can change during flow and cast result can change.
            var settings = (SpectrumViewBlockSettings)Settings;

            var isNewMetaData = false;
            var intData = inputData[0];
            // Integer division: 64 input rows keep rows 0 to 31, and 5 rows keep rows 0 and 1.
            var dataRowCount = intData.GetLength(0) / 2;
            var selectedRows = new List<int>(dataRowCount);
            for (var i = 0; i < dataRowCount; i++)
                selectedRows.Add(i);

            var outData = intData.GetRows(selectedRows);

            if (!_xAxisResolved)
            {
                if (InputMetaData[0].ProcMetaData.MetaData is SpectrumMetaData metaData)
                {
                    _xAxisMinimum = 0;
                    // Bin width is the sampling rate divided by the FFT length; 512 Hz with Nfft
                    // 256 gives 2 Hz per column.
                    _deltaX = metaData.TimeDomainSamplingRate / metaData.Nfft;
                    _xAxisUnit = "Hz";
                }
                else
                {
                    _xAxisMinimum = 0;
                    _deltaX = 1;
                    _xAxisUnit = "";
                }

                _xAxisResolved = true;
                isNewMetaData = true;
            }

            // Auto scaling is rejected on every call for as long as the setting is on.
            if (settings.AutoScale)
                throw new NotSupportedException();

            // Metadata goes out only on the call that resolved the axis, and the y range is always
            // given as 0 to 10.
            if (isNewMetaData)
            {
                OnMetaDataReady(new MetaDataEventArgs()
                {
                    ProcMetaData = new BlockMetaData()
                    {
                        MetaData = new SpectrumViewBlockMetaData()
                        {
                            XMin = _xAxisMinimum,
                            DeltaX = _deltaX,
                            XUnit = _xAxisUnit,
                            YMin = 0,
                            YMax = 10
                        }
                    }
                });
            }

            return outData;
        }
    }
}
