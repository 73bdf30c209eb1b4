/*
 * Abstract settings base adding the montage choice that montaged blocks build converters from.
 */
using Zalbezo.CascadeProcessing;

namespace Nordenix.Common.CascadeProcessing.Settings
{
    public abstract class NordenixMontagedBlockSettings : ProcessingBlockSettingsBase
    {
        public MontageSetting OutputMontageSetting { get; set; }
    }
}
