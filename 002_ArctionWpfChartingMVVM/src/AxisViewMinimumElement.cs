/// <summary>
/// View minimum element whose value passes through to the base constructor.
/// </summary>
internal class AxisViewMinimumElement : ryedv {
    /// <summary>
    /// Default constructor
    /// </summary>
    public AxisViewMinimumElement() {
    }
    /// <summary>
    /// Constructor with initial property value
    /// </summary>
    public AxisViewMinimumElement(string value) : base(value) {
    }

    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(59587);}
    }
}
