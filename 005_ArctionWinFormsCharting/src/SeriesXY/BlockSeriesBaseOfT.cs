/*
 * Keeps the blocks of a block series in a ring array m_blocks, with a parallel int array qqfwc
 * holding each block's first point index within the running total qqfqo. qqfus counts non-null
 * blocks and qqfuq is the ring capacity. AddBlock writes at qqfur and grows both arrays by
 * ciSampleBlocksInitCount when more blocks are needed than slots exist. DropOldBlocks removes
 * whole blocks starting at qqfuk and then calls ShiftBlockStartIndices to rebase the offsets. Both
 * mutators lock qqgdn and throw while qqfvr is set. Subclasses must override GetBlockPointCount,
 * because AddBlock depends on it.
 */
using Arction.RenderingDefinitions;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Arction.WinForms.Charting.Axes;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Views.ViewXY;

namespace Arction.WinForms.Charting.SeriesXY
{
    /// <summary>
    /// Typed base class for block series.
    /// </summary>
    [Serializable]
    [Description("Typed base class for block series.")]
    public abstract class BlockSeriesBase<BLOCKDATATYPE> : BlockSeriesBase
    {
        [NonSerialized]
        internal BLOCKDATATYPE[] m_blocks;
        public BlockSeriesBase()
            : base()
        {
        }
        /// <summary>
        /// Setup series style and attach series to viewXY instance.
        /// </summary>
        public BlockSeriesBase(ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner, axisX, axisY)
        {
        }
        /// <summary>
        /// Draw data is freed only on explicit disposal, but the block array reference is dropped
        /// in both paths before the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                FreeDrawData(true);
            }
            m_blocks = null;
            base.Dispose(disposing);
        }
        /// <summary>
        /// Custom construct method - called also by constructors.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();
            // Pre-allocate some data
            m_blocks = new BLOCKDATATYPE[ciSampleBlocksInitCount];
            qqfwc = new int[ciSampleBlocksInitCount];
            qqfuq = m_blocks.GetLength(0);
        }
        /// <summary>
        /// Set data array.
        /// </summary>
        internal void SetBlocks(BLOCKDATATYPE[] blocks, bool clearOption = false)
        {
            // Remove previous items.
            njhid(clearOption);
            // Reassign the array.
            m_blocks = blocks;
            // The offsets are rebuilt before the write position is set, so that qqfus already
            // holds the new non-null count when it is copied into qqfur.
            RecountPoints();
            // The next AddBlock writes directly after the first qqfus slots. This matches the
            // blocks when they are packed from index 0.
            qqfur = qqfus;
            // A null array leaves capacity 0.
            qqfuq = blocks?.GetLength(0) ?? 0;
        }
        /// <summary>
        /// Rebuilds qqfwc as running totals over non-null slots, and sets qqfqo to the sum and
        /// qqfus to the count. For example, blocks of 10, 20 and 5 points get offsets 0, 10 and 30,
        /// with a total of 35. A null slot is skipped and keeps whatever value qqfwc already held
        /// there.
        /// </summary>
        private void RecountPoints()
        {
            // Count new point count
            qqfqo = 0;
            qqfus = 0;
            if (m_blocks != null)
            {
                // The offset array is reallocated only when its length differs from the block
                // array, so existing entries are otherwise overwritten in place.
                if (qqfwc == null || qqfwc.Length != m_blocks.GetLength(0))
                {
                    qqfwc = new int[m_blocks.GetLength(0)];
                }
                for (int iBlock = 0; iBlock < m_blocks.GetLength(0); iBlock++)
                {
                    if (m_blocks[iBlock] != null)
                    {
                        qqfwc[iBlock] = qqfqo;
                        qqfqo += uiqhv(iBlock);
                        qqfus++;
                    }
                }
            }
        }
        internal void PrepareAxis(AxisX axisX, double blockSamples)
        {
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal virtual int GetBlockPointCount(BLOCKDATATYPE block)
        {
            // AddBlock calls this for every non-null block, so a derived series that does not
            // override it cannot add data.
            throw new NotImplementedException(eexkz.snhnm(6412));
        }
        /// <summary>
        /// Disposes qqfwe and nulls it, so a repeated call does nothing.
        /// </summary>
        internal override void uxrwt()
        {
            if (qqfwe != null)
            {
                qqfwe.Dispose();
                qqfwe = null;
            }
        }
        internal override void FreeDrawData(bool disposing = false)
        {
            base.FreeDrawData(disposing);
            qqfwd.Reset();
        }
        /// <summary>
        /// qqfvr is cleared only for the duration of the uiqhu lookup and is then restored to its
        /// earlier value. When the lookup at index qqhgk() - 1 succeeds, that point's X becomes
        /// qqfwd.XMax.
        /// </summary>
        internal virtual void UpdateXMax()
        {
            if (m_blocks != null)
            {
                bool bCanUpdateAxis = qqfvr;
                qqfvr = false;
                if (uiqhu(qqhgk() - 1, out PointDouble2D iV))
                {
                    qqfwd.XMax = iV.X;
                }
                qqfvr = bCanUpdateAxis;
            }
        }
        internal virtual int GetBlockIndexAtX(double x)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Rebases the offsets so that block firstBlock starts at 0, walking qqfus slots forward
        /// with wrap-around. It then marks the remaining qqfuq - qqfus slots with -1. For example,
        /// with capacity 4 and blocks at 1, 2 and 3 holding offsets 100, 150 and 210, a call with
        /// firstBlock 1 gives 0, 50 and 110, and slot 0 becomes -1.
        /// </summary>
        internal virtual void ShiftBlockStartIndices(int firstBlock, int removedPoints)
        {
            // Recalculate the start index point positions
            int i = firstBlock;
            int iIndexOffset = qqfwc[i];
            for (int iBlocks = 0; iBlocks < qqfus; iBlocks++)
            {
                qqfwc[i++] -= iIndexOffset;
                if (qqfuq <= i)
                {
                    i = 0;
                }
            }
            // Skip all other blocks
            for (int ibBlock = qqfus; ibBlock < qqfuq; ibBlock++)
            {
                qqfwc[i++] = -1;
                if (qqfuq <= i)
                {
                    i = 0;
                }
            }
            // firstBlock becomes the new ring start, and qqfuj follows it.
            qqfuk = firstBlock;
            qqfuj = qqfuk;
            qqfqo -= removedPoints;
            qqfvz = true;
            qqfwd.PointCount = qqfqo;
            qqfwb -= removedPoints;
            // qqfwb is clamped at -1 once the removed points reach past it.
            if (qqfwb < 0)
            {
                qqfwb = -1;
            }
            if (qqfwa)
            {
                qqfux -= removedPoints;
                qqfuw -= removedPoints;
            }
            // qqfut restarts at the ring start, and qqfuu takes that block's rebased offset, which
            // is 0.
            qqfut = qqfuk;
            qqfuu = qqfwc[qqfut];
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal int AddBlock(BLOCKDATATYPE block, bool refresh)
        {
            if (etmgg)
            {
                throw new ObjectDisposedException(eexkz.snhnm(6461), eexkz.snhnm(6435));
            }

            // A null or empty block changes nothing and returns the current total.
            if (block == null || GetBlockPointCount(block) == 0)
            {
                return qqfqo;
            }
            lock (qqgdn)
            {
                if (qqfvr)
                {
                    throw new Exception(eexkz.snhnm(6524) + qqfwl);
                }
                // This call is paired with njhgz(..., false) near the end of the lock.
                njhgz(eexkz.snhnm(6307), true);
                qqfus++;
                // Pre-allocate memory if necessary.
                int iIndex = qqfuq;
                bool bPreAllocated = false;
                // Growth happens when the incremented block count exceeds capacity. iIndex starts
                // at the old end.
                if (qqfuq < qqfus)
                {
                    bPreAllocated = true;
                    qqfuq += ciSampleBlocksInitCount;
                    Array.Resize(ref m_blocks, qqfuq);
                    Array.Resize(ref qqfwc, qqfuq);
                    // Take all the items we have before the caret and put them after the old end
                    for (int i = 0; i <= (qqfuk - 1); i++)
                    {
                        if (qqfuq <= iIndex)
                        {
                            iIndex = 0;
                        }
                        // Should never happen!
                        if (m_blocks[iIndex] != null)
                        {
                            throw new Exception(eexkz.snhnm(6352));
                        }
                        if (m_blocks[i] == null)
                        {
                            break;
                        }
                        m_blocks[iIndex] = m_blocks[i];
                        qqfwc[iIndex] = qqfwc[i];
                        iIndex++;
                        m_blocks[i] = default(BLOCKDATATYPE);
                        qqfwc[i] = -1;
                    }
                    // Positions that lay before qqfuk shift by the old capacity, following the
                    // moved blocks. For example, with capacity 4 and C = 4, where qqfuk is 2 and
                    // qqfur is 2, qqfur becomes 6. That is the slot right after the blocks moved
                    // to 4 and 5.
                    if (qqfur <= qqfuk)
                    {
                        qqfur += (qqfuq - ciSampleBlocksInitCount);
                        if (qqfuq <= qqfur)
                        {
                            qqfur %= qqfuq;
                        }
                    }
                    if (qqfut < qqfuk)
                    {
                        qqfut += (qqfuq - ciSampleBlocksInitCount);
                        if (qqfuq <= qqfut)
                        {
                            qqfut %= qqfuq;
                        }
                    }
                    if (qqfuj < qqfuk && ciSampleBlocksInitCount < qqfuq - ciSampleBlocksInitCount)
                    {
                        qqfuj += (qqfuq - ciSampleBlocksInitCount);
                        if (qqfuq <= qqfuj)
                        {
                            qqfuj %= qqfuq;
                        }
                    }
                }

                // The write position wraps to 0 at the end of the array.
                if (qqfur == qqfuq)
                {
                    qqfur = 0;
                }
                // An occupied target slot rejects the block with -1.
                if (m_blocks[qqfur] != null)
                {
                    return -1;
                }
                m_blocks[qqfur] = block;
                // The new block's offset is the total before it is added, and the write position
                // advances.
                qqfwc[qqfur++] = qqfqo;
                // Writes a diagnostic line when the write position reaches the ring start while
                // free slots remain.
                if (qqfur == qqfuk && qqfus < qqfuq)
                {
                    Console.WriteLine(string.Format(eexkz.snhnm(6376),
                        DateTime.Now, bPreAllocated, qqfur, qqfuk, qqfus, qqfuq));
                }
                qqfqo += GetBlockPointCount(block);
                // Recount XMax
                UpdateXMax();
                if (ExtensionsClass.xcxeb(qqfed, false) && qqffl != null)
                {
                    bool bUpScroll = qqffl.m_enumScrollMode == XAxisScrollMode.Sweeping ? qqffl.m_dScrollPos > qqffl.m_dMaximum : false;
                }
                qqfwg[0] = true;
                qqfwg[1] = true;
                qqfwh = true;
                if (ExtensionsClass.xcxeb(qqfed, false) && qqfed.dsvco == 0)
                {
                    qqfwi = !refresh;
                }
                njhgz(eexkz.snhnm(6307), false);
                qqfwd.Reset();
            }
            // The refresh request runs after the lock is released.
            if (refresh)
            {
                xvryd(this, this, 0, "");
            }
            return qqfqo;
        }
        /// <summary>
        /// Calls to this run only in builds that define DEBUG. It counts switches between null and
        /// non-null slots from index 0. A single run, even one that wraps, gives at most two, so
        /// more than two breaks into the debugger.
        /// </summary>
        [Conditional("DEBUG")]
        void debugCheckIntegrity()
        {
            bool prevN = (m_blocks[0] != null);
            int twice = 0;
            for (int i = 1; i < qqfuq; i++)
            {
                if (m_blocks[i] != null)
                {
                    if (!prevN)
                    {
                        twice++;
                        prevN = true;
                    }
                }
                else
                {
                    if (prevN)
                    {
                        twice++;
                        prevN = false;
                    }
                }
            }
            if (twice > 2)
            {
                Debugger.Break();
            }
        }
        /// <summary>
        /// Breaks into the debugger when the number of non-null slots differs from qqfus. Like the
        /// previous check, it runs only in DEBUG builds.
        /// </summary>
        [Conditional("DEBUG")]
        void debugCheckIntegrity2()
        {
            int n = 0;
            for (int i = 0; i < qqfuq; i++)
            {
                if (m_blocks[i] != null)
                {
                    n++;
                }
            }
            if (n != qqfus)
            {
                Debugger.Break();
            }
        }
        /// <summary>
        /// Removes whole blocks from qqfuk onward while each block fits in the remaining
        /// pointCount. A block larger than the remainder stops the loop, and part of a block is
        /// never removed. For example, with blocks of 100 points and pointCount 250, two blocks
        /// (200 points) are dropped. minX is used only when an empty slot is met.
        /// </summary>
        internal void DropOldBlocks(double minX, int pointCount, bool refresh = true)
        {
            if (pointCount < 1)
            {
                return;
            }
            if (etmgg)
            {
                throw new ObjectDisposedException(eexkz.snhnm(8067), eexkz.snhnm(8105));
            }

            lock (qqgdn)
            {
                if (qqfvr)
                {
                    throw new Exception(eexkz.snhnm(8135) + qqfwl);
                }
                njhgz(eexkz.snhnm(8026), true);
                if (0 < pointCount)
                {
                    int iStart = qqfuk;
                    double v = double.NaN;
                    // Truncate to specified point count
                    int i = iStart;
                    int truncatedPointCount = 0;
                    int blockCount = qqfus;
                    while (0 < pointCount)
                    {
                        if (m_blocks[i] != null)
                        {
                            int blockPointCount = uiqhv(i);
                            if (blockPointCount <= pointCount)
                            {
                                m_blocks[i] = default(BLOCKDATATYPE);
                                qqfwc[i] = -1;
                                qqfus--;
                                truncatedPointCount += blockPointCount;
                                pointCount -= blockPointCount;
                                i++;
                                if (i == qqfuq)
                                {
                                    i = 0;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            qqfus = 0;
                            i = 0;
                            qqfur = 0;
                            truncatedPointCount = qqfqo;
                            qqfwb = -1;
                            qqfvs = minX;
                            break;
                        }
                        // The loop ends after a full lap of the ring.
                        if (i == qqfuk)
                        {
                            break;
                        }
                    }
                    // When no block was removed, the method leaves without rebasing.
                    if (blockCount == qqfus)
                    {
                        njhgz(eexkz.snhnm(8026), false);
                        return;
                    }

                    ShiftBlockStartIndices(i, truncatedPointCount);

                    // A still-valid qqfwb is relocated through uiqht into qqfut and qqfuu. If that
                    // fails, qqfwb is set to -1.
                    if (0 <= qqfwb)
                    {
                        if (!uiqht(qqfwb, ref qqfut, ref qqfuu, out v))
                        {
                            qqfwb = -1;
                        }
                    }
                }
                njhgz(eexkz.snhnm(8026), false);
            }
        }
        /// <summary>
        /// Get accurate indication of the amount of renderable data points
        /// </summary>
        /// <returns>The number of points being rendered</returns>
        public int ActualPointCount()
        {
            if (etmgg)
            {
                throw new ObjectDisposedException(eexkz.snhnm(8012), eexkz.snhnm(8050));
            }

            // qqfqo is the total maintained by AddBlock, DropOldBlocks and RecountPoints.
            return qqfqo;
        }
    }
}
