/*
 * Settings for PowerMapEngine: two input ports (time-domain EEG, then its spectrum), no block
 * output because maps are published as metadata, and an inherited montage view that fixes which
 * rows are used.
 */
namespace Nordenix.CoreUtils.CascadeProcessing.Settings
{
    #region using
    using Zalbezo.Common.DataTypes.Enums;
    using Zalbezo.CascadeProcessing;
    using Zalbezo.CascadeProcessing.Contracts;
    using Nordenix.CoreUtils.CascadeProcessing.Engines;
    using Nordenix.Common.CascadeProcessing;
    using Nordenix.Common.CascadeProcessing.Settings;
    #endregion using

    public class PowerMapEngineSettings : NordenixMontagedBlockSettings
    {
        #region properties
        public override string Description => "HeadMaps for NF EEG";

        public override bool HasIndicator => true;
        public override int MaxPortCount => 2;
        public override bool HasOutput => false;
        public PowerSpectralVariableType PowerMapType { get; set; }
        public bool IncludeHeadMaps { get; set; }
        #endregion properties


        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
        {
            // A new engine is created on each call. The montage view must be ViewA, ViewB or
            // ViewAAndB, or the engine constructor throws.
            return new PowerMapEngine(this);
        }

        public override bool Validate(out string msg)
        {
            msg = "";
            return true;
        }

        public override void SetDefaults()
        {
            // Defaults to absolute band power with per-channel values only and no head-map grids.
            PowerMapType = PowerSpectralVariableType.AbsoluteBandPower;
            IncludeHeadMaps = false;
        }
    }
}
