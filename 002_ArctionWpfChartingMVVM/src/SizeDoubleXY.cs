/*
 * Holds a nonnegative 2D size in two double fields, mirrored by the Width and Height dependency
 * properties. Setting a property first runs its coerce callback, which clamps negatives to zero,
 * then its change callback, which copies the value into the field and notifies the chart.
 * Constructors and SetValues work the other way: they clamp and write the fields first, then
 * _updateProperties pushes the fields into the properties. There the change callbacks find the
 * fields already equal and return early, so SetValues raises a single notification of its own
 * instead of one per property.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// 2D size.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("2D size.")]
    [Serializable]
    public class SizeDoubleXY : ChartNode
    {
        #region Fields
        internal double m_dWidth = 0;
        internal double m_dHeight = 0;
        #endregion

        #region DependencyProperty registering
        /// <summary>
        /// Example: setting Width to -2.5 is coerced to 0.0 before the change callback sees it, so
        /// m_dWidth never goes negative.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width",
            typeof(double), typeof(SizeDoubleXY),
            new PropertyMetadata(0.0, (obj, e) =>
            {
                SizeDoubleXY self = (SizeDoubleXY)obj;
                double newValue = (double)e.NewValue;
                // Returns early when the field already holds the value. That is the case whenever
                // _updateProperties copied it in, so those writes raise no notification.
                if (self.m_dWidth == newValue)
                    return;
                self.m_dWidth = newValue;
                self.chartOnPropertyChanged(0, null);
            }, (obj, value) =>
            {
                double newValue = (double)value;
                if (newValue < 0.0)
                    newValue = 0.0;
                return newValue;
            }));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height",
            typeof(double), typeof(SizeDoubleXY),
            new PropertyMetadata(0.0, (obj, e) =>
            {
                SizeDoubleXY self = (SizeDoubleXY)obj;
                double newValue = (double)e.NewValue;
                if (self.m_dHeight == newValue)
                    return;
                self.m_dHeight = newValue;
                self.chartOnPropertyChanged(0, null);
            }, (obj, value) =>
            {
                double newValue = (double)value;
                if (newValue < 0.0)
                    newValue = 0.0;
                return newValue;
            }));
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        public SizeDoubleXY(IChartNode owner, double width, double height)
            : base(owner)
        {
            // Clamped here because the fields are written directly, without the coerce callback;
            // new SizeDoubleXY(owner, -3, 4) stores width 0 and height 4.
            if (width < 0)
                width = 0;
            if (height < 0)
                height = 0;

            this.m_dWidth = width;
            this.m_dHeight = height;

            _updateProperties();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        public SizeDoubleXY(double width, double height)
        {
            if (width < 0)
                width = 0;
            if (height < 0)
                height = 0;

            this.m_dWidth = width;
            this.m_dHeight = height;

            _updateProperties();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SizeDoubleXY()
        {
            // No _updateProperties call is needed, because zero fields already match the
            // registered property defaults of 0.0.
            this.m_dWidth = 0;
            this.m_dHeight = 0;
        }
        #endregion

        #region Destructor
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Sets width and height simultaneously.
        /// </summary>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        public void SetValues(double width, double height)
        {
            // Each value is clamped before its field is written; SetValues(-1, 5) stores width 0
            // and height 5.
            if (width < 0)
                width = 0;
            this.m_dWidth = width;
            if (height < 0)
                height = 0;
            this.m_dHeight = height;

            _updateProperties();
            // One notification covers both sizes, since the per-property callbacks returned early
            // after _updateProperties.
            this.chartOnPropertyChanged(this, this, 0, "");
        }

        public override string ToString()
        {
            return "";
        }

        internal void _updateProperties()
        {
            // SetCurrentValue changes the effective value without replacing a local value or
            // binding set on the property.
            SetCurrentValue(WidthProperty, (double)this.m_dWidth);
            SetCurrentValue(HeightProperty, (double)this.m_dHeight);
        }

        #region GC
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning builds the copy from this empty instance and then copies property
            // values onto it.
            return new SizeDoubleXY();
        }
        #endregion

        #region DependencyProperties
        /// <summary>
        /// Gets or sets Width value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Width value. This is a dependency property.")]
        [DefaultValue(0)]
        public double Width
        {
            // Reads the dependency property rather than m_dWidth; the two stay equal because each
            // change callback updates the field.
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }
        /// <summary>
        /// Gets or sets Height value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Height value. This is a dependency property.")]
        [DefaultValue(0)]
        public double Height
        {
            // A negative Height reads back as 0.0 because the coerce callback clamps it.
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }
        #endregion

    }
}
