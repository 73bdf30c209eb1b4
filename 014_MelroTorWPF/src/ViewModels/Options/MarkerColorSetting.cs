using System;

namespace MelroTor.WPF.ViewModels.Options
{
    /// <summary>
    /// Represents a marker colour setting with label and colour accessors.
    /// </summary>
    public class MarkerColorSetting
    {
        public string Label { get; set; }
        public Func<string> GetColor { get; set; }
        public Action<string> SetColor { get; set; }
        public string Color
        {
            get { return GetColor(); }
            set { SetColor(value); }
        }
    }
}
