/*
 * Holds a nonnegative 3D size in three double fields, each mirrored by a dependency property. A
 * property set is coerced, with negatives clamped to zero, and its change callback stores the
 * value in the field and notifies the chart. Constructors and SetValues clamp and write the fields
 * first, then _updateProperties copies all three into the properties. The change callbacks then
 * see matching fields and return without a notification, so SetValues sends one notification for
 * the whole update.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// 3D size.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("3D size.")]
    [Serializable]
    public class SizeDoubleXYZ : ChartNode
    {
        #region Fields
        internal double m_dWidth = 0;
        internal double m_dHeight = 0;
        internal double m_dDepth = 0;
        #endregion

        #region DependencyProperty registering
        /// <summary>
        /// The coerce callback runs before the change callback: Width = -1 becomes 0.0, so the
        /// callback and m_dWidth only ever see nonnegative values.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width",
            typeof(double), typeof(SizeDoubleXYZ),
            new PropertyMetadata(0.0, (obj, e) =>
            {
                SizeDoubleXYZ self = (SizeDoubleXYZ)obj;
                double newValue = (double)e.NewValue;
                // Returns early when the field already equals the value, as after
                // _updateProperties, which avoids a second notification for the same change.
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
            typeof(double), typeof(SizeDoubleXYZ),
            new PropertyMetadata(0.0, (obj, e) =>
            {
                SizeDoubleXYZ self = (SizeDoubleXYZ)obj;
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
        /// <summary>
        /// Registered like Width and Height: default 0.0, negatives coerced to zero, field copy and
        /// notification on change.
        /// </summary>
        public static readonly DependencyProperty DepthProperty = DependencyProperty.Register("Depth",
            typeof(double), typeof(SizeDoubleXYZ),
            new PropertyMetadata(0.0, (obj, e) =>
            {
                SizeDoubleXYZ self = (SizeDoubleXYZ)obj;
                double newValue = (double)e.NewValue;
                if (self.m_dDepth == newValue)
                    return;
                self.m_dDepth = newValue;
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
        /// <param name="depth">Depth.</param>
        public SizeDoubleXYZ(IChartNode owner, double width, double height, double depth)
            : base(owner)
        {
            // Fields are set directly and bypass coercion, so negatives are clamped here; (owner,
            // 2, -1, 3) stores 2, 0 and 3.
            if (width < 0)
                width = 0;
            if (height < 0)
                height = 0;
            if (depth < 0)
                depth = 0;

            this.m_dWidth = width;
            this.m_dHeight = height;
            this.m_dDepth = depth;

            // Pushes the clamped fields into the dependency properties so the public getters
            // return them.
            _updateProperties();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="depth">Depth.</param>
        public SizeDoubleXYZ(double width, double height, double depth)
            : this(null, width, height, depth)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SizeDoubleXYZ()
        {
            // Zero fields match the 0.0 defaults, so the properties need no update here.
            this.m_dWidth = 0;
            this.m_dHeight = 0;
            this.m_dDepth = 0;
        }
        #endregion

        #region Destructor
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Sets width, height and depth simultaneously.
        /// </summary>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="depth">Depth.</param>
        public void SetValues(double width, double height, double depth)
        {
            // Each value is clamped before its field is written; SetValues(-1, 5, 2) stores 0, 5
            // and 2.
            if (width < 0)
                width = 0;
            this.m_dWidth = width;
            if (height < 0)
                height = 0;
            this.m_dHeight = height;
            if (depth < 0)
                depth = 0;
            this.m_dDepth = depth;

            _updateProperties();
            // The single notification for all three values, since the per-property callbacks
            // returned early.
            this.chartOnPropertyChanged(this, this, 0, "");
        }

        public override string ToString()
        {
            return "";
        }

        internal void _updateProperties()
        {
            // SetCurrentValue keeps any binding or local value on the property while changing its
            // effective value.
            SetCurrentValue(WidthProperty, (double)this.m_dWidth);
            SetCurrentValue(HeightProperty, (double)this.m_dHeight);
            SetCurrentValue(DepthProperty, (double)this.m_dDepth);
        }

        #region GC
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning starts from this empty instance and then copies property values
            // onto it.
            return new SizeDoubleXYZ();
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
            // Reads the dependency property; the change callback keeps m_dWidth equal to it.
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
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }
        /// <summary>
        /// Gets or sets Depth value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Depth value. This is a dependency property.")]
        [DefaultValue(0)]
        public double Depth
        {
            // A negative Depth reads back as 0.0 because the coerce callback clamps it.
            get { return (double)GetValue(DepthProperty); }
            set { SetValue(DepthProperty, value); }
        }
        #endregion

    }
}
