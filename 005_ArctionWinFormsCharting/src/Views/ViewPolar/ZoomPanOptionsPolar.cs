/*
 * Holds the polar view's zoom and pan settings on top of the round-view options, adding two wheel
 * behaviours: one for the amplitude axis and one for the circumference. Each property reads and
 * writes its own internal field directly, so other code in the assembly can also reach the stored
 * value.
 */
using System;
using System.ComponentModel;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views.ViewRound;

namespace Arction.WinForms.Charting.Views.ViewPolar
{
    /// <summary>
    /// Zoom pan options class for Polar view.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Zoom, pan options for Polar view.")]
    public class ZoomPanOptionsPolar : ZoomPanOptionsRound
    {
        /// <summary>
        /// This start value must equal the DefaultValue on AxisWheelAction, because designers treat
        /// a value matching that attribute as the default and skip saving it.
        /// </summary>
        internal AxisWheelAction m_axisMouseWheelAction = AxisWheelAction.Pan;
        /// <summary>
        /// Likewise kept equal to the DefaultValue on WheelRotateAction.
        /// </summary>
        internal PolarAxisRotateAction m_axisRotateAction = PolarAxisRotateAction.Rotate;

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public ZoomPanOptionsPolar()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public ZoomPanOptionsPolar(ViewRoundBase owner)
            : base(owner)
        {
        }

        #endregion

        /// <summary>
        /// Action of device wheel on amplitude axis.
        /// </summary>
        [Description("Device wheel action on amplitude axis.")]
        [DefaultValue(AxisWheelAction.Pan)]
        public AxisWheelAction AxisWheelAction
        {
            get
            {
                return m_axisMouseWheelAction;
            }
            // Stores any value as given, with no range check and no change notification.
            set
            {
                m_axisMouseWheelAction = value;
            }
        }

        /// <summary>
        /// Action of device wheel on circumference.
        /// </summary>
        [Description("Device wheel action on circumference.")]
        [DefaultValue(PolarAxisRotateAction.Rotate)]
        public PolarAxisRotateAction WheelRotateAction
        {
            get
            {
                return m_axisRotateAction;
            }
            // Assigned as is, without validation or redraw.
            set
            {
                m_axisRotateAction = value;
            }
        }
    }
}
