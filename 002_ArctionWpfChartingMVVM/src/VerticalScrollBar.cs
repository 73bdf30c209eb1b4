/*
 * Scroll bar subclass that turns the base scroll bar's visuals toward a vertical layout and adds
 * an Alignment setting. Initialize sets gradient and symbol angles of 180 and a Right gradient
 * direction, gives the bar a 20 by 100 size, and then pushes these values into the matching
 * dependency properties. Each constructor runs Initialize after the base constructor, so these
 * values override whatever the base set.
 */
using System;
using System.Windows;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.RenderingDefinitions;
using Arction.Common;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using System.ComponentModel;
using Arction.Interfaces;

namespace Arction.Wpf.ChartingMVVM
{   using ryehn=Arction.Wpf.ChartingMVVM.rlj2ryj;using EuropaIpsum.EuropaLorem;
    /// <summary>
    /// Represents a vertical scroll bar control. Values use unsigned 64-bit integer value range.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]    
    [Description("Represents a vertical scroll bar control. Values use unsigned 64-bit integer value range.")]
    [Serializable]
    public class VerticalScrollBar : ScrollBarBase
    {

        #region Update value of default initialized property
        /// <summary>
        /// Each internal field is written first and then copied into its dependency property with
        /// SetCurrentValue, so the field and the property hold the same value afterwards.
        /// </summary>
        void Initialize()
        {
            m_backgroundFill.m_dGradientDirection = 180; //Only local variable type change. No DependencyProperty involved.
            m_buttonOptions.m_buttonShape.m_enumLinearGradientDirection = Direction.Right;
            m_buttonOptions.m_symbol.m_dAngle = 180; //Only local variable type change. No DependencyProperty involved.
            m_scrollThumbOptions.m_buttonShape.m_enumLinearGradientDirection = Direction.Right;

            // The earlier size object is disposed before it is replaced, so only the new 20 by 100
            // instance stays alive.
            if (m_size != null) m_size.Dispose();
            m_size = new SizeDoubleXY(20, 100);

            m_backgroundFill.SetCurrentValue(Fill.GradientDirectionProperty, m_backgroundFill.m_dGradientDirection);
            m_buttonOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.LinearGradientDirectionProperty, m_buttonOptions.m_buttonShape.m_enumLinearGradientDirection);
            m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.AngleProperty, m_buttonOptions.m_symbol.m_dAngle);
            m_scrollThumbOptions.m_buttonShape.SetCurrentValue(PointShapeStyleBase<Shape>.LinearGradientDirectionProperty, m_scrollThumbOptions.m_buttonShape.m_enumLinearGradientDirection);
            // The size is pushed last, after the fill, button and thumb settings, so every
            // property matches its field.
            this.SetCurrentValue(SizeProperty, m_size);
        }

        #endregion


        #region Data
        /// <summary>
        /// Alignment property.
        /// </summary>
        public static readonly DependencyProperty AlignmentProperty = DependencyProperty.Register(ryehn.relyo(8759), typeof(VerticalScrollBarAlignment), typeof(VerticalScrollBar), new PropertyMetadata(VerticalScrollBarAlignment.RightToGraph, AlignmentChanged));
        /// <summary>
        /// Backing field that AlignmentChanged keeps equal to the Alignment property.
        /// </summary>
        internal VerticalScrollBarAlignment m_alignment = VerticalScrollBarAlignment.RightToGraph;

        /// <summary>
        /// Alignment.
        /// </summary>
        [Description("Alignment.")]
        [DefaultValue(VerticalScrollBarAlignment.RightToGraph)]
        public VerticalScrollBarAlignment Alignment
        {
            get
            {
                return (VerticalScrollBarAlignment)GetValue(AlignmentProperty);
            }
            set
            {
                SetValue(AlignmentProperty, value);
            }
        }
        #endregion

        #region Standard constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public VerticalScrollBar()
        {
            Initialize();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public VerticalScrollBar(LightningChart owner) : base(owner)
        {
            Initialize();
        }

        /// <summary>
        /// Internal overload that takes any chart node as the owner; it applies the same defaults.
        /// </summary>
        internal VerticalScrollBar(IChartNode ownerChart) : base(ownerChart)
        {
            Initialize();
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Only forwards to the base; this class holds no extra resources of its own.
            base.Dispose(disposing);
        }
        #endregion

        #region DependencyProperty callback methods

        /// <summary>
        /// Alignment changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        public static void AlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Setting Alignment to its current value returns early, so ckvgs runs only on a real
            // change. Unlike ValueRangePalette, which passes 0u, this callback passes 512u to
            // ckvgs.
            VerticalScrollBar owner = d as VerticalScrollBar;
            VerticalScrollBarAlignment newValue = (VerticalScrollBarAlignment)e.NewValue;
            if (owner.m_alignment == newValue)
                return;
            owner.m_alignment = newValue;
            owner.ckvgs(512u, null);
        }
        #endregion
    }

    /// <summary>
    /// Vertical scrollbar collection.
    /// </summary>
    public class VerticalScrollBarCollection : ChildObjectCollection<VerticalScrollBar>
    {

    }
}
