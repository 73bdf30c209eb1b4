/// <summary>
/// Describes a click mark whose border size and alpha are ryeeg values kept in the inherited cufas
/// collection.
/// </summary>
internal class ClickElement : ryedy {
    /// <summary>
    /// Default constructor
    /// </summary>
    public ClickElement() {
    }

    /// <summary>
    /// Constructor with initial properties
    /// </summary>
    public ClickElement(ryeeg borderSize, ryeei color) {
        BorderSize = borderSize;
        // The color itself goes to xvqxh.rcfvh under its own key rather than into this element's
        // properties.
        xvqxh.rcfvh(ryehn.relyo(59815), color);
        // Alpha scales the color's A by 255, so an A of 255 gives 1 and an A of 51 gives 0.2.
        Alpha = (ryeeg)(color.mjtts.A / 255f);
    }

    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(59820);}
    }

    public ryeeg Alpha {
    get {return (ryeeg)cufas[ryehn.relyo(59831)];}
    set {cufas[ryehn.relyo(59834)] = value;}
    }

    public ryeeg BorderSize {
    get {return (ryeeg)cufas[ryehn.relyo(59789)];}
    set {cufas[ryehn.relyo(59798)] = value;}
    }
}
