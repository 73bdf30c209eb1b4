using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Serialization;
using Arction.WinForms.Charting.Origins;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.ViewsCommon;
using Arction.WinForms.Charting.Axes;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.BitmapData;
using Arction.WinForms.Charting.UI_Elements;
using System.ComponentModel.Design;
using Arction.WinForms.Charting.Views.ViewXYZ;
using Arction.RenderingEngine9;
using Arction.WinForms.Charting.LowLevelExtensions;
using Arction.Licensing;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.Optimizer.SeriesXY;
using Arction.WinForms.Charting.Cursors;

namespace Arction.WinForms.Charting.Views.ViewXY
{
	/// <summary>
	/// Miniscale represents a miniature axes equivalent.
	/// </summary> 	
	[TypeConverter(typeof(GeneralTypeConverter))]	
	[Serializable()]
	[Description("Miniscale represents a miniature axes equivalent.")]
	public class MiniScale : ChartNode
	{
		/// <summary>
		/// Default is false, matching the DefaultValue(false) declared on the Visible property.
		/// </summary>
		internal bool m_bVisible = false;
		internal bool m_bShowX = true; 
		internal bool m_bShowY = true; 
 		
		/// <summary>
		/// Not serialized; OnDeserialized rebuilds it from m_colorUI, so the two colour fields must
		/// always be kept in step.
		/// </summary>
		[NonSerialized()]
		internal ColorRD m_color = ColorRD.FromArgb(160, ColorRD.Green);
		internal Color m_colorUI = Color.Empty;
		internal VerticalDirection m_enumDirection;
		internal int m_iThickness = 4;                                   				
		
		internal SizeDoubleXY m_preferredSize = null;
		internal PointIntXY m_offset = null;
		internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;
		internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Right;
		internal Titles.MiniScaleTitle m_labelX = null;
		internal Titles.MiniScaleTitle m_labelY = null;

		#region Local/Internal variables for layout algorithm

		/// <summary>
		/// Layout results are cached here as NaN until a layout pass fills them; they are never
		/// serialized and are reset to NaN after deserialization.
		/// </summary>
		[NonSerialized()]
		internal double m_dLayoutX = double.NaN;
		[NonSerialized()]
		internal double m_dLayoutY = double.NaN;
		[NonSerialized()]
		internal double m_dLayoutWidth = double.NaN;
		[NonSerialized()]
		internal double m_dLayoutHeight = double.NaN;
		[NonSerialized()]
		internal string m_xTitleText = "";
		[NonSerialized()]
		internal string m_yTitleText = "";
		[NonSerialized()]
		internal double m_xTitleWidth = double.NaN;
		[NonSerialized()]
		internal double m_yTitleHeight = double.NaN;

		#endregion

		/// <summary>
		/// MiniScale constructor.
		/// </summary>		
		public MiniScale() : this(null) {}

        /// <summary>
        /// MiniScale constructor.
        /// </summary>
        /// <param name="owner">Owner node.</param>
        public MiniScale(IChartNode owner) : base(owner)
        {
            InitializeDefaults();
        }

        private void InitializeDefaults()
		{
			// Labels, offset and preferred size are created eagerly so the public getters never
			// return null on a fresh instance.
			CreateLabelX(); //Init labelX
			CreateLabelY(); //Init labelY
			CreateDefaultOffset(); //Init offset
			CreateDefaultPreferredSize();
			// The UI colour is derived from the rendering colour once here; later changes go
			// through the Color setter, which updates both.
			m_colorUI = ExtensionsClass.xcxbi(this.m_color);
		}

		private void CreateDefaultPreferredSize()
		{
			// Recreating disposes the previous size object first so an old owner link does not
			// outlive the replacement.
			if (m_preferredSize != null) { m_preferredSize.Dispose(); }
			m_preferredSize = new SizeDoubleXY(this,60,60);			
		}

		private void SetPreferredSize(SizeDoubleXY preferredSize)
		{
			// Assigning the same instance again must not dispose it, otherwise the field would be
			// left holding a disposed object.
			if ((m_preferredSize != null)&&(m_preferredSize != preferredSize)) { m_preferredSize.Dispose(); }
			m_preferredSize = preferredSize;
			// A null assignment falls back to a fresh default of 60 x 60 rather than leaving the
			// property null.
			if (m_preferredSize != null) 
			{ 
				m_preferredSize.ylogk(this);			
			}			
			else
			{				
				CreateDefaultPreferredSize();
			}
			
		}

