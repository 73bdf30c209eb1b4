/*
 * Describes a title for a round series that carries a pixel offset point. The public constructors
 * chain to the one taking a title kind, which creates a zero offset after the base constructor.
 * The offset is disposed with the title and replaced by a new zero point when set to null.
 * UpdatePosition updates it after the base position.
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
	/// Round series title.
	/// </summary>
	[Serializable]		//Mark that this object can be serialized
	[TypeConverterAttribute(typeof(GeneralTypeConverter))]
	[Description("Round series title.")]
	public class RoundSeriesTitle : BorderedFilledTitle
	{
		#region Fields
		
		internal PointIntXY m_pointOffset;
		#endregion

		#region public RoundSeriesTitle() : this(null)
		public RoundSeriesTitle() : this(null)
		{
			
		}
		#endregion
		#region public RoundSeriesTitle(IChartNode owner) : this(owner, TitleKind.RoundSeries)
		public RoundSeriesTitle(IChartNode owner) : this(owner, TitleKind.RoundSeries)
		{
			
		}
		#endregion
		#region internal RoundSeriesTitle(IChartNode owner, TitleKind kind) : base(owner, kind)
		internal RoundSeriesTitle(IChartNode owner, TitleKind kind) : base(owner, kind)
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
			// The offset is disposed only when disposing is true, but the field is cleared in both
			// cases before the base runs.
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
				// A null value is replaced by a new (0, 0) point through ConstrCreateFont; a
				// non-null one is tied to this title by UpdatePosition.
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

		#region internal override bool UpdatePosition(IChartNodeInt parent)
		internal override bool UpdatePosition(IChartNodeInt parent)
		{
			bool bChanged = base.UpdatePosition(parent);

			//Ties
			if (m_pointOffset != null)
			{
				// Using | evaluates both sides, so the offset is updated even when the base
				// already changed; either change yields true.
				bChanged = bChanged | m_pointOffset.UpdatePosition(this);
			}

			return bChanged;
		}
		#endregion
	}
}
