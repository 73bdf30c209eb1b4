/*
 * Positions, sizes, clips and lets the user drag an annotation on an XY chart view, mapping its
 * location, box bounds and target between axis values and render pixels. Each dependency property
 * change callback copies the new value into an internal m_ field and calls
 * IChartNode_NotifyChanged; the render, sizing and hit-test code reads only those fields.
 * CalcRenderCoordinates combines CalcTargetRenderCoord, CalcLocationRenderCoordOnScreen and
 * CalcSizeRenderCoord, and X positions pass through the X axis's scale-break page ranges via
 * AxisValueToRenderCoordX or RenderInsideScaleBreakArea. Mouse handlers turn pixel moves back into
 * axis values and raise the ByUser events, whose CancelRendering flag a handler may set. Axis
 * objects are resolved from the assigned indices only while the chart is usable, and
 * UpdateDependencyPropertyRecursion reconciles them when the node is re-linked to a chart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using RD = Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM.Annotations
{
	/// <summary>
	/// View XY annotation.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[Description("Annotation for ViewXY.")]
	public class AnnotationXY : AnnotationBase
	{
		#region Members

		#region Dependency properties

		/// <summary>
		/// Index of Y-axis assigned to this series.
		/// </summary>
		public static readonly DependencyProperty AssignYAxisIndexProperty = ChartNode.RegisterDependencyProperty<int, AnnotationXY>(
			"AssignYAxisIndex", 0, OnAssignYAxisIndexDependencyPropertyChanged, OnCoerceAssignYAxisIndex, OnValidateValue);

		/// <summary>
		/// Index of X-axis assigned to this series.
		/// </summary>
		public static readonly DependencyProperty AssignXAxisIndexProperty = ChartNode.RegisterDependencyProperty<int, AnnotationXY>(
			"AssignXAxisIndex", 0, OnAssignXAxisIndexDependencyPropertyChanged, OnCoerceAssignXAxisIndexDependencyProperty, OnValidateValue);

		/// <summary>
		/// Location as axis values.
		/// </summary>
		public static readonly DependencyProperty LocationAxisValuesProperty = DependencyProperty.Register("LocationAxisValues", typeof(PointDoubleXY), typeof(AnnotationXY), new PropertyMetadata(null, OnLocationAxisValuesDependencyPropertyChanged));

		/// <summary>
		/// Main box boundaries in axis values.
		/// </summary>
		public static readonly DependencyProperty AxisValuesBoundariesProperty = DependencyProperty.Register("AxisValuesBoundaries", typeof(BoundsDoubleXY), typeof(AnnotationXY), new PropertyMetadata(null, OnAxisValuesBoundariesDependencyPropertyChanged));

		/// <summary>
		/// Target axis values. Target is the point that the arrow or callout tip points to.
		/// </summary>
		public static readonly DependencyProperty TargetAxisValuesProperty = DependencyProperty.Register("TargetAxisValues", typeof(PointDoubleXY), typeof(AnnotationXY), new PropertyMetadata(null, OnTargetAxisValuesDependencyPropertyChanged));

		/// <summary>
		/// Annotation sizing type.
		/// </summary>
		public static readonly DependencyProperty SizingProperty = DependencyProperty.Register("Sizing", typeof(AnnotationXYSizing), typeof(AnnotationXY), new PropertyMetadata(AnnotationXYSizing.Automatic, OnSizingDependencyPropertyChanged));

		/// <summary>
		/// Clipping inside graph.
		/// </summary>
		public static readonly DependencyProperty ClipInsideGraphProperty = DependencyProperty.Register("ClipInsideGraph", typeof(bool), typeof(AnnotationXY), new PropertyMetadata(true, OnClipInsideGraphDependencyPropertyChanged));

		/// <summary>
		/// Doesn't show up in the sweeping gap area.
		/// </summary>
		public static readonly DependencyProperty ClipWhenSweepingProperty = DependencyProperty.Register("ClipWhenSweeping", typeof(bool), typeof(AnnotationXY), new PropertyMetadata(true, OnClipWhenSweepingDependencyPropertyChanged));

		/// <summary>
		/// Drawn behind series or marker.
		/// </summary>
		public static readonly DependencyProperty BehindProperty = DependencyProperty.Register("Behind", typeof(bool), typeof(AnnotationXY), new PropertyMetadata(false, OnBehindDependencyPropertyChanged));

		/// <summary>
		/// Always visible, inside graph area.
		/// </summary>
		public static readonly DependencyProperty KeepVisibleProperty = DependencyProperty.Register("KeepVisible", typeof(bool), typeof(AnnotationXY), new PropertyMetadata(false, OnKeepVisibleDependencyPropertyChanged));

		/// <summary>
		/// Clip at X-axis break.
		/// </summary>
		public static readonly DependencyProperty ClipOnScaleBreakProperty = DependencyProperty.Register("ClipOnScaleBreak", typeof(bool), typeof(AnnotationXY), new PropertyMetadata(false, OnClipOnScaleBreakDependencyPropertyChanged));

		/// <summary>
		/// Render behind axes.
		/// </summary>
		public static readonly DependencyProperty RenderBehindAxesProperty = DependencyProperty.Register("RenderBehindAxes", typeof(bool), typeof(AnnotationXY), new PropertyMetadata(true, OnRenderBehindAxesDependencyPropertyChanged));

		/// <summary>
		/// Index of Y-axis assigned to this series.
		/// </summary>
		[DefaultValue(0)]
		[Description("Gets and sets index of Y-axis assigned to this series. Give -1 when you don't want to assign it yet to any Y-axis. This is a dependency property.")]
		public int AssignYAxisIndex
		{
			get
			{
				return (int)GetValue(AssignYAxisIndexProperty);
			}
			set
			{
				// Setting passes through OnCoerceAssignYAxisIndex, which returns the value
				// unchanged, so -1 or an index past the end of the Y-axis list is stored as given
				// and AssignYAxis then resolves it to no axis.
				SetValue(AssignYAxisIndexProperty, value);
			}
		}

		/// <summary>
		/// Index of X-axis assigned to this series.
		/// </summary>
		[DefaultValue(0)]
		[Description("Gets and sets index of X-axis assigned to this series. Give -1 when you don't want to assign it yet to any X-axis. This is a dependency property.")]
		public int AssignXAxisIndex
		{
			get
			{
				return (int)GetValue(AssignXAxisIndexProperty);
			}
			set
			{
				// OnCoerceAssignXAxisIndexDependencyProperty clamps a non-negative index to the
				// last X-axis index while the chart is usable; for example, with two X axes,
				// setting 5 stores 1. Negative values pass through unchanged.
				SetValue(AssignXAxisIndexProperty, value);
			}
		}

		/// <summary>
		/// Location as axis values. This is a dependency property.
		/// </summary>
		[Description("Gets and sets location as axis values. This is a dependency property.")]
		public PointDoubleXY LocationAxisValues
		{
			get
			{
				return (PointDoubleXY)GetValue(LocationAxisValuesProperty);
			}
			set
			{
				// Assigning a different PointDoubleXY disposes the previous one in
				// UpdateLocationAxisValuesDependencyProperty, and assigning null replaces it with
				// a fresh default point at (5, 5).
				SetValue(LocationAxisValuesProperty, value);
			}
		}

		/// <summary>
		/// Main box boundaries in axis values. This is a dependency property.
		/// </summary>
		[Description("Gets and sets main box boundaries in axis values. This is a dependency property.")]
		public BoundsDoubleXY AxisValuesBoundaries
		{
			get
			{
				return (BoundsDoubleXY)GetValue(AxisValuesBoundariesProperty);
			}
			set
			{
				// Assigning null here replaces the bounds with a fresh default box covering 0..10
				// on both axes; a different object disposes the old one.
				SetValue(AxisValuesBoundariesProperty, value);
			}
		}

		/// <summary>
		/// Target axis values. Target is the point that the arrow or callout tip points to. This is a dependency property.
		/// </summary>
		[Description("Gets and sets target axis values. Target is the point that the arrow or callout tip points to. This is a dependency property.")]
		public PointDoubleXY TargetAxisValues
		{
			get
			{
				return (PointDoubleXY)GetValue(TargetAxisValuesProperty);
			}
			set
			{
				// Assigning null here replaces the target with a fresh default point at (6, 0); a
				// different object disposes the old one.
				SetValue(TargetAxisValuesProperty, value);
			}
		}

		/// <summary>
		/// Annotation sizing type. This is a dependency property.
		/// </summary>
		[DefaultValue(AnnotationXYSizing.Automatic)]
		[Description("Gets and sets annotation sizing type. This is a dependency property.")]
		public AnnotationXYSizing Sizing
		{
			get
			{
				return (AnnotationXYSizing)GetValue(SizingProperty);
			}
			set
			{
				// A change re-coerces RotateAngle and AllowRotate in the Sizing callback, so the
				// base class's coercion of those two properties runs again against the new mode.
				SetValue(SizingProperty, value);
			}
		}

		/// <summary>
		/// Clipping inside graph. This is a dependency property.
		/// </summary>
		[DefaultValue(true)]
		[Description("Gets and sets if annotation is clipped inside graph. If set, limits the annotation in graph area. This is a dependency property.")]
		public bool ClipInsideGraph
		{
			get
			{
				return (bool)GetValue(ClipInsideGraphProperty);
			}
			set
			{
				// Copied into m_bLimitInsideGraphMargins; when false, CheckInsideGraph widens its
				// test area to the whole render context and DetectPositionOverSweepPageIndex falls
				// back to page 0 instead of -1.
				SetValue(ClipInsideGraphProperty, value);
			}
		}

		/// <summary>
		/// Doesn't show up in the sweeping gap area. This is a dependency property.
		/// </summary>
		[DefaultValue(true)]
		[Description("Gets and sets if annotation doesn't show up in the sweeping gap area. Applies only when X-axis ScrollMode is Sweeping. This is a dependency property.")]
		public bool ClipWhenSweeping
		{
			get
			{
				return (bool)GetValue(ClipWhenSweepingProperty);
			}
			set
			{
				// Copied into m_bClipWhenXAxisSweeping; in CheckInsideGraph with ClipInsideGraph
				// false, the sweep page's horizontal limits are kept for y == 2 only while this is
				// true.
				SetValue(ClipWhenSweepingProperty, value);
			}
		}

		/// <summary>
		/// Drawn behind series or marker. This is a dependency property.
		/// </summary>
		[DefaultValue(false)]
		[Description("Gets and sets if annotation is drawn behind series or marker. This is a dependency property.")]
		public bool Behind
		{
			get
			{
				return (bool)GetValue(BehindProperty);
			}
			set
			{
				SetValue(BehindProperty, value);
			}
		}

		/// <summary>
		/// Keep annotation always visible, inside graph area. This is a dependency property.
		/// </summary>
		[DefaultValue(false)]
		[Description("Gets and sets if keep annotation always visible, inside graph area. This is a dependency property.")]
		public bool KeepVisible
		{
			get
			{
				return (bool)GetValue(KeepVisibleProperty);
			}
			set
			{
				// Copied into m_bKeepVisible; when true, CalcLocationRenderCoordOnScreen moves the
				// computed center so the rotated box stays inside the view margins.
				SetValue(KeepVisibleProperty, value);
			}
		}

		/// <summary>
		/// Clip if annotation is clipped at X-axis break.
		/// </summary>
		[DefaultValue(false)]
		[Description("Clip if annotation is clipped at X-axis break. This is a dependency property.")]
		public bool ClipOnScaleBreak
		{
			get
			{
				return (bool)GetValue(ClipOnScaleBreakProperty);
			}
			set
			{
				SetValue(ClipOnScaleBreakProperty, value);
			}
		}

		/// <summary>
		/// Render behind X-axes.
		/// </summary>
		[DefaultValue(true)]
		[Description("Render annotation behind X-axes. This is a dependency property.")]
		public bool RenderBehindAxes
		{
			get
			{
				return (bool)GetValue(RenderBehindAxesProperty);
			}
			set
			{
				SetValue(RenderBehindAxesProperty, value);
			}
		}
		
		#endregion

		#region Events

		/// <summary>
		/// The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.")]
		public delegate void LocationAxisValuesChangedByUserEventHandler(object sender, LocationAxisValuesChangedByUserXYEventArgs e);

		/// <summary>
		/// The delegate to use for handlers that receive the AnnotationResizedByUser event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the AnnotationResizedByUser event.")]
		public delegate void ResizedByUserEventHandler(object sender, AnnotationResizedByUserXYEventArgs e);

		/// <summary>
		/// The delegate to use for handlers that receive the TargetChangedByUser event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the TargetChangedByUser event.")]
		public delegate void TargetChangedByUserEventHandler(object sender, TargetChangedByUserXYEventArgs e);

		/// <summary>
		/// Annotation has been resized by user.
		/// </summary>
		[field: NonSerialized]
		[Description("Annotation has been resized by user.")]
		public event ResizedByUserEventHandler ResizedByUser;

		/// <summary>
		/// Location screen coordinates have changed.
		/// </summary>
		[field: NonSerialized]
		[Description("Location screen coordinates have changed.")]
		public event LocationAxisValuesChangedByUserEventHandler LocationAxisValuesChangedByUser;

		/// <summary>
		/// Target has changed.
		/// </summary>
		[field: NonSerialized]
		[Description("Target has changed.")]
		public event TargetChangedByUserEventHandler TargetChangedByUser;

		#endregion

		#region Internal state members

		/// <summary>
		/// Axis-value snapshot of the location, taken in HandleUserOverResizeNib when the location
		/// uses axis values; not serialized.
		/// </summary>
		[NonSerialized]
		internal PointDouble2D m_pnLocationValue;
		/// <summary>
		/// Axis-value snapshot of the target, taken in HandleUserOverTargetNib.
		/// </summary>
		[NonSerialized]
		internal PointDouble2D m_targetValue;
		/// <summary>
		/// Written by CalcLocationRenderCoordOnScreen and RenderInsideScaleBreakArea; it records
		/// whether the annotation falls inside the X range being drawn, and both methods reset it
		/// to false before deciding.
		/// </summary>
		[NonSerialized]
		internal bool m_bLocationValueInsideGraphRange;
		/// <summary>
		/// Screen X of the bounds' XMin and XMax edges. They are written by
		/// CalcLocationRenderCoordOnScreen in AxisValuesBoundaries mode only when that edge lies in
		/// the given X range; otherwise the earlier value is kept.
		/// </summary>
		[NonSerialized]
		internal float m_fCurrentXYIntersectXMinCoordForAutoSize;
		[NonSerialized]
		internal float m_fCurrentXYIntersectXMaxCoordForAutoSize;
		[NonSerialized]
		internal LineRangeForCoord m_lineRangeLeft;
		[NonSerialized]
		internal LineRangeForCoord m_lineRangeRight;

		/// <summary>
		/// Last requested axis indices. They are kept even when no axis matches, so
		/// UpdateDependencyPropertyRecursion can resolve them again once the chart's axis lists are
		/// available.
		/// </summary>
		internal int m_iAssignYAxisIndex;
		internal int m_iAssignXAxisIndex;

		/// <summary>
		/// Owned by this annotation: the change callbacks dispose the old object when a different
		/// one is assigned, and Dispose releases all three.
		/// </summary>
		internal PointDoubleXY m_locationAxisValues;

		internal BoundsDoubleXY m_boundsAxisValues;

		internal PointDoubleXY m_pnTargetAxisValues;

		/// <summary>
		/// Copy of Sizing that every size and location calculation switches on;
		/// HandleUserOverResizeNib sets it to ScreenCoordinates directly before updating the
		/// property.
		/// </summary>
		internal AnnotationXYSizing m_sizing;

		/// <summary>
		/// Initial values match the registered property defaults (true, true, false, false, false,
		/// true), so these copies agree with the properties before any callback has run.
		/// </summary>
		internal bool m_bLimitInsideGraphMargins = true;
		internal bool m_bClipWhenXAxisSweeping = true;
		internal bool m_bBehind;
		internal bool m_bKeepVisible;
		internal bool m_bClipOnScaleBreak;
		internal bool m_bRenderBehindAxes = true;

		#endregion

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public AnnotationXY(Views.ViewXY.ViewXY owner, Axes.AxisX axisX, Axes.AxisY axisY)
			: base(owner)
		{
			// The axis is stored before its index is set. If IndexOf returns 0, which equals the
			// property default, no change callback fires and the given axis stays. For any other
			// index the callback runs AssignYAxis, which may replace the axis or clear it if the
			// chart is not yet usable.
			m_axisY = axisY;

			if (owner != null && owner.m_listYAxes != null)
			{
				SetValue(AssignYAxisIndexProperty, owner.m_listYAxes.IndexOf(axisY));
			}

			// The X axis follows the same pattern; IndexOf gives -1 for an axis that is not in the
			// owner's list, and that value then passes through the X coercion.
			m_axisX = axisX;

			if (owner != null && owner.m_listXAxes != null)
			{
				SetValue(AssignXAxisIndexProperty, owner.m_listXAxes.IndexOf(axisX));
			}

			// Default location, bounds and target are created last, after the axes are set.
			InitialiseXY();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public AnnotationXY()
		{
			// CreateInstanceCore uses this constructor; no axes are assigned until the indices are
			// resolved later.
			InitialiseXY();
		}

		/// <summary>
		/// Each step writes its m_ field before SetCurrentValue, so the matching change callback
		/// sees an equal value and returns early.
		/// </summary>
		void InitialiseXY()
		{
			InitialiseLocationAxisValues();
			InitialiseBoundsAxisValues();
			InitialiseTargetAxisValues();
		}
		
		#endregion

		#region Dependency property callbacks

		/// <summary>
		/// The chart is notified only when AssignYAxis reports that the resolved axis object
		/// changed; an index change that resolves to the same axis, or any change while the chart
		/// is unusable, is only recorded.
		/// </summary>
		internal static void OnAssignYAxisIndexDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AnnotationXY annotation = (AnnotationXY)d;
			int iIndex = (int)e.NewValue;

			if (annotation.AssignYAxis(iIndex))
			{
				annotation.IChartNode_NotifyChanged(0u, null);
			}
		}

		internal static void OnAssignXAxisIndexDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AnnotationXY annotation = (AnnotationXY)d;
			int iIndex = (int)e.NewValue;

			if (annotation.AssignXAxis(iIndex))
			{
				annotation.IChartNode_NotifyChanged(0u, null);
			}
		}

		/// <summary>
		/// The equality test against the stored field ends re-entry. InitialiseLocationAxisValues
		/// calls SetCurrentValue with the object already held in m_locationAxisValues, so that
		/// nested callback returns here without disposing or notifying.
		/// </summary>
		internal static void OnLocationAxisValuesDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AnnotationXY annotation = (AnnotationXY)d;
			PointDoubleXY newValue = (PointDoubleXY)e.NewValue;

			if (annotation.m_locationAxisValues == newValue)
			{
				return;
			}

			annotation.UpdateLocationAxisValuesDependencyProperty(newValue);
			annotation.IChartNode_NotifyChanged(0u, null);
		}

		/// <summary>
		/// Same guard as for the location: values equal to the stored bounds, including the ones
		/// SetCurrentValue pushes from InitialiseBoundsAxisValues, are ignored.
		/// </summary>
		internal static void OnAxisValuesBoundariesDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AnnotationXY annotation = (AnnotationXY)d;
			BoundsDoubleXY newValue = (BoundsDoubleXY)e.NewValue;

			if (annotation.m_boundsAxisValues == newValue)
			{
				return;
			}

			annotation.UpdateBoundsAxisValuesDependencyProperty(newValue);
			annotation.IChartNode_NotifyChanged(0u, null);
		}

		/// <summary>
		/// Same guard for the target point.
		/// </summary>
		internal static void OnTargetAxisValuesDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AnnotationXY annotation = (AnnotationXY)d;
			PointDoubleXY newValue = (PointDoubleXY)e.NewValue;

			if (annotation.m_pnTargetAxisValues == newValue)
			{
				return;
			}

			annotation.UpdateTargetAxisValuesDependencyProperty(newValue);
			annotation.IChartNode_NotifyChanged(0u, null);
		}

		internal static void OnSizingDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AnnotationXY annotation = (AnnotationXY)d;
			AnnotationXYSizing newValue = (AnnotationXYSizing)e.NewValue;

			if (annotation.m_sizing == newValue)
			{
				return;
			}

			// The field is updated before coercion, so the base class's coercion callbacks see the
			// new mode.
			annotation.m_sizing = newValue;
			annotation.CoerceValue(AnnotationBase.RotateAngleProperty);
			annotation.CoerceValue(AnnotationBase.AllowRotateProperty);
			annotation.IChartNode_NotifyChanged(0u, null);
		}

		internal static void OnClipInsideGraphDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AnnotationXY annotation = (AnnotationXY)d;
			bool newValue = (bool)e.NewValue;

			// Every flag callback follows this pattern: skip when the value is unchanged,
			// otherwise copy it into the field that rendering reads and notify the chart.
			if (annotation.m_bLimitInsideGraphMargins == newValue)
			{
				return;
			}

			annotation.m_bLimitInsideGraphMargins = newValue;
			annotation.IChartNode_NotifyChanged(0u, null);
		}

		internal static void OnClipWhenSweepingDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AnnotationXY annotation = (AnnotationXY)d;
			bool newValue = (bool)e.NewValue;

			if (annotation.m_bClipWhenXAxisSweeping == newValue)
			{
				return;
			}

			annotation.m_bClipWhenXAxisSweeping = newValue;
			annotation.IChartNode_NotifyChanged(0u, null);
		}

		internal static void OnBehindDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AnnotationXY annotation = (AnnotationXY)d;
			bool newValue = (bool)e.NewValue;

			if (annotation.m_bBehind == newValue)
			{
				return;
			}

			annotation.m_bBehind = newValue;
			annotation.IChartNode_NotifyChanged(0u, null);
		}

		internal static void OnKeepVisibleDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AnnotationXY annotation = (AnnotationXY)d;
			bool newValue = (bool)e.NewValue;

			if (annotation.m_bKeepVisible == newValue)
			{
				return;
			}

			annotation.m_bKeepVisible = newValue;
			annotation.IChartNode_NotifyChanged(0u, null);
		}

		internal static void OnClipOnScaleBreakDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AnnotationXY annotation = (AnnotationXY)d;
			bool newValue = (bool)e.NewValue;

			if (annotation.m_bClipOnScaleBreak == newValue)
			{
				return;
			}

			annotation.m_bClipOnScaleBreak = newValue;
			annotation.IChartNode_NotifyChanged(0u, null);
		}

		internal static void OnRenderBehindAxesDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AnnotationXY annotation = (AnnotationXY)d;
			bool newValue = (bool)e.NewValue;

			if (annotation.m_bRenderBehindAxes == newValue)
			{
				return;
			}

			annotation.m_bRenderBehindAxes = newValue;
			annotation.IChartNode_NotifyChanged(0u, null);
		}

		/// <summary>
		/// Accepts any value; range handling is left to the coercion callbacks and to AssignXAxis
		/// and AssignYAxis.
		/// </summary>
		internal static bool OnValidateValue(object value)
		{
			return true;
		}

		/// <summary>
		/// Unlike the X-axis coercion this does not clamp; AssignYAxis maps out-of-range Y indices
		/// to no axis.
		/// </summary>
		internal static object OnCoerceAssignYAxisIndex(DependencyObject d, object value)
		{
			return value;
		}

		internal static object OnCoerceAssignXAxisIndexDependencyProperty(DependencyObject d, object value)
		{
			AnnotationXY annotation = (AnnotationXY)d;
			int iIndex = (int)value;

			// Clamping applies only when the chart is usable, has a ViewXY and the index is
			// non-negative. With a null or empty X-axis list iMaxIndex is -1, so any index of 0 or
			// more coerces to -1.
			if (ExtensionsClass.IsUsable(annotation.m_chart, false) && annotation.m_chart.m_viewXY != null && iIndex >= 0)
			{
				int iMaxIndex = annotation.m_chart.m_viewXY.m_listXAxes != null ? annotation.m_chart.m_viewXY.m_listXAxes.Count - 1 : -1;

				if (iMaxIndex < iIndex)
				{
					return iMaxIndex;
				}
			}

			return iIndex;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Dispose
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The owned axis-value objects are disposed only on an explicit dispose, but the
			// references are cleared in both paths before the base class runs.
			if (disposing)
			{
				if (m_boundsAxisValues != null)
				{
					m_boundsAxisValues.Dispose();
				}

				if (m_locationAxisValues != null)
				{
					m_locationAxisValues.Dispose();
				}

				if (m_pnTargetAxisValues != null)
				{
					m_pnTargetAxisValues.Dispose();
				}
			}

			m_boundsAxisValues = null;
			m_locationAxisValues = null;
			m_pnTargetAxisValues = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			// Freezable cloning needs a fresh instance of this exact type; the parameterless
			// constructor gives it default axis values.
			return new AnnotationXY();
		}

		void InitialiseLocationAxisValues()
		{
			// The field is set before SetCurrentValue, so the change callback finds the same
			// object and returns instead of disposing it.
			m_locationAxisValues = new PointDoubleXY(this, 5d, 5d);
			SetCurrentValue(LocationAxisValuesProperty, m_locationAxisValues);
		}

		void InitialiseBoundsAxisValues()
		{
			m_boundsAxisValues = new BoundsDoubleXY(this, 0d, 10d, 0d, 10d);
			SetCurrentValue(AxisValuesBoundariesProperty, m_boundsAxisValues);
		}

		void InitialiseTargetAxisValues()
		{
			m_pnTargetAxisValues = new PointDoubleXY(this, 6d, 0d);
			SetCurrentValue(TargetAxisValuesProperty, m_pnTargetAxisValues);
		}		

		/// <summary>
		/// Resolves an index to a Y axis of the chart's view and returns true only when the stored
		/// axis object changed. Example: with three Y axes, index 3 or -1 sets m_axisY to null, and
		/// if it was already null the method returns false and no notification follows.
		/// </summary>
		internal bool AssignYAxis(int iIndex)
		{
			if (ExtensionsClass.IsUsable(m_chart, false))
			{
				Axes.AxisY yOld = m_axisY;

				// A null axis list counts as zero axes, so every index then resolves to no axis.
				int iCountAxes = m_chart.m_viewXY.m_listYAxes != null ? m_chart.m_viewXY.m_listYAxes.Count : 0;

				if (iIndex >= 0 && iIndex < iCountAxes)
				{
					m_axisY = m_chart.m_viewXY.m_listYAxes[iIndex];
				}
				else
				{
					m_axisY = null;
				}

				m_iAssignYAxisIndex = iIndex;

				return m_axisY != yOld;
			}

			// While the chart is not usable, the axis is cleared and only the index is kept for a
			// later resolve.
			m_axisY = null;
			m_iAssignYAxisIndex = iIndex;

			return false;
		}

		/// <summary>
		/// Same contract as AssignYAxis, except that when the chart is not usable the current X
		/// axis is kept and only the index is recorded.
		/// </summary>
		internal bool AssignXAxis(int iIndex)
		{
			bool b = false;

			if (ExtensionsClass.IsUsable(m_chart, false))
			{
				Axes.AxisX xOld = m_axisX;

				// Both -1 and any other out-of-range index clear the axis; the separate -1 branch
				// gives the same result.
				if (iIndex == -1)
				{
					m_axisX = null;
				}
				else if (iIndex >= 0 && iIndex < (m_chart.m_viewXY.m_listXAxes != null ? m_chart.m_viewXY.m_listXAxes.Count : 0))
				{
					m_axisX = m_chart.m_viewXY.m_listXAxes[iIndex];
				}
				else
				{
					m_axisX = null;
				}
				
				m_iAssignXAxisIndex = iIndex;

				if (m_axisX != xOld)
				{
					b = true;
				}
			}
			else
			{
				m_iAssignXAxisIndex = iIndex;
			}

			return b;
		}

		/// <summary>
		/// Takes ownership of the new point. The old one is disposed unless it is the same object,
		/// and the new one is linked to this annotation. A null value is replaced by a default
		/// point whose SetCurrentValue re-enters the callback and stops at its equality guard.
		/// </summary>
		void UpdateLocationAxisValuesDependencyProperty(PointDoubleXY newValue)
		{
			if (m_locationAxisValues != null && m_locationAxisValues != newValue)
			{
				m_locationAxisValues.Dispose();
			}

			m_locationAxisValues = newValue;

			if (m_locationAxisValues != null)
			{
				m_locationAxisValues.UpdateDependencyPropertyRecursion(this);
			}
			else
			{
				InitialiseLocationAxisValues();
			}
		}

		/// <summary>
		/// Same ownership rules as for the location, with a 0..10 by 0..10 default box for null.
		/// </summary>
		void UpdateBoundsAxisValuesDependencyProperty(BoundsDoubleXY newValue)
		{
			if (m_boundsAxisValues != null && m_boundsAxisValues != newValue)
			{
				m_boundsAxisValues.Dispose();
			}

			m_boundsAxisValues = newValue;

			if (m_boundsAxisValues != null)
			{
				m_boundsAxisValues.UpdateDependencyPropertyRecursion(this);
			}
			else
			{
				InitialiseBoundsAxisValues();
			}
		}

		/// <summary>
		/// Same ownership rules again, with a default target at (6, 0) for null.
		/// </summary>
		void UpdateTargetAxisValuesDependencyProperty(PointDoubleXY newValue)
		{
			if (m_pnTargetAxisValues != null && m_pnTargetAxisValues != newValue)
			{
				m_pnTargetAxisValues.Dispose();
			}

			m_pnTargetAxisValues = newValue;

			if (m_pnTargetAxisValues != null)
			{
				m_pnTargetAxisValues.UpdateDependencyPropertyRecursion(this);
			}
			else
			{
				InitialiseTargetAxisValues();
			}
		}

		/// <summary>
		/// Called after an interactive resize with the distance dragged on each side as margins. It
		/// writes the result into whichever properties the sizing mode uses, raises ResizedByUser,
		/// and pushes the update up the node tree.
		/// </summary>
		internal override void IRenderer_CalculateAnnotationAutoSrceenPositionAndSize(RD.PointFloat pnRenderLocationCoord, RD.PointFloat[] pnRenderLocationCoordAllDirs, RD.SizeFloat sizeRenderLocationCoord, RD.PointFloat pnRenderTargetCoord, RD.PointFloat pnRenderLocationCoordRelativeToTarget, float fMarginTop, float fMarginRight, float fMarginBottom, float fMarginLeft, bool bCallRotateAnnotation = true)
		{
			double
				dAngleOld = 0d,
				dAngleValueMin = 0d,
				dRadiusValueMin = 0d,
				dRadiusValueMax = 0d;

			// The new size is the rendered size plus the margins; for example, 100×40 with left 10
			// and right 5 gives a width of 115. A negative result is replaced by 10 pixels.
			float
				fWidth = sizeRenderLocationCoord.Width + fMarginLeft + fMarginRight,
				fHeight = sizeRenderLocationCoord.Height + fMarginTop + fMarginBottom;
			if (fWidth < 0f) fWidth = 10;
			if (fHeight < 0f) fHeight = 10;

			if (m_sizing == AnnotationXYSizing.ScreenCoordinates)
			{
				// Resize by user.

				m_sizeScreenCoords.m_dWidth = fWidth;
				m_sizeScreenCoords.m_dHeight = fHeight;

				m_sizeScreenCoords.UpdateDependencyPropertyStronglyTyped();

				SharpDX.Vector2 v = new SharpDX.Vector2();

				// The box grows around its anchor, so its center shifts. With anchor X 0.5, left
				// margin 10 and right margin 20, the shift is 0.5·20 − 0.5·10 = 5 px to the right.
				// Anchor 0 moves it by −left and anchor 1 by +right.
				v.X = (float)((m_pnAnchor.m_dX * fMarginRight) - ((1 - m_pnAnchor.m_dX) * fMarginLeft));
				v.Y = (float)((m_pnAnchor.m_dY * fMarginBottom) - ((1 - m_pnAnchor.m_dY) * fMarginTop));

				// The shift is rotated by the annotation angle, converted to radians and negated
				// for this matrix, so it follows the box's own axes when the box is rotated.
				SharpDX.Matrix m = SharpDX.Matrix.RotationZ((float)(-Math.PI * m_dAngle / 180d));

				v = SharpDX.Vector2.TransformCoordinate(v, m);

				// The shifted center is written back in whichever coordinate system the location
				// uses.
				if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
				{
					m_pnLocationScreenCoords.m_dX = pnRenderLocationCoordRelativeToTarget.X + v.X;
					m_pnLocationScreenCoords.m_dY = pnRenderLocationCoordRelativeToTarget.Y + v.Y;

					m_pnLocationScreenCoords.UpdateDependencyPropertyStronglyTyped();
				}
				else if (m_locationCoordSystem == CoordinateSystem.AxisValues)
				{
					// For an axis-value location, the shifted render point is converted back to
					// axis values. X is rounded to the nearest pixel because the X conversion
					// takes an integer coordinate.
					float
						fPre1 = pnRenderLocationCoord.X + v.X,
						fPre2 = pnRenderLocationCoord.Y + v.Y;

					m_axisX.CoordToAxisValue(MathRoutines.RoundToInt(fPre1), out m_locationAxisValues.m_dX, true); 
					m_axisY.CoordToValue(fPre2, out m_locationAxisValues.m_dY, false);

					m_locationAxisValues.UpdateDependencyPropertyStronglyTyped();
				}
				else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
				{
					// A target-relative location is stored as the last target render coordinate
					// plus the shift.
					m_pnLocationRelativeOffset.m_dX = m_pnTargetRenderCoordUsedLast.X + v.X;
					m_pnLocationRelativeOffset.m_dY = m_pnTargetRenderCoordUsedLast.Y + v.Y;

					m_pnLocationRelativeOffset.UpdateDependencyPropertyStronglyTyped();
				}

			}
			else if (m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
			{
				// FitToAxes

				float
					fScreenXMin = pnRenderLocationCoordAllDirs[0].X - fMarginLeft,
					fScreenXMax = pnRenderLocationCoordAllDirs[1].X + fMarginRight,
					fScreenYMax = pnRenderLocationCoordAllDirs[0].Y - fMarginTop,
					fScreenYMin = pnRenderLocationCoordAllDirs[3].Y + fMarginBottom;

				// Corners 0, 1 and 3 of pnRenderLocationCoordAllDirs give the left, right and
				// bottom edges, and each edge moves outward by its margin. On a reversed Y axis
				// the top screen edge holds the minimum value, so the two Y edges are swapped.
				if (m_axisY.m_bReversed)
				{
					fScreenYMax = pnRenderLocationCoordAllDirs[3].Y + fMarginBottom;
					fScreenYMin = pnRenderLocationCoordAllDirs[0].Y - fMarginTop;
				}

				double dValue;

				// Only edges with a non-zero margin are converted, so the other bounds keep their
				// exact values instead of picking up a pixel round trip; a failed conversion also
				// leaves the bound unchanged.
				if (fMarginLeft != 0 && m_axisX.CoordToAxisValue((int)fScreenXMin, out dValue, false))
				{
					m_boundsAxisValues.m_dXMin = dValue;
				}

				if (fMarginRight != 0 && m_axisX.CoordToAxisValue((int)fScreenXMax, out dValue, false))
				{
					m_boundsAxisValues.m_dXMax = dValue;
				}

				if (fMarginTop != 0 && m_axisY.CoordToAxisValue(fScreenYMax, out dValue))
				{
					m_boundsAxisValues.m_dYMax = dValue;
				}

				if (fMarginBottom != 0 && m_axisY.CoordToAxisValue(fScreenYMin, out dValue))
				{
					m_boundsAxisValues.m_dYMin = dValue;
				}

				// The bound fields were written directly, so the bounds object's dependency
				// properties are brought in line with them here.
				m_boundsAxisValues.InitializeDependencyPropertyReferences();
			}

			uint uiReasons = 0;
			bool bCancelRendering = false;

			// The event is raised only when bCallRotateAnnotation is set and a handler is
			// attached; the angle and radius fields of the args are the zero-initialized locals.
			if (bCallRotateAnnotation && ResizedByUser != null)
			{
				AnnotationResizedByUserXYEventArgs e = new AnnotationResizedByUserXYEventArgs();

				e.AngleValueMax = dAngleValueMin;
				e.AngleValueMin = dAngleOld;
				e.Annotation = this;
				e.CancelRendering = bCancelRendering;
				e.NewSize = new SizeFloat(fWidth, fHeight);
				e.OldSize = ExtensionsClass.ToArctionSizeFloat(sizeRenderLocationCoord);
				e.RadiusValueMax = dRadiusValueMax;
				e.RadiusValueMin = dRadiusValueMin;

				ResizedByUser(this, e);

				bCancelRendering = e.CancelRendering;
			}

			// A handler's cancel request is folded into the reasons mask that goes up the node
			// tree with the update.
			if (bCancelRendering)
			{
				uiReasons |= 32768u;
			}

			IChartNode_UpdateDependencyProperty(this, this, uiReasons, "");
		}

		/// <summary>
		/// Returns the arrow or callout tip in render pixels. In axis-value mode X goes through the
		/// scale-break-aware AxisValueToRenderCoordX for the given X range and sweep page; (0, 0)
		/// is returned until both axes and the X transform exist.
		/// </summary>
		internal override RD.PointFloat CalcTargetRenderCoord(double dValueX, double dValueY, int sweepPageIndex = 0)
		{
			RD.PointFloat pn = new RD.PointFloat();

			if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
			{
				// Axis coordinates.

				if (m_axisX == null || m_axisY == null || m_axisX.m_transform == null)
				{
					// Not initialized yet.
					return pn;
				}

				pn.X = AxisValueToRenderCoordX(dValueX, dValueY, m_pnTargetAxisValues.m_dX, sweepPageIndex);
				pn.Y = m_axisY.ValueToRenderCoord(m_pnTargetAxisValues.m_dY);
			}
			else
			{
				// Screen coordinates

				pn.X = (float)m_targetScreenCoord.m_dX;
				pn.Y = (float)m_targetScreenCoord.m_dY;
			}

			return pn;
		}

		/// <summary>
		/// Only Automatic counts as automatic; the other modes take their size from the stored
		/// screen size or the axis-value bounds.
		/// </summary>
		internal override bool IRenderer_IsSizeAutomatic()
		{
			return m_sizing == AnnotationXYSizing.Automatic;
		}

		/// <summary>
		/// Computes the annotation center in render pixels for the X range [dValueX, dValueY] on a
		/// sweep page and sets m_bLocationValueInsideGraphRange. With KeepVisible it may also move
		/// the center, and the relative offset, so that the rotated box stays within the view
		/// margins.
		/// </summary>
		internal override RD.PointFloat CalcLocationRenderCoordOnScreen(double dValueX, double dValueY, int sweepPageIndex = 0)
		{
			RD.PointFloat pn = new RD.PointFloat();
			pn.X = 0;
			pn.Y = 0;
			// pnOld is the origin that a relative offset is measured from; the relative-to-target
			// branch replaces it with the target point.
			PointFloat pnOld = ExtensionsClass.ToArctionPointFloat(pn);

			m_bLocationValueInsideGraphRange = false;

			// In boundaries mode the center is the middle of the axis-value box, whatever
			// coordinate system the location uses.
			if (m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
			{
				if (m_axisX != null && m_axisY != null)
				{
					// "Fit to grid"
					double dScale = m_axisX.m_transform.m_dScale;
					double dWidth = m_chart.m_iRenderContextWidth;
					double dLeft = m_chart.m_iRenderContextLeft;
					double dRight = m_chart.m_iRenderContextWidth - m_chart.m_iRenderContextRightMargin;
					double dMinimum = m_axisX.m_dRangeStart;
					double dMaximum = m_axisX.m_dRangeStart;
					// With a sweeping range, X is mapped using that range's pixel bounds and value
					// limits instead of the whole render context.
					if (m_axisX.m_sweepingRange != null)
					{
						dWidth = m_axisX.m_sweepingRange.Bounds.Width;
						dLeft = m_axisX.m_sweepingRange.Bounds.Left;
						dRight = m_axisX.m_sweepingRange.Bounds.Right;
						dMinimum = m_axisX.m_sweepingRange.Minimum;
						dMaximum = m_axisX.m_sweepingRange.Maximum;
					}
					
					float fX1 = (float)m_axisX.ValueToCoordOnSegment(dValueX, dMinimum, dMaximum, m_boundsAxisValues.m_dXMin, dScale, dWidth, dLeft, dRight);
					float fX2 = (float)m_axisX.ValueToCoordOnSegment(dValueX, dMinimum, dMaximum, m_boundsAxisValues.m_dXMax, dScale, dWidth, dLeft, dRight);
					float fY2 = m_axisY.ValueToRenderCoord(m_boundsAxisValues.m_dYMax);
					float fY1 = m_axisY.ValueToRenderCoord(m_boundsAxisValues.m_dYMin);

					// An edge counts as inside when its value lies within the range; for range
					// 0..100, an XMin of 20 marks the annotation as inside.
					if (dValueX <= m_boundsAxisValues.m_dXMin && m_boundsAxisValues.m_dXMin <= dValueY)
					{
						m_fCurrentXYIntersectXMinCoordForAutoSize = fX1;
						m_bLocationValueInsideGraphRange = true;
					}

					if (dValueX <= m_boundsAxisValues.m_dXMax && m_boundsAxisValues.m_dXMax <= dValueY)
					{
						m_fCurrentXYIntersectXMaxCoordForAutoSize = fX1;
						m_bLocationValueInsideGraphRange = true;
					}

					if (m_axisY.m_bReversed)
					{
						fY2 = m_axisY.ValueToRenderCoord(m_boundsAxisValues.m_dYMin);
						fY1 = m_axisY.ValueToRenderCoord(m_boundsAxisValues.m_dYMax);
					}

					// The center is the midpoint of the edges; X edges at 100 and 300 give X 200.
					pn.X = fX1 + ((fX2 - fX1) / 2f);
					pn.Y = fY1 + ((fY2 - fY1) / 2f);
				}
			}
			else
			{
				if (m_locationCoordSystem == CoordinateSystem.AxisValues)
				{
					if (m_axisX != null && m_axisY != null && m_axisX.m_transform != null)
					{
						pn.X = AxisValueToRenderCoordX(dValueX, dValueY, m_locationAxisValues.m_dX, sweepPageIndex);
						pn.Y = m_axisY.ValueToRenderCoord(m_locationAxisValues.m_dY);

						// An axis-value location counts as inside only when its X value lies in
						// the current range.
						m_bLocationValueInsideGraphRange = dValueX <= m_locationAxisValues.m_dX && m_locationAxisValues.m_dX <= dValueY;
					}
				}
				else if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
				{
					pn.X = (float)m_pnLocationScreenCoords.m_dX;
					pn.Y = (float)m_pnLocationScreenCoords.m_dY;
					// Screen-coordinate locations always count as inside.
					m_bLocationValueInsideGraphRange = true;
				}
				else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
				{
					// A relative location starts from the target's render point and adds the
					// stored offset.
					pn = CalcTargetRenderCoord(dValueX, dValueY, sweepPageIndex);
					pnOld = ExtensionsClass.ToArctionPointFloat(pn);
					pn.Y += (float)(m_pnLocationRelativeOffset.Y);
					pn.X += (float)(m_pnLocationRelativeOffset.X);
					m_bLocationValueInsideGraphRange = true;
				}
			}

			// KeepVisible builds the box around the origin, shifts it by the anchor, rotates it,
			// moves it to pn, takes the axis-aligned bounds of the four corners, and then moves pn
			// so those bounds sit 1 px inside the view margins.
			if (m_bKeepVisible && ExtensionsClass.IsUsable(m_chart, false) && m_chart.m_viewXY != null)
			{
				RD.SizeFloat sizeFloat = CalcSizeRenderCoord(dValueX, dValueY, sweepPageIndex);

				float
					left = -sizeFloat.Width / 2f,
					top = -sizeFloat.Height / 2f,
					right = left + sizeFloat.Width,
					bottom = top + sizeFloat.Height,
					width = sizeFloat.Width,
					height = sizeFloat.Height;

				// Anchor 0.5 gives no displacement. Anchor 0 on a 100 px wide box gives −50, so
				// the box spans from pn.X to pn.X + 100.
				float
					anchorXDisplacement = (float)((m_pnAnchor.m_dX - 0.5) * width),
					anchorYDisplacement = (float)((m_pnAnchor.m_dY - 0.5) * height);

				left = left - anchorXDisplacement;
				right -= anchorXDisplacement;
				top -= anchorYDisplacement;
				bottom -= anchorYDisplacement;

				double rotation = MathRoutines.DegreesAsRadians(m_dAngle);

				PointFloat a = MathRoutines.Rotate(new PointFloat(left, top), rotation);
				PointFloat b = MathRoutines.Rotate(new PointFloat(right, top), rotation);
				PointFloat c = MathRoutines.Rotate(new PointFloat(right, bottom), rotation);
				PointFloat d = MathRoutines.Rotate(new PointFloat(left, bottom), rotation);

				a.X += pn.X;
				a.Y += pn.Y;

				b.X += pn.X;
				b.Y += pn.Y;

				c.X += pn.X;
				c.Y += pn.Y;

				d.X += pn.X;
				d.Y += pn.Y;

				PointFloat[] box = new PointFloat[]
				{
					a, b, c, d
				};

				// The bounds start at the first corner and are extended by the other three in the
				// loop below.
				left = box[0].X;
				top = box[0].Y;
				right = box[0].X;
				bottom = box[0].Y;

				width = right - left;
				height = bottom - top;

				for (int i = 1; i < 4; i++)
				{
					left = Math.Min(left, box[i].X);
					right = Math.Max(right, box[i].X);

					top = Math.Min(top, box[i].Y);
					bottom = Math.Max(bottom, box[i].Y);
				}

				// For rounded and elliptical shapes the rotated rectangle's corners extend past
				// the drawn shape, so each side shrinks by r·(|sin|+|cos|−1). This is 0 at 0° or
				// 90°, and about 4.14 px at 45° with a radius of 10.
				if (m_style == AnnotationStyle.RoundedCallout ||
					m_style == AnnotationStyle.RoundedRectangle ||
					m_style == AnnotationStyle.RoundedRectangleArrow ||
					m_style == AnnotationStyle.Ellipse ||
					m_style == AnnotationStyle.EllipseArrow)
				{
					// We will take some round corners into account

					float disX = (float)(m_iCornerRoundRadius * (Math.Abs(Math.Sin(rotation)) + Math.Abs(Math.Cos(rotation)) - 1));
					float disY = (float)(m_iCornerRoundRadius * (Math.Abs(Math.Cos(rotation)) + Math.Abs(Math.Sin(rotation)) - 1));

					left += disX;
					right -= disX;
					top += disY;
					bottom -= disY;
				}

				width = right - left;
				height = bottom - top;

				right = left + width;
				bottom = top + height;

				// Keep visible:

				// X Overed left margin
				if (left < m_chart.m_viewXY.m_iMarginLeft)
				{
					// The checks run left, right, top, bottom. When a box overflows both left and
					// right, the right check runs last and wins. Example: left margin 50 and width
					// 80 with no anchor displacement gives pn.X = 50 + 40 + 1 = 91.
					pn.X = m_chart.m_viewXY.m_iMarginLeft + (width / 2) + 1 + anchorXDisplacement;
				}
				// X Overed right margin
				if (m_chart.m_iRenderContextWidth - m_chart.m_viewXY.m_iMarginRight < right)
				{
					pn.X = m_chart.m_iRenderContextWidth - m_chart.m_viewXY.m_iMarginRight - (width / 2) - 1 + anchorXDisplacement;
				}
				// Y Overed top margin
				if (top < m_chart.m_viewXY.m_iMarginTop)
				{
					pn.Y = m_chart.m_viewXY.m_iMarginTop + (height / 2) + 1 + anchorYDisplacement;

				}
				// Y Overed bottom margin
				if (m_chart.m_iRenderContextHeight - m_chart.m_viewXY.m_iMarginBottom < bottom)
				{
					pn.Y = m_chart.m_iRenderContextHeight - m_chart.m_viewXY.m_iMarginBottom - (height / 2) - 1 + anchorYDisplacement;
				}

				// The relative offset is rewritten as the distance from the target point to the
				// adjusted center, so the kept-visible position is stored.
				if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
				{
					m_pnLocationRelativeOffset.m_dX = pn.X - pnOld.X;
					m_pnLocationRelativeOffset.m_dY = pn.Y - pnOld.Y;

					m_pnLocationRelativeOffset.UpdateDependencyPropertyStronglyTyped();
				}
			}
			

			return pn;
		}

		/// <summary>
		/// Maps an X axis value to render X across the scale-break page ranges of a page; page 0 or
		/// less uses m_listPageRanges, otherwise m_listBreakPageRanges. A value inside a range maps
		/// on that range's segment. Otherwise the value is mapped from, or snapped to the edge of,
		/// a neighboring range; NaN is returned when none applies.
		/// </summary>
		float AxisValueToRenderCoordX(double dValueX, double dValueY, double dAxisValue, int sweepPageIndex = 0)
		{
			LineRangeForCoord rangeBefore = null;
			LineRangeForCoord rangeAfter = null;
			
			int iLastIndex = 0;
			double dScale = m_axisX.m_transform.m_dScale;

			if (sweepPageIndex <= 0)
			{
				iLastIndex = m_axisX.m_scaleBreakLayout.m_listPageRanges.Count - 1;
			}
			else
			{
				iLastIndex = m_axisX.m_scaleBreakLayout.m_listBreakPageRanges.Count - 1;
			}

			Axes.ScaleBreak scaleBreak = m_axisX.FindScaleBreakUsingValue(dAxisValue);
			// A value inside a scale break counts only if that break lies within the axis minimum
			// and maximum; this decides between snapping to a page edge and returning NaN.
			bool bInsideScaleBreak = scaleBreak != null ? scaleBreak.IsPointInside(m_axisX.m_dMinimum, m_axisX.m_dMaximum) : false;

			for (int ixy = 0; ixy <= iLastIndex; ixy++)
			{
				LineRangeForCoord range = sweepPageIndex <= 0 ? m_axisX.m_scaleBreakLayout.m_listPageRanges[ixy] : m_axisX.m_scaleBreakLayout.m_listBreakPageRanges[ixy];
				// A direct hit is taken only when no scale break contains the value.
				if (scaleBreak == null && range.RangeMin <= dAxisValue && dAxisValue <= range.RangeMax)
				{
					return (float)m_axisX.ValueToCoordOnSegment(dValueX, range.Minimum, range.Maximum, dAxisValue, dScale, range.Bounds.Width, range.Bounds.Left, range.Bounds.Right);
				}
				// rangeBefore becomes the first range, scanning forward, that starts at or after
				// the value.
				if (rangeBefore == null && dAxisValue <= range.RangeMin)
				{
					rangeBefore = range;
				}

				if (rangeAfter == null)
				{
					// A second cursor walks the same list from the end in the same loop;
					// rangeAfter becomes the last range that ends at or before the value.
					range = sweepPageIndex <= 0 ? m_axisX.m_scaleBreakLayout.m_listPageRanges[iLastIndex - ixy] : m_axisX.m_scaleBreakLayout.m_listBreakPageRanges[iLastIndex - ixy];
				
					if (range.RangeMax <= dAxisValue)
					{
						rangeAfter = range;
					}
				}
			}

			if (rangeBefore != null)
			{
				if (scaleBreak == null)
				{
					return (float)m_axisX.ValueToCoordOnSegment(rangeBefore.RangeMin, rangeBefore.Minimum, rangeBefore.Maximum, dAxisValue, dScale, rangeBefore.Bounds.Width, rangeBefore.Bounds.Left, rangeBefore.Bounds.Right);
				}
				if (bInsideScaleBreak)
				{
					// A value inside a visible break snaps to the near edge of the following
					// range, which is mirrored on a reversed axis.
					return !m_axisX.m_bReversed ? rangeBefore.Bounds.Left : rangeBefore.Bounds.Right;
				}
				return float.NaN;
			}
			else if (rangeAfter != null)
			{
				if (scaleBreak == null)
				{
					return (float)m_axisX.ValueToCoordOnSegment(rangeAfter.RangeMin, rangeAfter.Minimum, rangeAfter.Maximum, dAxisValue, dScale, rangeAfter.Bounds.Width, rangeAfter.Bounds.Left, rangeAfter.Bounds.Right);
				}
				if (bInsideScaleBreak)
				{
					return !m_axisX.m_bReversed ? rangeAfter.Bounds.Right : rangeAfter.Bounds.Left;
				}
				return float.NaN;
			}
			else
			{
				return float.NaN;
			}
		}

		/// <summary>
		/// Returns the annotation size in pixels for the X range and page, according to the sizing
		/// mode.
		/// </summary>
		internal override RD.SizeFloat CalcSizeRenderCoord(double dValueX, double dValueY, int sweepPageIndex = 0)
		{
			RD.SizeFloat spfRet = new RD.SizeFloat();

			spfRet.Width = 0;
			spfRet.Height = 0;
			
			if (m_sizing == AnnotationXYSizing.ScreenCoordinates)
			{
				// User has resized this annotation

				spfRet.Width = (float)m_sizeScreenCoords.m_dWidth;
				spfRet.Height = (float)m_sizeScreenCoords.m_dHeight;
			}
			else if (m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
			{
				// Axis values coordinates

				// Fit to grid

				spfRet.Width = m_axisX.ValueToCoordInView(m_boundsAxisValues.m_dXMax, dValueX, dValueY) - m_axisX.ValueToCoordInView(m_boundsAxisValues.m_dXMin, dValueX, dValueY);
				// On a reversed axis the difference is negative, so the absolute value is used;
				// the Y difference below is treated the same way.
				if (spfRet.Width < 0) spfRet.Width = -spfRet.Width;

				// Height is fixed.
				spfRet.Height = m_axisY.ValueToRenderCoord(m_boundsAxisValues.m_dYMax) - m_axisY.ValueToRenderCoord(m_boundsAxisValues.m_dYMin);
				if (spfRet.Height < 0) spfRet.Height = -spfRet.Height;
			}
			else if (m_sizing == AnnotationXYSizing.Automatic)
			{
				// Automatic sizing

				if (m_textStyle.m_bVisible && m_sizeText.IsEmpty && m_chart.m_rd != null)
				{
					InitializePropertiesText(false);
				}
				
				if (m_style == AnnotationStyle.Triangle ||
					m_style == AnnotationStyle.TriangleArrow)
				{
					ScaleTriangleSize(m_sizeText, ref spfRet);
				}
				else
				{
					// The padding is added on every side; text 80×20 with padding 5 gives 90×30.
					spfRet.Width = m_sizeText.Width + (2 * m_iAutoSizePadding);
					spfRet.Height = m_sizeText.Height + (2 * m_iAutoSizePadding);
				}

				// A drop shadow adds its offset to the size, and a high-contrast shadow adds 2 px
				// each way.
				if (m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
				{
					spfRet.Width += m_textStyle.m_shadow.m_offset.m_iX;
					spfRet.Height += m_textStyle.m_shadow.m_offset.m_iY;
				}
				else if (m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
				{
					spfRet.Width += 2;
					spfRet.Height += 2;
				}
			}
			else
			{
				// Any other sizing value calls Debugger.Break, and the size stays 0×0.
				System.Diagnostics.Debugger.Break();
			}

			return spfRet;
		}

		/// <summary>
		/// Same as CalcSizeRenderCoord but without an X range: bounds use plain ValueToCoord, and
		/// text is measured with the chart's temporary measuring entity whether or not the text is
		/// visible.
		/// </summary>
		internal override RD.SizeFloat CalcSizeRenderCoordWithoutRange()
		{
			RD.SizeFloat spfRet = new RD.SizeFloat();

			spfRet.Width = 0;
			spfRet.Height = 0;

			if (m_sizing == AnnotationXYSizing.ScreenCoordinates)
			{
				// User has resized this annotation

				spfRet.Width = (float)m_sizeScreenCoords.m_dWidth;
				spfRet.Height = (float)m_sizeScreenCoords.m_dHeight;
			}
			else if (m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
			{
				// Axis values coordinates

				// Fit to grid

				spfRet.Width = m_axisX.ValueToCoord(m_boundsAxisValues.m_dXMax, false) - m_axisX.ValueToCoord(m_boundsAxisValues.m_dXMin, false);
				if (spfRet.Width < 0) spfRet.Width = -spfRet.Width;

				// Height is fixed.
				spfRet.Height = m_axisY.ValueToCoord(m_boundsAxisValues.m_dYMax, false) - m_axisY.ValueToCoord(m_boundsAxisValues.m_dYMin, false);
				if (spfRet.Height < 0) spfRet.Height = -spfRet.Height;
			}
			else if (m_sizing == AnnotationXYSizing.Automatic)
			{
				// Automatic sizing

				if (m_sizeText.IsEmpty && m_chart.m_rdTempEntityForMeasuringTextSize != null)
				{
					InitializePropertiesText(true);
				}

				if (m_style == AnnotationStyle.Triangle ||
					m_style == AnnotationStyle.TriangleArrow)
				{
					ScaleTriangleSize(m_sizeText, ref spfRet);
				}
				else
				{
					spfRet.Width = m_sizeText.Width + (2 * m_iAutoSizePadding);
					spfRet.Height = m_sizeText.Height + (2 * m_iAutoSizePadding);
				}

				if (m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
				{
					spfRet.Width += m_textStyle.m_shadow.m_offset.m_iX;
					spfRet.Height += m_textStyle.m_shadow.m_offset.m_iY;
				}
				else if (m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
				{
					spfRet.Width += 2;
					spfRet.Height += 2;
				}
			}

			return spfRet;
		}

		/// <summary>
		/// Tests whether any part of the annotation falls inside the clip area: a box corner, a
		/// crossing edge, an area corner inside the box, or the target. x is passed on as the sweep
		/// page index. When y is 2 the X limits come from the sweep pages; otherwise lineRange, if
		/// given, supplies both the area and the X value range.
		/// </summary>
		internal bool CheckInsideGraph(int x, int y, LineRangeForCoord lineRange = null)
		{
			// Links the annotation to the chart's view on demand; if the recursive update does not
			// set m_viewXY, it is taken directly from the chart.
			if (m_viewXY == null)
			{
				if (m_chart != null)
				{
					UpdateDependencyPropertyRecursion(m_chart.m_viewXY);
				}
				else
				{
					return false;
				}

				if (m_viewXY == null)
				{
					m_viewXY = m_chart.m_viewXY;
				}
			}

			if (m_axisX == null)
			{
				UpdateDependencyPropertyRecursion(m_chart.ViewXY);
			}

			if (m_viewXY == null)
			{
				return false;
			}

			// The default area is the plot area inside the view margins.
			float
				left = m_viewXY.m_iMarginLeft,
				top = m_viewXY.m_iMarginTop,
				right = m_chart.m_iRenderContextWidth - m_viewXY.m_iMarginRight,
				bottom = m_chart.m_iRenderContextHeight - m_viewXY.m_iMarginBottom;

			if (y == 2)
			{
				if (m_axisX == null)
				{
					return false;
				}

				if (x == 0)
				{
					// x equal to 0 selects the sweep page, and any other value selects the sweep
					// break page.
					left = m_axisX.m_sweepPageBounds.Left;
					right = m_axisX.m_sweepPageBounds.Right;
				}
				else
				{
					left = m_axisX.m_sweepBreakPageBounds.Left;
					right = m_axisX.m_sweepBreakPageBounds.Right;
				}
			}
			else if(lineRange != null)
			{
				left = lineRange.Bounds.Left;
				top = lineRange.Bounds.Top;
				right = lineRange.Bounds.Right;
				bottom = lineRange.Bounds.Bottom;
			}

			// With ClipInsideGraph off the area grows to the full render height. It also grows to
			// the full width unless sweep clipping applies to this y == 2 call.
			if (m_bLimitInsideGraphMargins == false)
			{
				// If extended outside the graph area then set it to cover also scale areas (because of the margins)
				if (!m_bClipWhenXAxisSweeping || y < 2)
				{
					left = 0;
					right = m_chart.m_iRenderContextWidth;
				}
				top = 0;
				bottom = m_chart.m_iRenderContextHeight;
			}

			double 
				dMinimum = m_axisX != null ? m_axisX.m_dMinimum : double.NegativeInfinity,
				dMaximum = m_axisX != null ? m_axisX.m_dMaximum : double.NegativeInfinity;

			// A given line range replaces the axis limits as the X value range for the location
			// and size calculations.
			if (lineRange != null)
			{
				dMinimum = lineRange.RangeMin;
				dMaximum = lineRange.RangeMax;
			}

			// Get resized rectangle *with anchor*
			SharpDX.Vector2[] fourCorners = new SharpDX.Vector2[4];
			RD.PointFloat[] resizedRectanglePts = new RD.PointFloat[4];

			SharpDX.Vector2 vAnchor;
			SharpDX.Matrix mRotation;
			SharpDX.Vector2 v1, v2, v3;

			RD.PointFloat pnLocationRenderCoord = CalcLocationRenderCoordOnScreen(dMinimum, dMaximum, x);
			RD.SizeFloat sizeRenderLocationCoord = CalcSizeRenderCoord(dMinimum, dMaximum, x);

			// CalcResizedRectangle fills resizedRectanglePts with the four corners of the
			// anchored, rotated box.
			CalcResizedRectangle(pnLocationRenderCoord, sizeRenderLocationCoord, fourCorners, resizedRectanglePts, out vAnchor, out mRotation, out v1, out v2, out v3);

			// Rectangle
			RD.RectangleRD viewXYGraphAreaRectangle = new RD.RectangleRD(
				left,
				top,
				right - left + 1,
				bottom - top + 1);

			// The area edges are stored as point pairs: 0–1 top, 2–3 right, 4–5 bottom and 6–7
			// left.
			RD.PointFloat[] graphAreaBoundaryLine = new RD.PointFloat[] {
				new RD.PointFloat(left,top), 
				new RD.PointFloat(right,top),
				new RD.PointFloat(right, top), 
				new RD.PointFloat(right, bottom),
				new RD.PointFloat(left, bottom), 
				new RD.PointFloat(right,bottom), 
				new RD.PointFloat(left,top), 
				new RD.PointFloat(left, bottom)
			};

			// First check all the corners

			for (int s = 0; s < resizedRectanglePts.Length; s++)
			{
				// One corner inside the area is enough.
				RD.PointFloat r = resizedRectanglePts[s];
				if (viewXYGraphAreaRectangle.Contains(r))
				{
					return true;
				}
			}

			// Now test lines
			for (int i = 0; i < resizedRectanglePts.Length; i++)
			{
				int t3 = 0;
				int t2 = 0;

				// The corner pairs 0–1, 1–3, 3–2 and 2–0 walk around the box perimeter, so corner
				// 3 follows corner 1.
				if (i == 0) { t2 = 0; t3 = 1; }
				if (i == 1) { t2 = 1; t3 = 3; }
				if (i == 2) { t2 = 3; t3 = 2; }
				if (i == 3) { t2 = 2; t3 = 0; }

				for (int ii = 0; ii < graphAreaBoundaryLine.Length; ii += 2)
				{
					// ii steps by two, so each pass tests one area edge against one box edge.
					int ip2 = ii + 1;
					if (ip2 == graphAreaBoundaryLine.Length) ip2 = 0;

					RD.PointFloat pnIntersection;
					if (MathRoutines.LinesIntersect(resizedRectanglePts[t2], resizedRectanglePts[t3], graphAreaBoundaryLine[ii], graphAreaBoundaryLine[ip2], out pnIntersection))
					{
						return true;
					}
				}
			}

			// Now test rect areas 

			RD.RectangleRD
				rectangleResized = MathRoutines.CalcRectBoundsToEnclosePts(resizedRectanglePts);

			// This catches an area that lies wholly inside the annotation, where no box corner or
			// edge touches it.
			for (int i = 0; i < graphAreaBoundaryLine.Length; i++)
			{
				if (rectangleResized.Contains(graphAreaBoundaryLine[i]))
				{
					return true;
				}
			}
			
			// Finally throw the target point onto the graph 

			if (!StyleHasTarget())
			{
				return false;
			}

			RD.PointFloat pnTargetRenderCoord;
			if (m_axisX != null)
			{
				pnTargetRenderCoord = CalcTargetRenderCoord(dMinimum, dMaximum, x);
			}
			else
			{
				// Without an X axis, a placeholder range of 0..1 is passed.
				pnTargetRenderCoord = CalcTargetRenderCoord(0d, 1d, x);
			}

			if (m_bLimitInsideGraphMargins)
			{
				if (viewXYGraphAreaRectangle.Contains(pnTargetRenderCoord))
				{
					return true;
				}
			}
			else
			{
				// When not limited, the target is tested against the whole render context, and the
				// boundary list is rewritten as a closed polygon of its corners.
				viewXYGraphAreaRectangle.X = 0;
				viewXYGraphAreaRectangle.Y = 0;
				viewXYGraphAreaRectangle.Width = (float)m_chart.m_iRenderContextWidth;
				viewXYGraphAreaRectangle.Height = (float)m_chart.m_iRenderContextHeight;

				if (viewXYGraphAreaRectangle.Contains(pnTargetRenderCoord))
				{
					return true;
				}

				graphAreaBoundaryLine[0].X = viewXYGraphAreaRectangle.X;
				graphAreaBoundaryLine[0].Y = viewXYGraphAreaRectangle.Y;

				graphAreaBoundaryLine[1].X = viewXYGraphAreaRectangle.Width;
				graphAreaBoundaryLine[1].Y = viewXYGraphAreaRectangle.Y;

				graphAreaBoundaryLine[2].X = graphAreaBoundaryLine[1].X;
				graphAreaBoundaryLine[2].Y = graphAreaBoundaryLine[1].Y;

				graphAreaBoundaryLine[3].X = viewXYGraphAreaRectangle.Width;
				graphAreaBoundaryLine[3].Y = viewXYGraphAreaRectangle.Height;

				graphAreaBoundaryLine[4].X = graphAreaBoundaryLine[3].X;
				graphAreaBoundaryLine[4].Y = graphAreaBoundaryLine[3].Y;

				graphAreaBoundaryLine[5].X = viewXYGraphAreaRectangle.X;
				graphAreaBoundaryLine[5].Y = viewXYGraphAreaRectangle.Height;

				graphAreaBoundaryLine[6].X = graphAreaBoundaryLine[5].X;
				graphAreaBoundaryLine[6].Y = graphAreaBoundaryLine[5].Y;

				graphAreaBoundaryLine[7].X = graphAreaBoundaryLine[0].X;
				graphAreaBoundaryLine[7].Y = graphAreaBoundaryLine[0].Y;
			}

			// The final answer comes from MathRoutines.IsPointInPolygon, given the location, the
			// target and the boundary points.
			return MathRoutines.IsPointInPolygon(pnLocationRenderCoord, pnTargetRenderCoord, graphAreaBoundaryLine);
		}

		/// <summary>
		/// When the user grabs a resize nib on an auto-sized annotation, the current automatic size
		/// is frozen into m_sizeScreenCoords and sizing switches to ScreenCoordinates, so later
		/// drags resize in pixels.
		/// </summary>
		protected override void HandleUserOverResizeNib()
		{
			base.HandleUserOverResizeNib();

			// Convert to WindowsSpecific size.
			if (m_sizing == AnnotationXYSizing.Automatic)
			{
				RD.SizeFloat sz = CalcSizeRenderCoord(m_axisX.m_dMinimum, m_axisX.m_dMaximum, 0);

				m_sizeScreenCoords.m_dWidth = sz.Width;
				m_sizeScreenCoords.m_dHeight = sz.Height;

				// The field is set before SetCurrentValue, so the Sizing callback finds the values
				// equal and returns without re-coercing or notifying.
				m_sizing = AnnotationXYSizing.ScreenCoordinates;
				m_sizeScreenCoords.UpdateDependencyPropertyStronglyTyped();

				SetCurrentValue(SizingProperty, m_sizing);
			}
			
			if (m_locationCoordSystem == CoordinateSystem.AxisValues)
			{
				// Snapshots the location's axis values at the start of the resize.
				m_pnLocationValue.X = m_locationAxisValues.m_dX;
				m_pnLocationValue.Y = m_locationAxisValues.m_dY;
			}
		}

		protected override void HandleUserOverTargetNib()
		{
			base.HandleUserOverTargetNib();

			// Snapshots the target's axis values when its nib is grabbed.
			m_targetValue.X = m_pnTargetAxisValues.m_dX;
			m_targetValue.Y = m_pnTargetAxisValues.m_dY;
		}
		
		/// <summary>
		/// Moves the location by the mouse delta since button down, applied to the render location
		/// at button down. The log conversion is used when the X axis needs it. Nothing moves
		/// unless secondary dragging is allowed.
		/// </summary>
		protected override void MoveValueLocationByUser(float x, float y, PointFloat pnRenderLocationCoordOnButtonDown)
		{
			if (m_bAllowSecondaryDragging)
			{
				if (m_axisX != null)
				{
					if (m_axisX.IsLogValueToRenderCorrdMethod())
					{
						m_locationAxisValues.m_dX = m_axisX.ToLogFromRenderCoordX((int)(pnRenderLocationCoordOnButtonDown.X + (x - m_pnButtonDownCoord.X)));
					}
					else
					{
						// If the conversion fails, the previous X value may remain; Y is converted
						// separately below.
						m_axisX.CoordToAxisValue((int)(pnRenderLocationCoordOnButtonDown.X + (x - m_pnButtonDownCoord.X)), out m_locationAxisValues.m_dX, false);
					}
				}

				if (m_axisY != null)
				{
					m_axisY.CoordToAxisValue(pnRenderLocationCoordOnButtonDown.Y + (y - m_pnButtonDownCoord.Y), out m_locationAxisValues.m_dY);
				}

				m_locationAxisValues.UpdateDependencyPropertyStronglyTyped();
			}
		}

		protected override void MoveTargetLocationByUser(float x, float y, PointFloat vButtonDownFromTargetRenderCenter)
		{
			if (m_bAllowTargetMoveByMouse)
			{
				if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
				{
					double r;

					// The stored offset from the target center is subtracted so the tip does not
					// jump under the cursor. A failed conversion keeps the old value.
					if (m_axisX != null && m_axisX.CoordToAxisValue((int)(x - vButtonDownFromTargetRenderCenter.X), out r, false))
					{
						m_pnTargetAxisValues.m_dX = r;
					}

					if (m_axisY != null && m_axisY.CoordToAxisValue(y - vButtonDownFromTargetRenderCenter.Y, out r))
					{
						m_pnTargetAxisValues.m_dY = r;
					}

					m_pnTargetAxisValues.UpdateDependencyPropertyStronglyTyped();
				}
				else
				{
					// A screen-coordinate target takes the raw mouse position.
					m_targetScreenCoord.m_dX = x;
					m_targetScreenCoord.m_dY = y;

					m_targetScreenCoord.UpdateDependencyPropertyStronglyTyped();
				}
			}
		}

		/// <summary>
		/// Rebuilds the location's axis values from the adjusted render point of the page. Page 0
		/// or less uses the main page, page 1 the break page, and any other page uses (0, 0). The
		/// render context origin is added before converting back.
		/// </summary>
		protected override void AdjustLocationAxisValueByUser(int sweepPageIndex)
		{
			double
				r1, r2;
			RD.PointFloat p2;

			p2.X = 0;
			p2.Y = 0;

			if (sweepPageIndex <= 0)
			{
				p2 = m_pnLocationRenderCoordAdjust;
			}
			else if (sweepPageIndex == 1)
			{
				p2 = m_pnLocationRenderCoordAdjustBreakPage;
			}

			if (m_axisX.CoordToAxisValue(m_iRenderContextX + (int)p2.X, out r1, false))
			{
				m_locationAxisValues.m_dX = r1;
			}

			if (m_axisY.CoordToAxisValue(m_iRenderContextY + p2.Y, out r2))
			{
				m_locationAxisValues.m_dY = r2;
			}

			m_locationAxisValues.UpdateDependencyPropertyStronglyTyped();
		}

		/// <summary>
		/// Returns the scale-break page under x, or -1 for none. With ClipInsideGraph off, -1
		/// becomes 0, and without an X axis the result is always 0.
		/// </summary>
		protected override int DetectPositionOverSweepPageIndex(int x)
		{
			int i = -1;

			if (m_axisX != null)
			{
				i = m_axisX.DetectPositionOverScaleBreakPageIndex(x);
				if (i == -1 && !m_bLimitInsideGraphMargins)
				{
					i = 0;
				}
			}
			else
			{
				i = 0;
			}

			return i;
		}

		/// <summary>
		/// Re-links child objects to this annotation and reconciles the axis assignment. A missing
		/// axis is resolved from the stored index through the property setter, and an axis that is
		/// no longer in the view's list sets the index to -1.
		/// </summary>
		internal override bool UpdateDependencyPropertyRecursion(IChartNodeInt owner)
		{
			bool b = base.UpdateDependencyPropertyRecursion(owner);

			if (m_locationAxisValues != null)
			{
				b |= m_locationAxisValues.UpdateDependencyPropertyRecursion(this);
			}

			if (m_boundsAxisValues != null)
			{
				b |= m_boundsAxisValues.UpdateDependencyPropertyRecursion(this);
			}

			if (m_pnTargetAxisValues != null)
			{
				b |= m_pnTargetAxisValues.UpdateDependencyPropertyRecursion(this);
			}

			if (m_textStyle != null)
			{
				m_textStyle.UpdateDependencyPropertyRecursion(this);
			}

			// The returned flag combines only the base call and the three axis-value objects.
			if (m_axisY == null)
			{
				AssignYAxisIndex = m_iAssignYAxisIndex;
			}
			else
			{
				if (ExtensionsClass.IsUsable(m_chart, false) && m_chart.m_viewXY != null && m_chart.m_viewXY.m_listYAxes != null && m_chart.m_viewXY.m_listYAxes.IndexOf(m_axisY) < 0)
				{
					AssignYAxisIndex = -1;
				}
			}

			if (m_axisX == null)
			{
				AssignXAxisIndex = m_iAssignXAxisIndex;

				// If the setter did not produce an X axis, a non-negative index is looked up
				// directly in the X-axis list.
				if (m_iAssignXAxisIndex >= 0)
				{
					if (m_axisX == null && ExtensionsClass.IsUsable(m_chart, false) && m_chart.m_viewXY != null && m_chart.m_viewXY.m_listXAxes != null)
					{
						m_axisX = m_chart.m_viewXY.m_listXAxes[m_iAssignXAxisIndex];
					}
				}
			}
			else
			{
				if (ExtensionsClass.IsUsable(m_chart, false) && m_chart.m_viewXY != null && m_chart.m_viewXY.m_listXAxes != null)
				{
					var index = m_chart.m_viewXY.m_listXAxes.IndexOf(m_axisX);

					if (index < 0)
					{
						AssignXAxisIndex = -1;
					}
				}
			}

			return b;
		}

		internal override void IRenderer_TriggerUserHasChangedAnnotationLocation(ref bool bCancelRendering)
		{
			// The event is raised only when a handler is attached; the handler sees the current
			// axis-value location and may request cancelling.
			if (LocationAxisValuesChangedByUser != null)
			{
				LocationAxisValuesChangedByUserXYEventArgs e = new LocationAxisValuesChangedByUserXYEventArgs();
				e.Annotation = this;
				e.CancelRendering = bCancelRendering;
				e.XValue = m_locationAxisValues.m_dX;
				e.YValue = m_locationAxisValues.m_dY;

				LocationAxisValuesChangedByUser(this, e);

				// The handler's choice is copied back to the caller through the ref parameter.
				bCancelRendering = e.CancelRendering;
			}
		}

		internal override void IRenderer_TriggerUserHasChangedTargetLocation(ref bool bCancelRendering)
		{
			if (TargetChangedByUser != null)
			{
				TargetChangedByUserXYEventArgs e = new TargetChangedByUserXYEventArgs();
				e.Annotation = this;
				e.CancelRendering = bCancelRendering;
				e.XValue = m_pnTargetAxisValues.m_dX;
				e.YValue = m_pnTargetAxisValues.m_dY;

				// Same pattern as the location event, carrying the target's axis values.
				TargetChangedByUser(this, e);

				bCancelRendering = e.CancelRendering;
			}
		}

		/// <summary>
		/// Gets string.
		/// </summary>
		/// <returns>String</returns>
		public override string ToString()
		{
			// Returns a stored string from EmbeddedStrings when no text is set, and an empty
			// string otherwise.
			if (m_strText == null)
			{
				return EmbeddedStrings.Get(88910);
			}
			return "";
		}

		/// <summary>
		/// Renders the annotation as the part of its axis-value box that falls on one scale-break
		/// page range; with forTextMeasuring it measures text instead. pageIndex 0 uses main page
		/// ranges and any other value uses break page ranges. Edges on a visible break snap to its
		/// nearest edge, and NaN edges skip the box unless the target lies in lineRange.
		/// </summary>
		internal void RenderInsideScaleBreakArea(LineRangeForCoord lineRange, int pageIndex, bool forTextMeasuring = false)
		{
			// Rendering needs the chart's render device, and measuring needs the temporary
			// measuring entity; without it the method returns.
			if (forTextMeasuring == false)
			{
				if (m_chart == null || m_chart.m_rd == null)
				{
					return;
				}
			}
			else
			{
				if (m_chart == null || m_chart.m_rdTempEntityForMeasuringTextSize == null)
				{
					return;
				}
			}

			double
				dRangeMin = 0d,
				dRangeMax = 0d;

			RD.PointFloat
				pnTargetRenderCoord,
				pnRenderLocationCoord = new RD.PointFloat();

			RD.SizeFloat
				sizeRenderLocationCoord = new RD.SizeFloat();

			RD.SizeFloat
				sizeFloat;

			// Get annotation box
			float
				fAxisMinCoord = m_axisY.ValueToRenderCoord(m_boundsAxisValues.m_dYMin), 
				fAxisMaxCoord = m_axisY.ValueToRenderCoord(m_boundsAxisValues.m_dYMax);
			// The swap keeps fAxisMinCoord as the smaller screen Y, whatever the axis direction.
			if (fAxisMaxCoord < fAxisMinCoord)
			{
				// Swap.
				float ax = fAxisMaxCoord;
				fAxisMaxCoord = fAxisMinCoord;
				fAxisMinCoord = ax;
			}

			m_bLocationValueInsideGraphRange = false;

			LineRangeForCoord 
				scaleBreakAreaLeft = null, 
				scaleBreakAreaRight = null;

			Axes.ScaleBreak
				scaleBreakXMin = m_axisX.FindScaleBreakUsingValue(m_boundsAxisValues.m_dXMin),
				scaleBreakXMax = m_axisX.FindScaleBreakUsingValue(m_boundsAxisValues.m_dXMax);

			bool
				xMinIsInsideScaleBreak = scaleBreakXMin != null ? scaleBreakXMin.IsPointInside(m_axisX.m_dMinimum, m_axisX.m_dMaximum) : false,
				xMaxIsInsideScaleBreak = scaleBreakXMax != null ? scaleBreakXMax.IsPointInside(m_axisX.m_dMinimum, m_axisX.m_dMaximum) : false;

			List<LineRangeForCoord> ranges = pageIndex == 0 ? m_axisX.m_scaleBreakLayout.m_listPageRanges : m_axisX.m_scaleBreakLayout.m_listBreakPageRanges;

			float
				fScreenCoordXMin = 0f, 
				fScreenCoordXMax = 0f;

			if (scaleBreakXMin == null || scaleBreakXMax == null)
			{
				// Fit to x axis break areas

				if (ranges != null)
				{
					// One loop scans both ends of the list. From the end it finds the range
					// holding XMax, or the last one starting below it; from the start it finds the
					// range holding XMin, or the first one ending above it.
					for (int i = ranges.Count - 1, s = 0; s <= i; s++)
					{
						if (scaleBreakXMax == null)
						{
							LineRangeForCoord rb = ranges[i - s];
							if ((rb.RangeMin <= m_boundsAxisValues.m_dXMax && m_boundsAxisValues.m_dXMax <= rb.RangeMax)
								|| (scaleBreakAreaRight == null && rb.RangeMin < m_boundsAxisValues.m_dXMax))
							{
								scaleBreakAreaRight = rb;
							}
						}
						if (scaleBreakXMin == null)
						{
							LineRangeForCoord rb = ranges[s];
							if ((rb.RangeMin <= m_boundsAxisValues.m_dXMin && m_boundsAxisValues.m_dXMin <= rb.RangeMax)
								|| (scaleBreakAreaLeft == null && m_boundsAxisValues.m_dXMin < rb.RangeMax))
							{
								scaleBreakAreaLeft = rb;
							}
						}
					}
				}
			}

			double dScale = m_axisX.m_transform.m_dScale;

			fScreenCoordXMin = 0f;
			if (scaleBreakAreaLeft != null)
			{
				// XMin is mapped on the range found for it. Failing that, it falls back to XMax's
				// range and then to lineRange.
				fScreenCoordXMin = (float)m_axisX.ValueToCoordOnSegment(scaleBreakAreaLeft.RangeMin, scaleBreakAreaLeft.Minimum, scaleBreakAreaLeft.Maximum, m_boundsAxisValues.m_dXMin, dScale, scaleBreakAreaLeft.Bounds.Width, scaleBreakAreaLeft.Bounds.Left, scaleBreakAreaLeft.Bounds.Right);
			}
			else if (scaleBreakXMin == null)
			{
				if (scaleBreakAreaRight != null)
				{
					fScreenCoordXMin = (float)m_axisX.ValueToCoordOnSegment(scaleBreakAreaRight.RangeMin, scaleBreakAreaRight.Minimum, scaleBreakAreaRight.Maximum, m_boundsAxisValues.m_dXMin, dScale, scaleBreakAreaRight.Bounds.Width, scaleBreakAreaRight.Bounds.Left, scaleBreakAreaRight.Bounds.Right);
				}
				else
				{
					fScreenCoordXMin = (float)m_axisX.ValueToCoordOnSegment(lineRange.RangeMin, lineRange.Minimum, lineRange.Maximum, m_boundsAxisValues.m_dXMin, dScale, lineRange.Bounds.Width, lineRange.Bounds.Left, lineRange.Bounds.Right);
				}
			}
			else
			{
				// An XMin inside a visible break snaps to the nearest page edge; inside a hidden
				// break it becomes NaN.
				if (xMinIsInsideScaleBreak)
				{
					// Start coordinate is on discontinuity
					fScreenCoordXMin = FindNearestBreakEdgeCoord(m_boundsAxisValues.m_dXMin);
				}
				else
				{
					fScreenCoordXMin = float.NaN;
				}
			}

			fScreenCoordXMax = 0f;
			if (scaleBreakAreaRight != null)
			{
				fScreenCoordXMax = (float)m_axisX.ValueToCoordOnSegment(scaleBreakAreaRight.RangeMin, scaleBreakAreaRight.Minimum, scaleBreakAreaRight.Maximum, m_boundsAxisValues.m_dXMax, dScale, scaleBreakAreaRight.Bounds.Width, scaleBreakAreaRight.Bounds.Left, scaleBreakAreaRight.Bounds.Right);
			}
			else if (scaleBreakXMax == null)
			{
				if (scaleBreakAreaLeft != null)
				{
					fScreenCoordXMax = (float)m_axisX.ValueToCoordOnSegment(scaleBreakAreaLeft.RangeMin, scaleBreakAreaLeft.Minimum, scaleBreakAreaLeft.Maximum, m_boundsAxisValues.m_dXMax, dScale, scaleBreakAreaLeft.Bounds.Width, scaleBreakAreaLeft.Bounds.Left, scaleBreakAreaLeft.Bounds.Right);
				}
				else
				{
					fScreenCoordXMax = (float)m_axisX.ValueToCoordOnSegment(lineRange.RangeMin, lineRange.Minimum, lineRange.Maximum, m_boundsAxisValues.m_dXMax, dScale, lineRange.Bounds.Width, lineRange.Bounds.Left, lineRange.Bounds.Right);
				}
			}
			else
			{
				if (xMaxIsInsideScaleBreak)
				{
					// End coordinate is on discontinuity
					fScreenCoordXMax = FindNearestBreakEdgeCoord(m_boundsAxisValues.m_dXMax);
				}
				else
				{
					fScreenCoordXMax = float.NaN;
				}
			}

			// On a reversed axis the edges swap so that the minimum stays the left screen edge.
			if (m_axisX.m_bReversed)
			{
				float ax = fScreenCoordXMax;
				fScreenCoordXMax = fScreenCoordXMin;
				fScreenCoordXMin = ax;
			}

			m_bLocationValueInsideGraphRange = !float.IsNaN(fScreenCoordXMin) && !float.IsNaN(fScreenCoordXMax);

			dRangeMin = lineRange.RangeMin;
			dRangeMax = lineRange.RangeMax;

			// A target inside this page range keeps the annotation visible even when the box edges
			// are NaN.
			pnTargetRenderCoord = CalcTargetRenderCoord(dRangeMin, dRangeMax, pageIndex);
			if (StyleHasTarget() && IsPointInsideRange(lineRange, pnTargetRenderCoord))
			{
				m_bLocationValueInsideGraphRange = true;
			}
			
			if (m_bLocationValueInsideGraphRange)
			{
				// Example: X edges 100 and 300 with Y edges 50 and 150 give a center of (200, 100)
				// and a size of 200×100.
				pnRenderLocationCoord = new RD.PointFloat((fScreenCoordXMin + fScreenCoordXMax) / 2f, (fAxisMinCoord + fAxisMaxCoord) / 2f);

				sizeRenderLocationCoord = new RD.SizeFloat(fScreenCoordXMax - fScreenCoordXMin, fAxisMaxCoord - fAxisMinCoord);
			}
			else
			{
				return;
			}

			sizeFloat = sizeRenderLocationCoord;

			bool 
				bProcessCoordY = true,
				bProcessCoordX = true;

			// Decides whether X and Y are processed for this range and page before drawing or
			// measuring.
			CheckProcessCoordsForScaleBreak(out bProcessCoordX, out bProcessCoordY, dRangeMin, dRangeMax, pageIndex);

			if (!forTextMeasuring)
			{
				RenderForScaleBreak(pageIndex, bProcessCoordX, bProcessCoordY, pnTargetRenderCoord, pnRenderLocationCoord, sizeRenderLocationCoord, sizeFloat);
			}
			else
			{
				MeasureTextForScaleBreak(pageIndex, bProcessCoordX, bProcessCoordY, pnTargetRenderCoord, pnRenderLocationCoord, sizeRenderLocationCoord, sizeFloat);
			}
		}

		bool IsPointInsideRange(LineRangeForCoord lineRange, RD.PointFloat pn)
		{
			// Bounds are inclusive on all four sides.
			return lineRange.Bounds.Left <= pn.X && pn.X <= lineRange.Bounds.Right && lineRange.Bounds.Top <= pn.Y && pn.Y <= lineRange.Bounds.Bottom;
		}

		/// <summary>
		/// Walks the main page ranges and returns the pixel edge, start or end, whose value is
		/// nearest to dValue. A start maps to Left and an end to Right, mirrored on a reversed
		/// axis. Ties go to the later candidate: for ranges 0..10 and 20..30 and a value of 15, the
		/// result is the Left edge of 20..30.
		/// </summary>
		float FindNearestBreakEdgeCoord(double dValue)
		{
			float fCoord = 0f;
			double dMinDistance = double.MaxValue;

			for (int i = 0; i < m_axisX.m_scaleBreakLayout.m_listPageRanges.Count; i++)
			{
				double dPreviousMinDistance = dMinDistance;
				LineRangeForCoord range = m_axisX.m_scaleBreakLayout.m_listPageRanges[i];

				double dDistanceToStart = range.RangeMin - dValue;
				if (dDistanceToStart < 0d)
				{
					dDistanceToStart = -dDistanceToStart;
				}

				if (dDistanceToStart <= dMinDistance)
				{
					dMinDistance = dDistanceToStart;
					if (m_axisX.m_bReversed)
					{
						fCoord = range.Bounds.Right;
					}
					else
					{
						fCoord = range.Bounds.Left;
					}
				}

				double dDistanceToEnd = range.RangeMax - dValue;
				if (dDistanceToEnd < 0d)
				{
					dDistanceToEnd = -dDistanceToEnd;
				}

				if (dDistanceToEnd <= dMinDistance)
				{
					dMinDistance = dDistanceToEnd;
					if (m_axisX.m_bReversed)
					{
						fCoord = range.Bounds.Left;
					}
					else
					{
						fCoord = range.Bounds.Right;
					}
				}

				if (dPreviousMinDistance < dMinDistance)
				{
					break;
				}
			}

			return fCoord;
		}

		/// <summary>
		/// Computes target, location and size for a range and page. Normally it caches
		/// screen-coordinate positions as axis values. With bRestoreFromAxisValues it instead
		/// rebuilds those screen positions from the caches.
		/// </summary>
		internal override void CalcRenderCoordinates(double dValueMin, double dValueMax, int sweepPageIndex, out RD.PointFloat pnTargetRenderCoord, out RD.PointFloat pnLocationRenderCoord, out RD.SizeFloat sizeRenderCoord, out RD.SizeFloat sizeRenderCoordOriginal, bool bRestoreFromAxisValues = false)
		{
			pnTargetRenderCoord = CalcTargetRenderCoord(dValueMin, dValueMax, sweepPageIndex);
			pnLocationRenderCoord = CalcLocationRenderCoordOnScreen(dValueMin, dValueMax, sweepPageIndex);
			sizeRenderCoord = CalcSizeRenderCoord(dValueMin, dValueMax, sweepPageIndex);
			// Both size outputs are the same value here.
			sizeRenderCoordOriginal = sizeRenderCoord;

			if (m_axisX != null && m_axisY != null)
			{
				if (!bRestoreFromAxisValues)
				{
					double dX, dY;

					// Screen-placed location and target are converted into axis values and cached
					// for a later restore.
					if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
					{
						m_axisX.CoordToAxisValue((int)pnLocationRenderCoord.X, out dX, false);
						m_axisY.CoordToAxisValue((float)pnLocationRenderCoord.Y, out dY);
						m_pnLocationAxisValueCache.X = dX;
						m_pnLocationAxisValueCache.Y = dY;
					}

					if (m_targetCoordSystem == AnnotationTargetCoordinates.ScreenCoordinates)
					{
						m_axisX.CoordToAxisValue((int)pnTargetRenderCoord.X, out dX, false);
						m_pnTargetAxisValueCache.X = dX;
						m_axisY.CoordToAxisValue(pnTargetRenderCoord.Y, out dY);
						m_pnTargetAxisValueCache.Y = dY;
					}
				}
				else
				{
					if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
					{
						// The restore uses the scale-break-aware X conversion, with the reversed
						// flag false and no range.
						pnLocationRenderCoord.X = m_axisX.ValueToCoordWithScaleBreaks(m_pnLocationAxisValueCache.X, false, null);
						pnLocationRenderCoord.Y = m_axisY.ValueToRenderCoord(m_pnLocationAxisValueCache.Y);
					}
					else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
					{
						// For a target-relative location, the target's render point is converted
						// into the target cache.
						double dX;
						m_axisX.CoordToAxisValue((int)pnTargetRenderCoord.X, out dX, false);
						m_pnTargetAxisValueCache.X = dX;

						double dY;
						m_axisY.CoordToAxisValue(pnTargetRenderCoord.Y, out dY);
						m_pnTargetAxisValueCache.Y = dY;
					}

					if (m_targetCoordSystem == AnnotationTargetCoordinates.ScreenCoordinates)
					{
						pnTargetRenderCoord.X = m_axisX.ValueToCoordWithScaleBreaks(m_pnTargetAxisValueCache.X, false, null);
						pnTargetRenderCoord.Y = m_axisY.ValueToRenderCoord(m_pnTargetAxisValueCache.Y);
					}
				}
			}
		}
		#endregion
	}
}
