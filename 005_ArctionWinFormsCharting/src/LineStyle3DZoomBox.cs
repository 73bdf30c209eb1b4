namespace Arction.WinForms.Charting
{
	using System;
	using System.ComponentModel;
	using System.Runtime.Serialization;
	using System.Security.Permissions;
	using System.Drawing;
	using System.Drawing.Design;

	/// <summary>
	/// Line drawing parameters. 
	/// </summary>
	[TypeConverter( typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter) )]
	[Serializable()] 
	[Description("Line drawing parameters.")]
	public class LineStyle3DZoomBox : ChartNode
	{
		public LineStyle3DZoomBox() : this( null )
		{

		}

		/// <summary>
		/// Pattern of line. 
		/// </summary>
		internal LinePattern m_enumPattern = LinePattern.Solid;

		/// <summary>
		/// Pattern scale. 
		/// </summary>
		internal int m_iPatternScale = 1;

		/// <summary>
		/// Gets and sets anti-aliased line. 
		/// </summary>
		internal LineAntialias m_enumAntiAliasing = LineAntialias.None;

		/// <summary>
		/// Line color. 
		/// NOTE: This is maintained only to support "Designer > Code" view. All logic relies on the colorRD.
		/// </summary>
		internal Color m_colorUI;

		/// <summary>
		/// Not serialized; OnDeserialized rebuilds it from m_colorUI, so the serialized m_colorUI
		/// is the only stored color.
		/// </summary>
		[NonSerialized] internal Arction.RenderingDefinitions.ColorRD m_colorRD = DefaultColors.ZoomRectangle.ConvertToRD();
		[NonSerialized] internal int m_iColorARGB = DefaultColors.ZoomRectangle.ToArgb();


		/// <summary>
		/// Constructor.
		/// </summary>
		public LineStyle3DZoomBox( IChartNode owner ) : base( owner )
		{
			// Routes the default color through SetColor so m_colorUI, m_colorRD and m_iColorARGB
			// agree from construction on; without it m_colorUI would stay the empty Color.
			SetColor( m_colorRD.ConvertToColor() );
		}


		/// <summary>
		/// This must be called when m_colorUI is set or deserialized to initialize internal color.
		/// </summary>
		/// <param name="color"></param>
		private void SetColor( Color color )
		{
			// Order matters: m_colorRD is derived from m_colorUI and m_iColorARGB from m_colorRD,
			// so all three always change together.
			m_colorUI = color;
			this.m_colorRD = m_colorUI.ConvertToRD();
			this.m_iColorARGB = this.m_colorRD.Color;
		}

		/// <summary>
		/// Dispose.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		/// <summary>
		/// This method is called when object is deserialized. 
		/// </summary>
		/// <param name="context"></param>
		[OnDeserialized()]
		protected void OnDeserialized( StreamingContext context )
		{
			// m_colorRD and m_iColorARGB are NonSerialized, so after deserialization they hold
			// only the field defaults until rebuilt here from m_colorUI.
			SetColor( m_colorUI );
		}


		/// <summary>
		/// String conversion.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "";
		}
		

		/// <summary>
		/// Pattern of line. 
		/// </summary>
		[ Description("Pattern of line.") ]
		[ DefaultValue( LinePattern.Solid ) ]
		public  LinePattern Pattern
		{
			get
			{
				return m_enumPattern;
			}
			set
			{
				m_enumPattern = value;
			}
		}

		/// <summary>
		/// Pattern scale. 
		/// </summary>
		[ Description("Pattern scale.") ]
		[ DefaultValue( 1 ) ]
		public  int PatternScale
		{
			get
			{
				return m_iPatternScale;
			}
			set
			{
				m_iPatternScale = value;
				// Values below 1 are clamped, so 0 or -3 become 1; the pattern scale is never less
				// than one.
				if ( m_iPatternScale < 1 ) m_iPatternScale = 1;
			}
		}

		/// <summary>
		/// Gets and sets anti-aliased line. 
		/// </summary>
		[ Description("Gets and sets anti-aliased line.") ]
		[ DefaultValue( LineAntialias.None ) ]
		public  LineAntialias AntiAliasing
		{
			get
			{
				return m_enumAntiAliasing;
			}
			set
			{
				m_enumAntiAliasing = value;
			}
		}

		/// <summary>
		/// Line color. UI native.
		/// </summary>
		[ Description("Line color.") ]
		[ DefaultValue(typeof(Color),"Yellow") ]
		public  Color Color
		{
			get
			{
				return m_colorUI;
			}
			set
			{
				// Assigning the field directly would leave m_colorRD and m_iColorARGB stale.
				SetColor( value );
			}
		}
	}
}
