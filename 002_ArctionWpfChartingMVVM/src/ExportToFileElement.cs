/// <summary>
/// Describes an export to a file. The path is handed to xdowg as a ryedz, while size, resolution, a
/// ryeem Mode, thickness and a Color string sit in the inherited cufas collection under ryehn.relyo
/// keys. wgoei reads and writes the path through cufar[0] as a ryedz.
/// </summary>
internal class ExportToFileElement : ryedy, ryedt {
    /// <summary>
    /// Default constructor
    /// </summary>
    public ExportToFileElement() {
    }
    /// <summary>
    /// Constructor with initial property value
    /// </summary>
    public ExportToFileElement(string filePath) {
        // The default constructor makes no xdowg call, so only the path overloads hand a ryedz to
        // the base.
        ryedz node = new ryedz(filePath);
        xdowg(node);
    }
    /// <summary>
    /// Constructor with initial property values
    /// </summary>
    public ExportToFileElement(string filePath, float resolutionX, float resolutionY) {
        ryedz node = new ryedz(filePath);
        xdowg(node);
        // The float resolutions are converted with an explicit ryeeg cast before storage; no
        // constructor sets Height or Width.
        ResolutionX = (ryeeg)resolutionX;
        ResolutionY = (ryeeg)resolutionY;
    }

    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(60779);}
    }

    public ryeeg Height {
    get {return (ryeeg)cufas[ryehn.relyo(60790)];}
    set {cufas[ryehn.relyo(60787)] = value;}
    }

    public ryeeg Width {
    get {return (ryeeg)cufas[ryehn.relyo(60784)];}
    set {cufas[ryehn.relyo(60797)] = value;}
    }

    public ryeeg ResolutionX {
    get {return (ryeeg)cufas[ryehn.relyo(60794)];}
    set {cufas[ryehn.relyo(60792)] = value;}
    }

    public ryeeg ResolutionY {
    get {return (ryeeg)cufas[ryehn.relyo(60742)];}
    set {cufas[ryehn.relyo(60740)] = value;}
    }

    public ryeem Mode {
    get {return (ryeem)cufas[ryehn.relyo(60738)];}
    set {cufas[ryehn.relyo(60747)] = value;}
    }

    public ryeeg Thickness {
    get {return (ryeeg)cufas[ryehn.relyo(60756)];}
    set {cufas[ryehn.relyo(60761)] = value;}
    }

    public string Color {
    get {return (string)cufas[ryehn.relyo(60718)];}
    set {cufas[ryehn.relyo(60721)] = value;}
    }

    public string wgoei {
    get {return ((ryedz)cufar[0]).frkkj;}
    set {((ryedz)cufar[0]).frkkj = value;}
    }
}
