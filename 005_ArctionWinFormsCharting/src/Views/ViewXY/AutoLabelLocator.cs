/*
 * Places titles of XY series, bands, constant lines and polygons where they avoid plotted data,
 * each other and fixed text, then draws them. Callers register titles, fixed text and series
 * screen points through the ForMovableStuff and ForNonMovableStuff methods. CalculateLocations
 * then builds candidate centers for each title, filters them against data, line crossings and
 * fixed text, can sort them so the point farthest from other titles comes first, and moves titles
 * that still overlap. Candidates are kept both as screen points and as axis values, and
 * UpdateLocationsAsXY rebuilds them together. Two draw methods turn each unlocked title's chosen
 * place into batched text items, and m_titleListItems doubles as the lock for list changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Titles;

namespace Arction.WinForms.Charting.Views.ViewXY
{
    /// <summary>
    /// Automatic titles placement.
    /// </summary>
    [System.ComponentModel.Description("Automatic titles placement.")]
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    public class AutoLabelLocator : ChartNode
    {
        #region Constructors
        /// <summary>
        /// Used when no owner view is given; the working collections are still created so that the
        /// add and lock paths never meet a null list.
        /// </summary>
        public AutoLabelLocator()
        {
            Constructor();
        }

        /// <summary>
        /// Hands the owning view to the ChartNode base, then creates the same working collections
        /// as the parameterless constructor.
        /// </summary>
        public AutoLabelLocator(ViewXY owner)
            : base(owner)
        {
            Constructor();
        }

        /// <summary>
        /// The three collections are marked NonSerialized, so they come back null after
        /// deserialization; they are rebuilt here before any lock on m_titleListItems can run.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // These capacities match those in Constructor; they are only starting sizes, and the
            // lists grow as titles are added.
            m_titleListItems = new System.Collections.Generic.List<TitleText>(50);
            m_titleListNonMovableItems = new List<BatchTextDrawItem>(0);
            m_dictionarySeriesLocation = new Dictionary<SeriesBaseXY, PointFloat[]>(20);
        }

        /// <summary>
        /// Only the fixed text items are disposed here. Movable titles are disposed by
        /// ForMovableStuffClear and LocatorRemove, not by this method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // DisposeAndClear both disposes every fixed item and empties the list, so nothing
                // is disposed twice if this runs again.
                if (m_titleListNonMovableItems != null)
                    ExtensionsClass.DisposeAndClear(m_titleListNonMovableItems);
            }

            // The field is dropped on both the disposing and the finalizer paths, and the base
            // class is disposed last.
            m_titleListNonMovableItems = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Shared by both constructors and by SetSubnodeOwners; it replaces any existing
        /// collections without disposing their contents.
        /// </summary>
        private void Constructor()
        {
            m_titleListItems = new System.Collections.Generic.List<TitleText>(50);
            m_titleListNonMovableItems = new List<BatchTextDrawItem>(0);
            m_dictionarySeriesLocation = new Dictionary<SeriesBaseXY, PointFloat[]>(20);
        }
        #endregion

        #region Subnode owner search
        /// <summary>
        /// Set subnode owners.
        /// </summary>
        [System.ComponentModel.Description("Set subnode owners.")]
        internal override bool SetSubnodeOwners(IChartNodeInt self)
        {
            // The base owner walk decides the result; the check below only repairs a missing title
            // list and never changes the return value.
            bool bEverythingOk = base.SetSubnodeOwners(self);

            //Checks.
            if (m_titleListItems == null)
            {
                // A null title list means the collections were never built, so all three are
                // created together to keep them consistent.
                Constructor();
            }

            return bEverythingOk;
        }
        #endregion

        /// <summary>
        /// The movable titles this locator positions. The list is also the lock object for
        /// CalculateLocations and for every add, reset and initialize path.
        /// </summary>
        [NonSerialized]
        internal System.Collections.Generic.List<TitleText> m_titleListItems;
        /// <summary>
        /// Kept in step with Add, RemoveAt and Clear on m_titleListItems. Every loop in this class
        /// is bounded by this count rather than by the list's Count.
        /// </summary>
        private int m_iCountListItems = 0;
        /// <summary>
        /// Text items that never move. SetPreferredLocation drops any candidate whose rectangle
        /// overlaps one of them.
        /// </summary>
        [NonSerialized]
        private List<BatchTextDrawItem> m_titleListNonMovableItems;
        /// <summary>
        /// Increased by both ForNonMovableStuffAdd overloads and set to zero by
        /// ForNonMovableStuffInitialize.
        /// </summary>
        private int m_iCountNonMovableItems = 0;
        /// <summary>
        /// Screen points for each series, with one entry per series key that is replaced when the
        /// series is added again. The dictionary feeds the data-overlap filter and the
        /// line-crossing search.
        /// </summary>
        [NonSerialized]
        private Dictionary<SeriesBaseXY, PointFloat[]> m_dictionarySeriesLocation;
        /// <summary>
        /// When set, CalculateLocations rebuilds the automatic candidates even if every title's
        /// current candidate still lies inside the graph.
        /// </summary>
        internal bool m_bXAxisScrolling;
        /// <summary>
        /// Backing field for Enabled. CheckPreferredLocation keeps a locked title's stored target
        /// only while this is true.
        /// </summary>
        internal bool m_bEnableSeriesTitleAutoPlacement;

        #region Properties
        /// <summary>
        /// Enable automatic series title placement.
        /// </summary>
        [Description("Enable automatic series title placement.")]
        [DefaultValue(false)]
        public bool Enabled
        {
            get { return m_bEnableSeriesTitleAutoPlacement; }
            // Storing the value and raising a change event does not set m_bRecalculate, so the new
            // setting takes effect at the next recalculation that something else triggers.
            set
            {
                m_bEnableSeriesTitleAutoPlacement = value;
                RaiseChangedEvent(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Enable crossing point search. Disabling this increases performance, but decreases quality, if data seems to overlap visually.
        /// </summary>
        [Description("Enable crossing point search. Disabling this increases performance, but decreases quality, if data seems to overlap visually.")]
        [DefaultValue(true)]
        public bool SearchCrossingPoint
        {
            // Read by PlaceLabelsForChartFormLocations, which gathers the points where different
            // series cross and removes candidates near them.
            get { return m_bSearchCrossingPoint; }
            set
            {
                m_bSearchCrossingPoint = value;
                RaiseChangedEvent(this, this, 0u, "");
            }
        }
        bool m_bSearchCrossingPoint = true;

        /// <summary>
        /// Enable checking of label overlap with series data. Disabling this increases performance, but decreases quality.
        /// </summary>
        [Description("Enable checking of label overlap with series data. Disabling this increases performance, but decreases quality.")]
        [DefaultValue(true)]
        public bool CheckSeriesDataOverlapping
        {
            // Read by PlaceLabelsForChartFormLocations to decide whether FindCandidateLocations
            // removes candidates that sit on series lines or points.
            get { return m_bCheckSeriesDataOverlapping; }
            set
            {
                m_bCheckSeriesDataOverlapping = value;
                RaiseChangedEvent(this, this, 0u, "");
            }
        }
        bool m_bCheckSeriesDataOverlapping = true;

        /// <summary>
        /// Maximum number of candidate locations for title. Reducing this would result faster location calculation.
        /// </summary>
        [Description("Maximum number of candidate locations for title. Reducing this would result faster location calculation.")]
        [DefaultValue(typeof(UInt32), "50")]
        public uint MaxLocationCandidates
        {
            // Caps the candidate list in SetPreferredLocation by taking every n-th point. The cap
            // is approximate, because integer division of the step can leave more points than the
            // cap.
            get { return m_uMaxLocationCandidates; }
            set
            {
                // Zero is ignored and the previous limit is kept, but the change event is still
                // raised.
                if (0 < value)
                    m_uMaxLocationCandidates = value;
                RaiseChangedEvent(this, this, 0u, "");
            }
        }
        uint m_uMaxLocationCandidates = 50;

        /// <summary>
        /// Enable auto location with maximum distance calculation. If not applied, speeds things up a bit.
        /// </summary>
        [Description("Enable auto location with maximum distance calculation. If not applied, speeds things up a bit.")]
        [DefaultValue(true)]
        public bool CalculateMaxDistance
        {
            // When true, CalculateLocations sorts each title's candidates so the one farthest from
            // the other titles' candidates comes first.
            get { return m_bCalculateMaxDistance; }
            set
            {
                m_bCalculateMaxDistance = value;
                // Unlike the other setters, this one forces a full recalculation, because the sort
                // order of every title's candidates depends on it.
                m_bRecalculate = true;
                RaiseChangedEvent(this, this, 0u, "");
            }
        }
        bool m_bCalculateMaxDistance = true;

        /// <summary>
        /// Use series title locations as shown on form. May cause minor overlapping.
        /// </summary>
        [Description("Use series title locations as shown on form. May cause minor overlapping.")]
        [DefaultValue(true)]
        public bool UseSeriesTitleLocationsFromForm
        {
            // When true, ResetTargetLocations returns without doing anything, so candidates and
            // target values survive resets. DrawContainersKernel then positions titles from their
            // stored targetValueCoords.
            get { return m_bUseSeriesTitleLocationsFromForm; }
            set
            {
                m_bUseSeriesTitleLocationsFromForm = value;
                RaiseChangedEvent(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Also read by CalculateLocationsMaxDistance, which skips the sort in GDI rendering once
        /// the first title already has a target.
        /// </summary>
        internal bool m_bUseSeriesTitleLocationsFromForm = true;

        #endregion

        /// <summary>
        /// Returns an empty string instead of the type name.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Recalculate locations.
        /// </summary>
        public void CalculateLocations()
        {
            // Without render options or a view there are no margins or axes to work with. The
            // previous destination is also left unchanged in that case.
            if (renderOptions == null || renderOptions.m_viewXY == null)
                return;

            // The whole pass holds the title list lock. PlaceLabelsForChartFormLocations takes the
            // same lock again on this thread, which the reentrant monitor allows.
            lock (m_titleListItems)
            {
                //Update when rendering leaves GDI destination.
                m_bRecalculate |= m_prevGDIDestination == RenderDestination.Gdi && renderOptions.m_renderDestination != RenderDestination.Gdi;

                //Update if no title has locations.
                if (m_titleListItems != null)
                {
                    // z counts titles that have neither screen nor axis candidates. If it equals
                    // the count, a full recalculation is forced; for example, with 3 titles all
                    // empty, z=3. With no titles, 0 equals 0 and the flag is set too.
                    int z = 0;
                    for (int i = 0; i < m_iCountListItems; i++)
                        if (m_titleListItems[i].locations == null && m_titleListItems[i].originalLocationsAsXY == null)
                            z++;

                    // One title that still has candidates is enough to skip this forced
                    // recalculation; other triggers may still set the flag.
                    if (z == m_iCountListItems)
                        m_bRecalculate = true;
                }

                #region Recalculate
                if (m_bRecalculate)
                {
                    // With no titles the block below is skipped, but m_bRecalculate is still
                    // cleared afterwards.
                    if (m_titleListItems != null && 0 < m_iCountListItems)
                    {
                        // A scroll or a switch away from GDI rebuilds every title's candidates.
                        // Otherwise they are rebuilt only if some title has no in-bounds cached
                        // candidate.
                        bool bCalculateAutoLocators = m_bXAxisScrolling || (m_prevGDIDestination == RenderDestination.Gdi && renderOptions.m_renderDestination != RenderDestination.Gdi);
                        if (!bCalculateAutoLocators)
                        {
                            // CheckPreferredLocation also applies the first in-bounds candidate
                            // when it succeeds. For that reason the loop does not stop at the
                            // first failure: every title gets a current location.
                            for (int i = 0; i < m_iCountListItems; i++)
                                if (!CheckPreferredLocation(m_titleListItems[i]))
                                    bCalculateAutoLocators = true;
                        }

                        if (bCalculateAutoLocators)
                        {
                            // Clears unlocked titles' candidates and target values, unless form
                            // locations are in use, before fresh candidates are built.
                            ResetTargetLocations(false);
                            // Rebuilds the screen candidates, filters them and converts them to
                            // axis values. The steps that follow rely on these arrays.
                            PlaceLabelsForChartFormLocations();
                        }
                        // The sort must follow candidate building, because the worker reorders the
                        // screen and axis arrays together by index.
                        if (bCalculateAutoLocators && m_bCalculateMaxDistance)
                        {
                            //Loop through all locations and find maximum distance for each.
                            CalculateLocationsMaxDistance();
                        }
                        if (bCalculateAutoLocators)
                        {
                            // Picks index 0 for each title. After sorting, this is the candidate
                            // farthest from the other titles.
                            SetDefaultLocations();
                        }
                        //Make sure there are no titles overlapping each other.
                        List<TitleText> ivOverlaps = GetOverlappedLabelList();
                        // When a title is resolved, its entry is removed and the next title slides
                        // into index k, so k stays put; otherwise k advances. For example, with
                        // [A,B], A resolves, leaving [B] at k=0; B fails, k becomes 1 and the loop
                        // ends.
                        int k = 0;
                        while (0 < ivOverlaps.Count && k < ivOverlaps.Count)
                        {
                            // Each overlapping title gets one pass through its candidates. A title
                            // that cannot be resolved is left at its first candidate.
                            if (ResolveOverlappingLabels(ivOverlaps[k])) // Resolved
                                ivOverlaps.RemoveAt(k); // Next item has moved on top of it in the list.
                            else
                                k++;
                        }
                    }

                    // Cleared only after a recalculation; later calls do nothing until an add,
                    // remove, reset or setting sets the flag again.
                    m_bRecalculate = false;
                }
                // Stored on every call that gets this far. The next call uses it to detect leaving
                // GDI, and CheckPreferredLocation uses it to reject candidates computed for
                // another destination.
                m_prevGDIDestination = renderOptions.m_renderDestination;
                #endregion
            }
        }
        /// <summary>
        /// Starts true, so the first CalculateLocations builds candidates. It is set by the add,
        /// remove and reset paths and by CalculateMaxDistance.
        /// </summary>
        internal bool m_bRecalculate = true;
        /// <summary>
        /// The render destination seen by the previous CalculateLocations call.
        /// </summary>
        internal RenderDestination m_prevGDIDestination;

        /// <summary>
        /// Reset the auto placement of titles. Use this if titles are wrongly overlapping.
        /// </summary>
        public void Reset()
        {
            // With bResetLocked true, every title's values are reset, locked or not. This has no
            // effect while UseSeriesTitleLocationsFromForm is on, but recalculation is still
            // forced.
            ResetTargetLocations(true);
            m_bRecalculate = true;
        }

        /// <summary>
        /// Rebuilds one title's candidates at once through SetPreferredLocation, outside the normal
        /// recalculation pass.
        /// </summary>
        internal void LockTheLocation(TitleText title)
        {
            SetPreferredLocation(title);
        }

        #region Title list methods
        /// <summary>
        /// Disposes and removes every movable title and forgets all series points. Because the
        /// count is zeroed first, the reset calls that follow find no titles to reset.
        /// </summary>
        internal void ForMovableStuffReset()
        {
            lock (m_titleListItems)
            {
                // Disposes each title's draw item before the list is emptied; the count is reset
                // on the next line.
                ForMovableStuffClear();
                m_iCountListItems = 0;
                // The series points must be added again before data-overlap and crossing checks
                // can see any series.
                m_dictionarySeriesLocation.Clear();

                // The same lock is taken again inside nested calls on this thread, which is
                // allowed.
                ResetTargetLocations(true);
                m_bRecalculate = true;
                Reset();
            }
        }
        /// <summary>
        /// Prepares for a new collection pass by dropping titles, fixed text items and series
        /// points under the list lock.
        /// </summary>
        internal void ForMovableStuffInitialize()
        {
            lock (m_titleListItems)
            {
                ForMovableStuffClear();
                // Fixed items are disposed here as well. The ForNonMovableStuffInitialize path is
                // not needed after this call.
                ExtensionsClass.DisposeAndClear(m_titleListNonMovableItems);
                m_iCountListItems = 0;
                m_dictionarySeriesLocation.Clear();

                // False keeps locked titles' values. With the count already zero, no titles are
                // visited.
                ResetTargetLocations(false);
                m_bRecalculate = true;
            }
        }
        /// <summary>
        /// Caller must hold the list lock and reset m_iCountListItems, because this method only
        /// empties the list.
        /// </summary>
        private void ForMovableStuffClear()
        {
            foreach (TitleText itt in m_titleListItems)
            {
                if (itt.title != null)
                {
                    // Titles without a draw item are skipped rather than failing.
                    itt.title.Dispose();
                }
            }

            m_titleListItems.Clear();
        }
        /// <summary>
        /// Disposes and forgets fixed text without taking the title list lock.
        /// </summary>
        internal void ForNonMovableStuffInitialize()
        {
            ExtensionsClass.DisposeAndClear(m_titleListNonMovableItems);

            m_iCountNonMovableItems = 0;
        }
        /// <summary>
        /// Titles are matched by their related object. A new object is appended and triggers
        /// recalculation; an existing one keeps its candidates and only takes the new m_pnLocation.
        /// </summary>
        internal void ForMovableStuffAdd(TitleText ivit)
        {
            lock (m_titleListItems)
            {
                int lv_list_index = -1;
                //Add item if doesn't exists. Update if exists.
                for (int i = 0; i < m_iCountListItems; i++)
                {
                    // Reference comparison. A title with no related object never matches, so each
                    // such title is appended as a new entry.
                    if (ivit.title.m_objectRelated != null && ivit.title.m_objectRelated == m_titleListItems[i].title.m_objectRelated)
                    {
                        lv_list_index = i;
                        break;
                    }
                }
                // A negative index means no existing entry shares the related object.
                if (lv_list_index < 0)
                {
                    m_titleListItems.Add(ivit);
                    ++m_iCountListItems;
                    m_bRecalculate = true;
                }
                else
                {
                    // The passed TitleText is not stored in this case; only its position is copied
                    // onto the existing entry.
                    m_titleListItems[lv_list_index].title.m_pnLocation = ivit.title.m_pnLocation;
                }
            }
        }
        /// <summary>
        /// Appended without the list lock; the count is kept in step.
        /// </summary>
        internal void ForNonMovableStuffAdd(BatchTextDrawItem ibv_Item)
        {
            m_titleListNonMovableItems.Add(ibv_Item);
            ++m_iCountNonMovableItems;
        }
        /// <summary>
        /// A null or empty list is ignored, so the count never moves without items.
        /// </summary>
        internal void ForNonMovableStuffAdd(System.Collections.Generic.List<BatchTextDrawItem> ibv_Item)
        {
            if (ibv_Item != null && 0 < ibv_Item.Count)
            {
                m_titleListNonMovableItems.AddRange(ibv_Item);
                m_iCountNonMovableItems += ibv_Item.Count;
            }
        }
        /// <summary>
        /// Screen points cover the whole visible x range. A null result, such as from a missing
        /// axis, leaves any earlier entry for this series in place. No recalculation is requested.
        /// </summary>
        internal void ForMovableStuffAdd(PointLineSeriesBase ipls_Series)
        {
            PointFloat[] PointFloatArray = GetSeriesPoints(ipls_Series);
            if (PointFloatArray == null)
                return;

            // Remove then Add replaces the entry. The dictionary's Add would throw on a duplicate
            // key.
            if (m_dictionarySeriesLocation.ContainsKey(ipls_Series))
            {
                m_dictionarySeriesLocation.Remove(ipls_Series);
            }
            m_dictionarySeriesLocation.Add(ipls_Series, PointFloatArray);
        }
        /// <summary>
        /// Same replacement as for point-line series, but points come in segment-endpoint pairs and
        /// a full recalculation is forced.
        /// </summary>
        internal void ForMovableStuffAdd(LineCollection ipls_Series)
        {
            PointFloat[] PointFloatArray = GetSeriesPoints(ipls_Series);
            if (PointFloatArray == null)
                return;

            if (m_dictionarySeriesLocation.ContainsKey(ipls_Series))
            {
                m_dictionarySeriesLocation.Remove(ipls_Series);
            }
            m_dictionarySeriesLocation.Add(ipls_Series, PointFloatArray);

            //Needs to recalculate everything.
            m_bRecalculate = true;
        }
        /// <summary>
        /// Block series points come from GetBlockSeriesPoints. Like the point-line overload, this
        /// does not request a recalculation.
        /// </summary>
        internal void ForMovableStuffAdd(BlockSeriesBase ipls_Series)
        {
            PointFloat[] PointFloatArray = GetBlockSeriesPoints(ipls_Series);
            if (PointFloatArray == null)
                return;

            if (m_dictionarySeriesLocation.ContainsKey(ipls_Series))
            {
                m_dictionarySeriesLocation.Remove(ipls_Series);
            }
            m_dictionarySeriesLocation.Add(ipls_Series, PointFloatArray);
        }
        #endregion

        #region Locator methods
        /// <summary>
        /// bResetLocked true wipes all of each title's values. False clears only candidates and
        /// index, and resets the target of titles whose auto position is not locked.
        /// </summary>
        private void ResetTargetLocations(bool bResetLocked)
        {
            // Form locations mode keeps all candidates, targets and series points as they are.
            if (m_bUseSeriesTitleLocationsFromForm)
                return;

            // Dropped here, and refilled by FindLocations and FindLineCollectionLocations while
            // new candidates are built.
            m_dictionarySeriesLocation.Clear();
            for (int i = 0; i < m_iCountListItems; i++)
            {
                TitleText ivti = m_titleListItems[i];
                if (bResetLocked)
                {
                    // ResetValues clears the title's stored data, including targets of locked
                    // titles.
                    ivti.ResetValues();
                }
                else
                {
                    // The array is swapped under the title's own lock, which the candidate and
                    // distance methods take before reading it.
                    lock (ivti)
                        ivti.locations = null;
                    ivti.locationIndex = -1;
                    //Reset target coordinates of titles that are not locked.
                    TitleBase tb = ivti.title.m_titleRelated as TitleBase;
                    if (tb is SeriesTitle)
                    {
                        if (!(tb as SeriesTitle).m_bLockAutoPosition)
                        {
                            // A NaN X marks "no target". CheckPreferredLocation and
                            // PlaceLabelsForChartFormLocations test for it to decide whether a
                            // locked title keeps its spot.
                            ivti.targetValueCoords = new PointDouble2D(Double.NaN, Double.NaN);
                        }
                    }
                    else if (tb is PolygonSeriesTitle)
                    {
                        if (!(tb as PolygonSeriesTitle).m_bLockAutoPosition)
                        {
                            ivti.targetValueCoords = new PointDouble2D(Double.NaN, Double.NaN);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sorts every title's candidates in parallel, one worker per title. Each worker locks only
        /// its own title.
        /// </summary>
        private void CalculateLocationsMaxDistance()
        {
            //If chart is GDI rendering and titles may be locked, don't recalculate.
            if (m_bUseSeriesTitleLocationsFromForm && renderOptions.m_renderDestination == RenderDestination.Gdi)
            {
                if (renderOptions.m_bTriggerGDIRender ||
                    renderOptions.m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering)
                {
                    // Reading index 0 relies on the caller, which only calls this with at least
                    // one title. A non-NaN X there means positions were already fixed from the
                    // form.
                    if (!Double.IsNaN(m_titleListItems[0].targetValueCoords.X))
                        return;
                }
            }

            // Parallel.For returns only after every title's worker has finished, so the caller
            // sees fully sorted arrays.
            System.Threading.Tasks.Parallel.For(0, m_iCountListItems, ChartThreading.ParallelOptions, (x) => CalculateLocationMaxDistanceWorker(x));
        }
        /// <summary>
        /// Tries each axis-value candidate in order and stops at the first that clears all other
        /// titles. A title with no axis candidates returns false unchanged.
        /// </summary>
        private bool ResolveOverlappingLabels(TitleText ivitToResolve)
        {
            if (ivitToResolve.originalLocationsAsXY != null && ivitToResolve.originalLocationsAsXY.Length != 0)
            {
                int iAlternativeLocationsCount = ivitToResolve.originalLocationsAsXY.Length;
                //Find a good location.
                for (int i = 0; i < iAlternativeLocationsCount; i++)
                {
                    // locationOriginal is overwritten while probing, because OverlapsOtherTitle
                    // tests the title at its current position.
                    ivitToResolve.locationOriginal = ivitToResolve.originalLocationsAsXY[i];
                    if (OverlapsOtherTitle(ivitToResolve) == false)
                    {
                        ivitToResolve.locationIndex = i;
                        return true;
                    }
                }

                //Didn't find the best, fall back to original.
                ivitToResolve.locationIndex = 0;
                // If no candidate fits, the title falls back to its first candidate, matching
                // SetDefaultLocations.
                ivitToResolve.locationOriginal = ivitToResolve.originalLocationsAsXY[0];
            }
            return false;
        }

        /// <summary>
        /// Check overlap between given title and other titles excluding self.
        /// </summary>
        private bool OverlapsOtherTitle(TitleText ivit)
        {
            // The reference check skips the title itself. Only the first m_iCountListItems entries
            // are compared, and the loop returns at the first overlap found.
            for (int i = 0; i < m_iCountListItems; i++)
            {
                TitleText itt = m_titleListItems[i];
                if (ivit != itt && ivit.CheckOverlap(itt))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collect titles that overlap any other title.
        /// </summary>
        private List<TitleText> GetOverlappedLabelList()
        {
            // Every ordered pair is tested, so CheckOverlap runs in both directions. For example,
            // if only A and C overlap, the result is [A, C].
            List<TitleText> titleList = new List<TitleText>(m_iCountListItems);
            for (int i = 0; i < m_iCountListItems; i++)
            {
                TitleText ivti = m_titleListItems[i];

                //other labels
                for (int j = 0; j < m_iCountListItems; j++)
                {
                    if (i != j && ivti.CheckOverlap(m_titleListItems[j]))
                    {
                        // IndexOf keeps each title in the list once, in the order in which it is
                        // first seen.
                        if (titleList.IndexOf(ivti) < 0)
                            titleList.Add(ivti);

                        if (titleList.IndexOf(m_titleListItems[j]) < 0)
                            titleList.Add(m_titleListItems[j]);
                    }
                }
            }

            return titleList;
        }

        /// <summary>
        /// Set each title to its first candidate location.
        /// </summary>
        private void SetDefaultLocations()
        {
            // Titles without screen candidates keep their current position.
            for (int i = 0; i < m_iCountListItems; i++)
            {
                TitleText itt = m_titleListItems[i];

                // Locked because the distance workers and the filters replace these arrays under
                // the same lock.
                lock (itt)
                {
                    if (itt.locations != null && itt.originalLocationsAsXY.Length != 0)
                    {
                        itt.locationOriginal = itt.originalLocationsAsXY[0];
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds candidates for titles whose cached ones fail, collects crossing points between
        /// series, filters candidates against data and crossings, then recomputes axis values for
        /// every title.
        /// </summary>
        private void PlaceLabelsForChartFormLocations()
        {
            //Collect and update locations for each title.
            for (int i = 0; i < m_iCountListItems; i++)
            {
                // CheckPreferredLocation also applies a passing candidate as a side effect. A
                // failing title gets a completely new candidate list.
                TitleText itt = m_titleListItems[i];
                if (!CheckPreferredLocation(itt))
                {
                    SetPreferredLocation(itt);
                }
            }

            // This stays true only if every title is skipped as locked; the method then returns
            // before any filtering. With zero titles it also stays true.
            bool break3rdLabel = true;

            // Crossing points shared by all titles. Duplicates are dropped, so building the list
            // once per unlocked title adds no copies.
            List<PointFloat> locations = new List<PointFloat>(50);
            for (int i = 0; i < m_iCountListItems; i++)
            {
                TitleText itt = m_titleListItems[i];

                #region Skip series whose titles are locked
                // Titles of auto-placed, locked series that already have a target X are left out
                // of data filtering and crossing collection.
                SeriesBaseXY seriesAsXYSeries = itt.title.m_objectRelated as SeriesBaseXY;
                if (seriesAsXYSeries is PointLineSeriesBase)
                {
                    PointLineSeriesBase pls = seriesAsXYSeries as PointLineSeriesBase;
                    if (pls.m_title != null &&
                        pls.m_title.m_bAutoPlacement &&
                        pls.m_title.m_bLockAutoPosition &&
                        pls.m_title.m_titleText != null &&
                        !Double.IsNaN(pls.m_title.m_titleText.targetValueCoords.X))
                        continue;
                }
                else if (seriesAsXYSeries is PolygonSeries)
                {
                    PolygonSeries ps = seriesAsXYSeries as PolygonSeries;
                    if (ps.m_title != null &&
                        ps.m_title.m_bAutoPlacement &&
                        ps.m_title.m_bLockAutoPosition &&
                        ps.m_title.m_titleText != null &&
                        !Double.IsNaN(ps.m_title.m_titleText.targetValueCoords.X))
                        continue;
                }
                #endregion

                // At least one title will be processed, so the crossing filter and the axis
                // conversion below run.
                break3rdLabel = false;
                // The list lock is taken before the title lock, the same order CalculateLocations
                // uses.
                lock (m_titleListItems)
                {
                    lock (itt)
                    {
                        //Multiple containers can contain the same series, so look for all.
                        foreach (KeyValuePair<SeriesBaseXY, PointFloat[]> pair in m_dictionarySeriesLocation)
                        {
                            // Every series in the dictionary is checked, not just the title's own.
                            // A title with a single candidate is not filtered, because removing it
                            // would leave nothing.
                            if (m_bCheckSeriesDataOverlapping && itt.locations != null && 1 < itt.locations.Length)
                                FindCandidateLocations(pair.Key, itt, pair.Value);
                            // Each pair of different series is visited in both orders; IndexOf
                            // discards the second copy of each crossing.
                            if (m_bSearchCrossingPoint)
                            {
                                foreach (KeyValuePair<SeriesBaseXY, PointFloat[]> pairOther in m_dictionarySeriesLocation)
                                {
                                    if (pair.Key != pairOther.Key)
                                    {
                                        //Line crossing.
                                        List<PointFloat> pnList = LineCrossingPoints(pair.Value, pairOther.Value);
                                        foreach (PointFloat pf in pnList)
                                        {
                                            // A copy is stored so the list does not share entries
                                            // with the list returned by LineCrossingPoints.
                                            PointFloat pfTemp = new PointFloat(pf.X, pf.Y);
                                            if (locations.IndexOf(pfTemp) < 0)
                                                locations.Add(pfTemp);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Nothing more to do when every title was skipped as locked.
            if (break3rdLabel)
            {
                return;
            }

            // Without any crossing there is nothing to filter against.
            if (m_bSearchCrossingPoint && 0 < locations.Count)
            {
                //Intersections.
                for (int i = 0; i < m_iCountListItems; i++)
                {
                    TitleText itt = m_titleListItems[i];
                    lock (itt)
                    {
                        // IntersectionPointsChecker never leaves an array empty, so the reset
                        // below only fires for a title whose array was already empty.
                        IntersectionPointsChecker(locations, itt);
                        if (itt.locations != null && itt.locations.Length < 1)
                            itt.ResetValues();
                    }
                }
            }

            // The filters replaced the screen arrays without touching the axis arrays, so both are
            // rebuilt here to line up by index again.
            for (int i = 0; i < m_iCountListItems; i++)
            {
                UpdateLocationsAsXY(m_titleListItems[i]);
            }
        }

        /// <summary>
        /// Collect candidate locations for the title from its series.
        /// </summary>
        private void SetPreferredLocation(TitleText ivit)
        {
            // Old candidates are cleared first, so an unsupported object or a null search result
            // leaves the title without candidates.
            ivit.ResetValues();
            List<PointFloat> candidates = null;
            object relatedObject = ivit.title.m_objectRelated;
            // The first matching type wins. Objects of other types get no candidates and return at
            // the null check below.
            if (relatedObject is PointLineSeries)
            {
                candidates = FindLineSeriesLocations(ivit, relatedObject as PointLineSeries);
            }
            else if (relatedObject is FreeformPointLineSeries)
            {
                candidates = FindLineSeriesLocations(ivit, relatedObject as FreeformPointLineSeries);
            }
            else if (relatedObject is HighLowSeriesBase)
            {
                candidates = FindLineSeriesLocations(ivit, relatedObject as HighLowSeriesBase);
            }
            else if (relatedObject is SampleDataSeries)
            {
                candidates = FindLineSeriesLocations(ivit, relatedObject as SampleDataSeries);
            }
            else if (relatedObject is BarSeries)
            {
                candidates = FindBarLocations(ivit, relatedObject as BarSeries);
            }
            else if (relatedObject is PolygonSeries)
            {
                candidates = FindPolygonLocations(ivit, relatedObject as PolygonSeries);
            }
            else if (relatedObject is ConstantLine)
            {
                candidates = FindConstantLineLocations(ivit, relatedObject as ConstantLine);
            }
            else if (relatedObject is Band)
            {
                candidates = FindBandLocations(ivit, relatedObject as Band);
            }
            else if (relatedObject is LineCollection)
            {
                candidates = FindLineCollectionLocations(ivit, relatedObject as LineCollection);
            }
            else if (relatedObject is BlockSeriesBase)
            {
                candidates = FindBlockSeriesLocations(ivit, relatedObject as BlockSeriesBase);
            }

            // A null result means there were no usable points, such as a missing axis.
            if (candidates == null)
                return;

            //Limit the number of candidates by taking every n:th.
            int iCount = candidates.Count;
            // The step is integer division, so the cap is approximate. For example, 130 candidates
            // with a cap of 50 gives a step of 2, keeping indices 0, 2, ..., 128, which is 65
            // points.
            if ((int)m_uMaxLocationCandidates < iCount)
            {
                int iMaxCount = (int)m_uMaxLocationCandidates;
                int iStep = iCount / iMaxCount;
                // Cannot go below 1 here because the count exceeds the cap, but it guards the loop
                // against a zero step.
                if (iStep < 1)
                    iStep = 1;
                List<PointFloat> thinned = new List<PointFloat>(iMaxCount);
                for (int i = 0; i < iCount; i += iStep)
                    thinned.Add(candidates[i]);
                candidates = thinned;
            }

            // The measured text size sets the footprint used by every overlap test below.
            float fWidth = ivit.title.m_rectFTextMeasured.Width;
            float fHeight = ivit.title.m_rectFTextMeasured.Height;
            iCount = candidates.Count;

            //Remove candidates that overlap non-movable titles.
            if (0 < iCount && 0 < m_titleListNonMovableItems.Count)
            {
                // The first candidate is saved so that the title can fall back to it if every
                // candidate is removed.
                PointFloat first = new PointFloat(candidates[0].X, candidates[0].Y);
                for (int i = 0; i < iCount; i++)
                {
                    // The rectangle is centered on the candidate, with coordinates truncated to
                    // whole pixels. For example, center (100.7, 40.2) and size 30.6×12.4 give left
                    // 85, top 34, width 30 and height 12.
                    RectangleRD r = new RectangleRD((float)(int)(candidates[i].X - fWidth / 2f), (float)(int)(candidates[i].Y - fHeight / 2f), (float)(int)fWidth, (float)(int)fHeight);
                    for (int j = 0; j < m_titleListNonMovableItems.Count; j++)
                    {
                        if (OverlapsTitle(r, m_titleListNonMovableItems[j]))
                        {
                            // Removing at i shifts the next candidate into place; i and iCount
                            // step back so it is tested, and the inner loop stops at the first
                            // overlap found.
                            candidates.RemoveAt(i);
                            i--;
                            iCount--;
                            break;
                        }
                    }
                }
                // A title always keeps at least one candidate, even one that overlaps fixed text.
                if (iCount == 0)
                    candidates.Add(first);
            }

            lock (ivit)
            {
                // ToArray gives the title its own array, swapped in under its lock.
                ivit.locations = candidates.ToArray();
            }
            // Converts right away, so screen and axis candidates match before any later use.
            UpdateLocationsAsXY(ivit);
        }

        private List<PointFloat> FindBlockSeriesLocations(TitleText ivit, BlockSeriesBase series)
        {
            // Block points go through the same generic search as line series. Block points come in
            // endpoint pairs when block indexing is used, and one per data point otherwise.
            return FindLocations(ivit, series, GetBlockSeriesPoints(series));
        }

        /// <summary>
        /// Convert screen candidate locations of the title to axis values.
        /// </summary>
        internal void UpdateLocationsAsXY(TitleText ivit)
        {
            // Without an owner view there is nothing to convert against, so the title's arrays are
            // left as they are.
            if (m_owner == null || ivit == null)
                return;

            // Cleared before locking, so a missing candidate array or unresolved axes leave the
            // axis array null instead of stale.
            ivit.originalLocationsAsXY = null;
            lock (ivit)
            {
                if (ivit.locations == null)
                    return;

                AxisY yAxis = ivit.yAxis;
                AxisX xAxis = ivit.xAxis;
                // The local copies are read again after ResolveAxes, so newly resolved axes are
                // used in the same call.
                if (yAxis == null || xAxis == null)
                {
                    // ResolveAxes may fill in the axes; the locals are read again so this call can
                    // use them.
                    ivit.ResolveAxes();
                    yAxis = ivit.yAxis;
                    xAxis = ivit.xAxis;
                }
                if (yAxis == null || xAxis == null)
                    return;

                PointFloat[] locations = ivit.locations;
                int iCount = locations.Length;
                PointDouble2D[] values = new PointDouble2D[iCount];
                double dXValue;
                float fGraphTop, fGraphHeight;
                // The y segment geometry is read once and reused for every candidate.
                yAxis.GetGraphSegmentTopAndHeight(out fGraphTop, out fGraphHeight);
                for (int i = 0; i < iCount; i++)
                {
                    PointFloat location = locations[i];
                    // X is truncated to a whole pixel before conversion. Y keeps its fraction and
                    // uses the segment's top and height. The result array has the same order as
                    // locations.
                    xAxis.CoordToValue((int)location.X, out dXValue, false, true);
                    values[i].X = dXValue;
                    values[i].Y = yAxis.ScreenToValueY(location.Y, fGraphTop, fGraphHeight);
                }
                ivit.originalLocationsAsXY = values;
            }
        }

        /// <summary>
        /// Check if the rectangle overlaps the given title.
        /// </summary>
        private bool OverlapsTitle(RectangleRD r, BatchTextDrawItem item)
        {
            // An angle that is a multiple of 360, such as -360 or 720, takes the axis-aligned path
            // below; 370 is treated as a 10-degree rotation.
            if (item.m_dAngle % 360d != 0d)
            {
                TitleBase title = item.m_titleRelated as TitleBase;
                // Items without a TitleBase title never block a candidate.
                if (title == null)
                    return false;

                //Corners of the rotated title.
                RectangleRD bounds = title.m_rectBounds;
                float fCenterX = (bounds.Left + bounds.Right) / 2f;
                float fCenterY = (bounds.Top + bounds.Bottom) / 2f;
                float fHalfWidth = bounds.Width / 2f;
                float fHalfHeight = bounds.Height / 2f;
                // The bounds' center and half sizes give the unrotated corners, which are then
                // rotated by the item's angle around that center.
                double dAngle = MathRoutines.DegreesAsRadians(item.m_dAngle);
                PointFloat topLeft = RotateAroundCenter(-fHalfWidth, -fHalfHeight, dAngle, fCenterX, fCenterY);
                PointFloat bottomLeft = RotateAroundCenter(-fHalfWidth, fHalfHeight, dAngle, fCenterX, fCenterY);
                PointFloat topRight = RotateAroundCenter(fHalfWidth, -fHalfHeight, dAngle, fCenterX, fCenterY);
                PointFloat bottomRight = RotateAroundCenter(fHalfWidth, fHalfHeight, dAngle, fCenterX, fCenterY);

                PointFloat rectTopLeft = new PointFloat(r.Left, r.Top);
                PointFloat rectTopRight = new PointFloat(r.Right, r.Top);
                PointFloat rectBottomLeft = new PointFloat(r.Left, r.Bottom);
                PointFloat rectBottomRight = new PointFloat(r.Right, r.Bottom);

                PointFloat[][] rectEdges = new PointFloat[][]
                {
                    new PointFloat[] { rectTopLeft, rectTopRight },
                    new PointFloat[] { rectTopLeft, rectBottomLeft },
                    new PointFloat[] { rectBottomLeft, rectBottomRight },
                    new PointFloat[] { rectTopRight, rectBottomRight }
                };
                PointFloat[][] titleEdges = new PointFloat[][]
                {
                    new PointFloat[] { topLeft, topRight },
                    new PointFloat[] { topLeft, bottomLeft },
                    new PointFloat[] { topRight, bottomRight },
                    new PointFloat[] { bottomLeft, bottomRight }
                };

                PointFloat crossing;
                // The four edges of the rectangle are tested against the four edges of the rotated
                // title, 16 segment tests in all; the first crossing ends the check.
                foreach (PointFloat[] rectEdge in rectEdges)
                {
                    foreach (PointFloat[] titleEdge in titleEdges)
                    {
                        if (MathRoutines.LineSegmentsIntersect(rectEdge[0], rectEdge[1], titleEdge[0], titleEdge[1], out crossing))
                            return true;
                    }
                }
                return false;
            }

            // Axis-aligned titles use a plain intersection with the title's stored bounds.
            if (item.m_titleRelated != null && r.IntersectsWith((item.m_titleRelated as TitleBase).m_rectBounds))
                return true;

            return false;
        }

        private static PointFloat RotateAroundCenter(float fOffsetX, float fOffsetY, double dAngle, float fCenterX, float fCenterY)
        {
            // The offset is rotated around the origin and then shifted to the center, which
            // rotates the corner around the center.
            PointFloat rotated = MathRoutines.RotatePoint(new PointFloat(fOffsetX, fOffsetY), dAngle);
            return new PointFloat(rotated.X + fCenterX, rotated.Y + fCenterY);
        }
        #endregion

        #region Line intersection methods
        /// <summary>
        /// Keep only candidates that are away from the given crossing points.
        /// </summary>
        private void IntersectionPointsChecker(List<PointFloat> lines, TitleText title)
        {
            #region Catch
            // A title without candidates has nothing to filter.
            if (title.locations == null || title.locations.Length < 1)
                return;
            #endregion
            // Works on a copy, so the title's array changes only once, at the end.
            List<PointFloat> locations =
                new List<PointFloat>(title.locations);

            int lineCount = lines.Count;
            int locationsCount = locations.Count;

            // For every crossing, the candidates near it are removed; the inner index steps back
            // after each removal so no candidate is skipped.
            for (int m = 0; m < lineCount; m++)
            {
                for (int i = 0; i < locationsCount; i++)
                {
                    if (!IsAwayFromPoint(title, locations[i], lines[m]))
                    {
                        locations.RemoveAt(i);
                        locationsCount--;
                        i--;
                    }
                }
            }

            // If every candidate is near a crossing, the title keeps its old array unchanged.
            if (0 < locations.Count)
            {
                title.locations = locations.ToArray();
            }
        }
        private bool IsAwayFromPoint(TitleText title, PointFloat center, PointFloat point)
        {
            // The box around a candidate is twice the title's width and height in each direction,
            // so 4w by 4h in total, edges included.
            float fWidth = title.title.m_rectFTextMeasured.Width;
            float fHeight = title.title.m_rectFTextMeasured.Height;

            // For example, a 40×10 title centered at (200,100) gives x 120–280 and y 80–120. Point
            // (270,105) is inside that box, so it is not away; point (281,105) is away.
            if (center.X - 2f * fWidth <= point.X && point.X <= center.X + 2f * fWidth &&
                center.Y - 2f * fHeight <= point.Y && point.Y <= center.Y + 2f * fHeight)
                return false;

            return true;
        }
        private List<PointFloat> LineCrossingPoints(PointFloat[] pline2P, PointFloat[] pline3P)
        {
            // Every crossing between any segment of the first line and any segment of the second
            // is collected. A line with fewer than two points has no segments.
            List<PointFloat> pflist_tmp = new List<PointFloat>(50);
            PointFloat pfRet = default(PointFloat);
            int pline2_len = pline2P.Length - 1;
            int pline3_len = pline3P.Length - 1;
            for (int i = 0; i < pline2_len; i++)
            {
                PointFloat p31 = new PointFloat(pline2P[i].X, pline2P[i].Y);
                PointFloat p32 = new PointFloat(pline2P[i + 1].X, pline2P[i + 1].Y);
                float x31 = p31.X;
                float y31 = p31.Y;
                float x32 = p32.X;
                float y32 = p32.Y;

                for (int j = 0; j < pline3_len; j++)
                {
                    PointFloat p41 = new PointFloat(pline3P[j].X, pline3P[j].Y);
                    PointFloat p42 = new PointFloat(pline3P[j + 1].X, pline3P[j + 1].Y);
                    float x41 = p41.X;
                    float y41 = p41.Y;
                    float x42 = p42.X;
                    float y42 = p42.Y;

                    // Bounding-box rejection: if both ends of one segment lie strictly on one side
                    // of both ends of the other, on either axis, they cannot cross, and the exact
                    // test is skipped.
                    if (
x31 < x41 && x31 < x42 && x32 < x41 && x32 < x42
|| y31 < y41 && y31 < y42 && y32 < y41 && y32 < y42
|| x41 < x31 && x41 < x32 && x42 < x31 && x42 < x32
|| y41 < y31 && y41 < y32 && y42 < y31 && y42 < y32
) continue;

                    // Only real crossings are added, and IndexOf keeps each crossing point once.
                    if (MathRoutines.LineSegmentsIntersect(p31, p32, p41, p42, out pfRet) == true)
                    {
                        PointFloat pfTemp = new PointFloat(pfRet.X, pfRet.Y);
                        if (pflist_tmp.IndexOf(pfTemp) < 0)
                            pflist_tmp.Add(pfTemp);
                    }
                }
            }

            return pflist_tmp;
        }
        #endregion

        #region Candidate locations
        private List<PointFloat> FindBandLocations(TitleText ivit, Band band)
        {
            // The angle is reduced modulo 360 before converting to radians.
            double dAngle = MathRoutines.DegreesAsRadians(ivit.title.m_dAngle % 360d);
            float fWidth = ivit.title.m_rectFTextMeasured.Width;
            float fHeight = ivit.title.m_rectFTextMeasured.Height;
            List<PointFloat> locations = new List<PointFloat>(100);

            //Size of the rotated title.
            PointFloat[] corners = new PointFloat[]
            {
                MathRoutines.Rotate(new PointFloat(-fWidth / 2f, -fHeight / 2f), dAngle),
                MathRoutines.Rotate(new PointFloat(fWidth / 2f, -fHeight / 2f), dAngle),
                MathRoutines.Rotate(new PointFloat(fWidth / 2f, fHeight / 2f), dAngle),
                MathRoutines.Rotate(new PointFloat(-fWidth / 2f, fHeight / 2f), dAngle)
            };
            // The min and max over the four rotated corners give the axis-aligned size the title
            // needs. For example, a 40×10 title at 90 degrees needs 10×40.
            float fMaxX = float.MinValue;
            float fMinX = float.MaxValue;
            float fMaxY = float.MinValue;
            float fMinY = float.MaxValue;
            foreach (PointFloat corner in corners)
            {
                if (corner.X > fMaxX)
                    fMaxX = corner.X;
                if (corner.X < fMinX)
                    fMinX = corner.X;
                if (corner.Y > fMaxY)
                    fMaxY = corner.Y;
                if (corner.Y < fMinY)
                    fMinY = corner.Y;
            }
            fWidth = fMaxX - fMinX;
            fHeight = fMaxY - fMinY;
            // The border width is truncated and used as an inset on each side of the x-bound band
            // rectangles.
            int iBorderWidth = (int)band.m_dBorderWidth;

            // X-bound bands can render as several rectangles, both regular and extra. Each one
            // with positive size gets its own grid, inset by the border.
            if (band.m_enumBinding == AxisBinding.XAxis)
            {
                List<RectangleRD> rects = new List<RectangleRD>();
                rects.AddRange(band.m_listRenderedRects);
                rects.AddRange(band.m_listRenderedRectsExtra);
                foreach (RectangleRD r in rects)
                {
                    if (0f < r.Width && 0f < r.Height)
                    {
                        AddGridLocations(locations,
                            (int)r.Left + iBorderWidth, (int)r.Top + iBorderWidth,
                            (int)r.Right - iBorderWidth, (int)r.Bottom - iBorderWidth,
                            fWidth, fHeight);
                    }
                }
            }
            else if (0f < band.m_rectRendered.Width && 0f < band.m_rectRendered.Height)
            {
                // Other bindings use the single rendered rectangle, without the border inset.
                AddGridLocations(locations,
                    (int)band.m_rectRendered.Left, (int)band.m_rectRendered.Top,
                    (int)band.m_rectRendered.Right, (int)band.m_rectRendered.Bottom,
                    fWidth, fHeight);
            }

            return locations;
        }
        private static void AddGridLocations(List<PointFloat> locations, int iLeft, int iTop, int iRight, int iBottom, float fWidth, float fHeight)
        {
            // Centers start half a title inside each edge and step by a quarter title, so the
            // title stays inside the rectangle. For example, left 0, right 100 and width 40 give x
            // = 20, 30, ..., 70, which is 6 columns.
            for (float x = iLeft + fWidth / 2f; x < iRight - fWidth / 2f; x += fWidth / 4f)
            {
                for (float y = iTop + fHeight / 2f; y < iBottom - fHeight / 2f; y += fHeight / 4f)
                {
                    locations.Add(new PointFloat(x, y));
                }
            }
        }
        private List<PointFloat> FindConstantLineLocations(TitleText ivit, ConstantLine line)
        {
            List<PointFloat> locations = new List<PointFloat>(50);
            RectangleRD lineRect = line.m_rectBounds;
            int iWidth = (int)ivit.title.m_rectFTextMeasured.Width;
            int iHeight = (int)ivit.title.m_rectFTextMeasured.Height;
            // The limits keep a title's center half a width inside the right margin, and a full
            // height inside the top and bottom margins.
            int iRight = renderOptions.m_iChartWidth - renderOptions.m_viewXY.m_iMarginRight - iWidth / 2;
            int iTop = renderOptions.m_viewXY.m_iMarginTop + iHeight;
            int iBottom = renderOptions.m_iChartHeight - renderOptions.m_viewXY.m_iMarginBottom - iHeight;
            // For example, with height 12, top margin 20, chart height 400, bottom margin 30 and a
            // line spanning 100 to 102: top limit 32, bottom limit 358. Both rows are used, at y
            // 94 and y 108.
            bool bAbove = iTop < lineRect.Top && lineRect.Top < iBottom + iHeight;
            bool bBelow = iTop - iHeight < lineRect.Bottom && lineRect.Bottom < iBottom;
            int iAboveY = (int)lineRect.Top - iHeight / 2;
            int iBelowY = (int)lineRect.Bottom + iHeight / 2;

            if (bAbove)
            {
                // The row starts half a width right of the left margin and steps one title width,
                // so the titles in a row sit side by side without overlapping.
                for (int x = renderOptions.m_viewXY.m_iMarginLeft + iWidth / 2; x < iRight; x += iWidth)
                    locations.Add(new PointFloat((float)x, (float)iAboveY));
            }
            if (bBelow)
            {
                for (int x = renderOptions.m_viewXY.m_iMarginLeft + iWidth / 2; x < iRight; x += iWidth)
                    locations.Add(new PointFloat((float)x, (float)iBelowY));
            }

            return locations;
        }
        private List<PointFloat> FindPolygonLocations(TitleText ivit, PolygonSeries polygon)
        {
            // Searches only where the polygon's fill is drawn. Each kept position has all four
            // corners of the title inside the polygon.
            List<PointFloat> locations = new List<PointFloat>((int)m_uMaxLocationCandidates);
            float fWidth = ivit.title.m_rectFTextMeasured.Width;
            float fHeight = ivit.title.m_rectFTextMeasured.Height;
            float fMinX = renderOptions.m_viewXY.m_iMarginLeft;
            // Upper limits subtract the full title size, because x and y here are the title's
            // top-left corner, not its center.
            float fMaxX = renderOptions.m_iChartWidth - renderOptions.m_viewXY.m_iMarginRight - fWidth;
            float fMinY = renderOptions.m_viewXY.m_iMarginTop;
            float fMaxY = renderOptions.m_iChartHeight - renderOptions.m_viewXY.m_iMarginBottom - fHeight;
            PointFloat corner = default(PointFloat);
            RectangleRD graphRect = polygon.m_xAxis.m_segmentLayout.GraphRect;

            foreach (RectangleRD fillRect in polygon.m_listFillRects)
            {
                RectangleRD r = fillRect;
                // Clips the fill slice to the graph area. Slices thinner than one pixel after
                // clipping are skipped.
                r.Intersect(graphRect);
                if (r.Width < 1f || r.Height < 1f)
                    continue;

                // Steps are one full title size, so candidates from the same slice do not overlap
                // each other.
                for (float x = r.Left + fWidth / 2f; x < r.Right - fWidth; x += fWidth)
                {
                    if (x < fMinX || fMaxX < x)
                        continue;

                    for (float y = r.Top + fHeight / 2f; y < r.Bottom - fHeight; y += fHeight)
                    {
                        if (y < fMinY || fMaxY < y)
                            continue;

                        //All corners of the title must be inside the polygon.
                        corner.X = x;
                        // The corners are tested in the order top-left, top-right, bottom-right,
                        // bottom-left; the first corner outside rejects the position.
                        corner.Y = y;
                        if (!MathRoutines.IsPointInPolygon(corner, polygon.m_screenPoints))
                            continue;
                        corner.X = x + fWidth;
                        if (!MathRoutines.IsPointInPolygon(corner, polygon.m_screenPoints))
                            continue;
                        corner.Y = y + fHeight;
                        if (!MathRoutines.IsPointInPolygon(corner, polygon.m_screenPoints))
                            continue;
                        corner.X = x;
                        if (!MathRoutines.IsPointInPolygon(corner, polygon.m_screenPoints))
                            continue;

                        // The stored point is the title's center, half a size from the top-left
                        // corner that was tested.
                        locations.Add(new PointFloat(x + fWidth / 2f, y + fHeight / 2f));
                    }
                }
            }

            return locations;
        }
        private List<PointFloat> FindBarLocations(TitleText ivit, BarSeries ipls_Series)
        {
            List<PointFloat> locationDeltas = new List<PointFloat>(50);

            float fSelfHeight = ivit.title.m_rectFTextMeasured.Height;

            // Only bars whose horizontal center lies between the left and right margins get
            // candidates.
            for (int z = ipls_Series.m_visibleBars.Rectangles.Count, i = 0; i < z; i++)
            {
                RectangleRD r = ipls_Series.m_visibleBars.Rectangles[i];
                float fCenterX = (r.Left + r.Right) / 2f;
                if (!(fCenterX < renderOptions.m_viewXY.m_iMarginLeft) &&
                    !(renderOptions.m_iChartWidth - renderOptions.m_viewXY.m_iMarginRight < fCenterX))
                {
                    // Candidates stack upward from the bar's bottom in steps of one title height.
                    // For example, a bar from 100 to 160 with height 20 gives y = 170, 150, 130,
                    // 110 and 90, before the vertical limit check.
                    for (float y = r.Bottom + fSelfHeight / 2f; r.Top - fSelfHeight < y; y -= fSelfHeight)
                    {
                        // Keeps a candidate only when the whole title height fits between the top
                        // and bottom margins.
                        if (!(y < renderOptions.m_viewXY.m_iMarginTop + fSelfHeight / 2f) &&
                            !(renderOptions.m_iChartHeight - renderOptions.m_viewXY.m_iMarginBottom - fSelfHeight / 2f < y))
                        {
                            locationDeltas.Add(new PointFloat(fCenterX, y));
                        }
                    }
                }
            }

            return locationDeltas;
        }
        private List<PointFloat> FindLineSeriesLocations(TitleText ivit, PointLineSeriesBase ipls_Series)
        {
            // Every PointLineSeriesBase kind uses the generic search with points sampled over the
            // full x-axis range.
            return FindLocations(ivit, ipls_Series, GetSeriesPoints(ipls_Series));
        }
        private List<PointFloat> FindLocations(TitleText title, SeriesBaseXY series, PointFloat[] pfLocations)
        {
            // Null points (missing axes or view) give a null list, so SetPreferredLocation leaves
            // the title with no candidates.
            if (pfLocations == null)
                return null;

            List<PointFloat> locationResult = new List<PointFloat>(2000);

            float fSelfHeight = title.title.m_rectFTextMeasured.Height;
            float fSelfWidth = title.title.m_rectFTextMeasured.Width;

            // The four bounds limit a candidate center so that the title stays within the margins:
            // left margin plus half width, right edge minus half width, and likewise vertically.
            float fSelfXDeltaMax = renderOptions.m_viewXY.m_iMarginLeft + fSelfWidth / 2f;
            float fSelfXDelta = renderOptions.m_iChartWidth - renderOptions.m_viewXY.m_iMarginRight - fSelfWidth / 2f;
            float fSelfYDeltaMax = renderOptions.m_viewXY.m_iMarginTop + fSelfHeight / 2f;
            float fSelfYDelta = renderOptions.m_iChartHeight - renderOptions.m_viewXY.m_iMarginBottom - fSelfHeight / 2f;

            if (pfLocations.Length != 0)
            {
                // More than 500 points switches to four corner candidates per point; fewer points
                // sample along each segment instead.
                bool bHotfixForPlacement = 500 < pfLocations.Length;

                // The last point is never a start point, because the candidate helpers also read
                // the point after it.
                int iLeanCount = pfLocations.Length - 1;
                float fLastX = float.MaxValue;
                float fLastY = float.MaxValue;
                for (int i = 0; i < iLeanCount; i++)
                {
                    float fX = pfLocations[i].X;
                    float fY = pfLocations[i].Y;

                    // A point within 2 px of the last processed point on both axes is skipped. For
                    // example, after (100,50), point (101.5,51) is skipped. The comparison is with
                    // the last kept point, not the skipped one.
                    if (Math.Abs(fLastX - fX) < 2f && Math.Abs(fLastY - fY) < 2f)
                        continue;

                    AddCandidatesAroundPoint(
                        bHotfixForPlacement,
                        ref locationResult,
                        pfLocations, fSelfHeight, fSelfWidth,
                        fSelfXDeltaMax, fSelfXDelta, fSelfYDeltaMax, fSelfYDelta,
                        i);
                    fLastX = fX;
                    fLastY = fY;
                }

                // When no candidate passes, the first point with room for the title inside the
                // graph becomes the only candidate.
                if (locationResult.Count < 1)
                {
                    for (int z = pfLocations.Length, i = 0; i < z; i++)
                    {
                        float fX = pfLocations[i].X;
                        float fY = pfLocations[i].Y;
                        if (renderOptions.m_viewXY.m_iMarginLeft < fX &&
                            fX < renderOptions.m_iChartWidth - renderOptions.m_viewXY.m_iMarginRight - fSelfWidth &&
                            renderOptions.m_viewXY.m_iMarginTop + fSelfHeight < fY &&
                            fY < renderOptions.m_iChartHeight - renderOptions.m_viewXY.m_iMarginBottom - fSelfHeight)
                        {
                            locationResult.Add(new PointFloat(fX, fY));
                            break;
                        }
                    }
                }

                // The series' points are recorded so that data-overlap and crossing checks see the
                // same geometry used here.
                lock (m_dictionarySeriesLocation)
                {
                    if (m_dictionarySeriesLocation.ContainsKey(series))
                    {
                        m_dictionarySeriesLocation.Remove(series);
                    }
                    m_dictionarySeriesLocation.Add(series, pfLocations);
                }
            }

            return locationResult;
        }
        private List<PointFloat> FindLineCollectionLocations(TitleText ivit, LineCollection ipls_Series)
        {
            // Points arrive as segment endpoint pairs, with A at even indices and B at the
            // following odd index.
            PointFloat[] pfLocations = GetSeriesPoints(ipls_Series);
            if (pfLocations == null)
            {
                return null;
            }

            List<PointFloat> locationResult = new List<PointFloat>(2000);

            float fSelfHeight = ivit.title.m_rectFTextMeasured.Height;
            float fSelfWidth = ivit.title.m_rectFTextMeasured.Width;

            float fSelfXDeltaMax = renderOptions.m_viewXY.m_iMarginLeft + fSelfWidth / 2f;
            float fSelfXDelta = renderOptions.m_iChartWidth - renderOptions.m_viewXY.m_iMarginRight - fSelfWidth / 2f;
            float fSelfYDeltaMax = renderOptions.m_viewXY.m_iMarginTop + fSelfHeight / 2f;
            float fSelfYDelta = renderOptions.m_iChartHeight - renderOptions.m_viewXY.m_iMarginBottom - fSelfHeight / 2f;

            if (pfLocations.Length != 0)
            {
                bool bHotfixForPlacement = 500 < pfLocations.Length;
                int iLeanCount = pfLocations.Length - 1;
                float fLastX = float.MaxValue;
                float fLastY = float.MaxValue;
                // Stepping by 2 visits only the start of each segment, and the helpers read the
                // segment's end at i+1.
                for (int i = 0; i < iLeanCount; i += 2)
                {
                    float fX = pfLocations[i].X;
                    float fY = pfLocations[i].Y;

                    if (Math.Abs(fLastX - fX) < 2f && Math.Abs(fLastY - fY) < 2f)
                        continue;

                    AddCandidatesAroundPoint(
                        bHotfixForPlacement,
                        ref locationResult,
                        pfLocations, fSelfHeight, fSelfWidth,
                        fSelfXDeltaMax, fSelfXDelta, fSelfYDeltaMax, fSelfYDelta,
                        i);
                    fLastX = fX;
                    fLastY = fY;
                }

                // As in FindLocations, falls back to the first point with room for the title
                // inside the graph.
                if (locationResult.Count < 1)
                {
                    for (int z = pfLocations.Length, i = 0; i < z; i++)
                    {
                        float fX = pfLocations[i].X;
                        float fY = pfLocations[i].Y;
                        if (renderOptions.m_viewXY.m_iMarginLeft < fX &&
                            fX < renderOptions.m_iChartWidth - renderOptions.m_viewXY.m_iMarginRight - fSelfWidth &&
                            renderOptions.m_viewXY.m_iMarginTop + fSelfHeight < fY &&
                            fY < renderOptions.m_iChartHeight - renderOptions.m_viewXY.m_iMarginBottom - fSelfHeight)
                        {
                            locationResult.Add(new PointFloat(fX, fY));
                            break;
                        }
                    }
                }

                // Replaces this collection's entry so that FindCandidateLocations tests against
                // these same segments.
                lock (m_dictionarySeriesLocation)
                {
                    if (m_dictionarySeriesLocation.ContainsKey(ipls_Series))
                    {
                        m_dictionarySeriesLocation.Remove(ipls_Series);
                    }
                    m_dictionarySeriesLocation.Add(ipls_Series, pfLocations);
                }
            }

            return locationResult;
        }
        private PointFloat[] GetBlockSeriesPoints(BlockSeriesBase ipls_Series)
        {
            // With block indexing, each block in the visible x range adds two points: (column 0,
            // column 1) and (column 2, column 3). This gives endpoint pairs, so filters step by 2.
            if (ipls_Series.m_bUseBlockIndexing)
            {
                if (ipls_Series.m_blockIndices != null)
                {
                    int BlockIndexMin = ipls_Series.GetBlockIndex(ipls_Series.m_xAxis.m_dMinimum);
                    int BlockIndexMax = ipls_Series.GetBlockIndex(ipls_Series.m_xAxis.m_dMaximum);
                    // Two screen points are stored per block. For example, block indices 3 to 5
                    // give (5-3+1)·2 = 6 points.
                    PointFloat[] fLocations = new PointFloat[(BlockIndexMax - BlockIndexMin + 1) * 2];

                    int index = 0;
                    for (int i = BlockIndexMin; i <= BlockIndexMax; i++)
                    {
                        fLocations[index].X = ipls_Series.m_xAxis.ValueToScreenX(ipls_Series.m_blockIndices[i, 0], false, null);
                        fLocations[index].Y = ipls_Series.m_yAxis.ValueToScreenY(ipls_Series.m_blockIndices[i, 1]);
                        index++;
                        fLocations[index].X = ipls_Series.m_xAxis.ValueToScreenX(ipls_Series.m_blockIndices[i, 2], false, null);
                        fLocations[index].Y = ipls_Series.m_yAxis.ValueToScreenY(ipls_Series.m_blockIndices[i, 3]);
                        index++;
                    }

                    // Returns null only when block indexing is enabled but there are no block
                    // indices.
                    return fLocations;
                }
            }
            else
            {
                int blockIndex, indexInBlock, indexInBlockMax;
                int indexMin = ipls_Series.GetIndex(ipls_Series.m_xAxis.m_dMinimum, out blockIndex, out indexInBlock);
                // This second call writes into indexInBlock and indexInBlockMax, so the block
                // index found for the minimum stays available for the y lookups.
                int indexMax = ipls_Series.GetIndex(ipls_Series.m_xAxis.m_dMaximum, out indexInBlock, out indexInBlockMax);

                if (ipls_Series is LiteFreeformLineSeries)
                {
                    // For this series type, the range runs to the last point in the block, not to
                    // the axis maximum.
                    indexMax = ipls_Series.m_iBlockPointCount - 1;
                }

                PointFloat[] fLocations = new PointFloat[indexMax - indexMin + 1];

                int index = 0;
                // blockIndex and blockStart are passed by reference to TryGetYValue for each
                // point.
                int blockStart = ipls_Series.m_blockStartIndices[indexMin];
                for (int i = indexMin; i <= indexMax; i++)
                {
                    fLocations[index].X = ipls_Series.m_xAxis.ValueToScreenX(ipls_Series.GetXValue(i), false, null);
                    double yValue;
                    // The loop stops at the first point whose y value cannot be read; the array
                    // keeps its full length.
                    if (ipls_Series.TryGetYValue(i, ref blockIndex, ref blockStart, out yValue) == false)
                        break;

                    fLocations[index].Y = ipls_Series.m_yAxis.ValueToScreenY(yValue);

                    index++;
                }

                return fLocations;
            }

            return null;
        }
        private PointFloat[] GetSeriesPoints(SeriesBaseXY pline)
        {
            #region Catch.
            // Any missing view, axis list or series axis gives null, which callers treat as "no
            // points".
            if (renderOptions == null || renderOptions.m_viewXY == null || renderOptions.m_viewXY.m_listYAxes == null ||
                pline.m_xAxis == null || pline.m_yAxis == null)
                return null;
            #endregion

            PointFloat[] PointFloatArray;
            // Line collections are turned into two value points per segment, A then B, and
            // converted to screen in one call.
            if (pline is LineCollection)
            {
                LineCollection pline2 = (LineCollection)pline;
                IList<SegmentLine> lineCollection = pline2.m_aLineSegments;
                int lineCount = lineCollection.Count;

                PointDouble2D[] pfs = new PointDouble2D[lineCount * 2];
                for (int i = 0; i < lineCount; i++)
                {
                    pfs[i * 2].X = lineCollection[i].AX;
                    pfs[i * 2].Y = lineCollection[i].AY;
                    pfs[i * 2 + 1].X = lineCollection[i].BX;
                    pfs[i * 2 + 1].Y = lineCollection[i].BY;
                }

                float fy;
                float fHeight;
                // The y segment's top and height place the converted points in the right stacked
                // segment.
                pline2.m_yAxis.GetGraphSegmentTopAndHeight(out fy, out fHeight);

                PointFloatArray = null;
                renderOptions.ViewXY.ConvertValuesToScreenPoints(0, pfs, fy, fHeight, pline2.m_xAxis.m_dMinimum, pline2.m_xAxis.m_dMaximum,
                    pline2.m_xAxis, pline2.m_yAxis, ref PointFloatArray);

                return PointFloatArray;
            }

            // Series on a y axis that is not in the view's list give no points.
            if ((renderOptions.m_viewXY.m_listYAxes == null ? -1 : renderOptions.m_viewXY.m_listYAxes.IndexOf(pline.m_yAxis)) < 0)
                return null;

            FreeformPointLineSeries fplsDefault = null;
            PointLineSeries plsDefault = null;
            if (pline is PointLineSeries)
            {
                plsDefault = pline as PointLineSeries;
            }
            else if (pline is FreeformPointLineSeries)
            {
                fplsDefault = pline as FreeformPointLineSeries;
            }

            PointLineSeriesBase pline3 = pline as PointLineSeriesBase;
            // The series' draw and scan state is saved here and then overridden, so that point
            // generation covers the whole x-axis range. Every field is restored before returning.
            double pline2UIPosBegin = pline3.m_dUIPosBegin;
            int pline2BaseIndexMin = pline3.m_iBaseIndexMin;

            #region Making the series with all data.
            int fplsDefaultIndexMin = 0, pls_tickIndexMin = 0, pls_tickIndexMax = 0;
            double pls_xMin = pline3.m_dXMin;
            int pline2_tickIndexMin = pline3.m_iTickIndexMin;
            int pline2_tickIndexMax = pline3.m_iTickIndexMax;
            int pline2_pFastestIndexPrev = pline3.m_iFastestIndexPrev;
            if (fplsDefault != null)
            {
                fplsDefaultIndexMin = fplsDefault.m_iScanIndexMin;
                fplsDefault.m_iScanIndexMin = 0;
            }
            if (plsDefault != null)
            {
                pls_tickIndexMin = plsDefault.m_iDrawIndexMin;
                pls_tickIndexMax = plsDefault.m_iDrawIndexMax;
                plsDefault.m_iDrawIndexMin = 0;
                plsDefault.m_iDrawIndexMax = 0;
            }
            // A -1 base and fastest index, with the start set to the axis minimum, make generation
            // begin at the left edge of the axis.
            pline3.m_iBaseIndexMin = -1;
            pline3.m_dUIPosBegin = pline3.m_xAxis.m_dMinimum;
            pline3.m_iFastestIndexPrev = -1;
            pline3.m_dXMin = pline3.m_xAxis.m_dMinimum;

            if (pline3 is HighLowSeriesBase)
            {
                PointFloat[] _tmp1 = null;
                int[] _tmp2 = null;
                // For high-low series, the returned array and the extra out array are joined, the
                // extra array placed after the first.
                PointFloatArray = (pline3 as HighLowSeriesBase).GetHighLowPoints(
                    pline3.m_xAxis.m_dMinimum, pline3.m_xAxis.m_dMaximum,
                    renderOptions.m_iChartWidth,
                    renderOptions.m_viewXY.m_iMarginLeft, renderOptions.m_viewXY.m_iMarginRight,
                    0, pline3.m_xAxis.m_dMinimum, 1, out _tmp1, 0d, out _tmp2);
                if (_tmp1 != null)
                {
                    PointFloat[] pTemp = new PointFloat[PointFloatArray.Length + _tmp1.Length];
                    Array.Copy(PointFloatArray, pTemp, PointFloatArray.Length);
                    Array.Copy(_tmp1, 0, pTemp, PointFloatArray.Length, _tmp1.Length);
                    PointFloatArray = pTemp;
                }
            }
            else
            {
                List<int[]> _temp = null;
                // Other series return a list of arrays, which is flattened in order into one point
                // array.
                List<PointFloat[]> pfArrays = pline3.GetPointArrays(
                    pline3.m_xAxis.m_dMinimum, pline3.m_xAxis.m_dMaximum,
                    renderOptions.m_iChartWidth,
                    renderOptions.m_viewXY.m_iMarginLeft, renderOptions.m_viewXY.m_iMarginRight,
                    0, pline3.m_xAxis.m_dMinimum,
                    1,
                    (double)pline3.m_iCoordCount,
                    false, out _temp, false);
                //Flatten.
                List<PointFloat> tmpPF = new List<PointFloat>();
                if (pfArrays != null)
                {
                    foreach (PointFloat[] iv in pfArrays)
                    {
                        tmpPF.AddRange(iv);
                    }
                }

                PointFloatArray = tmpPF.ToArray();
            }

            // Restores the saved state so that normal rendering continues as before this sampling
            // pass.
            if (fplsDefault != null)
            {
                fplsDefault.m_iScanIndexMin = fplsDefaultIndexMin;
            }
            if (plsDefault != null)
            {
                plsDefault.m_iDrawIndexMin = pls_tickIndexMin;
                plsDefault.m_iDrawIndexMax = pls_tickIndexMax;
            }
            pline3.m_dUIPosBegin = pline2UIPosBegin;
            pline3.m_iBaseIndexMin = pline2BaseIndexMin;
            pline3.m_iTickIndexMin = pline2_tickIndexMin;
            pline3.m_iTickIndexMax = pline2_tickIndexMax;
            pline3.m_iFastestIndexPrev = pline2_pFastestIndexPrev;
            pline3.m_dXMin = pls_xMin;
            #endregion

            return PointFloatArray;
        }
        private static void AddCandidatesAroundPoint(
            bool bHotfixForPlacement,
            ref List<PointFloat> locationResult,
            PointFloat[] plfPointsResult,
            float fSelfHeight, float fSelfWidth,
            float fSelfXDeltaMax, float fSelfXDelta, float fSelfYDeltaMax, float fSelfYDelta,
            int i)
        {
            // Many-points mode: four candidates sit diagonally around point i, each half a title
            // plus 1 px away. For example, point (200,100) with a 40×10 title gives (179,94),
            // (179,106), (221,94) and (221,106).
            if (bHotfixForPlacement)
            {
                float iLineWidth = 1;
                PointFloat[] pfMovablePoints = new PointFloat[4];

                float fX = plfPointsResult[i].X;
                float fY = plfPointsResult[i].Y;

                pfMovablePoints[0] = new PointFloat(fX - fSelfWidth / 2f - iLineWidth, fY - fSelfHeight / 2f - iLineWidth);
                pfMovablePoints[1] = new PointFloat(fX - fSelfWidth / 2f - iLineWidth, fY + fSelfHeight / 2f + iLineWidth);
                pfMovablePoints[2] = new PointFloat(fX + fSelfWidth / 2f + iLineWidth, fY - fSelfHeight / 2f - iLineWidth);
                pfMovablePoints[3] = new PointFloat(fX + fSelfWidth / 2f + iLineWidth, fY + fSelfHeight / 2f + iLineWidth);

                for (int e = 0; e < 4; e++)
                {
                    float fMovableX = pfMovablePoints[e].X;
                    float fMovableY = pfMovablePoints[e].Y;

                    // The candidate must fit horizontally, and i must be above 0 because the
                    // checks read the points before and after i.
                    if (fSelfXDeltaMax <= fMovableX &&
                        fMovableX <= fSelfXDelta &&
                        0 < i)
                    {
                        bool bOk = false;
                        // A candidate no lower than both neighbours is placed above the line; its
                        // top edge must be inside the vertical limits.
                        if (fMovableY <= plfPointsResult[i - 1].Y &&
                            fMovableY <= plfPointsResult[i + 1].Y)
                        {
                            if (fSelfYDeltaMax < fMovableY - fSelfHeight / 2f &&
                                fMovableY - fSelfHeight / 2f < fSelfYDelta)
                            {
                                bOk = !CheckOverlap(plfPointsResult, i, fMovableX, fMovableY, fSelfWidth, fSelfHeight);
                            }
                        }
                        else if (
                            plfPointsResult[i - 1].Y <= fMovableY &&
                            plfPointsResult[i + 1].Y <= fMovableY &&
                            fSelfYDeltaMax < fMovableY &&
                            fMovableY < fSelfYDelta)
                        {
                            bOk = !CheckOverlap(plfPointsResult, i, fMovableX, fMovableY, fSelfWidth, fSelfHeight);
                        }

                        if (bOk == true)
                            locationResult.Add(pfMovablePoints[e]);
                    }
                }
            }
            else
            {
                // With 500 points or fewer, candidates are sampled along the segment from i to i+1
                // instead.
                AddCandidatesAlongSegment(ref locationResult,
                    plfPointsResult,
                    fSelfHeight, fSelfWidth,
                    fSelfXDeltaMax, fSelfXDelta, fSelfYDeltaMax, fSelfYDelta, i);
            }
        }

        private static void AddCandidatesAlongSegment(ref List<PointFloat> ivpf,
            PointFloat[] ipfMin,
            float fSelfHeight, float fSelfWidth,
            float fSelfXDeltaMax, float fSelfXDelta, float fSelfYDeltaMax, float fSelfYDelta,
            int i)
        {
            // The last index has no following point, so there is no segment to sample.
            if (ipfMin.Length - 1 <= i)
                return;

            // The number of samples is 500 divided by the point count, clamped to 2–100. For
            // example, 20 points give 25, 100 give 5, 300 give 2 and 1 gives 100. Above 500 points
            // nothing is sampled.
            float iParts = 500f / ipfMin.Length;
            if (iParts < 1)
                return;
            else if (iParts < 2)
            {
                iParts = 2;
            }
            else if (100 < iParts)
            {
                iParts = 100;
            }

            float fX1 = ipfMin[i].X;
            float fY1 = ipfMin[i].Y;
            float fX2 = ipfMin[i + 1].X;
            float fY2 = ipfMin[i + 1].Y;

            // Samples sit at fractions 0, 1/n, ..., (n-1)/n of the segment; the end point is
            // reached as the start of the next segment.
            float fDeltaX = (fX2 - fX1) / iParts;
            float fDeltaY = (fY2 - fY1) / iParts;

            for (float o = 0; o < iParts; o++)
            {
                float x = fX1 + o * fDeltaX;
                float y = fY1 + o * fDeltaY;

                float iLineWidth = 1;
                PointFloat[] ipn = new PointFloat[4];
                // Each sample adds up to four diagonal candidates, half a title plus 1 px away,
                // like the many-points mode.
                ipn[0] = new PointFloat(x - fSelfWidth / 2f - iLineWidth, y - fSelfHeight / 2f - iLineWidth);
                ipn[1] = new PointFloat(x - fSelfWidth / 2f - iLineWidth, y + fSelfHeight / 2f + iLineWidth);
                ipn[2] = new PointFloat(x + fSelfWidth / 2f + iLineWidth, y - fSelfHeight / 2f - iLineWidth);
                ipn[3] = new PointFloat(x + fSelfWidth / 2f + iLineWidth, y + fSelfHeight / 2f + iLineWidth);

                for (int e = 0; e < 4; e++)
                {
                    float fMovableX = ipn[e].X;
                    float fMovableY = ipn[e].Y;

                    // A candidate must lie within all four bounds, and CheckOverlap must find no
                    // nearby points in the title's rectangle.
                    if (fSelfXDeltaMax <= fMovableX && fMovableX <= fSelfXDelta &&
                        fSelfYDeltaMax <= fMovableY && fMovableY <= fSelfYDelta &&
                        CheckOverlap(ipfMin, i, fMovableX, fMovableY, fSelfWidth, fSelfHeight) == false)
                        ivpf.Add(ipn[e]);
                }
            }
        }

        private static bool CheckOverlap(PointFloat[] ipfMin, int iIndex, float fX, float fY, float fWidth, float fHeight)
        {
            // These track the smallest and largest y of the points scanned so far on one side,
            // reset before the other side.
            float fLastMaxY = float.MaxValue;
            float fLastMinY = float.MinValue;

            // The title spans from fY - h/2 to fY + h/2. For example, center (100,50) with 20×10
            // gives left 90 and a y span of 45–55.
            float fLimitLeft = fX - fWidth / 2f;
            float fMovableMaxY = fY - fHeight / 2f;
            float fMovableMinY = fY + fHeight / 2f;

            int l = iIndex - 1;
            // Scans left from the point before iIndex while points stay at or right of the title's
            // left edge. The scan covers the title width only when x values increase.
            while (0 <= l && fLimitLeft <= ipfMin[l].X)
            {
                float fBlackY = ipfMin[l].Y;
                // A point whose y falls inside the title's span means the data passes through the
                // title.
                if (fMovableMaxY <= fBlackY && fBlackY <= fMovableMinY)
                    return true;

                if (fBlackY < fLastMaxY)
                    fLastMaxY = fBlackY;
                if (fLastMinY < fBlackY)
                    fLastMinY = fBlackY;

                // Even with no point inside the span, points above and below it mean a line
                // crosses it. For example, y 40 and y 60 around span 45–55 count as an overlap.
                if (fLastMaxY <= fMovableMaxY && fMovableMinY <= fLastMinY)
                    return true;

                l--;
            }

            // The right side is scanned the same way with fresh extremes. The point at iIndex
            // itself is not tested.
            l = iIndex + 1;
            float fLimitRight = fX + fWidth / 2f;
            int iLengths = ipfMin.Length;
            fLastMaxY = float.MaxValue;
            fLastMinY = float.MinValue;
            while (l < iLengths && ipfMin[l].X <= fLimitRight)
            {
                float fBlackY = ipfMin[l].Y;
                if (fMovableMaxY <= fBlackY && fBlackY <= fMovableMinY)
                    return true;

                if (fBlackY < fLastMaxY)
                    fLastMaxY = fBlackY;
                if (fLastMinY < fBlackY)
                    fLastMinY = fBlackY;

                if (fLastMaxY <= fMovableMaxY && fMovableMinY <= fLastMinY)
                    return true;

                l++;
            }

            return false;
        }

        /// <summary>
        /// Remove candidates where the title would be outside the graph or overlap series data.
        /// </summary>
        private void FindCandidateLocations(SeriesBaseXY series, TitleText title, PointFloat[] points)
        {
            // Each candidate rectangle has the measured title size and is centered on the
            // candidate.
            float fSelfWidth = title.title.m_rectFTextMeasured.Width;
            float fSelfHeight = title.title.m_rectFTextMeasured.Height;

            List<PointFloat> locations =
                new List<PointFloat>(title.locations);
            // The first candidate is kept so the title is not left without any if all are removed.
            PointFloat ob_des = new PointFloat(locations[0].X, locations[0].Y);

            // Removing at j steps both j and the bound back, so the candidate that moves into slot
            // j is tested next.
            for (int i = locations.Count, j = 0; j < i; j++)
            {
                RectangleRD r = new RectangleRD(locations[j].X - fSelfWidth / 2f, locations[j].Y - fSelfHeight / 2f, fSelfWidth, fSelfHeight);

                // Only rectangles entirely outside the graph are removed; one partly inside
                // passes.
                if (CheckTargetRect(r) == false) //Out of graph bounds.
                {
                    locations.RemoveAt(j);
                    i--;
                    j--;
                    continue;
                }

                bool isRemoved = false;
                if (series is PointLineSeriesBase)
                {
                    PointLineSeriesBase pls = series as PointLineSeriesBase;
                    //Line crossing.
                    if (pls.m_bLineVisible)
                    {
                        // With visible lines, a candidate is removed when any segment between
                        // consecutive points touches its rectangle.
                        for (int bQ = points.Length - 1, index = 0; index < bQ; index++)
                        {
                            if (CheckTargetRect(r, points[index], points[index + 1]) == true)
                            {
                                locations.RemoveAt(j);
                                i--;
                                j--;
                                isRemoved = true;
                                break;
                            }
                        }
                    }
                    //Point crossing.
                    if (!isRemoved && pls.m_bPointsVisible)
                    {
                        // With visible points, a candidate is removed when a data point lies
                        // inside its rectangle.
                        for (int bQ = points.Length - 1, index = 0; index < bQ; index++)
                        {
                            if (r.Contains(points[index].X, points[index].Y) == true)
                            {
                                locations.RemoveAt(j);
                                i--;
                                j--;
                                break;
                            }
                        }
                    }
                }
                else if (series is LineCollection) //Indexed.
                {
                    // Collection points are endpoint pairs, so only index and index+1 with even
                    // index form a segment.
                    if ((series as LineCollection).m_bVisible)
                    {
                        //Line crossing.
                        for (int bQ = points.Length - 1, index = 0; index < bQ; index += 2)
                        {
                            if (CheckTargetRect(r, points[index], points[index + 1]) == true)
                            {
                                locations.RemoveAt(j);
                                i--;
                                j--;
                                break;
                            }
                        }
                    }
                }
                else if (series is BlockSeriesBase && (series as BlockSeriesBase).m_bVisible) //Indexed.
                {
                    //Block crossing.
                    for (int bQ = points.Length - 1, index = 0; index < bQ; index += 2)
                    {
                        // Block points are tested in pairs the same way, but only for visible
                        // block series.
                        if (CheckTargetRect(r, points[index], points[index + 1]) == true)
                        {
                            locations.RemoveAt(j);
                            i--;
                            j--;
                            break;
                        }
                    }
                }
            }

            // Falls back to the first candidate when every candidate was removed.
            if (locations.Count < 1)
            {
                locations.Add(ob_des);
            }

            lock (title)
            {
                // The array is replaced only when its length changed, which means something was
                // removed.
                if (locations.Count != title.locations.Length)
                    title.locations = locations.ToArray();
            }
        }

        /// <summary>
        /// Check if given rect overlaps line.
        /// </summary>
        private bool CheckTargetRect(RectangleRD r, PointFloat p1, PointFloat p2)
        {
            // The segment's endpoints are first checked against the rectangle edges, which are
            // inclusive.
            float fLeft = r.Left;
            float fTop = r.Top;
            float fRight = r.Right;
            float fBottom = r.Bottom;

            float fX1 = p1.X;
            float fY1 = p1.Y;
            float fX2 = p2.X;
            float fY2 = p2.Y;

            // Both endpoints beyond the same edge means the segment cannot touch the rectangle.
            if (fX1 < fLeft && fX2 < fLeft)
                return false;
            if (fRight < fX1 && fRight < fX2)
                return false;
            if (fY1 < fTop && fY2 < fTop)
                return false;
            if (fBottom < fY1 && fBottom < fY2)
                return false;

            // An endpoint inside the rectangle, edges included, counts as an overlap without any
            // segment test.
            if (fLeft <= fX1 && fX1 <= fRight && fTop <= fY1 && fY1 <= fBottom)
                return true;
            if (fLeft <= fX2 && fX2 <= fRight && fTop <= fY2 && fY2 <= fBottom)
                return true;

            PointFloat pfTopLeft = new PointFloat(fLeft, fTop);
            PointFloat pfTopRight = new PointFloat(fRight, fTop);
            PointFloat pfBottomLeft = new PointFloat(fLeft, fBottom);
            PointFloat pfBottomRight = new PointFloat(fRight, fBottom);
            PointFloat ipn_ret = default(PointFloat);

            PointFloat pfP1 = new PointFloat(p1.X, p1.Y);
            PointFloat pfP2 = new PointFloat(p2.X, p2.Y);

            // Otherwise the segment overlaps only if it crosses one of the four edges, tested
            // clockwise from the top.
            if (MathRoutines.LineSegmentsIntersect(pfTopLeft, pfTopRight, pfP1, pfP2, out ipn_ret) == true)
                return true;
            if (MathRoutines.LineSegmentsIntersect(pfTopRight, pfBottomRight, pfP1, pfP2, out ipn_ret) == true)
                return true;
            if (MathRoutines.LineSegmentsIntersect(pfBottomRight, pfBottomLeft, pfP1, pfP2, out ipn_ret) == true)
                return true;
            if (MathRoutines.LineSegmentsIntersect(pfBottomLeft, pfTopLeft, pfP1, pfP2, out ipn_ret) == true)
                return true;

            return false;
        }

        /// <summary>
        /// Check that the rectangle touches the graph area.
        /// </summary>
        private bool CheckTargetRect(RectangleRD r)
        {
            // Rejects only rectangles wholly beyond a margin. For example, with a left margin of
            // 50, a rectangle from 40 to 70 passes, while one ending at 49 fails.
            if (r.Right < renderOptions.m_viewXY.m_iMarginLeft)
                return false;
            if (r.Bottom < renderOptions.m_viewXY.m_iMarginTop)
                return false;
            if (renderOptions.m_iChartHeight - renderOptions.m_viewXY.m_iMarginBottom < r.Top)
                return false;
            if (renderOptions.m_iChartWidth - renderOptions.m_viewXY.m_iMarginRight < r.Left)
                return false;
            return true;
        }

        /// <summary>
        /// Check that the point is inside the graph area.
        /// </summary>
        private bool CheckTargetRect(PointFloat p)
        {
            // Edges are inclusive: a point exactly on a margin line is inside.
            if (p.X < renderOptions.m_viewXY.m_iMarginLeft)
                return false;
            if (p.Y < renderOptions.m_viewXY.m_iMarginTop)
                return false;
            if (renderOptions.m_iChartHeight - renderOptions.m_viewXY.m_iMarginBottom < p.Y)
                return false;
            if (renderOptions.m_iChartWidth - renderOptions.m_viewXY.m_iMarginRight < p.X)
                return false;
            return true;
        }
        #endregion

        #region Placement methods
        private RectangleRD GetRectFTitleMeasured(TitleText ivit)
        {
            // The rectangle is centered on the title's current location and truncated to whole
            // pixels, like the fixed-text test in SetPreferredLocation.
            PointFloat location = ivit.GetLocationProper();
            int iLeft = (int)(location.X - ivit.title.m_rectFTextMeasured.Width / 2f);
            int iTop = (int)(location.Y - ivit.title.m_rectFTextMeasured.Height / 2f);
            return new RectangleRD((float)iLeft, (float)iTop, (float)(int)ivit.title.m_rectFTextMeasured.Width, (float)(int)ivit.title.m_rectFTextMeasured.Height);
        }
        private RectangleRD GetRectFTitleMeasured(TitleText ivit, int iLocationIndex)
        {
            // Same as the overload above, but for a given candidate index; CheckPreferredLocation
            // walks the candidates with it.
            PointFloat location = ivit.GetLocationProper(iLocationIndex);
            int iLeft = (int)(location.X - ivit.title.m_rectFTextMeasured.Width / 2f);
            int iTop = (int)(location.Y - ivit.title.m_rectFTextMeasured.Height / 2f);
            return new RectangleRD((float)iLeft, (float)iTop, (float)(int)ivit.title.m_rectFTextMeasured.Width, (float)(int)ivit.title.m_rectFTextMeasured.Height);
        }
        private bool CheckPreferredLocation(TitleText ivit)
        {
            // bDestroy is true for auto-placed titles whose position is locked, for both series
            // and polygon titles.
            bool bDestroy = false;
            SeriesTitle iSeriesTitle = ivit.title.m_titleRelated as SeriesTitle;
            if (iSeriesTitle != null)
            {
                bDestroy = iSeriesTitle.m_bAutoPlacement && iSeriesTitle.m_bLockAutoPosition;
            }
            else if (ivit.title.m_titleRelated is PolygonSeriesTitle)
            {
                PolygonSeriesTitle polygonTitle = ivit.title.m_titleRelated as PolygonSeriesTitle;
                bDestroy = polygonTitle.m_bAutoPlacement && polygonTitle.m_bLockAutoPosition;
            }

            // A locked title keeps its stored target while auto placement is enabled, and is
            // reported as fine without touching its candidates.
            if (this.m_bEnableSeriesTitleAutoPlacement & bDestroy &&
                !Double.IsNaN(ivit.targetValueCoords.X))
            {
                return true;
            }

            // No cached candidates means the title needs new ones.
            if (ivit.locations == null)
                return false;

            // Candidates computed for another render destination are not reused.
            if (renderOptions.m_renderDestination != m_prevGDIDestination)
            {
                return false;
            }

            #region Update title locations within limits.
            lock (ivit)
            {
                // The first candidate whose rectangle reaches into the graph becomes current,
                // taking its axis values at the same index, so the axis array must be at least as
                // long as the screen array.
                for (int i = ivit.locations.Length, j = 0; j < i; j++)
                {
                    RectangleRD ibr_Unvalidated = GetRectFTitleMeasured(ivit, j);

                    if (CheckTargetRect(ibr_Unvalidated))
                    {
                        ivit.locationOriginal.X = ivit.originalLocationsAsXY[j].X;
                        ivit.locationOriginal.Y = ivit.originalLocationsAsXY[j].Y;
                        ivit.locationIndex = j;

                        return true;
                    }
                }
            }
            #endregion

            return false;
        }
        private static void CollectIndentifier(BatchTextDrawItem t,
            out BorderedFilledTitle tb, out bool ob_FromSeries, out TitleAnchor ret_titleLocator)
        {
            // Outputs start empty. Callers pass items whose related object is a polygon or an XY
            // series.
            tb = null;
            ob_FromSeries = false;
            ret_titleLocator = default(TitleAnchor);

            //Polygons
            if (t.m_objectRelated is PolygonSeries)
            {
                PolygonSeriesTitle pst = (t.m_objectRelated as PolygonSeries).m_title;

                // A locked polygon title is reported as coming from the series, which makes both
                // draw methods skip it.
                ob_FromSeries = pst.m_bLockAutoPosition;
                tb = pst;
            }
            //Other series
            else if (t.m_objectRelated is SeriesBaseXY)
            {
                // Other XY series use the title returned by GetTitle, with the same lock flag.
                SeriesTitle pst = (t.m_objectRelated as SeriesBaseXY).GetTitle();

                ob_FromSeries = pst.m_bLockAutoPosition;
                tb = pst;
            }
            ret_titleLocator = tb.m_anchor;
        }
        #endregion

        #region Drawing
        /// <summary>
        /// Render titles that are not locked.
        /// </summary>
        internal void DrawSingleContainer()
        {
            #region Catch
            // Nothing can be drawn without a renderer, so no title bounds or targets are updated.
            if (renderOptions == null || renderOptions.m_viewXY == null || renderOptions.m_rd == null)
                return;
            #endregion

            List<BatchTextDrawItem> BatchTextDrawItems =
                new List<BatchTextDrawItem>(m_iCountListItems);
            RectangleRD rBack = default(RectangleRD);

            //Axes common for all targets.
            AxisX common_xAxis = null;
            // Defaults are the view's first X and Y axes. The copies below restore them for titles
            // whose owner is neither a series nor a line collection.
            AxisY common_yAxis = null;
            if (renderOptions.m_viewXY.m_listXAxes != null && renderOptions.m_viewXY.m_listXAxes.Count > 0)
                common_xAxis = renderOptions.m_viewXY.m_listXAxes[0];
            if (renderOptions.m_viewXY.m_listYAxes != null && renderOptions.m_viewXY.m_listYAxes.Count > 0)
                common_yAxis = renderOptions.m_viewXY.m_listYAxes[0];
            AxisX common_forWholeContainer_forAxes_dependant__xAxis = common_xAxis;
            AxisY common_forWholeContainer_forAxes_dependant__yAxis = common_yAxis;

            for (int i = 0; i < m_iCountListItems; i++)
            {
                TitleText ivit = m_titleListItems[i];
                // A title with no screen candidates is still drawn if it has axis candidates.
                if (ivit.locations == null || ivit.locations.Length < 1)
                {
                    if (ivit.originalLocationsAsXY == null || ivit.originalLocationsAsXY.Length < 1)
                        continue;
                }

                BatchTextDrawItem bi_Item = ivit.title;

                #region Collection of an identifier
                BorderedFilledTitle tb;
                bool ob_FromSeries;
                TitleAnchor titleAnchor;
                CollectIndentifier(bi_Item, out tb, out ob_FromSeries, out titleAnchor);
                #endregion
                // Locked titles are skipped; only unlocked ones are drawn and have their target
                // values updated.
                if (ob_FromSeries == false)
                {
                    #region Pick the axes of the series.
                    // The title is drawn against its series' own axes, so its target values match
                    // that series' scale.
                    if (tb.m_owner is SeriesBaseXY)
                    {
                        SeriesBaseXY sbxy = tb.m_owner as SeriesBaseXY;
                        common_xAxis = sbxy.m_xAxis;
                        common_yAxis = sbxy.m_yAxis;
                    }
                    else if (tb.m_owner is LineCollection)
                    {
                        LineCollection plc = tb.m_owner as LineCollection;
                        common_xAxis = plc.m_xAxis;
                        common_yAxis = plc.m_yAxis;
                    }
                    else
                    {
                        common_xAxis = common_forWholeContainer_forAxes_dependant__xAxis;
                        common_yAxis = common_forWholeContainer_forAxes_dependant__yAxis;
                    }
                    #endregion
                    PointFloat pn_Targetloc;
                    BatchTextDrawItem bt_Tmp;
                    RectangleRD r_Tmp;
                    #region Calculation of location on screen.
                    //Predefined.
                    if (tb.m_bFixedPosition)
                    {
                        // For a fixed title, position plus offset is used directly as screen
                        // coordinates.
                        pn_Targetloc = new PointFloat(
                                        (float)(tb.m_dPositionX + tb.m_dOffsetX),
                                        (float)(tb.m_dPositionY + tb.m_dOffsetY)
                                        );
                    }
                    else //Locator.
                    {
                        lock (ivit)
                        {
                            // Starts from the current location, then tries candidates 0, 1, ...
                            // until one lies inside the graph. If none does, the last one tried is
                            // kept.
                            pn_Targetloc = ivit.GetLocationProper();
                            int tmpI = 0;
                            if (ivit.originalLocationsAsXY != null)
                            {
                                int tmpIiz = ivit.originalLocationsAsXY.Length;
                                while (!CheckTargetRect(pn_Targetloc) && tmpI < tmpIiz)
                                {
                                    pn_Targetloc = ivit.GetLocationProper(tmpI);
                                    tmpI++;
                                }
                            }
                        }
                    }

                    //Calculate target axis values.
                    if (common_yAxis != null && common_xAxis != null)
                    {
                        double target_x_d, target_y_d;
                        // X is truncated to a whole pixel. Both axis values are raised to at least
                        // the axis minimum, but not capped at the maximum.
                        common_xAxis.CoordToValue((int)pn_Targetloc.X, out target_x_d, false, true);
                        if (target_x_d < common_xAxis.m_dMinimum)
                            target_x_d = common_xAxis.m_dMinimum;
                        common_yAxis.CoordToValue(pn_Targetloc.Y, out target_y_d, true);
                        if (target_y_d < common_yAxis.m_dMinimum)
                            target_y_d = common_yAxis.m_dMinimum;
                        // This stored target is what DrawContainersKernel and
                        // CheckPreferredLocation later read.
                        ivit.targetValueCoords = new PointDouble2D(target_x_d, target_y_d);
                    }
                    #endregion

                    // The center must lie inside the graph, and then the rectangle must at least
                    // reach into it.
                    if (CheckTargetRect(pn_Targetloc) == true)
                    {
                        #region Create references for quick drawing of label.
                        bt_Tmp = new BatchTextDrawItem(bi_Item.m_objectRelated, bi_Item.m_titleRelated,
                                    bi_Item.m_strText, pn_Targetloc, bi_Item.m_font, bi_Item.m_color,
                                    Alignment.Center,
                                    Alignment.Center,
                                    bi_Item.m_dAngle, ref rBack);
                        r_Tmp = new RectangleRD(
                            pn_Targetloc.X - bi_Item.m_rectFTextMeasured.Width / 2f,
                            pn_Targetloc.Y - bi_Item.m_rectFTextMeasured.Height / 2f,
                            bi_Item.m_rectFTextMeasured.Width,
                            bi_Item.m_rectFTextMeasured.Height);
                        #endregion
                        if (CheckTargetRect(r_Tmp) == true)
                        {
                            #region Indexing.
                            // Shadow items are listed before the text item they belong to.
                            BatchTextDrawItems.AddRange(
                                tb.m_shadow.CreateShadowItems(bt_Tmp));
                            BatchTextDrawItems.Add(bt_Tmp);

                            // Bounds are truncated to whole pixels and also serve as the hit
                            // rectangle; OverlapsTitle reads m_rectBounds.
                            tb.m_rectBounds = new RectangleRD(
                                (float)((int)r_Tmp.Left), (float)((int)r_Tmp.Top), (float)((int)r_Tmp.Width), (float)((int)r_Tmp.Height));
                            tb.m_rectHit = tb.m_rectBounds;
                            #endregion

                            #region Update mouse hit.
                            // The title that is currently hit by the mouse gets the highlight
                            // color on its text item.
                            if (renderOptions.m_viewXY.m_mouseHit.m_hitObject == (object)tb)
                            {
                                //Highlight color.
                                bt_Tmp.m_color = renderOptions.GetHighlightColor(tb);
                            }
                            #endregion

                            #region Title border and fill rendering
                            // The background and border are drawn only when a fill style other
                            // than None is set.
                            if (tb.m_fill != null && tb.m_fill.m_enumStyle != RectFillStyle.None)
                            {
                                //Fill and border rect.
                                renderOptions.DrawTitleBackground(r_Tmp,
                                    new PointFloat(0.5f, 0.5f),
                                    tb.m_fill, true,
                                    renderOptions.m_viewXY.m_graphClipArea,
                                    tb.m_dAngle,
                                    tb.m_border.m_style, (float)tb.m_border.m_dWidth,
                                    tb.m_border.m_color,
                                    tb.m_border.m_pattern,
                                    false);
                            }
                            #endregion
                        }
                    }
                }
            }

            // All titles are drawn in one batch and also recorded in the view's drawn-title list.
            // Then the local list is disposed and cleared.
            renderOptions.m_rd.DrawRotatedStringBatch(BatchTextDrawItems, false);
            renderOptions.m_viewXY.m_listDrawnTitleItems.AddRange(BatchTextDrawItems);
            ExtensionsClass.DisposeAndClear(BatchTextDrawItems);
        }

        /// <summary>
        /// Render titles that are not locked with the batch renderer.
        /// </summary>
        internal void DrawContainersKernel()
        {
            // The batch-renderer counterpart of DrawSingleContainer. It draws only titles with
            // screen candidates, and leaves target values and bounds unchanged.
            List<BatchTextDrawItem> BatchTextDrawItems =
                new List<BatchTextDrawItem>(m_iCountListItems);
            RectangleRD rBack = default(RectangleRD);

            //Axes common for all targets.
            AxisX common_xAxis = null;
            AxisY common_yAxis = null;
            if (renderOptions.m_viewXY.m_listXAxes != null && renderOptions.m_viewXY.m_listXAxes.Count > 0)
                common_xAxis = renderOptions.m_viewXY.m_listXAxes[0];
            if (renderOptions.m_viewXY.m_listYAxes != null && renderOptions.m_viewXY.m_listYAxes.Count > 0)
                common_yAxis = renderOptions.m_viewXY.m_listYAxes[0];
            AxisX common_forWholeContainer_forAxes_dependant__xAxis = common_xAxis;
            AxisY common_forWholeContainer_forAxes_dependant__yAxis = common_yAxis;

            for (int i = 0; i < m_iCountListItems; i++)
            {
                TitleText ivit = m_titleListItems[i];
                // Unlike DrawSingleContainer, a title with only axis candidates is skipped.
                if (ivit.locations == null || ivit.locations.Length < 1)
                    continue;

                // The current location is the default, replaced below by a stored target or a
                // fixed value when one applies.
                PointFloat pn_Targetloc = ivit.GetLocationProper();
                BatchTextDrawItem bi_Item = ivit.title;

                #region Collection of an identifier
                BorderedFilledTitle tb = null;
                bool ob_FromSeries;
                TitleAnchor titleAnchor;
                CollectIndentifier(bi_Item, out tb, out ob_FromSeries, out titleAnchor);
                #endregion
                // Locked titles are skipped here as well.
                if (ob_FromSeries == false)
                {
                    #region Pick the axes of the series or axis.
                    if (tb.m_owner is SeriesBaseXY)
                    {
                        SeriesBaseXY sbxy = tb.m_owner as SeriesBaseXY;
                        common_xAxis = sbxy.m_xAxis;
                        common_yAxis = sbxy.m_yAxis;
                    }
                    else if (tb.m_owner is LineCollection)
                    {
                        LineCollection plc = tb.m_owner as LineCollection;
                        common_xAxis = plc.m_xAxis;
                        common_yAxis = plc.m_yAxis;
                    }
                    else if (tb.m_owner is AxisY)
                    {
                        // An AxisY owner replaces only the y axis. The x axis keeps the value left
                        // by the previous title, or the view's first X axis.
                        common_yAxis = tb.m_owner as AxisY;
                    }
                    else if (tb.m_owner is AxisX)
                    {
                        common_xAxis = tb.m_owner as AxisX;
                    }
                    else
                    {
                        common_xAxis = common_forWholeContainer_forAxes_dependant__xAxis;
                        common_yAxis = common_forWholeContainer_forAxes_dependant__yAxis;
                    }
                    #endregion

                    #region Update location from target coords.
                    if (common_xAxis != null && common_yAxis != null)
                    {
                        // In form locations mode, a stored target is mapped back to the screen, so
                        // the title stays at the same data values when the axes change.
                        if (m_bUseSeriesTitleLocationsFromForm &&
                            !Double.IsNaN(ivit.targetValueCoords.X) && !Double.IsNaN(ivit.targetValueCoords.Y))
                        {
                            pn_Targetloc = new PointFloat(common_xAxis.ValueToCoord(ivit.targetValueCoords.X, true), common_yAxis.ValueToScreenY(ivit.targetValueCoords.Y));
                        }
                        else if (tb.m_bFixedPosition)
                        {
                            // Fixed titles here use m_fixedValue as axis values, not the screen
                            // position and offset used by DrawSingleContainer.
                            pn_Targetloc = new PointFloat(common_xAxis.ValueToCoord(tb.m_fixedValue.X, true), common_yAxis.ValueToScreenY(tb.m_fixedValue.Y));
                        }
                    }
                    #endregion

                    // Only the center is checked here; there is no rectangle check like the one in
                    // DrawSingleContainer.
                    if (CheckTargetRect(pn_Targetloc) == true)
                    {
                        #region Create references for quick drawing of label.
                        BatchTextDrawItem bt_Tmp = new BatchTextDrawItem(bi_Item.m_objectRelated, bi_Item.m_titleRelated,
                                    bi_Item.m_strText, pn_Targetloc, bi_Item.m_font, bi_Item.m_color,
                                    Alignment.Center,
                                    Alignment.Center,
                                    bi_Item.m_dAngle, ref rBack);
                        #endregion

                        #region Indexing.
                        // Shadow items come before the text item, as in DrawSingleContainer.
                        BatchTextDrawItems.AddRange(
                            tb.m_shadow.CreateShadowItems(bt_Tmp));
                        BatchTextDrawItems.Add(bt_Tmp);
                        #endregion

                        // The background rectangle is centered on the target, with the measured
                        // text size.
                        RectangleRD r_Tmp = new RectangleRD(
                            pn_Targetloc.X - bi_Item.m_rectFTextMeasured.Width / 2f,
                            pn_Targetloc.Y - bi_Item.m_rectFTextMeasured.Height / 2f,
                            bi_Item.m_rectFTextMeasured.Width,
                            bi_Item.m_rectFTextMeasured.Height);

                        #region Title border and fill rendering
                        if (tb.m_fill != null && tb.m_fill.m_enumStyle != RectFillStyle.None)
                        {
                            //Fill and border rect.
                            renderOptions.DrawTitleBackgroundBatched(r_Tmp,
                                new PointFloat(0.5f, 0.5f),
                                tb.m_fill, true,
                                renderOptions.m_viewXY.m_graphClipArea,
                                tb.m_dAngle,
                                tb.m_border.m_style, (float)tb.m_border.m_dWidth,
                                tb.m_border.m_color,
                                tb.m_border.m_pattern);
                        }
                        #endregion
                    }
                }
            }
            // The whole batch goes to the batch renderer, and the local list is then disposed and
            // cleared.
            renderOptions.m_batchRenderer.DrawTextBatch(BatchTextDrawItems);
            ExtensionsClass.DisposeAndClear(BatchTextDrawItems);
        }
        #endregion

        #region Title manipulation methods
        internal void LocatorRemove(BorderedFilledTitle title)
        {
            // Only the first title whose related title is the given one is removed; its draw item
            // is disposed and a recalculation is requested.
            for (int i = 0; i < m_iCountListItems; i++)
            {
                if (m_titleListItems[i].title.m_titleRelated == (object)title)
                {
                    m_titleListItems[i].title.Dispose();
                    m_titleListItems.RemoveAt(i);
                    --m_iCountListItems;
                    m_bRecalculate = true;
                    break;
                }
            }
        }
        internal void SetSeries_TitltItem_TitleText(SeriesTitle stt)
        {
            // Copies color, font and text onto the first matching title's draw item. If font or
            // text changed, its candidates are rebuilt at once.
            for (int i = 0; i < m_iCountListItems; i++)
            {
                if (m_titleListItems[i].title.m_titleRelated == (object)stt)
                {
                    m_titleListItems[i].title.m_color = stt.m_colorText;
                    // Computed before the font and text are overwritten, so it compares the old
                    // values with the new ones.
                    bool clearStringAndFontMeasurementsLateR = ExtensionsClass.FontChanged(
                        m_titleListItems[i].title.m_font,
                        stt.m_fontText)
                        || m_titleListItems[i].title.m_strText != stt.m_strTitleText;
                    // A cloned font is stored, so later changes to the title's font object do not
                    // reach this item.
                    m_titleListItems[i].title.m_font =
                        ExtensionsClass.CloneFont(stt.m_fontText);
                    m_titleListItems[i].title.m_strText = stt.m_strTitleText;

                    if (clearStringAndFontMeasurementsLateR == true)
                    {
                        // Rebuilding immediately gives the title fresh candidates without waiting
                        // for the next recalculation.
                        LockTheLocation(m_titleListItems[i]);
                    }
                    break;
                }
            }
        }
        #endregion

        #region Maximum distance
        /// <summary>
        /// Order the candidate locations of a title so that the location farthest from other titles' candidates comes first.
        /// </summary>
        private void CalculateLocationMaxDistanceWorker(int iTitleIndex)
        {
            // Locks only this title. The other titles' candidate arrays are read as they are at
            // that moment.
            lock (m_titleListItems[iTitleIndex])
            {
                TitleText ivit = m_titleListItems[iTitleIndex];
                // Titles without candidates are left unchanged.
                if (ivit.locations == null || ivit.locations.Length == 0)
                    return;

                PointFloat[] locations = ivit.locations;
                // The axis array is reordered with the same indices, so it must be at least as
                // long as the screen array.
                PointDouble2D[] locationsAsXY = ivit.originalLocationsAsXY;
                int iCount = locations.Length;
                PointFloat[] sortedLocations = new PointFloat[iCount];
                PointDouble2D[] sortedLocationsAsXY = new PointDouble2D[iCount];

                //Circular linked list of remaining candidates.
                int[] next = new int[iCount];
                int[] previous = new int[iCount];
                for (int k = 0; k < iCount; k++)
                {
                    next[k] = k + 1;
                    previous[k] = k - 1;
                }
                // The ends are joined to close the ring; with one candidate, it points to itself.
                next[iCount - 1] = 0;
                previous[0] = iCount - 1;

                float fMinDistance;
                int iClosestIndex = -1;
                int iCurrent = 0;
                // Slots fill from the end. Each round puts the candidate closest to any other
                // title's candidate into the current last free slot, so the farthest one is left
                // for slot 0.
                for (int iSlot = iCount - 1; 0 < iSlot; iSlot--)
                {
                    fMinDistance = float.MaxValue;
                    for (int iOther = 0; iOther < m_iCountListItems; iOther++)
                    {
                        if (iTitleIndex == iOther || m_titleListItems[iOther].locations == null)
                            continue;

                        foreach (PointFloat otherLocation in m_titleListItems[iOther].locations)
                        {
                            // The do-while goes around the ring once for each other title's
                            // candidate. Squared distance is enough for the comparison; for
                            // example, an offset of (3,4) gives 25.
                            int iStart = iCurrent;
                            do
                            {
                                PointFloat candidate = locations[iCurrent];
                                float fDeltaX = otherLocation.X - candidate.X;
                                float fDeltaY = otherLocation.Y - candidate.Y;
                                float fDistance = fDeltaX * fDeltaX + fDeltaY * fDeltaY;
                                if (fDistance < fMinDistance)
                                {
                                    iClosestIndex = iCurrent;
                                    fMinDistance = fDistance;
                                }
                                iCurrent = next[iCurrent];
                            } while (iCurrent != iStart);
                        }
                    }

                    // With no other title holding candidates, nothing is sorted and the arrays
                    // stay as they were.
                    if (iClosestIndex == -1) //Didn't find any suitable
                        break;

                    //The closest candidate goes to the end.
                    sortedLocations[iSlot] = locations[iClosestIndex];
                    sortedLocationsAsXY[iSlot] = locationsAsXY[iClosestIndex];

                    //Remove it from the remaining candidates.
                    if (0 < iSlot)
                    {
                        // Unlinks the placed candidate; its own next link stays intact, so moving
                        // on from it still reaches the ring.
                        int iNext = next[iClosestIndex];
                        int iBefore = previous[iClosestIndex];
                        next[iBefore] = iNext;
                        previous[iNext] = iBefore;
                    }

                    //Move to next.
                    iCurrent = next[iCurrent];
                }

                // Slot 0 gets the last remaining candidate. Both arrays are replaced only if at
                // least one round placed a candidate.
                if (iClosestIndex != -1)
                {
                    sortedLocations[0] = locations[iCurrent];
                    sortedLocationsAsXY[0] = locationsAsXY[iCurrent];
                    ivit.locations = sortedLocations;
                    ivit.originalLocationsAsXY = sortedLocationsAsXY;
                }
            }
        }
        #endregion
    }
}
