/*
 * Holds a volume built from stacked image slices and drives a rendering-engine volume object from
 * it. The volume can be loaded from a folder, a single slice-map image, a bitmap array or raw
 * 32-bit pixel bytes; each load that succeeds ends in LoadFromBytes, which stores the buffer and
 * its dimensions and marks the renderer copy out of date. xvrxx later creates or updates qqfsm
 * through qqfed.m_rd, pushes every transfer-function setting and rebuilds the world matrix qqfqf
 * in UpdateBounds. Property setters store the value, attach child objects with ylogk and call
 * xvryd, which sets qqfqg. Hit testing inverts qqfqf to bring a ray into model space before the
 * renderer tests it.
 */
namespace Arction.WinForms.Charting.Views.View3D {
using System;
using System.Runtime.Serialization;
using System.Drawing;
using Arction.WinForms.Charting.Axes;
using System.ComponentModel;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.TypeConverters;
using SharpDX;
using SharpDX.Direct3D11;

    /// <summary>
    /// Volume model.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Volume model.")]
    public class VolumeModel : HighlightingItemBase {
        #region --- Methods ---

        #region --- UpdateData for Composite ---

        /// <summary>
        /// Stores the new size and attaches a non-null value to this model with ylogk. A null value
        /// is replaced by the default 100×100×100 size, so this setter never leaves m_size null.
        /// The change is then reported through xvryd, which also sets qqfqg.
        /// </summary>
        void SetSize(SizeDoubleXYZ size) {
            this.m_size = size;
            if (this.m_size != null) {
                this.m_size.ylogk( this );
            } else {
                CreateDefaultSize();
            }
            this.xvryd( this, this, 0u, "" );
        }

        /// <summary>
        /// Same pattern as SetSize: a null rotation is replaced by a fresh (0, 0, 0) rotation, and
        /// the change goes through xvryd.
        /// </summary>
        void SetRotation(PointDoubleXYZ rotation) {
            this.m_rotation = rotation;
            if (this.m_rotation != null) {
                this.m_rotation.ylogk( this );
            } else {
                CreateDefaultRotation();
            }
            this.xvryd( this, this, 0u, "" );
        }

        /// <summary>
        /// Same pattern as SetSize: a null position is replaced by the default (55, 50, 50), which
        /// UpdateBounds later converts through the bound axes.
        /// </summary>
        void SetPosition(PointDoubleXYZ position) {
            this.m_position = position;
            if (this.m_position != null) {
                this.m_position.ylogk( this );
            } else {
                CreateDefaultPosition();
            }
            this.xvryd( this, this, 0u, "" );
        }
        /// <summary>
        /// Stores the binding and, when the owner is a View3D, resolves qqfpx at once. UpdateBounds
        /// then converts Position.X on the newly chosen axis without waiting for UpdateAxes.
        /// </summary>
        void SetXAxisBinding(Axis3DBinding binding) {
            this.m_xAxisBinding = binding;
            // Without a View3D owner the axis is left for UpdateAxes to pick later.
            View3D view = this.qqfec as View3D;
            // Primary selects the view's primary X axis; any other binding value selects the
            // secondary one.
            if (view != null && this.m_xAxisBinding == Axis3DBinding.Primary) {
                this.qqfpx = view.m_XAxisPrimary3D;
            } else if (view != null) {
                this.qqfpx = view.m_XAxisSecondary3D;
            }
            this.xvryd(this, this, 96u, "");
        }
        /// <summary>
        /// Y counterpart of SetXAxisBinding: any non-Primary value binds qqfpy to the view's
        /// secondary Y axis.
        /// </summary>
        void SetYAxisBinding(Axis3DBinding binding) {
            this.m_yAxisBinding = binding;
            View3D view = this.qqfec as View3D;
            if (view != null && this.m_yAxisBinding == Axis3DBinding.Primary) {
                this.qqfpy = view.m_YAxisPrimary3D;
            } else if (view != null) {
                this.qqfpy = view.m_YAxisSecondary3D;
            }
            this.xvryd(this, this, 4192u, "");
        }
        /// <summary>
        /// Z counterpart of SetXAxisBinding: any non-Primary value binds qqfpz to the view's
        /// secondary Z axis.
        /// </summary>
        void SetZAxisBinding(Axis3DBinding binding) {
            this.m_zAxisBinding = binding;
            View3D view = this.qqfec as View3D;
            if (view != null && this.m_zAxisBinding == Axis3DBinding.Primary) {
                this.qqfpz = view.m_ZAxisPrimary3D;
            } else if (view != null) {
                this.qqfpz = view.m_ZAxisSecondary3D;
            }
            this.xvryd(this, this, 96u, "");
        }
         /// <summary>
         /// True while m_imgData has changed since it was last handed to the renderer.
         /// LoadFromBytes and xvrxw set it. xvrxx clears it after an upload attempt, including when
         /// the image was rejected as too large.
         /// </summary>
         internal bool m_imgOutOfDate = true;
        #endregion

        #endregion
                
        #region --- Variables ---

        /// <summary>
        /// Size scales the unit volume, Rotation is in degrees and converted to radians in
        /// UpdateBounds, and Position is in axis values converted through cqjet.
        /// </summary>
        internal SizeDoubleXYZ m_size;
        internal PointDoubleXYZ m_rotation;
        internal PointDoubleXYZ m_position;

        internal Axis3DBinding m_xAxisBinding;
        internal Axis3DBinding m_yAxisBinding;
        internal Axis3DBinding m_zAxisBinding;

        /// <summary>
        /// Brightness and darkness are RGB triples whose components are cast to float when xvrxx
        /// sends them to the renderer.
        /// </summary>
        internal PointRGB m_brightness;
        internal PointRGB m_darkness;
        internal bool m_ClipColorRange;
        /// <summary>
        /// Slice range bounds are fractions of the model along each axis, 0 to 1 by default; xvryc
        /// multiplies them by Size to place the clipped box.
        /// </summary>
        internal RangeXYZ m_sliceRange;
        internal RangeRGB m_threshold;
        internal RangeRGB m_ColorRangeToClip;
        internal SamplingRateOptions m_samplingRateOptions;
        internal RayFunction m_rayFunction = RayFunction.Isosurface;
        /// <summary>
        /// Pixel buffer of 4 bytes per pixel. LoadFromBytes only accepts a length of exactly
        /// m_width * m_height * 4.
        /// </summary>
        internal byte[] m_imgData;

