// Stand-in for Syncfusion.DocIO (Word documents): the document object model that the callers build and read.
// Saving and opening hand on to DocumentFormat.OpenXml (Docx.cs); ConvertToPDF to PDFsharp (DocIORenderer).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Syncfusion.DocIO
{
    /// <summary>
    /// Models a Word document in memory as a tree of sections, text bodies, paragraphs, tables,
    /// rows, cells and paragraph items, mirroring the Syncfusion DocIO object model that callers
    /// build and read. Each node knows its owner and its document. An EntityCollection sets the
    /// owner whenever an entity is added, and takes the entity out of any previous parent first.
    /// Moving an entity from another document re-points it and its children to this one, and copies
    /// over the named paragraph styles they use. The typed views (Paragraphs, Tables, Rows, Cells,
    /// Sections) filter one shared child list by type, so paragraphs and tables keep their mixed
    /// order. CloneTo builds a deep copy bound to a target document, and reading and writing are
    /// handed on to the Docx and TextImport readers and writers.
    /// </summary>
    public enum FormatType { Automatic, Doc, Docx, Dotx, Word2013, Html, Markdown, Txt }
}

namespace Syncfusion.DocIO.DLS
{
    public interface IEntity
    {
        Entity Owner { get; }
        WordDocument Document { get; }
    }

    public abstract class Entity : IEntity
    {
        protected Entity(WordDocument document) { Document = document; }

        public Entity Owner { get; internal set; }
        public WordDocument Document { get; internal set; }

        public Entity Clone() => CloneTo(Document);

        internal abstract Entity CloneTo(WordDocument document);
    }

    /// <summary>The children of a body, a paragraph or a row; adding an entity makes this collection's owner its owner.</summary>
    public class EntityCollection : IEnumerable<Entity>
    {
        private readonly List<Entity> _items = new List<Entity>();
        private readonly Entity _owner;

        internal EntityCollection(Entity owner) { _owner = owner; }

        public int Count => _items.Count;
        public Entity this[int index] => _items[index];

        public int Add(IEntity entity) { Insert(_items.Count, entity); return _items.Count - 1; }

        public void Insert(int index, IEntity entity)
        {
            var e = (Entity)entity;
            e.Owner?.ChildrenOf()?.Remove(e);
            e.Owner = _owner;
            if (e.Document != _owner.Document && _owner.Document != null) MoveTo(e, e.Document, _owner.Document);
            _items.Insert(index, e);
        }

        /// <summary>An entity from another document takes this one as its document, with the styles its paragraphs use.</summary>
        private static void MoveTo(Entity e, WordDocument from, WordDocument to)
        {
            e.Document = to;
            if (e is WParagraph p && p.OwnStyleName != null && to.Styles.FindByName(p.OwnStyleName) == null && from?.Styles.FindByName(p.OwnStyleName) is Style style)
                to.Styles.Add(style.CloneTo(to));
            if (e is WFootnote note) MoveTo(note.TextBody, from, to);
            foreach (var child in e.ChildrenOf() ?? Enumerable.Empty<Entity>()) MoveTo(child, from, to);
        }

        public int IndexOf(IEntity entity) => _items.IndexOf((Entity)entity);

        public void Remove(IEntity entity)
        {
            if (_items.Remove((Entity)entity)) ((Entity)entity).Owner = null;
        }

        public void RemoveAt(int index) => Remove(_items[index]);

        public void Clear()
        {
            foreach (var e in _items) e.Owner = null;
            _items.Clear();
        }

        public IEnumerator<Entity> GetEnumerator() => _items.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    internal static class EntityExtensions
    {
        internal static EntityCollection ChildrenOf(this Entity e) => e switch
        {
            WTextBody b => b.ChildEntities,
            WParagraph p => p.ChildEntities,
            WTableRow r => r.ChildEntities,
            WTable t => t.ChildEntities,
            _ => null
        };
    }

    /// <summary>A typed view over an entity collection (Paragraphs, Tables, Rows, Cells, Sections).</summary>
    public class EntityView<T> : IEnumerable<T> where T : Entity
    {
        private readonly EntityCollection _items;
        internal EntityView(EntityCollection items) { _items = items; }