		/// <summary>
		/// This method is used to dispose explicitly the miniscale.
		/// </summary>		
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
		{
			// Child nodes are disposed only on explicit disposal; the references are cleared in
			// both paths.
			if (disposing)
			{
				if (m_offset != null) { m_offset.Dispose(); }
				if (m_labelX != null) { m_labelX.Dispose(); }
				if (m_labelY != null) { m_labelY.Dispose(); }
				if (m_preferredSize != null) { m_preferredSize.Dispose(); }
			}

			m_offset = null;
			m_labelX = null;
			m_labelY = null;
			m_preferredSize = null;

			base.Dispose(disposing);
		}

		private void CreateLabelX()
		{	
			//Init labelX			
			if (m_labelX != null) { m_labelX.Dispose(); }
			m_labelX = new Titles.MiniScaleTitle(this);			
			ChartTools.wxpne(ref m_labelX.qqfef, ColorRD.DarkCyan, ref m_labelX.m_colorUI);			
			m_labelX.m_enumAlign = Alignment.Far;
			m_labelX.m_iDistance = 5;
		}

		private void CreateLabelY()
		{	
			//Init labelY			
			if (m_labelY != null) { m_labelY.Dispose(); }
			m_labelY = new Titles.MiniScaleTitle(this);			
			ChartTools.wxpne(ref m_labelY.qqfef, ColorRD.DarkCyan, ref m_labelY.m_colorUI);			
			m_labelY.m_enumAlign = Alignment.Center;
			m_labelY.m_iDistance = 5;
		}

		private void CreateDefaultOffset()
		{	
			//Init Offset
			if (m_offset != null) { m_offset.Dispose(); }
			m_offset = new PointIntXY(this,0,0);					
		}

		/// <summary>
		/// Transient layout state is reset because NonSerialized fields come back as default
		/// values, not NaN.
		/// </summary>
		[OnDeserialized()] private void OnDeserialized(StreamingContext context)
		{				
			m_dLayoutX = (double)double.NaN;
			m_dLayoutY = (double)double.NaN;
			m_dLayoutWidth = (double)double.NaN;
			m_dLayoutHeight = (double)double.NaN;
			m_xTitleText = "";
			m_yTitleText = "";
			m_xTitleWidth = (double)double.NaN;
			m_yTitleHeight = (double)double.NaN;

			// The rendering colour is rebuilt from the serialized UI colour, since m_color itself
			// is not serialized.
			m_color = ExtensionsClass.xcxbf(m_colorUI);
		}

		private void SetOffset(PointIntXY offset)
		{
			// Same rule as SetPreferredSize: the old offset is disposed only when a different
			// instance replaces it, and null restores the default (0, 0).
			if ((m_offset != null)&&(m_offset != offset)) { m_offset.Dispose(); }
			m_offset = offset;
			if (m_offset != null) 
			{ 
				m_offset.ylogk(this);	
			}			
			else
			{				
				CreateDefaultOffset();
			}			
		}

		private void SetLabelX(Titles.MiniScaleTitle labelX)
		{
			// Unlike offset and size, a null label is stored as null here; ylogk later recreates
			// it when owners are set.
			if ((m_labelX != null)&&(m_labelX != labelX)) { m_labelX.Dispose(); }
			m_labelX = labelX;
			if (m_labelX != null) 
			{ 
				m_labelX.ylogk(this);		
			}			
		}

		private void SetLabelY(Titles.MiniScaleTitle labelY)
		{
			if ((m_labelY != null)&&(m_labelY != labelY)) { m_labelY.Dispose(); }
			m_labelY = labelY;
			if (m_labelY != null) 
			{ 
				m_labelY.ylogk(this);		
			}			
		}
			
