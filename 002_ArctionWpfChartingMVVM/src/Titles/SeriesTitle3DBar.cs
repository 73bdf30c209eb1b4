/*
 * Gives 3D bar series titles a world-space offset, held as a PointDoubleXYZ and exposed as the
 * WorldOffset dependency property. The field is written before the property, so the
 * reference-comparing change callback returns early on those writes. A replaced point is disposed,
 * and a null one is swapped for a new (0,0,0) point. The owner constructor uses the
 * DesignOnChartLoadedTrue count mode, and the parameterless constructor goes through it as well.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Titles
{
    #region SeriesTitle3DBar
    /// <summary>
    /// Series3DBar title.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Series3DBar title.")]
    public class SeriesTitle3DBar : SeriesTitle3DBase
    {
        #region fields

        /// <summary>
        /// Owned by this title; it is disposed when replaced or when the title is disposed.
        /// </summary>
        internal PointDoubleXYZ m_worldOffset;

        #endregion

        #region public functions

        public SeriesTitle3DBar()
            : this((IChartNode)null)
        {

        }

        /// <summary>
        /// Uses DesignOnChartLoadedTrue, where the SeriesTitle3D owner constructor passes
        /// DesignOnChartLoaded.
        /// </summary>
        public SeriesTitle3DBar(IChartNode owner)
            : this(owner, LoadedCountMode.DesignOnChartLoadedTrue)
        {
            
        }

        #endregion

        #region internal functions

        internal SeriesTitle3DBar(IChartNode owner, LoadedCountMode P_14)
            : base(owner, P_14)
        {
            SetDefaults();
        }

        #endregion

        #region private functions
        void SetDefaults()
        {

            SetDefaultOffset();
        }


        /// <summary>
        /// The offset is disposed only on an explicit dispose; the reference is cleared in both
        /// cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                //dispose subproperties
                if (m_worldOffset != null) m_worldOffset.Dispose();
            }

            //assign to null to clear reference
            m_worldOffset = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Assigning the field before SetCurrentValue makes OnSeriesTitle3DBarOffsetChanged find
        /// the same reference and skip SetOffset.
        /// </summary>
        void SetDefaultOffset()
        {
            if (m_worldOffset != null) m_worldOffset.Dispose();
            m_worldOffset = new PointDoubleXYZ(this, 0, 0, 0);
            SetCurrentValue(WorldOffsetProperty, m_worldOffset);
        }

        /// <summary>
        /// The old point is disposed only if a different instance arrives. A null offset falls back
        /// to a fresh (0,0,0) point, which is pushed back to the property.
        /// </summary>
        void SetOffset(PointDoubleXYZ offset)
        {
            if((m_worldOffset != null) && (m_worldOffset != offset)) m_worldOffset.Dispose();
            m_worldOffset = offset;
            if(m_worldOffset != null) m_worldOffset.CalcAutoDisposeUnReferencedObjectsOnDesignOnChartLoaded(this);
            else SetDefaultOffset();
        }



        #endregion

        #region internal functions



        /// <summary>
        /// A missing offset is recreated at (0,0,0) and counts as a change. Otherwise the offset's
        /// own result is ORed into the base result.
        /// </summary>
        internal override bool CalcAutoDisposeUnReferencedObjectsOnDesignOnChartLoaded(IChartNodeInt calledFrom)
        {
            bool bAnyChanges = base.CalcAutoDisposeUnReferencedObjectsOnDesignOnChartLoaded(calledFrom);
            if (m_worldOffset == null)
            {
                m_worldOffset = new PointDoubleXYZ(this, 0, 0, 0);
                bAnyChanges = true;
            }
            else
                bAnyChanges |= m_worldOffset.CalcAutoDisposeUnReferencedObjectsOnDesignOnChartLoaded(this);
            return bAnyChanges;
        }

        #endregion

        #region DEPENDENCYPROPERTIES

        /// <summary>
        /// Reference comparison: an equal-valued but different point still replaces and disposes
        /// the old one, then requests a layout pass.
        /// </summary>
        internal static void OnSeriesTitle3DBarOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var repeater = (SeriesTitle3DBar)d;
            var args = (PointDoubleXYZ)e.NewValue;
            if ((object)repeater.m_worldOffset != (object)args)
            {
                repeater.SetOffset(args);
                repeater.DesignOnChartLoaded(0, null);
            }
        }
        #endregion

        #region BASEPROPERTIES
        [Description("Gets or sets offset as world values. This is a dependency property.")]
        public PointDoubleXYZ WorldOffset
        {
            get
            {
                return (PointDoubleXYZ)GetValue(WorldOffsetProperty);
            }
            set
            {
                SetValue(WorldOffsetProperty, value);
            }
        }
        #endregion

        #region DEPENDENCYPROPERTIES
        /// <summary>
        /// Null default, so each title gets its own point from SetDefaults rather than sharing one
        /// instance.
        /// </summary>
        public static readonly DependencyProperty WorldOffsetProperty =
            DependencyProperty.Register("WorldOffset", typeof(PointDoubleXYZ), typeof(SeriesTitle3DBar), new PropertyMetadata(null, OnSeriesTitle3DBarOffsetChanged));
        #endregion

        #region Freezable

        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new SeriesTitle3DBar();
        }
        #endregion
    }
    #endregion
}
