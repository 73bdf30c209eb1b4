using Prism.Mvvm;

namespace Nordenix.Common.WPF.Controls.DeviceSelection
{
    /// <summary>
    /// Row model for a Nordenix device and the connector letter it is attached to.
    /// </summary>
    public class NordenixDeviceViewModel: BindableBase
    {
        public string Device { get; set; }
        public string Connector { get; set; }

        /// <summary>
        /// Maps handles 81 to 84 onto connectors "A" to "D"; any other handle, for example 80 or
        /// 85, gives "Z".
        /// </summary>
        public static string ComputeConnector(ushort handle)
        {
            return (handle) switch
            {
                81 => "A",
                82 => "B",
                83 => "C",
                84 => "D",
                _ => "Z",
            };
        }
    }
}
