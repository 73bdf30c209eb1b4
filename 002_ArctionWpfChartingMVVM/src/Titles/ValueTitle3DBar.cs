using System;
using System.ComponentModel;
using System.Windows;

using Arction.WpfMediaFramework.LightningCharting.DirectXHwndHost;
using Arction.LightningChart.Wpf.EventTools;
using Arction.Wpf.TypeConverters;
using Arction.Wpf.SharedResources;
using Arction.Wpf.SharedResources.Fonts;
using Arction.Wpf.SharedResources.Colors;
using Arction.LightningChart.DirectX.Renderengine;
using Arction.LightningChart.Wpf.Series;
using Arction.Charting;
using Arction.LightningChart.Wpf;
using Arction.LightningChart.Wpf.Parsing;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingEngine.Interface;

namespace Arction.Wpf.ChartingMVVM.Titles
{
	#region ValueTitle3DBar
	/// <summary>
	/// 3DBar value title.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("3DBar value title.")]
	public class ValueTitle3DBar : SeriesTitle3DBase
	{
		#region dependency properties
		/// <summary>
		/// Identifies the <see cref="WorldOffset"/> dependency property.
		/// Registered name:		WorldOffsetProperty
		/// </summary>
		public static readonly DependencyProperty WorldOffsetProperty = DependencyProperty.Register("WorldOffset", typeof(PointDoubleXYZ), typeof(ValueTitle3DBar),
			new PropertyMetadata(null, OnStaticPropertyChanged_WorldOffset));
		#endregion

		#region internal fields
		/// <summary>
		/// Owned by this title. It is disposed when replaced or on Dispose, and recreated at zero
		/// when set to null.
		/// </summary>
		internal PointDoubleXYZ m_worldOffset;
		#endregion

		#region Text property
		/// <summary>
		/// Title text. Not applicable with value title!
		/// </summary>
		[Description("Title text. Not applicable with value title!")]
		[Browsable(false)]
		public string Text
		{
			// Hides the inherited Text with a getter only, reading the field rather than the
			// dependency property.
			get
			{
				return m_strTitleText;
			}
		}
		#endregion

		#region Constructors and initialization
		/// <summary>
		/// Default constructor.
		/// </summary>
		public ValueTitle3DBar() :
			this(null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the ValueTitle3DBar class.
		/// </summary>
		/// <param name="owner">Owner object.</param>
		public ValueTitle3DBar(IChartNode owner) :
			this(owner, FontUsage.ValueTitle3D)
		{
		}

		internal ValueTitle3DBar(IChartNode internalOwner, FontUsage fontUsage) :
			base(internalOwner, fontUsage)
		{
			// The base constructor has already created the font and the shadow; only the world
			// offset is added here.
			InitializeSelfRendering();
		}

		void InitializeSelfRendering()
		{
			InitializeNodeProperties();
		}
		void InitializeNodeProperties()
		{
			CreateWorldOffset();
		}
		#endregion

		#region Disposing
		/// <summary>
		/// Dispose of object resources.
		/// </summary>
		/// <param name="disposing">Value indicating whether disposing has been requested.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && m_worldOffset != null)
				m_worldOffset.Dispose();

			m_worldOffset = null;

			base.Dispose(disposing);
		}
		#endregion

		void CreateWorldOffset()
		{
			if (m_worldOffset != null)
				m_worldOffset.Dispose();
			// Assigned before SetCurrentValue, so the WorldOffset handler sees the same instance
			// and returns early.
			m_worldOffset = new PointDoubleXYZ((IChartNode)this, 0, 0, 0);

			this.SetCurrentValue(WorldOffsetProperty, m_worldOffset);
		}

		void SetCurrentWorldOffset(PointDoubleXYZ newValue)
		{
			if (m_worldOffset != null && this.m_worldOffset != newValue)
			{
				this.m_worldOffset.Dispose();
			}

			this.m_worldOffset = newValue;

			if (this.m_worldOffset != null)
			{
				this.m_worldOffset.SetOwner(this);
			}
			else
			{
				CreateWorldOffset();
			}
		}

		#region static internal void OnStaticPropertyChanged_WorldOffset(DependencyObject d, DependencyPropertyChangedEventArgs e)
		/// <summary>
		/// Executes when static property is changed.
		/// </summary>
		/// <param name="d">Dependency object on which some static property is changed.</param>
		/// <param name="e">Event data.</param>
		internal static void OnStaticPropertyChanged_WorldOffset(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ValueTitle3DBar obj = (ValueTitle3DBar)d;

			PointDoubleXYZ newValue = (PointDoubleXYZ)e.NewValue;
			// Unlike the TitleBase handlers, this one does not set m_bRedrawNeeded.
			if (obj.m_worldOffset == newValue)
				return;	// value is not changed

			obj.SetCurrentWorldOffset(newValue);


			obj.NotifyChanges(0u, null);
		}
		#endregion

		#region XAML interface
		/// <summary>
		/// Gets or sets offset as world values. This is a dependency property.
		/// </summary>
		[Description("Gets or sets offset as world values. This is a dependency property.")]
		public PointDoubleXYZ WorldOffset
		{
			get
			{
				return (PointDoubleXYZ)GetValue(WorldOffsetProperty);
			}
			set
			{
				SetValue(WorldOffsetProperty, value);
			}
		}
		#endregion

		/// <summary>
		/// When implemented in a derived class, creates a new instance of the <see cref="T:System.Windows.Freezable" /> derived class.</summary>
		/// <returns>The new instance.</returns>
		protected override Freezable CreateInstanceCore()
		{
			// Freezable cloning needs a new instance of the concrete type. The default constructor
			// gives it no owner.
			return new ValueTitle3DBar();
		}
	}
	#endregion
}
