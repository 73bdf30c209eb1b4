using Arction.Wpf.ChartingMVVM;
using System;

namespace Arction.Wpf.ChartingMVVM.CustomControls
{
    /// <summary>
    /// Class to change zoombar settings.
    /// </summary>
    public class ZoomBarOptions
    {
        #region pubips
        /// <summary>
        /// What kind of series to use when zoombar considering autoscale extra size?
        /// </summary>
        public ActivatedSeries SeriesToUse
        {
            // Plain accessor with no change notice; swapping the whole ActivatedSeries object
            // raises no event, so listeners only hear about later edits through the nested option
            // objects.
            get
            {
                return _seriesToUse;
            }
            set
            {
                _seriesToUse = value;
            }
        }
        /// <summary>
        /// Zoomlevel value.
        /// </summary>
        public int Zoomlevel { get
            {
                // Zoomlevel also raises no change notice, unlike the boolean options below.
                return zoomlevel;
            }
            set
            {
                zoomlevel = value;
            }
        }
        /// <summary>
        /// AutoScale menu checkbox/autoscale functionality observed for actual data.
        /// </summary>
        public bool AutoFitForAllData
        {
            get
            {
                return autoFitForAllData;
            }
            set
            {
                autoFitForAllData = value;
                // Both autoscale flags report PropertyToChange.AutoFit, so a listener cannot tell
                // from the event which of the two changed and must read both.
                OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.AutoFit));
            }
        }
        /// <summary>
        /// Autoscale menu checkbox/ autoscale while inserting new data.
        /// </summary>
        public bool AutoScaleForDataAdding
        {
            get
            {
                return autoScaleForDataAdding;
            }
            set
            {
                autoScaleForDataAdding = value;
                OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.AutoFit));
            }
        }
        /// <summary>
        /// Enable YAxis area of the zoombar.
        /// </summary>
        public bool ShowYAxisRange
        {
            get
            {
                return showYAxisRange;
            }
            set
            {
                showYAxisRange = value;
                OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.ShowYAxisRange));
            }
        }
        #endregion
        #region privs
        /// <summary>
        /// Starts null, but the constructor always replaces it, so SeriesToUse is non-null after
        /// construction unless a caller assigns null.
        /// </summary>
        private ActivatedSeries _seriesToUse = null;
        /// <summary>
        /// Field defaults repeat the constructor's values; the constructor runs its assignments
        /// through the property setters, so those values win.
        /// </summary>
        private int zoomlevel = 500;
        private bool autoFitForAllData = true;
        private bool autoScaleForDataAdding = true;
        private bool showYAxisRange = true;
        #endregion
        /// <summary>
        /// Default zoombar settings. Lines for point/line series, fill for area based series.
        /// </summary>
        public ZoomBarOptions()
        {
            // Assigned through the property, so no event fires; at this point nothing is
            // subscribed anyway because the event is internal and the object is still being built.
            SeriesToUse = new ActivatedSeries()
            {
                PointlineSeries = new PointsAndLines() { PointsVisible = false, LineVisible = true },
                AreaSeries = new AreaSeriesBased() { LineVisible = false, PointsVisible = false, FillVisible = true },
                FreeformPointlineSeries = new PointsAndLines() { PointsVisible = false, LineVisible = true },
                HighlowSeries = new AreaSeriesBased() { LineVisible = false, PointsVisible = false, FillVisible = true },
                ChartEventMarkers = true,
                LineCollections = true,
                SampleDataBlockSeries = true,
                SampleDataSeries = true,
                DigitalLineSeries = true,
                StockSeries = true,
                BarSeries = true,
                IntensityGridSeries = true,
                IntensityMeshSeries = true,
                PolygonSeries = true,
                LiteFreeFormLineSeries = true,
                LiteLineSeries = true,
            };
            this.Zoomlevel = 500;
            // These setters raise PropertyInOptionsChanged, but during construction the handler
            // list is empty, so they only set the fields.
            this.AutoFitForAllData = true;
            // Overrides the field default of true, so a new instance does not autoscale while data
            // is added.
            this.AutoScaleForDataAdding = false;
            this.ShowYAxisRange = true;
        }
        #region chevents
        /// <summary>
        /// Raise event when properties in ZoomBarOption are changed
        /// </summary>
        internal event EventHandler<PropertyChangedInOptions> PropertyInOptionsChanged;
        /// <summary>
        /// Onpropertychnaged for VM communication components.
        /// </summary>
        /// <param name="e"></param>
        protected internal void OnPropertyChanged(PropertyChangedInOptions e)
        {
            // Copying the delegate to a local before the null check keeps a handler removed on
            // another thread from causing a null call between the check and the invoke.
            EventHandler<PropertyChangedInOptions> handler = this.PropertyInOptionsChanged;
            // Sender is always null, so handlers cannot use it to find which options object raised
            // the event.
            if (handler != null) handler(null, e);
        }
        #endregion
        #region serievars
        /// <summary>
        /// Settings for point/line based series: LineSeries,FastLineSeries,FastLanLineSeries,FastSweepLineSeries. Series that has only point and/or line options(whats in series class)
        /// </summary>
        public class PointsAndLines
        {
            #region prs
            private bool lineVisible = false;
            private bool pointsVisible = false;
            #endregion
            /// <summary>
            /// Line visible on(true)/off(false)
            /// </summary>
            public bool LineVisible
            {
                get
                {
                    return lineVisible;
                }

                set
                {
                    lineVisible = value;
                    OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.Lines));
                }
            }
            /// <summary>
            /// Points visible on(true)/off(false). Lines are not affected.
            /// </summary>
            public bool PointsVisible
            {
                get
                {
                    return pointsVisible;
                }
                set
                {
                    pointsVisible = value;
                    OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.Points));
                }
            }
            /// <summary>
            /// PointsAndLines settings default: Line visible, points not visible.
            /// </summary>
            public PointsAndLines()
            {
                // Runs the setters, which fire PropertyChanged with nothing subscribed; the
                // defaults differ from the field initializers of false.
                this.LineVisible = true;
                this.PointsVisible = false;
            }
            #region Change Events
            /// <summary>
            /// Raise event when properties in ZoomBarOption are changed
            /// </summary>
            internal event EventHandler<PropertyChangedInOptions> PropertyChanged;
            /// <summary>
            /// OnpropertyChanged.
            /// </summary>
            /// <param name="e"></param>
            protected internal void OnPropertyChanged(PropertyChangedInOptions e)
            {
                EventHandler<PropertyChangedInOptions> handler = this.PropertyChanged;
                // Sender is null here as well; the nested PropertyChangedInOptions type is
                // distinct from the outer one, so handlers of the two events are not
                // interchangeable.
                if (handler != null) handler(null, e);
            }
            /// <summary>
            /// Arguments for Property changed event - PointsAndLines
            /// </summary>
            public class PropertyChangedInOptions : EventArgs
            {
                private PropertyToChange propertyToChange;

                internal PropertyChangedInOptions(PropertyToChange propChanged)
                {
                    propertyToChange = propChanged;
                }

                internal PropertyToChange PropertyToChange
                {
                    get
                    {
                        return propertyToChange;
                    }

                    set
                    {
                        propertyToChange = value;
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// Settings for stacked area series, signal series, multi-y charts, high/low series.
        /// </summary>
        public class AreaSeriesBased
        {
            private bool lineVisible = false;
            private bool pointsVisible = false;
            private bool fillVisible = false;
            /// <summary>
            /// Line visible on(true)/off(false)
            /// </summary>
            public bool LineVisible
            {
                get
                {
                    return lineVisible;
                }
                set
                {
                    lineVisible = value;
                    OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.Lines));
                }
            }
            /// <summary>
            /// Points visible on(true)/off(false).
            /// </summary>
            public bool PointsVisible
            {
                get
                {
                    return pointsVisible;
                }
                set
                {
                    pointsVisible = value;
                    OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.Points));
                }
            }
            /// <summary>
            /// Fill visible on(true)/off(false).
            /// </summary>
            public bool FillVisible
            {
                get
                {
                    return fillVisible;
                }
                set
                {
                    fillVisible = value;
                    OnPropertyChanged(new PropertyChangedInOptions(PropertyToChange.Fill));
                }
            }
            /// <summary>
            /// Area series settings default: no lines, no points, filling.
            /// </summary>
            public AreaSeriesBased()
            {
                // Fill on, lines and points off is the default for area-like series;
                // ZoomBarOptions sets the same values explicitly for AreaSeries and HighlowSeries.
                this.LineVisible = false;
                this.PointsVisible = false;
                this.FillVisible = true;
            }
            #region Change Events
            /// <summary>
            /// Raise event when properties in zoombaroptions are changed
            /// </summary>
            internal event EventHandler<PropertyChangedInOptions> PropertyChanged;
            /// <summary>
            /// OnpropertyChanged for AreaBased series
            /// </summary>
            /// <param name="e"></param>
            protected internal void OnPropertyChanged(PropertyChangedInOptions e)
            {
                EventHandler<PropertyChangedInOptions> handler = this.PropertyChanged;
                if (handler != null)
                {
                    handler(null, e);
                }
            }
            /// <summary>
            /// Arguments for Property changed event - AreaSeriesBased
            /// </summary>
            public class PropertyChangedInOptions : EventArgs
            {
                private PropertyToChange propertyToChange;

                internal PropertyChangedInOptions(PropertyToChange propChanged)
                {
                    PropertyToChange = propChanged;
                }

                internal PropertyToChange PropertyToChange
                {
                    get
                    {
                        return propertyToChange;
                    }

                    set
                    {
                        propertyToChange = value;
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// What series chart having data and is should be taken into account while zoombar datasource updates?
        /// </summary>
        public class ActivatedSeries
        {
            /// <summary>
            /// PointLineSeries related seriess PointOptions: FastLineSeriesOptions,LINESERIESOPTIONS,FastSweepSeriesOptions,FastLanSeriesOptions
            /// </summary>
            public PointsAndLines PointlineSeries;
            /// <summary>
            /// The free-form and high/low slots use the same option types as their plain
            /// counterparts, so they share the same defaults.
            /// </summary>
            public PointsAndLines FreeformPointlineSeries;
            public AreaSeriesBased AreaSeries;
            public AreaSeriesBased HighlowSeries;
            /// <summary>
            /// Take into account chart event markers.
            /// </summary>
            public bool ChartEventMarkers = true;
            /// <summary>
            /// The plain boolean flags only switch a series kind on or off and raise no change
            /// event when toggled.
            /// </summary>
            public bool LineCollections = true;
            public bool SampleDataBlockSeries = true;
            public bool SampleDataSeries = true;
            public bool DigitalLineSeries = true;
            public bool StockSeries = true;
            public bool BarSeries = true;
            public bool IntensityGridSeries = true;
            public bool IntensityMeshSeries = true;
            public bool PolygonSeries = true;
            public bool LiteLineSeries = true;
            public bool LiteFreeFormLineSeries = true;

            /// <summary>
            /// Series to use for zoombar.
            /// </summary>
            public ActivatedSeries()
            {
                // All four option objects are created here so they are never null on a new
                // instance; ZoomBarOptions then replaces them in its object initializer.
                PointlineSeries = new PointsAndLines();
                FreeformPointlineSeries = new PointsAndLines();
                AreaSeries = new AreaSeriesBased();
                HighlowSeries = new AreaSeriesBased();
            }
        }
        #endregion

        #region OptionsChanged
        /// <summary>
        /// Arguments for Property changed event - ZoombarOptions
        /// </summary>
        public class PropertyChangedInOptions : EventArgs
        {
            private PropertyToChange propertyToChange;

            internal PropertyChangedInOptions(PropertyToChange propChanged)
            {
                PropertyToChange = propChanged;
            }

            internal PropertyToChange PropertyToChange
            {
                get
                {
                    return propertyToChange;
                }

                set
                {
                    propertyToChange = value;
                }
            }
        }
        #endregion
    }

}