        public int Count => _items.OfType<T>().Count();
        public T this[int index] => _items.OfType<T>().ElementAt(index);
        public T LastItem => _items.OfType<T>().LastOrDefault();
        public int Add(T item) => _items.Add(item);
        public void Insert(int index, T item) => _items.Insert(index < Count ? _items.IndexOf(this[index]) : _items.Count, item);
        public int IndexOf(T item) => _items.OfType<T>().ToList().IndexOf(item);
        public void Remove(T item) => _items.Remove(item);
        public void RemoveAt(int index) => _items.Remove(this[index]);
        public void Clear() { foreach (var item in this.ToList()) _items.Remove(item); }
        public IEnumerator<T> GetEnumerator() => _items.OfType<T>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class WParagraphCollection : EntityView<WParagraph>
    {
        internal WParagraphCollection(EntityCollection items) : base(items) { }
    }

    public class WTableCollection : EntityView<WTable>
    {
        internal WTableCollection(EntityCollection items) : base(items) { }
    }

    public class WSectionCollection : EntityView<WSection>
    {
        internal WSectionCollection(EntityCollection items) : base(items) { }
    }

    public class WRowCollection : EntityView<WTableRow>
    {
        internal WRowCollection(EntityCollection items) : base(items) { }
    }

    public class WCellCollection : EntityView<WTableCell>
    {
        internal WCellCollection(EntityCollection items) : base(items) { }
    }

    public class WordDocument : Entity, IDisposable
    {
        private readonly EntityCollection _sections;

        public WordDocument() : base(null)
        {
            Document = this;
            _sections = new EntityCollection(this);
            Sections = new WSectionCollection(_sections);
            Styles = new StyleCollection(this);
        }

        /// <summary>Opens a .docx (Automatic and Docx), an HTML fragment or Markdown text.</summary>
        public WordDocument(Stream stream, FormatType formatType) : this()
        {
            Open(stream, formatType);
        }

        public WordDocument(string fileName) : this()
        {
            using var stream = File.OpenRead(fileName);
            Open(stream, FormatType.Automatic);
        }

        public WSectionCollection Sections { get; }
        public StyleCollection Styles { get; }
        public EntityCollection ChildEntities => _sections;
        public WSection LastSection => Sections.LastItem;

        internal List<TableOfContent> TablesOfContents => AllParagraphs().SelectMany(p => p.ChildEntities.OfType<TableOfContent>()).ToList();

        public IWSection AddSection()
        {
            var section = new WSection(this);
            _sections.Add(section);
            return section;
        }

        public IWParagraphStyle AddParagraphStyle(string name)
        {
            var style = new WParagraphStyle(this) { Name = name };
            Styles.Add(style);
            return style;
        }

        public void Open(Stream stream, FormatType formatType)
        {
            switch (formatType)
            {
                case FormatType.Html:
                    TextImport.ReadHtml(this, new StreamReader(stream).ReadToEnd());
                    break;
                case FormatType.Markdown:
                    TextImport.ReadMarkdown(this, new StreamReader(stream).ReadToEnd());
                    break;
                case FormatType.Txt:
                    TextImport.ReadText(this, new StreamReader(stream).ReadToEnd());
                    break;
                // Doc, Dotx, Word2013 and Automatic all land here and are read as .docx. DocIO, by
                // contrast, also reads binary .doc files and detects the format for Automatic.
                default:
                    Docx.Read(this, stream);
                    break;
            }
        }

        public void Save(Stream stream, FormatType formatType)
        {
            // Only Docx, Automatic and Word2013 are written. Every other format throws, whereas
            // DocIO can also save Doc, Html and Txt.
            if (formatType != FormatType.Docx && formatType != FormatType.Automatic && formatType != FormatType.Word2013)
                throw new NotSupportedException("This stand-in saves only .docx: " + formatType);
            // Saving over the stream that the document was read from replaces its content.
            if (stream.CanSeek) { stream.Position = 0; stream.SetLength(0); }
            Docx.Write(this, stream);
        }

        public void Save(string fileName, FormatType formatType = FormatType.Docx)
        {
            using var stream = File.Create(fileName);
            Save(stream, formatType);
        }

        public void UpdateTableOfContents()
        {
            // Each table of contents only refreshes its Entries list from heading paragraphs
            // directly in section bodies. No entry paragraphs are written into the document,
            // whereas DocIO rebuilds the table of contents content itself.
            foreach (var toc in TablesOfContents) toc.Update();
        }

