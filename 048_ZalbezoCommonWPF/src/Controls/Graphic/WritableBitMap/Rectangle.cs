/*
 * Inclusive pixel corners of one cell or bar, set by layout code.
 */
namespace Zalbezo.Common.WPF.Controls.Graphic.WritableBitMap;

public class Rectangle
{
    public int X1 { get; set; }
    public int X2 { get; set; }
    public int Y1 { get; set; }
    public int Y2 { get; set; }
}
