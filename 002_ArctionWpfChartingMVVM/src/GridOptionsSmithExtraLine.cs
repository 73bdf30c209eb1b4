/*
 * Holds the value of one extra gridline for round grid options. The value is exposed as the Value
 * dependency property, and the property's change callback copies it into a double field and then
 * notifies the chart. The field and the property both start at NaN.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Arction.Wpf.ChartingMVVM.TypeConverters;

using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM
{
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Serializable]
    public class GridOptionsSmithExtraLine : GridOptionsRound
    {
        #region Fields
        [NonSerialized]
        static readonly double m_defaultValue = Double.NaN;
        /// <summary>
        /// NaN is shared with the metadata default, so the field matches the property before any
        /// set.
        /// </summary>
        double m_Value = m_defaultValue;
        #endregion

        #region DependencyProperty registering
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
            typeof(Double), typeof(GridOptionsSmithExtraLine),
            new PropertyMetadata(m_defaultValue, (obj, e) =>
            {
                GridOptionsSmithExtraLine self = (GridOptionsSmithExtraLine)obj;
                double newValue = (double)e.NewValue;
                // A field equal to the new value means nothing changed, so no notification is
                // sent.
                if (self.m_Value == newValue)
                    return;
                self.m_Value = newValue;
                self.chartOnPropertyChanged(1024, null);
            }));
        #endregion

        public GridOptionsSmithExtraLine()
        {
        }
        public GridOptionsSmithExtraLine(IChartNode Owner) : base(Owner)
        {
        }
        [NonSerialized]
        internal bool m_bEnabled = true;
        internal override bool isAvailable(IChartNodeInt owner)
        {
            return base.isAvailable(owner);
        }

        /// <summary>
        /// Gets or sets value.
        /// </summary>
        [Description("Value of the extra gridline")]
        public double Value
        {
            get
            {
                // Reads the field rather than GetValue; the change callback keeps the two equal.
                return this.m_Value;
            }
            set
            {
                this.SetValue(ValueProperty, value);
            }
        }
    }
}
