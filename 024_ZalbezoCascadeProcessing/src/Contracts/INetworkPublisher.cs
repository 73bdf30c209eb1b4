using System;
using Zalbezo.CoreUtils.Lsl;

namespace Zalbezo.CascadeProcessing.Contracts
{
    /// <summary>
    /// Interface to allow network publishing of the streamed data to other applications
    /// </summary>
    public interface INetworkPublisher:IDisposable
    {
        /// <summary>
        /// Initialize network connection
        /// Once done, it automatically causes the creation of a new network connection to be used by the SendData
        /// method
        /// </summary>
        void Start( LSLStreamInfo streamInfo);

        /// <summary>
        /// Abstracts away the implementation detail of the appropriate network publisher connection plus
        /// channel information 
        /// </summary>
        void SendData(double[,] data);

        void SendData(float[,] data);

        /// <summary>
        /// Clears the queued timestamps fed by FeedTimeStamp.
        /// </summary>
        void ResetTimeStampQueue();

        /// <summary>
        /// Timestamps are queued for the samples sent after them.
        /// </summary>
        void FeedTimeStamp(double timeStamp);

    }
}
