/// <summary>
/// Element with only a tag and an optional value. The value goes to the base constructor.
/// </summary>
internal class AxisTickStrategyElement : ryedy {
    /// <summary>
    /// Default constructor
    /// </summary>
    public AxisTickStrategyElement() {
    }
    /// <summary>
    /// Constructor with initial property value
    /// </summary>
    public AxisTickStrategyElement(string value) : base(value) {
    }

    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(59401);}
    }
}
