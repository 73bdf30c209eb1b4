/// <summary>
/// Stores the extent of a bitmap as four ryeeg bounds in the inherited cufas collection under
/// ryehn.relyo keys, with yxigb giving the tag name.
/// </summary>
internal class BitmapElement : ryedy {
    /// <summary>
    /// Default constructor
    /// </summary>
    public BitmapElement() {
    }

    /// <summary>
    /// Constructor with initial properties
    /// </summary>
    public BitmapElement(ryeeg xMax, ryeeg xMin, ryeeg yMax, ryeeg yMin) {
        // Arguments come maximum first for each axis, X then Y, matching AxisViewElement rather
        // than AxisElement.
        XMax = xMax;
        XMin = xMin;
        YMax = yMax;
        YMin = yMin;
    }

    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(60350);}
    }

    public ryeeg XMax {
    get {return (ryeeg)cufas[ryehn.relyo(60294)];}
    set {cufas[ryehn.relyo(60291)] = value;}
    }

    public ryeeg XMin {
    get {return (ryeeg)cufas[ryehn.relyo(60288)];}
    set {cufas[ryehn.relyo(60301)] = value;}
    }

    public ryeeg YMax {
    get {return (ryeeg)cufas[ryehn.relyo(60298)];}
    set {cufas[ryehn.relyo(60311)] = value;}
    }

    public ryeeg YMin {
    get {return (ryeeg)cufas[ryehn.relyo(60308)];}
    set {cufas[ryehn.relyo(60305)] = value;}
    }
}
