/*
 * Stores a series' points as a ring of typed blocks, with a parallel array giving the series-wide
 * index of each block's first point. AddBlock appends at m_nextBlockIndex and grows the ring when
 * it is full. DropOldPoints removes whole blocks from the oldest end, and ShiftBlockIndices
 * renumbers what is left so the oldest block starts at point 0. SetBlocks replaces everything and
 * rebuilds the numbering. AddBlock and DropOldPoints run under m_dataLock and throw while
 * m_bLocked is set or after disposal.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Xml.Linq;
using System.Xml.Serialization;
using Arction.Wpf.ChartingMVVM;

using _Ax = Arction.Wpf.ChartingMVVM.Axes;
using _VwXY = Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM.SeriesXY {
	[Serializable]
	[Description("Typed base class for block series.")]
	public abstract class BlockSeriesBase<BLOCKDATATYPE> : BlockSeriesBase {
		/// <summary>
		/// A null slot is empty. m_firstBlockIndex marks the oldest block and m_nextBlockIndex
		/// marks the next slot to fill.
		/// </summary>
		[NonSerialized]
		internal BLOCKDATATYPE[] m_blocks;
		public BlockSeriesBase() {
		}
		public BlockSeriesBase(_VwXY.ViewXY owner, _Ax.AxisX axisX, _Ax.AxisY axisY)
			: base(owner, axisX, axisY) {
		}
		/// <summary>
		/// Draw data is freed only on an explicit dispose, but the block array is released in both
		/// paths.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				FreeDrawData(true);
			}
			m_blocks = null;
			base.Dispose(disposing);
		}
		protected override void Construct() {
			base.Construct();
			m_blocks = new BLOCKDATATYPE[ciSampleBlocksInitCount];
			m_blockStartIndices = new int[ciSampleBlocksInitCount];
			m_blockCapacity = m_blocks.GetLength(0);
		}
		/// <summary>
		/// Clears the series, then numbers the non-null blocks of the new array and puts the next
		/// append at index m_blockCount. That index follows the last block when the blocks are
		/// packed from slot 0. A null array leaves zero capacity.
		/// </summary>
		internal void SetBlocks(BLOCKDATATYPE[] blocks, bool clearOption = false) {
			ClearData(clearOption);
			m_blocks = blocks;
			RebuildBlockIndices();
			m_nextBlockIndex = m_blockCount;
			m_blockCapacity = blocks != null ? blocks.GetLength(0) : 0;
		}
		/// <summary>
		/// Scans the slots in array order and gives each non-null block the running point total as
		/// its start index. For slots [10 points, null, 5 points] the starts are 0 and 10, with 2
		/// blocks and 15 points.
		/// </summary>
		private void RebuildBlockIndices() {
			m_pointCount = 0;
			m_blockCount = 0;
			if (m_blocks != null) {
				if (m_blockStartIndices == null || m_blockStartIndices.Length != m_blocks.GetLength(0)) {
					m_blockStartIndices = new int[m_blocks.GetLength(0)];
				}
				for (int index = 0; index < m_blocks.GetLength(0); index++) {
					if (m_blocks[index] != null) {
						m_blockStartIndices[index] = m_pointCount;
						m_pointCount += GetBlockPointCountAt(index);
						m_blockCount++;
					}
				}
			}
			UpdateDataRange();
		}
		internal void AdjustToAxis(_Ax.AxisX axisX, double position) {
		}
		internal abstract int GetBlockPointCount(BLOCKDATATYPE block);
		internal override void FreeSelectionDrawData() {
			if (m_selectionDrawData != null) {
				m_selectionDrawData.Dispose();
				m_selectionDrawData = null;
			}
		}
		internal override void FreeDrawData(bool freeAll = false) {
			base.FreeDrawData(freeAll);
			m_dataInfo.Reset();
		}
		/// <summary>
		/// Sets XMax from the last point. The lock flag is cleared only around this lookup and then
		/// restored, so a locked series stays locked.
		/// </summary>
		internal virtual void UpdateXMax() {
			if (m_blocks != null) {
				PointDouble2D lastPoint;
				bool wasLocked = m_bLocked;
				m_bLocked = false;
				if (TryGetPoint(GetTotalPointCount() - 1, out lastPoint)) {
					m_dataInfo.XMax = lastPoint.X;
				}
				m_bLocked = wasLocked;
			}
		}
		/// <summary>
		/// Walks m_blockCount slots in a circle from firstBlockIndex and subtracts that block's
		/// start, so surviving starts 200 and 300 become 0 and 100. The remaining slots are set to
		/// -1. The point count, the cursor index and a valid visible range all move back by
		/// droppedPointCount, and a cursor that goes below 0 becomes -1.
		/// </summary>
		internal virtual void ShiftBlockIndices(int firstBlockIndex, int droppedPointCount) {
			var i = firstBlockIndex;
			int offset = m_blockStartIndices[i];
			for (int j = 0; j < m_blockCount; j++) {
				m_blockStartIndices[i++] -= offset;
				if (m_blockCapacity <= i) {
					i = 0;
				}
			}
			for (int j = m_blockCount; j < m_blockCapacity; j++) {
				m_blockStartIndices[i++] = -1;
				if (m_blockCapacity <= i) {
					i = 0;
				}
			}
			m_firstBlockIndex = firstBlockIndex;
			m_renderFirstBlockIndex = m_firstBlockIndex;
			m_pointCount -= droppedPointCount;
			m_bIndicesChanged = true;
			m_dataInfo.PointCount = m_pointCount;
			m_cursorPointIndex -= droppedPointCount;
			if (m_cursorPointIndex < 0) {
				m_cursorPointIndex = -1;
			}
			if (m_bVisibleRangeValid) {
				m_visibleRangeEnd -= droppedPointCount;
				m_visibleRangeStart -= droppedPointCount;
			}
			m_cursorBlockIndex = m_firstBlockIndex;
			m_cursorBlockStart = m_blockStartIndices[m_cursorBlockIndex];
		}
		/// <summary>
		/// Returns the new total point count. A null or empty block changes nothing and returns the
		/// current count. A return of -1 means the target slot was still occupied. Change
		/// notification is sent only after the lock is released.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal int AddBlock(BLOCKDATATYPE block, bool refresh) {
			if (m_bDisposed) {
				throw new ObjectDisposedException(EncodedStrings.Decode(62991), EncodedStrings.Decode(63001));
			}
			if (block == null || GetBlockPointCount(block) == 0) {
				return m_pointCount;
			}
			lock (m_dataLock) {
				if (m_bLocked) {
					throw new Exception(EncodedStrings.Decode(63168) + m_seriesName);
				}
				MarkOperation(EncodedStrings.Decode(63129), true);
				m_blockCount++;
				int target = m_blockCapacity;
				bool resized = false;
				// When the ring is full, it grows by ciSampleBlocksInitCount and moves the wrapped
				// slots before m_firstBlockIndex into the new tail. With capacity 4, first index 2
				// and blocks in slots 2, 3, 0, 1, the capacity becomes 8 and slots 0 and 1 move to
				// 4 and 5.
				if (m_blockCapacity < m_blockCount) {
					resized = true;
					m_blockCapacity += ciSampleBlocksInitCount;
					Array.Resize(ref m_blocks, m_blockCapacity);
					Array.Resize(ref m_blockStartIndices, m_blockCapacity);
					for (int source = 0; source <= m_firstBlockIndex - 1; source++) {
						if (m_blockCapacity <= target) {
							target = 0;
						}
						if (m_blocks[target] != null) {
							throw new Exception(EncodedStrings.Decode(63340));
						}
						if (m_blocks[source] == null) {
							break;
						}
						m_blocks[target] = m_blocks[source];
						m_blockStartIndices[target] = m_blockStartIndices[source];
						target++;
						m_blocks[source] = default(BLOCKDATATYPE);
						m_blockStartIndices[source] = -1;
					}
					// Indices that pointed into the moved part shift by the growth step. In the
					// example above, the next index 2 becomes 6.
					if (m_nextBlockIndex <= m_firstBlockIndex) {
						m_nextBlockIndex += m_blockCapacity - ciSampleBlocksInitCount;
						if (m_blockCapacity <= m_nextBlockIndex) {
							m_nextBlockIndex %= m_blockCapacity;
						}
					}
					if (m_cursorBlockIndex < m_firstBlockIndex) {
						m_cursorBlockIndex += m_blockCapacity - ciSampleBlocksInitCount;
						if (m_blockCapacity <= m_cursorBlockIndex) {
							m_cursorBlockIndex %= m_blockCapacity;
						}
					}
					if (m_renderFirstBlockIndex < m_firstBlockIndex && ciSampleBlocksInitCount < m_blockCapacity - ciSampleBlocksInitCount) {
						m_renderFirstBlockIndex += m_blockCapacity - ciSampleBlocksInitCount;
						if (m_blockCapacity <= m_renderFirstBlockIndex) {
							m_renderFirstBlockIndex %= m_blockCapacity;
						}
					}
				}
				if (m_nextBlockIndex == m_blockCapacity) {
					m_nextBlockIndex = 0;
				}
				if (m_blocks[m_nextBlockIndex] != null) {
					return -1;
				}
				m_blocks[m_nextBlockIndex] = block;
				m_blockStartIndices[m_nextBlockIndex++] = m_pointCount;
				// Writes a diagnostic console line when the write position reaches the oldest
				// block while slots are still free.
				if (m_nextBlockIndex == m_firstBlockIndex && m_blockCount < m_blockCapacity) {
					Console.WriteLine(string.Format(EncodedStrings.Decode(63316), new object[] { DateTime.Now, resized, m_nextBlockIndex, m_firstBlockIndex, m_blockCount, m_blockCapacity }));
				}
				m_pointCount += GetBlockPointCount(block);
				UpdateXMax();
				m_dirtyFlags[0] = true;
				m_dirtyFlags[1] = true;
				m_bDirty = true;
				// The skip-refresh flag is updated only when the owning view is alive and not
				// inside a BeginUpdate block.
				if (ExtensionsClass.IsAlive(m_owner, false) && m_owner.BeginUpdateCount == 0) {
					m_bSkipRefresh = !refresh;
				}
				UpdateDataRange();
				MarkOperation(EncodedStrings.Decode(63129), false);
				m_dataInfo.Reset();
			}
			if (refresh) {
				NotifyChange(this, this, 0, "");
			}
			return m_pointCount;
		}
		/// <summary>
		/// Drops whole blocks from the oldest end while each one fits in the remaining pointCount.
		/// For 100-point blocks and pointCount 250, two blocks (200 points) are dropped, and the
		/// third stays because 100 &gt; 50. Nothing changes when pointCount is below 1 or when no
		/// block is removed.
		/// </summary>
		internal void DropOldPoints(double droppedBeforeX, int pointCount, bool refresh = true) {
			if (pointCount < 1) {
				return;
			}
			if (m_bDisposed) {
				throw new ObjectDisposedException(EncodedStrings.Decode(63417), EncodedStrings.Decode(63379));
			}
			lock (m_dataLock) {
				if (m_bLocked) {
					throw new Exception(EncodedStrings.Decode(62533) + m_seriesName);
				}
				MarkOperation(EncodedStrings.Decode(62690), true);
				if (pointCount > 0) {
					int blockIndex = m_firstBlockIndex;
					int droppedCount = 0;
					int oldBlockCount = m_blockCount;
					while (0 < pointCount) {
						if (m_blocks[blockIndex] != null) {
							int blockPoints = GetBlockPointCountAt(blockIndex);
							if (blockPoints > pointCount) {
								break;
							}
							m_blocks[blockIndex] = default(BLOCKDATATYPE);
							m_blockStartIndices[blockIndex] = -1;
							m_blockCount--;
							droppedCount += blockPoints;
							pointCount -= blockPoints;
							blockIndex++;
							if (blockIndex == m_blockCapacity) {
								blockIndex = 0;
							}
						} else {
							// Reaching an empty slot resets the counters to an empty ring. All
							// points count as dropped, the cursor is cleared and droppedBeforeX is
							// recorded.
							m_blockCount = 0;
							blockIndex = 0;
							m_nextBlockIndex = 0;
							droppedCount = m_pointCount;
							m_cursorPointIndex = -1;
							m_droppedBeforeX = droppedBeforeX;
							break;
						}
						// Stops after one full lap around the ring.
						if (blockIndex == m_firstBlockIndex) {
							break;
						}
					}
					if (oldBlockCount == m_blockCount) {
						MarkOperation(EncodedStrings.Decode(62690), false);
						return;
					}
					ShiftBlockIndices(blockIndex, droppedCount);
					// Finds the cursor point again in the renumbered blocks and clears the cursor
					// if it no longer resolves.
					if (0 <= m_cursorPointIndex && !TryLocatePoint(m_cursorPointIndex, ref m_cursorBlockIndex, ref m_cursorBlockStart, out double pointX)) {
						m_cursorPointIndex = -1;
					}
				}
				MarkOperation(EncodedStrings.Decode(62690), false);
			}
		}
		public int ActualPointCount() {
			if (m_bDisposed) {
				throw new ObjectDisposedException(EncodedStrings.Decode(62704), EncodedStrings.Decode(62666));
			}
			return m_pointCount;
		}
	}
}
