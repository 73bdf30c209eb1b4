// Stand-in for Syncfusion.DocIO (Word documents): writes and reads the object model as .docx through
// DocumentFormat.OpenXml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Syncfusion.Drawing;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Syncfusion.DocIO.DLS
{
    internal static class Docx
    {
        private const long EmuPerPoint = 12700;

        private static string Twips(float points) => ((int)Math.Round(points * 20)).ToString(CultureInfo.InvariantCulture);
        private static float Points(string twips) => twips == null ? 0f : float.Parse(twips, CultureInfo.InvariantCulture) / 20f;
        private static string Hex(Color c) => $"{c.R:X2}{c.G:X2}{c.B:X2}";

        private static Color FromHex(string hex) =>
            hex == null || hex.Length != 6 || hex == "auto" ? Color.Empty
            : Color.FromArgb(Convert.ToInt32(hex.Substring(0, 2), 16), Convert.ToInt32(hex.Substring(2, 2), 16), Convert.ToInt32(hex.Substring(4, 2), 16));

        // ───────────────────────────── writing ─────────────────────────────

        public static void Write(WordDocument document, Stream stream)
        {
            // Only the main document part and the style, numbering, header, footer, footnote and
            // image parts it needs are created; DocIO also writes settings, font table and
            // document property parts.
            using var package = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document);
            new Writer(document, package.AddMainDocumentPart()).Write();
        }

        private class Writer
        {
            private readonly WordDocument _doc;
            private readonly MainDocumentPart _main;
            private OpenXmlPart _part;
            private uint _drawingId;
            private int _footnoteId;
            private readonly Dictionary<string, string> _styleIds = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            public Writer(WordDocument doc, MainDocumentPart main)
            {
                _doc = doc;
                _main = main;
                _part = main;
            }

            public void Write()
            {
                WriteStyles();
                var body = new W.Body();
                var sections = _doc.Sections.ToList();
                for (int i = 0; i < sections.Count; i++)
                {
                    var section = sections[i];
                    // Body items other than paragraphs and tables give no element, so they are
                    // left out of the file; DocIO also saves other body items, such as block
                    // content controls.
                    foreach (var item in section.Body.ChildEntities) body.Append(Block(item));
                    var sectPr = SectionProperties(section);
                    if (i == sections.Count - 1)
                        body.Append(sectPr);
                    else
                    {
                        // A section ends with the paragraph that carries its properties.
                        if (body.LastChild is not W.Paragraph last || section.Body.ChildEntities.Count == 0)
                            body.Append(last = new W.Paragraph());
                        (last.ParagraphProperties ??= new W.ParagraphProperties()).Append(sectPr);
                    }
                }
                _main.Document = new W.Document(body);
                if (_doc.AllParagraphs().Any(p => p.ListFormat.ListType != ListType.NoList)) WriteNumbering();
            }

            private void WriteStyles()
            {
                var styles = new W.Styles();
                foreach (var style in _doc.Styles)
                {
                    var id = style.StyleId ?? Regex.Replace(style.Name ?? "Style", "[^A-Za-z0-9]", "");
                    while (_styleIds.Values.Contains(id)) id += "1";
                    _styleIds[style.Name ?? id] = id;
                }
                foreach (var style in _doc.Styles)
                {
                    var s = new W.Style
                    {
                        Type = style.StyleType == StyleType.CharacterStyle ? W.StyleValues.Character : W.StyleValues.Paragraph,
                        StyleId = _styleIds[style.Name ?? ""]
                    };
                    s.Append(new W.StyleName { Val = style.Name });
                    if (style.BaseStyleName != null && _styleIds.TryGetValue(style.BaseStyleName, out var baseId))
                        s.Append(new W.BasedOn { Val = baseId });
                    if (style is WParagraphStyle ps) s.Append(new W.StyleParagraphProperties(ParagraphProperties(ps.ParagraphFormat).ChildElements.Select(e => e.CloneNode(true))));
                    s.Append(new W.StyleRunProperties(RunProperties(style.CharacterFormat).ChildElements.Select(e => e.CloneNode(true))));
                    styles.Append(s);
                }
                _main.AddNewPart<StyleDefinitionsPart>().Styles = styles;
            }

            /// <summary>
            /// Every list is written against one of two fixed definitions, bullet (id 1) or decimal
            /// (id 2), each defining level 0 only. So the document's list styles, symbols and start
            /// values are not kept; DocIO writes the document's own list styles.
            /// </summary>
            private void WriteNumbering()
            {
                W.AbstractNum Abstract(int id, W.NumberFormatValues format, string text) => new W.AbstractNum(
                    new W.Level(new W.StartNumberingValue { Val = 1 }, new W.NumberingFormat { Val = format }, new W.LevelText { Val = text },
                        new W.PreviousParagraphProperties(new W.Indentation { Left = "720", Hanging = "360" })) { LevelIndex = 0 })
                { AbstractNumberId = id };
                _main.AddNewPart<NumberingDefinitionsPart>().Numbering = new W.Numbering(
                    Abstract(1, W.NumberFormatValues.Bullet, "•"), Abstract(2, W.NumberFormatValues.Decimal, "%1."),
                    new W.NumberingInstance(new W.AbstractNumId { Val = 1 }) { NumberID = 1 },
                    new W.NumberingInstance(new W.AbstractNumId { Val = 2 }) { NumberID = 2 });
            }

            private W.SectionProperties SectionProperties(WSection section)
            {
                var sectPr = new W.SectionProperties();
                var hf = section.HeadersFooters;
                void Reference(HeaderFooter body, bool header, W.HeaderFooterValues type)
                {
                    if (body.ChildEntities.Count == 0) return;
                    var saved = _part;
                    if (header)
                    {
                        var part = _main.AddNewPart<HeaderPart>();
                        _part = part;
                        part.Header = new W.Header(body.ChildEntities.SelectMany(Block));
                        sectPr.Append(new W.HeaderReference { Type = type, Id = _main.GetIdOfPart(part) });
                    }
                    else
                    {
                        var part = _main.AddNewPart<FooterPart>();
                        _part = part;
                        part.Footer = new W.Footer(body.ChildEntities.SelectMany(Block));
                        sectPr.Append(new W.FooterReference { Type = type, Id = _main.GetIdOfPart(part) });
                    }
                    _part = saved;
                }
                Reference(hf.OddHeader, true, W.HeaderFooterValues.Default);
                Reference(hf.EvenHeader, true, W.HeaderFooterValues.Even);
                Reference(hf.FirstPageHeader, true, W.HeaderFooterValues.First);
                Reference(hf.OddFooter, false, W.HeaderFooterValues.Default);
                Reference(hf.EvenFooter, false, W.HeaderFooterValues.Even);
                Reference(hf.FirstPageFooter, false, W.HeaderFooterValues.First);
                sectPr.Append(new W.SectionType
                {
                    Val = section.BreakCode switch
                    {
                        SectionBreakCode.NoBreak => W.SectionMarkValues.Continuous,
                        SectionBreakCode.NewColumn => W.SectionMarkValues.NextColumn,
                        SectionBreakCode.EvenPage => W.SectionMarkValues.EvenPage,
                        SectionBreakCode.Oddpage => W.SectionMarkValues.OddPage,
                        _ => W.SectionMarkValues.NextPage
                    }
                });
                var setup = section.PageSetup;
                sectPr.Append(new W.PageSize
                {
                    Width = (UInt32Value)(uint)Math.Round(setup.PageSize.Width * 20),
                    Height = (UInt32Value)(uint)Math.Round(setup.PageSize.Height * 20),
                    Orient = setup.Orientation == PageOrientation.Landscape ? W.PageOrientationValues.Landscape : W.PageOrientationValues.Portrait
                });
                sectPr.Append(new W.PageMargin
                {
                    Top = (int)Math.Round(setup.Margins.Top * 20), Bottom = (int)Math.Round(setup.Margins.Bottom * 20),
                    Left = (uint)Math.Round(setup.Margins.Left * 20), Right = (uint)Math.Round(setup.Margins.Right * 20),
                    Header = (uint)Math.Round(setup.HeaderDistance * 20), Footer = (uint)Math.Round(setup.FooterDistance * 20), Gutter = 0
                });
                if (setup.RestartPageNumbering) sectPr.Append(new W.PageNumberType { Start = setup.PageStartingNumber });
                if (setup.DifferentFirstPage) sectPr.Append(new W.TitlePage());
                return sectPr;
            }

            /// <summary>A paragraph (and the entry paragraphs of a table of contents in it) or a table.</summary>
            private IEnumerable<OpenXmlElement> Block(Entity item) => item switch
            {
                WParagraph p => Paragraph(p),
                WTable t => new[] { Table(t) },
                _ => Enumerable.Empty<OpenXmlElement>()
            };

            private W.ParagraphProperties ParagraphProperties(WParagraphFormat f, WParagraph p = null)
            {
                var pPr = new W.ParagraphProperties();
                if (p?.OwnStyleName != null)
                    pPr.Append(new W.ParagraphStyleId { Val = _styleIds.TryGetValue(p.OwnStyleName, out var id) ? id : Regex.Replace(p.OwnStyleName, "[^A-Za-z0-9]", "") });
                if (f.PageBreakBefore) pPr.Append(new W.PageBreakBefore());
                if (p != null && p.ListFormat.ListType != ListType.NoList)
                    pPr.Append(new W.NumberingProperties(new W.NumberingLevelReference { Val = p.ListFormat.ListLevelNumber },
                        new W.NumberingId { Val = p.ListFormat.ListType == ListType.Bulleted ? 1 : 2 }));
                var borders = new W.ParagraphBorders();
                foreach (var (side, b) in f.Borders.All.Take(4).Where(b => b.Border.BorderType != BorderStyle.None))
                    borders.Append(BorderElement(side, b, false));
                if (borders.HasChildren) pPr.Append(borders);
                if (f.Has(nameof(f.BeforeSpacing)) || f.Has(nameof(f.AfterSpacing)) || f.Has(nameof(f.LineSpacing)))
                {
                    var spacing = new W.SpacingBetweenLines();
                    if (f.Has(nameof(f.BeforeSpacing))) spacing.Before = Twips(f.BeforeSpacing);
                    if (f.Has(nameof(f.AfterSpacing))) spacing.After = Twips(f.AfterSpacing);
                    // Line spacing is always written with the auto rule, which Word reads in
                    // 240ths of a line: 12 points gives 240, single spacing, and 18 gives 360, one
                    // and a half lines. DocIO writes the paragraph's spacing rule, which can also
                    // be exact or at least.
                    if (f.Has(nameof(f.LineSpacing)))
                    {
                        spacing.Line = Twips(f.LineSpacing);
                        spacing.LineRule = W.LineSpacingRuleValues.Auto;
                    }
                    pPr.Append(spacing);
                }
                // Only the left indent is written; DocIO also saves first-line and right indents.
                if (f.Has(nameof(f.LeftIndent))) pPr.Append(new W.Indentation { Left = Twips(f.LeftIndent) });
                if (f.Has(nameof(f.HorizontalAlignment)))
                    pPr.Append(new W.Justification
                    {
                        Val = f.HorizontalAlignment switch
                        {
                            HorizontalAlignment.Center => W.JustificationValues.Center,
                            HorizontalAlignment.Right => W.JustificationValues.Right,
                            HorizontalAlignment.Justify => W.JustificationValues.Both,
                            HorizontalAlignment.Distribute => W.JustificationValues.Distribute,
                            _ => W.JustificationValues.Left
                        }
                    });
                if (f.Has(nameof(f.OutlineLevel)) && f.OutlineLevel != OutlineLevel.BodyText)
                    pPr.Append(new W.OutlineLevel { Val = (int)f.OutlineLevel });
                return pPr;
            }

            private static OpenXmlElement BorderElement(string side, Border b, bool table)
            {
                W.BorderType e = side switch
                {
                    "top" => new W.TopBorder(),
                    "left" => table ? new W.LeftBorder() : new W.LeftBorder(),
                    "bottom" => new W.BottomBorder(),
                    "right" => new W.RightBorder(),
                    "insideH" => new W.InsideHorizontalBorder(),
                    _ => new W.InsideVerticalBorder()
                };
                e.Val = b.BorderType switch
                {
                    BorderStyle.None or BorderStyle.Cleared => W.BorderValues.None,
                    BorderStyle.Double => W.BorderValues.Double,
                    BorderStyle.Thick => W.BorderValues.Thick,
                    BorderStyle.Dot => W.BorderValues.Dotted,
                    BorderStyle.DashSmallGap or BorderStyle.DashLargeGap => W.BorderValues.Dashed,
                    _ => W.BorderValues.Single
                };
                e.Size = (uint)Math.Max(2, Math.Round(b.LineWidth * 8));
                e.Space = 1;
                e.Color = b.Color.IsEmpty ? "auto" : Hex(b.Color);
                return e;
            }

            /// <summary>
            /// Only font, bold, italic, caps, colour, character spacing, size and sub- or
            /// superscript are written; DocIO also saves underline, strikethrough, highlighting and
            /// other run properties.
            /// </summary>
            private static W.RunProperties RunProperties(WCharacterFormat f)
            {
                var rPr = new W.RunProperties();
                if (f.Has(nameof(f.FontName))) rPr.Append(new W.RunFonts { Ascii = f.FontName, HighAnsi = f.FontName, ComplexScript = f.FontName });
                if (f.Has(nameof(f.Bold))) rPr.Append(new W.Bold { Val = f.Bold });
                if (f.Has(nameof(f.Italic))) rPr.Append(new W.Italic { Val = f.Italic });
                if (f.Has(nameof(f.AllCaps))) rPr.Append(new W.Caps { Val = f.AllCaps });
                if (f.Has(nameof(f.TextColor)) && !f.TextColor.IsEmpty) rPr.Append(new W.Color { Val = Hex(f.TextColor) });
                if (f.Has(nameof(f.CharacterSpacing))) rPr.Append(new W.Spacing { Val = (int)Math.Round(f.CharacterSpacing * 20) });
                if (f.Has(nameof(f.FontSize)))
                {
                    rPr.Append(new W.FontSize { Val = ((int)Math.Round(f.FontSize * 2)).ToString(CultureInfo.InvariantCulture) });
                    rPr.Append(new W.FontSizeComplexScript { Val = ((int)Math.Round(f.FontSize * 2)).ToString(CultureInfo.InvariantCulture) });
                }
                if (f.Has(nameof(f.SubSuperScript)) && f.SubSuperScript != SubSuperScript.None)
                    rPr.Append(new W.VerticalTextAlignment { Val = f.SubSuperScript == SubSuperScript.SuperScript ? W.VerticalPositionValues.Superscript : W.VerticalPositionValues.Subscript });
                return rPr;
            }

            private IEnumerable<OpenXmlElement> Paragraph(WParagraph p)
            {
                var para = new W.Paragraph();
                var pPr = ParagraphProperties(p.ParagraphFormat, p);
                if (pPr.HasChildren) para.Append(pPr);
                var extra = new List<W.Paragraph>();
                foreach (var item in p.ChildEntities)
                {
                    // Paragraph items of any other kind give no element; DocIO saves every item
                    // kind it models, such as bookmarks and comments.
                    switch (item)
                    {
                        case WField field:
                            para.Append(new W.SimpleField(TextRun(field.Text, field.CharacterFormat)) { Instruction = " " + field.FieldCode + " " });
                            break;
                        case WTextRange text:
                            para.Append(TextRun(text.Text, text.CharacterFormat));
                            break;
                        case Break br:
                            para.Append(new W.Run(br.BreakType == BreakType.PageBreak ? new W.Break { Type = W.BreakValues.Page }
                                : br.BreakType == BreakType.ColumnBreak ? new W.Break { Type = W.BreakValues.Column } : new W.Break()));
                            break;
                        case WPicture picture:
                            para.Append(new W.Run(Drawing(picture)));
                            break;
                        case WFootnote footnote:
                            para.Append(Footnote(footnote));
                            break;
                        case TableOfContent toc:
                            TableOfContents(toc, para, extra);
                            break;
                    }
                }
                // A table of contents spans paragraphs: its entries follow the one that holds it.
                return extra.Prepend(para);
            }

            private static W.Run TextRun(string text, WCharacterFormat format)
            {
                var run = new W.Run();
                var rPr = RunProperties(format);
                if (rPr.HasChildren) run.Append(rPr);
                var parts = Regex.Split(text ?? "", "(\t|\v|\r\n|\n|\r)");
                foreach (var part in parts)
                {
                    if (part == "\t") run.Append(new W.TabChar());
                    else if (part is "\v" or "\n" or "\r\n" or "\r") run.Append(new W.Break());
                    else if (part.Length > 0) run.Append(new W.Text(part) { Space = SpaceProcessingModeValues.Preserve });
                }
                return run;
            }

            private OpenXmlElement Footnote(WFootnote footnote)
            {
                var part = _main.FootnotesPart;
                if (part == null)
                {
                    part = _main.AddNewPart<FootnotesPart>();
                    part.Footnotes = new W.Footnotes(
                        new W.Footnote(new W.Paragraph(new W.Run(new W.SeparatorMark()))) { Type = W.FootnoteEndnoteValues.Separator, Id = -1 },
                        new W.Footnote(new W.Paragraph(new W.Run(new W.ContinuationSeparatorMark()))) { Type = W.FootnoteEndnoteValues.ContinuationSeparator, Id = 0 });
                }
                var id = ++_footnoteId;
                var saved = _part;
                _part = part;
                var note = new W.Footnote { Id = id };
                var blocks = footnote.TextBody.ChildEntities.SelectMany(Block).ToList();
                if (blocks.Count == 0) blocks.Add(new W.Paragraph());
                if (blocks[0] is W.Paragraph first)
                    first.InsertAt(new W.Run(new W.RunProperties(new W.VerticalTextAlignment { Val = W.VerticalPositionValues.Superscript }), new W.FootnoteReferenceMark()),
                        first.ParagraphProperties == null ? 0 : 1);
                note.Append(blocks);
                part.Footnotes.Append(note);
                _part = saved;
                return new W.Run(new W.RunProperties(new W.VerticalTextAlignment { Val = W.VerticalPositionValues.Superscript }), new W.FootnoteReference { Id = id });
            }

            private static void TableOfContents(TableOfContent toc, W.Paragraph first, List<W.Paragraph> extra)
            {
                first.Append(new W.Run(new W.FieldChar { FieldCharType = W.FieldCharValues.Begin }),
                    new W.Run(new W.FieldCode($" TOC \\o \"{toc.LowerHeadingLevel}-{toc.UpperHeadingLevel}\" \\h \\z \\u ") { Space = SpaceProcessingModeValues.Preserve }),
                    new W.Run(new W.FieldChar { FieldCharType = W.FieldCharValues.Separate }));
                var last = first;
                foreach (var (level, text) in toc.Entries)
                {
                    var entry = new W.Paragraph(new W.ParagraphProperties(new W.ParagraphStyleId { Val = "TOC" + level }, new W.Indentation { Left = Twips(12 * (level - 1)) }),
                        new W.Run(new W.Text(text) { Space = SpaceProcessingModeValues.Preserve }));
                    extra.Add(entry);
                    last = entry;
                }
                last.Append(new W.Run(new W.FieldChar { FieldCharType = W.FieldCharValues.End }));
            }

            private W.Drawing Drawing(WPicture picture)
            {
                // An image is stored as a PNG part unless its first bytes mark JPEG, GIF or BMP,
                // whatever its real format; DocIO keeps metafiles and other formats in their own
                // format.
                var kind = ImageInfo.Kind(picture.ImageBytes);
                var imagePart = _part switch
                {
                    HeaderPart h => h.AddImagePart(kind.PartType),
                    FooterPart f => f.AddImagePart(kind.PartType),
                    FootnotesPart n => n.AddImagePart(kind.PartType),
                    _ => _main.AddImagePart(kind.PartType)
                };
                using (var ms = new MemoryStream(picture.ImageBytes)) imagePart.FeedData(ms);
                var relId = _part.GetIdOfPart(imagePart);
                var id = ++_drawingId;
                long cx = (long)Math.Round(picture.Width * EmuPerPoint), cy = (long)Math.Round(picture.Height * EmuPerPoint);
                var graphic = new A.Graphic(new A.GraphicData(
                    new PIC.Picture(
                        new PIC.NonVisualPictureProperties(new PIC.NonVisualDrawingProperties { Id = id, Name = "Picture " + id }, new PIC.NonVisualPictureDrawingProperties()),
                        new PIC.BlipFill(new A.Blip { Embed = relId }, new A.Stretch(new A.FillRectangle())),
                        new PIC.ShapeProperties(new A.Transform2D(new A.Offset { X = 0, Y = 0 }, new A.Extents { Cx = cx, Cy = cy }),
                            new A.PresetGeometry(new A.AdjustValueList()) { Preset = A.ShapeTypeValues.Rectangle })))
                { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" });
                var docPr = new DW.DocProperties { Id = id, Name = "Picture " + id };
                if (picture.TextWrappingStyle == TextWrappingStyle.Inline)
                    return new W.Drawing(new DW.Inline(new DW.Extent { Cx = cx, Cy = cy }, new DW.EffectExtent { LeftEdge = 0, TopEdge = 0, RightEdge = 0, BottomEdge = 0 },
                        docPr, new DW.NonVisualGraphicFrameDrawingProperties(new A.GraphicFrameLocks { NoChangeAspect = true }), graphic)
                    { DistanceFromTop = 0, DistanceFromBottom = 0, DistanceFromLeft = 0, DistanceFromRight = 0 });
                var horizontal = new DW.HorizontalPosition
                {
                    RelativeFrom = picture.HorizontalOrigin switch
                    {
                        HorizontalOrigin.Page => DW.HorizontalRelativePositionValues.Page,
                        HorizontalOrigin.Column => DW.HorizontalRelativePositionValues.Column,
                        HorizontalOrigin.Character => DW.HorizontalRelativePositionValues.Character,
                        HorizontalOrigin.LeftMargin => DW.HorizontalRelativePositionValues.LeftMargin,
                        HorizontalOrigin.RightMargin => DW.HorizontalRelativePositionValues.RightMargin,
                        _ => DW.HorizontalRelativePositionValues.Margin
                    }
                };
                if (picture.HorizontalAlignment is ShapeHorizontalAlignment.Left or ShapeHorizontalAlignment.Center or ShapeHorizontalAlignment.Right)
                    horizontal.Append(new DW.HorizontalAlignment(picture.HorizontalAlignment.ToString().ToLowerInvariant()));
                else
                    horizontal.Append(new DW.PositionOffset(((long)(picture.HorizontalPosition * EmuPerPoint)).ToString(CultureInfo.InvariantCulture)));
                var vertical = new DW.VerticalPosition
                {
                    RelativeFrom = picture.VerticalOrigin switch
                    {
                        VerticalOrigin.Page => DW.VerticalRelativePositionValues.Page,
                        VerticalOrigin.Paragraph => DW.VerticalRelativePositionValues.Paragraph,
                        VerticalOrigin.Line => DW.VerticalRelativePositionValues.Line,
                        VerticalOrigin.TopMargin => DW.VerticalRelativePositionValues.TopMargin,
                        VerticalOrigin.BottomMargin => DW.VerticalRelativePositionValues.BottomMargin,
                        _ => DW.VerticalRelativePositionValues.Margin
                    }
                };
                if (picture.VerticalAlignment is ShapeVerticalAlignment.Top or ShapeVerticalAlignment.Center or ShapeVerticalAlignment.Bottom)
                    vertical.Append(new DW.VerticalAlignment(picture.VerticalAlignment.ToString().ToLowerInvariant()));
                else
                    vertical.Append(new DW.PositionOffset(((long)(picture.VerticalPosition * EmuPerPoint)).ToString(CultureInfo.InvariantCulture)));
                // Tight and Through are written as top-and-bottom wrapping, and behind or in front
                // of text as no wrapping, with only the behind flag telling those two apart. DocIO
                // writes tight and through wrapping as such.
                OpenXmlElement wrap = picture.TextWrappingStyle switch
                {
                    TextWrappingStyle.Square => new DW.WrapSquare { WrapText = DW.WrapTextValues.BothSides },
                    TextWrappingStyle.TopAndBottom => new DW.WrapTopBottom(),
                    TextWrappingStyle.Tight or TextWrappingStyle.Through => new DW.WrapTopBottom(),
                    _ => new DW.WrapNone()
                };
                return new W.Drawing(new DW.Anchor(new DW.SimplePosition { X = 0, Y = 0 }, horizontal, vertical,
                    new DW.Extent { Cx = cx, Cy = cy }, new DW.EffectExtent { LeftEdge = 0, TopEdge = 0, RightEdge = 0, BottomEdge = 0 }, wrap, docPr,
                    new DW.NonVisualGraphicFrameDrawingProperties(new A.GraphicFrameLocks { NoChangeAspect = true }), graphic)
                {
                    DistanceFromTop = 0, DistanceFromBottom = 0, DistanceFromLeft = 0, DistanceFromRight = 0, SimplePos = false, RelativeHeight = id,
                    BehindDoc = picture.TextWrappingStyle == TextWrappingStyle.Behind, Locked = false, LayoutInCell = true, AllowOverlap = true
                });
            }

            private W.Table Table(WTable t)
            {
                var table = new W.Table();
                var tf = t.TableFormat;
                // The table is always written with automatic width; DocIO writes the table's
                // preferred width.
                var tblPr = new W.TableProperties(new W.TableWidth { Type = W.TableWidthUnitValues.Auto, Width = "0" });
                if (tf.HorizontalAlignment != RowAlignment.Left)
                    tblPr.Append(new W.TableJustification { Val = tf.HorizontalAlignment == RowAlignment.Center ? W.TableRowAlignmentValues.Center : W.TableRowAlignmentValues.Right });
                tblPr.Append(new W.TableBorders(tf.Borders.All.Select(b => BorderElement(b.Side, b.Border, true))));
                tblPr.Append(new W.TableCellMarginDefault(
                    new W.TopMargin { Width = Twips(tf.Paddings.Top), Type = W.TableWidthUnitValues.Dxa },
                    new W.TableCellLeftMargin { Width = (short)Math.Round((tf.Paddings.Left > 0 ? tf.Paddings.Left : 5.4f) * 20), Type = W.TableWidthValues.Dxa },
                    new W.BottomMargin { Width = Twips(tf.Paddings.Bottom), Type = W.TableWidthUnitValues.Dxa },
                    new W.TableCellRightMargin { Width = (short)Math.Round((tf.Paddings.Right > 0 ? tf.Paddings.Right : 5.4f) * 20), Type = W.TableWidthValues.Dxa }));
                if (t.AutoFitBehavior == AutoFitType.FitToContent) tblPr.Append(new W.TableLayout { Type = W.TableLayoutValues.Autofit });
                table.Append(tblPr);
                var widths = Layout.ColumnWidths(t, ClientWidth(t));
                table.Append(new W.TableGrid(widths.Select(w => new W.GridColumn { Width = Twips(w) })));
                foreach (var row in t.Rows)
                {
                    var tr = new W.TableRow();
                    var trPr = new W.TableRowProperties();
                    if (!row.RowFormat.IsBreakAcrossPages || !tf.IsBreakAcrossPages) trPr.Append(new W.CantSplit());
                    if (row.Height > 0) trPr.Append(new W.TableRowHeight { Val = (uint)Math.Round(row.Height * 20) });
                    if (trPr.HasChildren) tr.Append(trPr);
                    int c = 0;
                    foreach (var cell in row.Cells)
                    {
                        var cf = cell.CellFormat;
                        var tcPr = new W.TableCellProperties(new W.TableCellWidth { Type = W.TableWidthUnitValues.Dxa, Width = Twips(c < widths.Count ? widths[c] : widths.LastOrDefault()) });
                        if (cf.HorizontalMerge != CellMerge.None)
                            tcPr.Append(new W.HorizontalMerge { Val = cf.HorizontalMerge == CellMerge.Start ? W.MergedCellValues.Restart : W.MergedCellValues.Continue });
                        if (cf.VerticalMerge != CellMerge.None)
                            tcPr.Append(new W.VerticalMerge { Val = cf.VerticalMerge == CellMerge.Start ? W.MergedCellValues.Restart : W.MergedCellValues.Continue });
                        if (cf.Borders.All.Any(b => b.Border.BorderType != BorderStyle.None))
                            tcPr.Append(new W.TableCellBorders(cf.Borders.All.Take(4).Select(b => BorderElement(b.Side, b.Border, true))));
                        if (!cf.BackColor.IsEmpty) tcPr.Append(new W.Shading { Val = W.ShadingPatternValues.Clear, Color = "auto", Fill = Hex(cf.BackColor) });
                        tcPr.Append(new W.TableCellVerticalAlignment
                        {
                            Val = cf.VerticalAlignment == VerticalAlignment.Middle ? W.TableVerticalAlignmentValues.Center
                                : cf.VerticalAlignment == VerticalAlignment.Bottom ? W.TableVerticalAlignmentValues.Bottom : W.TableVerticalAlignmentValues.Top
                        });
                        var tc = new W.TableCell(tcPr);
                        tc.Append(cell.ChildEntities.SelectMany(Block));
                        // A cell ends with a paragraph.
                        if (tc.LastChild is not W.Paragraph) tc.Append(new W.Paragraph());
                        tr.Append(tc);
                        c++;
                    }
                    table.Append(tr);
                }
                return table;
            }

            private static float ClientWidth(Entity e)
            {
                for (var o = e; o != null; o = o.Owner)
                    if (o is WSection s) return s.PageSetup.ClientWidth;
                return 468f;
            }
        }

        // ───────────────────────────── reading ─────────────────────────────

        public static void Read(WordDocument document, Stream stream)
        {
            using var package = WordprocessingDocument.Open(stream, false);
            new Reader(document, package.MainDocumentPart).Read();
        }

        private class Reader
        {
            private readonly WordDocument _doc;
            private readonly MainDocumentPart _main;
            private OpenXmlPart _part;

            public Reader(WordDocument doc, MainDocumentPart main)
            {
                _doc = doc;
                _main = main;
                _part = main;
            }

            public void Read()
            {
                ReadStyles();
                var body = _main.Document.Body;
                var section = (WSection)_doc.AddSection();
                foreach (var element in body.ChildElements)
                {
                    if (element is W.SectionProperties last)
                    {
                        ApplySection(section, last);
                        continue;
                    }
                    foreach (var item in Blocks(element)) section.Body.ChildEntities.Add(item);
                    if (element is W.Paragraph p && p.ParagraphProperties?.GetFirstChild<W.SectionProperties>() is W.SectionProperties sectPr)
                    {
                        ApplySection(section, sectPr);
                        section = (WSection)_doc.AddSection();
                    }
                }
                // A document without final section properties still has its last section.
            }

            private void ReadStyles()
            {
                var styles = _main.StyleDefinitionsPart?.Styles;
                if (styles == null) return;
                var names = styles.Elements<W.Style>().GroupBy(s => s.StyleId?.Value ?? "")
                    .ToDictionary(g => g.Key, g => g.First().StyleName?.Val?.Value ?? g.Key, StringComparer.Ordinal);
                foreach (var s in styles.Elements<W.Style>())
                {
                    // Table and numbering styles are skipped; DocIO loads table styles as well.
                    if (s.Type?.Value == W.StyleValues.Table || s.Type?.Value == W.StyleValues.Numbering) continue;
                    Style style = s.Type?.Value == W.StyleValues.Character ? new WCharacterStyle(_doc) : new WParagraphStyle(_doc);
                    style.Name = s.StyleName?.Val?.Value ?? s.StyleId?.Value;
                    style.StyleId = s.StyleId?.Value;
                    if (s.BasedOn?.Val?.Value is string baseId && names.TryGetValue(baseId, out var baseName)) style.BaseStyleName = baseName;
                    if (s.StyleRunProperties != null) ReadRunProperties(s.StyleRunProperties, style.CharacterFormat);
                    if (style is WParagraphStyle ps && s.StyleParagraphProperties != null) ReadParagraphProperties(s.StyleParagraphProperties, ps.ParagraphFormat);
                    _doc.Styles.Add(style);
                }
            }

            private void ApplySection(WSection section, W.SectionProperties sectPr)
            {
                var setup = section.PageSetup;
                if (sectPr.GetFirstChild<W.PageSize>() is W.PageSize size)
                {
                    setup.PageSize = new SizeF((size.Width?.Value ?? 12240) / 20f, (size.Height?.Value ?? 15840) / 20f);
                    if (size.Orient?.Value == W.PageOrientationValues.Landscape || setup.PageSize.Width > setup.PageSize.Height)
                    {
                        var keep = setup.PageSize;
                        setup.Orientation = PageOrientation.Landscape;
                        setup.PageSize = keep;
                    }
                }
                if (sectPr.GetFirstChild<W.PageMargin>() is W.PageMargin m)
                {
                    if (m.Top != null) setup.Margins.Top = m.Top.Value / 20f;
                    if (m.Bottom != null) setup.Margins.Bottom = m.Bottom.Value / 20f;
                    if (m.Left != null) setup.Margins.Left = m.Left.Value / 20f;
                    if (m.Right != null) setup.Margins.Right = m.Right.Value / 20f;
                    if (m.Header != null) setup.HeaderDistance = m.Header.Value / 20f;
                    if (m.Footer != null) setup.FooterDistance = m.Footer.Value / 20f;
                }
                if (sectPr.GetFirstChild<W.PageNumberType>()?.Start?.Value is int start)
                {
                    setup.RestartPageNumbering = true;
                    setup.PageStartingNumber = start;
                }
                setup.DifferentFirstPage = sectPr.GetFirstChild<W.TitlePage>() is W.TitlePage tp && (tp.Val?.Value ?? true);
                var type = sectPr.GetFirstChild<W.SectionType>()?.Val?.Value;
                section.BreakCode = type == W.SectionMarkValues.Continuous ? SectionBreakCode.NoBreak
                    : type == W.SectionMarkValues.NextColumn ? SectionBreakCode.NewColumn
                    : type == W.SectionMarkValues.EvenPage ? SectionBreakCode.EvenPage
                    : type == W.SectionMarkValues.OddPage ? SectionBreakCode.Oddpage : SectionBreakCode.NewPage;
                foreach (var reference in sectPr.Elements<W.HeaderReference>())
                {
                    var t = reference.Type?.Value;
                    var target = t == W.HeaderFooterValues.First ? section.HeadersFooters.FirstPageHeader
                        : t == W.HeaderFooterValues.Even ? section.HeadersFooters.EvenHeader : section.HeadersFooters.OddHeader;
                    if (_main.GetPartById(reference.Id) is HeaderPart part) ReadInto(target, part, part.Header);
                }
                foreach (var reference in sectPr.Elements<W.FooterReference>())
                {
                    var t = reference.Type?.Value;
                    var target = t == W.HeaderFooterValues.First ? section.HeadersFooters.FirstPageFooter
                        : t == W.HeaderFooterValues.Even ? section.HeadersFooters.EvenFooter : section.HeadersFooters.OddFooter;
                    if (_main.GetPartById(reference.Id) is FooterPart part) ReadInto(target, part, part.Footer);
                }
            }

            private void ReadInto(WTextBody target, OpenXmlPart part, OpenXmlElement root)
            {
                var saved = _part;
                _part = part;
                foreach (var element in root.ChildElements)
                    foreach (var item in Blocks(element)) target.ChildEntities.Add(item);
                _part = saved;
            }

            private IEnumerable<Entity> Blocks(OpenXmlElement element)
            {
                switch (element)
                {
                    case W.Paragraph p:
                        var inToc = _toc != null;
                        var para = Paragraph(p);
                        // The entry paragraphs of a table of contents are its result, not content.
                        if (!inToc || para.ChildEntities.Count > 0) yield return para;
                        break;
                    case W.Table t:
                        yield return Table(t);
                        break;
                    // A block content control is dissolved into the blocks it holds; DocIO keeps
                    // it as a block content control.
                    case W.SdtBlock sdt when sdt.SdtContentBlock != null:
                        foreach (var child in sdt.SdtContentBlock.ChildElements)
                            foreach (var item in Blocks(child)) yield return item;
                        break;
                }
            }

            private void ReadParagraphProperties(OpenXmlElement pPr, WParagraphFormat f)
            {
                foreach (var e in pPr.ChildElements)
                {
                    switch (e)
                    {
                        case W.Justification jc:
                            var v = jc.Val?.Value;
                            f.HorizontalAlignment = v == W.JustificationValues.Center ? HorizontalAlignment.Center
                                : v == W.JustificationValues.Right || v == W.JustificationValues.End ? HorizontalAlignment.Right
                                : v == W.JustificationValues.Both ? HorizontalAlignment.Justify
                                : v == W.JustificationValues.Distribute ? HorizontalAlignment.Distribute : HorizontalAlignment.Left;
                            break;
                        case W.SpacingBetweenLines s:
                            if (s.Before != null) f.BeforeSpacing = Points(s.Before);
                            if (s.After != null) f.AfterSpacing = Points(s.After);
                            // The line value is read as points whatever its rule, so 240 under the
                            // auto rule gives 12; DocIO reads the rule as well.
                            if (s.Line != null) f.LineSpacing = Points(s.Line);
                            break;
                        // Only the left (or start) indent is read; first-line and right indents,
                        // which DocIO reads, are ignored.
                        case W.Indentation ind when (ind.Left ?? ind.Start) is StringValue left:
                            f.LeftIndent = Points(left);
                            break;
                        case W.OutlineLevel ol when ol.Val != null:
                            f.OutlineLevel = (OutlineLevel)Math.Min(9, ol.Val.Value);
                            break;
                        case W.PageBreakBefore pb:
                            f.PageBreakBefore = pb.Val?.Value ?? true;
                            break;
                        case W.ParagraphBorders borders:
                            ReadBorder(borders.TopBorder, f.Borders.Top);
                            ReadBorder(borders.BottomBorder, f.Borders.Bottom);
                            ReadBorder(borders.LeftBorder, f.Borders.Left);
                            ReadBorder(borders.RightBorder, f.Borders.Right);
                            break;
                    }
                }
            }

            private static void ReadBorder(W.BorderType e, Border b)
            {
                if (e == null) return;
                var v = e.Val?.Value;
                b.BorderType = v == null || v == W.BorderValues.None || v == W.BorderValues.Nil ? BorderStyle.None
                    : v == W.BorderValues.Double ? BorderStyle.Double : v == W.BorderValues.Dotted ? BorderStyle.Dot
                    : v == W.BorderValues.Dashed ? BorderStyle.DashSmallGap : v == W.BorderValues.Thick ? BorderStyle.Thick : BorderStyle.Single;
                if (e.Size != null) b.LineWidth = e.Size.Value / 8f;
                if (e.Color?.Value is string c && c != "auto") b.Color = FromHex(c);
            }

            private static bool OnOff(W.OnOffType e) => e.Val == null || e.Val.Value;

            /// <summary>
            /// Reads the same subset of run properties that is written; others, such as underline,
            /// are ignored.
            /// </summary>
            private static void ReadRunProperties(OpenXmlElement rPr, WCharacterFormat f)
            {
                foreach (var e in rPr.ChildElements)
                {
                    switch (e)
                    {
                        case W.RunFonts fonts when (fonts.Ascii ?? fonts.HighAnsi) != null:
                            f.FontName = (fonts.Ascii ?? fonts.HighAnsi).Value;
                            break;
                        case W.FontSize sz when sz.Val != null:
                            f.FontSize = float.Parse(sz.Val.Value, CultureInfo.InvariantCulture) / 2f;
                            break;
                        case W.Bold b:
                            f.Bold = OnOff(b);
                            break;
                        case W.Italic i:
                            f.Italic = OnOff(i);
                            break;
                        case W.Caps caps:
                            f.AllCaps = OnOff(caps);
                            break;
                        case W.Color color when color.Val?.Value is string c && c != "auto":
                            f.TextColor = FromHex(c);
                            break;
                        case W.Spacing sp when sp.Val != null:
                            f.CharacterSpacing = sp.Val.Value / 20f;
                            break;
                        case W.VerticalTextAlignment va when va.Val != null:
                            f.SubSuperScript = va.Val.Value == W.VerticalPositionValues.Superscript ? SubSuperScript.SuperScript
                                : va.Val.Value == W.VerticalPositionValues.Subscript ? SubSuperScript.SubScript : SubSuperScript.None;
                            break;
                    }
                }
            }

            private WParagraph Paragraph(W.Paragraph p)
            {
                var para = new WParagraph(_doc);
                if (p.ParagraphProperties is W.ParagraphProperties pPr)
                {
                    if (pPr.ParagraphStyleId?.Val?.Value is string id)
                        para.StyleName = _doc.Styles.FindById(id)?.Name ?? id;
                    ReadParagraphProperties(pPr, para.ParagraphFormat);
                    if (pPr.NumberingProperties is W.NumberingProperties num && num.NumberingId?.Val?.Value is int numId && numId != 0)
                    {
                        // Only whether the referenced level has a bullet format survives: the
                        // paragraph gets the default bullet or numbered style, and the
                        // definition's symbols, start value and indents are dropped. DocIO loads
                        // the document's list styles.
                        if (IsBullet(numId, num.NumberingLevelReference?.Val?.Value ?? 0)) para.ListFormat.ApplyDefBulletStyle();
                        else para.ListFormat.ApplyDefNumberedStyle();
                        para.ListFormat.ListLevelNumber = num.NumberingLevelReference?.Val?.Value ?? 0;
                    }
                }
                ReadRuns(p, para);
                return para;
            }

            private bool IsBullet(int numId, int level)
            {
                var numbering = _main.NumberingDefinitionsPart?.Numbering;
                var instance = numbering?.Elements<W.NumberingInstance>().FirstOrDefault(n => n.NumberID?.Value == numId);
                var abstractId = instance?.AbstractNumId?.Val?.Value;
                var lvl = numbering?.Elements<W.AbstractNum>().FirstOrDefault(a => a.AbstractNumberId?.Value == abstractId)
                    ?.Elements<W.Level>().FirstOrDefault(l => l.LevelIndex?.Value == level);
                return lvl?.NumberingFormat?.Val?.Value == W.NumberFormatValues.Bullet;
            }

            /// <summary>Runs directly in the paragraph and inside hyperlinks, fields and content controls.</summary>
            /// <summary>The table of contents being read, while its entries are read; the field being read, from its start to its result.</summary>
            private TableOfContent _toc;
            private WParagraph _tocEntry;
            private System.Text.StringBuilder _fieldCode;
            private WField _field;

            private static WField Field(WordDocument doc, string code)
            {
                var name = code.Trim().Split(' ')[0].ToUpperInvariant();
                return new WField(doc)
                {
                    FieldType = name == "PAGE" ? FieldType.FieldPage : name == "NUMPAGES" ? FieldType.FieldNumPages : FieldType.FieldNone,
                    FieldName = code.Trim()
                };
            }

            private void FieldChar(W.FieldChar fc, WParagraph para)
            {
                var type = fc.FieldCharType?.Value;
                if (type == W.FieldCharValues.Begin)
                    _fieldCode = new System.Text.StringBuilder();
                else if (type == W.FieldCharValues.Separate && _fieldCode != null)
                {
                    var code = _fieldCode.ToString();
                    var toc = Regex.Match(code, @"^\s*TOC\b(?:.*\\o\s+""(\d)-(\d)"")?");
                    if (toc.Success)
                    {
                        _toc = new TableOfContent(_doc);
                        if (toc.Groups[1].Success)
                        {
                            _toc.LowerHeadingLevel = int.Parse(toc.Groups[1].Value);
                            _toc.UpperHeadingLevel = int.Parse(toc.Groups[2].Value);
                        }
                        para.ChildEntities.Add(_toc);
                    }
                    else
                        para.ChildEntities.Add(_field = Field(_doc, code));
                    _fieldCode = null;
                }
                else if (type == W.FieldCharValues.End)
                {
                    _toc = null;
                    _field = null;
                    _fieldCode = null;
                }
            }

            private void ReadRuns(OpenXmlElement container, WParagraph para)
            {
                foreach (var e in container.ChildElements)
                {
                    switch (e)
                    {
                        case W.Run run:
                            ReadRun(run, para);
                            break;
                        case W.SimpleField sf:
                            var field = Field(_doc, sf.Instruction?.Value ?? "");
                            field.Text = sf.InnerText;
                            if (sf.Descendants<W.RunProperties>().FirstOrDefault() is W.RunProperties rPr) ReadRunProperties(rPr, field.CharacterFormat);
                            para.ChildEntities.Add(field);
                            break;
                        // Hyperlinks, content controls, inserted runs and custom XML runs are read
                        // through to their runs, so a link's target and the control itself are
                        // lost. DocIO keeps hyperlinks as fields and inline content controls as
                        // such.
                        case W.Hyperlink or W.SdtRun or W.InsertedRun or W.CustomXmlRun:
                            ReadRuns(e is W.SdtRun sdt ? sdt.SdtContentRun ?? (OpenXmlElement)sdt : e, para);
                            break;
                    }
                }
            }

            private void ReadRun(W.Run run, WParagraph para)
            {
                var format = new WCharacterFormat();
                if (run.RunProperties != null) ReadRunProperties(run.RunProperties, format);
                WTextRange current = null;
                void AddText(string text)
                {
                    if (_fieldCode != null) return;
                    if (_toc != null)
                    {
                        // An entry of the table of contents: kept as the entry, not as text.
                        var level = para.StyleName.StartsWith("TOC", StringComparison.OrdinalIgnoreCase) && int.TryParse(para.StyleName.Substring(3).Trim(), out var l) ? l : 1;
                        if (_tocEntry == para) _toc.Entries[^1] = (_toc.Entries[^1].Level, _toc.Entries[^1].Text + text);
                        else _toc.Entries.Add((level, text));
                        _tocEntry = para;
                        return;
                    }
                    if (_field != null)
                    {
                        _field.Text += text;
                        return;
                    }
                    if (current == null)
                    {
                        current = new WTextRange(_doc) { Text = "" };
                        format.FillIn(current.CharacterFormat);
                        para.ChildEntities.Add(current);
                    }
                    current.Text += text;
                }
                foreach (var e in run.ChildElements)
                {
                    switch (e)
                    {
                        case W.Text t:
                            AddText(t.Text);
                            break;
                        case W.FieldCode code when _fieldCode != null:
                            _fieldCode.Append(code.Text);
                            break;
                        case W.FieldChar fc:
                            current = null;
                            FieldChar(fc, para);
                            break;
                        case W.TabChar:
                            AddText("\t");
                            break;
                        case W.Break br:
                            current = null;
                            var type = br.Type?.Value;
                            para.ChildEntities.Add(new Break(_doc, type == W.BreakValues.Page ? BreakType.PageBreak
                                : type == W.BreakValues.Column ? BreakType.ColumnBreak : BreakType.LineBreak));
                            break;
                        case W.Drawing drawing:
                            current = null;
                            if (Picture(drawing) is WPicture picture) para.ChildEntities.Add(picture);
                            break;
                        case W.FootnoteReference fr:
                            current = null;
                            para.ChildEntities.Add(Footnote(fr.Id?.Value ?? 0));
                            break;
                    }
                }
            }

            private WFootnote Footnote(long id)
            {
                var footnote = new WFootnote(_doc);
                var part = _main.FootnotesPart;
                var note = part?.Footnotes.Elements<W.Footnote>().FirstOrDefault(n => n.Id?.Value == id);
                if (note != null) ReadInto(footnote.TextBody, part, note);
                return footnote;
            }

            private WPicture Picture(W.Drawing drawing)
            {
                var blip = drawing.Descendants<A.Blip>().FirstOrDefault();
                if (blip?.Embed?.Value is not string relId || _part.GetPartById(relId) is not ImagePart imagePart) return null;
                using var ms = new MemoryStream();
                using (var s = imagePart.GetStream()) s.CopyTo(ms);
                var picture = new WPicture(_doc);
                picture.LoadImage(ms.ToArray());
                if (drawing.Descendants<DW.Extent>().FirstOrDefault() is DW.Extent extent && extent.Cx != null && extent.Cy != null)
                {
                    picture.Width = extent.Cx.Value / (float)EmuPerPoint;
                    picture.Height = extent.Cy.Value / (float)EmuPerPoint;
                }
                // Only the wrapping is read from an anchor, and tight, through and no wrapping all
                // come back as in front of text. Position, alignment and origin are not read, and
                // an inline drawing keeps whatever wrapping a new picture has; DocIO reads all of
                // these.
                if (drawing.GetFirstChild<DW.Anchor>() is DW.Anchor anchor)
                    picture.TextWrappingStyle = anchor.BehindDoc?.Value == true ? TextWrappingStyle.Behind
                        : anchor.GetFirstChild<DW.WrapSquare>() != null ? TextWrappingStyle.Square
                        : anchor.GetFirstChild<DW.WrapTopBottom>() != null ? TextWrappingStyle.TopAndBottom : TextWrappingStyle.InFrontOfText;
                return picture;
            }

            /// <summary>
            /// Table borders, cell widths, shading, vertical alignment, merges and the no-split
            /// flag are read. Table alignment, paddings, row heights and cell borders are not,
            /// though DocIO reads all of them.
            /// </summary>
            private WTable Table(W.Table t)
            {
                var table = new WTable(_doc);
                if (t.GetFirstChild<W.TableProperties>()?.TableBorders is W.TableBorders borders)
                {
                    ReadBorder(borders.TopBorder, table.TableFormat.Borders.Top);
                    ReadBorder(borders.BottomBorder, table.TableFormat.Borders.Bottom);
                    ReadBorder(borders.LeftBorder, table.TableFormat.Borders.Left);
                    ReadBorder(borders.RightBorder, table.TableFormat.Borders.Right);
                    ReadBorder(borders.InsideHorizontalBorder, table.TableFormat.Borders.Horizontal);
                    ReadBorder(borders.InsideVerticalBorder, table.TableFormat.Borders.Vertical);
                }
                var grid = t.GetFirstChild<W.TableGrid>()?.Elements<W.GridColumn>().Select(g => Points(g.Width?.Value ?? "0")).ToList() ?? new List<float>();
                foreach (var tr in t.Elements<W.TableRow>())
                {
                    var row = new WTableRow(_doc);
                    if (tr.TableRowProperties?.GetFirstChild<W.CantSplit>() != null) row.RowFormat.IsBreakAcrossPages = false;
                    int col = 0;
                    foreach (var tc in tr.Elements<W.TableCell>())
                    {
                        var cell = new WTableCell(_doc);
                        var tcPr = tc.TableCellProperties;
                        var span = tcPr?.GridSpan?.Val?.Value ?? 1;
                        cell.Width = tcPr?.TableCellWidth?.Type?.Value == W.TableWidthUnitValues.Dxa && tcPr.TableCellWidth.Width != null
                            ? Points(tcPr.TableCellWidth.Width) : grid.Skip(col).Take(span).Sum();
                        col += span;
                        if (tcPr?.Shading?.Fill?.Value is string fill && fill != "auto") cell.CellFormat.BackColor = FromHex(fill);
                        var va = tcPr?.TableCellVerticalAlignment?.Val?.Value;
                        cell.CellFormat.VerticalAlignment = va == W.TableVerticalAlignmentValues.Center ? VerticalAlignment.Middle
                            : va == W.TableVerticalAlignmentValues.Bottom ? VerticalAlignment.Bottom : VerticalAlignment.Top;
                        if (tcPr?.HorizontalMerge?.Val?.Value is W.MergedCellValues hm)
                            cell.CellFormat.HorizontalMerge = hm == W.MergedCellValues.Restart ? CellMerge.Start : CellMerge.Continue;
                        if (tcPr?.VerticalMerge is W.VerticalMerge vm)
                            cell.CellFormat.VerticalMerge = vm.Val?.Value == W.MergedCellValues.Restart ? CellMerge.Start : CellMerge.Continue;
                        foreach (var element in tc.ChildElements)
                            foreach (var item in Blocks(element)) cell.ChildEntities.Add(item);
                        row.ChildEntities.Add(cell);
                    }
                    table.ChildEntities.Add(row);
                }
                return table;
            }
        }
    }

    /// <summary>Kind and pixel size of an image, read from its header.</summary>
    internal static class ImageInfo
    {
        internal static (PartTypeInfo PartType, string Name) Kind(byte[] b) =>
            b.Length > 3 && b[0] == 0xFF && b[1] == 0xD8 ? (ImagePartType.Jpeg, "jpeg")
            : b.Length > 3 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F' ? (ImagePartType.Gif, "gif")
            : b.Length > 2 && b[0] == 'B' && b[1] == 'M' ? (ImagePartType.Bmp, "bmp")
            : (ImagePartType.Png, "png");

        internal static (int Width, int Height) PixelSize(byte[] b)
        {
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P')
                return (BigEndian(b, 16), BigEndian(b, 20));
            if (b.Length >= 10 && b[0] == 'G' && b[1] == 'I')
                return (b[6] | b[7] << 8, b[8] | b[9] << 8);
            if (b.Length >= 26 && b[0] == 'B' && b[1] == 'M')
                return (BitConverter.ToInt32(b, 18), Math.Abs(BitConverter.ToInt32(b, 22)));
            if (b.Length > 3 && b[0] == 0xFF && b[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < b.Length)
                {
                    if (b[i] != 0xFF) { i++; continue; }
                    var marker = b[i + 1];
                    var length = b[i + 2] << 8 | b[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                        return (b[i + 7] << 8 | b[i + 8], b[i + 5] << 8 | b[i + 6]);
                    i += 2 + length;
                }
            }
            return (100, 100);
        }

        private static int BigEndian(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
    }
}
