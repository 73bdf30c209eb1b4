/// <summary>
/// Holds a vertical offset set: Offset and TopOffset, optional uppermost and lowest bounds, a ryeem
/// AmountChange, and ModifiedOffset and SeparateViewports strings. All are kept in the inherited
/// cufas collection under ryehn.relyo keys. The three constructors add values step by step: first
/// the two offsets, then the amount change, then the outer bounds as well.
/// </summary>
internal class DeviceBufferYOffsetElement : ryedv {
    /// <summary>
    /// Default constructor
    /// </summary>
    public DeviceBufferYOffsetElement() {
    }
    /// <summary>
    /// Constructor with initial properties
    /// </summary>
    public DeviceBufferYOffsetElement(ryeeg offset, ryeeg topOffset) {
        // Only Offset and TopOffset are written; AmountChange and the outer bounds are left to
        // later property sets.
        Offset = offset;
        TopOffset = topOffset;
    }
    /// <summary>
    /// Constructor with initial properties
    /// </summary>
    public DeviceBufferYOffsetElement(ryeeg offset, ryeeg topOffset, ryeem amountChange) {
        Offset = offset;
        TopOffset = topOffset;
        AmountChange = amountChange;
    }
    /// <summary>
    /// Constructor with initial properties
    /// </summary>
    public DeviceBufferYOffsetElement(ryeeg uppermostOffset, ryeeg lowestOffset, ryeeg offset, ryeeg topOffset, ryeem amountChange) {
        // The outer bounds are written first, then the same three values the shorter overload
        // writes, in the same order.
        UppermostOffset = uppermostOffset;
        LowestOffset = lowestOffset;
        Offset = offset;
        TopOffset = topOffset;
        AmountChange = amountChange;
    }

    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(61225);}
    }

    public ryeeg Offset {
    get {return (ryeeg)cufas[ryehn.relyo(61237)];}
    set {cufas[ryehn.relyo(61247)] = value;}
    }

    public ryeeg TopOffset {
    get {return (ryeeg)cufas[ryehn.relyo(61241)];}
    set {cufas[ryehn.relyo(61186)] = value;}
    }

    public ryeeg UppermostOffset {
    get {return (ryeeg)cufas[ryehn.relyo(61195)];}
    set {cufas[ryehn.relyo(61193)] = value;}
    }

    public ryeeg LowestOffset {
    get {return (ryeeg)cufas[ryehn.relyo(61207)];}
    set {cufas[ryehn.relyo(61205)] = value;}
    }

    /// <summary>
    /// ModifiedOffset and SeparateViewports are plain strings that no constructor sets.
    /// </summary>
    public string ModifiedOffset {
    get {return (string)cufas[ryehn.relyo(61203)];}
    set {cufas[ryehn.relyo(61211)] = value;}
    }

    public ryeem AmountChange {
    get {return (ryeem)cufas[ryehn.relyo(61411)];}
    set {cufas[ryehn.relyo(61419)] = value;}
    }

    public string SeparateViewports {
    get {return (string)cufas[ryehn.relyo(61427)];}
    set {cufas[ryehn.relyo(61391)] = value;}
    }
}
