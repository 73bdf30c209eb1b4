/*
 * Common base for EEG source block settings: no input ports, an output and no indicator, plus
 * UpdateTimems, the period in milliseconds at which data chunks are taken from the device.
 */
using System.ComponentModel;
using System.Linq;

namespace Zalbezo.CascadeProcessing.Settings.Sources
{
    public abstract class EEGSourceBlockSettingBase : ProcessingBlockSettingsBase
    {

        public override bool HasIndicator => false;

        public override int MaxPortCount => 0;

        public override bool HasOutput => true;

        [Description("The time interval to get chunk of data from the device, in milliseconds." +
                     "If you decrease this number, you will increase the data update rate of all the blocks that are" +
                     "connected to this source down the line.")]
        public int UpdateTimems { get; set; }

    }
}
