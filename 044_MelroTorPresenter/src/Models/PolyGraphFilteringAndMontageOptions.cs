/*
 * Bundles basic filtering options and montage options into one object with settable properties.
 */
using Nordenix.CoreUtils.DataProcessing;

namespace MelroTor.Presenter.Models
{
    public class PolyGraphFilteringAndMontageOptions
    {
        public BasicFilteringOptions FilteringSettings { get; set; }
        public MontageOptions MontageSettings { get; set; }
    }
}
