/// <summary>
/// Unlike its siblings, this element's tag name is chosen per instance.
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
    public AxisViewMaximumElement(string value) {
        tagName = value;
    }

    //Property XML-tag
    public override string yxigb {
        get {return tagName;}
    }
}
