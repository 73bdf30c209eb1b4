/*
 * Models a draggable handle at an axis end as a WPF freezable chart node whose Size, Reversed and
 * Color dependency properties are mirrored into the fields m_size, m_bReversed, m_colorUI and
 * m_colorRD. Each property-changed callback compares the incoming value with its mirrored field.
 * On a difference it updates the field and invalidates the visual. Incoming Size values first pass
 * a coercion step that clamps negative dimensions to zero. Construction creates a 4 x 4 size and a
 * default color and pushes both back through SetCurrentValue, and deserialization rebuilds the
 * ColorRD copy from the serialized media color.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Arction.RenderingDefinitions;
using TypeConverter = Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter;
using System.ComponentModel;
using Arction.Wpf.ChartingMVVM.Extensions;

namespace Arction.Wpf.ChartingMVVM.Axes
{
    /// <summary>
    /// Axis drag nib represents a dragging area on the end of X or Y axis.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverter))]
    [Description("Axis drag nib represents a dragging area on the end of X or Y axis.")]
    public class AxisDragNib : ChartNode
    {
        #region Public classes

        /// <summary>
        ///     The Size dependency property.
        /// </summary>
        public static readonly DependencyProperty SizeProperty =
            ChartNode.cgNode_Constructor<SizeDoubleXY, AxisDragNib>(DepProps.Size,
                    null,
                    new PropertyChangedCallback(SizeProperty_Changed),
                    new ChartNode.TypeCoerceCallback(DProps_TypeCoerce_Size),
                    null);

        /// <summary>
        ///     The Reversed dependency property.
        /// </summary>
        public static readonly DependencyProperty ReversedProperty = DependencyProperty.Register(
            DepProps.Reversed, typeof(bool), typeof(AxisDragNib),
                    new PropertyMetadata(false, Reversed_Changed));

        /// <summary>
        ///     The Color dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            DepProps.Color, typeof(Color), typeof(AxisDragNib),
                    new PropertyMetadata(Colors.DarkOrange, new PropertyChangedCallback(Color_Changed)));

        #endregion Public classes

        #region Public properties

        /// <summary>
        ///     Gets or sets nib size. This is a dependency property.
        /// </summary>
        [Description("Gets or sets nib size. This is a dependency property.")]
        public SizeDoubleXY Size
        {
            get => (SizeDoubleXY)this.GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        /// <summary>
        /// Gets or sets if Nib move is reversed. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if Nib move is reversed. This is a dependency property.")]
        [DefaultValue(false)]
        public bool Reversed
        {
            get => (bool)GetValue(ReversedProperty);
            set => SetValue(ReversedProperty, value);
        }

        /// <summary>
        ///     Gets or sets nib color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets nib color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "DarkOrange")]
        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        #endregion Public properties

        #region Internal classes

        /// <summary>
        /// Node-owned mirror of the Size property. A different instance arriving through
        /// SizeProperty_Changed disposes the previous one, cgNode_Size_Set disposes it before
        /// replacing it, and Dispose releases the last one.
        /// </summary>
        internal SizeDoubleXY m_size = null;
        internal bool m_bReversed = false;
        #endregion Internal classes

        #region CTOR

        /// <summary>
        /// Default constructor to be called from XML string parser
        /// </summary>
        public AxisDragNib()
            : this(null)
        {
        }

        #endregion CTOR

        #region Internal classes

        /// <summary>
        /// Not serialized, so OnDeserialized restores it from m_colorUI. Its initializer supplies
        /// the default that Construct converts into m_colorUI.
        /// </summary>
        [NonSerialized] internal ColorRD m_colorRD = ExtensionsClass.ToColorRD(DefaultColors.DefaultColor_AxisDragNib);
        internal System.Windows.Media.Color m_colorUI;

        #endregion Internal classes

        /// <param name="owner">Owner of this object.</param>
        public AxisDragNib(IChartNode owner)
            : base(owner)
        {
            Construct();
        }

        #region Constructors

        void Construct()
        {
            cgNode_Size_Set();
            cgNode_Color_Set(ExtensionsClass.ToMediaColor(m_colorRD));
            // SetCurrentValue changes the effective value without replacing a local value or
            // binding. Color_Changed then finds m_colorUI already equal to the pushed value and
            // returns without invalidating.
            this.SetCurrentValue(ColorProperty, m_colorUI);
        }

        /// <summary>
        /// Sets both color forms from one media color so m_colorUI and m_colorRD stay in step.
        /// </summary>
        void cgNode_Color_Set(System.Windows.Media.Color newColor)
        {
            m_colorUI = newColor;
            m_colorRD = ExtensionsClass.ToColorRD(m_colorUI);
        }

        protected override void Dispose(bool disposing)
        {
            // The size node is disposed only on an explicit dispose, while the reference is
            // dropped in both cases.
            if (disposing)
            {
                m_size?.Dispose();
            }
            m_size = null;
            base.Dispose(disposing);
        }


        #endregion Constructors

        #region Internal methods

        void cgNode_Size_Set()
        {
            m_size?.Dispose();

            // Fixed 4 x 4 default; the coercion callback returns it unchanged because neither
            // dimension is negative.
            m_size = new SizeDoubleXY(this, 4, 4);

            // m_size is assigned before this call, so SizeProperty_Changed sees the same instance,
            // only re-attaches this node as owner and skips the redraw.
            this.SetCurrentValue(SizeProperty, m_size);
        }

        #endregion Internal methods

        #region Public methods

        /// <summary>
        /// Called after deserialization
        /// Construct is not called in this construction way, so perform color reconstruction at this point
        /// </summary>
        /// <param name="context"></param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Rebuilds m_colorRD from the deserialized m_colorUI, so the ColorRD copy matches the
            // stored color again.
            cgNode_Color_Set(m_colorUI);
        }

        internal override bool cgNode_OnOwnerChanged_CalledAfterChange(IChartNodeInt newOwner)
        {
            // The base result and the size node's result are OR-ed, so a change is reported when
            // either of them reports one.
            var chg = base.cgNode_OnOwnerChanged_CalledAfterChange(newOwner);
            if (m_size != null)
            {
                chg |= m_size.cgNode_OnOwnerChanged_CalledAfterChange(this);
            }
            return chg;
        }

        public override string ToString()
        {
            return "";
        }

        #endregion Public methods

        #region Protected methods

        protected override Freezable CreateInstanceCore()
        {
            return new AxisDragNib();
        }

        #endregion Protected methods

        #region Private methods

        internal override void cgNode_DepPropertyInvalidated_Invoke(object inst, object dpName, uint hash, string memberPath)
        {
            // Forwards to the base with this node as the instance in place of the inst argument.
            base.cgNode_DepPropertyInvalidated_Invoke(this, dpName, hash, memberPath);
        }

        #endregion Private methods

        #region Static methods

        /// <summary>
        /// A same-instance update, such as the one pushed by cgNode_Size_Set, only re-attaches
        /// ownership. A different instance disposes the old size, adopts the new one, attaches this
        /// node as its owner and requests a redraw.
        /// </summary>
        internal static void SizeProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var any = (AxisDragNib)d;
            SizeDoubleXY newSize = (SizeDoubleXY)e.NewValue;

            if (any.m_size == newSize)
            {
                any.m_size?.cgNode_OnOwnerChanged_CalledAfterChange(any);
                return;
            }
             
            any.m_size?.Dispose();
            any.m_size = newSize;
            any.m_size?.cgNode_OnOwnerChanged_CalledAfterChange(any);

            any.cgNode_InvalidateVisual(0, null);
        }

        internal static void Reversed_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var any = (AxisDragNib)d;
            var rev = (bool)e.NewValue;
            // The visual is invalidated only when the mirrored flag actually changes.
            if (any.m_bReversed == rev)
                return;

            any.m_bReversed = rev;

            any.cgNode_InvalidateVisual(0, null);
        }

        internal static void Color_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var any = (AxisDragNib)d;
            System.Windows.Media.Color newColor = (System.Windows.Media.Color)e.NewValue;
            if (any.m_colorUI == newColor)
                return;

            any.cgNode_Color_Set(newColor);

            any.cgNode_InvalidateVisual(0, null);
        }

        /// <summary>
        /// Clamps negative width and height to zero. It allocates a replacement only when a clamp
        /// happened, so valid input keeps its instance identity, which the same-instance check in
        /// SizeProperty_Changed relies on. Example: width -3 and height 5 yield a new 0 x 5
        /// SizeDoubleXY owned by this nib, while a 4 x 4 size is returned as is.
        /// </summary>
        internal static object DProps_TypeCoerce_Size(DependencyObject d, object baseValue)
        {
            AxisDragNib any = (AxisDragNib)d;
            var size = (SizeDoubleXY)baseValue;

            var newHeight = size.m_dHeight;
            if (newHeight < 0)
            {
                newHeight = 0;
            }

            var newWidth = size.m_dWidth;
            if (newWidth < 0)
            {
                newWidth = 0;
            }

            if ((newHeight != size.m_dHeight) || (newWidth != size.m_dWidth))
            {
                size = new SizeDoubleXY(any, newWidth, newHeight);
            }

            return (size);
        }

        #endregion Static methods
    }
}