        /// <summary>Field results (page numbers) are worked out when the document is drawn, so there is nothing to refresh here.</summary>
        public void UpdateDocumentFields() { }

        /// <summary>The stand-in keeps no document statistics, so there is nothing to count here.</summary>
        public void UpdateWordCount() { }

        /// <summary>
        /// Both methods do nothing here, while DocIO's Close and Dispose release the resources the
        /// document holds.
        /// </summary>
        public void Close() { }
        public void Dispose() { }

        internal IEnumerable<WParagraph> AllParagraphs() => Sections.SelectMany(s => s.Body.AllParagraphs());

        internal override Entity CloneTo(WordDocument document)
        {
            var copy = new WordDocument();
            foreach (var style in Styles) copy.Styles.Add((Style)style.CloneTo(copy));
            foreach (var section in Sections) copy._sections.Add(section.CloneTo(copy));
            return copy;
        }

        public new WordDocument Clone() => (WordDocument)CloneTo(this);
    }

    public interface IWSection : IEntity
    {
        WTextBody Body { get; }
        WPageSetup PageSetup { get; }
        WHeadersFooters HeadersFooters { get; }
        SectionBreakCode BreakCode { get; set; }
        WParagraphCollection Paragraphs { get; }
        WTableCollection Tables { get; }
        IWParagraph AddParagraph();
        IWTable AddTable();
    }

    public class WSection : Entity, IWSection
    {
        public WSection(WordDocument document) : base(document)
        {
            Body = new WTextBody(Document) { Owner = this };
            HeadersFooters = new WHeadersFooters(this);
        }

        public WTextBody Body { get; private set; }
        public WPageSetup PageSetup { get; private set; } = new WPageSetup();
        public WHeadersFooters HeadersFooters { get; private set; }
        public SectionBreakCode BreakCode { get; set; } = SectionBreakCode.NewPage;
        public WParagraphCollection Paragraphs => Body.Paragraphs;
        public WTableCollection Tables => Body.Tables;
        public EntityCollection ChildEntities => Body.ChildEntities;

        public IWParagraph AddParagraph() => Body.AddParagraph();
        public IWTable AddTable() => Body.AddTable();

        internal override Entity CloneTo(WordDocument document)
        {
            var copy = new WSection(document) { BreakCode = BreakCode, PageSetup = PageSetup.Clone() };
            copy.Body = (WTextBody)Body.CloneTo(document);
            copy.Body.Owner = copy;
            copy.HeadersFooters = HeadersFooters.CloneTo(copy);
            return copy;
        }

        public new WSection Clone() => (WSection)CloneTo(Document);
    }

    public class WTextBody : Entity
    {
        public WTextBody(WordDocument document) : base(document)
        {
            ChildEntities = new EntityCollection(this);
            Paragraphs = new WParagraphCollection(ChildEntities);
            Tables = new WTableCollection(ChildEntities);
        }

        public EntityCollection ChildEntities { get; }
        public WParagraphCollection Paragraphs { get; }
        public WTableCollection Tables { get; }

        public IWParagraph AddParagraph()
        {
            var paragraph = new WParagraph(Document);
            ChildEntities.Add(paragraph);
            return paragraph;
        }

        public IWTable AddTable()
        {
            var table = new WTable(Document);
            ChildEntities.Add(table);
            return table;
        }

        internal IEnumerable<WParagraph> AllParagraphs()
        {
            foreach (var item in ChildEntities)
            {
                if (item is WParagraph p) yield return p;
                else if (item is WTable t)
                    foreach (var cell in t.Rows.SelectMany(r => r.Cells))
                        foreach (var cp in cell.AllParagraphs()) yield return cp;
            }
        }

        internal void CopyChildrenTo(WTextBody copy, WordDocument document)
        {
            foreach (var item in ChildEntities) copy.ChildEntities.Add(item.CloneTo(document));
        }

        internal override Entity CloneTo(WordDocument document)
        {
            var copy = new WTextBody(document);
            CopyChildrenTo(copy, document);
            return copy;
        }
    }

    public enum HeaderFooterType { EvenHeader, OddHeader, EvenFooter, OddFooter, FirstPageHeader, FirstPageFooter }

    public class HeaderFooter : WTextBody
    {
        internal HeaderFooter(WordDocument document, HeaderFooterType type) : base(document) { Type = type; }

