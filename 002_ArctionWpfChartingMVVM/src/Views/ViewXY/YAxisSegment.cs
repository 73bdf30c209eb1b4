using System;
using System.ComponentModel;
using System.Windows;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Y-axis segment.
    /// </summary>
    /// 
    [Serializable]
    [TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
    [Description("Y-axis segment.")]
    public class YAxisSegment : ChartNode
    { // YAxisSegment
        [NonSerialized]
        internal int xmicu;
        [NonSerialized]
        internal int xmihh;
        /// <summary>
        /// Gets or sets segment relative space. This is a dependency property.
        /// </summary>
        /// 
        [DefaultValue(typeof(double), "1")]
        [Description("Gets or sets segment relative space. This is a dependency property.")]
        public double Height
        {
            // Returns the dependency property value, which can come from a binding, style or
            // animation rather than from m_dHeight.
            get { return (double)GetValue(HeightProperty); }
            set{ SetValue(HeightProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Height.  This enables animation, styling, binding, etc...
        /// <summary>
        /// Identifies the Height dependency property.
        /// </summary>
        /// <remarks>
        /// Property <see cref="Height"/> gets or sets the value of this dependency property.
        /// </remarks>
        /// 
        public static readonly DependencyProperty HeightProperty =
             DependencyProperty.Register(ryehn.relyo(11738), typeof(double), typeof(YAxisSegment), new PropertyMetadata(1d, OnHeightChanged));


        /// <summary>
        /// Mirrors the dependency property so code can read the height without a GetValue call; it
        /// is kept in step by OnHeightChanged.
        /// </summary>
        internal double m_dHeight = 1d;


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the YAxisSegment class.
        /// </summary>
        /// 
        public YAxisSegment()
        { // YAxisSegment
            // Pushes the field default into the property without replacing any binding or style
            // that targets it.
            InitializeValues();
        }



        /// <summary>
        /// Initializes a new instance of the YAxisSegment class.
        /// </summary>
        ///
        /// <param name="owner">
        /// Owner object
        /// </param>
        /// 
        public YAxisSegment(IChartNode owner)
            : base(owner)
        { // YAxisSegment
            InitializeValues();
        }

        private void InitializeValues()
        {
            // SetCurrentValue is used instead of SetValue so that a binding set on Height later,
            // or already set, is kept.
            SetCurrentValue(HeightProperty, m_dHeight);
        }

        #endregion Constructors

        #region Methods

        internal static void OnHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        { // OnHeightChanged
            YAxisSegment ys = (YAxisSegment)d;
            double dNewValue = (double)e.NewValue;
            // An unchanged value returns early so the owner is not invalidated for nothing.
            if (ys.m_dHeight == dNewValue)
            {
                return;
            }

            ys.m_dHeight = dNewValue;
            // Height is relative space, so a change forces the layout to be recalculated instead
            // of only redrawn.
            ys.ckvgs(Enums.ZInvalidationTypes.KnownButUncalculated, null);
        } // OnHeightChanged


        /// <summary>
        /// Creates a new instance of the YAxisSegment
        /// </summary>
        ///
        /// <returns>
        /// New instance of the YAxisSegment
        /// </returns>
        /// 
        protected override System.Windows.Freezable CreateInstanceCore()
        { // CreateInstanceCore
            // Required by Freezable so that clones and frozen copies are created as YAxisSegment.
            return new YAxisSegment();
        } // CreateInstanceCore

        #endregion Methods 

    } // YAxisSegment



    /// <summary>
    /// Collection for YAxisSegment
    /// </summary>
    /// 
    public class SegmentCollection : ChildObjectCollection<YAxisSegment>
    { // SegmentCollection
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SegmentCollection class.
        /// </summary>
        /// 
        public SegmentCollection()
        {
        }

        #endregion Constructors

    } // SegmentCollection

} // Arction.Wpf.ChartingMVVM.Views.ViewXY
