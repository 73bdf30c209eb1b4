/*
 * Holds one step of a value-range palette: a color, the maximum value the step covers and whether
 * its legend label is shown. The color is kept twice. The WinForms Color serves the API and
 * serialization; the rendering color is not serialized and is rebuilt from the WinForms one after
 * deserialization. Property setters raise OnPropertyChanged, and the constructors that take a
 * color and value also call Invalidate on the owning palette.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Runtime.Serialization;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views.ViewXY;

namespace Arction.WinForms.Charting
{
	/// <summary> Palette step.
	/// 
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Palette step.")]
	public class PaletteStep : ChartNode
	{
		#region -- Members --
		/// <summary>
		/// Separates steps made by the internal palette constructor from those made through the
		/// public constructors, which set the second flag instead.
		/// </summary>
		internal bool m_bIsCreatedByPaletteContructor = false;
		internal bool m_bIsCreatedByUserCode = false;
		[NonSerialized]
		internal ValueRangePalette m_owner;
		internal Color  m_colorUI;
		internal bool m_bShowLegendLabel = true;
		[NonSerialized]
		internal Arction.RenderingDefinitions.ColorRD m_color = Arction.RenderingDefinitions.ColorRD.LightGray;
		internal double m_dMaxValue;

		#endregion


		#region public PaletteStep()
		public PaletteStep()
			: this(null)
		{
		}
		public PaletteStep(ValueRangePalette owner)
			: base(owner)
		{
			m_owner = owner;
			m_bIsCreatedByUserCode = true;
			// Derived from the LightGray rendering default, so it matches the declared default of
			// the Color property.
			m_colorUI = m_color.ToWinFormsColor();
		}
		public PaletteStep(ValueRangePalette owner, Color color, double value)
			: base(owner)
		{
			m_bIsCreatedByUserCode = true;
			m_owner = owner;
			SetColor(color);
			m_dMaxValue = value;
			m_owner.Invalidate();
		}
		#endregion

		#region internal PaletteStep()
		internal PaletteStep(ValueRangePalette owner, Color color, double value, bool ByPaletteContructor)
			: base(owner)
		{
			m_bIsCreatedByPaletteContructor = ByPaletteContructor;
			SetColor(color);
			m_dMaxValue = value;
			m_owner = owner;
			m_owner.Invalidate();
		}
		#endregion


		internal void SetColor(Color color)
		{
			m_colorUI = color;
			// Keeps the two color copies in step, so color writes should go through here.
			m_color = ExtensionsClass.ToArctionColor(m_colorUI);
		}

		protected override void Dispose(bool disposing)
		{
			m_owner = null;
			base.Dispose(disposing);
		}

		internal override bool VerifyParent(IChartNodeInt parent)
		{
			bool ret = base.VerifyParent(parent);
			// Takes the owner again from the parent accepted by the base check; a parent that is
			// not a ValueRangePalette leaves the owner null.
			m_owner = m_parent as ValueRangePalette;
			return ret;
		}

		#region -- [Serialization] --
		/// <inheritdoc/>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Update rendering color from the deserialized UI color.
			SetColor(m_colorUI);
		}
		#endregion

		/// <summary>
		/// Converts the numeric value of this instance to its equivalent string representation.
		/// </summary>
		public override string ToString()
		{
			// Returns an empty string whatever the color and value.
			return "";
		}


		#region public properties
		/// <summary> Step color.
		///  
		/// </summary>
		[DefaultValue(typeof(Color), "LightGray")]
		[Description("Step color.")]
		public Color Color
		{
			set
			{
				SetColor(value);
				OnPropertyChanged(this);
			}
			get
			{
				return m_colorUI;
			}
		}

		/// <summary> Step maximum value.
		/// 
		/// </summary>
		[DefaultValue(typeof(double), "0.0")]
		[Description("Step maximum value.")]
		public double MaxValue
		{
			set
			{
				m_dMaxValue = value;
				OnPropertyChanged(this);
			}
			get
			{
				return m_dMaxValue;
			}
		}
		/// <summary> Show palette step labels.
		/// 
		/// </summary>
		[DefaultValue(true)]
		[Description("Show palette step labels.")]
		public bool ShowLegendLabel
		{
			set
			{
				m_bShowLegendLabel = value;
				OnPropertyChanged(this);
			}
			get
			{
				return m_bShowLegendLabel;
			}
		}

		#endregion









	}
}
