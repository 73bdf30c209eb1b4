// Stand-in for Syncfusion.XlsIO (Excel workbooks): worksheets of text cells, saved as .xlsx through
// DocumentFormat.OpenXml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Syncfusion.XlsIO
{
    public enum ExcelVersion { Excel97to2003, Excel2007, Excel2010, Excel2013, Excel2016, Xlsx }

    public class ExcelEngine : IDisposable
    {
        public IApplication Excel { get; } = new Application();
        public void Dispose() { }
    }

    public interface IApplication
    {
        ExcelVersion DefaultVersion { get; set; }
        IWorkbooks Workbooks { get; }
    }

    public interface IWorkbooks
    {
        IWorkbook Create(int sheets);
    }

    public interface IWorkbook
    {
        IWorksheets Worksheets { get; }
        void SaveAs(Stream stream);
    }

    public interface IWorksheets
    {
        int Count { get; }
        IWorksheet this[int index] { get; }
    }

    public interface IWorksheet
    {
        string Name { get; set; }
        /// <summary>Writes the values into one row (or one column when isVertical) from the 1-based first row and column.</summary>
        int ImportArray(string[] values, int firstRow, int firstColumn, bool isVertical);
    }

    internal class Application : IApplication, IWorkbooks
    {
        public ExcelVersion DefaultVersion { get; set; } = ExcelVersion.Excel2013;
        public IWorkbooks Workbooks => this;
        public IWorkbook Create(int sheets) => new Workbook(sheets);
    }

    internal class Workbook : IWorkbook, IWorksheets
    {
        private readonly List<Worksheet> _sheets;

        public Workbook(int sheets) { _sheets = Enumerable.Range(1, sheets).Select(i => new Worksheet { Name = "Sheet" + i }).ToList(); }

        public IWorksheets Worksheets => this;
        public int Count => _sheets.Count;
        public IWorksheet this[int index] => _sheets[index];

        public void SaveAs(Stream stream)
        {
            // The workbook is always written as .xlsx, whatever DefaultVersion says. Syncfusion
            // writes the older binary .xls format for Excel97to2003.
            using var package = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook);
            var workbookPart = package.AddWorkbookPart();
            var sheets = new Sheets();
            uint id = 1;
            foreach (var sheet in _sheets)
            {
                var part = workbookPart.AddNewPart<WorksheetPart>();
                var data = new SheetData(sheet.Cells.GroupBy(c => c.Key.Row).OrderBy(g => g.Key).Select(row =>
                    new Row(row.OrderBy(c => c.Key.Column).Select(c => new Cell
                    {
                        CellReference = ColumnName(c.Key.Column) + c.Key.Row,
                        DataType = CellValues.InlineString,
                        InlineString = new InlineString(new Text(c.Value ?? ""))
                    })) { RowIndex = (uint)row.Key }));
                part.Worksheet = new DocumentFormat.OpenXml.Spreadsheet.Worksheet(data);
                sheets.Append(new Sheet { Id = workbookPart.GetIdOfPart(part), SheetId = id++, Name = sheet.Name });
            }
            workbookPart.Workbook = new DocumentFormat.OpenXml.Spreadsheet.Workbook(sheets);
        }

        private static string ColumnName(int column)
        {
            var name = "";
            for (; column > 0; column = (column - 1) / 26) name = (char)('A' + (column - 1) % 26) + name;
            return name;
        }
    }

    internal class Worksheet : IWorksheet
    {
        public string Name { get; set; }
        public SortedDictionary<(int Row, int Column), string> Cells { get; } = new SortedDictionary<(int, int), string>();

        public int ImportArray(string[] values, int firstRow, int firstColumn, bool isVertical)
        {
            for (int i = 0; i < values.Length; i++)
                Cells[isVertical ? (firstRow + i, firstColumn) : (firstRow, firstColumn + i)] = values[i];
            return values.Length;
        }
    }
}
