/*
 * Adds a Position dependency property to the legend box base and keeps it in step with positions
 * applied internally. UnderPosition lets the base class apply the new position first, then writes
 * it to Position with SetCurrentValue. m_bUnderUpdatingProperty is true only for the duration of
 * that write. The default position is BottomRight.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{

    /// <summary>
    /// LegendBox.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("LegendBox shows the series names and draw styles in a box.")]
    public class LegendBox3DBase : Arction.Wpf.ChartingMVVM.Views.View3D.LegendBoxBase
    {

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public LegendBox3DBase()
        {
            // Both constructors run the same shared setup after the base constructor.
            ULegendBox3DBase();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public LegendBox3DBase(IChartNode owner)
            : base(owner)
        {
            ULegendBox3DBase();
        }

        /// <summary>
        /// Members used by all constructors.
        /// </summary>
        void ULegendBox3DBase()
        {
            
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Free resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases nothing of its own and passes disposal straight to the base class.
            base.Dispose(disposing);
        }

        #endregion

        #region Updater methods

        /// <summary>
        /// The base class applies the position before the dependency property is set to the same
        /// value.
        /// </summary>
        internal override void UnderPosition(LegendBoxPosition legendBoxPosition)
        {
            base.UnderPosition(legendBoxPosition);
            // The flag marks the SetCurrentValue call below as an internal update while it runs.
            m_bUnderUpdatingProperty = true;
            this.SetCurrentValue(PositionProperty,legendBoxPosition);
            // The flag is reset right after the write, so later Position changes are not marked as
            // internal.
            m_bUnderUpdatingProperty = false;
        }

        #endregion

        #region Dependency properties

        /// <summary>
        /// DependencyProperty PositionProperty.
        /// </summary>
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("cGemn.cnt06.cnt>", typeof(LegendBoxPosition), typeof(LegendBox3DBase),
                new PropertyMetadata(LegendBoxPosition.BottomRight, new PropertyChangedCallback(OnPositionPropertyChanged)));

        /// <summary>
        /// Get/Set position.
        /// </summary>
        [Description("Gets or sets position. This is a dependency property.")]
        [DefaultValue(LegendBoxPosition.BottomRight)]
        public LegendBoxPosition Position
        {
            // Reads the dependency property value, which UnderPosition keeps equal to the applied
            // position.
            get { return (LegendBoxPosition)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        #endregion

    }
}
