using System.Runtime.InteropServices;

namespace pinvoke
{
    class FloatingPointControl
    {
        /// <summary>
        /// Mask of the precision-control bits; only these bits are changed or read.
        /// </summary>
        private const int PrecisionMask = 0x30000;

        [DllImport("msvcrt.dll", EntryPoint = "_controlfp", CallingConvention = CallingConvention.Cdecl)]
        private static extern int _controlfp(int newFp, int mask);

        /// <summary>
        /// Precision control settings of the floating point unit
        /// </summary>
        internal enum Precision
        {
            _64bit = 0,
            _53bit = 0x10000,
            _24bit = 0x20000
        };

        /// <summary>
        /// Sets the precision used by the floating point unit (FPU).
        /// </summary>
        /// <param name="newMode">Precision to use</param>
        internal static void SetPrecision(Precision newMode)
        {
            int newFp;
            newFp = (int)newMode;
            // Only the precision bits change because the mask limits the write to them.
            _controlfp(newFp, PrecisionMask);
        }

        /// <summary>
        /// Returns the precision used by the floating point unit (FPU).
        /// </summary>
        /// <value>Precision in bits (64, 53 or 24), or -1 if unknown.</value>
        internal static int GetPrecision()
        {
            int fp, newFp;
            // A zero mask changes nothing and returns the current control word.
            fp = _controlfp(0, 0);
            newFp = fp & PrecisionMask;
            if (newFp == (int)Precision._64bit) return 64;
            if (newFp == (int)Precision._53bit) return 53;
            if (newFp == (int)Precision._24bit) return 24;
            return -1;
        }
    }
}
