/*
 * Recording file formats: EDF, XDF or ASCII; EDF is the default 0.
 */
namespace Zalbezo.CoreUtils.Recording
{
    public enum RecordingFileType
    {
        EDF,
        XDF,
        ASCII
    }
}