        public HeaderFooterType Type { get; }

        internal override Entity CloneTo(WordDocument document)
        {
            var copy = new HeaderFooter(document, Type);
            CopyChildrenTo(copy, document);
            return copy;
        }
    }

    public class WHeadersFooters
    {
        private readonly Dictionary<HeaderFooterType, HeaderFooter> _items = new Dictionary<HeaderFooterType, HeaderFooter>();

        internal WHeadersFooters(WSection section)
        {
            foreach (HeaderFooterType type in Enum.GetValues(typeof(HeaderFooterType)))
                _items[type] = new HeaderFooter(section.Document, type) { Owner = section };
        }

        public HeaderFooter this[HeaderFooterType type] => _items[type];
        public HeaderFooter Header => OddHeader;
        public HeaderFooter Footer => OddFooter;
        public HeaderFooter OddHeader => _items[HeaderFooterType.OddHeader];
        public HeaderFooter OddFooter => _items[HeaderFooterType.OddFooter];
        public HeaderFooter EvenHeader => _items[HeaderFooterType.EvenHeader];
        public HeaderFooter EvenFooter => _items[HeaderFooterType.EvenFooter];
        public HeaderFooter FirstPageHeader => _items[HeaderFooterType.FirstPageHeader];
        public HeaderFooter FirstPageFooter => _items[HeaderFooterType.FirstPageFooter];

        internal WHeadersFooters CloneTo(WSection section)
        {
            var copy = new WHeadersFooters(section);
            foreach (var pair in _items)
            {
                var hf = (HeaderFooter)pair.Value.CloneTo(section.Document);
                hf.Owner = section;
                copy._items[pair.Key] = hf;
            }
            return copy;
        }
    }

    public abstract class TextBodyItem : Entity
    {
        protected TextBodyItem(WordDocument document) : base(document) { }

        public WTextBody OwnerTextBody => Owner as WTextBody;
    }

    public interface IWParagraph : IEntity
    {
        string Text { get; set; }
        string StyleName { get; }
        EntityCollection ChildEntities { get; }
        WParagraphFormat ParagraphFormat { get; }
        WListFormat ListFormat { get; }
        IWTextRange AppendText(string text);
        IWPicture AppendPicture(Stream imageStream);
        IWPicture AppendPicture(byte[] imageBytes);
        Break AppendBreak(BreakType breakType);
        IWField AppendField(string fieldName, FieldType fieldType);
        IWFootnote AppendFootnote(FootnoteType type);
        TableOfContent AppendTOC(int lowerHeadingLevel, int upperHeadingLevel);
        void ApplyStyle(string styleName);
        void ApplyStyle(BuiltinStyle builtinStyle);
    }

    public class WParagraph : TextBodyItem, IWParagraph
    {
        public WParagraph(WordDocument document) : base(document)
        {
            ChildEntities = new EntityCollection(this);
        }

        public EntityCollection ChildEntities { get; }
        public WParagraphFormat ParagraphFormat { get; private set; } = new WParagraphFormat();
        public WListFormat ListFormat { get; private set; } = new WListFormat();
        /// <summary>The name of the paragraph's style; Normal when none is applied.</summary>
        public string StyleName
        {
            get => OwnStyleName ?? "Normal";
            internal set => OwnStyleName = value;
        }

        internal string OwnStyleName { get; private set; }

        /// <summary>The text of the paragraph's text ranges (and line breaks); setting it replaces them.</summary>
        public string Text
        {
            get => string.Concat(ChildEntities.Select(e => e switch
            {
                WTextRange t => t.Text,
                Break { BreakType: BreakType.LineBreak } => "\v",
                _ => ""
            }));
            set
            {
                foreach (var item in ChildEntities.Where(e => e is WTextRange).ToList()) ChildEntities.Remove(item);
                ChildEntities.Insert(0, new WTextRange(Document) { Text = value });
            }
        }

        public IWTextRange AppendText(string text)
        {
            var range = new WTextRange(Document) { Text = text };
            ChildEntities.Add(range);
            return range;
        }

        public IWPicture AppendPicture(Stream imageStream)
        {
            using var buffer = new MemoryStream();
            imageStream.CopyTo(buffer);
            return AppendPicture(buffer.ToArray());
        }

