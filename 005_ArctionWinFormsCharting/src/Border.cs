/*
 * Holds a border's style, two colors and width for a chart node. Each color is stored twice: as a
 * serialized Color for users and as a non-serialized ColorRD copy made by ExtensionsClass.xcxbf.
 * UpdateColors rebuilds both ColorRD copies in the constructor and again after deserialization.
 * Every property setter raises NotifyChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting
{
	[Serializable]
	[TypeConverterAttribute(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
	[Description("Border class.")]
	public class Border : ChartNode
	{
		internal BorderType m_style = BorderType.Inner;
		internal Color m_color1UI = Color.Gray;
		internal Color m_color2UI = Color.Black;
		internal double m_dWidth = 2;
		[NonSerialized]
		internal ColorRD m_color1 = ColorRD.Gray;
		[NonSerialized]
		internal ColorRD m_color2 = ColorRD.Black;

		public Border() : this(null)
		{
            
		}

		public Border(IChartNode owner) : base(owner)
		{
			UpdateColors();
		}

		private void SetColor1(Color color)
		{
			m_color1UI = color;
			m_color1 = ExtensionsClass.xcxbf(m_color1UI);
		}

		private void SetColor2(Color color)
		{
			m_color2UI = color;
			m_color2 = ExtensionsClass.xcxbf(m_color2UI);
		}

		private void UpdateColors()
		{
			this.SetColor1(m_color1UI);
			this.SetColor2(m_color2UI);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// The ColorRD fields are not serialized and come back as defaults, so they are rebuilt
			// here from the restored Color values.
			this.UpdateColors();
		}

		public override string ToString()
		{
			return "";
		}

		[Description("Primary color.")]
		[DefaultValue(typeof(Color), "Gray")]
		public Color Color1
		{
			get
			{
				return m_color1UI;
			}
			set
			{
				this.SetColor1(value);
				this.NotifyChanged(this, this, 0u, "");
			}
		}

		[Description("Secondary color.")]
		[DefaultValue(typeof(Color), "Black")]
		public Color Color2
		{
			get
			{
				return m_color2UI;
			}
			set
			{
				this.SetColor2(value);
				this.NotifyChanged(this, this, 0u, "");
			}
		}

		[Description("Border style.")]
		[DefaultValue(BorderType.Inner)]
		public BorderType Style
		{
			get
			{
				return m_style;
			}
			set
			{
				// Any BorderType value is stored as given, with no check.
				m_style = value;
				this.NotifyChanged(this, this, 0u, "");
			}
		}

		[Description("Border width.")]
		[DefaultValue(typeof(double), "2")]
		public double Width
		{
			get
			{
				return m_dWidth;
			}
			set
			{
				// Negative widths are clamped to 0: setting -3 stores 0, while 1.5 is kept as is.
				if (value < 0)
				{
					m_dWidth = 0;
				}
				else
				{
					m_dWidth = value;
				}
				this.NotifyChanged(this, this, 0u, "");
			}
		}
	}
}
