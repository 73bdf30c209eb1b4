/*
 * Event argument types for tile fetching. They carry progress as a percentage with a writable
 * Cancel flag, a failure with an HTTP status code that defaults to NotFound, and a value to format
 * with its layer, a NaN default and its string form.
 */
namespace Arction.WinForms.Charting.Maps
{
  public class TileFetchProgressEventArgs : ChartEventArgs
  {
    public TileFetchProgressEventArgs()
      : base()
    {
    }

    public double Percentage;
    public bool Cancel = false;
  }

  public class TileFetchFailedEventArgs : ChartEventArgs
  {
      public TileFetchFailedEventArgs()
      : base()
    {
    }

      public System.Net.HttpStatusCode httpStatusCode = System.Net.HttpStatusCode.NotFound;
  }

  public class TileFormatValueEventArgs : ChartEventArgs
  {
      public TileFormatValueEventArgs()
      : base()
    {
    }

    public TileLayer Layer = null;
    public double Value = double.NaN;
    public string ValueAsString = string.Empty;

  }
}