        public IWPicture AppendPicture(byte[] imageBytes)
        {
            var picture = new WPicture(Document);
            picture.LoadImage(imageBytes);
            ChildEntities.Add(picture);
            return picture;
        }

        public Break AppendBreak(BreakType breakType)
        {
            var br = new Break(Document, breakType);
            ChildEntities.Add(br);
            return br;
        }

        public IWField AppendField(string fieldName, FieldType fieldType)
        {
            var field = new WField(Document) { FieldType = fieldType, FieldName = fieldName };
            ChildEntities.Add(field);
            return field;
        }

        public IWFootnote AppendFootnote(FootnoteType type)
        {
            var footnote = new WFootnote(Document) { FootnoteType = type };
            ChildEntities.Add(footnote);
            return footnote;
        }

        public TableOfContent AppendTOC(int lowerHeadingLevel, int upperHeadingLevel)
        {
            var toc = new TableOfContent(Document) { LowerHeadingLevel = lowerHeadingLevel, UpperHeadingLevel = upperHeadingLevel };
            ChildEntities.Add(toc);
            return toc;
        }

        public void ApplyStyle(string styleName) => StyleName = styleName;

        public void ApplyStyle(BuiltinStyle builtinStyle)
        {
            StyleName = Document.Styles.EnsureBuiltin(builtinStyle).Name;
        }

        internal override Entity CloneTo(WordDocument document)
        {
            var copy = new WParagraph(document)
            {
                OwnStyleName = OwnStyleName,
                ParagraphFormat = ParagraphFormat.Clone(),
                ListFormat = ListFormat.Clone()
            };
            foreach (var item in ChildEntities) copy.ChildEntities.Add(item.CloneTo(document));
            return copy;
        }
    }

    public abstract class ParagraphItem : Entity
    {
        protected ParagraphItem(WordDocument document) : base(document) { }

    }

    public interface IWTextRange : IEntity
    {
        string Text { get; set; }
        WCharacterFormat CharacterFormat { get; }
    }

    public class WTextRange : ParagraphItem, IWTextRange
    {
        public WTextRange(WordDocument document) : base(document) { }

        public string Text { get; set; } = "";
        public WCharacterFormat CharacterFormat { get; private set; } = new WCharacterFormat();

        internal override Entity CloneTo(WordDocument document) =>
            new WTextRange(document) { Text = Text, CharacterFormat = CharacterFormat.Clone() };
    }

    public class Break : ParagraphItem
    {
        public Break(WordDocument document, BreakType breakType) : base(document) { BreakType = breakType; }

        public BreakType BreakType { get; }

        internal override Entity CloneTo(WordDocument document) => new Break(document, BreakType);
    }

    public interface IWField : IWTextRange
    {
        FieldType FieldType { get; }
    }

    /// <summary>A field (page number, page count) with its last result as text.</summary>
    public class WField : WTextRange, IWField
    {
        public WField(WordDocument document) : base(document) { }

        public FieldType FieldType { get; set; }
        public string FieldName { get; set; }
        public string FieldCode => FieldType switch
        {
            FieldType.FieldPage => "PAGE",
            FieldType.FieldNumPages => "NUMPAGES",
            _ => FieldName ?? ""
        };

        internal override Entity CloneTo(WordDocument document) =>
            new WField(document) { FieldType = FieldType, FieldName = FieldName, Text = Text };
    }

    public interface IWFootnote : IEntity
    {
        WTextBody TextBody { get; }
        FootnoteType FootnoteType { get; set; }
    }

    public class WFootnote : ParagraphItem, IWFootnote
    {
        public WFootnote(WordDocument document) : base(document)
        {
            TextBody = new WTextBody(document) { Owner = this };
        }

        public WTextBody TextBody { get; private set; }
        public FootnoteType FootnoteType { get; set; }

        internal override Entity CloneTo(WordDocument document)
        {
            var copy = new WFootnote(document) { FootnoteType = FootnoteType };
            TextBody.CopyChildrenTo(copy.TextBody, document);
            return copy;
        }
    }

    /// <summary>A table of contents field; UpdateTableOfContents fills its entries from the headings.</summary>
    public class TableOfContent : ParagraphItem
    {
        public TableOfContent(WordDocument document) : base(document) { }

