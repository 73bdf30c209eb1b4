using System;
using System.ComponentModel;
using System.Windows;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// Implements styling for Point in 3D
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Basic point style in 3D.")]
    [Serializable]
    public class PointStyleBasic3D : ChartNode, IComparable
    {
        #region fields

        /// <summary>
        /// The fields mirror the dependency property values and are updated by the change
        /// callbacks. The rendering code reads these fields instead of calling GetValue.
        /// </summary>
        internal PointShape3D m_shape;
        internal SizeDoubleXYZ m_size;
        internal Arction.Wpf.ChartingMVVM.Views.View3D.PointDoubleXYZ m_rotation;
        internal int m_iDetailLevel = 30;
        internal Material3D m_material;

        #endregion

        /// <summary>
        /// PointStyleBasic3D constructor.
        /// </summary>
        /// <param name="owner">The owner of the point style.</param>
        public PointStyleBasic3D(IChartNode owner)
            : base(owner)
        {
            Init();
        }
        /// <summary>
        /// PointStyleBasic3D constructor.
        /// </summary>
        public PointStyleBasic3D()
        {
            Init();
        }

        /// <summary>
        /// Deinitializes the object and resources used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            //Conventional managed disposable object disposing.
            if (disposing)
            {
                // The child value objects are disposed only on explicit disposal. The references
                // are cleared in both paths.
                if (m_rotation != null)
                    m_rotation.Dispose();
                if (m_size != null)
                    m_size.Dispose();
            }
            //Set to null for GC.
            m_rotation = null;
            // m_material is not disposed or cleared here.
            m_size = null;
            base.Dispose(disposing);
        }

        // Initializes default values for the point style.
        private void Init()
        {
            //Create new point size.
            _CreateValueObjSize();
            //Create new point rotation.
            _CreateValueObjRotation();

            // material for shape
            m_material = new Material3D(this);
            // Default material is a green diffuse colour with a dark gray specular colour. The
            // render values and their UI mirrors are set together.
            ChartTools.SetColor(ref m_material.m_renderMaterial.m_diffuseColor, ColorRD.Green, ref m_material.m_diffuseColorUI);
            ChartTools.SetColor(ref m_material.m_renderMaterial.m_specularColor, ColorRD.DarkGray, ref m_material.m_specularColorUI);
            m_material.m_dSpecularPowerUI = 20.0;
            // The render material keeps the specular power as a float, so the double UI value is
            // narrowed here.
            m_material.m_renderMaterial.m_fSpecularPower = (float)m_material.m_dSpecularPowerUI;
        }

        private void _CreateValueObjSize()
        {
            m_size = new SizeDoubleXYZ(this, 10.0, 10.0, 10.0);

            // SetCurrentValue keeps any binding on the property in place.
            // ValueObjSizePropertyChanged then sees m_size equal to the new value and returns
            // early.
            this.SetCurrentValue(PointStyleBasic3D.SizeProperty, m_size);
        }

        private void _CreateValueObjRotation()
        {
            m_rotation = new PointDoubleXYZ(this, 0.0, 0.0, 0.0);

            // For the same reason as the size, the rotation change callback returns early here.
            this.SetCurrentValue(PointStyleBasic3D.Rotation3DProperty, m_rotation);
        }

        /// <summary>
        /// Despite the name, nothing here is disposed. The new object is adopted, or a default one
        /// is created when the new value is null.
        /// </summary>
        private void _DestroyValueObj(SizeDoubleXYZ obj)
        {
            m_size = obj;
            if (m_size != null)
                m_size._AssignOwner(this);
            else _CreateValueObjSize();
        }

        private void _DestroyValueObj(PointDoubleXYZ obj)
        {
            m_rotation = obj;
            if (m_rotation != null)
                m_rotation._AssignOwner(this);
            else _CreateValueObjRotation();
        }

        #region RenderingEngine3D
        internal override void _PropertyChanged(
            object sender,
            object source,
            uint flags,
            string propertyName
        )
        {
            // Size fixes apply only to changes raised by the current size object. Rotation and
            // material changes go straight to the base notification.
            if (source == m_size)
            {
                //point size sets are combined by 3D shape style options.
                if (m_shape == PointShape3D.Cone || m_shape == PointShape3D.Cylinder)
                {
                    if (propertyName == ("Width"))
                    {
                        // Cone and cylinder keep width equal to depth, so the cross-section stays
                        // round. A change reported as "Width" copies the new width into depth;
                        // with depth 10, setting width to 25 makes both 25.
                        m_size.m_dDepth = m_size.m_dWidth;
                        m_size.SetCurrentValue(SizeDoubleXYZ.DepthProperty, m_size.m_dDepth);
                    }
                    else if (propertyName == ("Diameter"))
                    {
                        // A change reported as "Diameter" copies width into depth, so width is the
                        // value that carries over.
                        m_size.m_dDepth = m_size.m_dWidth;
                        m_size.SetCurrentValue(SizeDoubleXYZ.DepthProperty, m_size.m_dDepth);
                    }
                }
                else if (m_shape == PointShape3D.Sphere)
                {
                    // Sphere forces all three sizes to one value. The value taken depends on which
                    // property was reported, and any name other than "Width" or "Height" takes
                    // width.
                    double t = 1.0;
                    if (propertyName == ("Width"))
                    {
                        // As in the cone case, a "Width" change carries over. With depth 10,
                        // setting width to 30 makes all three 30.
                        t = m_size.m_dWidth;
                    }
                    else if (propertyName == ("Height"))
                    {
                        t = m_size.m_dHeight;
                    }
                    else
                    {
                        t = m_size.m_dWidth;
                    }
                    // The fields are written before SetCurrentValue, so they already hold the
                    // final values if the set calls raise change notices that come back into this
                    // handler.
                    m_size.m_dWidth = t;
                    m_size.m_dHeight = t;
                    m_size.m_dDepth = t;
                    m_size.SetCurrentValue(SizeDoubleXYZ.WidthProperty, m_size.m_dWidth);
                    m_size.SetCurrentValue(SizeDoubleXYZ.HeightProperty, m_size.m_dHeight);
                    m_size.SetCurrentValue(SizeDoubleXYZ.DepthProperty, m_size.m_dDepth);
                }
            }
            //Default base notification.
            base._PropertyChanged(this, source, flags, propertyName);
        }

        //Collect GPU resources from own and child objects.
        internal override bool _GetGpuResources(IChartNodeInt owner)
        {
            //Own resources.
            bool ownChanges = base._GetGpuResources(owner);

            // Point size
            if (m_size != null)
                ownChanges |= m_size._GetGpuResources(this);

            // Rotation
            if (m_rotation != null)
                ownChanges |= m_rotation._GetGpuResources(this);

            // The flags are OR'ed together, so a change in any child reports the whole style as
            // changed.
            if (m_material != null)
                ownChanges |= m_material._GetGpuResources(this);

            return ownChanges;
        }
        #endregion

        #region ToString()
        /// <summary>
        /// Empty string is returned.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        #endregion

        #region CompareTo()
        /// <summary>
        /// CompareTo
        /// </summary>
        public int CompareTo(PointStyleBasic3D other)
        {
            // The compare is by reference only, with no ordering. Equal references give 0 and
            // everything else gives -1, including null and other types in CompareTo(object).
            if (this != other)
                return -1;
            return 0;
        }

        /// <summary>
        /// CompareTo
        /// </summary>
        /// <param name="obj">Object to compare to</param>
        /// <returns>-1 or 0</returns>
        public int CompareTo(object obj)
        {
            if (obj is PointStyleBasic3D)
            {
                // Any non-null PointStyleBasic3D goes to the typed overload.
                return CompareTo(obj as PointStyleBasic3D);
            }
            else return -1;
        }
        #endregion

        #region PropertyChanged

        internal static void ShapePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointStyleBasic3D style = (PointStyleBasic3D)d;
            // The renderer is marked dirty only when the stored shape actually changes. A later
            // size edit is then adjusted for the new shape; the existing sizes are not adjusted at
            // the moment the shape changes.
            if (ChartNode.SetValueObjChanged<PointShape3D>(ref style.m_shape, (PointShape3D)e.NewValue))
            {
                style._SetDirtyRE(0U, null);
            }
        }


        internal static void ValueObjSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointStyleBasic3D style = (PointStyleBasic3D)d;
            SizeDoubleXYZ obj = (SizeDoubleXYZ)e.NewValue;
            //Avoid user errors (resetting to same value).
            if (style.m_size == obj)
                return;
            // A null size is replaced with a new 10×10×10 object, so m_size is non-null after this
            // call. A non-null object gets this style as its owner, so its changes reach
            // _PropertyChanged.
            style._DestroyValueObj(obj);
            style._SetDirtyRE(0U, null);
        }

        internal static void DetailLevelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointStyleBasic3D ownerSelf = (PointStyleBasic3D)d;
            int val = (int)e.NewValue;
            //Avoid user errors (resetting to same value).
            if (ownerSelf.m_iDetailLevel == val)
                return;

            ownerSelf.m_iDetailLevel = val;
            ownerSelf._SetDirtyRE(0U, null);
        }

        internal static void ValueObjRotationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointStyleBasic3D style = (PointStyleBasic3D)d;
            PointDoubleXYZ obj = (PointDoubleXYZ)e.NewValue;
            //Avoid user errors (resetting to same value).
            if (style.m_rotation == obj)
                return;
            // A null rotation is replaced with a new zero rotation; a non-null one gets this style
            // as its owner.
            style._DestroyValueObj(obj);
            style._SetDirtyRE(0U, null);
        }
        #endregion

        #region coerce
        internal static object CoerceDetailLevel(DependencyObject d, object val)
        {
            int i = (int)val;
            // The detail level is clamped to at least 2. A request of 0 or -5 becomes 2, and there
            // is no upper limit.
            if (i < 2)
                i = 2;
            return i;
        }
        #endregion

        #region public properties
        /// <summary>
        /// Gets or sets shape. This is a dependency property.
        /// </summary>
        [Description("Gets or sets shape. This is a dependency property.")]
        [DefaultValue(PointShape3D.Box)]
        public PointShape3D Shape3D
        {
            get { return (PointShape3D)this.GetValue(ShapeProperty); }
            set { this.SetValue(ShapeProperty, value); }
        }

        /// <summary>
        /// Gets or sets point size, for 3D shape. This is a dependency property.
        /// </summary>
        [Description("Gets or sets point size, for 3D shape. This is a dependency property.")]
        public SizeDoubleXYZ Size3D
        {
            get { return (SizeDoubleXYZ)this.GetValue(SizeProperty); }
            set { this.SetValue(SizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets detail level effecting some shape styles. This is a dependency property.
        /// </summary>
        [Description("Gets or sets detail level effecting some shape styles. This is a dependency property.")]
        [DefaultValue(30)]
        public int DetailLevel
        {
            get { return (int)this.GetValue(DetailLevelProperty); }
            set { this.SetValue(DetailLevelProperty, value); }
        }

        /// <summary>
        /// Gets or sets rotating angles of 3D shape, in degrees. This is a dependency property.
        /// </summary>
        [Description("Gets or sets rotating angles of 3D shape, in degrees. This is a dependency property.")]
        public PointDoubleXYZ Rotation3D
        {
            get { return (PointDoubleXYZ)this.GetValue(Rotation3DProperty); }
            set { this.SetValue(Rotation3DProperty, value); }
        }

        #region freezable
        // Creates a new instance of the Freezable derived class.
        protected override Freezable CreateInstanceCore()
        {
            // The Freezable clone starts from the defaults in Init. Copying values from the source
            // is left to the base Freezable machinery.
            return new PointStyleBasic3D();
        }
        #endregion
        #endregion

        #region dependency properties

        //DEPENDENCY PROPERTY REGISTRATIONS (dp)

        // Point shape
        public static readonly DependencyProperty ShapeProperty =
            DependencyProperty.Register("Shape3D", typeof(PointShape3D), typeof(PointStyleBasic3D),
            new PropertyMetadata(PointShape3D.Box, new PropertyChangedCallback(ShapePropertyChanged)));
        //3D only. Point size.
        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register("Size3D", typeof(SizeDoubleXYZ), typeof(PointStyleBasic3D),
                new PropertyMetadata(null, new PropertyChangedCallback(ValueObjSizePropertyChanged)));

        /// <summary>
        /// Identifies the DetailLevel dependency property.
        /// </summary>
        public static readonly DependencyProperty DetailLevelProperty =
            ChartNode.RegisterProperty<int, PointStyleBasic3D>("DetailLevel", 30, new PropertyChangedCallback(DetailLevelPropertyChanged), CoerceDetailLevel, null);

        //3D only.
        // Point rotation.
        public static readonly DependencyProperty Rotation3DProperty =
            DependencyProperty.Register("Rotation3D", typeof(Arction.Wpf.ChartingMVVM.Views.View3D.PointDoubleXYZ), typeof(PointStyleBasic3D),
                new PropertyMetadata(null, new PropertyChangedCallback(ValueObjRotationPropertyChanged)));
        #endregion
    }
}
