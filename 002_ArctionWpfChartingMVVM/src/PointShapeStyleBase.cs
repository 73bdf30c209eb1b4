/*
 * Describes how a chart point is drawn: its size, three fill colors, rotation, gradient, border,
 * body thickness, optional bitmap with alpha and tint, anti-aliasing, and a generic shape enum,
 * all as WPF dependency properties on a chart node. Each property's change callback compares the
 * incoming value with an internal m_ mirror field, returns early when they match, otherwise
 * updates the mirror and notifies the owner through NotifyChanged. Colors are held in pairs, a WPF
 * Color for the UI and a ColorRD for rendering, kept in step by ChartTools.SetColor, SetUIColors,
 * SetRDColors and OnDeserialized. Size is held twice, the current size and a remembered user size,
 * and SetShape, SetBitmap and SetUseImageSize choose between the bitmap's pixel size and that
 * remembered size. Bitmap render resources are integer handles, -1 when absent, released through
 * the render engine when the bitmap or alpha level changes and on dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Shape style.
    /// </summary>
    [Serializable]
    [TypeConverter (typeof (TypeConverters.GeneralTypeConverter))]
    [Description ("Shape style.")]
    public class PointShapeStyleBase<SHAPE> : ChartNode
    {
        /// <summary>
        /// Because the class is generic, each closed type (one per SHAPE argument) has its own copy
        /// of this counter; the owner-taking constructor post-increments it, so indices within one
        /// closed type start at 0 and rise by one per instance.
        /// </summary>
        internal static int m_iItemCount = 0;


        #region Static dependency properties

        #region Width 5650

        /// <summary>
        /// Width Dependency Property.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register (
            nameof (Width),
            typeof (double),
            typeof (PointShapeStyleBase<SHAPE>),
            new PropertyMetadata (5.0, new PropertyChangedCallback (OnWidthChanged)));

        /// <summary>
        /// The old value is read from the m_dWidth mirror, not from e.OldValue, and that choice
        /// matters: SetBitmap and SetUp write m_dWidth before calling SetCurrentValue, so their
        /// pushes land here as equal values and return early. For example, with a user width of 5
        /// and a 32-pixel bitmap, SetBitmap sets m_dWidth to 32, this callback sees 32 == 32, and
        /// the remembered width stays 5.
        /// </summary>
        internal static void OnWidthChanged (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> t = (PointShapeStyleBase<SHAPE>) sender;
            double v_old = t.m_dWidth;
            double v_new = (double) e.NewValue;

            if (v_old == v_new)
                return;


            t.m_dWidth = v_new;
            // Only a real user change gets this far, so the new width is recorded as the size to
            // restore later. Both dimensions are copied, so the remembered height becomes whatever
            // m_dHeight holds at this moment.
            t.StoreOrRestoreSize (false);
            // Every change callback in this file ends with this notification; all pass 0u except
            // the BitmapImage callback, which passes 32u.
            t.NotifyChanged (0u, null);
        }

        #endregion


        #region Height 5660

        /// <summary>
        /// Height Dependency Property.
        /// </summary>
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register (
            nameof (Height),
            typeof (double),
            typeof (PointShapeStyleBase<SHAPE>),
            new PropertyMetadata (5.0, new PropertyChangedCallback (OnHeightChanged)));

        /// <summary>
        /// Mirrors OnWidthChanged: comparing against m_dHeight lets image-size pushes from
        /// SetBitmap and SetUp return early without overwriting the remembered height.
        /// </summary>
        internal static void OnHeightChanged (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> t = (PointShapeStyleBase<SHAPE>) sender;
            double v_old = t.m_dHeight;
            double v_new = (double) e.NewValue;

            if (v_old == v_new)
                return;


            t.m_dHeight = v_new;
            t.StoreOrRestoreSize (false);
            t.NotifyChanged (0u, null);
        }

        #endregion


        #region Color1 5861

        /// <summary>
        /// Color1 Dependency Property.
        /// </summary>
        public static readonly DependencyProperty Color1Property = DependencyProperty.Register (
             nameof (Color1),
             typeof (Color),
             typeof (PointShapeStyleBase<SHAPE>),
             new PropertyMetadata (Colors.White, new PropertyChangedCallback (OnColor1Changed)));

        internal static void OnColor1Changed (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The comparison uses the WPF-side mirror m_color1UI, which the constructor and SetUp
            // fill through SetUIColors, so it starts equal to the property's default of White.
            PointShapeStyleBase<SHAPE> t = (PointShapeStyleBase<SHAPE>) sender;
            Color v_old = t.m_color1UI;
            Color v_new = (Color) e.NewValue;

            if (v_old == v_new)
                return;


            // SetColor takes both the UI color and its ColorRD counterpart by reference, so one
            // call updates the pair together; the rendering code reads the ColorRD field.
            ChartTools.SetColor (ref t.m_color1UI, v_new, ref t.m_color1);
            t.NotifyChanged (0u, null);
        }

        #endregion


        #region Color2 5870

        /// <summary>
        /// Color2 Dependency Property.
        /// </summary>
        public static readonly DependencyProperty Color2Property = DependencyProperty.Register (
             nameof (Color2),
             typeof (Color),
             typeof (PointShapeStyleBase<SHAPE>),
             new PropertyMetadata (Colors.Gray, new PropertyChangedCallback (OnColor2Changed)));

        internal static void OnColor2Changed (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> t = (PointShapeStyleBase<SHAPE>) sender;
            Color v_old = t.m_color2UI;
            Color v_new = (Color) e.NewValue;

            if (v_old == v_new)
                return;


            // Same paired update as Color1, for the Gray-default second color.
            ChartTools.SetColor (ref t.m_color2UI, v_new, ref t.m_color2);
            t.NotifyChanged (0u, null);
        }

        #endregion


        #region Color3 5879

        /// <summary>
        /// Color3 Dependency Property.
        /// </summary>
        public static readonly DependencyProperty Color3Property = DependencyProperty.Register (
             nameof (Color3),
             typeof (Color),
             typeof (PointShapeStyleBase<SHAPE>),
             new PropertyMetadata (Colors.Black, new PropertyChangedCallback (OnColor3Changed)));

        internal static void OnColor3Changed (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> t = (PointShapeStyleBase<SHAPE>) sender;
            Color v_old = t.m_color3UI;
            Color v_new = (Color) e.NewValue;

            if (v_old == v_new)
                return;


            // Same paired update for the third color, whose default is Black.
            ChartTools.SetColor (ref t.m_color3UI, v_new, ref t.m_color3);
            t.NotifyChanged (0u, null);
        }

        #endregion


        #region Angle 5872

        /// <summary>
        /// Angle Dependency Property.
        /// </summary>
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register (
            nameof (Angle),
            typeof (double),
            typeof (PointShapeStyleBase<SHAPE>),
            new PropertyMetadata (0.0, new PropertyChangedCallback (OnAngleChanged)));

        internal static void OnAngleChanged (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> t = (PointShapeStyleBase<SHAPE>) sender;
            double v_old = t.m_dAngle;
            double v_new = (double) e.NewValue;

            if (v_old == v_new)
                return;


            // Stored as given in degrees, with no wrapping or range check, so 370 stays 370.
            t.m_dAngle = v_new;
            t.NotifyChanged (0u, null);
        }

        #endregion


        #region LinearGradientDirection 5882

        /// <summary>
        /// LinearGradientDirection Dependency Property.
        /// </summary>
        public static readonly DependencyProperty LinearGradientDirectionProperty = DependencyProperty.Register (
            nameof (LinearGradientDirection),
            typeof (Direction),
            typeof (PointShapeStyleBase<SHAPE>),
            new PropertyMetadata (Direction.Down, new PropertyChangedCallback (OnLinearGradientDirectionChanged)));

        internal static void OnLinearGradientDirectionChanged (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> t = (PointShapeStyleBase<SHAPE>) sender;
            Direction v_old = t.m_enumLinearGradientDirection;
            Direction v_new = (Direction) e.NewValue;

            if (v_old == v_new)
                return;


            // Stored directly; no other field depends on the gradient direction.
            t.m_enumLinearGradientDirection = v_new;
            t.NotifyChanged (0u, null);
        }

        #endregion


        #region GradientFill 5842

        /// <summary>
        /// GradientFill Dependency Property.
        /// </summary>
        public static readonly DependencyProperty GradientFillProperty = DependencyProperty.Register (
            nameof (GradientFill),
            typeof (GradientFillPoint),
            typeof (PointShapeStyleBase<SHAPE>),
            new PropertyMetadata (GradientFillPoint.Edge, new PropertyChangedCallback (OnGradientFillChanged)));

        internal static void OnGradientFillChanged (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> t = (PointShapeStyleBase<SHAPE>) sender;
            GradientFillPoint v_old = t.m_enumGradientFill;
            GradientFillPoint v_new = (GradientFillPoint) e.NewValue;

            if (v_old == v_new)
                return;


            // Stored directly, like the direction, with no effect on size or bitmap state.
            t.m_enumGradientFill = v_new;
            t.NotifyChanged (0u, null);
        }

        #endregion


        #region BorderWidth 5797

        /// <summary>
        /// BorderWidth Dependency Property.
        /// </summary>
        public static readonly DependencyProperty BorderWidthProperty = RegisterProperty<double, PointShapeStyleBase<SHAPE>> (
            nameof (BorderWidth),
            0.0,
            new PropertyChangedCallback (OnBorderWidthChanged),
            CoerceBorderWidth,
            null);

        /// <summary>
        /// The value reaching this callback has already passed CoerceBorderWidth, so it is never
        /// below zero.
        /// </summary>
        internal static void OnBorderWidthChanged (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> t = (PointShapeStyleBase<SHAPE>) sender;
            double v_old = t.m_dBorderWidth;
            double v_new = (double) e.NewValue;

            if (v_old == v_new)
                return;


            t.m_dBorderWidth = v_new;
            t.NotifyChanged (0u, null);
        }

        /// <summary>
        /// Clamps negative widths to zero, so -2 becomes 0 and 3 stays 3. A NaN fails the "&lt; 0"
        /// test and passes through unchanged.
        /// </summary>
        internal static object CoerceBorderWidth (DependencyObject sender, object o)
        {
            double v = (double) o;
            if (v < 0)
                v = 0;

            return v;
        }

        #endregion


        #region BodyThickness 5801

        /// <summary>
        /// BodyThickness Dependency Property.
        /// </summary>
        public static readonly DependencyProperty BodyThicknessProperty = RegisterProperty<double, PointShapeStyleBase<SHAPE>> (
            nameof (BodyThickness),
            1.0,
            new PropertyChangedCallback (OnBodyThicknessChanged),
            CoerceBodyThickness,
            null);

        internal static void OnBodyThicknessChanged (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> t = (PointShapeStyleBase<SHAPE>) sender;
            double v_old = t.m_dBodyThickness;
            double v_new = (double) e.NewValue;

            if (v_old == v_new)
                return;


            // The value has passed CoerceBodyThickness, so the mirror never holds a negative
            // thickness.
            t.m_dBodyThickness = v_new;
            t.NotifyChanged (0u, null);
        }

        /// <summary>
        /// Same clamp as CoerceBorderWidth: -0.5 becomes 0, and any value of zero or more is kept.
        /// </summary>
        internal static object CoerceBodyThickness (DependencyObject sender, object o)
        {
            double v = (double) o;
            if (v < 0)
                v = 0;

            return v;
        }

        #endregion


        #region BorderColor 5819

        /// <summary>
        /// BorderColor Dependency Property.
        /// </summary>
        public static readonly DependencyProperty BorderColorProperty = DependencyProperty.Register (
            nameof (BorderColor),
            typeof (Color),
            typeof (PointShapeStyleBase<SHAPE>),
            new PropertyMetadata (Color.FromArgb (128, 0, 0, 0), new PropertyChangedCallback (OnBorderColorChanged)));

        internal static void OnBorderColorChanged (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> t = (PointShapeStyleBase<SHAPE>) sender;
            // The default half-transparent black matches the m_colorBorder initializer, so after
            // SetUIColors the mirror equals the property default.
            Color v_old = t.m_colorBorderUI;
            Color v_new = (Color) e.NewValue;

            if (v_old == v_new)
                return;


            // Updates both border color fields together, the WPF Color and the ColorRD used for
            // rendering.
            ChartTools.SetColor (ref t.m_colorBorderUI, v_new, ref t.m_colorBorder);
            t.NotifyChanged (0u, null);
        }

        #endregion


        #region BitmapImage 5775

        /// <summary>
        /// BitmapImage Dependency Property.
        /// </summary>
        public static readonly DependencyProperty BitmapImageProperty = DependencyProperty.Register (
            nameof (BitmapImage),
            typeof (BitmapFrame),
            typeof (PointShapeStyleBase<SHAPE>),
            new PropertyMetadata (null, new PropertyChangedCallback (OnBitmapImageChanged)));

        internal static void OnBitmapImageChanged (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> t = (PointShapeStyleBase<SHAPE>) sender;
            BitmapFrame v_old = t.m_bitmapImage;
            BitmapFrame v_new = (BitmapFrame) e.NewValue;

            // Setting the same BitmapFrame instance again returns here, so its resources are not
            // released and rebuilt.
            if (v_old == v_new)
                return;


            t.m_bitmapImage = v_new;
            // SetBitmap releases the old resource handles, builds a new bitmap reader, reads its
            // pixel size and, for a bitmap shape with UseImageSize on, pushes that size into Width
            // and Height.
            t.SetBitmap (v_new);
            t.NotifyChanged (32u, null);
        }

        #endregion


        #region BitmapAlphaLevel 5779

        /// <summary>
        /// BitmapAlphaLevel Dependency Property.
        /// </summary>
        public static readonly DependencyProperty BitmapAlphaLevelProperty = DependencyProperty.Register (
            nameof (BitmapAlphaLevel),
            typeof (int),
            typeof (PointShapeStyleBase<SHAPE>),
            new PropertyMetadata (255, new PropertyChangedCallback (OnBitmapAlphaLevelChanged)));

        internal static void OnBitmapAlphaLevelChanged (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> t = (PointShapeStyleBase<SHAPE>) sender;
            // No coercion is registered for this property, so any int, even one outside 0 to 255,
            // is stored as it comes.
            int iOld = t.m_iBitmapAlphaLevel;
            int iNew = (int) e.NewValue;

            if (iOld == iNew)
                return;


            // After storing the new level, the first bitmap resource is released when one exists,
            // so it has to be created again and pick up the new alpha; the second resource handle
            // is left as it is.
            t.m_iBitmapAlphaLevel = iNew;

            // Reset bitmap resource.
            if (0 <= t.m_iBitmapResource)
                ExtensionsClass.ReleaseResource (t.m_renderEngine, ref t.m_iBitmapResource);

            t.NotifyChanged (0u, null);
        }

        #endregion


        #region BitmapImageTintColor 5986

        /// <summary>
        /// BitmapImageTintColor Dependency Property.
        /// </summary>
        public static readonly DependencyProperty BitmapImageTintColorProperty = DependencyProperty.Register (
             nameof (BitmapImageTintColor),
             typeof (Color),
             typeof (PointShapeStyleBase<SHAPE>),
             new PropertyMetadata (Colors.White, new PropertyChangedCallback (OnBitmapImageTintColorChanged)));

        internal static void OnBitmapImageTintColorChanged (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> t = (PointShapeStyleBase<SHAPE>) sender;
            // Default is White, which the property description says displays the bitmap unchanged.
            Color v_old = t.m_colorBitmapImageTintUI;
            Color v_new = (Color) e.NewValue;

            if (v_old == v_new)
                return;


            // Updates the tint pair, the WPF Color and the ColorRD read by rendering.
            ChartTools.SetColor (ref t.m_colorBitmapImageTintUI, v_new, ref t.m_colorBitmapImageTint);
            t.NotifyChanged (0u, null);
        }

        #endregion


        #region UseImageSize 6013

        /// <summary>
        /// UseImageSize Dependency Property.
        /// </summary>
        public static readonly DependencyProperty UseImageSizeProperty = DependencyProperty.Register (
            nameof (UseImageSize),
            typeof (bool),
            typeof (PointShapeStyleBase<SHAPE>),
            new PropertyMetadata (true, new PropertyChangedCallback (OnUseImageSizeChanged)));

        internal static void OnUseImageSizeChanged (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> t = (PointShapeStyleBase<SHAPE>) sender;
            // The comparison reads m_bUseImageSize, which SetUseImageSize writes, so the mirror
            // and the property stay equal after each change.
            bool vOld = t.m_bUseImageSize;
            bool vNew = (bool) e.NewValue;

            if (vOld == vNew)
                return;


            // SetUseImageSize stores the flag and picks the image pixel size or the remembered
            // user size; it changes only the internal m_dWidth and m_dHeight.
            t.SetUseImageSize (vNew);
            t.NotifyChanged (0u, null);
        }

        #endregion


        #region Antialiasing 5952

        /// <summary>
        /// Antialiasing Dependency Property.
        /// </summary>
        public static readonly DependencyProperty AntialiasingProperty = DependencyProperty.Register (
            nameof (Antialiasing),
            typeof (bool),
            typeof (PointShapeStyleBase<SHAPE>),
            new PropertyMetadata (true, new PropertyChangedCallback (OnAntialiasingChanged)));

        internal static void OnAntialiasingChanged (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PointShapeStyleBase<SHAPE> t = (PointShapeStyleBase<SHAPE>) sender;
            bool vOld = t.m_bAntialiasing;
            bool vNew = (bool) e.NewValue;

            if (vOld == vNew)
                return;


            // Stored directly, with no other state affected.
            t.m_bAntialiasing = vNew;
            t.NotifyChanged (0u, null);
        }

        #endregion


        #region Shape 5971

        /// <summary>
        /// Shape Dependency Property.
        /// </summary>
        public static readonly DependencyProperty ShapeProperty = DependencyProperty.Register (
            nameof (Shape),
            typeof (SHAPE),
            typeof (PointShapeStyleBase<SHAPE>));

        /// <summary>
        /// Switches the size to fit the new shape: image size for a bitmap shape, or the user size
        /// otherwise. Afterwards, unless the image size applies, StoreOrRestoreSize(true) copies the
        /// remembered size back into the current size.
        /// </summary>
        internal static void OnShapeChanged (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // SHAPE is an unconstrained generic, so the cast unboxes e.NewValue to whatever enum
            // the closed type uses.
            PointShapeStyleBase<SHAPE> t = (PointShapeStyleBase<SHAPE>) sender;
            SHAPE v_old = t.m_enumShape;
            SHAPE v_new = (SHAPE) e.NewValue;

            // EqualityComparer is needed because == is not available on an unconstrained type
            // parameter; equal shapes return with no size change and no notification.
            if (EqualityComparer<SHAPE>.Default.Equals (v_old, v_new))
                return;


            t.SetShape (v_new);
            // This covers a bitmap shape with UseImageSize on but no image: SetShape leaves the
            // size untouched in that case, and this call brings back the user size, for example 5
            // by 5.
            if (!(t.IsBitmapShape (v_new) && t.m_bUseImageSize && null != t.m_bitmapImage))
                t.StoreOrRestoreSize (true);

            t.NotifyChanged (0u, null);
        }

        #endregion

        #endregion

        #region Dependency properties

        /// <summary>
        /// Gets or sets width. This is a dependency property.
        /// </summary>
        [Description ("Gets or sets width. This is a dependency property.")]
        [DefaultValue (typeof (double), "5")]
        public double Width
        {
            // The CLR wrappers go through GetValue and SetValue, so coercion, bindings and the
            // change callbacks above all apply; code that needs the value cheaply reads the m_
            // mirrors instead.
            get { return (double) GetValue (WidthProperty); }
            // Assigning a value equal to the current effective value raises no callback, so no
            // notification follows.
            set { SetValue (WidthProperty, value); }
        }


        /// <summary>
        /// Gets or sets height. This is a dependency property.
        /// </summary>
        [Description ("Gets or sets height. This is a dependency property.")]
        [DefaultValue (typeof (double), "5")]
        public double Height
        {
            // Reads the dependency property; it can differ from m_dHeight after SetUseImageSize or
            // SetShape, which change only the mirror.
            get { return (double) GetValue (HeightProperty); }
            set { SetValue (HeightProperty, value); }
        }


        /// <summary>
        /// Gets or sets color 1. This is a dependency property.
        /// </summary>
        [Description ("Gets or sets color 1. This is a dependency property.")]
        [DefaultValue (typeof (Color), "White")]
        public Color Color1
        {
            get { return (Color) GetValue (Color1Property); }
            set { SetValue (Color1Property, value); }
        }


        /// <summary>
        /// Gets or sets color 2. This is a dependency property.
        /// </summary>
        [Description ("Gets or sets color 2. This is a dependency property.")]
        [DefaultValue (typeof (Color), "Gray")]
        public Color Color2
        {
            get { return (Color) GetValue (Color2Property); }
            set { SetValue (Color2Property, value); }
        }


        /// <summary>
        /// Gets or sets color 3. Not used in all shapes. This is a dependency property. Not used in all shapes.
        /// </summary>
        [Description ("Gets or sets color 3. Not used in all shapes. This is a dependency property. Not used in all shapes.")]
        [DefaultValue (typeof (Color), "Black")]
        public Color Color3
        {
            get { return (Color) GetValue (Color3Property); }
            set { SetValue (Color3Property, value); }
        }


        /// <summary>
        /// Gets or sets point rotation angle in degrees. This is a dependency property.
        /// </summary>
        [Description ("Gets or sets point rotation angle in degrees. This is a dependency property.")]
        [DefaultValue (typeof (double), "0")]
        public double Angle
        {
            get { return (double) GetValue (AngleProperty); }
            set { SetValue (AngleProperty, value); }
        }


        /// <summary>
        /// Gets or sets gradient direction. This is a dependency property.
        /// </summary>
        [Description ("Gets or sets gradient direction. This is a dependency property.")]
        [DefaultValue (Direction.Down)]
        public Direction LinearGradientDirection
        {
            get { return (Direction) GetValue (LinearGradientDirectionProperty); }
            set { SetValue (LinearGradientDirectionProperty, value); }
        }


        /// <summary>
        /// Gets or sets gradient fill. This is a dependency property.
        /// </summary>
        [Description ("Gets or sets gradient fill. This is a dependency property.")]
        [DefaultValue (GradientFillPoint.Edge)]
        public GradientFillPoint GradientFill
        {
            get { return (GradientFillPoint) GetValue (GradientFillProperty); }
            set { SetValue (GradientFillProperty, value); }
        }


        /// <summary>
        /// Gets or sets border width. This is a dependency property.
        /// </summary>
        [Description ("Gets or sets border width. This is a dependency property.")]
        [DefaultValue (typeof (double), "0")]
        public double BorderWidth
        {
            // Always zero or more, because CoerceBorderWidth runs before the value is stored.
            get { return (double) GetValue (BorderWidthProperty); }
            set { SetValue (BorderWidthProperty, value); }
        }


        /// <summary>
        /// Gets or sets body thickness. This is a dependency property.
        /// </summary>
        [Description ("Gets or sets body thickness. This is a dependency property.")]
        [DefaultValue (typeof (double), "1")]
        public double BodyThickness
        {
            // Always zero or more, because CoerceBodyThickness runs before the value is stored.
            get { return (double) GetValue (BodyThicknessProperty); }
            set { SetValue (BodyThicknessProperty, value); }
        }


        /// <summary>
        /// Gets or sets border color. This is a dependency property.
        /// </summary>
        [Description ("Gets or sets border color. This is a dependency property.")]
        public Color BorderColor
        {
            get { return (Color) GetValue (BorderColorProperty); }
            set { SetValue (BorderColorProperty, value); }
        }


        /// <summary>
        /// Gets or sets bitmap image, which is used when Shape is set to 'Bitmap'. This is a dependency property.
        /// </summary>
        [Description ("Gets or sets bitmap image, which is used when Shape is set to 'Bitmap'. This is a dependency property.")]
        public BitmapFrame BitmapImage
        {
            // Reads the dependency property; SetUp assigns m_bitmapImage directly without pushing
            // it here.
            get { return (BitmapFrame) GetValue (BitmapImageProperty); }
            set { SetValue (BitmapImageProperty, value); }
        }


        /// <summary>
        /// Gets or sets bitmap alpha level. This is a dependency property.
        /// </summary>
        [Description ("Gets or sets bitmap alpha level. This is a dependency property.")]
        [DefaultValue (typeof (int), "255")]
        public int BitmapAlphaLevel
        {
            // No coercion is registered, so this returns exactly the int that was set.
            get { return (int) GetValue (BitmapAlphaLevelProperty); }
            set { SetValue (BitmapAlphaLevelProperty, value); }
        }


        /// <summary>
        /// Gets or sets bitmap image tint color. Keep it White to display it normally. This is a dependency property.
        /// </summary>
        [Description ("Gets or sets bitmap image tint color. Keep it White to display it normally. This is a dependency property.")]
        [DefaultValue (typeof (Color), "White")]
        public Color BitmapImageTintColor
        {
            get { return (Color) GetValue (BitmapImageTintColorProperty); }
            set { SetValue (BitmapImageTintColorProperty, value); }
        }


        /// <summary>
        /// Gets or sets if sets Width and Height properties from bitmap image dimensions. This is a dependency property.
        /// </summary>
        [Description ("Gets or sets if sets Width and Height properties from bitmap image dimensions. This is a dependency property.")]
        [DefaultValue (true)]
        public bool UseImageSize
        {
            get { return (bool) GetValue (UseImageSizeProperty); }
            set { SetValue (UseImageSizeProperty, value); }
        }


        /// <summary>
        /// Gets or sets if point is anti-aliased. This is a dependency property.
        /// </summary>
        [Description ("Gets or sets if point is anti-aliased. This is a dependency property.")]
        [DefaultValue (true)]
        public bool Antialiasing
        {
            get { return (bool) GetValue (AntialiasingProperty); }
            set { SetValue (AntialiasingProperty, value); }
        }


        /// <summary>
        /// Gets or sets shape. Some fill options are not used on every shape kind. This is a dependency property.
        /// </summary>
        [Description ("Gets or sets shape. Some fill options are not used on every shape kind. This is a dependency property.")]
        public SHAPE Shape
        {
            // For an enum SHAPE the default is the member with value 0, because the registration
            // gives no default metadata.
            get { return (SHAPE) GetValue (ShapeProperty); }
            set { SetValue (ShapeProperty, value); }
        }

        #endregion


        #region Instance fields

        /// <summary>
        /// This is index of this object from throughout the current process run.
        /// </summary>
        internal int m_iItemIndex;

        /// <summary>
        /// Current width.
        /// </summary>
        internal double m_dWidth = 5;

        /// <summary>
        /// Width set by the user, restored when the image size is not used.
        /// </summary>
        internal double m_dSettedWidth = 5;

        /// <summary>
        /// Current height.
        /// </summary>
        internal double m_dHeight = 5;

        /// <summary>
        /// Height set by the user, restored when the image size is not used.
        /// </summary>
        internal double m_dSettedHeight = 5;

        /// <summary>
        /// These UI mirrors start as default(Color) and are filled from the ColorRD fields by
        /// SetUIColors in the constructors, and by SetUp, before any callback compares against
        /// them.
        /// </summary>
        internal Color m_color1UI;
        internal Color m_color2UI;
        internal Color m_color3UI;

        /// <summary>
        /// Holds degrees exactly as set through the Angle property or SetUp.
        /// </summary>
        internal double m_dAngle;
        internal Direction m_enumLinearGradientDirection = Direction.Down;

        internal GradientFillPoint m_enumGradientFill = GradientFillPoint.Edge;

        internal double m_dBorderWidth;
        internal Color m_colorBorderUI;
        internal double m_dBodyThickness = 1;

        /// <summary>
        /// Set both by the BitmapImage callback and by SetBitmap; SetUp assigns it without building
        /// m_bitmapData.
        /// </summary>
        internal BitmapFrame m_bitmapImage;

        /// <summary>
        /// Starts at 255, matching the property default, so the first change is compared against
        /// the right old value.
        /// </summary>
        internal int m_iBitmapAlphaLevel = 255;
        internal Color m_colorBitmapImageTintUI;
        /// <summary>
        /// Read by SetShape, SetBitmap and OnShapeChanged to decide whether the bitmap's pixel size
        /// replaces the user size.
        /// </summary>
        internal bool m_bUseImageSize = true;

        internal bool m_bAntialiasing = true;

        /// <summary>
        /// Updated by SetShape and SetUp, and read by IsBitmapShape wherever the image-size rule is
        /// checked.
        /// </summary>
        internal SHAPE m_enumShape;

        #endregion


        #region Variables not to be serialized

        /// <summary>
        /// Border color.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorBorder = ColorRD.FromArgb (128, ColorRD.Black);

        /// <summary>
        /// Color for Shape.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_color1 = ColorRD.White;

        /// <summary>
        /// Color for Shape.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_color2 = ColorRD.Gray;

        /// <summary>
        /// Color for Shape.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_color3 = ColorRD.Black;

        /// <summary>
        /// Color tint for bitmap.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorBitmapImageTint = ColorRD.White;

        /// <summary>
        /// True if bitmap resources are released when the bitmap is reset.
        /// </summary>
        [NonSerialized]
        internal bool m_bReleaseBitmapResources = true;

        /// <summary>
        /// Bitmap resource. -1 if not created.
        /// </summary>
        [NonSerialized]
        internal int m_iBitmapResource = -1;

        /// <summary>
        /// Second bitmap resource. -1 if not created.
        /// </summary>
        [NonSerialized]
        internal int m_iSecondBitmapResource = -1;

        /// <summary>
        /// Pixel width of the current bitmap; SetUp reads it from PixelWidth and SetBitmap from the
        /// reader's size, and SetShape and SetUseImageSize copy it into m_dWidth.
        /// </summary>
        [NonSerialized]
        internal int m_iBitmapWidth;
        /// <summary>
        /// Pixel height counterpart of m_iBitmapWidth, copied into m_dHeight under the same
        /// conditions.
        /// </summary>
        [NonSerialized]
        internal int m_iBitmapHeight;
       
        /// <summary>
        /// The bitmap (image).
        /// </summary>
        [NonSerialized]
        internal IBitmapData m_bitmapData;

        #endregion


        #region Constructors

        /// <summary>
        /// Instantiates the object of PointShapeStyle class.
        /// </summary>
        public PointShapeStyleBase ()
            : this (owner: null)
        { }


        /// <summary>
        /// Instantiates the object of PointShapeStyle class.
        /// </summary>
        public PointShapeStyleBase (IChartNode owner)
            : base (owner)
        {
            // Field initializers have already run, so this converts the ColorRD defaults into the
            // UI mirrors, making them match the dependency property defaults.
            SetUIColors ();
            // Post-increment: the first instance of a closed type gets 0 and the counter moves to
            // 1.
            m_iItemIndex = m_iItemCount++;
        }

        #endregion


        #region Method: SetUp

        /// <summary>
        /// Sets up empty object.
        /// </summary>
        internal void SetUp (SHAPE shape, ColorRD color1, ColorRD color2, ColorRD color3, ColorRD borderColor,
                            double width, double height, double borderWidth, double angle,
                            double bodyThickness, GradientFillPoint gradientFill, Direction linearGradientDirection, BitmapFrame bitmapImage)
        {
            // Fields are written first and the dependency properties are pushed afterwards, so
            // each change callback sees a mirror that already equals its new value and returns
            // early.
            m_enumShape = shape;
            m_color1 = color1;
            m_color2 = color2;
            m_color3 = color3;
            m_dWidth = width;
            m_dHeight = height;
            // Records the given width and height as the user size, so later shape or UseImageSize
            // changes restore these numbers.
            StoreOrRestoreSize (false);
            m_dAngle = angle;
            m_dBodyThickness = bodyThickness;
            m_enumGradientFill = gradientFill;
            m_enumLinearGradientDirection = linearGradientDirection;

            m_colorBorder = borderColor;
            m_dBorderWidth = borderWidth;

            // Must follow the ColorRD assignments above; run earlier, it would fill the UI mirrors
            // from the previous colors.
            SetUIColors (); 

            m_bitmapImage = bitmapImage;

            // With a null image the previous pixel size stays in m_iBitmapWidth and
            // m_iBitmapHeight.
            if (null != m_bitmapImage)
            {
                m_iBitmapWidth = m_bitmapImage.PixelWidth;
                m_iBitmapHeight = m_bitmapImage.PixelHeight;
            }


            // SetCurrentValue changes each property's value without replacing an existing binding.
            // Example: width 8 makes m_dWidth 8, the push raises OnWidthChanged with 8 == 8, it
            // returns, and m_dSettedWidth keeps the 8 recorded above.
            SetCurrentValue (ShapeProperty, m_enumShape);

            SetCurrentValue (Color1Property, m_color1UI);
            SetCurrentValue (Color2Property, m_color2UI);
            SetCurrentValue (Color3Property, m_color3UI);

            SetCurrentValue (WidthProperty, m_dWidth);
            SetCurrentValue (HeightProperty, m_dHeight);

            SetCurrentValue (AngleProperty, m_dAngle);

            SetCurrentValue (GradientFillProperty, m_enumGradientFill);
            SetCurrentValue (LinearGradientDirectionProperty, m_enumLinearGradientDirection);

            SetCurrentValue (BorderColorProperty, m_colorBorderUI);
            // The tint mirror is not set from the arguments, so this pushes the current tint,
            // White unless it was changed earlier.
            SetCurrentValue (BitmapImageTintColorProperty, m_colorBitmapImageTintUI);
            // The value passes CoerceBorderWidth, so a negative argument ends up as 0 in the
            // property, while the mirror keeps the raw value because the callback returns early
            // only when they are equal.
            SetCurrentValue (BorderWidthProperty, m_dBorderWidth);
            SetCurrentValue (BodyThicknessProperty, m_dBodyThickness);
        }

        #endregion


        #region Method: SetUIColors

        /// <summary>
        /// Sets up ...UI fields from non-UI fields.
        /// </summary>
        private void SetUIColors ()
        {
            // Converts each rendering ColorRD into its WPF Color mirror; the constructors and
            // SetUp use it after the ColorRD fields are final.
            m_color1UI = m_color1.ToMedia ();
            m_color2UI = m_color2.ToMedia ();
            m_color3UI = m_color3.ToMedia ();
            m_colorBitmapImageTintUI = m_colorBitmapImageTint.ToMedia ();
            m_colorBorderUI = m_colorBorder.ToMedia ();
        }

        #endregion


        #region Method: SetRDColors

        /// <summary>
        /// Sets up non-UI fields from ...UI fields.
        /// </summary>
        internal void SetRDColors ()
        {
            // The reverse direction: rebuilds every ColorRD from its WPF mirror, for callers that
            // filled the UI fields directly.
            m_color1 = m_color1UI.ToRD ();
            m_color2 = m_color2UI.ToRD ();
            m_color3 = m_color3UI.ToRD ();
            m_colorBitmapImageTint = m_colorBitmapImageTintUI.ToRD ();
            m_colorBorder = m_colorBorderUI.ToRD ();
        }

        #endregion


        #region Method: StoreOrRestoreSize

        /// <summary>
        /// Set up .m_dWidth and .m_dHeight.
        /// </summary>
        internal void StoreOrRestoreSize (bool restore = false)
        {
            // restore true copies the remembered user size into the current size, and false
            // records the current size as the user size. Example: current 32 by 32 with remembered
            // 5 by 5 becomes 5 by 5 on restore.
            if (restore)
            {
                // Set
                m_dWidth = m_dSettedWidth;
                m_dHeight = m_dSettedHeight;
            }
            else
            {
                // Save values for later.
                m_dSettedHeight = m_dHeight;
                m_dSettedWidth = m_dWidth;
            }
        }

        #endregion


        #region Method: IsBitmapShape

        private bool IsBitmapShape (SHAPE shape)
        {
            // The generic argument is compared at run time; only the Shape and
            // SeriesMarkerPointShape enums are recognized.
            if (typeof (SHAPE) == typeof (Shape))
            {
                // Enum.ToObject turns the generic value into the concrete enum so it can be
                // compared with its Bitmap member.
                return (Shape) Enum.ToObject (typeof (Shape), shape) == Arction.Wpf.ChartingMVVM.Shape.Bitmap;
            }
            else if (typeof (SHAPE) == typeof (SeriesMarkerPointShape))
            {
                return (SeriesMarkerPointShape) Enum.ToObject (typeof (SeriesMarkerPointShape), shape) == SeriesMarkerPointShape.Bitmap;
            }

            // Any other SHAPE type counts as non-bitmap, so image-size rules never apply to it and
            // size changes fall back to the user size.
            return false;
        }

        #endregion


        #region Method: SetShape

        /// <summary>
        /// Sets shape.
        /// </summary>
        internal void SetShape (SHAPE shape)
        {
            // Stored before the check, because IsBitmapShape below reads the new shape.
            m_enumShape = shape;

            // The image size wins only for a bitmap shape with UseImageSize on.
            if (IsBitmapShape (m_enumShape) && m_bUseImageSize)
            {
                // With no image the current size is left as it is; OnShapeChanged then restores
                // the user size for that case.
                if (null != m_bitmapImage)
                {
                    // Pixel counts become the point size, so a 24 by 16 image gives a width of 24
                    // and a height of 16.
                    m_dHeight = m_iBitmapHeight;
                    m_dWidth = m_iBitmapWidth;
                }
            }
            else
            {
                // Any non-bitmap shape, or UseImageSize off, brings back the remembered user size.
                StoreOrRestoreSize (restore: true);
            }
        }

        #endregion


        #region Method: SetBitmap

        /// <summary>
        /// Sets bitmap.
        /// </summary>
        internal bool SetBitmap (BitmapFrame source)
        {
            // Stored before the release, so the field already holds the new frame (or null) while
            // old handles are freed.
            m_bitmapImage = source;
            // Handles built from the previous image are freed so they cannot be drawn with the new
            // one; the release happens only when m_bReleaseBitmapResources is true.
            ReleaseBitmapResources ();

            // Only a non-null frame gets a reader; a null frame clears m_bitmapData in the else
            // branch.
            if (null != m_bitmapImage)
            {
                // Bitmap (image) reader.
                m_bitmapData = new BitmapDataBitmapImage (m_bitmapImage);
                
                // Get size.
                SizeFloat size = m_bitmapData.GetSize ();
               
                // The cast truncates, so a reported width of 31.7 becomes 31.
                m_iBitmapWidth = (int) size.Width;
                m_iBitmapHeight = (int) size.Height;

                // The same image-size rule as SetShape: only a bitmap shape with UseImageSize on
                // takes the pixel size.
                if (IsBitmapShape (m_enumShape) && m_bUseImageSize)
                {
                    m_dWidth = m_iBitmapWidth;
                    m_dHeight = m_iBitmapHeight;

                    // The mirrors are set first, so the Height and Width callbacks raised by these
                    // pushes see equal values and return, leaving the remembered user size intact.
                    SetCurrentValue (HeightProperty, m_dHeight);
                    SetCurrentValue (WidthProperty, m_dWidth);
                }
            }
            else
            {
                m_bitmapData = null;
            }

            // True when a reader was created, which here is whenever the frame was not null.
            return null != m_bitmapData;
        }

        #endregion


        #region Method: ReleaseBitmapResources

        /// <summary>
        /// Deletes bitmap resources (called by for example clone this).
        /// </summary>
        internal void ReleaseBitmapResources ()
        {
            // When m_bReleaseBitmapResources is false, nothing is released and both handles keep
            // their values.
            if (m_bReleaseBitmapResources)
            {
                // A handle of 0 or more marks a created resource; it is passed by ref so the
                // helper can update the stored value.
                if (0 <= m_iBitmapResource)
                    ExtensionsClass.ReleaseResource (m_renderEngine, ref m_iBitmapResource);
                // The second handle is checked and released on its own, so either one can exist
                // without the other.
                if (0 <= m_iSecondBitmapResource)
                    ExtensionsClass.ReleaseResource (m_renderEngine, ref m_iSecondBitmapResource);
            }
        }

        #endregion


        #region Method: SetUseImageSize

        /// <summary>
        /// Sets and checks UseBitmapSize variable. Also updates user-interface.
        /// </summary>
        internal void SetUseImageSize (bool source)
        {
            // Stored before branching, so later shape and bitmap changes see the new flag.
            m_bUseImageSize = source;

            if (null != m_bitmapImage)
            {
                // Pixel size applies only when the flag is on, an image exists, and the shape is a
                // bitmap shape.
                if (source && IsBitmapShape (m_enumShape))
                {
                    m_dHeight = m_iBitmapHeight;
                    m_dWidth = m_iBitmapWidth;
                }
                else
                {
                    // Flag off, or a non-bitmap shape: the remembered user size comes back.
                    StoreOrRestoreSize (restore: true);
                }
            }
            else
            {
                // With no image there is no pixel size to use, so the user size is restored
                // whatever the flag.
                StoreOrRestoreSize (restore: true);
            }
        }

        #endregion


        #region Method: Dispose

        /// <summary>
        /// Sets the resources for garbage collection.
        /// </summary>
        /// <param name="disposing">If disposing its true, if destroying false.</param>
        protected override void Dispose (bool disposing)
        {
            // Render-engine resources are released only on an explicit dispose, and even then only
            // when m_bReleaseBitmapResources is true.
            if (disposing)
            {
                // Reset resource.
                ReleaseBitmapResources ();
            }

            // Cleared in both cases; with the handles at -1, a later ReleaseBitmapResources call
            // finds nothing to release.
            m_bitmapImage = null;
            m_iBitmapResource = -1;
            m_iSecondBitmapResource = -1;
            m_bitmapData = null;

            // Base.
            base.Dispose (disposing);
        }

        #endregion


        #region Method: OnDeserialized

        /// <summary>
        /// Additional deserialization for this object.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized (StreamingContext context)
        {
            // Reset non-UI variables from UI variables.
            m_colorBorder = m_colorBorderUI.ToRD ();

            // Fields marked NonSerialized come back as defaults, so the rendering colors are
            // rebuilt from the serialized UI colors.
            m_color1 = m_color1UI.ToRD ();
            m_color2 = m_color2UI.ToRD ();
            m_color3 = m_color3UI.ToRD ();
            m_colorBitmapImageTint = m_colorBitmapImageTintUI.ToRD ();

            // Force full redraw.
            m_bReleaseBitmapResources = true;
            // After deserialization these handles would read 0, which passes the "0 <=" checks, so
            // they are set to -1 to mark that nothing has been created yet.
            m_iBitmapResource = -1;
            m_iSecondBitmapResource = -1;
        }

        #endregion


        #region Method: ToString

        public override string ToString ()
        {
            // Every instance returns an empty string.
            return "";
        }

        #endregion


        #region Constructor with values

        /// <summary>
        /// Instantiates the object of PointShapeStyle class with given values for its' internal variables.
        /// </summary>
        public PointShapeStyleBase (IChartNode owner, SHAPE shape, Color color1, Color color2, Color color3, Color borderColor,
                              double width, double height, double borderWidth, double angle,
                              double bodyThickness, GradientFillPoint gradientFill, Direction linearGradientDirection, BitmapFrame bitmapImage)
            : base (owner)
        {
            // The WPF colors are converted to ColorRD before SetUp, which then rebuilds the UI
            // mirrors from them. This constructor chains to base(owner) rather than this(owner),
            // so SetUp is what fills the colors and sizes.
            SetUp (shape, color1.ToRD (), color2.ToRD (), color3.ToRD (), borderColor.ToRD (), width, height, borderWidth, angle, bodyThickness, gradientFill, linearGradientDirection, bitmapImage);
        }

        #endregion


        #region CreateInstanceCore

        /// <summary>
        /// When implemented in a derived class, creates a new instance of the System.Windows.Freezable derived class.
        /// </summary>
        /// <returns>The new instance.</returns>
        protected override Freezable CreateInstanceCore ()
        {
            // The returned object is the blank instance that Freezable cloning fills with copied
            // property values.
            return new PointShapeStyle ();
        }

        #endregion


        #region ClonePrivates

        protected override void ClonePrivates (Freezable sourceFreezable)
        {
            // Base state is copied first, then the few fields that are not dependency properties.
            base.ClonePrivates (sourceFreezable);

            PointShapeStyle s = sourceFreezable as PointShapeStyle;

            // Only the release flag and the pixel size are copied; resource handles and bitmap
            // data are not, so the copy keeps its own initial handles and never shares render
            // resources with the source.
            m_bReleaseBitmapResources = s.m_bReleaseBitmapResources;
            m_iBitmapHeight = s.m_iBitmapHeight;
            m_iBitmapWidth = s.m_iBitmapWidth;
        }

        #endregion
    }
}
