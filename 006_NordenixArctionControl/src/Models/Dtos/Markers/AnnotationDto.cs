/*
 * A flat record of one annotation: label index, start and end positions, name, marker type,
 * abbreviation, color string and list of channel numbers.
 */
using System.Collections.Generic;
using System.Text.Json;
using Nordenix.Arction.Control.Markers;

namespace Nordenix.Arction.Control.Models.Dtos.Markers;

public class AnnotationDto
{
    public int LabelIndex { get; set; }

            public int Start { get; set; }

            public int End { get; set; }

            public string Name { get; set; }

            public MarkerType MarkerType { get; set; }

    public string Abbreviation { get; set; }

    public string Color { get; set; }

    public List<int> Channels { get; set; }
}
