/*
 * Adds Smith view grid settings: a list of custom grid lines, a choice of gridline source and a
 * label visibility switch. A dirty flag is set on every OnChanged. ParentChanged folds that flag
 * together with the base result and each custom line's result. GetAxisLines turns the custom lines
 * into GridLineRenderer objects for a given axis and tick type, mapping each line's value through
 * the axis NormImg.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Arction.WinForms.Charting.TypeConverters;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
namespace Arction.WinForms.Charting
{
    /// <summary>Grid options of Smith view.</summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Grid options of Smith view.")]
    public class GridOptionsSmith : GridOptionsRound
    {
        #region Properties
        #region Used private fields
        protected List<GridOptionsSmithExtraLine> m_CustomGridVals;
        /// <summary>
        /// Starts true, so the first ParentChanged reports that resources are needed; OnChanged
        /// sets it again on any change.
        /// </summary>
        internal bool m_bIsGridlineSettingsDirty = true;
        internal GridLineSource m_GridSource = GridLineSource.Both;
        internal bool m_bLabelsVisible = true;
        #endregion
        #endregion

        #region Constructors
        /// <summary>Default constructor.</summary>
        public GridOptionsSmith()
        {
            // The parameterless base constructor runs first, then init gives the custom line list
            // its initial empty instance.
            init();
        }

        /// <summary>Constructor.</summary>
        /// <param name="owner"></param>
        public GridOptionsSmith(IChartNode owner)
            : base(owner)
        {
            init();
        }
        #endregion

        #region Cloning and disposal

        /// <summary>Disposes the object.</summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Empties the custom line list only when disposing; the reference is nulled either
            // way.
            if (disposing)
            {
                if (m_CustomGridVals != null)
                {
                    m_CustomGridVals.Clear();
                }
            }
            m_CustomGridVals = null;

            base.Dispose(disposing);
        }
        #endregion

        #region Inherited methods
        /// <summary>
        /// The result is the dirty flag ORed with the base result and each non-null custom line's
        /// ParentChanged. Storing it back means this method can set the flag but never clears it.
        /// </summary>
        internal override bool ParentChanged(IChartNodeInt newOwner)
        {
            bool needsResources = m_bIsGridlineSettingsDirty;

            needsResources |= base.ParentChanged(newOwner);

            if (m_CustomGridVals != null)
            {
                foreach (GridOptionsSmithExtraLine o in m_CustomGridVals)
                {
                    if (o != null) { needsResources |= o.ParentChanged(this); }
                }
            }

            m_bIsGridlineSettingsDirty = needsResources;

            return needsResources;
        }
        /// <summary>
        /// Marks the gridline settings dirty before forwarding, with this grid as the sender.
        /// </summary>
        internal override void OnChanged(object sender, object target, uint propertyId, string strPropertyName)
        {
            m_bIsGridlineSettingsDirty = true;

            base.OnChanged(sender: this, target: target, propertyId: propertyId, strPropertyName: strPropertyName);
        }
        #endregion

        #region Properties using user scale coordinates
        /// <summary>List of manually defined gridlines..</summary>
        [Description("List of manually defined gridlines..")]
        [Category("Chart")]
        public List<GridOptionsSmithExtraLine> CustomGridLines
        {
            get
            {
                return m_CustomGridVals;
            }
            set
            {
                setCustomGridLines(value);

                // Custom lines and label visibility notify with property id 1024; the other
                // setters here use 0.
                OnChanged(this, this, 1024, "");
            }
        }
        /// <summary>Source of the rendered gridlines.</summary>
        [Description("Source of the rendered gridlines.")]
        [DefaultValue(typeof(GridLineSource), "Both")]
        [Category("Chart")]
        public GridLineSource Source
        {
            get
            {
                return m_GridSource;
            }
            set
            {
                // setSource notifies only on an actual change, and this setter then notifies
                // again. A change therefore yields two OnChanged calls, and an unchanged value
                // yields one.
                setSource(value);
                OnChanged(this, this, 0, "");
            }
        }
        
        /// <summary>Grid labels visible.</summary>
        [Description("Grid labels visible.")]
        [DefaultValue(true)]
        [Category("Chart")]
        public bool LabelsVisible
        {
            get
            {
                return m_bLabelsVisible;
            }
            set
            {
                m_bLabelsVisible = value;
                OnChanged(this, this, 1024, null);
            }
        }
        #endregion

        #region cache
        #region Initialization methods
        private void init()
        {
            m_CustomGridVals = new List<GridOptionsSmithExtraLine>();
        }
        #endregion
        #endregion

        #region Helper methods

        /// <summary>Set the custom grid lines.</summary>
        /// <param name="vals"></param>
        private void setCustomGridLines(List<GridOptionsSmithExtraLine> vals)
        {
            // The previous list is emptied unless the same instance is being assigned again, so
            // assigning the current list back keeps its items.
            if (m_CustomGridVals != null && !ReferenceEquals(m_CustomGridVals, vals))
            {
                m_CustomGridVals.Clear();
            }
            // A null assignment is replaced by a new empty list, so CustomGridLines is not null
            // after the setter.
            if (vals == null)
            {
                m_CustomGridVals = new List<GridOptionsSmithExtraLine>();
            }
            else
            {
                m_CustomGridVals = vals;
            }
        }
        private void setSource(GridLineSource src)
        {
            if (m_GridSource != src)
            {
                m_GridSource = src;
                OnChanged(this, this, 0, "");
            }
        }
        /// <summary>
        /// Builds a new CacheHolder for the axis on each call. Each custom line becomes a
        /// GridLineRenderer at the axis NormImg of its value. The renderer is added to the holder's
        /// list for this tick type, updated, and given the line as its tick info. The list for the
        /// tick type is returned.
        /// </summary>
        internal List<GridLineRenderer> GetAxisLines(Axes.AxisSmith tp, AxisTickType ttype, RectangleRD VR)
        {
            var cacheholderref = new CacheHolder(tp, 0d);
            if(m_CustomGridVals != null)
            {
                cacheholderref.r_Lines = new GridLineRenderer[m_CustomGridVals.Count];
                foreach (var el in m_CustomGridVals)
                {
                    var gro = new GridLineRenderer(cacheholderref, ttype, null, tp.NormImg(el.Value));
                    cacheholderref.m_Lines[(int)ttype].Add(gro);
                    gro.UpdateData();
                    gro.m_TickInfo = el;
                }
            }
            else
            {
                cacheholderref.r_Lines = new GridLineRenderer[0];
            }


            return cacheholderref.m_Lines[(int)ttype];
        }
        #endregion
    }
}
