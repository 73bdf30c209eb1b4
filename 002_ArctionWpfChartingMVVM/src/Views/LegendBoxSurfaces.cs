using System;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Runtime.Serialization;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.SeriesXY;

namespace Arction.Wpf.ChartingMVVM.Views
{
	/// <summary>
	/// Class for assigning series properties to legend boxes of the Surfaces application. This application has a gradient color exaggeration
	/// scale and/or a point size exaggeration scale.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("LegendBox shows the series names and drawing styles in a box.")]
	public class LegendBoxSurfaces : ChartNode
	{
		#region DependencyProperties

		/// <summary>
		/// DependencyProperty for <see cref="ScaleSizeDim1"/>.
		/// </summary>
		public static readonly DependencyProperty ScaleSizeDim1Property =
			DependencyProperty.Register("ScaleSizeDim1", typeof(int), typeof(LegendBoxSurfaces),
			new PropertyMetadata(
				200,
				new PropertyChangedCallback(OnScaleSizeDim1PropertyChanged)
			));
		/// <summary>
		/// DependencyProperty for <see cref="ScaleSizeDim2"/>.
		/// </summary>
		public static readonly DependencyProperty ScaleSizeDim2Property =
			DependencyProperty.Register("ScaleSizeDim2", typeof(int), typeof(LegendBoxSurfaces),
			new PropertyMetadata(
				40,
				new PropertyChangedCallback(OnScaleSizeDim2PropertyChanged)
			));
		/// <summary>
		/// DependencyProperty for <see cref="ScaleBorderColor"/>.
		/// </summary>
		public static readonly DependencyProperty ScaleBorderColorProperty =
			DependencyProperty.Register("ScaleBorderColor", typeof(Color), typeof(LegendBoxSurfaces),
			new PropertyMetadata(
				DefaultColors._LegendBoxScaleBorderColor,
				new PropertyChangedCallback(OnScaleBorderColorPropertyChanged)
			));

		/// <summary>
		/// DependencyProperty for <see cref="ScaleBorderWidth"/>.
		/// </summary>
		public static readonly DependencyProperty ScaleBorderWidthProperty =
			DependencyProperty.Register("ScaleBorderWidth", typeof(int), typeof(LegendBoxSurfaces),
			new PropertyMetadata(
				1,
				new PropertyChangedCallback(OnScaleBorderWidthPropertyChanged)
			));

		/// <summary>
		/// DependencyProperty for <see cref="SizeGrid"/>.
		/// </summary>
		public static readonly DependencyProperty SizeGridProperty =
			DependencyProperty.Register("SizeGrid", typeof(SizeDoubleXY), typeof(LegendBoxSurfaces),
			new PropertyMetadata(
				null,
				new PropertyChangedCallback(OnSizeGridPropertyChanged)
			));

		/// <summary>
		/// DependencyProperty for <see cref="TitlePosition"/>.
		/// </summary>
		public static readonly DependencyProperty TitlePositionProperty =
			DependencyProperty.Register("TitlePosition", typeof(SurfaceLegendBoxTitlePosition), typeof(LegendBoxSurfaces),
			new PropertyMetadata(
				SurfaceLegendBoxTitlePosition.Top,
				new PropertyChangedCallback(OnTitlePositionPropertyChanged)
			));

		/// <summary>
		/// DependencyProperty for <see cref="Visible"/>.
		/// </summary>
		public static readonly DependencyProperty VisibleProperty =
			DependencyProperty.Register("Visible", typeof(bool), typeof(LegendBoxSurfaces),
			new PropertyMetadata(
				true,
				new PropertyChangedCallback(OnVisiblePropertyChanged)
			));

		#endregion

		//Scale size in pixels, primary dimension.
		internal int m_iScaleSizeDim1 = 200;
		//Scale size in pixels, secondary dimension.
		internal int m_iScaleSizeDim2 = 40;

		//
		//Gets or sets scale border color.
		//
		internal System.Windows.Media.Color m_scaleBorderColorUI;
		/// <summary>
		/// The ColorRD form is not serialized. It is rebuilt from the UI colour in OnDeserialized,
		/// so the two always stay in step.
		/// </summary>
		[NonSerialized]
		internal ColorRD _scaleBorderColor = ColorRD.Black;

		//
		//Gets or sets scale border width.
		//
		internal int m_iScaleBorderWidth = 1;

		//
		//Gets or sets scale grid size in pixels.
		//
		internal SizeDoubleXY m_sizeGrid;

		//
		//Gets or sets scale title position.
		//
		internal SurfaceLegendBoxTitlePosition m_surfaceScaleTitlePosition = SurfaceLegendBoxTitlePosition.Top;

		//
		//Show/hide scale.
		//
		internal bool m_bVisible = true;

