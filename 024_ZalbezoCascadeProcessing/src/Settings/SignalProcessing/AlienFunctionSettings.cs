using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.SignalProcessing;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.CascadeProcessing.Settings.SignalProcessing
{
    /// <summary>
    /// A surrogate block for for adding user coded cascade middle layer functions to the diagram.
    /// </summary>
    public class AlienFunctionSettings : ProcessingBlockSettingsBase
    {
        /// <exclude />
        public override string Description => "Surrogate Engine for calling and external function function";

        /// <exclude />
        public override bool HasIndicator => false;

        /// <exclude />
        public override int MaxPortCount => 1;

        /// <exclude />
        public override bool HasOutput => true;

        /// <exclude />
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
            => new AlienFunctionEngine(this, services.CreateAlienCascadeFunction());

        /// <exclude />
        public override bool Validate(out string msg)
        {
            // There are no settings to check; the function comes from the services when the engine
            // is created.
            msg = "";
            return true;
        }

        /// <exclude />
        public override void SetDefaults()
        {
        }
    }
}
