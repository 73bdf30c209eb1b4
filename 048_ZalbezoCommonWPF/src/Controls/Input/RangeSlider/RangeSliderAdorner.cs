using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Zalbezo.Common.WPF.Controls.Input.RangeSlider
{
	/// <summary>
	/// Transparent overlay over the slider that holds mouse capture from the press until the button
	/// is released, then removes itself.
	/// </summary>
	public class RangeSliderAdorner : Adorner
	{
		private ZalbezoRangeSlider _slider;
		private Point _dragStarts;
		private Point _dragEnds;
		private Rectangle _track;

		public RangeSliderAdorner(ZalbezoRangeSlider slider, Point dragStarts) : base(slider)
		{
			_slider = slider;
			_track = (Rectangle)slider.Template.FindName("HorizontalTrackRectangle", slider);

			_dragStarts = dragStarts;
			// Capturing once the overlay is loaded sends the following mouse events to the overlay, so OnMouseUp runs
			// even if the button is released off the slider.
			this.Loaded += (sender, args) =>
			{
				if (!this.IsMouseCaptured)
				{
					this.CaptureMouse();
				}
			};
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			Mouse.OverrideCursor = null;
		}

		protected override void OnMouseUp(MouseButtonEventArgs e)
		{
			if (this.IsMouseCaptured)
			{
				this.ReleaseMouseCapture();
			}

			AdornerLayer layer = AdornerLayer.GetAdornerLayer(_slider);
			if (layer != null)
			{
				layer.Remove(this);
			}
		}

		protected override void OnRender(DrawingContext dc)
		{
			base.OnRender(dc);
			// Transparent rather than empty fill so the overlay takes hit tests; it reaches 15
			// units above and below the slider.
			dc.DrawRectangle(Brushes.Transparent, null, new Rect(0, -15, this.RenderSize.Width, this.RenderSize.Height+30));
		}
	}
}
