/// <summary>
/// Title element. Its only content is the value passed to the base constructor.
/// </summary>
internal class AxisTitleElement : ryedv {
    /// <summary>
    /// Default constructor
    /// </summary>
    public AxisTitleElement() {
    }
    /// <summary>
    /// Constructor with initial property value
    /// </summary>
    public AxisTitleElement(string value) : base(value) {
    }

    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(59415);}
    }
}
