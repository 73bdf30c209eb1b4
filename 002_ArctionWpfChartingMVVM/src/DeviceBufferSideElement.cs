/// <summary>
/// Per-side element holding an enabled flag and a width.
/// </summary>
internal class DeviceBufferSideElement : ryedy {
    /// <summary>
    /// Default constructor
    /// </summary>
    public DeviceBufferSideElement() {
    }
    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(61116);}
    }

    /// <summary>
    /// The setter stores the flag as is, while the getter casts the stored entry
    /// back to ryeek.
    /// </summary>
    public ryeek Enabled {
    get {return (ryeek)cufas[ryehn.relyo(61063)];}
    set {cufas[ryehn.relyo(61061)] = value;}
    }

    public ryeef Width {
    get {return (ryeef)cufas[ryehn.relyo(61059)];}
    set {cufas[ryehn.relyo(61064)] = value;}
    }
}
