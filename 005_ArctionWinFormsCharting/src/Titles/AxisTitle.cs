/*
 * Axis title that adds, on top of a bordered, filled title, a value to align to and a pixel
 * distance from the axis line. Every constructor runs constructCommon to apply the default axis
 * title color, and deserialization rebuilds the state that is not serialized.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Views.ViewXY;
using System.Runtime.Serialization;
using Arction.RenderingDefinitions;

namespace Arction.WinForms.Charting.Titles
{
	/// <summary>
	/// Axis title. Shows title text for axis.
	/// </summary>
	/// <noexclude/>
	[Serializable]
	[TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[Description("Axis title. Shows title text for axis.")]
	public class AxisTitle : BorderedFilledTitle
	{
		#region fields
		internal double m_dAlignToValue;
		internal int m_iDistanceFromAxis = 10;
		/// <summary>
		/// Not serialized, so OnDeserialized restores it to 10; field initializers do not run when
		/// the formatter deserializes an object.
		/// </summary>
		[NonSerialized]
		internal int m_iDistanceFromAxisDefault = 10;
		#endregion

		#region constructors

		/// <summary /> 
		public AxisTitle()
		{
			this.constructCommon();
		}
		/// <summary /> 
		public AxisTitle(IChartNode owner)
			: base(owner)
		{
			this.constructCommon();
		}
		internal AxisTitle(IChartNode owner, eexea configContainer)
			: base(owner, configContainer)
		{
			this.constructCommon();
		}

		void constructCommon()
		{
			// Passes both color fields by reference, together with the default axis title color,
			// to ChartTools.wxpnd.
			ChartTools.wxpnd(ref this.m_colorUI, DefaultColors.AxisTitle, ref this.m_colorRD);
		}
		#endregion

		#region methods

		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			this.m_iDistanceFromAxisDefault = 10;
			// The rendering color is rebuilt from the serialized UI color.
			this.m_colorRD = this.m_colorUI.ToColorRD();
		}

		/// <summary>
		/// Gets text presentation of the object.
		/// </summary>
		public override string ToString()
		{
			return "";
		}
		#endregion

		#region public properties
		/// <summary>
		/// Alignment value.
		/// </summary>
		[Description("Alignment value."), DefaultValue(0)]
		public double AlignToValue
		{
			get { return m_dAlignToValue; }
			// Raises the change notification on every set, even when the value is unchanged.
			set { m_dAlignToValue = value; this.OnProperyValueChanged(this, this, 0, ""); }
		}

		/// <summary>
		/// Title distance from axis line. Value is ignored, if AxisTitleAutoPlacement is enabled.
		/// </summary>
		[Description("Title distance from axis line. Value is ignored, if AxisTitleAutoPlacement is enabled."), DefaultValue(10)]
		public int DistanceToAxis
		{
			get { return m_iDistanceFromAxis; }
			// As with AlignToValue, every set raises the change notification; there is no range
			// check, so negative distances are stored as given.
			set { m_iDistanceFromAxis = value; this.OnProperyValueChanged(this, this, 0, ""); }
		}
		#endregion
	}
}
