/// <summary>
/// Carries an axis type in two forms: a ryeeo wrapper through xeqoj and a plain name through xeqok.
/// An AxisTypeValue string is kept beside them, and all strings sit in cufas under ryehn.relyo
/// keys.
/// </summary>
internal class AxisTypeElement : ryedy, ryedu {
    /// <summary>
    /// Default constructor
    /// </summary>
    public AxisTypeElement() {
    }
    /// <summary>
    /// Constructor with initial property value
    /// </summary>
    public AxisTypeElement(string value) {
        xeqok = value;
    }

    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(59417);}
    }

    public ryeeo xeqoj {
    // Each read builds a new ryeeo over this element; a write hands this element to the value's
    // qggev.
    get {return new ryeeo(this);}
    set {value.qggev(this);}
    }

    public string xeqok {
    get {return (string)cufas[ryehn.relyo(59623)];}
    set {cufas[ryehn.relyo(59628)] = value;}
    }

    public string AxisTypeValue {
    get {return (string)cufas[ryehn.relyo(59633)];}
    set {cufas[ryehn.relyo(59642)] = value;}
    }
}
