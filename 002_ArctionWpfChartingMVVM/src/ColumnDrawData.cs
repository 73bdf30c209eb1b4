/*
 * Holds an array of DrawColumnData used as a ring buffer, with start and end indices that may wrap
 * past the array end. SetColumns updates this window and records whether anything changed since
 * the previous call.
 */
namespace Arction.Wpf.ChartingMVVM
{
    using System;
    using Arction.RenderingDefinitions;

    class ColumnDrawData : CustomDrawData
    {
        internal DrawColumnData[] columns;

        internal Int32 columnCount;

        internal Int32 resetStartIndex;

        internal Int32 startIndex;

        internal Int32 endIndex;

        internal Int32 visibleCount;

        internal Int32 position;

        internal Boolean isReset;

        internal Int32 counter;

        internal bool changed = true;

        public ColumnDrawData(DrawColumnData[] columnData, Int32 start, Int32 end)
            : base(DrawType.CustomData)
        {
            SetColumns(columnData, start, end, true);
        }

        public void SetColumns(DrawColumnData[] columnData, Int32 start, Int32 end, Boolean reset)
        {
            isReset = reset;

            if (isReset)
                resetStartIndex = start;

            // changed is true when the array reference or either index differs, and also whenever
            // a reset is requested, even if nothing else differs.
            changed = columns != columnData || startIndex != start || endIndex != end || isReset;

            columns = columnData;
            startIndex = start;
            endIndex = end;

            columnCount = columns.Length;

            UpdateVisibleCount();
        }

        internal void UpdateVisibleCount()
        {
            if (startIndex <= endIndex)
            {
                visibleCount = endIndex - startIndex + 1;
            }
            else
            {
                // Wrapped window: with 10 columns, start 7 and end 2, the count is 2 + 1 + 10 - 7
                // = 6, covering indices 7, 8, 9, 0, 1 and 2.
                visibleCount = endIndex + 1 + columnCount - startIndex;
            }
        }

        #region ***Methods***

        protected override void Dispose(bool disposing)
        {
            columns = null;
            base.Dispose(disposing);
        }

        #endregion
    }
}
