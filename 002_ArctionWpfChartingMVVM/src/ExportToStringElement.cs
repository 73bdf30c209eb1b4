/// <summary>
/// Describes an export whose text value is handed to xdowg as a ryedz. Size, resolution, a ryeem
/// Mode, thickness and a Color string sit beside it in the inherited cufas collection under
/// ryehn.relyo keys.
/// </summary>
internal class ExportToStringElement : ryedy, ryedt {
    /// <summary>
    /// Default constructor
    /// </summary>
    public ExportToStringElement() {
    }
    /// <summary>
    /// Constructor with initial property value
    /// </summary>
    public ExportToStringElement(string value) {
        // The default constructor makes no xdowg call, so only these value overloads supply a
        // ryedz to the base.
        ryedz node = new ryedz(value);
        xdowg(node);
    }
    /// <summary>
    /// Constructor with initial property values
    /// </summary>
    public ExportToStringElement(string value, float resolutionX, float resolutionY) {
        ryedz node = new ryedz(value);
        xdowg(node);
        // Resolutions are cast from float to ryeeg and stored only by this overload; Height,
        // Width, Mode, Thickness and Color are left to their setters.
        ResolutionX = (ryeeg)resolutionX;
        ResolutionY = (ryeeg)resolutionY;
    }

    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(60676);}
    }

    public ryeeg Height {
    get {return (ryeeg)cufas[ryehn.relyo(60686)];}
    set {cufas[ryehn.relyo(60683)] = value;}
    }

    public ryeeg Width {
    get {return (ryeeg)cufas[ryehn.relyo(60680)];}
    set {cufas[ryehn.relyo(60693)] = value;}
    }

    public ryeeg ResolutionX {
    get {return (ryeeg)cufas[ryehn.relyo(60690)];}
    set {cufas[ryehn.relyo(60688)] = value;}
    }

    public ryeeg ResolutionY {
    get {return (ryeeg)cufas[ryehn.relyo(60702)];}
    set {cufas[ryehn.relyo(60700)] = value;}
    }

    public ryeem Mode {
    get {return (ryeem)cufas[ryehn.relyo(60698)];}
    set {cufas[ryehn.relyo(60899)] = value;}
    }

    public ryeeg Thickness {
    get {return (ryeeg)cufas[ryehn.relyo(60908)];}
    set {cufas[ryehn.relyo(60913)] = value;}
    }

    public string Color {
    get {return (string)cufas[ryehn.relyo(60870)];}
    set {cufas[ryehn.relyo(60873)] = value;}
    }

    /// <summary>
    /// Reading or writing wgoei casts cufar[0] to ryedz and uses its frkkj string.
    /// </summary>
    public string wgoei {
    get {return ((ryedz)cufar[0]).frkkj;}
    set {((ryedz)cufar[0]).frkkj = value;}
    }
}
