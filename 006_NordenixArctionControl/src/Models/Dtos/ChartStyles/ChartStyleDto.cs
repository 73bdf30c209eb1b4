/*
 * Style settings for a chart: a view background style and a map from channel names to color
 * strings. OtherChannelColor gives direct access to the entry stored under the key Other.
 * ChartViewStyleDto defaults to a black cylindrical gradient and DimGray axis labels and grids.
 * Its Display attributes give user-facing names for the color and fill properties.
 */
using Arction.Wpf.Charting;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media;

namespace Nordenix.Arction.Control.Models.Dtos.ChartStyles
{
    public class ChartStyleDto
    {
        public ChartStyleDto Clone()
        {
            // MemberwiseClone is shallow, so the clone shares the same ChartViewStyle object and
            // ChannelColors dictionary. Edits made to either of them through one copy show up in
            // the other.
            var cloned = (ChartStyleDto)this.MemberwiseClone();
            return cloned;
        }

        public ChartViewStyleDto ChartViewStyle { get; set; }

        public Dictionary<string, string> ChannelColors { get; set; }

        public ChartStyleDto(Dictionary<string, string> channelColors)
        {
            this.ChartViewStyle = new ChartViewStyleDto();
            this.ChannelColors = channelColors;
        }

        public string OtherChannelName => "Other";

        public string OtherChannelColor
        {
            get
            {
                // Both a null dictionary and a missing Other key yield an empty string, not null.
                if (ChannelColors is null)
                {
                    return string.Empty;
                }
                else if (ChannelColors.TryGetValue(OtherChannelName, out var otherColor))
                {
                    return otherColor;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

    }




    public class ChartViewStyleDto
    {
        /// <summary>
        /// These defaults give a black background, a cylindrical gradient at direction 270 and
        /// antialiased bitmap smoothing. The axis colors default separately through their
        /// initializers below.
        /// </summary>
        public ChartViewStyleDto()
        {
            this.Color = Colors.Black;
            this.GradientColor = Colors.Black;
            this.GradientFillType = GradientFill.Cylindrical;
            this.GradientDirection = 270;
            this.Style = RectFillStyle.Gradient;
            this.BitmapSmoothing = BitmapSmoothing.Antialiasing;
        }

        /// <summary>
        /// The Display name supplies the label shown for this property wherever the attribute is
        /// read.
        /// </summary>
        [Display(Name = "Gradient Fill Type")]
        public GradientFill GradientFillType { get; set; }

        public RectFillStyle Style { get; set; }

        public Color Color { get; set; }

        public Color GradientColor { get; set; }

        public double GradientDirection { get; set; }

        public BitmapSmoothing BitmapSmoothing { get; set; }
        [Display(Name = "X Axes Label")]
        public Color XAxesLabelColor { get; set; } = Colors.DimGray;
        [Display(Name = "X Axes Grid")]
        public Color XAxesGridColor { get; set; } = Colors.DimGray;

        [Display(Name = "Y Axes Label")]
        public Color YAxesLabelColor { get; set; } = Colors.DimGray;

        [Display(Name = "Y Axes Grid")]
        public Color YAxesGridColor { get; set; } = Colors.DimGray;
    }
}
