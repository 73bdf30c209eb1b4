/*
 * Describes a single-input absolute-value block to the cascade editor and builds its engine. It
 * has no parameters, so validation always passes, SetDefaults does nothing, and the engine is
 * built from this settings object alone.
 */
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.MathOperations;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.CascadeProcessing.Settings.MathOperations
{
    public class AbsoluteValueBlockSettings : ProcessingBlockSettingsBase
    {
        public override string Description
        {
            get { return "Returns the absolute value of all the channels/samples."; }
        }

        public override bool HasIndicator
        {
            get { return false; }
        }
        public override int MaxPortCount
        {
            get { return 1; }
        }
        public override bool HasOutput
        {
            get { return true; }
        }

        /// <summary>
        /// The services argument is not used; everything the engine gets comes from this settings
        /// instance.
        /// </summary>
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
        {
            return new AbsoluteValueEngine(this);
        }

        public override bool Validate(out string msg)
        {
            msg = "";
            return true;
        }
        public override void SetDefaults()
        {
        }
    }
}
