using System;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Markers;

namespace Arction.WinForms.Charting.OverlayElements
{
	/// <summary>
	/// Element base class.
	/// </summary>
	[Serializable()]
	[System.ComponentModel.TypeConverter(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
	[System.ComponentModel.Description("Overlay element base class")]
	public class OverlayElement : Arction.WinForms.Charting.ChartNode, Arction.WinForms.Charting.IDDContainer, System.IDisposable
	{
		/// <summary>
		/// Fill
		/// </summary>
		internal Arction.WinForms.Charting.Fill m_fill = null;

		/// <summary>
		/// Element angle
		/// </summary>
		internal double m_dAngle = 0.0;

		/// <summary>
		/// Anchor point
		/// </summary>
		internal Arction.WinForms.Charting.PointDoubleXY m_pnAnchor = null;

		/// <summary>
		/// Location
		/// </summary>
		internal Arction.WinForms.Charting.PointDoubleXY m_pnLocation = null;

		/// <summary>
		/// Size
		/// </summary>
		internal Arction.WinForms.Charting.SizeDoubleXY m_size = null;

		/// <summary>
		/// True if the element needs to be limited within graph margins
		/// </summary>
		internal bool m_bLimitInsideGraphMargins = false;

		/// <summary>
		/// Shadow
		/// </summary>
		internal Arction.WinForms.Charting.Shadow m_shadow;

		/// <summary>
		/// Border
		/// </summary>
		internal Arction.WinForms.Charting.Border m_border;

		/// <summary>
		/// Visibility
		/// </summary>
		internal bool m_bVisible = true;

		/// <summary>
		/// Element constructor.
		/// </summary>
		/// <param name="owner"></param>
		public OverlayElement(Arction.WinForms.Charting.IChartNode owner) : base(owner)
		{
			// Both constructors run the virtual Construct, so a subclass override runs before the
			// subclass's own field initializers and constructor body.
			Construct();
		}

		/// <summary>
		/// Element constructor.
		/// </summary>
		public OverlayElement()
		{
			Construct();
		}

		/// <summary>
		/// Construct.
		/// </summary>
		protected virtual void Construct()
		{
			// Any existing sub-object is disposed before it is replaced, so Construct can run
			// again without leaking it.
			if (null != m_shadow) m_shadow.Dispose();
			m_shadow = new Arction.WinForms.Charting.Shadow(this);
			// Default shadow is semi-transparent black, offset 2 px down and right.
			Arction.WinForms.Charting.ChartTools.wxpne(ref m_shadow.qqfef, Arction.RenderingDefinitions.ColorRD.FromArgb(100, Arction.RenderingDefinitions.ColorRD.Black), ref m_shadow.m_colorUI);
			m_shadow.m_offset.m_iX = 2;
			m_shadow.m_offset.m_iY = 2;
			m_shadow.m_bVisible = true;

			if (null != m_fill) m_fill.Dispose();
			m_fill = new Fill(this);
			m_fill.m_enumStyle = Arction.WinForms.Charting.RectFillStyle.ColorOnly;
			Arction.WinForms.Charting.ChartTools.wxpne(ref m_fill.qqfef, Arction.RenderingDefinitions.ColorRD.FromArgb(150, Arction.RenderingDefinitions.ColorRD.White), ref m_fill.m_colorUI);
			Arction.WinForms.Charting.ChartTools.wxpne(ref m_fill.qqfej, Arction.RenderingDefinitions.ColorRD.FromArgb(150, Arction.RenderingDefinitions.ColorRD.Orange), ref m_fill.m_colorGradientUI);
			// The default fill runs from semi-transparent white to orange at 270 degrees, though
			// the ColorOnly style set above uses only the first colour.
			m_fill.m_dGradientDirection = 270.0;

			if (null != m_border) m_border.Dispose();
			m_border = new Arction.WinForms.Charting.Border(this);
			Arction.WinForms.Charting.ChartTools.wxpne(ref m_border.qqfdz, Arction.RenderingDefinitions.ColorRD.FromArgb(150, Arction.RenderingDefinitions.ColorRD.Gray), ref m_border.m_color1UI);
			Arction.WinForms.Charting.ChartTools.wxpne(ref m_border.qqfea, Arction.RenderingDefinitions.ColorRD.FromArgb(150, Arction.RenderingDefinitions.ColorRD.Black), ref m_border.m_color2UI);
			m_border.m_dWidth = 2.0;
			// The border colours and width are set, but the None style leaves the border hidden
			// until the style is changed.
			m_border.m_style = Arction.WinForms.Charting.BorderType.None;

			if (null != m_pnLocation) m_pnLocation.Dispose();
			m_pnLocation = new Arction.WinForms.Charting.PointDoubleXY(this, 10, 10);

			if (null != m_size) m_size.Dispose();
			m_size = new Arction.WinForms.Charting.SizeDoubleXY(this, 40, 20);

			if (null != m_pnAnchor) m_pnAnchor.Dispose();
			// An anchor of 0.5, 0.5 places Location at the centre of Size.
			m_pnAnchor = new Arction.WinForms.Charting.PointDoubleXY(this, 0.5, 0.5);
		}

		/// <summary>
		/// Releases all resources used by this <see cref="Arction.WinForms.Charting.OverlayElements.OverlayElement"/>.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (null != m_fill) m_fill.Dispose();
				if (null != m_border) m_border.Dispose();
				if (null != m_shadow) m_shadow.Dispose();
				if (null != m_size) m_size.Dispose();
				if (null != m_pnAnchor) m_pnAnchor.Dispose();
				if (null != m_pnLocation) m_pnLocation.Dispose();
			}
			m_border = null;
			m_shadow = null;
			m_size = null;
			m_fill = null;
			m_pnAnchor = null;
			m_pnLocation = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Element rotation angle.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Element rotation angle in degrees.
		/// </para>
		/// </remarks>
		[System.ComponentModel.Description("Element rotation angle, in degrees.")]
		[System.ComponentModel.DefaultValue(typeof(Double), "0")]
		public double RotateAngle
		{
			get
			{
				return m_dAngle;
			}
			set
			{
				m_dAngle = value;
				xvryd(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Anchor point.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Anchor describes the relative location where location <see cref="Location"/> point
		/// is placed.
		/// </para>
		/// <para>
		/// Default value is X = 0.5 and Y = 0.5, so essentially anchor is located at <see cref="Size"/> center.
		/// </para>
		/// <para>
		/// Fit X and Y values are between 0.0 and 1.0.
		/// </para>
		/// </remarks>
		[System.ComponentModel.Description("Location where the anchor point is placed.")]
		public Arction.WinForms.Charting.PointDoubleXY Anchor
		{
			get
			{
				return m_pnAnchor;
			}
			// Setters for child objects dispose the old child when a different one is assigned, so
			// the element owns whatever it holds. Each setter raises a change notification even
			// when the value is unchanged.
			set
			{
				if (m_pnAnchor != value)
				{
					if (null != m_pnAnchor)
						m_pnAnchor.Dispose();
					m_pnAnchor = value;
				}
				xvryd(this, this, 0u, "");
			}
		}

		
		/// <summary>
		/// Location.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Location is used in conjunction with the <see cref="Anchor"/> to position the element
		/// in the chart.
		/// </para>
		/// </remarks>
		[System.ComponentModel.Description("Location where the anchor point is placed.")]
		public Arction.WinForms.Charting.PointDoubleXY Location
		{
			get
			{
				return m_pnLocation;
			}
			set
			{
				if (m_pnLocation != value)
				{
					if (null != m_pnLocation)
						m_pnLocation.Dispose();
					m_pnLocation = value;
				}
				xvryd(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Element size.
		/// </summary>
		[System.ComponentModel.Description("Size.")]
		public Arction.WinForms.Charting.SizeDoubleXY Size
		{
			get
			{
				return m_size;
			}
			set
			{
				if (m_size != value)
				{
					if (null != m_size)
						m_size.Dispose();
					m_size = value;
				}
				xvryd(this, this, 0u, "");
			}
		}

		/// <summary>
		/// If set, limits the element graph margins area.
		/// </summary>
		[System.ComponentModel.Description("If set, limits the element graph margins area.")]
		[System.ComponentModel.DefaultValue(false)]
		public bool LimitInsideGraphMargins
		{
			get
			{
				return m_bLimitInsideGraphMargins;
			}
			set
			{
				m_bLimitInsideGraphMargins = value;
				xvryd(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Visibility.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Element visibility flag.
		/// </para>
		/// </remarks>
		[System.ComponentModel.Description("Is element visible.")]
		[System.ComponentModel.DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return m_bVisible;
			}
			set
			{
				m_bVisible = value;
				xvryd(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Shadow.
		/// </summary>
		[System.ComponentModel.Description("Shadow beneath the object.")]
		public Arction.WinForms.Charting.Shadow Shadow
		{
			get
			{
				return m_shadow;
			}
			set
			{
				if (m_shadow != value)
				{
					if (null != m_shadow)
						m_shadow.Dispose();
					m_shadow = value;
				}
				xvryd(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Border.
		/// </summary>
		[System.ComponentModel.Description("Border around the object.")]
		public Arction.WinForms.Charting.Border Border
		{
			get
			{
				return m_border;
			}
			set
			{
				if (m_border != value)
				{
					if (null != m_border)
						m_border.Dispose();
					m_border = value;
				}
				xvryd(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Fill.
		/// </summary>
		[System.ComponentModel.Description("Fill.")]
		public Fill Fill
		{
			get
			{
				return m_fill;
			}
			set
			{
				if (m_fill != value)
				{
					if (null != m_fill)
						m_fill.Dispose();
					m_fill = value;
					// Unlike the other setters, only the fill is re-validated against this element
					// as its parent. A null value clears the fill.
					if (null != m_fill)
						m_fill.ylogk(this);
				}
				xvryd(this, this, 0u, "");
			}
		}

		internal override void xvryd(object sender, object source, uint flags, string propertyName)
		{
			base.xvryd(sender, source, flags, propertyName);
		}

		#region NodeValidation
		/// <summary>
		/// Validate.
		/// </summary>
		internal override bool ylogk(IChartNodeInt parent)
		{
			// The child results are joined with OR, so the result is true if any node reports
			// true.
			bool bOK = base.ylogk(parent);

			if (null != m_shadow) bOK = bOK | m_shadow.ylogk(this);
			if (null != m_fill) bOK = bOK | m_fill.ylogk(this);
			if (null != m_border) bOK = bOK | m_border.ylogk(this);
			if (null != m_pnLocation) bOK = bOK | m_pnLocation.ylogk(this);
			if (null != m_size) bOK = bOK | m_size.ylogk(this);
			if (null != m_pnAnchor) bOK = bOK | m_pnAnchor.ylogk(this);

			return bOK;
		}
		#endregion

		#region IDDContainer Members
		/// <summary>
		/// Releases cached drawing data of the fill and its bitmap, if they exist.
		/// </summary>
		void Arction.WinForms.Charting.IDDContainer.FreeDrawData()
		{
			if (null != m_fill)
			{
				m_fill.laajj();
				if (null != m_fill.m_bitmapFill)
				{
					m_fill.m_bitmapFill.skukk();
				}
			}
		}
		#endregion

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		public override string ToString()
		{
			return "";
		}
	}
}
