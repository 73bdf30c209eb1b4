// Stand-in for Syncfusion.Pdf (PDF documents): pages, sections, text, images, rectangles and grids drawn
// through PDFsharp. Positions are taken inside the page margins, as the callers place them.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf
{
    public enum PdfPageOrientation { Portrait, Landscape }

    public static class PdfPageSize
    {
        public static readonly SizeF Letter = new SizeF(612, 792);
        public static readonly SizeF A4 = new SizeF(595, 842);
    }

    public class PdfMargins
    {
        public float Left { get; set; } = 40;
        public float Top { get; set; } = 40;
        public float Right { get; set; } = 40;
        public float Bottom { get; set; } = 40;

        public float All
        {
            set { Left = Top = Right = Bottom = value; }
        }

        internal PdfMargins Clone() => (PdfMargins)MemberwiseClone();
    }

    public class PdfPageSettings
    {
        public SizeF Size { get; set; } = PdfPageSize.A4;
        public PdfPageOrientation Orientation { get; set; }
        public PdfMargins Margins { get; set; } = new PdfMargins();

        internal PdfPageSettings Clone() => new PdfPageSettings { Size = Size, Orientation = Orientation, Margins = Margins.Clone() };

        /// <summary>Width and height of the paper turned as the orientation says.</summary>
        internal SizeF Paper => (Orientation == PdfPageOrientation.Landscape) == (Size.Width > Size.Height) ? Size : new SizeF(Size.Height, Size.Width);
    }

    public class PdfDocumentInformation
    {
        private readonly PdfSharp.Pdf.PdfDocument _pdf;
        internal PdfDocumentInformation(PdfSharp.Pdf.PdfDocument pdf) { _pdf = pdf; }

        public string Author { get => _pdf.Info.Author; set => _pdf.Info.Author = value; }
        public string Creator { get => _pdf.Info.Creator; set => _pdf.Info.Creator = value; }
        public string Keywords { get => _pdf.Info.Keywords; set => _pdf.Info.Keywords = value; }
        public string Subject { get => _pdf.Info.Subject; set => _pdf.Info.Subject = value; }
        public string Title { get => _pdf.Info.Title; set => _pdf.Info.Title = value; }
        public DateTime CreationDate { get => _pdf.Info.CreationDate; set => _pdf.Info.CreationDate = value; }
    }

    public class PdfDocument : IDisposable
    {
        public PdfDocument()
        {
            DocumentInformation = new PdfDocumentInformation(Inner);
            Sections = new PdfSectionCollection(this);
            Pages = new PdfDocumentPageCollection(this);
        }

        internal PdfSharp.Pdf.PdfDocument Inner { get; } = new PdfSharp.Pdf.PdfDocument();
        internal List<PdfPage> AllPages { get; } = new List<PdfPage>();

        public PdfPageSettings PageSettings { get; set; } = new PdfPageSettings();
        public PdfDocumentInformation DocumentInformation { get; }
        public PdfSectionCollection Sections { get; }
        public PdfDocumentPageCollection Pages { get; }

        public void Save(Stream stream)
        {
            Finish();
            Inner.Save(stream, false);
        }

        public void Save(string fileName)
        {
            Finish();
            Inner.Save(fileName);
        }

        /// <summary>Closes the pages' drawing surfaces; a document without pages gets an empty one, as PDF needs.</summary>
        private void Finish()
        {
            if (Inner.PageCount == 0) Pages.Add();
            foreach (var page in AllPages) page.Graphics.Close();
        }

        public void Close(bool completely = false) { if (completely) Inner.Dispose(); }
        public void Dispose() => Inner.Dispose();

        internal PdfPage AddPage(PdfPageSettings settings)
        {
            DocIO.DLS.FontFiles.Register();
            var paper = settings.Paper;
            var inner = Inner.AddPage();
            inner.Width = XUnit.FromPoint(paper.Width);
            inner.Height = XUnit.FromPoint(paper.Height);
            var page = new PdfPage(inner, settings.Margins.Clone());
            AllPages.Add(page);
            return page;
        }
    }

    public class PdfDocumentPageCollection
    {
        private readonly PdfDocument _document;
        internal PdfDocumentPageCollection(PdfDocument document) { _document = document; }

        public int Count => _document.AllPages.Count;
        public PdfPage this[int index] => _document.AllPages[index];
        public PdfPage Add() => _document.AddPage(_document.PageSettings);
    }

    public class PdfSectionCollection
    {
        private readonly PdfDocument _document;
        private readonly List<PdfSection> _sections = new List<PdfSection>();
        internal PdfSectionCollection(PdfDocument document) { _document = document; }

        public int Count => _sections.Count;
        public PdfSection this[int index] => _sections[index];

        public PdfSection Add()
        {
            var section = new PdfSection(_document);
            _sections.Add(section);
            return section;
        }
    }

    public class PdfSection
    {
        internal PdfSection(PdfDocument document)
        {
            PageSettings = document.PageSettings.Clone();
            Pages = new PdfSectionPageCollection(this, document);
        }

        public PdfPageSettings PageSettings { get; }
        public PdfSectionPageCollection Pages { get; }
    }

    public class PdfSectionPageCollection
    {
        private readonly PdfSection _section;
        private readonly PdfDocument _document;
        private readonly List<PdfPage> _pages = new List<PdfPage>();
        internal PdfSectionPageCollection(PdfSection section, PdfDocument document) { _section = section; _document = document; }

        public int Count => _pages.Count;
        public PdfPage this[int index] => _pages[index];

        public PdfPage Add()
        {
            var page = _document.AddPage(_section.PageSettings);
            _pages.Add(page);
            return page;
        }
    }

    public class PdfPage
    {
        internal PdfPage(PdfSharp.Pdf.PdfPage inner, PdfMargins margins)
        {
            Inner = inner;
            Graphics = new PdfGraphics(this, margins);
        }

        internal PdfSharp.Pdf.PdfPage Inner { get; }
        public PdfGraphics Graphics { get; }
        public SizeF Size => new SizeF((float)Inner.Width.Point, (float)Inner.Height.Point);
        public SizeF GetClientSize() => Graphics.ClientSize;
    }

    public class PdfLayoutResult
    {
        internal PdfLayoutResult(PdfPage page, RectangleF bounds) { Page = page; Bounds = bounds; }

        public PdfPage Page { get; }
        public RectangleF Bounds { get; }
    }
}

