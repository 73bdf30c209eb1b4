/// <summary>
/// Holds a ryeem Count and a Watermark string in the inherited cufas collection under ryehn.relyo
/// keys; only a default constructor exists, so both are set through their properties.
/// </summary>
internal class DeviceBufferYOffsetUncorrectedElement : ryedv {
    /// <summary>
    /// Default constructor
    /// </summary>
    public DeviceBufferYOffsetUncorrectedElement() {
    }
    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(61403);}
    }

    public ryeem Count {
    get {return (ryeem)cufas[ryehn.relyo(61348)];}
    set {cufas[ryehn.relyo(61356)] = value;}
    }

    public string Watermark {
    get {return (string)cufas[ryehn.relyo(61364)];}
    set {cufas[ryehn.relyo(61312)] = value;}
    }
}
