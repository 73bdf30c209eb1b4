/*
 * Keeps and measures the data-cursor result table: a chart node with appearance settings (fill,
 * border, padding, two fonts, text color, rotation) and a list of cells, one per source node, each
 * holding a header and titled rows of value strings. Callers fill the cells through SetRow or
 * empty them with ResetCells, then call MeasureString with a rendering engine to compute row
 * heights, widths and the overall m_tableSize. The fill, border and font setters dispose the
 * object they replace, and Dispose releases the ones still held. After deserialization the
 * non-serialized shared fonts, render color and cell list are rebuilt.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using Arction.WinForms.Charting;
using System.Runtime.Serialization;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.TypeConverters;
using System.Collections.Generic;

namespace Arction.WinForms.Charting.DataCursor
{
    [Serializable]
    [TypeConverterAttribute(typeof(GeneralTypeConverter))]
    [Description("Result table showing information about the closest data value to the mouse cursor.")]
    public class ResultTable : ChartNode
    {
        [Description("Result table background fill.")]
        public Fill Background
        {
            get
            {
                return m_backGround;
            }
            // Goes through SetBackground, so the previous fill is disposed unless the same
            // instance is assigned again; xvryd is called even when nothing changed.
            set
            {
                SetBackground(value);
                xvryd(this, this, 0, "");
            }
        }

        [Description("Border options for the result table.")]
        public Border Border
        {
            get
            {
                return m_border;
            }
            // Same ownership rule as Background: a different Border instance causes the old one to
            // be disposed first.
            set
            {
                SetBorder(value);
                xvryd(this, this, 0, "");
            }
        }

        /// <summary>
        /// Padding is the empty space between the border and internal visuals.
        /// </summary>
        [Description("Padding is the empty space between the border and internal visuals.")]
        public System.Windows.Forms.Padding Padding
        {
            get
            {
                return this.m_padding;
            }
            set
            {
                SetPadding(value);
                xvryd(this, this, 0, "");
            }
        }

        [Description("Title text font.")]
        public Font TitleFont
        {
            get
            {
                return this.m_titleFont;
            }
            // The shared font is derived from the new Font in SetFont, so the measuring code picks
            // up the change on its next MeasureString call.
            set
            {
                SetFont(value, ref this.m_titleFont, ref this.m_titleSharedFont);
                xvryd(this, this, 0, "");
            }
        }

        [Description("Data row font.")]
        public Font DataRowFont
        {
            get
            {
                return this.m_dataRowFont;
            }
            set
            {
                SetFont(value, ref this.m_dataRowFont, ref this.m_dataRowSharedFont);
                xvryd(this, this, 0, "");
            }
        }

        /// <summary>
        /// Rotation angle in degrees.
        /// The rotation is done around the element's closest corner point.
        /// </summary>
        [Description("Rotation angle in degrees. The rotation is done around the element's closest corner point.")]
        public double RotateAngle
        {
            get
            {
                return m_dRotateAngle;
            }
            // Unlike Background or Padding, xvryd is only called when the angle actually differs.
            set
            {
                if (value != m_dRotateAngle)
                {
                    m_dRotateAngle = value;
                    xvryd(this, this, 0, "");
                }
            }
        }

        /// <summary>
        /// Uses series title color instead of TextColor in the texts.
        /// </summary>
        [Description("When enabled, uses series title color instead of TextColor property in the texts.")]
        public bool UseSeriesTitleColor
        {
            get
            {
                return m_bUseSeriesTitleColor;
            }
            set
            {
                if (value != m_bUseSeriesTitleColor)
                {
                    m_bUseSeriesTitleColor = value;
                    xvryd(this, this, 0, "");
                }
            }
        }

        [Description("Text color.")]
        public Color TextColor
        {
            get
            {
                return m_textColorUI;
            }
            // SetTextColor also refreshes the render-side copy m_textColor; an equal color skips
            // both the update and xvryd.
            set
            {
                if (value != m_textColorUI)
                {
                    SetTextColor(value);
                    xvryd(this, this, 0, "");
                }
            }
        }

        internal Fill m_backGround = null;
        internal Border m_border = null;
        internal Padding m_padding;
        internal Font m_titleFont;
        internal double m_dRotateAngle = 0.0;
        internal bool m_bUseSeriesTitleColor;
        internal Color m_textColorUI;
        /// <summary>
        /// Render-side copy of m_textColorUI; it is not serialized and is recreated from the UI
        /// color in OnDeserialized.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_textColor;
        internal Font m_dataRowFont;
        [NonSerialized]
        internal SharedFont m_titleSharedFont;
        [NonSerialized]
        internal SharedFont m_dataRowSharedFont;
        /// <summary>
        /// Per-source content of the table, built by SetRow and read by MeasureString; not
        /// serialized, so it is empty again after deserialization.
        /// </summary>
        [NonSerialized]
        internal List<CellInfo> m_cells;
        /// <summary>
        /// Written only by MeasureString and includes padding plus fixed margins; it is not
        /// serialized and stays at its default until the next MeasureString after deserialization.
        /// </summary>
        [NonSerialized]
        internal SizeFloat m_tableSize;
        public ResultTable() : this(null)
        {
        }
        public ResultTable(IChartNode owner) : base(owner)
        {
            InitializeDefaults();
        }
        /// <summary>
        /// The old fill is disposed only when it is a different object, so reassigning the current
        /// fill does not dispose the instance being kept.
        /// </summary>
        internal void SetBackground(Fill fBackground)
        {
            if (m_backGround != null && (object)m_backGround != (object)fBackground)
            {
                m_backGround.Dispose();
            }
            m_backGround = fBackground;
        }

        internal void SetBorder(Border fBorder)
        {
            if (m_border != null && (object)m_border != (object)fBorder)
            {
                m_border.Dispose();
            }
            m_border = fBorder;
        }

        internal void SetPadding(Padding vPadding)
        {
            m_padding = vPadding;
        }

        /// <summary>
        /// Disposes the previously stored font when replaced by another object, then stores the new
        /// font and derives its shared font with xcxgb. Both refs point at one of the two font
        /// field pairs.
        /// </summary>
        internal void SetFont(Font newFont, ref Font storedFont, ref SharedFont sharedFont)
        {
            if (storedFont != null && (object)storedFont != (object)newFont)
            {
                storedFont.Dispose();
            }
            storedFont = newFont;
            sharedFont = storedFont.xcxgb();
        }

        internal void SetTextColor(Color clrTextColor)
        {
            m_textColorUI = clrTextColor;
            m_textColor = m_textColorUI.xcxbf();
        }

        /// <summary>
        /// Defaults: a solid color-only background, a border of width 2 whose style is None,
        /// padding 2 on every side, title and data-row fonts built from shared fonts, and the
        /// default text color. ChartTools.wxpne receives each render-side and UI-side color field
        /// by reference.
        /// </summary>
        private void InitializeDefaults()
        {
            m_backGround = new Fill(this);
            ChartTools.wxpne(ref m_backGround.qqfef, DefaultColors.DataCursorTableBack.xcxbf(), ref m_backGround.m_colorUI);
            m_backGround.m_enumStyle = RectFillStyle.ColorOnly;
            m_backGround.m_enumGradientFillType = GradientFill.Solid;

            m_border = new Border(this);
            m_border.m_dWidth = 2.0;
            m_border.m_style = BorderType.None;
            ChartTools.wxpne(ref m_border.qqfdz, DefaultColors.DataCursorTableBorder1.xcxbf(), ref m_border.m_color1UI);
            ChartTools.wxpne(ref m_border.qqfea, DefaultColors.DataCursorTableBorder2.xcxbf(), ref m_border.m_color2UI);
            m_padding = new System.Windows.Forms.Padding(2);

            this.m_titleSharedFont = eexeb.gknja(eexea.rdaln);
            m_titleFont = this.m_titleSharedFont.xcxgd(this);

            this.m_dataRowSharedFont = eexeb.gknja(eexea.rdalo);
            m_dataRowFont = this.m_dataRowSharedFont.xcxgd(this);

            this.m_cells = new List<CellInfo>();

            ChartTools.wxpne(ref this.m_textColor, DefaultColors.DataCursorTableText.xcxbf(), ref m_textColorUI);

            InitializeInternals();
        }

        private void InitializeInternals()
        {
        }

        /// <summary>
        /// Only PropertyChangeType.ViewChanged reaches the background (laajj); every other change
        /// type is ignored here.
        /// </summary>
        internal void OnChanged(PropertyChangeType enumChangeType)
        {
            if (enumChangeType == PropertyChangeType.ViewChanged)
            {
                this.m_backGround.laajj();
            }
        }

        /// <summary>
        /// When disposing, the four owned objects are disposed; the references are nulled and the
        /// cell list cleared in either case, and the base node is disposed last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.m_backGround.Dispose();
                this.m_border.Dispose();
                this.m_titleFont.Dispose();
                this.m_dataRowFont.Dispose();
            }
            m_backGround = null;
            m_border = null;
            m_titleFont = null;
            m_dataRowFont = null;
            this.m_cells.Clear();
            this.m_cells = null;

            base.Dispose(disposing);
        }

        // Serialization
        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            // Rebuilds what was marked NonSerialized: an empty cell list, both shared fonts from
            // the deserialized Font objects, and the render color from m_textColorUI.
            this.m_cells = new List<CellInfo>();
            this.m_titleSharedFont = m_titleFont.xcxgb();
            this.m_dataRowSharedFont = m_dataRowFont.xcxgb();

            this.m_textColor = (ColorRD)m_textColorUI.ToCurrentPlat();
            InitializeInternals();
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// One block of the table for a single source node: its header text, the measured header
        /// rectangle, the widest row-title width, and its rows.
        /// </summary>
        internal class CellInfo
        {
            internal ChartNode Source;
            internal string Header;
            internal List<RowInfo> Rows;
            internal RectangleRD HeaderSize;
            internal float TitleWidth;

            public CellInfo()
            {
                this.Rows = new List<RowInfo>();
            }
        }

        /// <summary>
        /// One titled row; Height and ValuesWidth are filled by MeasureString, and ValuesWidth only
        /// ever grows while the row object is kept.
        /// </summary>
        internal class RowInfo
        {
            internal string Title;
            internal float Height;
            internal float ValuesWidth;
            internal List<string> Values;

            public RowInfo()
            {
                this.Values = new List<string>();
            }
        }

        internal static float ValueOffset = 12;

        /// <summary>
        /// Finds the cell whose Source == source; a new source gets a new cell with a single row.
        /// For an existing cell the header is replaced and the row with an equal title is updated:
        /// values are overwritten in place when the count matches, otherwise replaced; an unknown
        /// title is appended as a new row. values must not be null, as AddRange and Count are used
        /// on it.
        /// </summary>
        internal void SetRow(ChartNode source, string header, string title, List<string> values)
        {
            CellInfo add = null;
            for (int i = 0; i < this.m_cells.Count; i++)
            {
                if (this.m_cells[i].Source == source)
                {
                    add = this.m_cells[i];
                    break;
                }
            }

            if (add == null)
            {
                add = new CellInfo();
                add.Source = source;
                add.Header = header;

                RowInfo row = new RowInfo();
                row.Title = title;
                row.Values.AddRange(values);

                add.Rows.Add(row);
                this.m_cells.Add(add);
                return;
            }
            else
            {
                add.Header = header;

                var rows = add.Rows;
                // Row titles act as keys within one cell, so calling SetRow again with the same
                // title updates that row instead of adding a duplicate.
                for (int x = 0; x < rows.Count; x++)
                {
                    if (rows[x].Title == title)
                    {
                        RowInfo sr = rows[x];
                        if (sr.Values.Count == values.Count)
                        {
                            for (int i = 0; i < values.Count; i++)
                            {
                                sr.Values[i] = values[i];
                            }
                        }
                        else
                        {
                            sr.Values.Clear();
                            sr.Values.AddRange(values);
                        }
                        return;
                    }
                }

                RowInfo row = new RowInfo();
                row.Title = title;
                row.Values.AddRange(values);

                rows.Add(row);
            }
        }

        /// <summary>
        /// Empties the cells; the appearance settings and m_tableSize are left untouched.
        /// </summary>
        internal void ResetCells()
        {
            this.m_cells.Clear();
        }

        /// <summary>
        /// Each cell adds its header height plus 8 to the height. Unless NextCellRowCountEquals
        /// holds, its rows are measured too: each row's line count is the larger of the title's
        /// split count and any value's split count, times a row height taken from measuring a fixed
        /// string. Width is the widest header or title width plus the summed value widths plus 14.
        /// Example: header 50x12, row height 14, one title of width 30, values of width 20 and 25
        /// give 53 for values, width max(50, 97) = 97 and height 20 + 14; with padding 2 the table
        /// becomes 117 by 48.
        /// </summary>
        internal void MeasureString(IRenderingEngine engine)
        {
            float wMax = 0;
            float hMax = 0;
            // Starts at float.MinValue so that with no cells it stays below wMax (0) and the table
            // size reduces to padding plus the fixed margins, 20 by 14 with the default padding of
            // 2.
            float titleMaxWidth = float.MinValue;

            for (int i = 0; i < this.m_cells.Count; i++)
            {
                CellInfo table = this.m_cells[i];

                RectangleRD numSize = engine.MeasureString(table.Header, this.m_titleSharedFont);
                this.m_cells[i].HeaderSize = numSize;

                float wRow = (float)numSize.Width;
                if (wMax < wRow) wMax = wRow;

                if (titleMaxWidth < wRow) 
                    titleMaxWidth = wRow;

                hMax += (float)numSize.Height + 8;

                // When the rows are skipped, TitleWidth and vSizeMax stay at float.MinValue, so
                // the width test below adds a hugely negative sum and leaves wMax unchanged for
                // this cell.
                table.TitleWidth = float.MinValue;
                float tSizeMax = float.MinValue;
                float vSizeMax = float.MinValue;

                if (!NextCellRowCountEquals(i))
                {
                    var rows = table.Rows;
                    RectangleRD measure = engine.MeasureString(eexkz.snhnm(22842), this.m_dataRowSharedFont);
                    int rowHeight = MathRoutines.RoundToInt(measure.Height);

                    int totalRowCount = 0;
                    for (int x = 0; x < rows.Count; x++)
                    {
                        // Titles are split on Environment.NewLine and three further separators
                        // from eexkz.snhnm; empty parts are kept, so each separator counts as one
                        // line.
                        string[] titleSplit = rows[x].Title.Split(new string[] { Environment.NewLine, eexkz.snhnm(22846), eexkz.snhnm(22833), eexkz.snhnm(22835) }, StringSplitOptions.None);
                        foreach (string t in titleSplit)
                        {
                            RectangleRD s = engine.MeasureString(t, this.m_dataRowSharedFont);
                            float tXSize = s.Width;
                            if (tSizeMax < tXSize) tSizeMax = tXSize;
                        }

                        int rowCount = titleSplit.Length;

                        float valXSizeMax = 0;
                        for (int j = 0; j < rows[x].Values.Count; j++)
                        {
                            string value = rows[x].Values[j];
                            // Null values add neither width nor lines; each non-null value adds
                            // its measured width plus 4.
                            if (value != null)
                            {
                                RectangleRD s = engine.MeasureString(rows[x].Values[j], this.m_dataRowSharedFont);
                                valXSizeMax += s.Width + 4;

                                var subRows = rows[x].Values[j].Split(new string[] { Environment.NewLine, eexkz.snhnm(22846), eexkz.snhnm(22833), eexkz.snhnm(22835) }, StringSplitOptions.None);
                                if (rowCount < subRows.Length) rowCount = subRows.Length;
                            }
                        }

                        rows[x].Height = rowCount * rowHeight;

                        if (vSizeMax < valXSizeMax) vSizeMax = valXSizeMax;
                        // Compared with the value already stored, so a row keeps the widest value
                        // width seen across measurements.
                        if (rows[x].ValuesWidth < valXSizeMax) rows[x].ValuesWidth = valXSizeMax;

                        totalRowCount += rowCount;
                    }

                    hMax += rowHeight * totalRowCount;
                }

                if (table.TitleWidth < tSizeMax) table.TitleWidth = tSizeMax;
                if (wMax < table.TitleWidth + vSizeMax + 14f) wMax = table.TitleWidth + vSizeMax + 14f;
            }

            float display = titleMaxWidth;
            if (display < wMax) display = wMax;

            // Adds horizontal padding plus a fixed 16; the height adds vertical padding plus a
            // fixed 10.
            m_tableSize.Width = display + (m_padding.Left + m_padding.Right) + 16f;
            m_tableSize.Height = hMax + (m_padding.Top + m_padding.Bottom) + 10f;
        }

        /// <summary>
        /// True only when a next cell exists with the same number of rows and, row by row, the same
        /// number of values with equal strings; titles and headers are not compared. The last cell
        /// always gets false.
        /// </summary>
        internal bool NextCellRowCountEquals(int index)
        {
            if (index < this.m_cells.Count - 1 && this.m_cells[index].Rows.Count == this.m_cells[index + 1].Rows.Count)
            {
                for (int x = 0; x < this.m_cells[index].Rows.Count; x++)
                {
                    //Check if column count is the same
                    if (this.m_cells[index].Rows[x].Values.Count == this.m_cells[index + 1].Rows[x].Values.Count)
                    {
                        //check row values
                        for (int i = 0; i < this.m_cells[index].Rows[x].Values.Count; i++)
                        {
                            if (this.m_cells[index].Rows[x].Values[i] != this.m_cells[index + 1].Rows[x].Values[i])
                            {
                                return false;
                            }
                        }
                    }
                    else return false;
                }
                return true;
            }
            return false;
        }
    }
}
