/*
 * Exception that stores caller-supplied detail text and exposes it through the read-only Details
 * property.
 */
using System;

internal class ChartException : Exception {
    private string details;


    /// <summary>
    /// The base Exception gets no message, so the text is kept only in details.
    /// </summary>
    public ChartException (string detailsText) {
        details = detailsText;
    }

    public string Details {

        get {
            return details;
        }
    }
}
