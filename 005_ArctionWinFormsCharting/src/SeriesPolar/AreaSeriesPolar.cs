/*
 * Defines two polar chart series and the event arguments one of them raises. The area series keeps
 * its fill color twice: a UI color that is serialized and exposed, and a rendering color that is
 * not serialized. Both are always set together, at construction, on deserialization and in the
 * property setter. The point line series can raise a per-render event that lets handlers recolor
 * and reshape line points. It converts coordinates out of device scale before calling handlers and
 * back afterwards. Property setters report each change through PerformModified, each with its own
 * numeric flag.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Views.ViewPolar;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Native;
using Arction.WinForms.Charting.LinePointShapes;
using Arction.WinForms.Charting.ImageProcess;
using Arction.WinForms.Charting.LegendBoxes;
using Arction.WinForms.Charting.Markers;
using Arction.WinForms.Charting.Palettes;
using Arction.WinForms.Charting.GLTexts;
using Arction.WinForms.Charting.Fitting;

using Arction.RenderingDefinitions;
using Arction.DirectX.RenderingDefinitions;
using Arction.RenderingEngine;
using Color = System.Drawing.Color;
using Size = System.Drawing.Size;

namespace Arction.WinForms.Charting.SeriesPolar
{   
    #region Area series.

	/// <summary>
	/// Area series.
	/// </summary>	
    [SerializableAttribute()]	
    [DescriptionAttribute( "Area series for polar chart.") ]		
	public class AreaSeriesPolar : SeriesBasePolar
	{
		#region Private.
		// UI.
        internal Color m_fillColorUI;
		
		// Rendering.
        [NonSerializedAttribute()]
        internal ColorRD m_fillColor = ColorRD.FromArgb( 120, ColorRD.SteelBlue );		
		#endregion

		
		#region Public.
		/// <summary>
		/// Series.
		/// </summary>
        public AreaSeriesPolar()
		{
			// Both constructors run Construct, so the two fill color fields agree whether or not
			// an owner and axis are supplied.
			Construct();
		}
		public AreaSeriesPolar( ViewPolar owner, AxisPolar axisPolar ) : base( owner, axisPolar )
		{		
			Construct();
		}
		protected override void Construct()
		{
			base.Construct();
            
			// Seeds the UI color from the rendering field's initializer value (SteelBlue at alpha
			// 120), then converts it back so both fields hold the same color.
			SetFillColor( ExtensionsClass.ConvertColorRDToColorUI( m_fillColor ) );
		}
		
		/// <summary>
		/// This is the only place that writes both color fields; setting one without the other
		/// would leave the displayed property and the rendered fill out of step.
		/// </summary>
		private void SetFillColor( Color fillColor )
		{
			m_fillColorUI = fillColor;
			m_fillColor = ExtensionsClass.ConvertColor( m_fillColorUI );
		}
		
		protected override void Dispose( bool disposing )
		{	
			base.Dispose( disposing );
		}
		#endregion	
		
		
		#region Public.
		// NonSerialized fields are not deserialized, so must reinstatiate them here manually.
		/// <summary>
		///   Called after a class is deserialized.
		/// </summary>
		/// <param name="context">
		/// A <see cref="StreamingContext"/> that indicates the source of the serialization stream.
		/// </param>
		[OnDeserialized]
		protected void OnDeserialized( StreamingContext context )
		{	
			// Rebuilds the rendering color from the deserialized UI color, so the restored series
			// draws with the color that was saved rather than the field's default.
			SetFillColor( m_fillColorUI );
		}
		
		/// <summary>
		/// Get string describing Series.
		/// </summary>        
		public override string ToString()
		{
			return "";
		}
		#endregion		
		
		
		#region Public properties.		
		/// <summary>
		/// Area fill color.
		/// </summary>
		[DescriptionAttribute( "Area fill color.")]			
        public Color FillColor
		{
			get
			{
				return m_fillColorUI;
			}
			set
			{				
				// Both colors are updated before the change is reported, so anything reacting to
				// the notification already sees the new rendering color.
				this.SetFillColor( value );
							
				PerformModified( this, this, 48u, "" );	
			}
		}
		#endregion	
	}
	#endregion
	
	
    #region Point line series L-columns.

	/// <summary>
	/// Arguments for the CustomLinePointColoringAndShaping event.
	/// <para> The CustomLinePointColoringAndShaping event involves coloring and/or shaping linepoints.</para>
	/// </summary>
	public class CustomLinePointColoringAndShapingPolarEventArgs : CustomLinePointColoringAndShapingBaseEventArgs
	{
		#region Public.
		/// <summary>
		/// Series.
		/// </summary>
		public SeriesBasePolar Series; 
		#endregion
	}
	#endregion

	
	#region Point line series.
	/// <summary>
	/// Point line series.
	/// </summary>	
    [SerializableAttribute()]	
    [DescriptionAttribute("Point line series for polar chart.") ]	
	public class PointLineSeriesPolar : SeriesBasePolar
	{
		#region Private.
		// Properties.
		internal bool m_bClosedLine = false;


        // Delegates.
        [NonSerializedAttribute()]
		private CustomLinePointColoringAndShapingEventHandler m_CustomLinePointColoringAndShaping;
        #endregion


		#region Public.
		/// <summary>
		/// Series.
		/// </summary>
		public PointLineSeriesPolar()
		{
			Construct();
		}
		public PointLineSeriesPolar( ViewPolar owner, AxisPolar axisPolar ) : base( owner, axisPolar )
		{		
			Construct();
		}

		/// <summary>
		/// True when at least one handler is attached; removing the last handler makes the field
		/// null again.
		/// </summary>
		protected override bool IsCustomLinePointColorsAndShapingSubscribedTo()
		{
			return m_CustomLinePointColoringAndShaping != null;
		}

		/// <summary>
		/// Returns null for null or empty coordinates or when no handler is attached; otherwise it
		/// returns the colors the handlers left. Example: with a DPI X factor of 1.5, a point at X
		/// 300 reaches the handler as 200, and a handler value of 210 is written back as 315.
		/// </summary>
		protected override int[] GetCustomLinePointColorsAndShaping( ref PointFloat[] coords, bool canModifyCoords, bool canModifyColors, ref int[] dataPointIndices )
		{
			if ( coords == null || coords.Length == 0 )
				return null;

			if ( m_CustomLinePointColoringAndShaping != null )
			{
				int count = coords.Length;
				int[] colors = new int[count];
				PointFloat[] tmp = new PointFloat[count];

				float ratioX = 1, ratioY = 1;
				// Without an owner the ratios stay 1, so coordinates pass through unscaled.
				if ( m_owner_internal != null )
				{
					ratioX = DpiHelper.DpiXFactor;
					ratioY = DpiHelper.DpiYFactor;
				}
				
				for ( int i = 0; i < count; i++ )
				{
					tmp[i].X = coords[i].X / ratioX;
					tmp[i].Y = coords[i].Y / ratioY;
					// Each color is preset to the line style color, so a handler only has to
					// change the points it wants to recolor.
					colors[i] = (int)this.LineStyle.m_colorRD;
				}
				
				CustomLinePointColoringAndShapingPolarEventArgs e = new CustomLinePointColoringAndShapingPolarEventArgs();				
				e.CanModifyColors = canModifyColors;
				e.CanModifyCoords = canModifyCoords;				
				e.Colors = colors;
				e.Coords = tmp;
				e.Series = this;
                e.DataPointIndices = dataPointIndices;
                // Lets handlers tell whether index data was supplied without having to test the
                // array for null.
                e.HasDataPointIndices = dataPointIndices != null;
				m_CustomLinePointColoringAndShaping( this, e );
				// Handlers may replace the arrays themselves, so the results are read back from
				// the event arguments rather than from the local arrays.
				tmp = e.Coords;
				colors = e.Colors;

				int length2 = tmp.Length;
				// When the handler keeps the point count, results are written into the caller's
				// array in place; when the count changes, a new array is allocated and returned
				// through the ref parameter.
				if ( count != length2 )
					coords = new PointFloat[length2];
				for ( int i = 0; i < length2; i++ )
				{
					coords[i].X = tmp[i].X * ratioX;
					coords[i].Y = tmp[i].Y * ratioY;
				}

				return colors;
			}

			return null;
		}

		protected override void Dispose( bool disposing )
		{	
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// Get string describing Series.
		/// </summary>        
		public override string ToString()
		{
			return "";
		}
		#endregion		


		#region Public events.
		#region CustomLinePointColoringAndShaping.
        /// <summary>
		/// The delegate to use for handlers that receive the CustomLinePointColoringAndShaping event.
		/// </summary>		
		[DescriptionAttribute( "The delegate to use for handlers that receive the CustomLinePointColoringAndShaping event." )]
		public delegate void CustomLinePointColoringAndShapingEventHandler( object sender, CustomLinePointColoringAndShapingPolarEventArgs e );
		/// <summary>
		/// Custom line coloring and shaping.
		/// </summary>		
        [DescriptionAttribute( "Custom line coloring and shaping.")]			  
		public event CustomLinePointColoringAndShapingEventHandler CustomLinePointColoringAndShaping
		{
			add
			{
				// Handlers are combined into a field marked non-serialized, so they are not saved
				// and the series has no handlers after deserialization.
				m_CustomLinePointColoringAndShaping = 
					(CustomLinePointColoringAndShapingEventHandler)System.Delegate.Combine( m_CustomLinePointColoringAndShaping, value );											
			}
			remove
			{
				m_CustomLinePointColoringAndShaping = 
					(CustomLinePointColoringAndShapingEventHandler)System.Delegate.Remove( m_CustomLinePointColoringAndShaping, value );											
			}
		}
		#endregion
		#endregion


		#region Public properties.
		/// <summary>
		/// Determines whether series is drawn as closed polyline, i.e. line is drawn from last point to first.
		/// </summary>
		[DescriptionAttribute( "Determines whether series is drawn as closed polyline, i.e. line is drawn from last point to first." )]
		[DefaultValue( false )]
		public bool ClosedLine
		{
			get
			{
				return m_bClosedLine;
			}
			set
			{
				// The change is reported with flag 32, while the fill color uses 48 and the text
				// properties below use 0.
				m_bClosedLine = value;

				PerformModified( this, this, 32u, "" );
			}
		}
		#endregion
		
		#region Properties.
		/// <summary>
		/// Palette value units texts.
		/// </summary>
		[DescriptionAttribute( "Palette value units texts." )]
        public string UnitsText
		{
			get
			{
				// Reads the units text field declared outside this class; the setter stores it and
				// reports the change with flag 0.
				return m_strUnitsText;
			}
			set
			{
				m_strUnitsText = value;

                PerformModified( this, this, 0u, "" );
			}
		}
		
		/// <summary>
		/// Palette value LegendBox format string.
		/// </summary>
		[DescriptionAttribute( "Palette value LegendBox format string." )]
        public string PaletteValueFormat
		{
			get
			{
				return m_strLegendBoxValuesFormat;
			}
			set
			{
				// Stores the LegendBox value format in the field declared outside this class and
				// reports the change with flag 0, as UnitsText does.
				m_strLegendBoxValuesFormat = value;
				
                PerformModified( this, this, 0u, "" );
			}
		}
		#endregion		
	}
	#endregion
}
