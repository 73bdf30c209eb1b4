using System;
using System.ComponentModel;
using Arction.RenderingEngine;
using System.Drawing.Design;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views.ViewXYZ;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.Axes;
using Arction.RenderingEngine9;
using Arction.WinForms.Charting.LowLevelExtensions;
using Arction.RenderingEngine11;

namespace Arction.WinForms.Charting.Views.ViewXY
{
    /// <summary>
	/// Border rendered around graph area.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Serializable()]
	[Description("Border rendered around graph area.")]
	public class ThinBorderXY : ThinBorder
	{		
		/// <summary>
		/// Reported to the base border through vafbx to decide draw order relative to the series.
		/// </summary>
		internal bool m_RenderBehindSeries = false;

		internal override bool vafbx()
		{
			return this.m_RenderBehindSeries;
		}

        /// <summary>
        /// ThinBorderXY constructor.
        /// </summary>
        public ThinBorderXY()
        {
        }

        /// <summary>
        /// ThinBorderXY constructor.
        /// </summary>
        /// <param name="Owner">Owner node of the chart element.</param>
        public ThinBorderXY(IChartNode Owner)
            : base(Owner, true)
        {
        }
        
        /// <summary>
        /// Sets the flag without a change notification, unlike the public property setter.
        /// </summary>
        internal void SetRenderBehindSeries(bool RenderBehindSeries)
		{
			this.m_RenderBehindSeries = RenderBehindSeries;
		}

        /// <summary>
        /// Flag if should be rendered behind series.
        /// </summary>
        public bool RenderBehindSeries
		{
			get
			{
				return this.m_RenderBehindSeries;
			}
			set
			{
				this.m_RenderBehindSeries = value;
				xvryd(this, this, 0, ""); 
			}
		}
	}
}
