/*
 * Describes how a point is drawn in 3D: a 3D shape, a shape type, a detail level and three child
 * nodes for size, rotation and a 2D shape style. Both constructors run InitStyle, which creates
 * all three children and passes this style to each. The Size3D, Rotation3D and Shape2D setters go
 * through Set helpers that re-apply this style to a supplied child, or recreate the default child
 * when given null. ValueChangedNotify reshapes edits reported by the size child to fit cones,
 * cylinders and spheres before forwarding them, and ApplyStyle cascades to each child present.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using Arction.WinForms.Charting.Maps;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// Point Style 3D.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Point style in 3D.")]
    public class PointStyle3D : ChartNode
    {
        #region Constructors

        public PointStyle3D(IChartNode owner)
            :
            base(owner)
        {
            InitStyle();
        }

        public PointStyle3D()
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
            InitShape2D();
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        /// <param name="disposing"> True when collecting garbage. </param>
        protected override void Dispose(bool disposing)
        {
            // Children are disposed only when disposing is true; the size and rotation references
            // are cleared either way.
            if (disposing)
            {
                if (m_rotation != null)
                    m_rotation.Dispose();
                if (m_size != null)
                    m_size.Dispose();
                if (m_shape2D != null)
                    m_shape2D.Dispose();
            }

            m_rotation = null;
            m_size = null;

            base.Dispose(disposing);
        }

        #endregion

        #region Initialize

        void InitSize()
        {
            // 10 on every axis, which already meets the cone, cylinder and sphere rules in
            // ValueChangedNotify.
            m_size = new SizeDoubleXYZ(this, 10, 10, 10);
        }

        void InitRotation()
        {
            // No rotation on any axis.
            m_rotation = new PointDoubleXYZ(this, 0, 0, 0);
        }

        void InitShape2D()
        {
            m_shape2D = new PointShapeStyle(this);
        }

        #endregion

        #region Internal members

        internal PointShape3D                       m_shape     = PointShape3D.Box;
        internal SizeDoubleXYZ                      m_size;
        internal PointDoubleXYZ                     m_rotation;
        /// <summary>
        /// The DetailLevel setter raises this to at least 2.
        /// </summary>
        internal int                                m_iDetailLevel = 30;
        internal ShapeType                          m_shapeType = ShapeType.Shape3D;

        internal PointShapeStyle                    m_shape2D;

        #endregion

        #region Protected methods

        /// <summary>
        /// A supplied size gets ApplyStyle with this node; null is replaced by a fresh 10x10x10
        /// size, so this path never leaves m_size null.
        /// </summary>
        void SetSize(SizeDoubleXYZ size)
        {
            m_size = size;
            if (m_size != null)
                m_size.ApplyStyle(this);
            else
                InitSize();
        }

        /// <summary>
        /// Same pattern as SetSize: null falls back to a zero rotation.
        /// </summary>
        void SetRotation(PointDoubleXYZ rotation)
        {
            m_rotation = rotation;
            if (m_rotation != null)
                m_rotation.ApplyStyle(this);
            else
                InitRotation();
        }

        /// <summary>
        /// Same pattern as SetSize: null falls back to a new default 2D shape style.
        /// </summary>
        void SetShape2D(PointShapeStyle shape)
        {
            m_shape2D = shape;
            if (m_shape2D != null)
                m_shape2D.ApplyStyle(this);
            else
                InitShape2D();
        }

        #endregion

        #region ChartNode overrides

        internal override void ValueChangedNotify(object sender, object src, uint level, string callMember)
        {
            // The reference test limits reshaping to notifications whose source is the current
            // size child; anything else goes straight to the base.
            if (src == m_size)
            {
                // A cone or cylinder has a round base, so width and depth are forced equal. The
                // edited dimension is copied to the other one, so a width edit also sets the
                // depth.
                if (m_shape == PointShape3D.Cone || m_shape == PointShape3D.Cylinder) // Cone or cylinder shape
                {
                    // Height is left free, so a cylinder 10 wide and 30 high is kept as it is.
                    if (callMember == "set_Width")
                        m_size.m_dDepth = m_size.m_dWidth;
                    else if (callMember == "set_Depth")
                        m_size.m_dWidth = m_size.m_dDepth;
                }
                else if (m_shape == PointShape3D.Sphere)
                {
                    // Sphere shape, if any size changed.
                    double dSize = 1.0;
                    // For a sphere all three dimensions are made equal. A depth edit keeps the
                    // depth, a height edit keeps the height, and any other edit takes the width;
                    // for example, setting Depth to 4 on a 10x10x10 size gives 4 in all three.
                    if (callMember == "set_Depth")
                        dSize = m_size.m_dDepth;
                    else if (callMember == "set_Height")
                        dSize = m_size.m_dHeight;
                    else
                        dSize = m_size.m_dWidth;
                    // All dimensions have to be even for sphere.
                    m_size.m_dWidth = dSize;
                    m_size.m_dHeight = dSize;
                    m_size.m_dDepth = dSize;
                }
            }

            // This style is passed as the sender in place of the incoming one, so the base sees it
            // whichever child reported the change.
            base.ValueChangedNotify(this, src, level, callMember);
        }


        internal override bool ApplyStyle(IChartNodeInt stylesObject)
        {
            // Results are OR-combined, so the method returns true if the base or any non-null
            // child reports true.
            bool bApplyOk = base.ApplyStyle(stylesObject);

            if (m_size != null)
                bApplyOk |= m_size.ApplyStyle(this);

            if (m_rotation != null)
                bApplyOk |= m_rotation.ApplyStyle(this);

            if (m_shape2D != null)
                bApplyOk |= m_shape2D.ApplyStyle(this);

            return bApplyOk;
        }

        #endregion

        #region Public methods

        public override string ToString()
        {
            return "";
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
                // Changing the shape does not reshape the current size, because this style, not
                // the size child, is the source here. A 10x4x10 size stays 10x4x10 when Sphere is
                // chosen, until the next size edit.
                m_shape = value;
                ValueChangedNotify(this, this, 0, "");
            }
        }

        [Description("Shape type."), DefaultValue(ShapeType.Shape3D)]
        public ShapeType ShapeType
        {
            get
            {
                return m_shapeType;
            }
            set
            {
                m_shapeType = value;
                ValueChangedNotify(this, this, 0, "");
            }
        }

        [Description("Shape type for 2D type.")]
        public PointShapeStyle Shape2D
        {
            get
            {
                return m_shape2D;
            }
            set
            {
                // The child is stored or recreated before the notification, so listeners see the
                // new style.
                SetShape2D(value);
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
                // Values below 2 become 2: 0 or -7 is stored as 2, while 2 and above are kept.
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
                // As in Shape2D, the rotation is in place before the notification is raised.
                SetRotation(value);
                ValueChangedNotify(this, this, 0, "");
            }
        }
        #endregion
    }
}
