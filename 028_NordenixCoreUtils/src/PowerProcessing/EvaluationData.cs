/*
 * Bundles the spectrum and per-reading band powers that Evaluation reads. AbsolutePower and
 * RelativePower are averaged across readings before the norm checks.
 */
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.Devices.Minozo;
using Nordenix.CoreUtils.NFFile;

namespace Nordenix.CoreUtils.PowerProcessing {
    public class EvaluationData {
        //
        // members
        //
        public SpectrumData Spectrum { get; set; }
        public double[][] AbsolutePower { get; set; }
        public double[][] RelativePower { get; set; }
    }
}
