/*
 * Declares a static class whose only member is a private Boolean flag.
 */
using Ralvidor.Essentials;
using Ralvidor.HAL.Constants;

namespace VelneVel
{
    public static class DeviceOperationDetailed
    {
        private static bool Running;
    }
}
