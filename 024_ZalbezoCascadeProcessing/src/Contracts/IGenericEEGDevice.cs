using System;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing.Contracts
{
    /// <summary>
    /// Basic interface for a Generic EEG data receiver device that can receive EEG or other continuous signals at high data rate
    /// </summary>
    public interface IGenericEEGDevice  
    {
        /// <summary>
        /// Connect to device
        /// </summary>
        bool Connect();

        /// <summary>
        /// Disconnect device
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Starts EEG stream if connected already
        /// </summary>
        bool StartEEGStream();

        /// <summary>
        /// Stops EEG strem if connected already
        /// </summary>
        bool StopEEGStream();

        /// <summary>
        /// Event for sending EEG data upwards in cascade chain
        /// </summary>
        event EventHandler<GenericEEGDeviceEEGDataEventArgs> EEGDataReady             ;

        /// <summary>
        /// Event for sending worker task exception messages
        /// </summary>
        event EventHandler<TaskExceptionEventArgs> WorkerTaskException ;
    }
}
