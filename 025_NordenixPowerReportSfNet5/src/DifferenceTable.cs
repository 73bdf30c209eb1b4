/*
 * Renders a before/after comparison as a Word table with the DocIO library. The table has a
 * heading, a header row of column names, and then one block of rows per row label: the baseline
 * value, each post value, and a final change row. DifferenceTable only keeps the information
 * handed to its constructor, and AddToDocument writes the whole table into the given section in
 * one pass.
 */
namespace Nordenix.PowerReportSfNet5
{
    using Syncfusion.DocIO.DLS;
    using Syncfusion.Drawing;

    public class DifferenceTable
    {
        private readonly Nordenix.Report.ReportDifferenceTabularInformation _tableInfo;

        public DifferenceTable(Nordenix.Report.ReportDifferenceTabularInformation information)
        {
            _tableInfo = information;
        }

        /// <summary>
        /// Appends a heading at the given level holding the title, then the table. PostTablesData
        /// must hold at least one entry, because the change row reads its last entry.
        /// </summary>
        public void AddToDocument(IWSection section, int headingLevel)
        {
            IWParagraph paragraph = SfFormattingHelper.AddHeadingParagraph(section, headingLevel);
            paragraph.AppendText(_tableInfo.Title);

            IWTable table = section.AddTable();

            int numPostStudyComparisons = _tableInfo.PostTablesData.Count;
            // Each row label gets one block of rows. With 2 post comparisons and 19 labels, a
            // block is 4 rows and the table has 1 + 4 * 19 = 77 rows, plus a leading label column.
            int chunkSize = 2 + numPostStudyComparisons; // pre-study value + post-study values + change row
            int numRows = 1 + chunkSize * _tableInfo.RowLabels.Count;
            int numColumns = _tableInfo.ColumnNames.Count + 1;
            // ResetCells creates the full grid up front, so every later access by index refers to
            // an existing cell.
            table.ResetCells(numRows, numColumns);

            // Make sure a row is not broken up across pages
            table.TableFormat.IsBreakAcrossPages = false;

            // Format first cell
            WTableCell cell0 = table[0, 0];
            cell0.CellFormat.VerticalAlignment = Syncfusion.DocIO.DLS.VerticalAlignment.Middle;
            paragraph = cell0.AddParagraph();
            paragraph.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Center;
            // The corner cell shows TopLeftText, or an empty string when it is null.
            var txt = paragraph.AppendText(_tableInfo.TopLeftText ?? "");
            txt.CharacterFormat.FontSize = 9;

            // Add column names.
            for (int iCol = 0; iCol < _tableInfo.ColumnNames.Count; iCol++)
            {
                paragraph = table[0, iCol + 1].AddParagraph();
                paragraph.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Center;
                txt = paragraph.AppendText(_tableInfo.ColumnNames[iCol]);
                txt.CharacterFormat.FontSize = 9;
            }

            // Add rows
            for (int row = 0; row < _tableInfo.RowLabels.Count; row++)
            {
                // Format first cell (row labels)
                WTableCell cellFirst = table[1 + row * chunkSize, 0];
                cellFirst.CellFormat.VerticalAlignment = Syncfusion.DocIO.DLS.VerticalAlignment.Middle;
                paragraph = cellFirst.AddParagraph();
                paragraph.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Center;
                txt = paragraph.AppendText(_tableInfo.RowLabels[row]);
                txt.CharacterFormat.FontSize = 9;
                txt.CharacterFormat.Bold = true;
                // Column 0 is merged over the whole block so the label spans it; for label 1 with
                // a 4-row block this merges rows 5 through 8.
                table.ApplyVerticalMerge(0, row * chunkSize + 1, row * chunkSize + chunkSize);
                
                for (int col = 0; col < _tableInfo.ColumnNames.Count; col++)
                {
                    // TableData is indexed by column first and row second, so each inner array
                    // holds one column's values across all row labels.
                    double value = _tableInfo.TableData[col][row];
                    WTableCell cellFirstData = table[1 + row * chunkSize, 1 + col];
                    cellFirstData.CellFormat.VerticalAlignment = Syncfusion.DocIO.DLS.VerticalAlignment.Middle;
                    paragraph = cellFirstData.AddParagraph();
                    paragraph.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Center;
                    paragraph.ParagraphFormat.AfterSpacing = 0;
                    txt = paragraph.AppendText(value.ToString("0.00"));
                    txt.CharacterFormat.FontSize = 7f;

                    for (int iPost = 0; iPost < numPostStudyComparisons; iPost++)
                    {
                        double valuePost = _tableInfo.PostTablesData[iPost][col][row];
                        // Post values fill the rows after the baseline, so post comparison iPost
                        // lands at offset 1 + iPost within the block.
                        WTableCell cellPost = table[2 + iPost + row * chunkSize, 1 + col];
                        cellPost.CellFormat.VerticalAlignment = Syncfusion.DocIO.DLS.VerticalAlignment.Middle;
                        paragraph = cellPost.AddParagraph();
                        paragraph.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Center;
                        paragraph.ParagraphFormat.AfterSpacing = 0;
                        txt = paragraph.AppendText(valuePost.ToString("0.00"));
                        txt.CharacterFormat.FontSize = 7f;
                    }

                    // The change row is the last row of the block.
                    WTableCell cell = table[2 + numPostStudyComparisons + row * chunkSize, 1 + col];
                    cell.CellFormat.VerticalAlignment = Syncfusion.DocIO.DLS.VerticalAlignment.Middle;
                    paragraph = cell.AddParagraph();
                    paragraph.ParagraphFormat.HorizontalAlignment = Syncfusion.DocIO.DLS.HorizontalAlignment.Center;
                    paragraph.ParagraphFormat.AfterSpacing = 0;

                    // Last post-study comparison
                    double valuePostLast = _tableInfo.PostTablesData[numPostStudyComparisons - 1][col][row];
                    double percentDiff;
                    // Z-score data shows the plain difference, e.g. 1.2 then 0.5 gives -0.7. Other
                    // data shows the relative change, e.g. 2.0 then 2.5 gives 0.25, which the P0
                    // format prints as 25%. A zero baseline shows 0 instead of dividing.
                    if (_tableInfo.IsZScoreData)
                    {
                        percentDiff = valuePostLast - value;
                        txt = paragraph.AppendText(percentDiff.ToString("0.0"));
                    }
                    else
                    {
                        percentDiff = value == 0 ? 0 : (valuePostLast - value) / value;
                        txt = paragraph.AppendText(percentDiff.ToString("P0"));
                    }
                    txt.CharacterFormat.FontSize = 8;
                    // Zero or positive changes are coloured red, negative ones blue.
                    txt.CharacterFormat.TextColor = percentDiff >= 0 ? Color.Red : Color.Blue;
                }
            }
        }
    }
}