        /// <summary>
        /// Slice bitmaps last passed to LoadFromSlices(Bitmap[]). This field is null after a
        /// successful folder load and is not serialized.
        /// </summary>
        [NonSerialized]
        internal Bitmap[] qqfsk;
        
        /// <summary>
        /// Pixel dimensions of the whole image buffer. Both must fit within the renderer's
        /// MaxTextureSize before xvrxx uploads.
        /// </summary>
        internal int m_width;
        internal int m_height;
        /// <summary>
        /// Construct starts this at int.MaxValue; every load overwrites it with the caller's slice
        /// count.
        /// </summary>
        internal int m_amountOfSlices;
        internal float m_opacity;
        internal float m_smoothness;
        /// <summary>
        /// Controls whether LoadFromSlices and Dispose release the bitmaps in qqfsk.
        /// </summary>
        [NonSerialized]
        private bool m_ownsImages = false;
        /// <summary>
        /// Sent to the renderer unchanged by xvrxx; Construct sets it to 128.
        /// </summary>
        internal int m_emptySpaceSkipping;

        /// <summary>
        /// Kept by xvrya and xvryb, so IsPositionOver, which receives only screen coordinates, can
        /// reuse the most recent ray.
        /// </summary>
        [NonSerialized]
        private SharpDX.Ray m_lastRay;
        /// <summary>
        /// Axes that qqfpx, qqfpy and qqfpz resolve to from the three bindings. They are not
        /// serialized, so they are null after deserialization until UpdateBounds finds them null
        /// and calls UpdateAxes.
        /// </summary>
        [NonSerialized]
        internal Axis3DBase qqfpx;
        [NonSerialized]
        internal Axis3DBase qqfpy;
        [NonSerialized]
        internal Axis3DBase qqfpz;
        /// <summary>
        /// Renderer volume created in xvrxx from m_imgData. It is disposed by xvrxw and Dispose,
        /// and every renderer update call below requires it to be non-null.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingEngine.VolumeData qqfsm;
        /// <summary>
        /// World matrix built by UpdateBounds and inverted by xvryb for hit testing. It is only
        /// current after xvrxx has run with an owner.
        /// </summary>
        [NonSerialized]
        internal Matrix qqfqf;
        /// <summary>
        /// Change flag. Setters, loads, xvryd, xvrxw and deserialization set it. Only xvrxx clears
        /// it, after bounds are rebuilt. It starts true so the first update does the full work.
        /// </summary>
        [NonSerialized]
        internal bool qqfqg = true;

        #endregion

        #region --- Construct ---

