/*
 * Abstract Smith-chart axis that maps complex values (real, imaginary) to chart coordinates and
 * back, keeps the grid options for the real and imaginary grids, and keeps an angular tick style.
 * Values are divided by ReferenceValue to normalize them, mapped onto a unit circle by
 * ImpedanceToUnitCircle, and then passed to the owning view for pixel placement; CoordToValue runs
 * the same path in reverse. Dependency-property callbacks copy new values into backing fields
 * through the Apply methods, set rebuild flags such as xmjna, and call NotifyView. Mouse drags
 * over the scale nib or the diameter axis line rescale ReferenceValue relative to its value when
 * the press started.
 */
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Views.ViewRound;
using Arction.Wpf.ChartingMVVM.Views.ViewSmith;
using System.Windows;
using ryehn = Arction.Wpf.ChartingMVVM.srgji;
using System.Runtime.Serialization;
using System.Threading;
#pragma warning disable 1591
namespace Arction.Wpf.ChartingMVVM.Axes
{
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Base class for smith axes.")]
	public abstract class AxisSmithBase : AxisRoundBase
	{
		/// <summary>
		/// Owner typed as a Smith view; coordinate conversion throws when this is null, and yspxo
		/// reassigns it whenever the axis is re-parented.
		/// </summary>
		internal ViewSmithBase m_View;
		internal AxisTickStyleRound m_AngularTickStyle;
		/// <summary>
		/// Value that OnDeserialized restores into the drag baseline.
		/// </summary>
		internal const double m_dRefValueDefault = 50;
		protected bool m_bDrawGridOutside;
		internal GridOptionsSmith m_GridOptionsReal;
		internal GridOptionsSmith m_GridOptionsImg;
		/// <summary>
		/// The draw-data and label caches below are render-time only, so they are excluded from
		/// serialization and rebuilt after FreeDrawData sets the dirty flags.
		/// </summary>
		[NonSerialized]
		internal DrawData m_realAxisDrawData;
		[NonSerialized]
		internal DrawData m_imgAxisDrawData;
		[NonSerialized]
		internal List<DrawData> m_realGridDrawData;
		[NonSerialized]
		internal List<DrawData> m_imgGridDrawData;
		[NonSerialized]
		internal List<BatchTextDrawItem> m_realLabelItems;
		[NonSerialized]
		internal List<BatchTextDrawItem> m_imgLabelItems;
		[NonSerialized]
		private const GridTypeSmith m_DefaultGridType = GridTypeSmith.Distance;
		private GridTypeSmith m_GridType;
		private const double m_dDefaultGridSpacing = 80;
		private const bool m_bDefaultShowAbsoluteValues = true;
		[NonSerialized]
		private RangeChangedEventHandler m_rangeChanged;
		/// <summary>
		/// Divisor used to normalize values; when it is set through ReferenceValue,
		/// OnReferenceValueChanged keeps it at 1E-08 or above.
		/// </summary>
		protected internal double m_dRefValue = 50;
		[NonSerialized]
		private double m_dRefValueAtDragStart = 50;
		private double m_dGridSpacing = 80;
		protected bool m_bShowAbsValues = true;
		/// <summary>
		/// The base constructor receives the owner first; the cast then keeps a Smith-typed
		/// reference to it.
		/// </summary>
		protected AxisSmithBase(ViewSmithBase owner)
			: base(owner)
		{
			m_View = (ViewSmithBase)owner;
		}
		protected AxisSmithBase()
		{
		}
		/// <summary>
		/// The tick style and both grid options must exist before base.Construct runs, and the real
		/// grid must exist before the imaginary one because its color is copied. SetCurrentValue
		/// publishes them without replacing any binding or local value source.
		/// </summary>
		protected override void Construct()
		{
			CreateAngularTickStyle();
			CreateGridOptionsReal();
			CreateGridOptionsImg();
			SetCurrentValue(AngularTickStyleProperty, m_AngularTickStyle);
			SetCurrentValue(GridRealProperty, m_GridOptionsReal);
			SetCurrentValue(GridImgProperty, m_GridOptionsImg);
			base.Construct();
		}
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Non-serialized fields are not restored by deserialization and field initializers do
			// not run, so the drag baseline is reset here explicitly.
			m_dRefValueAtDragStart = m_dRefValueDefault;
		}
		protected override void Dispose(bool disposing)
		{
			// Child objects are disposed only on an explicit dispose, but the references are
			// cleared in both paths so nothing is reached after disposal.
			if (disposing)
			{
				if (m_realLabelItems != null)
				{
					ExtensionsClass.jdpbf(m_realLabelItems);
				}
				if (m_imgLabelItems != null)
				{
					ExtensionsClass.jdpbf(m_imgLabelItems);
				}
				if (m_AngularTickStyle != null)
				{
					m_AngularTickStyle.Dispose();
				}
				if (m_GridOptionsReal != null)
				{
					m_GridOptionsReal.Dispose();
				}
				if (m_GridOptionsImg != null)
				{
					m_GridOptionsImg.Dispose();
				}
			}
			m_realLabelItems = null;
			m_imgLabelItems = null;
			m_GridOptionsReal = null;
			m_GridOptionsImg = null;
			m_cursorAxisDrag = null;
			m_AngularTickStyle = null;
			base.Dispose(disposing);
		}
		protected override void CreateLabelsFont()
		{
			// The previous font wrapper is disposed before it is replaced, and the new wrapper is
			// pushed into LabelsFontProperty so the property getter returns the live object.
			m_labelsFont = ryeap.npvxz(ryeao.qspkn);
			if (m_labelsFontRef != null)
			{
				m_labelsFontRef.Dispose();
			}
			m_labelsFontRef = ExtensionsClass.jdpdx(m_labelsFont, this);
			SetCurrentValue(LabelsFontProperty, m_labelsFontRef);
		}
		private void CreateAngularTickStyle()
		{
			if (m_AngularTickStyle != null)
			{
				m_AngularTickStyle.Dispose();
			}
			// Defaults are an 8-unit line length, the default color and Near alignment; the fields
			// are mirrored into the tick style's dependency properties so its getters match what
			// is drawn.
			m_AngularTickStyle = new AxisTickStyleRound(this);
			m_AngularTickStyle.m_iLineLength = 8;
			ChartTools.xjast(ref m_AngularTickStyle.m_colorUI, DefaultColors.srgjq, ref m_AngularTickStyle.xmhzk);
			m_AngularTickStyle.m_enumAlignment = Alignment.Near;
			m_AngularTickStyle.SetCurrentValue(AxisTickStyle.LineLengthProperty, m_AngularTickStyle.m_iLineLength);
			m_AngularTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, m_AngularTickStyle.m_colorUI);
			m_AngularTickStyle.SetCurrentValue(AxisTickStyle.AlignmentProperty, m_AngularTickStyle.m_enumAlignment);
			SetCurrentValue(AngularTickStyleProperty, m_AngularTickStyle);
		}
		protected virtual void CreateGridOptionsReal()
		{
			if (m_GridOptionsReal != null)
			{
				m_GridOptionsReal.Dispose();
			}
			m_GridOptionsReal = new GridOptionsSmith(this);
			// The real grid uses the default color with a third of its alpha, e.g. alpha 255
			// becomes 85 through integer division.
			ColorRD light = ColorRD.FromArgb(DefaultColors.srgjq.A / 3, DefaultColors.srgjq.R, DefaultColors.srgjq.G, DefaultColors.srgjq.B);
			ChartTools.xjasu(ref m_GridOptionsReal.xmhzk, light, ref m_GridOptionsReal.m_colorUI);
		}
		protected virtual void CreateGridOptionsImg()
		{
			if (m_GridOptionsImg != null)
			{
				m_GridOptionsImg.Dispose();
			}
			m_GridOptionsImg = new GridOptionsSmith(this);
			// Copies the real grid's color, so this requires m_GridOptionsReal to be non-null when
			// it runs.
			ChartTools.xjasu(ref m_GridOptionsImg.xmhzk, m_GridOptionsReal.xmhzk, ref m_GridOptionsImg.m_colorUI);
		}
		protected override void CreateGridOptionsAngular()
		{
			base.CreateGridOptionsAngular();
			// The angular grid keeps a quarter of its inherited alpha (255 becomes 63) and starts
			// hidden.
			ChartTools.xjasu(ref m_gridOptionsAngular.xmhzk, ColorRD.FromArgb(m_gridOptionsAngular.xmhzk.A / 4, m_gridOptionsAngular.xmhzk), ref m_gridOptionsAngular.m_colorUI);
			m_gridOptionsAngular.Visible = false;
		}
		internal override void FreeDrawData()
		{
			// Both flags are set so the next render rebuilds the axis and the grid; the caches are
			// then released and nulled before the base class frees its own data.
			xmjmz = true;
			xmjna = true;
			ExtensionsClass.jdpbv(m_realAxisDrawData);
			m_realAxisDrawData = null;
			ExtensionsClass.jdpbv(m_imgAxisDrawData);
			m_imgAxisDrawData = null;
			DrawData.Dispose(m_realGridDrawData);
			DrawData.Dispose(m_imgGridDrawData);
			m_realGridDrawData = null;
			m_imgGridDrawData = null;
			DrawData.DisposeAndNull(ref xmjnc);
			DrawData.DisposeAndNull(ref xmjnf);
			base.FreeDrawData();
		}
		internal override void yspxn(object sender, object changedObject, uint changeFlags, string propertyName)
		{
			// A change to the angular tick style makes the cached xmjnd invalid, so it is released
			// and NeedsGridRebuild later reports true while tick marks are visible.
			if (changedObject == m_AngularTickStyle)
			{
				xmjmz = true;
				ExtensionsClass.jdpbv(xmjnd);
				xmjnd = null;
			}
			if (sender == (object)m_scaleNib)
			{
				xmjmz = true;
			}
			// The change is forwarded with this axis as the sender, whatever object raised it.
			base.yspxn(this, changedObject, changeFlags, propertyName);
		}
		internal bool NeedsGridRebuild
		{
			get
			{
				// True when xmjna is set, when either grid's gridline settings are dirty, when
				// visible angular ticks have no cached xmjnd, or when angular labels are visible
				// without a cached xmjnc; otherwise false.
				if (!xmjna)
				{
					if (m_GridOptionsReal == null || !m_GridOptionsReal.m_bIsGridlineSettingsDirty)
					{
						if (m_GridOptionsImg == null || !m_GridOptionsImg.m_bIsGridlineSettingsDirty)
						{
							if (m_AngularTickStyle == null || !m_AngularTickStyle.Visible || xmjnd != null)
							{
								return m_bAngularLabelsVisible & xmjnc == null;
							}
						}
					}
				}
				return true;
			}
		}
		private void ApplyReferenceValue(double value)
		{
			// Setting the same value does nothing; otherwise RangeChanged listeners run first, and
			// only if handled is still false is a change with flag 128 propagated through yspxn.
			if (m_dRefValue != value)
			{
				m_dRefValue = value;
				bool handled = false;
				RaiseRangeChanged(ref handled);
				if (!handled)
				{
					yspxn(this, this, 128, "");
				}
			}
		}
		private void ApplyShowAbsoluteValues(bool value)
		{
			// Stores the value without comparing it to the old one and always marks the grid for
			// rebuild.
			m_bShowAbsValues = value;
			xmjna = true;
		}
		private bool ApplyGridOptionsReal(GridOptionsSmith value)
		{
			// A null value rebuilds the default grid options; a new object replaces and disposes
			// the old one and is attached to this axis. Returns true only when the reference
			// changed.
			if (m_GridOptionsReal != value)
			{
				if (value == null)
				{
					CreateGridOptionsReal();
				}
				else
				{
					if (m_GridOptionsReal != null)
					{
						m_GridOptionsReal.Dispose();
					}
					m_GridOptionsReal = value;
					if (m_GridOptionsReal != null)
					{
						m_GridOptionsReal.yspxo(this);
					}
				}
				return true;
			}
			return false;
		}
		private bool ApplyGridOptionsImg(GridOptionsSmith value)
		{
			// Same contract as ApplyGridOptionsReal; the null branch copies the real grid's color,
			// so the real grid options must exist.
			if (m_GridOptionsImg != value)
			{
				if (value == null)
				{
					CreateGridOptionsImg();
				}
				else
				{
					if (m_GridOptionsImg != null)
					{
						m_GridOptionsImg.Dispose();
					}
					m_GridOptionsImg = value;
					if (m_GridOptionsImg != null)
					{
						m_GridOptionsImg.yspxo(this);
					}
				}
				return true;
			}
			return false;
		}
		private bool ApplyAngularTickStyle(AxisTickStyleRound value)
		{
			// Returns true only when a different, non-null style was attached to this axis;
			// setting null clears the field and returns false.
			if (m_AngularTickStyle == value)
			{
				return false;
			}
			m_AngularTickStyle = value;
			if (m_AngularTickStyle != null)
			{
				m_AngularTickStyle.yspxo(this);
				return true;
			}
			return false;
		}
		private bool ApplyGridType(GridTypeSmith value)
		{
			// Any change of grid type marks the grid for rebuild.
			if (m_GridType != value)
			{
				m_GridType = value;
				xmjna = true;
				return true;
			}
			return false;
		}
		private bool ApplyGridSpacing(double value)
		{
			// Spacing marks the grid for rebuild only while GridType is Distance; under other
			// types the value is stored and used later.
			if (m_dGridSpacing != value)
			{
				m_dGridSpacing = value;
				if (m_GridType == GridTypeSmith.Distance)
				{
					xmjna = true;
				}
				return true;
			}
			return false;
		}
		private bool ApplyDrawGridOutside(bool value)
		{
			// Stores the inverse of ClipGridInsideGraph and marks the grid for rebuild when it
			// changes.
			if (value != m_bDrawGridOutside)
			{
				m_bDrawGridOutside = value;
				xmjna = true;
				return true;
			}
			return false;
		}
		[Description("Event to format Real as a custom string.")]
		public event SupplyCustomRealStringEventHandler SupplyCustomRealString;
		[Description("Event to format imaginary value as a custom string.")]
		public event SupplyCustomImgStringEventHandler SupplyCustomImgString;
		[Description("The delegate to use for handlers that receive the SupplyCustomImgString event.")]
		public delegate void SupplyCustomImgStringEventHandler(object sender, SupplyCustomImgStringEventArgs e);
		/// <summary>
		/// Raises SupplyCustomImgString with this axis as the sender; the o argument is ignored.
		/// </summary>
		protected void AxisEventToString(object o, SupplyCustomImgStringEventArgs args)
		{
			if (SupplyCustomImgString != null)
			{
				SupplyCustomImgString(this, args);
			}
		}
		[Description("The delegate to use for handlers that receive the SupplyCustomRealString event.")]
		public delegate void SupplyCustomRealStringEventHandler(object sender, SupplyCustomRealStringEventArgs e);
		/// <summary>
		/// Real-value overload of the same pattern, raising SupplyCustomRealString.
		/// </summary>
		protected void AxisEventToString(object o, SupplyCustomRealStringEventArgs args)
		{
			if (SupplyCustomRealString != null)
			{
				SupplyCustomRealString(this, args);
			}
		}
		/// <summary>
		/// Re-parents the axis and its children and returns whether anything reported a change. A
		/// non-null parent that is not a Smith view throws ArgumentException, while a null parent
		/// detaches the axis and sets m_View to null. Only changes reported by the grid options set
		/// xmjna.
		/// </summary>
		internal override bool yspxo(IChartNodeInt parent)
		{
			bool flag = base.yspxo(parent);
			ViewSmithBase viewSmithBase = parent as ViewSmithBase;
			if (viewSmithBase == null && parent != null)
			{
				throw new ArgumentException(ryehn.relyo(85342));
			}
			m_View = viewSmithBase;
			bool flag2 = false;
			if (m_AngularTickStyle != null)
			{
				flag |= m_AngularTickStyle.yspxo(this);
			}
			if (m_title != null)
			{
				flag |= m_title.yspxo(this);
			}
			if (m_units != null)
			{
				flag |= m_units.yspxo(this);
			}
			if (m_GridOptionsReal != null)
			{
				flag2 |= m_GridOptionsReal.yspxo(this);
			}
			if (m_GridOptionsImg != null)
			{
				flag2 |= m_GridOptionsImg.yspxo(this);
			}
			flag |= flag2;
			if (flag2)
			{
				xmjna = true;
			}
			if (m_scaleNib != null)
			{
				flag |= m_scaleNib.yspxo(this);
			}
			return flag;
		}
		internal override bool yspxp(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, ryeax deviceState, bool allowInteraction, bool overlapped, bool isSecondary)
		{
			// Hidden axes take no part in hit-testing.
			if (!m_bVisible)
			{
				return false;
			}
			// The base is always called with interaction allowed; the previous hover state is kept
			// in xmjmx so a change can request a redraw.
			base.yspxp(args, eventType, deviceState, true, overlapped, isSecondary);
			xmjmx = m_mouseOverState;
			m_mouseOverState = ouomh.febqz;
			// Hit priority when not overlapped: the scale nib (only with mouse scaling allowed),
			// then the diameter axis line, then the angular axis circle. An overlapped axis keeps
			// the febqz state.
			if (!overlapped)
			{
				if (m_bAllowMouseScaling && qfnsv(xmjnk, args))
				{
					m_mouseOverState = ouomh.febrd;
				}
				else
				{
					if (m_bDiamAxisLineVisible && qfnsw(m_iMouseX, m_iMouseY))
					{
						m_mouseOverState = ouomh.febra;
					}
					else
					{
						if (m_bAngularAxisCircleVisible && qfnsx(m_iMouseX, m_iMouseY))
						{
							m_mouseOverState = ouomh.febrb;
						}
					}
				}
			}
			if (m_mouseOverState != 0)
			{
				HandleOver();
			}
			else
			{
				HandleNotOver();
			}
			if (m_mouseOverState != 0 && xmhzw == UserInteractiveObject.InteractionState.Idle)
			{
				xmhzw = UserInteractiveObject.InteractionState.IdleOver;
			}
			if (xmjmx != m_mouseOverState)
			{
				xmhzy = true;
			}
			if (xmhzw == UserInteractiveObject.InteractionState.Selecting)
			{
				// A press records the drag baseline and picks the drag mode from what is under the
				// pointer; a press over any other part sets mode bmfqi and drops back to IdleOver.
				if (eventType == UserInteractiveDeviceEventType.Pressed)
				{
					m_dRefValueAtDragStart = m_dRefValue;
					switch (m_mouseOverState)
					{
					case ouomh.febra:
						if (m_bAllowMouseScaling)
						{
							xmjmw = ouomg.bmfqj;
						}
						break;
					case ouomh.febrd:
						if (m_bAllowMouseScaling)
						{
							xmjmw = ouomg.bmfqm;
						}
						break;
					default:
						xmjmw = ouomg.bmfqi;
						xmhzw = UserInteractiveObject.InteractionState.IdleOver;
						break;
					}
					xmhzy = true;
					return true;
				}
				if (eventType == UserInteractiveDeviceEventType.Moved)
				{
					xmhzw = UserInteractiveObject.InteractionState.Drag;
				}
			}
			if (xmhzw == UserInteractiveObject.InteractionState.Drag)
			{
				// Horizontal distance between xmiab and the current mouse X, scaled by the view's
				// xmihj. The sign is flipped for the nib unless it is Reversed. Example: baseline
				// 50 with a scaled delta of 0.1 gives 50 * 0.9 = 45 when the delta is negative,
				// and 50^1.1 ≈ 73.9 when it is positive. A negative delta of 1 or more would give
				// zero or less, which the ReferenceValue callback raises to 1E-08.
				double num = xmiab - m_iMouseX;
				switch (xmjmw)
				{
				case ouomg.bmfqj:
				case ouomg.bmfqm:
				{
					if (xmjmw != ouomg.bmfqj && !m_scaleNib.Reversed)
					{
						num = -num;
					}
					if (m_bAllowMouseScaling)
					{
						double num2 = Math.Abs(num / m_View.xmihj);
						if (num < 0.0)
						{
							ReferenceValue = m_dRefValueAtDragStart * (1.0 - num2);
						}
						else
						{
							ReferenceValue = Math.Pow(m_dRefValueAtDragStart, 1.0 + num2);
						}
					}
					break;
				}
				case ouomg.bmfqi:
					break;
				}
				xmhzy = true;
				return true;
			}
			if (xmhzw == UserInteractiveObject.InteractionState.Release)
			{
				// After a release the state stays Release until the pointer leaves every hit part.
				if (m_mouseOverState == ouomh.febqz)
				{
					xmhzw = UserInteractiveObject.InteractionState.Idle;
				}
			}
			else
			{
				// Outside a drag or release the drag mode is cleared, and the state goes to Idle
				// once nothing is hovered.
				xmjmw = ouomg.bmfqi;
				if (m_mouseOverState == ouomh.febqz)
				{
					xmhzw = UserInteractiveObject.InteractionState.Idle;
				}
			}
			// Returns whether xmhzw now differs from xmhzx.
			return xmhzw != xmhzx;
		}
		public override PointFloat ValueToCoord(IPointRound value, bool useDIP = true)
		{
			// PointSmith is converted directly, other IPointSmith values are copied into a new
			// PointSmith, and any other point type yields PointFloat.NaNPoint.
			if (value is PointSmith)
			{
				PointSmith value2 = (PointSmith)value;
				return ValueToCoord(value2, useDIP);
			}
			if (value is IPointSmith)
			{
				IPointSmith pointSmith = (IPointSmith)value;
				return ValueToCoord(new PointSmith(pointSmith.RealValue, pointSmith.ImgValue, null), useDIP);
			}
			return PointFloat.NaNPoint;
		}
		public PointFloat ValueToCoord(PointSmith value, bool useDIP = true)
		{
			if (m_View == null)
			{
				throw new ArgumentException(ryehn.relyo(85254));
			}
			PointFloat result;
			// fobcv returns a PointSmith built from the reference value, which is disposed after
			// the unit-circle point has been turned into view coordinates.
			using (PointSmith pointSmith = value.fobcv(m_dRefValue))
			{
				result = ValueToUnitCircle(pointSmith);
				m_View.UCValueToCoord(ref result, useDIP);
			}
			return result;
		}
		/// <summary>
		/// The temporary PointSmith is disposed once x and y have been copied out.
		/// </summary>
		public void ValueToCoord(double real, double imaginary, out float x, out float y, bool useDIP = true)
		{
			using (PointSmith pointSmith = new PointSmith(real, imaginary, null))
			{
				PointFloat value = ValueToCoord(pointSmith, useDIP);
				x = value.X;
				y = value.Y;
			}
		}
		public PointSmith CoordToValue(PointFloat coord, bool useDIP = true)
		{
			if (m_View == null)
			{
				throw new ArgumentException(ryehn.relyo(85476));
			}
			// Reverses ValueToCoord: view coordinates to unit circle, unit circle to a normalized
			// value, then fobcw with the reference value. The returned PointSmith belongs to the
			// caller.
			m_View.CoordsToUCValue(ref coord, useDIP);
			PointSmith pointSmith = UnitCircleToValue(coord);
			pointSmith.fobcw(m_dRefValue);
			return pointSmith;
		}
		public void CoordToValue(float x, float y, out double real, out double imaginary, bool useDIP = true)
		{
			PointSmith pointSmith = CoordToValue(new PointFloat(x, y), useDIP);
			// upvfe and upvfd are the real and imaginary components, the same order
			// ValueToUnitCircle reads them.
			real = pointSmith.upvfe;
			imaginary = pointSmith.upvfd;
		}
		/// <summary>
		/// With ReferenceValue 50, NormReal(100) is 2 and AbsReal(2) is 100; the Norm and Abs pairs
		/// are exact inverses.
		/// </summary>
		protected internal double NormImg(double Img)
		{
			return Img / m_dRefValue;
		}
		protected internal double NormReal(double Real)
		{
			return Real / m_dRefValue;
		}
		protected double AbsImg(double Img)
		{
			return Img * m_dRefValue;
		}
		protected internal double AbsReal(double Real)
		{
			return Real * m_dRefValue;
		}
		public double NormToAbs(double value)
		{
			return AbsReal(value);
		}
		public double AbsToNorm(double value)
		{
			return NormReal(value);
		}
		/// <summary>
		/// Reactance and resistance circle radii and their inverses; for example
		/// ResistanceCircleRadius(1) = 0.5 and RadiusToResistance(0.5) = 1. A reactance of 0 gives
		/// an infinite radius.
		/// </summary>
		internal static double ReactanceCircleRadius(double value, double scale = 1.0)
		{
			return 1.0 / value * scale;
		}
		internal static double ResistanceCircleRadius(double value, double scale = 1.0)
		{
			return 1.0 / (1.0 + value) * scale;
		}
		internal static double RadiusToReactance(double radius, double scale = 1.0)
		{
			return scale / radius;
		}
		internal static double RadiusToResistance(double radius, double scale = 1.0)
		{
			return scale / radius - 1.0;
		}
		public PointFloat ValueToUCValue(IPointSmith point)
		{
			PointSmith pointSmith;
			if (point is PointSmith)
			{
				pointSmith = (point as PointSmith);
				// An absolute PointSmith is first converted by fobcv, and other IPointSmith
				// values by fobcu, so the result is always based on the current reference value.
				if (!pointSmith.m_bNormalized)
				{
					pointSmith = pointSmith.fobcv(m_dRefValue);
				}
			}
			else
			{
				pointSmith = new PointSmith(point);
				pointSmith.fobcu(m_dRefValue);
			}
			// The point is normalized by now, so the unit-circle mapping does not use the
			// reference value.
			return ValueToUnitCircle(pointSmith);
		}
		internal PointFloat ValueToUnitCircle(PointSmith point)
		{
			return ImpedanceToUnitCircle(new PointDouble(point.upvfe, point.upvfd));
		}
		internal PointFloat ImpedanceToUnitCircle(PointDouble point)
		{
			// Worked example for normalized 1 + 1j: resistance radius 0.5 and reactance radius 1,
			// so d = 2·atan2(1, 0.5) ≈ 2.214, cos d = -0.6 and sin d = 0.8. The result is (1 - 0.5
			// - 0.3, 0.4) = (0.2, 0.4), which equals (z-1)/(z+1). A reactance of 0 gives an
			// infinite radius, so d = π and the point lands on the horizontal axis.
			double num = ResistanceCircleRadius(point.X, 1.0);
			double num2 = ReactanceCircleRadius(point.Y, 1.0);
			double d = 2.0 * Math.Atan2(num2, num);
			double num3 = Math.Cos(d) * num;
			double num4 = Math.Sin(d) * num;
			return new PointFloat((float)(1.0 - num + num3), (float)num4);
		}
		internal PointSmith UnitCircleToValue(PointFloat coord)
		{
			// Inverse of ImpedanceToUnitCircle measured from (1, 0). For (0.2, 0.4): distance √0.8
			// ≈ 0.894 and angle atan2(0.4, 0.8) ≈ 0.464 give resistance radius 0.5, so resistance
			// is 1. The complementary angle gives reactance radius 1, so reactance is 1. The
			// result is flagged as normalized.
			double num = coord.X - 1.0;
			double num2 = coord.Y;
			double num3 = Math.Sqrt(Math.Pow(num, 2.0) + Math.Pow(num2, 2.0));
			double num4 = Math.Atan2(num2, -num);
			double num5 = num3 / 2.0 / Math.Cos(num4);
			double num6 = 1.5707963267948966 - num4;
			double num7 = num3 / 2.0 / Math.Cos(num6);
			return new PointSmith(RadiusToResistance(num5, 1.0), RadiusToReactance(num7, 1.0), null)
			{
				m_bNormalized = true
			};
		}
		public override string ToString()
		{
			return "";
		}
		[Description("Range has changed.")]
		public event RangeChangedEventHandler RangeChanged
		{
			// Lock-free add and remove: the delegate is combined or removed against a snapshot and
			// swapped in with CompareExchange, retrying if another thread changed the field in
			// between.
			add
			{
				RangeChangedEventHandler rangeChangedEventHandler = m_rangeChanged;
				RangeChangedEventHandler rangeChangedEventHandler2;
				do
				{
					rangeChangedEventHandler2 = rangeChangedEventHandler;
					RangeChangedEventHandler value2 = (RangeChangedEventHandler)Delegate.Combine(rangeChangedEventHandler2, value);
					rangeChangedEventHandler = Interlocked.CompareExchange(ref m_rangeChanged, value2, rangeChangedEventHandler2);
				}
				while (rangeChangedEventHandler != rangeChangedEventHandler2);
			}
			remove
			{
				RangeChangedEventHandler rangeChangedEventHandler = m_rangeChanged;
				RangeChangedEventHandler rangeChangedEventHandler2;
				do
				{
					rangeChangedEventHandler2 = rangeChangedEventHandler;
					RangeChangedEventHandler value2 = (RangeChangedEventHandler)Delegate.Remove(rangeChangedEventHandler2, value);
					rangeChangedEventHandler = Interlocked.CompareExchange(ref m_rangeChanged, value2, rangeChangedEventHandler2);
				}
				while (rangeChangedEventHandler != rangeChangedEventHandler2);
			}
		}
		[Description("The delegate to use for handlers that receive the RangeChanged event.")]
		public delegate void RangeChangedEventHandler(object sender, RangeChangedSmithEventArgs e);
		internal void RaiseRangeChanged(ref bool handled)
		{
			// Listeners are called only while xmjmh is set and at least one handler is attached;
			// the event carries the current reference value.
			if (xmjmh && m_rangeChanged != null)
			{
				m_rangeChanged(this, new RangeChangedSmithEventArgs(this, m_dRefValue));
			}
		}
		internal override PointFloat qfnub(BorderedFilledTitle title)
		{
			// Places a title at its xmiao position treated as a real/imaginary value, using raw
			// rather than device-independent coordinates.
			return ExtensionsClass.jdpah(ValueToCoord(new PointSmith(title.xmiao.X, title.xmiao.Y, null), false));
		}
		internal override AxisRoundBase.ouomi qfnuc()
		{
			// Snapshot of the angular tick settings; without a tick style it falls back to hidden,
			// width 1, color 0, length 5 and Near alignment.
			return new AxisRoundBase.ouomi
			{
				yhqxd = (m_AngularTickStyle != null && m_AngularTickStyle.m_bVisible),
				yhqxe = ((m_AngularTickStyle != null) ? m_AngularTickStyle.TickMarkWidth : 1),
				yhqxf = ((m_AngularTickStyle != null) ? m_AngularTickStyle.xmhzk.ToArgb() : 0),
				yhqxg = ((m_AngularTickStyle != null) ? m_AngularTickStyle.m_iLineLength : 5),
				yhqxh = 0f,
				yhqxi = false,
				yhqxj = ((m_AngularTickStyle != null) ? m_AngularTickStyle.m_enumAlignment : Alignment.Near)
			};
		}
		internal override int qfnud()
		{
			// Tick length used for layout, or 0 when there is no tick style.
			if (m_AngularTickStyle == null)
			{
				return 0;
			}
			return m_AngularTickStyle.m_iLineLength;
		}
		protected override Freezable CreateInstanceCore()
		{
			return null;
		}
		protected override void SetGridDivCount(int iNew)
		{
			m_iGridDivCount = iNew;
			// The view is notified with flag 1024 only for a positive division count.
			if (m_iGridDivCount > 0)
			{
				NotifyView(1024u);
			}
		}
		private void NotifyView(uint flags)
		{
			// Notifications are dropped while the axis has no view.
			if (m_ViewBase != null)
			{
				m_ViewBase.ckvgs(flags, null);
			}
		}
		internal static void OnAngularTickStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisSmithBase axisSmithBase = (AxisSmithBase)d;
			AxisTickStyleRound axisTickStyleRound = (AxisTickStyleRound)e.NewValue;
			// The same instance is ignored; otherwise the style is applied and the view is
			// notified with flag 1024.
			if (axisSmithBase.m_AngularTickStyle == axisTickStyleRound)
			{
				return;
			}
			axisSmithBase.ApplyAngularTickStyle(axisTickStyleRound);
			axisSmithBase.NotifyView(1024u);
		}
		private static void OnGridRealChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisSmithBase axisSmithBase = d as AxisSmithBase;
			// Notifies the view only when the grid options actually changed and a Smith view is
			// attached.
			if (axisSmithBase.ApplyGridOptionsReal(e.NewValue as GridOptionsSmith) && axisSmithBase.m_View != null)
			{
				axisSmithBase.NotifyView(0u);
			}
		}
		private static void OnGridImgChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisSmithBase axisSmithBase = d as AxisSmithBase;
			if (axisSmithBase.ApplyGridOptionsImg(e.NewValue as GridOptionsSmith) && axisSmithBase.m_View != null)
			{
				axisSmithBase.NotifyView(0u);
			}
		}
		private static void OnReferenceValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisSmithBase axisSmithBase = d as AxisSmithBase;
			if (e.NewValue != e.OldValue)
			{
				// Values below 1E-08, including zero and negatives, are raised to 1E-08 so that
				// the normalization divisions stay finite.
				axisSmithBase.ApplyReferenceValue(Math.Max((double)e.NewValue, 1E-08));
				axisSmithBase.NotifyView(0u);
			}
		}
		private static void OnClipGridInsideGraphChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisSmithBase axisSmithBase = d as AxisSmithBase;
			// The stored flag is the inverse of the property, so true here means the grid is
			// clipped to the chart circle.
			if (e.NewValue != e.OldValue && axisSmithBase.ApplyDrawGridOutside(!(bool)e.NewValue))
			{
				axisSmithBase.NotifyView(0u);
			}
		}
		private static void OnGridTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisSmithBase axisSmithBase = d as AxisSmithBase;
			if (e.NewValue != e.OldValue && axisSmithBase.ApplyGridType((GridTypeSmith)e.NewValue))
			{
				axisSmithBase.NotifyView(0u);
			}
		}
		private static void OnGridDivSpacingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisSmithBase axisSmithBase = d as AxisSmithBase;
			if (e.NewValue != e.OldValue && axisSmithBase.ApplyGridSpacing((double)e.NewValue))
			{
				axisSmithBase.NotifyView(0u);
			}
		}
		private static void OnShowAbsoluteValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisSmithBase axisSmithBase = d as AxisSmithBase;
			if (e.NewValue != e.OldValue)
			{
				axisSmithBase.ApplyShowAbsoluteValues((bool)e.NewValue);
				axisSmithBase.NotifyView(0u);
			}
		}
		[Description("Gridline options for the real-part grid.")]
		[DefaultValue(false)]
		public GridOptionsSmith GridReal
		{
			get
			{
				return (GridOptionsSmith)GetValue(GridRealProperty);
			}
			set
			{
				SetValue(GridRealProperty, value);
			}
		}
		public static readonly DependencyProperty GridRealProperty = DependencyProperty.Register(ryehn.relyo(85442), typeof(GridOptionsSmith), typeof(AxisSmithBase), new PropertyMetadata(null, OnGridRealChanged));
		[Description("Gridline options for the imaginary-part grid.")]
		[DefaultValue(false)]
		public GridOptionsSmith GridImg
		{
			get
			{
				return (GridOptionsSmith)GetValue(GridImgProperty);
			}
			set
			{
				SetValue(GridImgProperty, value);
			}
		}
		public static readonly DependencyProperty GridImgProperty = DependencyProperty.Register(ryehn.relyo(85449), typeof(GridOptionsSmith), typeof(AxisSmithBase), new PropertyMetadata(null, OnGridImgChanged));
		[Description("Angular ticks style.")]
		public AxisTickStyleRound AngularTickStyle
		{
			get
			{
				return (AxisTickStyleRound)GetValue(AngularTickStyleProperty);
			}
			set
			{
				SetValue(AngularTickStyleProperty, value);
			}
		}
		public static readonly DependencyProperty AngularTickStyleProperty = DependencyProperty.Register(ryehn.relyo(85457), typeof(AxisTickStyle), typeof(AxisSmithBase), new PropertyMetadata(null, OnAngularTickStyleChanged));
		[Description("Axis reference value.")]
		[DefaultValue(50.0)]
		public double ReferenceValue
		{
			get
			{
				return (double)GetValue(ReferenceValueProperty);
			}
			set
			{
				SetValue(ReferenceValueProperty, value);
			}
		}
		public static readonly DependencyProperty ReferenceValueProperty = DependencyProperty.Register(ryehn.relyo(85408), typeof(double), typeof(AxisSmithBase), new PropertyMetadata(50.0, OnReferenceValueChanged));
		/// <summary>
		/// Limits for the real component: 0 up to double.MaxValue.
		/// </summary>
		internal static readonly double m_dMinRealVal = 0.0;
		internal static readonly double m_dMaxRealVal = 1.7976931348623157E+308;
		[Description("Defines if the gridline is visible outside the chart circle.")]
		[DefaultValue(true)]
		public bool ClipGridInsideGraph
		{
			// Returns the inverted backing field, which the change callback keeps in sync, rather
			// than calling GetValue.
			get
			{
				return !m_bDrawGridOutside;
			}
			set
			{
				SetValue(ClipGridInsideGraphProperty, value);
			}
		}
		public static readonly DependencyProperty ClipGridInsideGraphProperty = DependencyProperty.Register(ryehn.relyo(85425), typeof(bool), typeof(AxisSmithBase), new PropertyMetadata(true, OnClipGridInsideGraphChanged));
		[Description("Gets or sets if Real axis is visible. This is a dependency property.")]
		[DefaultValue(true)]
		public bool RealAxisLineVisible
		{
			get
			{
				return (bool)GetValue(RealAxisLineVisibleProperty);
			}
			set
			{
				SetValue(RealAxisLineVisibleProperty, value);
			}
		}
		/// <summary>
		/// Registered on AxisRoundBase and handled by the base class callback qfntt.
		/// </summary>
		public static readonly DependencyProperty RealAxisLineVisibleProperty = DependencyProperty.Register(ryehn.relyo(85389), typeof(bool), typeof(AxisRoundBase), new PropertyMetadata(true, AxisRoundBase.qfntt));
		[Description(" Defines how the grid is defined. .")]
		[DefaultValue(GridTypeSmith.Distance)]
		public GridTypeSmith GridType
		{
			// GridType, GridDivSpacing and ShowAbsoluteValues read their backing fields, which are
			// updated by their change callbacks after SetValue.
			get
			{
				return m_GridType;
			}
			set
			{
				SetValue(GridTypeProperty, value);
			}
		}
		public static readonly DependencyProperty GridTypeProperty = DependencyProperty.Register(ryehn.relyo(85401), typeof(GridTypeSmith), typeof(AxisSmithBase), new PropertyMetadata(GridTypeSmith.Distance, OnGridTypeChanged));
		[Description("Approximate distance between gridlines.")]
		[DefaultValue(80.0)]
		public double GridDivSpacing
		{
			get
			{
				return m_dGridSpacing;
			}
			set
			{
				SetValue(GridDivSpacingProperty, value);
			}
		}
		public static readonly DependencyProperty GridDivSpacingProperty = DependencyProperty.Register(ryehn.relyo(86624), typeof(double), typeof(AxisSmithBase), new PropertyMetadata(80.0, OnGridDivSpacingChanged));
		[Description("Determines if the axis shows absolute or normalized values.")]
		[DefaultValue(true)]
		public bool ShowAbsoluteValues
		{
			get
			{
				return m_bShowAbsValues;
			}
			set
			{
				SetValue(ShowAbsoluteValuesProperty, value);
			}
		}
		public static readonly DependencyProperty ShowAbsoluteValuesProperty = DependencyProperty.Register(ryehn.relyo(86641), typeof(bool), typeof(AxisSmithBase), new PropertyMetadata(true, OnShowAbsoluteValuesChanged));
	}
}
#pragma warning restore 1591
