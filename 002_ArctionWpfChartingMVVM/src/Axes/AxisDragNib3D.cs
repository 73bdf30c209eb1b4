/*
 * Describes a drag handle for both ends of a 3D axis as a WPF freezable chart node with Size,
 * Reversed and Color dependency properties mirrored into fields. The property-changed callbacks
 * ignore values equal to the mirrored field; otherwise they update it and invalidate the visual.
 * Size passes two guards. The coercion callback replaces a size that has negative dimensions with
 * a clamped copy. cgNode_Size_Set clamps again in place and substitutes a fresh 2 x 1 default for
 * null. Construction assigns the 2 x 1 size and the default color before pushing them through
 * SetCurrentValue, and deserialization rebuilds the ColorRD copy of the color.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using Arction.RenderingDefinitions;
using TypeConverter = Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter;

namespace Arction.Wpf.ChartingMVVM.Axes
{
    /// <summary>
    /// Axis drag nib represents a dragging area on the both ends of axis.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverter))]
    [Description("Axis drag nib represents a dragging area on the both ends of axis.")]
    public class AxisDragNib3D : ChartNode
    {
        #region Public classes

        /// <summary>
        ///     The Size dependency property.
        /// </summary>
        public static readonly DependencyProperty SizeProperty =
            ChartNode.cgNode_Constructor<SizeDoubleXY, AxisDragNib3D>(DepProps.Size,
                    null,
                    new PropertyChangedCallback(SizeProperty_Changed),
                    new ChartNode.TypeCoerceCallback(DProps_TypeCoerce_Size),
                    null);

        /// <summary>
        ///     The Reversed dependency property.
        /// </summary>
        public static readonly DependencyProperty ReversedProperty = DependencyProperty.Register(
            DepProps.Reversed, typeof(bool), typeof(AxisDragNib3D),
                    new PropertyMetadata(false, Reversed_Changed));

        /// <summary>
        ///     The Color dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            DepProps.Color, typeof(Color), typeof(AxisDragNib3D),
                    new PropertyMetadata(Colors.DarkOrange, Color_Changed));

        #endregion Public classes

        #region Public properties

        /// <summary>
        ///     Gets or sets nib size. This is a dependency property.
        /// </summary>
        [Description("Gets or sets nib size. This is a dependency property.")]
        public SizeDoubleXY Size
        {
            get => (SizeDoubleXY)GetValue(SizeProperty);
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
        /// Mirror of Size, assigned before SetCurrentValue in Construct and cgNode_Size_Reset so
        /// that the change callback sees the same instance and only refreshes ownership.
        /// </summary>
        internal SizeDoubleXY m_size = null;
        internal bool m_bReversed = false;

        /// <summary>
        /// Excluded from serialization and restored from m_colorUI in OnDeserialized. Its initial
        /// value is the default the constructor converts into m_colorUI.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorRD = ExtensionsClass.ToColorRD(DefaultColors.DefaultColor_AxisDragNib3D);
        internal System.Windows.Media.Color m_colorUI;

        #endregion Internal classes

        #region CTOR

        /// <summary>
        /// Default constructor to be called from XML string parser
        /// </summary>
        public AxisDragNib3D()
            : this(null)
        {
        }

        /// <param name="owner">Owner of this object.</param>
        public AxisDragNib3D(Axis3DBase owner)
            : base(owner)
        {
            Construct();
        }

        #endregion CTOR

        #region Constructors

        /// <summary>
        /// Runs from the constructor. m_size is set before SetCurrentValue so SizeProperty_Changed
        /// takes its same-instance path, and Color_Changed finds m_colorUI already matching and
        /// skips the redraw.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Already checked in base constructor")]
        protected void Construct()
        {
            m_size = new SizeDoubleXY(this, 2, 1);
            cgNode_Color_Set(ExtensionsClass.ToMediaColor(m_colorRD));

            this.SetCurrentValue(SizeProperty, m_size);
            this.SetCurrentValue(ColorProperty, m_colorUI);
        }

        protected override void Dispose(bool disposing)
        {
            // The size is disposed only on explicit disposal, while the field is cleared either
            // way.
            if (disposing)
            {
                m_size?.Dispose();
            }
            m_size = null;
            base.Dispose(disposing);
        }

        #endregion Constructors

        #region Private methods

        /// <summary>
        /// Adopts the new size, clamping negative dimensions to zero on that instance itself, and
        /// attaches this node as its owner. Example: width 3 and height -1 become width 3 and
        /// height 0. A null value falls through to cgNode_Size_Reset.
        /// </summary>
        void cgNode_Size_Set(SizeDoubleXY newSize)
        {
            m_size = newSize;
            if (m_size != null)
            {
                if (m_size.m_dHeight < 0)
                {
                    m_size.m_dHeight = 0;
                }
                if (m_size.m_dWidth < 0)
                {
                    m_size.m_dWidth = 0;
                }

                m_size.cgNode_OnOwnerChanged_CalledAfterChange(this);
            }
            else
            {
                cgNode_Size_Reset();
            }
        }

        void cgNode_Color_Set(System.Windows.Media.Color color)
        {
            m_colorUI = color;
            m_colorRD = ExtensionsClass.ToColorRD(m_colorUI);
        }

        /// <summary>
        /// Creates a 2 x 1 default and pushes it through the property. The nested change callback
        /// sees m_size equal to the pushed value and only re-attaches ownership.
        /// </summary>
        void cgNode_Size_Reset()
        {
            m_size = new SizeDoubleXY(this, 2, 1);
            this.SetCurrentValue(SizeProperty, m_size);
        }

        #endregion Private methods

        #region Public methods

        /// <summary>
        /// Called after deserialization
        /// Construct is not called in this construction way, so perform color reconstruction at this point
        /// </summary>
        /// <param name="context"></param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Rebuilds m_colorRD, which is not serialized, from the stored m_colorUI.
            cgNode_Color_Set(m_colorUI);
        }

        public override string ToString()
        {
            return "";
        }

        #endregion Public methods

        #region Static methods

        /// <summary>
        /// For the same instance, only ownership is refreshed and no redraw happens. For a
        /// different instance, including null, cgNode_Size_Set adopts or replaces it and the visual
        /// is invalidated.
        /// </summary>
        internal static void SizeProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var any = (AxisDragNib3D)d;
            var newSize = (SizeDoubleXY)e.NewValue;

            if (any.m_size == newSize)
            {
                any.m_size?.cgNode_OnOwnerChanged_CalledAfterChange(any);
                return;
            }

            any.cgNode_Size_Set(newSize);

            any.cgNode_InvalidateVisual(0, null);
        }

        internal static void Reversed_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var any = (AxisDragNib3D)d;
            var newIsReversed = (bool)e.NewValue;
            if (any.m_bReversed == newIsReversed)
                return;

            any.m_bReversed = newIsReversed;

            any.cgNode_InvalidateVisual(0, null);
        }

        internal static void Color_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var any = (AxisDragNib3D)d;
            var newColor = (System.Windows.Media.Color)e.NewValue;
            if (any.m_colorUI == newColor)
                return;

            any.cgNode_Color_Set(newColor);

            any.cgNode_InvalidateVisual(0, null);
        }

        /// <summary>
        /// Same clamping as in cgNode_Size_Set, but on a copy. A new SizeDoubleXY owned by this nib
        /// is built only when a dimension was negative, e.g. -2 x 1 becomes 0 x 1, while a valid
        /// size is returned as the same object.
        /// </summary>
        internal static object DProps_TypeCoerce_Size(DependencyObject d, object baseValue)
        {
            var any = (AxisDragNib3D)d;
            SizeDoubleXY size = (SizeDoubleXY)baseValue;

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

        #region Protected methods
        /// <summary>
        /// Freezable cloning creates an empty instance through the parameterless constructor, which
        /// also runs Construct.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new AxisDragNib3D();
        }

        #endregion Protected methods
    }
}
