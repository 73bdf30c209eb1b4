/*
 * Adds a single color to a map layer, kept both as a WPF Color for users and as a ColorRD for
 * rendering. CalcColorRGBA is the one place that sets both; it is called from the constructor,
 * from the Color change callback and after deserialization, because the render color is not
 * serialized and must be rebuilt from the UI color.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Runtime.Serialization;
using Arction.RenderingDefinitions;
using Arction.RenderingDefinitions.Charting2D;
using Arction.RenderingDefinitions.Charting;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.ArbitraryRenderComponents;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Charting.Base;

namespace Arction.Wpf.ChartingMVVM.Maps
{
	/// <summary>
	/// PointLayer.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
	[Description("PointLayer.")]
	public class PointLayer : MapLayer
	{	//data
        #region Dependency properties

        #region Color

        /// <summary>
        /// Identifies the <see cref="Color"/> dependency property.  
        /// This field is read-only.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register(
            nameof(Color),
            typeof(Color),
            typeof(PointLayer),
            new PropertyMetadata(
                Colors.Black,
                OnColorChanged
                )
            );

        /// <summary>
        /// Gets or sets main color.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets main color. This is a dependency property.")]
        public System.Windows.Media.Color Color
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(ColorProperty);
            }
            set
            {
                SetValue(ColorProperty, value);
            }
        }

        internal static void OnColorChanged(DependencyObject dp, DependencyPropertyChangedEventArgs args)
        {
            PointLayer inst = ((PointLayer)dp);
            System.Windows.Media.Color nV = (System.Windows.Media.Color)args.NewValue;
            // Compares with the stored UI color, so setting the color the layer already holds,
            // such as Black right after construction, neither recalculates nor raises a rendering
            // change.
            if (inst.m_colorUI == nV) return;
            inst.CalcColorRGBA(nV);
            inst.OnPropertyAffectingRendering(ePropertyAffectingRendering.None);
        }

        #endregion
        #endregion
        internal System.Windows.Media.Color m_colorUI;
        [NonSerialized] internal ColorRD m_rdColor;
		public PointLayer()
			: this(null)
		{
		}

		public PointLayer(Map owner) 
			: base(owner)
		{
			// Matches the Black dependency property default, so the field and the property agree
			// before any value is set.
			CalcColorRGBA(Colors.Black);
		}


        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {   //recalc
            this.CalcColorRGBA(this.m_colorUI);
        }

		public override string ToString()
		{
			return String.Empty;
		}

        void CalcColorRGBA(System.Windows.Media.Color cUI)
        {
            // The UI color is stored first because it is the serialized value that the render
            // color is later rebuilt from.
            this.m_colorUI = cUI;
            this.m_rdColor = cUI.ToColorRD();
        }

        /// <summary>
        /// Gets a new object
        /// </summary>
        protected override Freezable CreateInstanceCore()
		{
			// Overridden so Freezable clones are PointLayers rather than plain MapLayers.
			return new PointLayer();
		}		
	}
}
