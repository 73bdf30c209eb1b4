/*
 * Supplies a fixed runtime mode: Mode always returns NordenixMode.ModeLegacy.
 */
namespace MelroTor.WPF
{
    public static class NordenixRuntimeConfiguration
    {
        public static NordenixMode Mode { get { return NordenixMode.ModeLegacy; } }

    }
}
