/// <summary>
/// Element with only a tag and an optional value. The value goes to the base constructor.
/// </summary>
internal class AxisTitleVisibleElement : ryedy {
    /// <summary>
    /// Default constructor
    /// </summary>
    public AxisTitleVisibleElement() {
    }
    /// <summary>
    /// Constructor with initial property value
    /// </summary>
    public AxisTitleVisibleElement(string value) : base(value) {
    }

    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(59403);}
    }
}
