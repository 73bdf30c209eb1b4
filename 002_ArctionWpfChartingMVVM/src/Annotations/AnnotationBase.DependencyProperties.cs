using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Xml.Schema;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM.Annotations
{
    /// <summary>
    /// Annotation base class.
    /// </summary>
    public abstract partial class AnnotationBase : DraggableObject, IDDContainer
    {
        #region Dependency properties
        #region VisbleProperty
        /// <summary>
        /// Visble Dependancy property.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register(@"xxqmb", typeof(bool), typeof(AnnotationBase), new PropertyMetadata(true, new PropertyChangedCallback(edmoi)));
        #endregion
        #region StyleProperty
        /// <summary>
        /// Style Dependancy property.
        /// </summary>
        public static readonly DependencyProperty StyleProperty =
             DependencyProperty.Register(@"xxqmk", typeof(AnnotationStyle), typeof(AnnotationBase), new PropertyMetadata(AnnotationStyle.RectangleArrow, new PropertyChangedCallback(edmoj)));
        #endregion
        #region NidStyleProperty
        /// <summary>
        /// NidStyle Dependancy property.
        /// </summary>
        public static readonly DependencyProperty NibStyleProperty =
             DependencyProperty.Register(@"xxqml", typeof(AnnotationNibStyle), typeof(AnnotationBase), new PropertyMetadata(null, new PropertyChangedCallback(edmok)));
        #endregion
        #region AnchorProperty
        /// <summary>
        /// Anchor Dependancy property.
        /// </summary>
        public static readonly DependencyProperty AnchorProperty =
             DependencyProperty.Register(@"xxqmq", typeof(PointDoubleXY), typeof(AnnotationBase), new PropertyMetadata(null, new PropertyChangedCallback(edmol)));
        #endregion
        #region SelectedProperty
        /// <summary>
        /// Selected Dependancy property.
        /// </summary>
        public static readonly DependencyProperty SelectedProperty =
            DependencyProperty.Register(@"xxqmn", typeof(bool), typeof(AnnotationBase), new PropertyMetadata(false, new PropertyChangedCallback(edmom)));
        #endregion

        #region LocationScreenCoordsProperty
        /// <summary>
        /// LocationScreenCoordinates Dependancy property.
        /// </summary>
        public static readonly DependencyProperty LocationScreenCoordsProperty =
            DependencyProperty.Register(@"xxqmo", typeof(PointDoubleXY), typeof(AnnotationBase), new PropertyMetadata(null, new PropertyChangedCallback(edmon)));
        #endregion
        #region LocationCoordinateSystemProperty
        /// <summary>
        /// LocationCoordinateSystem Dependancy property.
        /// </summary>
        public static readonly DependencyProperty LocationCoordinateSystemProperty =
             DependencyProperty.Register(@"xxqmp", typeof(CoordinateSystem), typeof(AnnotationBase), new PropertyMetadata(CoordinateSystem.ScreenCoordinates, new PropertyChangedCallback(edmoo)));
        #endregion
        #region TargetCoordinateSystemProperty
        /// <summary>
        /// TargetCoordinateSystem Dependancy property.
        /// </summary>
        public static readonly DependencyProperty TargetCoordinateSystemProperty =
             DependencyProperty.Register(@"xxqmm", typeof(AnnotationTargetCoordinates), typeof(AnnotationBase), new PropertyMetadata(AnnotationTargetCoordinates.AxisValues, new PropertyChangedCallback(edmop)));
        #endregion
        #region TargetScreenCoordsProperty
        /// <summary>
        /// TargetScreenCoords Dependancy property.
        /// </summary>
        public static readonly DependencyProperty TargetScreenCoordsProperty =
            DependencyProperty.Register(@"xxqnh", typeof(PointDoubleXY), typeof(AnnotationBase), new PropertyMetadata(null, new PropertyChangedCallback(edmoq)));
        #endregion
        #region LocationRelativeOffsetProperty
        /// <summary>
        /// LocationRelativeOffset Dependancy property.
        /// </summary>
        public static readonly DependencyProperty LocationRelativeOffsetProperty =
             DependencyProperty.Register(@"xxqng", typeof(PointDoubleXY), typeof(AnnotationBase), new PropertyMetadata(null, new PropertyChangedCallback(edmor)));
        #endregion
        #region TextStyleProperty
        /// <summary>
        /// TextStyle Dependancy property.
        /// </summary>
        public static readonly DependencyProperty TextStyleProperty =
             DependencyProperty.Register(@"xxqnn", typeof(AnnotationTextStyle), typeof(AnnotationBase), new PropertyMetadata(null, new PropertyChangedCallback(edmos)));
        #endregion
        #region SizeScreenCoordsProperty
        /// <summary>
        /// SizeScreenCoords Dependancy property.
        /// </summary>
        public static readonly DependencyProperty SizeScreenCoordsProperty =
             DependencyProperty.Register(@"xxqno", typeof(SizeDoubleXY), typeof(AnnotationBase), new PropertyMetadata(null, new PropertyChangedCallback(edmot)));
        #endregion
        #region ArrowStyleBeginProperty
        /// <summary>
        /// ArrowStyleBegin property.
        /// </summary>
        public static readonly DependencyProperty ArrowStyleBeginProperty =
             DependencyProperty.Register(@"xxqpj", typeof(ArrowStyle), typeof(AnnotationBase), new PropertyMetadata(ArrowStyle.None, new PropertyChangedCallback(edmou)));
        #endregion
        #region ArrowStyleEndProperty
        /// <summary>
        /// ArrowStyleEnd property.
        /// </summary>
        public static readonly DependencyProperty ArrowStyleEndProperty =
             DependencyProperty.Register(@"xxqpn", typeof(ArrowStyle), typeof(AnnotationBase), new PropertyMetadata(ArrowStyle.Arrow, new PropertyChangedCallback(edmov)));
        #endregion
        #region ArrowEndAspectRatioProperty
        /// <summary>
        /// ArrowEndAspectRatio type of ArrowEndAspectRatio Dependancy property.
        /// </summary>
        public static readonly DependencyProperty ArrowEndAspectRatioProperty =
            ChartNode.ckvgk<double, AnnotationBase>(@"xxqoa", 1.0, new PropertyChangedCallback(edmow), new ChartNode.mowsf(edmpo), new ValidateValueCallback(edmpl));
        #endregion
        #region AllowRotateProperty
        /// <summary>
        /// AllowRotate type of AllowRotateProperty type property.
        /// </summary>
        public static readonly DependencyProperty AllowRotateProperty =
            ChartNode.ckvgk<bool, AnnotationBase>(@"xxrnr",
            true, new PropertyChangedCallback(edmox), new ChartNode.mowsf(edmpp), null);
        #endregion
        #region AllowAnchorAdjustProperty
        /// <summary>
        /// AllowAnchorAdjustProperty type property.
        /// </summary>
        public static readonly DependencyProperty AllowAnchorAdjustProperty =
            DependencyProperty.Register(@"xxrnv", typeof(bool), typeof(AnnotationBase), new PropertyMetadata(true, new PropertyChangedCallback(edmoy)));
        #endregion
        #region AllowResizeProperty
        /// <summary>
        /// AllowResize type of AllowResizeProperty type property.
        /// </summary>
        private static readonly DependencyProperty AllowResizeProperty =
             DependencyProperty.Register(@"xxrntm", typeof(bool), typeof(AnnotationBase), new PropertyMetadata(true, new PropertyChangedCallback(edmoz)));
        #endregion
        #region AllowTargetMove
        /// <summary>
        /// AllowTargetMove type property.
        /// </summary>
        public static readonly DependencyProperty AllowTargetMoveProperty =
            DependencyProperty.Register(@"xxrnn", typeof(bool), typeof(AnnotationBase), new PropertyMetadata(true, new PropertyChangedCallback(edmpa)));
        #endregion
        #region Fill
        /// <summary>
        /// Fill property.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
             DependencyProperty.Register(@"xxqnk", typeof(Fill), typeof(AnnotationBase), new PropertyMetadata(null, new PropertyChangedCallback(edmpb)));
        #endregion
        #region Shadow
        /// <summary>
        /// Shadow informationn.
        /// </summary>
        public static readonly DependencyProperty ShadowProperty =
             DependencyProperty.Register(@"xxqnj", typeof(Shadow), typeof(AnnotationBase), new PropertyMetadata(null, new PropertyChangedCallback(edmpc)));
        #endregion
        #region BorderLineStyle
        /// <summary>
        /// BorderLineStyle property.
        /// </summary>
        public static readonly DependencyProperty BorderLineStyleProperty =
             DependencyProperty.Register(@"xxqno", typeof(LineStyle), typeof(AnnotationBase), new PropertyMetadata(null, new PropertyChangedCallback(edmpd)));
        #endregion
        #region BorderVisibleProperty
        /// <summary>
        /// BorderVisibleProperty property.
        /// </summary>
        public static readonly DependencyProperty BorderVisibleProperty =
             DependencyProperty.Register(@"xxqom", typeof(bool), typeof(AnnotationBase), new PropertyMetadata(true, new PropertyChangedCallback(edmpe)));
        #endregion
        #region ArrowLineStyle
        /// <summary>
        /// ArrowLineStyle property.
        /// </summary>
        public static readonly DependencyProperty ArrowLineStyleProperty =
             DependencyProperty.Register(@"xxqnl", typeof(LineStyle), typeof(AnnotationBase), new PropertyMetadata(null, new PropertyChangedCallback(edmpf)));
        #endregion
        #region Text
        /// <summary>
        /// Text property.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
             DependencyProperty.Register(@"xxqon", typeof(string), typeof(AnnotationBase), new PropertyMetadata(@"Annotation", new PropertyChangedCallback(edmpg)));
        #endregion
        #region AutoSizePaddingProperty
        /// <summary>
        /// AutoSizePadding type of AutoSizePaddingProperty Dependancy property.
        /// </summary>
        public static readonly DependencyProperty AutoSizePaddingProperty =
            ChartNode.ckvgk<int, AnnotationBase>(@"xyjci", 12, new PropertyChangedCallback(edmph), new ChartNode.mowsf(edmpq), new ValidateValueCallback(edmpm));
        #endregion
        #region RotateAngleProperty
        /// <summary>
        /// RotateAngle type of RotateAngleProperty Dependancy property.
        /// </summary>
        public static readonly DependencyProperty RotateAngleProperty =
            ChartNode.ckvgk<double, AnnotationBase>(@"xyjcy",
            0.0, new PropertyChangedCallback(edmpi), new ChartNode.mowsf(edmpr), null);
        #endregion
        #region CornerRoundRadiusProperty
        /// <summary>
        /// CornerRoundRadius type of CornerRoundRadiusProperty Dependancy property.
        /// </summary>
        public static readonly DependencyProperty CornerRoundRadiusProperty =
            ChartNode.ckvgk<int, AnnotationBase>(@"xyjbq", 10, new PropertyChangedCallback(edmpj), new ChartNode.mowsf(edmps), new ValidateValueCallback(edmpn));
        #endregion
        #region LayerGroupingProperty
        /// <summary>
        /// LayerGrouping type property.
        /// </summary>
        public static readonly DependencyProperty LayerGroupingProperty =
            DependencyProperty.Register(@"xyjcs", typeof(bool), typeof(AnnotationBase), new PropertyMetadata(false, new PropertyChangedCallback(edmpk)));
        #endregion

        #endregion

        #region Events

        #region AnchorAdjustedByUserEventHandler
        /// <summary>
        /// The delegate to use for handlers that receive the AnchorAdjustedByUser event.
        /// </summary>
        [Description(@"The delegate to use for handlers that receive the AnchorAdjustedByUser event.")]
        public delegate void AnchorAdjustedByUserEventHandler(object sender, AnchorAdjustedByUserEventArgs e);
        #endregion
        #region RotatedByUserEventHandler
        /// <summary>
        /// The delegate to use for handlers that receive the RotatedByUser event.
        /// </summary>
        [Description(@"The delegate to use for handlers that receive the RotatedByUser event.")]
        public delegate void RotatedByUserEventHandler(object sender, RotatedByUserEventArgs e);
        #endregion
        #region LocationRelativeOffsetChangedByUserEventHandler
        /// <summary>
        /// The delegate to use for handlers that receive the LocationRelativeOffsetChangedByUser event.
        /// </summary>
        [Description(@"The delegate to use for handlers that receive the LocationRelativeOffsetChangedByUser event.")]
        public delegate void LocationRelativeOffsetChangedByUserEventHandler(object sender, LocationRelativeOffsetChangedByUserEventArgs e);
        #endregion
        #region LocationScreenCoordinatesChangedByUserEventHandler
        /// <summary>
        /// The delegate to use for handlers that receive the LocationScreenCoordinatesChangedByUser event.
        /// </summary>
        [Description(@"The delegate to use for handlers that receive the LocationScreenCoordinatesChangedByUser event.")]
        public delegate void LocationScreenCoordinatesChangedByUserEventHandler(object sender, LocationScreenCoordinatesChangedByUserEventArgs e);
        #endregion

        #endregion

        #region XML config error type

        /// <summary>
        /// Members take consecutive implicit values from 0 to 5. Inserting or reordering a member
        /// renumbers every later one, so anything that stores or compares these as integers depends
        /// on the order here.
        /// </summary>
        internal enum XmlConfigErrorTypeA
        {
            Value0 = 0,
            Value1,
            Value2,
            Value3,
            Value4,
            Value5
        }
        /// <summary>
        /// Numbered 0 to 5 like XmlConfigErrorTypeA, but it is a separate type. A value of one enum
        /// cannot stand for the other without an explicit cast.
        /// </summary>
        internal enum XmlConfigErrorTypeB
        {
            Value0 = 0,
            Value1,
            Value2,
            Value3,
            Value4,
            Value5
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets size as screen coordinates. This is a dependency property.
        /// </summary>
        [Description(@"Gets or sets size as screen coordinates. This is a dependency property.")]
        public SizeDoubleXY SizeScreenCoords
        {
            get
            {
                // The registered default is null, so this returns null until a size has been
                // assigned. Check for null before reading its members.
                return (SizeDoubleXY)GetValue(SizeScreenCoordsProperty);
            }
            set
            {
                // Bindings, styles and XAML set the value through the property system and never
                // call this setter. Checks or side effects belong in the property's changed
                // callback, not here.
                SetValue(SizeScreenCoordsProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets lead arrow style, in the beginning of line. This is a dependency property.
        /// </summary>
        [Description(@"Gets or sets lead arrow style, in the beginning of line. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(ArrowStyle.None)]
        public ArrowStyle ArrowStyleBegin
        {
            get
            {
                return (ArrowStyle)GetValue(ArrowStyleBeginProperty);
            }
            set
            {
                // Keep the DefaultValue attribute equal to the registered default,
                // ArrowStyle.None. Serializers and designers use the attribute to decide whether
                // the value needs writing out.
                SetValue(ArrowStyleBeginProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets lead arrow style, in Target location. This is a dependency property.
        /// </summary>
        [Description(@"Gets or sets lead arrow style, in Target location. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(ArrowStyle.Arrow)]
        public ArrowStyle ArrowStyleEnd
        {
            get
            {
                return (ArrowStyle)GetValue(ArrowStyleEndProperty);
            }
            set
            {
                // The DefaultValue attribute must stay equal to the registered default,
                // ArrowStyle.Arrow, for the same serialization reason as ArrowStyleBegin.
                SetValue(ArrowStyleEndProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets arrow end aspect ratio (width / height). This is a dependency property.
        /// </summary>
        [Description(@"Gets or sets arrow end aspect ratio (width / height). This is a dependency property.")]
        [System.ComponentModel.DefaultValue(1.0)]
        public double ArrowEndAspectRatio
        {
            get
            {
                return (double)GetValue(ArrowEndAspectRatioProperty);
            }
            set
            {
                // Unlike the plain flags, registration passes a validation callback, so any range
                // rule for the ratio lives there and not in this setter. As width over height, 2.0
                // means a head twice as wide as it is high.
                SetValue(ArrowEndAspectRatioProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets if rotation is allowed by user. This is a dependency property.
        /// </summary>
        [Description(@"Gets or sets if rotation is allowed by user. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool AllowRotate
        {
            get
            {
                return (bool)GetValue(AllowRotateProperty);
            }
            set
            {
                // Registered through ChartNode.ckvgk with no validation callback, so both values
                // are accepted.
                SetValue(AllowRotateProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets if allows anchor move by user. Anchor is centerpoint of rotation and start point of arrow. This is a dependency property.
        /// </summary>
        [Description(@"Gets or sets if allows anchor move by user. Anchor is centerpoint of rotation and start point of arrow. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool AnchorAdjustByUser
        {
            get
            {
                // The wrapper is named AnchorAdjustByUser but reads AllowAnchorAdjustProperty.
                // When searching for every use of this flag, search for the field name as well.
                return (bool)GetValue(AllowAnchorAdjustProperty);
            }
            set
            {
                SetValue(AllowAnchorAdjustProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets if allows resizing by user. This is a dependency property.
        /// </summary>
        [Description(@"Gets or sets if allows resizing by user. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool AllowResize
        {
            get
            {
                // AllowResizeProperty is private, so code outside this class cannot pass the field
                // to GetValue, SetValue or ClearValue. It must go through this wrapper.
                return (bool)GetValue(AllowResizeProperty);
            }
            set
            {
                SetValue(AllowResizeProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets if allows target move by user. This is a dependency property.
        /// </summary>
        [Description(@"Gets or sets if allows target move by user. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool AllowTargetMove
        {
            get
            {
                return (bool)GetValue(AllowTargetMoveProperty);
            }
            set
            {
                SetValue(AllowTargetMoveProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets fill. This is a dependency property.
        /// </summary>
        [Description(@"Gets or sets fill. This is a dependency property.")]
        public Fill Fill
        {
            get
            {
                // The registered default is null, so a caller must allow for an annotation with no
                // Fill object.
                return (Fill)GetValue(FillProperty);
            }
            set
            {
                SetValue(FillProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets shadow beneath the object. This is a dependency property.
        /// </summary>
        [Description(@"Gets or sets shadow beneath the object. This is a dependency property.")]
        public Shadow Shadow
        {
            get
            {
                // The registered default is null, so a caller must allow for an annotation with no
                // Shadow object.
                return (Shadow)GetValue(ShadowProperty);
            }
            set
            {
                SetValue(ShadowProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets border line style. This is a dependency property.
        /// </summary>
        [Description(@"Gets or sets border line style. This is a dependency property.")]
        public LineStyle BorderLineStyle
        {
            get
            {
                // The registered default is null. Reading members of the result without a check
                // can throw.
                return (LineStyle)GetValue(BorderLineStyleProperty);
            }
            set
            {
                SetValue(BorderLineStyleProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets if border is visible. This is a dependency property.
        /// </summary>
        [Description(@"Gets or sets if border is visible. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool BorderVisible
        {
            get
            {
                return (bool)GetValue(BorderVisibleProperty);
            }
            set
            {
                SetValue(BorderVisibleProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets arrow line style. This is a dependency property.
        /// </summary>
        [Description(@"Gets or sets arrow line style. This is a dependency property.")]
        public LineStyle ArrowLineStyle
        {
            get
            {
                // The registered default is null, the same as BorderLineStyle. The two line styles
                // are separate properties, so assigning one does not change the other.
                return (LineStyle)GetValue(ArrowLineStyleProperty);
            }
            set
            {
                SetValue(ArrowLineStyleProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets annotation text. This is a dependency property.
        /// </summary>
        [Description(@"Gets or sets annotation text. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(@"Annotation")]
        public string Text
        {
            get
            {
                // The registered default is the string "Annotation" and matches the DefaultValue
                // attribute. A string property also accepts null, so callers may receive null.
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets padding between text and borders when automatic size is used. This is a dependency property.
        /// </summary>
        [Description(@"Gets or sets padding between text and borders when automatic size is used. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(12)]
        public int AutoSizePadding
        {
            get
            {
                return (int)GetValue(AutoSizePaddingProperty);
            }
            set
            {
                // Registration passes a validation callback, so the allowed range of the padding
                // is decided there. The registered default of 12 matches the DefaultValue
                // attribute.
                SetValue(AutoSizePaddingProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets rotation angle, in degrees. The rotation is done around the element's center of rotation. This is a dependency property.
        /// </summary>
        [Description(@"Gets or sets rotation angle, in degrees. The rotation is done around the element's center of rotation. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(typeof(double), @"0")]
        public double RotateAngle
        {
            get
            {
                return (double)GetValue(RotateAngleProperty);
            }
            set
            {
                // Registration passes null where the other numeric properties pass a validation
                // callback, so no range check rejects an angle. -90 and 270 are stored as distinct
                // values.
                SetValue(RotateAngleProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets corner rounding radius, in pixels. This is a dependency property.
        /// </summary>
        [Description(@"Gets or sets corner rounding radius, in pixels. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(10)]
        public int CornerRoundRadius
        {
            get
            {
                return (int)GetValue(CornerRoundRadiusProperty);
            }
            set
            {
                // Registration passes a validation callback, so the allowed radius range is
                // decided there. The default of 10 matches the DefaultValue attribute.
                SetValue(CornerRoundRadiusProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets if text is rendered on layers. This is a dependency property.
        /// </summary>
        [Description(@"Gets or sets if text is rendered on layers. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool LayerGrouping
        {
            get
            {
                return (bool)GetValue(LayerGroupingProperty);
            }
            set
            {
                // Registered with plain DependencyProperty.Register and a default of false that
                // matches the attribute.
                SetValue(LayerGroupingProperty, value);
            }
        }
        #endregion
    }
}