namespace Syncfusion.Pdf.Graphics
{
    public enum PdfFontFamily { Helvetica, TimesRoman }

    [Flags]
    public enum PdfFontStyle { Regular = 0, Bold = 1, Italic = 2, Underline = 4, Strikeout = 8 }

    public enum PdfTextAlignment { Left, Center, Right, Justify }
    public enum PdfVerticalAlignment { Top, Middle, Bottom }

    public abstract class PdfFont
    {
        internal abstract XFont Font { get; }
        public float Size { get; protected set; }
        public float Height => (float)Font.GetHeight();
    }

    /// <summary>The standard PDF fonts, drawn with the closest face found on this machine.</summary>
    public class PdfStandardFont : PdfFont
    {
        private XFont _font;

        public PdfStandardFont(PdfFontFamily fontFamily, float size, PdfFontStyle style = PdfFontStyle.Regular)
        {
            FontFamily = fontFamily;
            Size = size;
            Style = style;
        }

        public PdfFontFamily FontFamily { get; }
        public PdfFontStyle Style { get; }

        internal override XFont Font
        {
            get
            {
                if (_font != null) return _font;
                DocIO.DLS.FontFiles.Register();
                var family = FontFamily == PdfFontFamily.TimesRoman ? "Times New Roman" : "Arial";
                var bold = Style.HasFlag(PdfFontStyle.Bold);
                var italic = Style.HasFlag(PdfFontStyle.Italic);
                // Underline and Strikeout are dropped here, so text drawn with those styles shows
                // neither line. Syncfusion's standard fonts draw both.
                var xs = bold && italic ? XFontStyleEx.BoldItalic : bold ? XFontStyleEx.Bold : italic ? XFontStyleEx.Italic : XFontStyleEx.Regular;
                return _font = new XFont(family, Size, xs, new XPdfFontOptions(PdfFontEncoding.WinAnsi));
            }
        }
    }

    public struct PdfColor
    {
        public PdfColor(byte r, byte g, byte b) { R = r; G = g; B = b; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
    }

