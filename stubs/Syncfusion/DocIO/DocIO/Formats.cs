// Stand-in for Syncfusion.DocIO (Word documents): formats, styles and enums that the callers set.
// A format remembers which values were set, so that a paragraph's own values override its style's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.Drawing;

namespace Syncfusion.DocIO
{
    /// <summary>
    /// Enums and format classes for Word documents. Each format keeps, under the calling property's
    /// name, only the values assigned to it, and its getters fall back to fixed defaults. Clone
    /// methods copy nested borders, paddings and margins so that copies do not share them with the
    /// original. StyleCollection finds styles by name or id and adds a built-in style with preset
    /// formatting the first time it is asked for.
    /// </summary>
    public enum FootnoteType { Footnote, Endnote }
    public enum ShapeHorizontalAlignment { None, Left, Center, Right, Inside, Outside }
    public enum ShapeVerticalAlignment { None, Top, Center, Bottom, Inside, Outside }
    public enum HorizontalOrigin { Margin, Page, Column, Character, LeftMargin, RightMargin, InsideMargin, OutsideMargin }
    public enum VerticalOrigin { Margin, Page, Paragraph, Line, TopMargin, BottomMargin, InsideMargin, OutsideMargin }
    public enum FieldType { FieldNone, FieldPage, FieldNumPages, FieldDate, FieldTOC, FieldHyperlink }
}

namespace Syncfusion.DocIO.DLS
{
    public enum BreakType { PageBreak, ColumnBreak, LineBreak, TextWrappingBreak }
    public enum SectionBreakCode { NoBreak, NewColumn, NewPage, EvenPage, Oddpage }
    public enum PageOrientation { Portrait, Landscape }
    public enum HorizontalAlignment { Left, Center, Right, Justify, Distribute }
    public enum VerticalAlignment { Top, Middle, Bottom }
    public enum TextWrappingStyle { Inline, TopAndBottom, Square, InFrontOfText, Behind, Through, Tight }
    public enum OutlineLevel { Level1, Level2, Level3, Level4, Level5, Level6, Level7, Level8, Level9, BodyText }
    public enum BorderStyle { None, Single, Thick, Double, Dot, DashSmallGap, DashLargeGap, Hairline, Cleared }
    public enum SubSuperScript { None, SuperScript, SubScript }
    public enum AutoFitType { FitToContent, FitToWindow, FixedColumnWidth }
    public enum CellMerge { None, Start, Continue }
    public enum RowAlignment { Left, Center, Right }
    public enum StyleType { ParagraphStyle, CharacterStyle, TableStyle, NumberingStyle, OtherStyle }

    public enum BuiltinStyle
    {
        Normal, Heading1, Heading2, Heading3, Heading4, Heading5, Heading6, Heading7, Heading8, Heading9,
        Title, Subtitle, Caption, ListParagraph, Quote, IntenseQuote, NoSpacing, ListBullet, ListNumber
    }

    /// <summary>Holds only the values that were set.</summary>
    public abstract class FormatBase
    {
        private Dictionary<string, object> _values = new Dictionary<string, object>();

        protected T Get<T>(T fallback, [System.Runtime.CompilerServices.CallerMemberName] string name = null) =>
            _values.TryGetValue(name, out var v) ? (T)v : fallback;

        protected void Set<T>(T value, [System.Runtime.CompilerServices.CallerMemberName] string name = null) => _values[name] = value;

        public bool Has(string name) => _values.ContainsKey(name);
        internal IEnumerable<string> SetNames => _values.Keys;

        /// <summary>Copies the values set here that are not set on the target.</summary>
        internal void FillIn(FormatBase target)
        {
            foreach (var pair in _values) target._values.TryAdd(pair.Key, pair.Value);
        }

        protected T CloneValues<T>(T copy) where T : FormatBase
        {
            copy._values = new Dictionary<string, object>(_values);
            return copy;
        }
    }

