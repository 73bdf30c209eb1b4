/// <summary>
/// Error element whose message lives in a child node rather than in the property bag.
/// </summary>
internal class ErrorElement : ryedv, ryedt {
    /// <summary>
    /// Default constructor
    /// </summary>
    public ErrorElement() {
        ryedz node = new ryedz("");
        xdowg(node);
    }
    /// <summary>
    /// Constructor with initial properties
    /// </summary>
    public ErrorElement(string message) {
        ryedz node = new ryedz(message);
        xdowg(node);
    }
    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(60774);}
    }

    /// <summary>
    /// Error message.
    /// </summary>
    public string wgoei {
    // Reads and writes the text of the first child node.
    get {return ((ryedz)cufar[0]).frkkj;}
    set {((ryedz)cufar[0]).frkkj = value;}
    }
}
