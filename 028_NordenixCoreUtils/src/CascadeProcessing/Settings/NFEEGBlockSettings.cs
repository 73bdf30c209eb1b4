/*
 * Settings for a block with an indicator, no input ports and no output, which cannot create an
 * engine because FromSettings always throws NotSupportedException. Validation always succeeds, and
 * the defaults mark it as playback.
 */
namespace Nordenix.CoreUtils.CascadeProcessing.Settings
{
    #region using
    using System;
    using Zalbezo.CascadeProcessing;
    using Zalbezo.CascadeProcessing.Contracts;
    #endregion using

    public class NFEEGBlockSettings : ProcessingBlockSettingsBase
    {

        #region public override
        public override string Description => "NF EEG Combined Block";
        public override bool HasIndicator => true;
        public override int MaxPortCount => 0;
        public override bool HasOutput => false;
        public bool IsPlayback { get; set; }

        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
        {
            // Diagrams may hold these settings, but building an engine from them fails here.
            throw new NotSupportedException();
        }

        public override void SetDefaults()
        {
            IsPlayback = true;
        }

        public override bool Validate(out string msg)
        {
            msg = "";
            return true;
        }
        #endregion public override
    }
}
