/*
 * Serial port settings holding only the COM port number.
 */
namespace Zalbezo.CascadeProcessing.Contracts
{
    public class SerialPortSettings
    {
        public int ComPortNo { get; set; }
    }
}