		/// <summary>
		/// Constructor.
		/// </summary>
		public LegendBoxSurfaces()
			: this(null)
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		public LegendBoxSurfaces(LegendBoxBase legendBox)
			: base(legendBox)
		{
			// Defaults are applied through SetCurrentValue, which keeps the dependency property
			// values matched to the backing fields without counting as locally set values.
			restore_defaults();
		}
		/// <summary>
		/// Restore the property defaults.
		/// </summary>
		private void restore_defaults()
		{
			restore_defaults_SizeGrid();
			// The UI colour is derived from the black default of the rendering colour, so the
			// dependency property starts out the same as the field.
			this.m_scaleBorderColorUI = _scaleBorderColor.ToUI();
			this.SetCurrentValue(LegendBoxSurfaces.ScaleBorderColorProperty, this.m_scaleBorderColorUI);
		}
		/// <summary>
		/// Restore the property defaults.
		/// </summary>
		private void restore_defaults_SizeGrid()
		{
			//Dispose the current object, if any.
			if (this.m_sizeGrid != null)
				this.m_sizeGrid.Dispose();
			//Initialize the property object.
			this.m_sizeGrid = new SizeDoubleXY(this, 4.0, 4.0);
			// A fresh 4 by 4 grid object is created for each instance instead of sharing a default
			// in metadata. The metadata default is null, so every instance gets its own grid.
			this.SetCurrentValue(LegendBoxSurfaces.SizeGridProperty, this.m_sizeGrid);
		}
		/// <summary>
		/// Assign the new property value.
		/// </summary>
		private void internalSetter_SizeGrid(SizeDoubleXY sizeGrid)
		{
			//Dispose the current object, if any.
			if (this.m_sizeGrid != null && this.m_sizeGrid != sizeGrid)
				this.m_sizeGrid.Dispose();
			//Set the pointer.
			this.m_sizeGrid = sizeGrid;
			// Assigning null does not leave the grid missing; the 4 by 4 default is created again.
			// That means m_sizeGrid is never null after a setter call.
			if (this.m_sizeGrid != null)
				this.m_sizeGrid._CheckIn(this);
			else
				restore_defaults_SizeGrid();
		}

		/// <summary>
		/// Assign the new property value.
		/// </summary>
		private void internalSetter_ScaleBorderColor(System.Windows.Media.Color scaleBorderColorUI)
		{
			this.m_scaleBorderColorUI = scaleBorderColorUI;
			this._scaleBorderColor = this.m_scaleBorderColorUI.ToRD();
		}

		[OnDeserialized()]
		protected void OnDeserialized(StreamingContext context)
		{
			// The colour is re-run through the setter because only the UI colour is deserialized,
			// and the render colour has to be rebuilt from it.
			this.internalSetter_ScaleBorderColor(this.m_scaleBorderColorUI);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The grid is disposed only when disposing is true. The reference is cleared in
				// both cases.
				m_sizeGrid.Dispose();
			}
			m_sizeGrid = null;
			base.Dispose(disposing);
		}

		public override string ToString()
		{
			// An empty string keeps this node from showing a text label, for example in a property
			// grid.
			return "";
		}

		#region Static event methods

		//
		//Scale size in pixels, primary dimension.
		//
		internal static void OnScaleSizeDim1PropertyChanged(DependencyObject property, DependencyPropertyChangedEventArgs e)
		{
			// Each callback returns early when the value equals the backing field. This skips
			// redundant change notifications, including those caused by SetCurrentValue during
			// default restore.
			LegendBoxSurfaces element = (LegendBoxSurfaces)property;
			int newValue = (int)e.NewValue;
			if (element.m_iScaleSizeDim1 == newValue)
				return;

			element.m_iScaleSizeDim1 = newValue;
			// Size, width, grid, title and visibility changes all notify with code 16, while a
			// colour change uses 0, so a colour change is reported differently from a layout
			// change.
			element.OnPropertyChanged(16u, null);
		}

		//
		//Scale size in pixels, secondary dimension.
		//
		internal static void OnScaleSizeDim2PropertyChanged(DependencyObject property, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxSurfaces element = (LegendBoxSurfaces)property;
			int newValue = (int)e.NewValue;
			if (element.m_iScaleSizeDim2 == newValue)
				return;

			element.m_iScaleSizeDim2 = newValue;
			element.OnPropertyChanged(16u, null);
		}

		//
		//Gets or sets scale border color.
		//
		internal static void OnScaleBorderColorPropertyChanged(DependencyObject property, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxSurfaces element = (LegendBoxSurfaces)property;
			var scaleBorderColorUI = (System.Windows.Media.Color)e.NewValue;
			if (element.m_scaleBorderColorUI == scaleBorderColorUI)
				return;

			element.internalSetter_ScaleBorderColor(scaleBorderColorUI);
			// A colour-only change raises code 0, unlike the layout-affecting properties below.
			element.OnPropertyChanged(0u, null);
		}

		//
		//Gets or sets scale border width.
		//
		internal static void OnScaleBorderWidthPropertyChanged(DependencyObject property, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxSurfaces element = (LegendBoxSurfaces)property;
			int newValue = (int)e.NewValue;
			if (element.m_iScaleBorderWidth == newValue)
				return;

			element.m_iScaleBorderWidth = newValue;
			element.OnPropertyChanged(16u, null);
		}

