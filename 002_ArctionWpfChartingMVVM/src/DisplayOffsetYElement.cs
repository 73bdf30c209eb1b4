/// <summary>
/// Vertical display offset element. Its type can be given as a ryeeo object or by name.
/// </summary>
internal class DisplayOffsetYElement : ryedy, ryedu {
    /// <summary>
    /// Default constructor
    /// </summary>
    public DisplayOffsetYElement() {
    }
    /// <summary>
    /// Constructor with initial property value
    /// </summary>
    public DisplayOffsetYElement(ryeeo type) {
        xeqoj = type;
    }
    /// <summary>
    /// Constructor with initial property value
    /// </summary>
    public DisplayOffsetYElement(string typeName) {
        xeqok = typeName;
    }
    /// <summary>
    /// Constructor with initial property values
    /// </summary>
    public DisplayOffsetYElement(ryeeg lower, ryeeg upper, ryeeo type) {
        xeqoj = type;
        Lower = lower;
        Upper = upper;
    }
    /// <summary>
    /// Constructor with initial property values
    /// </summary>
    public DisplayOffsetYElement(ryeeg lower, ryeeg upper, string typeName) {
        xeqok = typeName;
        Lower = lower;
        Upper = upper;
    }

    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(61340);}
    }

    /// <summary>
    /// Maximum and Minimum are separate entries from Lower and Upper, and no constructor sets them.
    /// </summary>
    public ryeeg Maximum {
    get {return (ryeeg)cufas[ryehn.relyo(61336)];}
    set {cufas[ryehn.relyo(60514)] = value;}
    }

    public ryeeg Minimum {
    get {return (ryeeg)cufas[ryehn.relyo(60524)];}
    set {cufas[ryehn.relyo(60533)] = value;}
    }

    public ryeeg Lower {
    get {return (ryeeg)cufas[ryehn.relyo(60542)];}
    set {cufas[ryehn.relyo(60540)] = value;}
    }

    public ryeeg Upper {
    get {return (ryeeg)cufas[ryehn.relyo(60538)];}
    set {cufas[ryehn.relyo(60536)] = value;}
    }

    /// <summary>
    /// Each read builds a new ryeeo. Setting calls into the value, so null throws.
    /// </summary>
    public ryeeo xeqoj {
    get {return new ryeeo(this);}
    set {value.qggev(this);}
    }

    public string xeqok {
    get {return (string)cufas[ryehn.relyo(60486)];}
    set {cufas[ryehn.relyo(60491)] = value;}
    }
}
