// Stand-in for the Ralvidor amplifier SDK's base libraries (Ralvidor.Utils, Ralvidor.Data, Ralvidor.FileOperation,
// Ralvidor.Essentials.Acquisition, device pools, network). The project's files import these namespaces but call
// nothing in them, so the stand-in only declares them; each holds one internal marker type, as a namespace needs one.
namespace Ralvidor.Utils.Process { internal static class NamespaceMarker { } }
namespace Ralvidor.Data.UDC { internal static class NamespaceMarker { } }
namespace Ralvidor.FileOperation { internal static class NamespaceMarker { } }
namespace Ralvidor.Essentials.Acquisition { internal static class NamespaceMarker { } }
namespace Ralvidor.Essentials.Devices.Pools.Bluetooth { internal static class NamespaceMarker { } }
namespace Ralvidor.Essentials.Devices.Pools.Remote { internal static class NamespaceMarker { } }
namespace Ralvidor.Essentials.Network { internal static class NamespaceMarker { } }