        public int LowerHeadingLevel { get; set; } = 1;
        public int UpperHeadingLevel { get; set; } = 3;

        /// <summary>Heading level and text of each entry, as of the last update.</summary>
        public List<(int Level, string Text)> Entries { get; } = new List<(int, string)>();

        internal void Update()
        {
            Entries.Clear();
            foreach (var p in Document.Sections.SelectMany(s => s.Body.Paragraphs))
            {
                var level = p.HeadingLevel();
                if (level >= LowerHeadingLevel && level <= UpperHeadingLevel && p.Text.Trim().Length > 0)
                    Entries.Add((level, p.Text.Trim()));
            }
        }

        internal override Entity CloneTo(WordDocument document)
        {
            var copy = new TableOfContent(document) { LowerHeadingLevel = LowerHeadingLevel, UpperHeadingLevel = UpperHeadingLevel };
            copy.Entries.AddRange(Entries);
            return copy;
        }
    }

    public interface IWPicture : IEntity
    {
        float Width { get; set; }
        float Height { get; set; }
        float WidthScale { get; set; }
        float HeightScale { get; set; }
        TextWrappingStyle TextWrappingStyle { get; set; }
        ShapeHorizontalAlignment HorizontalAlignment { get; set; }
        ShapeVerticalAlignment VerticalAlignment { get; set; }
        HorizontalOrigin HorizontalOrigin { get; set; }
        VerticalOrigin VerticalOrigin { get; set; }
        float HorizontalPosition { get; set; }
        float VerticalPosition { get; set; }
        byte[] ImageBytes { get; }
    }

    public class WPicture : ParagraphItem, IWPicture
    {
        private float _width, _height;

        public WPicture(WordDocument document) : base(document) { }

        public byte[] ImageBytes { get; private set; } = Array.Empty<byte>();
        /// <summary>Size of the image itself, in points (96 pixels an inch).</summary>
        public SizeFPoints Size { get; private set; }

        public float Width { get => _width; set => _width = value; }
        public float Height { get => _height; set => _height = value; }

        public float WidthScale
        {
            get => Size.Width > 0 ? _width * 100f / Size.Width : 100f;
            set => _width = Size.Width * value / 100f;
        }

        public float HeightScale
        {
            get => Size.Height > 0 ? _height * 100f / Size.Height : 100f;
            set => _height = Size.Height * value / 100f;
        }

        public TextWrappingStyle TextWrappingStyle { get; set; } = TextWrappingStyle.Inline;
        public ShapeHorizontalAlignment HorizontalAlignment { get; set; }
        public ShapeVerticalAlignment VerticalAlignment { get; set; }
        public HorizontalOrigin HorizontalOrigin { get; set; }
        public VerticalOrigin VerticalOrigin { get; set; }
        public float HorizontalPosition { get; set; }
        public float VerticalPosition { get; set; }

        public void LoadImage(byte[] imageBytes)
        {
            ImageBytes = imageBytes;
            var (w, h) = ImageInfo.PixelSize(imageBytes);
            Size = new SizeFPoints(w * 0.75f, h * 0.75f);
            _width = Size.Width;
            _height = Size.Height;
        }

        internal override Entity CloneTo(WordDocument document) => new WPicture(document)
        {
            ImageBytes = ImageBytes, Size = Size, _width = _width, _height = _height, TextWrappingStyle = TextWrappingStyle,
            HorizontalAlignment = HorizontalAlignment, VerticalAlignment = VerticalAlignment, HorizontalOrigin = HorizontalOrigin,
            VerticalOrigin = VerticalOrigin, HorizontalPosition = HorizontalPosition, VerticalPosition = VerticalPosition
        };
    }

    public readonly record struct SizeFPoints(float Width, float Height);

    public interface IWTable : IEntity
    {
        WRowCollection Rows { get; }
        WTableCell this[int row, int column] { get; }
        RowFormat TableFormat { get; }
        void ResetCells(int rows, int columns);
        void AutoFit(AutoFitType autoFitType);
        void ApplyHorizontalMerge(int rowIndex, int startCellIndex, int endCellIndex);
        void ApplyVerticalMerge(int columnIndex, int startRowIndex, int endRowIndex);
    }

    public class WTable : TextBodyItem, IWTable
    {
        public WTable(WordDocument document) : base(document)
        {
            ChildEntities = new EntityCollection(this);
            Rows = new WRowCollection(ChildEntities);
        }

