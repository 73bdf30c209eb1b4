/*
 * A collection that holds HorizontalScrollBar children, with all behaviour inherited from
 * ChildObjectCollection.
 */
using Arction.Wpf.ChartingMVVM;


namespace Arction.Wpf.ChartingMVVM
{
    public class HorizontalScrollBarCollection : ChildObjectCollection<HorizontalScrollBar>
    {
        /// <summary>
        /// <para>
        /// Constructor.
        /// </para>
        /// </summary>
        public HorizontalScrollBarCollection ()
        {
        }
    }
}
