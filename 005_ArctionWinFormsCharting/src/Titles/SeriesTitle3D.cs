/*
 * Defines the titles of 3D series. A base class exposes the inherited dragging flag read-only, and
 * two subclasses, one for general and one for bar 3D series, add an offset in world coordinates.
 * Each subclass builds its offset as a new (0, 0, 0) point after the base constructor and disposes
 * it when replaced or on dispose. Setting it to null swaps in a zero point. Their UpdatePosition
 * runs the base update first, then either recreates a missing offset and reports a change, or
 * updates the existing one.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml.Serialization;

using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.XYData;

using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Titles
{
	#region SeriesTitle3D
	/// <summary>
	/// Series3D title class.
	/// </summary>
	[Serializable]		//Mark that this object can be serialized
	[TypeConverterAttribute(typeof(GeneralTypeConverter))]
	[Description("Series3D title class.")]
	public class SeriesTitle3D : SeriesTitle3DBase
	{
		#region Fields

		/// <summary>
		/// An offset in world coordinates, owned by this title; UpdatePosition recreates it if it
		/// finds it null.
		/// </summary>
		internal PointDoubleXYZ m_worldOffset;	//Offset as world values.

		#endregion
		#region Constructors		
		#region public SeriesTitle3D() : this(null)
		public SeriesTitle3D() : this(null)
		{
		}
		#endregion
		#region public SeriesTitle3D(IChartNode owner) : this(owner, TitleKind.Series)
		/// <summary>
		/// The public constructors pass TitleKind.Series, the same kind the 2D SeriesTitle uses.
		/// </summary>
		public SeriesTitle3D(IChartNode owner) : this(owner, TitleKind.Series)
		{
		}
		#endregion
		#region internal SeriesTitle3D(IChartNode owner, TitleKind kind) : base(owner, kind)
		internal SeriesTitle3D(IChartNode owner, TitleKind kind) : base(owner, kind)
		{
			Constr();
		}
		#endregion

		#region Private

		#region private void Constr()
		/// <summary>
		/// Initializes object to default values.
		/// </summary>
		private void Constr()
		{
			ConstrCreateFont();
		}
		#endregion
		#region protected override void Dispose(bool disposing)
		protected override void Dispose(bool disposing)
		{
			// The offset is disposed only when disposing is true, and the field is cleared in both
			// cases.
			if (disposing)
			{
				if (m_worldOffset != null)
				{
					m_worldOffset.Dispose();
				}
			}

			m_worldOffset = null;

			base.Dispose (disposing);
		}
		#endregion
		#region private void ConstrCreateFont()
		private void ConstrCreateFont()
		{
			if (m_worldOffset != null)
			{
				m_worldOffset.Dispose();
			}
			m_worldOffset = new PointDoubleXYZ(this, 0, 0, 0);
		}
		#endregion

		#endregion
		#endregion
		#region Public
		#region public PointDoubleXYZ WorldOffset
		/// <summary>
		/// Offset as world values.
		/// </summary>
		[Description("Offset as world values.")]
		public PointDoubleXYZ WorldOffset
		{
			get
			{
				return m_worldOffset;
			}
			set
			{
				// The old point is disposed unless the same instance is assigned again. Null is
				// replaced by a new (0, 0, 0) point, and a non-null value is tied to this title.
				if (m_worldOffset != null && m_worldOffset != value)
				{
					m_worldOffset.Dispose();
				}

				m_worldOffset = value;

				if (m_worldOffset != null)
				{
					m_worldOffset.UpdatePosition(this);
				}
				else
				{
					ConstrCreateFont();
				}

				this.OnPropertyValueChanged(this, this, 0u, "");
			}
		}
		#endregion
		#endregion

		#region internal override bool UpdatePosition(IChartNodeInt parent)
		internal override bool UpdatePosition(IChartNodeInt parent)
		{
			bool bChanged = base.UpdatePosition(parent);

			//Ties
			if (m_worldOffset == null)
			{
				m_worldOffset = new PointDoubleXYZ(this, 0, 0, 0);
				bChanged = true;
			}
			else
			{
				bChanged = bChanged | m_worldOffset.UpdatePosition(this);
			}

			return bChanged;

		}
		#endregion		
	}
	#endregion
	#region SeriesTitle3DBar
	/// <summary>
	/// Series3DBar title.
	/// </summary>
	[Serializable]		//Mark that this object can be serialized
	[TypeConverterAttribute(typeof(GeneralTypeConverter))]
	[Description("Series3DBar title.")]
	public class SeriesTitle3DBar : SeriesTitle3DBase
	{
		#region Fields

		/// <summary>
		/// Follows the same ownership rules as SeriesTitle3D; the public constructors use
		/// TitleKind.SeriesBar3D.
		/// </summary>
		internal PointDoubleXYZ m_worldOffset;	//Offset as world values.

		#endregion
		#region Constructors		
		#region public SeriesTitle3DBar() : this(null)
		public SeriesTitle3DBar() : this(null)
		{
		}
		#endregion
		#region public SeriesTitle3DBar(IChartNode owner) : this(owner, TitleKind.SeriesBar3D)
		public SeriesTitle3DBar(IChartNode owner) : this(owner, TitleKind.SeriesBar3D)
		{
		}
		#endregion
		#region internal SeriesTitle3DBar(IChartNode owner, TitleKind kind) : base(owner, kind)
		internal SeriesTitle3DBar(IChartNode owner, TitleKind kind) : base(owner, kind)
		{
			Constr();
		}
		#endregion

		#region Private

		#region private void Constr()
		/// <summary>
		/// Initializes object to default values.
		/// </summary>
		private void Constr()
		{
			ConstrCreateFont();
		}
		#endregion
		#region protected override void Dispose(bool disposing)
		protected override void Dispose(bool disposing)
		{
			// Disposes the offset only on an explicit dispose, and clears the field either way.
			if (disposing)
			{
				if (m_worldOffset != null)
				{
					m_worldOffset.Dispose();
				}
			}

			m_worldOffset = null;

			base.Dispose (disposing);
		}
		#endregion
		#region private void ConstrCreateFont()
		private void ConstrCreateFont()
		{
			if (m_worldOffset != null)
			{
				m_worldOffset.Dispose();
			}
			m_worldOffset = new PointDoubleXYZ(this, 0, 0, 0);
		}
		#endregion

		#endregion
		#endregion
		#region Public
		#region public PointDoubleXYZ WorldOffset
		/// <summary>
		/// Offset as world values.
		/// </summary>
		[Description("Offset as world values.")]
		public PointDoubleXYZ WorldOffset
		{
			get
			{
				return m_worldOffset;
			}
			set
			{
				// Disposes the old point unless the same instance is reassigned. Null falls back
				// to a new (0, 0, 0) point.
				if (m_worldOffset != null && m_worldOffset != value)
				{
					m_worldOffset.Dispose();
				}

				m_worldOffset = value;

				if (m_worldOffset != null)
				{
					m_worldOffset.UpdatePosition(this);
				}
				else
				{
					ConstrCreateFont();
				}

				this.OnPropertyValueChanged(this, this, 0u, "");
			}
		}
		#endregion
		#endregion

		#region internal override bool UpdatePosition(IChartNodeInt parent)
		internal override bool UpdatePosition(IChartNodeInt parent)
		{
			bool bChanged = base.UpdatePosition(parent);

			//Ties
			if (m_worldOffset == null)
			{
				m_worldOffset = new PointDoubleXYZ(this, 0, 0, 0);
				bChanged = true;
			}
			else
			{
				bChanged = bChanged | m_worldOffset.UpdatePosition(this);
			}

			return bChanged;

		}
		#endregion		
	}
	#endregion
	#region SeriesTitle3DBase
	/// <summary>
	/// Series3D title base class. It's a base class for all 3D-series titles.
	/// </summary>
	[Serializable]		//Mark that this object can be serialized
	[TypeConverterAttribute(typeof(GeneralTypeConverter))]
	[Description("Series3D title base class. It's a base class for all 3D-series titles.")]
	public class SeriesTitle3DBase : BorderedFilledTitle
	{		
		#region public SeriesTitle3DBase()
		/// <summary>
		/// The constructors add nothing; all setup is in the base class.
		/// </summary>
		public SeriesTitle3DBase()
		{
		}
		#endregion
		#region public SeriesTitle3DBase(IChartNode owner) : base(owner)
		public SeriesTitle3DBase(IChartNode owner) : base(owner)
		{
		}
		#endregion
		#region internal SeriesTitle3DBase(IChartNode owner, TitleKind kind) : base(owner, kind)
		internal SeriesTitle3DBase(IChartNode owner, TitleKind kind) : base(owner, kind)
		{
		}
		#endregion

		#region public bool AllowDragging
		/// <summary>
		/// Allow user to move title.
		/// </summary>
		[Description("Allow user to move title.")]
		[Browsable(false)]
		public bool AllowDragging
		{
			// Get-only: the inherited flag can be read here but not set, and Browsable(false)
			// keeps it out of property grids.
			get
			{
				return m_bAllowDragging;
			}
		}
		#endregion
	}
	#endregion
}
