/*
 * Describes one marker label for editing: name, event or interval kind, abbreviation, color and a
 * color lock flag. The validation indexer returns an empty string for every column, so no field
 * reports an error.
 */
using Nordenix.Arction.Control.Markers;
using System;
using System.ComponentModel;

namespace MelroTor.WPF.Models.Dtos.Markers
{
    [Serializable]
    public class MarkerViewModel : IDataErrorInfo
    {
        public string Name { get; set; }
        public MarkerType MarkerType { get; set; }
        public string Abbreviation { get; set; }
        public string Color { get; set; }
        public bool IsColorLocked { get; set; }

        public string this[string columnName] => string.Empty;

        public string Error { get; }
    }
}
