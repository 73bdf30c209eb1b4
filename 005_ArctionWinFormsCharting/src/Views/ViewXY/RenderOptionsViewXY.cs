using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;

using Arction.Licensing;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.RenderingEngine11;
using Arction.RenderingEngine9;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.BitmapData;
using Arction.WinForms.Charting.Cursors;
using Arction.WinForms.Charting.LowLevelExtensions;
using Arction.WinForms.Charting.Origins;
using Arction.WinForms.Charting.Optimizer.SeriesXY;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.UI_Elements;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.Views.ViewXYZ;
using Arction.WinForms.Charting.ViewsCommon;

namespace Arction.WinForms.Charting.Views.ViewXY
{
	/// <summary>
	/// View rendering options.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Serializable()]
	[Description("View rendering options.")]
	public class RenderOptionsViewXY : ChartNode
	{
		/// <summary>
		/// Not exposed by any property in this class.
		/// </summary>
		internal bool m_bGDIRendering = false;
		/// <summary>
		/// Compression and enhanced anti-aliasing apply only when the view is rendered with GDI+.
		/// </summary>
		internal bool m_bGDILineSeriesCompression = true;
	    internal EnhancedAntiAliasing m_enhancedAA = EnhancedAntiAliasing.Off;

        /// <summary>
        /// RenderOptionsViewXY constructor.
        /// </summary>
        public RenderOptionsViewXY()
        {
        }

        /// <summary>
        /// RenderOptionsViewXY constructor.
        /// </summary>
        /// <param name="owner">Owner node of the chart element.</param>
        public RenderOptionsViewXY(IChartNode owner) : base(owner)
        {
        }

        /// <summary>
        /// This method is used to dispose explicitly the view's rendering options.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// ToString method.
        /// </summary>
        /// <returns>Empty string.</returns>
        public override string ToString()
        {
            return "";
        }
        

		/// <summary>
		/// This property can be used to toggle GDI+ line series compression (default: enabled).
		/// </summary>
		[Description("Compress GDI line series data.")]
		[DefaultValue(true)]
		public bool GDILineSeriesCompression
		{
			get
			{
				return m_bGDILineSeriesCompression;
			}
			set
			{
				m_bGDILineSeriesCompression = value;
				xvryd(this, this, 0, ""); 
			}
		}

		/// <summary>
		/// With line series LineAntiAliasing is set to true and the ViewXY is rendered in GDI+, this property can be used to toggle enhanced anti-aliasing for the series. Enhanced anti-aliasing results to nicer looking lines when thickness is small by tweaking GDI+ AA alpha values, but slows down performance a bit.
		/// </summary>
		[Description("Line series enhanced anti-aliasing.")]
		[DefaultValue(EnhancedAntiAliasing.Off)]
            public EnhancedAntiAliasing LineSeriesEnhancedAntiAliasing
            {
                get
                {
                    return m_enhancedAA;
                }
                set
                {
                    // The view is notified on every set, even when the value is unchanged.
                    m_enhancedAA = value;
                    xvryd(this, this, 0, "");
                }
            }
        }
}