    public class WCharacterFormat : FormatBase
    {
        public string FontName { get => Get("Calibri"); set => Set(value); }
        public float FontSize { get => Get(11f); set => Set(value); }
        public bool Bold { get => Get(false); set => Set(value); }
        public bool Italic { get => Get(false); set => Set(value); }
        public bool AllCaps { get => Get(false); set => Set(value); }
        public Color TextColor { get => Get(Color.Empty); set => Set(value); }
        public float CharacterSpacing { get => Get(0f); set => Set(value); }
        public SubSuperScript SubSuperScript { get => Get(SubSuperScript.None); set => Set(value); }

        public WCharacterFormat Clone() => CloneValues(new WCharacterFormat());
    }

    public class WParagraphFormat : FormatBase
    {
        public HorizontalAlignment HorizontalAlignment { get => Get(HorizontalAlignment.Left); set => Set(value); }
        public float BeforeSpacing { get => Get(0f); set => Set(value); }
        public float AfterSpacing { get => Get(0f); set => Set(value); }
        public float LineSpacing { get => Get(12f); set => Set(value); }
        public float LeftIndent { get => Get(0f); set => Set(value); }
        public OutlineLevel OutlineLevel { get => Get(OutlineLevel.BodyText); set => Set(value); }
        public bool PageBreakBefore { get => Get(false); set => Set(value); }
        public Borders Borders { get; private set; } = new Borders();

        public WParagraphFormat Clone()
        {
            var copy = CloneValues(new WParagraphFormat());
            copy.Borders = Borders.Clone();
            return copy;
        }
    }

    public class Border
    {
        public BorderStyle BorderType { get; set; } = BorderStyle.None;
        public float LineWidth { get; set; } = 0.5f;
        public Color Color { get; set; } = Color.Black;
        public Border Clone() => (Border)MemberwiseClone();
    }

    public class Borders
    {
        public Border Top { get; private set; } = new Border();
        public Border Bottom { get; private set; } = new Border();
        public Border Left { get; private set; } = new Border();
        public Border Right { get; private set; } = new Border();
        public Border Horizontal { get; private set; } = new Border();
        public Border Vertical { get; private set; } = new Border();
        internal IEnumerable<(string Side, Border Border)> All =>
            new[] { ("top", Top), ("left", Left), ("bottom", Bottom), ("right", Right), ("insideH", Horizontal), ("insideV", Vertical) };

        /// <summary>Sets the style of all sides.</summary>
        public BorderStyle BorderType
        {
            get => Top.BorderType;
            set { foreach (var b in All) b.Border.BorderType = value; }
        }

        public float LineWidth
        {
            get => Top.LineWidth;
            set { foreach (var b in All) b.Border.LineWidth = value; }
        }

        public Color Color
        {
            get => Top.Color;
            set { foreach (var b in All) b.Border.Color = value; }
        }

        public Borders Clone() => new Borders
        {
            Top = Top.Clone(), Bottom = Bottom.Clone(), Left = Left.Clone(), Right = Right.Clone(),
            Horizontal = Horizontal.Clone(), Vertical = Vertical.Clone()
        };
    }

    public class Paddings
    {
        public float Left { get; set; }
        public float Right { get; set; }
        public float Top { get; set; }
        public float Bottom { get; set; }

        public float All
        {
            set { Left = Right = Top = Bottom = value; }
        }

        public Paddings Clone() => (Paddings)MemberwiseClone();
    }

    public class RowFormat
    {
        /// <summary>A new table has single lines around and between its cells.</summary>
        public RowFormat() { Borders.BorderType = BorderStyle.Single; }

        public Paddings Paddings { get; private set; } = new Paddings();
        public Borders Borders { get; private set; } = new Borders();
        public RowAlignment HorizontalAlignment { get; set; }
        public bool IsBreakAcrossPages { get; set; } = true;
        public float LeftIndent { get; set; }
        public Color BackColor { get; set; }

        public RowFormat Clone()
        {
            var copy = (RowFormat)MemberwiseClone();
            copy.Paddings = Paddings.Clone();
            copy.Borders = Borders.Clone();
            return copy;
        }
    }

