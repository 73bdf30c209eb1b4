/*
 * Groups title alignment settings with a double Value; Alignment and AlignmentHorizontal start at
 * 1, so default(TitleLayout) leaves those fields at an unnamed 0.
 */
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    internal struct TitleLayout
    {
        public YAxisTitleAlignmentHorizontal PrimaryTitleAlignment;
        public YAxisTitleAlignmentHorizontal SecondaryTitleAlignment;
        public AlignmentHorizontal HorizontalAlignment;
        public Alignment PrimaryAlignment;
        public Alignment SecondaryAlignment;
        public double Value;
    }
}
