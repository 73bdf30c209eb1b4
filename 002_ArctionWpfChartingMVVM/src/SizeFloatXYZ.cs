/*
 * Holds a 3D size in three float fields while exposing it through double-typed dependency
 * properties. Each property set is coerced so negatives become zero, and its change callback
 * narrows the double to float, stores it in the field and notifies the chart with the property's
 * name. Constructors and SetValues write the fields first, then widen them back to double in
 * _updateProperties. The change callbacks then find equal values and return early, so SetValues
 * sends one notification for the whole update.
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
	public class SizeFloatXYZ : ChartNode {
		#region Fields
		internal float m_fWidth = 0;
		internal float m_fHeight = 0;
		internal float m_fDepth = 0;
		#endregion

        #region DependencyProperty registering
        /// <summary>
        /// Registered as double even though the field is float, so the default 0.0 and the coerce
        /// callback work in double.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width",
            typeof(double), typeof(SizeFloatXYZ),
            new PropertyMetadata(0.0, (obj, e) =>
            {
                SizeFloatXYZ self = (SizeFloatXYZ)obj;
                double newValue = (double)e.NewValue;
                // The float field is widened to double for this comparison; after
                // _updateProperties the two are equal and no notification is sent.
                if (self.m_fWidth == newValue)
                    return;
                // Narrowing to float rounds the value: 0.1 is stored as about 0.100000001.
                self.m_fWidth = (float)newValue;
                // Passes the property name, "Width", with the notification.
                self.chartOnPropertyChanged(0, "Width");
            }, (obj, value) =>
            {
                // Example: Width = -3 is coerced to 0.0 before the change callback runs.
                double newValue = (double)value;
                if (newValue < 0.0)
                    newValue = 0.0;
                return newValue;
            }));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height",
            typeof(double), typeof(SizeFloatXYZ),
            new PropertyMetadata(0.0, (obj, e) =>
            {
                SizeFloatXYZ self = (SizeFloatXYZ)obj;
                double newValue = (double)e.NewValue;
                if (self.m_fHeight == newValue)
                    return;
                self.m_fHeight = (float)newValue;
                self.chartOnPropertyChanged(0, "Height");
            }, (obj, value) =>
            {
                double newValue = (double)value;
                if (newValue < 0.0)
                    newValue = 0.0;
                return newValue;
            }));
        /// <summary>
        /// Depth follows the same pattern: double-typed, default 0.0, negatives coerced to zero,
        /// stored narrowed to float.
        /// </summary>
        public static readonly DependencyProperty DepthProperty = DependencyProperty.Register("Depth",
            typeof(double), typeof(SizeFloatXYZ),
            new PropertyMetadata(0.0, (obj, e) =>
            {
                SizeFloatXYZ self = (SizeFloatXYZ)obj;
                double newValue = (double)e.NewValue;
                if (self.m_fDepth == newValue)
                    return;
                self.m_fDepth = (float)newValue;
                self.chartOnPropertyChanged(0, "Depth");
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
		public SizeFloatXYZ(IChartNode owner, float width, float height, float depth)
			: base(owner) {
			this.m_fWidth = width;
            this.m_fHeight = height;
            this.m_fDepth = depth;

            // Copies the fields into the properties, widened to double, so the getters report
            // them.
            _updateProperties();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		/// <param name="depth">Depth.</param>
		public SizeFloatXYZ(float width, float height, float depth) {
			// Clamped because direct field writes skip coercion; (1, -2, 3) stores 1, 0 and 3.
			if(width < 0)
				width = 0;
			if(height < 0)
				height = 0;
			if(depth < 0)
				depth = 0;
			this.m_fWidth = width;
            this.m_fHeight = height;
            this.m_fDepth = depth;

            _updateProperties();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
		public SizeFloatXYZ() {
			// Zero fields match the 0.0 defaults, so the properties need no update.
			this.m_fWidth = 0;
			this.m_fHeight = 0;
			this.m_fDepth = 0;
		}
		#endregion

		#region Destructor
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}
		#endregion

		/// <summary>
		/// Sets width, height and depth simultaneously.
		/// </summary>
		/// <param name="width">Width.</param>
		/// <param name="height">Height.</param>
		/// <param name="depth">Depth.</param>
		public void SetValues(float width, float height, float depth) {
			// Negatives are clamped first so the fields and the coerced properties agree.
			if(width < 0)
				width = 0;
			if(height < 0)
				height = 0;
			if(depth < 0)
				depth = 0;
			this.m_fWidth = width;
			this.m_fHeight = height;
			this.m_fDepth = depth;

            _updateProperties();
            // One notification covers all three values, since the per-property callbacks returned
            // early.
            this.chartOnPropertyChanged(this, this, 0, "");
		}

		public override string ToString() {
			return "";
		}

        internal void _updateProperties() {
            // The double casts are required because the properties are registered as double;
            // SetCurrentValue keeps any binding on them.
            SetCurrentValue(WidthProperty, (double)this.m_fWidth);
            SetCurrentValue(HeightProperty, (double)this.m_fHeight);
            SetCurrentValue(DepthProperty, (double)this.m_fDepth);
        }

		#region GC
		protected override Freezable CreateInstanceCore() {
			// Freezable cloning starts from this empty instance before copying property values
			// onto it.
			return new SizeFloatXYZ();
		}
		#endregion

        #region DependencyProperties
        /// <summary>
        /// Gets or sets Width value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Width value. This is a dependency property.")]
        [DefaultValue(0d)]
        public double Width {
            // Returns the double property value, which can hold more precision than the float
            // m_fWidth.
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }
        /// <summary>
        /// Gets or sets Height value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Height value. This is a dependency property.")]
        [DefaultValue(0d)]
        public double Height {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }
        /// <summary>
        /// Gets or sets depth value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets depth value. This is a dependency property.")]
        [DefaultValue(0d)]
        public double Depth {
            // A negative Depth reads back as 0.0 because the coerce callback clamps it.
            get { return (double)GetValue(DepthProperty); }
            set { SetValue(DepthProperty, value); }
        }
        #endregion
    }
}
