/*
 * Holds what the Ceregram controller needs at construction: the session folder for its XDF file,
 * the sample rate, the channel labels whose count sets the channel count, the EEG source, the DSP
 * services and the montage converter.
 */
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.CascadeProcessing;

namespace Nordenix.CoreUtils.Ceregram
{
    public class CeregramControllerSettings
    {
        public string SessionFolder { get; set; } // the main session folder
        public int SRate { get; set; }
        public List<string> ChannelLabels { get; set; }
        public IEEGDataSource EEGDataSource { get; set; }
        public IDSPServices DSPService { get; set; }
        public IMontageConverter MontageConverter { get; set; }

    }
}
