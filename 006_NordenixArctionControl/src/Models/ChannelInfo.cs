/*
 * Describes one chart channel: display name, color, row index, center and division. Flags allow
 * changing the center and division, and both start as true. OldCenter and OldDivision can be set
 * only from within this assembly.
 */
using System.Windows.Media;

namespace Nordenix.Arction.Control.Models
{
    public class ChannelInfo
    {
        public ChannelInfo()
        {
            this.IsAllowedCenterChange = true;
            this.IsAllowedDivisionChange = true;
        }

        public double Division { get; set; }

        public bool IsAllowedDivisionChange { get; set; }

        public int Center { get; set; }

        public bool IsAllowedCenterChange { get; set; }

        public string Name
        {
            get => this._name;
            set => this._name = value;
        }

        /// <summary>
        /// Color.ToString gives the hex ARGB form, such as #FFFF0000.
        /// </summary>
        public string ColorCode => this.Color.ToString();

        public Color Color { get; set; }

        public int OldCenter { get; internal set; }

        public double OldDivision { get; internal set; }

        public int ChannelIndex { get; set; }

        private string _name;
    }
}
