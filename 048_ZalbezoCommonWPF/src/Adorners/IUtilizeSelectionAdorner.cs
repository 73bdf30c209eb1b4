/*
 * Receives a finished drag selection, either as a rectangle or as a polygon.
 */
using System.Collections.Generic;
using System.Windows;

namespace Zalbezo.Common.WPF.Adorners
{
    public interface IUtilizeSelectionAdorner
    {
        void Select(Rect rect);
        void Select(List<Point> polygon);
    }
}
