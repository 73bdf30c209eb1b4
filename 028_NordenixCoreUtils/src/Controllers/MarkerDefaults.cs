/*
 * Holds marker colors as hex strings: a fixed boundary color, and a clean color that
 * InitializeCleanColorString can replace for all later readers.
 */
namespace Nordenix.CoreUtils.Controllers
{
    public static class MarkerDefaults
    {
        public const string BoundaryColorString = "#FF0000";

        private static string _cleanColorString = "#32CD32";
        public static string CleanColorString => _cleanColorString; 

        public static void InitializeCleanColorString(string cleanColorString)
        {
            _cleanColorString = cleanColorString; 
        }
    }
}
