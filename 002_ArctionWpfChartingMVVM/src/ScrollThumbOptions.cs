/*
 * Describes the look and sizing of a scroll bar thumb, keeping all visual settings in one
 * PointShapeStyle, m_buttonShape. Each public property is a dependency property whose changed
 * callback converts the value where needed and compares it with the mirrored field. On a match it
 * returns; otherwise it writes the field and calls RaisePropertyChanged(0, null). Construction
 * builds the shape with fixed defaults and pushes them into the dependency properties with
 * SetCurrentValue. UpdatePrivates picks up the owning ScrollBarBase from the parent and, with
 * AutoSize on, fits the shape to the bar's thickness. Height applies only while AutoSize is off.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using Arction.Licensing;
using Arction.RenderingDefinitions;
using System.Windows.Controls;

using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using System.ComponentModel.Design.Serialization;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Represents a scroll bar thumb.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
    [Description("Represents a scroll bar thumb.")]
    public class ScrollThumbOptions : ChartNode
    {

        /// <summary>
        /// Dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoSizeProperty =
                        DependencyProperty.Register("AutoSize", typeof(bool),
                        typeof(ScrollThumbOptions), new PropertyMetadata(true, new PropertyChangedCallback(OnAutoSizeChanged)));

        /// <summary>
        /// Dependency property.
        /// </summary>
        public static readonly DependencyProperty HeightProperty = ChartNode.RegisterProperty<double, ScrollThumbOptions>("Height", 20d, new PropertyChangedCallback(OnHeightChanged),
            new ChartNode.CoerceCallback(CoerceHeight), null);

        /// <summary>
        /// Dependency property.
        /// </summary>
        public static readonly DependencyProperty Color1Property =
                        DependencyProperty.Register("Color1", typeof(Color),
                        typeof(ScrollThumbOptions), new PropertyMetadata(Colors.Red, new PropertyChangedCallback(OnColor1Changed)));

        /// <summary>
        /// Dependency property.
        /// </summary>
        public static readonly DependencyProperty Color2Property =
                        DependencyProperty.Register("Color2", typeof(Color),
                        typeof(ScrollThumbOptions), new PropertyMetadata(Colors.Red, new PropertyChangedCallback(OnColor2Changed)));

        /// <summary>
        /// Dependency property.
        /// </summary>
        public static readonly DependencyProperty GradientFillProperty =
                        DependencyProperty.Register("GradientFill", typeof(GradientFillPoint),
                        typeof(ScrollThumbOptions), new PropertyMetadata(GradientFillPoint.Linear, new PropertyChangedCallback(OnGradientFillChanged)));

        /// <summary>
        /// Dependency property.
        /// </summary>
        public static readonly DependencyProperty LinearGradientDirectionProperty =
                        DependencyProperty.Register("LinearGradientDirection", typeof(Direction),
                        typeof(ScrollThumbOptions), new PropertyMetadata(Direction.Down, new PropertyChangedCallback(OnLinearGradientDirectionChanged)));

        /// <summary>
        /// Dependency property.
        /// </summary>
        public static readonly DependencyProperty BorderWidthProperty = ChartNode.RegisterProperty<double, ScrollThumbOptions>("BorderWidth", 0d, new PropertyChangedCallback(OnBorderWidthChanged), new ChartNode.CoerceCallback(CoerceBorderWidth), null);


        /// <summary>
        /// Dependency property.
        /// </summary>
        public static readonly DependencyProperty BorderColorProperty =
                        DependencyProperty.Register("BorderColor", typeof(Color),
                        typeof(ScrollThumbOptions), new PropertyMetadata(Colors.Red, new PropertyChangedCallback(OnBorderColorChanged)));

        /// <summary>
        /// Dependency property.
        /// </summary>
        public static readonly DependencyProperty StyleProperty =
                        DependencyProperty.Register("Style", typeof(ScrollButtonStyle),
                        typeof(ScrollThumbOptions), new PropertyMetadata(ScrollButtonStyle.Rectangle, new PropertyChangedCallback(OnStyleChanged)));

        /// <summary>
        /// ScrollThumbOptions constructor.
        /// </summary>
        public ScrollThumbOptions()
        {
            // Both constructors share InitThumb. ScrollButtonOptions adds its own setup after it.
            InitThumb();
        }

        /// <summary>
        /// ScrollThumbOptions constructor.
        /// </summary>
        /// <param name="owner">owner of this object</param>
        public ScrollThumbOptions(ScrollBarBase owner)
            : base(owner)
        {
            InitThumb();
        }
        private void InitThumb()
        {
            // Fields are set before CreateButtonShape runs, so its SetCurrentValue calls reach
            // callbacks that compare against known values.
            m_bAutoSize = true;
            m_buttonShape = null;
            // m_dHeight starts at 20, matching the Height default, and CreateButtonShape then
            // pushes 10. OnHeightChanged sees 20 != 10, stores 10, and with auto size on and no
            // owner yet, leaves the shape height at 10.
            m_dHeight = 20;
            // m_owner stays null until UpdatePrivates runs. The height and auto size paths check
            // for this before reading the bar size.
            m_owner = null;
            CreateButtonShape();
        }
        private void CreateButtonShape()
        {
            // Defaults are a downward linear gradient from light grey to dark grey, a rectangle
            // shape, a size of 10 by 10, and a border width of 1.
            m_buttonShape = new PointShapeStyle(this);
            ChartTools.SetColorRD(ref m_buttonShape.m_color1RD, ColorRD.FromArgb(240, 240, 240), ref m_buttonShape.m_color1UI);
            ChartTools.SetColorRD(ref m_buttonShape.m_color2RD, ColorRD.FromArgb(100, 100, 100), ref m_buttonShape.m_color2UI);
            // Color3 has no dependency property on this class. It is still carried across by
            // OnDeserialized and ClonePrivates.
            ChartTools.SetColorRD(ref m_buttonShape.m_color3RD, ColorRD.White, ref m_buttonShape.m_color3UI);
            m_buttonShape.m_enumLinearGradientDirection = Direction.Down;
            m_buttonShape.m_enumGradientFill = GradientFillPoint.Linear;
            m_buttonShape.m_enumShape = Shape.Rectangle;
            m_buttonShape.m_dHeight = 10;
            m_buttonShape.m_dWidth = 10;
            m_buttonShape.m_dBorderWidth = 1;
            // Each push goes through its callback, which compares the value with the shape field
            // already set above. Only fields that differ are written and announced.
            SetCurrentValue(Color1Property, ExtensionsClass.ToWPF(m_buttonShape.m_color1RD));
            SetCurrentValue(Color2Property, ExtensionsClass.ToWPF(m_buttonShape.m_color2RD));
            SetCurrentValue(LinearGradientDirectionProperty, m_buttonShape.m_enumLinearGradientDirection);
            SetCurrentValue(GradientFillProperty, m_buttonShape.m_enumGradientFill);
            // Style is pushed from m_style, so the property reports whatever that field holds at
            // this point.
            SetCurrentValue(StyleProperty, m_style);
            // A border width of 1 passes CoerceBorderWidth unchanged.
            SetCurrentValue(BorderWidthProperty, m_buttonShape.m_dBorderWidth);
            SetCurrentValue(HeightProperty, m_buttonShape.m_dHeight);
        }

        /// <summary>
        /// After deserialization, rebuilds the shape's render colours from its UI colours.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            {
                m_buttonShape.m_color1RD = ExtensionsClass.ToRD(m_buttonShape.m_color1UI);
                m_buttonShape.m_color2RD = ExtensionsClass.ToRD(m_buttonShape.m_color2UI);
                m_buttonShape.m_color3RD = ExtensionsClass.ToRD(m_buttonShape.m_color3UI);
            }
        }

        /// <summary>
        /// The shape is disposed only on explicit disposal, but both the shape and the owner
        /// reference are cleared in either case before the base runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_buttonShape != null)
                    m_buttonShape.Dispose();
            }
            m_buttonShape = null;

            //put owner nonserialized variables here
            m_owner = null;

            base.Dispose(disposing);
        }
        #region callbacks

        /// <summary>
        /// Only Rectangle maps to a rectangle shape. Every other ScrollButtonStyle value becomes a
        /// circle.
        /// </summary>
        private void SetStyle(ScrollButtonStyle value)
        {
            m_style = value;
            if (m_style == ScrollButtonStyle.Rectangle)
            {
                m_buttonShape.m_enumShape = Shape.Rectangle;
            }
            else
            {
                m_buttonShape.m_enumShape = Shape.Circle;
            }
        }

        /// <summary>
        /// Turning auto size on reads m_owner, which is null until the first UpdatePrivates;
        /// like OnHeightChanged, this path checks for this.
        /// </summary>
        private void SetAutoSize(bool value)
        {
            m_bAutoSize = value;
            if (m_bAutoSize)
            {
                // Until the owner is known, the shape keeps its current height. The next
                // UpdatePrivates then fits it to the bar.
                if (m_owner != null)
                    m_buttonShape.m_dHeight = m_owner.m_size.Height;
            }
            else
            {
                // Turning auto size off restores the user height kept in m_dHeight.
                m_buttonShape.m_dHeight = m_dHeight;
            }
        }

        #endregion

        /// <summary>
        /// The base update runs first, and then the owner is taken from m_parent. A parent that is
        /// not a ScrollBarBase leaves m_owner null.
        /// </summary>
        internal override bool UpdatePrivates(IChartNodeInt callerID)
        {
            bool bDirty = base.UpdatePrivates(callerID);
            m_owner = m_parent as ScrollBarBase;
            // Orientation decides which side auto size fits. A vertical bar sets the shape width
            // to the bar width; any other bar sets the shape height to the bar height. Example: a
            // horizontal bar 18 high gives a shape height of 18 and leaves the width untouched.
            bool bVertical = m_parent is VerticalScrollBar;
            // The shape's own update runs before its size is adjusted below, and its dirty flag is
            // merged into the result.
            bDirty |= m_buttonShape.UpdatePrivates(this);
            // Auto size reads m_owner.m_size, so at this point the parent is expected to be a
            // ScrollBarBase.
            if (m_bAutoSize)
            {
                if (bVertical)
                {
                    m_buttonShape.m_dWidth = m_owner.m_size.Width;
                }
                else
                {
                    m_buttonShape.m_dHeight = m_owner.m_size.Height;
                }
            }
            else
            {
                // Without auto size, only the height is forced to the stored value. The width
                // keeps whatever was set before.
                m_buttonShape.m_dHeight = m_dHeight;
            }
            return bDirty;
        }

        //Dependency properties
        internal static void OnAutoSizeChanged(DependencyObject DependencyPropertyObject,
                                     DependencyPropertyChangedEventArgs DependencyPropertyArgs)
        {
            ScrollThumbOptions oSymbol = (ScrollThumbOptions)DependencyPropertyObject;
            bool bValue = (bool)DependencyPropertyArgs.NewValue;
            if (oSymbol.m_bAutoSize == bValue)
                return;
            // SetAutoSize stores the flag, so the equality check above stops a repeat of the same
            // value.
            oSymbol.SetAutoSize(bValue);
            oSymbol.RaisePropertyChanged(0, null);
        }

       

        internal static void OnHeightChanged(DependencyObject DependencyPropertyObject,
                                        DependencyPropertyChangedEventArgs DependencyPropertyArgs)
        {
            ScrollThumbOptions oSymbol = (ScrollThumbOptions)DependencyPropertyObject;
            double dValue = (double)DependencyPropertyArgs.NewValue;
            // The value arrives already coerced by CoerceHeight, so it is at least 1.
            if (oSymbol.m_dHeight == dValue)
                return;
            oSymbol.m_dHeight = dValue;
            // With auto size on, the new height is only stored and the shape keeps following the
            // bar. Example: with a bar 16 high, setting Height to 30 leaves the shape at 16 until
            // AutoSize is turned off, and then it becomes 30.
            if (oSymbol.m_bAutoSize)
            {
                if (oSymbol.m_owner != null)
                {
                    oSymbol.m_buttonShape.m_dHeight = oSymbol.m_owner.m_size.Height;
                }
            }
            else
            {
                oSymbol.m_buttonShape.m_dHeight = oSymbol.m_dHeight;
            }
            oSymbol.RaisePropertyChanged(0, null);
        }

        internal static void OnColor1Changed(DependencyObject DependencyPropertyObject,
                                         DependencyPropertyChangedEventArgs DependencyPropertyArgs)
        {
            ScrollThumbOptions oSymbol = (ScrollThumbOptions)DependencyPropertyObject;
            // The comparison is done in render form, so a WPF colour that converts to the already
            // stored render colour raises nothing.
            ColorRD oValue = ExtensionsClass.ToRD((Color)DependencyPropertyArgs.NewValue);
            if (oSymbol.m_buttonShape.m_color1RD == oValue)
                return;
            oSymbol.m_buttonShape.m_color1RD = oValue;
            oSymbol.RaisePropertyChanged(0, null);
        }

        internal static void OnColor2Changed(DependencyObject DependencyPropertyObject,
                                     DependencyPropertyChangedEventArgs DependencyPropertyArgs)
        {
            ScrollThumbOptions oSymbol = (ScrollThumbOptions)DependencyPropertyObject;
            // Same pattern as Color1, applied to the second gradient colour.
            ColorRD oValue = ExtensionsClass.ToRD((Color)DependencyPropertyArgs.NewValue);
            if (oSymbol.m_buttonShape.m_color2RD == oValue)
                return;
            oSymbol.m_buttonShape.m_color2RD = oValue;
            oSymbol.RaisePropertyChanged(0, null);
        }

        internal static void OnGradientFillChanged(DependencyObject DependencyPropertyObject,
            DependencyPropertyChangedEventArgs DependencyPropertyArgs)
        {
            ScrollThumbOptions oSymbol = (ScrollThumbOptions)DependencyPropertyObject;
            GradientFillPoint oValue = (GradientFillPoint)DependencyPropertyArgs.NewValue;
            if (oSymbol.m_buttonShape.m_enumGradientFill == oValue)
                return;
            // Gradient fill and direction are copied to the shape as they are. No other field
            // depends on them.
            oSymbol.m_buttonShape.m_enumGradientFill = oValue;
            oSymbol.RaisePropertyChanged(0, null);
        }

        internal static void OnLinearGradientDirectionChanged(DependencyObject DependencyPropertyObject,
            DependencyPropertyChangedEventArgs DependencyPropertyArgs)
        {
            ScrollThumbOptions oSymbol = (ScrollThumbOptions)DependencyPropertyObject;
            Direction oValue = (Direction)DependencyPropertyArgs.NewValue;
            if (oSymbol.m_buttonShape.m_enumLinearGradientDirection == oValue)
                return;
            oSymbol.m_buttonShape.m_enumLinearGradientDirection = oValue;
            oSymbol.RaisePropertyChanged(0, null);
        }

        internal static void OnBorderWidthChanged(DependencyObject DependencyPropertyObject,
            DependencyPropertyChangedEventArgs DependencyPropertyArgs)
        {
            ScrollThumbOptions oSymbol = (ScrollThumbOptions)DependencyPropertyObject;
            // The value arrives coerced to at least 0.
            double dValue = (double)DependencyPropertyArgs.NewValue;
            if (oSymbol.m_buttonShape.m_dBorderWidth == dValue)
                return;
            oSymbol.m_buttonShape.m_dBorderWidth = dValue;
            oSymbol.RaisePropertyChanged(0, null);
        }

        internal static void OnBorderColorChanged(DependencyObject DependencyPropertyObject,
            DependencyPropertyChangedEventArgs DependencyPropertyArgs)
        {
            ScrollThumbOptions oSymbol = (ScrollThumbOptions)DependencyPropertyObject;
            // Only m_borderColorRD is written. BorderColor has no UI copy kept on this class.
            ColorRD oValue = ExtensionsClass.ToRD((Color)DependencyPropertyArgs.NewValue);
            if (oSymbol.m_buttonShape.m_borderColorRD == oValue)
                return;
            oSymbol.m_buttonShape.m_borderColorRD = oValue;
            oSymbol.RaisePropertyChanged(0, null);
        }

        internal static void OnStyleChanged(DependencyObject DependencyPropertyObject,
                                         DependencyPropertyChangedEventArgs DependencyPropertyArgs)
        {
            ScrollThumbOptions oSymbol = (ScrollThumbOptions)DependencyPropertyObject;
            ScrollButtonStyle oStyle = (ScrollButtonStyle)DependencyPropertyArgs.NewValue;
            // The comparison uses m_style, and SetStyle then updates both that field and the
            // shape.
            if (oSymbol.m_style == oStyle)
                return;
            oSymbol.SetStyle(oStyle);
            oSymbol.RaisePropertyChanged(0, null);
        }

        internal static object CoerceHeight(DependencyObject DependencyPropertyObject,
            object pHeight)
        {
            // Clamps heights below 1 up to 1. For example, 0.5 becomes 1, and Height then reads 1.
            double dNew = (double)pHeight;
            if (dNew < 1)
                dNew = 1;
            return dNew;
        }

        internal static object CoerceBorderWidth(DependencyObject DependencyPropertyObject,
            object pBorderWidth)
        {
            double dNew = (double)pBorderWidth;
            // Negative border widths become 0, while 0 itself is kept. For example, -2 gives 0.
            if (dNew < 0)
                dNew = 0;
            return dNew;
        }
        /// <summary>
        /// Gets or sets if automatically size the scroll buttons. Height is set to match bar height.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if automatically size the scroll buttons. Height is set to match bar height. This is a dependency property.")]
        [DefaultValue(true)]
        public bool AutoSize
        {
            get
            {
                return (bool)GetValue(ScrollThumbOptions.AutoSizeProperty);
            }
            set
            {
                SetValue(ScrollThumbOptions.AutoSizeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets height.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets height. This is a dependency property.")]
        [DefaultValue(20)]
        public int Height
        {
            get
            {
                // The stored double is truncated, so a value of 20.7 reads back as 20.
                return (int)(double)GetValue(ScrollThumbOptions.HeightProperty);
            }
            set
            {
                // Widened to double before CoerceHeight and OnHeightChanged run.
                SetValue(ScrollThumbOptions.HeightProperty, (double)value);
            }
        }

        /// <summary>
        /// Gets or sets color 1.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets color 1. This is a dependency property.")]
        public Color Color1
        {
            get
            {
                return (Color)GetValue(ScrollThumbOptions.Color1Property);
            }
            set
            {
                SetValue(ScrollThumbOptions.Color1Property, value);
            }
        }

        /// <summary>
        /// Gets or sets color 2.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets color 2. This is a dependency property.")]
        public Color Color2
        {
            get
            {
                return (Color)GetValue(ScrollThumbOptions.Color2Property);
            }
            set
            {
                SetValue(ScrollThumbOptions.Color2Property, value);
            }
        }

        /// <summary>
        /// Gets or sets gradient fill.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets gradient fill. This is a dependency property.")]
        public GradientFillPoint GradientFill
        {
            get
            {
                return (GradientFillPoint)GetValue(ScrollThumbOptions.GradientFillProperty);
            }
            set
            {
                SetValue(ScrollThumbOptions.GradientFillProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets gradient direction.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets gradient direction. This is a dependency property.")]
        [DefaultValue(Direction.Down)]
        public Direction LinearGradientDirection
        {
            get
            {
                return (Direction)GetValue(ScrollThumbOptions.LinearGradientDirectionProperty);
            }
            set
            {
                SetValue(ScrollThumbOptions.LinearGradientDirectionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets border width.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets border width. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double BorderWidth
        {
            get
            {
                return (double)GetValue(ScrollThumbOptions.BorderWidthProperty);
            }
            set
            {
                SetValue(ScrollThumbOptions.BorderWidthProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets border color.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets border color. This is a dependency property.")]
        public Color BorderColor
        {
            get
            {
                return (Color)GetValue(ScrollThumbOptions.BorderColorProperty);
            }
            set
            {
                SetValue(ScrollThumbOptions.BorderColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets button style.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets button style. This is a dependency property.")]
        [DefaultValue(ScrollButtonStyle.Rectangle)]
        public ScrollButtonStyle Style
        {
            get
            {
                return (ScrollButtonStyle)GetValue(ScrollThumbOptions.StyleProperty);
            }
            set
            {
                SetValue(ScrollThumbOptions.StyleProperty, value);
            }
        }

        #region Clone

        protected override Freezable CreateInstanceCore()
        {
            // The new instance comes from the parameterless constructor. ClonePrivates then fills
            // that instance's own shape.
            return new ScrollThumbOptions();
        }
        /// <summary>
        /// The clone copies the source's shape settings into its own shape and shares the owner.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            // Base private state is copied first.
            base.ClonePrivates(sourceFreezable);

            // The source is expected to be a ScrollThumbOptions. Its shape values are copied field
            // by field into this object's own shape, so the two objects never share a
            // PointShapeStyle instance.
            ScrollThumbOptions source = sourceFreezable as ScrollThumbOptions;

            PointShapeStyle shape = source.m_buttonShape;
            m_buttonShape.m_color1RD = shape.m_color1RD;
            m_buttonShape.m_color1UI = shape.m_color1UI;
            m_buttonShape.m_color2RD = shape.m_color2RD;
            m_buttonShape.m_color2UI = shape.m_color2UI;
            m_buttonShape.m_color3RD = shape.m_color3RD;
            m_buttonShape.m_color3UI = shape.m_color3UI;
            m_buttonShape.m_borderColorRD = shape.m_borderColorRD;
            m_buttonShape.m_enumLinearGradientDirection = shape.m_enumLinearGradientDirection;
            m_buttonShape.m_enumGradientFill = shape.m_enumGradientFill;
            m_buttonShape.m_enumShape = shape.m_enumShape;
            // Sizes are copied as they are, including sizes that auto size derived from the
            // source's bar.
            m_buttonShape.m_dHeight = shape.m_dHeight;
            m_buttonShape.m_dWidth = shape.m_dWidth;
            m_buttonShape.m_dBorderWidth = shape.m_dBorderWidth;
            m_owner = source.m_owner;
        }

        #endregion

       
        /// <summary>
        /// The bar found by UpdatePrivates. It is not serialized, and it is null on a new object,
        /// before the first update, and after Dispose.
        /// </summary>
        [NonSerialized]
        internal ScrollBarBase m_owner;
        /// <summary>
        /// Mirror of Style. SetStyle maps it to the shape.
        /// </summary>
        internal ScrollButtonStyle m_style;

        /// <summary>
        /// Mirror of AutoSize, checked by the height and size paths to decide whether the stored
        /// size or the bar size applies.
        /// </summary>
        internal bool m_bAutoSize;
        /// <summary>
        /// Holds every visual setting that these properties write to. It is created by
        /// CreateButtonShape and disposed in Dispose.
        /// </summary>
        internal PointShapeStyle m_buttonShape;
        /// <summary>
        /// The user height. It reaches the shape only while auto size is off.
        /// </summary>
        internal double m_dHeight;

    }
}
