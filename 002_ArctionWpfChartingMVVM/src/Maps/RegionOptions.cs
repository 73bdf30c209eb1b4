/*
 * Stores the drawing options for map regions (line style, line visibility, fill, label style, fill
 * visibility and fill antialiasing) as WPF dependency properties, each mirrored by an internal
 * field. Every changed callback compares the new value with its field and returns if they match;
 * otherwise it updates the field and fires PropertyFlagFill. Child-object properties go through
 * Set helpers that attach the new child with usqex_Construct, and the fill and label helpers
 * dispose the outgoing child first. Construction creates default children and pushes them into the
 * dependency properties. Change reports from the fill child have PropertyFlagFill added before
 * they are forwarded to the base class.
 */
using System;
using System.Windows;
using System.ComponentModel;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Maps;
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Region Options.")]
    public class RegionOptions : ChartNode, IDDContainer
    {
        /// <summary>
        /// Line style
        /// </summary>
        public static readonly DependencyProperty LineStyleProperty =
                DependencyProperty.Register("LineStyle",
                typeof(LineStyle), typeof(RegionOptions),
                new PropertyMetadata(null, LineStyleProperty_Changed));

        /// <summary>
        /// Gets or sets if line is visible. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty LineVisibleProperty =
                DependencyProperty.Register("LineVisible",
                typeof(bool), typeof(RegionOptions),
                new PropertyMetadata(true, LineVisibleProperty_Changed));

        /// <summary>
        /// Gets or sets fill. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
                DependencyProperty.Register("Fill",
                typeof(Fill), typeof(RegionOptions),
                new PropertyMetadata(null, FillProperty_Changed));

        /// <summary>
        /// Gets or sets label style. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelStyleProperty =
                DependencyProperty.Register("LabelStyle",
                typeof(MapItemTitle), typeof(RegionOptions),
                new PropertyMetadata(null, LabelStyleProperty_Changed));

        /// <summary>
        /// Gets or sets if fill is visible. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty FillVisibleProperty =
                DependencyProperty.Register("FillVisible",
                typeof(bool), typeof(RegionOptions),
                new PropertyMetadata(true, FillVisibleProperty_Changed));

        /// <summary>
        /// Whether to control fill style with antialiasing or not (default value=false). This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty AntialiasFillProperty =
                DependencyProperty.Register("AntialiasFill",
                typeof(bool), typeof(RegionOptions),
                new PropertyMetadata(false, AntialiasFillProperty_Changed));

        /// <summary>
        /// Equals 0x4000, bit 14. Every changed callback below passes it, and
        /// usqex_FreezableChanged ORs it into reports that come from the fill.
        /// </summary>
        internal const uint PropertyFlagFill = 16384u;

        /// <summary>
        /// These fields mirror the dependency property values and are kept in step by the changed
        /// callbacks; the three bools start at the same values as the registered defaults.
        /// </summary>
        internal LineStyle m_lineStyle = null;
        internal Fill m_fill = null;
        internal MapItemTitle m_itemNameTextStyle = null;

        internal bool m_bShowLine = true;
        internal bool m_bFillVisible = true;

        internal bool m_bAntialiasFill = false;

        #region construction

        /// <summary>
        /// Constructor
        /// </summary>
        public RegionOptions()
        {
            Construct();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public RegionOptions(Map owner) : base(owner)
        {
            Construct();
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Children are disposed only on explicit disposal, but the references are cleared on
            // both paths before the base cleanup runs.
            if (disposing)
            {
                if (m_fill != null)
                {
                    m_fill.Dispose();
                }
                if (m_lineStyle != null)
                {
                    m_lineStyle.Dispose();
                }
                if (m_itemNameTextStyle != null)
                {
                    m_itemNameTextStyle.Dispose();
                }
            }

            m_fill = null;
            m_lineStyle = null;
            m_itemNameTextStyle = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the line style, label style and fill in that order. Each initializer assigns its
        /// field before calling SetCurrentValue, so the resulting changed callback finds the field
        /// already equal and returns without firing.
        /// </summary>
        protected virtual void Construct()
        {
            InitializeLineStyle();
            InitializeItemNameTextStyle();
            InitializeFill();
        }

        #endregion

        #region tools

        void IDDContainer.FreeDrawData()
        {
            // The interface is implemented explicitly, so callers reach it only through an
            // IDDContainer reference; the call is forwarded to the internal method.
            usqex_FreeDrawData();
        }

        internal void usqex_FreeDrawData()
        {
            // Only the fill's draw data is released; the line style and label style are left as
            // they are. A null fill is skipped.
            if (m_fill != null)
            {
                m_fill.usqex_FreeDrawData();
            }
        }

        /// <summary>
        /// Unlike SetFill and SetLabelStyle, this does not dispose the outgoing line style. A null
        /// value is replaced with a fresh default by InitializeLineStyle, so the line style field
        /// is not left null after this method.
        /// </summary>
        void SetLineStyle(LineStyle lineStyle)
        {
            m_lineStyle = lineStyle;
            if (m_lineStyle != null)
            {
                m_lineStyle.usqex_Construct(this);
            }
            else
            {
                // This runs inside LineStyleProperty_Changed. The nested SetCurrentValue triggers
                // the callback again, which returns early because the field already matches, so
                // only the outer callback fires the flag.
                InitializeLineStyle();
            }
        }

        void SetFill(Fill fill)
        {
            // This repeats the callback's own check, so the method stays correct when it is called
            // directly.
            if (fill == m_fill)
            {
                return;
            }

            if (m_fill != null)
            {
                m_fill.Dispose();
            }

            // A null fill stays null here, and usqex_FreeDrawData and Dispose then skip it. Only
            // usqex_Construct creates a replacement.
            m_fill = fill;
            if (m_fill != null)
            {
                m_fill.usqex_Construct(this);
            }
        }
            
        void SetLabelStyle(MapItemTitle itemNameTextStyle1)
        {
            // The previous label style is disposed even when the new value is null, which leaves
            // the field null until usqex_Construct runs.
            if (m_itemNameTextStyle != null)
            {
                m_itemNameTextStyle.Dispose();
            }

            m_itemNameTextStyle = itemNameTextStyle1;
            if (m_itemNameTextStyle != null)
            {
                m_itemNameTextStyle.usqex_Construct(this);
            }
        }

        #endregion
      
        #region initialization
        void InitializeLineStyle()
        {
            m_lineStyle = new LineStyle(this);
            // SetCurrentValue changes the effective value without replacing a local value or
            // binding the caller may have set on the property.
            SetCurrentValue(LineStyleProperty, m_lineStyle);
        }


        void InitializeItemNameTextStyle()
        {
            m_itemNameTextStyle = new MapItemTitle(this, MapItemTitle.UsqexConstants.TextStyle);
            SetCurrentValue(LabelStyleProperty, m_itemNameTextStyle);
        }
            
        void InitializeFill()
        {
            // Construct is virtual, so this can run when a fill already exists; the old fill is
            // disposed before it is replaced.
            if (m_fill != null)
            {
                m_fill.Dispose();
            }

            m_fill = new Fill(this);
            SetCurrentValue(FillProperty, m_fill);
        }
    
        #endregion

        #region properties

        /// <summary>
        /// Line style.
        /// </summary>
        [Description("Line style.")]
        public LineStyle LineStyle
        {
            get
            {
                return (LineStyle)GetValue(LineStyleProperty); 
            }
            set
            {
                SetValue(LineStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if line is visible. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if line is visible. This is a dependency property.")]
        public bool LineVisible
        {
            get { return (bool)GetValue(LineVisibleProperty); }
            set { SetValue(LineVisibleProperty, value); }
        }

        /// <summary>
        /// Gets or sets fill. This is a dependency property.
        /// </summary>
        [Description("Gets or sets fill. This is a dependency property.")]
        public Fill Fill
        {
            get { return (Fill)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Gets or sets label style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets label style. This is a dependency property.")]
        public MapItemTitle LabelStyle
        {
            get { return (MapItemTitle)GetValue(LabelStyleProperty); }
            set { SetValue(LabelStyleProperty, value); }
        }

        /// <summary>
        /// Fill visible.
        /// </summary>
        [Description("Fill visible.")]
        [DefaultValue(true)]
        public bool FillVisible
        {
            get { return (bool)GetValue(FillVisibleProperty); }
            set { SetValue(FillVisibleProperty, value); }
        }

        /// <summary>
        /// Antialias fill.
        /// </summary>
        [Description("Antialias fill.")]
        [DefaultValue(false)]
        public bool AntialiasFill
        {
            get { return (bool)GetValue(AntialiasFillProperty); }
            set { SetValue(AntialiasFillProperty, value); }
        }

        #endregion

        public override string ToString() {
            // Returns an empty string whatever the current settings are.
            return "";
        }

        internal override void usqex_FreezableChanged(object sender, object dependencyFreezable, uint dependencyProperty, string className)
        {
            // Adding PropertyFlagFill lets the receiver tell fill changes apart from others. For
            // example, a flag of 0x1 from the fill is forwarded as 0x4001. The sender is replaced
            // with this instance before forwarding.
            if (sender == this.m_fill)
            {
                dependencyProperty |= PropertyFlagFill;
            }
            base.usqex_FreezableChanged(this, dependencyFreezable, dependencyProperty, className);
        }

        internal override bool usqex_Construct(IChartNodeInt ownerNode)
        {
            // Any missing child is recreated here. These fallbacks assign only the field and do
            // not update the dependency property.
            bool ret = base.usqex_Construct(ownerNode);
            if (m_lineStyle == null)
            {
                m_lineStyle = new LineStyle(this);
            }

            if (m_itemNameTextStyle == null)
            {
                m_itemNameTextStyle = new MapItemTitle(this, MapItemTitle.UsqexConstants.TextStyle);
            }

            if (m_fill == null)
            {
                m_fill = new Fill(this);
            }
            // The non-short-circuit | makes each child's usqex_Construct run even after an earlier
            // one returns true. The result is true if any call returned true.
            return ret | m_lineStyle.usqex_Construct(this) | m_itemNameTextStyle.usqex_Construct(this) | m_fill.usqex_Construct(this);
        }

        #region dependency property value changed callbacks

        internal static void LineStyleProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Every callback follows the same steps: cast, compare with the mirrored field, update
            // through a field or Set helper, then fire PropertyFlagFill.
            RegionOptions ch = (RegionOptions)d;
            
            LineStyle v = (LineStyle)e.NewValue;
            // Returning on a match also stops the re-entrant calls caused by the SetCurrentValue
            // calls in the initializers.
            if (ch.m_lineStyle == v)
            {
                return;
            }
            ch.SetLineStyle(v);
            ch.usqex_FirePropertyChanged(PropertyFlagFill);
        }

        internal static void LineVisibleProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RegionOptions ch = (RegionOptions)d;
 
            bool v = (bool)e.NewValue;
            // The DependencyProperty system raises this callback only when the effective value
            // changes. The field check also covers the field and the property getting out of step.
            if (ch.m_bShowLine == v)
            {
                return;
            }
            ch.m_bShowLine = v;
            ch.usqex_FirePropertyChanged(PropertyFlagFill);
        }

        internal static void FillProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RegionOptions ch = (RegionOptions)d;
 
            Fill v = (Fill)e.NewValue;
            // Comparison is by reference, so a different Fill instance with identical settings
            // still replaces and disposes the current one.
            if (ch.m_fill == v)
            {
                return;
            }
            ch.SetFill(v);
            ch.usqex_FirePropertyChanged(PropertyFlagFill);
        }
        
        internal static void LabelStyleProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RegionOptions ch = (RegionOptions)d;

            MapItemTitle v = (MapItemTitle)e.NewValue;
            // Passing null reaches SetLabelStyle, which disposes the current label style and
            // stores null.
            if (ch.m_itemNameTextStyle == v)
            {
                return;
            }
            ch.SetLabelStyle(v);
            ch.usqex_FirePropertyChanged(PropertyFlagFill);
        }

        internal static void FillVisibleProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RegionOptions ch = (RegionOptions)d;
 
            bool v = (bool)e.NewValue;
            if (ch.m_bFillVisible == v)
            {
                return;
            }
            ch.m_bFillVisible = v;
            ch.usqex_FirePropertyChanged(PropertyFlagFill);
        }

        internal static void AntialiasFillProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RegionOptions ch = (RegionOptions)d;

            bool v = (bool)e.NewValue;
            if (ch.m_bAntialiasFill == v)
            {
                return;
            }
            ch.m_bAntialiasFill = v;
            ch.usqex_FirePropertyChanged(PropertyFlagFill);
        }
        #endregion

        #region freezable methods

        protected override Freezable CreateInstanceCore()
        {
            // Freezable uses this to create the blank instance when cloning. The parameterless
            // constructor runs Construct, so that instance already has its own default children
            // before values are copied onto it.
            return new RegionOptions();
        }

        #endregion
    }
}
