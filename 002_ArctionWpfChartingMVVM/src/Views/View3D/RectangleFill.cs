/*
 * Holds the fill settings of a Rectangle3D: a material, an optional image with its alpha, a fill
 * layout, tile counts and a flag for drawing with the image. Each dependency property has a
 * changed callback that copies the new value into an m_ field, marks m_bDirty and invalidates.
 * Invalidate passes that dirty flag up to the owning Rectangle3D and then clears it. A GPU bitmap
 * referenced by m_iTextureIndex is released through RenderEngine when the image or alpha changes,
 * or on dispose. The Material3D is created, replaced and disposed by this object.
 */
namespace Arction.Wpf.ChartingMVVM.Views.View3D {
    /// <summary>
    /// Rectangle visual properties.
    /// </summary>
    [System.Serializable()]
    [System.ComponentModel.TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
    [System.ComponentModel.Description("Rectangle visual properties.")]
    public class RectangleFill : ChartNode {
        /// <summary>
        /// Index of the GPU bitmap in RenderEngine; -1 means none is held. Every release site
        /// checks 0 &lt;= index before calling DisposeBitmap, which takes the index by ref.
        /// </summary>
        [System.NonSerialized()]
        internal int m_iTextureIndex = -1;
        /// <summary>
        /// Pixel size of the current image, taken from PixelWidth and PixelHeight in SetImage;
        /// ClonePrivates copies both into clones.
        /// </summary>
        [System.NonSerialized()]
        internal int m_iImageWidth;
        [System.NonSerialized()]
        internal int m_iImageHeight;
        /// <summary>
        /// Starts true, so the first Invalidate with an owner marks the owner dirty. Each setter
        /// sets it, and Invalidate clears it only when an owner exists.
        /// </summary>
        [System.NonSerialized()]
        internal bool m_bDirty = true;
        /// <summary>
        /// Wraps the current image in an AXBitmapSource; it is replaced each time a non-null image
        /// is set.
        /// </summary>
        [System.NonSerialized()]
        internal Arction.RenderingDefinitions.IBitmapData m_bitmapData;
        /// <summary>
        /// These fields cache the last value each changed callback accepted. The callbacks compare
        /// against them, not against the old property value, so an unchanged value does no work.
        /// </summary>
        internal Material3D m_material;
        internal FillLayout m_enumLayout;
        /// <summary>
        /// Must match the ImageAlpha metadata default of 255. WPF does not raise the callback when
        /// a property is set to its current value, so a mismatch here would never be corrected by
        /// setting that value.
        /// </summary>
        internal int m_iImageAlpha = 255;
        internal bool m_bUseImage;
        /// <summary>
        /// Tile count defaults of 10 mirror the TileCountHeight and TileCountWidth metadata
        /// defaults, for the same reason as the alpha default.
        /// </summary>
        internal int m_iTileCountHeight = 10;
        internal int m_iTileCountWidth = 10;
        internal System.Windows.Media.Imaging.BitmapFrame m_image;

        /// <summary>
        /// Initializes a new instance of the RectangleFill class with default settings.
        /// </summary>
        public RectangleFill() : 
                base() {
            // Creates the default material at once, so Material is not null after construction.
            InitializeDefaults();
        }
        
        /// <summary>
        /// Initializes a new instance of the RectangleFill class with specific owner.
        /// </summary>
        /// <param name="owner">The owner of this object.</param>
        public RectangleFill(Rectangle3D owner) : 
                base(owner) {
            // Same setup as the parameterless constructor, but the base receives the owner that
            // Invalidate later reports to.
            InitializeDefaults();
        }
        
        /// <summary>
        /// Releases all resources used by this RectangleFill.
        /// </summary>
        /// <param name="disposing">True if the object is being disposed and not finalized.</param>
        protected override void Dispose(bool disposing) {
            // Only the disposing path releases the GPU bitmap and disposes the material. The
            // finalizer path only drops the references below.
            if (disposing) {
                if ((0 <= this.m_iTextureIndex)) {
                    this.RenderEngine.DisposeBitmap(ref this.m_iTextureIndex);
                }
                if ((this.m_material != null)) {
                    this.m_material.Dispose();
                }
            }
            // Resetting these leaves the instance looking like it holds no image, texture or
            // material, so a later release check finds nothing to free.
            this.m_image = null;
            this.m_iTextureIndex = -1;
            this.m_material = null;
            base.Dispose(disposing);
        }
        
        private void InitializeDefaults() {
            this.CreateMaterial();
        }
        
        /// <summary>
        /// Creates material for the RectangleFill
        /// </summary>
        protected virtual void CreateMaterial() {
            // The field is assigned before SetCurrentValue. When the call below raises
            // OnMaterialChanged, the field already equals the new value, so the callback returns
            // early instead of calling SetMaterial.
            this.m_material = new Material3D(this);
            this.SetCurrentValue(MaterialProperty, this.m_material);
        }
        
        /// <summary>
        /// Replaces the owned material. The previous one is disposed unless it is the same
        /// instance.
        /// </summary>
        private void SetMaterial(Material3D material) {
            if (((this.m_material != null) 
                        && (this.m_material != material))) {
                this.m_material.Dispose();
            }
            this.m_material = material;
            if ((this.m_material != null)) {
                // Attaches the new material to this fill; the method returns here for any non-null
                // value.
                this.m_material.SetOwner(this);
                return;
            }
            // For null, a fresh default material is created. CreateMaterial's SetCurrentValue runs
            // nested inside this callback and returns early, so the Material property and the
            // field both end up holding the new instance.
            this.CreateMaterial();
        }
        
        /// <summary>
        /// Called only for an image that differs from the current one. The old GPU bitmap is
        /// released unconditionally. For null, only the reference is cleared; width, height and
        /// bitmap data keep their earlier values.
        /// </summary>
        private void SetImage(System.Windows.Media.Imaging.BitmapFrame image) {
            this.m_image = image;
            if ((0 <= this.m_iTextureIndex)) {
                this.RenderEngine.DisposeBitmap(ref this.m_iTextureIndex);
            }
            if ((this.m_image != null)) {
                this.m_bitmapData = new AXBitmapSource(this.m_image);
                this.m_iImageWidth = this.m_image.PixelWidth;
                this.m_iImageHeight = this.m_image.PixelHeight;
            }
            // Set after the fields change, so the Invalidate that OnImageChanged calls next
            // reports the change to the owner.
            this.m_bDirty = true;
        }
        
        /// <summary>
        /// A change of alpha releases the GPU bitmap just as an image change does. Values are
        /// stored as given.
        /// </summary>
        private void SetImageAlpha(int alpha) {
            if ((alpha != this.m_iImageAlpha)) {
                this.m_iImageAlpha = alpha;
                if ((0 <= this.m_iTextureIndex)) {
                    this.RenderEngine.DisposeBitmap(ref this.m_iTextureIndex);
                }
                this.m_bDirty = true;
                // Unlike the other setters, this invalidates here itself, passing this as both
                // sender and event object. OnImageAlphaChanged does not invalidate again.
                this.Invalidate(this, this, 0U, "");
            }
        }
        
        /// <summary>
        /// Disposes axBitmapFrame placed in GPU. Will be recreated if needed at next Draw.
        /// </summary>
        internal void DisposeGpuBitmap() {
            // Checks RenderEngine for null before releasing, so it can be called when no render
            // engine is attached. The flags and other fields are left untouched.
            if ((this.RenderEngine != null)) {
                if ((0 <= this.m_iTextureIndex)) {
                    this.RenderEngine.DisposeBitmap(ref this.m_iTextureIndex);
                }
            }
        }
        
        /// <summary>
        /// Conversion to string format
        /// </summary>
        public override string ToString() {
            // Returns an empty string whatever the property values are.
            return "";
        }
        
        /// <summary>
        /// Overrides the base to pass this fill's dirty state up. The flag is ORed, so a clean fill
        /// never clears an owner that is already dirty. Example: own true and owner false gives
        /// owner true and own false; calling again leaves the owner true. With no owner, nothing is
        /// forwarded and m_bDirty stays set for a later call.
        /// </summary>
        internal override void Invalidate(object sender, object e, uint changes, string sPropertyName) {
            if ((this.m_owner != null)) {
                (this.m_owner as Rectangle3D).m_bDirty |= this.m_bDirty;
                // The base call happens before the flag is cleared, and this fill is passed as the
                // sender.
                base.Invalidate(this, e, changes, sPropertyName);
                this.m_bDirty = false;
            }
        }
        
        #region Property system
        
        /// <summary>
        /// Defines the dependency property for Material.
        /// </summary>
        public static readonly System.Windows.DependencyProperty MaterialProperty = System.Windows.DependencyProperty.Register(
                "Material", 
                typeof(Material3D), 
                typeof(RectangleFill), 
                new System.Windows.PropertyMetadata(null, new System.Windows.PropertyChangedCallback(OnMaterialChanged)));

        /// <summary>
        /// The equality check also absorbs the nested call made by CreateMaterial, where the field
        /// already holds the new value.
        /// </summary>
        internal static void OnMaterialChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e) {
            RectangleFill source = ((RectangleFill)(d));
            Material3D newValue = ((Material3D)(e.NewValue));
            if ((source.m_material == newValue)) {
                return;
            }
            source.SetMaterial(newValue);
            // Uses the two-argument Invalidate; SetMaterial does not touch m_bDirty.
            source.Invalidate(0, null);
        }
        
        /// <summary>
        /// Sets and retrieves Material property.
        /// </summary>
        [System.ComponentModel.Description("Series material.")]
        public Material3D Material {
            get {
                return ((Material3D)(this.GetValue(MaterialProperty)));
            }
            set {
                this.SetValue(MaterialProperty, value);
            }
        }
        
        /// <summary>
        /// Defines the dependency property for Image.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ImageProperty = System.Windows.DependencyProperty.Register(
                "Image", 
                typeof(System.Windows.Media.Imaging.BitmapFrame), 
                typeof(RectangleFill), 
                new System.Windows.PropertyMetadata(null, new System.Windows.PropertyChangedCallback(OnImageChanged)));

