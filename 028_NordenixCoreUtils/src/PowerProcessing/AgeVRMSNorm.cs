/*
 * Data holder that pairs an integer age range with band definitions and a list of VrmsRange double
 * ranges.
 */
using System.Collections.Generic;
using Accord;
using Zalbezo.Common.DataTypes.Eeg;

namespace Nordenix.CoreUtils.PowerProcessing
{
    public class AgeVRMSNorm
    {
       

        public IntRange AgeRange { get; set; }

        public BandDefinitions Bands { get; set; }
        public List<DoubleRange> VrmsRange { get; set; }
    }
}
