/// <summary>
/// Holds the single upper limit for the device buffers.
/// </summary>
internal class DeviceBuffersMaxElement : ryedy {
    /// <summary>
    /// Default constructor
    /// </summary>
    public DeviceBuffersMaxElement() {
    }

    /// <summary>
    /// Constructor with initial properties
    /// </summary>
    public DeviceBuffersMaxElement(ryeel maximum) {
        Maximum = maximum;
    }

    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(61085);}
    }

    public ryeel Maximum {
    get {return (ryeel)cufas[ryehn.relyo(61285)];}
    set {cufas[ryehn.relyo(61294)] = value;}
    }
}
