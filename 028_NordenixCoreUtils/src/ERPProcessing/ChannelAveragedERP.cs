/*
 * A ChannelAveragedERP is a list of double arrays, one averaged waveform per selected marker
 * label. ToBinaryStream writes three int headers (ERP count, markers per ERP, points per waveform)
 * and then every sample as a double.
 */
using System.Collections.Generic;
using System.IO;
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.CoreUtils.ERPProcessing
{
    using List = List<double[]>;
    public class ChannelAveragedERP: List
    {
        public ChannelAveragedERP() { }
        public ChannelAveragedERP(int count) : base(count) { }

        public static void ToBinaryStream(List<ChannelAveragedERP> erps, BinaryWriter writer)
        {
            
            int erpCount = erps.Count;
            writer.Write(erpCount);
            // The shape is read only from the first ERP and its first waveform, so an empty list
            // throws here. Every ERP is written as if it had this many markers and points.
            var markerCount = erps[0].Count;
            writer.Write(markerCount);
            var pointsPerERP = erps[0][0].Length;
            writer.Write(pointsPerERP);
            foreach (var erp in erps)
            {
                for (int k = 0; k < markerCount; k++)
                {
                    for (int i = 0; i < pointsPerERP; i++)
                    {
                        writer.Write(erp[k][i]);
                    }

                }
            }
        }
    }
}
