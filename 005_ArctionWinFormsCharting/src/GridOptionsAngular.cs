using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.TypeConverters;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;

namespace Arction.WinForms.Charting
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
        /// <summary>
        /// Default constructor.
        /// </summary>
        public GridOptionsAngular() { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        public GridOptionsAngular(IChartNode owner) : base(owner) { }
        #endregion
    }
}
