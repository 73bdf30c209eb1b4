/*
 * Common base for the 3D series titles. Its constructors pass the owner and the load-count mode
 * straight to BorderedFilledTitle, and it exposes the inherited dragging flag as a read-only
 * property.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Titles
{
    #region SeriesTitle3DBase
    /// <summary>
    /// Series3D title base class. It's a base class for all 3D-series titles.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Series3D title base class. It's a base class for all 3D-series titles.")]
    public class SeriesTitle3DBase : BorderedFilledTitle
    {
        #region public functions

        public SeriesTitle3DBase()
        {

        }

        public SeriesTitle3DBase(IChartNode owner)
            : base(owner)
        {

        }

        #endregion

        #region internal functions

        internal SeriesTitle3DBase(IChartNode owner, LoadedCountMode m_CalcLoadedCountFor_DesignOnChartLoaded)
            : base(owner, m_CalcLoadedCountFor_DesignOnChartLoaded)
        {

        }

        #endregion

        #region BASEPROPERTIES
        /// <summary>
        /// Read-only and hidden from property browsers; it returns the inherited m_bAllowDragging
        /// field and has no dependency property behind it.
        /// </summary>
        [Description("Allow user to move title.")]
        [Browsable(false)]
        public bool AllowDragging
        {
            get
            {

                return m_bAllowDragging;
            }
        }
        #endregion

        #region Freezable

        /// <summary>
        /// Freezable cloning gets a blank owner-less instance of this base type.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new SeriesTitle3DBase();
        }
        #endregion
    }
    #endregion
}
