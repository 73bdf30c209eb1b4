using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Zalbezo.Common.DataTypes.Graphics;
using Zalbezo.Common.ViewModels.Controls.Graphic.WritableBitmapPlot;
using Zalbezo.Common.WPF.Controls.Graphic.WritableBitMap;



using UserControl = System.Windows.Controls.UserControl;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace Zalbezo.Common.WPF.Controls.Graphic.WritableBitMap
{

    public partial class WritableBitmapPlotControl : BaseUserControl<WritableBitmapPlotViewModel>
	{
		
		/// <summary>
		/// One WLine per data point; line i runs from point i-1 to point i, and line 0 starts and
		/// ends at point 0's height.
		/// </summary>
		private List<WLine> Lines;
		
		public static readonly System.Windows.DependencyProperty PlotSourceProperty = System.Windows.DependencyProperty.Register("PlotSource", typeof(ObservableCollection<double>), typeof(WritableBitmapPlotControl), new System.Windows.FrameworkPropertyMetadata(null, PlotSourceChangedCallback));

		public ObservableCollection<double> PlotSource
		{
			get
			{
				return (ObservableCollection<double>)GetValue(PlotSourceProperty);
			}
			set
			{
				SetValue(PlotSourceProperty, value);
			}
		}
		private bool _Invalidate;
		
		private double _HeightP;
		
		private double _WidthP;
		
		private System.Windows.Media.Imaging.WriteableBitmap _WriteableBmp;

		private NotifyCollectionChangedEventHandler _PlotSourceChangedHandler;

		private EventHandler _RenderingHandler;
		
		// a plot source must always have some initial data, vm does not support empty cases

		/// <summary>
		/// Constructor, initializes the visual component
		/// </summary>
		public WritableBitmapPlotControl() : base()
		{
			this.InitializeComponent();
			this.Unloaded += this._DetachRendering;
		}

		private void _DetachRendering(object sender, RoutedEventArgs ev)
		{
			if (this._RenderingHandler != null)
			{
				CompositionTarget.Rendering -= this._RenderingHandler;
				this._RenderingHandler = null;
			}
		}

		
		/// <summary>
		/// The handler is a new closure per assignment and is stored on the control so the next
		/// assignment can unsubscribe exactly this delegate from the old collection.
		/// </summary>
		private static void PlotSourceChangedCallback(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			// we only know how to handle plot source being set to an observables collection
			WritableBitmapPlotControl parentcontrol = d as WritableBitmapPlotControl;
			NotifyCollectionChangedEventHandler evtHandler = delegate( object sender,  NotifyCollectionChangedEventArgs evt)
			{
				if ((parentcontrol == null))
					return;
				
				ObservableCollection<double> c = (ObservableCollection<double>)sender;
				switch (evt.Action)
				{
					case NotifyCollectionChangedAction.Add:
						for (int i = 0; i < evt.NewItems.Count; i++)
						{
							parentcontrol._AddNewDataPoint((double)evt.NewItems[i]);
						}

						
						break;
					case NotifyCollectionChangedAction.Remove:
						throw new Exception("Remove from Collection not supported");
					case NotifyCollectionChangedAction.Replace:
						for (int i = 0; i < evt.OldItems.Count; i++)
						{
							// OldStartingIndex is used as the position in Lines, so Lines must
							// stay index-aligned with the collection; a Replace with more new
							// items than old only applies the first OldItems.Count.
							parentcontrol._ReplaceDataPoint(evt.OldStartingIndex + i, (double)evt.NewItems[i]);
						}
						break;
					case NotifyCollectionChangedAction.Move:
						throw new Exception("Move within Collection not supported");
					case NotifyCollectionChangedAction.Reset:
						// Reset drops every line; the next Add starts a fresh list whose first
						// segment is flat at the new point's height.
						parentcontrol._RemoveAllDataPoints();
						break;
				}
			};
			
			if ((e.OldValue != null))
				((INotifyCollectionChanged)e.OldValue).CollectionChanged -= parentcontrol?._PlotSourceChangedHandler;
			if ((e.NewValue != null))
			{
				parentcontrol._PlotSourceChangedHandler = evtHandler;
				((ObservableCollection<double>)e.NewValue).CollectionChanged += evtHandler;
				// Builds lines from the collection's current contents, so a source assigned before
				// the first size change gets zero widths and heights until MainGrid_SizeChanged
				// recomputes them.
				parentcontrol._ReplaceCollection((ObservableCollection<double>)e.NewValue);
			}
			else
				parentcontrol?._RemoveAllDataPoints();


		}
		
		private void _ReplaceCollection( ObservableCollection<double> newValue)
		{
			// Only creates the line objects; the coordinate passes that follow fill them in from
			// PlotSource by index.
			this.Lines = new List<WLine>();
			foreach (var d in newValue)
			{
				this.Lines.Add(new WLine());
			}
			
			this._UpdateXCoordinates();
			this._UpdateYCoordinates();
			this._Invalidate = true;
		}
		
		private void _RemoveAllDataPoints()
		{
			this.Lines = null;
			this._Invalidate = true;
		}
		
		/// <summary>
		/// Runs from the Rendering hook, so any number of changes within one frame cost a single
		/// redraw.
		/// </summary>
		private void _UpdateBitmap()
		{
			using (var context = _WriteableBmp.GetBitmapContext())
			{
				_WriteableBmp.Clear(Colors.Black);
				if ((this.Lines != null))
				{
					var c = Colors.Yellow;
					// drawline will correctly clip lines if they go outside the writable bitmap so int he above setup we can theoretically have some lines that are outside screen and they would still work
					int width = _WriteableBmp.PixelWidth; // width of context personal
					int height = _WriteableBmp.PixelHeight; // height of context personal
					// Packs the colour as ARGB in one int, the pixel format DrawLine expects.
					int color = c.A << 24 | c.R << 16 | c.G << 8 | c.B; // color personal
					foreach (var l in this.Lines)
					{
						
						context.DrawLine(width, height, l.X1, l.Y1, l.X2, l.Y2, color);

					}
				}
			}
		}

		/// <summary>
		/// Index 0 also updates Lines[1] when the plot has more than one point.
		/// </summary>
		private void _ReplaceDataPoint(int index, double val)
		{
			int yval = this._MapDataPoinToYAxis(val);
			// replace means drop an incoming data point completely and replace with a new data point, this is different from simply overwriting the data
			// pretty simple, just change the value of Y2 (because Y2 does not effect the next line) and the value of Y1 in the next line
			if (0 == index)
			{
				this.Lines[0].Y2 = yval;
				if (this.Lines.Count > 1)
					this.Lines[1].Y1 = yval;
			}
			else if (index == (this.Lines.Count - 1))
			{
				this.Lines[index].Y2  = yval;
				// The last point has no following line, so only its own segment changes.
			}
			else
			{
				this.Lines[index].Y2 = yval;
				this.Lines[index + 1].Y1  = yval;
			}
			this._Invalidate = true;
		}

		private void _AddNewDataPoint( double datapt)
		{
			WLine newline = new WLine();
			int newYLocation = this._MapDataPoinToYAxis(datapt);
			if ((this.Lines == null))
			{
				this.Lines = new List<WLine>();
				newline.Y1 = newYLocation;
			}
			else
			{
				// A new segment starts where the previous last segment ended, keeping the trace
				// continuous; only X is recomputed because existing Y values stay valid.
				newline.Y1 = this.Lines[(this.Lines.Count - 1)].Y2;
			}
			newline.Y2 = newYLocation;
			this.Lines.Add(newline);
			this._UpdateXCoordinates();
			this._Invalidate = true;

		}

		private void _UpdateXCoordinates()
		{
			int nlines = this.Lines.Count;
			for (int i = 0; i < nlines; i ++)
			{
				var l = this.Lines[i];
				// Integer division of the width into equal slots; with width 300 and 4 lines, line
				// 1 spans x 100 to 150 before truncation, e.g. 75 to 150.
				l.X1 = (int)(i * this._WidthP / nlines);
				l.X2 = (int)((i + 1) * this._WidthP / nlines);
			}
		}
		
		/// <summary>
		/// Maps v = MAXY to the top (0), v = 0 to mid-height and v = -MAXY to the bottom; with
		/// height 200, v = MAXY/2 gives 50.
		/// </summary>
		private int _MapDataPoinToYAxis( double v)
		{
			return (int)((1 - v / WEXPlotHelper.MAXY) * _HeightP / 2);
		}

		private void _UpdateYCoordinates()
		{
			int nlines = this.Lines.Count;
			// Seeding with point 0 makes the first segment flat; this reads PlotSource[0], so an
			// empty source throws here.
			int lasty = this._MapDataPoinToYAxis(this.PlotSource[0]);
			for (int i = 0; i < nlines; i ++)
			{
				int thisy = this._MapDataPoinToYAxis(this.PlotSource[i]);
				this.Lines[i].Y1 =  lasty;
				this.Lines[i].Y2 =  thisy;
				lasty = thisy;
			}
		}

		private void MainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Converts layout units to bitmap pixels through PPI / M, so the bitmap follows the
			// helper's scale rather than the device DPI.
			this._WidthP = (e.WidthChanged ? e.NewSize.Width : MainGrid.ActualWidth) * WEXPlotHelper.PPI / WEXPlotHelper.M;
			this._HeightP = (e.HeightChanged ? e.NewSize.Height : MainGrid.ActualHeight) * WEXPlotHelper.PPI / WEXPlotHelper.M;
			// A fresh bitmap every resize; the old one is dropped and the next frame redraws
			// everything.
			this._WriteableBmp = BitmapFactory.New((int)Math.Round(this._WidthP), (int)Math.Round(this._HeightP));
			this.PlotImage.Source = this._WriteableBmp;
			this._Invalidate = true;
			if ((this.Lines != null))
			{
				if ((e.WidthChanged))
					this._UpdateXCoordinates();
				if ((e.HeightChanged))
					this._UpdateYCoordinates();
			}
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs ev)
		{
			// Subscribed once per load and removed again on Unloaded; the handler redraws only
			// when _Invalidate is set.
			if (this._RenderingHandler != null)
				return;
			this._RenderingHandler = delegate(object s, EventArgs e)
			{
				if ((this._Invalidate))
				{
					this._UpdateBitmap();
					this._Invalidate = false;
				}
			};
			CompositionTarget.Rendering += this._RenderingHandler;
		}
	}
}
