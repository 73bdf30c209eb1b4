using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.CoreUtils.DataProcessing;


namespace Nordenix.Common.WPF.Controllers
{
    public static class AIReportController
    {
        /// <summary>
        /// This function creates a MontageOptions object that is used
        /// to create the montage once data that is not
        /// in a mne format is opened. This is used to create the
        /// ERP data, and this data includes the HR
        /// </summary>
        public static MontageOptions GetMontageOptions()
        {
            // A new options object is built on each call, so callers may change the result without
            // affecting other callers.
            MontageOptions options = new MontageOptions();
            options.MontageType = MontageType.LinkedEars;
            options.OutputSetting = new MontageOutputSetting();
            // HR output stays switched on because the ERP data built from these options is
            // expected to contain it.
            options.OutputSetting.IncludeHR = true;
            options.OutputSetting.OutputView = ChannelViewType.ViewRaw;
            return options;
        }
    }
}
