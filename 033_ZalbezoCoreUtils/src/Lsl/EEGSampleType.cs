/*
 * Sample precision, single or double; SinglePrecision is the default 0.
 */
namespace Zalbezo.CoreUtils.Lsl
{
    public enum EEGSampleType
    {
        SinglePrecision,
        DoublePrecision
    }
}
