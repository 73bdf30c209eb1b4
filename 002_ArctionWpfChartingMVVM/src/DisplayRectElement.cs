/*
 * Describes a display rectangle with ryeeg Maximum, Minimum, Lower and Upper values, a Format
 * string, and a type exposed as Type (a ryeeo) and TypeName (a string). Everything except Type
 * lives in the inherited cufas collection under ryehn.relyo keys.
 */
using System;

internal class DisplayRectElement : ryedy {
    /// <summary>
    /// Default constructor
    /// </summary>
    public DisplayRectElement() {
    }
    //Property XML-tag
    public override string yxigb {
        get {return ryehn.relyo(60668);}
    }

    public ryeeg Maximum {
    get {return (ryeeg)cufas[ryehn.relyo(60614)];}
    set {cufas[ryehn.relyo(60608)] = value;}
    }

    public ryeeg Minimum {
    get {return (ryeeg)cufas[ryehn.relyo(60618)];}
    set {cufas[ryehn.relyo(60627)] = value;}
    }

    public ryeeg Lower {
    get {return (ryeeg)cufas[ryehn.relyo(60636)];}
    set {cufas[ryehn.relyo(60634)] = value;}
    }

    public ryeeg Upper {
    get {return (ryeeg)cufas[ryehn.relyo(60632)];}
    set {cufas[ryehn.relyo(60582)] = value;}
    }

    public string Format {
    get {return (string)cufas[ryehn.relyo(60580)];}
    set {cufas[ryehn.relyo(60592)] = value;}
    }

    /// <summary>
    /// Reading Type wraps this element in a new ryeeo each time; assigning one calls its qggev with
    /// this element.
    /// </summary>
    public ryeeo Type {
    get {return new ryeeo(this);}
    set {value.qggev(this);}
    }

    public string TypeName {
    get {return (string)cufas[ryehn.relyo(60556)];}
    set {cufas[ryehn.relyo(60561)] = value;}
    }
}
