/*
 * Holds just a stimulation protocol; unlike the block settings here, it has no base class and no
 * validation.
 */
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines;
using Zalbezo.Common.DataTypes.Stimulation;

namespace Nordenix.Common.CascadeProcessing.Settings
{
    public class StimulationBlockSettings
    {
        public Protocol Protocol { get; set; }
    }
}
