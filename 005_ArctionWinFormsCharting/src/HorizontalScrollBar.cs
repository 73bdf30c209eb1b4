/*
 * Defines a horizontal scroll bar on top of ScrollBarBase that adds an alignment setting, and also
 * defines a general exception type. Every constructor applies the same defaults after the base
 * constructor has run: a 100 by 20 size and a button symbol angle of 30. The exception type offers
 * the usual four constructors, including the serialization one.
 */
using System;
using System.Windows.Forms;
using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using System.Runtime.Serialization;
using System.ComponentModel;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.ExtensionMethods;



namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Horizontal scrollbar. Values use unsigned 64-bit integer value range.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Horizontal scrollbar. Values use unsigned 64-bit integer value range.")]
    public class HorizontalScrollBar : ScrollBarBase
    {
        #region types and constants
        #region properties
        //Used private fields
        internal HorizontalScrollBarAlignment m_alignment = HorizontalScrollBarAlignment.BelowGraph;
        #endregion
        #endregion

        #region constructors
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="owner"></param>
        public HorizontalScrollBar(LightningChart owner) : base(owner)
        {
            setUpSomeFields(); 
        }

        /// <summary>
        /// Runs the parameterless base constructor, then applies the same defaults as the other
        /// constructors.
        /// </summary>
        public HorizontalScrollBar()
        {
            setUpSomeFields();
        }
        internal HorizontalScrollBar(IChartNode owner) : base(owner)
        {
            setUpSomeFields(); 
        }
        #endregion

        #region cloning and disposal
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        #region serialization / deserialization
        #endregion

        #region public methods
        #endregion

        #region private utilities
        /// <summary>
        /// Disposes any existing size object before replacing it with 100 by 20, then sets the
        /// button symbol angle to 30.
        /// </summary>
        void setUpSomeFields()
        {
            // set default size
            if (m_size != null) m_size.Dispose();
            m_size = new SizeDoubleXY(100, 20);
            // set default symbol angle
            m_buttonOptions.m_symbol.m_dAngle = 30;
        }
        #endregion

        #region properties using user scale coordinates

        /// <summary>
        /// Alignment.
        /// </summary>
        [Description("Alignment.")]
        [DefaultValue(HorizontalScrollBarAlignment.BelowGraph)]
        public HorizontalScrollBarAlignment Alignment
        {
            get
            {
                return m_alignment;
            }
            set
            {
                m_alignment = value;
                // Alignment changes notify with property id 512.
                OnChanged(this, this, 512, "");
            }
        }
        #endregion
    }

    public class WorkAroundWarpException : Exception
    {
        public WorkAroundWarpException() { }
        public WorkAroundWarpException(string message) : base(message) { }
        public WorkAroundWarpException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Serialization constructor, needed so the exception can be deserialized with the base
        /// Exception data.
        /// </summary>
        protected WorkAroundWarpException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