    public class CellFormat
    {
        public VerticalAlignment VerticalAlignment { get; set; }
        public Color BackColor { get; set; }
        public CellMerge HorizontalMerge { get; set; }
        public CellMerge VerticalMerge { get; set; }
        public Paddings Paddings { get; private set; } = new Paddings();
        public Borders Borders { get; private set; } = new Borders();

        public CellFormat Clone()
        {
            var copy = (CellFormat)MemberwiseClone();
            copy.Paddings = Paddings.Clone();
            copy.Borders = Borders.Clone();
            return copy;
        }
    }

    public class MarginsF
    {
        public float Left { get; set; } = 72f;
        public float Right { get; set; } = 72f;
        public float Top { get; set; } = 72f;
        public float Bottom { get; set; } = 72f;

        public float All
        {
            get => Left;
            set { Left = Right = Top = Bottom = value; }
        }

        public MarginsF Clone() => (MarginsF)MemberwiseClone();
    }

    public class WPageSetup
    {
        private PageOrientation _orientation;

        /// <summary>Letter, in points.</summary>
        public Syncfusion.Drawing.SizeF PageSize { get; set; } = new Syncfusion.Drawing.SizeF(612f, 792f);
        public MarginsF Margins { get; private set; } = new MarginsF();
        public float HeaderDistance { get; set; } = 36f;
        public float FooterDistance { get; set; } = 36f;
        public bool DifferentFirstPage { get; set; }
        public int PageStartingNumber { get; set; }
        public bool RestartPageNumbering { get; set; }
        public float ClientWidth => PageSize.Width - Margins.Left - Margins.Right;

        /// <summary>Turning the page swaps its width and height, as in Word.</summary>
        public PageOrientation Orientation
        {
            get => _orientation;
            set
            {
                if (value != _orientation && (PageSize.Width > PageSize.Height) != (value == PageOrientation.Landscape))
                    PageSize = new Syncfusion.Drawing.SizeF(PageSize.Height, PageSize.Width);
                _orientation = value;
            }
        }

        public WPageSetup Clone()
        {
            var copy = (WPageSetup)MemberwiseClone();
            copy.Margins = Margins.Clone();
            return copy;
        }
    }

    /// <summary>Paper sizes, in points.</summary>
    public static class PageSize
    {
        public static readonly Syncfusion.Drawing.SizeF Letter = new Syncfusion.Drawing.SizeF(612f, 792f);
        public static readonly Syncfusion.Drawing.SizeF A4 = new Syncfusion.Drawing.SizeF(595.3f, 841.9f);
    }

    /// <summary>Bullet and numbered lists: the level and kind of list a paragraph belongs to.</summary>
    public class WListFormat
    {
        public ListType ListType { get; private set; } = ListType.NoList;
        public int ListLevelNumber { get; set; }

        /// <summary>
        /// Here the bullet and numbered calls only record the list type, while the library's
        /// methods also create a default list style and apply it to the paragraph.
        /// </summary>
        public void ApplyDefBulletStyle() => ListType = ListType.Bulleted;
        public void ApplyDefNumberedStyle() => ListType = ListType.Numbered;

        public WListFormat Clone() => (WListFormat)MemberwiseClone();
    }

    public enum ListType { NoList, Bulleted, Numbered }

    public interface IStyle
    {
        string Name { get; set; }
        StyleType StyleType { get; }
    }

    public interface IWParagraphStyle : IStyle
    {
        WCharacterFormat CharacterFormat { get; }
        WParagraphFormat ParagraphFormat { get; }
    }

    public abstract class Style : IStyle
    {
        protected Style(WordDocument document) { Document = document; }

        internal WordDocument Document { get; }
        public string Name { get; set; }
        /// <summary>The id under which the style is written (and was read).</summary>
        internal string StyleId { get; set; }
        public abstract StyleType StyleType { get; }
        public WCharacterFormat CharacterFormat { get; protected set; } = new WCharacterFormat();
        public string BaseStyleName { get; set; }

