using System;
using System.ComponentModel;
using System.Windows;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Views.ViewRound;

namespace Arction.Wpf.ChartingMVVM.Views.ViewPolar
{
    /// <summary>
    /// Zoom pan options for Polar view.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Zoom, pan options for Polar view.")]
    public class ZoomPanOptionsPolar : ZoomPanOptionsRound
    {
        /// <summary>
        /// Mirror of AxisWheelActionProperty, written only by its change callback, so internal code
        /// reads the value without a GetValue call. Its initializer must match the registered
        /// default, because the callback never runs while the property holds its default.
        /// </summary>
        internal AxisWheelAction m_axisMouseWheelAction = AxisWheelAction.Pan;
        /// <summary>
        /// Registered as the change callback in AxisWheelActionProperty metadata; the cast to
        /// ZoomPanOptionsPolar holds because only this type registers the property.
        /// </summary>
        internal static void OnAxisMouseWheelActionPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptionsPolar)obj).m_axisMouseWheelAction = (AxisWheelAction)e.NewValue;
        }

        /// <summary>
        /// Mirror of WheelRotateActionProperty, kept in step the same way; Rotate must stay equal
        /// to the metadata default or the field and the property disagree until the first change.
        /// </summary>
        internal PolarAxisRotateAction m_axisRotateAction = PolarAxisRotateAction.Rotate;
        internal static void OnWheelRotateActionPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptionsPolar)obj).m_axisRotateAction = (PolarAxisRotateAction)e.NewValue;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ZoomPanOptionsPolar()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">The view polar object.</param>
        [Description("Constructor.")]
        public ZoomPanOptionsPolar(ViewRoundBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets or sets pan user interactive device wheel action on axis. This is a dependency property.
        /// </summary>
        [DefaultValue(AxisWheelAction.Pan)]
        [Description("Gets or sets pan user interactive device wheel action on axis. This is a dependency property.")]
        public AxisWheelAction AxisWheelAction
        {
            // Reads the dependency property, not m_axisMouseWheelAction, so bindings, styles and
            // animated values are returned.
            get { return (AxisWheelAction)GetValue(AxisWheelActionProperty); }
            set { SetValue(AxisWheelActionProperty, value); }
        }
        /// <summary>
        /// The backing store for AxisWheelAction dependency property.
        /// </summary>
        public static readonly DependencyProperty AxisWheelActionProperty = DependencyProperty.Register(
            "AxisWheelAction",
            typeof(AxisWheelAction),
            typeof(ZoomPanOptionsPolar),
            new PropertyMetadata(AxisWheelAction.Pan, OnAxisMouseWheelActionPropertyChanged));

        /// <summary>
        /// Gets or sets pan user interactive device wheel action on circumference. This is a dependency property.
        /// </summary>
        [DefaultValue(PolarAxisRotateAction.Rotate)]
        [Description("Gets or sets pan user interactive device wheel action on circumference. This is a dependency property.")]
        public PolarAxisRotateAction WheelRotateAction
        {
            // Reads the dependency property; m_axisRotateAction follows it only through
            // OnWheelRotateActionPropertyChanged.
            get { return (PolarAxisRotateAction)GetValue(WheelRotateActionProperty); }
            set { SetValue(WheelRotateActionProperty, value); }
        }
        /// <summary>
        /// The backing store for WheelRotateAction dependency property.
        /// </summary>
        public static readonly DependencyProperty WheelRotateActionProperty = DependencyProperty.Register(
            "WheelRotateAction",
            typeof(PolarAxisRotateAction),
            typeof(ZoomPanOptionsPolar),
            new PropertyMetadata(PolarAxisRotateAction.Rotate, OnWheelRotateActionPropertyChanged));
    }
}
