/*
 * Drives a stimulation session through an IGenesisSleepAPI and tracks it with a StimState value,
 * reporting each transition through NewStateEvt. RefreshDevice connects, disconnecting first when
 * already ready, and moves to ReadyForStim or NoConnection. StartStim records a start time and a
 * duration, then moves to ExecutingStim. Each value the API then raises is either forwarded
 * through StimUpdateEvt or, once the duration has passed, stops the API and moves to Done.
 * StopStim returns to ReadyForStim early, and Dispose stops a running session.
 */
using System;
using System.Threading.Tasks;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.DataTypes;
using Zalbezo.Common.DataTypes.Devices.Nordenix;
 

namespace Nordenix.CoreUtils.Stim
{
    public class GenesisSleepController: NObject
    {
        public static int StimCurrentLevelUpdateRate = 10; //number of times to update current per second
        private readonly IGenesisSleepAPI _genesisSleepAPI;
        private StimState _state;

        /// <summary>
        /// Raised after _state has changed, with the old and new states; Data carries the device
        /// only on RefreshDevice transitions.
        /// </summary>
        public EventHandler<NewStimStateArgs> NewStateEvt;

        public event EventHandler<double> StimUpdateEvt;
        private double _allocatedTime;
        private DateTime _startTime;

        public GenesisSleepController(IGenesisSleepAPI genesisSleepAPI)
        {
            this._genesisSleepAPI = genesisSleepAPI;
            _state = StimState.Idle;
            // Subscribed once for the controller's lifetime; the handler returns early once the
            // controller is disposed.
            _genesisSleepAPI.NewStimValueEvt += GENESISSleepAPIOnNewStimCurrentEvt;
        }

        
        /// <summary>
        /// Updates real time value DC value. Setting the level to 0.0 mA turns output off.  
        /// </summary>
        /// <param name="newLevelMilliAmps"></param>
        public void UpdateValue(double newLevelMilliAmps)
        {
            // Passes the level straight to the API whatever the current state is.
            SafeCall(()=>_genesisSleepAPI.SetLevel(newLevelMilliAmps));
        }
        

        /// <summary>
        /// Refreshes the tClient connection, disconnecting and reconnecting if a connection already exists.
        /// </summary>
        /// <returns></returns>
        public async Task<NordenixDevice> RefreshDevice()
        {
            if (Disposed) throw new ObjectDisposedException(nameof(GenesisSleepController));
            // Refresh is refused while connecting or stimulating. Only ReadyForStim disconnects
            // first; any other permitted state connects directly.
            if (_state == StimState.Connecting || _state == StimState.ExecutingStim)
                throw new InvalidOperationException();

            if (_state == StimState.ReadyForStim)
                await _genesisSleepAPI.Disconnect();

            var dev = await _genesisSleepAPI.Connect();
            // A null device counts as a failed connection and leads to NoConnection.
            var wasConnected = dev != null;
            var old = _state;
            _state = wasConnected ? StimState.ReadyForStim : StimState.NoConnection;
            NewStateEvt?.Invoke(this, new NewStimStateArgs() { OldState = old, NewState = _state, Data = dev });
            return dev;


        }
        /// <summary>
        /// Starts sending auto stim updates!  
        /// </summary>
        /// <param name="allocatedTime">How long to run stim, in minutes</param>
        public void StartStim(double allocatedTime)
        {
            if (Disposed) throw new ObjectDisposedException(nameof(GenesisSleepController));

            SafeCall(() =>
            {
                // The check rejects only NoConnection and ExecutingStim, so a start from Idle or
                // Done passes it.
                if (_state is StimState.NoConnection || _state == StimState.ExecutingStim)
                    throw new InvalidOperationException();

                StimState oldState = _state;
                _allocatedTime = allocatedTime;
                // Start time and duration are stored before the API starts, so the first value
                // event compares against them.
                _startTime = DateTime.Now;
                _genesisSleepAPI.Start();

                _state = StimState.ExecutingStim;
                NewStateEvt?.Invoke(this, new NewStimStateArgs() { OldState = oldState, NewState = _state });
            });
            
        }


        /// <summary>
        /// Handles the updates while stim is running.  
        /// </summary>
        private void GENESISSleepAPIOnNewStimCurrentEvt(object sender, double e)
        {
            if (Disposed)
                return;

            // Values are expected only while executing; in any other state the handler throws
            // InvalidOperationException back to whoever raised the event.
            if (_state != StimState.ExecutingStim)
                throw new InvalidOperationException();

            // Example: StartStim(0.5) allows 30 seconds. The first value at or after that mark
            // stops the API and moves to Done instead of being forwarded.
            if (DateTime.Now - _startTime >= TimeSpan.FromMinutes(_allocatedTime))
            {
                _genesisSleepAPI.Stop();
                _state = StimState.Done;
                NewStateEvt?.Invoke(this, new NewStimStateArgs() { OldState = StimState.ExecutingStim, NewState = _state });
            }
            else
            {
                StimUpdateEvt?.Invoke(this, e);
            }

        }

        /// <summary>
        /// Stops Auto Stim
        /// </summary>
        public void StopStim()
        {
            if (Disposed)
                throw new ObjectDisposedException(nameof(GenesisSleepController));

            if (_state != StimState.ExecutingStim)
                throw new InvalidOperationException();

            _genesisSleepAPI.Stop();

            // An early stop returns to ReadyForStim, while a timed finish leaves the state at
            // Done.
            _state = StimState.ReadyForStim;
            NewStateEvt?.Invoke(this, new NewStimStateArgs() { OldState = StimState.ExecutingStim, NewState = _state });
        }

        public override void Dispose()
        {
            // The API is told to stop only when a session is running, and this happens before base
            // disposal.
            if (_state == StimState.ExecutingStim)
            {
                _genesisSleepAPI.Stop();
            }
            base.Dispose();
        }
    }
}
