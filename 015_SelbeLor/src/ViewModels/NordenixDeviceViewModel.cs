/*
 * Holds a device name and connector label for display; ComputeConnector turns a handle value into
 * the connector letter.
 */
using Prism.Mvvm;


namespace SelbeLor.ViewModels
{
    public class NordenixDeviceViewModel : BindableBase
    {
        #region Properties

        public string Device { get; set; }
        public string Connector { get; set; }

        #endregion Properties

        #region Constructor

        public NordenixDeviceViewModel()
        {
        }

        #endregion Constructor

        public static string ComputeConnector(ushort pcanHandle)
        {
            // Handles 0x51 to 0x54 map in order to "A" to "D", so 0x53 gives "C"; any other value
            // gives "Z".
            switch (pcanHandle)
            {
                case 0x51: // 81
                    return "A";
                case 0x52: // 82 
                    return "B";
                case 0x53: // 83
                    return "C";
                case 0x54: // 84
                    return "D";
                default:
                    return "Z";

            }
        }
    }
}
