/*
 * Holds one plot cell's grid position and span. CreateSubplotList turns an N-by-4 int array, whose
 * rows are {row, rowSpan, column, columnSpan}, into N coordinates in the same row order.
 */
using System.Collections.Generic;

namespace Nordenix.CoreUtils.EEGProcessing.Montage
{
    public class SubPlotCoordinate
    {
        public SubPlotCoordinate(int row, int rowSpan, int column, int columnSpan)
        {
            Row = row;
            RowSpan = rowSpan;
            Column = column;
            ColumnSpan = columnSpan;
        }

        public static List<SubPlotCoordinate> CreateSubplotList(int[,] coordinates)
        {
            var numOfRows = coordinates.GetLength(0);
            var list = new List<SubPlotCoordinate>(numOfRows);
            for (int i = 0; i < numOfRows; i++)
            {
                list.Add(new SubPlotCoordinate(coordinates[i, 0], coordinates[i, 1], coordinates[i, 2], coordinates[i, 3]));
            }
            return list;
        }

        public int Row { get; private set; }
        public int RowSpan { get; private set; }
        public int Column { get; private set; }
        /// <summary>
        /// Unlike the other three properties, ColumnSpan has a public setter and can change after
        /// construction.
        /// </summary>
        public int ColumnSpan { get; set; }
    }
}
