/*
 * An overlay element that adds a text string and an owned text style to the inherited fill, border
 * and shadow. Construct, which runs from the base constructor, creates the text style with its
 * text shadow turned off. Dispose and UWP_HookOwner extend the base versions so they also cover
 * the text style.
 */
using System;
using System.ComponentModel;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.OverlayElements;

namespace Arction.Wpf.ChartingMVVM.OverlayElements
{
    /// <summary>
    /// Overlay label shows text with background and border.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Overlay label shows text with background and border.")]
    public class OverlayLabel : OverlayElement
    {        
        internal OverlayElementTextStyle m_textStyle;
        /// <summary>
        /// This initializer runs before any constructor, but Construct, called from the base
        /// constructor, always overwrites it.
        /// </summary>
        internal string m_strText = @"Hello Label!";

        /// <summary>
        /// Constructor.
        /// </summary>
        public OverlayLabel(IChartNode owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public OverlayLabel()
        {
            // This body runs after the base constructor has already called Construct, so this
            // constructor ends with this text. The owner constructor keeps the text that Construct
            // sets.
            m_strText = @"This is a text";
        }

        /// <summary>
        /// This function is called in constructors to setup default values.
        /// </summary>
        override protected void Construct()
        {            
            base.Construct();

            // Field initializers leave m_textStyle null on the first call, so the dispose here
            // only runs if Construct is called again.
            if (null != m_textStyle)
            {
                m_textStyle.Dispose();
            }
            m_textStyle = new OverlayElementTextStyle(this);
            m_strText = @"PIERRE-TUORE";
            m_textStyle.m_shadow.m_style = TextShadowStyle.Off;
        }

        /// <summary>
        /// Disposes the label and its text style.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The text style is disposed before base.Dispose, which releases the inherited sub
            // objects.
            if (disposing && (null != m_textStyle))
            {
                m_textStyle.Dispose();
            }
            m_textStyle = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Text style.
        /// </summary>
        [Description("Text style.")]
        public OverlayElementTextStyle TextStyle
        {
            get
            {
                return m_textStyle;
            }
            set
            {
                // The old text style is disposed unless the same instance is assigned; the new one
                // is stored without owner hooking.
                if (null != m_textStyle)
                {
                    if (m_textStyle != value)
                    {
                        m_textStyle.Dispose();
                    }
                }
                m_textStyle = value;

                OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Text. 
        /// (Use "|" as char for Line break).
        /// </summary>
        [Description("Text.")]
        [DefaultValue(@"Text")]
        public string Text
        {
            get
            {
                return m_strText;
            }
            set
            {
                m_strText = value;
                // Every text change resets the text style's DDImageRect to empty. This
                // dereferences m_textStyle, so the text style must exist when the text is set.
                m_textStyle.DDImageRect = Arction.RenderingDefinitions.RectangleRD.Empty;

                OnPropertyChanged(this, this, 0, "");
            }
        }

        #region IChartNodeInt Members
        internal override bool UWP_HookOwner(IChartNodeInt newOwner)
        {
            bool bChanged = false;
            // The base hooks the inherited sub objects, and then the text style is hooked to this
            // label. The result is true if either call reported a change.
            bChanged |= base.UWP_HookOwner(newOwner);
            if (null != m_textStyle)
            {
                bChanged |= m_textStyle.UWP_HookOwner(this);
            }
            return bChanged;
        }
        #endregion
    }
}