		//
		//Gets or sets scale grid size in pixels.
		//
		internal static void OnSizeGridPropertyChanged(DependencyObject property, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxSurfaces element = (LegendBoxSurfaces)property;
			SizeDoubleXY sizeGrid = (SizeDoubleXY)e.NewValue;
			// The comparison is by reference. Setting the same grid instance again does nothing,
			// so it is not disposed and then used.
			if (element.m_sizeGrid == sizeGrid)
				return;

			// The setter disposes the previous grid only if it is a different instance, and it
			// checks the new one in with this owner.
			element.internalSetter_SizeGrid(sizeGrid);
			element.OnPropertyChanged(16u, null);
		}

		//
		//Gets or sets scale title position.
		//
		internal static void OnTitlePositionPropertyChanged(DependencyObject property, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxSurfaces element = (LegendBoxSurfaces)property;
			SurfaceLegendBoxTitlePosition surfaceScaleTitlePosition = (SurfaceLegendBoxTitlePosition)e.NewValue;
			if (element.m_surfaceScaleTitlePosition == surfaceScaleTitlePosition)
				return;

			element.m_surfaceScaleTitlePosition = surfaceScaleTitlePosition;
			element.OnPropertyChanged(16u, null);
		}

		//
		//Show/hide scale.
		//
		internal static void OnVisiblePropertyChanged(DependencyObject property, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxSurfaces element = (LegendBoxSurfaces)property;
			bool bVisible = (bool)e.NewValue;
			if (element.m_bVisible == bVisible)
				return;

			element.m_bVisible = bVisible;
			element.OnPropertyChanged(16u, null);
		}

		#endregion

		#region Property grid properties

		/// <summary>
		/// Gets or sets scale size in pixels, primary dimension. This is a dependency property.
		/// </summary>
		[DefaultValue(200)]
		[Description("Gets or sets scale size in pixels, primary dimension. This is a dependency property.")]
		public int ScaleSizeDim1
		{
			get { return (int)GetValue(LegendBoxSurfaces.ScaleSizeDim1Property); }
			set { SetValue(LegendBoxSurfaces.ScaleSizeDim1Property, value); }
		}

		/// <summary>
		/// Gets or sets scale size in pixels, secondary dimension. This is a dependency property.
		/// </summary>
		[DefaultValue(40)]
		[Description("Gets or sets scale size in pixels, secondary dimension. This is a dependency property.")]
		public int ScaleSizeDim2
		{
			get { return (int)GetValue(LegendBoxSurfaces.ScaleSizeDim2Property); }
			set { SetValue(LegendBoxSurfaces.ScaleSizeDim2Property, value); }
		}

		/// <summary>
		/// Gets or sets scale border color. This is a dependency property.
		/// </summary>
		[DefaultValue(typeof(System.Windows.Media.Color), "Black")]
		[Description("Gets or sets scale border color. This is a dependency property.")]
		public System.Windows.Media.Color ScaleBorderColor
		{
			get { return (System.Windows.Media.Color)GetValue(LegendBoxSurfaces.ScaleBorderColorProperty); }
			set { SetValue(LegendBoxSurfaces.ScaleBorderColorProperty, value); }
		}

		/// <summary>
		/// Gets or sets scale border width. This is a dependency property.
		/// </summary>
		[DefaultValue(1)]
		[Description("Gets or sets scale border width. This is a dependency property.")]
		public int ScaleBorderWidth
		{
			get { return (int)GetValue(LegendBoxSurfaces.ScaleBorderWidthProperty); }
			set { SetValue(LegendBoxSurfaces.ScaleBorderWidthProperty, value); }
		}

		/// <summary>
		/// Gets or sets scale grid size in pixels. This is a dependency property.
		/// </summary>
		[Description("Gets or sets scale grid size in pixels. This is a dependency property.")]
		public SizeDoubleXY SizeGrid
		{
			get { return (SizeDoubleXY)GetValue(LegendBoxSurfaces.SizeGridProperty); }
			set { SetValue(LegendBoxSurfaces.SizeGridProperty, value); }
		}

		/// <summary>
		/// Gets or sets scale title position. This is a dependency property.
		/// </summary>
		[DefaultValue(SurfaceLegendBoxTitlePosition.Top)]
		[Description("Gets or sets scale title position. This is a dependency property.")]
		public SurfaceLegendBoxTitlePosition TitlePosition
		{
			get { return (SurfaceLegendBoxTitlePosition)GetValue(LegendBoxSurfaces.TitlePositionProperty); }
			set { SetValue(LegendBoxSurfaces.TitlePositionProperty, value); }
		}

		/// <summary>
		/// Show/hide scale. This is a dependency property.
		/// </summary>
		[DefaultValue(true)]
		[Description("Show/hide scale. This is a dependency property.")]
		public bool Visible
		{
			get { return (bool)GetValue(LegendBoxSurfaces.VisibleProperty); }
			set { SetValue(LegendBoxSurfaces.VisibleProperty, value); }
		}

		#endregion

		//Creates a new instance of the Freezable derived class.
		protected override Freezable CreateInstanceCore()
		{
			// Freezable cloning goes through a new instance built by the parameterless
			// constructor, which has no parent legend box and starts from the defaults.
			return new LegendBoxSurfaces();
		}
	}
}
