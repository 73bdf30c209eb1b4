/*
 * A horizontal scroll bar that fixes its default size and button symbol angle when built and keeps
 * its alignment in a field that mirrors a dependency property. Each of the three constructors runs
 * init after the base constructor. init replaces the size with a 100 by 20 SizeDoubleXY, sets the
 * button symbol angle to 30 and writes both into their dependency properties. Alignment changes go
 * through the property system: the setter calls SetValue, and AlignmentChanged copies the new
 * value into m_alignment and asks for a layout and render pass.
 */
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.TypeConverters;

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Horizontal scrollbar. Values use unsigned 64-bit integer value range.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Horizontal scrollbar. Values use unsigned 64-bit integer value range.")]
    public class HorizontalScrollBar : ScrollBarBase
    {
        /// <summary>
        /// Written only by AlignmentChanged. Its initial BelowGraph matches the default in
        /// AlignmentProperty's metadata, so the field and the property agree before any change.
        /// </summary>
        internal HorizontalScrollBarAlignment m_alignment = HorizontalScrollBarAlignment.BelowGraph;

        public HorizontalScrollBar (LightningChart owner)
            : base(owner)
        {
            this.init();
        }

        /// <summary>
        /// Uses the base class's parameterless constructor, so this scroll bar starts without an
        /// owner.
        /// </summary>
        public HorizontalScrollBar ()
        {
            this.init();
        }

        internal HorizontalScrollBar (IChartNode parent)
            : base(parent)
        {
            this.init();
        }

        #region IDisposable implementation.

        /// <summary>
        /// Adds nothing to base disposal. It is kept so that subclasses have a single override
        /// point.
        /// </summary>
        protected override void Dispose (bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        private void init()
        {
            // Disposes any size object already assigned before it is replaced, so repeated init
            // calls do not leave the old one undisposed.
            if (m_size != null) m_size.Dispose();
            m_size = new SizeDoubleXY(100, 20);

            this.m_buttonOptions.m_symbol.m_dAngle = 30.0;
            // The field is set first and the same value is then pushed with SetCurrentValue. This
            // keeps the field and the dependency property holding the same angle without replacing
            // a local value or binding.
            this.m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.AngleProperty, m_buttonOptions.m_symbol.m_dAngle);

            // Publishes the new 100 by 20 size through SizeProperty so readers of the property see
            // the same object as m_size.
            this.SetCurrentValue(ScrollBarBase.SizeProperty, m_size);
        }

        #region Dependency properties.

        /// <summary>
        /// Property-changed callback for AlignmentProperty, which is registered for
        /// HorizontalScrollBar, so d is expected to be one.
        /// </summary>
        public static void AlignmentChanged (DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var hsb = d as HorizontalScrollBar;
            var alignmentNew = (HorizontalScrollBarAlignment)e.NewValue;
            // Returns early when the field already holds the value, so no dimension recalculation
            // or rendering is requested.
            if (hsb.m_alignment == alignmentNew)
                return;
            hsb.m_alignment = alignmentNew;
            // Requests recalculation and rendering, passing 512u as the flag argument.
            hsb.AffectsDimensionsCalculation_RenderingSurelyNeeded(512u, null);
        }

        /// <summary>
        /// Alignment.
        /// </summary>
        [Description("Alignment.")]
        [DefaultValue(HorizontalScrollBarAlignment.BelowGraph)]
        public HorizontalScrollBarAlignment Alignment
        {
            get
            {
                // Reads the effective value from the property system, not from m_alignment. After
                // AlignmentChanged has run, the two match.
                return (HorizontalScrollBarAlignment)this.GetValue(AlignmentProperty);
            }
            set
            {
                this.SetValue(AlignmentProperty, value); //dev note: new value is set when 'AlignmentChanged' is called.
            }
        }
        /// <summary>
        /// The property name comes from StringTable.Get(4628). The default is BelowGraph, and
        /// AlignmentChanged runs on every change.
        /// </summary>
        public static readonly DependencyProperty AlignmentProperty =
            DependencyProperty.Register(StringTable.Get(4628), typeof(HorizontalScrollBarAlignment),   typeof(HorizontalScrollBar),
            new PropertyMetadata(HorizontalScrollBarAlignment.BelowGraph, AlignmentChanged)
            );

        #endregion
    }
}
