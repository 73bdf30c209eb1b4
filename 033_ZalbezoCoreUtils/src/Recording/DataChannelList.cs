/*
 * Holds an ordered set of recording channels and adds helpers that work across all of them: the
 * highest sampling rate, a check for a shared rate, deep copies, reading one value from every
 * channel at the same index, listing names, and bringing every channel up to the highest rate.
 */
using System.Linq;
using Zalbezo.CoreUtils.Interfaces;

namespace Zalbezo.CoreUtils.Recording;

[Serializable]
public class DataChannelList:List<DataChannel>
{
    public DataChannelList(int size)
        : base(size)
    {
    }

    public DataChannelList()
    {
    }

    /// <summary>
    /// Enumerable.Max throws InvalidOperationException on an empty list, so callers, including
    /// UpSampleData, need at least one channel.
    /// </summary>
    public double MaximumSamplingRate => this.Select(ch=>ch.SamplingRate).Max();

    /// <summary>
    /// Compares neighbours with exact equality, so rates 250, 250, 500 return false at i = 2. An
    /// empty or single-channel list returns true.
    /// </summary>
    public bool IsCommonRate
    {
        get
        {
            for (var i = 1; i < Count; i++)
            {
                if (this[i].SamplingRate != this[i - 1].SamplingRate)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public DataChannelList DeepCopyWoData()
    {
        var dCopy = new DataChannelList();
        dCopy.AddRange(this.Select(channel => channel.DeepCopyWOdata()));
        return dCopy;
    }

    public DataChannelList DeepCopy()
    {
        var dCopy = new DataChannelList();
        dCopy.AddRange(this.Select(channel => channel.DeepCopy()));
        return dCopy;
    }

    /// <summary>
    /// Reads index iSample from each channel in list order. It throws if any channel has null Data
    /// or fewer samples.
    /// </summary>
    public double[] GetSample(int iSample)
    {
        var nCh = Count;
        var sample = new double[nCh];
        for (var iCh = 0; iCh < nCh; iCh++)
        {
            sample[iCh] = this[iCh].Data![iSample];
        }

        return sample;
    }

    /// <summary>
    /// Channels already at the top rate are added as the same objects, not copies, so the result
    /// shares them with this list. For rates 250 and 1000, only the 250 channel is resampled, to
    /// 1000.
    /// </summary>
    public DataChannelList UpSampleData(IResampler reSampler)
    {
        //The common sampling rate will be the max of the current sampling rates
        var commonSamplingRate = MaximumSamplingRate;
        
        var dataChannels = new DataChannelList();
        foreach (var ch in this)
        {
            if (ch.SamplingRate == commonSamplingRate)
            {
                //It is already at the common sampling rate
                dataChannels.Add(ch);
                continue;
            }
            
            //Resample this channel
            dataChannels.Add(ch.UpSampleData(reSampler, (int)Math.Round(commonSamplingRate)));
        }

        return dataChannels;
    }

    /// <summary>
    /// Names come back in list order, and a null Name passes through as null.
    /// </summary>
    public List<string> GetChannelList()
    {
        var channelList = new List<string>(Count);
        for (var i = 0; i < Count; i++)
        {
            channelList.Add(this[i].Name!);
        }

        return channelList;
    }
}
