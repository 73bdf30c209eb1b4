/*
 * Wraps a MATLAB class instance so C# code can create it, read and write its Val property, call
 * its methods and compare instances. Each wrapper holds two opaque references: the MATLAB object
 * handle and the provider that runs the engine session. Instance methods dispatch dynamically
 * through the handle, while the comparison operators and hashing go through the provider. Implicit
 * conversions to and from MATLABObject let a wrapper cross the engine boundary.
 */
namespace NorleVex {
  using MathWorks.MATLAB.Types;

  [MATLABClassAttribute("EnchantedArithmetic")]
  public class EnchantedArithmetic : System.IEquatable<EnchantedArithmetic> {
    private object _objrep;
    private object _matlab;
    public EnchantedArithmetic(MATLABProvider _matlab, double seed) {
      this._matlab = _matlab;
      // The 1 in RunOptions matches the single value captured here; the void calls below pass 0
      // and discard any result.
      this._objrep = (MATLABArray)((dynamic)this._matlab).EnchantedArithmetic(new RunOptions(1, false), seed);
    }
    /// <summary>
    /// Used only by the MATLABObject conversion, which fills both fields in its initializer.
    /// </summary>
    private EnchantedArithmetic() {
    }
    public double Val {
      get {
        return ((dynamic)_matlab).matlab.@internal.engine.getProperty(_objrep, "Val");
      }
      set {
        // setProperty returns the object representation, and it replaces _objrep so that later
        // reads see the new Val.
        this._objrep = ((dynamic)_matlab).matlab.@internal.engine.setProperty(_objrep, "Val", value);
      }
    }
    public void Substract(double val) {
      ((dynamic)_objrep).Substract(new RunOptions(0, false), (dynamic)val);
    }
    /// <summary>
    /// Unlike the void overload, this one returns the method's result through v.
    /// </summary>
    public void Substract(double val, out double v) {
      v = (double)((dynamic)_objrep).Substract(new RunOptions(1, false), (dynamic)val);
    }
    public void Add(double val) {
      ((dynamic)_objrep).Add(new RunOptions(0, false), (dynamic)val);
    }
    public void Add(double val, out double v) {
      v = (double)((dynamic)_objrep).Add(new RunOptions(1, false), (dynamic)val);
    }
    public void eq(object B) {
      ((dynamic)_objrep).eq(new RunOptions(0, false), B);
    }
    public void ne(object B) {
      ((dynamic)_objrep).ne(new RunOptions(0, false), B);
    }
    /// <summary>
    /// Every operator takes the provider from obj1, so the left operand must not be null.
    /// </summary>
    public static bool operator <(EnchantedArithmetic obj1, EnchantedArithmetic obj2) {
      return ((dynamic)obj1._matlab).lt(obj1, obj2);
    }
    public static bool operator >(EnchantedArithmetic obj1, EnchantedArithmetic obj2) {
      return ((dynamic)obj1._matlab).gt(obj1, obj2);
    }
    public static bool operator <=(EnchantedArithmetic obj1, EnchantedArithmetic obj2) {
      return ((dynamic)obj1._matlab).le(obj1, obj2);
    }
    public static bool operator >=(EnchantedArithmetic obj1, EnchantedArithmetic obj2) {
      return ((dynamic)obj1._matlab).ge(obj1, obj2);
    }
    public void delete() {
      ((dynamic)_objrep).delete(new RunOptions(0, false));
    }
    public void isvalid() {
      ((dynamic)_objrep).isvalid(new RunOptions(0, false));
    }
    public void isvalid(out object validity) {
      validity = (MATLABArray)((dynamic)_objrep).isvalid(new RunOptions(1, false));
    }
    public static bool operator ==(EnchantedArithmetic obj1, EnchantedArithmetic obj2) {
      return ((dynamic)obj1._matlab).eq(obj1, obj2);
    }
    public static bool operator !=(EnchantedArithmetic obj1, EnchantedArithmetic obj2) {
      return ((dynamic)obj1._matlab).ne(obj1, obj2);
    }
    public override bool Equals(object obj) {
      if (obj == null) {
        return false;
      }
      // A cast failure for a non-EnchantedArithmetic argument, or any error from the engine
      // comparison, is caught and yields false.
      try {
        return this == (EnchantedArithmetic)obj;
      } catch {
        return false;
      }
    }
    public bool Equals(EnchantedArithmetic obj) {
      return this == obj;
    }
    public override int GetHashCode() {
      // The engine returns a 64-bit key, which is folded to an int.
      ulong hash = ((dynamic)_matlab).keyHash(_objrep);
      return hash.GetHashCode();
    }
    public static implicit operator MATLABObject(EnchantedArithmetic enchantedarithmetic) {
      return (dynamic)enchantedarithmetic._objrep;
    }
    public static implicit operator EnchantedArithmetic(MATLABObject _obj) {
      return new EnchantedArithmetic() {
        _objrep = _obj, _matlab = typeof(MATLABObject).GetField("Matlab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(_obj)
      };
    }
  }
}
