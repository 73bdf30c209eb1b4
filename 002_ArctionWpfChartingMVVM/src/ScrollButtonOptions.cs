/*
 * Configures the arrow buttons at the ends of a chart scroll bar. On top of the inherited thumb
 * shape (the PointShapeStyle in m_buttonShape), it keeps a second PointShapeStyle, m_symbol, for
 * the arrow icon, plus a button width. Each dependency property callback compares the new value
 * with its mirrored field and returns early when they match. Otherwise it writes the field and the
 * shape and calls RaisePropertyChanged. Construction runs the base thumb setup first and then
 * CreateSymbol, whose SetCurrentValue calls bring this object's dependency properties in line with
 * the fields. UpdatePrivates lets the base fit the button to the owning bar and then updates the
 * symbol.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.Serialization;
using System.Windows;
using System.Xml.Serialization;
using System.Windows.Controls;

using Arction.Licensing;

using Arction.RenderingDefinitions;

using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using System.ComponentModel.Design.Serialization;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Scroll button options.
    /// </summary>
    /// <remarks>
    /// Scroll button element that is visible on one end of the scroll bar.
    /// </remarks>
    [Serializable()]
    [TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
    [Description("Scroll button options.")]
    public class ScrollButtonOptions : ScrollThumbOptions
    {
        /// <summary>
        /// Dependency property.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = ChartNode.RegisterProperty<double, ScrollButtonOptions>("Width", 0d, new PropertyChangedCallback(OnWidthChanged),
            new ChartNode.CoerceCallback(CoerceWidth), null);



        /// <summary>
        /// Dependency property.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
                        DependencyProperty.Register("Icon", typeof(PointShapeStyle),
                        typeof(ScrollButtonOptions), new PropertyMetadata(null, new PropertyChangedCallback(OnIconChanged)));

        static ScrollButtonOptions()
        {
            // The override keeps the default of true and adds OnButtonAutoSizeChanged for
            // ScrollButtonOptions instances. In that callback, auto size also drives the shape
            // width, not only the height.
            ScrollThumbOptions.AutoSizeProperty.OverrideMetadata(typeof(ScrollButtonOptions),
                new PropertyMetadata(true, new PropertyChangedCallback(OnButtonAutoSizeChanged)));
        }

        /// <summary>
        /// Stored user width. It is 10 on a new object, and CreateSymbol sizes the icon from it.
        /// While auto size is on, the button shape takes the bar's height instead, and this value
        /// waits until auto size is turned off.
        /// </summary>
        internal double m_dWidth = 10.0f;
        /// <summary>
        /// Arrow icon style mirrored by IconProperty. It is replaced only through SetSymbol or
        /// CreateSymbol and is disposed together with this object.
        /// </summary>
        internal PointShapeStyle m_symbol;

        /// <summary>
        /// ScrollButtonOptions constructor.
        /// </summary>
        public ScrollButtonOptions()
        {
            // Runs after the base constructor has already built the button shape, so the icon is
            // created last.
            InitButton();
        }

        /// <summary>
        /// ScrollButtonOptions constructor.
        /// </summary>
        /// <param name="owner">owner of this object</param>
        public ScrollButtonOptions(ScrollBarBase owner)
            : base(owner)
        {
            InitButton();
        }
        private void InitButton()
        {
            CreateSymbol();
        }
        private void CreateSymbol()
        {
            // A fresh symbol is made on each call. SetSymbol disposes the previous one before it
            // calls here, so this method does not dispose anything.
            m_symbol = new PointShapeStyle(this);
            // Both the render and UI fields of each colour are passed, so the icon starts as an
            // orange-to-black edge gradient with white as the third colour.
            ChartTools.SetColorRD(ref m_symbol.m_color1RD, ColorRD.Orange, ref m_symbol.m_color1UI);
            ChartTools.SetColorRD(ref m_symbol.m_color2RD, ColorRD.Black, ref m_symbol.m_color2UI);
            ChartTools.SetColorRD(ref m_symbol.m_color3RD, ColorRD.White, ref m_symbol.m_color3UI);
            m_symbol.m_enumLinearGradientDirection = Direction.Right;
            m_symbol.m_enumGradientFill = GradientFillPoint.Edge;
            m_symbol.m_enumShape = Shape.Triangle;
            m_symbol.m_dAngle = 30;
            // The icon is 10 high and as wide as the currently stored m_dWidth, which is 10 on a
            // new object.
            m_symbol.m_dHeight = 10;
            m_symbol.m_dWidth = m_dWidth;

            // Pushing each field into the symbol's own dependency properties makes its public
            // properties report these same values.
            m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color1Property, ExtensionsClass.ToWPF(m_symbol.m_color1RD));
            m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color2Property, ExtensionsClass.ToWPF(m_symbol.m_color2RD));
            m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.Color3Property, ExtensionsClass.ToWPF(m_symbol.m_color3RD));
            m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.LinearGradientDirectionProperty, m_symbol.m_enumLinearGradientDirection);
            m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.GradientFillProperty, m_symbol.m_enumGradientFill);
            m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.ShapeProperty, m_symbol.m_enumShape);
            m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.AngleProperty, m_symbol.m_dAngle);
            m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.HeightProperty, m_symbol.m_dHeight);
            m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.WidthProperty, m_dWidth);
            // On a new object these three calls change no field. OnWidthChanged sees m_dWidth
            // already equal to 10, Height is already 10 from the base, and OnIconChanged finds
            // m_symbol equal to the new value and returns, so no change notice is raised here.
            SetCurrentValue(WidthProperty, m_dWidth);
            SetCurrentValue(ScrollThumbOptions.HeightProperty, m_symbol.m_dHeight);
            SetCurrentValue(IconProperty, m_symbol);
        }

        /// <summary>
        /// After deserialization, rebuilds the symbol's render colours from its UI colours.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            {
                m_symbol.m_color1RD = ExtensionsClass.ToRD(m_symbol.m_color1UI);
                m_symbol.m_color2RD = ExtensionsClass.ToRD(m_symbol.m_color2UI);
                m_symbol.m_color3RD = ExtensionsClass.ToRD(m_symbol.m_color3UI);
            }
        }

        /// <summary>
        /// The base update runs first: it sets m_owner and fits the button shape to the bar. The
        /// symbol is then updated with this object as caller. The result is true if either step
        /// reported a change.
        /// </summary>
        internal override bool UpdatePrivates(IChartNodeInt callerID)
        {
            //Derived and base class overrides
            bool bDirty = base.UpdatePrivates(callerID);

            // m_symbol is null only after Dispose has cleared it, so the symbol update is skipped
            // then.
            if (m_symbol != null)
            {
                bDirty |= m_symbol.UpdatePrivates(this);
            }
            return bDirty;
        }
        /// <summary>
        /// Width.
        /// </summary>
        [Description("Width.")]
        [DefaultValue(20)]
        public int Width
        {
            get
            {
                // Stored as a double. The cast truncates, so a value of 12.9 set through the
                // dependency property reads back as 12.
                return (int)(double)GetValue(ScrollButtonOptions.WidthProperty);
            }
            set
            {
                // Widened to double. CoerceWidth then raises anything below 1 to 1 before
                // OnWidthChanged sees it.
                SetValue(ScrollButtonOptions.WidthProperty, (double)value);
            }
        }




        /// <summary>
        /// Arrow icons inside button.
        /// </summary>
        [Description("Arrow icons inside button.")]
        public PointShapeStyle Icon
        {
            get
            {
                return (PointShapeStyle)GetValue(ScrollButtonOptions.IconProperty);
            }
            set
            {
                SetValue(ScrollButtonOptions.IconProperty, value);
            }
        }

        #region callbacks



        //Dependency properties
        internal static void OnButtonAutoSizeChanged(DependencyObject DependencyPropertyObject,
                                                 DependencyPropertyChangedEventArgs DependencyPropertyArgs)
        {
            ScrollButtonOptions oSymbol = (ScrollButtonOptions)DependencyPropertyObject;
            bool bValue = (bool)DependencyPropertyArgs.NewValue;
            if (oSymbol.m_bAutoSize == bValue)
                return;
            oSymbol.m_bAutoSize = bValue;
            // Turning auto size on makes the button square. Width follows the bar's height once
            // the owner is known, and height copies that width. Example: a bar 16 high gives a 16
            // by 16 button.
            if (oSymbol.m_bAutoSize)
            {
                // m_owner is set only in UpdatePrivates, so before the first update the width is
                // left as it is for that update to set.
                if (oSymbol.m_owner != null)
                    oSymbol.m_buttonShape.m_dWidth = oSymbol.m_owner.m_size.Height;

                oSymbol.m_buttonShape.m_dHeight = oSymbol.m_buttonShape.m_dWidth;
            }
            else
            {
                // Turning auto size off restores the user width and height kept in m_dWidth and
                // m_dHeight.
                oSymbol.m_buttonShape.m_dWidth = oSymbol.m_dWidth;
                oSymbol.m_buttonShape.m_dHeight = oSymbol.m_dHeight;
            }
            // RaisePropertyChanged(0, null) is how each callback in this class reports a change to
            // the chart.
            oSymbol.RaisePropertyChanged(0, null);
        }



        internal static void OnWidthChanged(DependencyObject DependencyPropertyObject,
                                        DependencyPropertyChangedEventArgs DependencyPropertyArgs)
        {
            ScrollButtonOptions oSymbol = (ScrollButtonOptions)DependencyPropertyObject;
            // The value arrives already coerced by CoerceWidth, so it is at least 1.
            double dValue = (double)DependencyPropertyArgs.NewValue;

            if (oSymbol.m_dWidth == dValue)
                return;

            oSymbol.m_dWidth = dValue;
            if (oSymbol.m_bAutoSize)
            {
                // In auto size, a width change still takes the bar's height; the stored m_dWidth is
                // used only once auto size is turned off.
                if (oSymbol.m_owner != null)
                    oSymbol.m_buttonShape.m_dWidth = oSymbol.m_owner.m_size.Height;
            }
            else
            {
                // Without auto size, the button shape takes the stored width directly.
                oSymbol.m_buttonShape.m_dWidth = oSymbol.m_dWidth;
            }
            oSymbol.RaisePropertyChanged(0, null);
        }

        internal static void OnIconChanged(DependencyObject DependencyPropertyObject,
            DependencyPropertyChangedEventArgs DependencyPropertyArgs)
        {
            ScrollButtonOptions oSymbol = (ScrollButtonOptions)DependencyPropertyObject;
            PointShapeStyle oPointShapeStyle = (PointShapeStyle)DependencyPropertyArgs.NewValue;
            if (oSymbol.m_symbol == oPointShapeStyle)
                return;
            // Setting Icon to null does not leave the button without an icon, because SetSymbol
            // builds a fresh default symbol and writes it back to IconProperty.
            oSymbol.SetSymbol(oPointShapeStyle);
            oSymbol.RaisePropertyChanged(0, null);
        }

        internal static object CoerceWidth(DependencyObject DependencyPropertyObject,
                                                     object pWidth)
        {
            double dNew = (double)pWidth;

            // Clamps widths below 1 up to 1. For example, 0 or -5 become 1, while 1.5 stays 1.5.
            if (dNew < 1)
                dNew = 1;
            return dNew;
        }



        #endregion

        private void SetSymbol(PointShapeStyle value)
        {
            // The previous symbol is disposed even if a caller still holds a reference to it. From
            // here on, the new symbol is disposed by this object.
            if (m_symbol != null)
                m_symbol.Dispose();
            m_symbol = value;

            if (m_symbol != null)
            {
                // A supplied symbol is updated with this object as caller before the change is
                // raised.
                m_symbol.UpdatePrivates(this);
            }
            else
            {
                // Null input: CreateSymbol makes a default symbol and stores it in IconProperty.
                // The re-entrant OnIconChanged finds m_symbol equal to it and returns, so only the
                // outer callback raises the change.
                CreateSymbol();

            }
        }
        #region Clone

        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning starts from a new instance, so the copy gets its own default
            // symbol and button shape from the constructors.
            return new ScrollButtonOptions();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_symbol != null)
                    m_symbol.Dispose();
                if (m_buttonShape != null)
                    m_buttonShape.Dispose();
            }
            // m_buttonShape is disposed and cleared here, so the base Dispose finds it null and
            // does not dispose it a second time.
            m_buttonShape = null;


            //put owner nonserialized variables here
            m_owner = null;

            //put serialized variables here
            m_symbol = null;

            base.Dispose(disposing);
        }
    }
}