    public abstract class PdfBrush
    {
        internal abstract XBrush Brush { get; }
    }

    public class PdfSolidBrush : PdfBrush
    {
        public PdfSolidBrush(PdfColor color) { Color = color; }
        public PdfColor Color { get; }
        internal override XBrush Brush => new XSolidBrush(XColor.FromArgb(Color.R, Color.G, Color.B));
    }

    public static class PdfBrushes
    {
        public static PdfBrush Black => new PdfSolidBrush(new PdfColor(0, 0, 0));
    }

    public class PdfStringFormat
    {
        public PdfTextAlignment Alignment { get; set; }
        public PdfVerticalAlignment LineAlignment { get; set; }
        public float LineSpacing { get; set; }
        public float CharacterSpacing { get; set; }
    }

    /// <summary>An image read by PDFsharp; Width and Height are in pixels.</summary>
    public class PdfBitmap
    {
        public PdfBitmap(Stream stream)
        {
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            buffer.Position = 0;
            Image = XImage.FromStream(buffer);
        }

        internal XImage Image { get; }
        public int Width => Image.PixelWidth;
        public int Height => Image.PixelHeight;
        /// <summary>Size in points at the image's resolution.</summary>
        internal SizeF PhysicalDimension => new SizeF((float)Image.PointWidth, (float)Image.PointHeight);
    }

    public class PdfGraphics
    {
        private readonly Pdf.PdfPage _page;
        private readonly PdfMargins _margins;
        private XGraphics _graphics;

        internal PdfGraphics(Pdf.PdfPage page, PdfMargins margins)
        {
            _page = page;
            _margins = margins;
        }

        /// <summary>The area inside the margins.</summary>
        public SizeF ClientSize => new SizeF(_page.Size.Width - _margins.Left - _margins.Right, _page.Size.Height - _margins.Top - _margins.Bottom);

        internal XGraphics X => _graphics ??= XGraphics.FromPdfPage(_page.Inner);

        internal void Close()
        {
            _graphics?.Dispose();
            _graphics = null;
        }

        internal double Left(float x) => _margins.Left + x;
        internal double Top(float y) => _margins.Top + y;

        public void DrawImage(PdfBitmap image, float x, float y) =>
            DrawImage(image, x, y, image.PhysicalDimension.Width, image.PhysicalDimension.Height);

        public void DrawImage(PdfBitmap image, float x, float y, float width, float height) =>
            X.DrawImage(image.Image, Left(x), Top(y), width, height);

        public void DrawRectangle(PdfBrush brush, RectangleF rectangle) =>
            X.DrawRectangle(brush.Brush, Left(rectangle.X), Top(rectangle.Y), rectangle.Width, rectangle.Height);

        public void DrawString(string text, PdfFont font, PdfBrush brush, PointF point) =>
            DrawText(text, font, brush, point.X, point.Y, null, float.MaxValue);

        public void DrawString(string text, PdfFont font, PdfBrush brush, float x, float y) =>
            DrawText(text, font, brush, x, y, null, float.MaxValue);

        /// <summary>Draws the lines of the text from (x, y) and gives the height they take.</summary>
        internal float DrawText(string text, PdfFont font, PdfBrush brush, float x, float y, PdfStringFormat format, float width)
        {
            var f = font.Font;
            var lineHeight = f.GetHeight() + (format?.LineSpacing ?? 0);
            var lines = (text ?? "").Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
            double top = y;
            foreach (var line in lines)
            {
                var w = X.MeasureString(line, f).Width;
                // This stub draws Justify as left-aligned, ignores CharacterSpacing and never
                // wraps a line to the width. Syncfusion justifies text, applies character spacing
                // and wraps lines to the bounds it is given.
                var dx = format?.Alignment == PdfTextAlignment.Center && width < float.MaxValue ? (width - w) / 2
                    : format?.Alignment == PdfTextAlignment.Right && width < float.MaxValue ? width - w : 0;
                X.DrawString(line, f, brush.Brush, Left(x) + Math.Max(0, dx), Top((float)top), XStringFormats.TopLeft);
                top += lineHeight;
            }
            return (float)(top - y);
        }

