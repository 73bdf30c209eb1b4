/*
 * Holds a chart object's shadow settings: colour, visibility and offset. Each dependency property
 * callback compares the new value with a mirrored field and returns on a match. Otherwise it
 * updates the field and calls RaisePropertyChanged(0, null). The colour is kept twice, as a WPF
 * Color and as a render-side ColorRD, with SetColor keeping both in step. Only the WPF copy is
 * serialized, and the render copy is rebuilt after deserialization. The offset is a child
 * PointIntXY node that this object disposes when replaced and recreates at (1, 1) when set to
 * null.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.ComponentModel.Design;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using Arction.Wpf.ChartingMVVM;
using Arction.RenderingDefinitions;
using System.Windows.Controls;

using System.ComponentModel.Design.Serialization;

using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Defines shadow options.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Shadow class shows a shadow behind it's master object.")]
    public class Shadow : ChartNode
    {
        /// <summary>
        /// Dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
                        DependencyProperty.Register("Color", typeof(Color),
                        typeof(Shadow), new PropertyMetadata(Color.FromArgb(160, Colors.Black.R, Colors.Black.G, Colors.Black.B), new PropertyChangedCallback(OnColorChanged)));

        /// <summary>
        /// Dependency property.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
                        DependencyProperty.Register("Visible", typeof(bool),
                        typeof(Shadow), new PropertyMetadata(true, new PropertyChangedCallback(OnVisibleChanged)));

        /// <summary>
        /// Dependency property.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty =
                        DependencyProperty.Register("Offset", typeof(PointIntXY),
                        typeof(Shadow), new PropertyMetadata(null, new PropertyChangedCallback(OnOffsetChanged)));

        /// <summary>
        /// Mirror of Visible.
        /// </summary>
        internal bool m_bVisible = true;
        /// <summary>
        /// Render colour, not serialized. It starts as black with alpha 160 and is rebuilt from
        /// m_colorUI by OnDeserialized.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorRD = ColorRD.FromArgb(160, ColorRD.Black);

        /// <summary>
        /// Serialized WPF copy of the colour, set together with m_colorRD in SetColor.
        /// </summary>
        internal Color m_colorUI;

        /// <summary>
        /// Offset child node, disposed when replaced or in Dispose.
        /// </summary>
        internal PointIntXY m_offset;

        /// <summary>
        /// Shadow constructor.
        /// </summary>
        public Shadow()
            : this(null)
        {
        }

        /// <summary>
        /// Shadow constructor.
        /// </summary>
        /// <param name="owner">owner of this object</param>
        public Shadow(IChartNode owner)
            : base(owner)
        {
            // The offset is created first. Then the colour's UI copy is derived from the render
            // default and pushed into ColorProperty.
            CreateOffset();
            SetColor(ExtensionsClass.ToWPF(m_colorRD));
            SetCurrentValue(ColorProperty, m_colorUI);
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_offset != null)
                    m_offset.Dispose();
            }
            // The offset is disposed only when disposing, but the reference is dropped in both
            // cases.
            m_offset = null;
            base.Dispose(disposing);
        }

        #endregion

        #region Publics


        /// <summary>
        /// Gets or sets color.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets color. This is a dependency property.")]

        public Color Color
        {
            get
            {
                return (Color)GetValue(ColorProperty);
            }
            set
            {
                SetValue(ColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if shadow is visible or not.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if shadow is visible or not. This is a dependency property.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get
            {
                return (bool)GetValue(VisibleProperty);
            }
            set
            {
                SetValue(VisibleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets shadow offset from the object.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets shadow offset from the object. This is a dependency property.")]
        public PointIntXY Offset
        {
            get
            {
                return (PointIntXY)GetValue(OffsetProperty);
            }
            set
            {
                SetValue(OffsetProperty, value);
            }
        }

        public override string ToString()
        {
            // Returns empty text, so the object shows no text wherever ToString is used.
            return "";
        }
        #endregion

        #region privates, callbacks

        private void CreateOffset()
        {
            // Disposes any previous offset, creates (1, 1) and stores it in OffsetProperty.
            // OnOffsetChanged then finds the field equal and returns.
            if (m_offset != null)
                m_offset.Dispose();
            m_offset = new PointIntXY(this, 1, 1);
            SetCurrentValue(OffsetProperty, m_offset);
        }

        private void SetOffset(PointIntXY value)
        {
            // The old offset is disposed only when a different object replaces it, so assigning
            // the same offset again keeps it alive.
            if (m_offset != null && m_offset != value)
            {
                m_offset.Dispose();
            }
            m_offset = value;
            // Null input: CreateOffset makes a new (1, 1) offset and writes it back into
            // OffsetProperty, so Offset does not stay null.
            if (m_offset != null)
            {
                m_offset.UpdatePrivates(this);
            }
            else
                CreateOffset();
        }

        private void SetColor(Color value)
        {
            m_colorUI = value;
            // Both colour copies are set together here, so they stay in step.
            m_colorRD = ExtensionsClass.ToRD(m_colorUI);
        }

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // m_colorRD is not serialized, so it is rebuilt here from the deserialized m_colorUI.
            SetColor(m_colorUI);
        }


        /// <summary>
        /// The base update runs first, then the offset node is updated with this object as caller,
        /// and the two dirty flags are OR-ed.
        /// </summary>
        internal override bool UpdatePrivates(IChartNodeInt callerID)
        {
            //Derived and base class overrides
            bool bDirty = base.UpdatePrivates(callerID);

            if (m_offset != null)
            {
                bDirty |= m_offset.UpdatePrivates(this);
            }
            return bDirty;
        }


        private static void OnColorChanged(DependencyObject DependencyPropertyObject,
                                            DependencyPropertyChangedEventArgs DependencyPropertyArgs)
        {
            Shadow oShadow = (Shadow)DependencyPropertyObject;
            Color oTmp = (Color)DependencyPropertyArgs.NewValue;
            // The comparison is done in WPF form against m_colorUI.
            if (oShadow.m_colorUI == oTmp)
                return;
            oShadow.SetColor(oTmp);

            oShadow.RaisePropertyChanged(0, null);
        }

        private static void OnVisibleChanged(DependencyObject DependencyPropertyObject,
                                        DependencyPropertyChangedEventArgs DependencyPropertyArgs)
        {
            Shadow oShadow = (Shadow)DependencyPropertyObject;
            bool bValue = (bool)DependencyPropertyArgs.NewValue;
            if (oShadow.m_bVisible == bValue)
                return;
            oShadow.m_bVisible = bValue;

            oShadow.RaisePropertyChanged(0, null);
        }

        private static void OnOffsetChanged(DependencyObject DependencyPropertyObject,
                                        DependencyPropertyChangedEventArgs DependencyPropertyArgs)
        {
            Shadow oShadow = (Shadow)DependencyPropertyObject;
            PointIntXY oTmp = (PointIntXY)DependencyPropertyArgs.NewValue;
            // If it is the same offset object there is nothing to do, which also ends the
            // re-entrant call coming from CreateOffset.
            if (oShadow.m_offset == oTmp)
                return;
            oShadow.SetOffset(oTmp);

            oShadow.RaisePropertyChanged(0, null);
        }
        #endregion

        #region clone
        protected override Freezable CreateInstanceCore()
        {
            // Cloning starts from a parameterless Shadow, so the copy has no owner and its own (1,
            // 1) offset.
            return new Shadow();
        }
        #endregion
    }

}
