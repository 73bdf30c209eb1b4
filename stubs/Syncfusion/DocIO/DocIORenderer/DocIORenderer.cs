// Stand-in for Syncfusion.DocIORenderer (Word to PDF): lays the document's headers, paragraphs, lists, tables and
// pictures out on pages and draws them through PDFsharp. Text is written WinAnsi-encoded, so it stays readable
// in the PDF's content.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using Syncfusion.DocIO.DLS;

namespace Syncfusion.DocIORenderer
{
    public class DocIORenderer : IDisposable
    {
        public Syncfusion.Pdf.PdfDocument ConvertToPDF(WordDocument document)
        {
            var pdf = new Syncfusion.Pdf.PdfDocument();
            new PageLayout(pdf.Inner).Render(document);
            return pdf;
        }

        public Syncfusion.Pdf.PdfDocument ConvertToPDF(Stream docxStream)
        {
            using var document = new WordDocument(docxStream, Syncfusion.DocIO.FormatType.Automatic);
            return ConvertToPDF(document);
        }

        /// <summary>
        /// Dispose does nothing in this stub, whereas the library's renderer releases the resources
        /// it holds here.
        /// </summary>
        public void Dispose() { }
    }
}

namespace Syncfusion.DocIO.DLS
{
    /// <summary>Column widths of a table, in points, fitted to the width it has.</summary>
    internal static class Layout
    {
        internal static List<float> ColumnWidths(WTable table, float available)
        {
            int columns = table.Rows.Select(r => r.Cells.Count).DefaultIfEmpty(1).Max();
            var first = table.Rows.FirstOrDefault(r => r.Cells.Count == columns);
            var widths = first != null && first.Cells.All(c => c.Width > 0)
                ? first.Cells.Select(c => c.Width).ToList()
                : Enumerable.Repeat(available / Math.Max(1, columns), columns).ToList();
            var sum = widths.Sum();
            return sum > available && sum > 0 ? widths.Select(w => w * available / sum).ToList() : widths;
        }
    }

    /// <summary>Finds TrueType files on this machine; every family falls back to a found sans-serif face.</summary>
    internal class FontFiles : IFontResolver
    {
        private static readonly Dictionary<string, string> Files = Find();

        private static Dictionary<string, string> Find()
        {
            var dirs = new[]
            {
                "/usr/share/fonts", "/usr/local/share/fonts", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts"),
                Environment.GetFolderPath(Environment.SpecialFolder.Fonts)
            };
            var files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var dir in dirs.Where(d => !string.IsNullOrEmpty(d) && Directory.Exists(d)))
                foreach (var f in Directory.EnumerateFiles(dir, "*.ttf", SearchOption.AllDirectories))
                    files.TryAdd(Path.GetFileNameWithoutExtension(f), f);
            return files;
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            var name = familyName.Replace(" ", "");
            string[] suffixes = bold && italic ? new[] { "-BoldItalic", "-BoldOblique", "bi", "z" } : bold ? new[] { "-Bold", "bd", "b" } : italic ? new[] { "-Italic", "-Oblique", "i" } : new[] { "", "-Regular", "-Book" };
            foreach (var family in new[] { name, "DejaVuSans", "LiberationSans-", "Arial", "FreeSans" })
                foreach (var suffix in suffixes)
                {
                    var key = family.EndsWith("-") ? family + suffix.TrimStart('-') : family + suffix;
                    if (Files.ContainsKey(key)) return new FontResolverInfo(key);
                }
            foreach (var family in new[] { name, "DejaVuSans", "LiberationSans-Regular", "Arial" })
                if (Files.ContainsKey(family)) return new FontResolverInfo(family, bold, italic);
            return Files.Count > 0 ? new FontResolverInfo(Files.Keys.First(), bold, italic) : null;
        }

        public byte[] GetFont(string faceName) => File.ReadAllBytes(Files[faceName]);

