/*
 * Serial port abstraction to open with settings, close, send a byte array, and read one byte or
 * several bytes into a buffer.
 */
namespace Zalbezo.CascadeProcessing.Contracts
{
    public interface ISerialPort
    {
        void Open(SerialPortSettings settings);
        void Close();
        void Send(byte[] arr);
        int ReadByte();
        int ReadBytes(byte[] buf, int nbyte);
        
    }
}
