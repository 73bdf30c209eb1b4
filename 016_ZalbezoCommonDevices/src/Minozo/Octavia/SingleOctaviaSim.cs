/*
 * Stands in for SingleOctaviaAPI without hardware. Only the base state checks run, GetInterface
 * returns the fixed handle 0x51, and the constructor sleeps for 300 ms.
 */
using System.Threading;

namespace Zalbezo.Common.Devices.Minozo.Octavia
{
    public class SingleOctaviaSim:OctaviaBase,ISingleOctavia
    {
        public SingleOctaviaSim()
        {
            Thread.Sleep(300);
        }

        public ushort GetInterface()
        {
            CheckDisposed();
            return 0x51;
        }

        public void Start(OctaviaChannelSettings channelSettings)
        {
            CheckDisposed();
            Start();
        }

        public void Stop()
        {
            StopBase();
        }

        public void Dispose()
        {
            DisposeBase();
        }
    }
}