        internal static void Register()
        {
            lock (Files)
                if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new FontFiles();
        }
    }

    internal class PageLayout
    {
        /// <summary>One laid-out piece of a page: its height and how to draw it with its top-left corner at (x, y).</summary>
        private sealed class Line
        {
            public double Height;
            public double SpaceAfter;
            public bool PageBreakAfter;
            public Action<XGraphics, double, double> Draw = (_, _, _) => { };
        }

        private sealed class Piece
        {
            public string Text;
            public XFont Font;
            public XBrush Brush;
            public double Width, Height, Rise;
            public WPicture Picture;
            public bool LineBreak, PageBreak;
        }

        private readonly PdfSharp.Pdf.PdfDocument _pdf;
        private readonly XGraphics _measure;
        private readonly Dictionary<(string, double, XFontStyleEx), XFont> _fonts = new Dictionary<(string, double, XFontStyleEx), XFont>();
        private WordDocument _doc;
        private WSection _section;
        private XGraphics _g;
        private PdfPage _page;
        private double _y, _top, _bottom, _left, _width;
        private int _pageNumber, _sectionPage;
        private readonly List<WFootnote> _footnotes = new List<WFootnote>();

        public PageLayout(PdfSharp.Pdf.PdfDocument pdf)
        {
            FontFiles.Register();
            _pdf = pdf;
            _measure = XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point, XPageDirection.Downwards);
        }

        public void Render(WordDocument doc)
        {
            _doc = doc;
            foreach (var section in doc.Sections)
            {
                var previous = _section;
                _section = section;
                if (section.PageSetup.RestartPageNumbering) _pageNumber = Math.Max(0, section.PageSetup.PageStartingNumber - 1);
                _sectionPage = 0;
                // Odd-page and even-page section breaks only start one new page here, whereas Word
                // adds a blank page when one is needed to reach a page of the required parity.
                if (previous == null || section.BreakCode != SectionBreakCode.NoBreak || _page == null) NewPage();
                else SetMargins();
                var lines = section.Body.ChildEntities.SelectMany(e => Block(e, _width)).ToList();
                Place(lines);
                // Footnotes are laid out as a block after the whole section body, not at the
                // bottom of the page that refers to them as Word places them. They are numbered
                // from 1 again after each section.
                if (_footnotes.Count > 0)
                {
                    var notes = new List<Line>();
                    int n = 0;
                    foreach (var note in _footnotes)
                    {
                        n++;
                        foreach (var l in note.TextBody.ChildEntities.OfType<WParagraph>().SelectMany(p => ParagraphLines(p, _width, n + " ")))
                            notes.Add(l);
                    }
                    _footnotes.Clear();
                    Place(notes);
                }
            }
            if (_page == null) NewPage();
            _g?.Dispose();
        }

        private void Place(List<Line> lines)
        {
            foreach (var line in lines)
            {
                // A table row is a single Line here, so a row is moved whole to the next page and
                // is never split. Word lets rows break across pages by default. Keep-with-next and
                // widow control are not applied either.
                if (_y + line.Height > _bottom && _y > _top) NewPage();
                line.Draw(_g, _left, _y);
                _y += line.Height + line.SpaceAfter;
                if (line.PageBreakAfter) NewPage();
            }
        }

        private void SetMargins()
        {
            var setup = _section.PageSetup;
            _left = setup.Margins.Left;
            _width = Math.Max(36, setup.PageSize.Width - setup.Margins.Left - setup.Margins.Right);
            _top = setup.Margins.Top;
            _bottom = setup.PageSize.Height - setup.Margins.Bottom;
        }

        private void NewPage()
        {
            _g?.Dispose();
            var setup = _section.PageSetup;
            _page = _pdf.AddPage();
            _page.Width = XUnit.FromPoint(setup.PageSize.Width);
            _page.Height = XUnit.FromPoint(setup.PageSize.Height);
            _g = XGraphics.FromPdfPage(_page);
            _pageNumber++;
            _sectionPage++;
            SetMargins();
            _y = _top;
            var first = setup.DifferentFirstPage && _sectionPage == 1;
            // Only the first-page and odd header and footer are used here. Word shows the even
            // header and footer on even pages when a section has different odd and even pages.
            var header = Linked(first ? HeaderFooterType.FirstPageHeader : HeaderFooterType.OddHeader);
            var footer = Linked(first ? HeaderFooterType.FirstPageFooter : HeaderFooterType.OddFooter);
            double y = setup.HeaderDistance;
            foreach (var line in header.ChildEntities.SelectMany(e => Block(e, _width)))
            {
                line.Draw(_g, _left, y);
                y += line.Height + line.SpaceAfter;
            }
            _y = Math.Max(_top, y);
            var footerLines = footer.ChildEntities.SelectMany(e => Block(e, _width)).ToList();
            y = setup.PageSize.Height - setup.FooterDistance - footerLines.Sum(l => l.Height + l.SpaceAfter);
            foreach (var line in footerLines)
            {
                line.Draw(_g, _left, y);
                y += line.Height + line.SpaceAfter;
            }
        }

        /// <summary>A section without its own header or footer shows the one of the section before it, as in Word.</summary>
        private HeaderFooter Linked(HeaderFooterType type)
        {
            var sections = _doc.Sections.ToList();
            for (int i = sections.IndexOf(_section); i >= 0; i--)
                if (sections[i].HeadersFooters[type].ChildEntities.Count > 0) return sections[i].HeadersFooters[type];
            return _section.HeadersFooters[type];
        }

        private IEnumerable<Line> Block(Entity e, double width) => e switch
        {
            WParagraph p => ParagraphLines(p, width, null),
            WTable t => TableLines(t, width),
            _ => Enumerable.Empty<Line>()
        };

        // ───────────── formats resolved through the style chain ─────────────

        private IEnumerable<Style> StyleChain(string name)
        {
            var seen = new HashSet<Style>();
            for (var s = _doc.Styles.FindByName(name ?? "Normal") as Style; s != null && seen.Add(s); s = _doc.Styles.FindByName(s.BaseStyleName) as Style)
                yield return s;
            if (name != "Normal" && _doc.Styles.FindByName("Normal") is Style normal && !seen.Contains(normal)) yield return normal;
        }

        private WParagraphFormat Resolve(WParagraph p)
        {
            var f = p.ParagraphFormat.Clone();
            foreach (var s in StyleChain(p.StyleName).OfType<WParagraphStyle>()) s.ParagraphFormat.FillIn(f);
            return f;
        }

        private WCharacterFormat Resolve(WCharacterFormat own, WParagraph p)
        {
            var f = own.Clone();
            foreach (var s in StyleChain(p?.StyleName)) s.CharacterFormat.FillIn(f);
            return f;
        }

        private XFont Font(WCharacterFormat f, double scale = 1)
        {
            var style = f.Bold && f.Italic ? XFontStyleEx.BoldItalic : f.Bold ? XFontStyleEx.Bold : f.Italic ? XFontStyleEx.Italic : XFontStyleEx.Regular;
            var size = Math.Max(1, f.FontSize * scale);
            var key = (f.FontName, size, style);
            if (!_fonts.TryGetValue(key, out var font))
                _fonts[key] = font = new XFont(f.FontName, size, style, new XPdfFontOptions(PdfFontEncoding.WinAnsi));
            return font;
        }

        private static XBrush Brush(Syncfusion.Drawing.Color c) =>
            c.IsEmpty ? XBrushes.Black : new XSolidBrush(XColor.FromArgb(c.A, c.R, c.G, c.B));

        // ───────────── paragraphs ─────────────

        private IEnumerable<Line> ParagraphLines(WParagraph p, double width, string prefix)
        {
            var f = Resolve(p);
            var pieces = new List<Piece>();
            var markFont = Font(Resolve(new WCharacterFormat(), p));
            if (prefix != null) pieces.Add(TextPiece(prefix, markFont, XBrushes.Black));
            // Every bullet level draws the same dot, and every numbered level draws a decimal
            // number and a full stop. Word's default numbered list uses a different number format
            // on each level.
            if (p.ListFormat.ListType == ListType.Bulleted) pieces.Add(TextPiece("• ", markFont, XBrushes.Black));
            else if (p.ListFormat.ListType == ListType.Numbered) pieces.Add(TextPiece(ListNumber(p) + ". ", markFont, XBrushes.Black));
            var floating = new List<WPicture>();
            foreach (var item in p.ChildEntities)
            {
                switch (item)
                {
                    case WTextRange t:
                        var cf = Resolve(t.CharacterFormat, p);
                        var text = t is WField field && field.FieldType == Syncfusion.DocIO.FieldType.FieldPage ? _pageNumber.ToString() : t.Text ?? "";
                        if (cf.AllCaps) text = text.ToUpperInvariant();
                        var script = cf.SubSuperScript != SubSuperScript.None;
                        var font = Font(cf, script ? 0.6 : 1);
                        var brush = Brush(cf.TextColor);
                        var rise = cf.SubSuperScript == SubSuperScript.SuperScript ? -cf.FontSize * 0.1 : cf.SubSuperScript == SubSuperScript.SubScript ? cf.FontSize * 0.3 : 0;
                        var lines = text.Replace("\r\n", "\n").Split('\n', '\v', '\r');
                        for (int i = 0; i < lines.Length; i++)
                        {
                            if (i > 0) pieces.Add(new Piece { LineBreak = true });
                            foreach (var word in System.Text.RegularExpressions.Regex.Split(lines[i].Replace("\t", "    "), @"(?<=\s)"))
                                if (word.Length > 0) { var piece = TextPiece(word, font, brush); piece.Rise = rise; pieces.Add(piece); }
                        }
                        break;
                    case Break br:
                        pieces.Add(new Piece { LineBreak = br.BreakType != BreakType.PageBreak, PageBreak = br.BreakType == BreakType.PageBreak });
                        break;
                    case WPicture pic when pic.TextWrappingStyle == TextWrappingStyle.Inline:
                        // A picture larger than the text area is shrunk to fit it.
                        var scale = Math.Min(1, Math.Min(width / Math.Max(1, pic.Width), (_bottom - _top) / Math.Max(1, pic.Height)));
                        pieces.Add(new Piece { Picture = pic, Width = pic.Width * scale, Height = pic.Height * scale });
                        break;
                    case WPicture pic:
                        floating.Add(pic);
                        break;
                    case WFootnote note:
                        _footnotes.Add(note);
                        pieces.Add(TextPiece(_footnotes.Count.ToString(), Font(Resolve(new WCharacterFormat(), p), 0.6), XBrushes.Black));
                        break;
                    case TableOfContent toc:
                        foreach (var (level, entry) in toc.Entries)
                        {
                            pieces.Add(new Piece { LineBreak = true });
                            pieces.Add(TextPiece(new string(' ', 4 * (level - 1)) + entry, markFont, XBrushes.Black));
                        }
                        break;
                }
            }

            double left = f.LeftIndent, available = Math.Max(10, width - f.LeftIndent);
            var result = new List<Line>();
            var current = new List<Piece>();
            double x = 0;
            bool first = true;

            void Flush(bool pageBreak)
            {
                var lineHeight = current.Count == 0 ? markFont.GetHeight() : current.Max(c => c.Height);
                // The line spacing rule is not read here. LineSpacing always counts as a multiple
                // of 12 points and can only make a line taller, whereas DocIO also has exact and
                // at-least spacing.
                if (f.Has(nameof(f.LineSpacing)) && current.All(c => c.Picture == null)) lineHeight = Math.Max(lineHeight, lineHeight * f.LineSpacing / 12.0);
                var used = current.Sum(c => c.Width) - (current.Count > 0 && current[^1].Text != null ? _measure.MeasureString(current[^1].Text, current[^1].Font).Width - _measure.MeasureString(current[^1].Text.TrimEnd(), current[^1].Font).Width : 0);
                double shift = f.HorizontalAlignment == HorizontalAlignment.Center ? (available - used) / 2
                    : f.HorizontalAlignment == HorizontalAlignment.Right ? available - used : 0;
                var pieces = current.ToList();
                var indent = left + Math.Max(0, shift);
                var line = new Line { Height = lineHeight + (first ? f.BeforeSpacing : 0), PageBreakAfter = pageBreak };
                var before = first ? f.BeforeSpacing : 0;
                var pics = first ? floating.ToList() : new List<WPicture>();
                line.Draw = (g, x0, y0) =>
                {
                    double px = x0 + indent, baseY = y0 + before;
                    foreach (var pc in pieces)
                    {
                        if (pc.Picture != null) DrawImage(g, pc.Picture, px, baseY + lineHeight - pc.Height, pc.Width, pc.Height);
                        else g.DrawString(pc.Text, pc.Font, pc.Brush, px, baseY + lineHeight - pc.Height + pc.Rise, XStringFormats.TopLeft);
                        px += pc.Width;
                    }
                    // Floating pictures are drawn on top of the text. Text does not wrap around
                    // them here, as it does in Word for square or tight wrapping.
                    foreach (var pic in pics) DrawFloating(g, pic, x0, baseY);
                };
                result.Add(line);
                current.Clear();
                x = 0;
                first = false;
            }

            foreach (var piece in pieces)
            {
                if (piece.PageBreak) { Flush(true); continue; }
                if (piece.LineBreak) { Flush(false); continue; }
                if (x + piece.Width > available && current.Count > 0 && !(piece.Text?.Trim().Length == 0)) Flush(false);
                current.Add(piece);
                x += piece.Width;
            }
            if (current.Count > 0 || result.Count == 0 || !result[^1].PageBreakAfter) Flush(false);
            // Only the bottom paragraph border is drawn here. Word also draws the top, left and
            // right paragraph borders.
            if (f.Borders.Bottom.BorderType != BorderStyle.None)
            {
                var last = result[^1];
                var draw = last.Draw;
                var border = f.Borders.Bottom;
                var h = last.Height;
                last.Draw = (g, x0, y0) =>
                {
                    draw(g, x0, y0);
                    g.DrawLine(new XPen(XColor.FromArgb(border.Color.A, border.Color.R, border.Color.G, border.Color.B), border.LineWidth), x0 + left, y0 + h + 1, x0 + left + available, y0 + h + 1);
                };
            }
            result[^1].SpaceAfter = f.AfterSpacing;
            return result;
        }

        private static int ListNumber(WParagraph p)
        {
            int n = 1;
            var siblings = p.OwnerTextBody?.ChildEntities.ToList();
            if (siblings == null) return n;
            for (int i = siblings.IndexOf(p) - 1; i >= 0 && siblings[i] is WParagraph q && q.ListFormat.ListType == ListType.Numbered; i--)
                if (q.ListFormat.ListLevelNumber == p.ListFormat.ListLevelNumber) n++;
            return n;
        }

        private Piece TextPiece(string text, XFont font, XBrush brush) => new Piece
        {
            Text = text, Font = font, Brush = brush, Width = _measure.MeasureString(text, font).Width, Height = font.GetHeight()
        };

        private static void DrawImage(XGraphics g, WPicture picture, double x, double y, double w, double h)
        {
            try
            {
                using var image = XImage.FromStream(new MemoryStream(picture.ImageBytes));
                g.DrawImage(image, x, y, w, h);
            }
            catch (Exception)
            {
                // An image that PDFsharp cannot read is left out, its place stays empty.
            }
        }

        private void DrawFloating(XGraphics g, WPicture pic, double x0, double paragraphY)
        {
            var setup = _section.PageSetup;
            bool page = pic.HorizontalOrigin is Syncfusion.DocIO.HorizontalOrigin.Page or Syncfusion.DocIO.HorizontalOrigin.LeftMargin;
            double areaLeft = page ? 0 : x0, areaWidth = page ? setup.PageSize.Width : _width;
            double x = pic.HorizontalAlignment switch
            {
                Syncfusion.DocIO.ShapeHorizontalAlignment.Center => areaLeft + (areaWidth - pic.Width) / 2,
                Syncfusion.DocIO.ShapeHorizontalAlignment.Right => areaLeft + areaWidth - pic.Width,
                Syncfusion.DocIO.ShapeHorizontalAlignment.Left => areaLeft,
                _ => areaLeft + pic.HorizontalPosition
            };
            double y = pic.VerticalOrigin == Syncfusion.DocIO.VerticalOrigin.Page ? pic.VerticalPosition
                : pic.VerticalOrigin == Syncfusion.DocIO.VerticalOrigin.Paragraph ? paragraphY + pic.VerticalPosition : _top + pic.VerticalPosition;
            DrawImage(g, pic, x, y, pic.Width, pic.Height);
        }

        // ───────────── tables ─────────────

        private IEnumerable<Line> TableLines(WTable table, double width)
        {
            var widths = Layout.ColumnWidths(table, (float)width);
            var tf = table.TableFormat;
            foreach (var row in table.Rows)
            {
                var cells = new List<(WTableCell Cell, double X, double Width, List<Line> Lines)>();
                double x = 0;
                var rowCells = row.Cells.ToList();
                for (int c = 0; c < rowCells.Count; c++)
                {
                    var cell = rowCells[c];
                    var w = c < widths.Count ? widths[c] : widths.LastOrDefault();
                    // Only horizontal merges join cells here. Cells with a vertical merge are
                    // still laid out as separate cells, unlike Word, which spans them over several
                    // rows.
                    if (cell.CellFormat.HorizontalMerge == CellMerge.Continue) { x += w; continue; }
                    for (int k = c + 1; k < rowCells.Count && rowCells[k].CellFormat.HorizontalMerge == CellMerge.Continue; k++)
                        w += k < widths.Count ? widths[k] : widths.LastOrDefault();
                    double padL = Pad(cell.CellFormat.Paddings.Left, tf.Paddings.Left, 5.4), padR = Pad(cell.CellFormat.Paddings.Right, tf.Paddings.Right, 5.4);
                    var lines = cell.ChildEntities.SelectMany(e => Block(e, Math.Max(10, w - padL - padR))).ToList();
                    cells.Add((cell, x, w, lines));
                    x += w;
                }
                double padTop = tf.Paddings.Top, padBottom = tf.Paddings.Bottom;
                var height = Math.Max(row.Height, cells.Select(c => c.Lines.Sum(l => l.Height + l.SpaceAfter) + Pad(c.Cell.CellFormat.Paddings.Top, padTop, 1) + Pad(c.Cell.CellFormat.Paddings.Bottom, padBottom, 1)).DefaultIfEmpty(12).Max());
                var borders = tf.Borders;
                yield return new Line
                {
                    Height = height,
                    Draw = (g, x0, y0) =>
                    {
                        foreach (var (cell, cx, cw, lines) in cells)
                        {
                            var cf = cell.CellFormat;
                            if (!cf.BackColor.IsEmpty)
                                g.DrawRectangle(new XSolidBrush(XColor.FromArgb(cf.BackColor.A, cf.BackColor.R, cf.BackColor.G, cf.BackColor.B)), x0 + cx, y0, cw, height);
                            var contentHeight = lines.Sum(l => l.Height + l.SpaceAfter);
                            var top = Pad(cf.Paddings.Top, padTop, 1);
                            double y = y0 + (cf.VerticalAlignment == VerticalAlignment.Middle ? (height - contentHeight) / 2
                                : cf.VerticalAlignment == VerticalAlignment.Bottom ? height - contentHeight - top : top);
                            foreach (var l in lines)
                            {
                                l.Draw(g, x0 + cx + Pad(cf.Paddings.Left, tf.Paddings.Left, 5.4), y);
                                y += l.Height + l.SpaceAfter;
                            }
                            // Whenever a top border is set, a full black rectangle is drawn around
                            // the cell in this stub. The library draws each side of a cell with
                            // its own style, width and colour.
                            if (borders.Top.BorderType != BorderStyle.None || cf.Borders.Top.BorderType != BorderStyle.None)
                                g.DrawRectangle(new XPen(XColors.Black, Math.Max(0.25, borders.Top.LineWidth)), x0 + cx, y0, cw, height);
                        }
                    }
                };
            }
        }

        private static double Pad(double own, double table, double fallback) => own > 0 ? own : table > 0 ? table : fallback;
    }
}
