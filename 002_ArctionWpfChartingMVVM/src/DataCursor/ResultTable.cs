/*
 * Collects and sizes the text shown in a data-cursor result table. Callers use addOrSetData to
 * keep one block per owner node, each holding a title and rows of extra text plus column strings.
 * measureControlSizes then measures every block through the rendering engine and stores the
 * overall size in m_dimension; removeAllNodes empties the blocks. Appearance settings live in
 * dependency properties whose change callbacks copy each value into an internal field, dispose the
 * object it replaces and raise an Appearance update. Construction and deserialization first fill
 * the internal fields and then push them into the dependency properties, so the fields must be
 * ready before that push.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using System.Runtime.Serialization;

namespace Arction.Wpf.ChartingMVVM.DataCursor
{
    /// <summary>
    /// Result table showing information about the closest data value to the mouse cursor.
    /// </summary>

    [Serializable, TypeConverter(typeof(GeneralTypeConverter)),
    Description("Result table showing information about the closest data value to the mouse cursor.")]
    public class ResultTable : ChartNode
    {
        #region Fields,properties and dependency properties
        /// <summary>
        /// Creates a table with no owner node by passing null to the owning constructor.
        /// </summary>
        public ResultTable() : this(null)
        {
        }

        public ResultTable(IChartNode owner) : base(owner)
        {
            // Fields are filled before their values are pushed into the dependency properties, so
            // the change callbacks find matching values and return early.
            constructor();
        }

        /// <summary>
        /// Replaces the background fill and disposes the previous fill only when it is a different
        /// instance, so assigning the current fill again keeps it alive.
        /// </summary>
        private void setBackground(Fill value)
        {
            if (m_backGround != null)
            {
                if (m_backGround != value)
                {
                    m_backGround.Dispose();
                }
            }

            m_backGround = value;
        }
        /// <summary>
        /// Internal copy of the Background property, set by construction, deserialization and the
        /// property's change callback; owned and disposed by this table.
        /// </summary>
        internal Fill m_backGround;

        /// <summary>
        /// Same replace-and-dispose rule as setBackground, applied to the border.
        /// </summary>
        private void setBorder(Border value)
        {
            if (m_border != null)
            {
                if (m_border != value)
                {
                    m_border.Dispose();
                }
            }

            m_border = value;
        }
        internal Border m_border;
        /// <summary>
        /// Thickness is a value type, so storing it needs no disposal.
        /// </summary>
        private void setPadding(Thickness value)
        {
            m_padding = value;
        }
        /// <summary>
        /// Internal copy of Padding; measureControlSizes adds its sides to the measured width and
        /// height.
        /// </summary>
        internal Thickness m_padding;

        /// <summary>
        /// Shared by both font properties: the WPF font and its shared-font twin are passed by
        /// reference, so one routine updates either pair. The old WPF font is disposed only when a
        /// different one replaces it.
        /// </summary>
        private void setFont(WpfFont value, ref WpfFont memFont, ref SharedFont memSharedFont)
        {
            if (memFont != null)
            {
                if (memFont != value)
                {
                    memFont.Dispose();
                }
            }

            memFont = value;
            // The shared font is rebuilt from the new WPF font each time, so text measurement,
            // which uses the shared font, follows the font property.
            memSharedFont = memFont.ToSharedFont();
        }

        /// <summary>
        /// Internal copy of RotateAngle, updated only by that property's change callback.
        /// </summary>
        internal double m_dRotateAngle;

        /// <summary>
        /// Internal copy of UseSeriesTitleColor. The constructor never assigns it, so
        /// setDependencyPropertyValues pushes false into the property, overriding its registered
        /// default of true.
        /// </summary>
        internal bool m_bUseSeriesTitleColor;

        /// <summary>
        /// Keeps the UI color and its rendering-engine ColorRD form together, so both always come
        /// from the same source.
        /// </summary>
        private void setTextColor(System.Windows.Media.Color color)
        {
            m_textColorUI = color;
            m_textColor = m_textColorUI.ToAGColor();
        }

        internal System.Windows.Media.Color m_textColorUI;
        /// <summary>
        /// The ColorRD form is not serialized and is rebuilt from m_textColorUI after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_textColor;

        internal WpfFont m_titleFont;

        /// <summary>
        /// Measurement form of the title font; not serialized and recreated from m_titleFont on
        /// deserialization.
        /// </summary>
        [NonSerialized]
        internal SharedFont m_titleFontSm;

        internal WpfFont m_dataRowFont;

        /// <summary>
        /// Measurement form of the data-row font, rebuilt the same way as the title's shared font.
        /// </summary>
        [NonSerialized]
        internal SharedFont m_dataRowFontSm;

        /// <summary>
        /// One ColumnData block per owner node, in the order owners were first added. Not
        /// serialized, so a deserialized table starts with no blocks.
        /// </summary>
        [NonSerialized]
        internal System.Collections.Generic.List<ColumnData> m_lstData;

        /// <summary>
        /// Output of measureControlSizes: the table's full width and height, including padding and
        /// fixed margins.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingDefinitions.SizeFloat m_dimension;

        #endregion

        #region Methods

        /// <summary>
        /// Finds the block for owner by reference. A new owner gets a block with one row. A known
        /// owner gets its title overwritten, and the row whose extra text equals extraRowText is
        /// updated, or a new row is appended. For example, calling twice with owner A, extra text
        /// "x" and columns ["1","2"], then ["3","4"], leaves A with one row holding "3","4".
        /// </summary>
        internal void addOrSetData(ChartNode owner, string chartTitle, string extraRowText, System.Collections.Generic.List<string> columnsData)
        {
            ColumnData foundCd = null;

            // Linear search; only the first block with a matching owner is ever used.
            for (int i = 0; i < m_lstData.Count; i++)
            {
                if (m_lstData[i].m_owner == owner)
                {
                    foundCd = m_lstData[i];
                    break;
                }
            }

            if (foundCd == null)
            {
                //Not found, add new
                foundCd = new ColumnData();
                foundCd.m_owner = owner;
                foundCd.m_strChartTitle = chartTitle;
                RowData rd = new RowData();
                rd.m_extraRowText = extraRowText;
                // AddRange copies the caller's strings into the row's own list, so later edits to
                // columnsData do not reach the table.
                rd.m_strColumnsData.AddRange(columnsData);
                foundCd.m_rowsOfData.Add(rd);
                m_lstData.Add(foundCd);
            }
            else
            {
                // The title is refreshed on every call, even when only row data changes.
                foundCd.m_strChartTitle = chartTitle;

                var lst = foundCd.m_rowsOfData;
                for (int i = 0; i < lst.Count; i++)
                {
                    // String equality is by value, so rows are keyed by their extra text; if two
                    // rows share a text, only the first is ever updated.
                    if (lst[i].m_extraRowText == extraRowText)
                    {
                        //Row data found
                        RowData rd = lst[i];

                        // With the same column count the strings are overwritten in place;
                        // otherwise the list is cleared and refilled, so the row always ends with
                        // exactly columnsData's entries.
                        if (rd.m_strColumnsData.Count == columnsData.Count)
                        {
                            //Update data
                            for(int j = 0; j < columnsData.Count; j++)
                            {
                                rd.m_strColumnsData[j] = columnsData[j];
                            }

                            return;
                        }
                        else
                        {
                            //Clear data and set new
                            rd.m_strColumnsData.Clear();
                            rd.m_strColumnsData.AddRange(columnsData);
                            return;
                        }
                    }
                }

                //Not found, add new
                RowData rowData = new RowData();
                rowData.m_extraRowText = extraRowText;
                rowData.m_strColumnsData.AddRange(columnsData);
                lst.Add(rowData);
            }
        }//method

        /// <summary>
        /// Drops every block; later measurements then give only the padding and margin size.
        /// </summary>
        internal void removeAllNodes()
        {
            m_lstData.Clear();
        }

        internal void measureControlSizes(IRenderingEngine chartRenderer)
        {
            float fWidthColA_max = 0;
            float fHeightRow = 0;
            // Starts at float.MinValue so the first title width always replaces it; with no blocks
            // it stays there and the 0 width from the other maximum wins.
            float fWidthColB_max = float.MinValue;

            for (int i = 0; i < m_lstData.Count; i++)
            {
                ColumnData colData = m_lstData[i];

                RectangleRD tbs_title = chartRenderer.MeasureString(colData.m_strChartTitle, m_titleFontSm);
                // The title size is stored on the block so the drawing code can reuse it without
                // measuring again.
                m_lstData[i].m_titleTbsSize = tbs_title;

                float fW1 = (float)tbs_title.Width;

                if (fWidthColA_max < fW1)
                {
                    fWidthColA_max = fW1;
                }

                if (fWidthColB_max < fW1)
                {
                    fWidthColB_max = fW1;
                }

                fHeightRow += (float)tbs_title.Height + 8;

                //Calculate data

                colData.m_maxTextWidthColA = float.MinValue;
                // Both maxima are reset for each block, so one block's rows do not widen the next
                // block's layout.
                float fWidthColB = float.MinValue;
                float fWidthColB_Max = float.MinValue;

                // When this block's rows and column strings equal the next block's, its rows are
                // not measured. Its width maxima stay at float.MinValue, so only its title counts
                // toward width and height.
                if (!isLastAndSameData(i) == true)
                {
                    var rowsOfData = colData.m_rowsOfData;

                    // Line height comes from measuring a fixed sample string once per block,
                    // rounded to whole units, so every line counts the same height.
                    RectangleRD rdHeightTbs = chartRenderer.MeasureString("Test", m_dataRowFontSm);
                    int iLineHeight = MathRoutines.RoundToInt(rdHeightTbs.Height);

                    //Column data
                    int numberOfLines = 0;

                    for (int j = 0; j < rowsOfData.Count; j++)
                    {
                        RowData rd = rowsOfData[j];

                        //Calculate longest text extra A column
                        string[] lines = rd.m_extraRowText.Split(ResultTableBuilding.splitTypes, StringSplitOptions.None);

                        foreach (string sLine in lines)
                        {
                            // Each line of the extra text is measured separately, so the A column
                            // width is the width of the longest line.
                            RectangleRD tbs_data = chartRenderer.MeasureString(sLine, m_dataRowFontSm);
                            float fWidthColA_temp = tbs_data.Width;

                            // Despite its name, this maximum holds the widest extra-text line,
                            // which later becomes the block's column-A width.
                            if (fWidthColB_Max < fWidthColA_temp)
                            {
                                fWidthColB_Max = fWidthColA_temp;
                            }
                        }

                        // The row starts as tall as its extra text; any column string that splits
                        // into more lines raises it.
                        int maxRows = lines.Length;

                        Arction.RenderingDefinitions.SizeFloat sizeColData_temp = Arction.RenderingDefinitions.SizeFloat.Empty;

                        for (int k = 0; k < rd.m_strColumnsData.Count; k++)
                        {
                            // Null column entries add neither width nor lines.
                            if(rd.m_strColumnsData[k] != null)
                            {
                                RectangleRD tbs_data = chartRenderer.MeasureString(rd.m_strColumnsData[k], m_dataRowFontSm);
                                // Each non-null column adds its measured width plus 4, so the row
                                // width is the sum of its column widths plus their gaps.
                                sizeColData_temp.Width += tbs_data.Width + 4;
                                int iNewlines = rd.m_strColumnsData[k].Split(ResultTableBuilding.splitTypes, StringSplitOptions.None).Length;
                                if (maxRows < iNewlines)
                                {
                                    maxRows = iNewlines;
                                }
                            }
                        }

                        // Stored per row so drawing can place the rows one below another.
                        rd.m_maxTextHeight = maxRows * iLineHeight;

                        if (fWidthColB < sizeColData_temp.Width)
                        {
                            fWidthColB = sizeColData_temp.Width;
                        }

                        // The stored row width is only raised here, never lowered, so a row that
                        // shrinks keeps its earlier, wider value.
                        if (rd.m_maxTextWidth < sizeColData_temp.Width)
                        {
                            rd.m_maxTextWidth = sizeColData_temp.Width;
                        }

                        numberOfLines += maxRows;
                    }

                    // All lines of all rows in the block add their height here at once, on top of
                    // the title height already counted.
                    fHeightRow += iLineHeight * numberOfLines;
                }

                if (colData.m_maxTextWidthColA < fWidthColB_Max)
                {
                    colData.m_maxTextWidthColA = fWidthColB_Max;
                }

                // A skipped block has both widths at float.MinValue, so this sum is far below zero
                // and never wins.
                if (fWidthColA_max < colData.m_maxTextWidthColA + fWidthColB + 14)
                {
                    fWidthColA_max = colData.m_maxTextWidthColA + fWidthColB + 14;
                }
            }//for each chart title

            //Size
            float width_temp = fWidthColB_max;
            if(width_temp < fWidthColA_max)
            {
                width_temp = fWidthColA_max;
            }

            // Adds the left and right padding plus 16. With no blocks and the default padding of
            // 2, the width is 0 + 4 + 16 = 20.
            m_dimension.Width = width_temp + (float)((m_padding.Left + m_padding.Right) + 16);
            // Adds the top and bottom padding plus 10; with no blocks and the default padding this
            // gives 14.
            m_dimension.Height = fHeightRow + (float)((m_padding.Top + m_padding.Bottom) + 10);
        }

        /// <summary>
        /// Returns true only when a following block exists, has the same number of rows, and each
        /// row pair has the same column count and equal column strings. Titles and extra texts are
        /// not compared, and the last index always gives false.
        /// </summary>
        internal bool isLastAndSameData(int index)
        {
            if (index < m_lstData.Count - 1 && m_lstData[index].m_rowsOfData.Count == m_lstData[index + 1].m_rowsOfData.Count)
            {
                var chartcolData1 = m_lstData[index].m_rowsOfData;
                var chartcolData2 = m_lstData[index + 1].m_rowsOfData;

                for (int i = 0; i < chartcolData1.Count; i++)
                {
                    if (chartcolData1[i].m_strColumnsData.Count == chartcolData2[i].m_strColumnsData.Count)
                    {
                        for (int j = 0; j < chartcolData1[i].m_strColumnsData.Count; j++)
                        {
                            // String inequality compares values, so equal text in different string
                            // instances counts as equal.
                            if (chartcolData1[i].m_strColumnsData[j] != chartcolData2[i].m_strColumnsData[j])
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the default appearance. The fill and border are created with this table as their
        /// owner. ChartTools.SetColor sets both the rendering color and the UI color, and the
        /// border starts hidden with width 2. Both shared fonts come from the default font provider
        /// and are converted to WPF fonts. The empty block list must exist before any data is
        /// added.
        /// </summary>
        private void constructor()
        {
            m_backGround = new Fill(this);
            ChartTools.SetColor(ref m_backGround.m_color, DefaultColors.ResultTableFillColor.ToAGColor(), ref m_backGround.m_colorUI);
            m_backGround.m_enumStyle = RectFillStyle.ColorOnly;
            m_backGround.m_enumGradientFillType = GradientFill.Solid;

            m_border = new Border(this);
            m_border.m_dWidth = 2;
            m_border.m_style = BorderType.None;
            ChartTools.SetColor(ref m_border.m_color1, DefaultColors.ResultTableBorderColor1.ToAGColor(), ref m_border.m_color1UI);
            ChartTools.SetColor(ref m_border.m_color2, DefaultColors.ResultTableBorderColor2.ToAGColor(), ref m_border.m_color2UI);

            m_padding = new Thickness(2);

            m_titleFontSm = DefaultFontProvider.CreateSharedFont(DefaultFontType.DataCursorTitle);
            m_titleFont = m_titleFontSm.ToWpfFont(this);
            m_dataRowFontSm = DefaultFontProvider.CreateSharedFont(DefaultFontType.DataCursorDataRow);
            m_dataRowFont = m_dataRowFontSm.ToWpfFont(this);

            m_lstData = new List<ColumnData>();

            ChartTools.SetColor(ref m_textColor, DefaultColors.DataCursorTextColor.ToAGColor(), ref m_textColorUI);

            // Runs last because it reads every field set above.
            setDependencyPropertyValues();
        }

        /// <summary>
        /// SetCurrentValue stores each field in its dependency property without replacing any
        /// binding. Every value equals the field it came from, so each change callback returns
        /// early and nothing is disposed. The nested fill and border properties are set the same
        /// way.
        /// </summary>
        private void setDependencyPropertyValues()
        {
            SetCurrentValue(BackgroundProperty, m_backGround);
            m_backGround.SetCurrentValue(Fill.ColorProperty, m_backGround.m_colorUI);
            m_backGround.SetCurrentValue(Fill.StyleProperty, m_backGround.m_enumStyle);
            m_backGround.SetCurrentValue(Fill.GradientFillProperty, m_backGround.m_enumGradientFillType);

            SetCurrentValue(BorderProperty, m_border);
            m_border.SetCurrentValue(Arction.Wpf.ChartingMVVM.Border.WidthProperty, m_border.m_dWidth);
            m_border.SetCurrentValue(Arction.Wpf.ChartingMVVM.Border.StyleProperty, m_border.m_style);
            m_border.SetCurrentValue(Arction.Wpf.ChartingMVVM.Border.Color1Property, m_border.m_color1UI);
            m_border.SetCurrentValue(Arction.Wpf.ChartingMVVM.Border.Color2Property, m_border.m_color2UI);

            SetCurrentValue(PaddingProperty, m_padding);
            SetCurrentValue(TitleFontProperty, m_titleFont);
            SetCurrentValue(DataRowFontProperty, m_dataRowFont);
            SetCurrentValue(UseSeriesTitleColorProperty, m_bUseSeriesTitleColor);
            SetCurrentValue(TextColorProperty, m_textColorUI);
        }

        /// <summary>
        /// One block per owner node: its title, its rows, and the title size and column-A width
        /// cached by measureControlSizes.
        /// </summary>
        internal class ColumnData
        {
            internal ChartNode m_owner;

            internal string m_strChartTitle;

            internal List<RowData> m_rowsOfData = new List<RowData>();
            internal RectangleRD m_titleTbsSize;
            internal float m_maxTextWidthColA;
        }

        /// <summary>
        /// One data row: the extra text that keys it, its column strings, and the height and width
        /// cached by measurement.
        /// </summary>
        internal class RowData
        {
            internal string m_extraRowText;
            internal float m_maxTextHeight;
            internal float m_maxTextWidth;
            internal System.Collections.Generic.List<string> m_strColumnsData = new System.Collections.Generic.List<string>();
        }

        #endregion

        #region Dependency properties

        #region Background Property

        [Description("Gets and sets background fill. This is a dependency property.")]
        public Fill Background
        {
            get
            {
                return (Fill)GetValue(BackgroundProperty);
            }
            set
            {
                SetValue(BackgroundProperty, value);
            }
        }

        /// <summary>
        /// Identifies the Background dependency property.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty =
        ChartNode.Register_DEP_Property<Fill, ResultTable>(nameof(Background), (Fill)null, (d, e) =>
        {
            ResultTable owner = (ResultTable)d;
            Fill newValue = (Fill)e.NewValue;

            // Returns early when the same fill instance is set again, so no redundant Appearance
            // update is raised.
            if (owner.m_backGround != null && owner.m_backGround == newValue)
            { return; }

            owner.setBackground(newValue);

            // Every property change in this class raises an Appearance update after the internal
            // field is updated.
            owner.RaiseUpdateEvents(ChangeLocus.Appearance);
        });
        #endregion

        #region Border Property

        [Description("Gets and sets the border. This is a dependency property.")]
        public Border Border
        {
            get
            {
                return (Border)GetValue(BorderProperty);
            }
            set
            {
                SetValue(BorderProperty, value);
            }
        }

        /// <summary>
        /// Identifies the Border dependency property.
        /// </summary>
        public static readonly DependencyProperty BorderProperty =
        ChartNode.Register_DEP_Property<Border, ResultTable>(nameof(Border), (Border)null, (d, e) =>
        {
            ResultTable owner = (ResultTable)d;
            Border newValue = (Border)e.NewValue;

            // Same early return as the background, applied to the border instance.
            if (owner.m_border != null && owner.m_border == newValue)
            { return; }

            owner.setBorder(newValue);

            owner.RaiseUpdateEvents(ChangeLocus.Appearance);
        });
        #endregion

        #region Padding Property

        internal static float ValueOffset = 12;

        [Description("Gets and sets the empty space between the border and internal visuals. This is a dependency property.")]
        public Thickness Padding
        {
            get
            {
                return (Thickness)GetValue(PaddingProperty);
            }
            set
            {
                SetValue(PaddingProperty, value);
            }
        }

        /// <summary>
        /// Identifies the Padding dependency property.
        /// </summary>
        public static readonly DependencyProperty PaddingProperty =
        ChartNode.Register_DEP_Property<Thickness, ResultTable>(nameof(Padding), default(Thickness), (d, e) =>
        {
            ResultTable owner = (ResultTable)d;
            Thickness newValue = (Thickness)e.NewValue;

            // Thickness compares by value, so a new instance with equal sides triggers no update.
            if (owner.m_padding == newValue)
            { return; }

            owner.setPadding(newValue);

            owner.RaiseUpdateEvents(ChangeLocus.Appearance);
        });
        #endregion

        #region TitleFont Property

        [Description("Gets and sets the title text font. This is a dependency property.")]
        public WpfFont TitleFont
        {
            get
            {
                return (WpfFont)GetValue(TitleFontProperty);
            }
            set
            {
                SetValue(TitleFontProperty, value);
            }
        }

        /// <summary>
        /// Identifies the TitleFont dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleFontProperty =
        ChartNode.Register_DEP_Property<WpfFont, ResultTable>(nameof(TitleFont), (WpfFont)null, (d, e) =>
        {
            ResultTable owner = (ResultTable)d;
            WpfFont newValue = (WpfFont)e.NewValue;

            // Compares by reference; an equal but separate font object still replaces the current
            // one and disposes it.
            if (owner.m_titleFont != null && owner.m_titleFont == newValue)
            { return; }

            // Passes the title pair by reference so setFont updates both the WPF font and the
            // shared font used for measuring titles.
            owner.setFont(newValue, ref owner.m_titleFont, ref owner.m_titleFontSm);

            owner.RaiseUpdateEvents(ChangeLocus.Appearance);
        });
        #endregion

        #region DataRowFont Property

        [Description("Gets and sets data row text font. This is a dependency property.")]
        public WpfFont DataRowFont
        {
            get
            {
                return (WpfFont)GetValue(DataRowFontProperty);
            }
            set
            {
                SetValue(DataRowFontProperty, value);
            }
        }

        /// <summary>
        /// Identifies the DataRowFont dependency property.
        /// </summary>
        public static readonly DependencyProperty DataRowFontProperty =
        ChartNode.Register_DEP_Property<WpfFont, ResultTable>(nameof(DataRowFont), (WpfFont)null, (d, e) =>
        {
            ResultTable owner = (ResultTable)d;
            WpfFont newValue = (WpfFont)e.NewValue;

            if (owner.m_dataRowFont != null && owner.m_dataRowFont == newValue)
            { return; }

            // Same as the title font, but for the font that measures data rows.
            owner.setFont(newValue, ref owner.m_dataRowFont, ref owner.m_dataRowFontSm);

            owner.RaiseUpdateEvents(ChangeLocus.Appearance);
        });
        #endregion

        #region RotateAngle Property

        [Description("Rotation angle in degrees. The rotation is done around the element's closest corner point. This is a dependency property.")]
        public double RotateAngle
        {
            get
            {
                return (double)GetValue(RotateAngleProperty);
            }
            set
            {
                SetValue(RotateAngleProperty, value);
            }
        }

        /// <summary>
        /// Identifies the RotateAngle dependency property.
        /// </summary>
        public static readonly DependencyProperty RotateAngleProperty =
        ChartNode.Register_DEP_Property<double, ResultTable>(nameof(RotateAngle), (double)0.0, (d, e) =>
        {
            ResultTable owner = (ResultTable)d;
            double newValue = (double)e.NewValue;

            // A plain double comparison; only a different angle raises an update.
            if (owner.m_dRotateAngle == newValue)
            { return; }

            owner.m_dRotateAngle = newValue;

            owner.RaiseUpdateEvents(ChangeLocus.Appearance);
        });
        #endregion

        #region UseSeriesTitleColor Property

        [Description("Use series title color instead of TextColor property in the texts. This is a dependency property."),
        DefaultValue(true)]
        public bool UseSeriesTitleColor
        {
            get
            {
                return (bool)GetValue(UseSeriesTitleColorProperty);
            }
            set
            {
                SetValue(UseSeriesTitleColorProperty, value);
            }
        }

        /// <summary>
        /// Identifies the UseSeriesTitleColor dependency property.
        /// </summary>
        public static readonly DependencyProperty UseSeriesTitleColorProperty =
        ChartNode.Register_DEP_Property<bool, ResultTable>(nameof(UseSeriesTitleColor), (bool)true, (d, e) =>
        {
            ResultTable owner = (ResultTable)d;
            bool newValue = (bool)e.NewValue;

            if (owner.m_bUseSeriesTitleColor == newValue)
            { return; }

            owner.m_bUseSeriesTitleColor = newValue;

            owner.RaiseUpdateEvents(ChangeLocus.Appearance);
        });
        #endregion

        #region TextColor Property

        [Description("Text color. This is a dependency property.")]
        public System.Windows.Media.Color TextColor
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(TextColorProperty);
            }
            set
            {
                SetValue(TextColorProperty, value);
            }
        }
        /// <summary>
        /// Identifies the TextColor dependency property.
        /// </summary>
        public static readonly DependencyProperty TextColorProperty =
        ChartNode.Register_DEP_Property<System.Windows.Media.Color, ResultTable>(nameof(TextColor), DefaultColors.DataCursorTextColor, (d, e) =>
        {
            ResultTable owner = (ResultTable)d;
            System.Windows.Media.Color newValue = (System.Windows.Media.Color)e.NewValue;

            // Compares against the stored UI color, so setting the current color again does
            // nothing.
            if (owner.m_textColorUI == newValue)
            { return; }

            owner.setTextColor((System.Windows.Media.Color)newValue.ToAGColor());

            owner.RaiseUpdateEvents(ChangeLocus.Appearance);
        });
        #endregion
        #endregion

        #region HandleNodeUpdated
        /// <summary>
        /// Only Appearance changes are passed on to the background fill; other change kinds are
        /// ignored here.
        /// </summary>
        internal void handleNodeUpdated(ChangeLocus locus)
        {
            if (locus == ChangeLocus.Appearance)
            {
                m_backGround.handleContainerUpdated();
            }
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Owned fill, border and WPF fonts are disposed only on explicit disposal. References are
        /// cleared and the block list emptied on both paths, before the base class finishes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_backGround.Dispose();
                m_border.Dispose();
                m_titleFont.Dispose();
                m_dataRowFont.Dispose();
            }

            m_backGround = null;
            m_border = null;
            m_titleFont = null;
            m_dataRowFont = null;

            m_lstData.Clear();
            m_lstData = null;

            base.Dispose(disposing);
        }
        #endregion

        #region Serialization

        /// <summary>
        /// Rebuilds every non-serialized field from the serialized ones: an empty block list, both
        /// shared fonts from their WPF fonts, and the rendering color from the UI color. Then it
        /// pushes the values into the dependency properties, as the constructor does.
        /// </summary>
        [OnDeserialized]
        private void anyName_OnDeserialized(StreamingContext context)
        {
            m_lstData = new List<ColumnData>();
            m_titleFontSm = m_titleFont.ToSharedFont();
            m_dataRowFontSm = m_dataRowFont.ToSharedFont();
            m_textColor = (ColorRD)m_textColorUI.ToCurrentPlat();

            setDependencyPropertyValues();
        }
        #endregion

        #region ToString

        /// <summary>
        /// Returns an empty string for every instance.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        #endregion
    }//class

}//namespace
