/// <summary>
/// Describes an axis as a property bag. The four ryeeg bounds and the Title, TickFormat and Culture
/// strings are read from and written to the inherited cufas collection, under keys produced by
/// ryehn.relyo. yxigb supplies the element's tag.
/// </summary>
internal class AxisElement : ryedv {
    /// <summary>
    /// Default constructor
    /// </summary>
    public AxisElement() {
    }
    /// <summary>
    /// Constructor with initial properties
    /// </summary>
    public AxisElement(ryeeg xMin, ryeeg xMax, ryeeg yMin, ryeeg yMax) {
        // The bounds go through the property setters in X-then-Y order, minimum before maximum,
        // and nothing here checks that a minimum lies below its maximum.
        XMin = xMin;
        XMax = xMax;
        YMin = yMin;
        YMax = yMax;
    }

    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(60318);}
    }

    public ryeeg YMin {
    // The stored entry is cast back to ryeeg, so an entry of another type fails at this read
    // rather than at the setter.
    get {return (ryeeg)cufas[ryehn.relyo(59495)];}
    set {cufas[ryehn.relyo(59489)] = value;}
    }

    public ryeeg YMax {
    get {return (ryeeg)cufas[ryehn.relyo(59499)];}
    set {cufas[ryehn.relyo(59508)] = value;}
    }

    public ryeeg XMin {
    get {return (ryeeg)cufas[ryehn.relyo(59517)];}
    set {cufas[ryehn.relyo(59515)] = value;}
    }

    public ryeeg XMax {
    get {return (ryeeg)cufas[ryehn.relyo(59513)];}
    set {cufas[ryehn.relyo(59463)] = value;}
    }

    public string Title {
    get {return (string)cufas[ryehn.relyo(59461)];}
    set {cufas[ryehn.relyo(59467)] = value;}
    }

    public string TickFormat {
    get {return (string)cufas[ryehn.relyo(59473)];}
    set {cufas[ryehn.relyo(59429)] = value;}
    }

    public string Culture {
    get {return (string)cufas[ryehn.relyo(59433)];}
    set {cufas[ryehn.relyo(59450)] = value;}
    }
}
