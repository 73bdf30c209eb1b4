using System;

namespace Zalbezo.Common.Devices.Minozo.Octavia
{
    /// <summary>One Octavia stimulator: the interface it is on, and stimulation with the given channel settings.</summary>
    public interface ISingleOctavia : IDisposable
    {
        ushort GetInterface();
        void Start(OctaviaChannelSettings channelSettings);
        void Stop();
    }
}
