/*
 * Holds one spike collection per channel, in channel order, and exports each non-empty channel to
 * its own file. Each file name is built from the export path's base name, "Ch", a 1-based channel
 * number and the channel name. ExportWithSettings also writes a settings CSV beside the spike
 * files. Export instead returns the settings lines to the caller. Both return early when no
 * channel has spikes, and both report progress through ProgressActionEvent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zalbezo.Common.DataTypes.Events;

namespace Zalbezo.CoreUtils.SignalProcessing.SpikeDetect
{
    [Serializable]
    public class BinSpikes : List<Spikes>, IEquatable<BinSpikes>
    {

        public event EventHandler<ZalbezoProgressEventArgs> ProgressActionEvent;

        /// <summary>
        /// For example, the path "C:\out\rec.spk" with channel 2 named "Fz" writes
        /// "C:\out\recCh2Fz.spk", and settings go to "C:\out\recSettings.spk".
        /// </summary>
        public bool ExportWithSettings(BinExportInformation exportInformation)
        {
            if(!this.Any(s=>s.Count>0)) return false;

            // The channel count comes from ChannelNames, and this[ch] is indexed with it, so this
            // list needs at least that many entries.
            var numSpikeFiles = exportInformation.ChannelNames.Count;

            ProgressActionEvent?.Invoke(this, new ZalbezoProgressEventArgs { Message = "Creating Spike files\nStarting...", Percent = 0 });

            var directoryName = Path.GetDirectoryName(exportInformation.FilePath);
            var fileNamePath = Path.GetFileNameWithoutExtension(exportInformation.FilePath);
            var extension = Path.GetExtension(exportInformation.FilePath);
            // Overwrites any existing settings file and writes the CSV header before any channel
            // line.
            TextWriter settingWriter = new StreamWriter(((directoryName == null) ? Path.Combine(fileNamePath + "Settings" + extension) : Path.Combine(directoryName, fileNamePath + "Settings" + extension)), false);
            settingWriter.WriteLine(SpikeDetectionSettings.GenerateCSVHeader());
            // With three channels this first step reports 100 / 4 = 25 percent.
            ProgressActionEvent?.Invoke(this, new ZalbezoProgressEventArgs { Message = "Creating Spike Settings File...", Percent = 100/(numSpikeFiles+1) });
            for (var ch=0; ch<numSpikeFiles; ch++)
            {
                var spikes = this[ch];
                if(spikes == null || spikes.Count == 0)
                    continue;
                var spkFilename = ((directoryName == null) ? Path.Combine(fileNamePath + "Ch" + (ch + 1) + exportInformation.ChannelNames?.ToString() + extension) : Path.Combine(directoryName, fileNamePath + "Ch" + (ch + 1) + exportInformation.ChannelNames[ch] + extension));
                spikes.Export(new SpikesExportInformation() { BinNumber = exportInformation.BinNumber, FilePath = spkFilename, MaximumSamplingRate = exportInformation.MaximumSamplingRate});

                // A channel without settings still gets its spike file, but no CSV line and no
                // progress report.
                if (spikes.Settings == null)
                    continue;
                var line = spikes.Settings.SerializeToCSVLine(exportInformation.ChannelNames[ch]);
                settingWriter.Write(line);
                // The count uses n + 1 steps to include the settings file. For example, channel 0
                // of 3 reports "1/4" and 25 percent.
                ProgressActionEvent?.Invoke(this, new ZalbezoProgressEventArgs { Message = (ch + 1) + "/" + (numSpikeFiles+1) + " of Spike Files created.", Percent = 100*(ch+1)/(numSpikeFiles+1) });
            }

            settingWriter.Close();
            ProgressActionEvent?.Invoke(this, new ZalbezoProgressEventArgs { Message = "Completed.", Percent = 100});
            return true;
        }

        /// <summary>
        /// Returns a result with Result false and SettingLines null when no channel has spikes;
        /// otherwise Result is true and the lines are in channel order.
        /// </summary>
        public BinSpikeExportResult Export(BinExportInformation exportInformation)
        {
            BinSpikeExportResult result = new BinSpikeExportResult();
            if (!this.Any(s => s.Count > 0)) return result;

            var numSpikeFiles = exportInformation.ChannelNames.Count;
            var directoryName = Path.GetDirectoryName(exportInformation.FilePath);
            var fileNamePath = Path.GetFileNameWithoutExtension(exportInformation.FilePath);
            var extension = Path.GetExtension(exportInformation.FilePath);

            var settingLines = new List<string>();

            for (var ch = 0; ch < numSpikeFiles; ch++)
            {
                // The name is built before the empty check, but files are written only for
                // non-empty channels.
                var spkFilename = ((directoryName == null) ? Path.Combine(fileNamePath + "Ch" + (ch + 1) + exportInformation.ChannelNames[ch] + extension) : Path.Combine(directoryName, fileNamePath + "Ch" + (ch + 1) + exportInformation.ChannelNames[ch] + extension));
                var spikes = this[ch];
                if (spikes == null || spikes.Count == 0)
                    continue;
                spikes.Export(new SpikesExportInformation() { FilePath = spkFilename, BinNumber = exportInformation.BinNumber, MaximumSamplingRate = exportInformation.MaximumSamplingRate});

                if (spikes.Settings == null) continue;
                var line = spikes.Settings.SerializeToCSVLine(exportInformation.ChannelNames[ch]);
                settingLines.Add(line);
                ProgressActionEvent?.Invoke(this, new ZalbezoProgressEventArgs { Message = (ch + 1) + "/" + (numSpikeFiles + 1) + " of Spike Files created.", Percent = 100 * (ch + 1) / (numSpikeFiles + 1) });
            }

            ProgressActionEvent?.Invoke(this, new ZalbezoProgressEventArgs { Message = "Completed.", Percent = 100 });
            result.Result = true;
            result.SettingLines = settingLines;
            return result;
        }


        /// <summary>
        /// Builds a new list in which each channel's spikes are copied through their own DeepCopy.
        /// </summary>
        public BinSpikes DeepCopy()
        {
            var res = new BinSpikes();
            foreach (var spikes in this)           
                res.Add(spikes.DeepCopy());
            return res;
        }

        /// <summary>
        /// Equal when both lists have the same count and every channel compares equal at the same
        /// position.
        /// </summary>
        public bool Equals(BinSpikes other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            if (Count != other.Count)
                return false;

            for (var i = 0; i < Count; i++)            
                if (!this[i].Equals(other[i]))
                    return false;

            return true;
        }
    }
}
