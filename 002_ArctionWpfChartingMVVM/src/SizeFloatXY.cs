/*
 * Holds a 2D size in two float fields, each mirrored by a float-typed dependency property. Each
 * property's coerce callback clamps negatives to zero, and its change callback copies the value
 * into the field and notifies the chart. Constructors and SetValues write the fields first and
 * then call _updateProperties, which pushes them into the properties. The change callbacks then
 * find equal fields and return early, so SetValues raises one notification of its own.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Arction.Wpf.ChartingMVVM.TypeConverters;

using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// 2D size.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("2D size.")]
    [Serializable]
    public class SizeFloatXY : ChartNode
    {
        #region Fields
        internal float m_fWidth = 0;
        internal float m_fHeight = 0;
        #endregion

        #region DependencyProperty registering
        /// <summary>
        /// The default is 0.0f because a dependency property's default value must be of its
        /// registered type, here float.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width",
            typeof(float), typeof(SizeFloatXY),
            new PropertyMetadata(0.0f, (obj, e) =>
            {
                SizeFloatXY self = (SizeFloatXY)obj;
                float newValue = (float)e.NewValue;
                // An equal field means the value came from _updateProperties, so no second
                // notification is sent.
                if (self.m_fWidth == newValue)
                    return;
                self.m_fWidth = newValue;
                self.chartOnPropertyChanged(0, null);
            }, (obj, value) =>
            {
                // Example: -0.5f is coerced to 0.0f; positive values pass through unchanged.
                float newValue = (float)value;
                if (newValue < 0.0f)
                    newValue = 0.0f;
                return newValue;
            }));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height",
            typeof(float), typeof(SizeFloatXY),
            new PropertyMetadata(0.0f, (obj, e) =>
            {
                SizeFloatXY self = (SizeFloatXY)obj;
                float newValue = (float)e.NewValue;
                if (self.m_fHeight == newValue)
                    return;
                self.m_fHeight = newValue;
                self.chartOnPropertyChanged(0, null);
            }, (obj, value) =>
            {
                float newValue = (float)value;
                if (newValue < 0.0f)
                    newValue = 0.0f;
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
        public SizeFloatXY(IChartNode owner, float width, float height)
            : base(owner)
        {
            this.m_fWidth = width;
            this.m_fHeight = height;

            // Copies the fields into the dependency properties so the getters report them.
            _updateProperties();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        public SizeFloatXY(float width, float height)
        {
            // Clamped before the fields are written because direct field writes bypass coercion;
            // (-2, 3) stores 0 and 3.
            if (width < 0)
                width = 0;
            if (height < 0)
                height = 0;
            this.m_fWidth = width;
            this.m_fHeight = height;

            _updateProperties();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SizeFloatXY()
        {
            // Zero fields match the 0.0f property defaults, so no property update is needed.
            this.m_fWidth = 0;
            this.m_fHeight = 0;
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
        public void SetValues(float width, float height)
        {
            // Both values are clamped first so the fields stay nonnegative; SetValues(4, -1)
            // stores 4 and 0.
            if (width < 0)
                width = 0;
            if (height < 0)
                height = 0;

            this.m_fWidth = width;
            this.m_fHeight = height;

            _updateProperties();
            // One notification covers the pair, since the per-property callbacks returned early.
            this.chartOnPropertyChanged(this, this, 0, "");
        }

        public override string ToString()
        {
            return "";
        }

        internal void _updateProperties()
        {
            // The cast keeps the boxed value a float, the registered type; SetCurrentValue leaves
            // bindings in place.
            SetCurrentValue(WidthProperty, (float)this.m_fWidth);
            SetCurrentValue(HeightProperty, (float)this.m_fHeight);
        }

        #region GC
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning starts from this empty instance before copying property values
            // onto it.
            return new SizeFloatXY();
        }
        #endregion

        #region DependencyProperties
        /// <summary>
        /// Gets or sets Width value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Width value. This is a dependency property.")]
        [DefaultValue(0)]
        public float Width
        {
            // Reads the dependency property, which the change callback keeps equal to m_fWidth.
            get { return (float)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }
        /// <summary>
        /// Gets or sets Height value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Height value. This is a dependency property.")]
        [DefaultValue(0)]
        public float Height
        {
            get { return (float)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }
        #endregion

    }
}
