/*
 * Describes a title for a polar sector, with a pixel offset point and a radial position given as a
 * percentage (default 50). The public constructors chain down to the one taking a title kind,
 * which creates a zero offset point after the base constructor. That point is owned by the title:
 * it is disposed when replaced or on dispose, and replaced by a new zero point when set to null.
 * It is refreshed after the base update in UpdatePosition.
 */
using System;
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
	/// Polar sector title.
	/// </summary>
	[Serializable]		//Mark that this object can be serialized
	[TypeConverterAttribute(typeof(GeneralTypeConverter))]
	[Description("Polar sector title.")]
	public class PolarSectorTitle : BorderedFilledTitle
	{
		internal PointIntXY m_pointOffset;
		internal int m_iRadialOffsetPercentage = 50;

		#region public PolarSectorTitle() : this(null)
		public PolarSectorTitle() : this(null)
		{
		}
		#endregion
		#region public PolarSectorTitle(IChartNode owner) : this(owner, TitleKind.PolarSector)
		public PolarSectorTitle(IChartNode owner) : this(owner, TitleKind.PolarSector)
		{
		}
		#endregion	
		#region internal PolarSectorTitle(IChartNode owner, TitleKind kind) : base(owner, kind)
		/// <summary>
		/// Initializes object to default values.
		/// </summary>
		/// <param name="owner">Owner of the object</param>
		/// <param name="kind">Title kind</param>
		internal PolarSectorTitle(IChartNode owner, TitleKind kind) : base(owner, kind)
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
			this.ConstrCreateFont();
		}
		#endregion
		#region protected override void Dispose(bool disposing)
		protected override void Dispose(bool disposing)
		{
			// The offset is disposed only when disposing is true, but the field is cleared either
			// way before the base runs.
			if(disposing)
			{
				if (m_pointOffset != null)
				{
					m_pointOffset.Dispose();
				}
			}

			m_pointOffset = null;

			base.Dispose (disposing);
		}
		#endregion
		#region private void ConstrCreateFont()
		private void ConstrCreateFont()
		{
		
			if (m_pointOffset != null)
			{
				m_pointOffset.Dispose();
			}
			m_pointOffset = new PointIntXY(this, 0, 0);

		}
		#endregion

		#region public PointIntXY Offset
		/// <summary>
		/// Offset.
		/// </summary>
		[Description("Offset.")]
		public PointIntXY Offset
		{
			get
			{
				return m_pointOffset;
			}
			set
			{
				// Assigning the current instance keeps it; any other assignment disposes the old
				// point first. Null falls back to a new (0, 0) point.
				if (m_pointOffset != null && m_pointOffset != value)
				{
					m_pointOffset.Dispose();
				}

				m_pointOffset = value;

				if (m_pointOffset != null)
				{
					m_pointOffset.UpdatePosition(this);
				}
				else
				{
					ConstrCreateFont();
				}

				this.OnPropertyValueChanged(this, this, 0u, "");
			}
		}
		#endregion
		#region public int RadialOffsetPercentage
		/// <summary>
		/// Radial offset of title as percentage. 0 = axis begin, 100 = axis end.
		/// </summary>
		[Description("Radial offset of title as percentage. 0 = axis begin, 100 = axis end.")]
		[DefaultValue(50)]
		public int RadialOffsetPercentage
		{
			get
			{
				return m_iRadialOffsetPercentage;
			}
			set
			{
				// Stored as given; values outside 0–100 are not clamped here.
				m_iRadialOffsetPercentage = value;
				this.OnPropertyValueChanged(this, this, 0u, "");
			}
		}
		#endregion

		#region internal override bool UpdatePosition(IChartNodeInt parent)
		internal override bool UpdatePosition(IChartNodeInt parent)
		{
			bool bChanged = base.UpdatePosition(parent);

			//Ties
			if (m_pointOffset != null)
			{
				// Using | rather than || keeps the offset update running when the base already
				// changed; either change makes the result true.
				bChanged = bChanged | m_pointOffset.UpdatePosition(this);
			}

			return bChanged;
		}		
		#endregion
	}
}
