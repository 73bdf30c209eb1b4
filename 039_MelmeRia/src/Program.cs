using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace MelmeRia;

/// <summary>
/// Property names are lowercase JSON keys; renaming a C# parameter keeps the wire format unchanged.
/// </summary>
public record EegSection(
    [property: JsonPropertyName("title")] string Title,
    [property: JsonPropertyName("content")] string Content);

public record ChartRequest(
    [property: JsonPropertyName("filename")] string Filename,
    [property: JsonPropertyName("description")] string Description,
    [property: JsonPropertyName("section")] string Section,
    [property: JsonPropertyName("explanation")] string Explanation);

/// <summary>
/// JSON key chart_requests maps here; if the key is absent, System.Text.Json leaves ChartRequests
/// null rather than empty.
/// </summary>
public record ClinicalOutput(
    [property: JsonPropertyName("chart_requests")] List<ChartRequest> ChartRequests);
