// Stand-in for Syncfusion.DocIO (Word documents): opening plain text, Markdown and HTML as a document of
// headings, paragraphs, lists and tables, with bold and italic runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace Syncfusion.DocIO.DLS
{
    internal static class TextImport
    {
        internal static void ReadText(WordDocument doc, string text)
        {
            var section = (WSection)doc.AddSection();
            foreach (var line in text.Replace("\r\n", "\n").Split('\n'))
                section.AddParagraph().AppendText(line);
        }

        /// <summary>
        /// Only headings, pipe tables, bullet and numbered lists, rules and paragraphs with bold
        /// and italic runs are recognised here, and links and images stay as literal text, while
        /// DocIO's Markdown import turns them into hyperlinks and pictures.
        /// </summary>
        internal static void ReadMarkdown(WordDocument doc, string markdown)
        {
            var section = (WSection)doc.AddSection();
            var lines = markdown.Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                var line = lines[i].TrimEnd();
                Match m;
                if (line.Trim().Length == 0) continue;
                if ((m = Regex.Match(line, @"^(#{1,6})\s+(.*)$")).Success)
                {
                    var p = section.AddParagraph();
                    p.ApplyStyle(BuiltinStyle.Heading1 + (m.Groups[1].Length - 1));
                    AppendInline(p, m.Groups[2].Value.TrimEnd('#', ' '));
                }
                else if (line.TrimStart().StartsWith("|"))
                {
                    var rows = new List<string[]>();
                    for (; i < lines.Length && lines[i].TrimStart().StartsWith("|"); i++)
                    {
                        var cells = lines[i].Trim().Trim('|').Split('|').Select(c => c.Trim()).ToArray();
                        if (!cells.All(c => Regex.IsMatch(c, @"^:?-{2,}:?$"))) rows.Add(cells);
                    }
                    i--;
                    var table = section.AddTable();
                    table.ResetCells(rows.Count, rows.Max(r => r.Length));
                    for (int r = 0; r < rows.Count; r++)
                        for (int c = 0; c < rows[r].Length; c++)
                        {
                            var p = table[r, c].AddParagraph();
                            AppendInline(p, rows[r][c]);
                            if (r == 0) foreach (var t in p.ChildEntities.OfType<WTextRange>()) t.CharacterFormat.Bold = true;
                        }
                }
                else if ((m = Regex.Match(line, @"^(\s*)([-*+]|\d+[.)])\s+(.*)$")).Success)
                {
                    var p = section.AddParagraph();
                    p.ApplyStyle(BuiltinStyle.ListParagraph);
                    if (char.IsDigit(m.Groups[2].Value[0])) p.ListFormat.ApplyDefNumberedStyle();
                    else p.ListFormat.ApplyDefBulletStyle();
                    p.ListFormat.ListLevelNumber = m.Groups[1].Value.Length / 2;
                    AppendInline(p, m.Groups[3].Value);
                }
                else if (Regex.IsMatch(line, @"^\s*([-*_])(\s*\1){2,}\s*$"))
                {
                    ((WParagraph)section.AddParagraph()).ParagraphFormat.Borders.Bottom.BorderType = BorderStyle.Single;
                }
                else
                {
                    var p = section.AddParagraph();
                    var text = line.TrimStart('>', ' ');
                    // Lines of one paragraph are joined until a blank line or another block.
                    while (i + 1 < lines.Length && lines[i + 1].Trim().Length > 0 && !Regex.IsMatch(lines[i + 1], @"^(#{1,6}\s|\s*\||\s*([-*+]|\d+[.)])\s)"))
                        text += " " + lines[++i].Trim();
                    AppendInline(p, text);
                }
            }
        }

        /// <summary>**bold**, __bold__, *italic* and _italic_ runs.</summary>
        private static void AppendInline(IWParagraph p, string text)
        {
            foreach (Match m in Regex.Matches(text, @"(\*\*|__)(.+?)\1|(?<![\w*])([*_])(?!\s)(.+?)(?<!\s)\3(?![\w*])|[^*_]+|[*_]"))
            {
                if (m.Groups[2].Success) p.AppendText(m.Groups[2].Value).CharacterFormat.Bold = true;
                else if (m.Groups[4].Success) p.AppendText(m.Groups[4].Value).CharacterFormat.Italic = true;
                else p.AppendText(m.Value);
            }
            // Adjacent plain pieces read as one run.
            var runs = p.ChildEntities.OfType<WTextRange>().ToList();
            for (int i = runs.Count - 1; i > 0; i--)
                if (!runs[i].CharacterFormat.SetNames.Any() && !runs[i - 1].CharacterFormat.SetNames.Any())
                {
                    runs[i - 1].Text += runs[i].Text;
                    p.ChildEntities.Remove(runs[i]);
                }
        }

        /// <summary>
        /// Tags that Tag does not handle, such as a, u, img, span or font, are dropped here and
        /// only their text is kept, and style attributes are ignored, whereas DocIO's HTML import
        /// keeps hyperlinks, underline, images and inline CSS formatting.
        /// </summary>
        internal static void ReadHtml(WordDocument doc, string html)
        {
            var section = (WSection)doc.AddSection();
            var reader = new HtmlReader(section);
            foreach (Match m in Regex.Matches(html, @"<!--.*?-->|<(/?)([a-zA-Z][a-zA-Z0-9]*)[^>]*?(/?)>|[^<]+|<", RegexOptions.Singleline))
            {
                if (m.Value.StartsWith("<!--")) continue;
                if (m.Groups[2].Success) reader.Tag(m.Groups[2].Value.ToLowerInvariant(), m.Groups[1].Value == "/", m.Groups[3].Value == "/");
                else reader.Text(WebUtility.HtmlDecode(m.Value));
            }
        }

        private class HtmlReader
        {
            private readonly WSection _section;
            private IWParagraph _paragraph;
            private int _bold, _italic;
            private readonly Stack<(ListType Type, int Level)> _lists = new Stack<(ListType, int)>();
            private WTable _table;
            private readonly Stack<WTable> _tables = new Stack<WTable>();
            private WTableCell _cell;
            private bool _headerCell;

            public HtmlReader(WSection section) { _section = section; }

            private WTextBody Body => (WTextBody)_cell ?? _section.Body;

            private IWParagraph NewParagraph()
            {
                _paragraph = Body.AddParagraph();
                return _paragraph;
            }

            public void Tag(string name, bool closing, bool selfClosing)
            {
                switch (name)
                {
                    case "h1": case "h2": case "h3": case "h4": case "h5": case "h6":
                        if (closing) _paragraph = null;
                        else NewParagraph().ApplyStyle(BuiltinStyle.Heading1 + (name[1] - '1'));
                        break;
                    case "p": case "div": case "blockquote": case "section": case "article":
                        _paragraph = closing ? null : NewParagraph();
                        break;
                    case "br":
                        (_paragraph ?? NewParagraph()).AppendBreak(BreakType.LineBreak);
                        break;
                    case "hr":
                        ((WParagraph)NewParagraph()).ParagraphFormat.Borders.Bottom.BorderType = BorderStyle.Single;
                        _paragraph = null;
                        break;
                    case "b": case "strong":
                        _bold += closing ? -1 : 1;
                        break;
                    case "i": case "em":
                        _italic += closing ? -1 : 1;
                        break;
                    case "ul": case "ol":
                        if (closing) { if (_lists.Count > 0) _lists.Pop(); }
                        else _lists.Push((name == "ul" ? ListType.Bulleted : ListType.Numbered, _lists.Count));
                        _paragraph = null;
                        break;
                    case "li":
                        if (closing) { _paragraph = null; break; }
                        var p = NewParagraph();
                        p.ApplyStyle(BuiltinStyle.ListParagraph);
                        var (type, level) = _lists.Count > 0 ? _lists.Peek() : (ListType.Bulleted, 0);
                        if (type == ListType.Bulleted) p.ListFormat.ApplyDefBulletStyle(); else p.ListFormat.ApplyDefNumberedStyle();
                        p.ListFormat.ListLevelNumber = level;
                        break;
                    case "table":
                        if (closing)
                        {
                            _table = _tables.Count > 0 ? _tables.Pop() : null;
                            _cell = null;
                        }
                        else
                        {
                            if (_table != null) _tables.Push(_table);
                            _table = (WTable)Body.AddTable();
                        }
                        _paragraph = null;
                        break;
                    case "tr":
                        if (!closing && _table != null) _table.ChildEntities.Add(new WTableRow(_table.Document));
                        break;
                    // colspan and rowspan are ignored in this stub, so imported cells never merge,
                    // unlike DocIO, which merges them.
                    case "td": case "th":
                        if (closing) { _cell = null; _headerCell = false; _paragraph = null; break; }
                        if (_table == null) break;
                        if (_table.Rows.Count == 0) _table.ChildEntities.Add(new WTableRow(_table.Document));
                        _cell = _table.Rows.LastItem.AddCell(false);
                        _headerCell = name == "th";
                        _paragraph = null;
                        break;
                }
            }

            public void Text(string text)
            {
                if (_paragraph == null)
                {
                    if (text.Trim().Length == 0) return;
                    NewParagraph();
                    text = text.TrimStart();
                }
                text = Regex.Replace(text, @"\s+", " ");
                var range = _paragraph.AppendText(text);
                if (_bold > 0 || _headerCell) range.CharacterFormat.Bold = true;
                if (_italic > 0) range.CharacterFormat.Italic = true;
            }
        }
    }
}
