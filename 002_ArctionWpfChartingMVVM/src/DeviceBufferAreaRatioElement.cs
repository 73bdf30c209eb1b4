/// <summary>
/// Holds four ryeeg ratios, one for each of the left, right, top and bottom sides, each stored in
/// the inherited cufas collection under a ryehn.relyo key, with yxigb naming the tag. The
/// constructor only passes values to the setters; nothing checks their range or whether they add up
/// to anything.
/// </summary>
internal class DeviceBufferAreaRatioElement : ryedy {
    /// <summary>
    /// Default constructor
    /// </summary>
    public DeviceBufferAreaRatioElement() {
    }
    /// <summary>
    /// Constructor with initial properties
    /// </summary>
    public DeviceBufferAreaRatioElement(ryeeg leftRatio, ryeeg rightRatio, ryeeg topRatio, ryeeg bottomRatio) {
        LeftRatio = leftRatio;
        RightRatio = rightRatio;
        TopRatio = topRatio;
        BottomRatio = bottomRatio;
    }
    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(61145);}
    }

    public ryeeg LeftRatio {
    get {return (ryeeg)cufas[ryehn.relyo(61092)];}
    set {cufas[ryehn.relyo(61089)] = value;}
    }

    public ryeeg RightRatio {
    get {return (ryeeg)cufas[ryehn.relyo(61102)];}
    set {cufas[ryehn.relyo(61099)] = value;}
    }

    public ryeeg TopRatio {
    get {return (ryeeg)cufas[ryehn.relyo(61096)];}
    set {cufas[ryehn.relyo(61109)] = value;}
    }

    public ryeeg BottomRatio {
    get {return (ryeeg)cufas[ryehn.relyo(61106)];}
    set {cufas[ryehn.relyo(61119)] = value;}
    }
}
