/// <summary>
/// Describes a pan of a bitmap along an axis: four Bitmap-prefixed ryeeg bounds, a single XMax, an
/// Axis name, a ryeec Option and a UseUtc string. All of them are read from and written to the
/// inherited cufas collection under ryehn.relyo keys. Only the default constructor exists, so every
/// value is set through the properties after construction.
/// </summary>
internal class BitmapAxisPanElement : ryedy {
    /// <summary>
    /// Default constructor
    /// </summary>
    public BitmapAxisPanElement() {
    }

    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(59740);}
    }

    public ryeeg BitmapXMax {
    get {return (ryeeg)cufas[ryehn.relyo(59693)];}
    set {cufas[ryehn.relyo(59690)] = value;}
    }

    public ryeeg BitmapXMin {
    get {return (ryeeg)cufas[ryehn.relyo(59703)];}
    set {cufas[ryehn.relyo(59700)] = value;}
    }

    public ryeeg BitmapYMax {
    get {return (ryeeg)cufas[ryehn.relyo(59697)];}
    set {cufas[ryehn.relyo(59711)] = value;}
    }

    public ryeeg BitmapYMin {
    get {return (ryeeg)cufas[ryehn.relyo(59709)];}
    set {cufas[ryehn.relyo(59706)] = value;}
    }

    /// <summary>
    /// Only an X maximum is kept beside the bitmap bounds; there is no matching XMin property.
    /// </summary>
    public ryeeg XMax {
    get {return (ryeeg)cufas[ryehn.relyo(59655)];}
    set {cufas[ryehn.relyo(59652)] = value;}
    }

    public string Axis {
    get {return (string)cufas[ryehn.relyo(59649)];}
    set {cufas[ryehn.relyo(59667)] = value;}
    }

    public ryeec Option {
    get {return (ryeec)cufas[ryehn.relyo(59877)];}
    set {cufas[ryehn.relyo(59891)] = value;}
    }

    public string UseUtc {
    get {return (string)cufas[ryehn.relyo(59841)];}
    set {cufas[ryehn.relyo(59860)] = value;}
    }
}
