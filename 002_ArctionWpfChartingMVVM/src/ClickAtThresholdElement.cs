/// <summary>
/// Describes a click threshold: horizontal and vertical distances, an optional marker width and
/// height, a ryeem Count, three spacing strings and a ryeec PreserveX. All of these are kept in the
/// inherited cufas collection under ryehn.relyo keys. Both constructors fill the same distance and
/// count properties; the longer one also sets the marker size first.
/// </summary>
internal class ClickAtThresholdElement : ryedy {
    /// <summary>
    /// Default constructor
    /// </summary>
    public ClickAtThresholdElement() {
    }

    /// <summary>
    /// Constructor with initial properties
    /// </summary>
    public ClickAtThresholdElement(ryeeg horizontalDistance, ryeeg verticalDistance, ryeem count) {
        // This overload writes only the two distances and the count; the marker properties are not
        // touched.
        HorizontalDistance = horizontalDistance;
        VerticalDistance = verticalDistance;
        Count = count;
    }

    /// <summary>
    /// Constructor with initial properties
    /// </summary>
    public ClickAtThresholdElement(ryeeg markerWidth, ryeeg markerHeight, ryeeg horizontalDistance, ryeeg verticalDistance, ryeem count) {
        // Marker size is written before the distances and count, each through its property setter,
        // so every argument goes into cufas under that property's key.
        MarkerWidth = markerWidth;
        MarkerHeight = markerHeight;
        HorizontalDistance = horizontalDistance;
        VerticalDistance = verticalDistance;
        Count = count;
    }

    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(59807);}
    }

    public ryeeg HorizontalDistance {
    get {return (ryeeg)cufas[ryehn.relyo(61031)];}
    set {cufas[ryehn.relyo(61025)] = value;}
    }

    public ryeeg VerticalDistance {
    get {return (ryeeg)cufas[ryehn.relyo(61035)];}
    set {cufas[ryehn.relyo(61044)] = value;}
    }

    public ryeeg MarkerWidth {
    get {return (ryeeg)cufas[ryehn.relyo(61053)];}
    set {cufas[ryehn.relyo(61051)] = value;}
    }

    public ryeeg MarkerHeight {
    get {return (ryeeg)cufas[ryehn.relyo(61049)];}
    set {cufas[ryehn.relyo(60999)] = value;}
    }

    public ryeem Count {
    get {return (ryeem)cufas[ryehn.relyo(60997)];}
    set {cufas[ryehn.relyo(61005)] = value;}
    }

    /// <summary>
    /// The spacing values are strings, unlike the ryeeg distances, so no numeric form is imposed on
    /// what is stored.
    /// </summary>
    public string HorizontalSpacing {
    get {return (string)cufas[ryehn.relyo(61013)];}
    set {cufas[ryehn.relyo(60961)] = value;}
    }

    public string VerticalSpacing {
    get {return (string)cufas[ryehn.relyo(60989)];}
    set {cufas[ryehn.relyo(60928)] = value;}
    }

    public string Spacing {
    get {return (string)cufas[ryehn.relyo(60947)];}
    set {cufas[ryehn.relyo(61167)] = value;}
    }

    public ryeec PreserveX {
    get {return (ryeec)cufas[ryehn.relyo(61179)];}
    set {cufas[ryehn.relyo(61130)] = value;}
    }
}
