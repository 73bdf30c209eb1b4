using Arction.Wpf.ChartingMVVM.Appearance;
using System;
using System.Collections;
using System.Windows;

namespace Arction.Wpf.ChartingMVVM.Extensions
{
    public static class Extensions
    {
 
         /// <summary>
        /// Converts px to dip.
        /// </summary>
        public static PointFloat PxToDip(this PointFloat px)
        {
            // X is divided by the horizontal DPI factor and Y by the vertical one, so the two axes
            // stay correct when horizontal and vertical DPI differ.
            return new PointFloat(px.X.PxToDip(), px.Y.PxToDip(false));
        }

        /// <summary>
        /// Inverse of PxToDip(PointFloat). Each axis is multiplied by its own factor, so with
        /// DpiXFactor 1.5 an X of 100 dip becomes 150 px.
        /// </summary>
        public static PointFloat DipToPx(this PointFloat dip)
        {
            return new PointFloat(dip.X.DipToPx(), dip.Y.DipToPx(false));
        }

        
        /// <summary>
        /// Converts px to dip.
        /// </summary>
        /// <param name="PX">Value in px.</param>
       
        public static System.Drawing.RectangleF PxToDip(this System.Drawing.RectangleF PX)
        {
            // Position and size are both divided, so the rectangle scales about the screen origin,
            // not about its own top-left corner.
            return new System.Drawing.RectangleF(PX.Left / DpiHelper.DpiXFactor,PX.Top/DpiHelper.DpiYFactor,PX.Width/DpiHelper.DpiXFactor,PX.Height/DpiHelper.DpiYFactor);
        }

        /// <summary>
        /// Converts dip to px.
        /// </summary>
        /// <param name="Dip">Value in dip.</param>

        public static System.Drawing.RectangleF DipToPx(this System.Drawing.RectangleF Dip)
        {
            return new System.Drawing.RectangleF(Dip.Left*DpiHelper.DpiXFactor, Dip.Top*DpiHelper.DpiYFactor, Dip.Width*DpiHelper.DpiXFactor, Dip.Height*DpiHelper.DpiYFactor);
        }

        public static float PxToDip(this int PX, bool UseXDirection = true)
        {
            // UseXDirection picks the horizontal factor and false picks the vertical one. All
            // overloads below follow the same rule.
            return PX / (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
        }
        /// <summary>
        /// Converts px to dip.
        /// </summary>
        /// <param name="PX">Value in px.</param>
        public static float PxToDip(this float PX, bool UseXDirection = true)
        {
            PX /= (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
            return PX;
        }
        /// <summary>
        /// Converts px to dip.
        /// </summary>
        /// <param name="PX">Value in px.</param>
        public static double PxToDip(this double PX, bool UseXDirection = true)
        {
            PX /= (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
            return PX;
        }


        /// <summary>
        /// Converts dip to px.
        /// </summary>
        /// <param name="DIP">Value in dip.</param>
        public static float DipToPx(this int DIP, bool UseXDirection = true)
        {
            return DIP * (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
        }
        /// <summary>
        /// Converts dip to px.
        /// </summary>
        /// <param name="DIP">Value in dip.</param>
        public static float DipToPx(this float DIP, bool UseXDirection = true)
        {
            DIP *= (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
            return DIP;
        }
        internal static double DipToPx(this double DIP, bool UseXDirection = true)
        {
            DIP *= UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor;
            return DIP;
        }

        /// <summary>
        /// Converts Rad to Deg.
        /// </summary>
        /// <param name="Rad">Value in radians.</param>
        [System.Diagnostics.DebuggerStepThrough()]
        public static double RadToDeg(this double Rad)
        {
            // Multiplies by 180/π, so 1 rad gives about 57.2958 degrees.
            return Rad * 180 / 3.141592653589793;
        }
        /// <summary>
        /// Converts Rad to Deg.
        /// </summary>
        /// <param name="Rad">Value in radians.</param>
        [System.Diagnostics.DebuggerStepThrough()]
        public static float RadToDeg(this float Rad)
        {
            // 57.29578 is 180/π rounded to float precision.
            return Rad * 57.295780F;
        }

        /// <summary>
        /// Converts Deg to Rad.
        /// </summary>
        /// <param name="Deg">Value in degrees.</param>
        [System.Diagnostics.DebuggerStepThrough()]
        public static double DegToRad(this double Deg)
        {
            return Deg * 3.141592653589793 / 180;
        }
        /// <summary>
        /// Converts Deg to Rad.
        /// </summary>
        /// <param name="Deg">Value in degrees.</param>
        [System.Diagnostics.DebuggerStepThrough()]
        public static float DegToRad(this float Deg)
        {
            // 0.0174532925 is π/180 rounded to float precision, so 180 degrees gives about
            // 3.1415927.
            return Deg * 0.0174532925F;
        }
        /// <summary>
        /// Writes a header line, then one line per element, with CRLF between lines. An empty list
        /// gives only the header.
        /// </summary>
        public static string ItemsToString(this IList list)
        {
            System.Text.StringBuilder str = new System.Text.StringBuilder();
            str.AppendFormat("Total [{0}] items:", list.ToString());
            foreach (ValueType item in list)
            {
                str.AppendFormat("\r\nItem=[{0}]", item.ToString());
            }
            return str.ToString();
        }

    }
}
