/*
 * Pairs an impedance device with a channel map and a label array: label i names the value read
 * from matrix row ChannelMap[i]. Q21 and QCheck build these pairs, each choosing one of two
 * 21-label sets by connector.
 */
using System;
using System.Linq;
using Zalbezo.CascadeProcessing.Contracts;

namespace Nordenix.CoreUtils.Impedance
{
    public class ImpedanceDeviceChannels
    {
        public INordenixImpedanceDevice Device { get; }
        public int[] ChannelMap { get; }
        public string[] ChannelLabels { get; }

        public ImpedanceDeviceChannels(INordenixImpedanceDevice device, int[] channelMap, string[] channelLabels)
        {
            Device = device;
            ChannelMap = channelMap;
            ChannelLabels = channelLabels;
        }

        /// <summary>
        /// 21 entries: rows 0–18, then row 0 again for the last two positions, which are labelled
        /// GND/REF2 or GNDB/REF2B.
        /// </summary>
        private static readonly int[] Q21ChannelMap =
            { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 0, 0 };

        public static ImpedanceDeviceChannels Q21(INordenixImpedanceDevice device, int deviceIndex)
        {
            return new ImpedanceDeviceChannels(device, Q21ChannelMap,
                deviceIndex == 0 ? Q21ConnectorAChannels : Q21ConnectorBChannels);
        }

        public static ImpedanceDeviceChannels QCheck(INordenixImpedanceDevice device, int connectorIndex)
        {
            // QCheck reads rows 0–20 in order, so label order alone determines which electrode
            // each value belongs to.
            return new ImpedanceDeviceChannels(device, Enumerable.Range(0, 21).ToArray(),
                connectorIndex <= 0 ? QCheckConnectorAChannels : QCheckConnectorBChannels);
        }

        private static readonly string[] Q21ConnectorAChannels =
        {
            "F8", "T3", "T4", "T5", "T6", "Cz",
            "Fz", "Pz", "F3", "C4", "C3", "P4",
            "P3", "O1", "O2", "F7", "F4", "Fp1",
            "Fp2", "GND", "REF2"
        };

        private static readonly string[] Q21ConnectorBChannels =
        {
            "FT10", "TP9", "TP10", "PO3", "PO4", "FC1",
            "Fpz", "FC2", "FC5", "CP6", "CP5",
            "CP2", "CP1", "Oz", "CzB", "FT9",
            "FC6", "AF3", "AF4", "GNDB", "REF2B"
        };

        private static readonly string[] QCheckConnectorAChannels =
        {
            "Pz","REF2","Fz","Cz","T5","GND","T6","T3",
            "T4","F8","F7","P4","O2","O1","C4",
            "P3","C3","F4","Fp2","F3","Fp1"
        };

        private static readonly string[] QCheckConnectorBChannels =
        {
            "FC2","REF2B","Fpz","FC1","PO3","GNDB",
            "PO4","TP9","TP10","FT10","FT9","CP2",
            "CzB","Oz","CP6","CP1","CP5","FC6",
            "AF4","FC5","AF3"
        };
    }
}
