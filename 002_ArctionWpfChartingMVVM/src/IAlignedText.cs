/*
 * Declared without an access modifier, so it is internal; it pairs Text with an Alignment of type
 * ryeeo.
 */
namespace Arction.Wpf.ChartingMVVM
{
    interface IAlignedText
    {
        ryeeo Alignment { get; set; }
        string Text { get; set; }
    }
}
