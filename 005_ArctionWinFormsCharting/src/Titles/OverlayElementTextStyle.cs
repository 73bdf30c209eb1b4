/*
 * Holds the text style for overlay element titles: alignment, a pixel offset, an edge distance and
 * a clipping flag, with white text, an overlay default font and a drop shadow. Every property
 * setter stores its value and then calls OnPropertyValueChanged. The offset point is owned by this
 * object. It is created at construction and disposed when it is replaced or when the style is
 * disposed. UpdatePosition ties it to this owner after the base position update has run.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.ComponentModel.Design;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.XYDataModel;

using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Titles
{
	/// <summary>
	/// Overlay elements title style.
	/// </summary>
	[Serializable]		//Mark that this object can be serialized
	[TypeConverterAttribute(typeof(GeneralTypeConverter))]
	[Description("Overlay elements title style.")]
	public class OverlayElementTextStyle : TitleBase
	{
		#region Fields
				
		/// <summary>
		/// Pixel shift of the text from its aligned origin. Construction gives it a fresh (0, 0)
		/// point, and the Offset setter never leaves it null.
		/// </summary>
		internal PointIntXY m_offset = null;

		internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;
		internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Center;
		internal int m_iDistance = 2;
		internal bool m_bCutOnEdges = true;

		#endregion
		#region public OverlayElementTextStyle()
		public OverlayElementTextStyle() : this(null)
		{
		}
		#endregion
		#region public OverlayElementTextStyle(IChartNode owner) : base(owner)
		/// <summary>
		/// Initializes object to default values.
		/// </summary>
		/// <param name="owner">Owner of the object</param>
		public OverlayElementTextStyle(IChartNode owner) : base(owner)
		{
			Constr();
		}
		#endregion
		#region private void Constr()
		/// <summary>
		/// Initializes object to default values.
		/// </summary>
		private void Constr()
		{
			// Defaults applied after the base constructor: white text and no rotation, then the
			// offset point is created.
			m_color = ColorRD.White;
			m_dAngle = 0 ;

			ConstrCreateFont();
		}
		#endregion
		#region private void ConstrCreateFont()
		private void ConstrCreateFont()
		{
			// Any earlier offset point is disposed before a new zero point replaces it, so a
			// repeated call releases the previous point instead of just dropping it.
			if (m_offset != null)
			{
				m_offset.Dispose();
			}
			m_offset = new PointIntXY(this, 0, 0);
		}
		#endregion
		#region protected override void Dispose(bool disposing)
		protected override void Dispose(bool disposing)
		{
			// Owned objects are disposed only on an explicit dispose. The references are cleared
			// in both cases before the base class finishes.
			if (disposing)
			{
				if (m_offset != null)
				{
					m_offset.Dispose();
				}

				if (m_fontRef != null)
				{
					m_fontRef.Dispose();
				}
			}

			m_offset = null;
			m_fontRef = null;
			m_font = null;

			base.Dispose(disposing);
		}
		#endregion
		#region protected override void CreateFont()
		protected override void CreateFont()
		{
			// The old shared font handle is disposed first. Then the overlay default font is
			// looked up and a new shared handle is made for this title.
			if (this.m_fontRef != null)
			{
				this.m_fontRef.Dispose();
			}

			m_font = TitleFonts.GetDefaultFont(TitleKind.OverlayElement);
			m_fontRef = m_font.CreateSharedFont(this);
		}
		#endregion
		#region protected override void CreateShadow()
		protected override void CreateShadow()
		{
			base.CreateShadow();
			// The base creates the shadow object; only its style is changed here, to a drop
			// shadow.
			this.m_shadow.m_style = TextShadowStyle.DropShadow;
		}
		#endregion

		#region public AlignmentVertical VerticalAlign {get; set;}
		/// <summary>
		/// Vertical alignment.
		/// </summary>
		[Description("Vertical alignment.")]
		[DefaultValue(AlignmentVertical.Center)]
		public AlignmentVertical VerticalAlign
		{
			get
			{
				return this.m_enumVertAlign;
			}
			set
			{
				this.m_enumVertAlign = value;

				this.OnPropertyValueChanged(this, this, 0u, "");
			}
		}
		#endregion
		#region public AlignmentHorizontal HorizAlign {get; set;}
		/// <summary>
		/// Horizontal alignment.
		/// </summary>
		[Description("Horizontal alignment.")]
		[DefaultValue(AlignmentHorizontal.Center)]
		public AlignmentHorizontal HorizAlign
		{
			get
			{
				return this.m_enumHorizAlign;
			}
			set
			{
				this.m_enumHorizAlign = value;
				this.OnPropertyValueChanged(this, this, 0u, "");
			}
		}
		#endregion
		#region public PointIntXY Offset {get; set;}
		/// <summary>
		/// Text shift from it's align origin.
		/// </summary>
		[Description("Text shift from it's align origin.")]
		public PointIntXY Offset
		{
			get
			{
				return m_offset;
			}
			set
			{
				// The old point is disposed unless the same instance is assigned again. A null
				// value is replaced by a new (0, 0) point, and a non-null one is tied to this
				// title through UpdatePosition.
				if (m_offset != null && m_offset != value)
				{
					m_offset.Dispose();
				}

				m_offset = value;

				if (m_offset != null)
				{
					m_offset.UpdatePosition(this);
				}
				else
				{
					ConstrCreateFont();
				}

				this.OnPropertyValueChanged(this, this, 0u, "");
			}
		}
		#endregion
		#region public int Distance {get; set;}
		/// <summary>
		/// Text distance from element edge, if aligned to edge.
		/// </summary>
		[Description("Text distance from element edge, if aligned to edge.")]
		[DefaultValue(2)]
		public int Distance
		{
			get
			{
				return m_iDistance;
			}
			set
			{
				m_iDistance = value;
				this.OnPropertyValueChanged(this, this, 0u, "");
			}
		}
		#endregion
		#region public bool CutOnEdges {get; set;}
		/// <summary>
		/// Is the text clipped on element edges.
		/// </summary>
		[Description("Is the text clipped on element edges.")]
		[DefaultValue(true)]
		public bool CutOnEdges
		{
			get
			{
				return m_bCutOnEdges;
			}
			set
			{
				m_bCutOnEdges = value;
				this.OnPropertyValueChanged(this, this, 0u, "");
			}
		}
		#endregion
		
		#region internal override bool UpdatePosition(IChartNodeInt parent)
		internal override bool UpdatePosition(IChartNodeInt parent)
		{
			bool bChanged = base.UpdatePosition(parent);

			//Ties
			if (m_offset != null)
			{
				// Non-short-circuit OR, so the offset is always updated even when the base already
				// reported a change. The result is true if either part changed.
				bChanged = bChanged | m_offset.UpdatePosition(this);
			}

			return bChanged;
		}
		#endregion
	}
}
