/// <summary>
/// Holds the single lower limit for the device buffers.
/// </summary>
internal class DeviceBuffersMinElement : ryedy {
    /// <summary>
    /// Default constructor
    /// </summary>
    public DeviceBuffersMinElement() {
    }

    /// <summary>
    /// Constructor with initial properties
    /// </summary>
    public DeviceBuffersMinElement(ryeel minimum) {
        Minimum = minimum;
    }

    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(61303);}
    }

    public ryeel Minimum {
    get {return (ryeel)cufas[ryehn.relyo(61310)];}
    set {cufas[ryehn.relyo(61255)] = value;}
    }
}
