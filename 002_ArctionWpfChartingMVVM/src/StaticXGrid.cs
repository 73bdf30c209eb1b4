/*
 * Holds static X grid options: a division count and a flag for drawing behind or in front of the
 * chart. Each option is kept in an internal field that its dependency property's change callback
 * updates before notifying the chart. Neither property has a coerce callback, so any uint,
 * including 0, is accepted for the division count.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Static X Grid.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Static X Grid.")]
    [Serializable]
    public class StaticXGrid : GridOptions
    {
        #region Fields
        /// <summary>
        /// Starts false, matching the Behind property default.
        /// </summary>
        internal bool m_bBehind;
        /// <summary>
        /// Starts at 10 to match the DivCount default in the property metadata, so field and
        /// property agree before any set.
        /// </summary>
        internal uint m_uiDivCount = 10;
        #endregion

        #region DependencyProperty registering
        /// <summary>
        /// The default is cast to uint because a dependency property's default value must be of its
        /// registered type.
        /// </summary>
        public static readonly DependencyProperty DivCountProperty = DependencyProperty.Register("DivCount",
            typeof(uint), typeof(StaticXGrid),
            new PropertyMetadata((uint)10, (obj, e) =>
            {
                StaticXGrid self = (StaticXGrid)obj;
                uint newValue = (uint)e.NewValue;
                // Returns without a notification when the field already holds the value.
                if (self.m_uiDivCount == newValue)
                    return;
                self.m_uiDivCount = newValue;
                self.chartOnPropertyChanged(0, null);
            }));
        public static readonly DependencyProperty BehindProperty = DependencyProperty.Register("Behind",
            typeof(bool), typeof(StaticXGrid),
            new PropertyMetadata(false, (obj, e) =>
            {
                StaticXGrid self = (StaticXGrid)obj;
                bool newValue = (bool)e.NewValue;
                // Same early return for Behind: an unchanged flag sends no notification.
                if (self.m_bBehind == newValue)
                    return;
                self.m_bBehind = newValue;
                self.chartOnPropertyChanged(0, null);
            }));
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public StaticXGrid()
        {
        }

        public StaticXGrid(IChartNode owner)
        : base(owner)
        {
        }
        #endregion

        public override string ToString()
        {
            return "";
        }

        #region DependencyProperties
        /// <summary>
        /// Gets or sets division count (grid line count - 1). This is a dependency property.
        /// </summary>
        [Description("Gets or sets division count (grid line count - 1). This is a dependency property.")]
        [DefaultValue(typeof(uint), "10")]
        public uint DivCount
        {
            // Reads the dependency property; the change callback keeps m_uiDivCount equal to it.
            get { return (uint)GetValue(DivCountProperty); }
            set { SetValue(DivCountProperty, value); }
        }
        /// <summary>
        /// Gets or sets if the grid is behind or in front. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if the grid is behind or in front. This is a dependency property.")]
        [DefaultValue(false)]
        public bool Behind
        {
            get { return (bool)GetValue(BehindProperty); }
            set { SetValue(BehindProperty, value); }
        }
        #endregion

        #region GC
        /// <summary>
        /// Freezable cloning starts from this empty instance before copying property values onto
        /// it.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new StaticXGrid();
        }
        #endregion
    }
}
