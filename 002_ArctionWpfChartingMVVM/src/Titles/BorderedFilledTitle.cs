/*
 * Extends TitleBase with a Border and a Fill, each held both in a private field and in a matching
 * dependency property. Construction runs Init, which builds a default fill and then a default
 * border and pushes each into its property with SetCurrentValue. The property-changed callbacks
 * swap the field, dispose the replaced object and re-parent the new one, and fall back to a fresh
 * default when null is assigned. SetOwner rebuilds both parts if the border is missing and
 * otherwise re-parents them. After deserialization the ARGB colour fields are recomputed from
 * their UI colour fields.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using ChartNodeCs = Arction.Wpf.ChartingMVVM.ChartNode;

namespace Arction.Wpf.ChartingMVVM.Titles
{
	/// <summary>
	/// Bordered, filled title. Used for creating titles with borders and fill.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Bordered, filled title. Used for creating titles with borders and fill.")]
	[Serializable]
	public class BorderedFilledTitle : TitleBase
	{
		/// <summary>
		/// Backing field mirrored by BorderProperty; the title owns it and disposes it when it is
		/// replaced or when the title is disposed.
		/// </summary>
		internal Border m_border;
		/// <summary>
		/// Backing field mirrored by FillProperty, with the same ownership rule as m_border.
		/// </summary>
		internal Fill m_fill;

		#region Dependency properties

		/// <summary>
		/// Gets or sets border around the object. This is a dependency property.
		/// </summary>
		[Description("Gets or sets border around the object. This is a dependency property.")]
		public Border Border
		{
			get { return GetValue(BorderProperty) as Border; }
			set { SetValue(BorderProperty, value); }
		}

		/// <summary>
		/// Gets or sets fill. This is a dependency property.
		/// </summary>
		[Description("Gets or sets fill. This is a dependency property.")]
		public Fill Fill
		{
			get { return GetValue(FillProperty) as Fill; }
			set { SetValue(FillProperty, value); }
		}

		/// <summary>
		/// The registered default is null. Each instance gets its value from CreateBorder through
		/// SetCurrentValue, so a binding or local value can still take over later.
		/// </summary>
		public static readonly DependencyProperty BorderProperty =
			DependencyProperty.Register("Border", typeof(Border), typeof(BorderedFilledTitle),
			new PropertyMetadata(null, new PropertyChangedCallback(OnBorderPropertyChanged)));
		public static readonly DependencyProperty FillProperty =
			DependencyProperty.Register("Fill", typeof(Fill), typeof(BorderedFilledTitle),
			new PropertyMetadata(null, new PropertyChangedCallback(OnFillPropertyChanged)));

		#endregion

		#region Public methods

		/// <summary>
		/// Constructor.
		/// </summary>
		public BorderedFilledTitle()
			: this(null)
		{ }

		/// <summary>
		/// Constructor.
		/// </summary>
		public BorderedFilledTitle(IChartNode owner)
			: this(owner, DefaultStyle.Title)
		{ }
		#endregion

		#region Internal methods

		/// <summary>
		/// Both public constructors end here. The style goes to TitleBase, and Init then gives the
		/// title its default fill and border.
		/// </summary>
		internal BorderedFilledTitle(IChartNode owner, DefaultStyle style)
			: base(owner, style)
		{
			Init();
		}
		#endregion

		#region Dispose

		/// <summary>
		/// Dispose resources of this instance.
		/// </summary>
		/// <param name="disposing">Whether to dispose managed resources also.</param>
		protected override void Dispose(bool disposing)
		{
			// Child objects are disposed only on the managed path, but the fields are cleared in
			// both cases so no later call reaches a disposed child.
			if (disposing)
			{
				if (m_fill != null)
					m_fill.Dispose();
				if (m_border != null)
					m_border.Dispose();
			}

			m_border = null;
			m_fill = null;

			base.Dispose(disposing);
		}
		#endregion

		#region Protected methods

		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// The non-serialized draw state is reset to NaN, and each ARGB colour used for
			// rendering is rebuilt from its serialized UI colour so the two match again.
			m_drawData = new PointD(double.NaN, double.NaN);
			m_border.m_color1 = m_border.m_color1UI.ToArgb();
			m_border.m_color2 = m_border.m_color2UI.ToArgb();
			m_fill.m_color = m_fill.m_colorUI.ToArgb();
			m_fill.m_colorGradient = m_fill.m_colorGradientUI.ToArgb();
		}
		#endregion

		#region Methods

		/// <summary>
		/// Replaces any existing fill with a semi-transparent white-to-gray fill whose style is
		/// None. Each default is written to the fill's own dependency properties before the fill is
		/// published through FillProperty. OnFillPropertyChanged then returns at once, because
		/// m_fill already equals the new value.
		/// </summary>
		protected virtual void CreateFill()
		{
			if (m_fill != null)
				m_fill.Dispose();

			m_fill = new Fill(this);
			// The ARGB field and its UI counterpart are both passed by ref, so one call sets them
			// together.
			ChartTools.FromArgbReplace(ref m_fill.m_color, ColorRD.FromArgb(120, ColorRD.White), ref m_fill.m_colorUI);
			ChartTools.FromArgbReplace(ref m_fill.m_colorGradient, ColorRD.FromArgb(120, ColorRD.Gray), ref m_fill.m_colorGradientUI);
			m_fill.m_dGradientDirection = 270;
			m_fill.m_enumStyle = RectFillStyle.None;

			m_fill.SetCurrentValue(Fill.ColorProperty, m_fill.m_color.FromArgb());
			m_fill.SetCurrentValue(Fill.GradientColorProperty, m_fill.m_colorGradient.FromArgb());
			m_fill.SetCurrentValue(Fill.GradientDirectionProperty, m_fill.m_dGradientDirection);
			m_fill.SetCurrentValue(Fill.StyleProperty, m_fill.m_enumStyle);

			SetCurrentValue(FillProperty, m_fill);
		}

		/// <summary>
		/// Follows the same pattern as CreateFill: a border of width 3 with style None and silver
		/// and black colours at alpha 180. It is published through BorderProperty only after its
		/// own properties are set.
		/// </summary>
		protected virtual void CreateBorder()
		{
			if (m_border != null)
				m_border.Dispose();

			m_border = new Border(this);
			m_border.m_style = BorderType.None;
			m_border.m_dWidth = 3;
			ChartTools.FromArgbReplace(ref m_border.m_color1, ColorRD.FromArgb(180, ColorRD.Silver), ref m_border.m_color1UI);
			ChartTools.FromArgbReplace(ref m_border.m_color2, ColorRD.FromArgb(180, ColorRD.Black), ref m_border.m_color2UI);

			m_border.SetCurrentValue(Border.StyleProperty, m_border.m_style);
			m_border.SetCurrentValue(Border.WidthProperty, m_border.m_dWidth);
			m_border.SetCurrentValue(Border.Color1Property, m_border.m_color1.FromArgb());
			m_border.SetCurrentValue(Border.Color2Property, m_border.m_color2.FromArgb());

			SetCurrentValue(BorderProperty, m_border);
		}

		/// <summary>
		/// Called from the property callback. The old border is disposed only when it is a
		/// different object. A null border is never kept: CreateBorder assigns the field first and
		/// then publishes it, so the nested callback sees an equal value and returns.
		/// </summary>
		private void SetBorder(Border border)
		{
			if (m_border != null && m_border != border)
				m_border.Dispose();

			m_border = border;
			if (m_border != null)
				m_border.SetOwner(this);
			else
				CreateBorder();
		}

		/// <summary>
		/// Unlike SetBorder, this returns early when it is given the same fill. Otherwise the old
		/// fill is disposed before the swap, and null is replaced by a default fill.
		/// </summary>
		private void SetFill(Fill fill)
		{
			if (m_fill == fill)
				return;

			if (m_fill != null)
				m_fill.Dispose();

			m_fill = fill;
			if (m_fill != null)
				m_fill.SetOwner(this);
			else
				CreateFill();
		}

		/// <summary>
		/// Creates the fill first and then the border. SetOwner treats a missing border as the sign
		/// that both parts need building.
		/// </summary>
		private void Init()
		{
			CreateFill();
			CreateBorder();
		}
		#endregion

		#region Internal methods

		/// <summary>
		/// Releases the fill's cached draw data before the base frees its own; no border data is
		/// released here.
		/// </summary>
		internal override void FreeDrawData()
		{
			if (m_fill != null)
				m_fill.DisposeDrawData();

			base.FreeDrawData();
		}

		/// <summary>
		/// Re-parents the title. If the border is null, Init builds both parts and the result is
		/// forced to true. Otherwise the result is true when the base or either child reports a
		/// change.
		/// </summary>
		internal override bool SetOwner(IChartNodeInt owner)
		{
			bool changed = base.SetOwner(owner);

			if (m_border == null)
			{
				Init();
				changed = true;
			}
			else
			{
				
				changed |= m_border.SetOwner(this);
				
				if (m_fill != null)
					changed |= m_fill.SetOwner(this);
			}

			return changed;
		}

		/// <summary>
		/// Runs on each BorderProperty change. It returns early when the field already holds the
		/// new value, which is the case when CreateBorder publishes its own border. Otherwise it
		/// swaps the border, marks the design as changed and sets the ResetChartNodes dirty flag.
		/// </summary>
		internal static void OnBorderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BorderedFilledTitle obj = d as BorderedFilledTitle;
			Border border = (Border)e.NewValue;

			if (obj.m_border == border)
				return;

			obj.SetBorder(border);
			obj.m_bDesignChanged = true;
			obj.SetDirtyFlags(Arction.Wpf.ChartingMVVM.ChartNode.eDirtyFlags.ResetChartNodes, null);
		}

		/// <summary>
		/// Mirrors OnBorderPropertyChanged for the fill; the early return covers CreateFill
		/// publishing its own fill.
		/// </summary>
		internal static void OnFillPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BorderedFilledTitle obj = d as BorderedFilledTitle;
			Fill fill = (Fill)e.NewValue;

			if (obj.m_fill == fill)
				return;

			obj.SetFill(fill);
			obj.m_bDesignChanged = true;
			obj.SetDirtyFlags(Arction.Wpf.ChartingMVVM.ChartNode.eDirtyFlags.ResetChartNodes, null);
		}
		#endregion

		#region StreamingContext

		/// <summary>
		/// Not serialized; OnDeserialized resets it to NaN.
		/// </summary>
		[NonSerialized]
		internal PointD m_drawData = new PointD(Double.NaN, Double.NaN);
		/// <summary>
		/// Offsets from the mouse position to the item's centre, set at drag start.
		/// </summary>
		[NonSerialized]
		internal int m_descentMouse, m_descentHeight;

		/// <summary>
		/// Records the drag start at the current mouse position and stores the signed offset from
		/// the mouse to the centre of m_rectItemDim. Example: a rectangle at X=100 with Width=50
		/// has its centre at 125, so a mouse at X=110 gives m_descentMouse 15. The int cast
		/// truncates a fractional centre.
		/// </summary>
		protected override void SetItemDragStartPosition()
		{
			base.SetItemDragStartPosition();

			this.m_iDragStartX = this.m_iMouseX;
			this.m_iDragStartY = this.m_iMouseY;
			this.m_descentMouse = (int)(m_rectItemDim.X + m_rectItemDim.Width / 2.0f) - this.m_iMouseX;
			this.m_descentHeight = (int)(m_rectItemDim.Y + m_rectItemDim.Height / 2.0f) - this.m_iMouseY;
		}

		/// <summary>
		/// Freezable cloning starts from the parameterless constructor, so the clone first gets its
		/// own default fill and border.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new BorderedFilledTitle();
		}
		#endregion
	}
}
