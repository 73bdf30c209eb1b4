/*
 * Summarises a playback recording file. FromFile reads the file once and takes its length, channel
 * count and sampling rate, which channel maps it has, and whether it has a heart-rate channel.
 */
using Nordenix.CoreUtils.NFFile;

namespace Nordenix.CoreUtils.Devices
{
    public class PlaybackFileSettings
    {
        public string FilePath { get; set; }
        public int TotalTimeLength { get; set; }
        public int NumberOfChannels { get; set; }
        public bool HasHRChannel { get; set; }
        public bool SupportsViewAB { get; set; }
        public bool SupportsViewA { get; set; }
        public int SamplingRate { get; set; }
        public static PlaybackFileSettings FromFile(string filePath)
        {
            NordenixDocumentReader reader = new NordenixDocumentReader();
            var nfxDocument = reader.CreateFromFilePath(filePath);
            return new PlaybackFileSettings
            {
                FilePath = filePath,
                TotalTimeLength = nfxDocument.RecordingData?.MetaData.TotalTimeLength ?? 0,
                NumberOfChannels = nfxDocument.RecordingData?.MetaData.ChannelInfos.Count ?? 0,
                SupportsViewAB = nfxDocument.ChannelMapInfo.Map37 != null,
                SupportsViewA = nfxDocument.ChannelMapInfo.Map19A != null,
                HasHRChannel = nfxDocument.ChannelMapInfo.HRChannelIndex >= 0,
                SamplingRate = nfxDocument.RecordingData?.MetaData.ChannelInfos[0].SamplingRateInt ?? 0
            };
        }
    }
}
