/*
 * Represents tick ranges and keeps an ordered, merged list of them that is cut out of a timeline,
 * converting offsets between the full (expanded) timeline and the shortened (collapsed) one.
 * TickIntervalList.Compact sorts and merges raw intervals, then gives each one a ComplexLength
 * equal to the total length of the intervals before it. Every conversion relies on that sum and on
 * the list staying sorted by Start, which the binary searches need. An expanded offset is
 * converted by finding the last interval starting at or before it and subtracting the earlier
 * lengths plus whatever part of that interval lies behind it. TickIntervalSimple carries a pair of
 * expanded offsets and receives collapsed ones from UpdateCollapsedOffsets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Ralvidor.Essentials
{
    /// <summary>
    /// Holds two pairs: Start/Stop are the working values, and the base fields
    /// ExpandedOffsetStart/Stop are what XML stores as attributes Start and Stop. The two-argument
    /// constructors set both pairs equal, while Compact later edits Start/Stop and only
    /// ExpandedOffsetStart.
    /// </summary>
    [Serializable()]
    public class TickInterval : TickIntervalBase, IComparable, ICloneable
    {
        /// <summary>
        /// начало интервала в тиках (0.1 us)
        /// </summary>
        [XmlIgnore]
        public long Start { get; set; }
        /// <summary>
        /// конец интервала в тиках (0.1 us)
        /// </summary>
        [XmlIgnore]
        public long Stop { get; set; }

        [XmlIgnore]
        public double MappedStart { get; set; }
        [XmlIgnore]
        public double MappedStop { get; set; }
        [XmlIgnore]
        public double MappedLength { get { return MappedStop - MappedStart; } }

        [XmlIgnore]
        public bool Broken = false;
        /// <summary>
        /// Summed Length of all intervals before this one in its list, set by Compact and Invert.
        /// </summary>
        [XmlIgnore]
        public long ComplexLength = 0;
        [XmlIgnore]
        public long DiscardedLength = 0;
        [XmlIgnore]
        public long CollapsedLength = 0;

        /// <summary>
        /// Leaves every value at zero; XML deserialization restores only ExpandedOffsetStart and
        /// ExpandedOffsetStop, so Start and Stop stay zero.
        /// </summary>
        public TickInterval() { }
        public TickInterval(long Start, long Stop)
            : base(Start,Stop)
        {
            this.Start = Start;
            this.Stop = Stop;
            CollapsedState = 0;
        }
        /// <summary>
        /// Attributes is stored as CollapsedState, and Compact keeps the larger value when it
        /// merges two intervals.
        /// </summary>
        public TickInterval(long Start, long Stop, int Attributes)
            : base(Start, Stop)
        {
            this.Start = Start;
            this.Stop = Stop;
           this.CollapsedState = Attributes;
        }
        /// <summary>
        /// длина интервала
        /// </summary>
        [XmlIgnore]
        public long Length { get { return Stop - Start; } }

        /// <summary>
        /// Position on the collapsed timeline; with [10,20) and [30,35) in one list, the second has
        /// ComplexLength 10 and CollapsedStart 20.
        /// </summary>
        [XmlIgnore]
        public long CollapsedStart { get { return Start - ComplexLength; } }


        /// <summary>
        /// Classifies interval1 against interval2 with closed ends. The apart cases need a strict
        /// gap, so touching [0,10] and [10,20] fall through to OverlapsLeft. Equality is tested
        /// before containment and containment before partial overlap; [5,15] against [10,20] also
        /// returns OverlapsLeft.
        /// </summary>
        public static IntervalComposition GetIntervalComposition(TickInterval interval1, TickInterval interval2)
        {
            if (interval1.Stop < interval2.Start) return IntervalComposition.ApartLeft;
            else if (interval2.Stop < interval1.Start) return IntervalComposition.ApartRight;
            if (interval1.Start == interval2.Start && interval1.Stop == interval2.Stop)
                return IntervalComposition.Coincide;
            else if (interval1.Start >= interval2.Start && interval1.Stop <= interval2.Stop)
                return IntervalComposition.Included;
            else if (interval2.Start >= interval1.Start && interval2.Stop <= interval1.Stop)
                return IntervalComposition.Contains;
            else if (interval1.Start >= interval2.Start && interval1.Stop >= interval2.Stop)
                return IntervalComposition.OverlapsRight;
            else if (interval1.Start <= interval2.Start && interval1.Stop <= interval2.Stop)
                return IntervalComposition.OverlapsLeft;
            else return IntervalComposition.None;
        }

        /// <summary>
        /// When the composition has an IntersectMask bit, the intersection runs from the later
        /// start to the earlier stop, so [5,15] and [10,20] give [10,15]; otherwise
        /// IntersectionInterval is set to null.
        /// </summary>
        public static IntervalComposition GetIntervalComposition(TickInterval interval1, TickInterval interval2, ref TickInterval IntersectionInterval)
        {
            IntervalComposition comp = GetIntervalComposition(interval1, interval2);
            TickInterval newint = null;
            if (comp.IsIntersects())
            {
                long NewStart = (interval1.Start >= interval2.Start ? interval1.Start : interval2.Start);
                long NewStop = (interval1.Stop <= interval2.Stop ? interval1.Stop : interval2.Stop);
                newint = new TickInterval(NewStart, NewStop); 
            }
            IntersectionInterval = newint;
            return comp;
        }

        /// <summary>
        /// Needs a strict overlap, so touching intervals return null here even though
        /// GetIntervalComposition does not count them as apart.
        /// </summary>
        public TickInterval GetIntersection(TickInterval interval_)
        {
            if ((this.Start < interval_.Stop) == false) return null;
            if ((interval_.Start < this.Stop) == false) return null;
            {
                long NewStart = (this.Start >= interval_.Start ? this.Start : interval_.Start);
                long NewStop = (this.Stop <= interval_.Stop ? this.Stop : interval_.Stop);
                return new TickInterval(NewStart, NewStop);
            }
        }

        /// <summary>
        /// True when this interval lies inside the argument, ends included.
        /// </summary>
        public bool IsConcluded(TickInterval interval)
        {
            if (Start >= interval.Start && Stop <= interval.Stop) return true;
            return false;
        }

        /// <summary>
        /// True when the gap between the two is at most Threshold ticks; with Threshold 0, [10,20]
        /// and [20,25] count as connected, and with Threshold 2 so do [10,20] and [22,30].
        /// </summary>
        public bool IsOverlappedOrConnected(TickInterval interval, int Threshold)
        {
            if ((Stop + Threshold) < interval.Start) return false;
            if ((Start - Threshold) > interval.Stop) return false;
            return true;
        }

        #region Object Overrides


        public override string ToString()
        {
            return "[" + Start.ToString() + "-" + Stop.ToString() + "] len= " + Length.ToString() + "  cpxlen= " + ComplexLength.ToString() + " {" + MappedStart.ToString() + "-" + MappedStop.ToString() + "}";
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Orders by Start only, so List.Sort in Compact uses the working Start rather than
        /// ExpandedOffsetStart; an argument of another type throws InvalidCastException.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            if (Start < ((TickInterval)obj).Start) return -1;
            else if (Start > ((TickInterval)obj).Start) return 1;
            return 0;
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Every field is a value type, so this shallow copy is fully independent of the original.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }

        #endregion

    }

    /// <summary>
    /// Only the expanded offsets are serialized; CollapsedState and ExpandedLength exist only in
    /// memory.
    /// </summary>
    [Serializable()]
    public class TickIntervalBase : IComparable, ICloneable
    {
        [XmlIgnore]
        public int CollapsedState = 0;// collapsed, broken, ...

        [XmlAttribute(AttributeName = "Start")]
        public long ExpandedOffsetStart = 0;
        [XmlAttribute(AttributeName = "Stop")]
        public long ExpandedOffsetStop = 0;
        [XmlIgnore]
        public long ExpandedLength = 0;

        public TickIntervalBase()
        {

        }

        public TickIntervalBase(long ExpandedOffsetStart, long ExpandedOffsetStop)
        {
            this.ExpandedOffsetStart = ExpandedOffsetStart;
            this.ExpandedOffsetStop = ExpandedOffsetStop;
        }
        #region IComparable Members

        /// <summary>
        /// Orders by ExpandedOffsetStart only.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            if (ExpandedOffsetStart < ((TickIntervalBase)obj).ExpandedOffsetStart) return -1;
            else if (ExpandedOffsetStart > ((TickIntervalBase)obj).ExpandedOffsetStart) return 1;
            return 0;
        }

        #endregion


        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        public override string ToString()
        {
            return "[" + ExpandedOffsetStart.ToString() + " - " + ExpandedOffsetStop.ToString() + "]";
        }

    }

    public class TickIntervalList : System.Collections.IEnumerable, ICloneable
    {
        /// <summary>
        /// Sorted, non-overlapping intervals produced by Compact or Invert; all lookups
        /// binary-search this list by Start.
        /// </summary>
        List<TickInterval> compactintervals = new List<TickInterval>();

        public TickIntervalList() { }

        /// <summary>
        /// Total length of the compacted intervals, which is how much shorter the collapsed
        /// timeline is than the expanded one.
        /// </summary>
        long fullComplexLength;

        public TickInterval GetInterval(int Index)
        {
            if (compactintervals == null) return null;
            if (Index >= 0 && Index < compactintervals.Count)
                return compactintervals[Index];
            return null;
        }
        public int GetIntervalCount()
        {
            if (compactintervals == null) return 0;
            return compactintervals.Count;
        }
        public long FullCollapsedLength { get { return fullComplexLength; } }

        /// <summary>
        /// With [10,20) and [30,35), ComplexLength becomes 0 and 10 and the method returns 15. The
        /// input interval objects themselves can end up in the list and be modified by merging.
        /// </summary>
        public long Compact(List<TickInterval> intervals)
        {
            Compact(intervals, ref compactintervals);
            fullComplexLength = 0;
            foreach (TickInterval s in compactintervals)
            {
                s.ComplexLength = fullComplexLength;
                fullComplexLength += s.Length;
            }
            return fullComplexLength;
        }

        /// <summary>
        /// Replaces the list with its gaps from 0 up to TotalStop. [10,20) and [30,35) with
        /// TotalStop 50 become [0,10), [20,30) and [35,50), with ComplexLength 0, 10 and 20. A
        /// zero-length gap, such as the one before an interval starting at 0, is skipped.
        /// </summary>
        public void Invert(long TotalStop)
        {
            List<TickInterval> invertedintervals = new List<TickInterval>();
            long Start = 0;
            long Stop = 0;
            fullComplexLength = 0;
            if (compactintervals != null)
            {
                for (int i = 0; i < compactintervals.Count; i++)
                {
                    Stop = compactintervals[i].Start;
                    if (Stop > Start)
                    {
                        TickInterval x = new TickInterval(Start, Stop);
                        x.ComplexLength = fullComplexLength;
                        fullComplexLength+=x.Length;
                        invertedintervals.Add(x);
                    }
                    Start = compactintervals[i].Stop;
                }
            
            }
            if (Start < TotalStop)
            {
                TickInterval x = new TickInterval(Start, TotalStop);
                x.ComplexLength = fullComplexLength;
                invertedintervals.Add(x);
            }
            compactintervals = invertedintervals;
        }

        /// <summary>
        /// Clones the current intervals before recompacting, so merging edits copies and not
        /// intervals a caller obtained from GetInterval or the indexer. NewInterval itself is not
        /// cloned and may be stored and modified.
        /// </summary>
        public void AddCompacted(TickInterval NewInterval)
        {
            List<TickInterval> inters = new List<TickInterval>();
            foreach(TickInterval i in compactintervals)
            {
                inters.Add((TickInterval)i.Clone());
            }
            inters.Add(NewInterval);
            this.Compact(inters);
        }

        /// <summary>
        /// Sorts the input in place and normalizes each interval: negative Start becomes 0,
        /// reversed ends are swapped, and intervals ending at or before 0 are dropped. Each one is
        /// merged into a result within Threshold or appended. A merge widens the target and keeps
        /// the larger CollapsedState. With Threshold 0, [10,20], [15,30] and [40,50] give [10,30]
        /// and [40,50].
        /// </summary>
        public static void Compact(List<TickInterval> intervals, ref List<TickInterval> resultintervals, int Threshold=0)
        {
            if (resultintervals == null) resultintervals = new List<TickInterval>();
            else resultintervals.Clear();

            intervals.Sort();

       
            // The scan start moves to the last result ending before the current interval's Start,
            // so earlier results are not checked again.
            int index = 0;
            foreach (TickInterval interval in intervals)
            {
                if (interval.Start < 0) interval.Start = 0; 
                if (interval.Start > interval.Stop)
                {
                    long temp = interval.Start;
                    interval.Start = interval.Stop;
                    interval.Stop = temp;
                }
                if (interval.Stop <= 0) continue;

                bool Compacted = false;
                for (int i = index; i < resultintervals.Count; i++)
                {
                    TickInterval to = resultintervals[i];
                    if (interval.Start > to.Stop) 
                        index = i;
                    if (interval.IsOverlappedOrConnected(to, Threshold))
                    {
                        if (interval.Start < to.Start)
                        {
                            to.Start = interval.Start;
                            to.ExpandedOffsetStart = interval.ExpandedOffsetStart;
                        }
                        if (interval.Stop > to.Stop)
                        {
                            to.Stop = interval.Stop;
                        }
                        if (to.CollapsedState < interval.CollapsedState)
                            to.CollapsedState = interval.CollapsedState;
                        Compacted = true;
                        break;
                    }
                }
                if (Compacted) {
                    continue; }

                resultintervals.Add(interval);
            }
        }

        /// <summary>
        /// Returns the interval whose Start is at or before ExpandedOffset and whose successor
        /// starts after it, or null before the first; the offset need not lie inside the returned
        /// interval.
        /// </summary>
        public TickInterval GetExact(long ExpandedOffset)
        {
            return GetExpandedInterval(ExpandedOffset, true);
        }


        /// <summary>
        /// Adds back the hidden length before the interval whose collapsed start is at or before
        /// CollapsedOffset; LeftInclusive false also adds that interval's own length. With [10,20)
        /// and [30,35), collapsed 15 gives 15 or 25, and collapsed 22 gives 32 or 37. Before the
        /// first collapsed start the offset is returned unchanged.
        /// </summary>
        public long GetExpandedOffset(long CollapsedOffset, bool LeftInclusive)
        {
            long offset = CollapsedOffset;
            int index = GetCollapsedIntervalIndex(CollapsedOffset);
            if (index != -1)
            {
                offset += compactintervals[index].ComplexLength;
                if (LeftInclusive == false)
                {
                    offset += compactintervals[index].Length;
                }
            }
            return offset;
        }

        /// <summary>
        /// Uses start-inclusive matching, so an offset equal to an interval's Start counts as
        /// inside it.
        /// </summary>
        public long GetCollapsedOffset(long ExpandedOffset)
        {
            bool Swallowed = false;
            return GetCollapsedOffset(ExpandedOffset, ref Swallowed,false);
        }

        /// <summary>
        /// Subtracts the lengths hidden before interval. It then subtracts the whole interval when
        /// the offset is at or past Stop, or, when the offset is inside, the part from Start up to
        /// it, and sets Swallowed. With [10,20) and ComplexLength 0, 25 gives 15, and 15 gives 10
        /// with Swallowed true. PreventSelfSwallow only stops an offset exactly at Start from being
        /// flagged, since its result is the same. A null interval leaves the offset unchanged.
        /// </summary>
        private long ExpandedToCollapsed(long ExpandedOffset, TickInterval interval, ref bool Swallowed, bool PreventSelfSwallow = false)
        {
            Swallowed = false;
            long offset = ExpandedOffset;
            if (interval != null)
            {
                offset -= interval.ComplexLength;
                if (ExpandedOffset < interval.Stop)
                {
                    if (PreventSelfSwallow)
                    {
                        if (ExpandedOffset > interval.Start)
                        {
                            Swallowed = true;
                            offset -= (ExpandedOffset - interval.Start);
                        }
                    }
                    else
                    {
                        if (ExpandedOffset >= interval.Start)
                        {
                            Swallowed = true;
                            offset -= (ExpandedOffset - interval.Start);
                        }
                    }
                }
                else offset -= interval.Length;
            }
            return offset;
        }

        public long GetCollapsedOffset(long ExpandedOffset, ref bool Swallowed, bool PreventSelfSwallow = false)
        {
            TickInterval interval = GetExpandedInterval(ExpandedOffset, true);
            return ExpandedToCollapsed(ExpandedOffset, interval, ref Swallowed, PreventSelfSwallow);
        }


        /// <summary>
        /// Searches only indices StartIndex to StopIndex - 1 and moves StartIndex to the interval
        /// found, so a caller working through items in ascending order can keep passing the same
        /// variables. The stop end reuses the start's interval unless it reaches the next
        /// interval's Start, in which case it is searched again. Swallowed is true only when both
        /// ends fall inside list intervals and collapse to the same offset.
        /// </summary>
        public void UpdateCollapsedOffsets(TickIntervalSimple sinterval, ref int StartIndex, ref int StopIndex, ref bool Swallowed)
        {
            TickInterval nextdiscard = null;
            TickInterval prevdiscard = null;
            bool swallowed1 = false;
            int stindex = GetExpandedIntervalIndex(sinterval.ExpandedOffsetStart, StartIndex, StopIndex, true);
            if (stindex != -1)
            {
                int tstart = stindex + 1;
                if (tstart < compactintervals.Count) nextdiscard = compactintervals[tstart];
                prevdiscard = compactintervals[stindex];
                StartIndex = stindex;
            }
            sinterval.CollapsedOffsetStart = ExpandedToCollapsed(sinterval.ExpandedOffsetStart, prevdiscard, ref swallowed1,false);
            bool swallowed2 = false;
            if (nextdiscard != null)
            {
                if (sinterval.ExpandedOffsetStop >= nextdiscard.Start)
                {
                    prevdiscard = null; // if not - take actual
                }
            }
            else prevdiscard = null;
            if (prevdiscard == null)
            {
                stindex = GetExpandedIntervalIndex(sinterval.ExpandedOffsetStop, StartIndex, StopIndex, true);
                if (stindex != -1)
                {
                    prevdiscard = compactintervals[stindex];
                    StartIndex = stindex;
                }
            }

            sinterval.CollapsedOffsetStop = ExpandedToCollapsed(sinterval.ExpandedOffsetStop, prevdiscard, ref swallowed2,false);
            Swallowed = ((swallowed1 && swallowed2) && (sinterval.CollapsedOffsetStart == sinterval.CollapsedOffsetStop));
        }

        /// <summary>
        /// Matching excludes an interval's Start, so an offset there maps through the previous
        /// interval, and an offset equal to Stop counts as inside. With [10,20) and [30,35), 30
        /// gives 20 with Swallowed false, whereas the left-edge version gives 20 with Swallowed
        /// true; 20 gives 10, swallowed.
        /// </summary>
        public long GetRightEdgeCollapsedOffset(long ExpandedOffset, ref bool Swallowed)
        {
            Swallowed = false;
            long offset = ExpandedOffset;
            TickInterval interval = GetExpandedInterval(ExpandedOffset, false);
            if (interval != null)
            {
                offset -= interval.ComplexLength;
                if (ExpandedOffset > interval.Stop)
                {
                    offset -= interval.Length;
                }
                else
                {
                    if (ExpandedOffset > interval.Start)
                    {
                        Swallowed = true;
                        offset -= (ExpandedOffset - interval.Start);
                    }
                }

            }
            return offset;
        }

        /// <summary>
        /// Same mapping as GetCollapsedOffset, with Swallowed reported to the caller.
        /// </summary>
        public long GetLeftEdgeCollapsedOffset(long ExpandedOffset, ref bool Swallowed)
        {
            return GetCollapsedOffset(ExpandedOffset, ref Swallowed,false);
        }

        /// <summary>
        /// Inside an interval, returns its Stop, the first offset after it; otherwise returns the
        /// offset itself.
        /// </summary>
        public long GetFirstOpen(long ExpandedOffset)
        {
            int IntervalIndex = GetExpandedIntervalIndex(ExpandedOffset, true);
            if (IntervalIndex != -1)
            {
                TickInterval interval = compactintervals[IntervalIndex];
                if (interval.Start <= ExpandedOffset && ExpandedOffset < interval.Stop)
                {
                    return interval.Stop;
                }
            }
            return ExpandedOffset;
        }

        /// <summary>
        /// Returns the offset when it is inside an interval, otherwise the Start of the next
        /// interval, or -1 when none follows. Before the first interval the index is -1, so the
        /// next one is index 0.
        /// </summary>
        public long GetFirstHidden(long ExpandedOffset)
        {
            int IntervalIndex = GetExpandedIntervalIndex(ExpandedOffset, true);
            if (IntervalIndex != -1)
            {
                TickInterval interval = compactintervals[IntervalIndex];
                if (interval.Start <= ExpandedOffset && ExpandedOffset < interval.Stop)
                {
                    return ExpandedOffset;
                }
            }
            int NextInd = IntervalIndex + 1;
            if (NextInd < compactintervals.Count)
            {
                return compactintervals[NextInd].Start;
            }
            return -1;
        }

        /// <summary>
        /// Starts mid-list and steps left or right by a halving jump until Start[i] &lt;= offset
        /// &lt; Start[i+1] or the last index is reached. It returns -1 when the offset is before
        /// the first Start. With StartMatchEnabled false, an offset exactly at an interval's Start
        /// yields the previous index instead, or -1 for the first.
        /// </summary>
        public int GetExpandedIntervalIndex(long ExpandedOffset, bool StartMatchEnabled)
        {
            if (compactintervals.Count == 0) return -1;
            int JumpSize = compactintervals.Count / 2;
            if (JumpSize == 0) JumpSize = 1;
            int searchindex = compactintervals.Count / 2;
            bool found = false;

            while (!found)
            {
                if (ExpandedOffset < compactintervals[searchindex].Start)// left
                {
                    if (JumpSize > 1) JumpSize /= 2;
                    searchindex -= JumpSize;
                    if (searchindex == -1) break;
                }
                else
                {
                    int nextindex = searchindex + 1;
                    if (nextindex == compactintervals.Count) break;
                    if (ExpandedOffset<compactintervals[nextindex].Start) break;
                    if (JumpSize > 1) JumpSize /= 2;
                    searchindex += JumpSize;
                }
            }
            if (searchindex != -1)
            {
                if (!StartMatchEnabled)
                {
                    if (compactintervals[searchindex].Start == ExpandedOffset)
                    {
                        int next = searchindex - 1;
                        if (next >= 0) return next; // getprev
                        return -1;
                    }
                }
                return searchindex;
            }
            else return -1;
   
        }

        /// <summary>
        /// Same search restricted to indices from StartIndex up to but not including StopIndex; an
        /// empty or reversed range returns -1.
        /// </summary>
        public int GetExpandedIntervalIndex(long ExpandedOffset, int StartIndex, int StopIndex, bool StartMatchEnabled)
        {
            int arrlen = StopIndex - StartIndex;
            if (arrlen<=0) return -1;
            int JumpSize = arrlen / 2;
            if (JumpSize == 0) JumpSize = 1;
            int searchindex = (arrlen / 2) + StartIndex;
            bool found = false;

            while (!found)
            {
                if (ExpandedOffset < compactintervals[searchindex].Start)// left
                {
                    if (JumpSize > 1) JumpSize /= 2;
                    searchindex -= JumpSize;
                    if (searchindex < StartIndex) break;
                }
                else
                {
                    int nextindex = searchindex + 1;
                    if (nextindex >= StopIndex) break;
                    if (ExpandedOffset < compactintervals[nextindex].Start) break;
                    if (JumpSize > 1) JumpSize /= 2;
                    searchindex += JumpSize;
                }
            }
            if (searchindex != -1)
            {
                if (!StartMatchEnabled)
                {
                    if (compactintervals[searchindex].Start == ExpandedOffset)
                    {
                        int next = searchindex - 1;
                        if (next >= 0) return next; // getprev
                        return -1;
                    }
                }
                return searchindex;
            }
            else return -1;
        }

        private TickInterval GetExpandedInterval(long ExpandedOffset, bool StartMatchEnabled)
        {
            int res = GetExpandedIntervalIndex(ExpandedOffset, StartMatchEnabled);
            if (res != -1)
                return compactintervals[res];
            return null;
        }

        /// <summary>
        /// Same search over collapsed starts, Start - ComplexLength. With [10,20) and [30,35) these
        /// are 10 and 20, so collapsed 15 gives index 0 and 22 gives index 1. An offset before the
        /// first collapsed start returns -1.
        /// </summary>
        public int GetCollapsedIntervalIndex(long CollapsedOffset)
        {
            if (compactintervals.Count == 0) return -1;
            int JumpSize;


            JumpSize = compactintervals.Count / 2;
            if (JumpSize == 0) JumpSize = 1;
            int searchindex = compactintervals.Count / 2;
            bool found = false;

            while (!found)
            {
                long val = compactintervals[searchindex].Start - compactintervals[searchindex].ComplexLength;
                if (CollapsedOffset < val)// left
                {
                    if (JumpSize > 1) JumpSize /= 2;
                    searchindex -= JumpSize;
                    if (searchindex == -1) break;
                }
                else
                {
                    int nextindex = searchindex + 1;
                    if (nextindex == compactintervals.Count) break;
                    long val2 = compactintervals[nextindex].Start - compactintervals[nextindex].ComplexLength;
                    if (CollapsedOffset < val2) break;// right
                    if (JumpSize > 1) JumpSize /= 2;
                    searchindex += JumpSize;
                }
            }
            return searchindex;
        }

        public override string ToString()
        {
            string t = "";
            foreach (TickInterval i in compactintervals)
            {
                t += i.ToString() + "\n";
            }
            return t;

        }

        #region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            return compactintervals.GetEnumerator();
        }

        public int Count
        {
            get
            {
                if (compactintervals != null) return compactintervals.Count;
                else return 0;
            }
        }
        /// <summary>
        /// Throws ArgumentOutOfRangeException for an index outside the list, unlike GetInterval,
        /// which returns null.
        /// </summary>
        public TickInterval this[int Index]
        {
            get
            {
                if (compactintervals != null) return compactintervals[Index];
                else return null;
            }
        }

        #endregion


        #region ICloneable Members

        /// <summary>
        /// Clones each interval into a new list, so edits to the copy's intervals do not reach the
        /// original; fullComplexLength is copied as is.
        /// </summary>
        public object Clone()
        {
            TickIntervalList nl = (TickIntervalList)MemberwiseClone();
            if (compactintervals != null)
            {
                nl.compactintervals = new List<TickInterval>();
                foreach (TickInterval ti in compactintervals)
                {
                    TickInterval i = (TickInterval)ti.Clone();
                    nl.compactintervals.Add(i);
                }
            }
            else nl.compactintervals = null;
            return nl;
        }

        #endregion
    }



    /// <summary>
    /// Pairs the serialized expanded offsets with collapsed offsets that UpdateCollapsedOffsets
    /// fills in; the collapsed pair is not serialized.
    /// </summary>
    [Serializable()]
    public class TickIntervalSimple : TickIntervalBase
    {
        [XmlIgnore]
        public long CollapsedOffsetStart = 0;
        [XmlIgnore]
        public long CollapsedOffsetStop = 0;


        public TickIntervalSimple() : base() { }

        /// <summary>
        /// Builds a new interval on the collapsed timeline from the stored offsets.
        /// </summary>
        public TickInterval GetCollapsedInterval()
        {
            return new TickInterval(this.CollapsedOffsetStart, this.CollapsedOffsetStop);
        }

        /// <summary>
        /// Half-open test: CollapsedOffsetStart is inside, CollapsedOffsetStop is not.
        /// </summary>
        public bool Contains(long CollapsedOffset)
        {
            return (CollapsedOffset >= CollapsedOffsetStart && CollapsedOffset < CollapsedOffsetStop);
        }
    }
}
