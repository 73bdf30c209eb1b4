/*
 * A chart node with a fill, a border, a shadow, a rotation angle, a visibility flag and owned
 * location, size and anchor objects. Both constructors call the virtual Construct, which builds
 * every sub object with its default values, so derived types that override Construct must call the
 * base version. Each object-valued setter disposes the object it replaces, unless the same
 * instance is assigned again, stores the new value and raises a property change on this element.
 * UWP_HookOwner reattaches every non-null sub object to this element, and Dispose releases them
 * all.
 */
using System;
using System.ComponentModel;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.OverlayElements;
using System.Windows;
using Arction.Wpf.ChartingMVVM.Titles;

namespace Arction.Wpf.ChartingMVVM.OverlayElements
{
    /// <summary>
    /// Overlay element base class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Overlay element base class")]
    public class OverlayElement : ChartNode, IDDContainer, IDisposable
    {        
        internal bool m_bVisible = true;
        internal Fill m_fill;
        /// <summary>
        /// Rotation in degrees, according to the property description; it starts at 0.
        /// </summary>
        internal double m_dAngle;
        /// <summary>
        /// Anchor defaults to (0.5, 0.5), location to (10, 10) and size to 40 by 20; all three are
        /// set in Construct.
        /// </summary>
        internal PointDoubleXY m_pnAnchor;
        internal PointDoubleXY m_pnLocation;
        internal SizeDoubleXY m_size;
        internal bool m_bLimitInsideGraphMargins;
        internal Shadow m_shadow;
        internal Border m_border;
                
