/// <summary>
/// Holds an axis view: ryeeg X and Y bounds, a ViewPortRectangle string, a ryeec Option and a
/// UseUtc string. Each is kept in the inherited cufas collection under a ryehn.relyo key, and yxigb
/// names the element's tag.
/// </summary>
internal class AxisViewElement : ryedy {
    /// <summary>
    /// Default constructor
    /// </summary>
    public AxisViewElement() {
    }
    /// <summary>
    /// Constructor with initial properties
    /// </summary>
    public AxisViewElement(ryeeg xMax, ryeeg xMin, ryeeg yMax, ryeeg yMin) {
        // Unlike AxisElement, this constructor takes the maximum before the minimum for each axis,
        // so callers moving between the two must reorder their arguments.
        XMax = xMax;
        XMin = xMin;
        YMax = yMax;
        YMin = yMin;
    }

    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(59613);}
    }

    public ryeeg XMax {
    get {return (ryeeg)cufas[ryehn.relyo(59566)];}
    set {cufas[ryehn.relyo(59563)] = value;}
    }

    public ryeeg XMin {
    get {return (ryeeg)cufas[ryehn.relyo(59560)];}
    set {cufas[ryehn.relyo(59573)] = value;}
    }

    public ryeeg YMax {
    get {return (ryeeg)cufas[ryehn.relyo(59570)];}
    set {cufas[ryehn.relyo(59583)] = value;}
    }

    public ryeeg YMin {
    get {return (ryeeg)cufas[ryehn.relyo(59580)];}
    set {cufas[ryehn.relyo(59577)] = value;}
    }

    public string ViewPortRectangle {
    get {return (string)cufas[ryehn.relyo(59526)];}
    set {cufas[ryehn.relyo(59528)] = value;}
    }

    public ryeec Option {
    get {return (ryeec)cufas[ryehn.relyo(59546)];}
    set {cufas[ryehn.relyo(59752)] = value;}
    }

    public string UseUtc {
    // UseUtc is kept as a string rather than a flag type, so any text the caller sets is stored
    // unchecked.
    get {return (string)cufas[ryehn.relyo(59718)];}
    set {cufas[ryehn.relyo(59721)] = value;}
    }
}
