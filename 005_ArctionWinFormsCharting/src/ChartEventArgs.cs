using System;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Base class of chart generated event arguments.
    /// </summary>
    public class ChartEventArgs : EventArgs
    {
    }
}
