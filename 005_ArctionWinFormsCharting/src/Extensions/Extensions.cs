using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Diagnostics;
using System.Collections;
using Arction.Mathematics;

namespace Arction.WinForms.Charting.Extensions
{
    /// <summary>
    /// Simple collection of extensions that are useful while others are necessary.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Converts 2D point from pixels to DIP and return it as a new 2D point in DIP units.
        /// </summary>
        public static PointFloat PxToDip(this PointFloat px)
        {
            // X is divided by the horizontal factor and Y by the vertical one, so screens with
            // different X and Y DPI scale each axis on its own.
            return new PointFloat(px.X.PxToDip(), px.Y.PxToDip(false));
        }

        /// <summary>
        /// Converts 2D point from DIP to pixels and return it as a new 2D point in pixel units.
        /// </summary>
        public static PointFloat DipToPx(this PointFloat dip)
        {
            // This is the inverse of the point PxToDip. Each axis is multiplied by its own factor,
            // so a round trip returns the starting point.
            return new PointFloat(dip.X.DipToPx(), dip.Y.DipToPx(false));
        }

        /// <summary>
        /// Converts 2D rectangle from pixels to DIP and returns it as a new 2D rectangle in DIP units.
        /// </summary>
        public static System.Drawing.RectangleF PxToDip(this System.Drawing.RectangleF PX)
        {
            // Left and Width use the X factor, and Top and Height use the Y factor. At an X factor
            // of 2, a rectangle 200 px wide becomes 100 DIP wide.
            return
                new System.Drawing.RectangleF
                (
                    PX.Left / DpiHelper.DpiXFactor,
                    PX.Top / DpiHelper.DpiYFactor,
                    PX.Width / DpiHelper.DpiXFactor,
                    PX.Height / DpiHelper.DpiYFactor
                );
        }

        /// <summary>
        /// Converts 2D rectangle from DIP to pixels and returns it as a new 2D rectangle in pixel units.
        /// </summary>
        public static System.Drawing.RectangleF DipToPx(this System.Drawing.RectangleF Dip)
        {
            // This is the inverse of the rectangle PxToDip. At an X factor of 2, a width of 100
            // DIP becomes 200 px.
            return
                new System.Drawing.RectangleF
                (
                    Dip.Left * DpiHelper.DpiXFactor,
                    Dip.Top * DpiHelper.DpiYFactor,
                    Dip.Width * DpiHelper.DpiXFactor,
                    Dip.Height * DpiHelper.DpiYFactor
                );
        }

        /// <summary>
        /// Converts an "integer based measurement from pixels" to "floating point based measurement in DIP units using the XX/YY direction scaling factor". Beware that if you specify UseXDirection as false, the number will be converted using the vertical
        /// resolution factor for DIP scaling.
        /// </summary>
        public static float PxToDip(this int PX, bool UseXDirection = true)
        {
            // UseXDirection only chooses which factor divides. At a Y factor of 2, 40 px with
            // false gives 20 DIP.
            return PX / (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
        }
        
        /// <summary>
        /// Converts a "floating point based measurement in pixels" to "floating point based measurement in DIP units using the XX/YY direction scaling factor". Beware that if you specify UseXDirection as false, the number will be converted using the vertical
        /// resolution factor for DIP scaling.
        /// </summary>
        public static float PxToDip(this float PX, bool UseXDirection = true)
        {
            // This divides the parameter copy, so the caller's value is left unchanged.
            PX /= UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor;
            return PX;
        }
        
        /// <summary>
        /// Converts a double precision floating point based measurement in pixels to double precision floating point based measurement in DIP units. Beware that if you specify UseXDirection as false, the number will be converted using the vertical
        /// resolution factor for DIP scaling.
        /// </summary>
        public static double PxToDip(this double PX, bool UseXDirection = true)
        {
            PX /= UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor;
            return PX;
        }

        /// <summary>
        /// Converts an "integer based measurement in DIP units" to "floating point measurement in PX units". Beware that if you specify UseXDirection as false, the number will be converted using the vertical resolution factor for DIP scaling.
        /// </summary>
        public static float DipToPx(this int DIP, bool UseXDirection = true)
        {
            // Multiplying is the inverse of PxToDip. At an X factor of 2, 20 DIP gives 40 px.
            return DIP * (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
        }

        /// <summary>
        /// Converts a "floating point based measurement in DIP units" to "floating point measurement in PX units". Beware that if you specify UseXDirection as false, the number will be converted using the vertical resolution factor for DIP scaling.
        /// </summary>
        public static float DipToPx(this float DIP, bool UseXDirection = true)
        {
            DIP *= UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor;
            return DIP;
        }

        /// <summary>
        /// Converts a double precision floating point based measurement in DIP units to a double precision floating point based measurement in pixels. Beware that if you specify UseXDirection as false, the number will be converted using the vertical resolution factor for DIP scaling.
        /// </summary>
        internal static double DipToPx(this double DIP, bool UseXDirection = true)
        {
            DIP *= (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
            return DIP;
        }


        /// <summary>
        /// Converts 64-bit floating-point radians to degrees.
        /// </summary>
        /// <param name="Rad">Angle in radians.</param>
        /// <returns>The angle in degrees.</returns>
        [DebuggerStepThrough]
        public static double RadToDeg(this double Rad)
        {
            // Multiplying by 180 happens before dividing by π. An input of π gives 180.
            return Rad * 180 / 3.141592653589793;
        }

        /// <summary>
        /// Converts 32-bit floating-point radians to degrees.
        /// </summary>
        /// <param name="Rad">Angle in radians.</param>
        /// <returns>The angle in degrees.</returns>
        [DebuggerStepThrough]
        public static float RadToDeg(this float Rad)
        {
            // 57.29578 is 180/π rounded to single precision, so π/2 gives about 90.
            return Rad * 57.29578f;
        }

        /// <summary>
        /// Converts 64-bit floating-point degrees into radians.
        /// </summary>
        /// <param name="Deg">Angle in degrees.</param>
        /// <returns>The angle in radians.</returns>
        [DebuggerStepThrough]
        public static double DegToRad(this double Deg)
        {
            // An input of 180 gives π, and 90 gives π/2.
            return ((Deg * 3.141592653589793) / 180);
        }

        /// <summary>
        /// Converts 32-bit floating-point degrees into radians.
        /// </summary>
        /// <param name="Deg">Angle in degrees.</param>
        /// <returns>The angle in radians.</returns>
        [DebuggerStepThrough]
        public static float DegToRad(this float Deg)
        {
            // 0.017453292 is π/180 in single precision, so 90 gives about 1.5708.
            return Deg * 0.017453292f;
        }

        /// <summary>
        /// Converts a collection of items to a readable string. Mostly just for debugging. Use with care because it may take a while for large collections.
        /// </summary>
        /// <param name="list">(mandatory) Collection.</param>
        public static String ItemsToString(this IList list)
        {
            // The list must not be null. The foreach casts every element to ValueType, so a
            // reference-type element throws InvalidCastException, and a null element throws when
            // its ToString runs. The cost grows linearly with the item count.
            StringBuilder tmpStr = new StringBuilder();
            tmpStr.AppendFormat(eexkz.snhnm(14775), list.ToString());
            foreach (ValueType iValue in list)
            {
                tmpStr.AppendFormat(eexkz.snhnm(14794), iValue.ToString());
            }
            return tmpStr.ToString();
        }
    }
}
