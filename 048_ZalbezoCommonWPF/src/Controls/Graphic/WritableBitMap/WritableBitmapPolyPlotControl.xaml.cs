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
    /// <summary>
    /// Pairs a plot's view model with its own segment list so each plot keeps its own point count
    /// and vertical band.
    /// </summary>
    public class PlotInfo
	{
		public List<WLine> Lines { get; set; }
		public WritableBitmapPlotViewModel Source { get; set; }
	}

    public partial class WritableBitmapPolyPlotControl : UserControl
	{
		public static readonly System.Windows.DependencyProperty PlotsProperty = System.Windows.DependencyProperty.Register("Plots", typeof(ObservableCollection<WritableBitmapPlotViewModel>), typeof(WritableBitmapPolyPlotControl), new System.Windows.FrameworkPropertyMetadata(null, PlotsChangedCallback));

		public ObservableCollection<WritableBitmapPlotViewModel> Plots
		{
			get
			{
				return (ObservableCollection<WritableBitmapPlotViewModel>)GetValue(PlotsProperty);
			}
			set
			{
				SetValue(PlotsProperty, value);
			}
		}

		private List<PlotInfo> _Lines; // all lines for all plots
		private bool _Invalidate; // when this is set to true the plot is redone
		private double _HeightSinglePlot; // height of a single plot, all the height will be divided evenly between the plots
		private double _WidthP; // width of the plot in pixels
		private System.Windows.Media.Imaging.WriteableBitmap _WriteableBmp;
		private NotifyCollectionChangedEventHandler _PlotsHandler;
		private NotifyCollectionChangedEventHandler _PlotChangeHandler;
		private ReplaceRangEventHandler _RangeReplacedHandler;
		private EventHandler _RenderingHandler;
		
		/// <summary>
		/// Matches by reference, because several plots may hold equal values; a sender that is not
		/// in Plots throws.
		/// </summary>
		private static int _FindPlotIndex(ObservableChunkCollection<double> sender, ObservableCollection<WritableBitmapPlotViewModel> plots)
		{
			for (int i = 0; i < plots.Count; i++)
			{
				if ((object)sender== (object)plots[i].PlotCollection)
					return i;
			}
			throw new Exception("Sender does not exist in the plot collection");
		}
		
		static private void PlotsChangedCallback(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			// the whole library currently works under the assumption of updating one data point and all lines being udpated only recalculate its own lines
			WritableBitmapPolyPlotControl parentControl = d as WritableBitmapPolyPlotControl;
			

			// A replaced range wraps to index 0 at the end of the collection, so a ring buffer
			// that writes past its end lands back on the first points.
			ReplaceRangEventHandler ItemsReplacedHandler = delegate(object sender, ReplaceRangeEventArgs evt)
			{
				ObservableChunkCollection<double> c =(ObservableChunkCollection<double>)sender;
				// Finds the plot's position on every event, so the order of _Lines must match the
				// order of Plots.
				int ind = _FindPlotIndex(c, parentControl.Plots);
				int plotPointIndex = evt.StartIndex;
				foreach (var newpt in evt.NewItems)
				{
					parentControl._ReplaceDataPoint(ind, plotPointIndex, (double)newpt);
					plotPointIndex += 1;
					if(plotPointIndex >= c.Count)
					{
						plotPointIndex = 0;
					}
				}
			} ;
			
			NotifyCollectionChangedEventHandler PlotChangeHandler = delegate(object sender, NotifyCollectionChangedEventArgs evt)
			{
				// handling the plot changes, given the plot, also need to pass the index of the plot
				int ind = _FindPlotIndex((ObservableChunkCollection<double>)sender, parentControl.Plots);
				switch (evt.Action)
				{
					case NotifyCollectionChangedAction.Add:
						throw new NotImplementedException("Add not implemented yet");
					case NotifyCollectionChangedAction.Remove:
						throw new NotImplementedException("Remove not implemented yet");
					case NotifyCollectionChangedAction.Replace:
						for (int i = 0; i < evt.OldItems.Count; i++)
						{
							parentControl._ReplaceDataPoint(ind, evt.OldStartingIndex + i, (double)evt.NewItems[i]);
						}
						break;
					case NotifyCollectionChangedAction.Move:
						throw new NotImplementedException("Move not implemented yet");
					case NotifyCollectionChangedAction.Reset:
						throw new NotImplementedException("Reset not implemented yet");
					default:
						throw new Exception("Unknown Action");
				}
			};
			NotifyCollectionChangedEventHandler collectionHandler = delegate( object sender,  NotifyCollectionChangedEventArgs evt)
			{
				if ((parentControl == null))
					throw new Exception("why is this parent null?");
				
				switch (evt.Action)
				{
					case NotifyCollectionChangedAction.Add:

						for (int i = 0; i < evt.NewItems.Count; i++)
						{
							// when a live chart is added, two things need to happen. the live chart needs to be observed for the ticks being added and a new plot needs to be made
							
							WritableBitmapPlotViewModel newPlot = (WritableBitmapPlotViewModel)evt.NewItems[i];
							newPlot.PlotCollection.CollectionChanged += PlotChangeHandler;
							newPlot.PlotCollection.ItemRangeReplaced += ItemsReplacedHandler;
							parentControl._AddNewPlot(newPlot);
						}
						// Adding a plot changes every plot's band height, so all coordinates are
						// rebuilt and not just the new plot's.
						parentControl._RegenerateCoordinates();
						break;
					// Remove, Replace and Reset of plots move the handlers to the current plots
					// and rebuild _Lines from Plots.
					case NotifyCollectionChangedAction.Remove:
						foreach (var info in parentControl._Lines)
						{
							info.Source.PlotCollection.CollectionChanged -= PlotChangeHandler;
							info.Source.PlotCollection.ItemRangeReplaced -= ItemsReplacedHandler;
						}
						foreach (var pvm in parentControl.Plots)
						{
							pvm.PlotCollection.CollectionChanged += PlotChangeHandler;
							pvm.PlotCollection.ItemRangeReplaced += ItemsReplacedHandler;
						}
						parentControl._RegenerateAllLines(parentControl.Plots);
						break;
					case NotifyCollectionChangedAction.Replace:
						goto case NotifyCollectionChangedAction.Remove;
					case NotifyCollectionChangedAction.Move:
						// for now moving the order is not supported
						throw new Exception("Move within Collection not supported");
					case NotifyCollectionChangedAction.Reset:
						goto case NotifyCollectionChangedAction.Remove;
				}
			};
			
			if ((e.OldValue != null))
			{
				var asColl = (ObservableCollection<WritableBitmapPlotViewModel>)e.OldValue;
				asColl.CollectionChanged -= parentControl?._PlotsHandler;
				foreach (var pvm in asColl)
				{
					// Both the CollectionChanged and the range-replaced handlers are detached here.
					pvm.PlotCollection.CollectionChanged -= parentControl?._PlotChangeHandler;
					pvm.PlotCollection.ItemRangeReplaced -= parentControl?._RangeReplacedHandler;
				}
			}
			
			if ((e.NewValue != null))
			{
				var asColl = (ObservableCollection<WritableBitmapPlotViewModel>)e.NewValue;
				if (parentControl != null)
				{
					parentControl._PlotsHandler = collectionHandler;
					parentControl._PlotChangeHandler = PlotChangeHandler;
					parentControl._RangeReplacedHandler = ItemsReplacedHandler;
				}
				asColl.CollectionChanged += collectionHandler;
				foreach (var pvm in asColl)
				{
					// Plots present at assignment get the same handlers as plots added later
					// through collectionHandler.
					pvm.PlotCollection.CollectionChanged += PlotChangeHandler;
					pvm.PlotCollection.ItemRangeReplaced += ItemsReplacedHandler;
				}

				
				// parentControl is dereferenced here without the null check used just above.
				parentControl._RegenerateAllLines(asColl);
				
			}
			else if (parentControl != null)
			{
				parentControl._Lines = null;
				parentControl._Invalidate = true;
			}


		}

		/// <summary>
		/// Replacing a single data point is not too difficult, we have to look at two coordinatesto update 
		/// </summary>
		/// <param name="plotIndex">index of the plot taht is having its data replaced</param>
		/// <param name="dataIndex">index of the data point that is getting replaced</param>
		/// <param name="val">the y value of the data point that is getting replaced, for the viewmodelplot to work</param>
		private void _ReplaceDataPoint(int plotIndex, int dataIndex, double val)
		{
			var newY = this._MapDataPointToYAxis(plotIndex, val);
			var thesePlotLines = this._Lines[plotIndex].Lines;
			if (dataIndex == 0)
			{
				thesePlotLines[0].Y2 = newY;
				// As in the single-plot control, Lines[1] exists only when the plot has more than one
				// point, and the last point has no following line.
				if (thesePlotLines.Count > 1)
					thesePlotLines[1].Y1 = newY;
			}
			else if (dataIndex == thesePlotLines.Count - 1)
			{
				thesePlotLines[dataIndex].Y2 = newY;
			}
			else
			{
				thesePlotLines[dataIndex].Y2 = newY;
				thesePlotLines[dataIndex + 1].Y1 = newY;
			}
			this._Invalidate = true;
		}

		private void _AddNewPlot(WritableBitmapPlotViewModel newPlot)
		{
			var newLinesList = new List<WLine>();
			for (int i = 0; i < newPlot.PlotCollection.Count; i++)
			{
				newLinesList.Add(new WLine());
			}

			// information about the plot itself is not easily available if all the lines are in a 1D list so we mantain a separate collection
			this._Lines.Add(new PlotInfo() { Source = newPlot, Lines = newLinesList });
			this._UpdatePlotHeights();
		}

		private void _UpdatePlotHeights()
		{
			if ((this._Lines != null) && this._Lines.Count > 0)
				this._HeightSinglePlot = (MainGrid.ActualHeight) * WEXPlotHelper.PPI / WEXPlotHelper.M / this._Lines.Count;
			else
				this._HeightSinglePlot = 0;

		}
		
		private void _RegenerateAllLines( ObservableCollection<WritableBitmapPlotViewModel> coll)
		{
			// two functions only of update all heights and change all the coordinates
			this._Lines = new List<PlotInfo>();
			foreach (var p in coll)
			{
				this._AddNewPlot(p);
			}
			this._RegenerateCoordinates();
		}
		
		private void _RegenerateCoordinates()
		{
			this._UpdatePlotHeights();
			this._UpdateXCoordinates();
			this._UpdateYCoordinates();
			this._Invalidate = true;
		}
		
		private void _UpdateYCoordinates()
		{
			
			// we are changing only the ycoordiantes of the each plot here
			for (int i = 0; i < this._Lines.Count; i++)
			{
				// update the y coordinates of this plot
				int nlines = this._Lines[i].Lines.Count;
				// Reads Plots by the same index as _Lines and requires every plot to have at least
				// one point.
				int lasty = this._MapDataPointToYAxis(i, this.Plots[i].PlotCollection[0]);
				for (int j = 0; j < nlines; j++)
				{
					int thisy = this._MapDataPointToYAxis(i, this.Plots[i].PlotCollection[j]);
					this._Lines[i].Lines[j].Y1 = lasty;
					this._Lines[i].Lines[j].Y2 = thisy;
					lasty = thisy;
				}
			}
		}
		
		private int _MapDataPointToYAxis(int plotIndex, double v)
		{
			// the new height is based off nplots * height of each plot
			return (int)((1 - v / WEXPlotHelper.MAXY) * _HeightSinglePlot / 2 + plotIndex * _HeightSinglePlot);
		}

		private void _UpdateXCoordinates()
		{
			for (int i = 0; i < this._Lines.Count; i++)
			{
				int nlines = this._Lines[i].Lines.Count;
				for (int j = 0; j < nlines; j++)
				{
					this._Lines[i].Lines[j].X1 = (int)(j * this._WidthP / nlines);
					this._Lines[i].Lines[j].X2 = (int)((j + 1) * this._WidthP / nlines);
				}
			}
		}

		/// <summary>
		/// Constructor, initializes the visual component
		/// </summary>
		public WritableBitmapPolyPlotControl() : base()
		{
			this.InitializeComponent();
			this.Unloaded += (s, e) => { CompositionTarget.Rendering -= this._RenderingHandler; this._RenderingHandler = null; };
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs evt)
		{
			if (this._RenderingHandler != null)
				return;
			this._RenderingHandler = delegate(object s, EventArgs e)
			{
				if (!(this._Invalidate))
					return;
				this._UpdateBitmap();
				this._Invalidate = false;
			};
			CompositionTarget.Rendering += this._RenderingHandler;
		}
		
		
		private void _UpdateBitmap()
		{
			using (var context = _WriteableBmp.GetBitmapContext())
			{
				_WriteableBmp.Clear(Colors.Black);

				if ((this._Lines == null) || this._Lines.Count <= 0)
					return;
				
				
				var color = Colors.Yellow;
				
				// drawline will correctly clip lines if they go outside the writable bitmap so int he above setup we can theoretically have some lines that are outside screen and they would still work
				int width = _WriteableBmp.PixelWidth; // width of context personal
				int height = _WriteableBmp.PixelHeight; // height of context personal
				int rgbcolor = color.A << 24 | color.R << 16 | color.G << 8 | color.B; // color personal

				foreach (var p in this._Lines)
				{
					foreach (var l in p.Lines)
					{
						context.DrawLine(width, height, l.X1, l.Y1, l.X2, l.Y2, rgbcolor);
					}
				}
			}
		}
		
		private void MainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			this._WidthP = (e.WidthChanged ? e.NewSize.Width : MainGrid.ActualWidth) * WEXPlotHelper.PPI / WEXPlotHelper.M;
			double newHeight = (MainGrid.ActualHeight) * WEXPlotHelper.PPI / WEXPlotHelper.M;
			// Uses ActualHeight here, not e.NewSize, so band height and bitmap height come from
			// the grid's current layout size.
			this._UpdatePlotHeights();
			
			this._WriteableBmp = BitmapFactory.New((int)Math.Round((this._WidthP)), (int)Math.Round((newHeight)));
			
			PlotImage.Source = this._WriteableBmp;
			
			this._Invalidate = true;
			if ((this._Lines != null) && this._Lines.Count > 0)
			{
				if (e.WidthChanged)
					this._UpdateXCoordinates();
				if (e.HeightChanged)
					this._UpdateYCoordinates();
			}
		}
	}
}
