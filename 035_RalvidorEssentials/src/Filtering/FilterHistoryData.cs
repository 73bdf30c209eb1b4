/*
 * Holds four double arrays that start as null. ToString reports each array's length, or NULL when
 * it is unset, in the order H, L, N1, N2.
 */
using System.Text;
namespace Ralvidor.Essentials.Filtering {
  public class FilterHistoryData {
    public  double[] _lowhistory;
    public  double[] _highhistory;
    public  double[] _notch1history;
    public  double[] _notch2history;
    public FilterHistoryData() {
      _lowhistory = null;
      _highhistory = null;
      _notch1history = null;
      _notch2history = null;
    }
    /// <summary>
    /// Every part ends with a space; for example, only a 5-element high array set gives "H:5 L:
    /// NULL N1: NULL N2: NULL ".
    /// </summary>
    public override string ToString() {
      var Result = new StringBuilder();
      if (this._highhistory != null) Result.AppendFormat("H:{0} ", this._highhistory.Length); else Result.AppendFormat("H: NULL ");
      if (this._lowhistory != null) Result.AppendFormat("L:{0} ", this._lowhistory.Length); else Result.AppendFormat("L: NULL ");
      if (this._notch1history != null) Result.AppendFormat("N1:{0} ", this._notch1history.Length); else Result.AppendFormat("N1: NULL ");
      if (this._notch2history != null) Result.AppendFormat("N2:{0} ", this._notch2history.Length); else Result.AppendFormat("N2: NULL ");
      return Result.ToString();
    }
  }
}
