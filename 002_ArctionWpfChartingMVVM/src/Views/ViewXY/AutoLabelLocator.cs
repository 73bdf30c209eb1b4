/*
 * Places movable titles in an XY view so that they avoid each other, fixed titles and the plotted
 * data. Chart objects register movable items through AddMovableItem and fixed obstacles through
 * the AddNonMovable methods, and series screen points are cached per series in
 * m_seriesLocationsInUi. CalculateLocations runs only when a dirty flag is set. It builds
 * candidate centre points for each item according to the type of its related object, prunes
 * candidates that overlap obstacles, data or series crossings, can reorder them so the first lies
 * away from other titles' candidates, selects the first, then moves conflicting items to their
 * first free candidate. DrawTitles or DrawTitlesBatch then render each unlocked title at its
 * chosen point. Change callbacks copy the dependency properties into plain fields, and listItems
 * serves as the lock shared by list updates and calculation.
 */
using Arction.Wpf.ChartingMVVM.TypeConverters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.Measurements;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.Titles;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// A ChartNode that is also a Freezable. Its collections are NonSerialized and are rebuilt in
    /// both constructors, in OnDeserialized and in yspxo. Clones made through ClonePrivates share
    /// these collections with their source.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Automatic titles placement.")]
    public class AutoLabelLocator :
        ChartNode
    {
        #region Dependency properties
        /// <summary>
        /// Defaults to false. OnEnabledChanged copies the value into
        /// m_bEnableSeriesTitleAutoPlacement, and IsCurrentLocationValid reads that field to decide
        /// whether a locked title's stored axis position can be kept without regeneration.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register("Enabled", typeof(Boolean), typeof(AutoLabelLocator),
            new PropertyMetadata(false, new PropertyChangedCallback(OnEnabledChanged)));

        /// <summary>
        /// When true, GenerateLocations collects the intersection points between every pair of
        /// cached series polylines, and candidates whose centre lies within two text widths and two
        /// text heights of any such point are dropped.
        /// </summary>
        public static readonly DependencyProperty SearchCrossingPointProperty = DependencyProperty.Register("SearchCrossingPoint", typeof(Boolean), typeof(AutoLabelLocator),
            new PropertyMetadata(true, new PropertyChangedCallback(OnSearchCrossingPointChanged)));

        /// <summary>
        /// When true, GenerateLocations removes candidates whose text box touches a visible line,
        /// point or segment of any cached series, including the title's own series, but only for
        /// items that currently have more than one candidate.
        /// </summary>
        public static readonly DependencyProperty CheckSeriesDataOverlappingProperty = DependencyProperty.Register("CheckSeriesDataOverlapping", typeof(Boolean), typeof(AutoLabelLocator),
            new PropertyMetadata(true, new PropertyChangedCallback(OnCheckSeriesDataOverlappingChanged)));

        /// <summary>
        /// Registered through ckvgk with a default of 50 and the coerce callback
        /// CoerceMaxLocationCandidatesValue, which raises 0 to 1. This keeps the divisor in
        /// GenerateItemLocations' decimation from being zero.
        /// </summary>
        public static readonly DependencyProperty MaxLocationCandidatesProperty = ckvgk<UInt32, AutoLabelLocator>("MaxLocationCandidates", 50u, new PropertyChangedCallback(OnMaxLocationCandidatesChanged), new ChartNode.mowsf(CoerceMaxLocationCandidatesValue), null);

        /// <summary>
        /// When true, every regeneration of candidates is followed by SortLocationsByDistance. Its
        /// change callback is the only one that also sets m_bRecalculate.
        /// </summary>
        public static readonly DependencyProperty CalculateMaxDistanceProperty = DependencyProperty.Register("CalculateMaxDistance", typeof(Boolean), typeof(AutoLabelLocator),
            new PropertyMetadata(true, new PropertyChangedCallback(OnCalculateMaxDistanceChanged)));

        /// <summary>
        /// When true, ResetLocations returns immediately, so stored positions and cached series
        /// points survive resets. DrawTitlesBatch also draws at stored axis values, and
        /// SortLocationsByDistance may skip reordering.
        /// </summary>
        public static readonly DependencyProperty UseSeriesTitleLocationsFromFormProperty = DependencyProperty.Register("UseSeriesTitleLocationsFromForm", typeof(Boolean), typeof(AutoLabelLocator),
            new PropertyMetadata(true, new PropertyChangedCallback(OnUseSeriesTitleLocationsFromFormChanged)));
        #endregion

        #region Public properties
        [Description("Gets or sets if enable automatic series title placement. This is a dependency property.")]
        [DefaultValue(false)]
        public Boolean Enabled
        {
            get { return (Boolean)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        [Description("Gets or sets if enable crossing point search. Disabling this increases performance, but decreases quality, if data seems to overlap visually. This is a dependency property.")]
        [DefaultValue(true)]
        public Boolean SearchCrossingPoint
        {
            get { return (Boolean)GetValue(SearchCrossingPointProperty); }
            set { SetValue(SearchCrossingPointProperty, value); }
        }

        [Description("Gets or sets if enable checking of label overlap with series data. Disabling this increases performance, but decreases quality. This is a dependency property.")]
        [DefaultValue(true)]
        public Boolean CheckSeriesDataOverlapping
        {
            get { return (Boolean)GetValue(CheckSeriesDataOverlappingProperty); }
            set { SetValue(CheckSeriesDataOverlappingProperty, value); }
        }

        [Description("Gets or sets maximum number of candidate locations for title. Reducing this would result faster location calculation. This is a dependency property.")]
        [DefaultValue(typeof(UInt32), "50")]
        public UInt32 MaxLocationCandidates
        {
            get { return (UInt32)GetValue(MaxLocationCandidatesProperty); }
            set { SetValue(MaxLocationCandidatesProperty, value); }
        }

        [Description("Gets or sets if enable auto location with maximum distance calculation. If not applied, speeds things up a bit. This is a dependency property.")]
        [DefaultValue(true)]
        public Boolean CalculateMaxDistance
        {
            get { return (Boolean)GetValue(CalculateMaxDistanceProperty); }
            set { SetValue(CalculateMaxDistanceProperty, value); }
        }

        [Description("Gets or sets if use series title locations as shown on form. May cause minor overlapping. This is a dependency property.")]
        [DefaultValue(true)]
        public Boolean UseSeriesTitleLocationsFromForm
        {
            get { return (Boolean)GetValue(UseSeriesTitleLocationsFromFormProperty); }
            set { SetValue(UseSeriesTitleLocationsFromFormProperty, value); }
        } 
        #endregion

        #region Public data
        /// <summary>
        /// Movable entries in registration order. It is also the lock object for whole-list work in
        /// ResetItems, ClearItems, AddMovableItem, CalculateLocations and GenerateLocations. Most
        /// loops read only the first m_iCountListItems entries, so the list and the counter must
        /// change together.
        /// </summary>
        [NonSerialized]
        internal List<ryeds> listItems = null;

        /// <summary>
        /// Count of the entries in listItems that the placement loops visit. AddMovableItem and
        /// RemoveTitle change it, and ResetItems and ClearItems set it to zero.
        /// </summary>
        private Int32 m_iCountListItems = 0;

        /// <summary>
        /// Fixed text items treated as obstacles. GenerateItemLocations drops every candidate whose
        /// text box overlaps one of them, and it uses the list's own Count rather than
        /// m_iCountNonMovableItems.
        /// </summary>
        [NonSerialized]
        private List<BatchTextDrawItem> listItemsNonMovable = null;

        /// <summary>
        /// Incremented by both AddNonMovable methods and zeroed by ClearNonMovableItems. No
        /// placement loop reads it.
        /// </summary>
        private Int32 m_iCountNonMovableItems = 0;

        /// <summary>
        /// Screen points for each series, each entry replaced as a whole on update.
        /// GenerateLocations uses every entry for the data-overlap and crossing checks, so a cached
        /// series keeps acting as an obstacle until the dictionary is cleared.
        /// </summary>
        [NonSerialized]
        private Dictionary<SeriesBaseXY, PointFloat[]> m_seriesLocationsInUi = null;
        #endregion
        /// <summary>
        /// Dirty flag for CalculateLocations. Adding or removing items, resets, line collection
        /// updates and a CalculateMaxDistance change set it, and the end of every recalculation
        /// clears it, even when there are no items.
        /// </summary>
        internal Boolean m_bRecalculate = true;

        #region Internal data
        /// <summary>
        /// While set, every recalculation regenerates all candidates instead of first asking
        /// whether the current locations are still valid.
        /// </summary>
        internal Boolean m_bXAxisScrolling = false;

        /// <summary>
        /// Copy of Enabled. IsCurrentLocationValid reads it so that the property getter is not
        /// called inside the placement loops.
        /// </summary>
        internal Boolean m_bEnableSeriesTitleAutoPlacement;

        /// <summary>
        /// Plain copies of the SearchCrossingPoint, CheckSeriesDataOverlapping,
        /// MaxLocationCandidates and CalculateMaxDistance properties. They are written only by
        /// their change callbacks and hold the same defaults as the registrations.
        /// </summary>
        private Boolean m_bSearchCrossingPoint = true;

        private Boolean m_bCheckSeriesDataOverlapping = true;

        private UInt32 m_uMaxLocationCandidates = 50;

        private Boolean m_bCalculateMaxDistance = true;

        /// <summary>
        /// Copy of UseSeriesTitleLocationsFromForm. ResetLocations, SortLocationsByDistance and
        /// DrawTitlesBatch read it.
        /// </summary>
        internal Boolean m_bUseSeriesTitleLocationsFromForm = true;

        /// <summary>
        /// Value of xmhzi.rdxjp recorded at the end of the last CalculateLocations call. Any
        /// difference makes IsCurrentLocationValid reject current locations, and a change away from
        /// ryeba.yfydm also forces full regeneration.
        /// </summary>
        internal ryeba m_prevGDIDestination; 
        #endregion
        #region Constructors and destructors
        /// <summary>
        /// Used by CreateInstanceCore for Freezable copies. The collections are allocated here with
        /// initial capacities of 50 movable items and 20 series.
        /// </summary>
        public AutoLabelLocator()
        {
            listItems = new List<ryeds>(50);
            listItemsNonMovable = new List<BatchTextDrawItem>(0);
            m_seriesLocationsInUi = new Dictionary<SeriesBaseXY, PointFloat[]>(20);
        }

        public AutoLabelLocator(ViewXY owner)
            : base(owner)
        {
            listItems = new List<ryeds>(50);
            listItemsNonMovable = new List<BatchTextDrawItem>(0);
            m_seriesLocationsInUi = new Dictionary<SeriesBaseXY, PointFloat[]>(20);
        }

        /// <summary>
        /// NonSerialized fields come back null after deserialization. Recreating them here lets
        /// lock(listItems) and the dictionary calls work on a deserialized instance.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            listItems = new List<ryeds>(50);
            listItemsNonMovable = new List<BatchTextDrawItem>(0);
            m_seriesLocationsInUi = new Dictionary<SeriesBaseXY, PointFloat[]>(20);
        }

        /// <summary>
        /// Non-movable items are released through jdpbf only when disposing managed state, and the
        /// field is nulled in both cases. The AddNonMovable methods must therefore not be called
        /// after disposal.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing && listItemsNonMovable != null)
            {
                ExtensionsClass.jdpbf(listItemsNonMovable);
            }

            listItemsNonMovable = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Same three allocations as the constructors. yspxo calls this when it finds listItems
        /// null.
        /// </summary>
        private void CreateLists()
        {
            listItems = new List<ryeds>(50);
            listItemsNonMovable = new List<BatchTextDrawItem>(0);
            m_seriesLocationsInUi = new Dictionary<SeriesBaseXY, PointFloat[]>(20);
        }
        #endregion

        #region Protected implementation of Freezable
        protected override Freezable CreateInstanceCore()
        {
            return new AutoLabelLocator();
        }

        /// <summary>
        /// The collections are assigned by reference, so the clone and its source share the same
        /// lists and dictionary and both lock the same listItems object. Counters and flags are
        /// copied by value, so they can drift apart once either copy changes its lists.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            AutoLabelLocator source = sourceFreezable as AutoLabelLocator;
            listItems = source.listItems;
            m_iCountListItems = source.m_iCountListItems;
            listItemsNonMovable = source.listItemsNonMovable;
            m_iCountNonMovableItems = source.m_iCountNonMovableItems;
            m_seriesLocationsInUi = source.m_seriesLocationsInUi;
            m_bRecalculate = source.m_bRecalculate;
            m_bXAxisScrolling = source.m_bXAxisScrolling;
        }
        #endregion
        #region Internal functions
        [Description("Set subnode owners.")]
        internal override Boolean yspxo(IChartNodeInt owner)
        {
            Boolean bRet = base.yspxo(owner);

            if (listItems == null)
            {
                CreateLists();
            }

            return bRet;
        }

        /// <summary>
        /// Under the list lock, disposes every draw item and empties the list and the cached
        /// points. ResetLocations(true) then runs over zero items, and Reset repeats that call and
        /// sets the dirty flag, so the next CalculateLocations starts from nothing.
        /// </summary>
        internal void ResetItems()
        {
            lock (listItems)
            {
                DisposeListItems();
                m_iCountListItems = 0;
                m_seriesLocationsInUi.Clear();
                ResetLocations(true);
                m_bRecalculate = true;

                Reset();
            }
        }

        /// <summary>
        /// Like ResetItems, but it also releases the non-movable obstacles and uses the partial
        /// reset. The partial reset, like the full one, has no items left to visit once the counter
        /// is zero.
        /// </summary>
        internal void ClearItems()
        {
            lock (listItems)
            {
                DisposeListItems();

                ExtensionsClass.jdpbf(listItemsNonMovable);

                m_iCountListItems = 0;
                m_seriesLocationsInUi.Clear();
                ResetLocations(false);
                m_bRecalculate = true;
            }
        }

        /// <summary>
        /// Walks the whole list rather than only the counted prefix and disposes each entry's xkqks
        /// when present before clearing. Callers are responsible for resetting m_iCountListItems
        /// afterwards.
        /// </summary>
        private void DisposeListItems()
        {
            foreach (ryeds item in listItems)
            {
                if (item.xkqks != null)
                {
                    item.xkqks.Dispose();
                }
            }

            listItems.Clear();
        }

        /// <summary>
        /// Releases the obstacle items through jdpbf and zeroes their counter. Candidates generated
        /// after this are no longer pruned against those obstacles.
        /// </summary>
        internal void ClearNonMovableItems()
        {
            ExtensionsClass.jdpbf(listItemsNonMovable);
            m_iCountNonMovableItems = 0;
        }

        /// <summary>
        /// A new item whose xkqks.m_objectRelated matches an existing counted entry only copies its
        /// m_pnLocation onto that entry and does not set the dirty flag. This method never adds a
        /// second entry for a non-null related object. Items with a null related object are always
        /// appended. item.xkqks must not be null.
        /// </summary>
        internal void AddMovableItem(ryeds item)
        {
            lock (listItems)
            {
                Int32 nIndex = -1;

                for (Int32 i = 0; i < m_iCountListItems; i++)
                {
                    if (item.xkqks.m_objectRelated != null &&
                        item.xkqks.m_objectRelated == listItems[i].xkqks.m_objectRelated)
                    {
                        nIndex = i;
                        break;
                    }
                }

                if (nIndex < 0)
                {
                    listItems.Add(item);
                    m_iCountListItems++;
                    m_bRecalculate = true;
                }
                else
                {
                    listItems[nIndex].xkqks.m_pnLocation = item.xkqks.m_pnLocation;
                }
            }
        }

        internal void AddNonMovableItem(BatchTextDrawItem item)
        {
            listItemsNonMovable.Add(item);
            m_iCountNonMovableItems++;
        }

        /// <summary>
        /// A null or empty list is ignored. Otherwise the counter grows by items.Count, matching
        /// the AddRange.
        /// </summary>
        internal void AddNonMovableItems(List<BatchTextDrawItem> items)
        {
            if (items != null && items.Count > 0)
            {
                listItemsNonMovable.AddRange(items);
                m_iCountNonMovableItems += items.Count;
            }
        }

        /// <summary>
        /// When GetSeriesPoints returns null, the previous cached points are kept. Unlike the line
        /// collection variant, this does not set m_bRecalculate, so new points are used only when
        /// something else triggers a recalculation.
        /// </summary>
        internal void UpdatePointLineSeriesLocations(PointLineSeriesBase series)
        {
            PointFloat[] locations = GetSeriesPoints(series);

            if (locations == null)
                return;

            if (m_seriesLocationsInUi.ContainsKey(series))
                m_seriesLocationsInUi.Remove(series);
            m_seriesLocationsInUi.Add(series, locations);
        }

        /// <summary>
        /// Same replacement rule as for point-line series, but it also marks the locator for
        /// recalculation.
        /// </summary>
        internal void UpdateLineCollectionLocations(LineCollection series)
        {
            PointFloat[] locations = GetSeriesPoints(series);

            if (locations == null)
                return;

            if (m_seriesLocationsInUi.ContainsKey(series))
                m_seriesLocationsInUi.Remove(series);
            m_seriesLocationsInUi.Add(series, locations);

            m_bRecalculate = true;
        }

        /// <summary>
        /// Uses the block-series point builder and, like the point-line variant, leaves the dirty
        /// flag unchanged.
        /// </summary>
        internal void UpdateBlockSeriesLocations(BlockSeriesBase series)
        {
            PointFloat[] locations = GetBlockSeriesPoints(series);

            if (locations == null)
                return;

            if (m_seriesLocationsInUi.ContainsKey(series))
                m_seriesLocationsInUi.Remove(series);
            m_seriesLocationsInUi.Add(series, locations);
        }

        /// <summary>
        ///  Calculate locations for moveable titles
        /// </summary>
        public void CalculateLocations()
        {
            // Returns before taking the lock when there is no owning chart or view, so the dirty
            // flag and m_prevGDIDestination keep their values.
            if (xmhzi == null ||
                xmhzi.m_viewXY == null)
            {
                return;
            }

            lock (listItems)
            {
                // Recalculate if the render destination has changed
                m_bRecalculate |= m_prevGDIDestination == ryeba.yfydm && xmhzi.rdxjp != ryeba.yfydm;

                // If no counted item has either candidate screen points or world values,
                // recalculation is forced. With zero items the count of unavailable items (0)
                // equals the item count (0), so the flag is set on every call, but the block below
                // then has nothing to generate.
                if (listItems != null)
                {
                    Int32 countUnavailable = 0;

                    for (Int32 i = 0; i < m_iCountListItems; i++)
                    {
                        if (listItems[i].xkqkx == null && listItems[i].xkqkw == null)
                        {
                            countUnavailable++;
                        }
                    }

                    if (countUnavailable == m_iCountListItems)
                    {
                        m_bRecalculate = true;
                    }
                }

                if (m_bRecalculate)
                {
                    if (listItems != null && m_iCountListItems > 0)
                    {
                        // Regeneration is unconditional while scrolling or right after the
                        // destination leaves ryeba.yfydm. Otherwise each item is tested, and
                        // IsCurrentLocationValid also moves a valid item's current position to its
                        // first in-graph candidate as a side effect.
                        Boolean bOverlapResolutionRequired = m_bXAxisScrolling || m_prevGDIDestination == ryeba.yfydm && xmhzi.rdxjp != ryeba.yfydm;

                        if (!bOverlapResolutionRequired)
                        {
                            for (Int32 i = 0; i < m_iCountListItems; i++)
                            {
                                if (!IsCurrentLocationValid(listItems[i]))
                                {
                                    bOverlapResolutionRequired = true;
                                }
                            }
                        }

                        // The partial reset clears candidates unless form locations are used.
                        // Regeneration then rebuilds them, the optional sort reorders them, and
                        // SelectFirstLocations takes index 0. The sort must come before the
                        // selection because the selection always takes index 0.
                        if (bOverlapResolutionRequired)
                        {
                            // Generate valid locations.
                            ResetLocations(false);
                            GenerateLocations();
                        }

                        if (bOverlapResolutionRequired && m_bCalculateMaxDistance)
                        {
                            SortLocationsByDistance();
                        }

                        if (bOverlapResolutionRequired)
                        {
                            SelectFirstLocations();
                        }

                        // Get overlapping
                        List<ryeds> conflictItems = GetConflictingItems();

                        // Greedy pass over conflicting items. A resolved item is removed and the
                        // index stays put, while an unresolved one is skipped by advancing the
                        // index, so each item is tried once. Because HasConflict checks current
                        // positions, an item that moves changes the outcome for the items tried
                        // after it.
                        Int32 i1 = 0;
                        while (0 < conflictItems.Count && i1 < conflictItems.Count)
                        {
                            if (TryResolveConflict(conflictItems[i1]))
                            {
                                conflictItems.RemoveAt(i1);
                            }
                            else
                            {
                                ++i1;
                            }
                        }
                    }

                    // Cleared even when there were no items, so the next call does nothing until a
                    // change sets the flag again.
                    m_bRecalculate = false;
                }

                // Recorded on every call, including calls that did not recalculate. The next call
                // therefore compares against the most recent destination.
                m_prevGDIDestination = xmhzi.rdxjp;
            }
        }

        /// <summary>
        /// Resets the title locations and forces them to be recalculated.
        /// </summary>
        public void Reset()
        {
            // Clears positions (unless form locations are used) and marks the locator dirty. The
            // actual placement happens at the next CalculateLocations.
            ResetLocations(true);
            m_bRecalculate = true;
        }

        /// <summary>
        /// Rebuilds the candidates and world values of a single item without resolving conflicts.
        /// Overlaps are fixed at the next recalculation.
        /// </summary>
        internal void UpdateItemLocations(ryeds item)
        {
            GenerateItemLocations(item);
        }

        /// <summary>
        /// Reset title locations.
        /// </summary>
        /// <param name="isFullReset">Do a general reset (true) or leave the positions from previous computation (false)</param>
        private void ResetLocations(Boolean isFullReset)
        {
            // While stored form locations are in use, nothing is reset, including the cached
            // series points.
            if (m_bUseSeriesTitleLocationsFromForm) return;

            m_seriesLocationsInUi.Clear();

            for (Int32 i = 0; i < m_iCountListItems; i++)
            {
                ryeds item = listItems[i];

                if (isFullReset)
                {
                    // A full reset delegates all clearing to the item's bneyz.
                    item.bneyz();
                }
                else
                {
                    // A partial reset clears the candidates under the item lock and sets the
                    // selected index to -1. The stored axis position is cleared to NaN only for
                    // unlocked SeriesTitle and PolygonSeriesTitle titles, so locked titles keep
                    // where they were.
                    lock (item)
                    {
                        item.xkqkx = null;
                    }

                    item.xkqku = -1;

                    TitleBase title = item.xkqks.m_titleRelated as TitleBase;

                    if (title is SeriesTitle)
                    {
                        if (!(title as SeriesTitle).m_bLockAutoPosition)
                        {
                            item.xkqkv = new PointDouble2D(Double.NaN, Double.NaN);
                        }
                    }
                    else if (title is PolygonSeriesTitle && !(title as PolygonSeriesTitle).m_bLockAutoPosition)
                    {
                        item.xkqkv = new PointDouble2D(Double.NaN, Double.NaN);
                    }
                }
            }
        }

        /// <summary>
        /// Reorders each item's candidates so the ones nearest to any other item's candidates go
        /// last. The candidate chosen least readily by the nearest-first picking ends up at index
        /// 0, which SelectFirstLocations then selects.
        /// </summary>
        private void SortLocationsByDistance()
        {
            // With form locations, destination ryeba.yfydm and GDI rendering requested, the whole
            // sort is skipped once the first item already has a stored axis position.
            if (m_bUseSeriesTitleLocationsFromForm && xmhzi.rdxjp == ryeba.yfydm)
            {
                if (xmhzi.m_bTriggerGDIRender || xmhzi.m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering)
                {
                    if (!Double.IsNaN(listItems[0].xkqkv.X))
                    {
                        return;
                    }
                }
            }

            for (Int32 i = 0; i < m_iCountListItems; i++)
            {
                lock (listItems[i])
                {
                    if (listItems[i].xkqkx != null && listItems[i].xkqkx.Length != 0)
                    {
                        PointFloat[] locations = listItems[i].xkqkx;
                        PointDouble2D[] worldValueLocations = listItems[i].xkqkw;
                        Int32 locationsCount = locations.Length;

                        PointFloat[] maxX_Locations = new PointFloat[locationsCount];
                        PointDouble2D[] maxX_WorldValueLocations = new PointDouble2D[locationsCount];

                        // The candidate indices form a circular doubly linked ring, so picked
                        // candidates can be unlinked in constant time. For 4 candidates, nextNode
                        // is [1,2,3,0] and prevNode is [3,0,1,2].
                        Int32[] nextNode = new Int32[locationsCount];
                        Int32[] prevNode = new Int32[locationsCount];

                        for (Int32 j = 0; j < locationsCount; j++)
                        {
                            nextNode[j] = j + 1;
                            prevNode[j] = j - 1;
                        }

                        nextNode[locationsCount - 1] = 0;
                        prevNode[0] = locationsCount - 1;

                        Single minDistance = Single.MaxValue;

                        // Output slots are filled from the last one down to slot 1, and slot 0
                        // receives the single candidate left in the ring after the loop.
                        Int32 newLocationsCount = locationsCount - 1;
                        Int32 nextIndex = 0;
                        Int32 maxLocIndex = -1;

                        // Each pass resets the minimum and finds the remaining candidate with the
                        // smallest squared distance to any candidate of any other item.
                        while (0 < newLocationsCount)
                        {
                            minDistance = Single.MaxValue;

                            for (Int32 j = 0; j < m_iCountListItems; j++)
                            {
                                if (i != j && listItems[j].xkqkx != null)
                                {
                                    foreach (PointFloat point in listItems[j].xkqkx)
                                    {
                                        Single pX = point.X;
                                        Single pY = point.Y;

                                        // The walk visits every node still in the ring once and
                                        // returns to nStartIndex, so nextIndex is unchanged when
                                        // the walk ends.
                                        Int32 nStartIndex = nextIndex;

                                        // Loop all the locations.
                                        while (true)
                                        {
                                            // Get location.
                                            PointFloat loc = locations[nextIndex];

                                            // Check current distance
                                            Single dx = pX - loc.X;
                                            Single dy = pY - loc.Y;

                                            Single distance = dx * dx + dy * dy;

                                            if (distance < minDistance)
                                            {
                                                // Select new distance
                                                maxLocIndex = nextIndex;

                                                // Store the search parameter
                                                minDistance = distance;
                                            }

                                            // Update the next index
                                            nextIndex = nextNode[nextIndex];

                                            if (nextIndex == nStartIndex)
                                                break;
                                        }
                                    }
                                }
                            }

                            // When no other item has candidates, nothing is ever picked and the
                            // item keeps its original order.
                            if (maxLocIndex == -1)
                                break;
                            // Example with candidates A, B and C and squared distances 100, 4 and
                            // 49 to another title's candidate: the first pass puts B in slot 2 and
                            // the second puts C in slot 1. A stays in the ring and goes to slot 0,
                            // so the result is [A, C, B].
                            maxX_Locations[newLocationsCount] = locations[maxLocIndex];
                            maxX_WorldValueLocations[newLocationsCount] = worldValueLocations[maxLocIndex];

                            // Every chosen node is unlinked. One fewer node is chosen than there
                            // are candidates, so the ring never becomes empty and nextIndex can
                            // still point at a valid candidate for slot 0.
                            if (0 < newLocationsCount)
                            {
                                Int32 nNextNode = nextNode[maxLocIndex];
                                Int32 nPrevNode = prevNode[maxLocIndex];

                                prevNode[nNextNode] = nPrevNode;
                                nextNode[nPrevNode] = nNextNode;
                            }
                            // After the unlink, nextNode of the picked node still points into the
                            // ring, so advancing from it always lands on a remaining candidate.
                            nextIndex = nextNode[nextIndex];

                            newLocationsCount--;
                        }

                        // The arrays are replaced only when at least one pass picked something.
                        // World values are reordered in step with the screen candidates so the two
                        // stay index-aligned.
                        if (maxLocIndex != -1)
                        {
                            maxX_Locations[0] = locations[nextIndex];
                            maxX_WorldValueLocations[0] = worldValueLocations[nextIndex];

                            listItems[i].xkqkx = maxX_Locations;
                            listItems[i].xkqkw = maxX_WorldValueLocations;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tries the item's world-value candidates in order and keeps the first that overlaps no
        /// other counted item. Example: if candidates 0 and 1 collide and 2 is free, the current
        /// value becomes candidate 2, the index is set to 2 and the method returns true.
        /// </summary>
        private bool TryResolveConflict(ryeds item)
        {
            if (item.xkqkw != null && item.xkqkw.Length > 0)
            {
                for (Int32 loc = 0, locTCount = item.xkqkw.Length; loc < locTCount; loc++)
                {
                    // Pick the next candidate location.
                    item.xkqkt = item.xkqkw[loc];

                    // Check the conflicts with other items
                    bool b = HasConflict(item);
                    if (!b)
                    {
                        // Apply the location.
                        item.xkqku = loc;

                        // Return true indicating that the location was changed.
                        return true;
                    }
                }

                // When every candidate collides, the item falls back to candidate 0 and the method
                // returns false, so the caller leaves the item in its conflict list.
                item.xkqku = 0;
                item.xkqkt = item.xkqkw[0];
            }

            return false;
        }

        /// <summary>
        /// Compares the item with every other counted item through bneyy, using their current
        /// positions. Returns on the first overlap found.
        /// </summary>
        private bool HasConflict(ryeds item)
        {
            for (Int32 i = 0; i < m_iCountListItems; i++)
            {
                var itm = listItems[i];
                if (item != itm && item.bneyy(itm))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks every ordered pair, so it costs n squared bneyy calls. Both members of an
        /// overlapping pair are added once, in the order they are first met.
        /// </summary>
        private List<ryeds> GetConflictingItems()
        {
            List<ryeds> list = new List<ryeds>(m_iCountListItems);

            for (Int32 i = 0; i < m_iCountListItems; i++)
            {
                var si = listItems[i];
                for (Int32 j = 0; j < m_iCountListItems; j++)
                {
                    if (i != j && si.bneyy(listItems[j]))
                    {
                        if (list.IndexOf(si) < 0)
                            list.Add(si);
                        if (list.IndexOf(listItems[j]) < 0)
                            list.Add(listItems[j]);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Checks xkqkx for null but reads the length of xkqkw. This relies on UpdateLocationValues
        /// having built world values for every item that has screen candidates.
        /// </summary>
        private void SelectFirstLocations()
        {
            for (Int32 i = 0; i < m_iCountListItems; i++)
            {
                lock (listItems[i])
                {
                    if (listItems[i].xkqkx != null && listItems[i].xkqkw.Length != 0)
                    {
                        listItems[i].xkqkt = listItems[i].xkqkw[0];
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds candidates for items whose current location is invalid. It then prunes
        /// candidates against data and crossings, and finally recomputes world values for all
        /// items.
        /// </summary>
        private void GenerateLocations()
        {
            for (Int32 i = 0; i < m_iCountListItems; i++)
            {
                ryeds item = listItems[i];

                if (!IsCurrentLocationValid(item))
                {
                    GenerateItemLocations(item);
                }
            }

            // Remains true only if every item is skipped as locked with a known position. In that
            // case the crossing pruning and the world-value refresh below are not run.
            Boolean bAllLocked = true;

            List<PointFloat> locationCountWhereVerticesOverlap = new List<PointFloat>(50);

            for (Int32 i = 0; i < m_iCountListItems; ++i)
            {
                ryeds bt = listItems[i];
                SeriesBaseXY am = bt.xkqks.m_objectRelated as SeriesBaseXY;

                // Skip titles whose locked location is already known
                if (am != null)
                {
                    // A locked auto-placed title that already has a stored axis position keeps it
                    // and adds no crossing points. Other series types are never skipped here.
                    if (am is PointLineSeriesBase)
                    {
                        PointLineSeriesBase pointLineSeries = am as PointLineSeriesBase;

                        if (pointLineSeries.m_title != null && pointLineSeries.m_title.m_bAutoPlacement && pointLineSeries.m_title.m_bLockAutoPosition)
                        {
                            if (pointLineSeries.m_title.xmiol != null && !Double.IsNaN(pointLineSeries.m_title.xmiol.xkqkv.X))
                            {
                                continue;
                            }
                        }
                    }
                    else if (am is PolygonSeries)
                    {
                        PolygonSeries ps = am as PolygonSeries;

                        if (ps.m_title != null && ps.m_title.m_bAutoPlacement && ps.m_title.m_bLockAutoPosition)
                        {
                            if (ps.m_title.xmiol != null && !Double.IsNaN(ps.m_title.xmiol.xkqkv.X))
                            {
                                continue;
                            }
                        }
                    }
                }

                bAllLocked = false;

                // The list lock is taken again here, which works because Monitor locks are
                // reentrant for the thread that already holds them in CalculateLocations.
                lock (listItems)
                {
                    lock (bt)
                    {
                        foreach (KeyValuePair<SeriesBaseXY, PointFloat[]> item1 in m_seriesLocationsInUi)
                        {
                            // The overlap check runs once for each cached series. Items with a
                            // single candidate are left alone so they keep at least one position.
                            if (m_bCheckSeriesDataOverlapping && bt.xkqkx != null && 1 < bt.xkqkx.Length)
                            {
                                RemoveLocationsOverlappingData(item1.Key, bt, item1.Value);
                            }

                            // Pairs are ordered, so each pair of series is intersected twice, and
                            // the work repeats for every non-locked item. IndexOf keeps each
                            // crossing point only once.
                            if (m_bSearchCrossingPoint)
                            {
                                // Search crossing point
                                foreach (KeyValuePair<SeriesBaseXY, PointFloat[]> item2 in m_seriesLocationsInUi)
                                {
                                    if (item1.Key != item2.Key)
                                    {
                                        foreach (PointFloat pf in GetCrossingPoints(item1.Value, item2.Value))
                                        {
                                            PointFloat crossValue = new PointFloat(pf.X, pf.Y);

                                            if (locationCountWhereVerticesOverlap.IndexOf(crossValue) < 0)
                                                locationCountWhereVerticesOverlap.Add(crossValue);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (bAllLocked)
                return;

            if (m_bSearchCrossingPoint && 0 < locationCountWhereVerticesOverlap.Count)
            {
                for (int i2 = 0; i2 < m_iCountListItems; i2++)
                {
                    ryeds bt = listItems[i2];

                    lock (bt)
                    {
                        RemoveLocationsNearCrossings(locationCountWhereVerticesOverlap, bt);

                        // RemoveLocationsNearCrossings never writes an empty array, so this branch
                        // is reached only by items whose candidate array was already empty.
                        if (bt.xkqkx != null && bt.xkqkx.Length < 1)
                        {
                            bt.bneyz();
                        }
                    }
                }
            }

            // World values are rebuilt for every item, because the pruning above may have replaced
            // the screen candidate arrays.
            for (int i = 0; i < m_iCountListItems; ++i)
            {
                // Update the helper data.
                UpdateLocationValues(listItems[i]);
            }
        }

        /// <summary>
        /// Generate general locations and calculate series locations in UI
        /// </summary>
        /// <param name="item">Item for which locations are generated</param>
        private void GenerateItemLocations(ryeds item)
        {
            // The item is reset through bneyz first, so if no candidates are produced it stays in
            // that reset state.
            item.bneyz();

            List<PointFloat> locationsFloat = null;

            // The first matching type wins. HighLowSeriesBase and SampleDataSeries use the
            // point-line path. An unmatched related object leaves the list null and the method
            // returns.
            if (item.xkqks.m_objectRelated is PointLineSeries)
            {
                locationsFloat = GetPointLineSeriesLocations(item, item.xkqks.m_objectRelated as PointLineSeries);
            }
            else if (item.xkqks.m_objectRelated is FreeformPointLineSeries)
            {
                locationsFloat = GetPointLineSeriesLocations(item, item.xkqks.m_objectRelated as FreeformPointLineSeries);
            }
            else if (item.xkqks.m_objectRelated is HighLowSeriesBase)
            {
                locationsFloat = GetPointLineSeriesLocations(item, item.xkqks.m_objectRelated as HighLowSeriesBase);
            }
            else if (item.xkqks.m_objectRelated is SampleDataSeries)
            {
                locationsFloat = GetPointLineSeriesLocations(item, item.xkqks.m_objectRelated as SampleDataSeries);
            }
            else if (item.xkqks.m_objectRelated is BarSeries)
            {
                locationsFloat = GetBarLocations(item, item.xkqks.m_objectRelated as BarSeries);
            }
            else if (item.xkqks.m_objectRelated is PolygonSeries)
            {
                locationsFloat = GetPolygonLocations(item, item.xkqks.m_objectRelated as PolygonSeries);
            }
            else if (item.xkqks.m_objectRelated is ConstantLine)
            {
                locationsFloat = GetConstantLineLocations(item, item.xkqks.m_objectRelated as ConstantLine);
            }
            else if (item.xkqks.m_objectRelated is Band)
            {
                locationsFloat = GetBandLocations(item, item.xkqks.m_objectRelated as Band);
            }
            else if (item.xkqks.m_objectRelated is LineCollection)
            {
                locationsFloat = GetLineCollectionLocations(item, item.xkqks.m_objectRelated as LineCollection);
            }
            else if (item.xkqks.m_objectRelated is BlockSeriesBase)
            {
                locationsFloat = GetBlockSeriesLocations(item, item.xkqks.m_objectRelated as BlockSeriesBase);
            }

            if (locationsFloat == null)
                return;

            Int32 locationsCountFloat = locationsFloat.Count;

            // Candidates are thinned with an integer step. For example, 230 candidates with a
            // maximum of 50 give a step of 230/50 = 4, which keeps indices 0, 4, …, 228, so 58
            // candidates remain. The result can therefore exceed the maximum.
            if ((Int32)m_uMaxLocationCandidates < locationsCountFloat)
            {
                Int32 maxLocationCandidates = (Int32)m_uMaxLocationCandidates;

                Int32 nDecimator = locationsCountFloat / maxLocationCandidates;

                if (nDecimator < 1)
                    nDecimator = 1;

                List<PointFloat> newLocationsFloat = new List<PointFloat>(maxLocationCandidates);

                for (Int32 i = 0; i < locationsCountFloat; i += nDecimator)
                {
                    newLocationsFloat.Add(locationsFloat[i]);
                }

                locationsFloat = newLocationsFloat;
            }

            Single textWidth = item.xkqks.m_rectFTextMeasured.Width;
            Single textHeight = item.xkqks.m_rectFTextMeasured.Height;

            locationsCountFloat = locationsFloat.Count;

            // Each candidate is treated as the centre of a text box of the measured size,
            // truncated to whole pixels. It is removed if that box overlaps any obstacle, and the
            // index steps back after each removal so no candidate is skipped.
            if (0 < locationsCountFloat && 0 < listItemsNonMovable.Count)
            {
                PointFloat firstLocationFloat = new PointFloat(locationsFloat[0].X, locationsFloat[0].Y);

                // Prune title locations which overlap with non-moveable values
                for (Int32 i = 0; i < locationsCountFloat; i++)
                {
                    RectangleRD rectCurrentTitleFloat =
                        new RectangleRD((Int32)(locationsFloat[i].X - textWidth / 2), (Int32)(locationsFloat[i].Y - textHeight / 2), (Int32)textWidth, (Int32)textHeight);

                    for (Int32 j = 0; j < listItemsNonMovable.Count; j++)
                    {
                        if (OverlapsNonMovable(rectCurrentTitleFloat, listItemsNonMovable[j]))
                        {
                            locationsFloat.RemoveAt(i);
                            i--;
                            locationsCountFloat--;
                            break;
                        }
                    }
                }

                // If every candidate hit an obstacle, the first candidate from before pruning is
                // restored, so an item that had candidates never ends with none.
                if (locationsCountFloat == 0)
                {
                    locationsFloat.Add(firstLocationFloat);
                }
            }

            // The array is swapped under the item lock because the sort, selection and drawing
            // read it while holding the same lock.
            lock (item)
            {
                item.xkqkx = locationsFloat.ToArray();
            }

            UpdateLocationValues(item);
        }

        private List<PointFloat> GetBlockSeriesLocations(ryeds item, BlockSeriesBase series)
        {
            return GetLineLocations(item, series, GetBlockSeriesPoints(series));
        }

        /// <summary>
        /// Converts each screen candidate into axis values at the same index, so xkqkw stays
        /// aligned with xkqkx. The owner check uses xmhzh, while the drawing code uses xmhzi.
        /// </summary>
        internal void UpdateLocationValues(ryeds item)
        {
            if (xmhzh == null || item == null)
                return;

            // World values are cleared before the lock, so an item without screen candidates is
            // left with null world values.
            item.xkqkw = null;

            lock (item)
            {
                if (item.xkqkx == null)
                    return;

                AxisY yAxis = item.xkqla;
                AxisX xAxis = item.xkqkz;

                // Without both axes the item is handed to bneyx and keeps no world values.
                if (yAxis == null || xAxis == null)
                {
                    item.bneyx();
                    return;
                }

                PointFloat[] locations = item.xkqkx;
                Int32 locationsCount = locations.Length;
                PointDouble2D[] worldValueLocations = new PointDouble2D[locationsCount];

                Single axisTop;
                Single axisHeight;
                yAxis.GetGraphSegmentTopAndHeight(out axisTop, out axisHeight);

                for (Int32 i = 0; i < locationsCount; i++)
                {
                    PointFloat location = locations[i];
                    Double xValue;

                    // X is truncated to an integer pixel before conversion, while Y goes through
                    // kwhvu with the Y axis graph segment's top and height.
                    xAxis.CoordToValue((Int32)location.X, out xValue, false, true);

                    worldValueLocations[i].X = xValue;
                    worldValueLocations[i].Y = yAxis.kwhvu(location.Y, axisTop, axisHeight);
                }

                item.xkqkw = worldValueLocations;
            }
        }

        /// <summary>
        /// Tests a candidate box against one obstacle. For a rotated obstacle the test uses edge
        /// intersections, otherwise an axis-aligned rectangle intersection.
        /// </summary>
        private bool OverlapsNonMovable(RectangleRD rect, BatchTextDrawItem item)
        {
            // The angle is reduced modulo 360. For example, 360 and 720 take the axis-aligned
            // path, while 45 and -90 take the rotated path.
            if (item.m_dAngle % 360d != 0d)
            {
                TitleBase title = item.m_titleRelated as TitleBase;

                if (title == null)
                    return false;

                // The obstacle's geometry comes from its title's stored rectangle xmioo, rotated
                // about that rectangle's centre, not from the item's own location.
                RectangleRD titleRect = title.xmioo;

                Single centerX = (titleRect.Left + titleRect.Right) / 2f;
                Single centerY = (titleRect.Top + titleRect.Bottom) / 2f;
                Single halfWidth = titleRect.Width / 2f;
                Single halfHeight = titleRect.Height / 2f;
                Double angle = MathRoutines.DegreesAsRadians(item.m_dAngle);

                // Corners of the rotated title
                PointFloat rotated = MathRoutines.inghp(new PointFloat(-halfWidth, -halfHeight), angle);
                PointFloat corner1 = new PointFloat(rotated.X + centerX, rotated.Y + centerY);
                rotated = MathRoutines.inghp(new PointFloat(-halfWidth, halfHeight), angle);
                PointFloat corner2 = new PointFloat(rotated.X + centerX, rotated.Y + centerY);
                rotated = MathRoutines.inghp(new PointFloat(halfWidth, -halfHeight), angle);
                PointFloat corner3 = new PointFloat(rotated.X + centerX, rotated.Y + centerY);
                rotated = MathRoutines.inghp(new PointFloat(halfWidth, halfHeight), angle);
                PointFloat corner4 = new PointFloat(rotated.X + centerX, rotated.Y + centerY);

                PointFloat topLeft = new PointFloat(rect.Left, rect.Top);
                PointFloat topRight = new PointFloat(rect.Right, rect.Top);
                PointFloat bottomLeft = new PointFloat(rect.Left, rect.Bottom);
                PointFloat bottomRight = new PointFloat(rect.Right, rect.Bottom);

                // Index i selects one edge of the candidate box: top, left, bottom or right. Index
                // j selects one edge of the rotated title: corner1 to corner3, corner1 to corner2,
                // corner3 to corner4, or corner2 to corner4.
                PointFloat[] rectEdgeStarts = new PointFloat[] { topLeft, topLeft, bottomLeft, topRight };
                PointFloat[] rectEdgeEnds = new PointFloat[] { topRight, bottomLeft, bottomRight, bottomRight };
                PointFloat[] titleEdgeStarts = new PointFloat[] { corner1, corner1, corner3, corner2 };
                PointFloat[] titleEdgeEnds = new PointFloat[] { corner3, corner2, corner4, corner4 };

                PointFloat intersection;

                // All 16 edge pairs are tried with inggs, and the first intersection reports an
                // overlap.
                for (Int32 i = 0; i < 4; i++)
                {
                    for (Int32 j = 0; j < 4; j++)
                    {
                        if (MathRoutines.inggs(rectEdgeStarts[i], rectEdgeEnds[i], titleEdgeStarts[j], titleEdgeEnds[j], out intersection))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            // On the axis-aligned path, an obstacle whose m_titleRelated is null never blocks a
            // candidate.
            if (item.m_titleRelated != null && rect.IntersectsWith((item.m_titleRelated as TitleBase).xmioo))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Draws each candidate as a filled box of the measured text size in the given colour. It
        /// goes through rdxsi when present, otherwise through m_rd, and disposes the draw data
        /// after each box.
        /// </summary>
        private void DrawLocationCandidates(ryeds item, ColorRD color)
        {
            lock (item)
            {
                for (Int32 i = 0; i < item.xkqkx.Length; i++)
                {
                    Single textWidth = item.xkqks.m_rectFTextMeasured.Width;
                    Single textHeight = item.xkqks.m_rectFTextMeasured.Height;

                    RectangleRD rect = new RectangleRD(item.xkqkx[i].X - textWidth / 2f, item.xkqkx[i].Y - textHeight / 2f, textWidth, textHeight);

                    if (xmhzi.rdxsi != null)
                    {
                        ryehh drawData = xmhzi.rdxsi.tdbqj(rect, 0d, color, color, 0d);
                        xmhzi.rdxsi.tdbpz(drawData, true);
                        DrawData.Dispose(drawData);
                    }
                    else
                    {
                        DrawData drawData = null;
                        xmhzi.m_rd.MakeRectangle(rect, 0d, color, color, ref drawData);
                        xmhzi.m_rd.DrawWithDrawData(drawData);
                        DrawData.Dispose(drawData);
                    }
                }
            }
        }

        /// <summary>
        /// Removes candidates near any crossing point from a working copy. The loop index steps
        /// back after each removal, and the item keeps its original array when every candidate
        /// would be removed.
        /// </summary>
        private void RemoveLocationsNearCrossings(List<PointFloat> crossingPoints, ryeds item)
        {
            if (item.xkqkx == null || item.xkqkx.Length < 1)
                return;

            List<PointFloat> locations = new List<PointFloat>(item.xkqkx);

            Int32 crossingCount = crossingPoints.Count;
            Int32 locationsCount = locations.Count;

            for (Int32 i = 0; i < crossingCount; i++)
            {
                for (Int32 j = 0; j < locationsCount; j++)
                {
                    if (!IsFarFromPoint(item, locations[j], crossingPoints[i]))
                    {
                        locations.RemoveAt(j);
                        locationsCount--;
                        j--;
                    }
                }
            }

            if (0 < locations.Count)
            {
                item.xkqkx = locations.ToArray();
            }
        }

        /// <summary>
        /// The zone is two text sizes on each side of the candidate. Example with text 40×10 and a
        /// crossing at (100,50): a candidate at (170,55) has dx 70 ≤ 80 and dy 5 ≤ 20, so it counts
        /// as near and is removed.
        /// </summary>
        private bool IsFarFromPoint(ryeds item, PointFloat location, PointFloat point)
        {
            Single textWidth = item.xkqks.m_rectFTextMeasured.Width;
            Single textHeight = item.xkqks.m_rectFTextMeasured.Height;

            if (location.X - 2f * textWidth <= point.X && point.X <= location.X + 2f * textWidth &&
                location.Y - 2f * textHeight <= point.Y && point.Y <= location.Y + 2f * textHeight)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Treats both arrays as polylines made of consecutive points. Arrays with fewer than two
        /// points produce no segments and no crossings.
        /// </summary>
        private List<PointFloat> GetCrossingPoints(PointFloat[] points1, PointFloat[] points2)
        {
            List<PointFloat> crossingPoints = new List<PointFloat>(50);
            PointFloat intersection;

            Int32 lastIndex1 = points1.Length - 1;
            Int32 lastIndex2 = points2.Length - 1;

            for (Int32 i = 0; i < lastIndex1; i++)
            {
                PointFloat start1 = new PointFloat(points1[i].X, points1[i].Y);
                PointFloat end1 = new PointFloat(points1[i + 1].X, points1[i + 1].Y);

                for (Int32 j = 0; j < lastIndex2; j++)
                {
                    PointFloat start2 = new PointFloat(points2[j].X, points2[j].Y);
                    PointFloat end2 = new PointFloat(points2[j + 1].X, points2[j + 1].Y);

                    // Skip segments whose bounds do not meet
                    if (start1.X < start2.X && start1.X < end2.X && end1.X < start2.X && end1.X < end2.X)
                        continue;
                    // Together with the X test above, segment pairs whose coordinate ranges do not
                    // overlap are rejected before the exact intersection test.
                    if (start1.Y < start2.Y && start1.Y < end2.Y && end1.Y < start2.Y && end1.Y < end2.Y)
                        continue;
                    if (start2.X < start1.X && end2.X < start1.X && start2.X < end1.X && end2.X < end1.X)
                        continue;
                    if (start2.Y < start1.Y && end2.Y < start1.Y && start2.Y < end1.Y && end2.Y < end1.Y)
                        continue;

                    // Each intersection found is stored once, using value equality through
                    // IndexOf.
                    if (MathRoutines.inggs(start1, end1, start2, end2, out intersection))
                    {
                        PointFloat crossValue = new PointFloat(intersection.X, intersection.Y);

                        if (crossingPoints.IndexOf(crossValue) < 0)
                            crossingPoints.Add(crossValue);
                    }
                }
            }

            return crossingPoints;
        }

        /// <summary>
        /// Produces a grid of candidate centres inside the band, spaced a quarter of the rotated
        /// text's bounding size, so rotated titles are fitted by their axis-aligned extent.
        /// </summary>
        private List<PointFloat> GetBandLocations(ryeds item, Band band)
        {
            Double angle = MathRoutines.DegreesAsRadians(item.xkqks.m_dAngle % 360d);
            Single textWidth = item.xkqks.m_rectFTextMeasured.Width;
            Single textHeight = item.xkqks.m_rectFTextMeasured.Height;

            List<PointFloat> locationsFloat = new List<PointFloat>(100);

            // With a 40×10 text rotated by 90 degrees, the rotated corners span 10 by 40, and the
            // grid uses that size.
            PointFloat[] corners = new PointFloat[]
            {
                MathRoutines.Rotate(new PointFloat(-textWidth / 2f, -textHeight / 2f), angle),
                MathRoutines.Rotate(new PointFloat(textWidth / 2f, -textHeight / 2f), angle),
                MathRoutines.Rotate(new PointFloat(textWidth / 2f, textHeight / 2f), angle),
                MathRoutines.Rotate(new PointFloat(-textWidth / 2f, textHeight / 2f), angle)
            };

            Single maxX = Single.MinValue;
            Single minX = Single.MaxValue;
            Single maxY = Single.MinValue;
            Single minY = Single.MaxValue;

            for (Int32 i = 0; i < corners.Length; i++)
            {
                if (corners[i].X > maxX) maxX = corners[i].X;
                if (corners[i].X < minX) minX = corners[i].X;
                if (corners[i].Y > maxY) maxY = corners[i].Y;
                if (corners[i].Y < minY) minY = corners[i].Y;
            }

            // Size of the rotated title
            textWidth = maxX - minX;
            textHeight = maxY - minY;

            Int32 borderWidth = (Int32)band.m_dBorderWidth;

            // A band bound to the X axis uses every rectangle in xmiot and xmiou, inset by the
            // border width. Any other binding uses the single rectangle xmiov without an inset.
            if (band.m_enumBinding == AxisBinding.XAxis)
            {
                List<RectangleRD> rects = new List<RectangleRD>();
                rects.AddRange(band.xmiot);
                rects.AddRange(band.xmiou);

                foreach (RectangleRD rect in rects)
                {
                    if (0f < rect.Width && 0f < rect.Height)
                    {
                        Int32 left = (Int32)rect.Left + borderWidth;
                        Int32 top = (Int32)rect.Top + borderWidth;
                        Int32 right = (Int32)rect.Right - borderWidth;
                        Int32 bottom = (Int32)rect.Bottom - borderWidth;

                        // Example: a rectangle from x 0 to 100 with text width 40 gives centres at
                        // x = 20, 30, …, 70, six columns, each repeated down the height in
                        // quarter-height steps.
                        for (Single x = left + textWidth / 2f; x < right - textWidth / 2f; x += textWidth / 4f)
                        {
                            for (Single y = top + textHeight / 2f; y < bottom - textHeight / 2f; y += textHeight / 4f)
                            {
                                locationsFloat.Add(new PointFloat(x, y));
                            }
                        }
                    }
                }
            }
            else if (0f < band.xmiov.Width && 0f < band.xmiov.Height)
            {
                Int32 left = (Int32)band.xmiov.Left;
                Int32 top = (Int32)band.xmiov.Top;
                Int32 right = (Int32)band.xmiov.Right;
                Int32 bottom = (Int32)band.xmiov.Bottom;

                for (Single x = left + textWidth / 2f; x < right - textWidth / 2f; x += textWidth / 4f)
                {
                    for (Single y = top + textHeight / 2f; y < bottom - textHeight / 2f; y += textHeight / 4f)
                    {
                        locationsFloat.Add(new PointFloat(x, y));
                    }
                }
            }

            return locationsFloat;
        }

        /// <summary>
        /// Places one row of candidates just above the line and one just below it, spaced one text
        /// width apart across the plot area. All arithmetic uses integer pixels.
        /// </summary>
        private List<PointFloat> GetConstantLineLocations(ryeds item, ConstantLine line)
        {
            List<PointFloat> locationsFloat = new List<PointFloat>(50);

            RectangleRD lineRect = line.xmioo;

            Int32 textWidth = (Int32)item.xkqks.m_rectFTextMeasured.Width;
            Int32 textHeight = (Int32)item.xkqks.m_rectFTextMeasured.Height;

            // The right limit keeps half a text width inside the right margin. top and bottom are
            // margins pulled in by a full text height.
            Int32 right = xmhzi.rdxkc - xmhzi.m_viewXY.m_iMarginRight - textWidth / 2;
            Int32 top = xmhzi.m_viewXY.m_iMarginTop + textHeight;
            Int32 bottom = xmhzi.rdxkb - xmhzi.m_viewXY.m_iMarginBottom - textHeight;

            // Example with text height 10 and top margin 20: top is 30, and a line whose top is at
            // 100 fits above when 100 lies between 30 and bottom + 10.
            Boolean bFitsAbove = top < lineRect.Top && lineRect.Top < bottom + textHeight;
            Boolean bFitsBelow = top - textHeight < lineRect.Bottom && lineRect.Bottom < bottom;

            // Candidate centres sit half a text height outside the line. For a line top at 100 and
            // height 10, the centre is at 95 and the box spans 90 to 100.
            Int32 yAbove = (Int32)lineRect.Top - textHeight / 2;
            Int32 yBelow = (Int32)lineRect.Bottom + textHeight / 2;

            if (bFitsAbove)
            {
                for (Int32 x = xmhzi.m_viewXY.m_iMarginLeft + textWidth / 2; x < right; x += textWidth)
                {
                    locationsFloat.Add(new PointFloat(x, yAbove));
                }
            }

            if (bFitsBelow)
            {
                for (Int32 x = xmhzi.m_viewXY.m_iMarginLeft + textWidth / 2; x < right; x += textWidth)
                {
                    locationsFloat.Add(new PointFloat(x, yBelow));
                }
            }

            return locationsFloat;
        }

        /// <summary>
        /// Scans each rectangle in xmiyg, limited to the graph rectangle, in one-text-size steps,
        /// and keeps positions where the whole text box lies inside the polygon outline xmiyl.
        /// </summary>
        private List<PointFloat> GetPolygonLocations(ryeds item, PolygonSeries polygon)
        {
            List<PointFloat> locationsFloat = new List<PointFloat>((Int32)m_uMaxLocationCandidates);

            Single textWidth = item.xkqks.m_rectFTextMeasured.Width;
            Single textHeight = item.xkqks.m_rectFTextMeasured.Height;

            Single left = xmhzi.m_viewXY.m_iMarginLeft;
            // right and bottom are reduced by a full text size because x and y here are the text
            // box's top-left corner, not its centre.
            Single right = xmhzi.rdxkc - xmhzi.m_viewXY.m_iMarginRight - textWidth;
            Single top = xmhzi.m_viewXY.m_iMarginTop;
            Single bottom = xmhzi.rdxkb - xmhzi.m_viewXY.m_iMarginBottom - textHeight;

            PointFloat corner = new PointFloat();

            RectangleRD graphRect = polygon.xmiaq.xmjos.cunxg;

            foreach (RectangleRD rect in polygon.xmiyg)
            {
                // The rectangle is intersected with the graph rectangle, and rectangles narrower
                // or shorter than one pixel are skipped.
                rect.Intersect(graphRect);

                if (rect.Width < 1f || rect.Height < 1f)
                    continue;

                for (Single x = rect.Left + textWidth / 2f; x < rect.Right - textWidth; x += textWidth)
                {
                    if (x < left || right < x)
                        continue;

                    for (Single y = rect.Top + textHeight / 2f; y < rect.Bottom - textHeight; y += textHeight)
                    {
                        if (y < top || bottom < y)
                            continue;

                        // All four corners of the title must be inside the polygon
                        corner.X = x;
                        corner.Y = y;
                        if (!MathRoutines.inghe(corner, polygon.xmiyl))
                            continue;

                        corner.X = x + textWidth;
                        if (!MathRoutines.inghe(corner, polygon.xmiyl))
                            continue;

                        corner.Y = y + textHeight;
                        if (!MathRoutines.inghe(corner, polygon.xmiyl))
                            continue;

                        corner.X = x;
                        if (!MathRoutines.inghe(corner, polygon.xmiyl))
                            continue;

                        // Candidates are stored as centres, half a text size from the tested
                        // top-left corner.
                        locationsFloat.Add(new PointFloat(x + textWidth / 2f, y + textHeight / 2f));
                    }
                }
            }

            return locationsFloat;
        }

        /// <summary>
        /// For each bar rectangle whose centre X lies within the plot area, stacks candidates at
        /// the bar's mid X. They start half a text height below the bar bottom and step up one text
        /// height.
        /// </summary>
        private List<PointFloat> GetBarLocations(ryeds item, BarSeries series)
        {
            List<PointFloat> locationsFloat = new List<PointFloat>(50);

            Single textHeight = item.xkqks.m_rectFTextMeasured.Height;

            Int32 locationsCount = series.xmipi.gcdkn.Count;

            for (Int32 loc = 0; loc < locationsCount; loc++)
            {
                RectangleRD rect = series.xmipi.gcdkn[loc];

                Single midX = (rect.Left + rect.Right) / 2;

                if (midX < xmhzi.m_viewXY.m_iMarginLeft || xmhzi.rdxkc - xmhzi.m_viewXY.m_iMarginRight < midX)
                    continue;

                // Example: a bar from y 100 to 160 with text height 20 gives y = 170, 150, 130,
                // 110 and 90, and stops because 70 is not above 80. Positions outside the vertical
                // margins are then dropped.
                for (Single y = rect.Bottom + textHeight / 2; y > rect.Top - textHeight; y -= textHeight)
                {
                    if (y < xmhzi.m_viewXY.m_iMarginTop + textHeight / 2 || xmhzi.rdxkb - xmhzi.m_viewXY.m_iMarginBottom - textHeight / 2 < y)
                        continue;

                    locationsFloat.Add(new PointFloat(midX, y));
                }
            }

            return locationsFloat;
        }

        private List<PointFloat> GetPointLineSeriesLocations(ryeds item, PointLineSeriesBase series)
        {
            return GetLineLocations(item, series, GetSeriesPoints(series));
        }

        /// <summary>
        /// Turns series screen points into candidate label centres. It returns null when there are
        /// no points, which makes GenerateItemLocations leave the item reset. Non-empty points also
        /// replace the series' entry in m_seriesLocationsInUi.
        /// </summary>
        private List<PointFloat> GetLineLocations(
                ryeds item, 
                SeriesBaseXY series,
                PointFloat[] points)
        {
            if (points == null)
            {
                return null;
            }

            List<PointFloat> locationsFloat = new List<PointFloat>(2000);

            Single textHeight = item.xkqks.m_rectFTextMeasured.Height;
            Single textWidth = item.xkqks.m_rectFTextMeasured.Width;
            // These bounds are the plot area shrunk by half the text size, so a centre inside them
            // keeps the whole box inside the plot.
            Single marginLeftGDI = xmhzi.m_viewXY.m_iMarginLeft + textWidth / 2;
            Single marginRightGDI = xmhzi.rdxkc - xmhzi.m_viewXY.m_iMarginRight - textWidth / 2;
            Single marginTopGDI = xmhzi.m_viewXY.m_iMarginTop + textHeight / 2;
            Single marginBottomGDI = xmhzi.rdxkb - xmhzi.m_viewXY.m_iMarginBottom - textHeight / 2;

            if (points != null && points.Length > 0)
            {
                // More than 500 points switches from interpolated sampling to the four corner
                // positions around each point.
                Boolean bManyPoints = 500 < points.Length;
                Int32 lastIndex = points.Length - 1;

                Single xPosPrev = Single.MaxValue;
                Single yPosPrev = Single.MaxValue;

                // The last point is never used as a base, because candidate generation reads the
                // following point.
                for (Int32 locationIndex = 0; locationIndex < lastIndex; locationIndex++)
                {
                    Single xPos = points[locationIndex].X;
                    Single yPos = points[locationIndex].Y;

                    // A point within 2 pixels on both axes of the last point used is skipped.
                    // Example: from (10,10), (11,11) is skipped and (13,10) is used. The MaxValue
                    // start ensures the first point is always used.
                    if (!(Math.Abs(xPosPrev - xPos) < 2 && Math.Abs(yPosPrev - yPos) < 2))
                    {
                        AddCandidateLocations(bManyPoints, ref locationsFloat, points, textHeight, textWidth,
                            marginLeftGDI, marginRightGDI, marginTopGDI, marginBottomGDI, locationIndex);

                        xPosPrev = xPos;
                        yPosPrev = yPos;
                    }
                }

                // If no candidate survived, the first point strictly inside the plot area, with a
                // full text size of clearance, becomes the only candidate. If there is no such
                // point, the list stays empty.
                if (locationsFloat.Count < 1)
                {
                    // Add at least one location inside the graph.
                    for (Int32 locationIndex = 0, countLocations = points.Length; locationIndex < countLocations; locationIndex++)
                    {
                        Single x = points[locationIndex].X;
                        Single y = points[locationIndex].Y;

                        if (xmhzi.m_viewXY.m_iMarginLeft < x &&
                            x < xmhzi.rdxkc - xmhzi.m_viewXY.m_iMarginRight - textWidth &&
                            xmhzi.m_viewXY.m_iMarginTop + textHeight < y &&
                            y < xmhzi.rdxkb - xmhzi.m_viewXY.m_iMarginBottom - textHeight)
                        {
                            locationsFloat.Add(new PointFloat(x, y));
                            break;
                        }
                    }
                }

                // Save data for series locating
                lock (m_seriesLocationsInUi)
                {
                    // The cached entry is replaced rather than added, because Dictionary.Add
                    // throws on a duplicate key.
                    if (m_seriesLocationsInUi.ContainsKey(series))
                        m_seriesLocationsInUi.Remove(series);
                    m_seriesLocationsInUi.Add(series, points);
                }
            }

            return locationsFloat;
        }

        /// <summary>
        /// Same scheme as GetLineLocations, but the points come in pairs, one pair for each
        /// separate segment.
        /// </summary>
        private List<PointFloat> GetLineCollectionLocations(ryeds item, LineCollection series)
        {
            PointFloat[] locations = GetSeriesPoints(series);

            if (locations == null)
                return null;

            List<PointFloat> locationsFloat = new List<PointFloat>(2000);

            Single textHeight = item.xkqks.m_rectFTextMeasured.Height;
            Single textWidth = item.xkqks.m_rectFTextMeasured.Width;
            Single marginLeftGDI = xmhzi.m_viewXY.m_iMarginLeft + textWidth / 2;
            Single marginRightGDI = xmhzi.rdxkc - xmhzi.m_viewXY.m_iMarginRight - textWidth / 2;
            Single marginTopGDI = xmhzi.m_viewXY.m_iMarginTop + textHeight / 2;
            Single marginBottomGDI = xmhzi.rdxkb - xmhzi.m_viewXY.m_iMarginBottom - textHeight / 2;

            if (locations != null && locations.Length > 0)
            {
                Boolean bManyPoints = 500 < locations.Length;
                Int32 lastIndex = locations.Length - 1;

                Single xPosPrev = Single.MaxValue;
                Single yPosPrev = Single.MaxValue;

                // Each segment is a pair of points
                for (Int32 locationIndex = 0; locationIndex < lastIndex; locationIndex += 2)
                {
                    // Only segment start points at even indices are used as bases. Candidate
                    // generation reads each segment's end point as the next point.
                    Single xPos = locations[locationIndex].X;
                    Single yPos = locations[locationIndex].Y;

                    if (!(Math.Abs(xPosPrev - xPos) < 2 && Math.Abs(yPosPrev - yPos) < 2))
                    {
                        AddCandidateLocations(bManyPoints, ref locationsFloat, locations, textHeight, textWidth,
                            marginLeftGDI, marginRightGDI, marginTopGDI, marginBottomGDI, locationIndex);

                        xPosPrev = xPos;
                        yPosPrev = yPos;
                    }
                }

                if (locationsFloat.Count < 1)
                {
                    // Add at least one location inside the graph.
                    for (Int32 locationIndex = 0, countLocations = locations.Length; locationIndex < countLocations; locationIndex++)
                    {
                        Single x = locations[locationIndex].X;
                        Single y = locations[locationIndex].Y;

                        if (xmhzi.m_viewXY.m_iMarginLeft < x &&
                            x < xmhzi.rdxkc - xmhzi.m_viewXY.m_iMarginRight - textWidth &&
                            xmhzi.m_viewXY.m_iMarginTop + textHeight < y &&
                            y < xmhzi.rdxkb - xmhzi.m_viewXY.m_iMarginBottom - textHeight)
                        {
                            locationsFloat.Add(new PointFloat(x, y));
                            break;
                        }
                    }
                }

                // Save data for series locating
                lock (m_seriesLocationsInUi)
                {
                    if (m_seriesLocationsInUi.ContainsKey(series))
                        m_seriesLocationsInUi.Remove(series);
                    m_seriesLocationsInUi.Add(series, locations);
                }
            }

            return locationsFloat;
        }

        /// <summary>
        /// Builds screen points for a block series from the data indices spanning the X axis
        /// minimum and maximum. When xmirc is false, each index becomes one point.
        /// </summary>
        private PointFloat[] GetBlockSeriesPoints(BlockSeriesBase series)
        {
            if (series.xmirc)
            {
                if (series.xmiqf != null)
                {
                    // When xmirc is true, each data row gives two points, from columns 0,1 and
                    // from columns 2,3. Example: indices 3 to 5 give 3 rows and 6 points.
                    Int32 nFirstIndex = series.pplwz(series.xmiaq.m_dMinimum);
                    Int32 nLastIndex = series.pplwz(series.xmiaq.m_dMaximum);

                    PointFloat[] points = new PointFloat[(nLastIndex - nFirstIndex + 1) * 2];
                    Int32 nPointIndex = 0;

                    for (Int32 i = nFirstIndex; i <= nLastIndex; i++)
                    {
                        points[nPointIndex].X = series.xmiaq.fpfkv(series.xmiqf[i, 0], false, null);
                        points[nPointIndex].Y = series.xmiar.kwhvt(series.xmiqf[i, 1]);
                        nPointIndex++;

                        points[nPointIndex].X = series.xmiaq.fpfkv(series.xmiqf[i, 2], false, null);
                        points[nPointIndex].Y = series.xmiar.kwhvt(series.xmiqf[i, 3]);
                        nPointIndex++;
                    }

                    return points;
                }
            }
            else
            {
                Int32 nSegment;
                Int32 nUnused1;
                Int32 nUnused2;

                Int32 nFirstIndex = series.rcgye(series.xmiaq.m_dMinimum, out nSegment, out nUnused1);
                Int32 nLastIndex = series.rcgye(series.xmiaq.m_dMaximum, out nUnused1, out nUnused2);

                // For LiteFreeformLineSeries, the end index is xmilq - 1 instead of the position
                // of the axis maximum.
                if (series is LiteFreeformLineSeries)
                {
                    nLastIndex = series.xmilq - 1;
                }

                PointFloat[] points = new PointFloat[nLastIndex - nFirstIndex + 1];
                Int32 nPointIndex = 0;
                Int32 nPosition = series.xmire[nFirstIndex];

                for (Int32 i = nFirstIndex; i <= nLastIndex; i++)
                {
                    points[nPointIndex].X = series.xmiaq.fpfkv(series.rcgyi(i), false, null);

                    Double yValue;
                    if (!series.pplwh(i, ref nSegment, ref nPosition, out yValue))
                        break;

                    points[nPointIndex].Y = series.xmiar.kwhvt(yValue);
                    nPointIndex++;
                }

                return points;
            }

            // Reached only when xmirc is true and xmiqf is null.
            return null;
        }

        /// <summary>
        /// Returns null when the view, the Y axis list or either of the series' axes is missing.
        /// For other series, it also returns null when the series' Y axis is not in the view's
        /// list.
        /// </summary>
        private PointFloat[] GetSeriesPoints(SeriesBaseXY series)
        {
            if (xmhzi == null ||
                xmhzi.m_viewXY == null ||
                xmhzi.m_viewXY.m_listYAxes == null ||
                series.xmiaq == null || series.xmiar == null)
            {
                return null;
            }

            // Each line segment contributes its A end and then its B end, so retPoints holds two
            // points per segment for bkiys to convert. The pair layout is what the even-index
            // loops in the line collection code rely on.
            if (series is LineCollection)
            {
                LineCollection ss = series as LineCollection;
                IList<SegmentLine> workLineSegments = ss.m_aLineSegments;
                Int32 countLineSegments = workLineSegments.Count;

                PointDouble2D[] axisPtList = new PointDouble2D[2 * countLineSegments];
                Single axisTop;
                Single axisHeight;

                for (Int32 i = 0; i < countLineSegments; i++)
                {
                    axisPtList[i * 2].X = workLineSegments[i].AX;
                    axisPtList[i * 2].Y = workLineSegments[i].AY;

                    axisPtList[i * 2 + 1].X = workLineSegments[i].BX;
                    axisPtList[i * 2 + 1].Y = workLineSegments[i].BY;
                }

                ss.xmiar.GetGraphSegmentTopAndHeight(out axisTop, out axisHeight);

                PointFloat[] retPoints = null;
                xmhzi.ViewXY.bkiys(
                        0,
                        axisPtList,
                        axisTop,
                        axisHeight,
                        ss.xmiaq.m_dMinimum,
                        ss.xmiaq.m_dMaximum,
                        ss.xmiaq,
                        ss.xmiar,
                        ref retPoints);

                return retPoints;
            }

            if (xmhzi.m_viewXY.m_listYAxes.IndexOf(series.xmiar) < 0)
            {
                return null;
            }

            FreeformPointLineSeries freeform = null;
            PointLineSeries pointLine = null;
            if (series is PointLineSeries)
                pointLine = series as PointLineSeries;
            else if (series is FreeformPointLineSeries)
                freeform = series as FreeformPointLineSeries;

            // Series other than LineCollection are treated as PointLineSeriesBase from here on.
            var pointLineSeriesBase = series as PointLineSeriesBase;

            // Store the drawing state of the series
            Double dStateSearchValue = pointLineSeriesBase.xmixj;
            Int32 nStateSearchStartIndex = pointLineSeriesBase.xmird;

            Int32 nStateFreeformIndex = 0;
            Int32 nStatePointLineIndex = 0;
            Int32 nStatePointLineNextPointIndex = 0;

            Double dPrevDataPointStateX = pointLineSeriesBase.xmiwq;
            Int32 nStateIndex1 = pointLineSeriesBase.xmiwo;
            Int32 nStateIndex2 = pointLineSeriesBase.xmiwp;
            Int32 nStateMaxIndex = pointLineSeriesBase.xmiwt;

            if (freeform != null)
            {
                nStateFreeformIndex = freeform.xmirt;
                freeform.xmirt = 0;
            }

            if (pointLine != null)
            {
                nStatePointLineIndex = pointLine.xmixp;
                nStatePointLineNextPointIndex = pointLine.xmixq;
                pointLine.xmixp = 0;
                pointLine.xmixq = 0;
            }

            // The search and index fields are set to -1 or to the X axis minimum before generating
            // points and are put back afterwards. This leaves those fields of the series as they
            // were before the call.
            pointLineSeriesBase.xmird = -1;
            pointLineSeriesBase.xmixj = pointLineSeriesBase.xmiaq.m_dMinimum;
            pointLineSeriesBase.xmiwt = -1;
            pointLineSeriesBase.xmiwq = pointLineSeriesBase.xmiaq.m_dMinimum;

            PointFloat[] points = null;

            // High-low series return two point arrays, and the second is appended after the first
            // when it is present.
            if (pointLineSeriesBase is HighLowSeriesBase)
            {
                PointFloat[] points1 = null;
                Int32[] resultIndices = null;

                points = (pointLineSeriesBase as HighLowSeriesBase).velcr(
                    pointLineSeriesBase.xmiaq.m_dMinimum, 
                    pointLineSeriesBase.xmiaq.m_dMaximum,
                    xmhzi.rdxkc, 
                    xmhzi.m_viewXY.m_iMarginLeft, 
                    xmhzi.m_viewXY.m_iMarginRight,
                    0,
                    pointLineSeriesBase.xmiaq.m_dMinimum, 
                    1,
                    out points1, 
                    0d, 
                    out resultIndices);

                if (points1 != null)
                {
                    PointFloat[] listTemp = new PointFloat[points.Length + points1.Length];
                    System.Array.Copy(points, listTemp, points.Length);
                    System.Array.Copy(points1, 0, listTemp, points.Length, points1.Length);

                    points = listTemp;
                }
            }
            else
            {
                // Other series return a list of point arrays, which is flattened in order. A null
                // list gives an empty array.
                List<Int32[]> resultIndexPairs = null;
                List<PointFloat[]> points1 = pointLineSeriesBase.tsvjv(
                    pointLineSeriesBase.xmiaq.m_dMinimum, 
                    pointLineSeriesBase.xmiaq.m_dMaximum,
                    xmhzi.rdxkc, 
                    xmhzi.m_viewXY.m_iMarginLeft, 
                    xmhzi.m_viewXY.m_iMarginRight,
                    0,
                    pointLineSeriesBase.xmiaq.m_dMinimum, 
                    1,
                    (Double)pointLineSeriesBase.xmixl,
                    false,
                    out resultIndexPairs, false);

                List<PointFloat> tempPoints = new List<PointFloat>();

                if (points1 != null)
                {
                    foreach (PointFloat[] pointFloats in points1)
                    {
                        tempPoints.AddRange(pointFloats);
                    }
                }

                points = tempPoints.ToArray();
            }

            // Restore the drawing state of the series
            if (freeform != null)
                freeform.xmirt = nStateFreeformIndex;

            if (pointLine != null)
            {
                pointLine.xmixp = nStatePointLineIndex;
                pointLine.xmixq = nStatePointLineNextPointIndex;
            }

            pointLineSeriesBase.xmixj = dStateSearchValue;
            pointLineSeriesBase.xmird = nStateSearchStartIndex;
            pointLineSeriesBase.xmiwo = nStateIndex1;
            pointLineSeriesBase.xmiwp = nStateIndex2;
            pointLineSeriesBase.xmiwt = nStateMaxIndex;
            pointLineSeriesBase.xmiwq = dPrevDataPointStateX;

            return points;
        }

        /// <summary>
        /// For dense data, proposes four label centres around a single point. A candidate is kept
        /// only if the box lies entirely above both neighbouring points or entirely below them,
        /// stays inside the margins and does not cover nearby data.
        /// </summary>
        private static void AddCandidateLocations(
                Boolean bManyPoints,
                ref List<PointFloat> locationsFloat, 
                PointFloat[] locations,
                Single textHeight,
                Single textWidth,
                Single marginLeftGDI,
                Single marginRightGDI,
                Single marginTopGDI,
                Single marginBottomGDI,
                Int32 locationIndex)
        {
            if (!bManyPoints)
            {
                AddInterpolatedCandidateLocations(ref locationsFloat, locations, textHeight, textWidth,
                    marginLeftGDI, marginRightGDI, marginTopGDI, marginBottomGDI, locationIndex);
                return;
            }

            Single outerDistance = 1;

            PointFloat[] tpt = new PointFloat[4];

            Single x = locations[locationIndex].X;
            Single y = locations[locationIndex].Y;

            // Each candidate centre is offset by half the text size plus 1 pixel. Example: point
            // (100,50) with text 40×10 gives (79,44), whose box spans 59 to 99 and 39 to 49, with
            // its corner 1 pixel from the point.
            tpt[0] = new PointFloat(x - textWidth / 2 - outerDistance, y - textHeight / 2 - outerDistance);
            tpt[1] = new PointFloat(x - textWidth / 2 - outerDistance, y + textHeight / 2 + outerDistance);
            tpt[2] = new PointFloat(x + textWidth / 2 + outerDistance, y - textHeight / 2 - outerDistance);
            tpt[3] = new PointFloat(x + textWidth / 2 + outerDistance, y + textHeight / 2 + outerDistance);

            for (Int32 k = 0; k < 4; k++)
            {
                Single lx = tpt[k].X;
                Single ly = tpt[k].Y;

                // locationIndex > 0 is required because the neighbour before the point is read.
                if (marginLeftGDI <= lx && lx <= marginRightGDI && locationIndex > 0)
                {
                    bool bFits = false;

                    // Screen Y grows downward, so a candidate Y no greater than both neighbours
                    // lies above the local data. A candidate between the two neighbours is never
                    // added.
                    if (ly <= locations[locationIndex - 1].Y &&
                        ly <= locations[locationIndex + 1].Y)
                    {
                        if (marginTopGDI < ly - textHeight / 2 &&
                            ly - textHeight / 2 < marginBottomGDI)
                        {
                            bFits = !IntersectsData(locations, locationIndex, lx, ly, textWidth, textHeight);
                        }
                    }
                    else if (
                        locations[locationIndex - 1].Y <= ly &&
                        locations[locationIndex + 1].Y <= ly)
                    {
                        if (marginTopGDI < ly &&
                            ly < marginBottomGDI)
                        {
                            bFits = !IntersectsData(locations, locationIndex, lx, ly, textWidth, textHeight);
                        }
                    }

                    if (bFits)
                    {
                        locationsFloat.Add(tpt[k]);
                    }
                }
            }
        }

        /// <summary>
        /// For sparse data, samples positions along the segment from this point to the next, and
        /// tests the same four corner candidates at each sample.
        /// </summary>
        private static void AddInterpolatedCandidateLocations(
                ref List<PointFloat> locationsFloat,
                PointFloat[] locations,
                Single textHeight,
                Single textWidth,
                Single marginLeftGDI,
                Single marginRightGDI,
                Single marginTopGDI,
                Single marginBottomGDI,
                Int32 locationIndex)
        {
            if (locations.Length - 1 <= locationIndex)
                return;

            // Example: 20 points give 25 samples per segment, 3 points give 166.7, which is capped
            // at 100, and 400 points give 1.25, which is raised to 2. The caller only passes 500
            // points or fewer, so the early return is not reached from there.
            Single steps = 500f / locations.Length;

            if (steps < 1f)
                return;

            if (steps < 2f)
                steps = 2f;
            else if (100f < steps)
                steps = 100f;

            Single x0 = locations[locationIndex].X;
            Single y0 = locations[locationIndex].Y;
            Single x1 = locations[locationIndex + 1].X;
            Single y1 = locations[locationIndex + 1].Y;

            Single stepX = (x1 - x0) / steps;
            Single stepY = (y1 - y0) / steps;

            // Samples run at fractions step/steps from 0 up to but excluding 1, so the segment's
            // end point is sampled as the start of the next segment.
            for (Single step = 0f; step < steps; step++)
            {
                Single x = x0 + step * stepX;
                Single y = y0 + step * stepY;

                Single outerDistance = 1f;

                PointFloat[] tpt = new PointFloat[4];

                tpt[0] = new PointFloat(x - textWidth / 2 - outerDistance, y - textHeight / 2 - outerDistance);
                tpt[1] = new PointFloat(x - textWidth / 2 - outerDistance, y + textHeight / 2 + outerDistance);
                tpt[2] = new PointFloat(x + textWidth / 2 + outerDistance, y - textHeight / 2 - outerDistance);
                tpt[3] = new PointFloat(x + textWidth / 2 + outerDistance, y + textHeight / 2 + outerDistance);

                for (Int32 k = 0; k < 4; k++)
                {
                    Single lx = tpt[k].X;
                    Single ly = tpt[k].Y;

                    if (marginLeftGDI <= lx && lx <= marginRightGDI &&
                        marginTopGDI <= ly && ly <= marginBottomGDI &&
                        !IntersectsData(locations, locationIndex, lx, ly, textWidth, textHeight))
                    {
                        locationsFloat.Add(tpt[k]);
                    }
                }
            }
        }

        /// <summary>
        /// Scans the points on either side of the base index that fall within the box's X extent,
        /// and assumes X increases along the array. It reports an overlap when a point's Y lies
        /// inside the box or when the Y values seen so far span the whole box height.
        /// </summary>
        private static Boolean IntersectsData(
            PointFloat[] locations,
            Int32 locationIndex,
            Single valueCenterX,
            Single valueCenterY,
            Single valueRangeX,
            Single valueRangeY)
        {
            Single valueMin = Single.MaxValue;
            Single valueMax = Single.MinValue;

            Single valueX0 = valueCenterX - valueRangeX / 2;
            Single valueA0 = valueCenterY - valueRangeY / 2;
            Single valueB0 = valueCenterY + valueRangeY / 2;

            // Example: box centre (50,30), size 20×10, so the box runs from X 40 and from Y 25 to
            // 35. Points (45,20) and then (42,40) give a Y range of 20 to 40, which covers 25 to
            // 35, so the result is true.
            for (Int32 i = locationIndex - 1; i >= 0; i--)
            {
                if (locations[i].X < valueX0)
                    break;

                Single v = locations[i].Y;

                if (valueA0 <= v && v <= valueB0)
                {
                    return true;
                }

                if (v < valueMin)
                    valueMin = v;
                if (valueMax < v)
                    valueMax = v;

                if (valueMin <= valueA0 &&
                    valueB0 <= valueMax)
                {
                    return true;
                }
            }

            Int32 MaxLocations = locations.Length;

            Single valueX1 = valueCenterX + valueRangeX / 2;

            valueMin = Single.MaxValue;
            valueMax = Single.MinValue;

            // The forward scan restarts the Y range, so the two sides are judged separately, and
            // the point at the base index itself is never tested.
            for (Int32 i = locationIndex + 1; i < MaxLocations; i++)
            {
                if (locations[i].X > valueX1)
                    break;

                Single v = locations[i].Y;

                if (valueA0 <= v && v <= valueB0)
                {
                    return true;
                }

                if (v < valueMin)
                    valueMin = v;
                if (valueMax < v)
                    valueMax = v;

                if (valueMin <= valueA0 &&
                    valueB0 <= valueMax)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Filters an item's candidates against one series' cached points. Candidates whose box
        /// lies wholly outside the plot area are dropped, and the rest are tested against the
        /// series' visible line, points or segments.
        /// </summary>
        private void RemoveLocationsOverlappingData(SeriesBaseXY relAM, ryeds item, PointFloat[] points)
        {
            Single textWidth = item.xkqks.m_rectFTextMeasured.Width;
            Single textHeight = item.xkqks.m_rectFTextMeasured.Height;

            List<PointFloat> optimizedLocations = new List<PointFloat>(item.xkqkx);

            // If every candidate is removed, the original first candidate is put back so the item
            // keeps one position.
            PointFloat firstLocationFloat = new PointFloat(optimizedLocations[0].X, optimizedLocations[0].Y);

            Int32 count = optimizedLocations.Count;

            for (Int32 i = 0; i < count; i++)
            {
                RectangleRD rect = new RectangleRD(optimizedLocations[i].X - textWidth / 2f, optimizedLocations[i].Y - textHeight / 2f, textWidth, textHeight);

                if (!IsRectangleInGraph(rect))
                {
                    optimizedLocations.RemoveAt(i);
                    i--;
                    count--;
                    continue;
                }

                // For point-line series, a candidate hit by a line segment is dropped, and the
                // point test runs only if the line did not already remove it.
                if (relAM is PointLineSeriesBase)
                {
                    PointLineSeriesBase pointLineSeries = relAM as PointLineSeriesBase;
                    Boolean bRemoved = false;

                    if (pointLineSeries.m_bLineVisible)
                    {
                        for (Int32 j = 0, lastIndex = points.Length - 1; j < lastIndex; j++)
                        {
                            if (SegmentIntersectsRectangle(rect, points[j], points[j + 1]))
                            {
                                optimizedLocations.RemoveAt(i);
                                i--;
                                count--;
                                bRemoved = true;
                                break;
                            }
                        }
                    }

                    if (!bRemoved && pointLineSeries.m_bPointsVisible)
                    {
                        for (Int32 j = 0, lastIndex = points.Length - 1; j < lastIndex; j++)
                        {
                            if (rect.Contains(points[j].X, points[j].Y))
                            {
                                optimizedLocations.RemoveAt(i);
                                i--;
                                count--;
                                break;
                            }
                        }
                    }
                }
                else if (relAM is LineCollection)
                {
                    if ((relAM as LineCollection).m_bVisible)
                    {
                        // Line collections and block series are tested only on index pairs (0,1),
                        // (2,3), …, so the gap between separate segments is never treated as data.
                        for (Int32 j = 0, lastIndex = points.Length - 1; j < lastIndex; j += 2)
                        {
                            if (SegmentIntersectsRectangle(rect, points[j], points[j + 1]))
                            {
                                optimizedLocations.RemoveAt(i);
                                i--;
                                count--;
                                break;
                            }
                        }
                    }
                }
                else if (relAM is BlockSeriesBase && (relAM as BlockSeriesBase).m_bVisible)
                {
                    for (Int32 j = 0, lastIndex = points.Length - 1; j < lastIndex; j += 2)
                    {
                        if (SegmentIntersectsRectangle(rect, points[j], points[j + 1]))
                        {
                            optimizedLocations.RemoveAt(i);
                            i--;
                            count--;
                            break;
                        }
                    }
                }
            }

            if (optimizedLocations.Count < 1)
            {
                 optimizedLocations.Add(firstLocationFloat);
            }

            lock (item)
            {
                // The array is replaced only when something was removed, so readers holding the
                // old array see no change otherwise.
                if (optimizedLocations.Count != item.xkqkx.Length)
                {
                    item.xkqkx = optimizedLocations.ToArray();
                }
            }
        }

        /// <summary>
        /// First rejects segments lying wholly beyond one side of the box. It then accepts when
        /// either end point is inside, and otherwise tests the segment against all four box edges
        /// with inggs.
        /// </summary>
        private bool SegmentIntersectsRectangle(
                RectangleRD rect,
                PointFloat point,
                PointFloat prevPoint)
        {
            Single ax2 = rect.Left;
            Single ay2 = rect.Top;
            Single ax1 = rect.Right;
            Single ay1 = rect.Bottom;

            Single p1X = point.X;
            Single p1Y = point.Y;
            Single p2X = prevPoint.X;
            Single p2Y = prevPoint.Y;

            if (p1X < ax2 && p2X < ax2)
                return false;
            if (ax1 < p1X && ax1 < p2X)
                return false;
            if (p1Y < ay2 && p2Y < ay2)
                return false;
            if (ay1 < p1Y && ay1 < p2Y)
                return false;

            // If endpoint in rectangle..
            if (ax2 <= p1X && p1X <= ax1 &&
                ay2 <= p1Y && p1Y <= ay1)
                return true;

            // If endpoint in rectangle..
            if (ax2 <= p2X && p2X <= ax1 &&
                ay2 <= p2Y && p2Y <= ay1)
                return true;

            // None of endpoints in rectangle, examine each side of the rectangle

            PointFloat topLeft = new PointFloat(ax2, ay2);
            PointFloat topRight = new PointFloat(ax1, ay2);
            PointFloat bottomLeft = new PointFloat(ax2, ay1);
            PointFloat bottomRight = new PointFloat(ax1, ay1);
            PointFloat intersection;

            PointFloat segmentStart = new PointFloat(point.X, point.Y);
            PointFloat segmentEnd = new PointFloat(prevPoint.X, prevPoint.Y);

            if (MathRoutines.inggs(topLeft, topRight, segmentStart, segmentEnd, out intersection))
                return true;
            if (MathRoutines.inggs(topRight, bottomRight, segmentStart, segmentEnd, out intersection))
                return true;
            if (MathRoutines.inggs(bottomRight, bottomLeft, segmentStart, segmentEnd, out intersection))
                return true;
            if (MathRoutines.inggs(bottomLeft, topLeft, segmentStart, segmentEnd, out intersection))
                return true;

            // No intersection found.
            return false;
        }

        /// <summary>
        /// Rejects only a rectangle lying entirely beyond one edge of the plot area. Example with a
        /// left margin of 60: a rectangle ending at X 55 is rejected, while one spanning 40 to 80
        /// is accepted even though part of it is outside.
        /// </summary>
        private bool IsRectangleInGraph(RectangleRD rect)
        {
            // Assure X margins
            if (rect.Right < xmhzi.m_viewXY.m_iMarginLeft)
            {
                return false;
            }

            // Assure Y margins
            if (rect.Bottom < xmhzi.m_viewXY.m_iMarginTop)
            {
                return false;
            }

            if (xmhzi.rdxkb - xmhzi.m_viewXY.m_iMarginBottom < rect.Top)
            {
                return false;
            }

            // Assure X margins
            if (xmhzi.rdxkc - xmhzi.m_viewXY.m_iMarginRight < rect.Left)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The edges are inclusive, so a point exactly on a margin line counts as inside.
        /// </summary>
        private bool IsPointInGraph(PointFloat point)
        {
            // Assure X margins
            if (point.X < xmhzi.m_viewXY.m_iMarginLeft)
            {
                return false;
            }

            // Assure Y margins
            if (point.Y < xmhzi.m_viewXY.m_iMarginTop)
            {
                return false;
            }

            if (xmhzi.rdxkb - xmhzi.m_viewXY.m_iMarginBottom < point.Y)
            {
                return false;
            }

            // Assure X margins
            if (xmhzi.rdxkc - xmhzi.m_viewXY.m_iMarginRight < point.X)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The rectangle is centred on the item's location, with every value truncated to Int32.
        /// </summary>
        private RectangleRD GetTextRectangle(BatchTextDrawItem item)
        {
            return new RectangleRD(
                    (Int32)(item.m_pnLocation.X - item.m_rectFTextMeasured.Width / 2),
                    (Int32)(item.m_pnLocation.Y - item.m_rectFTextMeasured.Height / 2),
                    (Int32)(item.m_rectFTextMeasured.Width),
                    (Int32)(item.m_rectFTextMeasured.Height));
        }

        private static RectangleRD GetTitleRectangle(TitleBase title)
        {
            return title.xmioo;
        }

        /// <summary>
        /// Centres the measured text box on the point returned by bneza, with all values truncated
        /// to whole pixels.
        /// </summary>
        private RectangleRD GetCurrentRectangle(ryeds item)
        {
            PointFloat pnLocation = item.bneza();

            var valueX = (Int32)(pnLocation.X - item.xkqks.m_rectFTextMeasured.Width / 2);
            var valueY = (Int32)(pnLocation.Y - item.xkqks.m_rectFTextMeasured.Height / 2);

            return new RectangleRD(valueX, valueY,
                (Int32)(item.xkqks.m_rectFTextMeasured.Width),
                (Int32)(item.xkqks.m_rectFTextMeasured.Height));
        }

        /// <summary>
        /// Same as GetCurrentRectangle, but centred on candidate i as returned by bnezb.
        /// </summary>
        private RectangleRD GetLocationRectangle(ryeds item, Int32 i)
        {
            PointFloat pnLocation = item.bnezb(i);

            var valueX = (Int32)(pnLocation.X - item.xkqks.m_rectFTextMeasured.Width / 2);
            var valueY = (Int32)(pnLocation.Y - item.xkqks.m_rectFTextMeasured.Height / 2);

            return new RectangleRD(valueX, valueY,
                (Int32)(item.xkqks.m_rectFTextMeasured.Width),
                (Int32)(item.xkqks.m_rectFTextMeasured.Height));
        }

        /// <summary>
        /// Reports whether an item can keep a position without regeneration. When it does, it sets
        /// the current world value and index to the first candidate whose box reaches the plot
        /// area.
        /// </summary>
        private Boolean IsCurrentLocationValid(ryeds item)
        {
            Boolean bSeriesTitleAutoPositionFl = false;

            SeriesTitle seriesTitle = item.xkqks.m_titleRelated as SeriesTitle;

            if (seriesTitle != null)
            {
                bSeriesTitleAutoPositionFl = seriesTitle.m_bAutoPlacement && seriesTitle.m_bLockAutoPosition;
            }
            else if (item.xkqks.m_titleRelated is PolygonSeriesTitle)
            {
                PolygonSeriesTitle polygonTitle = item.xkqks.m_titleRelated as PolygonSeriesTitle;
                bSeriesTitleAutoPositionFl = polygonTitle.m_bAutoPlacement && polygonTitle.m_bLockAutoPosition;
            }

            // When auto placement is enabled, a locked auto-placed title with a stored axis
            // position is valid whatever its candidates are.
            if (m_bEnableSeriesTitleAutoPlacement && bSeriesTitleAutoPositionFl && !Double.IsNaN(item.xkqkv.X))
            {
                return true;
            }

            if (item.xkqkx == null)
            {
                return false;
            }

            // Any change of render destination since the last calculation invalidates every
            // unlocked item.
            if (xmhzi.rdxjp != m_prevGDIDestination)
            {
                return false;
            }

            RectangleRD rect = GetCurrentRectangle(item);

            lock (item)
            {
                // Reads xkqkw at the same index as xkqkx, so the two arrays must be the same
                // length. UpdateLocationValues keeps them that way.
                for (Int32 j = 0, valueCount = item.xkqkx.Length; j < valueCount; j++)
                {
                    rect = GetLocationRectangle(item, j);
                    if (IsRectangleInGraph(rect))
                    {
                        item.xkqkt.X = item.xkqkw[j].X;
                        item.xkqkt.Y = item.xkqkw[j].Y;

                        item.xkqku = j;
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion
        /// <summary>
        /// Finds the title of the item's related object and its lock flag. PolygonSeries is checked
        /// first so it reports its own title, and any other SeriesBaseXY reports the title from
        /// wwikq. The related object must be one of these types, because the final line reads the
        /// title.
        /// </summary>
        private static void GetTitleInfo(BatchTextDrawItem item, out BorderedFilledTitle title, out Boolean lockAutoPosition, out ryebt manualLocation)
        {
            title = null;
            lockAutoPosition = false;
            manualLocation = default(ryebt);

            if (item.m_objectRelated is PolygonSeries)
            {
                PolygonSeriesTitle polygonTitle = (item.m_objectRelated as PolygonSeries).m_title;
                lockAutoPosition = polygonTitle.m_bLockAutoPosition;
                title = polygonTitle;
            }
            else if (item.m_objectRelated is SeriesBaseXY)
            {
                SeriesTitle seriesTitle = (item.m_objectRelated as SeriesBaseXY).wwikq();
                lockAutoPosition = seriesTitle.m_bLockAutoPosition;
                title = seriesTitle;
            }

            manualLocation = title.xmioh;
        }

        /// <summary>
        /// Draws every unlocked movable title through m_rd. Each title uses the user's manual point
        /// or its current candidate, stores that point back as axis values, updates the title's
        /// rectangle and fill, and records the drawn items in the view.
        /// </summary>
        internal void DrawTitles()
        {
            if (xmhzi == null ||
                xmhzi.m_viewXY == null ||
                xmhzi.m_rd == null)
            {
                return;
            }

            List<BatchTextDrawItem> list = new List<BatchTextDrawItem>(m_iCountListItems);
            RectangleRD rect = new RectangleRD();

            AxisX xAxis = null;
            AxisY yAxis = null;

            // The first X and Y axes of the view are the fallback for titles whose owner is
            // neither a series nor a line collection.
            if (xmhzi.m_viewXY.m_listXAxes != null && xmhzi.m_viewXY.m_listXAxes.Count > 0)
            {
                xAxis = xmhzi.m_viewXY.m_listXAxes[0];
            }
            if (xmhzi.m_viewXY.m_listYAxes != null && xmhzi.m_viewXY.m_listYAxes.Count > 0)
            {
                yAxis = xmhzi.m_viewXY.m_listYAxes[0];
            }

            AxisX defaultXAxis = xAxis;
            AxisY defaultYAxis = yAxis;

            for (Int32 i = 0; i < m_iCountListItems; i++)
            {
                ryeds ci = listItems[i];

                // Items are skipped only when they have neither screen candidates nor world
                // values.
                if (
                    (ci.xkqkx == null || ci.xkqkx.Length < 1) &&
                    (ci.xkqkw == null || ci.xkqkw.Length < 1))
                {
                    continue;
                }
                BatchTextDrawItem it = ci.xkqks;

                BorderedFilledTitle ct;
                Boolean lockingPosition;
                ryebt te;
                GetTitleInfo(it, out ct, out lockingPosition, out te);

                // Locked titles are not drawn here.
                if (lockingPosition)
                {
                    continue;
                }

                if (ct.xmhzh is SeriesBaseXY)
                {
                    SeriesBaseXY series = ct.xmhzh as SeriesBaseXY;
                    xAxis = series.xmiaq;
                    yAxis = series.xmiar;
                }
                else if (ct.xmhzh is LineCollection)
                {
                    LineCollection series = ct.xmhzh as LineCollection;
                    xAxis = series.xmiaq;
                    yAxis = series.xmiar;
                }
                else
                {
                    xAxis = defaultXAxis;
                    yAxis = defaultYAxis;
                }

                PointFloat closestLocationFloatIncludingTitleBeingPositioned;
                // When xmiap is set, the user's position is xmiad + xmiaf and xmiae + xmiag.
                // Otherwise the current candidate is used, and if it is outside the plot, the
                // candidates are tried in order until one is inside.
                if (ct.xmiap)
                {
                    // Place indicated by the user
                    closestLocationFloatIncludingTitleBeingPositioned = new PointFloat(
                        (Single)(ct.xmiad + ct.xmiaf),
                        (Single)(ct.xmiae + ct.xmiag));
                }
                else
                {
                    lock (ci)
                    {
                        closestLocationFloatIncludingTitleBeingPositioned = ci.bneza();

                        int i1 = 0;

                        // The loop stops after assigning the last candidate without testing it. A
                        // title with no candidate inside the plot is therefore skipped by the
                        // IsPointInGraph check below.
                        if (ci.xkqkw != null)
                        {
                            for (int valueCount = ci.xkqkw.Length;
                                !IsPointInGraph(closestLocationFloatIncludingTitleBeingPositioned) && i1 < valueCount; i1++)
                            {
                                closestLocationFloatIncludingTitleBeingPositioned = ci.bnezb(i1);
                            } 
                        }
                    }
                }

                // If axis is present, update the true location according to the location.
                if (yAxis != null && xAxis != null)
                {
                    Double tempValue;

                    // The stored axis values are clamped only from below. Example: an X mapping to
                    // -3 on an axis with minimum 0 is stored as 0.
                    xAxis.CoordToValue(
                        (Int32)closestLocationFloatIncludingTitleBeingPositioned.X,
                        out tempValue, false, true);

                    if (tempValue < xAxis.m_dMinimum)
                        tempValue = xAxis.m_dMinimum;

                    Double doubleyValue;

                    yAxis.CoordToValue(closestLocationFloatIncludingTitleBeingPositioned.Y,
                        out doubleyValue, true);

                    if (doubleyValue < yAxis.m_dMinimum)
                        doubleyValue = yAxis.m_dMinimum;

                    ci.xkqkv =
                        new PointDouble2D(tempValue, doubleyValue);
                }

                if (IsPointInGraph(closestLocationFloatIncludingTitleBeingPositioned))
                {
                    var item = new BatchTextDrawItem(it.m_objectRelated,
                        it.m_titleRelated,
                        it.m_strText,
                        closestLocationFloatIncludingTitleBeingPositioned,
                        it.m_font, it.m_color,
                        Alignment.Center, Alignment.Center, it.m_dAngle, ref rect);

                    RectangleRD shadowBounds = new RectangleRD(
                        closestLocationFloatIncludingTitleBeingPositioned.X - it.m_rectFTextMeasured.Width / 2,
                        closestLocationFloatIncludingTitleBeingPositioned.Y - it.m_rectFTextMeasured.Height / 2,
                        it.m_rectFTextMeasured.Width,
                        it.m_rectFTextMeasured.Height);
                    // Shadow items from iasig are added to the list ahead of the title item, and
                    // the title's rectangles are updated only when the text box reaches the plot
                    // area.
                    if (IsRectangleInGraph(shadowBounds))
                    {
                        // Calculate shadow
                        list.AddRange(ct.m_shadow.iasig(item));

                        list.Add(item);

                        ct.xmioo = new RectangleRD(
                            (Int32)shadowBounds.Left,
                            (Int32)shadowBounds.Top,
                            (Int32)shadowBounds.Width,
                            (Int32)shadowBounds.Height);

                        ct.xmior = ct.xmioo;

                        (it.m_titleRelated as TitleBase).hvljx();

                        // When the view's xmidx.hqqbf refers to this title, the drawn colour is
                        // replaced by xmhzi.csmdm(ct).
                        if (xmhzi.m_viewXY.xmidx.hqqbf == ct)
                        {
                            item.m_color = xmhzi.csmdm(ct);
                        }

                        // Draw fill
                        if (ct.m_fill != null && ct.m_fill.m_enumStyle != FillStyle.None)
                        {
                            xmhzi.csmdi(shadowBounds, new PointFloat(0.5f, 0.5f), ct.m_fill, true, xmhzi.m_viewXY.xmigm, ct.m_dAngle, ct.m_border.m_style, (Single)ct.m_border.m_dWidth, ct.m_border.xmhze, ct.m_border.xmhzf, false);
                        }
                    }
                }
            }

            // Draw series titles
            xmhzi.m_rd.DrawRotatedStringBatch(list, false);

            // The drawn items are also appended to the view's xmieb before jdpbf is applied to the
            // local list.
            xmhzi.m_viewXY.xmieb.AddRange(list);

            ExtensionsClass.jdpbf(list);
        }

        /// <summary>
        /// Batch variant that draws through rdxsi. It skips items without screen candidates and
        /// prefers the stored axis position when form locations are used, then the user's point,
        /// then the current candidate. Unlike DrawTitles, it stores no positions back.
        /// </summary>
        internal void DrawTitlesBatch()
        {
            List<BatchTextDrawItem> list = new List<BatchTextDrawItem>(m_iCountListItems);

            RectangleRD rect = new RectangleRD();

            AxisX xAxis = null;
            AxisY yAxis = null;

            if (xmhzi.m_viewXY.m_listXAxes != null && xmhzi.m_viewXY.m_listXAxes.Count > 0)
            {
                xAxis = xmhzi.m_viewXY.m_listXAxes[0];
            }

            if (xmhzi.m_viewXY.m_listYAxes != null && xmhzi.m_viewXY.m_listYAxes.Count > 0)
            {
                yAxis = xmhzi.m_viewXY.m_listYAxes[0];
            }

            AxisX defaultXAxis = xAxis;
            AxisY defaultYAxis = yAxis;

            for (Int32 i = 0; i < m_iCountListItems; i++)
            {
                ryeds ci = listItems[i];

                if (ci.xkqkx == null || ci.xkqkx.Length < 1)
                {
                    continue;
                }

                PointFloat locationDraw = ci.bneza();
                BatchTextDrawItem it = ci.xkqks;

                BorderedFilledTitle ct = null;
                Boolean lockingPosition;
                ryebt te;
                GetTitleInfo(it, out ct, out lockingPosition, out te);

                if (lockingPosition)
                {
                    continue;
                }

                // Besides series and line collections, a title owned by a single axis takes that
                // axis here.
                if (ct.xmhzh is SeriesBaseXY)
                {
                    SeriesBaseXY series = ct.xmhzh as SeriesBaseXY;
                    xAxis = series.xmiaq;
                    yAxis = series.xmiar;
                }
                else if (ct.xmhzh is LineCollection)
                {
                    LineCollection series = ct.xmhzh as LineCollection;
                    xAxis = series.xmiaq;
                    yAxis = series.xmiar;
                }
                else if (ct.xmhzh is AxisY)
                {
                    yAxis = ct.xmhzh as AxisY;
                }
                else if (ct.xmhzh is AxisX)
                {
                    xAxis = ct.xmhzh as AxisX;
                }
                else
                {
                    xAxis = defaultXAxis;
                    yAxis = defaultYAxis;
                }

                if (xAxis != null && yAxis != null)
                {
                    // A stored axis position is converted back to screen coordinates through the
                    // title's axes, so it follows zooming and scrolling of those axes.
                    if (
                        m_bUseSeriesTitleLocationsFromForm &&
                        !Double.IsNaN(ci.xkqkv.X) &&
                        !Double.IsNaN(ci.xkqkv.Y))
                    {
                        // Location stored in axis values
                        locationDraw = new PointFloat(
                            xAxis.ValueToCoord(ci.xkqkv.X, true),
                            yAxis.kwhvt(ci.xkqkv.Y));
                    }
                    else if (ct.xmiap)
                    {
                        // Return to place indicated by the user (this overrides any data already in the UI)
                        locationDraw = new PointFloat(
                            xAxis.ValueToCoord(ct.xmiao.X, true),
                            yAxis.kwhvt(ct.xmiao.Y));
                    }
                }

                // Only the centre point is checked. Shadow, text and fill are added without the
                // rectangle test that DrawTitles applies.
                if (IsPointInGraph(locationDraw))
                {
                    BatchTextDrawItem item = new BatchTextDrawItem(it.m_objectRelated,
                        it.m_titleRelated,
                        it.m_strText,
                        locationDraw,
                        it.m_font, it.m_color,
                        Alignment.Center, Alignment.Center, it.m_dAngle, ref rect);

                    list.AddRange(ct.m_shadow.iasig(item));

                    list.Add(item);

                    RectangleRD shadowBounds = new RectangleRD(
                        locationDraw.X - it.m_rectFTextMeasured.Width / 2,
                        locationDraw.Y - it.m_rectFTextMeasured.Height / 2,
                        it.m_rectFTextMeasured.Width,
                        it.m_rectFTextMeasured.Height);

                    // Draw fill
                    if (ct.m_fill != null && ct.m_fill.m_enumStyle != FillStyle.None)
                    {
                        xmhzi.csmjm(shadowBounds, new PointFloat(0.5f, 0.5f), ct.m_fill, true, xmhzi.m_viewXY.xmigm, ct.m_dAngle, ct.m_border.m_style, (float)ct.m_border.m_dWidth, ct.m_border.xmhze, ct.m_border.xmhzf);
                    }
                }
            }

            xmhzi.rdxsi.tdbql(list);

            ExtensionsClass.jdpbf(list);
        }
        #region Public functions

        /// <summary>
        /// Remove title from titles locations
        /// </summary>
        /// <param name="title">Title to delete</param>
        internal void RemoveTitle(BorderedFilledTitle title)
        {
            // Only the first entry for the title is disposed and removed, and the dirty flag is
            // set so the remaining titles are placed again.
            for (Int32 i = 0; i < m_iCountListItems; i++)
            {
                if (listItems[i].xkqks.m_titleRelated == title)
                {
                    listItems[i].xkqks.Dispose();
                    listItems.RemoveAt(i);
                    m_iCountListItems--;
                    m_bRecalculate = true;

                    break;
                }
            }

            return;
        }

        /// <summary>
        /// Copies the title's colour, font and text into its draw item. Candidates are rebuilt only
        /// when jdpeb returns true for the fonts or the text differs, because both change the
        /// measured size.
        /// </summary>
        internal void UpdateSeriesTitle(SeriesTitle title)
        {
            for (Int32 i = 0; i < m_iCountListItems; i++)
            {
                if (listItems[i].xkqks.m_titleRelated == title)
                {
                    listItems[i].xkqks.m_color = title.xmhzk;
                    Boolean fontIsChanged =
                        ExtensionsClass.jdpeb(listItems[i].xkqks.m_font, title.xmhzl) ||
                        listItems[i].xkqks.m_strText != title.m_strTitleText;

                    listItems[i].xkqks.m_font = ExtensionsClass.jdpea(title.xmhzl);
                    listItems[i].xkqks.m_strText = title.m_strTitleText;

                    if (fontIsChanged)
                    {
                        UpdateItemLocations(listItems[i]);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Returns an empty string for every instance.
        /// </summary>
        public override String ToString()
        {
            return "";
        }

        /// <summary>
        /// Each of the six change callbacks returns early when the copied field already holds the
        /// new value, stores the value and calls ckvgs(0u, null). Only
        /// OnCalculateMaxDistanceChanged also sets m_bRecalculate.
        /// </summary>
        internal static void OnEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoLabelLocator autoLabelLocator = (AutoLabelLocator)d;
            Boolean value = (Boolean)e.NewValue;
            if (autoLabelLocator.m_bEnableSeriesTitleAutoPlacement == value)
                return;

            autoLabelLocator.m_bEnableSeriesTitleAutoPlacement = value;

            autoLabelLocator.ckvgs(0u, null);
        }

        internal static void OnSearchCrossingPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoLabelLocator autoLabelLocator = (AutoLabelLocator)d;
            Boolean value = (Boolean)e.NewValue;
            if (autoLabelLocator.m_bSearchCrossingPoint == value)
                return;

            autoLabelLocator.m_bSearchCrossingPoint = value;

            autoLabelLocator.ckvgs(0u, null);
        }

        internal static void OnCheckSeriesDataOverlappingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoLabelLocator autoLabelLocator = (AutoLabelLocator)d;
            Boolean value = (Boolean)e.NewValue;
            if (autoLabelLocator.m_bCheckSeriesDataOverlapping == value)
                return;

            autoLabelLocator.m_bCheckSeriesDataOverlapping = value;

            autoLabelLocator.ckvgs(0u, null);
        }

        /// <summary>
        /// WPF passes the coerced value here, so the stored maximum is at least 1.
        /// </summary>
        internal static void OnMaxLocationCandidatesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoLabelLocator autoLabelLocator = (AutoLabelLocator)d;
            UInt32 value = (UInt32)e.NewValue;
            if (autoLabelLocator.m_uMaxLocationCandidates == value)
                return;

            autoLabelLocator.m_uMaxLocationCandidates = value;

            autoLabelLocator.ckvgs(0u, null);
        }
        
        internal static void OnCalculateMaxDistanceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoLabelLocator autoLabelLocator = (AutoLabelLocator)d;
            Boolean value = (Boolean)e.NewValue;
            if (autoLabelLocator.m_bCalculateMaxDistance == value)
                return;

            autoLabelLocator.m_bCalculateMaxDistance = value;

            autoLabelLocator.m_bRecalculate = true;
            autoLabelLocator.ckvgs(0u, null);
        }

        internal static void OnUseSeriesTitleLocationsFromFormChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoLabelLocator autoLabelLocator = (AutoLabelLocator)d;
            Boolean value = (Boolean)e.NewValue;
            if (autoLabelLocator.m_bUseSeriesTitleLocationsFromForm == value)
                return;

            autoLabelLocator.m_bUseSeriesTitleLocationsFromForm = value;

            autoLabelLocator.ckvgs(0u, null);
        }

        /// <summary>
        /// Values below 1, which for UInt32 means only 0, become 1. All other values pass through
        /// unchanged.
        /// </summary>
        internal static Object CoerceMaxLocationCandidatesValue(DependencyObject d, Object baseValue)
        {
            var value = (UInt32)baseValue;
            if (value < 1)
                return (UInt32)1;
            return baseValue;
        }
        #endregion
    }
}