        internal float MeasureHeight(string text, PdfFont font, PdfStringFormat format) =>
            (float)((font.Font.GetHeight() + (format?.LineSpacing ?? 0)) * (text ?? "").Replace("\r\n", "\n").TrimEnd('\n').Split('\n').Length);

        internal float MeasureWidth(string text, PdfFont font) =>
            (text ?? "").Replace("\r\n", "\n").Split('\n').Select(l => (float)X.MeasureString(l, font.Font).Width).DefaultIfEmpty(0).Max();
    }

    public class PdfTextElement
    {
        public PdfTextElement(string text, PdfFont font)
        {
            Text = text;
            Font = font;
        }

        public string Text { get; set; }
        public PdfFont Font { get; set; }
        public PdfBrush Brush { get; set; } = PdfBrushes.Black;
        public PdfStringFormat StringFormat { get; set; }

        public PdfLayoutResult Draw(Pdf.PdfPage page, PointF location) => Draw(page, location.X, location.Y);

        public PdfLayoutResult Draw(Pdf.PdfPage page, float x, float y)
        {
            // All of the text is drawn on the given page without wrapping or page breaks, and that
            // same page is returned. Syncfusion's PdfTextElement wraps to the page's client width,
            // continues onto new pages and returns the page where the text ends.
            var height = page.Graphics.DrawText(Text, Font, Brush, x, y, StringFormat, float.MaxValue);
            return new PdfLayoutResult(page, new RectangleF(x, y, page.Graphics.MeasureWidth(Text, Font), height));
        }
    }
}

namespace Syncfusion.Pdf.Grid
{
    public class PdfPaddings
    {
        public PdfPaddings(float left, float right, float top, float bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }
        public float Left { get; set; }
        public float Right { get; set; }
        public float Top { get; set; }
        public float Bottom { get; set; }
    }

    public class PdfGridStyle
    {
        public PdfPaddings CellPadding { get; set; } = new PdfPaddings(2, 2, 2, 2);
    }

    public class PdfGridCellStyle
    {
        public PdfStringFormat StringFormat { get; set; }
        public PdfFont Font { get; set; }
    }

    public class PdfGridCell
    {
        public object Value { get; set; }
        public int ColumnSpan { get; set; } = 1;
        public PdfGridCellStyle Style { get; set; } = new PdfGridCellStyle();
    }

    public class PdfGridRow
    {
        internal PdfGridRow(int columns) { Cells = new PdfGridCellCollection(columns); }
        public PdfGridCellCollection Cells { get; }
    }

    public class PdfGridCellCollection : List<PdfGridCell>
    {
        internal PdfGridCellCollection(int columns) { for (int i = 0; i < columns; i++) Add(new PdfGridCell()); }
    }

    public class PdfGridColumn
    {
        public PdfStringFormat Format { get; set; }
        public float Width { get; set; }
    }

    public class PdfGridHeaderCollection : List<PdfGridRow>
    {
        public void ApplyStyle(PdfGridCellStyle style)
        {
            foreach (var cell in this.SelectMany(r => r.Cells)) cell.Style = style;
        }
    }

    public class PdfGridBeginCellLayoutEventArgs : EventArgs
    {
        internal PdfGridBeginCellLayoutEventArgs(int row, int column, PdfGridCell cell, bool isHeader)
        {
            RowIndex = row;
            CellIndex = column;
            Cell = cell;
            IsHeaderRow = isHeader;
        }

        public int RowIndex { get; }
        public int CellIndex { get; }
        public PdfGridCell Cell { get; }
        public bool IsHeaderRow { get; }
        public bool Skip { get; set; }
    }

    public delegate void PdfGridBeginCellLayoutEventHandler(object sender, PdfGridBeginCellLayoutEventArgs args);

    /// <summary>A table bound to a DataTable: a header row of its column names, then one row a record.</summary>
    public class PdfGrid
    {
        private object _dataSource;

        public List<PdfGridRow> Rows { get; } = new List<PdfGridRow>();
        public PdfGridHeaderCollection Headers { get; } = new PdfGridHeaderCollection();
        public List<PdfGridColumn> Columns { get; } = new List<PdfGridColumn>();
        public PdfGridStyle Style { get; set; } = new PdfGridStyle();
        public event PdfGridBeginCellLayoutEventHandler BeginCellLayout;

