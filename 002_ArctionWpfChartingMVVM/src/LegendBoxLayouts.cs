/*
 * Computes legend box layout values from a legend box's fonts and settings. Text heights come from
 * a caller-supplied drawing delegate. The base constructor sets the fonts, row height, checkbox
 * size, column and row counts, and border margin. Each view-specific subclass then adds its own
 * category font. When categorization is on, the subclass raises the row height to at least the
 * category title height, and some subclasses set chosen column widths to 1. The many other width,
 * offset and flag fields are not set by these constructors and keep their defaults.
 */
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Arction.Wpf.ChartingMVVM.Views.ViewPie3D;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using System;
using System.Collections.Generic;

namespace Arction.Wpf.ChartingMVVM
{
    class LegendBoxLayout
    {
        public int TotalWidth = 0;
        public int TotalHeight = 0;
        public int ContentWidth = 0;
        public int ContentHeight = 0;
        public int BorderMargin = 0;
        public int IconColumnWidth = 0;
        public int RowHeight = 0;
        public int TitleColumnWidth = 0;
        public int ValueColumnWidth = 0;
        public int SeriesTitleHeight = 0;
        public int UnitsTextHeight = 0;
        public int ValueTextHeight = 0;
        public int IconWidth = 0;
        public int IconHeight = 0;
        public int UnitsColumnWidth = 0;
        public int ColumnGap = 0;
        public int RowGap = 0;
        public float Scale = 0;
        public int CategoryColumnWidth = 0;
        public int CategoryTitleHeight = 0;
        public int ItemCount = 0;
        [NonSerialized]
        public RenderingDefinitions.SharedFont CategoryFont;
        [NonSerialized]
        public RenderingDefinitions.SharedFont SeriesTitleFont;
        [NonSerialized]
        public RenderingDefinitions.SharedFont UnitsFont;
        [NonSerialized]
        public RenderingDefinitions.SharedFont ValueFont;
        public PointInt TitleOffset;
        public PointInt ValueOffset;
        public PointInt UnitsOffset;
        public int ColumnCount;
        public int RowCount;
        private LegendBoxLayout() { }

        public LegendBoxLayout(LegendBoxBase legendBox, LightningChart.DrawTextDelegate drawTextCallback, float dpiY)
        {
            //Get font heights
            SeriesTitleFont = legendBox.m_fontSeriesTitle;
            UnitsFont = legendBox.m_fontUnitsText;
            ValueFont = legendBox.m_fontValueText;

            SeriesTitleHeight = CalculateTextHeight(SeriesTitleFont, drawTextCallback);
            // Row height is the series title height plus 8, so a 14-unit title gives 22. With
            // checkboxes shown, it becomes at least the checkbox size plus 8; a 20-unit checkbox
            // gives max(22, 28) = 28.
            RowHeight = SeriesTitleHeight + 8;
            if (legendBox.m_bShowCheckboxes)
                RowHeight = System.Math.Max(RowHeight, legendBox.ActualCheckBoxSize + 8);
            // The checkbox size is the base size scaled by dpiY and truncated to int; for example,
            // base 16 at dpiY 1.25 gives 20.
            legendBox.ActualCheckBoxSize = (int)(legendBox.m_iLegendBoxCheckBoxSizeBase * dpiY);
            ColumnCount = legendBox.LayoutColumnCount;
            RowCount = legendBox.LayoutRowCount;
            // The border margin is the border width plus 5, so a width of 1 gives 6.
            BorderMargin = legendBox.m_iBorderWidth + 5;
        }

        /// <summary>
        /// Height is measured by drawing a fixed StringTable sample text with the font through the
        /// callback, then truncating the returned Height to int.
        /// </summary>
        internal static int CalculateTextHeight(RenderingDefinitions.SharedFont font, LightningChart.DrawTextDelegate drawTextCallback)
        {
            return (int)drawTextCallback.Invoke(StringTable.Get(6527), font).Height;
        }

        /// <summary>
        /// This overload measures the given text instead. Null or empty text falls back to a
        /// StringTable sample, so the callback is never asked to measure an empty string.
        /// </summary>
        internal static int CalculateTextHeight(RenderingDefinitions.SharedFont font, LightningChart.DrawTextDelegate drawTextCallback, string text)
        {
            if(string.IsNullOrEmpty(text))
                 return (int)drawTextCallback.Invoke(StringTable.Get(6523), font).Height;
            else
                return (int)drawTextCallback.Invoke(text, font).Height;
        }
    }

