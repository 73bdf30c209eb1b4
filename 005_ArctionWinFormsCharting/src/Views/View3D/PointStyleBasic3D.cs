/*
 * Describes a basic 3D point style: a shape, a detail level, child nodes for size and rotation,
 * and a Material3D whose defaults are set up in InitStyle. The size and rotation setters re-apply
 * this style to a supplied child or recreate a default child on null, while the material is stored
 * as given. ValueChangedNotify reshapes edits from the size child to fit cones, cylinders and
 * spheres before forwarding them, and ApplyStyle cascades to each child present. CompareTo only
 * tells the same object apart from everything else.
 */
using System;
using System.ComponentModel;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// Point Style 3D: basic.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Basic point style in 3D.")]
    public class PointStyleBasic3D : ChartNode, IComparable
    {
        #region Constructors

        /// <summary>
        /// Both constructors run InitStyle, so size, rotation and material exist after
        /// construction.
        /// </summary>
        public PointStyleBasic3D(IChartNode owner)
            :
            base(owner)
        {
            InitStyle();
        }

        public PointStyleBasic3D()
        {
            InitStyle();
        }

        /// <summary>
        /// Initialize stype.
        /// </summary>
        void InitStyle()
        {
            InitSize();
            InitRotation();

            m_material = new Material3D(this);
            // Each color's Set call also receives the matching UI field by reference. The specular
            // power is stored as a double in the UI field and then copied as a float, so both
            // start at 20.
            m_material.m_material.m_diffuseColor.Set(ColorRD.Green, ref m_material.m_diffuseColorUI);
            m_material.m_material.m_specularColor.Set(ColorRD.DarkGray, ref m_material.m_specularColorUI);
            m_material.m_dSpecularPowerUI = 20;
            m_material.m_material.m_fSpecularPower = (float)m_material.m_dSpecularPowerUI;
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        /// <param name="disposing"> True when collecting garbage. </param>
        protected override void Dispose(bool disposing)
        {
            // Size and rotation are disposed only when disposing is true; their references are
            // cleared either way.
            if (disposing)
            {
                if (m_rotation != null)
                    m_rotation.Dispose();
                if (m_size != null)
                    m_size.Dispose();
            }

            m_rotation = null;
            m_size = null;

            base.Dispose(disposing);
        }

        #endregion

        #region Initialize

        void InitSize()
        {
            // 10 on every axis, which already satisfies the shape rules in ValueChangedNotify.
            m_size = new SizeDoubleXYZ(this, 10, 10, 10);
        }

        void InitRotation()
        {
            m_rotation = new PointDoubleXYZ(this, 0, 0, 0);
        }

        #endregion

        #region Internal members

        internal PointShape3D                       m_shape     = PointShape3D.Box;
        internal SizeDoubleXYZ                      m_size;
        internal PointDoubleXYZ                     m_rotation;
        /// <summary>
        /// Unlike size and rotation, this can become null through PointMaterial; ApplyStyle checks
        /// for that.
        /// </summary>
        internal Material3D                         m_material;
        /// <summary>
        /// The DetailLevel setter keeps this at 2 or more.
        /// </summary>
        internal int                                m_iDetailLevel = 30;

        #endregion

        #region Protected methods

        void SetSize(SizeDoubleXYZ size)
        {
            // A supplied size gets ApplyStyle with this node; null is replaced by a fresh 10x10x10
            // size.
            m_size = size;
            if (m_size != null)
                m_size.ApplyStyle(this);
            else
                InitSize();
        }

        void SetRotation(PointDoubleXYZ rotation)
        {
            // Null falls back to a zero rotation, as in SetSize.
            m_rotation = rotation;
            if (m_rotation != null)
                m_rotation.ApplyStyle(this);
            else
                InitRotation();
        }

        #endregion

        #region ChartNode overrides

        internal override void ValueChangedNotify(object sender, object src, uint level, string callMember)
        {
            // Only notifications whose source is the current size child, compared by reference,
            // are reshaped.
            if (src == m_size)
            {
                if (m_shape == PointShape3D.Cone || m_shape == PointShape3D.Cylinder) // Cone or cylinder shape
                {
                    // Cones and cylinders have a round base, so whichever of width and depth was
                    // edited is copied to the other; height stays free.
                    if (callMember == "set_Width")
                        m_size.m_dDepth = m_size.m_dWidth;
                    else if (callMember == "set_Depth")
                        m_size.m_dWidth = m_size.m_dDepth;
                }
                else if (m_shape == PointShape3D.Sphere)
                {
                    // Sphere shape, if any size changed.
                    double dSize = 1.0;
                    // A width edit keeps the width and a height edit keeps the height; any other
                    // member takes the width.
                    if (callMember == "set_Width")
                        dSize = m_size.m_dWidth;
                    else if (callMember == "set_Height")
                        dSize = m_size.m_dHeight;
                    else
                        dSize = m_size.m_dWidth;
                    // All dimensions have to be even for sphere.
                    m_size.m_dWidth = dSize;
                    // With the width assignment above, all three dimensions now match. For
                    // example, setting Depth to 4 on a 10x10x10 size ends as 10x10x10, because a
                    // depth edit takes the width.
                    m_size.m_dHeight = dSize;
                    m_size.m_dDepth = dSize;
                }
            }

            // The sender is replaced by this style before forwarding.
            base.ValueChangedNotify(this, src, level, callMember);
        }


        internal override bool ApplyStyle(IChartNodeInt stylesObject)
        {
            // OR-combined: returns true if the base or any non-null child, material included,
            // reports true.
            bool bApplyOk = base.ApplyStyle(stylesObject);

            if (m_size != null)
                bApplyOk |= m_size.ApplyStyle(this);

            if (m_rotation != null)
                bApplyOk |= m_rotation.ApplyStyle(this);

            if (m_material != null)
                bApplyOk |= m_material.ApplyStyle(this);

            return bApplyOk;
        }

        #endregion

        #region Public methods

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Compare function (interface: IComparable).
        /// </summary>
        /// <param name="other">Other style to compare with.</param>
        /// <returns>Comparison result (-1,0,1).</returns>
        public int CompareTo(PointStyleBasic3D other)
        {
            // Returns 0 only when this != other is false; every other case, null included, gives
            // -1 and never 1, so the result reports sameness rather than an order.
            if (this != other)
            {
                return -1; // For performance.
            }

            // Same?
            return 0;
        }

        /// <summary>
        /// Compare function (interface: IComparable).
        /// </summary>
        /// <param name="obj">Object to compare with.</param>
        /// <returns>Comparison result (-1,0,1).</returns>
        public int CompareTo(object obj)
        {
            // Objects of any other type, and null, compare as -1.
            if (obj is PointStyleBasic3D)
                return CompareTo(obj as PointStyleBasic3D);
            return -1;
        }

        #endregion

        #region Public properties

        [Description("Shape."), DefaultValue(PointShape3D.Box)]
        public PointShape3D Shape3D
        {
            get
            {
                return m_shape;
            }
            set
            {
                m_shape = value;
                // Changing the shape alone does not reshape the current size, because this style,
                // not the size child, is the source; the shape rules apply on the next size edit.
                ValueChangedNotify(this, this, 0, "");
            }
        }

        [Description("Point size, 3D shape.")]
        public SizeDoubleXYZ Size3D
        {
            get
            {
                return m_size;
            }
            set
            {
                SetSize(value);
                ValueChangedNotify(this, this, 0, "");
            }
        }
       
        [Description("Detail level effecting some shape styles."), DefaultValue(30)]
        public int DetailLevel
        {
            get
            {
                return m_iDetailLevel;
            }
            set
            {
                // Values below 2 become 2; for example, 0 is stored as 2.
                if (value < 2)
                    value = 2;
                m_iDetailLevel = value;
                ValueChangedNotify(this, this, 0, "");
            }
        }

        [Description("Rotating angles of 3D shape, in degrees.")]
        public PointDoubleXYZ Rotation3D
        {

            get
            {
                return m_rotation;
            }
            set
            {
                SetRotation(value);
                ValueChangedNotify(this, this, 0, "");
            }
        }

        public Material3D PointMaterial
        {
            get
            {
                return m_material;
            }
            set
            {
                // Stored as given, with no ApplyStyle call and no default replacement for null.
                m_material = value;
                ValueChangedNotify(this, this, 0, "");
            }
        }
        #endregion
    }
}
