/*
 * Sender contract with Open and Send for pushing double matrices to a data stream.
 */
namespace Zalbezo.CascadeProcessing.Contracts;

    public interface INetworkDataStreamSender
    {
        void Open();
        void Send(double[,] data);
    }
