/// <summary>
/// Describes an export with a type name given through xeqok, or as a ryeeo through xeqoj. Size,
/// resolution, a ryeem Mode, thickness and a Color string are kept in the inherited cufas
/// collection under ryehn.relyo keys. FilePath is read from and written to cufar[0] as a ryedz
/// instead of cufas.
/// </summary>
internal class ExportToFromGridModelElement : ryedy, ryedu {
    /// <summary>
    /// Default constructor
    /// </summary>
    public ExportToFromGridModelElement() {
    }
    /// <summary>
    /// Constructor with initial property value
    /// </summary>
    public ExportToFromGridModelElement(string typeName) {
        // Both named constructors store only the name; none calls xdowg, so FilePath depends on
        // cufar[0] being filled elsewhere.
        xeqok = typeName;
    }
    /// <summary>
    /// Constructor with initial property values
    /// </summary>
    public ExportToFromGridModelElement(string typeName, float resolutionX, float resolutionY) {
        xeqok = typeName;
        // Each float resolution is cast explicitly to ryeeg before it goes to its setter.
        ResolutionX = (ryeeg)resolutionX;
        ResolutionY = (ryeeg)resolutionY;
    }

    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(60892);}
    }

    public ryeeg Height {
    get {return (ryeeg)cufas[ryehn.relyo(60839)];}
    set {cufas[ryehn.relyo(60836)] = value;}
    }

    public ryeeg Width {
    get {return (ryeeg)cufas[ryehn.relyo(60833)];}
    set {cufas[ryehn.relyo(60846)] = value;}
    }

    public ryeeg ResolutionX {
    get {return (ryeeg)cufas[ryehn.relyo(60843)];}
    set {cufas[ryehn.relyo(60841)] = value;}
    }

    public ryeeg ResolutionY {
    get {return (ryeeg)cufas[ryehn.relyo(60855)];}
    set {cufas[ryehn.relyo(60853)] = value;}
    }

    public ryeem Mode {
    get {return (ryeem)cufas[ryehn.relyo(60851)];}
    set {cufas[ryehn.relyo(60860)] = value;}
    }

    public ryeeg Thickness {
    get {return (ryeeg)cufas[ryehn.relyo(60805)];}
    set {cufas[ryehn.relyo(60810)] = value;}
    }

    public string Color {
    get {return (string)cufas[ryehn.relyo(60831)];}
    set {cufas[ryehn.relyo(62050)] = value;}
    }

    public string FilePath {
    get {return ((ryedz)cufar[0]).frkkj;}
    set {((ryedz)cufar[0]).frkkj = value;}
    }

    public ryeeo xeqoj {
    get {return new ryeeo(this);}
    set {value.qggev(this);}
    }

    public string xeqok {
    get {return (string)cufas[ryehn.relyo(62069)];}
    set {cufas[ryehn.relyo(62074)] = value;}
    }
}
