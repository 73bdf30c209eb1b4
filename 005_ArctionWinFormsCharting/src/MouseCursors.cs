/*
 * Supplies the chart's mouse cursors and two chart nodes used for interaction and text shadows.
 * MouseCursors exposes cursors as static read-only properties. Some pass straight through to
 * System.Windows.Forms.Cursors, and the rest are read once, during type initialization, from
 * embedded resources of the executing assembly whose names start with the LightningChart
 * namespace. UserInteractiveObjectInt holds one interactive item, calling qffpy(false) on the item
 * being replaced and qffpy(true) on the new one. TextShadow keeps a style, an owned offset node
 * and two colors in both Color and ColorRD form, and turns one text draw item into the shadow
 * items drawn behind it.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System;
using System.Runtime.Serialization;
using System.Reflection;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// LightningChart specific mouse cursors.
    /// </summary>
    [Description("LightningChart specific mouse cursors.")]
    public class MouseCursors
    {
        /// <summary>
        /// These initializers run once per process. A resource that cannot be loaded leaves its
        /// field null for good, and the matching property then returns null.
        /// </summary>
        static readonly Cursor dragDropCursor = LoadCursor(typeof(LightningChart).Namespace + eexkz.snhnm(49725));

        static readonly Cursor dragDropAddCursor = LoadCursor(typeof(LightningChart).Namespace + eexkz.snhnm(49701));

        static readonly Cursor zoomXCursor = LoadCursor(typeof(LightningChart).Namespace + eexkz.snhnm(49728));

        static readonly Cursor zoomYCursor = LoadCursor(typeof(LightningChart).Namespace + eexkz.snhnm(49781));

        static readonly Cursor zoomXYCursor = LoadCursor(typeof(LightningChart).Namespace + eexkz.snhnm(49562));

        static readonly Cursor panCursor = LoadCursor(typeof(LightningChart).Namespace + eexkz.snhnm(49536));

        static readonly Cursor panXCursor = LoadCursor(typeof(LightningChart).Namespace + eexkz.snhnm(49587));

        static readonly Cursor panYCursor = LoadCursor(typeof(LightningChart).Namespace + eexkz.snhnm(49575));

        static readonly Cursor rotateCursor = LoadCursor(typeof(LightningChart).Namespace + eexkz.snhnm(49611));

        static readonly Cursor vSplitCursor = LoadCursor(typeof(LightningChart).Namespace + eexkz.snhnm(49651));

        static readonly Cursor hSplitCursor = LoadCursor(typeof(LightningChart).Namespace + eexkz.snhnm(49433));

        static readonly Cursor scroll3DCursor = LoadCursor(typeof(LightningChart).Namespace + eexkz.snhnm(49423));

        /// <summary>
        /// Drag'n'drop cursor.
        /// </summary>
        [Description("Drag'n'drop cursor.")]
        public static Cursor DragDrop
        {
            get
            {
                return dragDropCursor;
            }
        }
        /// <summary>
        /// Drag'n'drop cursor with plus sign.
        /// </summary>
        [Description("Drag'n'drop cursor with plus sign.")]
        public static Cursor DragDropAdd
        {
            get
            {
                return dragDropAddCursor;
            }
        }
        /// <summary>
        /// Cross.
        /// </summary>
        [Description("Cross.")]
        public static Cursor Cross
        {
            // Standard cursors come straight from System.Windows.Forms.Cursors; only the custom
            // cursors depend on LoadCursor succeeding.
            get
            {
                return Cursors.Cross;
            }
        }
        /// <summary>
        /// ScrollNS.
        /// </summary>
        [Description("ScrollNS.")]
        public static Cursor ScrollNS
        {
            // Returns the same Cursors.SizeNS object as the SizeNS property.
            get
            {
                return Cursors.SizeNS;
            }
        }
        /// <summary>
        /// SizeWE.
        /// </summary>
        [Description("SizeWE.")]
        public static Cursor SizeWE
        {
            get
            {
                return Cursors.SizeWE;
            }
        }
        /// <summary>
        /// SizeNS.
        /// </summary>
        [Description("SizeNS.")]
        public static Cursor SizeNS
        {
            get
            {
                return Cursors.SizeNS;
            }
        }
        /// <summary>
        /// SizeNESW.
        /// </summary>
        [Description("SizeNESW.")]
        public static Cursor SizeNESW
        {
            get
            {
                return Cursors.SizeNESW;
            }
        }
        /// <summary>
        /// SizeNWSE.
        /// </summary>
        [Description("SizeNWSE.")]
        public static Cursor SizeNWSE
        {
            get
            {
                return Cursors.SizeNWSE;
            }
        }
        /// <summary>
        /// NoMoveHoriz.
        /// </summary>
        [Description("NoMoveHoriz.")]
        public static Cursor NoMoveHoriz
        {
            get
            {
                return Cursors.NoMoveHoriz;
            }
        }
        /// <summary>
        /// No.
        /// </summary>
        [Description("No.")]
        public static Cursor No
        {
            get
            {
                return Cursors.No;
            }
        }
        /// <summary>
        /// VSplit cursor.
        /// </summary>
        [Description("VSplit cursor.")]
        public static Cursor VSplit
        {
            get
            {
                return vSplitCursor;
            }
        }
        /// <summary>
        /// HSplit cursor.
        /// </summary>
        [Description("HSplit cursor.")]
        public static Cursor HSplit
        {
            get
            {
                return hSplitCursor;
            }
        }
        /// <summary>
        /// Default cursor.
        /// </summary>
        [Description("Default cursor.")]
        public static Cursor Default
        {
            get
            {
                return Cursors.Default;
            }
        }

        /// <summary>
        /// Hand.
        /// </summary>
        [Description("Hand.")]
        public static Cursor Hand
        {
            get
            {
                return Cursors.Hand;
            }
        }
        /// <summary>
        /// Zoom in X dimension.
        /// </summary>
        [Description("Zoom in X dimension.")]
        public static Cursor ZoomX
        {
            get
            {
                return zoomXCursor;
            }
        }
        /// <summary>
        /// Zoom in Y dimension.
        /// </summary>
        [Description("Zoom in Y dimension.")]
        public static Cursor ZoomY
        {
            get
            {
                return zoomYCursor;
            }
        }
        /// <summary>
        /// Zoom in bot X and Y dimension.
        /// </summary>
        [Description("Zoom in bot X and Y dimension.")]
        public static Cursor ZoomXY
        {
            get
            {
                return zoomXYCursor;
            }
        }
        /// <summary>
        /// Pan cursor.
        /// </summary>
        [Description("Pan cursor.")]
        public static Cursor Pan
        {
            get
            {
                return panCursor;
            }
        }
        /// <summary>
        /// Pan Y cursor.
        /// </summary>
        [Description("Pan Y cursor.")]
        public static Cursor PanX
        {
            get
            {
                return panXCursor;
            }
        }
        /// <summary>
        /// Pan Y cursor.
        /// </summary>
        [Description("Pan Y cursor.")]
        public static Cursor PanY
        {
            get
            {
                return panYCursor;
            }
        }
        /// <summary>
        /// Rotation cursor.
        /// </summary>
        [Description("Rotation cursor.")]
        public static Cursor Rotate
        {
            get
            {
                return rotateCursor;
            }
        }
        /// <summary>
        /// 3D scrolling cursor.
        /// </summary>
        [Description("3D scrolling cursor.")]
        public static Cursor Scroll3D
        {
            get
            {
                return scroll3DCursor;
            }
        }
        /// <summary>
        /// SizeAll cursor. Used for round view angle dragging.
        /// </summary>
        [Description("SizeAll cursor. Used for round view angle dragging.")]
        public static Cursor SizeAll
        {
            get
            {
                return Cursors.SizeAll;
            }
        }
        /// <summary>
        /// Returns the cursor read from the named manifest resource. It returns null when the
        /// resource is absent or any step throws, since the empty catch discards every exception.
        /// The stream is closed after the Cursor has been constructed from it.
        /// </summary>
        static Cursor LoadCursor(string resourceName)
        {
            Cursor cursor = null;
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            try
            {
                executingAssembly.GetManifestResourceNames();
                Stream stream = executingAssembly.GetManifestResourceStream(resourceName);
                if (stream != null)
                {
                    cursor = new Cursor(stream);
                    stream.Close();
                }
            }
            catch
            {
            }
            return cursor;
        }

    }

    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Serializable]
    public class UserInteractiveObjectInt : ChartNode
    {
        /// <summary>
        /// Normally changed through the InteractiveItem setter so highlighting stays in step;
        /// Dispose also clears it directly.
        /// </summary>
        private object m_oItem;

        /// <summary>
        /// Dispose sets this to null along with the item.
        /// </summary>
        [Description("Tag. Freely assignable object.")]
        public object Tag = null;

        #region Internal/private methods.
        internal object InteractiveItem
        {
            get
            {
                return m_oItem;
            }
            // Assigning the same reference returns early, so qffpy is not called again for it.
            // Otherwise the outgoing item, if it is an IHighlightingItemInt, gets qffpy(false)
            // while it is still stored. Only then is the new item stored and, if it qualifies,
            // given qffpy(true).
            set
            {
                if (value == m_oItem)
                    return;
                if (m_oItem is IHighlightingItemInt)
                    (InteractiveItem as IHighlightingItemInt).qffpy(false);
                m_oItem = value;
                if (m_oItem is IHighlightingItemInt)
                    (InteractiveItem as IHighlightingItemInt).qffpy(true);
            }
        }
        #endregion
        #region Constructors.
        internal UserInteractiveObjectInt() { }
        internal UserInteractiveObjectInt(IChartNode owner) : base(owner) { }
        #endregion
        #region Overrides.
        /// <summary>
        /// Only a call with disposing true goes through the setter, so the current item gets
        /// qffpy(false). A call with disposing false just drops the references without touching the
        /// item.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                InteractiveItem = null;
            }
            m_oItem = null;
            Tag = null;
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// When the item is itself a UserInteractiveObjectInt, this calls that item's own, possibly
        /// overridden, IsItemActive, following any chain of nested objects. Any other item, or
        /// null, gives false, so true can only come from an override.
        /// </summary>
        internal virtual bool IsItemActive()
        {
            return InteractiveItem is UserInteractiveObjectInt ? (InteractiveItem as UserInteractiveObjectInt).IsItemActive() : false;
        }
    }

    /// <summary>
    /// TextShadow class shows a shadow behind it's master text.
    /// </summary>
    [Description("TextShadow class shows a shadow behind it's master text.")]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Serializable]
    public class TextShadow : ChartNode
    {
        /// <summary>
        /// The DefaultValue attribute on Style names the same value, so the initializer and the
        /// attribute must change together.
        /// </summary>
        internal TextShadowStyle m_style = TextShadowStyle.DropShadow;
        /// <summary>
        /// Offset in pixels added to the text location for a drop shadow. This node owns it: it is
        /// disposed when replaced and when this node is disposed.
        /// </summary>
        internal PointIntXY m_offset;
        /// <summary>
        /// The Color copies are the serialized form. The ColorRD fields below are NonSerialized and
        /// are derived from them, so the two forms must be changed together through SetDropColor
        /// and SetContrastColor.
        /// </summary>
        internal Color m_colorUI;
        internal Color m_contrastColorUI;
        [NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_dropColorRD = Arction.RenderingDefinitions.ColorRD.FromArgb(160, Arction.RenderingDefinitions.ColorRD.Black);
        [NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_contrastColorRD = Arction.RenderingDefinitions.ColorRD.FromArgb(100, Arction.RenderingDefinitions.ColorRD.White);

        public TextShadow() : this(null) { }

        /// <summary>
        /// Starts with a (1,1) offset and derives the Color fields from the ColorRD defaults
        /// through xcxbi, so both forms agree from construction.
        /// </summary>
        public TextShadow(IChartNode owner) : base(owner)
        {
            CreateDefaultOffset();
            m_colorUI = ExtensionsClass.xcxbi(m_dropColorRD);
            m_contrastColorUI = ExtensionsClass.xcxbi(m_contrastColorRD);
        }

        #region Overrides.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_offset != null)
                    m_offset.Dispose();
            }
            m_offset = null;

            base.Dispose(disposing);
        }
        #endregion

        #region Internal & private methods.
        /// <summary>
        /// Disposes any existing offset before replacing it with a new (1,1) offset owned by this
        /// node.
        /// </summary>
        private void CreateDefaultOffset()
        {
            if (m_offset != null)
                m_offset.Dispose();
            m_offset = new PointIntXY((IChartNode)this, 1, 1);
        }
        /// <summary>
        /// The previous offset is disposed only when it is a different instance, so assigning the
        /// current offset again does not dispose it. A non-null offset is passed this through
        /// ylogk, and null falls back to a fresh (1,1) default.
        /// </summary>
        void SetOffset(PointIntXY offset)
        {
            if (m_offset != null && m_offset != offset)
                m_offset.Dispose();
            m_offset = offset;
            if (m_offset != null)
                m_offset.ylogk(this);
            else
                CreateDefaultOffset();
        }
        /// <summary>
        /// Converts with xcxbf so the ColorRD used for drawing matches the Color shown to callers;
        /// also run after deserialization.
        /// </summary>
        void SetDropColor(Color color)
        {
            m_colorUI = color;
            m_dropColorRD = ExtensionsClass.xcxbf(m_colorUI);
        }
        void SetContrastColor(Color color)
        {
            m_contrastColorUI = color;
            m_contrastColorRD = ExtensionsClass.xcxbf(m_contrastColorUI);
        }
        /// <summary>
        /// Each item returned copies the text, font, alignment, angle and title from item and
        /// changes only position and color. DropShadow gives one item moved by DropOffset in the
        /// drop color, e.g. text at (10,20) with offset (1,1) casts a shadow at (11,21).
        /// HighContrast gives eight items at the eight one-pixel neighbours in the contrast color
        /// and ignores DropOffset. Any other style gives an empty array.
        /// </summary>
        internal Arction.RenderingDefinitions.BatchTextDrawItem[] CreateShadowItems(Arction.RenderingDefinitions.BatchTextDrawItem item)
        {
            if (m_style == TextShadowStyle.DropShadow)
                return new Arction.RenderingDefinitions.BatchTextDrawItem[1] {
                        new Arction.RenderingDefinitions.BatchTextDrawItem(item, item.m_titleRelated as Arction.WinForms.Charting.Titles.TitleBase,
                        item.m_strText, new Arction.RenderingDefinitions.PointFloat(
                            item.m_pnLocation.X + m_offset.m_iX,
                            item.m_pnLocation.Y + m_offset.m_iY), item.m_font, m_dropColorRD, item.m_enumHorizontalAlign, item.m_enumVerticalAlign, item.m_dAngle,
                        ref item.m_rectFTextMeasured)};
            else if (m_style == TextShadowStyle.HighContrast)
                return new Arction.RenderingDefinitions.BatchTextDrawItem[8] {
                        new Arction.RenderingDefinitions.BatchTextDrawItem(item, item.m_titleRelated as Arction.WinForms.Charting.Titles.TitleBase,
                        item.m_strText, new Arction.RenderingDefinitions.PointFloat(
                            item.m_pnLocation.X + 1,
                            item.m_pnLocation.Y + 1), item.m_font, m_contrastColorRD, item.m_enumHorizontalAlign, item.m_enumVerticalAlign, item.m_dAngle,
                        ref item.m_rectFTextMeasured),
                         new Arction.RenderingDefinitions.BatchTextDrawItem(item, item.m_titleRelated as Arction.WinForms.Charting.Titles.TitleBase,
                        item.m_strText, new Arction.RenderingDefinitions.PointFloat(
                            item.m_pnLocation.X - 1,
                            item.m_pnLocation.Y + 1), item.m_font, m_contrastColorRD, item.m_enumHorizontalAlign, item.m_enumVerticalAlign, item.m_dAngle,
                        ref item.m_rectFTextMeasured),
                         new Arction.RenderingDefinitions.BatchTextDrawItem(item, item.m_titleRelated as Arction.WinForms.Charting.Titles.TitleBase,
                        item.m_strText, new Arction.RenderingDefinitions.PointFloat(
                            item.m_pnLocation.X + 1,
                            item.m_pnLocation.Y - 1), item.m_font, m_contrastColorRD, item.m_enumHorizontalAlign, item.m_enumVerticalAlign, item.m_dAngle,
                        ref item.m_rectFTextMeasured),
                         new Arction.RenderingDefinitions.BatchTextDrawItem(item, item.m_titleRelated as Arction.WinForms.Charting.Titles.TitleBase,
                        item.m_strText, new Arction.RenderingDefinitions.PointFloat(
                            item.m_pnLocation.X - 1,
                            item.m_pnLocation.Y - 1), item.m_font, m_contrastColorRD, item.m_enumHorizontalAlign, item.m_enumVerticalAlign, item.m_dAngle,
                        ref item.m_rectFTextMeasured),
                         new Arction.RenderingDefinitions.BatchTextDrawItem(item, item.m_titleRelated as Arction.WinForms.Charting.Titles.TitleBase,
                        item.m_strText, new Arction.RenderingDefinitions.PointFloat(
                            item.m_pnLocation.X + 1,
                            item.m_pnLocation.Y), item.m_font, m_contrastColorRD, item.m_enumHorizontalAlign, item.m_enumVerticalAlign, item.m_dAngle,
                        ref item.m_rectFTextMeasured),
                         new Arction.RenderingDefinitions.BatchTextDrawItem(item, item.m_titleRelated as Arction.WinForms.Charting.Titles.TitleBase,
                        item.m_strText, new Arction.RenderingDefinitions.PointFloat(
                            item.m_pnLocation.X - 1,
                            item.m_pnLocation.Y), item.m_font, m_contrastColorRD, item.m_enumHorizontalAlign, item.m_enumVerticalAlign, item.m_dAngle,
                        ref item.m_rectFTextMeasured),
                         new Arction.RenderingDefinitions.BatchTextDrawItem(item, item.m_titleRelated as Arction.WinForms.Charting.Titles.TitleBase,
                        item.m_strText, new Arction.RenderingDefinitions.PointFloat(
                            item.m_pnLocation.X,
                            item.m_pnLocation.Y + 1), item.m_font, m_contrastColorRD, item.m_enumHorizontalAlign, item.m_enumVerticalAlign, item.m_dAngle,
                        ref item.m_rectFTextMeasured),
                         new Arction.RenderingDefinitions.BatchTextDrawItem(item, item.m_titleRelated as Arction.WinForms.Charting.Titles.TitleBase,
                        item.m_strText, new Arction.RenderingDefinitions.PointFloat(
                            item.m_pnLocation.X,
                            item.m_pnLocation.Y - 1), item.m_font, m_contrastColorRD, item.m_enumHorizontalAlign, item.m_enumVerticalAlign, item.m_dAngle,
                        ref item.m_rectFTextMeasured)};
            else
                return new Arction.RenderingDefinitions.BatchTextDrawItem[0];
        }
        /// <summary>
        /// NonSerialized fields are not restored by the serializer, so the ColorRD values are
        /// rebuilt here from the deserialized Color values.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            SetDropColor(m_colorUI);
            SetContrastColor(m_contrastColorUI);
        }
        /// <summary>
        /// Runs the base ylogk and then passes this to the offset's ylogk. The two flags are ORed,
        /// so the result is true if either call reports true.
        /// </summary>
        internal override bool ylogk(IChartNodeInt owner)
        {
            bool changes = base.ylogk(owner);
            if (m_offset != null)
                changes |= m_offset.ylogk(this);
            return changes;
        }
        #endregion

        /// <summary>
        /// Drop shadow color.
        /// </summary>
        [Description("Drop shadow color.")]
        public Color DropColor
        {
            get
            {
                return m_colorUI;
            }

            // Every setter in this class applies the value first and then calls xvryd with this as
            // its first two arguments. None checks for an unchanged value, so assigning the
            // current value still makes the call.
            set
            {
                SetDropColor(value);
                xvryd(this, this, 0, "");
            }
        }
        /// <summary>
        /// High-contrast shadow color.
        /// </summary>
        [Description("High-contrast shadow color.")]
        public Color ContrastColor
        {
            get
            {
                return m_contrastColorUI;
            }

            set
            {
                SetContrastColor(value);
                xvryd(this, this, 0, "");
            }
        }
        /// <summary>
        /// Text shadow style
        /// </summary>
        [Description("Text shadow style")]
        [DefaultValue(TextShadowStyle.DropShadow)]
        public TextShadowStyle Style
        {
            get
            {
                return m_style;
            }

            set
            {
                m_style = value;
                xvryd(this, this, 0, "");
            }
        }
        /// <summary>
        /// Drop-shadow offset from the object.
        /// </summary>
        [Description("Drop-shadow offset from the object.")]
        public PointIntXY DropOffset
        {
            get
            {
                return m_offset;
            }

            // Goes through SetOffset, so null becomes a new (1,1) offset and the replaced offset
            // is disposed. An offset assigned here is disposed when this node is disposed.
            set
            {
                SetOffset(value);
                xvryd(this, this, 0, "");
            }
        }

        /// <summary>
        /// Returns an empty string instead of the type name.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }
}
