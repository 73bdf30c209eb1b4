/*
 * Simulates a stimulation device behind the IGenesisSleepAPI interface. Connect starts a
 * background loop that ticks every 100 ms. While Start has been called and Stop has not, each tick
 * raises NewStimValueEvt with the current level scaled by the absolute cosine of a slowly
 * advancing phase. SetLevel, Start and Stop only change fields that the loop reads, so no events
 * appear until Connect has run; Disconnect cancels the loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Zalbezo.Common.DataTypes;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.CoreUtils.Stim
{
    public class GenesisSleepAPISim : NObject,IGenesisSleepAPI
    {
        private Task _stimTask;
        private CancellationTokenSource _disconnectTokenSource = new CancellationTokenSource();
        private bool _isRunning = false;
        private double _dcLevelMilliAmps = 0;

        public async Task<NordenixDevice> Connect()
        {
            await Task.Delay(200);

            // A fresh token source on each connect lets a reconnect after Disconnect run a new
            // loop.
            _disconnectTokenSource = new CancellationTokenSource();
            _stimTask = Task.Factory.StartNew(() =>
            {
                double echoPhase = 0.0;

                while (true)
                {
                    if (_disconnectTokenSource.IsCancellationRequested)
                        break;

                    Thread.Sleep(100);
                    echoPhase += .01;

                    if (_isRunning)
                    {
                        // The phase rises 0.01 per tick, so the cosine argument grows by 2π/1000
                        // per tick and |cos| repeats every 500 ticks, about 50 seconds. Handlers
                        // run on the loop's thread.
                        double toSend = _dcLevelMilliAmps * Math.Abs(Math.Cos(2 * Math.PI / 10 * echoPhase));
                        NewStimValueEvt?.Invoke(this, toSend);
                    }


                }

            })
                .ContinueWith(task =>
                    {
                        throw new Exception("Stim task exception.", task.Exception);
                    }, TaskContinuationOptions.OnlyOnFaulted)
                ;


            // The returned device is never null, so a caller that checks for null treats the
            // simulator as connected.
            return new NordenixDevice()
            {
                Serial = 255,
                Type = NordenixDeviceType.NCB
            };
        }

        public void Start()
        {
            _isRunning = true;
        }


        public void SetLevel(double newLevelmA)
        {
            _dcLevelMilliAmps = newLevelmA;
        }

        public void Stop()
        {
            _isRunning = false;
        }
        public event EventHandler<double> NewStimValueEvt;
        public async Task Disconnect()
        {
            await Task.Delay(100);

            // After stopping, the task reference is cleared so that a later Connect starts a fresh
            // loop.
            TaskHelper.StopTask(_disconnectTokenSource, _stimTask, "task", 3000);
            _stimTask = null;
        }
    }


}
