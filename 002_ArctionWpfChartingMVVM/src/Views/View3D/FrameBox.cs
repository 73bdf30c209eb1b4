using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// Framebox that shows the 3D area we're focusing, as addition to walls. 
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Framebox that shows the 3D area we're focusing, as addition to walls. ")]
    public class FrameBox : UiSettings
    {

        #region Fields

        /// <summary>
        /// Packed ARGB line color used for drawing. The constructor seeds it with white so it
        /// matches the LineColor dependency property default before any callback runs.
        /// </summary>
        internal int m_iLineColorInt;
        /// <summary>
        /// Backing style. Its default value is Off, which matches the StyleProperty default and
        /// m_eStyleDefault.
        /// </summary>
        internal FrameBoxStyle m_eStyleInt;
        #endregion

        #region Defaults

        const FrameBoxStyle m_eStyleDefault = FrameBoxStyle.Off;

        #endregion

        #region Properties

        /// <summary>
        /// DependencyProperty LineColorProperty.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty =
            DependencyProperty.Register("cMe.cc", typeof(Color), typeof(FrameBox),
                new PropertyMetadata(Colors.White, new PropertyChangedCallback(OnLineColorPropertyChanged)));

        /// <summary>
        /// Get / Set the color of the FrameBox line color.
        /// </summary>
        [Description("Color of the FrameBox line color. ")]
        [DefaultValue(typeof(Color), "White")]
        public Color LineColor
        {
            get
            {
                // Rebuilds the Color from the packed integer rather than reading the dependency
                // property, so the getter returns what the renderer will draw.
                ColorRD ColorRD = new ColorRD(UCLineColor);
                return Color.FromArgb(ColorRD.A, ColorRD.R, ColorRD.G, ColorRD.B);
            }
            set
            {
                // The change reaches UCLineColor only through OnLineColorPropertyChanged. Setting
                // the same color raises no callback and no Update.
                this.SetValue(LineColorProperty, value);
            }
        }

        /// <summary>
        /// DependencyProperty StyleProperty.
        /// </summary>
        public static readonly DependencyProperty StyleProperty =
            DependencyProperty.Register("mMe.gGcc", typeof(FrameBoxStyle), typeof(FrameBox),
                new PropertyMetadata(FrameBoxStyle.Off, new PropertyChangedCallback(OnStylePropertyChanged)));

        /// <summary>
        /// Get / Set the style that defines how the FrameBox is presented. 
        /// </summary>
        [Description("Style that defines how the FrameBox is presented. ")]
        [DefaultValue(FrameBoxStyle.Off)]
        public FrameBoxStyle Style
        {
            // Reads the backing field, which the property callback keeps in step with
            // StyleProperty.
            get { return UCStyle; }
            set
            {
                this.SetValue(StyleProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public FrameBox()
        {
            ColorRD ColorRD = ColorRD.White;
            // Must agree with the Colors.White metadata default. Otherwise a FrameBox that has
            // never been set would draw a different color than LineColor reports.
            m_iLineColorInt = ColorRD.ToArgb();
            UFrameBox();
        }

        /// <summary>
        /// Members used by the constructor.
        /// </summary>
        void UFrameBox()
        {
        }

        #region Dispose

        /// <summary>
        /// Free resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        #region Updater methods

        /// <summary>
        /// Return string that describes this.
        /// </summary>
        public override string ToString()
        {
            return string.Empty;
        }

        #endregion

        #region Dependency property callbacks

        /// <summary>
        /// Occurs when LineColor is changed.
        /// </summary>
        static void OnLineColorPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            FrameBox FrameBox = o as FrameBox;
            int iLineColor = ((Color)args.NewValue).ToArgb();
            // Setting through UCLineColor skips Update when the packed value is unchanged.
            FrameBox.UCLineColor = iLineColor;
        }

        /// <summary>
        /// Occurs when Style is changed.
        /// </summary>
        static void OnStylePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            FrameBox FrameBox = o as FrameBox;
            FrameBoxStyle eStyle = (FrameBoxStyle)args.NewValue;
            FrameBox.UCStyle = eStyle;

        }
        #endregion

        #region Freezable

        /// <summary>
        /// Makes a new instance of the deriving class.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // A Freezable clone copies only the backing values. The dependency property values of
            // the clone stay at their defaults unless the caller copies them.
            return new FrameBox()
            {
                UCStyle = this.UCStyle,
                UCLineColor = this.UCLineColor
            };
        }

        #endregion
        public enum FrameBoxStyle
        {
            /// <summary>
            /// No FrameBox used. 
            /// </summary>
            Off,
            /// <summary>
            /// FrameBox drawn along all edges.
            /// </summary>
            AllEdges,
        }

        internal int UCLineColor
        {
            get
            {
                return m_iLineColorInt;
            }
            private set
            {
                // An equal value returns early, so a redundant set never triggers Update.
                if (UCLineColor == value)
                    return;
                m_iLineColorInt = value;
                Update();
            }
        }
        internal FrameBoxStyle UCStyle
        {
            get
            {
                return m_eStyleInt;
            }
            private set
            {
                // The same early return applies to Style, so Update runs only on a real change.
                if (m_eStyleInt == value)
                    return;
                m_eStyleInt = value;
                Update();
            }
        }
    }
}
