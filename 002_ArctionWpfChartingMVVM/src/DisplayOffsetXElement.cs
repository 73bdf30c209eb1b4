/// <summary>
/// Describes a horizontal display offset: ryeeg Maximum, Minimum, Lower and Upper values, a Format
/// string, and a type given either as a ryeeo through xeqoj or as a name through xeqok.
/// Constructors come in pairs, one taking a ryeeo and one a type name, each with or without the
/// lower and upper bounds.
/// </summary>
internal class DisplayOffsetXElement : ryedy, ryedu {
    /// <summary>
    /// Default constructor
    /// </summary>
    public DisplayOffsetXElement() {
    }
    /// <summary>
    /// Constructor with initial property value
    /// </summary>
    public DisplayOffsetXElement(ryeeo type) {
        xeqoj = type;
    }
    /// <summary>
    /// Constructor with initial property values
    /// </summary>
    public DisplayOffsetXElement(ryeeg lower, ryeeg upper, ryeeo type) {
        // The type is applied before the bounds, so Lower and Upper are written after whatever
        // qggev does to this element.
        xeqoj = type;
        Lower = lower;
        Upper = upper;
    }
    /// <summary>
    /// Constructor with initial property value
    /// </summary>
    public DisplayOffsetXElement(string typeName) {
        // The name is stored directly in cufas, with no ryeeo or qggev call involved.
        xeqok = typeName;
    }
    /// <summary>
    /// Constructor with initial property values
    /// </summary>
    public DisplayOffsetXElement(ryeeg lower, ryeeg upper, string typeName) {
        xeqok = typeName;
        Lower = lower;
        Upper = upper;
    }

    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(60496);}
    }

    public ryeeg Maximum {
    get {return (ryeeg)cufas[ryehn.relyo(60508)];}
    set {cufas[ryehn.relyo(60454)] = value;}
    }

    public ryeeg Minimum {
    get {return (ryeeg)cufas[ryehn.relyo(60448)];}
    set {cufas[ryehn.relyo(60457)] = value;}
    }

    public ryeeg Lower {
    get {return (ryeeg)cufas[ryehn.relyo(60466)];}
    set {cufas[ryehn.relyo(60464)] = value;}
    }

    public ryeeg Upper {
    get {return (ryeeg)cufas[ryehn.relyo(60478)];}
    set {cufas[ryehn.relyo(60476)] = value;}
    }

    public string Format {
    get {return (string)cufas[ryehn.relyo(60474)];}
    set {cufas[ryehn.relyo(60438)] = value;}
    }

    public ryeeo xeqoj {
    get {return new ryeeo(this);}
    set {value.qggev(this);}
    }

    public string xeqok {
    get {return (string)cufas[ryehn.relyo(60642)];}
    set {cufas[ryehn.relyo(60663)] = value;}
    }
}
