/// <summary>
/// Holds four ryeeg offsets, one for each of the left, right, top and bottom sides, each kept in
/// the inherited cufas collection under a ryehn.relyo key, with yxigb naming the tag.
/// </summary>
internal class DeviceBufferXOffsetElement : ryedy {
    /// <summary>
    /// Default constructor
    /// </summary>
    public DeviceBufferXOffsetElement() {
    }
    /// <summary>
    /// Constructor with initial properties
    /// </summary>
    public DeviceBufferXOffsetElement(ryeeg leftOffset, ryeeg rightOffset, ryeeg topOffset, ryeeg bottomOffset) {
        // The constructor writes left, right, top, bottom, unlike the property declarations, which
        // list top and bottom first; the order only decides when each setter runs.
        LeftOffset = leftOffset;
        RightOffset = rightOffset;
        TopOffset = topOffset;
        BottomOffset = bottomOffset;
    }
    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(61248);}
    }

    public ryeeg TopOffset {
    get {return (ryeeg)cufas[ryehn.relyo(61259)];}
    set {cufas[ryehn.relyo(61269)] = value;}
    }

    public ryeeg BottomOffset {
    get {return (ryeeg)cufas[ryehn.relyo(61279)];}
    set {cufas[ryehn.relyo(61272)] = value;}
    }

    public ryeeg LeftOffset {
    get {return (ryeeg)cufas[ryehn.relyo(61217)];}
    set {cufas[ryehn.relyo(61231)] = value;}
    }

    public ryeeg RightOffset {
    get {return (ryeeg)cufas[ryehn.relyo(61229)];}
    set {cufas[ryehn.relyo(61227)] = value;}
    }
}
