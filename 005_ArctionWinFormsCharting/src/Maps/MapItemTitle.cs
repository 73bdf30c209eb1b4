using System;
using System.ComponentModel;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Titles;

namespace Arction.WinForms.Charting.Maps
{
	/// <summary>
	/// City title class.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[DescriptionAttribute("City title.")]
	public class MapItemTitle : TitleBase
	{
		#region Public properties

		/// <summary>
		/// Text.
		/// </summary>
		[DescriptionAttribute("Title text.")]
		[Browsable(false)]
		public string Text
		{ 
			get
			{
				return this.m_strTitleText;
			}
			set
			{
				// Writes through the base setter but reads the base field directly, so the getter
				// returns the stored text unchanged.
				base.Text = value;
			}
		}
		#endregion

		#region Constructor / destructor

		/// <summary>
		/// Instantiation constructor.
		/// </summary>
		public MapItemTitle()
			:this((IChartNode)	null)
		{
		}

		/// <summary>
		/// Instantiation constructor.
		/// </summary>
		public MapItemTitle(IChartNode owner)
			:this(	owner, 
					Internal.InternalPropCode.MapItemTitle)
		{
		}

		/// <summary>
		/// Non-public instantiation constructor used by the LightningChart SDK.
		/// </summary>
		internal MapItemTitle(IChartNode owner, Internal.InternalPropCode code)
			: base(	owner, 
					code)
		{
			// Runs after the base constructor so the shadow and colour fields it changes already
			// exist.
			Construct();
		}

		void Construct()
		{
			// Apply standard shadow properties.
			this.m_shadow.m_style = TextShadowStyle.HighContrast;

			// Sets both the rendering colour and the UI colour from one default so the two stay in
			// step.
			ChartTools.CalcColorForAllRenderingAPIs(ref m_colorRD, ExtensionsClass.ToColorRD(DefaultColors.MapItemTitle), ref m_colorUI);
		}

		#endregion
	}
}