        /// <summary>
        /// Default constructor.
        /// </summary>
        public VolumeModel()  
        {
            // No chart is set, so qqfed stays null until SetChart. Load errors that the load
            // methods catch are then dropped, because every report uses the null-conditional call.
            this.Construct();
        }
        /// <summary>
        /// The chart is stored before Construct so that later loads can report through qqfed.
        /// </summary>
        public VolumeModel(LightningChart chart):base() {
            this.qqfed = chart;
            Construct();
        }  
        /// <summary>
        /// The chart is set first so that any failure inside LoadFromSlices is reported through
        /// qqfed instead of being dropped.
        /// </summary>
        public VolumeModel(LightningChart chart, string folderPath) {
            this.qqfed = chart;
            this.Construct();
            this.LoadFromSlices(folderPath);
        }
        /// <summary>
        /// Without a chart, failures caught in LoadFromSlices are not reported anywhere; the model
        /// is left without image data.
        /// </summary>
        public VolumeModel(string folderPath) {
            this.Construct();
            this.LoadFromSlices(folderPath);
        }
        /// <summary>
        /// Unlike the folder overload, this path lets exceptions other than out-of-memory and
        /// missing file or directory escape from the constructor.
        /// </summary>
        public VolumeModel(string filePath, int AmountOfSlices) {
            this.Construct();
            this.LoadFromSliceMap(filePath, AmountOfSlices);
        }
        public VolumeModel(LightningChart chart, string filePath, int amountOfSlices) {
            this.qqfed = chart;
            this.Construct();
            this.LoadFromSliceMap(filePath, amountOfSlices);
        }
        /// <summary>
        /// The caller's array is kept in qqfsk but is not marked as owned, so the model never
        /// disposes those bitmaps.
        /// </summary>
        public VolumeModel(LightningChart chart, Bitmap[] imgs) {
            this.qqfed = chart;
            this.Construct();
            this.LoadFromSlices(imgs);
        }
        public VolumeModel(LightningChart chart, Bitmap img, int amountOfSlices) {
            this.qqfed = chart;
            this.Construct();
            this.LoadFromSliceMap(img, amountOfSlices);
        }
        /// <summary>
        /// Throws ArgumentException from the constructor when data is null or its length is not
        /// width * height * 4.
        /// </summary>
        public VolumeModel(LightningChart chart, byte[] data, int width, int height, int slicesAmount) {
            this.qqfed = chart;
            this.Construct();
            this.LoadFromBytes(data, width, height, slicesAmount);
        }
        /// <summary>
        /// Copies a whole image into a byte buffer and loads it with the caller's slice count.
        /// LockBits errors are not caught here. Example: a 256×4096 image yields 256 * 4 * 4096 =
        /// 4,194,304 bytes.
        /// </summary>
        public void LoadFromSliceMap(Bitmap img, int AmountOfSlices) {
            var bmpData = img.LockBits(new System.Drawing.Rectangle(0, 0, img.Width, img.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            // In 32bpp ARGB each row is exactly Width * 4 bytes, so one contiguous copy of Width *
            // 4 * Height bytes covers every row.
            byte[] data = new byte[img.Width * 4 * img.Height];
            System.Runtime.InteropServices.Marshal.Copy(bmpData.Scan0, data, 0, data.Length);
            // The buffer is independent of the bitmap after the copy, so the lock can be released
            // before the data is loaded.
            img.UnlockBits(bmpData);
            this.LoadFromBytes(data, img.Width, img.Height, AmountOfSlices);
        }
        /// <summary>
        /// Accepts the buffer only when its length is exactly width * height * 4; for example,
        /// 64×64 needs 16,384 bytes. The array reference itself is stored, and slicesAmount is not
        /// checked. Both flags are set so the next xvrxx uploads the new data. Any other length, or
        /// null, throws ArgumentException and leaves every field unchanged.
        /// </summary>
        public void LoadFromBytes(byte[] data, int width, int height, int slicesAmount) {
            if (data != null && data.Length == width * height * 4) {
                this.m_imgData = data;
                this.m_width = width;
                this.m_height = height;
                this.m_amountOfSlices = slicesAmount;
                this.m_imgOutOfDate = true;
                this.qqfqg = true;
            }
            else {
                throw new ArgumentException("Invalid bytes");
            }
        }
        /// <summary>
        /// Out-of-memory, missing-file and missing-directory errors are reported as warnings
        /// through qqfed and then swallowed. Any other exception propagates, including the one
        /// LoadFromBitmapData throws when wxpmx returns null and the ArgumentException from
        /// LoadFromBytes.
        /// </summary>
        public void LoadFromSliceMap(string filePath, int amountOfSlices) {
            try {
                IBitmapData img = ChartTools.wxpmx(filePath);
                this.LoadFromBitmapData(img, amountOfSlices);
            } catch (OutOfMemoryException ooMe) {
                qqfed?.khrnr(MessageSeverity.Warning, MessageType.VolumeModelError, this, "Image or some of it's slices are too big to process.", "", false, ooMe);
            } catch (global::System.IO.FileNotFoundException fNfe) {
                qqfed?.khrnr(MessageSeverity.Warning, MessageType.VolumeModelNotFound, this, "File not found.", "", false, fNfe);
            } catch (global::System.IO.DirectoryNotFoundException dNfe) {
                qqfed?.khrnr(MessageSeverity.Warning, MessageType.VolumeModelNotFound, this, "File not found.", "", false, dNfe);
            }
        }

        /// <summary>
        /// Returns whether wxplf produced usable slices, and the slice count is taken from their
        /// number. When wxplf returns null, the array is still kept in qqfsk but m_imgData is left
        /// as it was. Exceptions are not caught here.
        /// </summary>
        public bool LoadFromSlices(Bitmap[] imgs) {
            // Only slices that this model owns are disposed before being replaced. A folder load
            // keeps no slices, and arrays passed in by the caller are not owned.
            if (this.m_ownsImages && this.qqfsk != null) {
                foreach (Bitmap item in this.qqfsk) {
                    item.Dispose();
                }
                this.m_ownsImages = false;
            }
            // The array is stored before validation, so the Data getter returns it even when it
            // produced no slices.
            this.qqfsk = imgs;
            var slices = ChartTools.wxplf(this.qqfsk);
            if (slices != null) {
                this.LoadFromBitmapData(ChartTools.wxpli(slices, true), slices.Length);
            }
            return slices != null;
        }

        /// <summary>
        /// Catches every failure. A null result from wxplh becomes a generic exception that the
        /// final handler reports with its own message. The specific handlers must stay ahead of the
        /// general Exception handler, or they would never be reached.
        /// </summary>
        public void LoadFromSlices(string folderPath) {
            try {
                var slices = ChartTools.wxplh(folderPath);
                if (slices != null) {
                    this.LoadFromBitmapData(ChartTools.wxpli(slices, true), slices.Length);
                }
                else {
                    throw new Exception("Unable to load feasible image data.");
                }
                // The folder bitmaps are not kept, so no slice array is held or owned.
                this.qqfsk = null;
            } catch (OutOfMemoryException ooMe) {
                qqfed?.khrnr(MessageSeverity.Warning, MessageType.VolumeModelError, this, "File not found.", ooMe.StackTrace, false, ooMe);
            } catch (global::System.IO.FileNotFoundException fNfe) {
                qqfed?.khrnr(MessageSeverity.Warning, MessageType.VolumeModelNotFound, this, "File not found.", fNfe.StackTrace, false, fNfe);
            } catch (global::System.IO.DirectoryNotFoundException dNfe) {
                qqfed?.khrnr(MessageSeverity.Warning, MessageType.VolumeModelNotFound, this, "File not found.", dNfe.StackTrace, false, dNfe);
            } catch (Exception eMe){
                qqfed?.khrnr(MessageSeverity.Warning, MessageType.VolumeModelError, this, eMe.Message, eMe.StackTrace, false, eMe);
            }
        }

        /// <summary>
        /// Non-serialized fields such as qqfsm, the axes and qqfqf come back empty, and formatter
        /// deserialization does not run field initializers. qqfqg is therefore set here so the next
        /// update rebuilds everything.
        /// </summary>
        [OnDeserialized]
        private void AfterDeserialization(global::System.Runtime.Serialization.StreamingContext context) {
            this.qqfqg = true;
        }

        /// <summary>
        /// Only replaces qqfed; an existing qqfsm and the change flags are left as they are.
        /// </summary>
        public void SetChart(LightningChart chart) {
            this.qqfed = chart;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner view.</param>
        public VolumeModel(View3D owner)
            : base(owner) {
            this.m_xAxisBinding = Axis3DBinding.Primary;
            this.m_yAxisBinding = Axis3DBinding.Primary;
            this.m_zAxisBinding = Axis3DBinding.Primary;
            this.Construct();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="xAxis">X axis.</param>
        /// <param name="yAxis">Y axis.</param>
        /// <param name="zAxis">Z axis.</param>
        public VolumeModel(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner) {
            this.m_xAxisBinding = xAxis;
            this.m_yAxisBinding = yAxis;
            this.m_zAxisBinding = zAxis;
            this.Construct();
        }
        /// <summary>
        /// Turns a null bitmap result into an exception that reaches the callers' catch blocks.
        /// Width and height are truncated to int before the buffer length check in LoadFromBytes.
        /// </summary>
        void LoadFromBitmapData(IBitmapData bitmapData, int amountOfSlices) {
            if (bitmapData != null) {
                var size = bitmapData.GetSize();
                this.LoadFromBytes(bitmapData.GetData(false), (int)size.Width, (int)size.Height, amountOfSlices);
            }
            else {
                throw new Exception("Path not found");
            }
        }

        /// <summary>
        /// Installs default settings: full brightness, zero darkness, a full 0–1 slice range, a
        /// threshold from 0.1 to 1 per channel, and color clipping off with an all-zero range.
        /// Sampling defaults to a manual rate of 512, a range of 128 to 512 and a target of 20 FPS.
        /// UpdateAxes runs last because it reads the bindings, and it returns at once without an
        /// owner.
        /// </summary>
        protected void Construct() {
            this.m_brightness = new PointRGB(this, 1, 1, 1);
            this.m_darkness = new PointRGB(this, 0, 0, 0);
            this.m_ClipColorRange = false;
            this.m_ColorRangeToClip = new RangeRGB(this, new PointRGB(0, 0, 0), new PointRGB(0, 0, 0));
            this.m_ColorRangeToClip.ylogk( this );
            this.m_sliceRange = new RangeXYZ(this, new PointDoubleXYZ(0, 0, 0), new PointDoubleXYZ(1, 1, 1));
            this.m_sliceRange.ylogk( this );
            this.m_threshold = new RangeRGB(this, new PointRGB(0.1f, 0.1f, 0.1f), new PointRGB(1, 1, 1));
            this.m_threshold.ylogk( this );
            this.m_samplingRateOptions = new SamplingRateOptions();
            this.m_samplingRateOptions.Enabled = true;
            this.m_samplingRateOptions.Inerthness = 25;
            this.m_samplingRateOptions.ManualSamplingRate = 512;
            this.m_samplingRateOptions.TargetFPS = 20;
            this.m_samplingRateOptions.SamplingRateRange = new RangeInt(128, 512);
            this.m_samplingRateOptions.ylogk( this );
            this.m_rayFunction = Arction.WinForms.Charting.RayFunction.Isosurface;
            this.qqfqg = true;
            this.m_amountOfSlices = int.MaxValue;
            this.m_opacity = 1;
            this.m_smoothness = 1;
            this.m_emptySpaceSkipping = 128;

            // These create the objects directly, without the null check of the Set methods,
            // because Construct must leave all three transforms non-null.
            this.CreateDefaultSize();
            this.CreateDefaultRotation();
            this.CreateDefaultPosition();
            this.UpdateAxes();
        }

        void CreateDefaultSize() {
            this.m_size = new SizeDoubleXYZ( this, 100, 100, 100 );
        }

        void CreateDefaultRotation() {
            this.m_rotation = new PointDoubleXYZ( this, 0, 0, 0 );
        }

        void CreateDefaultPosition() {
            this.m_position = new PointDoubleXYZ( this, 55, 50, 50 );
        }
        #endregion

        #region --- Dispose ---


        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (this.m_position != null) {
                    this.m_position.Dispose();
                }
                if (this.m_rotation != null) {
                    this.m_rotation.Dispose();
                }
                if (this.m_size != null) {
                    this.m_size.Dispose();
                }
                if (this.m_brightness != null) {
                    this.m_brightness.Dispose();
                }
                if (this.m_darkness != null) {
                    this.m_darkness.Dispose();
                }
                if (this.m_sliceRange != null) {
                    this.m_sliceRange.Dispose();
                }
                if (this.m_threshold != null) {
                    this.m_threshold.Dispose();
                }
                if (this.m_ColorRangeToClip != null ) {
                    this.m_ColorRangeToClip.Dispose();
                }
                if (this.m_samplingRateOptions != null) {
                    this.m_samplingRateOptions.Dispose();
                }
                if (this.qqfsm != null) {
                    this.qqfsm.Dispose();
                }
                // Slices are released only when the model owns them; arrays passed in by callers
                // are left to the caller.
                if (this.qqfsk != null && this.m_ownsImages) {
                    this.qqfsk.xcxey();
                    this.qqfsk = null;
                }
                this.xvrxw();
            }
            this.m_position = null;
            this.m_rotation = null;
            this.m_size = null;
            this.qqfpx = null;
            this.qqfpy = null;
            this.qqfpz = null;
            this.m_brightness = null;
            this.m_darkness = null;
            this.m_sliceRange = null;
            this.m_threshold = null;
            this.m_samplingRateOptions = null;
            this.qqfsk = null;
            this.qqfsm = null;
            this.m_imgData = null;
            this.m_ColorRangeToClip = null;
            this.qqfqg = true;
            base.Dispose( disposing );
        }

        #endregion

        #region --- UpdateData ---

        /// <summary>
        /// Reloads only when the incoming array differs from the held one: nothing held, a
        /// different length, or any element not Equal at the same index. For example, with 10 held
        /// slices and 12 new ones, the model reloads. The same bitmaps in the same order are not
        /// reloaded, even if their pixels changed.
        /// </summary>
        void UpdateData(Bitmap[] images) {
            if (this.qqfsk == null) {
                this.LoadFromSlices(images);
                return;
            }
            if (images.Length != this.qqfsk.Length) {
                this.LoadFromSlices(images);
                return;
            }
            for (int index = 0; index < images.Length; index++) {
                if (!images[index].Equals(this.qqfsk[index])) {
                    this.LoadFromSlices(images);
                    return;
                }
            }
        }
        #endregion

        #region --- UpdateData for Composite ---

        #region --- isDisposed ---

        /// <summary>
        /// Releases the renderer volume only when qqfed.xcxeb(false) returns true and a renderer
        /// exists.
        /// </summary>
        internal void xvrxv() {
            if (qqfed.xcxeb(false) && qqfed.m_rd != null) {
                this.xvrxw();
            }
        }
        /// <summary>
        /// Disposes and clears qqfsm and sets m_imgOutOfDate so the next xvrxx uploads the data
        /// again. qqfqg is set even when no volume existed.
        /// </summary>
        internal void xvrxw() {
            if (this.qqfsm != null) {
                this.qqfsm.Dispose();
                this.qqfsm = null;
                this.m_imgOutOfDate = true;
            }
            this.qqfqg = true;
        }

        #endregion

        #region --- UpdateValuesOfVolumeModel ---

        /// <summary>
        /// Does nothing without a renderer or image data. Otherwise it uploads changed pixels,
        /// creates the volume if it is missing, sends every setting and, with an owner, rebuilds
        /// bounds and clears qqfqg. Errors inside the upload and settings steps are reported as
        /// RecoverableError, and the bounds update still runs afterwards.
        /// </summary>
        internal void xvrxx() {
            if (this.qqfed.m_rd != null && this.m_imgData != null) {
                try {
                    if (this.m_imgOutOfDate) {
                        int maxTextureSize = qqfed.m_rd.MaxTextureSize();
                        // Example: with a MaxTextureSize of 16,384, a 20,000-pixel-wide image is
                        // rejected with a warning and no upload. The flag below is still cleared,
                        // so the warning is not repeated until new data is loaded.
                        if (maxTextureSize < this.m_width || maxTextureSize < this.m_height) {
                            qqfed.khrnr(MessageSeverity.Warning, MessageType.VolumeModelError, this, "Can't use such a large image.", "", false, null);
                        }
                        else {
                            // An existing volume is refilled in place; otherwise a new one is
                            // created from the same buffer.
                            if (this.qqfsm != null) {
                                qqfed.m_rd.UpdateVolume(this.qqfsm, this.m_imgData, this.m_width, this.m_height, this.m_amountOfSlices);
                            }
                            else {
                                this.qqfsm = qqfed.m_rd.CreateVolume(this.m_imgData, this.m_width, this.m_height, this.m_amountOfSlices);
                            }
                        }
                        this.m_imgOutOfDate = false;
                    }
                    // Covers a missing volume while the data is not marked out of date, for
                    // example after deserialization, where m_imgOutOfDate keeps its serialized
                    // value. The same texture-size limit applies.
                    if (this.qqfsm == null && qqfed.m_rd.MaxTextureSize() >= this.m_width && qqfed.m_rd.MaxTextureSize() >= this.m_height) {
                        this.qqfsm = qqfed.m_rd.CreateVolume(this.m_imgData, this.m_width, this.m_height, this.m_amountOfSlices);
                    }
                    if (this.qqfsm == null) {
                        // This return also skips UpdateBounds, so qqfsm stays null, qqfqg stays
                        // true and the previous qqfqf is kept.
                        return;
                    }
                    // All settings are resent on every call, whether or not they changed; double
                    // components are narrowed to float.
                    qqfed.m_rd.UpdateVolumeSamplingRateOptions(this.qqfsm, m_samplingRateOptions.m_enabled, m_samplingRateOptions.m_manualSamplingRate, m_samplingRateOptions.m_targetFPS, m_samplingRateOptions.m_samplingRateRange.m_min, m_samplingRateOptions.m_samplingRateRange.m_max, m_samplingRateOptions.m_inerthness);
                    qqfed.m_rd.UpdateVolumeBrtightness(this.qqfsm, (float)this.m_brightness.m_dR, (float)this.m_brightness.m_dG, (float)this.m_brightness.m_dB);
                    qqfed.m_rd.UpdateVolumeRayFunction(this.qqfsm, m_rayFunction);
                    qqfed.m_rd.UpdateVolumeDarkness(this.qqfsm, (float)this.m_darkness.m_dR, (float)this.m_darkness.m_dG, (float)this.m_darkness.m_dB);
                    qqfed.m_rd.UpdateVolumeSliceRange(this.qqfsm, (float)this.m_sliceRange.m_min.m_dX, (float)this.m_sliceRange.m_min.m_dY, (float)this.m_sliceRange.m_min.m_dZ, (float)this.m_sliceRange.m_max.m_dX, (float)this.m_sliceRange.m_max.m_dY, (float)this.m_sliceRange.m_max.m_dZ);
                    qqfed.m_rd.UpdateVolumeThreashold(this.qqfsm, (float)this.m_threshold.m_min.m_dR, (float)this.m_threshold.m_min.m_dG, (float)this.m_threshold.m_min.m_dB, (float)this.m_threshold.m_max.m_dR, (float)this.m_threshold.m_max.m_dG, (float)this.m_threshold.m_max.m_dB);
                    qqfed.m_rd.UpdateColorToClip(this.qqfsm, (float)this.m_ColorRangeToClip.m_min.m_dR, (float)this.m_ColorRangeToClip.m_min.m_dG, (float)this.m_ColorRangeToClip.m_min.m_dB, (float)this.m_ColorRangeToClip.m_max.m_dR, (float)this.m_ColorRangeToClip.m_max.m_dG, (float)this.m_ColorRangeToClip.m_max.m_dB, this.m_ClipColorRange);
                    qqfed.m_rd.UpdateVolumeOpacity(this.qqfsm, this.m_opacity);
                    qqfed.m_rd.UpdateVolumeSmoothness(this.qqfsm, this.m_smoothness);
                    qqfed.m_rd.UpdateVolumeEmptySpaceSkippingSamplingRate(this.qqfsm, this.m_emptySpaceSkipping);

                }
                catch (Exception eMe) {
                    qqfed.khrnr(MessageSeverity.RecoverableError, MessageType.VolumeModelError, this, "Image out of date throw exception", eMe.StackTrace, false, eMe);
                }
                // Bounds need the owner's axes and dimensions, so without an owner qqfqg stays set
                // and xvrxx keeps doing the full work.
                if (this.qqfec != null) {
                    this.UpdateBounds();
                    this.qqfqg = false;
                }
            }
        }
        #endregion

        #region --- UpdateBounds ---

        /// <summary>
        /// Resolves the axes on demand, then exits without touching qqfqf if any transform, the
        /// owner, an axis or the renderer is missing, so the previous matrix stays in use.
        /// Rotation.Y becomes yaw, X pitch and Z roll, each in degrees times π/180; for example, a
        /// rotation of (0, 90, 0) gives a yaw of π/2.
        /// </summary>
        void UpdateBounds() {

            if (this.qqfpx == null || this.qqfpy == null || this.qqfpz == null) {
                this.UpdateAxes();
            }
            if (this.m_rotation == null || this.m_position == null || this.qqfec == null || this.qqfpx == null || this.qqfpy == null || this.qqfpz == null || qqfed == null || qqfed.m_rd == null) {
                return;
            }
            Matrix rotationMatrix = Matrix.RotationYawPitchRoll((float)((Math.PI * m_rotation.m_dY) / 180), (float)((Math.PI * m_rotation.m_dX) / 180), (float)((Math.PI * m_rotation.m_dZ) / 180));
            View3D view = this.qqfec as View3D;
            // Each Position component goes, with the matching view dimension, through the bound
            // axis's cqjet to give the translation used below.
            float positionX = qqfpx.cqjet(m_position.X, view.m_dimensions.m_dWidth);
            float positionY = qqfpy.cqjet(m_position.Y, view.m_dimensions.m_dHeight);
            float positionZ = qqfpz.cqjet(m_position.Z, view.m_dimensions.m_dDepth);
            Matrix scaleMatrix = Matrix.Scaling((float)m_size.m_dWidth, (float)m_size.m_dHeight, (float)m_size.m_dDepth);
            // Builds the model's world matrix. With SharpDX's row-vector convention a vertex is
            // scaled by Size first, then rotated, then moved to the axis-converted Position. For
            // example, rotation 0, size (100, 100, 100) and position mapping to (10, 0, 0) take
            // the local point (0.5, 0, 0) to (60, 0, 0). Changing the multiplication order changes
            // where the volume appears and breaks the inverse used for hit testing.
            qqfqf = scaleMatrix * rotationMatrix * Matrix.Translation(positionX, positionY, positionZ);
        }


        /// <summary>
        /// Does nothing without an owner. Each binding other than Primary selects the view's
        /// secondary axis for that dimension.
        /// </summary>
        void UpdateAxes() {
            if (this.qqfec == null) {
                return;
            }
            View3D view = this.qqfec as View3D;
            if (this.m_xAxisBinding == Axis3DBinding.Primary) {
                this.qqfpx = view.m_XAxisPrimary3D;
            } else {
                this.qqfpx = view.m_XAxisSecondary3D;
            }
            if (this.m_yAxisBinding == Axis3DBinding.Primary) {
                this.qqfpy = view.m_YAxisPrimary3D;
            } else {
                this.qqfpy = view.m_YAxisSecondary3D;
            }
            if (this.m_zAxisBinding == Axis3DBinding.Primary) {
                this.qqfpz = view.m_ZAxisPrimary3D;
            } else {
                this.qqfpz = view.m_ZAxisSecondary3D;
            }
        }
        #endregion

        #region --- UpdateData for User interaction ---

        /// <summary>
        /// Records the ray first, so a later IsPositionOver call tests against it, then forwards
        /// the event to vubia.
        /// </summary>
        internal bool xvrya(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, SharpDX.Ray ray, eexej state) {
            this.m_lastRay = ray;
            return this.vubia(args, eventType, state, true, false, false);

        }

        /// <summary>
        /// Tests the screen point against the ray most recently passed to xvrya or xvryb; the hit
        /// distance is discarded.
        /// </summary>
        public bool IsPositionOver(int x, int y) {
            float f;
            return xvryb(x, y, m_lastRay, out f);
        }

        /// <summary>
        /// Returns false with distance -1 when there is no volume or user interaction is off, false
        /// with distance 0 on a miss, and true with the renderer's distance on a hit. qqfqf must
        /// already have been built by xvrxx.
        /// </summary>
        internal bool xvryb(int x, int y, SharpDX.Ray ray, out float distance) {
            this.m_lastRay = ray;
            distance = -1;
            if (this.qqfsm == null) {
                return false;
            }
            if (!this.m_bUserInteraction) {
                return false;
            }

            // The ray is moved into model space with the inverse world matrix. The direction uses
            // TransformNormal, so translation is ignored; the origin uses TransformCoordinate.
            // Example: for a scale of 100 and a translation of (10, 0, 0), the world point (60, 0,
            // 0) maps to (0.5, 0, 0), and the direction (1, 0, 0) becomes (0.01, 0, 0), still
            // carrying the scale.
            SharpDX.Matrix m = qqfqf;
            m.Invert();
            SharpDX.Vector3 dir = new SharpDX.Vector3(ray.Direction.X, ray.Direction.Y, ray.Direction.Z);
            Vector3.TransformNormal(ref dir, ref m, out dir);
            SharpDX.Vector3 pos = new SharpDX.Vector3(ray.Position.X, ray.Position.Y, ray.Position.Z);
            Vector3.TransformCoordinate(ref pos, ref m, out pos);
            SharpDX.Ray localRay = new SharpDX.Ray(pos, dir);
            float f = 0;
            SharpDX.Vector3[] temp = null;
            if (qqfed.m_rd.IsMouseOverVolumeData(qqfsm, (float)x, (float)y, localRay, temp, temp, out f, true)) {
                distance = f;
                return true;
            }
            distance = 0;
            return false;
        }

        /// <summary>
        /// Appends the rotated and positioned corners of the slice-range box to the list without
        /// clearing it; nothing is added when the owner is not a View3D. Scaling is built into the
        /// box itself, then rotation and the axis-converted translation are applied as in
        /// UpdateBounds.
        /// </summary>
        internal void xvryc<TList>(ref TList corners) where TList : System.Collections.Generic.IList<SharpDX.Vector3> {
            if ((qqfec as View3D) != null) {
                // The midpoint of the slice range, shifted so that 0.5 maps to 0. Example: an X
                // range of 0 to 0.5 gives 0.25 - 0.5 = -0.25; with a Size width of 100,
                // translationPosX below is -25 and the box width is 50.
                float slicePosX = (float)(m_sliceRange.m_min.m_dX + (m_sliceRange.m_max.m_dX - m_sliceRange.m_min.m_dX) / 2 - 0.5f);
                float slicePosY = (float)(m_sliceRange.m_min.m_dY + (m_sliceRange.m_max.m_dY - m_sliceRange.m_min.m_dY) / 2 - 0.5f);
                float slicePosZ = (float)(m_sliceRange.m_min.m_dZ + (m_sliceRange.m_max.m_dZ - m_sliceRange.m_min.m_dZ) / 2 - 0.5f);
                float translationPosX = (float)(slicePosX * m_size.m_dWidth);
                float translationPosY = (float)(slicePosY * m_size.m_dHeight);
                float translationPosZ = (float)(slicePosZ * m_size.m_dDepth);
                SizeFloat3D sliceSize = new SizeFloat3D((float)((m_sliceRange.m_max.m_dX - m_sliceRange.m_min.m_dX) * m_size.m_dWidth), (float)((m_sliceRange.m_max.m_dY - m_sliceRange.m_min.m_dY) * m_size.m_dHeight), (float)((m_sliceRange.m_max.m_dZ - m_sliceRange.m_min.m_dZ) * m_size.m_dDepth));
                RectFloat3D sliceBox = new RectFloat3D(new PointFloat3D(translationPosX, translationPosY, translationPosZ), sliceSize);
                SharpDX.Matrix rotationMatrix = SharpDX.Matrix.RotationYawPitchRoll((float)((Math.PI * m_rotation.m_dY) / 180), (float)((Math.PI * m_rotation.m_dX) / 180), (float)((Math.PI * m_rotation.m_dZ) / 180));
                View3D view = qqfec as View3D;
                SharpDX.Vector3 t = new SharpDX.Vector3(qqfpx.cqjet(m_position.m_dX, view.m_dimensions.m_dWidth), qqfpy.cqjet(m_position.m_dY, view.m_dimensions.m_dHeight), qqfpz.cqjet(m_position.m_dZ, view.m_dimensions.m_dDepth));

                for (int i = 0; i < sliceBox.Corners.Length; i++) {
                    corners.Add(t + SharpDX.Vector3.TransformCoordinate(new SharpDX.Vector3(sliceBox.Corners[i].X, sliceBox.Corners[i].Y, sliceBox.Corners[i].Z), rotationMatrix));
                }
               
            }
        }

        #endregion
        #endregion
        #region --- Other ---

        public override string ToString() {
            return "";
        }

        /// <summary>
        /// Every change notification passing through this override sets qqfqg before the base class
        /// handles it, and the incoming sender is replaced by this model.
        /// </summary>
        internal override void xvryd(object sender, object source, uint flags, string reason) {
            this.qqfqg = true;
            base.xvryd(this, source, flags, reason);
        }

        /// <summary>
        /// Folds only the base result into qqfqg and re-resolves the axes against the current
        /// owner. Each child object is then attached again, and the return value is true if the
        /// base or any child reported a change.
        /// </summary>
        internal override bool ylogk(IChartNodeInt node) {
            bool changed = base.ylogk(node);
            this.qqfqg |= changed;
            this.UpdateAxes();
            if (this.m_size != null) {
                changed |= this.m_size.ylogk( this );
            }
            if (this.m_rotation != null) {
                changed |= this.m_rotation.ylogk( this );
            }
            if (this.m_position != null) {
                changed |= this.m_position.ylogk( this );
            }
            if (this.m_brightness != null) {
                changed |= this.m_brightness.ylogk( this );
            }
            if (this.m_darkness != null) {
                changed |= this.m_darkness.ylogk( this );
            }
            if (this.m_ColorRangeToClip != null) {
                changed |= this.m_ColorRangeToClip.ylogk( this );
            }
            if (this.m_sliceRange != null) {
                changed |= this.m_sliceRange.ylogk( this );
            }
            if (this.m_threshold != null) {
                changed |= this.m_threshold.ylogk( this );
            }
            if (this.m_samplingRateOptions != null) {
                changed |= this.m_samplingRateOptions.ylogk( this );
            }
            if (this.m_position != null) {
                changed |= this.m_position.ylogk( this );
            }
            return changed;
        }
        #endregion

        #region --- Properties ---

        /// <summary>
        /// Size of the volume model.
        /// </summary>
        [Description("Point size.")]
        public SizeDoubleXYZ Size {
            get {
                return m_size;
            }
            // Assigning null installs a fresh default size instead of storing null.
            set {
                SetSize(value);
            }
        }

        /// <summary>
        /// Rotation angles in degrees.
        /// </summary>
        [Description("Rotating angles, in degrees.")]
        public PointDoubleXYZ Rotation {
            get {
                return m_rotation;
            }
            // Assigning null installs a zero rotation instead of storing null.
            set {
                SetRotation(value);
            }
        }

        /// <summary>
        /// Position in 3D coordinate system.
        /// </summary>
        [Description("Position.")]
        public PointDoubleXYZ Position {
            get {
                return m_position;
            }
            // Assigning null installs the default position instead of storing null.
            set {
                SetPosition(value);
            }
        }

        /// <summary>
        /// X axis.
        /// </summary>
        [Description("X axis binding.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding XAxisBinding {
            get {
                return m_xAxisBinding;
            }
            // Resolves qqfpx at once when the owner is a View3D.
            set {
                SetXAxisBinding(value);
            }
        }

        /// <summary>
        /// Y axis.
        /// </summary>
        [Description("Y axis binding.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding YAxisBinding {
            get {
                return m_yAxisBinding;
            }
            // Resolves qqfpy at once when the owner is a View3D.
            set {
                SetYAxisBinding(value);
            }
        }

        /// <summary>
        /// Z axis.
        /// </summary>
        [Description("Z axis binding.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding ZAxisBinding {
            get {
                return m_zAxisBinding;
            }
            // Resolves qqfpz at once when the owner is a View3D.
            set {
                SetZAxisBinding(value);
            }
        }

        /// <summary>
        /// Model bitmap data.
        /// </summary>
        [Description("Model bitmap data.")]
        [DefaultValue("")]
        [Browsable(false)]
        public Bitmap[] Data {
            get {
                // Returns the array last given to LoadFromSlices(Bitmap[]); it is null after a
                // folder load.
                return qqfsk;
            }
            // Reloads only when the array differs from the held one, as decided by UpdateData.
            set {
                UpdateData(value);
            }
        }

        /// <summary>
        /// Visibility.
        /// </summary>
        [Description("Visible.")]
        [DefaultValue(true)]
        public bool Visible {
            get {
                return this.m_bVisible;
            }
            set {
                // Only the flag and a change notification; this model's own code does not read the
                // flag.
                this.m_bVisible = value;
                this.xvryd( this, 0, 0u, "Visible" );
            }
        }


        /// <summary>
        /// Sampling rate, used to customize quality and FPS of the chart.
        /// </summary>
        [Description("Set of setting for Sampling Rate Manager.")]
        public SamplingRateOptions SamplingRateOptions {
            get {
                return m_samplingRateOptions;
            }
            // The new options are attached to this model, and their values reach the renderer on
            // the next xvrxx.
            set {
                this.m_samplingRateOptions = value;
                if (this.m_samplingRateOptions != null) {
                    this.m_samplingRateOptions.ylogk( this );
                }
                this.qqfqg = true;
                this.xvryd( this, 0, 0u, "Sampling settings" );
            }
        }
        #region --- VolumeModel2 ---
        /// <summary>
        /// Ray function.
        /// </summary>
        [Description("Enum specifies Ray Function, which is used to render the model.")]
        [DefaultValue(RayFunction.Isosurface)]
        public RayFunction RayFunction {
            get {
                return m_rayFunction;
            }
            // Sent to the renderer through UpdateVolumeRayFunction on the next xvrxx.
            set {
                this.m_rayFunction = value;
                this.qqfqg = true;
                this.xvryd( this, 0, 0u, "Ray function" );
            }
        }

        /// <summary>
        /// Point rgb brightness.
        /// </summary>
        [Description("Brightness option of the transfer function.")]
        [DefaultValue(typeof(PointRGB), "new PointRGB(1, 1, 1)")]
        public PointRGB Brightness {
            get {
                return m_brightness;
            }
            // Each component is cast to float and sent by UpdateVolumeBrtightness on the next
            // xvrxx.
            set {
                this.m_brightness = value;
                if (this.m_brightness != null) {
                    this.m_brightness.ylogk( this );
                }
                this.qqfqg = true;
                this.xvryd( this, this, 0u, "m_brightness" );
            }
        }

        /// <summary>
        /// Point rgb darkness.
        /// </summary>
        [Description("Darkness option of the transfer function.")]
        [DefaultValue(typeof(PointRGB), "new PointRGB(0, 0, 0)")]
        public PointRGB Darkness {
            get {
                return m_darkness;
            }
            // Each component is cast to float and sent by UpdateVolumeDarkness on the next xvrxx.
            set {
                this.m_darkness = value;
                if (this.m_darkness != null) {
                    this.m_darkness.ylogk( this );
                }
                this.qqfqg = true;
                this.xvryd( this, 0, 0u, "Volume darkens" );
            }
        }

        /// <summary>
        /// Point RGB, to cut away color gradien.
        /// </summary>
        [Description("Clip color range")]
        [DefaultValue(typeof(RangeRGB), "new PointRGB(0.0f, 0.0f, 0.0f), new PointRGB(0.0f, 0.0f, 0.0f)")]
        public RangeRGB ColorRangeToClip {
            get {
                return m_ColorRangeToClip;
            }
            // Sent together with the ClipColorRange flag in the same UpdateColorToClip call.
            set {
                this.m_ColorRangeToClip = value;
                if (this.m_ColorRangeToClip != null) {
                    this.m_ColorRangeToClip.ylogk( this );
                }
                this.qqfqg = true;
                this.xvryd( this, 0, 0u, "Bounds changed" );
            }
        }

        /// <summary>
        /// Boolean to disable clip of Color gradien in current volume.
        /// </summary>
        [Description("Clips color range in volume model")]
        [DefaultValue(typeof(bool), "false")]
        public bool ClipColorRange {
            get {
                return m_ClipColorRange;
            }
            // Passed as the last argument of UpdateColorToClip alongside ColorRangeToClip.
            set {
                this.m_ClipColorRange = value;
                this.qqfqg = true;
                this.xvryd( this, 0, 0u, "ClipColorRange" );
            }
        }

        /// <summary>
        /// Slice Range.
        /// </summary>
        [Description("Slice Range settings per every dimension.")]
        [DefaultValue(typeof(RangeXYZ), "new PointFloat3D(0, 0, 0), new PointFloat3D(1, 1, 1)")]
        public RangeXYZ SliceRange {
            get {
                return m_sliceRange;
            }
            // Used both for rendering through UpdateVolumeSliceRange and by xvryc to place the
            // clipped box, so a change affects both.
            set {
                this.m_sliceRange = value;
                if (this.m_sliceRange != null) {
                    this.m_sliceRange.ylogk( this );
                }
                this.qqfqg = true;
                this.xvryd( this, 0, 0u, "Bounds changed" );
            }
        }

        /// <summary>
        /// Point RGB threshold.
        /// </summary>
        [Description("Threshold settings, to cut away unaccepted part of the model.")]
        [DefaultValue(typeof(RangeRGB), "new PointRGB(0, 0, 0), new PointRGB(1, 1, 1)")]
        public RangeRGB Threshold {
            get {
                return m_threshold;
            }
            // Minimum and maximum components are cast to float and sent by UpdateVolumeThreashold.
            set {
                this.m_threshold = value;
                if (this.m_threshold != null) {
                    this.m_threshold.ylogk( this );
                }
                this.qqfqg = true;
                this.xvryd( this, 0, 0u, "Bounds changed" );
            }
        }


        /// <summary>
        /// Float alpha.
        /// </summary>
        [Description("Opacity for semi-transparent volume rendering.")]
        [DefaultValue(typeof(double), "1")]
        public double Opacity {
            get {
                return m_opacity;
            }
            // Stored as float, so the value read back can differ slightly; 0.1 comes back as the
            // nearest float, about 0.100000001.
            set {
                m_opacity = (float)value;
                this.qqfqg = true;
                this.xvryd( this, 0, 0u, "Opacity changed" );
            }
        }

        /// <summary>
        /// Float smothness.
        /// </summary>
        [Description("Smoothness settings for Iso-Surface rendering.")]
        [DefaultValue(typeof(double), "1")]
        public double Smoothness {
            get {
                return m_smoothness;
            }
            // Narrowed to float in the same way as Opacity, then sent by UpdateVolumeSmoothness.
            set {
                m_smoothness = (float)value;
                this.qqfqg = true;
                this.xvryd( this, 0, 0u, "Smoothness changed" );
            }
        }

        /// <summary>
        /// Sampling Rate value.
        /// </summary>
        [Description("Sampling rate for empty space skipping settings. Low level increases performance, but can reveal some artifacts.")]
        [DefaultValue(typeof(int), "128")]
        public int EmptySpaceSkipping {
            get {
                return this.m_emptySpaceSkipping;
            }
            // No range check is made; the value goes straight to
            // UpdateVolumeEmptySpaceSkippingSamplingRate.
            set {
                this.m_emptySpaceSkipping = value;
                this.qqfqg = true;
                this.xvryd( this, 0, 0u, "Empty space skip changed" );
            }
        }
        #endregion

        #endregion
    }
}