        public object DataSource
        {
            get => _dataSource;
            set
            {
                _dataSource = value;
                Rows.Clear();
                Headers.Clear();
                Columns.Clear();
                // Only a DataTable is bound here; any other value leaves the grid with no rows,
                // headers or columns. Syncfusion also binds collections of objects.
                if (value is not DataTable table) return;
                foreach (DataColumn c in table.Columns) Columns.Add(new PdfGridColumn());
                var header = new PdfGridRow(table.Columns.Count);
                for (int c = 0; c < table.Columns.Count; c++) header.Cells[c].Value = table.Columns[c].ColumnName;
                Headers.Add(header);
                foreach (DataRow r in table.Rows)
                {
                    var row = new PdfGridRow(table.Columns.Count);
                    for (int c = 0; c < table.Columns.Count; c++) row.Cells[c].Value = r[c] == DBNull.Value ? null : r[c];
                    Rows.Add(row);
                }
            }
        }

        public PdfLayoutResult Draw(Pdf.PdfPage page, PointF location) => Draw(page, location.X, location.Y);

        /// <summary>Draws the header and the rows, the page's client width shared evenly among the columns.</summary>
        public PdfLayoutResult Draw(Pdf.PdfPage page, float x, float y)
        {
            var g = page.Graphics;
            var columns = Math.Max(1, Columns.Count);
            var width = g.ClientSize.Width - x;
            var widths = Columns.Select(c => c.Width > 0 ? c.Width : 0f).ToList();
            var free = widths.Count(w => w == 0);
            var rest = width - widths.Sum();
            for (int i = 0; i < widths.Count; i++) if (widths[i] == 0) widths[i] = rest / Math.Max(1, free);
            var font = new PdfStandardFont(PdfFontFamily.Helvetica, 8);
            var pad = Style.CellPadding ?? new PdfPaddings(2, 2, 2, 2);
            var pen = new XPen(XColors.Black, 0.5);
            float top = y;
            int rowIndex = 0;
            foreach (var (row, isHeader) in Headers.Select(r => (r, true)).Concat(Rows.Select(r => (r, false))))
            {
                var index = isHeader ? 0 : rowIndex++;
                float height = 0;
                var layout = new List<(PdfGridCell Cell, float X, float W, PdfFont Font, PdfStringFormat Format, bool Skip)>();
                float cx = x;
                for (int c = 0; c < row.Cells.Count && c < widths.Count; c++)
                {
                    var cell = row.Cells[c];
                    var w = widths.Skip(c).Take(Math.Max(1, cell.ColumnSpan)).Sum();
                    var args = new PdfGridBeginCellLayoutEventArgs(index, c, cell, isHeader);
                    BeginCellLayout?.Invoke(this, args);
                    var f = cell.Style.Font ?? font;
                    var format = cell.Style.StringFormat ?? Columns[c].Format;
                    layout.Add((cell, cx, w, f, format, args.Skip));
                    if (!args.Skip) height = Math.Max(height, g.MeasureHeight(cell.Value?.ToString(), f, format) + pad.Top + pad.Bottom);
                    cx += w;
                    c += Math.Max(1, cell.ColumnSpan) - 1;
                }
                if (layout.All(l => l.Skip)) continue;
                foreach (var (cell, lx, w, f, format, skip) in layout)
                {
                    if (skip) continue;
                    g.X.DrawRectangle(pen, g.Left(lx), g.Top(top), w, height);
                    var text = cell.Value?.ToString() ?? "";
                    var textHeight = g.MeasureHeight(text, f, format);
                    var ty = format?.LineAlignment == PdfVerticalAlignment.Middle ? top + (height - textHeight) / 2
                        : format?.LineAlignment == PdfVerticalAlignment.Bottom ? top + height - textHeight - pad.Bottom : top + pad.Top;
                    g.DrawText(text, f, PdfBrushes.Black, lx + pad.Left, ty, format, w - pad.Left - pad.Right);
                }
                top += height;
            }
            // The grid stays on this one page even when its rows run past the bottom margin.
            // Syncfusion's PdfGrid breaks onto new pages and returns the last page in the result.
            return new PdfLayoutResult(page, new RectangleF(x, y, width, top - y));
        }
    }
}
