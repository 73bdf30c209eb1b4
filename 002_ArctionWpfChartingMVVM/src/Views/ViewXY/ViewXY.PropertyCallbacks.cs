/*
 * Reacts to changes of ViewXY's dependency properties by keeping private backing fields in step
 * with the property system, and wraps those properties as CLR accessors. Most collection callbacks
 * follow one pattern: store the new collection, detach the old one by clearing its weak parent
 * reference and calling ClearHoles, then attach the new one with the weak reference, FillHoles and
 * SetParent on each item. Some of them then recompute block-series multithreading or reinitialize
 * the data grid cursor. Most callbacks end with SetMarginAndBorder(0, null); the two drop flags
 * and the bar and zoom option callbacks do not. The data cursor is shared through m_dataCursor,
 * which CreateDataCursor, SetDataCursor and the DataCursor callback all write.
 */
namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
	using System;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.ComponentModel;

	using Arction.Wpf.ChartingMVVM.Axes;
	using Arction.Wpf.ChartingMVVM.Annotations;
	using Arction.Wpf.ChartingMVVM.TypeConverters;
	using Arction.Wpf.ChartingMVVM.SeriesXY;
	using Arction.Wpf.ChartingMVVM.DataCursor.DataPoints;
	using Arction.Wpf.ChartingMVVM.DataCursor;


	public partial class ViewXY : View2D
	{
		#region StaticMethods

		/// <summary>
		///  Creates the YAxes for its own initialization.
		/// </summary>
		/// <returns></returns>
		public static AxisYCollection CreateDefaultYAxes()
		{
			// Builds the default Y axis list with exactly one AxisY, so a freshly initialized view
			// has an axis for index 0 to point at.
			return new AxisYCollection() { new AxisY() };
		}

		/// <summary>
		///  Creates the LegendBoxes for its own initialization.
		/// </summary>
		/// <returns></returns>
		public static LegendBoxXYCollection CreateDefaultLegendBoxes()
		{
			// Builds the default legend box list with exactly one LegendBoxXY.
			return new LegendBoxXYCollection() { new LegendBoxXY() };
		}
		#endregion


		#region Initialization
		/// <summary>
		/// Replaces the data cursor. The old one is disposed first. The field is assigned before
		/// SetCurrentValue, so when m_dataCursor_OnChanged runs it finds the same instance already
		/// stored and returns early. SetCurrentValue changes the effective value without replacing
		/// an existing binding or local value source.
		/// </summary>
		internal override void CreateDataCursor()
		{
			// Disposing here ensures the previous cursor is released before the field is
			// overwritten, since nothing else in this part of the class holds it.
			if (this.m_dataCursor != null)
				this.m_dataCursor.Dispose();

			this.m_dataCursor = new DataCursorXY(this);
			this.SetCurrentValue(ViewXY.DataCursorProperty, this.m_dataCursor);
		}
		/// <summary>
		/// Adopts an externally supplied cursor without going through the dependency property.
		/// Passing the instance already held keeps it alive, because disposal only happens for a
		/// different object. Passing null clears the field and skips SetParent.
		/// </summary>
		internal void SetDataCursor(DataCursorXY dataCursorXY)
		{
			if (this.m_dataCursor != null && this.m_dataCursor != dataCursorXY)
				this.m_dataCursor.Dispose();

			this.m_dataCursor = dataCursorXY;

			if (m_dataCursor != null)
				m_dataCursor.SetParent(this);
		}

		/// <summary>
		/// Returns the backing field, which is null until CreateDataCursor, SetDataCursor or the
		/// DataCursor property callback assigns it.
		/// </summary>
		internal override DataCursor GetDataCursor()
		{
			return this.m_dataCursor;
		}

		/// <summary>
		/// Forwards the hide-by-XY-value flag to the current cursor and does nothing when no cursor
		/// exists yet.
		/// </summary>
		void UpdateDataCursorLocationHiding(bool bValue)
		{
			if (m_dataCursor != null)
				m_dataCursor.SetHideLocationByXYValue(bValue);
		}
		#endregion

		#region DependencyPropertyHandlers

		/// <summary>
		/// Compares by reference against the stored border, so setting the same ThinBorderXY
		/// instance again causes no layout refresh; a new instance with equal values still
		/// refreshes.
		/// </summary>
		internal static void m_tbMarginBorder_OnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = (ViewXY)depPropObj;

			if (view.m_tbMarginBorder == e.NewValue)
				return;

			view.m_tbMarginBorder = (ThinBorderXY)e.NewValue;
			view.SetMarginAndBorder(0, null);
		}

		/// <summary>
		/// Forwards the new value with no equality check and no SetMarginAndBorder call; any
		/// refresh is left to SetBarViewOptions.
		/// </summary>
		internal static void m_barViewOptionsOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			var view = (ViewXY)depPropObj;
			view.SetBarViewOptions((BarViewOptions)e.NewValue);
		}

		/// <summary>
		/// Like the bar options callback, this hands the new value straight to SetZoomPanOptions
		/// without comparing it to the old one.
		/// </summary>
		internal static void zpmOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			var view = (ViewXY)depPropObj;
			view.SetZoomPanOptions((ZoomPanOptions)e.NewValue);
		}

		/// <summary>
		/// Swaps the Y axis collection. The field is set first so later steps see the new axes. A
		/// null new value still clears the field, detaches the old list and runs the cursor, layout
		/// and margin updates, but skips every attach step.
		/// </summary>
		internal static void m_listYAxesOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = depPropObj as ViewXY;
			AxisYCollection newAxisYCollection = e.NewValue as AxisYCollection;
			AxisYCollection oldAxisYCollection = e.OldValue as AxisYCollection;
			if (oldAxisYCollection != newAxisYCollection)
			{
				view.m_listYAxes = newAxisYCollection;

				if (oldAxisYCollection != null)
				{
					// Clearing the weak reference target stops the detached collection from
					// addressing this view; ClearHoles then undoes what FillHoles did on attach.
					oldAxisYCollection.m_parentWeakReference.Target = null;
					oldAxisYCollection.ClearHoles();
				}
				if (newAxisYCollection != null)
				{
					// The weak parent reference lets the collection reach the view without the
					// collection keeping the view alive.
					newAxisYCollection.m_parentWeakReference.Target = view;
					newAxisYCollection.FillHoles();

					// Each axis gets the view as parent, including axes added to the collection
					// before it was assigned here.
					foreach (AxisY axisY in newAxisYCollection)
						axisY.SetParent(view);

					// Axis changes can affect whether block series may be drawn on several
					// threads, so the setting is recomputed once all axes have their parent.
					view.UpdateUseMultithreadingForBlockSeriesForAllInstantDraw();

					// The XY data grid depends on the axis set, so an existing data grid cursor is
					// rebuilt; when there is none, nothing is created.
					if (view.m_dataGridCursor != null)
						view.m_dataGridCursor._InitializeXYDataGrid();
				}
				// These two calls run even for a null collection, so the cursor hiding state and
				// axis layout assignments always follow the current Y axes.
				view.UpdateDataCursorLocationHiding();
				view.AssignAxisPropertiesUsingAxisLayout();
				view.SetMarginAndBorder(0, null);
			}
		}

		/// <summary>
		/// Same swap pattern as the Y axes callback. After attaching, it calls
		/// UpdateAfterXAxesChanged instead of the data cursor and axis layout updates used for Y
		/// axes.
		/// </summary>
		internal static void m_listXAxesOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = depPropObj as ViewXY;
			AxisXCollection newAxisXCollection = e.NewValue as AxisXCollection;
			AxisXCollection oldAxisXCollection = e.OldValue as AxisXCollection;
			if (oldAxisXCollection != newAxisXCollection)
			{
				view.m_listXAxes = newAxisXCollection;

				if (oldAxisXCollection != null)
				{
					oldAxisXCollection.m_parentWeakReference.Target = null;
					oldAxisXCollection.ClearHoles();
				}
				if (newAxisXCollection != null)
				{
					newAxisXCollection.m_parentWeakReference.Target = view;
					newAxisXCollection.FillHoles();

					foreach (AxisX axisX in newAxisXCollection)
						axisX.SetParent(view);

					view.UpdateUseMultithreadingForBlockSeriesForAllInstantDraw();

					if (view.m_dataGridCursor != null)
						view.m_dataGridCursor._InitializeXYDataGrid();
				}
				// Runs on both the null and non-null paths, before the margin refresh, so
				// X-dependent state is updated before layout is requested.
				view.UpdateAfterXAxesChanged();
				view.SetMarginAndBorder(0, null);
			}
		}

		/// <summary>
		/// Swaps the annotation list with the same detach and attach steps. Unlike the axis
		/// callbacks it does not reinitialize the data grid cursor. The loop variable named axisX
		/// iterates annotations, not axes.
		/// </summary>
		internal static void m_listAnnotationsOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = depPropObj as ViewXY;
			AnnotationXYCollection newAnnotationXYCollection = e.NewValue as AnnotationXYCollection;
			AnnotationXYCollection oldAnnotationXYCollection = e.OldValue as AnnotationXYCollection;
			if (oldAnnotationXYCollection != newAnnotationXYCollection)
			{
				view.m_listAnnotations = newAnnotationXYCollection;

				if (oldAnnotationXYCollection != null)
				{
					oldAnnotationXYCollection.m_parentWeakReference.Target = null;
					oldAnnotationXYCollection.ClearHoles();
				}
				if (newAnnotationXYCollection != null)
				{
					newAnnotationXYCollection.m_parentWeakReference.Target = view;
					newAnnotationXYCollection.FillHoles();

					foreach (AnnotationXY axisX in newAnnotationXYCollection)
						axisX.SetParent(view);

					// Annotations also trigger the block-series multithreading recomputation, but
					// only when a non-null collection is attached.
					view.UpdateUseMultithreadingForBlockSeriesForAllInstantDraw();
				}
				view.SetMarginAndBorder(0, null);
			}
		}

		/// <summary>
		/// Swaps the PointLineSeries list. This callback parents every series but does not
		/// recompute block-series multithreading, unlike the freeform variant below.
		/// </summary>
		internal static void m_listPointLineSeriesOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = depPropObj as ViewXY;
			PointLineSeriesCollection newTGrowingDataXSeriesCollection = e.NewValue as PointLineSeriesCollection;
			PointLineSeriesCollection oldTGrowingDataXSeriesCollection = e.OldValue as PointLineSeriesCollection;
			if (oldTGrowingDataXSeriesCollection != newTGrowingDataXSeriesCollection)
			{
				view.m_listPointLineSeries = newTGrowingDataXSeriesCollection;

				if (oldTGrowingDataXSeriesCollection != null)
				{
					oldTGrowingDataXSeriesCollection.m_parentWeakReference.Target = null;
					oldTGrowingDataXSeriesCollection.ClearHoles();
				}
				if (newTGrowingDataXSeriesCollection != null)
				{
					newTGrowingDataXSeriesCollection.m_parentWeakReference.Target = view;
					newTGrowingDataXSeriesCollection.FillHoles();

					foreach (PointLineSeries series in newTGrowingDataXSeriesCollection)
						series.SetParent(view);
				}
				view.SetMarginAndBorder(0, null);
			}
		}

		/// <summary>
		/// Swaps the FreeformPointLineSeries list and, when the new list is non-null, recomputes
		/// block-series multithreading after every series has its parent.
		/// </summary>
		internal static void m_listFreeformPointLineSeriesOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = depPropObj as ViewXY;
			FreeformPointLineSeriesCollection newTGrowingDataXSeriesCollection = e.NewValue as FreeformPointLineSeriesCollection;
			FreeformPointLineSeriesCollection oldTGrowingDataXSeriesCollection = e.OldValue as FreeformPointLineSeriesCollection;
			if (oldTGrowingDataXSeriesCollection != newTGrowingDataXSeriesCollection)
			{
				view.m_listFreeformPointLineSeries = newTGrowingDataXSeriesCollection;

				if (oldTGrowingDataXSeriesCollection != null)
				{
					oldTGrowingDataXSeriesCollection.m_parentWeakReference.Target = null;
					oldTGrowingDataXSeriesCollection.ClearHoles();
				}
				if (newTGrowingDataXSeriesCollection != null)
				{
					newTGrowingDataXSeriesCollection.m_parentWeakReference.Target = view;
					newTGrowingDataXSeriesCollection.FillHoles();

					foreach (FreeformPointLineSeries series in newTGrowingDataXSeriesCollection)
						series.SetParent(view);

					view.UpdateUseMultithreadingForBlockSeriesForAllInstantDraw();
				}
				view.SetMarginAndBorder(0, null);
			}
		}

		/// <summary>
		/// Skips all work when the same AxisLayout instance is assigned again. Otherwise
		/// SetAxisLayout applies it before the margin refresh.
		/// </summary>
		internal static void m_axisLayout_OnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = (ViewXY)depPropObj;

			AxisLayout axisLayout = (AxisLayout)e.NewValue;

			if (view.m_axisLayout == axisLayout)
				return;

			// SetAxisLayout runs before SetMarginAndBorder so the refresh sees the new layout.
			view.SetAxisLayout(axisLayout);
			view.SetMarginAndBorder(0, null);
		}

		/// <summary>
		/// Copies the unboxed flag into the field with no equality check and no layout refresh; the
		/// value only matters where the field is read later.
		/// </summary>
		internal static void m_bDropOldSeriesData_OnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = (ViewXY)depPropObj;

			view.m_bDropOldSeriesData = (bool)e.NewValue;
		}

		/// <summary>
		/// Same plain copy as DropOldSeriesData, for the event marker drop flag.
		/// </summary>
		internal static void m_bDropOldEventMarkers_OnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = (ViewXY)depPropObj;

			view.m_bDropOldEventMarkers = (bool)e.NewValue;
		}

		/// <summary>
		/// Swaps the SampleDataSeries list. Like the PointLineSeries callback, it leaves
		/// block-series multithreading untouched.
		/// </summary>
		internal static void m_listSampleSeriesOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = depPropObj as ViewXY;
			SampleDataSeriesCollection newSampleDataSeriesCollection = e.NewValue as SampleDataSeriesCollection;
			SampleDataSeriesCollection oldSampleDataSeriesCollection = e.OldValue as SampleDataSeriesCollection;
			if (oldSampleDataSeriesCollection != newSampleDataSeriesCollection)
			{
				view.m_listSampleDataSeries = newSampleDataSeriesCollection;

				if (oldSampleDataSeriesCollection != null)
				{
					oldSampleDataSeriesCollection.m_parentWeakReference.Target = null;
					oldSampleDataSeriesCollection.ClearHoles();
				}
				if (newSampleDataSeriesCollection != null)
				{
					newSampleDataSeriesCollection.m_parentWeakReference.Target = view;
					newSampleDataSeriesCollection.FillHoles();

					foreach (SampleDataSeries series in newSampleDataSeriesCollection)
						series.SetParent(view);
				}
				view.SetMarginAndBorder(0, null);
			}
		}

		/// <summary>
		/// Swaps the SampleDataBlockSeries list with the shared detach and attach steps. This
		/// callback itself makes no UpdateUseMultithreadingForBlockSeriesForAllInstantDraw call.
		/// </summary>
		internal static void m_listSampleBlockSeriesOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = depPropObj as ViewXY;
			SampleDataBlockSeriesCollection newSampleDataBlockSeriesCollection = e.NewValue as SampleDataBlockSeriesCollection;
			SampleDataBlockSeriesCollection oldSampleDataBlockSeriesCollection = e.OldValue as SampleDataBlockSeriesCollection;
			if (oldSampleDataBlockSeriesCollection != newSampleDataBlockSeriesCollection)
			{
				view.m_listSampleDataBlockSeries = newSampleDataBlockSeriesCollection;

				if (oldSampleDataBlockSeriesCollection != null)
				{
					oldSampleDataBlockSeriesCollection.m_parentWeakReference.Target = null;
					oldSampleDataBlockSeriesCollection.ClearHoles();
				}
				if (newSampleDataBlockSeriesCollection != null)
				{
					newSampleDataBlockSeriesCollection.m_parentWeakReference.Target = view;
					newSampleDataBlockSeriesCollection.FillHoles();

					foreach (SampleDataBlockSeries series in newSampleDataBlockSeriesCollection)
						series.SetParent(view);
				}
				view.SetMarginAndBorder(0, null);
			}
		}

		/// <summary>
		/// Swaps the LiteLineSeries list. The old list loses its weak parent and holes; the new
		/// list gains both, and each series is parented before the margin refresh.
		/// </summary>
		internal static void m_listLiteLineSeriesOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = depPropObj as ViewXY;
			LiteLineSeriesCollection newLiteLineSeriesCollection = e.NewValue as LiteLineSeriesCollection;
			LiteLineSeriesCollection oldLiteLineSeriesCollection = e.OldValue as LiteLineSeriesCollection;
			if (oldLiteLineSeriesCollection != newLiteLineSeriesCollection)
			{
				view.m_listLiteLineSeries = newLiteLineSeriesCollection;

				if (oldLiteLineSeriesCollection != null)
				{
					oldLiteLineSeriesCollection.m_parentWeakReference.Target = null;
					oldLiteLineSeriesCollection.ClearHoles();
				}
				if (newLiteLineSeriesCollection != null)
				{
					newLiteLineSeriesCollection.m_parentWeakReference.Target = view;
					newLiteLineSeriesCollection.FillHoles();

					foreach (LiteLineSeries series in newLiteLineSeriesCollection)
						series.SetParent(view);
				}
				view.SetMarginAndBorder(0, null);
			}
		}

		/// <summary>
		/// Swaps the LiteFreeformLineSeries list using the same pattern as the other lite series
		/// callback.
		/// </summary>
		internal static void m_listLiteFreeformLineSeriesOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = depPropObj as ViewXY;
			LiteFreeformLineSeriesCollection newLiteFreeformLineSeriesCollection = e.NewValue as LiteFreeformLineSeriesCollection;
			LiteFreeformLineSeriesCollection oldLiteFreeformLineSeriesCollection = e.OldValue as LiteFreeformLineSeriesCollection;
			if (oldLiteFreeformLineSeriesCollection != newLiteFreeformLineSeriesCollection)
			{
				view.m_listLiteFreeformLineSeries = newLiteFreeformLineSeriesCollection;

				if (oldLiteFreeformLineSeriesCollection != null)
				{
					oldLiteFreeformLineSeriesCollection.m_parentWeakReference.Target = null;
					oldLiteFreeformLineSeriesCollection.ClearHoles();
				}
				if (newLiteFreeformLineSeriesCollection != null)
				{
					newLiteFreeformLineSeriesCollection.m_parentWeakReference.Target = view;
					newLiteFreeformLineSeriesCollection.FillHoles();

					foreach (LiteFreeformLineSeries series in newLiteFreeformLineSeriesCollection)
						series.SetParent(view);
				}
				view.SetMarginAndBorder(0, null);
			}
		}

		/// <summary>
		/// Swaps the DigitalLineSeries list. A null new value leaves the field null and only
		/// detaches the old list.
		/// </summary>
		internal static void m_listDigitalLineSeriesOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = depPropObj as ViewXY;
			DigitalLineSeriesCollection newDigitalLineSeriesCollection = e.NewValue as DigitalLineSeriesCollection;
			DigitalLineSeriesCollection oldDigitalLineSeriesCollection = e.OldValue as DigitalLineSeriesCollection;
			if (oldDigitalLineSeriesCollection != newDigitalLineSeriesCollection)
			{
				view.m_listDigitalLineSeries = newDigitalLineSeriesCollection;

				if (oldDigitalLineSeriesCollection != null)
				{
					oldDigitalLineSeriesCollection.m_parentWeakReference.Target = null;
					oldDigitalLineSeriesCollection.ClearHoles();
				}
				if (newDigitalLineSeriesCollection != null)
				{
					newDigitalLineSeriesCollection.m_parentWeakReference.Target = view;
					newDigitalLineSeriesCollection.FillHoles();

					foreach (DigitalLineSeries series in newDigitalLineSeriesCollection)
						series.SetParent(view);
				}
				view.SetMarginAndBorder(0, null);
			}
		}

		/// <summary>
		/// Swaps the stock series list, which is stored in m_listStockStickSeries.
		/// </summary>
		internal static void m_listStockStickSeriesOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = depPropObj as ViewXY;
			StockSeriesCollection newStockSeriesCollection = e.NewValue as StockSeriesCollection;
			StockSeriesCollection oldStockSeriesCollection = e.OldValue as StockSeriesCollection;
			if (oldStockSeriesCollection != newStockSeriesCollection)
			{
				view.m_listStockStickSeries = newStockSeriesCollection;

				if (oldStockSeriesCollection != null)
				{
					oldStockSeriesCollection.m_parentWeakReference.Target = null;
					oldStockSeriesCollection.ClearHoles();
				}
				if (newStockSeriesCollection != null)
				{
					newStockSeriesCollection.m_parentWeakReference.Target = view;
					newStockSeriesCollection.FillHoles();

					foreach (StockSeries series in newStockSeriesCollection)
						series.SetParent(view);
				}
				view.SetMarginAndBorder(0, null);
			}
		}

		/// <summary>
		/// Swaps the LineCollection list. The loop variable is named series but holds
		/// LineCollection items. After parenting, block-series multithreading is recomputed.
		/// </summary>
		internal static void m_listLineCollectionsOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = depPropObj as ViewXY;
			LineCollectionCollection newLineCollectionCollection = e.NewValue as LineCollectionCollection;
			LineCollectionCollection oldLineCollectionCollection = e.OldValue as LineCollectionCollection;
			if (oldLineCollectionCollection != newLineCollectionCollection)
			{
				view.m_listLineCollections = newLineCollectionCollection;

				if (oldLineCollectionCollection != null)
				{
					oldLineCollectionCollection.m_parentWeakReference.Target = null;
					oldLineCollectionCollection.ClearHoles();
				}
				if (newLineCollectionCollection != null)
				{
					newLineCollectionCollection.m_parentWeakReference.Target = view;
					newLineCollectionCollection.FillHoles();

					foreach (LineCollection series in newLineCollectionCollection)
						series.SetParent(view);

					view.UpdateUseMultithreadingForBlockSeriesForAllInstantDraw();
				}
				view.SetMarginAndBorder(0, null);
			}
		}

		/// <summary>
		/// Private, unlike most callbacks here, but the steps are the same: detach old, attach and
		/// parent new, recompute block-series multithreading, then refresh margins.
		/// </summary>
		private static void m_listIntensityGridSeriesOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = depPropObj as ViewXY;
			IntensityGridSeriesCollection newIntensityGridSeriesCollection = e.NewValue as IntensityGridSeriesCollection;
			IntensityGridSeriesCollection oldIntensityGridSeriesCollection = e.OldValue as IntensityGridSeriesCollection;

			if (oldIntensityGridSeriesCollection != newIntensityGridSeriesCollection)
			{
				view.m_listIntensityGridSeries = newIntensityGridSeriesCollection;

				if (oldIntensityGridSeriesCollection != null)
				{
					oldIntensityGridSeriesCollection.m_parentWeakReference.Target = null;
					oldIntensityGridSeriesCollection.ClearHoles();
				}
				if (newIntensityGridSeriesCollection != null)
				{
					newIntensityGridSeriesCollection.m_parentWeakReference.Target = view;
					newIntensityGridSeriesCollection.FillHoles();
					
					foreach (IntensityGridSeries series in newIntensityGridSeriesCollection)
						series.SetParent(view);

					view.UpdateUseMultithreadingForBlockSeriesForAllInstantDraw();
				}
				view.SetMarginAndBorder(0, null);
			}
		}

		/// <summary>
		/// Private callback for the intensity mesh series list, matching the intensity grid
		/// callback step for step.
		/// </summary>
		private static void m_listIntensityMeshSeriesOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = depPropObj as ViewXY;
			IntensityMeshSeriesCollection newIntensityMeshSeriesCollection = e.NewValue as IntensityMeshSeriesCollection;
			IntensityMeshSeriesCollection oldIntensityMeshSeriesCollection = e.OldValue as IntensityMeshSeriesCollection;
			if (oldIntensityMeshSeriesCollection != newIntensityMeshSeriesCollection)
			{
				view.m_listIntensityMeshSeries = newIntensityMeshSeriesCollection;

				if (oldIntensityMeshSeriesCollection != null)
				{
					oldIntensityMeshSeriesCollection.m_parentWeakReference.Target = null;
					oldIntensityMeshSeriesCollection.ClearHoles();
				}
				if (newIntensityMeshSeriesCollection != null)
				{
					newIntensityMeshSeriesCollection.m_parentWeakReference.Target = view;
					newIntensityMeshSeriesCollection.FillHoles();

					foreach (IntensityMeshSeries series in newIntensityMeshSeriesCollection)
						series.SetParent(view);

					view.UpdateUseMultithreadingForBlockSeriesForAllInstantDraw();
				}
				view.SetMarginAndBorder(0, null);
			}
		}

		/// <summary>
		/// Swaps the HighLowSeries list and recomputes block-series multithreading when a non-null
		/// list is attached.
		/// </summary>
		internal static void m_listHighLowSeriesOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = depPropObj as ViewXY;
			HighLowSeriesCollection newHighLowSeriesCollection = e.NewValue as HighLowSeriesCollection;
			HighLowSeriesCollection oldHighLowSeriesCollection = e.OldValue as HighLowSeriesCollection;
			if (oldHighLowSeriesCollection != newHighLowSeriesCollection)
			{
				view.m_listHighLowSeries = newHighLowSeriesCollection;

				if (oldHighLowSeriesCollection != null)
				{
					oldHighLowSeriesCollection.m_parentWeakReference.Target = null;
					oldHighLowSeriesCollection.ClearHoles();
				}
				if (newHighLowSeriesCollection != null)
				{
					newHighLowSeriesCollection.m_parentWeakReference.Target = view;
					newHighLowSeriesCollection.FillHoles();

					foreach (HighLowSeries series in newHighLowSeriesCollection)
						series.SetParent(view);

					view.UpdateUseMultithreadingForBlockSeriesForAllInstantDraw();
				}
				view.SetMarginAndBorder(0, null);
			}
		}

		/// <summary>
		/// Swaps the AreaSeries list with the same multithreading recomputation as the
		/// HighLowSeries callback.
		/// </summary>
		internal static void m_listAreaSeriesOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = depPropObj as ViewXY;
			AreaSeriesCollection newAreaSeriesCollection = e.NewValue as AreaSeriesCollection;
			AreaSeriesCollection oldAreaSeriesCollection = e.OldValue as AreaSeriesCollection;
			if (oldAreaSeriesCollection != newAreaSeriesCollection)
			{
				view.m_listAreaSeries = newAreaSeriesCollection;

				if (oldAreaSeriesCollection != null)
				{
					oldAreaSeriesCollection.m_parentWeakReference.Target = null;
					oldAreaSeriesCollection.ClearHoles();
				}
				if (newAreaSeriesCollection != null)
				{
					newAreaSeriesCollection.m_parentWeakReference.Target = view;
					newAreaSeriesCollection.FillHoles();

					foreach (AreaSeries series in newAreaSeriesCollection)
						series.SetParent(view);

					view.UpdateUseMultithreadingForBlockSeriesForAllInstantDraw();
				}
				view.SetMarginAndBorder(0, null);
			}
		}

		/// <summary>
		/// Swaps the constant line list, stored in m_listConstantLineSeries. No multithreading
		/// recomputation follows.
		/// </summary>
		internal static void m_listConstLineSeriesOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = depPropObj as ViewXY;
			ConstantLineCollection newConstantLineCollection = e.NewValue as ConstantLineCollection;
			ConstantLineCollection oldConstantLineCollection = e.OldValue as ConstantLineCollection;
			if (oldConstantLineCollection != newConstantLineCollection)
			{
				view.m_listConstantLineSeries = newConstantLineCollection;

				if (oldConstantLineCollection != null)
				{
					oldConstantLineCollection.m_parentWeakReference.Target = null;
					oldConstantLineCollection.ClearHoles();					
				}
				if (newConstantLineCollection != null)
				{
					newConstantLineCollection.m_parentWeakReference.Target = view;
					newConstantLineCollection.FillHoles();

					foreach (ConstantLine series in newConstantLineCollection)
						series.SetParent(view);
				}
				view.SetMarginAndBorder(0, null);
			}
		}

		/// <summary>
		/// Swaps the band list and parents each Band before the margin refresh.
		/// </summary>
		internal static void m_listBandsOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = depPropObj as ViewXY;
			BandCollection newBandCollection = e.NewValue as BandCollection;
			BandCollection oldBandCollection = e.OldValue as BandCollection;
			if (oldBandCollection != newBandCollection)
			{
				view.m_listBands = newBandCollection;

				if (oldBandCollection != null)
				{
					oldBandCollection.m_parentWeakReference.Target = null;
					oldBandCollection.ClearHoles();					
				}
				if (newBandCollection != null)
				{
					newBandCollection.m_parentWeakReference.Target = view;
					newBandCollection.FillHoles();

					foreach (Band series in newBandCollection)
						series.SetParent(view);
				}
				view.SetMarginAndBorder(0, null);
			}
		}

		/// <summary>
		/// Swaps the BarSeries list. Bar layout options are handled separately by the
		/// BarViewOptions callback.
		/// </summary>
		internal static void m_listBarSeriesOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = depPropObj as ViewXY;
			BarSeriesCollection newBarCollection = e.NewValue as BarSeriesCollection;
			BarSeriesCollection oldBarCollection = e.OldValue as BarSeriesCollection;
			if (oldBarCollection != newBarCollection)
			{
				view.m_listBarSeries = newBarCollection;

				if (oldBarCollection != null)
				{
					oldBarCollection.m_parentWeakReference.Target = null;
					oldBarCollection.ClearHoles();
				}
				
				if (newBarCollection != null)
				{
					newBarCollection.m_parentWeakReference.Target = view;
					newBarCollection.FillHoles();

					foreach (BarSeries series in newBarCollection)
						series.SetParent(view);
				}
				view.SetMarginAndBorder(0, null);
			}
		}

		/// <summary>
		/// Swaps the PolygonSeries list with the shared detach and attach steps.
		/// </summary>
		internal static void m_listPolygonSeriesOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = depPropObj as ViewXY;
			PolygonSeriesCollection newPolygonCollection = e.NewValue as PolygonSeriesCollection;
			PolygonSeriesCollection oldPolygonCollection = e.OldValue as PolygonSeriesCollection;
			if (oldPolygonCollection != newPolygonCollection)
			{
				view.m_listPolygonSeries = newPolygonCollection;

				if (oldPolygonCollection != null)
				{
					oldPolygonCollection.m_parentWeakReference.Target = null;
					oldPolygonCollection.ClearHoles();					
				}
				if (newPolygonCollection != null)
				{
					newPolygonCollection.m_parentWeakReference.Target = view;
					newPolygonCollection.FillHoles();

					foreach (PolygonSeries series in newPolygonCollection)
						series.SetParent(view);
				}
				view.SetMarginAndBorder(0, null);
			}
		}

		/// <summary>
		/// Swaps the LineSeriesCursor list and parents each cursor.
		/// </summary>
		internal static void m_listCursorsOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = depPropObj as ViewXY;
			LineSeriesCursorCollection newCursorCollection = e.NewValue as LineSeriesCursorCollection;
			LineSeriesCursorCollection oldCursorCollection = e.OldValue as LineSeriesCursorCollection;
			if (oldCursorCollection != newCursorCollection)
			{
				view.m_listCursors = newCursorCollection;

				if (oldCursorCollection != null)
				{
					oldCursorCollection.m_parentWeakReference.Target = null;
					oldCursorCollection.ClearHoles();					
				}
				if (newCursorCollection != null)
				{
					newCursorCollection.m_parentWeakReference.Target = view;
					newCursorCollection.FillHoles();

					foreach (LineSeriesCursor cursor in newCursorCollection)
						cursor.SetParent(view);
				}
				view.SetMarginAndBorder(0, null);
			}
		}

		/// <summary>
		/// Swaps the chart-level event marker list and parents each marker before refreshing
		/// margins.
		/// </summary>
		internal static void m_listChartEventMarkersOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = depPropObj as ViewXY;
			ChartEventMarkerCollection newChartEventMarkers = e.NewValue as ChartEventMarkerCollection;
			ChartEventMarkerCollection oldChartEventMarkers = e.OldValue as ChartEventMarkerCollection;
			if (oldChartEventMarkers != newChartEventMarkers)
			{
				view.m_listChartEventMarkers = newChartEventMarkers;

				if (oldChartEventMarkers != null)
				{
					oldChartEventMarkers.m_parentWeakReference.Target = null;
					oldChartEventMarkers.ClearHoles();					
				}
				if (newChartEventMarkers != null)
				{
					newChartEventMarkers.m_parentWeakReference.Target = view;
					newChartEventMarkers.FillHoles();

					foreach (Arction.Wpf.ChartingMVVM.EventMarkers.ChartEventMarker marker in newChartEventMarkers)
						marker.SetParent(view);
				}
				view.SetMarginAndBorder(0, null);
			}
		}

		/// <summary>
		/// Assigning the same Map instance returns early. A non-null map is parented to the view. A
		/// null value does not leave the view without a map: a replacement is built and stored only
		/// in the field, so the Map property itself still reads null.
		/// </summary>
		private static void m_mapOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = (ViewXY)depPropObj;

			Arction.Wpf.ChartingMVVM.Maps.Map map = (Arction.Wpf.ChartingMVVM.Maps.Map)e.NewValue;

			if (view.m_map == map)
				return;

			view.m_map = map;

			if (view.m_map != null)
			{
				view.m_map.SetParent(view);
			}
			else
			{
				//Dynamically create the Map if it is null.
				int iMapXAxisIndex = 0, iMapYAxisIndex = 0;

                // The map axes default to index 0. When zoom-pan aspect ratio settings exist,
                // their axis indices are used instead.
                if (view.m_zoomPanOptions != null && view.m_zoomPanOptions.m_aspectRatio != null)
                {
					iMapXAxisIndex = view.m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex;
					iMapYAxisIndex = view.m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex;
				}

				// Only upper bounds are checked. For example, with aspect ratio X index 1 and Y
				// index 0, two X axes and one Y axis, the test 1 < 2 and 0 < 1 passes and the map
				// binds XAxes[1] and YAxes[0]. An X index of 2 with two axes fails 2 < 2, so a
				// parameterless Map is created.
				if (view.m_listXAxes != null && view.m_listYAxes != null && iMapXAxisIndex < view.m_listXAxes.Count && iMapYAxisIndex < view.m_listYAxes.Count)
				{
					view.m_map = new Arction.Wpf.ChartingMVVM.Maps.Map(view, view.m_listXAxes[iMapXAxisIndex], view.m_listYAxes[iMapYAxisIndex]);
				}
				else
				{
					// This fallback is also taken when either axis list is null. The parameterless
					// Map gets no SetParent call here.
					view.m_map = new Arction.Wpf.ChartingMVVM.Maps.Map();
				}
			}
			view.SetMarginAndBorder(0, null);
		}

		/// <summary>
		/// Reference check first, then SetAutoLabelLocator and a margin refresh; reassigning the
		/// same locator does nothing.
		/// </summary>
		internal static void m_autoLabelLocatorOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = (ViewXY)depPropObj;

			AutoLabelLocator autoLabelLocator = (AutoLabelLocator)e.NewValue;

			if (view.m_autoLabelLocator == autoLabelLocator)
				return;

			view.SetAutoLabelLocator(autoLabelLocator);
			view.SetMarginAndBorder(0, null);
		}

		/// <summary>
		/// Swaps the legend box list. Every LegendBoxXY in the new list is parented to the view.
		/// </summary>
		internal static void m_legendBoxesOnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = depPropObj as ViewXY;
			LegendBoxXYCollection newLegendBoxXYCollection = e.NewValue as LegendBoxXYCollection;
			LegendBoxXYCollection oldLegendBoxXYCollection = e.OldValue as LegendBoxXYCollection;
			if (oldLegendBoxXYCollection != newLegendBoxXYCollection)
			{
				view.m_listLegendBoxes = newLegendBoxXYCollection;

				if (oldLegendBoxXYCollection != null)
				{
					oldLegendBoxXYCollection.m_parentWeakReference.Target = null;
					oldLegendBoxXYCollection.ClearHoles();					
				}
				if (newLegendBoxXYCollection != null)
				{
					newLegendBoxXYCollection.m_parentWeakReference.Target = view;
					newLegendBoxXYCollection.FillHoles();

					foreach (LegendBoxXY legend in newLegendBoxXYCollection)
						legend.SetParent(view);
				}
				view.SetMarginAndBorder(0, null);
			}
		}

		/// <summary>
		/// Ignores a value equal to the current flag. Unlike the other callbacks, it passes 1 as
		/// the first SetMarginAndBorder argument.
		/// </summary>
		internal static void m_bAutoSpaceLegendBoxes_OnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = (ViewXY)depPropObj;

			bool bValue = (bool)e.NewValue;

			if (view.m_bAutoSpaceLegendBoxes == bValue)
				return;

			view.m_bAutoSpaceLegendBoxes = bValue;

			view.SetMarginAndBorder(1, null);
		}

		/// <summary>
		/// Stores the flag only when it changes, then requests the usual margin refresh.
		/// Recomputing per-series multithreading is left to the collection callbacks and later
		/// calls.
		/// </summary>
		internal static void m_bUseMultithreadingForBlockSeries_OnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = (ViewXY)depPropObj;

			bool bValue = (bool)e.NewValue;

			if (view.m_bUseMultithreadingForBlockSeries == bValue)
				return;

			view.m_bUseMultithreadingForBlockSeries = bValue;
			view.SetMarginAndBorder(0, null);
		}

		/// <summary>
		/// Returns early when the stored cursor is the same instance, which is the case when
		/// CreateDataCursor published it. Otherwise the field takes the new cursor with no Dispose
		/// of the old one and no SetParent, unlike SetDataCursor.
		/// </summary>
		internal static void m_dataCursor_OnChanged(DependencyObject depPropObj, DependencyPropertyChangedEventArgs e)
		{
			ViewXY view = (ViewXY)depPropObj;

			DataCursorXY dataCursorXY = (DataCursorXY)e.NewValue;

			if (view.m_dataCursor == dataCursorXY)
				return;

			view.m_dataCursor = dataCursorXY;
			view.SetMarginAndBorder(0, null);
		}

		#endregion

		#region Properties

		//General

		#region BarViewOptions

		/// <summary>
		/// Gets or sets bar view options for Bar series. This is a dependency property.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets bar view options for Bar series. This is a dependency property.")]
		public BarViewOptions BarViewOptions
		{
			get
			{
				// Direct cast: a stored value of another type would throw InvalidCastException
				// instead of yielding null.
				return (BarViewOptions)GetValue(BarViewOptionsProperty);
			}
			set
			{
				// SetValue routes through the property system, so m_barViewOptionsOnChanged runs
				// and forwards the value to SetBarViewOptions.
				SetValue(BarViewOptionsProperty, value);
			}
		}
		#endregion

		#region Border
		/// <summary>
		/// Gets or sets Border Values ViewXY. This is a dependency property.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets Border Values ViewXY. This is a dependency property.")]
		public ThinBorderXY Border
		{
			get
			{
				// Reads the effective value; the m_tbMarginBorder field is updated only through
				// the change callback.
				return (ThinBorderXY)GetValue(BorderProperty);
			}
			set
			{
				// Setting a different instance triggers the border callback, which refreshes
				// margins; the same instance causes no work.
				SetValue(BorderProperty, value);
			}
		}
		#endregion

		#region ZoomPanOptions

		/// <summary>
		/// Gets or sets zoom, pan and auto-fit options. This is a dependency property.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets zoom, pan and auto-fit options. This is a dependency property.")]
		public ZoomPanOptions ZoomPanOptions
		{
			get
			{
				return (ZoomPanOptions)GetValue(ZoomPanOptionsProperty);
			}
			set
			{
				// Triggers zpmOnChanged, which forwards to SetZoomPanOptions with no equality
				// check.
				SetValue(ZoomPanOptionsProperty, value);
			}
		}
		#endregion

		#region YAxes

		/// <summary>
		/// Gets or sets Y axis collection. This is a dependency property.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets Y axis collection. This is a dependency property.")]
		public AxisYCollection YAxes
		{
			get
			{
				// Uses as, so a value of another type comes back as null instead of throwing.
				return this.GetValue(YAxesProperty) as AxisYCollection;
			}
			set
			{
				// A new collection runs m_listYAxesOnChanged, which detaches the old list and
				// parents every axis of the new one; changing items inside the same collection
				// does not go through this setter.
				SetValue(YAxesProperty, value);
			}
		}
		#endregion

		#region XAxes
		/// <summary>
		/// Gets or sets X axis collection. This is a dependency property.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets X axis collection. This is a dependency property.")]
		public AxisXCollection XAxes
		{
			get
			{
				// Uses as like the Y axis getter, returning null for a missing or mismatched
				// value.
				return this.GetValue(XAxesProperty) as AxisXCollection;
			}
			set
			{
				// Assigning a new collection triggers the X axis swap, including
				// UpdateAfterXAxesChanged and any data grid cursor rebuild.
				SetValue(XAxesProperty, value);
			}
		}
		#endregion

		#region Annotations

		/// <summary>
		/// Gets or sets Annotations. This is a dependency property.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets Annotations. This is a dependency property.")]
		public AnnotationXYCollection Annotations
		{
			get
			{
				// Direct cast, so a non-annotation value would throw rather than return null.
				return (AnnotationXYCollection)GetValue(AnnotationsProperty);
			}
			set
			{
				// Routes through m_listAnnotationsOnChanged, which reparents every annotation in
				// the new collection.
				SetValue(AnnotationsProperty, value);
			}
		}
		#endregion

		#region AxisLayout

		/// <summary>
		/// Gets or sets axis layout. This is a dependency property.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets axis layout. This is a dependency property.")]
		public AxisLayout AxisLayout
		{
			get
			{
				// Returns null through as when the stored value is not an AxisLayout.
				return this.GetValue(AxisLayoutProperty) as AxisLayout;
			}
			set
			{
				// Assigning an AxisLayout instance that is already stored is ignored by its
				// callback.
				SetValue(AxisLayoutProperty, value);
			}
		}
		#endregion

		#region DropOldSeriesData

		/// <summary>
		/// Gets or sets if destroy points from PointLineSeries and SampleDataSeries that are scrolled out of X axis minimum. This is a dependency property.<para />
		/// Also destroys out-scrolled bar series values.<para />
		/// Improves real-time display performance and prevents memory from filling up.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets if destroy points from PointLineSeries and SampleDataSeries that are scrolled out of X axis minimum. This is a dependency property.\nAlso destroys out-scrolled bar series values.\nImproves real-time display performance and prevents memory from filling up.")]
		[DefaultValue(false)]
		public bool DropOldSeriesData
		{
			get
			{
				// Unboxes the stored value, so the registered default for this property must be a
				// bool for the getter to succeed.
				return (bool)GetValue(DropOldSeriesDataProperty);
			}
			set
			{
				// The callback only copies the flag into m_bDropOldSeriesData. The DefaultValue
				// attribute above informs designers and serialization and does not itself set the
				// property's default.
				SetValue(DropOldSeriesDataProperty, value);
			}
		}

		#endregion

		#region DropOldEventMarkers

		/// <summary>
		/// Gets or sets if destroy chart event markers and series event markers that are scrolled out of X axis minimum. This is a dependency property.<para />
		/// Improves real-time display performance and prevents memory from filling up.
		/// </summary>
		[Category("Chart")]
		[Description("Gets or sets if destroy chart event markers and series event markers that are scrolled out of X axis minimum. This is a dependency property.\nImproves real-time display performance and prevents memory from filling up.")]
		[DefaultValue(false)]
		public bool DropOldEventMarkers
		{
			get
			{
				// Unboxes the stored bool, as the DropOldSeriesData getter does.
				return (bool)GetValue(DropOldEventMarkersProperty);
			}
			set
			{
				// Passes through m_bDropOldEventMarkers_OnChanged, which copies the flag with no
				// layout refresh.
				SetValue(DropOldEventMarkersProperty, value);
			}
		}

		#endregion


		//Series

		#region PointLineSeries

		/// <summary>
		/// Gets or sets PointLineSeries list. This is a dependency property.
		/// </summary>
		[Category("ChartSeries")]
		[Description("Gets or sets PointLineSeries list. This is a dependency property.")]
		public PointLineSeriesCollection PointLineSeries
		{
			get
			{
				// Uses as, so a missing collection reads as null.
				return this.GetValue(PointLineSeriesProperty) as PointLineSeriesCollection;
			}
			set
			{
				// Assigning a new collection reparents its series through
				// m_listPointLineSeriesOnChanged and detaches the previous one.
				SetValue(PointLineSeriesProperty, value);
			}
		}
		#endregion

		#region FreeformPointLineSeries

		/// <summary>
		/// Gets or sets FreeformPointLine series list. This is a dependency property.
		/// </summary>
		[Category("ChartSeries")]
		[Description("Gets or sets FreeformPointLine series list. This is a dependency property.")]
		public FreeformPointLineSeriesCollection FreeformPointLineSeries
		{
			get
			{
				// Direct cast, unlike the PointLineSeries getter, so a mismatched value throws
				// instead of reading as null.
				return (FreeformPointLineSeriesCollection)GetValue(FreeformPointLineSeriesProperty);
			}
			set
			{
				// Goes through the freeform callback, which also recomputes block-series
				// multithreading.
				SetValue(FreeformPointLineSeriesProperty, value);
			}
		}
		#endregion

		#region SampleDataSeries

		/// <summary>
		/// Gets or sets sampled data point line series list. This is a dependency property.
		/// </summary>
		[Category("ChartSeries")]
		[Description("Gets or sets sampled data point line series list. This is a dependency property.")]
		public SampleDataSeriesCollection SampleDataSeries
		{
			get
			{
				// Direct cast of the stored SampleDataSeriesCollection.
				return (SampleDataSeriesCollection)GetValue(SampleDataSeriesProperty);
			}
			set
			{
				// A new collection is attached by m_listSampleSeriesOnChanged; the same instance
				// assigned again is ignored there.
				SetValue(SampleDataSeriesProperty, value);
			}
		}

		#endregion
		#endregion
	}
}
