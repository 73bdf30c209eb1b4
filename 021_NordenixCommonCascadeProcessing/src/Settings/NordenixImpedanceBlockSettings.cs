/*
 * Abstract base for impedance source blocks, which have no input ports, an output and no
 * indicator. Derived classes vary the read interval, channel map and output labels. The base reads
 * every 100 ms, maps channels with an index range and labels rows from one of two fixed 21-name
 * sets chosen by DeviceIndex. SetDefaults only turns ReadImpedance on, leaving DeviceIndex at 0.
 */
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.DataTypes.Enums;

namespace Nordenix.Common.CascadeProcessing.Settings{
    public abstract class NordenixImpedanceBlockSettings : ProcessingBlockSettingsBase
    {
        /// <summary>
        /// Twenty-one entries: indices 0 to 18 map to themselves and the last two both map to 0;
        /// derived classes return it from ChannelMap.
        /// </summary>
        protected static readonly int[] Q21RalvidorChannelOrderMap = new[]
        {
            0,
            1,
            2,
            3,
            4,
            5,
            6,
            7,
            8,
            9,
            10,
            11,
            12,
            13,
            14,
            15,
            16,
            17,
            18,
            0,
            0
        };

        public int DeviceIndex { get; set; }
        public override bool HasIndicator
        {
            get { return false; }
        }

        public override int MaxPortCount
        {
            get { return 0; }
        }

        public override bool HasOutput
        {
            get { return true; }
        }

        public bool ReadImpedance { get; set; }

        /// <summary>
        /// Milliseconds between reads; derived classes override it with 50, 200 or 4.
        /// </summary>
        public virtual int ReadIntervalms
        {
            get { return 100; }
        }

        public virtual int[] ChannelMap
        {
            // Used by derived classes that keep this map, such as the QCheck block.
            get { return ArrayHelpers.RangeInt(0,21); }
        }

        public override ProcessingBlockLabels OutputLabels
        {
            get
            {
                string[] rowLabels;
                // Zero and negative indices both select the first set, any positive index the
                // second; each set has 21 names, one per row.
                if (DeviceIndex <= 0)
                {
                    rowLabels = new[]
                    {
                        "Pz",
                        "REF2",
                        "Fz",
                        "Cz",
                       "T5",
                        "GND",
                        "T6",
                        "T3",
                        "T4",
                        "F8",
                        "F7",
                        "P4",
                        "O2",
                        "O1",
                        "C4",
                        "P3",
                        "C3",
                        "F4",
                        "Fp2",
                        "F3",
                        "Fp1"
                    };
                }
                else
                {
                    rowLabels = new string[]
                    {
                        "FC2",
                        "REF2B",
                        "Fpz",
                        "FC1",
                        "PO3",
                        "GNDB",
                        "PO4",
                        "TP9",
                        "TP10",
                        "FT10",
                        "FT9",
                        "CP2",
                        "Cz",
                        "Oz",
                        "CP6",
                        "CP1",
                        "CP5",
                        "FC6",
                        "AF4",
                        "FC5",
                        "AF3"
                    };
                }
                // No Unit or Title is set here.
                return new ProcessingBlockLabels()
                {
                    RowTitle = "Channels",
                    RowLabels = rowLabels,
                    DataFormat = 0
                };
            }
        }

        /// <summary>
        /// Every setting combination is accepted.
        /// </summary>
        public override bool Validate(out string msg)
        {
            msg = "";
            return true;
        }

        public override void SetDefaults()
        {
            ReadImpedance = true;
        }
    }
}
