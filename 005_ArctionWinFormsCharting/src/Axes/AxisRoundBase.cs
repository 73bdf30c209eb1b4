/*
 * Provides the shared state and behaviour of round chart axes: label font, title and units, circle
 * color and thickness, angular grid options, scale nib, and drag and mouse state. Property setters
 * clamp values, mark dirty flags and raise change notifications. BuildAngularAxisDrawData and
 * RebuildAngularGrid later turn that state into circle, tick, grid line and label draw data and
 * clear the flags. RebuildAngularGrid also sets the drag radii that MouseHitCircularAxis uses for
 * hit testing. The axis disposes replaced sub-objects and, in Dispose, all it holds, while derived
 * classes supply the font, grid parameters, title position and value mapping.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.TypeConverters;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.Extensions;
using Arction.WinForms.Charting.Views.ViewRound;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Alignment = Arction.RenderingDefinitions.Alignment;
using Size = Arction.RenderingDefinitions.SizeFloat;
using Rectangle = Arction.RenderingDefinitions.RectangleRD;
using PointFloatRD = Arction.RenderingDefinitions.PointFloat;

namespace Arction.WinForms.Charting.Axes
{
    /// <summary>
    /// Base class for round axes.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Base class for round axes.")]
    public abstract class AxisRoundBase : HighlightingItemBase
    {
        #region Public methods and fields and enums and delegates

        #region Public methods

        /// <summary>
        /// Convert value to coordinates.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="useDIP"></param>
        /// <returns></returns>
        public abstract PointFloat ValueToCoord(IPointRound value, bool useDIP = true);

        #endregion

        #region Public fields, properties, events, delegates and enums

        #region Properties

        #region Appearance

        #region Labels properties

        /// <summary>
        /// Labels font.
        /// </summary>
        [Description("Labels font.")]
        public Font LabelsFont
        {
            get { return m_labelsFontRef; }
            set
            {
                // The axis owns its label font, so the old font is disposed when a different
                // instance is assigned; reassigning the current font leaves it alive. Dispose also
                // releases whatever font is held at that time.
                if (m_labelsFontRef != null && !ReferenceEquals(m_labelsFontRef, value))
                {
                    m_labelsFontRef.Dispose();
                }
                m_labelsFontRef = value;
                // The shared font is what text measuring and batch text drawing use; if the
                // conversion yields null, CreateLabelsFont is called so a usable font exists
                // again.
                m_labelsFontSharedRef = m_labelsFontRef.ToFont();

                if (m_labelsFontSharedRef == null)
                {
                    CreateLabelsFont();
                }

                // Label height is remeasured only when a chart with a text measurer is attached;
                // otherwise m_iLabelHeight keeps its previous value until BuildLabelHeight runs.
                if (LightningChartRef != null &&
                    LightningChartRef.MeasureText != null)
                {
                    m_iLabelHeight = (int)LightningChartRef.MeasureText(csLabelsTestString, m_labelsFontSharedRef).Height;
                }
                AppearanceNotifyChange(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Angular label visible.
        /// </summary>
        [Description("Angular label visible.")]
        [DefaultValue(true)]
        public bool AngularLabelsVisible
        {
            get { return m_bAngularLabelsVisible; }
            set
            {
                m_bAngularLabelsVisible = value;
                AppearanceNotifyChange(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Text for labels that indicates how long labels can be due to drawing precision etc.
        /// </summary>
        private const string csLabelsTestString = "paTu";

        /// <summary>
        /// Minimum range.
        /// </summary>
        protected const double cdMinRange = 1e-300;

        #endregion

        #region Title properties

        /// <summary>
        /// Axis title.
        /// </summary>
        [Description("Axis title.")]
        public RoundAxisTitle Title
        {
            get { return m_title; }
            set
            {
                // SetTitle disposes the replaced title and reparents the new one; a null value is
                // stored as is, unlike the ScaleNibs setter, which substitutes a default nib.
                SetTitle(value);
                AppearanceNotifyChange(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Axis units.
        /// </summary>
        [Description("Axis units.")]
        public RoundAxisTitle Units
        {
            get { return m_units; }
            set
            {
                // Same ownership rules as Title: the previous units object is disposed unless the
                // same instance is reassigned, and a new one is reparented to this axis.
                SetUnits(value);
                AppearanceNotifyChange(this, this, 1024u, "");
            }
        }

        #endregion

        #region Axis properties

        /// <summary>
        /// Axis line color.
        /// </summary>
        [Description("Axis line color.")]
        [DefaultValue(typeof(Color), "Black")]
        public Color AxisColor
        {
            get
            {
                return m_axisColorUI;
            }
            set
            {
                // InitAxisColor keeps the UI color and its rendering copy m_axisColorRD in step;
                // the circle draw data reads the rendering copy when it is built.
                InitAxisColor(value);
                AppearanceNotifyChange(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Thickness of the axis line.
        /// </summary>
        [Description("Thickness of the axis line.")]
        [DefaultValue(4)]
        public int AxisThickness
        {
            get { return m_iAxisThickness; }
            set
            {
                // Values below 1 are raised to 1, so 0 or -3 both become 1; SetAxisThickness
                // returns false for an unchanged value, and then no notification is raised.
                if (value < 1) value = 1;
                if (SetAxisThickness(value))
                {
                    AppearanceNotifyChange(this, this, 0u, "");
                }
            }
        }

        #endregion

        #region Scaling and drag properties

        /// <summary>
        /// Enable axis min and max values adjustment by user.
        /// </summary>
        [Description("Enable axis min and max values adjustment by user.")]
        [DefaultValue(true)]
        public bool AllowScaling
        {
            get { return m_bAllowMouseScaling; }
            set
            {
                // Read by SetProperCursor: with scaling off, the ZoomScale and MagnifyScale drag
                // modes leave the cursor as it is.
                m_bAllowMouseScaling = value;
                AppearanceNotifyChange(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Scale nib appearance.
        /// </summary>
        [Description("Scale nib appearance.")]
        public AxisDragNib ScaleNibs
        {
            get { return m_scaleNib; }
            set
            {
                // A null value makes SetScaleNib create a fresh default nib sized 8 by 4, so
                // m_scaleNib is non-null after this setter.
                SetScaleNib(value);
                AppearanceNotifyChange(this, this, 0u, "");
            }
        }
        #endregion

        #region Grid properties

        /// <summary>
        /// Angular grid options.
        /// </summary>
        [Description("Angular grid options.")]
        public GridOptionsAngular GridAngular
        {
            get { return m_gridOptionsAngular; }
            set
            {
                // SetGridOptionsAngular handles disposal of the old options and replaces null with
                // defaults; the dirty flag then marks the angular grid for rebuilding.
                SetGridOptionsAngular(value);
                m_bGridAngularDirty = true;
                AppearanceNotifyChange(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Angular axis circle visible.
        /// </summary>
        [Description("Angular axis circle visible.")]
        [DefaultValue(true)]
        public bool AngularAxisCircleVisible
        {
            get { return m_bAngularAxisCircleVisible; }
            set
            {
                // Also read by BuildAngularAxisDrawData, which builds the circle only while it is
                // visible, and by GetLabelSpaceAdjustedLengthRad and RebuildAngularGrid, which
                // leave out the circle thickness when it is hidden.
                m_bAngularAxisCircleVisible = value;
                AppearanceNotifyChange(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Angular axis major grid auto div spacing.
        /// </summary>
        [Description("Angular axis major grid auto div spacing.")]
        [DefaultValue(true)]
        public bool AngularAxisAutoDivSpacing
        {
            get { return m_bAngularAxisAutoDivSpacing; }
            set
            {
                // When true, RebuildAngularGrid picks a rounded division angle from the space
                // labels need; when false it uses AngularAxisMajorDivCount, widened if labels
                // would not fit.
                m_bAngularAxisAutoDivSpacing = value;
                AppearanceNotifyChange(this, this, 1024u, null);
            }
        }

        /// <summary>
        /// Angular axis major grid division count.
        /// </summary>
        [Description("Angular axis major grid division count.")]
        [DefaultValue(8)]
        public int AngularAxisMajorDivCount
        {
            get { return m_iAngularAxisMajorDivCount; }
            set
            {
                // Fewer than two divisions are raised to two, so 0 or 1 yields 2; in
                // RebuildAngularGrid a count of 8 gives 360 / 8 = 45 degrees per division.
                if (value < 2)
                {
                    m_iAngularAxisMajorDivCount = 2;
                }
                else
                {
                    m_iAngularAxisMajorDivCount = value;
                }
                AppearanceNotifyChange(this, this, 1024u, null);
            }
        }

        /// <summary>
        /// Angular axis rendered angle.
        /// </summary>
        [Browsable(false)]
        [Description("Angular axis rendered angle.")]
        public double AngularAxisRenderedAngle
        {
            // Stored in radians and converted to degrees only when read.
            get { return m_dAngularAxisRenderedAngleRad.RadToDeg(); }
        }

        #endregion

        #region Tick properties

        /// <summary>
        /// Automatically format labels.
        /// </summary>
        [Description("Automatically format labels.")]
        [DefaultValue(true)]
        public bool AutoFormatLabels
        {
            get { return m_bAutoFormatLabels; }
            set
            {
                // When false, RebuildAngularGrid raises SupplyCustomAngleString for each label it
                // builds, letting handlers replace the text or the rotation.
                m_bAutoFormatLabels = value;
                AppearanceNotifyChange(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Gap between labels and ticks in pixels.
        /// </summary>
        [Description("Gap between labels and ticks in pixels.")]
        [DefaultValue(d_dLabelTicksGapDefault2D)]
        public double LabelTicksGap
        {
            get { return m_dLabelTickGap; }
            set
            {
                // Negative gaps are clamped to 0; RebuildAngularGrid adds the gap to the label
                // radius, outward for outside ticks and inward for inside ticks.
                if (value >= 0)
                {
                    m_dLabelTickGap = value;
                }
                else
                {
                    m_dLabelTickGap = 0;
                }
                AppearanceNotifyChange(this, this, 1024u, "");
            }
        }

        #endregion

        #region Visibility and order properties
        /// <summary>
        /// Defines if axis is visible or not.
        /// </summary>
        [Description("Defines if axis is visible or not.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return m_bVisible; }
            set
            {
                m_bVisible = value;
                AppearanceNotifyChange(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Defines if the grid should be drawn behind or top of series information and axes.
        /// </summary>
        [Description("Defines if the grid should be drawn behind or top of series information and axes.")]
        public GridVisibilityOrder GridVisibilityOrder
        {
            get => m_gridVisibilityOrder;
            set
            {
                m_gridVisibilityOrder = value;
                AppearanceNotifyChange(this, this, 0u, null);
            }
        }

        #endregion
        #endregion

        #region Position properties

        /// <summary>
        /// Outer margin around this axis.
        /// </summary>
        [Description("Outer margin around this axis.")]
        [DefaultValue(5)]
        public int MarginOuter
        {
            get { return m_iMarginOuter; }
            set
            {
                // No lower bound is applied here; an unchanged value makes SetMarginOuter return
                // false, which skips both the chart invalidation and the notification.
                // GetLabelSpaceAdjustedLengthRad subtracts twice this margin.
                if (SetMarginOuter(value))
                {
                    AppearanceNotifyChange(this, this, 1024u, null);
                }
            }
        }
        #endregion

        #endregion

        #region Attributes

        /// <summary>
        /// Amplitude axis rendered angle.
        /// </summary>
        [Browsable(false)]
        [Description("Amplitude axis rendered angle.")]
        public double AmplitudeAxisRenderedAngle
        {
            // Stored in radians like the angular angle, converted to degrees on read.
            get { return m_dAmplitudeAxisRenderedAngleRad.RadToDeg(); }
        }

        /// <summary>
        /// Displayed angular unit. Default is degrees.
        /// </summary>
        [Description("Displayed angular unit. Default is degrees.")]
        [System.ComponentModel.DefaultValue(AngularUnits.Degrees)]
        public AngularUnits AngularUnitDisplay
        {
            get { return m_angularUnitDisplay; }
            set
            {
                // Only the three listed units rewrite the units title text, overwriting any text
                // set before; label strings follow the new unit when RebuildAngularGrid next runs.
                m_angularUnitDisplay = value;
                if (m_angularUnitDisplay == AngularUnits.Degrees)
                    m_units.m_strTitleText = @"Degrees";
                else if (m_angularUnitDisplay == AngularUnits.Gradians)
                    m_units.m_strTitleText = @"Gradians";
                else if (m_angularUnitDisplay == AngularUnits.Radians)
                    m_units.m_strTitleText = @"Radians";
                AppearanceNotifyChange(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Tick mark location.
        /// </summary>
        [Description("Tick mark location.")]
        [System.ComponentModel.DefaultValue(RoundGridTickmarkLocation.Outside)]
        public RoundGridTickmarkLocation TickMarkLocation
        {
            get { return m_tickMarkLocation; }
            set
            {
                // SetTickMarkLocation marks slow draw data dirty and invalidates the chart only
                // when the value really changes, so notification is raised only then.
                if (SetTickMarkLocation(value))
                {
                    AppearanceNotifyChange(this, this, 0u, null);
                }
            }
        }

        /// <summary>
        /// Anti-aliased axis.
        /// </summary>
        [Description("Anti-aliased axis.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool AntiAliasing
        {
            get { return m_bAntialiasing; }
            set
            {
                m_bAntialiasing = value;
                AppearanceNotifyChange(this, this, 0u, "");
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Event to format angle as a custom string.
        /// </summary>
        [Description("Event to format angle as a custom string.")]
        public event SupplyCustomAngleStringEventHandler SupplyCustomAngleString;

        #endregion

        #region Delegates

        /// <summary>
        /// The delegate to use for handlers that receive the SupplyCustomAngleString event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the SupplyCustomAngleString event.")]
        public delegate void SupplyCustomAngleStringEventHandler(object sender, SupplyCustomAngleStringEventArgs e);

        #endregion

        #region Other

        /// <summary>
        /// Occurs when the amplitude axis angle changes.
        /// </summary>
        public event AngleChangedEventHandler AmplitudeAxisAngleChanged;

        /// <summary>
        /// Occurs when the angular axis angle changes.
        /// </summary>
        public event AngleChangedEventHandler AngularAxisAngleChanged;

        /// <summary>
        /// Represents the method that will handle the AngleChanged event of a AmplitudeAxis.
        /// </summary>
        public delegate void AngleChangedEventHandler(object sender, AngleChangedEventArgs e);

        #endregion
        #endregion
        #endregion

        #region Internal methods and fields and structs and enums

        #region Internal enums and structs

        /// <summary>
        /// Drag state of the axis.
        /// </summary>
        internal enum eDragState
        {
            /// <summary>
            /// SetProperCursor has cases for None, DragCircle, ZoomScale and MagnifyScale; PanScale
            /// has no case there, so in that mode the cursor is left unchanged.
            /// </summary>
            None = 0,
            PanScale = 1,
            DragCircle = 2,
            ZoomScale = 3,
            MagnifyScale = 4,
        }

        /// <summary>
        /// Mouse state of the axis.
        /// </summary>
        internal enum MouseState
        {
            /// <summary>
            /// OnDeserialized resets m_mouseState to None, since the mouse state is not serialized.
            /// </summary>
            None = 0,
            OverAxis = 1,
            OverAmplitudeNib = 2,
            OverAngularNib = 3,
            Dragging = 4,
        }

        /// <summary>
        /// Localized grid parameters and functionalities
        /// </summary>
        internal struct GridSpecification
        {
            /// <summary>
            /// Filled by the derived GetAngularGridParameters and read once per RebuildAngularGrid:
            /// DrawTickLines gates the tick points, TickWidth and TickColor style them, TickLength
            /// sets tick radii, GridLengthFactor scales the diameter for the inner end of grid
            /// lines, LabelsInsidePlot enables label clipping and RelativeLocationOfLabels shifts
            /// ticks by half their length.
            /// </summary>
            public bool DrawTickLines;
            public float TickWidth;
            public int TickColor;
            public int TickLength;
            public float GridLengthFactor;
            public bool LabelsInsidePlot;
            public Alignment RelativeLocationOfLabels;
        }

        #endregion

        #region Internal methods

        #region Rotation helpers

        internal static void RotateAroundCenter(PointFloat center, ref PointFloat point, double angleRad)
        {
            // Y is flipped to an upward axis before rotating and flipped back afterwards, so a
            // positive angle turns counterclockwise on screen. Example: center (0,0), point
            // (10,0), angle pi/2 gives dx 10, dy 0, rotated (0,10), and the point ends at (0,-10),
            // above the center.
            float dx = point.X - center.X;
            float dy = center.Y - point.Y;
            float rotatedX = (float)(dx * Math.Cos(angleRad) - dy * Math.Sin(angleRad));
            float rotatedY = (float)(dx * Math.Sin(angleRad) + dy * Math.Cos(angleRad));
            point.X = center.X + rotatedX;
            point.Y = center.Y - rotatedY;
        }

        internal static void RotateAroundCenter(PointFloatRD center, ref PointFloatRD point, double angleRad)
        {
            // Same rotation as the overload above, for the rendering-definition point type used by
            // the hit tests.
            float dx = point.X - center.X;
            float dy = center.Y - point.Y;
            float rotatedX = (float)(dx * Math.Cos(angleRad) - dy * Math.Sin(angleRad));
            float rotatedY = (float)(dx * Math.Sin(angleRad) + dy * Math.Cos(angleRad));
            point.X = center.X + rotatedX;
            point.Y = center.Y - rotatedY;
        }

        internal static PointFloatRD GetRotatedAroundCenter(PointFloatRD center, PointFloatRD point, double angleRad)
        {
            // The point parameter is a by-value copy here, so rotating it leaves the caller's
            // point untouched and the rotated copy is returned.
            RotateAroundCenter(center, ref point, angleRad);
            return point;
        }

        #endregion

        #region SetProperCursor Helper methods

        /// <summary>
        /// Set proper cursor for axis based on drag/zoom mode.
        /// </summary>
        public override void SetProperCursor()
        {
            switch (m_DragMode)
            {
                case eDragState.None:
                    {
                        SetChartCursor(MouseCursors.Default);
                        break;
                    }
                case eDragState.DragCircle:
                    {
                        SetChartCursor(m_cursorCircDrag);
                        break;
                    }
                case eDragState.ZoomScale:
                    {
                        if (m_bAllowMouseScaling)
                            SetChartCursor(m_cursorNibScaleDrag);
                        break;
                    }
                case eDragState.MagnifyScale:
                    {
                        if (m_bAllowMouseScaling)
                            SetChartCursor(m_cursorNibScaleDrag);
                        break;
                    }
            }
        }

        #endregion

        #region Property helper methods

        internal PointFloatRD ViewCenter
        {
            get
            {
                return m_vViewCenter;
            }
            set
            {
                // Assigning an equal center does nothing; a new center invalidates both fast and
                // slow draw data, because cached points are built relative to m_vViewCenter.
                if (value != m_vViewCenter)
                {
                    m_vViewCenter = value;
                    m_bFastDrawDataDirty = true;
                    m_bSlowDrawDataDirty = true;
                }
            }
        }

        #endregion

        #region BuildAngularAxisDrawData

        internal void BuildAngularAxisDrawData(bool force = false)
        {
            // if previous state was past the zoom dirty then assume it is still dirty
            bool bWasZoomPass = true;
            // Without a view bWasZoomPass stays true, so a visible circle is then rebuilt on every
            // call.
            if (m_ViewBase != null)
            {
                bWasZoomPass = m_ViewBase.m_bZoomScaleDirty;
            }

            // create new or build only if required
            if ((m_bAngularAxisCircleVisible && ((m_bSlowDrawDataDirty || m_drAngularAxis == null) || bWasZoomPass)) || force)
            {
                // The circle spans a full turn from 0 to 2 * pi with radius half the diameter plus
                // the thickness; for diameter 200 and thickness 4 that is 100 + 4 = 104.
                var dRadius = m_dAngularAxisDiameter / 2;
                PointFloatRD[] outPoints = null;
                Rectangle localBounds = new Rectangle();
                double dThickness = m_iAxisThickness;
                LightningChartRef.m_rd.MakeCircleSectorDrawData(m_vViewCenter, 0, 2 * Math.PI, 0, 0, dRadius + dThickness, m_axisColorRD, m_axisColorRD, m_iAxisThickness, ref outPoints, ref localBounds, ref m_drAngularAxis);

                // Cleared only after a build; while the circle is hidden and force is false the
                // flag stays set.
                m_bSlowDrawDataDirty = false;
            }
        }
        #endregion

        #region AmplitudeAxisRenderedAngle

        internal double AmplitudeAxisRenderedAngleRad
        {
            get { return m_dAmplitudeAxisRenderedAngleRad; }
            set
            {
                // Exact-equality guard: assigning the same angle raises no event and dirties
                // nothing.
                if (value == m_dAmplitudeAxisRenderedAngleRad) return;
                m_dAmplitudeAxisRenderedAngleRad = value;

                // The amplitude angle affects fast draw data and the angular grid, whereas the
                // angular angle below dirties the slow draw data instead.
                m_bFastDrawDataDirty = true;
                m_bGridAngularDirty = true;
                AmplitudeAxisRenderedAngleNotifyChange();
            }
        }
        #endregion

        #region AngularAxisRenderedAngle

        internal double AngularAxisRenderedAngleRad
        {
            get { return m_dAngularAxisRenderedAngleRad; }
            set
            {
                if (value == m_dAngularAxisRenderedAngleRad) return;
                m_dAngularAxisRenderedAngleRad = value;

                // Rotating the angular origin moves every tick and label, so slow draw data and
                // the angular grid are both marked before listeners are told.
                m_bSlowDrawDataDirty = true;
                m_bGridAngularDirty = true;
                AngularAxisRenderedAngleNotifyChange();
            }
        }
        #endregion

        #region IsPositionOver
        /// <summary>
        /// Check if the axis circle or the amplitude axis nib is under given point, used for mouse over events
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="useDIP"></param>
        /// <returns></returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Device-independent coordinates are converted first; the result is a hit on the ring
            // between the two drag radii or on the amplitude nib.
            if (useDIP) UserInteractiveObject.ConvertToDIP(ref x, ref y);
            return (MouseHitCircularAxis(x, y) || MouseHitScaleNibAmplitude(x, y));
        }
        #endregion

        /// <summary>
        /// Used by helper functions to reduce space available for labels
        /// </summary>
        /// <returns></returns>
        internal double GetLabelSpaceAdjustedLengthRad(double dLength)
        {
            // Reserves margin and axis thickness on both sides of the length. Example: 400 with
            // margin 5 and thickness 4 gives 400 - 18 = 382.
            dLength -= ((m_iMarginOuter + m_iAxisThickness) * 2);

            // Without a chart no text can be measured, so only margins and thickness are taken
            // off.
            if (LightningChartRef == null)
            {
                return dLength;
            }

            //optimization to avoid text over and over again measurement
            if (m_rectTextMeasured.Height == 0)
            {
                // The measurement is kept while its height is nonzero; a missing font or measurer
                // stores an empty rectangle, which is retried on the next call. RebuildAngularGrid
                // and OnDeserialized also overwrite this cached rectangle.
                if (m_labelsFontSharedRef != null &&
                    LightningChartRef.m_rd != null &&
                    LightningChartRef.MeasureText != null)
                {
                    m_rectTextMeasured = LightningChartRef.MeasureText(csLabelsTestString, m_labelsFontSharedRef);
                }
                else
                {
                    m_rectTextMeasured = new Rectangle();
                }

            }

            // Outside ticks put labels outside the circle, so twice the label height plus
            // LabelsExtent is removed; continuing the example with height 14 and no extent, 382 -
            // 28 = 354.
            if (m_tickMarkLocation == RoundGridTickmarkLocation.Outside)
            {
                dLength -= (m_rectTextMeasured.Height + LabelsExtent()) * 2;
            }

            // A hidden circle gives back one of the two thicknesses reserved above, e.g. 354 + 4 =
            // 358.
            if (!m_bAngularAxisCircleVisible)
            {
                dLength += m_iAxisThickness;
            }
            return dLength;
        }

        /// <summary>
        /// Derived axes can override this to reserve extra label space on each side; the base
        /// reserves none.
        /// </summary>
        internal virtual int LabelsExtent()
        {
            return 0;
        }

        #region AppearanceNotifyChange

        internal override void AppearanceNotifyChange(object sys, object sender, uint uiArgument, string strMessage)
        {
            // Changes coming from a tick style get bit 2u added to the argument before forwarding.
            if (sender is AxisTickStyle)
            {
                uiArgument |= 2u;
            }

            // A change from the angular grid options drops the grid line draw data at once and
            // marks the grid dirty, so lines built with the old options are not drawn again.
            if (sender == m_gridOptionsAngular)
            {
                m_bGridAngularDirty = true;

                if (m_drAngularLinesGrids != null)
                {
                    m_drAngularLinesGrids.Dispose();
                }
                m_drAngularLinesGrids = null;
            }
            // The axis passes itself as sys to the base, whatever sys it received.
            base.AppearanceNotifyChange(this, sender, uiArgument, strMessage);
        }

        #endregion

        internal void AmplitudeAxisRenderedAngleNotifyChange()
        {
            // Handlers receive the angle in degrees, converted from the stored radians by
            // AmplitudeAxisRenderedAngle.
            if (AmplitudeAxisAngleChanged != null)
            {
                AmplitudeAxisAngleChanged(this, new AngleChangedEventArgs() { Angle = AmplitudeAxisRenderedAngle, Axis = this });
            }
        }

        internal void AngularAxisRenderedAngleNotifyChange()
        {
            if (AngularAxisAngleChanged != null)
            {
                AngularAxisAngleChanged(this, new AngleChangedEventArgs() { Angle = AngularAxisRenderedAngle, Axis = this });
            }
        }

        private void InitAxisColor(Color axisColor)
        {
            // m_axisColorRD is not serialized, so it is always derived here from the UI color.
            m_axisColorUI = axisColor;
            m_axisColorRD = m_axisColorUI.ToRenderingDefinition();
        }

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            //ReBuild serialized properties
            m_bGridRadialDirty = true;
            // Non-serialized caches and flags are restored to their construction state, and the
            // dirty flags make each draw data rebuild after loading.
            m_bFastDrawDataDirty = true;
            m_bGridAngularDirty = true;
            m_bSlowDrawDataDirty = true;
            m_iLabelHeight = 10;
            m_DragMode = eDragState.None;
            m_mouseState = MouseState.None;
            m_rectFastDrawDataBounds = new Rectangle();
            m_rectSlowDrawDataBounds = new Rectangle();
            m_rectTextMeasured = new Rectangle();
            m_vViewCenter = new PointFloatRD();
            m_gridVisibilityOrder = _defaultOrder;
            m_dAngularAxisDiameter = 0;
            m_angularLinesTexts = null;
            m_rectAmplitudeAxisDragBounds = new Rectangle();
            m_rectAngularAxisDragBounds = new Rectangle();
            m_rectLabelsBounds = new Rectangle();

            //Initialize
            InitAxisColor(m_axisColorUI);
            // Title and units serialize only their UI colors, so their rendering colors are
            // recomputed here the same way as the axis color.
            m_units.m_colorRD = m_units.m_colorUI.ToRenderingDefinition();
            m_title.m_colorRD = m_title.m_colorUI.ToRenderingDefinition();

            m_gridVisibilityOrder = _defaultOrder;

            // The shared font is not serialized, so it is rebuilt from the deserialized label
            // font.
            m_labelsFontSharedRef = m_labelsFontRef.ToFont();

        }

        #endregion
        #region Methods (protected only)

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // Only a disposing call releases the held objects: draw data, label font, title,
            // units, grid options, label text items and scale nib; the references below are
            // cleared in either case.
            if (disposing)
            {
                FreeDrawData();

                if (m_labelsFontRef != null)
                {
                    m_labelsFontRef.Dispose();
                }
                if (m_title != null)
                {
                    m_title.Dispose();
                }
                if (m_units != null)
                {
                    m_units.Dispose();
                }
                if (m_gridOptionsAngular != null)
                {
                    m_gridOptionsAngular.Dispose();
                }
                if (m_angularLinesTexts != null)
                {
                    m_angularLinesTexts.ClearAndDispose();
                }

                if (m_scaleNib != null)
                {
                    m_scaleNib.Dispose();
                }
            }

            //Nulling
            m_cursorAxisDrag = null;
            m_cursorCircDrag = null;
            m_cursorNibScaleDrag = null;
            m_scaleNib = null;
            m_angularLinesTexts = null;
            m_gridOptionsAngular = null;
            m_units = null;
            m_title = null;
            m_labelsFontRef = null;
            m_labelsFontSharedRef = null;
            m_drAngularTicksGrids = null;
            m_ViewBase = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Free any graphics resources
        /// </summary>
        internal virtual void FreeDrawData()
        {
            // Each draw data is disposed and its field set to null; the dirty flags then make the
            // next build recreate it.
            DrawData.DisposeAndNull(ref m_drAmplitudeAxis);
            DrawData.DisposeAndNull(ref m_drAngularLinesGrids);
            DrawData.DisposeAndNull(ref m_drAngularTicksGrids);
            DrawData.DisposeAndNull(ref m_drAngularAxis);
            m_bGridAngularDirty = true;
            m_bSlowDrawDataDirty = true;
            m_bFastDrawDataDirty = true;
        }
        #endregion

        #region UpdateParentReference

        internal override bool UpdateParentReference(IChartNodeInt owner)
        {
            // The chart is captured before the base call so that a change of chart can be detected
            // afterwards.
            LightningChart lightningChartBeforeAssignment = LightningChartRef;

            bool bResult = base.UpdateParentReference(owner);
            bool bRef = !ReferenceEquals(lightningChartBeforeAssignment, LightningChartRef);

            // A non-null owner must be a ViewRoundBase, otherwise an ArgumentException is thrown
            // before any view is stored.
            if (owner != null)
            {
                var ownerViewPolar = owner as ViewRoundBase;
                if (ownerViewPolar == null)
                {
                    throw new ArgumentException(StringTable.ExInvalidReference);
                }
                m_ViewBase = ownerViewPolar;
            }

            // With a null owner this sets the view to null, and the ViewCenter is read only from a non-null view.
            if (!ReferenceEquals(m_ViewBase, owner))
            {
                // Reports a change; a non-null owner has already been stored above, so this branch
                // runs when the owner is null while a view was still set.
                bResult = true;
                m_ViewBase = owner as ViewRoundBase;
                if (m_ViewBase != null) ViewCenter = m_ViewBase.ViewCenter;
            }

            // Moving to a different chart marks all cached draw data for rebuilding, since it was
            // built through the previous chart's m_rd.
            if (bRef)
            {
                m_bGridAngularDirty = true;
                m_bFastDrawDataDirty = true;
                m_bSlowDrawDataDirty = true;
            }

            return bResult;
        }
        #endregion

        #region LabelHeight

        internal void BuildLabelHeight()
        {
            // Precondition: LightningChartRef and its MeasureText must be non-null and the shared
            // label font must exist.
            m_iLabelHeight = (int)LightningChartRef.MeasureText(csLabelsTestString, m_labelsFontSharedRef).Height;
        }

        #endregion

        #endregion

        #endregion

        #region Fields (for set/get use properties only)

        #region Internal fields

        #region Appearance
        # region Axis appearance

        /// <summary>
        /// When true, RebuildAngularGrid negates its angle step, so labels increase in the other
        /// direction around the circle.
        /// </summary>
        internal bool m_bReversed;

        /// <summary>
        /// Current drag mode.
        /// </summary>
        [NonSerialized]
        internal eDragState m_DragMode;

        internal MouseState m_mouseOverState;

        [NonSerialized]
        internal MouseState m_mouseState;

        /// <summary>
        /// Cached text measurement written by both GetLabelSpaceAdjustedLengthRad and
        /// RebuildAngularGrid, which measure different strings into it.
        /// </summary>
        [NonSerialized]
        protected Rectangle m_rectTextMeasured;

        /// <summary>
        /// Owning view, set by the owner constructor and UpdateParentReference; RebuildAngularGrid
        /// returns early when it is an invalid reference.
        /// </summary>
        internal ViewRoundBase m_ViewBase;

        /// <summary>
        /// Related to fast draw data rectangle.
        /// </summary>
        [NonSerialized]
        internal Rectangle m_rectFastDrawDataBounds;

        /// <summary>
        /// Related to slow draw data rectangle.
        /// </summary>
        [NonSerialized]
        internal Rectangle m_rectSlowDrawDataBounds;

        /// <summary>
        /// Color of axis came from user interface
        /// </summary>
        internal Color m_axisColorUI;

        /// <summary>
        /// Starts from DefaultColors.PolarAxis; Construct derives m_axisColorUI from it, while
        /// OnDeserialized derives it back from the UI color.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_axisColorRD = (ColorRD)DefaultColors.PolarAxis;

        /// <summary>
        /// Axis' title.
        /// </summary>
        internal RoundAxisTitle m_title;

        /// <summary>
        /// Axis' units.
        /// </summary>
        internal RoundAxisTitle m_units;
        #endregion
        #endregion

        #region Ticks

        /// <summary>
        /// Constant default for LabelTicksGap, used by its DefaultValue attribute; the field below
        /// starts at the same 5.
        /// </summary>
        internal const double d_dLabelTicksGapDefault2D = 5;

        /// <summary>
        /// Gap between labels and ticks in pixels.
        /// </summary>
        internal double m_dLabelTickGap = 5;
        #endregion

        #region Views

        /// <summary>
        /// Thickness of the axis line.
        /// </summary>
        internal int m_iAxisThickness = 4;

        /// <summary>
        /// Nib for axis scale.
        /// </summary>
        internal AxisDragNib m_scaleNib;

        /// <summary>
        /// Angular gridlines DrawData.
        /// </summary>
        [NonSerialized]
        internal DrawData m_drAngularLinesGrids;

        /// <summary>
        /// Angular ticks DrawData.
        /// </summary>
        [NonSerialized]
        internal DrawData m_drAngularTicksGrids;

        /// <summary>
        /// Axis circle.
        /// Only used internally.
        /// </summary>
        [NonSerialized]
        internal DrawData m_drAngularAxis;

        /// <summary>
        /// Amplitude axis DrawData.
        /// Only used internally.
        /// </summary>
        [NonSerialized]
        internal DrawData m_drAmplitudeAxis;

        /// <summary>
        /// The size of the circle in pixels.
        /// </summary>
        [NonSerialized]
        internal double m_dAngularAxisDiameter;

        /// <summary>
        /// Label items rebuilt by each RebuildAngularGrid call; the previous list is disposed there
        /// and in Dispose.
        /// </summary>
        [NonSerialized]
        internal List<BatchTextDrawItem> m_angularLinesTexts;

        /// <summary>
        /// Angle of the scale nib.
        /// </summary>
        internal double m_dAngleScaleNib;

        /// <summary>
        /// If the tick should be drawn inside or outside of the axis circle.
        /// </summary>
        internal RoundGridTickmarkLocation m_tickMarkLocation = RoundGridTickmarkLocation.Outside;

        /// <summary>
        /// Angular units used in display.
        /// </summary>
        internal AngularUnits m_angularUnitDisplay = AngularUnits.Degrees;

        /// <summary>
        /// Angular gridlines.
        /// Options for angularAxis gridline visibility.
        /// </summary>
        internal GridOptionsAngular m_gridOptionsAngular;

        /// <summary>
        /// Automatically format labels.
        /// </summary>
        internal bool m_bAutoFormatLabels = true;

        /// <summary>
        /// If labels are visible or not.
        /// </summary>
        internal bool m_bAngularLabelsVisible = true;

        /// <summary>
        /// If the axis has minimum and maximum scale nibs.
        /// </summary>
        internal bool m_bAllowMouseScaling = true;

        #endregion

        #region Grid properties
        /// <summary>
        /// Magnitude of the major division ticks in labels and in ticks.  Default is 1.0.
        /// Only used internally.
        /// </summary>
        internal double m_dMajorDivMagnitude = 1;

        // Angular axis circle data.
        /// <summary>
        /// Angular axis circle visible.
        /// </summary>
        internal bool m_bAngularAxisCircleVisible = true;

        /// <summary>
        /// AngularAxis Major grid automatically get better div spacing.
        /// </summary>
        internal bool m_bAngularAxisAutoDivSpacing = true;

        /// <summary>
        /// AngularAxis Major grid division count.
        /// </summary>
        internal int m_iAngularAxisMajorDivCount = 8;

        /// <summary>
        /// Axis diameter axis line visible.
        /// </summary>
        internal bool m_bDiamAxisLineVisible = true;

        /// <summary>
        /// Radial grid needs rebuilding.
        /// </summary>
        [NonSerialized]
        internal bool m_bGridRadialDirty = true;

        /// <summary>
        /// Fast draw data needs rebuilding.
        /// </summary>
        [NonSerialized]
        internal bool m_bFastDrawDataDirty = true;

        /// <summary>
        /// Angular grid needs rebuilding.
        /// </summary>
        [NonSerialized]
        internal bool m_bGridAngularDirty = true;

        /// <summary>
        /// Slow draw data needs rebuilding.
        /// </summary>
        [NonSerialized]
        internal bool m_bSlowDrawDataDirty = true;

        /// <summary>
        /// Div count.
        /// </summary>
        internal int m_iGridDivCount = 5;

        /// <summary>
        /// Margin of the axis from its cell boundaries.
        /// </summary>
        internal int m_iMarginOuter = 5;

        /// <summary>
        /// Antialiased axis.
        /// </summary>
        internal bool m_bAntialiasing = true;

        #endregion

        /// <summary>
        /// Labels font.
        /// Only used internally.
        /// </summary>
        internal Font m_labelsFontRef;

        /// <summary>
        /// Labels font.
        /// Only used internally.
        /// </summary>
        [NonSerialized]
        internal SharedFont m_labelsFontSharedRef;

        /// <summary>
        /// Labels font height.
        /// Only used internally.
        /// </summary>
        [NonSerialized]
        internal int m_iLabelHeight = 10;

        /// <summary>
        /// Related to amplitude axis drawn drag bounds rectangle.
        /// </summary>
        [NonSerialized]
        internal Rectangle m_rectAmplitudeAxisDragBounds;

        /// <summary>
        /// Related to angularaxis drawn drag bounds rectangle.
        /// </summary>
        [NonSerialized]
        internal Rectangle m_rectAngularAxisDragBounds;

        /// <summary>
        /// Related to labels bounds rectangle.
        /// </summary>
        [NonSerialized]
        internal Rectangle m_rectLabelsBounds;

        /// <summary>
        /// Length of the vector from center to current mouse position when drag round started.
        /// Only used internally.
        /// </summary>
        protected double m_dOrigVectorLen;

        /// <summary>
        /// Area around amplitude radius into which mouse down has to hit to start dragging around or changing angle.
        /// Only used internally.
        /// </summary>
        internal int m_iDrawRadiusInnerDragArea;

        /// <summary>
        /// Area around amplitude radius into which mouse down has to hit to start dragging around or changing angle.
        /// Only used internally.
        /// </summary>
        internal int m_iDrawRadiusOuterDragArea;

        /// <summary>
        /// Center point of the axis in pixels.
        /// Only used internally.
        /// </summary>
        [NonSerialized]
        internal PointFloatRD m_vViewCenter;

        /// <summary>
        /// Angle in radians at which the amplitude axis is rendered.
        /// </summary>
        internal double m_dAmplitudeAxisRenderedAngleRad;

        /// <summary>
        /// Angle in radians of angular axis origo i.e. 0 and where axis labels increment.
        /// </summary>
        internal double m_dAngularAxisRenderedAngleRad;

        #endregion

        #region Private fields

        ///<summary>
        ///Default value for grid visibility order.
        ///</summary>
        [NonSerialized]
        private static readonly GridVisibilityOrder _defaultOrder;

        /// <summary>
        /// Set from the static default both here and in OnDeserialized, since the field is not
        /// serialized.
        /// </summary>
        [NonSerialized]
        private GridVisibilityOrder m_gridVisibilityOrder = _defaultOrder;

        /// <summary>
        /// Cursor to use when autoscaling with mouse.
        /// </summary>
        protected Cursor m_cursorNibScaleDrag = MouseCursors.SizeWE;

        /// <summary>
        /// Cursor to use when dragging axis  by mouse.
        /// </summary>
        protected Cursor m_cursorAxisDrag = MouseCursors.NoMoveHoriz;

        /// <summary>
        /// Cursor to use when dragging radial axis.
        /// </summary>
        protected Cursor m_cursorCircDrag = MouseCursors.SizeAll;
        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes an instance of the AxisRoundBase class.
        /// </summary>
        /// <param name="owner">View that owns this axis</param>
        protected AxisRoundBase(ViewRoundBase owner)
            : base(owner)
        {
            // The view is stored before Construct creates the sub-objects; the parameterless
            // constructor leaves it null until UpdateParentReference assigns one.
            m_ViewBase = owner;
            Construct();
        }

        /// <summary>
        /// Initializes an instance of the AxisRoundBase class.
        /// </summary>
        protected AxisRoundBase()
        {
            Construct();
        }

        #region Construction methods

        /// <summary>
        /// Construct AxisRoundBase.
        /// </summary>
        protected virtual void Construct()
        {
            // The label font is created first and the axis color last; InitAxisColor converts the
            // initial m_axisColorRD so both color fields agree from the start.
            CreateLabelsFont();
            CreateTitle();
            CreateUnits();
            CreateScaleNib();
            CreateGridOptionsAngular();

            InitAxisColor(m_axisColorRD.ToColor());
        }

        protected abstract void CreateLabelsFont(); // This creates font for labels and assigns it to m_labelsFontRef

        /// <summary>
        /// Position of the given title.
        /// </summary>
        internal abstract PointFloatRD GetTitlePosition(BorderedFilledTitle title);

        /// <summary>
        /// Localize angular grid options for more explicit coding
        /// </summary>
        /// <returns></returns>
        internal abstract GridSpecification GetAngularGridParameters();

        protected virtual void CreateGridOptionsAngular()
        {
            // Any previous options are disposed before replacement, which lets
            // SetGridOptionsAngular call this to restore defaults when null is assigned.
            if (m_gridOptionsAngular != null)
            {
                m_gridOptionsAngular.Dispose();
            }
            m_gridOptionsAngular = new GridOptionsAngular(this);

            Color c = DefaultColors.AxisMajorDivTick;
            // The default tick color keeps its channels but a third of its alpha, e.g. 255 becomes
            // 85, giving fainter grid lines than ticks.
            Color newColor = Color.FromArgb(c.A/3, c.R, c.G, c.B);
            ChartTools.CalcColor(ref m_gridOptionsAngular.m_colorUI, newColor, ref m_gridOptionsAngular.m_colorRD);
            m_gridOptionsAngular.m_enumPattern = LinePattern.Solid;
        }

        private void SetGridOptionsAngular(GridOptionsAngular value)
        {
            // The old options are disposed unless the same instance is assigned again; a null
            // value is replaced with fresh defaults instead of being stored.
            if (m_gridOptionsAngular != null && !ReferenceEquals(m_gridOptionsAngular, value))
            {
                m_gridOptionsAngular.Dispose();
            }
            if (value == null)
            {
                CreateGridOptionsAngular();
                return;
            }
            m_gridOptionsAngular = value;
            if (m_gridOptionsAngular != null)
            {
                m_gridOptionsAngular.UpdateParentReference(this);
            }
        }

        private void CreateTitle()
        {
            if (m_title != null)
            {
                m_title.Dispose();
            }
            // The new title has this axis as parent; by default its text sits at angle 0 with a 50
            // percent radial offset.
            m_title = new RoundAxisTitle(this, RoundAxisTitle.RadialAxisTitleID.Title);
            m_title.m_strTitleText = @"Polar Title";
            m_title.m_dAngle = 0;
            ChartTools.CalcColor(ref m_title.m_colorUI, DefaultColors.AxisTitle, ref m_title.m_colorRD);

            // The default title color is passed to CalculateGradient with ColorRD.FromArgb(200, 0,
            // 0, 0) and 50, and the result is stored again in both UI and rendering forms.
            Color newColor = m_title.m_colorRD.CalculateGradient(ColorRD.FromArgb(200, 0, 0, 0), 50).ToColor();
            ChartTools.CalcColor(ref m_title.m_colorUI, newColor, ref m_title.m_colorRD);

            // Setup title shadow
            m_title.m_shadow.m_style = TextShadowStyle.Off;
            // Shadow offsets are preset to 1,1 even though the shadow starts switched off.
            m_title.m_shadow.m_offset.m_iX = 1;
            m_title.m_shadow.m_offset.m_iY = 1;

            m_title.m_iRadialOffsetPercentage = 50;
            m_title.m_enumVertAlign = AlignmentVertical.Bottom;
        }

        /// <summary>
        /// Sets the title of axis
        /// </summary>
        private void SetTitle(RoundAxisTitle value)
        {
            if (m_title != null && !ReferenceEquals(m_title, value))
            {
                m_title.Dispose();
            }
            m_title = value;
            if (m_title != null)
            {
                m_title.UpdateParentReference(this);
            }
        }

        private void CreateUnits()
        {
            if (m_units != null)
            {
                m_units.Dispose();
            }
            // Units default to the text Deg at angle 90, placed at full radius plus 25 pixels and
            // centered vertically; AngularUnitDisplay later rewrites this text.
            m_units = new RoundAxisTitle(this, RoundAxisTitle.RadialAxisTitleID.Units);
            m_units.m_strTitleText = @"Deg";
            m_units.m_dAngle = 90;
            ChartTools.CalcColor(ref m_units.m_colorRD, DefaultColors.PolarAxisUnits.ToRenderingDefinition(), ref m_units.m_colorUI);

            // Setup units shadow
            m_units.m_shadow.m_style = TextShadowStyle.Off;

            m_units.m_iRadialOffsetPercentage = 100;
            m_units.m_iRadialOffsetPixels = 25;
            m_units.m_enumVertAlign = AlignmentVertical.Center;
        }

        private void SetUnits(RoundAxisTitle value)
        {
            if (m_units != null && !ReferenceEquals(m_units, value))
            {
                m_units.Dispose();
            }

            m_units = value;
            if (m_units != null)
            {
                m_units.UpdateParentReference(this);
            }
        }

        private void CreateScaleNib()
        {
            if (m_scaleNib != null)
            {
                m_scaleNib.Dispose();
            }
            m_scaleNib = new AxisDragNib(this);
            // The nib's own size object is disposed and replaced with an 8 by 4 size parented to
            // the nib.
            if (m_scaleNib.m_size != null)
            {
                m_scaleNib.m_size.Dispose();
            }
            m_scaleNib.m_size = new SizeDoubleXY(m_scaleNib, 8, 4);
        }

        private void SetScaleNib(AxisDragNib value)
        {
            if (m_scaleNib != null && !ReferenceEquals(m_scaleNib, value))
            {
                m_scaleNib.Dispose();
            }
            m_scaleNib = value;
            if (m_scaleNib != null)
            {
                m_scaleNib.UpdateParentReference(this);
            }
            else
            {
                // Unlike SetTitle and SetUnits, a null nib is never kept: a default nib is created
                // instead.
                CreateScaleNib();
            }
        }

        private bool SetMarginOuter(int iValue)
        {
            // Returns whether anything changed so the caller notifies only on a real change; both
            // fast and slow draw data depend on the margin.
            if (m_iMarginOuter == iValue) return false;
            m_iMarginOuter = iValue;
            m_bFastDrawDataDirty = true;
            m_bSlowDrawDataDirty = true;
            if (m_ViewBase != null) m_ViewBase.InvalidateLightningChart();
            return true;
        }

        private bool SetTickMarkLocation(RoundGridTickmarkLocation value)
        {
            // Same pattern as SetMarginOuter, but only slow draw data depends on the tick
            // location.
            if (m_tickMarkLocation == value) return false;
            m_tickMarkLocation = value;
            if (m_ViewBase != null) m_ViewBase.InvalidateLightningChart();
            m_bSlowDrawDataDirty = true;
            return true;
        }

        private bool SetAxisThickness(int iValue)
        {
            // Same pattern again; the thickness feeds the circle radius, so slow draw data is
            // marked dirty.
            if (m_iAxisThickness == iValue) return false;
            m_iAxisThickness = iValue;
            if (m_ViewBase != null) m_ViewBase.InvalidateLightningChart();
            m_bSlowDrawDataDirty = true;
            return true;
        }

        #endregion

        #endregion
        #region Methods (private and protected only)

        /// <summary>
        /// Covering an axis drag nib?
        /// </summary>
        /// <param name="rectNib"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        internal bool MouseHitScaleNib(Rectangle rectNib, UserInteractiveDeviceEventArgs args)
        {
            // The nib center and the mouse point are both rotated by the negative nib angle around
            // the view center, turning the tilted nib into an axis-aligned box. The position
            // tested is the stored m_iMouseX and m_iMouseY.
            PointFloatRD ptf = new PointFloatRD(rectNib.X, rectNib.Y);
            RotateAroundCenter(m_vViewCenter, ref ptf, -m_dAngleScaleNib);
            float x = m_iMouseX;
            float y = m_iMouseY;
            PointFloatRD ptm = new PointFloatRD(x, y);
            RotateAroundCenter(m_vViewCenter, ref ptm, -m_dAngleScaleNib);
            x = ptm.X;
            y = ptm.Y;

            // rectNib X and Y are treated as the nib center, so a nib at (100, 50) sized 8 by 4
            // accepts x from 96 to 104 and y from 48 to 52 in the rotated frame.
            float wid = rectNib.Width / 2;
            float hei = rectNib.Height / 2;

            return (ptf.X - wid <= x && x <= ptf.X + wid) &&
                (ptf.Y - hei <= y && y <= ptf.Y + hei);
        }

        internal bool MouseHitScaleNibAmplitude(int x, int y)
        {
            // Same test for the amplitude nib, with m_rectAmplitudeAxisDragBounds as center and
            // size and the amplitude axis angle as rotation.
            PointFloatRD ptf = new PointFloatRD(m_rectAmplitudeAxisDragBounds.X, m_rectAmplitudeAxisDragBounds.Y);
            RotateAroundCenter(m_vViewCenter, ref ptf, -m_dAmplitudeAxisRenderedAngleRad);
            float fx = x;
            float fy = y;
            PointFloatRD ptm = new PointFloatRD(fx, fy);
            RotateAroundCenter(m_vViewCenter, ref ptm, -m_dAmplitudeAxisRenderedAngleRad);
            fx = ptm.X;
            fy = ptm.Y;

            float wid = m_rectAmplitudeAxisDragBounds.Width / 2;
            float hei = m_rectAmplitudeAxisDragBounds.Height / 2;

            return (ptf.X - wid <= fx && fx <= ptf.X + wid) &&
                (ptf.Y - hei <= fy && fy <= ptf.Y + hei);
        }

        internal bool MouseHitCircularAxis(int x, int y)
        {
            // Hits the ring between the drag radii set in RebuildAngularGrid. Example: center
            // (200, 200) and point (290, 200) give distance 90, a hit for radii 84 and 110; before
            // any rebuild both radii are 0, so only the center itself hits.
            double cx = x - m_vViewCenter.X;
            double cy = m_vViewCenter.Y - y;
            double c = Math.Sqrt(cx * cx + cy * cy);
            return m_iDrawRadiusInnerDragArea <= c && c <= m_iDrawRadiusOuterDragArea;
        }

        /// <summary>
        /// Calls the event, which formats angles from double to string.
        /// </summary>
        /// <param name="args"></param>
        protected void AngleToString(SupplyCustomAngleStringEventArgs args)
        {
            // With no handlers, args keep the values the caller filled in, so the default string
            // is used.
            if (SupplyCustomAngleString != null)
            {
                SupplyCustomAngleString(this, args);
            }
        }

        /// <summary>
        /// Rebuilds the angular grid.
        /// </summary>
        protected void RebuildAngularGrid()
        {
            // Returns without touching draw data or the dirty flag when the view reference is
            // invalid.
            if (CheckIfInvalidRefAndComplain(m_ViewBase))
            {
                return;
            }

            // Parameters come from the derived axis, so inside and outside layouts differ without
            // changes here.
            GridSpecification spec = GetAngularGridParameters();

            // Old tick and grid draw data are released first; they are recreated below only if
            // ticks or visible grid options need them.
            DrawData.DisposeAndNull(ref m_drAngularLinesGrids);
            DrawData.DisposeAndNull(ref m_drAngularTicksGrids);

            // r is the full diameter and rad its half; the grid length below scales r, not rad.
            double r = m_dAngularAxisDiameter;
            double rad = r / 2;

            int tickLen = spec.TickLength;

            // Space between the view's round area and the axis circle, e.g. view 260 and axis 200
            // give 30; it widens the label clip rectangle.
            float outsideViewOffsetRadius = (float)(((m_ViewBase != null ? m_ViewBase.ViewRoundDiameter : 0) - m_dAngularAxisDiameter) / 2);

            double factor = 1;
            SharedFont gridLabelsFont = m_labelsFontSharedRef;

            // A twelve-character reference width; how many such widths fit around the drag ring
            // limits how many labels fit.
            m_rectTextMeasured = LightningChartRef.MeasureText("aaaaaaaaaaaa", gridLabelsFont);

            // Inside ticks: the drag ring runs from the circle inward past thickness, tick and one
            // font height, and label room is judged on its inner edge.
            if (m_tickMarkLocation == RoundGridTickmarkLocation.Inside)
            {
                m_iDrawRadiusOuterDragArea = (int)rad;
                m_iDrawRadiusInnerDragArea = (int)(rad - m_iAxisThickness - tickLen - m_labelsFontSharedRef.Height);
                factor = (m_iDrawRadiusInnerDragArea * 2 * Math.PI) / m_rectTextMeasured.Width;
            }
            else if (m_tickMarkLocation == RoundGridTickmarkLocation.Outside)
            {
                // Outside ticks: a visible circle pushes everything out by its thickness. Example:
                // diameter 200, thickness 4, tick 5, font height 12 give inner radius 104 and
                // outer 104 + 4 + 5 + 12 = 125; with reference width 30, factor = 125 * 2 * pi /
                // 30 = 26.18.
                if (m_bAngularAxisCircleVisible)
                {
                    rad += m_iAxisThickness;
                }
                m_iDrawRadiusInnerDragArea = (int)rad;
                m_iDrawRadiusOuterDragArea = (int)(rad + m_iAxisThickness + tickLen + m_labelsFontSharedRef.Height);
                factor = (m_iDrawRadiusOuterDragArea * 2 * Math.PI) / m_rectTextMeasured.Width;
            }

            // step is the angle taken by one reference width: in the example 2 * pi / 26.18 = 0.24
            // radians, about 13.75 degrees.
            double step = 2 * Math.PI / factor;

            //Step in degrees
            int div = 4; // works good in different size circles
            double divInDeg;
            // Auto spacing: four reference widths per division, truncated to whole degrees and
            // kept under 360 by % 360 (400 would become 40), then raised to the next of 2, 5, 10,
            // 30, 60, 90, 120 or 180. In the example 4 * 13.75 = 55 becomes 60.
            if (m_bAngularAxisAutoDivSpacing)
            {
                divInDeg = (int)MathRoutines.RadiansAsDegrees(step * div) % 360; // minimum division for ticks

                // Find nice and easy angles
                if (divInDeg <= 2)
                {
                    divInDeg = 2;
                }
                else if (divInDeg <= 5)
                {
                    divInDeg = 5;
                }
                else if (divInDeg <= 10)
                {
                    divInDeg = 10;
                }
                else if (divInDeg <= 30)
                {
                    divInDeg = 30;
                }
                else if (divInDeg <= 60)
                {
                    divInDeg = 60;
                }
                else if (divInDeg <= 90)
                {
                    divInDeg = 90;
                }
                else if (divInDeg <= 120)
                {
                    divInDeg = 120;
                }
                else
                {
                    divInDeg = 180;
                }
            }
            else
            {
                // Fixed count: 360 / count is used unless two reference widths need more. In the
                // example 2 * 13.75 truncates to 27; count 8 gives 45, which wins, while count 16
                // gives 22.5 and 27 is used instead.
                div = 2;
                int i2 = (int)MathRoutines.RadiansAsDegrees(step * div) % 360;
                double fff = 360.0 / m_iAngularAxisMajorDivCount;
                if (fff > i2)
                {
                    divInDeg = fff;
                }
                else
                {
                    divInDeg = i2;
                }
            }

            // The chosen division becomes the step, and factor the number of divisions in a turn:
            // 60 degrees gives round(6.28 / 1.047) = 6, 45 gives 8, and at least 1 is kept.
            step = MathRoutines.DegreesAsRadians(divInDeg);

            factor = (int)Math.Round((2 * Math.PI) / step);
            if (factor < 1)
            {
                factor = 1;
            }

            // Preallocate primitive helpers
            PointFloatRD[] ptlines = null;
            // Two points per division: tick start and end in ptlines, grid line ends in ptgrid; 6
            // divisions give 12 points in each array.
            if (spec.DrawTickLines)
            {
                ptlines = new PointFloatRD[((int)factor) * 2];
            }
            PointFloatRD[] ptgrid = new PointFloatRD[((int)factor) * 2];

            #region TicksCreate

            // Ticks and labels start at the angular origin and advance by step, which is negated
            // for a reversed axis.
            double s = m_dAngularAxisRenderedAngleRad;

            if (m_bReversed)
                step *= -1;

            double rad1 = rad;
            double rad2 = rad;
            double dTmpRad2 = 0;
            // Label items from the previous build are disposed before a new list is filled.
            if (m_angularLinesTexts != null)
            {
                m_angularLinesTexts.ClearAndDispose();
            }

            m_angularLinesTexts = new List<BatchTextDrawItem>();


            double dAlignOffset = 0;
            // Half the tick length uses integer division, so a tick of 5 shifts the ticks by 2 for
            // Far or -2 for Near.
            if (spec.RelativeLocationOfLabels == Alignment.Near)
            {
                dAlignOffset = -tickLen / 2;
            }
            else if (spec.RelativeLocationOfLabels == Alignment.Far)
            {
                dAlignOffset = tickLen / 2;
            }
            else if (spec.RelativeLocationOfLabels == Alignment.Center)
            {
                dAlignOffset = 0;
            }

            double dSign = 0;
            // Outside ticks run from rad1 outward to rad2 and labels lie further out (dSign 1);
            // inside ticks mirror this inward (dSign -1). Example with Center: rad 104 and tick 5
            // give rad1 104 and rad2 109.
            if (m_tickMarkLocation == RoundGridTickmarkLocation.Outside)
            {
                rad1 += dAlignOffset;
                rad2 += tickLen + dAlignOffset;
                dSign = 1;
            }
            else if (m_tickMarkLocation == RoundGridTickmarkLocation.Inside)
            {
                rad1 -= dAlignOffset;
                rad2 -= tickLen + dAlignOffset;
                dSign = -1;
            }
            // Default label center radius: past the tick end by half a font height plus the gap,
            // e.g. 109 + (6 + 5) = 120 for font height 12 and gap 5.
            dTmpRad2 = rad2 + (m_labelsFontSharedRef.Height / 2f + m_dLabelTickGap) * dSign;
            // Grid lines run from this distance to rad1; GridLengthFactor multiplies the diameter,
            // so a factor of 0 starts them at the center.
            double gridLength = r * spec.GridLengthFactor;

            // When neither ticks nor visible grid lines are wanted the loop is skipped, so no
            // labels are produced either.
            if ((spec.DrawTickLines || (m_gridOptionsAngular != null && m_gridOptionsAngular.m_bVisible)))
            {
                // The view's round area is read once and reused for clipping every label.
                RectangleRD mainViewRect = m_ViewBase.ViewRoundArea;

                bool drawNextLabel = true;
                for (int n = 0; n < factor; n++)
                {
                    PointFloatRD tmpPtLabel = new PointFloatRD();
                    PointFloatRD tmpPt2 = new PointFloatRD();

                    // Screen Y grows downward, so the sine term is subtracted to place points
                    // counterclockwise.
                    var cos = (float)Math.Cos(s);
                    var sin = (float)Math.Sin(s);

                    tmpPt2.X = (float)(m_vViewCenter.X + rad1 * cos);
                    tmpPt2.Y = (float)(m_vViewCenter.Y - rad1 * sin);
                    if (spec.DrawTickLines)
                    {
                        ptlines[n * 2] = tmpPt2;
                    }
                    ptgrid[n * 2 + 1] = tmpPt2;
                    tmpPt2 = new PointFloatRD();
                    tmpPt2.X = (float)(m_vViewCenter.X + gridLength * cos);
                    tmpPt2.Y = (float)(m_vViewCenter.Y - gridLength * sin);
                    ptgrid[n * 2] = tmpPt2;

                    if (spec.DrawTickLines)
                    {
                        tmpPt2 = new PointFloatRD();
                        tmpPt2.X = (float)(m_vViewCenter.X + rad2 * cos);
                        tmpPt2.Y = (float)(m_vViewCenter.Y - rad2 * sin);
                        ptlines[n * 2 + 1] = tmpPt2;
                    }

                    if (m_bAngularLabelsVisible)
                    {
                        // The label value is the distance from the origin, n * step at division n;
                        // Abs keeps reversed axes positive. Example: step pi/3 at n = 2 gives
                        // 2.094 radians, formatted as 120 degrees by RadiansAsDegreesString.
                        double dLabelAngle = Math.Abs(m_dAngularAxisRenderedAngleRad - s);
                        string targetString = "";

                        if (m_angularUnitDisplay == AngularUnits.Degrees)
                        {
                            targetString = MathRoutines.RadiansAsDegreesString(dLabelAngle);
                        }
                        else if (m_angularUnitDisplay == AngularUnits.Gradians)
                        {
                            targetString = MathRoutines.RadiansAsGradsString(dLabelAngle);
                        }
                        else if (m_angularUnitDisplay == AngularUnits.Radians)
                        {
                            targetString = MathRoutines.RadiansAsString(dLabelAngle);
                        }

                        // Text is turned to run along the tangent: angle 0 gives 270, 90 degrees
                        // gives 0 and 135 gives 45. Results strictly between 90 and 270 turn half
                        // a turn so text is not upside down; 270 degrees first gives 180, which
                        // becomes 0.
                        double labelAngleInDegree = (270 + s.RadToDeg()) % 360;
                        // If the text is reversed due to rotation, fix orientation.
                        if (labelAngleInDegree > 90 && labelAngleInDegree < 270)
                        {
                            labelAngleInDegree += 180;
                            labelAngleInDegree %= 360;
                        }
                        var customStringAssigned = false;

                        #region Make the string shorter or longer
                        // With automatic formatting off, handlers may replace the text and the
                        // rotation; a returned LabelAngle counts only if it is not NaN and differs
                        // from the computed angle.
                        if (!m_bAutoFormatLabels)
                        {
                            SupplyCustomAngleStringEventArgs customStringEvents = new SupplyCustomAngleStringEventArgs();
                            customStringEvents.Angle = dLabelAngle;
                            customStringEvents.AngleAsString = targetString;
                            customStringEvents.LabelAngle = labelAngleInDegree;
                            AngleToString(customStringEvents);
                            targetString = customStringEvents.AngleAsString;
                            customStringAssigned = !double.IsNaN(customStringEvents.LabelAngle) && labelAngleInDegree != customStringEvents.LabelAngle;
                            if (customStringAssigned)
                            {
                                labelAngleInDegree = customStringEvents.LabelAngle;
                            }

                        }

                        // Measured extent of the final text, used for its rotated bounds, for
                        // custom placement and by the draw item.
                        RectangleRD extent = LightningChartRef.MeasureText(targetString, gridLabelsFont);

                        Size labelRectSize = extent.Size;

                        RectangleRD labelRotatedRectBoundsRect = LightningChartRef.m_rd.CalcRotatedRectBoundsRect(
                            labelRectSize, labelAngleInDegree, new PointFloatRD(0.5f, 0.5f), tmpPtLabel);
                        drawNextLabel = true;
                        var coordinate = dTmpRad2;
                        // For a custom rotation the fixed half-font-height offset is replaced by
                        // half the extent vector's length projected through angle a1, so rotated
                        // text keeps its gap from the tick end.
                        if (customStringAssigned)
                        {
                            var lvRect = extent.ToPointFloat();
                            var halfLen = lvRect.Length() / 2;
                            var a1 = s % (Math.PI) - Math.Abs(labelAngleInDegree.DegToRad()) - lvRect.Angle;
                            var vv = halfLen * Math.Abs(Math.Cos(a1));
                            coordinate = rad2 + (vv + m_dLabelTickGap) * dSign;
                        }

                        // The label anchor is truncated to whole pixels.
                        tmpPtLabel.X = (int)(m_vViewCenter.X + coordinate * cos);
                        tmpPtLabel.Y = (int)(m_vViewCenter.Y - coordinate * sin);
                        // Clipping applies only when the derived layout places labels inside the
                        // plot.
                        if (spec.LabelsInsidePlot)
                        {
                            //Discard if label is outside main axis view
                            RectangleRD viewAreaRect = mainViewRect.OffsetRect(outsideViewOffsetRadius);

                            // If the rotated bounds leave the enlarged view area, that area is
                            // shrunk by half the label size on each side; an anchor outside it is
                            // moved onto its edge through ClosestPointOnEdge and ClosestPoint, and
                            // the label is kept only if DistanceCbSquareTo from the center exceeds
                            // gridLength squared.
                            if (!viewAreaRect.Contains(labelRotatedRectBoundsRect))
                            {
                                // try to adjust a bit if past viewArea, ally with text rotating along with plot.
                                viewAreaRect = new RectangleRD(viewAreaRect.X + labelRotatedRectBoundsRect.Width / 2, viewAreaRect.Y + labelRotatedRectBoundsRect.Height / 2,
                                    viewAreaRect.Width - labelRotatedRectBoundsRect.Width, viewAreaRect.Height - labelRotatedRectBoundsRect.Height);


                                if (!viewAreaRect.Contains(tmpPtLabel))
                                {
                                    var p = viewAreaRect.ClosestPointOnEdge(this.m_vViewCenter, tmpPtLabel);
                                    tmpPtLabel = p.ClosestPoint(tmpPtLabel);
                                    drawNextLabel = tmpPtLabel.DistanceCbSquareTo(this.m_vViewCenter) > Math.Pow(gridLength, 2);
                                }
                            }
                        }


                        // Labels take the grid options' label color, so m_gridOptionsAngular is
                        // read here whether or not grid lines are visible.
                        var colorRd = m_gridOptionsAngular.m_labelsColorRD;

                        // Each kept label becomes a rotated batch text item centered on its
                        // anchor; skipped labels add no entry, so the list can hold fewer than
                        // factor items.
                        if (drawNextLabel)
                        {
                            BatchTextDrawItem m = new BatchTextDrawItem(this, null, targetString, tmpPtLabel, gridLabelsFont.ToFont(), colorRd,
                                Arction.RenderingDefinitions.Alignment.Center, Arction.RenderingDefinitions.Alignment.Center, labelAngleInDegree, ref extent);
                            m_angularLinesTexts.Add(m);
                        }
                        #endregion
                    }

                    // factor steps cover about a full turn; with 27 degrees per division, 13 steps
                    // give 351 degrees.
                    s += step;
                }
            }

            if (spec.DrawTickLines)
            {
                // Ticks use the spec's width and color; a null result while tick points exist
                // raises an ArgumentException.
                DrawData dd = LightningChartRef.m_rd.MakeLineDrawData(ptlines, true, spec.TickWidth,
                    Arction.RenderingDefinitions.LinePattern.Invalid, 1, LineAntialias.Invalid,
                    spec.TickColor,
                    LineJointMitering.Invalid, true, false);
                if (dd == null && ptlines != null)
                {
                    throw new ArgumentException(StringTable.ExFailedToAssignDrawData);
                }
                m_drAngularTicksGrids = dd;
            }

            // Grid lines use the options' width, pattern, pattern scale and color; when the
            // options are hidden the field stays null from the disposal above.
            if (m_gridOptionsAngular != null && m_gridOptionsAngular.m_bVisible)
            {
                m_drAngularLinesGrids = LightningChartRef.m_rd.MakeLineDrawData(ptgrid, true, (float)m_gridOptionsAngular.m_dLineWidth,
                    m_gridOptionsAngular.m_enumPattern, m_gridOptionsAngular.m_iPatternScale, LineAntialias.Invalid,
                    m_gridOptionsAngular.m_colorRD.ToArgb(),
                    LineJointMitering.Invalid, true, false);
            }
            #endregion

            // Cleared only after a complete rebuild; the early return for an invalid view leaves
            // the grid marked dirty.
            m_bGridAngularDirty = false;
        }

        #endregion
    }
}
