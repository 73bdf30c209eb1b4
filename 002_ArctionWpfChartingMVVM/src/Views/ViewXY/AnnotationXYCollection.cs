using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Views;
using System.Windows.Media.TextFormatting;
using System.Windows;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Collection of annotations.
    /// </summary>
    public class AnnotationXYCollection : ChildObjectCollection<AnnotationXY>
    {
        #region constructors and destructor 

        /// <summary>
        /// Constructor.
        /// </summary>
        public AnnotationXYCollection()
        {
        }
        #endregion
    }
}
