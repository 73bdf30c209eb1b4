/*
 * LegendBoxPie3D sets up a visible, right-centered legend with a vertical column span layout. It
 * turns a pointer moving onto or off a slice title into one of two events that carry the PieSlice.
 * MaterialPie3D keeps ambient, emissive and specular colors and a specular power in serializable
 * fields, and mirrors each one into a non-serialized rendering-engine material. Every public
 * setter writes both copies and then raises a property-changed notification. The engine material
 * is not serialized, so OnDeserialized rebuilds it from the restored fields.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Shapes;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views.View3D;

using SharpDX;

namespace Arction.WinForms.Charting.Views.ViewPie3D
{
    /// <summary>LegendBox shows the slice names.</summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("LegendBox shows the slice names.")]
    public class LegendBoxPie3D : LegendBox3DBase
    {
        #region --- base ---

        /// <summary>Constructor.</summary>
        public LegendBoxPie3D()
        {
            // Both constructors share Constructor, so the legend defaults are the same with or
            // without an owner.
            Constructor();
        }

        /// <summary>Constructor.</summary>
        public LegendBoxPie3D(IChartNode owner)
            : base(owner)
        {
            Constructor();
        }

        private void Constructor()
        {
            // Defaults are written to the backing fields directly, so no property setter logic
            // runs during construction.
            m_bVisible = true;
            m_layout = LegendBoxLayout.VerticalColumnSpan;
            m_position = LegendBoxPosition.RightCenter;
        }

        #endregion

        #region --- public ---

        /// <summary>The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.</summary>
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
        public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);

        /// <summary>The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.</summary>
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
        public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);

        /// <summary>Occurs when the mouse pointer moves in over the series title.</summary>
        [Category("Chart")]
        [Description("Occurs when the mouse pointer moves in over the series title.")]
        [field: NonSerialized]
        public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn;

        /// <summary>Occurs when the mouse pointer moves out over the series title.</summary>
        [Category("Chart")]
        [Description("Occurs when the mouse pointer moves out over the series title.")]
        [field: NonSerialized]
        public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff;

        #endregion

        #region --- internal ---

        /// <summary>
        /// on selects the event: true raises SeriesTitleMouseMoveOverOn and false raises
        /// SeriesTitleMouseMoveOverOff. In both cases the slice is passed as eventArgs.Series.
        /// </summary>
        internal void CallOverEvents(bool on, PieSlice series)
        {
            if (on)
            {
                // The event is null when nothing is subscribed, so no args object is created and
                // no call is made.
                if (SeriesTitleMouseMoveOverOn != null)
                {
                    SeriesTitleDeviceMovedEventArgs eventArgs = new SeriesTitleDeviceMovedEventArgs();
                    eventArgs.Series = series;
                    SeriesTitleMouseMoveOverOn(this, eventArgs);
                }
            }
            else
            {
                // This is the leave case. It has the same null guard, so with no subscriber the
                // call does nothing.
                if (SeriesTitleMouseMoveOverOff != null)
                {
                    SeriesTitleDeviceMovedEventArgs eventArgs = new SeriesTitleDeviceMovedEventArgs();
                    eventArgs.Series = series;
                    SeriesTitleMouseMoveOverOff(this, eventArgs);
                }
            }
        }

        #endregion

        /// <summary>Get all properties of object.</summary>
        public override string ToString()
        {
            return "";
        }
    }

    /// <summary>Event args for series title device moved event.</summary> 
    public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
    {
        /// <summary>Pie slice.</summary>
        public PieSlice Series;
    }

    /// <summary>Material for 3D pie objects.</summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Material for 3D pie objects.")]
    public class MaterialPie3D : ChartNode
    {
        #region --- Material ---

        /// <summary>
        /// The engine material is not persisted. OnDeserialized copies the restored managed fields
        /// back into it.
        /// </summary>
        [NonSerialized]
        internal RenderingEngineBase.Material m_material;
        
        /// <summary>
        /// Set base parameters.
        /// </summary>
        private void Constructor()
        {
            // Diffuse is fixed to white and has no public property. Each other value is stored in
            // its managed field first and then copied into the engine material, so the two stay
            // equal.
            this.m_material.m_diffuseColor = ColorRD.White;
            m_ambientColor = ColorRD.Black;
            this.m_material.m_ambientColor = m_ambientColor;
            m_emissiveColor = ColorRD.Black;
            this.m_material.m_emissiveColor = m_emissiveColor;
            m_specularColor = ColorRD.LightGray;
            this.m_material.m_specularColor = m_specularColor;
            // Power is kept as a double for the property and narrowed to float for the engine.
            m_power = 5.0;
            m_material.m_fSpecularPower = (float)m_power;
        }
        #endregion

        /// <summary>Ambient color.</summary>
        [Description("Ambient color.")]
        [DefaultValue(typeof(System.Drawing.Color), "LightGray")]
        public System.Drawing.Color AmbientColor
        {
            // The getter converts the engine ColorRD to a System.Drawing.Color on every read.
            get { return m_ambientColor.ColorRD2Color(); }
            set
            {
                // The field and the engine material are updated before the notification, so
                // listeners see the new value.
                this._AmbientColor(value.Color2ColorRD());
                base.OnPropertyChanged(this, this, 0u, "");
            }
        }
        private Arction.RenderingDefinitions.ColorRD m_ambientColor;
        /// <summary>
        /// This is the only write path for the ambient field after construction, and it keeps the
        /// engine copy in step.
        /// </summary>
        private void _AmbientColor(Arction.RenderingDefinitions.ColorRD value)
        {
            m_ambientColor = value;
            m_material.m_ambientColor = m_ambientColor;
        }

        /// <summary>Emissive color.</summary>
        [Description("Emissive color.")]
        [DefaultValue(typeof(System.Drawing.Color), "Black")]
        public System.Drawing.Color EmissiveColor
        {
            get { return m_emissiveColor.ColorRD2Color(); }
            set
            {
                // Same order as AmbientColor: store both copies, then notify.
                this._EmissiveColor(value.Color2ColorRD());
                base.OnPropertyChanged(this, this, 0u, "");
            }
        }
        private Arction.RenderingDefinitions.ColorRD m_emissiveColor;
        /// <summary>
        /// Keeps the emissive field and the engine copy equal.
        /// </summary>
        private void _EmissiveColor(Arction.RenderingDefinitions.ColorRD value)
        {
            m_emissiveColor = value;
            m_material.m_emissiveColor = m_emissiveColor;
        }

        /// <summary>Specular color.</summary>
        [Description("Specular color.")]
        [DefaultValue(typeof(System.Drawing.Color), "Gray")]
        public System.Drawing.Color SpecularColor
        {
            get { return m_specularColor.ColorRD2Color(); }
            set
            {
                // Same order as the other color setters.
                this._SpecularColor(value.Color2ColorRD());
                base.OnPropertyChanged(this, this, 0u, "");
            }
        }
        private Arction.RenderingDefinitions.ColorRD m_specularColor;
        /// <summary>
        /// Keeps the specular field and the engine copy equal.
        /// </summary>
        private void _SpecularColor(Arction.RenderingDefinitions.ColorRD value)
        {
            m_specularColor = value;
            m_material.m_specularColor = m_specularColor;
        }

        /// <summary>Specular power.</summary>
        [Description("Specular power.")]
        [DefaultValue(typeof(Double), "50")]
        public double SpecularPower
        {
            get { return m_power; }
            set
            {
                // No range check is made. The value is stored as given and cast to float for the
                // engine, which can lose precision on very large or very precise values.
                m_power = value;
                m_material.m_fSpecularPower = (float)m_power;
                base.OnPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// The initializer gives 5.0, and Constructor assigns the same value again and copies it to
        /// the engine.
        /// </summary>
        double m_power = 5.0;

        /// <param name="owner">Parent node.</param>
        public MaterialPie3D(IChartNode owner)
            : base(owner)
        {
            Constructor();
        }

        /// <summary>Constructor.</summary>
        public MaterialPie3D()
        {
            Constructor();
        }

        #region --- internal ---

        /// <summary>Release resources.</summary>
        protected override void Dispose(bool disposing)
        {
            // Adds no cleanup of its own and defers entirely to the base class.
            base.Dispose(disposing);
        }

        /// <summary>
        /// After deserialization the material is rebuilt from the restored colors and power.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Runs after the serialized fields are restored. Because m_material was skipped, every
            // value is copied back into it, and diffuse is reset to white as in Constructor.
            m_material.m_diffuseColor = ColorRD.White;
            m_material.m_ambientColor = m_ambientColor;
            m_material.m_emissiveColor = m_emissiveColor;
            m_material.m_specularColor = m_specularColor;
            m_material.m_fSpecularPower = (float)m_power;
        }

        #endregion

        /// <summary>Get all properties of object.</summary>
        public override string ToString()
        {
            return "";
        }
    }
}
