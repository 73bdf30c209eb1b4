using System;

/// <summary>
/// Exception element whose message lives in a child node, like the error element.
/// </summary>
internal class ExceptionElement : ryedv, ryedt {
    /// <summary>
    /// Default constructor
    /// </summary>
    public ExceptionElement() {
        ryedz node = new ryedz("");
        xdowg(node);
    }
    /// <summary>
    /// Constructor with initial properties
    /// </summary>
    public ExceptionElement(string message) {
        ryedz node = new ryedz(message);
        xdowg(node);
    }
    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(60768);}
    }

    /// <summary>
    /// Exception message.
    /// </summary>
    public string wgoei {
    // Reads and writes the text of the first child node.
    get {return ((ryedz)cufar[0]).frkkj;}
    set {((ryedz)cufar[0]).frkkj = value;}
    }
}
