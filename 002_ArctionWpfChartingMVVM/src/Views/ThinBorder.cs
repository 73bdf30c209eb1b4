using System;
using System.Windows;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO.Compression;
using ryehn = Arction.RenderingDefinitions.sgaan;
using System.Text; //StringBuilder
using System.Linq; //Enumerable<>
using Microsoft.Win32.SafeHandles;
using System.Xml.Serialization;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using System.Windows.Media;
using System.Windows.Controls;
using ReadOnlyAttribute = System.ComponentModel.ReadOnlyAttribute;
using Mouse = System.Windows.Input.Mouse;
namespace Arction.Wpf.ChartingMVVM.Views
{
    /// <summary>
    /// Border rendered around graph area.
    /// </summary>
    [Serializable, TypeConverter(typeof(GeneralTypeConverter)), Description("Border rendered around graph area.")]
    public class ThinBorder : ChartNode
    {
        /// <summary>
        /// Color is mirrored by its change callback into m_ColorUI and xmidl, so code that reads
        /// those fields sees the value set through this property.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register(ryehn.relyo(10219), typeof(System.Windows.Media.Color), typeof(ThinBorder),
                new PropertyMetadata(DefaultColors.srgjn,
                    ThinBorder.ColorPropertyChangedCallback));

        /// <summary>
        /// Mirror of Color that the change callback compares against, so setting an equal color
        /// does no conversion and does not call ckvgs.
        /// </summary>
        internal System.Windows.Media.Color m_ColorUI;
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register(ryehn.relyo(10229), typeof(bool), typeof(ThinBorder),
                new PropertyMetadata(true, ThinBorder.VisiblePropertyChangedCallback));

        /// <summary>
        /// Starts true to match the default in the VisibleProperty metadata.
        /// </summary>
        internal bool m_Visible = true;

        internal virtual bool shesk() { return false; }
        internal virtual bool shesl() { return m_Visible; }

        /// <summary>
        /// Create an instance of ThinBorder class.
        /// </summary>
        public ThinBorder()
            : this(null, true)
        { }

        /// <summary>
        /// Not serialized, so RestoreColorAfterDeserialization rebuilds it from m_ColorUI after the
        /// object is read back.
        /// </summary>
        [NonSerialized()]
        internal Arction.RenderingDefinitions.ColorRD xmidl = ExtensionsClass.jdoza(DefaultColors.srgjn);
        /// <summary>
        /// Create an instance of ThinBorder class.
        /// </summary>
        /// <param name="Owner">Owner.</param>
        /// <param name="Visible">Visible.</param>
        public ThinBorder(IChartNode Owner, bool Visible = true)
            : base(Owner)
        {
            // The field is set first so the change callback sees no difference and does not call
            // ckvgs. The Visible dependency property is set too when it differs from its default.
            m_Visible = Visible;
            if (!Visible)
            {
                SetValue(VisibleProperty, Visible);
            }
            ChartTools.xjast(ref m_ColorUI, DefaultColors.srgjn, ref xmidl);
        }

        /// <summary>
        /// Runs after deserialization because xmidl is NonSerialized and has to be derived again
        /// from the stored m_ColorUI.
        /// </summary>
        [OnDeserialized()]
        void RestoreColorAfterDeserialization(StreamingContext context)
        {
            xmidl = ExtensionsClass.jdoza(m_ColorUI);
        }
        /// <summary>
        /// Returns string representation of this object.
        /// </summary>
        /// <returns>String representation of this object.</returns>
        public override string ToString()
        {
            return ryehn.relyo(10210);
        }

        #region ====== Public Properties ======
        /// <summary>
        /// Gets or sets Color Values View. This is a dependency property.
        /// </summary>
        [Category("Chart"),
        Description("Gets or sets Color Values View. This is a dependency property.")]
        public System.Windows.Media.Color Color
        {
            get { return (System.Windows.Media.Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        static internal void ColorPropertyChangedCallback(
        DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            System.Windows.Media.Color value = (System.Windows.Media.Color)e.NewValue;
            ThinBorder obj = (ThinBorder)d;

            // An equal color returns early, so neither xmidl nor ckvgs is touched.
            if (obj.m_ColorUI == value)
            {
                return;
            }
            ChartTools.xjast(ref obj.m_ColorUI, value, ref obj.xmidl);
            obj.ckvgs(0);
        }

        /// <summary>
        /// Gets or sets Visible Values View. This is a dependency property.
        /// </summary>
        [Category("Chart"),
        Description("Gets or sets Visible Values View. This is a dependency property.")]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }
        static internal void VisiblePropertyChangedCallback(
        DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool value = (bool)e.NewValue;
            ThinBorder obj = (ThinBorder)d;

            // An unchanged value returns early without calling ckvgs.
            if (obj.m_Visible == value)
            {
                return;
            }
            obj.m_Visible = value;
            obj.ckvgs(0);


        }
        #endregion ====== Public Properties ======
    }
}
