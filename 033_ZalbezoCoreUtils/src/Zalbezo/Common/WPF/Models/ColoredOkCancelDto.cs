/*
 * Carries a text label paired with a System.Drawing color.
 */
using System.Drawing;

namespace Zalbezo.Common.WPF.Models
{
    public class ColoredOkCancelDto
    {
        public string Label { get; set; }
        public Color Color { get; set; }

        public ColoredOkCancelDto()
        {
        }
    }
}
