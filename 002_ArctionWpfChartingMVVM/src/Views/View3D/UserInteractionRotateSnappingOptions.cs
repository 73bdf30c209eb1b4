using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using System.Xml.Serialization;
using Arction.RenderingEngine;
using Arction.RenderingEngine11;
using Arction.RenderingEngine9;
using Arction.RenderingDefinitions;
using Arction.RenderingDefinitions.Managed;
using System.ComponentModel;
using System.Runtime.Serialization;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
	/// <summary>
	/// Implements mouse based rotation angle snapping options for View3DBase class.
	/// </summary>
	[Description("User interaction based rotation snapping options for View3D & Camera3D.")]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Serializable]
	public class UserInteractionRotateSnappingOptions : ChartNode
	{
		/// <summary>
		/// The owner view is not serialized, so m_ownerViewTemp keeps a second reference that
		/// OnDeserialized copies back.
		/// </summary>
		[NonSerialized]
		internal View3DBase ownerView;
		internal View3DBase m_ownerViewTemp;

		/// <summary>
		/// Constructor.
		/// </summary>
		public UserInteractionRotateSnappingOptions()
			: base()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		public UserInteractionRotateSnappingOptions(View3DBase owner)
			: base(owner)
		{
			// Both fields get the owner so the reference can be restored after deserialization.
			m_ownerViewTemp = ownerView = owner;
		}

		/// <summary>
		/// Destructor.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// This method will be called in the end of object's deserialization
		/// by automatic deserialization.
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Restores the non-serialized owner from the copy kept in m_ownerViewTemp.
			ownerView = m_ownerViewTemp;
		}

		#region members2

		#region Snap Angle

		/// <summary>
		/// Bit flags, so any mix of vertical snap angles can be enabled at once; none (0) is never
		/// reported as an angle.
		/// </summary>
		[Flags]
		protected internal enum SnapAngles
		{
			none = 0,
			a0 = 1 << 0,
			a45 = 1 << 1,
		}

		protected const bool m_bDefaultSnapEnabled = false;
		internal bool m_bSnapEnabled;

		protected const double m_dDefaultSnapTolerance = 10.0;
		/// <summary>
		/// Mirrors SnapToleranceProperty and is kept in step by its change handler. The tolerance
		/// is in degrees.
		/// </summary>
		internal double m_dSnapTolerance = 10.0;

		protected const SnapAngles m_eDefaultEnabledVertAngles = SnapAngles.a0;
		/// <summary>
		/// The default holds a0, matching the SnapToVertAngle0 dependency property default of true.
		/// </summary>
		private SnapAngles m_eEnabledVertAngles = SnapAngles.a0;

		internal bool IsVertAngleEnabled(SnapAngles angle)
		{
			return m_eEnabledVertAngles.HasFlag(angle);
		}
		internal void SetVertAngleEnabled(SnapAngles angle, bool enabled)
		{
			// Sets or clears one flag without touching the others.
			if(enabled) m_eEnabledVertAngles |= angle;
			else m_eEnabledVertAngles &= ~angle;

			// Drops the cached angle list so the next GetEnabledVertAngles call rebuilds it from
			// the new flags.
			m_lVertAngles = null;
		}
		
		private List<double> m_lVertAngles;

		/// <summary>
		/// Maps a single flag to degrees; any other value, including combined flags, gives -1.
		/// </summary>
		private double GetAngle(SnapAngles angle)
		{
			switch(angle)
			{
				case SnapAngles.a0: return 0.0;
				case SnapAngles.a45: return 45.0;
			}

			return -1.0;
		}

		/// <summary>
		/// Builds the list lazily and caches it until the flags change. With a0 and a45 both set it
		/// returns [0.0, 45.0], in enum declaration order.
		/// </summary>
		internal List<double> GetEnabledVertAngles()
		{
			if(m_lVertAngles == null)
			{
				m_lVertAngles = new List<double>();

				// Enum.GetValues also yields none; the check below skips it, because HasFlag(none)
				// is always true.
				foreach(SnapAngles curAngle in Enum.GetValues(typeof(SnapAngles)))
				{
					if(curAngle != SnapAngles.none && m_eEnabledVertAngles.HasFlag(curAngle))
						m_lVertAngles.Add(GetAngle(curAngle));
				}
			}

			return m_lVertAngles;
		}
		#endregion

		#region methods

		#region debug 

		public override string ToString()
		{
			string sRet = "";
			return sRet;
		}
		#endregion

		#endregion

		#region dependency properties

		public static readonly DependencyProperty SnapEnabledProperty =
			DependencyProperty.Register("SnapEnabled",
			typeof(System.Boolean),
			typeof(UserInteractionRotateSnappingOptions),
			new PropertyMetadata(false, OnPropertyChanged_SnapEnabled));

		/// <summary>
		/// Copies the new value into the field, so the field always matches the property.
		/// </summary>
		private static void OnPropertyChanged_SnapEnabled(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as UserInteractionRotateSnappingOptions).m_bSnapEnabled = (bool)e.NewValue;
		}

		public static readonly DependencyProperty SnapToleranceProperty =
			DependencyProperty.Register("SnapTolerance",
			typeof(Double),
			typeof(UserInteractionRotateSnappingOptions),
			new PropertyMetadata(10.0, OnPropertyChanged_SnapTolerance));

		private static void OnPropertyChanged_SnapTolerance(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as UserInteractionRotateSnappingOptions).m_dSnapTolerance = (double)e.NewValue;
		}

		public static readonly DependencyProperty SnapToVertAngle0Property =
			DependencyProperty.Register("SnapToVertAngle0",
			typeof(System.Boolean),
			typeof(UserInteractionRotateSnappingOptions),
			new PropertyMetadata(true, OnPropertyChanged_SnapToVertAngle));

		public static readonly DependencyProperty SnapToVertAngle45Property =
			DependencyProperty.Register("SnapToVertAngle45",
			typeof(System.Boolean),
			typeof(UserInteractionRotateSnappingOptions),
			new PropertyMetadata(false, OnPropertyChanged_SnapToVertAngle));

		/// <summary>
		/// Both vertical angle properties share this handler, which tells them apart by registered
		/// name. Any other property name throws.
		/// </summary>
		private static void OnPropertyChanged_SnapToVertAngle(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var owner = sender as UserInteractionRotateSnappingOptions;
			var newValue = (bool)e.NewValue;

			switch(e.Property.Name)
			{
				case "SnapToVertAngle0": owner.SetVertAngleEnabled(SnapAngles.a0, newValue); break;
				case "SnapToVertAngle45": owner.SetVertAngleEnabled(SnapAngles.a45, newValue); break;

				default: throw new NotImplementedException("Dependency property \"" + e.Property.ToString() + "\" not implemented!");
			}
		}

		#region property accessors

		/// <summary>
		/// Gets or sets if user is allowed to use dynamic angle snapping to predefined angles
		/// which can be individually specified.
		/// <para></para>
		/// This is a dependency property. This property
		/// can be also set via Xaml.
		/// </summary>
		[Description("Defines if the snapping is enabled or not.")]
		[DefaultValue("True")]
		public bool SnapEnabled
		{
			get
			{
				return (bool)GetValue(SnapEnabledProperty);
			}
			set
			{
				SetValue(SnapEnabledProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets tolerance when user rotation gesture
		/// should be snapped in to one of predefined angles.
		/// <para></para>
		/// This is a dependency property. This property
		/// can be also set via Xaml.
		/// </summary>
		[Description("Tolerance of the snapping in degrees.")]
		[DefaultValue(10.0)]
		public double SnapTolerance
		{
			get
			{
				return (double)GetValue(SnapToleranceProperty);
			}
			set
			{
				SetValue(SnapToleranceProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets if the zero degree vertical plane is enabled
		/// for rotation angle snapping. Snapping can be further
		/// defined/controlled with "SnapEnabled" and "SnapTolerance"
		/// properties.
		/// <para></para>
		/// This is a dependency property. This property
		/// can be also set via Xaml.
		/// </summary>
		[Description("Snap to vertical plane of angle 0.")]
		[DefaultValue("True")]
		public bool SnapToVertAngle0
		{
			// Reads the flag field instead of the dependency property value.
			get
			{
				return IsVertAngleEnabled(SnapAngles.a0);
			}
			set
			{
				SetValue(SnapToVertAngle0Property, value);
			}
		}

		/// <summary>
		/// Gets or sets if the 45 degree vertical plane is enabled
		/// for rotation angle snapping. Snapping can be further
		/// defined/controlled with "SnapEnabled" and "SnapTolerance"
		/// properties.
		/// <para></para>
		/// This is a dependency property. This property
		/// can be also set via Xaml.
		/// </summary>
		[Description("Snap to vertical plane of angle 45.")]
		[DefaultValue("false")]
		public bool SnapToVertAngle45
		{
			get
			{
				return IsVertAngleEnabled(SnapAngles.a45);
			}
			set
			{
				SetValue(SnapToVertAngle45Property, value);
			}
		}
		#endregion

		#endregion

		#region protected methods

		protected override Freezable CreateInstanceCore()
		{
			return new UserInteractionRotateSnappingOptions();
		}

		/// <summary>
		/// Copies owner and cached fields that are not dependency properties into a Freezable
		/// clone.
		/// </summary>
		protected override void ClonePrivates(Freezable sourceFreezable)
		{
			base.ClonePrivates(sourceFreezable);

			this.ownerView = (sourceFreezable as UserInteractionRotateSnappingOptions).ownerView;

			var curSource = sourceFreezable as UserInteractionRotateSnappingOptions;
			this.m_bSnapEnabled = curSource.m_bSnapEnabled;
			this.m_dSnapTolerance = curSource.m_dSnapTolerance;
			// The clone's angle flags are set to a0, not copied from the source, and its cached
			// list stays null.
			this.m_eEnabledVertAngles = SnapAngles.a0;
		}
		#endregion
		#endregion
	}
}