        /// <summary>
        /// Constructor.
        /// </summary>
        public OverlayElement(IChartNode owner)
            : base(owner)
        {
            // Construct is virtual, so an override in a derived class runs here, before that
            // class's constructor body.
            Construct();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public OverlayElement()
        {
            Construct();
        }

        /// <summary>
        /// This function is called in constructors to setup default values.
        /// </summary>
        protected virtual void Construct()
        {
            // On the first call from a constructor, every sub object field is still null. The
            // dispose checks only matter if Construct runs again on a live element, so the old
            // objects are released before they are replaced.
            if (null != m_shadow)
            {
                m_shadow.Dispose();
            }
            m_shadow = new Shadow(this);
            // The default shadow is black with alpha 100, offset by 2 in X and 2 in Y, and it is
            // visible.
            ChartTools.SetColor(
                ref m_shadow.m_colorSafe,
                ColorRD.FromArgb(100, ColorRD.Black),
                ref m_shadow.m_colorUI);

            m_shadow.m_offset.m_iX = 2;
            m_shadow.m_offset.m_iY = 2;
            m_shadow.m_bVisible = true;

            if (null != m_fill)
            {
                m_fill.Dispose();
            }
            m_fill = new Fill(this);
            m_fill.m_enumStyle = RectFillStyle.ColorOnly;
            // The fill draws a color only, semi-transparent white at alpha 150. The orange
            // gradient color and the 270 degree direction are also stored, while the style stays
            // ColorOnly.
            ChartTools.SetColor(
                ref m_fill.m_colorFill,
                ColorRD.FromArgb(150, ColorRD.White),
                ref m_fill.m_colorUI);
            ChartTools.SetColor(
                ref m_fill.m_colorGradientFill,
                ColorRD.FromArgb(150, ColorRD.Orange),
                ref m_fill.m_colorGradientUI);
            m_fill.m_dGradientDirection = 270.0;

            if (null != m_border)
            {
                m_border.Dispose();
            }
            m_border = new Border(this);
            // Both border colors are preset at alpha 150 and the width is set to 2, but the style
            // is set to None.
            ChartTools.SetColor(
                ref m_border.m_color1Safe,
                ColorRD.FromArgb(150, ColorRD.Gray),
                ref m_border.m_color1UI);
            ChartTools.SetColor(
                ref m_border.m_color2Safe,
                ColorRD.FromArgb(150, ColorRD.Black),
                ref m_border.m_color2UI);
            m_border.m_dWidth = 2.0;
            m_border.m_style = BorderType.None;            

            if (null != m_pnLocation)
            {
                m_pnLocation.Dispose();
            }
            m_pnLocation = new PointDoubleXY(this, 10, 10);

            if (null != m_size)
            {
                m_size.Dispose();
            }
            m_size = new SizeDoubleXY(this, 40, 20);

            if (null != m_pnAnchor)
            {
                m_pnAnchor.Dispose();
            }
            m_pnAnchor = new PointDoubleXY(this, 0.5, 0.5);
        }

        /// <summary>
        /// Disposes the element and its sub objects.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Sub objects are disposed only on the disposing path. The fields are set to null on
            // both paths, so later null checks in this class skip them.
            if (disposing)
            {
                if (null != m_fill)
                {
                    m_fill.Dispose();
                }
                if (null != m_border)
                {
                    m_border.Dispose();
                }
                if (null != m_shadow)
                {
                    m_shadow.Dispose();
                }
                if (null != m_size)
                {
                    m_size.Dispose();
                }
                if (null != m_pnAnchor)
                {
                    m_pnAnchor.Dispose();
                }
                if (null != m_pnLocation)
                {
                    m_pnLocation.Dispose();
                }
            }

            m_border = null;
            m_shadow = null;
            m_size = null;
            m_fill = null;
            m_pnAnchor = null;
            m_pnLocation = null;

            // The base class is disposed last, after this element has released its own sub
            // objects.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Overlay element rotate angle.
        /// </summary>
        [Description("Element rotation angle, in degrees.")]
        [DefaultValue(typeof(double), "0")]
        public double RotateAngle
        {
            get
            {
                return m_dAngle;
            }
            set
            {
                m_dAngle = value;
                // Every setter in this class raises the change with this element as both the old
                // and the new value, with flags 0 and an empty property name.
                OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Anchor.
        /// </summary>
        [Description("Location where the anchor point is placed.")]
        public PointDoubleXY Anchor
        {
            get
            {
                return m_pnAnchor;
            }
            set
            {
                // Assigning the current instance again skips the dispose but still raises the
                // change. Assigning a different object, or null, disposes the old one, so callers
                // must not keep using the replaced object. The new value is not hooked to this
                // element as owner here.
                if (null != m_pnAnchor)
                {
                    if (m_pnAnchor != value)
                    {
                        m_pnAnchor.Dispose();
                    }
                }
                m_pnAnchor = value;

                OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Location.
        /// </summary>
        [Description("Location where the anchor point is placed.")]
        public PointDoubleXY Location
        {
            get
            {
                return m_pnLocation;
            }
            set
            {
                // Same replacement rule as Anchor: the old object is disposed unless it is the
                // same instance, and the new value is stored without owner hooking.
                if (null != m_pnLocation)
                {
                    if (m_pnLocation != value)
                    {
                        m_pnLocation.Dispose();
                    }
                }
                m_pnLocation = value;

                OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Size.
        /// </summary>
        [Description("Size.")]
        public SizeDoubleXY Size
        {
            get
            {
                return m_size;
            }
            set
            {
                // Same replacement rule as Anchor, applied to the size object.
                if (null != m_size)
                {
                    if (m_size != value)
                    {
                        m_size.Dispose();
                    }
                }
                m_size = value;

                OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// If set, limits the element graph margins area.
        /// </summary>
        [Description("If set, limits the element graph margins area.")]
        [DefaultValue(false)]
        public bool LimitInsideGraphMargins
        {
            get
            {
                return m_bLimitInsideGraphMargins;
            }
            set
            {
                m_bLimitInsideGraphMargins = value;

                OnPropertyChanged(this, this, 0, "");
            }
        }        

        /// <summary>
        /// Is element visible.
        /// </summary>
        [Description("Is element visible.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get
            {
                return m_bVisible;
            }
            set
            {
                m_bVisible = value;

                OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Shadow beneath the object.
        /// </summary>
        [Description("Shadow beneath the object.")]
        public Shadow Shadow
        {
            get
            {
                return m_shadow;
            }
            set
            {
                // Same replacement rule as Anchor; assigning null disposes the shadow and leaves
                // the field null.
                if (null != m_shadow)
                {
                    if (m_shadow != value)
                    {
                        m_shadow.Dispose();
                    }
                }
                m_shadow = value;

                OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Border around the object.
        /// </summary>
        [Description("Border around the object.")]
        public Border Border
        {
            get
            {
                return m_border;
            }
            set
            {
                // Same replacement rule as Anchor, applied to the border object.
                if (null != m_border)
                {
                    if (m_border != value)
                    {
                        m_border.Dispose();
                    }
                }
                m_border = value;

                OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Fill.
        /// </summary>
        [Description("Fill.")]
        public Fill Fill
        {
            get
            {
                return m_fill;
            }
            set
            {
                // Unlike the other setters, only a new fill is hooked to this element as owner.
                // Assigning null clears the fill.
                if (m_fill != value)
                {
                    if (m_fill != null)
                    {
                        m_fill.Dispose();
                    }
                    m_fill = value;
                    if (null != m_fill)
                    {
                        m_fill.UWP_HookOwner(this);
                    }
                }

                // The change is raised even when the same fill is assigned again and nothing was
                // replaced.
                OnPropertyChanged(this, this, 0, "");
            }
        }        

        #region IChartNodeInt Members
        /// <summary>
        /// Forwards unchanged to the base implementation; it is the point where derived types can
        /// add handling for property changes.
        /// </summary>
        internal override void OnPropertyChanged(object oOldValue, object oNewValue, uint iFlags, string PropertyName)
        {
            base.OnPropertyChanged(oOldValue, oNewValue, iFlags, PropertyName);
        }

        internal override bool UWP_HookOwner(IChartNodeInt newOwner)
        {
            // The base node is hooked to newOwner first, and then each sub object is hooked to
            // this element. The |= operator evaluates every call, unlike ||, so all sub objects
            // are rehooked even after one returns true. The result is true if the base call or any
            // sub object reported true.
            bool bRet = base.UWP_HookOwner(newOwner);

            if (null != m_shadow) bRet |= m_shadow.UWP_HookOwner(this);
            if (null != m_fill) bRet |= m_fill.UWP_HookOwner(this);
            if (null != m_border) bRet |= m_border.UWP_HookOwner(this);
            if (null != m_pnLocation) bRet |= m_pnLocation.UWP_HookOwner(this);
            if (null != m_size) bRet |= m_size.UWP_HookOwner(this);
            if (null != m_pnAnchor) bRet |= m_pnAnchor.UWP_HookOwner(this);

            return bRet;
        }
        #endregion

        #region IDDContainer Members
        /// <summary>
        /// Releases draw data for the fill and, if it has one, its bitmap's WIC data. The border,
        /// shadow and geometry objects are not touched here.
        /// </summary>
        void IDDContainer.FreeDrawData()
        {            
            if (null != m_fill)
            {
                m_fill.UWP_DestroyDD();
                if (null != m_fill.m_bitmapFill)
                {
                    m_fill.m_bitmapFill.FreeWICData();
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns an empty string instead of the type name that object.ToString would give.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }    
}
