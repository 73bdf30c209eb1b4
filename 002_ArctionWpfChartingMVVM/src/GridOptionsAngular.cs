/*
 * Grid options for the angular grid of a round view; it adds nothing to GridOptionsRound,
 * inheriting its line width and label color settings, and only forwards both constructors.
 */
using System;
using System.ComponentModel;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Grid options for angular grid.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Grid options for angular grid.")]
    public class GridOptionsAngular : GridOptionsRound
    {
        #region Constructors
        public GridOptionsAngular() : base()
        {
        }

        public GridOptionsAngular(IChartNode owner) : base(owner)
        {
        }
        #endregion
    }
}