    /// <summary>
    /// XY legend layout: the constructor sets only the category font and the category title height.
    /// The series list, item list and content flags are left at their defaults.
    /// </summary>
    class LegendBoxLayoutXY : LegendBoxLayout
    {
        public System.Collections.Generic.IList<SeriesXY.SeriesBaseXY> Series;
        public List<object> Items;
        public bool HasValueConversion;
        public bool ShowValues;
        public bool ShowUnits;
        public bool HasTitle;
        public bool HasBoundaries;
        public bool HasGroupedSeries;
        public bool HasUnitText;
        public bool HasIcons;
        public bool HasBubbleSeries;
        public bool HasPointLineSeries;
        public bool HasTristimulusSeries;
        public bool HasPieSeries;
        public bool HasLowHighValueConversion;
        public bool HasLowHighTitle;
        public bool HasRangeValues;
        public bool HasXCategory;
        public LegendBoxLayoutXY(LegendBoxXY legendBox, LightningChart.DrawTextDelegate drawTextCallback, float dpiY) 
            : base(legendBox,drawTextCallback,dpiY)
        {
            CategoryFont = legendBox.m_fontCategory;
            // With grouping on, the row height becomes the larger of its current value and the
            // category title height, with no padding added; for example, 22 and 18 keep 22.
            if (legendBox.m_enumCategorization != LegendBoxRows.GroupBy.None)
            {
                CategoryTitleHeight = CalculateTextHeight(CategoryFont, drawTextCallback);
                RowHeight = System.Math.Max(RowHeight, CategoryTitleHeight);
            }
        }
    }

    /// <summary>
    /// The 3D variant uses the same categorization rule, then always sets HasRangeValues to true
    /// and TitleColumnWidth to 1.
    /// </summary>
    class LegendBoxLayout3D : LegendBoxLayout
    {
        public bool HasPaletteSeries;
        public bool HasGroupedSeries;
        public bool HasSeriesTitles;
        public bool HasValueTexts;
        public bool HasUnitTexts;
        public bool HasMarkers;
        public bool HasRangeValues;

        public LegendBoxLayout3D(LegendBox3D legendBox, LightningChart.DrawTextDelegate drawTextCallback, float dpiY)
            : base(legendBox, drawTextCallback, dpiY)
        {
            CategoryFont = legendBox.m_fontCategory;
            if (legendBox.m_enumCategorization != LegendBoxRows.GroupBy.None)
            {
                CategoryTitleHeight = CalculateTextHeight(CategoryFont, drawTextCallback);
                RowHeight = System.Math.Max(RowHeight, CategoryTitleHeight);
            }

            HasRangeValues = true;
            TitleColumnWidth = 1;
        }
    }

    /// <summary>
    /// The Pie3D variant does not set a category font or category height. It only sets the title,
    /// icon and value column widths to 1.
    /// </summary>
    class LegendBoxLayoutPie3D : LegendBoxLayout
    {
        public LegendBoxLayoutPie3D(LegendBoxPie3D legendBox, LightningChart.DrawTextDelegate drawTextCallback, float dpiY)
            : base(legendBox, drawTextCallback, dpiY)
        {
            TitleColumnWidth = 1;
            IconColumnWidth = 1;
            ValueColumnWidth = 1;
        }
    }

    /// <summary>
    /// The Polar variant takes its category font from SharedCategoryFont rather than a font field.
    /// It applies the same grouped row-height rule and sets the title, icon and value column widths
    /// to 1. ShowIcons starts as true.
    /// </summary>
    class LegendBoxLayoutPolar : LegendBoxLayout
    {
        public bool HasPaletteSeries;
        public bool HasAxisTitles;
        public bool HasValueLabels;
        public bool HasUnitLabels;
        public bool ShowIcons = true;

        public LegendBoxLayoutPolar(LegendBoxPolar legendBox, LightningChart.DrawTextDelegate drawTextCallback, float dpiY)
            : base(legendBox, drawTextCallback, dpiY)
        {
            CategoryFont = legendBox.SharedCategoryFont;
            if (legendBox.m_enumCategorization != LegendBoxRows.GroupBy.None)
            {
                CategoryTitleHeight = CalculateTextHeight(CategoryFont, drawTextCallback);
                RowHeight = System.Math.Max(RowHeight, CategoryTitleHeight);
            }
            
            TitleColumnWidth = 1;
            IconColumnWidth = 1;
            ValueColumnWidth = 1;
        }
    }
}
