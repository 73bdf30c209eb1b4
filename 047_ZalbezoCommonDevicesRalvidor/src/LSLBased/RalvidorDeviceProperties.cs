/*
 * Carries what Connect learns about a device and formats it as a single line.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Zalbezo.Common.DataTypes.Devices.Ralvidor;

namespace Zalbezo.Common.Devices.Ralvidor.LSLBased
{
    public class RalvidorDeviceProperties
    {
        public int Version { get; set; }
        public string SerialNumber { get; set; }
        public string Firmware { get; set; }
        public List<double> SupportedSamplingRates { get; set; }
        public double DefaultSamplingRate { get; set; }
        public List<ReferenceMode> SupportedReferenceTypes { get; set; }
        public ReferenceMode DefaultReferenceType { get; set; }

        /// <summary>
        /// Each rate is truncated to an integer in invariant culture, e.g. 250.0 and 512.5 give
        /// "250 512 ", and every item keeps a trailing space. A null or empty list prints "None".
        /// </summary>
        public override string ToString()
        {
            StringBuilder samplingRatesStr = new StringBuilder();
            if (SupportedSamplingRates == null || SupportedSamplingRates.Count == 0)
            {
                samplingRatesStr.Append("None");
            }
            else
            {
                foreach (var srate in SupportedSamplingRates)
                {
                    samplingRatesStr.Append(((int)srate).ToString(CultureInfo.InvariantCulture) + " ");
                }
            }
            StringBuilder referencesStr = new StringBuilder();
            if (SupportedReferenceTypes == null || SupportedReferenceTypes.Count <= 0)
            {
                referencesStr.Append("None");
            }
            else
            {
                foreach (var reference in SupportedReferenceTypes)
                {
                    // Reference modes print by their enum names.
                    referencesStr.Append(reference + " ");
                }
            }
            return
                $"Ver: {Version}, Ser: {SerialNumber}, FW: {Firmware}, SRate: {samplingRatesStr}, Refs: {referencesStr}";
        }
    }
}
