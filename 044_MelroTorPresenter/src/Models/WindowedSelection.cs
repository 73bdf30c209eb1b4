/*
 * Holds an integer From/To pair describing a selection window.
 */
namespace MelroTor.Presenter.Models
{
    public class WindowedSelection
    {
        public WindowedSelection(int from, int to)
        {
            From = from;
            To = to;
        }
        public WindowedSelection()
        {
        }

        public int From { get; set; }
        public int To { get; set; }
        /// <summary>
        /// Only inequality is checked: (5,5) and the default (0,0) count as no range, while (5,10)
        /// and (10,5) both count as a range.
        /// </summary>
        public bool IsRangeSelected()
        {
            return From != To;
        }
    }
}
