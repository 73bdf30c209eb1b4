/*
 * Keeps a palette of value steps and maps a numeric value to a color from them. The Steps,
 * MinValue, Type and ShowMinValueLegendLabel dependency properties are mirrored into internal
 * fields by their change callbacks, which then call ckvgs. UpdatePaletteSteps turns the steps into
 * m_listSteps1, a sorted list with duplicate values removed, and GetColorByValue reads that list,
 * interpolating between neighbours for Gradient or picking a band for SolidColor. When the owner
 * node is a SurfaceSeries3DBase, step values and queried values are first passed through its
 * View3D's ixlqm and only the Y result is used.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Collections.Specialized;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using System.ComponentModel;
using System.Runtime.Serialization;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.Views.View3D;

namespace Arction.Wpf.ChartingMVVM
{   using ryehn=Arction.Wpf.ChartingMVVM.rlj2ryj;using EuropaIpsum.EuropaLorem;
    /// <summary>
    /// Value range based palette.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Value range palette.")]
    [Serializable]
    public class ValueRangePalette : ChartNode
    {
        #region Update value of default initialized property
        /// <summary>
        /// Fields are set before SetCurrentValue, so the Type and MinValue callbacks find the field
        /// already equal to the new value and return early without calling ckvgs.
        /// </summary>
        void Initialize()
        {
            CreateDefaultPaletteSteps();
            m_type = PaletteType.Gradient;
            m_dMinValue = 0.0;
            this.SetCurrentValue(TypeProperty, m_type);
            this.SetCurrentValue(MinValueProperty, m_dMinValue);
        }
        
        /// <summary>
        /// Disposes the current steps, then assigns an empty collection through Steps, which runs
        /// StepsPropertyChanged and rebuilds the display list.
        /// </summary>
        private void CreateDefaultPaletteSteps()
        {
            DestroySteps();

            Steps = new PaletteStepCollection();
        }
        /// <summary>
        /// Disposes every step and empties the collection that m_listSteps points to, which is the
        /// same object Steps returns.
        /// </summary>
        internal void DestroySteps()
        {
            if (m_listSteps != null)
            {
                foreach (PaletteStep a in m_listSteps)
                    a.Dispose();

                m_listSteps.Clear();
            }
        }

        /// <summary>
        /// Rebuilds m_listSteps1 from m_listSteps: maps and copies each step, sorts the copies, may
        /// append a step for a reversed axis, then drops repeated values. Copies are used so the
        /// user's steps keep their own MaxValue and stay out of the display list.
        /// </summary>
        internal void UpdatePaletteSteps()
        {
            if (m_listSteps != null)
            {
                //sort palette step values, smallest value to largest.
                UpdateSortedSteps();
                // Previous display entries are copies owned by this palette, so they are disposed
                // before the list is refilled.
                if (m_listSteps1 == null) m_listSteps1 = new List<PaletteStep>();
                else
                {
                    foreach (PaletteStep b in m_listSteps1) b.Dispose();
                    m_listSteps1.Clear();
                }
                // Scratch list of copies; entries that survive the dedupe pass move to
                // m_listSteps1 and the rest are disposed.
                List<PaletteStep> testList_bak = new List<PaletteStep>();
                double nextStepMaxValue = 0;

                foreach (PaletteStep step1 in m_listSteps)
                {

                    // Each step is attached to this palette before its values are read.
                    if (step1 != null) step1.yspxo(this);

                    // The max value goes in as Y; for surface series only the Y of ixlqm's result
                    // becomes the copy's max value, otherwise the raw max value is kept.
                    PointDouble3D point = new PointDouble3D(0, step1.m_dMaxValue, 0);

                    //Intercept with series plane, not 3D.
                    if (this.xmhzh is SurfaceSeries3DBase)
                    {
                        SurfaceSeries3DBase a = this.xmhzh as SurfaceSeries3DBase;
                        if (a.xmhzh != null)
                        {
                            nextStepMaxValue = (a.xmhzh as View3D).ixlqm(point.X, point.Y, point.Z, a).Y;//Move to next slot plane.
                        }
                    }
                    else nextStepMaxValue = step1.m_dMaxValue;

                    // The copy gets the mapped max value and the source step's m_colorUI through
                    // ibjqw.
                    PaletteStep copyStep_bak1 = new PaletteStep(this);
                    copyStep_bak1.m_dMaxValue = nextStepMaxValue;
                    copyStep_bak1.ibjqw(step1.m_colorUI);
                    testList_bak.Add(copyStep_bak1);

                }
                //sort palette step values, smallest value to largest.
                Comparison<PaletteStep> comparer = new Comparison<PaletteStep>(SortPaletteStep);
                // Ascending by max value, because the mapped values may come out in a different
                // order than the source steps.
                testList_bak.Sort(comparer);

                //Add reversed series min value slot, so that it is visible in legendbox.
                if (this.xmhzh is SurfaceSeries3DBase)
                {
                    SurfaceSeries3DBase surf = this.xmhzh as SurfaceSeries3DBase;
                    // Runs only when the surface's xmila reports m_bReversed; an extra step is
                    // appended at the mapped MinValue after the sort, so it sits last.
                    if(surf.xmila != null)
                    {
                        if (surf.xmila.m_bReversed == true)
                        {
                            PointDouble3D point = new PointDouble3D(0, m_dMinValue, 0);
                            // Without an xmhzh on the surface the unmapped MinValue is used.
                            nextStepMaxValue = surf.xmhzh != null ? ((surf.xmhzh as View3D).ixlqm(point.X, point.Y, point.Z, surf)).Y : m_dMinValue;//Move to next slot plane.

                            PaletteStep copyStep_bak1 = new PaletteStep(this);
                            copyStep_bak1.m_dMaxValue = nextStepMaxValue;

                            int testListReversed_count = testList_bak.Count;
                            // Gradient gives the new step the last step's color. SolidColor
                            // appends it first and shifts each color up one slot: with colors
                            // [Red, Blue, Lime, White, none] the result is [Red, Red, Blue, Lime,
                            // White].
                            if (m_type == PaletteType.Gradient)
                            {
                                if (testListReversed_count > 0)
                                {
                                    copyStep_bak1.ibjqw(testList_bak[testListReversed_count - 1].m_colorUI);//copy last color.
                                }
                                testList_bak.Add(copyStep_bak1);
                            }
                            else
                            {
                                testList_bak.Add(copyStep_bak1);
                                testListReversed_count = testList_bak.Count;
                                for (int k = testListReversed_count - 1; k > 0; k--) //shift step colour set to up one step.
                                {
                                    testList_bak[k].ibjqw(testList_bak[k - 1].m_colorUI);
                                }
                            }
                        }
                    }
                }
           
                //Remove duplicated (and max value) values from local steps list. This list is used for display.
                double prevMaxValue = double.MinValue;
                // The list is sorted at this point, so a value that is not strictly greater than
                // the one before it is a duplicate. Sorted values 25, 50, 50, 75 keep 25, 50 and
                // 75.
                int count = 0;
                foreach (PaletteStep newStep in testList_bak)
                {
                    bool add = false;
                    if(count == 0)
                    {
                        add = true;
                    }
                    else
                    {
                        // The appended reversed step is kept only if its mapped value exceeds the
                        // preceding entry's.
                        add = newStep.m_dMaxValue > prevMaxValue;
                    }
                    count++;
                    prevMaxValue = newStep.m_dMaxValue;

                    if (add)
                    {
                        m_listSteps1.Add(newStep); 
                    }
                    else
                    {
                        newStep.Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// Fills m_listSteps2 with the steps in ascending max value and drops leading steps whose
        /// max value is below m_dMinValue. With the default steps and MinValue 30, step 25 is
        /// removed, leaving 50, 75 and 100.
        /// </summary>
        void UpdateSortedSteps()
        {
            if (m_listSteps != null)
            {
                if (m_listSteps2 == null) m_listSteps2 = new List<PaletteStep>();
                else m_listSteps2.Clear();
                //Create local list from PaletteSteps.
                m_listSteps2.AddRange(m_listSteps);
                //Sort steps, smallest to highest value
                Comparison<PaletteStep> comparer = new Comparison<PaletteStep>(SortPaletteStep);
                m_listSteps2.Sort(comparer);
                //Remove steps which are smaller than min value palette step define. 
                while (0 < m_listSteps2.Count && m_listSteps2[0].m_dMaxValue < m_dMinValue)
                {
                    m_listSteps2.RemoveAt(0);
                }
            }
        }
        /// <summary>
        /// Ascending comparison on m_dMaxValue. List.Sort is not stable, so steps with equal values
        /// may come out in either order.
        /// </summary>
        static int SortPaletteStep(PaletteStep a, PaletteStep b)
        {
            if (a.m_dMaxValue < b.m_dMaxValue)
                return -1;
            else if (a.m_dMaxValue == b.m_dMaxValue)
                return 0;
            else return 1;
        }
        #endregion

        #region Data
       
        /// <summary>
        /// Palette step collection property.
        /// </summary>
        public static readonly DependencyProperty StepsProperty = DependencyProperty.Register(ryehn.relyo(7500), typeof(PaletteStepCollection), typeof(ValueRangePalette), new PropertyMetadata(null, StepsPropertyChanged));

        /// <summary>
        /// Palette coloring steps.
        /// </summary>
        [Description("Gets or sets palette steps. This is a dependency property.")]
        public PaletteStepCollection Steps
        {
            get
            {
                return GetValue(StepsProperty) as PaletteStepCollection;
            }
            set
            {
                SetValue(StepsProperty, value);
            }
        }
        /// <summary>
        /// Mirrors the Steps property, kept in sync by StepsPropertyChanged.
        /// </summary>
        internal PaletteStepCollection m_listSteps = null;
        /// <summary>
        /// Step count recorded by yspxo and copied by ClonePrivates.
        /// </summary>
        internal int m_iListStepLastCount = 0;

        /// <summary>
        /// MinValue property.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(ryehn.relyo(7510), typeof(double), typeof(ValueRangePalette), new PropertyMetadata((double)(0), MinValuePropertyChanged));
        /// <summary>
        /// Backing field read by the list-building code instead of GetValue;
        /// MinValuePropertyChanged keeps it equal to MinValue.
        /// </summary>
        internal double m_dMinValue = 0;

        /// <summary>
        /// Minimum value.
        /// </summary>
        [Description("Gets or sets step minimum value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double MinValue
        {
            get
            {
                return (double)GetValue(MinValueProperty);
            }
            set
            {
                SetValue(MinValueProperty, value);
            }
        }

        /// <summary>
        /// Coloring type property.
        /// </summary>
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register(ryehn.relyo(7517), typeof(PaletteType), typeof(ValueRangePalette), new PropertyMetadata(PaletteType.Gradient, TypePropertyChanged));
        internal PaletteType m_type = PaletteType.Gradient;

        /// <summary>
        /// Kind of coloring system to use
        /// </summary>
        [Description("Gets or sets palette coloring type. This is a dependency property.")]
        [DefaultValue(PaletteType.Gradient)]
        public PaletteType Type
        {
            get
            {
                return (PaletteType)GetValue(TypeProperty);
            }
            set
            {
                SetValue(TypeProperty, value);
            }
        }

        /// <summary>
        /// Show min value label property.
        /// </summary>
        public static readonly DependencyProperty ShowMinValueLegendLabelProperty = DependencyProperty.Register(ryehn.relyo(7512), typeof(bool), typeof(ValueRangePalette), new PropertyMetadata(true, ShowMinValueLegendLabelPropertyChanged));
        internal bool m_bShowMinValueLegendLabel = true;

        /// <summary>
        /// Show min value label.
        /// </summary>
        [Description("Show minimum palette step labels.")]
        [DefaultValue(true)]
        public bool ShowMinValueLegendLabel
        {
            get
            {
                return (bool)GetValue(ShowMinValueLegendLabelProperty);
            }
            set
            {
                SetValue(ShowMinValueLegendLabelProperty, value);
            }
        }
        #endregion

        [Description("Delegate for FormatStepValueText event.")]
        public delegate string FormatStepValueTextHandler(object sender, double step);
        
        /// <summary>
        /// Format PaletteStep value text event. 
        /// </summary>
        [Category("Chart")]
        [Description("Format PaletteStep Value text event.")]
        [field: NonSerialized]
        public event FormatStepValueTextHandler FormatStepValueText;

        /// <summary>
        /// Returns the handler's text, or null when nothing is subscribed. With several subscribers
        /// the delegate returns the last handler's result.
        /// </summary>
        internal string OnFormatStepValueText(double step)
        {
            if (FormatStepValueText != null)
            {
                return FormatStepValueText(this, step);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Derived caches that are not serialized; OnDeserialized recreates them because
        /// deserialization does not run field initializers.
        /// </summary>
        [NonSerialized]
        internal List<PaletteStep> m_listSteps1 = new List<PaletteStep>();
        [NonSerialized]
        internal List<PaletteStep> m_listSteps2 = new List<PaletteStep>();

        #region Standard constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ValueRangePalette()
        {
            Initialize();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ownerSeries"></param>
        public ValueRangePalette(IChartNode ownerSeries) : base(ownerSeries)
        {
            // Unlike the parameterless constructor, this one builds the display list right away,
            // while the owner series is known.
            Initialize();

            UpdatePaletteSteps();
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_listSteps != null)
                {
                    DestroySteps();
                }
                if (m_listSteps2 != null)
                {
                    // The cached display and sorted lists are handed to jdpbf after the user's
                    // steps have been disposed.
                    ExtensionsClass.jdpbf<PaletteStep>(m_listSteps2);
                }
                if (m_listSteps1 != null)
                {
                    ExtensionsClass.jdpbf<PaletteStep>(m_listSteps1);
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        #region DependencyProperty callback methods
        /// <summary>
        /// m_listSteps is assigned first so the later UpdatePaletteSteps reads the new collection.
        /// The old collection's rqbmu.Target is cleared and ufogd called. The new collection's
        /// rqbmu.Target is set to this palette, ufogc is called, and every step gets yspxo(owner)
        /// before the rebuild and ckvgs.
        /// </summary>
        internal static void StepsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ValueRangePalette owner = d as ValueRangePalette;
            PaletteStepCollection oldPaletteSteps = e.OldValue as PaletteStepCollection;
            PaletteStepCollection newPaletteSteps = e.NewValue as PaletteStepCollection;


            if (oldPaletteSteps != newPaletteSteps)
            {
                owner.m_listSteps = newPaletteSteps;
                if (oldPaletteSteps != null)
                {
                    oldPaletteSteps.rqbmu.Target = null;
                    oldPaletteSteps.ufogd();
                }
                if (newPaletteSteps != null)
                {
                    newPaletteSteps.rqbmu.Target = owner;
                    newPaletteSteps.ufogc();
                    foreach (PaletteStep step in newPaletteSteps)
                    {
                        step.yspxo(owner);
                    }
                }
                owner.UpdatePaletteSteps();
                owner.ckvgs(0u, null);

            }
        }
        /// <summary>
        /// Equal values return early, which also ends the echo from Initialize. Only m_listSteps2
        /// is rebuilt here; m_listSteps1 is left as it is.
        /// </summary>
        internal static void MinValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ValueRangePalette owner = (ValueRangePalette)d;
            double newValue = (double)e.NewValue;
            if (owner.m_dMinValue == newValue)
                return;
            owner.m_dMinValue = newValue;
            owner.UpdateSortedSteps();
            owner.ckvgs(0u, null);
        }
        
        /// <summary>
        /// No list rebuild; GetColorByValue reads m_type on each call.
        /// </summary>
        internal static void TypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ValueRangePalette owner = (ValueRangePalette)d;
            PaletteType newValue = (PaletteType)e.NewValue;
            if (owner.m_type == newValue)
                return;
            owner.m_type = newValue;
            owner.ckvgs(0u, null);
          
        }
        internal static void ShowMinValueLegendLabelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ValueRangePalette owner = (ValueRangePalette)d;
            bool newValue = (bool)e.NewValue;
            if (owner.m_bShowMinValueLegendLabel == newValue) return;
            
            owner.m_bShowMinValueLegendLabel = newValue;
            owner.ckvgs(0u, null);
            
        }
        #endregion

        #region Methods
        /// <summary>
        /// Get color by value. 
        /// </summary>
        public bool GetColorByValue(double value, out Color color)
        {
            // The display list is rebuilt when its count differs from the step count. Because
            // duplicates are dropped, the two counts can differ even right after a rebuild.
            if (m_listSteps1.Count != (m_listSteps != null ? m_listSteps.Count : 0))
            {
                UpdatePaletteSteps();
            }
            int m_listSteps1_count = m_listSteps1.Count;

            // Starts from transparent so the out value is set even when the method returns false.
            color = ExtensionsClass.jdozb(ColorRD.Transparent);
            // No steps gives false; a single step colors every value with that step's color, with
            // no mapping or interpolation.
            if (m_listSteps1_count == 0)
            {
                return false;

            }
            else if (m_listSteps1_count == 1)
            {
                color = m_listSteps1[0].m_colorUI;
                return true;
            }

            //Convert value to 2d value, if on 3d series.
            if (this.xmhzh is SurfaceSeries3DBase)
            {
                SurfaceSeries3DBase s = this.xmhzh as SurfaceSeries3DBase;
                // The value is mapped the same way as the step values so both are compared on the
                // same scale.
                value = (s.xmhzh as View3D).ixlqm(0, value, 0, s).Y; //Move to next slot plane
            }

            if (m_type == PaletteType.Gradient)
            {
                // The first step whose max value is at least the value decides the color. Values
                // at or below the first step get its color directly.
                for (int i = 0; i < m_listSteps1_count; i++)
                {
                    if (value <= m_listSteps1[i].m_dMaxValue)
                    {
                        if (i > 0)
                        {
                            // Percent position between the two bounding steps. With steps 25 (Red)
                            // and 50 (Blue), value 30 gives (30 - 25) / (50 - 25) * 100 = 20,
                            // which is passed to CalculateGradient.
                            double offsetPercent = ((value - m_listSteps1[i - 1].m_dMaxValue) / (m_listSteps1[i].m_dMaxValue - m_listSteps1[i - 1].m_dMaxValue)) * 100.0;
                            color = ExtensionsClass.jdozb(m_listSteps1[i - 1].xmhzk.CalculateGradient(m_listSteps1[i].xmhzk, offsetPercent));
                            return true;
                        }

                        else
                        { //i == 0
                            color = m_listSteps1[i].m_colorUI;
                            return true;
                        }
                    }
                }

                // Above the largest step, the last color is kept and control falls through to
                // return false.
                color = m_listSteps1[m_listSteps1_count - 1].m_colorUI; //Value bigger than biggest step.
            }
            //Solid color
            else if (m_type == PaletteType.SolidColor)
            {
                // Bands with no interpolation: with the default steps, value 30 is at most 50, so
                // it gets Blue.
                for (int i = 0; i < m_listSteps1_count; i++)
                {
                    if (value <= m_listSteps1[i].m_dMaxValue)
                    {
                        color = m_listSteps1[i].m_colorUI;
                        return true;
                    }
                }

                color = m_listSteps1[m_listSteps1_count - 1].m_colorUI; //Value bigger than biggest step.
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Attaches the palette to its parent through the base call, then each step to this
        /// palette, ORing their change flags. A count mismatch between the steps and the display
        /// list also counts as a change. The display list is rebuilt only when something changed.
        /// </summary>
        internal override bool yspxo(IChartNodeInt parent)
        {
            bool changed = base.yspxo(parent);
            if (m_listSteps != null)
            {
                foreach (PaletteStep step in this.m_listSteps)
                {
                    if (step != null) changed |= step.yspxo(this);
                }
            }

            int stepCount = m_listSteps != null ? m_listSteps.Count : 0;
            if (m_listSteps1 != null) changed |= stepCount != m_listSteps1.Count;

            m_iListStepLastCount = stepCount;
            if (changed) UpdatePaletteSteps();
            return changed;
        }

        /// <summary>
        /// Passes the sender on as the changed object, so a PaletteStep sender triggers a rebuild
        /// in yspxn.
        /// </summary>
        protected virtual void ItemListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            yspxn(this, sender, 0u, "");
        }

        /// <summary>
        /// Rebuilds the display list when the changed object is a PaletteStep, then always forwards
        /// to the base with this palette as the source.
        /// </summary>
        internal override void yspxn(object source, object changedObject, uint flags, string propertyName)
        {

            if (changedObject is PaletteStep)
            {
                UpdatePaletteSteps();
            }
            base.yspxn(this, changedObject, flags, propertyName);

        }

        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            m_listSteps1 = new List<PaletteStep>();
            m_listSteps2 = new List<PaletteStep>();
        }
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Freezable cloning needs a fresh instance of this type; it starts from the parameterless
        /// constructor's defaults.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ValueRangePalette();
        }

        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            ValueRangePalette source = sourceFreezable as ValueRangePalette;
            // Only the recorded count is copied from the source.
            m_iListStepLastCount = source.m_iListStepLastCount;
            // The clone keeps its own cached lists and rebuilds them from its own steps.
            UpdatePaletteSteps();
        }

        #region Create default steps
        /// <summary>
        /// Creates default paltte steps and returns them
        /// </summary>
        /// <returns>Palette step collection with four default palette steps</returns>
        public static PaletteStepCollection CreateDefaultSteps()
        {
            // A new collection is built on each call and is not assigned to any palette. The steps
            // are 25 Red, 50 Blue, 75 Lime and 100 White.
            return new PaletteStepCollection()
            {
                new PaletteStep() { Color=ExtensionsClass.jdozb(ColorRD.Red), MaxValue=25 },
                new PaletteStep() { Color=ExtensionsClass.jdozb(ColorRD.Blue), MaxValue=50},
                new PaletteStep() { Color=ExtensionsClass.jdozb(ColorRD.Lime), MaxValue=75 },
                new PaletteStep() { Color=ExtensionsClass.jdozb(ColorRD.White), MaxValue=100 }
           };
        }
        #endregion

     

    }
}