        internal abstract Style CloneTo(WordDocument document);
    }

    public class WParagraphStyle : Style, IWParagraphStyle
    {
        public WParagraphStyle(WordDocument document) : base(document) { }

        public override StyleType StyleType => StyleType.ParagraphStyle;
        public WParagraphFormat ParagraphFormat { get; private set; } = new WParagraphFormat();

        internal override Style CloneTo(WordDocument document) => new WParagraphStyle(document)
        {
            Name = Name, StyleId = StyleId, BaseStyleName = BaseStyleName, CharacterFormat = CharacterFormat.Clone(),
            ParagraphFormat = ParagraphFormat.Clone()
        };
    }

    public class WCharacterStyle : Style
    {
        public WCharacterStyle(WordDocument document) : base(document) { }

        public override StyleType StyleType => StyleType.CharacterStyle;

        internal override Style CloneTo(WordDocument document) => new WCharacterStyle(document)
        {
            Name = Name, StyleId = StyleId, BaseStyleName = BaseStyleName, CharacterFormat = CharacterFormat.Clone()
        };
    }

    public class StyleCollection : IEnumerable<Style>
    {
        private readonly List<Style> _styles = new List<Style>();
        private readonly WordDocument _document;

        internal StyleCollection(WordDocument document) { _document = document; }

        public int Count => _styles.Count;
        public IStyle this[int index] => _styles[index];

        public int Add(IStyle style)
        {
            _styles.Add((Style)style);
            return _styles.Count - 1;
        }


        public IStyle FindByName(string name) =>
            name == null ? null : _styles.FirstOrDefault(s => s.Name == name) ?? _styles.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

        public IStyle FindByName(string name, StyleType styleType) =>
            _styles.FirstOrDefault(s => s.StyleType == styleType && string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

        internal Style FindById(string id) => _styles.FirstOrDefault(s => s.StyleId == id);

        /// <summary>The built-in style, added with Word's default look the first time it is used.</summary>
        internal WParagraphStyle EnsureBuiltin(BuiltinStyle builtin)
        {
            var name = BuiltinName(builtin);
            if (FindByName(name) is WParagraphStyle found) return found;
            var style = new WParagraphStyle(_document) { Name = name };
            var level = builtin - BuiltinStyle.Heading1;
            if (level >= 0 && level < 9)
            {
                style.BaseStyleName = "Normal";
                style.CharacterFormat.FontName = "Calibri Light";
                style.CharacterFormat.FontSize = level switch { 0 => 16f, 1 => 13f, _ => 12f };
                style.CharacterFormat.Bold = true;
                style.CharacterFormat.TextColor = Color.FromArgb(47, 84, 150);
                style.ParagraphFormat.BeforeSpacing = 12f;
                style.ParagraphFormat.AfterSpacing = 6f;
                style.ParagraphFormat.OutlineLevel = (OutlineLevel)level;
            }
            else if (builtin == BuiltinStyle.Title)
                style.CharacterFormat.FontSize = 28f;
            else if (builtin == BuiltinStyle.Caption)
            {
                style.CharacterFormat.FontSize = 9f;
                style.CharacterFormat.Italic = true;
            }
            else if (builtin == BuiltinStyle.Normal)
                style.ParagraphFormat.AfterSpacing = 8f;
            Add(style);
            return style;
        }

        internal static string BuiltinName(BuiltinStyle builtin) => builtin switch
        {
            >= BuiltinStyle.Heading1 and <= BuiltinStyle.Heading9 => "Heading " + (builtin - BuiltinStyle.Heading1 + 1),
            BuiltinStyle.ListParagraph => "List Paragraph",
            BuiltinStyle.IntenseQuote => "Intense Quote",
            BuiltinStyle.NoSpacing => "No Spacing",
            BuiltinStyle.ListBullet => "List Bullet",
            BuiltinStyle.ListNumber => "List Number",
            _ => builtin.ToString()
        };

        public IEnumerator<Style> GetEnumerator() => _styles.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
