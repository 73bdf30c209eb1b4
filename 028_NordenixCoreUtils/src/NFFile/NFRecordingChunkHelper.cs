using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.Common.DataTypes.Enums;
using System.Collections.Generic;
using Nordenix.Common.CascadeProcessing;
using Zalbezo.CoreUtils.Recording;

namespace Nordenix.CoreUtils.NFFile
{
    public static class NFRecordingChunkHelper
    {
        public static NFChannelMapInfo MapChannels(this RecordingChunk chunk)
        {
            var labels = chunk.Channels.GetChannelList();
            // A first label of "0" means the channels have no names; the first 20 get connector A
            // names.
            if (labels[0].Equals("0"))
            {
                List<string> nameTable = NordenixChannelLabels.GetChannelLabels(NordenixCapConnector.A);

                for (int i = 0; i < 20; i++)
                {
                    chunk.Channels[i].Name = nameTable[i];
                }
            }

            // if we recorded the 2 connectors separately, then we need to rename the electrodes to the doubled up names.
            // they could just be left out of the channelmap, but we then lose the actual electrode locations in the dropdown.
            if (labels.Count == 38 && labels[0] == "Fp1" && labels[19] == "Fp1")
            {
                List<string> nameTable1 = NordenixChannelLabels.GetChannelLabels(NordenixCapConnector.A);
                List<string> nameTable2 = NordenixChannelLabels.GetChannelLabels(NordenixCapConnector.B);

                for (int i = 0; i < 38; i++)
                {
                    if (i < 19)
                    {
                        chunk.Channels[i].Name = nameTable1[i];
                    }
                    else
                    {
                        chunk.Channels[i].Name = nameTable2[i - 19];
                    }
                }
            }

            // The names are read again so the map reflects any renaming above.
            labels = chunk.Channels.GetChannelList();
            return NFChannelMapInfo.FromChannelNameList(labels);
        }
    }
}
