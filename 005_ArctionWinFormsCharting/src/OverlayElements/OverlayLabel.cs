using System;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Markers;

namespace Arction.WinForms.Charting.OverlayElements
{
	/// <summary>
	/// Overlay label shows text with background and border.
	/// </summary>
	[Serializable()]
	[System.ComponentModel.TypeConverter(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
	[System.ComponentModel.Description("Overlay label shows text with background and border.")]
	public class OverlayLabel : Arction.WinForms.Charting.OverlayElements.OverlayElement
	{
		/// <summary>
		/// Text style
		/// </summary>
		internal Arction.WinForms.Charting.Titles.OverlayElementTextStyle m_textStyle;

		/// <summary>
		/// Text
		/// </summary>
		internal string m_strText = eexkz.snhnm(15773);

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner"></param>
		public OverlayLabel(Arction.WinForms.Charting.IChartNode owner) : base(owner)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public OverlayLabel() : base ()
		{
			// The parameterless constructor sets the text after Construct has run, so its value
			// overrides the one Construct sets.
			m_strText = eexkz.snhnm(15762);
		}

		/// <summary>
		/// Construct.
		/// </summary>
		protected override void Construct()
		{
			// The base Construct runs first, then the text style is created, because the base
			// constructor already calls this override.
			base.Construct ();
			if (null != m_textStyle) m_textStyle.Dispose();
			m_textStyle = new Arction.WinForms.Charting.Titles.OverlayElementTextStyle(this);
			m_strText = eexkz.snhnm(15767);
			m_textStyle.m_shadow.m_style = Arction.WinForms.Charting.TextShadowStyle.Off;
		}

		/// <summary>
		/// Releases all resources used by this <see cref="Arction.WinForms.Charting.OverlayElements.OverlayLabel"/>.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && null != m_textStyle) m_textStyle.Dispose();
			m_textStyle = null;
			
			base.Dispose(disposing);
		}

		/// <summary>
		/// Text style.
		/// </summary>
		[System.ComponentModel.Description("Text style.")]
		public Arction.WinForms.Charting.Titles.OverlayElementTextStyle TextStyle
		{
			get
			{
				return m_textStyle;
			}
			set
			{
				if (m_textStyle != value)
				{
					if (null != m_textStyle)
						m_textStyle.Dispose();
					m_textStyle = value;
				}
				xvryd(this, this, 0u, "");
			}
		}

		/// <summary>
		/// The property <see cref="Text"/> specifies the text content of the overlay element.
		/// </summary>
		[System.ComponentModel.Description("Text.")]
		[System.ComponentModel.DefaultValue("Text")]
		public string Text
		{
			get
			{
				return m_strText;
			}
			set
			{
				m_strText = value;
				// Clears the cached text rectangle so that the new text gets measured again.
				m_textStyle.qqfth = Arction.RenderingDefinitions.RectangleRD.Empty;
				xvryd(this, this, 0u, "");
			}
		}

		#region NodeValidation
		/// <summary>
		/// Validate.
		/// </summary>
		internal override bool ylogk(IChartNodeInt parent)
		{
			// Starts at false and ORs in the base and text style results.
			bool bOK = false;

			bOK = bOK | base.ylogk(parent);
			if (null != m_textStyle) bOK = bOK | m_textStyle.ylogk(this);
			
			return bOK;
		}
		#endregion
	}
}
