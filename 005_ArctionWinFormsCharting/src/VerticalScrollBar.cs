using System;
using System.ComponentModel;
using System.Drawing.Design;
using Arction.RenderingDefinitions;
using Arction.WinForms;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.LegendBoxes;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.ViewPie3D;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.WinForms.Charting.Views.ViewXYZ;
using Arction.WinForms.Charting.Views.View3D;
using Arction.WinForms.Charting.Views.ViewPolar;
using Arction.WinForms.Charting.Views.ViewSmith;


namespace Arction.WinForms.Charting
{
	#region VerticalScrollBar

	/// <summary>
	/// Represents a vertical scroll bar control.
	/// Values use unsigned 64-bit integer value range.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[Description("Represents a vertical scroll bar control. Values use unsigned 64-bit integer value range.")]
	public class VerticalScrollBar : ScrollBarBase
	{
		#region Internals

		internal VerticalScrollBarAlignment m_alignment = VerticalScrollBarAlignment.RightToGraph;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new instance of VerticalScrollBar.
		/// </summary>
		public VerticalScrollBar()
		{
			InitDefaults();
		}
		/// <summary>
		/// Creates a new instance of VerticalScrollBar that requires valid owner reference.
		/// </summary>
		public VerticalScrollBar(LightningChart owner)
			: base(owner)
		{
			InitDefaults();
		}

		internal VerticalScrollBar(IChartNode owner)
			: base(owner)
		{
			InitDefaults();
		}

		#endregion
		#region Destructor

		/// <summary>
		/// Releases allocated resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#endregion
		#region --- BaseOptionsClasses ---

		void InitDefaults()
		{
			
			// The gradient and symbol angles are turned by 180 degrees or set to Right relative to
			// the base defaults, so a vertical bar shades across its width and the button symbol
			// points the other way.
			this.m_backgroundFill.m_dGradientDirection = 180;

			this.m_buttonOptions.m_buttonShape.m_enumLinearGradientDirection = Direction.Right;
			this.m_buttonOptions.m_symbol.m_dAngle = 180;//CW turn on V shape to shape pointing to left

			this.m_scrollThumbOptions.m_buttonShape.m_enumLinearGradientDirection = Direction.Right;

			if (this.m_size != null)
				this.m_size.Dispose();
			// The old size object is disposed before it is replaced, because it is owned by this
			// bar. The default is 20 wide by 100 high.
			this.m_size = new SizeDoubleXY(20, 100);
		}
		#endregion

		#region Set options

		/// <summary>
		/// Alignment.
		/// </summary>
		[Description("Alignment.")]
		[DefaultValue(VerticalScrollBarAlignment.RightToGraph)]
		public VerticalScrollBarAlignment Alignment
		{
			get
			{
				return this.m_alignment;
			}
			set
			{
				this.m_alignment = value;
				// The value 512 is the flag this bar passes upward for an alignment change.
				NodeChanged(this, this, 512u, "");
			}
		}
		#endregion

	}

	#endregion
}
