/*
 * Holds the look of a 3D point (shape, shape type, 2D shape style, XYZ size, rotation and detail
 * level), each exposed as a WPF dependency property and mirrored into an internal field. Each
 * change callback compares the new value with its mirrored field, stores it and calls
 * InvokeParentChanged so the owner chain learns of the change. The size, rotation and 2D style are
 * child nodes owned by this object. Construction creates default children, and setting any of them
 * to null recreates the default. Parent_Changed reacts to edits inside the size node, linking its
 * sides for cones, cylinders and spheres.
 */
using System;
using System.Windows;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using Arction.RenderingDefinitions.Managed;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using System.ComponentModel;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
	/// <summary>
	/// Describes point style.
	/// </summary>
	[Description("Point style in 3D.")]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Serializable]
	public class PointStyle3D : ChartNode
	{
		#region member declarations

		/// <summary>
		/// Mirror of Shape3DProperty; Parent_Changed reads it to decide how edits to the size are
		/// linked.
		/// </summary>
		internal PointShape3D m_shape;
		/// <summary>
		/// Owned size child. SetSize replaces a null value with a new 10 x 10 x 10 default.
		/// </summary>
		internal SizeDoubleXYZ m_size;
		/// <summary>
		/// Mirror of DetailLevel. Coercion keeps the property at 2 or more, and the registered
		/// default is also 30.
		/// </summary>
		internal int m_iDetailLevel = 30;
		internal PointDoubleXYZ m_rotation;

		/// <summary>
		/// Mirrors of Shape2DProperty and ShapeTypeProperty; the 2D style is an owned child like
		/// the size and rotation.
		/// </summary>
		internal PointShapeStyle m_shape2D;
		internal ShapeType m_shapeType = ShapeType.Shape3D;

		#endregion

		/// <summary>
		/// Both constructors build the owned children; this one first attaches the node to the
		/// given owner.
		/// </summary>
		public PointStyle3D(IChartNode owner)
			: base(owner)
		{
			InitializeObject();
		}

		public PointStyle3D()
		{
			InitializeObject();
		}

		/// <summary>
		/// Disposes the owned children only when disposing is true, then drops the size and
		/// rotation references in either case before the base disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(m_rotation != null)
					m_rotation.Dispose();
				if(m_size != null)
					m_size.Dispose();
				if(m_shape2D != null)
					m_shape2D.Dispose();
			}

			m_rotation = null;
			m_size = null;

			base.Dispose(disposing);
		}

		#region private methods

		/// <summary>
		/// Creates the size, then the rotation, then the 2D style. Each creator pushes its new
		/// object into the matching property with SetCurrentValue, which runs the change callback.
		/// That callback finds the field already equal and returns, so construction raises no
		/// parent notification.
		/// </summary>
		private void InitializeObject()
		{
			CreateSize();
			CreateRotation();
			CreateShape2D();
		}

		private void CreateSize()
		{
			this.m_size = new SizeDoubleXYZ(this, 10, 10, 10);
			this.SetCurrentValue(PointStyle3D.Size3DProperty, this.m_size);
		}

		/// <summary>
		/// Rotation get-method returns null, when SetDefaults is called.
		/// This fixes that problem.
		/// </summary>
		private void CreateRotation()
		{
			this.m_rotation = new PointDoubleXYZ(this, 0.0, 0.0, 0.0);
			this.SetCurrentValue(PointStyle3D.Rotation3DProperty, this.m_rotation);
		}

		private void CreateShape2D()
		{
			this.m_shape2D = new PointShapeStyle(this);
			this.SetCurrentValue(PointStyle3D.Shape2DProperty, this.m_shape2D);
		}

		/// <summary>
		/// Called from the Size3D callback. A non-null value is re-owned by this node. Null is
		/// replaced by a fresh default, whose SetCurrentValue re-enters the callback and stops at
		/// its equality check.
		/// </summary>
		private void SetSize(SizeDoubleXYZ value)
		{
			this.m_size = value;
			if(this.m_size != null)
				this.m_size.SetOwner(this);
			else
				CreateSize();
		}

		/// <summary>
		/// Same pattern as SetSize, applied to the rotation child.
		/// </summary>
		private void SetRotation(PointDoubleXYZ value)
		{
			this.m_rotation = value;
			if(this.m_rotation != null)
				this.m_rotation.SetOwner(this);
			else
				CreateRotation();
		}

		/// <summary>
		/// Same pattern as SetSize, applied to the 2D style child.
		/// </summary>
		private void SetShape2D(PointShapeStyle value)
		{
			this.m_shape2D = value;
			if(this.m_shape2D != null)
				this.m_shape2D.SetOwner(this);
			else
				CreateShape2D();
		}
		#endregion

		#region methods
		internal override void Parent_Changed(object source, object e, uint index, string propertyName)
		{
			// Acts only when the change comes from the owned size node; other changes are just
			// forwarded.
			if(e == this.m_size)
			{
				// Cone and cylinder: an edited width is copied into depth, or an edited depth into
				// width, so both stay equal. For example, setting Width to 8 on a 10 x 10 x 10
				// size makes Depth 8 as well; Height edits pass through unchanged.
				if(this.m_shape == PointShape3D.Cone || this.m_shape == PointShape3D.Cylinder)
				{
					//NOTE: done for cone, as the code in engine uses the width as radius
					if(propertyName == "Width")
					{
						this.m_size.m_dDepth = this.m_size.m_dWidth;
						// SetCurrentValue brings the child's dependency property in line with the
						// field written just above without replacing its value source.
						this.m_size.SetCurrentValue(SizeDoubleXYZ.DepthProperty, this.m_size.m_dDepth);
					}
					else if(propertyName == "Depth")
					{
						this.m_size.m_dWidth = this.m_size.m_dDepth;
						this.m_size.SetCurrentValue(SizeDoubleXYZ.WidthProperty, this.m_size.m_dWidth);
					}
				}
				else if(this.m_shape == PointShape3D.Sphere)
				{
					// Sphere: the changed side becomes all three sides. Depth and Height are used
					// when named, and Width is used for any other property name, so the initial
					// 1.0 is always overwritten. For example, Height set to 6 on 10 x 10 x 10
					// yields 6 x 6 x 6.
					double value = 1.0;
					if(propertyName == "Depth")
					{
						value = this.m_size.m_dDepth;
					}
					else if(propertyName == "Height")
					{
						value = this.m_size.m_dHeight;
					}
					else
					{
						value = this.m_size.m_dWidth;
					}
					this.m_size.m_dWidth = value;
					this.m_size.m_dHeight = value;
					this.m_size.m_dDepth = value;
					// Each side's dependency property is synced to the fields set above.
					this.m_size.SetCurrentValue(SizeDoubleXYZ.WidthProperty, this.m_size.m_dWidth);
					this.m_size.SetCurrentValue(SizeDoubleXYZ.HeightProperty, this.m_size.m_dHeight);
					this.m_size.SetCurrentValue(SizeDoubleXYZ.DepthProperty, this.m_size.m_dDepth);
				}
			}

			// Forwards with this node as the source, whatever source came in.
			base.Parent_Changed(this, e, index, propertyName);
		}

		/// <summary>
		/// Attaches this node to the new owner, then re-attaches each non-null child to this node.
		/// The result is true if any of these calls returned true.
		/// </summary>
		internal override bool SetOwner(IChartNodeInt value)
		{
			bool bRet = base.SetOwner(value);
			if(this.m_size != null)
			{
				bRet |= this.m_size.SetOwner(this);
			}
			if(this.m_rotation != null)
			{
				bRet |= this.m_rotation.SetOwner(this);
			}
			if(this.m_shape2D != null)
			{
				bRet |= this.m_shape2D.SetOwner(this);
			}
			return bRet;
		}
		#region debug

		public override string ToString()
		{
			string sRet = "";
			return sRet;
		}
		#endregion

		#endregion


		#region dependency properties

		public static readonly DependencyProperty Shape3DProperty =
			DependencyProperty.Register("Shape3D", 
			typeof(PointShape3D), 
			typeof(PointStyle3D), 
			new PropertyMetadata(PointShape3D.Box, PropertyChanged_Shape3D));

		/// <summary>
		/// Shared callback pattern: return if the mirrored field already holds the value; otherwise
		/// store it and notify the owner chain with InvokeParentChanged(0, null).
		/// </summary>
		internal static void PropertyChanged_Shape3D(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var owner = (PointStyle3D)sender;
			var newValue = (PointShape3D)e.NewValue;

			if(owner.m_shape == newValue) return;

			owner.m_shape = newValue;
			(sender as PointStyle3D).InvokeParentChanged(0, null);
		}

		public static readonly DependencyProperty ShapeTypeProperty =
			DependencyProperty.Register("ShapeType", 
			typeof(ShapeType), 
			typeof(PointStyle3D), 
			new PropertyMetadata(ShapeType.Shape3D, PropertyChanged_ShapeType));

		internal static void PropertyChanged_ShapeType(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var owner = (PointStyle3D)sender;
			var newValue = (ShapeType)e.NewValue;

			if(owner.m_shapeType == newValue) return;

			owner.m_shapeType = newValue;
			(sender as PointStyle3D).InvokeParentChanged(0, null);
		}

		/// <summary>
		/// The registered default is null; the constructor supplies the real instance through
		/// SetCurrentValue. Size3D and Rotation3D work the same way.
		/// </summary>
		public static readonly DependencyProperty Shape2DProperty =
			DependencyProperty.Register("Shape2D", 
			typeof(PointShapeStyle), 
			typeof(PointStyle3D), 
			new PropertyMetadata(null, PropertyChanged_Shape2D));

		/// <summary>
		/// Compares by reference. Replacement goes through SetShape2D, so null yields a new default
		/// before the owner is notified.
		/// </summary>
		internal static void PropertyChanged_Shape2D(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var owner = (PointStyle3D)sender;
			var newValue = e.NewValue as PointShapeStyle;

			if(owner.m_shape2D == newValue) return;

			owner.SetShape2D(newValue);
			owner.InvokeParentChanged(0, null);
		}

		public static readonly DependencyProperty Size3DProperty =
			DependencyProperty.Register("Size3D", 
			typeof(SizeDoubleXYZ), 
			typeof(PointStyle3D), 
			new PropertyMetadata(null, PropertyChanged_Size3D));

		internal static void PropertyChanged_Size3D(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var owner = (PointStyle3D)sender;
			var newValue = e.NewValue as SizeDoubleXYZ;

			if(owner.m_size == newValue) return;

			owner.SetSize(newValue);

			owner.InvokeParentChanged(0, null);
		}

		/// <summary>
		/// Registered through ChartNode.Register with a coercion callback and a default of 30.
		/// </summary>
		public static readonly DependencyProperty DetailLevelProperty =
			ChartNode.Register<int, PointStyle3D>("DetailLevel",
			30,
			PropertyChanged_DetailLevel,
			CoerceValue_DetailLevel,
			null);

		internal static void PropertyChanged_DetailLevel(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var owner = (PointStyle3D)sender;
			var newValue = (int)e.NewValue;

			if(owner.m_iDetailLevel == newValue) return;

			owner.m_iDetailLevel = newValue;

			(sender as PointStyle3D).InvokeParentChanged(0, null);
		}

		/// <summary>
		/// Raises values below 2 to 2, so 0 or -5 become 2, while 2 and above pass through
		/// unchanged. The change callback then receives the coerced value.
		/// </summary>
		internal static object CoerceValue_DetailLevel(DependencyObject sender, object value)
		{
			int detailLevel = (int)value;

			if(detailLevel < 2)
				detailLevel = 2;

			return detailLevel;
		}

		public static readonly DependencyProperty Rotation3DProperty =
			DependencyProperty.Register("Rotation3D", 
			typeof(PointDoubleXYZ), 
			typeof(PointStyle3D), 
			new PropertyMetadata(null, PropertyChanged_Rotation3));

		/// <summary>
		/// Reference comparison, then replacement through SetRotation, so null becomes a 0, 0, 0
		/// default before the owner is notified.
		/// </summary>
		internal static void PropertyChanged_Rotation3(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var owner = (PointStyle3D)sender;
			var newValue = e.NewValue as PointDoubleXYZ;

			if(owner.m_rotation == newValue) return;

			owner.SetRotation(newValue);

			(sender as PointStyle3D).InvokeParentChanged(0, null);
		}

		#region property accessors


		/// <summary>
		/// Gets or sets point shape.
		/// <para></para>
		/// This is a dependency property. This property
		/// can be also set via Xaml.
		/// </summary>
		[Description("Gets or sets shape. This is a dependency property.")]
		[DefaultValue(PointShape3D.Box)]
		public PointShape3D Shape3D
		{
			get
			{
				return (PointShape3D)GetValue(Shape3DProperty);
			}
			set
			{
				SetValue(Shape3DProperty, value);
			}
		}

		[Description("Shape type.")]
		[DefaultValue(ShapeType.Shape3D)]
		public ShapeType ShapeType
		{
			get
			{
				return (ShapeType)GetValue(ShapeTypeProperty);
			}
			set
			{
				SetValue(ShapeTypeProperty, value);
			}
		}

		[Description("Shape type for 2D type.")]
		public PointShapeStyle Shape2D
		{
			get
			{
				return (PointShapeStyle)GetValue(Shape2DProperty);
			}
			set
			{
				SetValue(Shape2DProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets point size, for 3D shape.
		/// <para></para>
		/// This is a dependency property. This property
		/// can be also set via Xaml.
		/// </summary>
		[Description("Gets or sets point size, for 3D shape. This is a dependency property.")]
		public SizeDoubleXYZ Size3D
		{
			get
			{
				return (SizeDoubleXYZ)GetValue(Size3DProperty);
			}
			set
			{
				SetValue(Size3DProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets detail level effecting some shape styles.
		/// <para></para>
		/// This is a dependency property. This property
		/// can be also set via Xaml.
		/// </summary>
		[Description("Gets or sets detail level effecting some shape styles. This is a dependency property.")]
		[DefaultValue(30)]
		public int DetailLevel
		{
			get
			{
				return (int)GetValue(DetailLevelProperty);
			}
			set
			{
				SetValue(DetailLevelProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets rotating angles of 3D shape, in degrees.
		/// <para></para>
		/// This is a dependency property. This property
		/// can be also set via Xaml.
		/// </summary>
		[Description("Gets or sets rotating angles of 3D shape, in degrees. This is a dependency property.")]
		public PointDoubleXYZ Rotation3D
		{
			get
			{
				return (PointDoubleXYZ)GetValue(Rotation3DProperty);
			}
			set
			{
				SetValue(Rotation3DProperty, value);
			}
		}
		#endregion

		#endregion

		/// <summary>
		/// Freezable cloning uses this to make a blank instance, which already has default children
		/// from the parameterless constructor.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new PointStyle3D();
		}
	}
}
