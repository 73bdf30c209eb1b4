/*
 * Contract for controlling a NordenixDevice: asynchronous connect and disconnect, start, stop,
 * setting a level, and an event that raises double values.
 */
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using System;
using System.Threading.Tasks;

namespace Zalbezo.CascadeProcessing.Contracts
{
    public interface IGenesisSleep
    {
        Task<NordenixDevice> Connect();

        void Start();

        void SetLevel(double newLevelmA);

        void Stop();

        event EventHandler<double> NewStimValueEvt;

        Task Disconnect();
    }
}