		[Description("Set subnode owners.")]
		internal override bool ylogk(IChartNodeInt Owner)
		{
			// Children are reattached to this node and any missing one is recreated, so after this
			// call labels, offset and preferred size are never null.
			bool modified = base.ylogk(Owner);

			//labelX			
			if (m_labelX != null) 
			{ 
				modified |= m_labelX.ylogk(this);
			}			
			else
			{
				CreateLabelX();                    //labelX wasn't instantiated				
			}

			//labelY			
			if (m_labelY != null) 
			{ 
				modified |= m_labelY.ylogk(this);
			}			
			else
			{
				CreateLabelY();                    //labelY wasn't instantiated
				
			}
						
			//Offset			
			if (m_offset != null) 
			{ 
				modified |= m_offset.ylogk(this);
			}			
			else
			{
				CreateDefaultOffset();                    //Offset wasn't instantiated				
			}			
			if (m_preferredSize != null)
			{
				modified |= m_preferredSize.ylogk(this);
			}
			else
			{
				CreateDefaultPreferredSize();
			}
			// Reports true when the base or any existing child reported a change; newly created
			// defaults do not contribute.
			return modified;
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
		/// Flag indicating whether the miniscale is visible on the chart or not.
		/// </summary>
		[Description("Is miniscale visible or not.")]		
		[DefaultValue(false)]
		public bool Visible
		{
			get
			{
				return m_bVisible;
			}
			set
			{
				m_bVisible = value;
				xvryd(this,this, 0, ""); 
			}
		}

		/// <summary>
		/// Color.
		/// </summary>
		[Description("Color.")]
		public Color Color
		{
			get
			{
				return m_colorUI;
			}
			set
			{
				ChartTools.wxpnd(ref this.m_colorUI, value, ref this.m_color);
				xvryd(this, this, 0, ""); 
			}
		}


		/// <summary>
		/// Vertical direction.
		/// </summary>
		[Description("Y line direction.")]
		[DefaultValue(VerticalDirection.Up)]
		public VerticalDirection Direction
		{			
			get
			{
				return m_enumDirection;
			}
			set
			{
				m_enumDirection = value;
				xvryd(this,this, 0, ""); 
			}
		}

		/// <summary>
		/// Flag defines x dimension visibility.
		/// </summary>
		[Description("Show X dimension.")]
		[DefaultValue(true)]
		public bool ShowX
		{
			get
			{
				return m_bShowX;
			}
			set
			{
				m_bShowX = value;
				xvryd(this, this, 0, ""); 
			}
		}

		/// <summary>
		/// Flag defines y dimension visibility.
		/// </summary>
		[Description("Show Y dimension.")]
		[DefaultValue(true)]
		public bool ShowY
		{
			get
			{
				return m_bShowY;
			}
			set
			{
				m_bShowY = value;
				xvryd(this,this, 0, ""); 
			}
		}

		/// <summary>
		/// Preferred overall miniscale size.
		/// </summary>
		[Description("Preferred size.")]
		public SizeDoubleXY PreferredSize
		{
			get
			{
				return m_preferredSize;
			}
			set
			{	
				SetPreferredSize(value);
				xvryd(this,this, 0, ""); 
			}
		}


		/// <summary>
		/// Integer value representing arrow thickness in pixels.
		/// </summary>
		[Description("Dimension lines thickness.")]
		[DefaultValue(4)]
		public int Thickness
		{
			get
			{
				return m_iThickness;
			}
			set
			{
				// Thickness is clamped to 1..20 pixels, so 0 becomes 1 and 50 becomes 20.
				if (value<1) { value = 1; }
				if (value>20) { value = 20; }
				m_iThickness = value;
				xvryd(this, this, 0, ""); 
			}
		}



		/// <summary>
		/// Used with property HorizontalAlign. Defines miniscales vertical position or alignment within the view.
		/// </summary>
		[Description("Vertical alignment.")]
		[DefaultValue(AlignmentVertical.Center)]
		public AlignmentVertical VerticalAlign
		{
			get
			{
				return m_enumVertAlign;
			}
			set
			{
				m_enumVertAlign = value;
				xvryd(this, this, 0, ""); 
			}
		}


		/// <summary>
		/// Used with property VerticalAlign. Defines miniscales horizontal position or alignment within the view.
		/// </summary>
		[Description("Horizontal alignment.")]		
		[DefaultValue(AlignmentHorizontal.Right)]
		public AlignmentHorizontal HorizontalAlign
		{
			get
			{
				return m_enumHorizAlign;
			}
			set
			{
				m_enumHorizAlign = value;
				xvryd(this, this, 0, ""); 
			}
		}

		/// <summary>
		/// Offset from position set by HorizontalAlign and VerticalAlign.
		/// </summary>
		[Description("Offset from position set by HorizontalAlign and VerticalAlign.")]		
		public PointIntXY Offset
		{
			get
			{				
				return m_offset;
			}
			set
			{
				SetOffset(value);
				xvryd(this, this, 0, ""); 
			}
		}

		/// <summary>
		/// Style for X dimension scale's header.
		/// </summary>
		[Description("X dimension label style.")]		
		public Titles.MiniScaleTitle LabelX
		{
			get
			{
				return m_labelX;
			}
			set
			{
				SetLabelX(value);
				xvryd(this, this, 0, ""); 
			}
		}

		/// <summary>
		/// Style for Y dimension scale's header.
		/// </summary>
		[Description("Y dimension label style.")]				
		public Titles.MiniScaleTitle LabelY
		{
			get
			{
				return m_labelY;
			}
			set
			{
				SetLabelY(value);
				xvryd(this, this, 0, ""); 
			}
		}
	}
}
