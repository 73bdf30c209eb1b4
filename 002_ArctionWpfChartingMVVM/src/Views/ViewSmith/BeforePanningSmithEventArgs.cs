#region Using


using System.Windows;
using System.Xml.Serialization;

using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Annotations;

using dclReg = Arction.Wpf.ChartingMVVM;

#endregion Using

#pragma warning disable 0114, 0108

namespace Arction.Wpf.ChartingMVVM.Views.ViewSmith
{
    /// <summary>
    /// Event arguments for Panning events.
    /// </summary>
    public class BeforePanningSmithEventArgs : ViewRound.BeforePropChangeEventArgs<PointSmith>
    { }

    /// <summary>
    /// Event arguments for Panned events.
    /// </summary>
    public class PannedSmithEventArgs : ViewRound.AfterPropChangeEventArgs<PointSmith>
    { }
}
#pragma warning restore 0114, 108
