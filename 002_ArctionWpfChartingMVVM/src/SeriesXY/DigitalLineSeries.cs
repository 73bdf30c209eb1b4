/*
 * Draws a stream of bits, packed 32 to a uint, as a two-level step waveform on XY axes, and
 * answers hit-test, cursor, trigger and value queries on it. Packets live in FIFO ring slots of
 * uint[] blocks. BlockFirstSampleIndexes holds each slot's first packet number, and multiplying it
 * by 32 gives its first bit index. A bit's X is FirstSampleTimeStamp + index / SamplingFrequency,
 * and its Y is DigitalHigh when set and DigitalLow when clear. BuildVertices walks the bits
 * between two X values and lets AppendBit merge runs and sub-pixel toggles into rectangles in
 * m_vertLines, saving where it stopped so a later call can resume. The queries share the forward
 * walks TryGetBit and TryGetPoint, and the property callbacks copy values into the m_ fields those
 * walks read.
 */
namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.ComponentModel;
    using global::System.Runtime.CompilerServices;
    using global::System.Windows;

    using global::Arction.Wpf.ChartingMVVM.Axes;
    using global::Arction.Wpf.ChartingMVVM.DataCursor;
    using global::Arction.Wpf.ChartingMVVM.SeriesXY.EventArgs;
    using global::Arction.Wpf.ChartingMVVM.Views.ViewXY;

    using global::Arction.RenderingDefinitions;

    /// <summary>
    /// Digital line series.
    /// Uses arrays of uints as input data: uint[], where each value corresponds to 32 bit of data.
    /// Can be only used with Linear axis and DirectX11 engine.
    /// </summary>
    [Serializable]
    [Description("Digital line series. Uses arrays of uints as input data: uint[], where each value corresponds to 32 bit of data. Can be only used with Linear axis and DirectX11 engine.")]
    public class DigitalLineSeries : BlockSeriesBase<uint[]>, ILevelTriggable, ISingleLineSeriesSolveResultReturningSeries, IDataReader, IRealtimeShiftable, ITrackable,
        IDataCursor<PointDouble2D>
    {
        /// <summary>
        /// Defaults to 1 Hz. OnSamplingFrequencyChanged copies the value into m_dSamplingFrequency,
        /// which every index-to-X conversion in this class divides by, and recomputes the data X
        /// maximum.
        /// </summary>
        public static readonly DependencyProperty SamplingFrequencyProperty = DependencyProperty.Register(nameof(SamplingFrequency), typeof(double), typeof(DigitalLineSeries), new PropertyMetadata(1d, new PropertyChangedCallback(OnSamplingFrequencyChanged)));

        /// <summary>
        /// The X of bit 0. Every sample X is offset from it, and FindSampleIndex and
        /// SolveYValueAtXValue treat X values before it as before the data.
        /// </summary>
        public static readonly DependencyProperty FirstSampleTimeStampProperty = DependencyProperty.Register(nameof(FirstSampleTimeStamp), typeof(double), typeof(DigitalLineSeries), new PropertyMetadata(0d, new PropertyChangedCallback(OnFirstSampleTimeStampChanged)));

        /// <summary>
        /// Y value plotted for a clear bit. The callback mirrors it into m_dDigitalLow.
        /// </summary>
        public static readonly DependencyProperty DigitalLowProperty = DependencyProperty.Register(nameof(DigitalLow), typeof(double), typeof(DigitalLineSeries), new PropertyMetadata(0d, new PropertyChangedCallback(OnDigitalLowChanged)));

        /// <summary>
        /// Y value plotted for a set bit. The default of 5 matches the m_dDigitalHigh field
        /// initializer, so the field and the property agree before any change.
        /// </summary>
        public static readonly DependencyProperty DigitalHighProperty = DependencyProperty.Register(nameof(DigitalHigh), typeof(double), typeof(DigitalLineSeries), new PropertyMetadata(5d, new PropertyChangedCallback(OnDigitalHighChanged)));

        /// <summary>
        /// Setting this replaces all block data through SetBlocks in OnDigitsChanged. Reassigning
        /// the same array reference is ignored.
        /// </summary>
        public static readonly DependencyProperty DigitsProperty = DependencyProperty.Register(nameof(Digits), typeof(uint[][]), typeof(DigitalLineSeries), new PropertyMetadata(null, new PropertyChangedCallback(OnDigitsChanged)));

        /// <summary>
        /// Read-only mirror of m_lAddedSampleCount. It has no change callback and is written only
        /// by UpdateMinMaxProperties and OnDigitsChanged.
        /// </summary>
        public static readonly DependencyProperty BitCountProperty = DependencyProperty.Register("BitCount", typeof(long), typeof(DigitalLineSeries), new PropertyMetadata(0L));

        /// <summary>
        /// The callback maps true to LimitYToSegment.Clip and false to Off. When that flag is on,
        /// TryGetPoint clamps returned Y values to the Y axis range.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(nameof(LimitYToStackSegment), typeof(bool), typeof(DigitalLineSeries), new PropertyMetadata(false, new PropertyChangedCallback(OnLimitYToStackSegmentChanged)));

        /// <summary>
        /// Gets or sets sampling frequency, in Hz. (sample interval is 1/SamplingFrequency). This is a dependency property.
        /// </summary>
        [Description("Gets or sets sampling frequency, in Hz. (sample interval is 1/SamplingFrequency). This is a dependency property.")]
        [DefaultValue(typeof(double), "1")]
        public double SamplingFrequency
        {
            get { return (double)(GetValue(SamplingFrequencyProperty)); }
            set { SetValue(SamplingFrequencyProperty, value); }
        }

        /// <summary>
        /// Gets or sets first sample time stamp, usually 1/SamplingFrequency. This is a dependency property.
        /// </summary>
        [Description("Gets or sets first sample time stamp, usually 1/SamplingFrequency. This is a dependency property.")]
        public double FirstSampleTimeStamp
        {
            get { return (double)(GetValue(FirstSampleTimeStampProperty)); }
            set { SetValue(FirstSampleTimeStampProperty, value); }
        }

        /// <summary>
        /// Gets or sets DigitalLow value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets DigitalLow value. This is a dependency property.")]
        public double DigitalLow
        {
            get { return (double)(GetValue(DigitalLowProperty)); }
            set { SetValue(DigitalLowProperty, value); }
        }

        /// <summary>
        /// Gets or sets DigitalHigh value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets DigitalHigh value. This is a dependency property.")]
        public double DigitalHigh
        {
            get { return (double)(GetValue(DigitalHighProperty)); }
            set { SetValue(DigitalHighProperty, value); }
        }

        /// <summary>
        /// Sets series data. This is a dependency property.
        /// </summary>
        [Description("Sets series data. This is a dependency property.")]
        public uint[][] Digits
        {
            // Write-only: a binding can push blocks in, but reads go through BlockData.
            set { SetValue(DigitsProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether Y is limited to stack segment. This is a dependency property.
        /// </summary>
        [Description("Gets or sets whether Y is limited to stack segment. This is a dependency property.")]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        /// <summary>
        /// The delegate to use for handlers that receive the OldDataDropped event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the OldDataDropped event.")]
        public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedDigitalLineSeriesEventArgs e);

        /// <summary>
        /// Occurs when old data samples have been dropped.
        /// </summary>
        [Description("Occurs when old data samples have been dropped.")]
        [field: NonSerialized]
        public event OldDataDroppedEventHandler OldDataDropped;

        /// <summary>
        /// Column numbers of a row in m_vertLines: 0 is left X, 1 is top Y, 2 is right X and 3 is
        /// bottom Y, matching how IsPositionOver reads rows as min X, max Y, max X and min Y.
        /// </summary>
        internal const int RECT_LEFT = 0;
        internal const int RECT_TOP = 1;
        internal const int RECT_RIGHT = 2;
        internal const int RECT_BOTTOM = 3;

        private const double cdSamplingFreq = 1.0;

        /// <summary>
        /// Cached copy of SamplingFrequency, so the hot per-bit paths avoid a dependency-property
        /// lookup.
        /// </summary>
        internal double m_dSamplingFrequency = cdSamplingFreq;

        internal double m_dFirstSampleTimeStamp;

        /// <summary>
        /// DigitalLow and DigitalHigh mirrors read by every bit-to-Y mapping.
        /// </summary>
        internal double m_dDigitalLow;
        internal double m_dDigitalHigh = 5;

        /// <summary>
        /// Total number of bits stored: packets × 32. It is the upper bound for every index walk
        /// and query, and Clear resets it to 0.
        /// </summary>
        [NonSerialized]
        internal long m_lAddedSampleCount;

        [NonSerialized]
        internal ColorRD m_digitalHighColor = ColorRD.FromArgb(128, ColorRD.White);

        /// <summary>
        /// Parallel to the rows of m_vertLines, recording which RectType each rectangle holds.
        /// BuildVertices grows it when m_vertLines gets longer.
        /// </summary>
        [NonSerialized]
        internal RectType[] m_vertLineTypes;

        /// <summary>
        /// X of the most recent transition that started a vertical rectangle in AppendBit. It is
        /// reset to NaN on a fresh build.
        /// </summary>
        [NonSerialized]
        private double m_dPolyLineVertPrevValue = double.NaN;
        /// <summary>
        /// X where the current run or collected group started. AppendBit compares the distance from
        /// here to m_dLastSkippedPosX with one pixel's X range to decide whether to merge.
        /// </summary>
        [NonSerialized]
        private double m_dPolyLineVertStart = double.NaN;
        /// <summary>
        /// True while AppendBit is gathering toggles that fall within one pixel into a single
        /// vertical rectangle.
        /// </summary>
        [NonSerialized]
        private bool m_bPoylineVertCollect;
        /// <summary>
        /// Level of the last bit drawn, saved so a resumed build continues with the right current
        /// level.
        /// </summary>
        [NonSerialized]
        private bool m_bLastBitValue;

        /// <summary>
        /// Kind of rectangle AppendBit last added or reshaped. It decides whether the next bit
        /// extends, converts or adds a rectangle.
        /// </summary>
        [NonSerialized]
        private RectType m_eRectLastType = RectType.Vertical;

        /// <summary>
        /// X of the last bit processed. For an all-zero or all-one packet drawn in one step, it is
        /// the X of that packet's bit 31.
        /// </summary>
        [NonSerialized]
        private double m_dLastSkippedPosX = double.NaN;

        /// <summary>
        /// Holds the block index where the last build ended; -1 means there is no resume point.
        /// BuildVertices reads it back as nBlockIndex.
        /// </summary>
        [NonSerialized]
        private int m_nLastSkippedPos = -1;

        /// <summary>
        /// Holds the packet position within the block where the last build ended. BuildVertices
        /// reads it back as nPositionIndex.
        /// </summary>
        [NonSerialized]
        private int m_nLastSkippedBlockIndex = -1;

        /// <summary>
        /// Holds the last bit drawn within the end packet, which is the starting point when a build
        /// resumes.
        /// </summary>
        [NonSerialized]
        private int m_nLastRemainderSampleIndex = -1;

        /// <summary>
        /// Chart segment width, in pixels, used when m_vertLines was last allocated. Any other
        /// width forces reallocation and a full rebuild.
        /// </summary>
        [NonSerialized]
        private int m_nLastChartWidth = -1;

        /// <summary>
        /// X range per pixel at the last allocation. NaN forces reallocation, and so does a change
        /// of more than 1e-6.
        /// </summary>
        [NonSerialized]
        private double m_dPolyLineHorStep = double.NaN;

        /// <summary>
        /// X that the last build reached, recorded only for yAxisIndex 2 and seriesIndex 0.
        /// BuildVertices compares xEnd with it to skip work; MinValue means nothing is recorded.
        /// </summary>
        [NonSerialized]
        private double m_dPolyLineXEnd = double.MinValue;

        [NonSerialized]
        internal long m_lLastPosIndexSampleCount = -1;

        /// <summary>
        /// Parameterless constructor, used by CreateInstanceCore when the Freezable machinery needs
        /// a new instance.
        /// </summary>
        public DigitalLineSeries()
        { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="axisX"></param>
        /// <param name="axisY"></param>
        public DigitalLineSeries(ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner, axisX, axisY)
        { }

        /// <summary>
        /// After base construction, puts the rectangle cache into its empty state.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();

            this.ResetDrawState();
        }

        /// <summary>
        /// Empties the rectangle ring. Setting m_nLastX to -1 makes the next write index (m_nLastX
        /// + 1) slot 0. The resume fields are left alone; FreeDrawData(true) clears those too.
        /// </summary>
        private void ResetDrawState()
        {
            m_nVertexCount = 0;
            m_nLastX = -1;
            m_nVertStartIndex = 0;
            m_nStep = -1;
        }

        /// <summary>
        /// Adds bits to the series.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="invalidateChart"></param>
        /// <returns></returns>
        public long AddBits(uint[] data, bool invalidateChart)
        {
            // The value returned by AddSamples is taken as a packet count and multiplied by 32,
            // and it replaces the bit count instead of adding to it. Example: 3 → 96. The cast to
            // long before multiplying keeps the product from overflowing int at 67,108,864 packets
            // or more.
            var nAddIndex = AddSamples(data, invalidateChart);

            m_lAddedSampleCount = (long)nAddIndex * 32;

            return m_lAddedSampleCount;
        }
        
        /// <summary>
        /// Gets sample at index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool GetSampleAtIndex(long index)
        {
            // Same as the indexer; throws IndexOutOfRangeException when the index is past the
            // stored bits.
            return this[index];
        }

        /// <summary>
        /// Gets bit at the given index.
        /// </summary>
        public bool this[long index]
        {
            get
            {
                // Starts the walk at the oldest FIFO slot, with its first bit index, so any stored
                // index can be reached going forward.
                var nIndex = m_nFIFOLowIndex;
                var idx = BlockFirstSampleIndexes[nIndex] * 32L;

                if (TryGetBit(index, ref nIndex, ref idx, out var value))
                {
                    return value;    
                }

                // Reached when TryGetBit ran off the end, either at or past m_lAddedSampleCount or
                // at an empty slot.
                throw new IndexOutOfRangeException(string.Format("The sample index is out of range: {0}", index));
            }
        }

        /// <summary>
        /// Clears the series.
        /// </summary>
        public override void Clear()
        {
            // Base clearing runs first; then the bit count goes to 0 and the rectangle ring is
            // emptied.
            base.Clear();

            m_lAddedSampleCount = 0;
            ResetDrawState();
        }
        
        /// <summary>
        /// Seek level trigger position on this series in time axis coordinates.
        /// </summary>
        /// <param name="trigPosX">Output trigPosX in axisX coordinates.</param>
        /// <param name="trigLevel">Digital line -: [DigitalLow; DigitalHigh]. For jumps from DigitalLow to DigitalHigh, use 0 in trigLevel. For jumps from DigitalHigh to DigitalLow use DigitalHigh in trigLevel.</param>
        /// <param name="seekStartX">Trigger seeking range start in axisX coordinates.</param>
        /// <param name="seekEndX">Trigger seeking range end in axisX coordinates.</param>
        /// <param name="edge">Triggering edge.</param>
        public bool SeekTriggerPos(out double trigPosX, double trigLevel, double seekStartX, double seekEndX, TriggeringEdge edge)
        {
            // Checks disposal before taking the lock, then finds the bit at seekStartX and scans
            // forward from it.
            if (m_bDisposed)
                throw new ObjectDisposedException("DigitalLineSeries", "Object has been disposed.");

            lock (m_lockObj)
            {
                if (m_bUnsafeCall)
                    throw new Exception("This method call is meant for UnsafeCall = true: " + m_xViewXY);

                // The found index is used only as the loop start. SeekTriggerPosFrom compares it
                // with the bit after it as the first pair.
                var nSampleIndex = FindSampleIndex(seekStartX, out var nBlockIndex, out var nPositionIndex);
                if (nSampleIndex < 0)
                {
                    trigPosX = 0;
                    return false;
                }

                return SeekTriggerPosFrom(out trigPosX, nSampleIndex, nBlockIndex, trigLevel, seekStartX, seekEndX, edge);
            }
        }

        /// <summary>
        /// Maps a global bit index to X. Example: first stamp 0 at 1000 Hz, index 96 → 0.096.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal double SampleIndexToX(long sampleIndex)
        {
            return m_dFirstSampleTimeStamp + (sampleIndex / m_dSamplingFrequency);
        }

        /// <summary>
        /// Scans bit pairs (i - 1, i) for a level crossing, from startIndex + 1 up to the last
        /// stored bit, and returns the X of the second bit in the first pair that crosses. Example:
        /// low 0, high 5, trigLevel 2.5, rising: a 0 then 5 pair gives 0 &lt; 2.5 and 5 ≥ 2.5, so
        /// it triggers at bit i's X.
        /// </summary>
        internal bool SeekTriggerPosFrom(out double trigPosX, long startIndex, int blockIndex, double trigLevel, double seekStartX, double seekEndX, TriggeringEdge edge)
        {
            // Starting bit index of blockIndex. It is passed by ref with blockIndex to TryGetBit,
            // which moves both forward as the walk crosses slots, so each call resumes where the
            // last one stopped.
            var nLastIdx = BlockFirstSampleIndexes[blockIndex] * 32L;

            for (var i = startIndex + 1; i < m_lAddedSampleCount; i++)
            {
                // Bits before seekStartX are skipped, and the scan stops at the first bit past
                // seekEndX.
                var dX = SampleIndexToX(i);
                if (seekStartX <= dX)
                {
                    if (dX > seekEndX)
                        break;

                    // Both bits must exist; a failed read at a slot or data boundary just skips
                    // the pair.
                    var bPrevFound = TryGetBit(i - 1, ref blockIndex, ref nLastIdx, out var bPrev);
                    var bThisFound = TryGetBit(i, ref blockIndex, ref nLastIdx, out var bThis);
                    if (bPrevFound & bThisFound)
                    {
                        var dPrevY = bPrev ? m_dDigitalHigh : m_dDigitalLow;
                        var dThisY = bThis ? m_dDigitalHigh : m_dDigitalLow;

                        // Rising needs the earlier level below trigLevel and the later level at or
                        // above it. Falling mirrors this with above, then at or below.
                        if (edge == TriggeringEdge.Rising)
                        {
                            if (dPrevY < trigLevel && dThisY >= trigLevel)
                            {
                                trigPosX = dX;
                                return true;
                            }
                        }
                        else
                        {
                            if (dPrevY > trigLevel && dThisY <= trigLevel)
                            {
                                trigPosX = dX;
                                return true;
                            }
                        }
                    }
                }
            }

            // No crossing in range: X is 0 and the result is false.
            trigPosX = 0;
            return false;
        }

        /// <summary>
        /// Clears all points before given X. 
        /// Indexes on this Series are quite different after this operation.
        /// </summary>
        /// <param name="xValue">All points before this xValue are deleted.</param>
        /// <param name="compactMemory"></param>
        public void DeletePointsBeforeX(double xValue, bool compactMemory = true)
        {
            // Passes xValue, the block index from GetBlockIndexBeforeX (-1 in this class) and the
            // compact flag on to DeleteBlocksBeforeX.
            DeleteBlocksBeforeX(xValue, GetBlockIndexBeforeX(xValue), compactMemory);
        }

        /// <summary>
        /// Publishes the stored bit count through the BitCount dependency property.
        /// </summary>
        internal override void UpdateMinMaxProperties()
        {
            SetValue(BitCountProperty, m_lAddedSampleCount);
        }
        
        /// <summary>
        /// Estimates how many samples fall into one pixel. It finds the data indexes at xStart and
        /// xEnd, converts their points' X values to pixels and divides the index span by the pixel
        /// span. Example: indexes 0 and 1000 across 200 pixels → 5. The absolute value covers
        /// reversed axes.
        /// </summary>
        internal override double GetGoodSkippingStep(double xStart, double xEnd, float nBlockSizeInSamples)
        {
            var nMinPtIndex = SeriesBaseXY.FindDataIndex(this, xStart, m_lSampleCount);
            var nMaxPtIndex = SeriesBaseXY.FindDataIndex(this, xEnd, m_lSampleCount);

            TryGetDataPoint(nMinPtIndex, out PointDouble2D min);
            TryGetDataPoint(nMaxPtIndex, out PointDouble2D max);

            var fMaxCoord = m_xAxisX.ValueToCoordF(max.X, false, null);
            var fMinCoord = m_xAxisX.ValueToCoordF(min.X, false, null);

            double dPixelsToSkip = (nMaxPtIndex - nMinPtIndex) / (fMaxCoord - fMinCoord);
            if (dPixelsToSkip < 0)
                dPixelsToSkip = -dPixelsToSkip;

            // The whole-number part is kept in m_nStep; the fractional value is what gets
            // returned.
            int nStep = (int)dPixelsToSkip;
            if (nStep != m_nStep)
            {
                m_nStep = nStep;
            }

            return dPixelsToSkip;
        }

        /// <summary>
        /// Bits held in a slot: packets × 32, and 0 for a null slot. Walks stop when they reach a
        /// 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal long GetBlockBitCount(int blockIndex)
        {
            return BlockData[blockIndex] == null ? 0 : BlockData[blockIndex].GetLength(0) * 32L;
        }
        
        /// <summary>
        /// Returns a raw 32-bit packet as a double, not a single bit.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override double GetBlockSample(int nBlockNumber, int nIndex)
        {
            return BlockData[nBlockNumber][nIndex];
        }

        /// <summary>
        /// Reads bit sampleIndex % 32 of the packet at packetIndex within the block, and builds the
        /// point at that bit's X and level. Example: sampleIndex 70 → bit 6 (mask 0x40).
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal PointDouble2D GetBitPoint(int blockIndex, int packetIndex, long sampleIndex)
        {
            var bVal = (BlockData[blockIndex][packetIndex] & (1 << (int)(sampleIndex % 32))) != 0;
            return new PointDouble2D(SampleIndexToX(sampleIndex), bVal ? m_dDigitalHigh : m_dDigitalLow);
        }

        /// <summary>
        /// A null block counts as zero packets.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override int GetBlockLength(uint[] block)
        {
            if (block == null)
                return 0;

            return block.Length;
        }

        /// <summary>
        /// After the base arrays exist, allocates one uint[] slot per FIFO entry. Slots start null,
        /// which GetBlockBitCount reads as empty.
        /// </summary>
        internal override void CreateBlockArrays()
        {
            base.CreateBlockArrays();

            BlockData = new uint[FIFOSize][];
        }
        
        /// <summary>
        /// Resolves the point by walking from the oldest slot.
        /// </summary>
        internal override double GetXAtIndex(int nSeriesIndex)
        {
            return GetPointAtIndex(nSeriesIndex).X;
        }

        internal override void PrepareDraw(double xMin, double xMax, int dPixelsToSkip)
        {
            // Base preparation runs first. With Blink highlighting the method returns right after
            // it.
            base.PrepareDraw(xMin, xMax, dPixelsToSkip);

            if (IsHighlighted())
            {
                if (m_mouseHighlight == Highlight.Blink)
                {
                    return;
                }

                ExtensionsClass.ToColorRD(DefaultColors.HighlightColor);
            }
        }

        /// <summary>
        /// Turns an X into a global bit index inside one block, clamped to that block. Example:
        /// first stamp 0, 1000 Hz, block starting at packet 10 (bit 320, X 0.32) with 4 packets
        /// (last bit 447, X 0.447). X 0.4 gives 320 + (0.4 − 0.32) × 1000 = 400, and any X ≥ 0.447
        /// gives 447.
        /// </summary>
        internal long GetSampleIndexInBlock(int blockIndex, double x)
        {
            // X at or before the first sample maps to index 0, and so does X before this block's
            // start.
            if (x <= m_dFirstSampleTimeStamp)
                return 0;

            var packetIdx = BlockFirstSampleIndexes[blockIndex] * 32L;
            var startTimeStamp = SampleIndexToX(packetIdx);

            if (x < startTimeStamp)
                return 0;

            var data = BlockData[blockIndex];
            var lastIdx = packetIdx + data.Length * 32L - 1;
            var lastTimeStamp = SampleIndexToX(lastIdx);

            if (lastTimeStamp <= x)
                return packetIdx + data.Length * 32 - 1;

            return (long)(packetIdx + ((x - startTimeStamp) * m_dSamplingFrequency));
        }

        /// <summary>
        /// Finds the global bit index for X and the slot holding it. positionIndex is set only in
        /// the past-the-end case and is 0 otherwise.
        /// </summary>
        internal long FindSampleIndex(double x, out int nBlockNumber, out int positionIndex)
        {
            positionIndex = 0;

            // Empty series, or X at or before the first sample: index 0 in the oldest slot.
            if (x <= m_dFirstSampleTimeStamp || m_lAddedSampleCount < 1)
            {
                nBlockNumber = m_nFIFOLowIndex;
                return 0;
            }

            // X beyond one sample past the last bit: the last bit, in the last slot's last packet.
            if (SampleIndexToX(m_lAddedSampleCount) < x)
            {
                nBlockNumber = GetLastBlockIndex();

                positionIndex = BlockData[nBlockNumber].Length - 1;
                return (m_lAddedSampleCount - 1);
            }

            // Binary search over slots from m_nFIFOLowIndex to GetLastBlockIndex for the last slot
            // whose first X is at or below X. Rounding the midpoint up keeps left = m from
            // looping. Example: left 2, right 3 → m = 3, and either branch ends the search.
            var left = m_nFIFOLowIndex;
            var right = GetLastBlockIndex();

            while (left != right)
            {
                var m = (int)Math.Ceiling((left + right) / 2.0);
                var midFirstSampleTimeStamp = m_dFirstSampleTimeStamp + (BlockFirstSampleIndexes[m] * 32d) / m_dSamplingFrequency;

                if (x < midFirstSampleTimeStamp)
                {
                    right = m - 1;
                }
                else
                {
                    left = m;
                }
            }

            nBlockNumber = left;

            return GetSampleIndexInBlock(nBlockNumber, x);
        }

        /// <summary>
        /// In this class no block index is ever reported for an X.
        /// </summary>
        internal override int GetBlockIndexBeforeX(double dX)
        {
            return -1;
        }

        /// <summary>
        /// Returns NaN when the index has no point.
        /// </summary>
        double IDataReader.GetX(int index)
        {
            PointDouble2D pt;
            if (TryGetDataPoint(index, out pt))
            {
                return pt.X;
            }

            return double.NaN;
        }

        /// <summary>
        /// Returns NaN when TryGetY fails.
        /// </summary>
        double IDataReader.GetY(int index)
        {
            double dY;
            if (TryGetY(index, out dY))
            {
                return dY;
            }

            return double.NaN;
        }

        /// <summary>
        /// Reports m_lSampleCount, not the bit count m_lAddedSampleCount.
        /// </summary>
        int IDataReader.GetSampleCount()
        {
            return m_lSampleCount;
        }

        /// <summary>
        /// Splits a total width of 2 evenly among the blocks per width. Example: 4 blocks → 0.5
        /// each.
        /// </summary>
        internal override float GetBlockWidth(float dPixelsToSkip, double chartWidth, float dBlocksPerWidth)
        {
            return 2.0f / dBlocksPerWidth;
        }

        /// <summary>
        /// Computes the fraction f = dQualityStep / pixelOffset + (xRangeMin − dMin) / dRange ×
        /// tickStartToAxisWidthScaled and maps it from 0..1 to −1..1 as −1 + 2f. Example: f = 0.25
        /// → −0.5.
        /// </summary>
        internal override float GetBlockStartPosition(float pixelOffset, float tickStartToAxisWidthScaled, float dQualityStep, double xRangeMin, double dMin, double dRange, float val)
        {
            return -1 + (float)(2 * (dQualityStep / pixelOffset + (xRangeMin - dMin) / dRange * tickStartToAxisWidthScaled));
        }

        /// <summary>
        /// Reports the Y span of the bits in an X range. Only highs gives High..High, only lows
        /// gives Low..Low, and both gives Low..High. If no bit could be read, yMin is High and yMax
        /// is Low. An empty series returns false with NaN values.
        /// </summary>
        public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
        {
            if (m_bDisposed)
                throw new ObjectDisposedException("LineSeries", "Function called on disposed object.");

            if (m_lAddedSampleCount < 1)
            {
                yMin = double.NaN;
                yMax = double.NaN;

                return false;
            }

            // The start index comes from xRangeMin and the end index from xRangeMax. The scan
            // includes both ends.
            var nIndex = FindSampleIndex(xRangeMin, out var nBlockIndex, out _);

            if (nIndex < 0)
            {
                nIndex = 0;
                nBlockIndex = 0;
            }

            bool bValueMin = false;
            bool bValueMax = false;

            var nLast = FindSampleIndex(xRangeMax, out _, out _);
            // First bit index of the starting slot. It is advanced by TryGetBit together with
            // nBlockIndex.
            long idx = BlockFirstSampleIndexes[nBlockIndex] * 32;
            for (var i = nIndex; i <= nLast; i++)
            {
                if (TryGetBit(i, ref nBlockIndex, ref idx, out var bValue))
                {
                    if (bValue)
                    {
                        bValueMax = true;
                    }
                    else
                    {
                        bValueMin = true;
                    }

                    // Once both levels have been seen, nothing can widen the span, so the scan
                    // stops early.
                    if(bValueMax && bValueMin)
                        break;
                }
            }

            yMin = bValueMin ? m_dDigitalLow : m_dDigitalHigh;
            yMax = bValueMax ? m_dDigitalHigh : m_dDigitalLow;

            return true;
        }

        /// <summary>
        /// Walks ring slots forward from (nBlockIndex, nFirstIdx) until one holds nIdx, wrapping at
        /// FIFOSize, and stops at an empty slot. nIdx must not be before nFirstIdx, since the walk
        /// only moves forward. Example: slot starting at bit 64 with 2 packets; nIdx 100 is below
        /// 128, so packet (100 − 64) / 32 = 1, bit 100 % 32 = 4.
        /// </summary>
        private bool TryGetBit(long nIdx, ref int nBlockIndex, ref long nFirstIdx, out bool bValue)
        {
            bValue = false;

            if (m_lAddedSampleCount <= nIdx)
                return false;

            // A temporary slot index, so nBlockIndex changes only when the bit is found. nFirstIdx
            // is advanced by ref as each slot is passed.
            var nTempBlockIdx = nBlockIndex;
            var nLen = GetBlockBitCount(nTempBlockIdx);

            while (0 < nLen)
            {
                if ((nIdx < (nFirstIdx + nLen)))
                {
                    nBlockIndex = nTempBlockIdx;
                    var raw = BlockData[nTempBlockIdx][(nIdx - nFirstIdx) / 32];
                    // Using nIdx % 32 instead of an offset from the slot start works because every
                    // slot starts on a multiple of 32 bits.
                    var q = (int)(nIdx % 32);
                    bValue = (raw & (1 << q)) != 0;

                    return true;
                }

                nFirstIdx += nLen;
                nTempBlockIdx++;

                if (FIFOSize <= nTempBlockIdx)
                {
                    nTempBlockIdx = 0;
                }

                nLen = GetBlockBitCount(nTempBlockIdx);
            }

            return false;
        }

        /// <summary>
        /// Like TryGetBit, but it tracks the offset in packets rather than bits and returns a
        /// point. It can optionally clamp Y into the Y axis range. Forward example: packetOffset
        /// 10, slot with 4 packets, nIdx 400 → packet 12 &lt; 14, so relative packet 2, bit 400 %
        /// 32 = 16.
        /// </summary>
        internal bool TryGetPoint(long nIdx, ref int blockIndex, ref int packetOffset, out PointDouble2D sampleValue, bool bLimitYToStackSegment, bool bBackwards = false)
        {
            sampleValue = new PointDouble2D(double.NaN, double.NaN);

            if (!bBackwards)
            {
                if (m_lAddedSampleCount <= nIdx)
                    return false;

                var packetIdx = (int)(nIdx / 32);

                var tempBlockIdx = blockIndex;

                var nLen = GetBlockBitCount(tempBlockIdx);
                while (0 < nLen)
                {
                    // The slot holds the packet when it lies below that slot's first packet plus
                    // its packet count.
                    if (packetIdx < (packetOffset + (nLen / 32)))
                    {
                        blockIndex = tempBlockIdx;
                        sampleValue = GetBitPoint(tempBlockIdx, packetIdx - packetOffset, nIdx);

                        // Clamping is done on the value, before any coordinate conversion, so
                        // callers get axis-bounded Y values.
                        if (bLimitYToStackSegment)
                        {
                            if (sampleValue.Y < m_xAxisY.m_dMinimum)
                            {
                                sampleValue.Y = m_xAxisY.m_dMinimum;
                            }
                            else if (m_xAxisY.m_dMaximum < sampleValue.Y)
                            {
                                sampleValue.Y = m_xAxisY.m_dMaximum;
                            }
                        }

                        return true;
                    }

                    // Moves past this slot's packets and to the next ring slot, wrapping to 0 at
                    // FIFOSize.
                    packetOffset += (int)(nLen / 32);
                    tempBlockIdx++;

                    if (FIFOSize <= tempBlockIdx)
                    {
                        tempBlockIdx = 0;
                    }

                    nLen = GetBlockBitCount(tempBlockIdx);
                }

                return false;
            }
            else
            {
                if (m_lAddedSampleCount <= nIdx)
                    return false;

                var packetIdx = (int)(nIdx / 32);

                var tempBlockIdx = blockIndex;

                var nLen = GetBlockBitCount(tempBlockIdx);
                while (0 < nLen)
                {
                    if (packetIdx < (packetOffset + (nLen / 32)))
                    {
                        blockIndex = tempBlockIdx;

                        var nPacketIdx = packetIdx - packetOffset;
                        if (0 <= nPacketIdx)
                        {
                            sampleValue = GetBitPoint(tempBlockIdx, nPacketIdx, nIdx);

                            if (bLimitYToStackSegment)
                            {
                                if (sampleValue.Y < m_xAxisY.m_dMinimum)
                                {
                                    sampleValue.Y = m_xAxisY.m_dMinimum;
                                }
                                else if (m_xAxisY.m_dMaximum < sampleValue.Y)
                                {
                                    sampleValue.Y = m_xAxisY.m_dMaximum;
                                }
                            }

                            return true;
                        }
                    }

                    // Lowers the packet offset by the current slot's packet count before stepping
                    // to the previous slot.
                    packetOffset -= (int)(nLen / 32);
                    tempBlockIdx--;

                    if (tempBlockIdx < 0)
                    {
                        tempBlockIdx = m_nFIFOHighIndex - 1;
                    }

                    nLen = GetBlockBitCount(tempBlockIdx);
                }

                return false;
            }
        }

        /// <summary>
        /// Finds the ring slot and the packet within it that hold a global bit index. left is the
        /// oldest slot and right is the newest, (low + count − 1) % FIFOSize. The method always
        /// returns true.
        /// </summary>
        internal bool FindBlockPosition(long sampleIndex, out int blockIndex, out int positionIndex)
        {
            blockIndex = -1; positionIndex = -1;
            int left = m_nFIFOLowIndex, right = (left + m_nFIFOCount - 1) % FIFOSize;
            // When the ring has wrapped, the search is limited to one ascending run: slots
            // 0..right if the index lies in their bit span, otherwise left..FIFOSize−1.
            if (right < left)
            {
                if (BlockFirstSampleIndexes[0] * 32L <= sampleIndex && sampleIndex < BlockFirstSampleIndexes[right] * 32L + GetBlockBitCount(right))
                {
                    left = 0;
                }
                else if (BlockFirstSampleIndexes[left] * 32L <= sampleIndex && sampleIndex < BlockFirstSampleIndexes[FIFOSize - 1] * 32L + GetBlockBitCount(FIFOSize - 1))
                {
                    right = FIFOSize - 1;
                }
            }

            // Upper-midpoint binary search for the last slot whose first bit is at or below
            // sampleIndex.
            while (left != right)
            {
                int m = (int)Math.Ceiling((left + right) / 2.0);
                if (sampleIndex < BlockFirstSampleIndexes[m] * 32L)
                {
                    right = m - 1;
                }
                else
                {
                    left = m;
                }
            }

            blockIndex = left;

            // Packet offset inside the slot, clamped to the slot's packets. Example: slot starting
            // at bit 320 with 4 packets; index 400 → 2, index 500 → 5, clamped to 3, and indexes
            // before the slot give 0.
            positionIndex = (int)((sampleIndex - BlockFirstSampleIndexes[blockIndex] * 32L) / 32L);
            if (BlockData[blockIndex].GetLength(0) <= positionIndex)
                positionIndex = BlockData[blockIndex].GetLength(0) - 1;
            if (positionIndex < 0)
                positionIndex = 0;

            return true;
        }

        /// <summary>
        /// Converts X to a bit index, truncating toward zero, then looks the index up. Example:
        /// first stamp 0, 1000 Hz, X 0.4005 → bit 400.
        /// </summary>
        private int FindBlockAtX(double dX, out int positionIndex)
        {
            var longIdx = (long)(((dX - m_dFirstSampleTimeStamp) * m_dSamplingFrequency));
            if (FindBlockPosition(longIdx, out var nBlockNumber, out positionIndex))
            {
                return nBlockNumber;
            }

            positionIndex = -1;
            return -1;
        }

        /// <summary>
        /// Builds the vertex rectangles for the given X range.
        /// </summary>
        internal void BuildVertices(double xStart, double xEnd, int seriesIndex, int yAxisIndex)
        {
            // Flagged on every call, including calls that return early or rebuild nothing.
            bRebuildSurfaceMesh = true;

            if (m_nFIFOCount < 1)
                return;

            // Uses the segment under the middle of the X range. It falls back to the default
            // segment when the axis has one segment or none is found at that pixel.
            var coord = (int)m_xAxisX.ValueToCoordF((xStart + xEnd) / 2, false, null);
            XYSegment segment;
            if (!m_xAxisX.HasMultipleSegments() || !m_xAxisX.TryGetSegmentAt(coord, seriesIndex, out segment))
                segment = m_xAxisX.m_xyDefaultSegment;

            var chartSegmentWidth = (int)segment.Bounds.Width;
            // X range per pixel, measured across the default segment's bounds and made positive
            // for reversed axes. Example: 0..1 over 500 pixels → 0.002.
            m_xAxisX.CoordsToValues(new int[] { (int)m_xAxisX.m_xyDefaultSegment.Bounds.Left, (int)m_xAxisX.m_xyDefaultSegment.Bounds.Right }, out double[] chartValues, false);
            var dRangePerPixel = (chartValues[1] - chartValues[0]) / m_xAxisX.m_xyDefaultSegment.Bounds.Width;
            if (dRangePerPixel < 0)
                dRangePerPixel = -dRangePerPixel;

            // log10 of the change in X range per pixel since the last allocation. An unchanged
            // scale gives log10(0) = −∞, which fails the −6 test. Example: 0.002 → 0.0021 differs
            // by 1e-4, log −4 > −6, so the cache is reallocated.
            var dLogRange = Math.Log10(Math.Abs(dRangePerPixel - m_dPolyLineHorStep));

            // Reallocate when there is no cache, the segment width changed, no step is cached yet,
            // or the per-pixel range moved by more than 1e-6.
            if (m_vertLines == null || m_nLastChartWidth != chartSegmentWidth || double.IsNaN(m_dPolyLineHorStep) || -6 < dLogRange)
            {
                m_nLastChartWidth = chartSegmentWidth;

                AllocateVertLines(chartSegmentWidth);

                // A new scale invalidates every cached rectangle. The resume point is dropped and
                // the recorded X end is cleared.
                bAxisChanged = true;

                m_nLastSkippedPos = -1;
                m_dPolyLineHorStep = dRangePerPixel;
                m_dPolyLineXEnd = double.MinValue;

                var len = m_vertLines.GetLength(0);
                // The type array grows to match the rectangle rows and keeps the old entries. It
                // never shrinks.
                if (m_vertLineTypes == null)
                {
                    m_vertLineTypes = new RectType[len];
                }
                else if (m_vertLineTypes.Length < len)
                {
                    var arr = new RectType[len];
                    for (var i = 0; i < m_vertLineTypes.Length; i++)
                    {
                        arr[i] = m_vertLineTypes[i];
                    }
                    m_vertLineTypes = arr;
                }
            }

            // The next write slot follows the last written one. Running past the end wraps to slot
            // 0 and sets m_bMidbeamDone to show the ring has wrapped.
            int nLastVertIndex = m_vertLines.GetLength(0) - 1;
            int nVertIndex = m_nLastX + 1;
            if (nLastVertIndex < nVertIndex)
            {
                nVertIndex = 0;
                m_bMidbeamDone = true;
            }

            // A range ending before the oldest cached rectangle's left X cannot use the cache, so
            // it is treated like an axis change.
            bool bEndBeforeCache = xEnd <= m_vertLines[m_nVertStartIndex, 0];
            bAxisChanged |= (chartSegmentWidth != m_nLastRebuildChartWidth ||
                m_xAxisX.m_enumScrollMode != m_nLastRebuildScrollMode ||
                m_xAxisX.m_bReversed != m_bLastRebuildReversed) | bEndBeforeCache;

            // Building is skipped only when the axis is unchanged, yAxisIndex is 2, seriesIndex is
            // 0, and xEnd lies before both the scroll position and the X the last build reached.
            if (bAxisChanged || yAxisIndex != 2 || seriesIndex != 0 || !(xEnd < m_xAxisX.m_dScrollPos) || !(xEnd < m_dPolyLineXEnd))
            {
                // Even then, work is done only when X data changed, the axis changed, or the
                // requested range differs from the last one.
                if (bXModified || bAxisChanged || xStart != m_dLastXStart || xEnd != m_dLastXEnd)
                {
                    m_nLastRebuildChartWidth = chartSegmentWidth;
                    m_nLastRebuildScrollMode = m_xAxisX.m_enumScrollMode;
                    m_bLastRebuildReversed = m_xAxisX.m_bReversed;
                    m_dLastXStart = xStart;
                    m_dLastXEnd = xEnd;

                    // Loads the saved resume point: the end block, the packet position, the last
                    // bit drawn and its level.
                    var nBlockIndex = m_nLastSkippedPos;
                    var nPositionIndex = m_nLastSkippedBlockIndex;
                    var nBitIndex = m_nLastRemainderSampleIndex;
                    var bValue = m_bLastBitValue;

                    /* Resume from the last built position if it is still valid. */
                    var bResume = 0 <= m_nLastSkippedPos;
                    // A saved point is not used when the rectangle FindVertLineIndex gives for
                    // xStart begins after xStart while xStart is within the data. In that case the
                    // cache does not cover the start, so the build starts over.
                    if (bResume)
                    {
                        int nCacheIndex = FindVertLineIndex(xStart);
                        if (0 <= nCacheIndex && xStart < m_vertLines[nCacheIndex, 0] && m_dFirstSampleTimeStamp <= xStart)
                        {
                            bResume = false;
                        }
                    }

                    if (!bResume)
                    {
                        // Full rebuild: empty the ring, and produce nothing when the range ends
                        // before the first sample.
                        ResetDrawState();

                        if (xEnd < m_dFirstSampleTimeStamp)
                        {
                            m_nVertexCount = 0;
                            return;
                        }

                        /* Find start location. */
                        nBlockIndex = FindBlockAtX(xStart, out nPositionIndex);
                        // No slot for the start X: no vertices.
                        if (nBlockIndex < 0)
                        {
                            m_nVertexCount = 0;
                            return;
                        }

                        // X of the start packet's bit 0. Example: packet start 0.384 at 1000 Hz
                        // and xStart 0.3905 → bit 6. A start before the packet, possible because
                        // the packet position is clamped, becomes bit 0.
                        double dPacketStartX = m_dFirstSampleTimeStamp + (BlockFirstSampleIndexes[nBlockIndex] + nPositionIndex) * 32L / m_dSamplingFrequency;
                        nBitIndex = (int)((xStart - dPacketStartX) * m_dSamplingFrequency);

                        if (nBitIndex < 0)
                            nBitIndex = 0;

                        // Clears every run and collection state so AppendBit starts without
                        // history, and begins writing at slot 0.
                        m_dPolyLineVertPrevValue = double.NaN;
                        m_dPolyLineVertStart = double.NaN;
                        m_bPoylineVertCollect = false;
                        m_eRectLastType = RectType.Horizontal;
                        m_dLastSkippedPosX = double.NaN;
                        m_bMidbeamDone = false;
                        m_nLastX = 0;
                        nVertIndex = m_nLastX;
                    }

                    /* Find end location. */
                    int nEndBit;
                    // An end X with no slot falls back to the last bit of the newest slot: slot
                    // m_nFIFOHighIndex − 1, wrapping to FIFOSize − 1.
                    int nEndBlockIndex = FindBlockAtX(xEnd, out int nEndPositionIndex);
                    if (nEndBlockIndex < 0)
                    {
                        nEndBlockIndex = m_nFIFOHighIndex - 1;
                        if (nEndBlockIndex < 0)
                        {
                            nEndBlockIndex = FIFOSize - 1;
                        }

                        nEndPositionIndex = BlockData[nEndBlockIndex].GetLength(0) - 1;
                        nEndBit = 31;
                    }
                    else
                    {
                        // nEndBit is the last bit of the end packet to draw. When the next packet
                        // starts at or before xEnd, the whole packet is drawn, and any computed
                        // value outside 1..31 also becomes 31.
                        double dNextPacketX = m_dFirstSampleTimeStamp + (BlockFirstSampleIndexes[nEndBlockIndex] + nEndPositionIndex + 1) * 32L / m_dSamplingFrequency;
                        if (dNextPacketX <= xEnd)
                        {
                            nEndBit = 31;
                        }
                        else
                        {
                            nEndBit = (int)((xEnd - dNextPacketX) * m_dSamplingFrequency);
                            if (nEndBit <= 0 || 31 < nEndBit)
                                nEndBit = 31;
                        }
                    }

                    // On a fresh start, the first bit's level seeds the current value. On resume,
                    // the saved level is used.
                    if (!bResume)
                    {
                        bValue = (BlockData[nBlockIndex][nPositionIndex] & (1 << nBitIndex)) != 0;
                    }

                    // X of the bit at nBitIndex. On a fresh start this is the first bit drawn; on
                    // resume it is the last bit already drawn.
                    double dBeginX = m_dFirstSampleTimeStamp + (BlockFirstSampleIndexes[nBlockIndex] + nPositionIndex) * 32L / m_dSamplingFrequency + nBitIndex / m_dSamplingFrequency;

                    bool bReachedEnd = false;
                    // Steps past that bit, rolling over to the next packet and the next ring slot.
                    // Arriving at m_nFIFOHighIndex means no data follows. Example: bit 31 of
                    // packet 3 in a 4-packet slot moves to packet 0 of the next slot.
                    nBitIndex++;
                    if (31 < nBitIndex)
                    {
                        nBitIndex = 0;
                        nPositionIndex++;

                        if (BlockData[nBlockIndex].GetLength(0) <= nPositionIndex)
                        {
                            nPositionIndex = 0;
                            nBlockIndex++;
                            if (FIFOSize <= nBlockIndex)
                            {
                                nBlockIndex = 0;
                            }

                            if (nBlockIndex == m_nFIFOHighIndex)
                                bReachedEnd = true;
                        }
                    }

                    if (!bReachedEnd)
                    {
                        // Opens a run at the first bit if none is in progress.
                        if (double.IsNaN(m_dPolyLineVertStart))
                        {
                            m_dPolyLineVertStart = dBeginX;
                        }

                        // A fresh build starts with a one-sample-wide rectangle at the first bit's
                        // level, tagged HorizontalBottomVerticalRight for high or
                        // HorizontalBottomVerticalLeft for low.
                        if (!bResume)
                        {
                            var endX = dBeginX + (1 / m_dSamplingFrequency);
                            if (bValue)
                            {
                                m_eRectLastType = RectType.HorizontalBottomVerticalRight;
                                AddVertLine(ref nVertIndex, dBeginX, endX, m_vertLineLength, dBeginX, m_dDigitalHigh, endX, m_dDigitalHigh, true);
                                m_vertLineTypes[m_nLastX] = RectType.HorizontalBottomVerticalRight;
                            }
                            else
                            {
                                m_eRectLastType = RectType.HorizontalBottomVerticalLeft;
                                AddVertLine(ref nVertIndex, dBeginX, endX, m_vertLineLength, dBeginX, m_dDigitalLow, endX, m_dDigitalLow, true);
                                m_vertLineTypes[m_nLastX] = RectType.HorizontalBottomVerticalLeft;
                            }
                        }

                        // Only the first packet visited starts partway through; nStartBit is set
                        // to 0 after a packet has been drawn bit by bit.
                        int nStartBit = nBitIndex;
                        for (int dataBlockIdx = nBlockIndex; dataBlockIdx <= nEndBlockIndex; ++dataBlockIdx)
                        {
                            // Slots before the end slot are drawn to their last packet, and the
                            // end slot up to nEndPositionIndex.
                            int nEndBlockPositionIndex = dataBlockIdx < nEndBlockIndex ? BlockData[dataBlockIdx].GetLength(0) - 1 : nEndPositionIndex;

                            for (var dataBlockPositionIdx = nPositionIndex; dataBlockPositionIdx <= nEndBlockPositionIndex; ++dataBlockPositionIdx)
                            {
                                /* Draw 32 bit packet, or part of it. */
                                var bitIdx = dataBlockIdx == nEndBlockIndex && dataBlockPositionIdx == nEndPositionIndex ? nEndBit : 31;

                                // X of this packet's bit 0.
                                var dPacketX = m_dFirstSampleTimeStamp + (BlockFirstSampleIndexes[dataBlockIdx] + dataBlockPositionIdx) * 32d / m_dSamplingFrequency;

                                var packet = BlockData[dataBlockIdx][dataBlockPositionIdx];
                                bool bVal = packet == uint.MaxValue;
                                // A whole packet that is all zeros or all ones is handed to
                                // AppendBit once, at its bit-0 X, with the last processed X set to
                                // its bit 31. Example: all ones at 0.384 and 1000 Hz sets 0.415
                                // and appends a high bit at 0.384.
                                if (nStartBit == 0 && bitIdx == 31 && (packet == 0 || bVal))
                                {
                                    m_dLastSkippedPosX = dPacketX + bitIdx / m_dSamplingFrequency;
                                    AppendBit(ref bValue, ref nVertIndex, dRangePerPixel, dPacketX, bVal);
                                }
                                else
                                {
                                    // Mixed or partial packets are appended one bit at a time at
                                    // each bit's own X.
                                    for (var tempBitIdx = nStartBit; tempBitIdx <= bitIdx; ++tempBitIdx)
                                    {
                                        bVal = (packet & (1 << tempBitIdx)) != 0;
                                        var endX = dPacketX + (tempBitIdx / m_dSamplingFrequency);

                                        m_dLastSkippedPosX = endX;
                                        AppendBit(ref bValue, ref nVertIndex, dRangePerPixel, endX, bVal);
                                    }

                                    nStartBit = 0;
                                }
                            }
                            // Every later slot starts at its first packet.
                            nPositionIndex = 0;
                        }

                        // The X end is recorded only for the same axis and series case the skip
                        // test checks.
                        if (yAxisIndex == 2 && seriesIndex == 0)
                        {
                            m_dPolyLineXEnd = m_dLastSkippedPosX;
                        }

                        // Saves where this build stopped, so the next call can continue after it
                        // instead of redrawing from xStart.
                        m_nLastSkippedPos = nEndBlockIndex;
                        m_nLastSkippedBlockIndex = nEndPositionIndex;
                        m_nLastRemainderSampleIndex = nEndBit;
                        m_bLastBitValue = bValue;

                        bXModified = false;
                        bAxisChanged = false;
                    }
                }
            }

            // Pixels per X unit, negated on a reversed axis, with the origin at the segment's
            // right edge instead of its left.
            m_xWidthPerValue = m_xAxisX.m_valueScale.WidthPerValue;

            if (m_xAxisX.m_bReversed)
            {
                m_xWidthPerValue = -m_xWidthPerValue;
                m_dLastChartSegmentX = m_xAxisX.m_xyDefaultSegment.Bounds.Right;
            }
            else
            {
                m_dLastChartSegmentX = m_xAxisX.m_xyDefaultSegment.Bounds.Left;
            }

            m_xAxisY.GetGraphSegmentTopAndHeight(out float ystart, out float height);
            // Pixels per Y unit is negative so larger values sit higher, counted from the bottom
            // edge unless the Y axis is reversed. Example: height 200 over 0..10 gives −20 px per
            // unit from top + 200.
            m_yHeightPerValue = -height / (m_xAxisY.m_dMaximum - m_xAxisY.m_dMinimum);
            m_dLastChartSegmentY = ystart;
            if (m_xAxisY.m_bReversed)
            {
                m_yHeightPerValue = -m_yHeightPerValue;
            }
            else
            {
                m_dLastChartSegmentY += height;
            }

            // nVertIndex is the next free slot, so the last written slot is one before it,
            // wrapping to the end. After the ring has wrapped, the oldest rectangle is the slot
            // after the last written one.
            if (nVertIndex != m_nLastX)
            {
                m_nLastX = nVertIndex - 1;
                if (m_nLastX < 0)
                {
                    m_nLastX = nLastVertIndex;
                }

                if (m_bMidbeamDone)
                {
                    m_nVertStartIndex = m_nLastX + 1;
                    if (nLastVertIndex < m_nVertStartIndex)
                    {
                        m_nVertStartIndex = 0;
                    }
                }
            }

            UpdateDrawStartIndex(xStart);

            // Nothing is drawn when the range ends before the first rectangle to draw, or when the
            // last rectangle ends before the range starts.
            if (xEnd < m_vertLines[m_nDrawStartIndex, 0])
            {
                m_nVertexCount = 0;
            }

            if (m_vertLines[m_nLastX, 2] < xStart)
            {
                m_nVertexCount = 0;
            }
        }

        /// <summary>
        /// Feeds one bit, or one uniform packet, at dX into the rectangle list. Runs of one level
        /// become horizontal rectangles, and toggles closer together than dStep, one pixel's X
        /// range, are folded into a single vertical rectangle. Example: at dStep 0.002 and bits
        /// 0.001 apart, a toggle at every bit widens one vertical instead of adding a rectangle
        /// each time.
        /// </summary>
        private void AppendBit(ref bool bLastValue, ref int nVertIndex, double dStep, double dX, bool bValue)
        {
            // Same level as before: only a run longer than one pixel matters; shorter runs leave
            // the rectangles as they are.
            if (bValue == bLastValue)
            {
                if (dStep < (m_dLastSkippedPosX - m_dPolyLineVertStart))
                {
                    m_bPoylineVertCollect = false;
                    // After a vertical group, the run becomes a new horizontal rectangle at its
                    // level, from the run start to the last processed X.
                    if (m_eRectLastType == RectType.Vertical)
                    {
                        if (bValue)
                        {
                            m_eRectLastType = RectType.HorizontalBottomVerticalRight;
                            AddVertLine(ref nVertIndex, m_dPolyLineVertStart, m_dLastSkippedPosX, m_vertLineLength, m_dPolyLineVertStart, m_dDigitalHigh, m_dLastSkippedPosX, m_dDigitalHigh, true);
                            m_vertLineTypes[m_nLastX] = RectType.HorizontalBottomVerticalRight;
                            return;
                        }

                        m_eRectLastType = RectType.HorizontalBottomVerticalLeft;
                        AddVertLine(ref nVertIndex, m_dPolyLineVertStart, m_dLastSkippedPosX, m_vertLineLength, m_dPolyLineVertStart, m_dDigitalLow, m_dLastSkippedPosX, m_dDigitalLow, true);
                        m_vertLineTypes[m_nLastX] = RectType.HorizontalBottomVerticalLeft;
                        return;
                    }

                    // Otherwise the last horizontal rectangle is stretched to the last processed
                    // X.
                    m_vertLines[m_nLastX, 2] = m_dLastSkippedPosX;
                }
            }
            else
            {
                // A level change that is either the first of a group or more than a pixel after
                // the run start closes the last rectangle at dX. It then adds a full-height
                // vertical at dX and a horizontal at the new level, and starts collecting.
                if (!m_bPoylineVertCollect || dStep < (m_dLastSkippedPosX - m_dPolyLineVertStart))
                {
                    m_vertLines[m_nLastX, 2] = dX;

                    m_bPoylineVertCollect = true;
                    m_dPolyLineVertPrevValue = dX;
                    m_eRectLastType = RectType.Vertical;

                    AddVertLine(ref nVertIndex, dX, dX, m_vertLineLength, dX, m_dDigitalHigh, dX, m_dDigitalLow, true);
                    m_vertLineTypes[m_nLastX] = RectType.Vertical;

                    m_dPolyLineVertStart = m_dLastSkippedPosX;

                    if (bValue)
                    {
                        m_eRectLastType = RectType.HorizontalBottomVerticalRight;
                        AddVertLine(ref nVertIndex, dX, m_dLastSkippedPosX, m_vertLineLength, dX, m_dDigitalHigh, m_dLastSkippedPosX, m_dDigitalHigh, true);
                        m_vertLineTypes[m_nLastX] = RectType.HorizontalBottomVerticalRight;
                    }
                    else
                    {
                        m_eRectLastType = RectType.HorizontalBottomVerticalLeft;
                        AddVertLine(ref nVertIndex, dX, m_dLastSkippedPosX, m_vertLineLength, dX, m_dDigitalLow, m_dLastSkippedPosX, m_dDigitalLow, true);
                        m_vertLineTypes[m_nLastX] = RectType.HorizontalBottomVerticalLeft;
                    }
                }
                else if (m_eRectLastType == RectType.HorizontalBottomVerticalLeft || m_eRectLastType == RectType.HorizontalBottomVerticalRight)
                {
                    if ((m_vertLines[m_nLastX, 2] - m_vertLines[m_nLastX, 0]) < dStep)
                    {
                        m_eRectLastType = RectType.Vertical;

                        m_vertLines[m_nLastX, 1] = m_dDigitalHigh;
                        m_vertLines[m_nLastX, 3] = m_dDigitalLow;

                        m_vertLines[m_nLastX, 2] = dX;
                        m_vertLineTypes[m_nLastX] = RectType.Vertical;
                    }
                    else
                    {
                        m_vertLines[m_nLastX, 2] = dX;
                        AddVertLine(ref nVertIndex, dX, dX, m_vertLineLength, dX, m_dDigitalHigh, dX, m_dDigitalLow, true);
                    }
                }
                else
                {
                    // The last rectangle is already vertical, so it is just widened to dX.
                    m_vertLines[m_nLastX, 2] = dX;
                }

                // The next run starts at the last processed X, at the new level.
                m_dPolyLineVertStart = m_dLastSkippedPosX;
                bLastValue = bValue;
            }
        }

        /// <summary>
        /// Base cleanup runs first. When no data remains, the rectangle ring and the saved resume
        /// point are also cleared, so the next build starts from scratch.
        /// </summary>
        internal override void FreeDrawData(bool noData = false)
        {
            base.FreeDrawData(noData);

            /* Clear last position cache */
            if (noData)
            {
                this.ResetDrawState();

                m_nLastSkippedPos = -1;
                m_nLastSkippedBlockIndex = -1;
                m_nLastRemainderSampleIndex = -1;
            }
        }

        /// <summary>
        /// Hit-tests a screen point against the cached rectangles: the one FindVertLineIndex gives
        /// for the point's X, then the one before it and the one after it. Each is padded by (line
        /// width + 2) / 2 pixels converted to value units. Example: line width 1 → 1.5 px, which is
        /// 0.003 on a 0..1 axis over 500 pixels.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = true)
        {
            if (m_bDisposed)
                throw new ObjectDisposedException("LineSeries", "Function called on disposed object.");

            if (useDIP)
            {
                // Only y is converted from DIPs here; x conversion is left to CoordToValue through
                // its useDIP argument.
                y = (int)DpiHelper.DipToPx((float)y, false);
            }

            if (ViewXYOwner != null && m_xAxisX != null && m_xAxisY != null && 0 < m_lSampleCount && m_xAxisX.CoordToValue(x, out var dX, false, useDIP) && m_xAxisY.CoordToValue(y, out var dY, false))
            {
                int dataIndex = FindVertLineIndex(dX);
                if (dataIndex < 0)
                {
                    return false;
                }

                m_xAxisX.CoordsToValues(new int[] { (int)m_xAxisX.m_xyDefaultSegment.Bounds.Left, (int)m_xAxisX.m_xyDefaultSegment.Bounds.Right }, out double[] chartValues2, false);
                var dRangePerPixelWithOffset = (chartValues2[1] - chartValues2[0]) / m_xAxisX.m_xyDefaultSegment.Bounds.Width * (m_dLineWidth + 2) / 2.0;
                if (dRangePerPixelWithOffset < 0)
                    dRangePerPixelWithOffset = -dRangePerPixelWithOffset;

                // Y value per pixel is measured over a 1000-pixel span and divided back down, then
                // scaled by the same padding.
                m_xAxisY.CoordsToValues(new float[] { 0, 1000 }, out double[] chartValues, false);
                var dValuePerPixelWithOffset = (chartValues[1] - chartValues[0]) / 1000.0 * (m_dLineWidth + 2) / 2.0;
                if (dValuePerPixelWithOffset < 0)
                    dValuePerPixelWithOffset = -dValuePerPixelWithOffset;

                // The rectangle's Y edges are shifted by m_dOffset to match where the series is
                // drawn.
                double dXMin = m_vertLines[dataIndex, 0], dYMax = m_vertLines[dataIndex, 1] + m_dOffset, dXMax = m_vertLines[dataIndex, 2], dYMin = m_vertLines[dataIndex, 3] + m_dOffset;
                if (dXMin - dRangePerPixelWithOffset <= dX && dX <= dXMax + dRangePerPixelWithOffset && dYMin - dValuePerPixelWithOffset <= dY && dY <= dYMax + dValuePerPixelWithOffset)
                {
                    return true;
                }

                // The previous rectangle wraps to m_vertLineLength once the ring has wrapped. It
                // is tested only if it is not before the draw start slot.
                dataIndex--;
                if (dataIndex < 0 && m_bMidbeamDone)
                {
                    dataIndex = m_vertLineLength;
                }
                if (m_nDrawStartIndex <= dataIndex)
                {
                    dXMin = m_vertLines[dataIndex, 0]; dYMax = m_vertLines[dataIndex, 1] + m_dOffset; dXMax = m_vertLines[dataIndex, 2]; dYMin = m_vertLines[dataIndex, 3] + m_dOffset;
                    if (dXMin - dRangePerPixelWithOffset <= dX && dX <= dXMax + dRangePerPixelWithOffset && dYMin - dValuePerPixelWithOffset <= dY && dY <= dYMax + dValuePerPixelWithOffset)
                    {
                        return true;
                    }
                }
                // Going from the previous slot, +2 gives the rectangle after the original one. It
                // wraps to 0 only when the ring has wrapped; otherwise passing the last written
                // slot ends the test.
                dataIndex += 2;
                if (m_nLastX < dataIndex || m_vertLineLength < dataIndex)
                {
                    if (m_bMidbeamDone && m_vertLineLength < dataIndex)
                    {
                        dataIndex = 0;
                    }
                    else
                    {
                        return false;
                    }
                }

                dXMin = m_vertLines[dataIndex, 0]; dYMax = m_vertLines[dataIndex, 1] + m_dOffset; dXMax = m_vertLines[dataIndex, 2]; dYMin = m_vertLines[dataIndex, 3] + m_dOffset;
                if (dXMin - dRangePerPixelWithOffset <= dX && dX <= dXMax + dRangePerPixelWithOffset && dYMin - dValuePerPixelWithOffset <= dY && dY <= dYMax + dValuePerPixelWithOffset)
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// X extent runs from the first stamp to one sample past the last bit. Example: 96 bits at
        /// 1000 Hz, first stamp 0 → 0..0.096, while the last bit sits at 0.095.
        /// </summary>
        public override bool GetXMinMax(out double xMin, out double xMax)
        {
            if (0 < m_lAddedSampleCount)
            {
                xMin = m_dFirstSampleTimeStamp;
                xMax = xMin + (m_lAddedSampleCount / m_dSamplingFrequency);
                return true;
            }

            xMin = xMax = 0;
            return false;
        }

        /// <summary>
        /// Builds the event arguments only when a handler is attached.
        /// </summary>
        internal void RaiseOldDataDropped(double existingMinX, double droppedBeforeX)
        {
            if (OldDataDropped != null)
            {
                OldDataDroppedDigitalLineSeriesEventArgs e = new OldDataDroppedDigitalLineSeriesEventArgs();

                e.DroppedBeforeX = droppedBeforeX;
                e.ExistingDataPointMinX = existingMinX;
                e.Series = this;

                OldDataDropped(this, e);
            }
        }

        /// <summary>
        /// X is the slot's first bit, whatever positionIndex is. Y is High when the packet at
        /// positionIndex has any bit set and Low only when it is all zeros.
        /// </summary>
        internal override PointDouble2D GetBlockFirstPoint(int nBlockNumber, int positionIndex)
        {
            var recordPtX = m_dFirstSampleTimeStamp + (BlockFirstSampleIndexes[nBlockNumber] * 32L) / m_dSamplingFrequency;
            var data = BlockData[nBlockNumber][positionIndex];

            return new PointDouble2D(recordPtX, data == 0 ? m_dDigitalLow : m_dDigitalHigh);
        }

        /// <summary>
        /// Walks from the oldest slot using its packet offset. If the walk fails, the base
        /// implementation provides the point.
        /// </summary>
        internal override PointDouble2D GetPointAtIndex(long index)
        {
            int nBlockIndex = m_nFIFOLowIndex;
            int nPacketOffset = BlockFirstSampleIndexes[nBlockIndex];

            if (TryGetPoint(index, ref nBlockIndex, ref nPacketOffset, out PointDouble2D point, false))
            {
                return point;
            }

            return base.GetPointAtIndex(index);
        }

        /// <summary>
        /// Total bits stored, not packets.
        /// </summary>
        internal override long GetTotalSampleCount()
        {
            return m_lAddedSampleCount;
        }

        /// <summary>
        /// Solves screen Y at a screen X. It finds the X segment under x, first among visible
        /// segments and then among all, and converts x to a value. It reads the bit there and the
        /// bit after it and reports the nearer one's coordinates.
        /// </summary>
        internal DigitalLineSeriesCoordinateSolveResult SolveYCoordAtXCoordDigital(float x, bool useDIP = false)
        {
            if (m_bDisposed)
                throw new ObjectDisposedException("DigitalLineSeries", "Function called on disposed object.");

            if (m_xAxisX == null || m_xAxisY == null)
            {
                return new DigitalLineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
            }

            if (useDIP)
            {
                x = DpiHelper.DipToPx(x, true);
            }

            lock (m_lockObj)
            {
                List<XYSegment> segments = m_xAxisX.m_xySegmentsStack.VisibleSegments;
                XYSegment segment = null;
                for (int i = 0; i < segments.Count; i++)
                {
                    if (segments[i].Bounds.Left <= x && x <= segments[i].Bounds.Right)
                    {
                        segment = segments[i];
                        break;
                    }
                }

                if (segment == null)
                {
                    segments = m_xAxisX.m_xySegmentsStack.Segments;
                    for (int i = 0; i < segments.Count; i++)
                    {
                        if (segments[i].Bounds.Left <= x && x <= segments[i].Bounds.Right)
                        {
                            segment = segments[i];
                            break;
                        }
                    }
                }

                if (segment == null)
                {
                    return new DigitalLineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                }

                m_xAxisX.CoordToValue(MathRoutines.RoundToInt(x), out double dX, false, useDIP);

                long nIndex = FindSampleIndex(dX, out int nBlockIndex, out _);
                int nPacketOffset = BlockFirstSampleIndexes[nBlockIndex];
                // Clamping applies when either the segment limit mode or the stack-segment flag is
                // on.
                bool bLimitY = m_eLimitYToSegment != LimitYToSegment.Off || m_bLimitYToStackSegment;

                if (!TryGetPoint(nIndex, ref nBlockIndex, ref nPacketOffset, out PointDouble2D point, bLimitY))
                {
                    return new DigitalLineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                }

                // With no following bit, the result is the single found point, with equal top and
                // bottom.
                if (!TryGetPoint(nIndex + 1, ref nBlockIndex, ref nPacketOffset, out PointDouble2D nextPoint, bLimitY))
                {
                    float fX = m_xAxisX.ValueToCoordF(point.X, false, null);
                    float fY = m_xAxisY.ValueToCoordF(point.Y + m_dOffset);
                    return new DigitalLineSeriesCoordinateSolveResult()
                    {
                        SolveStatus = LineSeriesSolveStatus.OK,
                        CoordBottom = fY,
                        CoordTop = fY,
                        MinIndex = nIndex,
                        NearestX = fX,
                        PointCount = 1
                    };
                }

                float fX1 = m_xAxisX.ValueToCoord(point.X, useDIP);
                float fX2 = m_xAxisX.ValueToCoord(nextPoint.X, useDIP);
                float fY1 = m_xAxisY.ValueToCoord(point.Y + m_dOffset, useDIP);
                float fY2 = m_xAxisY.ValueToCoord(nextPoint.Y + m_dOffset, useDIP);

                var result = new DigitalLineSeriesCoordinateSolveResult();
                result.SolveStatus = LineSeriesSolveStatus.OK;
                result.PointCount = 1;

                float fDist1 = Math.Abs(fX1 - x);
                float fDist2 = Math.Abs(fX2 - x);
                // Picks the nearer of the two bits by pixel distance; a tie goes to the second. If
                // the pick is more than 1 px away, the result spans both Y coordinates, with the
                // larger screen Y as bottom. Example: fX1 100.0, fX2 100.4, x 100.3 → fX2 is 0.1
                // away, so top = bottom = fY2.
                if (fDist1 < fDist2)
                {
                    result.NearestX = fX1;
                    result.MinIndex = nIndex;
                    if (1f < fDist1)
                    {
                        if (fY1 < fY2)
                        {
                            result.CoordBottom = fY2;
                            result.CoordTop = fY1;
                        }
                        else
                        {
                            result.CoordBottom = fY1;
                            result.CoordTop = fY2;
                        }
                    }
                    else
                    {
                        result.CoordBottom = result.CoordTop = fY1;
                    }
                }
                else
                {
                    result.NearestX = fX2;
                    result.MinIndex = nIndex + 1;
                    if (1f < fDist2)
                    {
                        if (fY1 < fY2)
                        {
                            result.CoordBottom = fY2;
                            result.CoordTop = fY1;
                        }
                        else
                        {
                            result.CoordBottom = fY1;
                            result.CoordTop = fY2;
                        }
                    }
                    else
                    {
                        result.CoordBottom = result.CoordTop = fY2;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Does not solve; returns a result whose status is NoPointsFound.
        /// </summary>
        public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
        {
            return new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
        }

        /// <summary>
        /// Solves Y at an X value. X before the first stamp, or beyond one sample past the last
        /// bit, returns NoPointsFound with NearestX NaN.
        /// </summary>
        public DigitalLineSeriesValueSolveResult SolveYValueAtXValue(double x)
        {
            if (m_bDisposed)
                throw new ObjectDisposedException("DigitalLineSeries", "Function called on disposed object.");

            var result = new DigitalLineSeriesValueSolveResult();
            result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
            result.NearestX = double.NaN;

            if (m_xAxisX == null || m_lSampleCount < 1)
            {
                return result;
            }

            lock (m_lockObj)
            {
                if (m_bUnsafeCall)
                    throw new Exception("This method call is meant for UnsafeCall = true: " + m_xViewXY);

                if (x < m_dFirstSampleTimeStamp)
                {
                    return result;
                }

                if (SampleIndexToX(m_lAddedSampleCount) < x)
                {
                    return result;
                }

                bool bLimitY = m_eLimitYToSegment != LimitYToSegment.Off || m_bLimitYToStackSegment;
                long nIndex = FindSampleIndex(x, out int nBlockIndex, out _);
                int nPacketOffset = BlockFirstSampleIndexes[nBlockIndex];

                if (!TryGetPoint(nIndex, ref nBlockIndex, ref nPacketOffset, out PointDouble2D point, bLimitY))
                {
                    return result;
                }

                // An exact hit on a sample X returns that sample.
                if (point.X == x)
                {
                    result.SolveStatus = LineSeriesSolveStatus.OK;
                    result.NearestX = point.X;
                    result.NearestDataPointIndex = nIndex;
                    result.YMin = result.YMax = point.Y;
                    return result;
                }

                // Otherwise the nearer of this bit and the next is reported; a tie goes to the
                // next bit. A NaN next X reports the asked X with this bit's level.
                if (nIndex + 1 < m_lAddedSampleCount && TryGetPoint(nIndex + 1, ref nBlockIndex, ref nPacketOffset, out PointDouble2D nextPoint, bLimitY))
                {
                    if (double.IsNaN(nextPoint.X))
                    {
                        result.SolveStatus = LineSeriesSolveStatus.OK;
                        result.NearestX = x;
                        result.NearestDataPointIndex = nIndex;
                        result.YMin = result.YMax = point.Y;
                        return result;
                    }

                    if (Math.Abs(point.X - x) < Math.Abs(nextPoint.X - x))
                    {
                        result.NearestX = point.X;
                        result.NearestDataPointIndex = nIndex;
                        result.YMin = result.YMax = point.Y;
                    }
                    else
                    {
                        result.NearestX = nextPoint.X;
                        result.NearestDataPointIndex = nIndex + 1;
                        result.YMin = result.YMax = nextPoint.Y;
                    }

                    result.SolveStatus = LineSeriesSolveStatus.OK;
                    return result;
                }

                // The last bit, with no successor, is reported as it is.
                result.SolveStatus = LineSeriesSolveStatus.OK;
                result.NearestX = point.X;
                result.NearestDataPointIndex = nIndex;
                result.YMin = result.YMax = point.Y;
            }

            return result;
        }

        /// <summary>
        /// Finds the cursor's nearest data point. Snap mode checks every bit by squared screen
        /// distance. Otherwise the method looks for the pair of bits whose pixel span contains the
        /// cursor X and reports the cursor X with the earlier bit's level, since a level holds
        /// until the next bit.
        /// </summary>
        PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(PointFloat position, global::Arction.Wpf.ChartingMVVM.DataCursor.DataCursor cursor, out PointFloat nearestCoord, out float distance)
        {
            distance = float.MaxValue;

            // Tracking disabled, series hidden, or no bits: NaN point and coordinate.
            if (!m_bEnableCursorTracking || !m_bVisible || m_lAddedSampleCount < 1)
            {
                nearestCoord = new PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }

            float fX = position.X;
            int nSegmentIndex = m_xAxisX.GetSegmentIndexAt(fX);
            if (nSegmentIndex < 0)
            {
                nearestCoord = new PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }

            ViewXY view = m_owner as ViewXY;
            m_xAxisY.GetGraphSegmentTopAndHeight(out float fTop, out float fHeight);
            RectangleRD bounds = m_xAxisX.GetSegmentAt((int)fX, (int)position.Y, nSegmentIndex, true).Bounds;

            bool bLimitY = m_eLimitYToSegment != LimitYToSegment.Off || m_bLimitYToStackSegment;
            // When Y is limited, the bounds used for the nearest-point solve are narrowed to the Y
            // axis's graph segment.
            if (bLimitY)
            {
                bounds.Y = fTop;
                bounds.Height = fHeight;
            }

            float fMinDistance = float.MaxValue;
            PointDouble2D nearest = new PointDouble2D(double.NaN, double.NaN);
            PointFloat nearestPoint = new PointFloat(float.NaN, float.NaN);

            if (cursor.m_bSnapToNearestDataPoint)
            {
                int nIndex = 0;
                int nBlockIndex = m_nFIFOLowIndex;
                int nPacketOffset = BlockFirstSampleIndexes[nBlockIndex];
                // Walks every bit from index 0 until TryGetPoint fails. The cost grows with the
                // number of bits stored.
                while (true)
                {
                    if (!TryGetPoint(nIndex, ref nBlockIndex, ref nPacketOffset, out PointDouble2D point, bLimitY))
                    {
                        break;
                    }

                    PointFloat coord = view.ValueToScreenCoord(point.X, point.Y, fTop, fHeight, m_xAxisX, m_xAxisY);
                    float fDistance = MathRoutines.DistanceSquared(coord, position);
                    if (fDistance < fMinDistance)
                    {
                        fMinDistance = fDistance;
                        nearest = point;
                        nearestPoint = coord;
                    }

                    nIndex++;
                }
            }
            else
            {
                bool bReversed = m_xAxisX.m_bReversed;
                double dPrevX;
                if (bReversed)
                {
                    // Starts one pixel behind the cursor (one ahead on a reversed axis), so the
                    // pair bracketing the cursor is not missed.
                    m_xAxisX.CoordToValueF((int)(fX + 1f), out dPrevX, false);
                }
                else
                {
                    m_xAxisX.CoordToValueF((int)fX - 1, out dPrevX, false);
                }

                XYSegment segment = m_xAxisX.GetSegmentAt((int)fX, (int)position.Y, nSegmentIndex, false);
                if (segment == null || m_lAddedSampleCount < 1)
                {
                    nearestCoord = new PointFloat(float.NaN, float.NaN);
                    return new PointDouble2D(double.NaN, double.NaN);
                }

                long nIndex = FindSampleIndex(dPrevX, out int nBlockIndex, out _);
                int nPacketOffset = BlockFirstSampleIndexes[nBlockIndex];
                long nLastIndex = m_lAddedSampleCount - 1;

                if (TryGetPoint(nIndex, ref nBlockIndex, ref nPacketOffset, out PointDouble2D point, bLimitY))
                {
                    double dX = point.X;
                    double dY = point.Y;

                    // The start is the last bit: it counts only within 2 px of the cursor
                    // horizontally, and then by vertical squared distance.
                    if (nLastIndex <= nIndex)
                    {
                        PointFloat coord = view.ValueToScreenCoord(dX, dY, fTop, fHeight, m_xAxisX, m_xAxisY);
                        if (Math.Abs(fX - coord.X) < 2f)
                        {
                            float fDy = position.Y - coord.Y;
                            fDy *= fDy;
                            if (fDy < fMinDistance)
                            {
                                fMinDistance = fDy;
                                nearestPoint = coord;
                                nearest.X = dX;
                                nearest.Y = dY;
                            }
                        }
                    }
                    else
                    {
                        float fPrevCoord = m_xAxisX.ValueToCoordF(dX, false, segment);
                        for (long i = nIndex + 1; i <= nLastIndex; i++)
                        {
                            if (!TryGetPoint(i, ref nBlockIndex, ref nPacketOffset, out point, bLimitY))
                            {
                                break;
                            }

                            double dNextX = point.X;
                            double dNextY = point.Y;
                            float fNextCoord = m_xAxisX.ValueToCoordF(dNextX, false, segment);

                            // The pair brackets the cursor when the cursor X lies between their
                            // pixel X values; on a reversed axis the order is swapped.
                            if (bReversed ? fNextCoord <= fX && fX <= fPrevCoord : fPrevCoord <= fX && fX <= fNextCoord)
                            {
                                // The segment is horizontal at the earlier bit's level, drawn as a
                                // step.
                                PointFloat lineStart = new PointFloat(fPrevCoord, m_xAxisY.ValueToCoordF(dY));
                                PointFloat lineEnd = new PointFloat(fNextCoord, lineStart.Y);
                                nearestCoord = SolveNearestPointOnLine(lineStart, lineEnd, segment, bounds, nSegmentIndex, i - 1, i, position, ref fMinDistance, out nearest);
                                if (double.IsNaN(nearest.X))
                                {
                                    return nearest;
                                }

                                // The reported point takes the cursor's own X value and the
                                // earlier bit's level.
                                m_xAxisX.CoordToValueF((int)fX, out double dCursorX, false);
                                nearest.X = dCursorX;
                                nearest.Y = dY;
                                return nearest;
                            }

                            dX = dNextX;
                            dY = dNextY;
                            fPrevCoord = fNextCoord;

                            // Stops once the earlier bit's pixel passes the cursor, since later
                            // pairs lie further away.
                            if (bReversed)
                            {
                                if (fPrevCoord < fX)
                                    break;
                            }
                            else if (fX < fPrevCoord)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            // Any found Y is clamped when limiting is on, and its screen Y is recomputed from the
            // value.
            if (!double.IsNaN(nearest.Y))
            {
                if (bLimitY)
                {
                    if (nearest.Y < m_xAxisY.m_dMinimum)
                    {
                        nearest.Y = m_xAxisY.m_dMinimum;
                    }
                    else if (m_xAxisY.m_dMaximum < nearest.Y)
                    {
                        nearest.Y = m_xAxisY.m_dMaximum;
                    }
                }

                nearestPoint.Y = m_xAxisY.ValueToCoordF(nearest.Y);
            }

            nearestCoord = nearestPoint;
            return nearest;
        }

        /// <summary>
        /// Ignores unchanged values. Otherwise it stores the frequency and moves the data X maximum
        /// to the last sample's X, first + (count − 1) / frequency. Example: 96 samples at 1000 Hz
        /// → 0.095. Then it invalidates the series.
        /// </summary>
        internal static void OnSamplingFrequencyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (DigitalLineSeries)d;
            var value = (double)e.NewValue;
            if (series.m_dSamplingFrequency == value)
                return;

            series.m_dSamplingFrequency = value;
            series.m_dataBounds.XMax = series.m_dFirstSampleTimeStamp + (series.m_lSampleCount - 1) / series.m_dSamplingFrequency;
            series.InvalidateSeries(32u, null);
        }

        /// <summary>
        /// Shifting the first stamp moves every sample X, so the X maximum is recomputed the same
        /// way before invalidating.
        /// </summary>
        internal static void OnFirstSampleTimeStampChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (DigitalLineSeries)d;
            var value = (double)e.NewValue;
            if (series.m_dFirstSampleTimeStamp == value)
                return;

            series.m_dFirstSampleTimeStamp = value;
            series.m_dataBounds.XMax = series.m_dFirstSampleTimeStamp + (series.m_lSampleCount - 1) / series.m_dSamplingFrequency;
            series.InvalidateSeries(32u, null);
        }

        /// <summary>
        /// Only the level mirror changes, so just the series is invalidated.
        /// </summary>
        internal static void OnDigitalLowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (DigitalLineSeries)d;
            var value = (double)e.NewValue;
            if (series.m_dDigitalLow == value)
                return;

            series.m_dDigitalLow = value;
            series.InvalidateSeries(32u, null);
        }

        internal static void OnDigitalHighChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (DigitalLineSeries)d;
            var value = (double)e.NewValue;
            if (series.m_dDigitalHigh == value)
                return;

            series.m_dDigitalHigh = value;
            series.InvalidateSeries(32u, null);
        }

        /// <summary>
        /// Reference-equal data is ignored. New blocks go through SetBlocks, then the X maximum and
        /// BitCount follow the new bit count. SetCurrentValue updates BitCount without replacing a
        /// binding on it.
        /// </summary>
        internal static void OnDigitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (DigitalLineSeries)d;
            var value = (uint[][])e.NewValue;
            if (series.BlockData == value)
                return;

            series.SetBlocks(value, false);
            series.m_dataBounds.XMax = series.m_dFirstSampleTimeStamp + (series.m_lAddedSampleCount - 1) / series.m_dSamplingFrequency;
            series.SetCurrentValue(BitCountProperty, series.m_lAddedSampleCount);
            series.InvalidateSeries(32u, null);
        }

        /// <summary>
        /// The new flag is compared with whether the mode is currently Clip. With a mode other than
        /// Clip or Off, false counts as no change.
        /// </summary>
        internal static void OnLimitYToStackSegmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = d as DigitalLineSeries;
            var value = (bool)e.NewValue;
            var bClip = series.m_eLimitYToSegment == LimitYToSegment.Clip;
            if (value == bClip)
                return;

            series.m_eLimitYToSegment = value ? LimitYToSegment.Clip : LimitYToSegment.Off;
            series.InvalidateSeries(0u, null);
        }

        /// <summary>
        /// Freezable calls this to create an empty instance for cloning, through the parameterless
        /// constructor.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new DigitalLineSeries();
        }
    }
}
