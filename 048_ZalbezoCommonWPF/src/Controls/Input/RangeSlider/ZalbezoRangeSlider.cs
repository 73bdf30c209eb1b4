/*
 * Extends SfRangeSlider so the range is shown, the track and both thumbs follow the control's
 * height, and the cursor turns to a hand over the selected range. A press on the decrease
 * rectangle is swallowed; instead a RangeSliderAdorner is laid over the slider, and it captures
 * the mouse and removes itself on release.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using Syncfusion.Windows.Controls.Input;

namespace Zalbezo.Common.WPF.Controls.Input.RangeSlider
{
	public class ZalbezoRangeSlider : SfRangeSlider
	{
		public ZalbezoRangeSlider()
		{
			ShowRange = true;

			// Hooked to both events because the template parts are found only once the control is
			// loaded, and they must follow later resizes.
			this.SizeChanged += SetRangeSliderHeight;
			this.Loaded += SetRangeSliderHeight;
			this.PreviewMouseDown += RangeSlider_PreviewMouseDown;
			this.MouseLeave += RangeSlider_MouseLeave;
			this.MouseMove += RangeSlider_MouseMove;
		}
		
		private void SetRangeSliderHeight(object sender, RoutedEventArgs e)
		{
			ZalbezoRangeSlider slider = sender as ZalbezoRangeSlider;
			if (slider == null)
				return;

			Rectangle trackRectangle = (slider.Template).FindName("HorizontalTrackRectangle", slider) as Rectangle;
			if (trackRectangle == null)
				return;

			Thumb StartThumb = (slider.Template).FindName("HorizontalRangeStartThumb", slider) as Thumb;
			Thumb EndThumb = (slider.Template).FindName("HorizontalRangeEndThumb", slider) as Thumb;

			trackRectangle.Height = slider.Height;
			StartThumb.Height = slider.Height;
			EndThumb.Height = slider.Height;
		}

		private void RangeSlider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			ZalbezoRangeSlider slider = sender as ZalbezoRangeSlider;
			Rectangle trackRectangle = (slider.Template).FindName("HorizontalTrackRectangle", slider) as Rectangle;

			// Marking the event handled here, in the preview phase, keeps the slider from acting
			// on that press.
			if (e.OriginalSource is Rectangle rect && rect.Name == "HorizontalDecreaseRectangle")
			{
				var dragStarts = e.GetPosition(trackRectangle);

                AdornerLayer layer = AdornerLayer.GetAdornerLayer(slider);
                if (layer != null)
                {
					var adorner = new RangeSliderAdorner(slider, dragStarts);
					if (adorner is not null)
					{
						layer.Add(adorner);
					}
				}

                e.Handled = true;
			}
		}

		private void RangeSlider_MouseMove(object sender, MouseEventArgs e)
		{
			ZalbezoRangeSlider slider = sender as ZalbezoRangeSlider;
			Rectangle trackRectangle = (Rectangle)slider.Template.FindName("HorizontalTrackRectangle", slider);

			Point clickPosition = e.GetPosition(trackRectangle);

			// Calculate the value corresponding to the click position on the track
			double newMouseValue = (clickPosition.X / trackRectangle.ActualWidth) 
				* (slider.Maximum - slider.Minimum + 1);

			// With X at 50 on a 200-wide track, Minimum 0 and Maximum 99, the value is 0.25 × 100
			// = 25. Inside a range of 10 to 40 that gives the hand, and the exact ends give the
			// arrow.
			if (newMouseValue > slider.RangeStart && newMouseValue < slider.RangeEnd)
			{
				Mouse.OverrideCursor = Cursors.Hand;
			}
			else
			{
				Mouse.OverrideCursor = Cursors.Arrow;
			}
		}

		/// <summary>
		/// Clears the override so the slider's cursor does not stay in force elsewhere in the
		/// window.
		/// </summary>
		private void RangeSlider_MouseLeave(object sender, MouseEventArgs e)
		{
			Mouse.OverrideCursor = null;
		}
	}
}
