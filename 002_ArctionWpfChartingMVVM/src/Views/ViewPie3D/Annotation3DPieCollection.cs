/*
 * Defines a typed collection for 3D pie annotations by deriving from ChildObjectCollection with
 * Annotation3DPie as the element type, adding only an empty public constructor and no members of
 * its own.
 */
using System.Windows;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM.Views.ViewPie3D
{
    ///--------------------------------------------------------------------------------------------------
    /// <summary>
    /// 3D pie annotation collection.
    /// </summary>
    ///--------------------------------------------------------------------------------------------------
    public class Annotation3DPieCollection : ChildObjectCollection<Annotation3DPie>
    {
        public Annotation3DPieCollection()
        {
            
        }
    }
}
