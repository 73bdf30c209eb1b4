/*
 * Draws a line placed at a single Y-axis value, together with its title and line style, and lets
 * the user drag it. The dependency-property change callbacks copy new values into internal fields.
 * Value changes go through SetValueInternal, which raises ValueChanged and then sends a change
 * notification whose flags show whether a handler cancelled rendering. Mouse handling turns a
 * press-and-move into a drag: it converts the pointer's Y pixel back to an axis value and writes
 * that to Value. The line owns its title and style and disposes them when they are replaced or
 * when the line is disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Security;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Linq;
using System.Windows.Markup;
using Arction.Wpf.ChartingMVVM;

using Arction.RenderingDefinitions;
using _Ax = Arction.Wpf.ChartingMVVM.Axes;
using _Ttl = Arction.Wpf.ChartingMVVM.Titles;
using _VwXY = Arction.Wpf.ChartingMVVM.Views.ViewXY;

namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    [Serializable]
    [Description("Constant line is a horizontal line attached to a Y-axis value.")]
    public class ConstantLine : SeriesBaseXY
    {
        /// <summary>
        /// Handlers receive the new value and may set CancelRendering, which SetValueInternal reads
        /// back afterwards.
        /// </summary>
        [Description("The delegate to use for handlers that receive the ValueChanged event.")]
        public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);

        #region Dependency Properties

        /// <summary>
        /// The default is null. Construct replaces it with a created title through SetCurrentValue.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(EncodedStrings.Decode(62655), typeof(_Ttl.SeriesTitle), typeof(ConstantLine), new PropertyMetadata((object)null, new PropertyChangedCallback(OnTitlePropertyChanged)));

        public static readonly DependencyProperty LineStyleProperty = DependencyProperty.Register(EncodedStrings.Decode(62649), typeof(LineStyle), typeof(ConstantLine), new PropertyMetadata((object)null, new PropertyChangedCallback(OnLineStylePropertyChanged)));

        /// <summary>
        /// The default of 0 matches the initial m_dValue, so only a nonzero first value raises
        /// ValueChanged.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(EncodedStrings.Decode(62607), typeof(double), typeof(ConstantLine), new PropertyMetadata((object)0.0, new PropertyChangedCallback(OnValuePropertyChanged)));

        public static readonly DependencyProperty BehindProperty = DependencyProperty.Register(EncodedStrings.Decode(62601), typeof(bool), typeof(ConstantLine), new PropertyMetadata((object)false, new PropertyChangedCallback(OnBehindPropertyChanged)));

        /// <summary>
        /// The default of true matches the initial m_bMouseMove.
        /// </summary>
        public static readonly DependencyProperty AllowMoveByUserProperty = DependencyProperty.Register(EncodedStrings.Decode(62610), typeof(bool), typeof(ConstantLine), new PropertyMetadata((object)true, new PropertyChangedCallback(OnAllowMoveByUserPropertyChanged)));
        #endregion Dependency Properties
        /// <summary>
        /// Internal copies of the dependency properties, kept in step by the change callbacks
        /// below.
        /// </summary>
        internal _Ttl.SeriesTitle m_title;
        internal LineStyle m_lineStyle;
        internal double m_dValue;
        internal bool m_bIsBehind;
        internal bool m_bMouseMove = true;

        /// <summary>
        /// Render resources excluded from serialization. FreeDrawData, FreeSelectionDrawData and
        /// Dispose release them.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingEngine.DrawData m_lineDrawData;
        [NonSerialized]
        internal bool m_bGeometryDirty = true;
        [NonSerialized]
        internal Arction.RenderingEngine.DrawData m_selectionDrawData;
        /// <summary>
        /// Pixel rectangle tested by IsPositionOver and used as the reference point when a drag
        /// starts.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_hitRect;
        /// <summary>
        /// Set back to 0 together with the line draw data in FreeDrawData.
        /// </summary>
        [NonSerialized]
        internal float m_drawnPosition;
        /// <summary>
        /// Distance from the mouse-down Y to the top of m_hitRect, captured when a drag starts.
        /// Keeping it stops the line from jumping to the pointer.
        /// </summary>
        [NonSerialized]
        private int m_dragOffsetY;

        /// <summary>
        /// Backing delegate for ValueChanged, updated without locks by the event accessors.
        /// </summary>
        [NonSerialized]
        private ValueChangedEventHandler m_valueChanged;
        /// <summary>
        /// Leaves the axes and owner unset. AttachTo can later resolve the axes from their stored
        /// indices.
        /// </summary>
        public ConstantLine()
        {
            Construct();
        }

        /// <summary>
        /// Stores the axes and owner first, then runs Construct to create the style and title.
        /// </summary>
        public ConstantLine(_VwXY.ViewXY owner, _Ax.AxisX axisX, _Ax.AxisY axisY) : base((IChartNode)owner)
        {
            m_axisY = axisY;
            m_axisX = axisX;
            SetOwner(owner);
            Construct();
        }

        protected override void Construct()
        {
            base.Construct();
            CreateLineStyle();
            CreateTitle();
        }

        /// <summary>
        /// The style and title are disposed only on an explicit dispose, but the references are
        /// dropped in both paths.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Arction.RenderingEngine.DrawData.Dispose((object)m_lineDrawData);
                Arction.RenderingEngine.DrawData.Dispose((object)m_selectionDrawData);
                if (object.ReferenceEquals(m_lineStyle, null) == false)
                {
                    m_lineStyle.Dispose();
                }
                if (object.ReferenceEquals(m_title, null) == false)
                {
                    m_title.Dispose();
                }
            }
            m_lineDrawData = null;
            m_selectionDrawData = null;
            m_lineStyle = null;
            m_title = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Disposes any previous style. SetCurrentValue publishes the new one without replacing a
        /// binding. The change callback then sees the same reference and returns, so no redraw is
        /// requested.
        /// </summary>
        private void CreateLineStyle()
        {
            if ((!object.ReferenceEquals(m_lineStyle, null)))
            {
                m_lineStyle.Dispose();
            }
            m_lineStyle = new LineStyle(this);
            SetCurrentValue(LineStyleProperty, m_lineStyle);
        }

        /// <summary>
        /// Default title: no shadow, right and top alignment, black text. Each default is set on
        /// the field and copied into the matching dependency property so both agree.
        /// </summary>
        private void CreateTitle()
        {
            if ((!object.ReferenceEquals(m_title, null)))
            {
                m_title.Dispose();
            }
            m_title = new _Ttl.SeriesTitle(this, SeriesTitleDefaults.ConstantLineTitle);
            m_title.m_shadow.m_style = TextShadowStyle.Off;
            m_title.m_enumHorizAlign = AlignmentHorizontal.Right;
            m_title.m_enumVertAlign = AlignmentVertical.Top;
            ChartTools.SetColor(ref m_title.m_color, ColorRD.Black, ref m_title.m_colorUI);
            m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
            m_title.SetCurrentValue(_Ttl.SeriesTitle.HorizontalAlignProperty, m_title.m_enumHorizAlign);
            m_title.SetCurrentValue(_Ttl.SeriesTitle.VerticalAlignProperty, m_title.m_enumVertAlign);
            m_title.SetCurrentValue(_Ttl.TitleBase.ColorProperty, ExtensionsClass.ToColor(m_title.m_color));
            SetCurrentValue(TitleProperty, m_title);
        }

        /// <summary>
        /// The legend text comes from the title, and the return value says whether the line appears
        /// in the legend box.
        /// </summary>
        internal override bool GetLegendText(out string text)
        {
            text = m_title.m_strTitleText;
            return m_bShowInLegendBox;
        }

        internal override ColorRD GetLegendColor()
        {
            return m_title.m_color;
        }

        internal override _Ttl.SeriesTitle GetTitle()
        {
            return m_title;
        }

        /// <summary>
        /// After deserialization, marks the geometry for rebuild and recomputes the render color
        /// from the stored UI color.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_bGeometryDirty = true;
            m_title.m_color = ExtensionsClass.ToColorRD(m_title.m_colorUI);
        }

        /// <summary>
        /// Recreates a missing style or title, or otherwise reattaches it, and ORs each result into
        /// the return value. With a live owner, an unset axis is looked up by its stored index in
        /// the view's axis list when that index is 0 or more.
        /// </summary>
        internal override bool AttachTo(IChartNodeInt parent)
        {
            bool changed = base.AttachTo(parent);
            if ((object.ReferenceEquals(m_lineStyle, null)))
            {
                CreateLineStyle();
            }
            else
            {
                changed |= m_lineStyle.AttachTo(this);
            }
            if ((object.ReferenceEquals(m_title, null)))
            {
                CreateTitle();
            }
            else
            {
                changed |= m_title.AttachTo(this);
            }
            if (ExtensionsClass.IsAlive(m_owner, false))
            {
                if ((object.ReferenceEquals(m_axisX, null) && m_iAssignXAxisIndex >= 0))
                {
                    m_axisX = (m_owner.m_viewXY.m_listXAxes == null ? null : m_owner.m_viewXY.m_listXAxes[m_iAssignXAxisIndex]);
                }
                if ((object.ReferenceEquals(m_axisY, null) && m_iAssignYAxisIndex >= 0))
                {
                    m_axisY = (m_owner.m_viewXY.m_listYAxes == null ? null : m_owner.m_viewXY.m_listYAxes[m_iAssignYAxisIndex]);
                }
            }
            return changed;
        }

        /// <summary>
        /// Disposes the old title only when a different object replaces it. A null title is
        /// replaced by a new default, so m_title is never null after this returns.
        /// </summary>
        private void SetTitle(_Ttl.SeriesTitle title)
        {
            if ((object.ReferenceEquals(m_title, null) == false && object.ReferenceEquals(m_title, title) == false))
            {
                m_title.Dispose();
            }
            m_title = title;
            if ((object.ReferenceEquals(m_title, null) == false))
            {
                m_title.AttachTo(this);
                return;
            }
            CreateTitle();
        }

        [Description("Gets or sets series title. This is a dependency property.")]
        public _Ttl.SeriesTitle Title
        {
            get { return (_Ttl.SeriesTitle)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Same replacement rule as SetTitle, applied to the line style.
        /// </summary>
        private void SetLineStyle(LineStyle lineStyle)
        {
            if ((object.ReferenceEquals(m_lineStyle, null) == false && object.ReferenceEquals(m_lineStyle, lineStyle) == false))
            {
                m_lineStyle.Dispose();
            }
            m_lineStyle = lineStyle;
            if ((!object.ReferenceEquals(m_lineStyle, null)))
            {
                m_lineStyle.AttachTo(this);
                return;
            }
            CreateLineStyle();
        }

        [Description("Gets or sets line style. This is a dependency property.")]
        public LineStyle LineStyle
        {
            get { return (LineStyle)GetValue(LineStyleProperty); }
            set { SetValue(LineStyleProperty, value); }
        }

        /// <summary>
        /// Stores the value and notifies only when it differs from the previous one. The handler is
        /// copied to a local first, so an unsubscribe between the null check and the call cannot
        /// cause a null call. The notification flags start at 32, and the 32768 bit is added when a
        /// handler set CancelRendering.
        /// </summary>
        private void SetValueInternal(double value)
        {
            bool changed = false;
            if ((m_dValue != value))
            {
                changed = true;
            }
            m_dValue = value;
            if ((changed))
            {
                uint flags = ((uint)32);
                bool cancel = false;
                ValueChangedEventHandler handler = m_valueChanged;
                if (!object.ReferenceEquals(handler, null))
                {
                    ValueChangedEventArgs args = new ValueChangedEventArgs();
                    args.NewValue = m_dValue;
                    args.ConstantLine = this;
                    args.CancelRendering = cancel;
                    handler(this, args);
                    cancel = args.CancelRendering;
                }
                if ((cancel))
                {
                    flags = flags | ((uint)32768);
                }
                NotifyChange(this, this, flags, "");
            }
        }

        [Description("Gets or sets constant line value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        [Description("Gets or sets is the constant line behind lineseries or on front of it. This is a dependency property.")]
        [DefaultValue((bool)false)]
        public bool Behind
        {
            get { return (bool)GetValue(BehindProperty); }
            set { SetValue(BehindProperty, value); }
        }

        [Description("Value has been changed.")]
        public event ValueChangedEventHandler ValueChanged
        {
            // Combines the handler with a snapshot and stores the result only if the field still
            // holds that snapshot, retrying otherwise. This way concurrent subscriptions are not
            // lost. The remove accessor follows the same pattern.
            add
            {
                ValueChangedEventHandler current = m_valueChanged;
                ValueChangedEventHandler original;
                do
                {
                    original = current;
                    ValueChangedEventHandler combined = (ValueChangedEventHandler)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref m_valueChanged, combined, original);
                }
                while ((object.ReferenceEquals(current, original) == false));
            }
            remove
            {
                ValueChangedEventHandler current = m_valueChanged;
                ValueChangedEventHandler original;
                do
                {
                    original = current;
                    ValueChangedEventHandler reduced = (ValueChangedEventHandler)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref m_valueChanged, reduced, original);
                }
                while ((object.ReferenceEquals(current, original) == false));
            }
        }

        /// <summary>
        /// Returns early when the new title is already the current one, as happens after the
        /// SetCurrentValue in CreateTitle.
        /// </summary>
        internal static void OnTitlePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ConstantLine line = (ConstantLine)sender;
            _Ttl.SeriesTitle title = (_Ttl.SeriesTitle)e.NewValue;
            if ((object.ReferenceEquals(line.m_title, title)))
            {
                return;
            }
            line.SetTitle(title);
            line.RequestRedraw(((uint)0), null);
        }

        /// <summary>
        /// Same early return as the title callback. A real change redraws with flag 64.
        /// </summary>
        internal static void OnLineStylePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ConstantLine line = (ConstantLine)sender;
            LineStyle lineStyle = (LineStyle)e.NewValue;
            if ((object.ReferenceEquals(line.m_lineStyle, lineStyle)))
            {
                return;
            }
            line.SetLineStyle(lineStyle);
            line.RequestRedraw(((uint)64), null);
        }

        /// <summary>
        /// Skips a value equal to m_dValue, so ValueChanged fires only on a real change.
        /// </summary>
        internal static void OnValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ConstantLine line = (ConstantLine)sender;
            double value = (double)e.NewValue;
            if ((line.m_dValue == value))
            {
                return;
            }
            line.SetValueInternal(value);
        }

        /// <summary>
        /// Stores the front or behind choice and redraws with flag 64 when it changes.
        /// </summary>
        internal static void OnBehindPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ConstantLine line = (ConstantLine)sender;
            bool behind = (bool)e.NewValue;
            if ((line.m_bIsBehind == behind))
            {
                return;
            }
            line.m_bIsBehind = behind;
            line.RequestRedraw(((uint)64), null);
        }

        public override void Clear()
        {
        }

        /// <summary>
        /// Frees the title and line draw data, sets the drawn position to 0 and marks the geometry
        /// dirty before the base release.
        /// </summary>
        internal override void FreeDrawData(bool freeAll = false)
        {
            if (object.ReferenceEquals(m_title, null) == false)
            {
                m_title.FreeDrawData();
            }
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref m_lineDrawData);
            m_drawnPosition = 0;
            m_bGeometryDirty = true;
            base.FreeDrawData(freeAll);
        }

        internal override void FreeSelectionDrawData()
        {
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref m_selectionDrawData);
            base.FreeSelectionDrawData();
        }

        [Description("Gets or sets if allows user to move the band. This is a dependency property.")]
        [DefaultValue((bool)true)]
        public bool AllowMoveByUser
        {
            get { return (bool)GetValue(AllowMoveByUserProperty); }
            set { SetValue(AllowMoveByUserProperty, value); }
        }

        /// <summary>
        /// DIP coordinates are converted to pixels first because the hit test compares them with
        /// the pixel rectangle m_hitRect.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if ((useDIP))
            {
                UserInteractiveObject.DipToPixels(ref x, ref y);
            }
            return m_hitRect.Contains(x, y);
        }

        /// <summary>
        /// Records how far the top of the hit rectangle sits from the mouse-down Y.
        /// </summary>
        protected override void SetItemDragStartPosition()
        {
            base.SetItemDragStartPosition();
            m_dragOffsetY = (int)(m_hitRect.Y - m_iMouseDownY);
        }

        /// <summary>
        /// Ignores input when the line is hidden or non-interactive. The base call receives
        /// keepCursor true, and the cursor is set at the end of this method instead. While
        /// Selecting with moving allowed, a move whose combined X and Y distance from the press is
        /// more than 5 pixels starts a drag. For example, a press at (100,200) and a move to
        /// (103,203) gives 3 + 3 = 6.
        /// </summary>
        internal override bool HandleDeviceEvent(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, InteractionContext context, bool keepCursor, bool allowOverlap, bool isPrimary)
        {
            if ((m_bVisible == false || m_bUserInteraction == false))
            {
                return false;
            }
            bool handled = base.HandleDeviceEvent(args, eventType, context, true, allowOverlap, isPrimary);
            if ((m_interactionState == UserInteractiveObject.InteractionState.Idle && m_secondaryInteractionState == UserInteractiveObject.InteractionState.Idle))
            {
                return false;
            }
            if ((m_bMouseMove && m_interactionState == UserInteractiveObject.InteractionState.Selecting && eventType == UserInteractiveDeviceEventType.Moved && 5 < (Math.Abs(m_iMouseDownX - m_iMouseX) + Math.Abs(m_iMouseDownY - m_iMouseY))))
            {
                m_interactionState = UserInteractiveObject.InteractionState.Drag;
                SetItemDragStartPosition();
                handled = true;
            }
            if ((m_interactionState == UserInteractiveObject.InteractionState.Drag))
            {
                handled = true;
                if ((m_axisY != null))
                {
                    double newValue = 0;
                    float halfWidth = 0;
                    if ((m_lineStyle != null))
                    {
                        halfWidth = ((float)(m_lineStyle.m_dWidth / 2));
                    }
                    // The pixel sent to the axis is the pointer Y plus the drag offset, half the
                    // line width and 1. With pointer 150, offset -2 and width 3, that is 150.5.
                    // Assigning Value goes through the dependency property, so dragging raises
                    // ValueChanged like any other set.
                    if (m_axisY.CoordToValue((m_iMouseY + m_dragOffsetY + halfWidth + 1), out newValue))
                    {
                        Value = newValue;
                    }
                }
                // Releasing the button ends the drag and leaves the line in IdleOver. The default
                // cursor is restored unless the caller keeps the cursor.
                if (eventType == UserInteractiveDeviceEventType.ButtonUp)
                {
                    if ((keepCursor == false))
                    {
                        SetChartCursor(MouseCursors.Default);
                    }
                    m_interactionState = UserInteractiveObject.InteractionState.IdleOver;
                    handled = true;
                }
                else if ((m_secondaryInteractionState != UserInteractiveObject.InteractionState.Idle && eventType == UserInteractiveDeviceEventType.ButtonUp))
                {
                    m_interactionState = UserInteractiveObject.InteractionState.Release;
                    handled = true;
                }
            }
            if ((keepCursor == false))
            {
                SetProperCursor();
            }
            return handled;
        }

        /// <summary>
        /// Shows the split cursor when interaction and moving are both enabled and the line is in
        /// any state other than Idle.
        /// </summary>
        public override void SetProperCursor()
        {
            Cursor cursor = MouseCursors.Default;
            if (((m_bUserInteraction && m_bMouseMove && m_interactionState != UserInteractiveObject.InteractionState.Idle)))
            {
                cursor = MouseCursors.HSplit;
            }
            else
            {
                cursor = MouseCursors.Default;
            }
            if ((ExtensionsClass.IsAlive(m_owner, false) && m_owner.m_viewXY != null))
            {
                m_owner.m_viewXY.SetChartCursor(cursor);
            }
        }

        /// <summary>
        /// Only copies the flag and requests no redraw.
        /// </summary>
        internal static void OnAllowMoveByUserPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ConstantLine line = (ConstantLine)sender;
            line.m_bMouseMove = (bool)e.NewValue;
        }

        /// <summary>
        /// WPF Freezable cloning creates instances through this method, so it returns a line built
        /// by the parameterless constructor.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ConstantLine();
        }
    }
}