        /// <summary>
        /// Compares by reference with the cached image; assigning the same BitmapFrame instance
        /// again does nothing.
        /// </summary>
        internal static void OnImageChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e) {
            RectangleFill source = ((RectangleFill)(d));
            System.Windows.Media.Imaging.BitmapFrame newValue = ((System.Windows.Media.Imaging.BitmapFrame)(e.NewValue));
            if ((source.m_image == newValue)) {
                return;
            }
            // SetImage sets m_bDirty before this Invalidate, so the owner is marked dirty by this
            // call.
            source.SetImage(newValue);
            source.Invalidate(0, null);
        }
        
        /// <summary>
        /// Sets and retrieves Image property.
        /// </summary>
        [System.ComponentModel.Description("Image object.")]
        [System.ComponentModel.DefaultValue(null)]
        public System.Windows.Media.Imaging.BitmapFrame Image {
            get {
                return ((System.Windows.Media.Imaging.BitmapFrame)(this.GetValue(ImageProperty)));
            }
            set {
                this.SetValue(ImageProperty, value);
            }
        }
        
        /// <summary>
        /// Defines the dependency property for ImageAlpha.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ImageAlphaProperty = System.Windows.DependencyProperty.Register(
                "ImageAlpha", 
                typeof(int), 
                typeof(RectangleFill), 
                new System.Windows.PropertyMetadata(((int)(255)), new System.Windows.PropertyChangedCallback(OnImageAlphaChanged)));

        /// <summary>
        /// Relies on SetImageAlpha to both release the bitmap and invalidate; there is no
        /// Invalidate call here.
        /// </summary>
        internal static void OnImageAlphaChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e) {
            RectangleFill source = ((RectangleFill)(d));
            int newValue = ((int)(e.NewValue));
            if ((source.m_iImageAlpha == newValue)) {
                return;
            }
            source.SetImageAlpha(newValue);
        }
        
        /// <summary>
        /// Sets and retrieves ImageAlpha property.
        /// </summary>
        [System.ComponentModel.Description("Image alpha. 0 is transparent, 255 fully visible (opaque).")]
        [System.ComponentModel.DefaultValue(typeof(int), "255")]
        public int ImageAlpha {
            get {
                return ((int)(this.GetValue(ImageAlphaProperty)));
            }
            set {
                this.SetValue(ImageAlphaProperty, value);
            }
        }
        
        /// <summary>
        /// Defines the dependency property for Layout.
        /// </summary>
        public static readonly System.Windows.DependencyProperty LayoutProperty = System.Windows.DependencyProperty.Register(
                "Layout", 
                typeof(FillLayout), 
                typeof(RectangleFill), 
                new System.Windows.PropertyMetadata(FillLayout.Stretch, new System.Windows.PropertyChangedCallback(OnLayoutChanged)));

        /// <summary>
        /// A layout change only marks the fill dirty; the GPU bitmap is kept, unlike an image or
        /// alpha change.
        /// </summary>
        internal static void OnLayoutChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e) {
            RectangleFill source = ((RectangleFill)(d));
            FillLayout newValue = ((FillLayout)(e.NewValue));
            if ((source.m_enumLayout == newValue)) {
                return;
            }
            // The field is updated before invalidating, so anything reached through Invalidate
            // sees the new layout.
            source.m_enumLayout = newValue;
            source.m_bDirty = true;
            source.Invalidate(0, null);
        }
        
        /// <summary>
        /// Sets and retrieves Layout property.
        /// </summary>
        [System.ComponentModel.Description("Fill layout.")]
        [System.ComponentModel.DefaultValue(FillLayout.Stretch)]
        public FillLayout Layout {
            get {
                return ((FillLayout)(this.GetValue(LayoutProperty)));
            }
            set {
                this.SetValue(LayoutProperty, value);
            }
        }
        
        /// <summary>
        /// Defines the dependency property for TileCountHeight.
        /// </summary>
        public static readonly System.Windows.DependencyProperty TileCountHeightProperty = System.Windows.DependencyProperty.Register(
                "TileCountHeight", 
                typeof(int), 
                typeof(RectangleFill), 
                new System.Windows.PropertyMetadata(((int)(10)), new System.Windows.PropertyChangedCallback(OnTileCountHeightChanged)));

        /// <summary>
        /// Same dirty-and-invalidate pattern as Layout. The GPU bitmap is kept, and the value is
        /// stored without a range check.
        /// </summary>
        internal static void OnTileCountHeightChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e) {
            RectangleFill source = ((RectangleFill)(d));
            int newValue = ((int)(e.NewValue));
            if ((source.m_iTileCountHeight == newValue)) {
                return;
            }
            source.m_iTileCountHeight = newValue;
            source.m_bDirty = true;
            source.Invalidate(0, null);
        }
        
        /// <summary>
        /// Sets and retrieves TileCountHeight property.
        /// </summary>
        [System.ComponentModel.Description("Tile count on height dimension.")]
        [System.ComponentModel.DefaultValue(10)]
        public int TileCountHeight {
            get {
                return ((int)(this.GetValue(TileCountHeightProperty)));
            }
            set {
                this.SetValue(TileCountHeightProperty, value);
            }
        }
        
        /// <summary>
        /// Defines the dependency property for TileCountWidth.
        /// </summary>
        public static readonly System.Windows.DependencyProperty TileCountWidthProperty = System.Windows.DependencyProperty.Register(
                "TileCountWidth", 
                typeof(int), 
                typeof(RectangleFill), 
                new System.Windows.PropertyMetadata(((int)(10)), new System.Windows.PropertyChangedCallback(OnTileCountWidthChanged)));

        /// <summary>
        /// Mirrors OnTileCountHeightChanged for the width dimension.
        /// </summary>
        internal static void OnTileCountWidthChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e) {
            RectangleFill source = ((RectangleFill)(d));
            int newValue = ((int)(e.NewValue));
            if ((source.m_iTileCountWidth == newValue)) {
                return;
            }
            source.m_iTileCountWidth = newValue;
            source.m_bDirty = true;
            source.Invalidate(0, null);
        }
        
        /// <summary>
        /// Sets and retrieves TileCountWidth property.
        /// </summary>
        [System.ComponentModel.Description("Tile count on width dimension.")]
        [System.ComponentModel.DefaultValue(10)]
        public int TileCountWidth {
            get {
                return ((int)(this.GetValue(TileCountWidthProperty)));
            }
            set {
                this.SetValue(TileCountWidthProperty, value);
            }
        }
        
        /// <summary>
        /// Defines the dependency property for UseImage.
        /// </summary>
        public static readonly System.Windows.DependencyProperty UseImageProperty = System.Windows.DependencyProperty.Register(
                "UseImage", 
                typeof(bool), 
                typeof(RectangleFill), 
                new System.Windows.PropertyMetadata(false, new System.Windows.PropertyChangedCallback(OnUseImageChanged)));

        /// <summary>
        /// Toggling the flag keeps the GPU bitmap and the image. Only the dirty flag and an
        /// invalidation are raised.
        /// </summary>
        internal static void OnUseImageChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e) {
            RectangleFill source = ((RectangleFill)(d));
            bool newValue = ((bool)(e.NewValue));
            if ((source.m_bUseImage == newValue)) {
                return;
            }
            source.m_bUseImage = newValue;
            source.m_bDirty = true;
            source.Invalidate(0, null);
        }
        
        /// <summary>
        /// Sets and retrieves UseImage property.
        /// </summary>
        [System.ComponentModel.Description("Use Image when drawing.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool UseImage {
            get {
                return ((bool)(this.GetValue(UseImageProperty)));
            }
            set {
                this.SetValue(UseImageProperty, value);
            }
        }
        #endregion Property system
        
        #region Freezable
        
        /// <summary>When implemented in a derived class, creates a new instance of the <see cref="T:System.Windows.Freezable" /> derived class.</summary>
        /// <returns>The new instance.</returns>
        protected override System.Windows.Freezable CreateInstanceCore() {
            // Used by Freezable cloning. The new instance runs the parameterless constructor, so
            // it starts with no owner and its own fresh material.
            return new RectangleFill();
        }
        
        /// <summary>Makes the instance a modifiable clone (deep copy) of the specified <see cref="T:System.Windows.Freezable" /> using current property values.</summary>
        /// <param name="sourceFreezable">The object to clone.</param>
        protected override void ClonePrivates(System.Windows.Freezable sourceFreezable) {
            // After the base copy, only the pixel size is taken from the source. The clone keeps
            // its own texture index of -1 and m_bDirty of true, so it shares no GPU bitmap index
            // with the source.
            base.ClonePrivates(sourceFreezable);
            RectangleFill src = (sourceFreezable as RectangleFill);
            this.m_iImageWidth = src.m_iImageWidth;
            this.m_iImageHeight = src.m_iImageHeight;
        }

        #endregion Freezable
    }
}
