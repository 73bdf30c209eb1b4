/*
 * Loads the file named by FilePath into Recording for playback. Extensions the Nordenix reader
 * handles go to NordenixDocumentReader, and all others go to the base file player. Optionally, 256
 * Hz recordings get CheatSamplingRate(250). Every failure clears Recording and is rethrown as a
 * plain Exception.
 */
namespace Nordenix.CoreUtils.CascadeProcessing.Settings
{
    #region using
    // ReSharper disable once RedundantUsingDirective
    using System;
    using System.IO;
    using Zalbezo.CascadeProcessing.Settings.Sources;
    using Zalbezo.CoreUtils.Helpers;
    using Nordenix.CoreUtils.NFFile;
    #endregion using

    public class NFXFilePlayerSettings : FilePlayerSourceBlockSettings
    #region class NFXFilePlayerSettings
    {
        #region properties
        public override string Description => "Play a pre-recorded nfx, nfe, nfb, edf or xdf file in real time. ";
        public bool OptimizePerformance { get; set; }
        #endregion properties

        #region override method
        public override void ProcessFilePath()
        {
            // A null path leaves Recording as it was, while an empty extension clears it.
            if (FilePath == null)
            {
                return;
            }

            var ext = Path.GetExtension(FilePath).ToLower();
            if (ext.IsNullOrEmpty())
            {
                Recording = null;
                return;
            }

            try
            {
                // Matching uses Contains and not equality, so any extension holding one of these
                // strings goes to the Nordenix reader. Only the first chunk is used.
                if (ext.Contains("nfx") || ext.Contains("nfe") || ext.Contains("nfb") || ext.Contains("xdf") || ext.Contains("edf"))
                {
                    var nfr = new NordenixDocumentReader(null, null);
                    var res = nfr.CreateFromFilePath(FilePath);
                    // The reader is positioned on chunk 0 before CurrentChunk is read.
                    res.RecordingData.Move(0);
                    Recording = res.RecordingData.CurrentChunk;
                }
                else
                {
                    base.ProcessFilePath();
                }
                // OptimizePerformance only affects recordings at exactly 256 Hz, and other rates
                // pass through unchanged.
                if (!OptimizePerformance)
                {
                    return;
                }
                if (Recording.CommonSamplingRate == 256d)
                {
                    Recording.CheatSamplingRate(250);
                }
            }
            catch (FileNotFoundException)
            {
                // Missing files get a message naming the path, and the FileNotFoundException is
                // not kept as the inner exception.
                Recording = null;
                throw new Exception("FilePlayerSource: " + FilePath + " not found.");
            }
            catch (Exception e)
            {
                // Any other failure, including one from the base loader or the rate change, keeps
                // only its message.
                Recording = null;
                throw new Exception("FilePlayerSource: " + e.Message);
            }
        }
        #endregion override method
    }
    #endregion class NFXFilePlayerSettings
}
