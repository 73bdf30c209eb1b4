/*
 * Stimulation device contract. Connect resolves to a NordenixDevice or null, and the stimulation
 * is then driven with Start, SetLevel and Stop. NewStimValueEvt reports stimulation values, and
 * Disconnect is awaitable.
 */
using System;
using System.Threading.Tasks;
using Zalbezo.CascadeProcessing.Enums;
using Zalbezo.Common.DataTypes.Devices.Nordenix;

namespace Zalbezo.CascadeProcessing.Contracts
{
    public interface IGenesisSleepAPI
    {
        Task<NordenixDevice?> Connect();
        void Start();
        void SetLevel(double newLevelmA);
        void Stop();
        event EventHandler<double> NewStimValueEvt;
        Task Disconnect();
    }
}
