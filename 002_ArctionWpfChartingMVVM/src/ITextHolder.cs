/*
 * Internal by default, this contract exposes a single readable and writable Text string.
 */
namespace Arction.Wpf.ChartingMVVM
{
    interface ITextHolder
    {
        string Text { get; set; }
    }
}
