/// <summary>
/// View maximum element whose value passes through to the base constructor.
/// </summary>
internal class AxisViewMaximumElement : ryedv {
    private string tagName;
    /// <summary>
    /// Default constructor
    /// </summary>
    public AxisViewMaximumElement() {
        tagName = ryehn.relyo(59598);
    }
    /// <summary>
    /// Constructor with initial property value
    /// </summary>
    public AxisViewMaximumElement(string value) : base(value) {
        tagName = ryehn.relyo(59598);
    }

    //Property XML-tag
    public override string yxigb {
        get {return tagName;}
    }
}
