/*
 * Each event-argument class carries one Smith-axis value to an event handler and takes back its
 * text. Each keeps a read-only number and the owning AxisSmithBase, both given to the constructor,
 * plus a settable string that starts empty. Both derive from EventArgs rather than ChartEventArgs.
 */
namespace Arction.WinForms.Charting.Axes
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Imaginary value event arguments class.
    /// </summary>
    [Description("Imaginary value event arguments class.")]
    public class SupplyCustomImgStringEventArgs : EventArgs
    {
        private double imgValue;

        private AxisSmithBase axis;

        [Description("Imaginary value.")]
        public double ImgValue
        {
            get
            {
                return imgValue;
            }
        }

        /// <summary>
        /// Starts empty; a handler assigns here the text to show for ImgValue.
        /// </summary>
        string imgValueAsString = "";
        [Description("Imaginary value as string.")]
        public string ImgValueAsString
        {
            get
            {
                return imgValueAsString;
            }
            set
            {
                imgValueAsString = value;
            }
        }

        public SupplyCustomImgStringEventArgs(double angle, AxisSmithBase axis) : base()
        {
            // The angle argument is what ImgValue later returns.
            this.imgValue = angle;
            this.axis = axis;
        }
    }

    /// <summary>
    /// Axis value event arguments class.
    /// </summary>
    [Description("Axis value event arguments class.")]
    public class SupplyCustomRealStringEventArgs : EventArgs
    {
        private double realValue;

        private AxisSmithBase axis;

        [Description("Real value.")]
        public double RealValue
        {
            get
            {
                return realValue;
            }
        }

        /// <summary>
        /// Starts empty; a handler assigns here the text to show for RealValue.
        /// </summary>
        string realValueAsString = "";
        [Description("Real value as string.")]
        public string RealValueAsString
        {
            get
            {
                return realValueAsString;
            }
            set
            {
                realValueAsString = value;
            }
        }

        /// <summary>
        /// Same pattern as the imaginary-value class: the value becomes RealValue and the axis is
        /// kept privately.
        /// </summary>
        public SupplyCustomRealStringEventArgs(double value, AxisSmithBase axis) : base()
        {
            this.realValue = value;
            this.axis = axis;
        }
    }
}
