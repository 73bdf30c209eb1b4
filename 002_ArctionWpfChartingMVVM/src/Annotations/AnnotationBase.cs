/*
 * Abstract base for chart annotations. It holds the serialized style and geometry state (location,
 * size, anchor, offsets, fill, border and arrow line styles, text, shadow, nib) and many
 * non-serialized render caches. Both constructors run InitializeAnnotation once. It builds the
 * default sub-objects, each owned by this annotation, and pushes them into their dependency
 * properties with SetCurrentValue. OnDeserialized rebuilds the non-serialized working state. The
 * edmm* helpers swap an owned sub-object, disposing the old one or recreating a default when given
 * null. Dispose releases every owned sub-object before the base class disposes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Views;

namespace Arction.Wpf.ChartingMVVM.Annotations
{
	/// <summary>
	/// The most generic chart annotation object.
	/// </summary>
	[Serializable]
	[System.ComponentModel.TypeConverter(typeof(GeneralTypeConverter))]
	[System.ComponentModel.Description("Annotation base class.")]
	public abstract partial class AnnotationBase : DraggableObject, IDDContainer
	{
		#region DESIGN VERSION
		/// <summary>
		/// Owner view. Only the public constructor sets it, so an annotation made with the
		/// parameterless constructor keeps it null; Dispose clears it.
		/// </summary>
		[NonSerialized]
		internal ViewBase xmifg;
		[NonSerialized]
		internal DrawData xmjrd;
		[NonSerialized]
		internal DrawData xmjre;
		[NonSerialized]
		internal DrawData xmjrf;
		[NonSerialized]
		internal DrawData xmjrg;
		[NonSerialized]
		internal DrawData xmjrh;
		[NonSerialized]
		internal DrawData xmjri;

		[NonSerialized]
		internal DrawData xmiyc;
		[NonSerialized]
		internal DrawData xmiyd;
		[NonSerialized]
		internal DrawData xmjrj;
		[NonSerialized]
		internal DrawData xmjrk;

		[NonSerialized]
		internal DrawData xmiya;
		[NonSerialized]
		internal DrawData xmiyb;
		[NonSerialized]
		internal DrawData xmjrl;
		[NonSerialized]
		internal DrawData xmjrm;

		/// <summary>
		/// These two arrays are never allocated in this class; Dispose only sets them to null.
		/// </summary>
		[NonSerialized]
		internal DrawData[] xmjrn;
		[NonSerialized]
		internal DrawData[] xmjro;

		[NonSerialized]
		internal DrawData xmjrp;
		[NonSerialized]
		internal DrawData xmjrq;
		[NonSerialized]
		internal DrawData xmjrr;
		[NonSerialized]
		internal DrawData xmjrs;

		[NonSerialized]
		internal DrawData xmjrt;
		[NonSerialized]
		internal DrawData xmjru;

		/// <summary>
		/// Two flags. A newly constructed annotation starts with both false, but OnDeserialized
		/// resets the array to { true, false }, so the two paths begin in different states.
		/// </summary>
		[NonSerialized]
		internal bool[] xmjsc = new bool[2];

		/// <summary>
		/// Starts at -1 and is set back to -1 after deserialization, as is xmjsg below.
		/// </summary>
		[NonSerialized]
		internal int xmjsf = -1;
		[NonSerialized]
		int xmjsg = -1;

		[NonSerialized]
		internal List<ryehh> xmjrv;
		[NonSerialized]
		internal List<ryehh> xmjrw;
		[NonSerialized]
		internal List<ryehh> xmjrx;
		[NonSerialized]
		internal ryehh xmjry;
		[NonSerialized]
		internal ryehh xmjrz;
		[NonSerialized]
		internal ryehh xmjsa;

		/// <summary>
		/// These row layout fields have no NonSerialized attribute, so they travel with the object.
		/// Changing the text through edmnd clears m_sRowStrings and m_iRowCount but leaves
		/// m_fRowWidths and m_fRowHeight as they are.
		/// </summary>
		internal float[] m_fRowWidths;
		internal float m_fRowHeight;
		internal int m_iRowCount;
		internal string[] m_sRowStrings;

		[NonSerialized]
		LineStyle xmjsb;
		[NonSerialized]
		internal AnnotationBase.hngsx xmjsd;
		[NonSerialized]
		internal double xmjse;
		[NonSerialized]
		internal AnnotationBase.hngsy xmjsh;
		/// <summary>
		/// The list is created here, again in InitializeAnnotation and again in OnDeserialized. The
		/// serialization formatter does not run field initializers, so this initializer alone would
		/// leave the field null after deserialization.
		/// </summary>
		[NonSerialized]
		internal List<BatchTextDrawItem> xmjto = new List<BatchTextDrawItem>();
		/// <summary>
		/// Reset to RectangleRD.Empty whenever the text changes through edmnd, and after
		/// deserialization.
		/// </summary>
		[NonSerialized]
		internal RectangleRD xmioi = RectangleRD.Empty;

		[NonSerialized]
		internal SizeFloat xmjsi;
		[NonSerialized]
		internal SizeFloat xmjsj;
		[NonSerialized]
		internal PointFloat xmjsk;
		[NonSerialized]
		internal PointFloat xmjsl;
		[NonSerialized]
		internal PointFloat xmjsm;
		[NonSerialized]
		internal PointFloat xmjsn;
		[NonSerialized]
		internal PointFloat xmjso;
		[NonSerialized]
		internal PointFloat xmjsp;
		[NonSerialized]
		internal PointFloat xmjsq;
		[NonSerialized]
		internal PointFloat xmjsr;
		[NonSerialized]
		internal PointFloat xmjss;
		[NonSerialized]
		internal PointFloat xmjst;
		[NonSerialized]
		internal PointFloat xmjsu;
		[NonSerialized]
		internal PointFloat xmjsv;

		[NonSerialized]
		internal SizeFloat xmjsw;
		[NonSerialized]
		internal SizeFloat xmjsx;
		[NonSerialized]
		internal RectangleRD xmjsy;
		[NonSerialized]
		internal RectangleRD xmjsz;
		[NonSerialized]
		internal RectangleRD xmjta;

		[NonSerialized]
		internal PointFloat xmjtb;
		[NonSerialized]
		internal PointFloat xmjtc;
		[NonSerialized]
		internal PointFloat xmjtd;
		[NonSerialized]
		internal PointFloat xmjte;

		[NonSerialized]
		internal SizeFloat xmjtf;
		[NonSerialized]
		internal SizeFloat xmjtg;
		[NonSerialized]
		internal PointFloat xmjth;
		[NonSerialized]
		internal PointFloat[] xmjti;
		[NonSerialized]
		internal PointFloat[] xmjtj;
		[NonSerialized]
		internal PointFloat[] xmjtk;
		[NonSerialized]
		internal PointFloat[] xmjtl;
		[NonSerialized]
		internal RectangleRD xmjtm;
		[NonSerialized]
		internal RectangleRD xmjtn;

		/// <summary>
		/// ARGB value of green at alpha 100. OnDeserialized recomputes it because this initializer
		/// does not run on a deserialized instance.
		/// </summary>
		[NonSerialized]
		int xmjtp = ColorRD.FromArgb(100, ColorRD.Green).ToArgb();

		[NonSerialized]
		DrawData xmjtq;
		[NonSerialized]
		DrawData xmjtr;
		[NonSerialized]
		DrawData xmjts;

		/// <summary>
		/// Serialized guard flag. InitializeAnnotation throws if it is already true and sets it as
		/// its last step, so a deserialized instance reports itself as constructed.
		/// </summary>
		bool m_bConstructed;

		/// <summary>Render box center in screen coords before dragging</summary>
		[NonSerialized]
		protected PointFloat m_pnRenderBoxCenter0;
		/// <summary>Render box center in screen coords after dragging</summary>
		[NonSerialized]
		protected PointFloat m_pnRenderBoxCenter1;

		/// <summary>
		/// Abstract geometry hooks that each concrete annotation type implements. The trailing
		/// element index defaults to 0.
		/// </summary>
		internal abstract PointFloat vpnhv(double x, double y, int elementIndex = 0);
		internal abstract PointFloat vpnhw(double x, double y, int elementIndex = 0);
		internal abstract SizeFloat vpnhy(double x, double y, int elementIndex = 0);

        internal abstract SizeFloat vpnhz();

        /// <summary>
        /// These two hooks report through a ref flag rather than a return value.
        /// </summary>
        internal abstract void vpnhx(ref bool changed);
		internal abstract void vpnia(ref bool changed);
		internal abstract void vpnib(PointFloat origin, PointFloat[] corners, SizeFloat size, PointFloat first, PointFloat second, float value1, float value2, float value3, float value4, bool apply = true);
		internal abstract bool vpnic();
		#endregion

		#region STYLE PROPERTIES

		// CoordinateSystem
		internal CoordinateSystem m_locationCoordSystem;

		// AnnotationTargetCoordinates
		internal AnnotationTargetCoordinates m_targetCoordSystem = AnnotationTargetCoordinates.AxisValues;

		/// <summary>
		/// Serialized value with a default of 1.0. The non-serialized xmjtt below also starts at
		/// 1.0 and is reset to 1 after deserialization.
		/// </summary>
		internal double m_dArrowEndAspectRatio = 1.0;

		[NonSerialized]
		internal double xmjtt = 1.0;

		[NonSerialized]
		internal PointDoubleXY xmjtu;
		[NonSerialized]
		internal PointDoubleXY xmjtv;

		[NonSerialized]
		internal PointFloat xmjtw;
		[NonSerialized]
		internal PointFloat xmjtx;

		[NonSerialized]
		internal double xmjty;
		[NonSerialized]
		internal double xmjtz;

		/// <summary>
		/// The handler delegates are not serialized, so every subscription is null on a
		/// deserialized instance and must be added again.
		/// </summary>
		[NonSerialized]
		AnnotationBase.AnchorAdjustedByUserEventHandler xmjua;
		[NonSerialized]
		AnnotationBase.LocationRelativeOffsetChangedByUserEventHandler xmjub;
		[NonSerialized]
		AnnotationBase.LocationScreenCoordinatesChangedByUserEventHandler xmjuc;
		[NonSerialized]
		AnnotationBase.RotatedByUserEventHandler xmjud;
		#endregion

		#region ANCHOR POINT
		internal AnnotationNibStyle m_nibStyle;
		internal PointDoubleXY m_pnAnchor;
		#endregion

		#region POINTS
		internal PointDoubleXY m_pnLocationScreenCoords;
		internal PointDoubleXY m_targetScreenCoord;
		internal AnnotationStyle m_style = AnnotationStyle.RectangleArrow;
		#endregion

		#region SIZES
		internal PointDoubleXY m_pnLocationRelativeOffset;
		internal AnnotationTextStyle m_textStyle;
		internal SizeDoubleXY m_sizeScreenCoords;
		internal ArrowStyle m_arrowStyleBegin;
		internal ArrowStyle m_arrowStyleEnd = ArrowStyle.Arrow;
		#endregion

		#region FILLS
		internal Fill m_fill;
		// Fill
		internal Fill m_fillBorder;
		internal Shadow m_shadow;
		#endregion

		#region LINE WIDTHS
		internal LineStyle m_lineStyleBorder;
		internal LineStyle m_lineStyleArrow;
		#endregion

		internal double m_dAngle;
		internal bool m_bLayerGrouping;
		internal bool m_bAllowRotateByMouse = true;
		internal bool m_bAllowAnchorAdjustByMouse = true;
		internal bool m_bAllowResizeByMouse = true;
		internal bool m_bAllowTargetMoveByMouse = true;

		#region BORDER
		internal bool m_bBorderVisible = true;
		#endregion

		#region TEXT
		/// <summary>
		/// Default text taken from the string table. The public constructor replaces it with a
		/// different entry before initialization.
		/// </summary>
		internal string m_strText = ryehn.relyo(87116);
		#endregion

		internal int m_iAutoSizePadding = 12;
		internal int m_iCornerRoundRadius = 10;

		#region DESIGN VERSION
		/// <summary>
		/// Constructor without an owner view. xmifg stays null, while all default sub-objects are
		/// still created by InitializeAnnotation.
		/// </summary>
		internal AnnotationBase()
		{
			InitializeAnnotation();
		}

		/// <summary>
		/// Creates an annotation owned by the given view.
		/// </summary>
		/// <param name="owner">Owner view.</param>
		public AnnotationBase(ViewBase owner) : base(owner)
		{
			// base(owner) has already run at this point. The text is set before
			// InitializeAnnotation so the defaults are built after it.
			m_strText = ryehn.relyo(87121);
			xmifg = owner;
			InitializeAnnotation();
		}

		/// <summary>Creates the default size in screen coordinates.</summary>
		void CreateDefaultSizeScreenCoords()
		{
			// Each CreateDefault* method follows the same pattern: dispose any previous instance,
			// create a new one owned by this annotation, then publish it with SetCurrentValue. The
			// defaults here are 100 x 50 screen units.
			if (m_sizeScreenCoords != null) m_sizeScreenCoords.Dispose();
			m_sizeScreenCoords = new SizeDoubleXY(this, 100, 50);
			this.SetCurrentValue(SizeScreenCoordsProperty, m_sizeScreenCoords);
		}

		/// <summary>Creates the default location in screen coordinates.</summary>
		void CreateDefaultLocationScreenCoords()
		{
			if (m_pnLocationScreenCoords != null) m_pnLocationScreenCoords.Dispose();
			// Default location is (150, 50) in screen coordinates.
			m_pnLocationScreenCoords = new PointDoubleXY(this, 150, 50);
			this.SetCurrentValue(LocationScreenCoordsProperty, m_pnLocationScreenCoords);
		}

		/// <summary>Creates the default anchor point.</summary>
		void CreateDefaultAnchor()
		{
			if (m_pnAnchor != null) m_pnAnchor.Dispose();
			// Default anchor is (0.5, 0.5).
			m_pnAnchor = new PointDoubleXY(this, 0.5, 0.5);
			this.SetCurrentValue(AnchorProperty, m_pnAnchor);
		}

		/// <summary>
		/// Both gradient colors share the given alpha. With 255 the fill is an opaque linear
		/// gradient from RGB (255, 255, 192) to (255, 128, 0).
		/// </summary>
		void CreateDefaultFill(int alpha)
		{
			if (m_fill != null) m_fill.Dispose();
			m_fill = new Fill(this);

			// ChartTools.xjast receives both the UI color field and the fill's internal field by
			// reference, so it can write either one.
			ChartTools.xjast(ref m_fill.m_colorUI, ExtensionsClass.jdozb(ColorRD.FromArgb(alpha, 255, 255, 192)), ref m_fill.xmhzk);
			ChartTools.xjast(ref m_fill.m_colorGradientUI, ExtensionsClass.jdozb(ColorRD.FromArgb(alpha, 255, 128, 0)), ref m_fill.xmhzo);

			m_fill.m_enumGradientFillType = GradientFill.Linear;

			// The raw fields are mirrored into the fill's own dependency properties before the
			// fill itself is assigned to FillProperty.
			m_fill.SetCurrentValue(Fill.ColorProperty, m_fill.m_colorUI);
			m_fill.SetCurrentValue(Fill.GradientColorProperty, m_fill.m_colorGradientUI);
			m_fill.SetCurrentValue(Fill.GradientFillProperty, m_fill.m_enumGradientFillType);

			this.SetCurrentValue(FillProperty, m_fill);
		}

		/// <summary>
		/// The border defaults to width 2 with normal antialiasing.
		/// </summary>
		void CreateDefaultBorderLineStyle()
		{
			// Border
			if (m_lineStyleBorder != null) m_lineStyleBorder.Dispose();
			m_lineStyleBorder = new LineStyle(this);
			ChartTools.xjasu(ref m_lineStyleBorder.xmhzk, ExtensionsClass.jdoza(DefaultColors.srgjx), ref m_lineStyleBorder.m_colorUI);
			m_lineStyleBorder.m_dWidth = 2;
			m_lineStyleBorder.m_enumAntiAliasing = LineAntialias.Normal;

			m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, m_lineStyleBorder.m_colorUI);
			m_lineStyleBorder.SetCurrentValue(LineStyle.WidthProperty, m_lineStyleBorder.m_dWidth);
			m_lineStyleBorder.SetCurrentValue(LineStyle.AntiAliasingProperty, m_lineStyleBorder.m_enumAntiAliasing);

			this.SetCurrentValue(BorderLineStyleProperty, m_lineStyleBorder);

			// A second, ownerless line style, white and 1 wide. It is not published through any
			// property and is not serialized.
			if (xmjsb != null) xmjsb.Dispose();
			xmjsb = new LineStyle();
			ChartTools.xjasu(ref xmjsb.xmhzk, ColorRD.White, ref xmjsb.m_colorUI);
			xmjsb.m_dWidth = 1;
		}

		void CreateDefaultTextStyle()
		{
			if (m_textStyle != null) m_textStyle.Dispose();
			// The text style is built with ryeao.qspkg, and its text shadow is then switched off
			// and published.
			m_textStyle = new AnnotationTextStyle(this, ryeao.qspkg);
			m_textStyle.m_shadow.m_style = TextShadowStyle.Off;
			m_textStyle.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_textStyle.m_shadow.m_style);
			this.SetCurrentValue(TextStyleProperty, m_textStyle);
		}

		void CreateDefaultNibStyle()
		{
			if (m_nibStyle != null) m_nibStyle.Dispose();
			m_nibStyle = new AnnotationNibStyle(this);
			this.SetCurrentValue(NibStyleProperty, m_nibStyle);
		}

		void CreateDefaultArrowLineStyle()
		{
			if (m_lineStyleArrow != null) m_lineStyleArrow.Dispose();
			m_lineStyleArrow = new LineStyle(this);
			// The arrow line uses a different default color from the border and is 3 wide.
			ChartTools.xjasu(ref m_lineStyleArrow.xmhzk, ExtensionsClass.jdoza(DefaultColors.srgjy), ref m_lineStyleArrow.m_colorUI);
			m_lineStyleArrow.m_dWidth = 3;
			m_lineStyleArrow.m_enumAntiAliasing = LineAntialias.Normal;

			m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, m_lineStyleArrow.m_colorUI);
			m_lineStyleArrow.SetCurrentValue(LineStyle.WidthProperty, m_lineStyleArrow.m_dWidth);
			m_lineStyleArrow.SetCurrentValue(LineStyle.AntiAliasingProperty, m_lineStyleArrow.m_enumAntiAliasing);

			this.SetCurrentValue(ArrowLineStyleProperty, m_lineStyleArrow);
		}

		void CreateDefaultShadow()
		{
			if (m_shadow != null) m_shadow.Dispose();
			m_shadow = new Shadow(this);
			// The raw X and Y offsets (3, 3) are written first, and uamra is called only after
			// both are set.
			m_shadow.m_offset.m_iX = 3;
			m_shadow.m_offset.m_iY = 3;
			m_shadow.m_offset.uamra();
			this.SetCurrentValue(ShadowProperty, m_shadow);
		}

		void CreateDefaultLocationRelativeOffset()
		{
			if (m_pnLocationRelativeOffset != null) m_pnLocationRelativeOffset.Dispose();
			// Default relative offset is (0, -60). The target screen coordinate defaults to (0, 0)
			// below.
			m_pnLocationRelativeOffset = new PointDoubleXY(this, 0, -60);
			this.SetCurrentValue(LocationRelativeOffsetProperty, m_pnLocationRelativeOffset);
		}
		void CreateDefaultTargetScreenCoords()
		{
			if (m_targetScreenCoord != null) m_targetScreenCoord.Dispose();
			m_targetScreenCoord = new PointDoubleXY(this, 0, 0);
			this.SetCurrentValue(TargetScreenCoordsProperty, m_targetScreenCoord);
		}

		/// <summary>
		/// Setter pattern shared by edmmt through edmnc. The old object is disposed only when a
		/// different instance is passed, so assigning the current instance again does not dispose
		/// it. A non-null value is attached with yspxo(this). For example, null first disposes the
		/// old nib, stores null, and then CreateDefaultNibStyle finds null, skips its own dispose
		/// and builds a fresh default.
		/// </summary>
		void edmms(AnnotationNibStyle value)
		{
			if (m_nibStyle != null && m_nibStyle != value) m_nibStyle.Dispose();
			m_nibStyle = value;
			if (m_nibStyle != null) m_nibStyle.yspxo(this);
			else CreateDefaultNibStyle();
		}

		void edmmt(PointDoubleXY value)
		{
			if (m_pnAnchor != null && m_pnAnchor != value) m_pnAnchor.Dispose();
			m_pnAnchor = value;
			if (m_pnAnchor != null) m_pnAnchor.yspxo(this);
			else CreateDefaultAnchor();
		}

		void edmmu(PointDoubleXY value)
		{
			if (m_pnLocationScreenCoords != null && m_pnLocationScreenCoords != value) m_pnLocationScreenCoords.Dispose();
			m_pnLocationScreenCoords = value;
			if (m_pnLocationScreenCoords != null) m_pnLocationScreenCoords.yspxo(this);
			else CreateDefaultLocationScreenCoords();
		}

		void edmmv(PointDoubleXY value)
		{
			if (m_targetScreenCoord != null && m_targetScreenCoord != value) m_targetScreenCoord.Dispose();
			m_targetScreenCoord = value;
			if (m_targetScreenCoord != null) m_targetScreenCoord.yspxo(this);
			else CreateDefaultTargetScreenCoords();
		}

		void edmmw(PointDoubleXY value)
		{
			if (m_pnLocationRelativeOffset != null && m_pnLocationRelativeOffset != value) m_pnLocationRelativeOffset.Dispose();
			m_pnLocationRelativeOffset = value;
			if (m_pnLocationRelativeOffset != null) m_pnLocationRelativeOffset.yspxo(this);
			else CreateDefaultLocationRelativeOffset();
		}

		void edmmx(AnnotationTextStyle value)
		{
			if (m_textStyle != null && m_textStyle != value) m_textStyle.Dispose();
			m_textStyle = value;
			if (m_textStyle != null) m_textStyle.yspxo(this);
			else CreateDefaultTextStyle();
		}

		void edmmy(SizeDoubleXY value)
		{
			if (m_sizeScreenCoords != null && m_sizeScreenCoords != value) m_sizeScreenCoords.Dispose();
			m_sizeScreenCoords = value;
			if (m_sizeScreenCoords != null) m_sizeScreenCoords.yspxo(this);
			else CreateDefaultSizeScreenCoords();
		}

		void edmmz(Fill value)
		{
			// A null fill is replaced by the opaque default (alpha 255).
			if (m_fill != null && m_fill != value) m_fill.Dispose();
			m_fill = value;
			if (m_fill != null) m_fill.yspxo(this);
			else CreateDefaultFill(255);
		}

		void edmna(Shadow value)
		{
			if (m_shadow != null && m_shadow != value) m_shadow.Dispose();
			m_shadow = value;
			if (m_shadow != null) m_shadow.yspxo(this);
			else CreateDefaultShadow();
		}

		void edmnb(LineStyle value)
		{
			if (m_lineStyleBorder != null && m_lineStyleBorder != value) m_lineStyleBorder.Dispose();
			m_lineStyleBorder = value;
			if (m_lineStyleBorder != null) m_lineStyleBorder.yspxo(this);
			else CreateDefaultBorderLineStyle();
		}

		void edmnc(LineStyle value)
		{
			if (m_lineStyleArrow != null && m_lineStyleArrow != value) m_lineStyleArrow.Dispose();
			m_lineStyleArrow = value;
			if (m_lineStyleArrow != null) m_lineStyleArrow.yspxo(this);
			else CreateDefaultArrowLineStyle();
		}

		/// <summary>
		/// Storing new text drops the cached row strings, row count and the rectangle xmioi.
		/// </summary>
		void edmnd(string text)
		{
			m_strText = text;
			m_sRowStrings = null;
			m_iRowCount = 0;
			xmioi = RectangleRD.Empty;
		}


		/// <summary>
		/// Runs once per instance from either constructor. The m_bConstructed check makes a second
		/// call throw.
		/// </summary>
		void InitializeAnnotation()
		{
			if (m_bConstructed) throw new Exception(ryehn.relyo(87078));

			CreateDefaultSizeScreenCoords();
			CreateDefaultLocationScreenCoords();
			CreateDefaultAnchor();

			// Fill
			CreateDefaultFill(255);

			CreateDefaultBorderLineStyle();
			CreateDefaultTextStyle();
			CreateDefaultNibStyle();
			CreateDefaultArrowLineStyle();

			m_arrowStyleBegin = ArrowStyle.Circle;
			m_arrowStyleEnd = ArrowStyle.Arrow;

			CreateDefaultShadow();

			// Secondary dragging starts from DraggableObject.fginp.ikist.
			m_bAllowSecondaryDragging = DraggableObject.fginp.ikist;

			xmjss = default(PointFloat);
			// This point starts at (float.MinValue, float.MinValue) while its neighbours start at
			// (0, 0). OnDeserialized sets the same values.
			xmjst = new PointFloat(float.MinValue, float.MinValue);
			xmjsu = default(PointFloat);
			xmjsv = default(PointFloat);

			// Four-point arrays, recreated after deserialization and set to null in Dispose.
			xmjti = new PointFloat[4];
			xmjtj = new PointFloat[4];
			xmjtk = new PointFloat[4];
			xmjtl = new PointFloat[4];

			// Fill
			m_fillBorder = new Fill((IChartNode)null);
			ChartTools.xjasu(ref m_fillBorder.xmhzk, ColorRD.White, ref m_fillBorder.m_colorUI);
			m_fillBorder.m_enumStyle = RectFillStyle.ColorOnly;
			m_fillBorder.m_enumGradientFillType = GradientFill.Solid;

			CreateDefaultLocationRelativeOffset();
			CreateDefaultTargetScreenCoords();

			xmjto = new List<BatchTextDrawItem>();

			// The arrow ends default to a circle at the start and an arrow at the end. They are
			// published to their properties only after every sub-object exists.
			this.SetCurrentValue(ArrowStyleBeginProperty, m_arrowStyleBegin);
			this.SetCurrentValue(ArrowStyleEndProperty, m_arrowStyleEnd);

			xmjtu = new PointDoubleXY();
			xmjtv = new PointDoubleXY();

			// Set last, so an exception earlier in this method leaves the flag false.
			m_bConstructed = true;
		}

		/// <summary>
		/// Deserialization skips constructors and field initializers, so every NonSerialized field
		/// would otherwise be null or zero. This method restores them. Serialized members such as
		/// the fill, the line styles and m_bConstructed come back from the stream instead.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			xmjtu = new PointDoubleXY();

			xmjsc = new bool[] { true, false };
			xmjtt = 1;
			// After deserialization these two enum fields get explicit members. A constructed
			// instance keeps their default values instead.
			xmjsd = AnnotationBase.hngsx.ngmqp;
			xmjsf = -1;
			xmjsg = -1;
			xmjtu = new PointDoubleXY();
			xmjsh = AnnotationBase.hngsy.rdvyz;
			xmjto = new List<BatchTextDrawItem>();
			xmioi = Arction.RenderingDefinitions.RectangleRD.Empty;
			xmjss = default(PointFloat);
			xmjst = new PointFloat(float.MinValue, float.MinValue);
			xmjsu = default(PointFloat);
			xmjsv = default(PointFloat);
			xmjti = new PointFloat[4];
			xmjtj = new PointFloat[4];
			xmjtk = new PointFloat[4];
			xmjtl = new PointFloat[4];
			xmjtp = ColorRD.FromArgb(100, ColorRD.Green).ToArgb();
			xmjtu = new PointDoubleXY();
			xmjtv = new PointDoubleXY();
		}

		#endregion

		/// <summary>
		/// Changes the drawing order of the annotation.
		/// </summary>
		/// <param name="action"><see cref="OrderChangeAction"/>.</param>
		public void ChangeOrder(OrderChangeAction action)
		{
			// Forwards the request to yspxn with this annotation as both object arguments, the
			// 0x2000u code and the action's name as text.
			yspxn(this, this, 0x2000u, action.ToString());
		}

		/// <summary>
		/// Called when disposing the annotation.
		/// </summary>
		/// <param name="disposing"><see cref="bool"/>.</param>
		protected override void Dispose(bool disposing)
		{
			// Owned sub-objects are disposed only when disposing is true. The references below are
			// cleared in either case.
			if (disposing)
			{
				if (m_pnAnchor != null) m_pnAnchor.Dispose();
				if (xmjtu != null) xmjtu.Dispose();
				if (m_pnLocationRelativeOffset != null) m_pnLocationRelativeOffset.Dispose();
				if (m_pnLocationScreenCoords != null) m_pnLocationScreenCoords.Dispose();
				if (xmjtv != null) xmjtv.Dispose();
				if (m_targetScreenCoord != null) m_targetScreenCoord.Dispose();
				if (m_sizeScreenCoords != null) m_sizeScreenCoords.Dispose();

				if (m_fill != null) m_fill.Dispose();
				if (m_fillBorder != null) m_fillBorder.Dispose();
				if (m_lineStyleArrow != null) m_lineStyleArrow.Dispose();
				if (m_lineStyleBorder != null) m_lineStyleBorder.Dispose();

				// The batch text item list is passed to ExtensionsClass.jdpbf before the reference
				// is dropped.
				if (xmjto != null) ExtensionsClass.jdpbf(xmjto);

				if (xmjsb != null) xmjsb.Dispose();
				if (m_nibStyle != null) m_nibStyle.Dispose();
				if (m_shadow != null) m_shadow.Dispose();
				if (m_textStyle != null) m_textStyle.Dispose();

				// Releases the three text DrawData fields. Outside the disposing branch the same
				// fields are only set to null further down.
				DisposeTextDrawData();
			}

			m_pnLocationScreenCoords = null;
			m_pnLocationRelativeOffset = null;
			m_pnAnchor = null;
			m_targetScreenCoord = null;
			m_sizeScreenCoords = null;

			// Called with the disposing flag, followed by edmnf for indices 0 and 1, before the
			// arrays and styles are released.
			edmqe(disposing);
			edmnf(0, disposing);
			edmnf(1, disposing);

			xmjtk = null;
			xmjtl = null;
			xmjti = null;
			xmjtj = null;
			xmjrn = null;
			xmjro = null;

			m_fill = null;
			m_fillBorder = null;

			m_lineStyleArrow = null;
			m_lineStyleBorder = null;

			xmjto = null;

			xmjsb = null;
			m_nibStyle = null;
			xmifg = null;
			m_shadow = null;
			m_textStyle = null;
			xmjtr = null;
			xmjts = null;
			xmjtq = null;

			// The base class is disposed last, after every field of this class has been released
			// or cleared.
			base.Dispose(disposing);
		}

		/// <summary>
		/// Each of the three DrawData fields is passed to ExtensionsClass.jdpbv and then set to
		/// null. Dispose calls this only when disposing is true.
		/// </summary>
		void DisposeTextDrawData()
		{
			ExtensionsClass.jdpbv(xmjtr);
			ExtensionsClass.jdpbv(xmjts);
			ExtensionsClass.jdpbv(xmjtq);
			xmjtr = null;
			xmjts = null;
			xmjtq = null;
		}
	}
}