        public EntityCollection ChildEntities { get; }
        public WRowCollection Rows { get; }
        public WTableCell this[int row, int column] => Rows[row].Cells[column];
        public RowFormat TableFormat { get; private set; } = new RowFormat();
        public AutoFitType? AutoFitBehavior { get; private set; }

        public void ResetCells(int rows, int columns)
        {
            ChildEntities.Clear();
            for (int r = 0; r < rows; r++)
            {
                var row = new WTableRow(Document);
                for (int c = 0; c < columns; c++) row.AddCell(false);
                ChildEntities.Add(row);
            }
        }

        public void AutoFit(AutoFitType autoFitType) => AutoFitBehavior = autoFitType;

        /// <summary>Joins the cells of a row from the start to the end cell; the first keeps its content.</summary>
        public void ApplyHorizontalMerge(int rowIndex, int startCellIndex, int endCellIndex)
        {
            for (int c = startCellIndex; c <= endCellIndex; c++)
                this[rowIndex, c].CellFormat.HorizontalMerge = c == startCellIndex ? CellMerge.Start : CellMerge.Continue;
        }

        /// <summary>Joins the cells of a column from the start to the end row; the first keeps its content.</summary>
        public void ApplyVerticalMerge(int columnIndex, int startRowIndex, int endRowIndex)
        {
            for (int r = startRowIndex; r <= endRowIndex; r++)
                this[r, columnIndex].CellFormat.VerticalMerge = r == startRowIndex ? CellMerge.Start : CellMerge.Continue;
        }

        internal override Entity CloneTo(WordDocument document)
        {
            var copy = new WTable(document) { TableFormat = TableFormat.Clone(), AutoFitBehavior = AutoFitBehavior };
            foreach (var row in ChildEntities) copy.ChildEntities.Add(row.CloneTo(document));
            return copy;
        }
    }

    public class WTableRow : Entity
    {
        public WTableRow(WordDocument document) : base(document)
        {
            ChildEntities = new EntityCollection(this);
            Cells = new WCellCollection(ChildEntities);
        }

        public EntityCollection ChildEntities { get; }
        public WCellCollection Cells { get; }
        public RowFormat RowFormat { get; private set; } = new RowFormat();
        public float Height { get; set; }

        public WTableCell AddCell(bool isCopyFormat = true)
        {
            var cell = new WTableCell(Document);
            if (isCopyFormat && Cells.LastItem is WTableCell last) cell.CellFormat = last.CellFormat.Clone();
            ChildEntities.Add(cell);
            return cell;
        }

        internal override Entity CloneTo(WordDocument document)
        {
            var copy = new WTableRow(document) { RowFormat = RowFormat.Clone(), Height = Height };
            foreach (var cell in ChildEntities) copy.ChildEntities.Add(cell.CloneTo(document));
            return copy;
        }
    }

    public class WTableCell : WTextBody
    {
        public WTableCell(WordDocument document) : base(document) { }

        public CellFormat CellFormat { get; internal set; } = new CellFormat();
        public float Width { get; set; }

        internal override Entity CloneTo(WordDocument document)
        {
            var copy = new WTableCell(document) { CellFormat = CellFormat.Clone(), Width = Width };
            CopyChildrenTo(copy, document);
            return copy;
        }
    }

    internal static class ParagraphHeadings
    {
        /// <summary>Outline level of a paragraph (1-9) from its own format or its style; 0 for body text.</summary>
        internal static int HeadingLevel(this WParagraph p)
        {
            if (p.ParagraphFormat.Has(nameof(WParagraphFormat.OutlineLevel)) && p.ParagraphFormat.OutlineLevel != OutlineLevel.BodyText)
                return (int)p.ParagraphFormat.OutlineLevel + 1;
            var style = p.Document?.Styles.FindByName(p.StyleName) as WParagraphStyle;
            if (style != null && style.ParagraphFormat.OutlineLevel != OutlineLevel.BodyText) return (int)style.ParagraphFormat.OutlineLevel + 1;
            var name = (p.StyleName ?? "").Replace(" ", "");
            return name.StartsWith("Heading", StringComparison.OrdinalIgnoreCase) && int.TryParse(name.Substring(7), out var n) ? n : 0;
        }
    }
}
