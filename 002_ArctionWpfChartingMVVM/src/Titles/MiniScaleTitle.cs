/*
 * A BorderedFilledTitle for labels near mini scale axes, adding an alignment and a distance from
 * the dimension line as dependency properties mirrored in fields. Both constructors pass a style
 * to the base and then run Init, which sets the alignment to Center. Instances therefore start
 * centred even though the field initializer and the registered default are Far. The shadow is
 * created by the base and switched off, and the callbacks store changed values and set the
 * ResetChartNodes dirty flag.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using ChartNodeCs = Arction.Wpf.ChartingMVVM.ChartNode;

namespace Arction.Wpf.ChartingMVVM.Titles
{
	/// <summary>
	/// Mini scale title. Shows text near mini scale axes.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Mini scale title. Shows text near mini scale axes.")]
	[Serializable]
	public class MiniScaleTitle : BorderedFilledTitle
	{
		/// <summary>
		/// The initializer matches the registered default Far, but Init sets the field to Center in
		/// every constructor.
		/// </summary>
		internal Alignment m_enumAlign = Alignment.Far;
		internal int m_iDistance = 10;

		#region Dependency properties

		/// <summary>
		/// Gets or sets vertical alignment. This is a dependency property.
		/// </summary>		
		[Description("Gets or sets vertical alignment. This is a dependency property.")]
		[DefaultValue(Alignment.Far)]
		public Alignment Align
		{
			get { return (Alignment)GetValue(AlignProperty); }
			set { SetValue(AlignProperty, value); }
		}

		/// <summary>
		/// Gets or sets label distance from dimension line. This is a dependency property.
		/// </summary>		
		[Description("Gets or sets label distance from dimension line. This is a dependency property.")]
		[DefaultValue(10)]
		public int Distance
		{
			get { return (int)GetValue(DistanceProperty); }
			set { SetValue(DistanceProperty, value); }
		}

		public static readonly DependencyProperty AlignProperty =
			DependencyProperty.Register("Align", typeof(Alignment), typeof(MiniScaleTitle),
			new PropertyMetadata(Alignment.Far, new PropertyChangedCallback(OnAlignPropertyChanged)));
		public static readonly DependencyProperty DistanceProperty =
			DependencyProperty.Register("Distance", typeof(int), typeof(MiniScaleTitle),
			new PropertyMetadata(10, new PropertyChangedCallback(OnDistancePropertyChanged)));
		#endregion

		#region Public methods

		/// <summary>
		/// Constructor.
		/// </summary>
		public MiniScaleTitle()
			: this(null)
		{ }

		/// <summary>
		/// Constructor.
		/// </summary>
		public MiniScaleTitle(IChartNode owner)
			: base(owner, DefaultStyle.MiniScaleTitle)
		{
			// Runs after the base constructor, so the fill, border and shadow already exist.
			Init();
		}
		#endregion

		#region Internal methods

		internal MiniScaleTitle(IChartNode owner, DefaultStyle style)
			: base(owner, style)
		{
			Init();
		}

		/// <summary>
		/// Sets the field first, so when SetCurrentValue makes AlignProperty read Center, the
		/// callback finds an equal value and returns without dirty flags.
		/// </summary>
		private void Init()
		{
			m_enumAlign = Alignment.Center;

			SetCurrentValue(AlignProperty, m_enumAlign);
		}

		/// <summary>
		/// Mini scale labels have no shadow: the base shadow is kept but switched Off in both its
		/// field and its property.
		/// </summary>
		protected override void CreateShadow()
		{
			base.CreateShadow();
			m_shadow.m_style = TextShadowStyle.Off;
			m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_shadow.m_style);
		}

		/// <summary>
		/// Stores a changed alignment and flags the chart nodes for reset.
		/// </summary>
		internal static void OnAlignPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MiniScaleTitle obj = d as MiniScaleTitle;
			Alignment align = (Alignment)e.NewValue;

			if (obj.m_enumAlign == align)
				return;

			obj.m_enumAlign = align;
			obj.SetDirtyFlags(Arction.Wpf.ChartingMVVM.ChartNode.eDirtyFlags.ResetChartNodes, null);
		}

		/// <summary>
		/// The distance is stored as given, with no range check, and flags the chart nodes for
		/// reset.
		/// </summary>
		internal static void OnDistancePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MiniScaleTitle obj = d as MiniScaleTitle;
			int distance = (int)e.NewValue;

			if (obj.m_iDistance == distance)
				return;

			obj.m_iDistance = distance;
			obj.SetDirtyFlags(Arction.Wpf.ChartingMVVM.ChartNode.eDirtyFlags.ResetChartNodes, null);
		}
		#endregion

		#region StreamingContext

		/// <summary>
		/// Cloning starts from the parameterless constructor, so the clone also begins with Center
		/// alignment.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new MiniScaleTitle();
		}

		#endregion
	}
}
