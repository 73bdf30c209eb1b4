/*
 * Grid options for a Smith chart view. To the round grid settings it adds a gridline source
 * selector, label visibility and a user-supplied collection of extra gridlines.
 * m_bIsGridlineSettingsDirty is raised by every _setDirty call, by changes inside the collection
 * and by assigning a new collection, and _apply folds it into the change it reports while
 * re-attaching each custom line to this grid. _getGridLines turns the custom lines into Gridline
 * objects for one axis layout. The collection holds a reference back to its owning grid, which the
 * CustomGridLines callback sets and clears as it registers and unregisters the collection's
 * handlers.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Grid options of Smith view.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[Description("Grid options of Smith view.")]
	public class GridOptionsSmith : GridOptionsRound
    {
        #region public properties
        /// <summary>
        /// Field mirror of CustomGridLinesProperty, set only by its change callback; null means
        /// there are no custom lines.
        /// </summary>
        protected GridOptionsSmithExtraLineCollection m_CustomGridVals;

        /// <summary>
        /// List of manually defined gridlines.
        /// </summary>
        /// <seealso cref="GridOptionsSmithExtraLine"/>
        /// <seealso cref="GridOptionsSmithExtraLineType"/>
        [Description("List of manually defined gridlines.")]
        [Category("Chart")]
        public GridOptionsSmithExtraLineCollection CustomGridLines
        {
            get
            {
                return GetValue(CustomGridLinesProperty) as GridOptionsSmithExtraLineCollection;
            }
            set
            {
                SetValue(CustomGridLinesProperty, value);
            }
        }

        /// <summary>
        /// Raised on any change to this grid or its custom lines; _apply stores its combined result
        /// here.
        /// </summary>
        internal bool m_bIsGridlineSettingsDirty = true;
        /// <summary>
        /// Mirrors of SourceProperty and LabelsVisibleProperty; their getters read these fields
        /// rather than the property system, and the setters go through SetValue so the callbacks
        /// update them.
        /// </summary>
        internal GridLineSource m_GridSource = GridLineSource.Both;

        /// <summary>
        /// Source of the rendered gridlines.
        /// </summary>
        /// <seealso cref="GridLineSource"/>
        [Description("Source of the rendered gridlines.")]
        [DefaultValue(typeof(GridLineSource), "Both")]
        [Category("Chart")]
        public GridLineSource Source
        {
            get { return m_GridSource; }
            set { SetValue(SourceProperty, value); }
        }

        internal bool m_bLabelsVisible = true;
        /// <summary>
        /// Grid labels visible.
        /// </summary>
        [Description("Grid labels visible.")]
        [DefaultValue(true)]
        [Category("Chart")]
        public bool LabelsVisible
        {
            get
            {
                return m_bLabelsVisible;
            }
            set
            {
                SetValue(LabelsVisibleProperty, value);
            }
        }
        #endregion

        #region Constructors
        public GridOptionsSmith() : base()
        {
        }

        public GridOptionsSmith(IChartNode owner) : base(owner)
        {
            _init();
        }
        #endregion

        #region Dispose
        /// <summary>
        /// When disposing, empties the custom line collection before dropping the reference; the
        /// collection object itself is not disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_CustomGridVals != null)
                {
                    m_CustomGridVals.Clear();
                }
            }
            m_CustomGridVals = null;

            base.Dispose(disposing);
        }
        #endregion

        #region _apply
        /// <summary>
        /// Starts from the pending flag, adds the base result and each custom line's _apply result,
        /// and returns the total. Once the flag is true, this method keeps returning true.
        /// </summary>
        internal override bool _apply(IChartNodeInt parent)
        {
            bool change = m_bIsGridlineSettingsDirty;
            // The base result is folded into the reported change, which is stored in the flag at
            // the end of the method.
            change |= base._apply(parent);
            if (m_CustomGridVals != null)
            {
                // Entries are enumerated through the IList interface, and a null entry is skipped.
                System.Collections.Generic.IList<GridOptionsSmithExtraLine> var = m_CustomGridVals;
                // Note: Defensive code against external colleciton implementations manipulation
                // ReSharper disable once ConstantNullCoalescingCondition
                foreach (var ole in var ?? EmptyArray<GridOptionsSmithExtraLine>.Value)
                {
                    if (ole != null)
                        change |= ole._apply(this);
                }
            }
            m_bIsGridlineSettingsDirty = change;
            return change;
        }
        #endregion

        #region _setDirty
        /// <summary>
        /// Every dirty notification, including those from the inherited grid callbacks, raises the
        /// gridline flag before this grid is passed as owner to the base.
        /// </summary>
        internal override void _setDirty(object owner, object newObject, uint flags, string reason)
        {
            this.m_bIsGridlineSettingsDirty = true;
            base._setDirty(this, newObject, flags, reason);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Marks the grid dirty only when the source actually changes.
        /// </summary>
        private void _setSource(GridLineSource newSource)
        {
            if (m_GridSource != newSource)
            {
                m_GridSource = newSource;
                _setDirty(this, this, 0, "");
            }
        }

        #region _getGridLines
        /// <summary>
        /// Creates one Gridline for each custom line, at the position that pAxis.NormImg gives for
        /// its Value, and adds it to the tick's list for the given layout. It then returns that
        /// list. With no collection, the tick gets an empty array and no lines are added.
        /// </summary>
        internal System.Collections.Generic.List<Axes.Gridline> _getGridLines(Axes.AxisSmith pAxis, Axes.AxisLayoutSmith pLayout, RenderingDefinitions.RectangleRD layoutRect)
        {
            Axes.GridlineTickSmith gridlineTick = new Axes.GridlineTickSmith(pAxis, 0.0);

            if (m_CustomGridVals != null)
            {
                // The array is sized to the custom line count, while the created lines are
                // collected in the per-layout list indexed by pLayout.ToOrdinal().
                gridlineTick.m_aGridLines = new Axes.Gridline[m_CustomGridVals.Count];
                foreach (GridOptionsSmithExtraLine cgi in m_CustomGridVals)
                {
                    Axes.Gridline grid = new Axes.Gridline(gridlineTick, pLayout, null, pAxis.NormImg(cgi.Value));

                    gridlineTick.m_aGridLinesForLayout[pLayout.ToOrdinal()].Add(grid);
                    grid._resetAxisLocs();
                    // Each gridline keeps its source entry as its options object.
                    grid.m_opts = cgi;
                }
            }
            else
            {
                gridlineTick.m_aGridLines = new Axes.Gridline[0];
            }

            return gridlineTick.m_aGridLinesForLayout[pLayout.ToOrdinal()];
        }
        #endregion

        #region _init
        private void _init()
        {
            // No initialization..
        }
        #endregion
        #endregion

        #region DependencyProperties
        public static readonly DependencyProperty CustomGridLinesProperty = DependencyProperty.Register(
            nameof(CustomGridLines),
            typeof(GridOptionsSmithExtraLineCollection),
            typeof(GridOptionsSmith),
            new PropertyMetadata(null,
                new PropertyChangedCallback(_CustomGridLines_propChanged)));
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            nameof(Source),
            typeof(GridLineSource),
            typeof(GridOptionsSmith),
            new PropertyMetadata(GridLineSource.Both,
                new PropertyChangedCallback(_Source_propChanged)));
        public static readonly DependencyProperty LabelsVisibleProperty = DependencyProperty.Register(
            nameof(LabelsVisible),
            typeof(bool),
            typeof(GridOptionsSmith),
            new PropertyMetadata(true,
                new PropertyChangedCallback(_LabelsVisible_propChanged)));

        /// <summary>
        /// Moves ownership of the collection. The old collection loses its owner reference and
        /// handlers; the new one gains them, and each of its items is applied to this grid. Then
        /// the gridline flag is raised and _setDirty(1024) is called.
        /// </summary>
        private static void _CustomGridLines_propChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridOptionsSmith gos = d as GridOptionsSmith;
            GridOptionsSmithExtraLineCollection newVal = e.NewValue as GridOptionsSmithExtraLineCollection;
            GridOptionsSmithExtraLineCollection oldVal = e.OldValue as GridOptionsSmithExtraLineCollection;
            if (oldVal != newVal)
            {
                if (oldVal != null)
                {
                    oldVal._owner.Target = null;
                    oldVal._UnregisterHandlers();
                }

                gos.m_CustomGridVals = newVal;
                if (newVal != null)
                {
                    newVal._owner.Target = gos;
                    newVal._RegisterHandlers();
                    foreach (GridOptionsSmithExtraLine item in newVal)
                    {
                        item._apply(gos);
                    }
                }
                gos.m_bIsGridlineSettingsDirty = true;
                gos._setDirty(1024);
            }
        }
        /// <summary>
        /// A sender that is not a GridOptionsSmith is skipped; _setSource's own comparison decides
        /// whether anything changes.
        /// </summary>
        private static void _Source_propChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridOptionsSmith gos = d as GridOptionsSmith;
            GridLineSource newVal = (GridLineSource)e.NewValue;
            GridLineSource oldVal = (GridLineSource)e.OldValue;
            if (gos != null)
            {
                gos._setSource(newVal);
            }
        }
        /// <summary>
        /// Uses flag 1024, the same value the custom line collection stores in
        /// _internalFlagsSetDirty.
        /// </summary>
        internal static void _LabelsVisible_propChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridOptionsSmith gridOpt = (GridOptionsSmith)d;
            bool newValue = (bool)e.NewValue;

            if (gridOpt.m_bLabelsVisible == newValue)
            {
                return;
            }
            gridOpt.m_bLabelsVisible = newValue;

            gridOpt._setDirty(1024);
        }
        #endregion
    }

    /// <summary>
    /// Collection of custom Smith gridlines. It sets _internalFlagsSetDirty to 1024, and each
    /// change in the collection raises the owning grid's gridline flag before the base handling
    /// runs.
    /// </summary>
    public class GridOptionsSmithExtraLineCollection : ChildObjectCollection<GridOptionsSmithExtraLine>
    {
        public GridOptionsSmithExtraLineCollection() : base()
        {
            _internalFlagsSetDirty = 1024;
        }

        /// <summary>
        /// Relies on _owner.Target being the owning grid, which the CustomGridLines callback sets
        /// before registering the handlers.
        /// </summary>
        internal override void _childCollectionChanged(object oSender, System.Collections.Specialized.NotifyCollectionChangedEventArgs cceE)
        {
            (_owner.Target as GridOptionsSmith).m_bIsGridlineSettingsDirty = true;
            base._childCollectionChanged(oSender, cceE);
        }
    }
}
