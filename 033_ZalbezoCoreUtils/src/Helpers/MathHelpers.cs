/*
 * Small integer and double utilities: greatest common divisor, clamping, power-of-two helpers, odd
 * rounding and a finiteness test, with no shared state.
 */
using System;

namespace Zalbezo.CoreUtils.Helpers
{
    public static class MathHelpers
    {
        /// <summary>
        /// Euclid's algorithm: Gcd(1000, 250) first becomes (250, 1000), then reaches a = 0 with b
        /// = 250. A zero argument yields the other argument.
        /// </summary>
        public static int Gcd(int a, int b)
        {
            while (a != 0)
            {
                int c = a;
                a = b % a;
                b = c;
            }
            return b;
        }


        /// <summary>
        /// If min exceeds max, the result is min.
        /// </summary>
        public static int Clamp(this int val, int min, int max)
        {
            return Math.Max(min, Math.Min(val, max));
        }


        public static double Clamp(this double val, double min, double max)
        {
            return Math.Max(min, Math.Min(val, max));
        }
        
        /// <summary>
        /// https://stackoverflow.com/questions/2589096/find-most-significant-bit-left-most-that-is-set-in-a-bit-array#2589121
        /// </summary>
        public static int WhichPowerof2(int val)
        {
            // Returns floor(log2(val)) for val ≥ 2: 10 halves to 5 and then 2 before reaching 1,
            // which gives 3. Any val below 4 returns 1.
            int powerUsed = 1;

            while ((val = val / 2) > 1)
            {
                powerUsed++;
            }
            return powerUsed;
        }

        /// <summary>
        /// Rounds up to the next power of 2. If val is already a power of 2, it is returned as it was.
        /// https://stackoverflow.com/questions/449106/fast-way-to-round-an-integer-to-the-next-highest-power-of-two
        /// </summary>
        public static int RoundToNextPowerof2(this int val)
        {
            // Spreads the highest set bit of val-1 into every lower bit and then adds one, so 5
            // goes through 4 and 7 to 8. An exact power such as 8 stays 8, and 0 comes back as 0.
            val--;
            val |= val >> 1;
            val |= val >> 2;
            val |= val >> 4;
            val |= val >> 8;
            val |= val >> 16;
            val++;
            return val;
        }
        
        public static int MakeOdd(this int a)
        {
            // The test uses the remainder, so negative odd values (remainder -1) are returned
            // unchanged, and only even values move up by one.
            if(a % 2 == 0)
                return a + 1;
            return a;
        }

        
        public static bool IsFinite(this double num)
        {
            if (double.IsNaN(num))
                return false;
            if (double.IsInfinity(num))
                return false;
            return true;
        }

   
    }

}
