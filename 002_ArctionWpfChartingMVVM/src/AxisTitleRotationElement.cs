/// <summary>
/// Rotation element whose value passes through to the base constructor unchanged.
/// </summary>
internal class AxisTitleRotationElement : ryedv {
    /// <summary>
    /// Default constructor
    /// </summary>
    public AxisTitleRotationElement() {
    }
    /// <summary>
    /// Constructor with initial property value
    /// </summary>
    public AxisTitleRotationElement(string value) : base(value) {
    }

    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(59422);}
    }
}
