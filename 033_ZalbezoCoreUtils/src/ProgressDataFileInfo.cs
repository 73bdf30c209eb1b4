/*
 * Holds one progress reading: a percentage and a status message.
 */
namespace Zalbezo.CoreUtils
{
    public class ProgressDataFileInfo
    {
        public int Percent { get; set; }

        public string Message { get; set; }
    }
}
