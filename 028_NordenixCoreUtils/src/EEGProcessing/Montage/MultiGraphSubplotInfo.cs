/*
 * Builds grid layouts for drawing one plot per channel. GetDefault1020SubPlotInfo returns a fixed
 * table for two view-type groups and a computed grid for every other view type. Each branch passes
 * a table with four integers per plot to SubPlotCoordinate.CreateSubplotList and pairs the
 * resulting list with the grid's row and column counts.
 */
using System.Collections.Generic;
using Nordenix.Common.CascadeProcessing;

namespace Nordenix.CoreUtils.EEGProcessing.Montage
{
    public class MultiGraphSubplotInfo
    {
        public List<SubPlotCoordinate> SubPlotCoordinates { get; set; }
        public int NumberOfRows { get; set; }
        public int NumberOfColumns { get; set; }

        /// <summary>
        /// Standard100 and StandardExpressed share a 5 by 5 table of 19 placements, and
        /// ExpressedTenToTwenty uses a 6 by 12 table of 18 placements. These two branches ignore
        /// channelCount; only the fallback uses it.
        /// </summary>
        public static MultiGraphSubplotInfo GetDefault1020SubPlotInfo(ChannelViewType viewType, int channelCount)
        {
            int[,] coordinates;
            if (viewType == ChannelViewType.Standard100 || viewType == ChannelViewType.StandardExpressed)
            {
                // The first and third values stay within 0..4, inside the 5 by 5 grid declared
                // below, and the second and fourth values are always 1.
                coordinates = new[,]
                {
                    {0, 1, 1, 1},
                    {0, 1, 3, 1},
                    {1, 1, 1, 1},
                    {1, 1, 3, 1},
                    {2, 1, 1, 1},
                    {2, 1, 3, 1},
                    {3, 1, 1, 1},
                    {3, 1, 3, 1},
                    {4, 1, 1, 1},
                    {4, 1, 3, 1},
                    {1, 1, 0, 1},
                    {1, 1, 4, 1},
                    {2, 1, 0, 1},
                    {2, 1, 4, 1},
                    {3, 1, 0, 1},
                    {3, 1, 4, 1},
                    {1, 1, 2, 1},
                    {2, 1, 2, 1},
                    {3, 1, 2, 1},
                };
                return new MultiGraphSubplotInfo
                {
                    NumberOfRows = 5, NumberOfColumns = 5, SubPlotCoordinates = SubPlotCoordinate.CreateSubplotList(coordinates)
                };
            }
            else if (viewType == ChannelViewType.ExpressedTenToTwenty)
            {
                // The fourth value is 2 and the third is at most 10, so third plus fourth never
                // passes the 12 columns. The first value runs 0..5 across the 6 rows.
                coordinates = new[,]
                {
                    {1, 1, 4, 2},
                    {1, 1, 6, 2},
                    {2, 1, 4, 2},
                    {2, 1, 6, 2},
                    {3, 1, 4, 2},
                    {3, 1, 6, 2},
                    {4, 1, 4, 2},
                    {4, 1, 6, 2},
                    {2, 1, 2, 2},
                    {2, 1, 8, 2},
                    {3, 1, 2, 2},
                    {3, 1, 8, 2},
                    {2, 1, 0, 2},
                    {2, 1, 10, 2},
                    {3, 1, 0, 2},
                    {3, 1, 10, 2},
                    {0, 1, 5, 2},
                    {5, 1, 5, 2},
                };
                return new MultiGraphSubplotInfo
                {
                    NumberOfRows = 6,
                    NumberOfColumns = 12,
                    SubPlotCoordinates = SubPlotCoordinate.CreateSubplotList(coordinates)
                };
            }
            else
            {
                return _createDefaultViewRawLocations(channelCount);
            }
        }

        private static MultiGraphSubplotInfo _createDefaultViewRawLocations(int channelCount)
        {
            var nRows = 6;
            // Six plots go on each line, and the number of lines is rounded up. For 19 channels,
            // 19 / 6 = 3 with remainder 1, which gives 4 lines.
            var nCols = channelCount / nRows;
            if (channelCount % nRows > 0)
                ++nCols;

            var coordinates = new int[channelCount, 4];
            for (var iCh = 0; iCh < channelCount; iCh++)
            {
                // Channel iCh goes to line iCh / 6 and slot iCh % 6, so channel 13 lands at (2,
                // 1). Both other values are 1.
                coordinates[iCh, 0] = iCh / nRows;
                coordinates[iCh, 1] = 1;
                coordinates[iCh, 2] = iCh % nRows;
                coordinates[iCh, 3] = 1;
            }

            // The local names are crossed: nCols, the count of lines, becomes NumberOfRows, and
            // nRows = 6 becomes NumberOfColumns. For 19 channels this gives a 4 by 6 grid with 5
            // empty cells, and 0 channels give an empty list.
            return new MultiGraphSubplotInfo
            {
                NumberOfRows = nCols,
                NumberOfColumns = nRows,
                SubPlotCoordinates = SubPlotCoordinate.CreateSubplotList(coordinates)
            };
        }
    }
}
