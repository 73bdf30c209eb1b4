/*
 * Provides the title used for map item labels; every constructor ends in the internal one, so each
 * instance starts with a high-contrast text shadow and the default map item title color.
 */
using System;

using System.Windows;
using System.ComponentModel;


using Arction.RenderingDefinitions.Charting2D;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.ArbitraryRenderComponents;

namespace Arction.Wpf.ChartingMVVM.Maps
{
	/// <summary>
	/// City title.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
	[Description("City title.")]
	public class MapItemTitle : TitleBase
	{	//data		
		/// <summary>
		/// Title text.
		/// </summary>		
		[Description("Title text.")]
		[Browsable(false)]
		public new string Text
		{
			get { return m_strTitleText; }
			set { base.Text = value; }
		}

		public MapItemTitle()
			: this(null)
		{
		}

		public MapItemTitle(IChartNode owner)
			: this(owner, eTitleCreateFlags.Default)
		{
		}

		internal MapItemTitle(IChartNode owner, eTitleCreateFlags tem_createFlags)
			: base(owner, tem_createFlags)
		{			
			SetDefaultStyle();
		}

		void SetDefaultStyle()
		{
			m_shadow.m_style = TextShadowStyle.HighContrast;
			// CalcColorRGBA fills the render color and the UI color together; SetCurrentValue then
			// pushes the color and the shadow style into their dependency properties while keeping
			// any existing binding.
			ChartTools.CalcColorRGBA(ref m_rdColor, DefaultColors.MapItemTitle.ToColorRD(), ref m_colorUI);
			SetCurrentValue(TitleBase.ColorProperty, m_rdColor.ToColor());						
			m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_shadow.m_style);
		}

	}
}
