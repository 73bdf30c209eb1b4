/*
 * Holds the settings and pixel data of a 3D volume model shown in a View3D, and hands them to the
 * chart's renderer. Every load path (constructors, LoadFromSlices, LoadFromSliceMap) ends in
 * LoadFromBytes. LoadFromBytes stores a flat buffer of four bytes per pixel with a width, height
 * and slice count, and flags the image as out of date. WPF dependency property callbacks copy new
 * values into the m_ fields, set m_needsUpdate and notify the chart. RenderVolume later creates or
 * updates the renderer's VolumeData, pushes every transfer-function, sampling and iso-surface
 * setting, and rebuilds the world matrix. Hit testing inverts that matrix to bring a picking ray
 * into volume space, and the owning View3D supplies the axes that the binding settings choose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Arction.Wpf.ChartingMVVM.Axes;

using SharpDX;
using Arction.RenderingDefinitions;
using System.Windows.Media.Imaging;
using System.IO;
using System.ComponentModel;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// Class which containts all setttings for a volume model.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Volume model.")]
    public class VolumeModel : HighlightingItemBase
    {
        #region Fields

        /// <summary>
        /// Model size in pixels.
        /// </summary>
        internal SizeDoubleXYZ m_size;

        /// <summary>
        /// Model rotation angles.
        /// </summary>
        internal PointDoubleXYZ m_rotation;

        /// <summary>
        /// Model position.
        /// </summary>
        internal PointDoubleXYZ m_position;

        /// <summary>
        /// X axis binding.
        /// </summary>
        internal Axis3DBinding m_xAxisBinding;

        /// <summary>
        /// Y axis binding.
        /// </summary>
        internal Axis3DBinding m_yAxisBinding;

        /// <summary>
        /// Z axis binding.
        /// </summary>
        internal Axis3DBinding m_zAxisBinding;

        /// <summary>
        /// If true, should redraw tha vlume.
        /// </summary>
        internal bool m_imgOutOfDate = true;

        #region Transfer fucntion
        /// <summary>
        /// Brightness multiplier on every color channel (RED, GREEN, BLUE) of the transfer function. Default is 1, 1, 1.
        /// </summary>
        internal PointRGB m_brightness;

        /// <summary>
        /// Darkness subtractor, to extend the color range (RED, GREEN, BLUE) in a transfer function. Default is 0, 0, 0.
        /// </summary>
        internal PointRGB m_darkness;

        /// <summary>
        /// Set from the ClipColorRange property and false after Construct. RenderVolume passes it
        /// as the last argument of UpdateColorToClip together with the m_ColorRangeToClip bounds,
        /// so the clip range only matters when this flag is true.
        /// </summary>
        internal bool m_ClipColorRange;

        /// <summary>
        /// Fraction (%) of slices range in a 2D / 3D space, which will be rendered. Default is 1, 1, 1.
        /// </summary>
        internal RangeXYZ m_sliceRange;

        /// <summary>
        /// Threshold range of color values, which define if the part of the model will be rendered. Default is 1, 0.1, 0.1.
        /// </summary>
        internal RangeRGB m_threshold;

        /// <summary>
        /// Clip range of color values, which define if the part of the model will be rendered.
        /// </summary>
        internal RangeRGB m_ColorRangeToClip;

        #endregion

        /// <summary>
        /// Settings of the smapling rate manager.
        /// </summary>
        internal SamplingRateOptions m_samplingRateOptions;

        /// <summary>
        /// Backup of the data, provided for the volume model.
        /// </summary>
        internal byte[] m_imgData;

        /// <summary>
        /// List of bitmapFrames provided as a model data.
        /// </summary>
        [NonSerialized]
        internal BitmapFrame[] m_bitmapFrames;

        /// <summary>
        /// Slice width.
        /// </summary>
        internal int m_width;

        /// <summary>
        /// Slice height.
        /// </summary>
        internal int m_height;

        /// <summary>
        /// Amount of slices.
        /// </summary>
        internal int m_amountOfSlices;

        #region IsoSurface

        /// <summary>
        /// Enum, which determines how the ray function will work for a volume renderer. Default is IsoSurface.
        /// </summary>
        internal RayFunction m_rayFunction = RayFunction.Isosurface;

        /// <summary>
        /// Opacity (or alpha) - is a ratio between a surface color (with alpha) and a blended color. Default is 1.
        /// </summary>
        internal float m_opacity;

        /// <summary>
        /// Smoothness sets intensity of the edge smoothness on the model. (It's recommened to use with Depth Read pixel format.)Default is 1.
        /// </summary>
        internal float m_smoothness;

        /// <summary>
        /// Empty space skipping sets quality on skipping the voxels, which alpha channel is equal to 0. Alpha channel we can set by adjusting threshold option, so the empty space equals to 0 on the model.
        /// Default id 128.
        /// </summary>
        internal int m_emptySpaceSkipping;

        #endregion

        /// <summary>
        /// Ray in WPF space.
        /// </summary>
        [NonSerialized]
        private SharpDX.Ray m_ray;

        /// <summary>
        /// Actual X axis based on the X axis bindings setting.
        /// </summary>
        [NonSerialized]
        internal Axis3DBase m_xAxis;

        /// <summary>
        /// Actual Y axis based on the Y axis bindings setting.
        /// </summary>
        [NonSerialized]
        internal Axis3DBase m_yAxis;

        /// <summary>
        /// Actual Z axis based on the Z axis bindings setting.
        /// </summary>
        [NonSerialized]
        internal Axis3DBase m_zAxis;

        /// <summary>
        /// Volume object.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingEngine.VolumeData m_volumeData;


        /// <summary>
        /// World matrix.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Matrix m_worldMatrix;
        #endregion

        #region SET Fucntions

        /// <summary>
        /// Sets model size in pixels.
        /// </summary>
        /// <param name="value">Model size.</param>
        void SetSize(SizeDoubleXYZ value)
        {
            // A null value is not kept. ResetSize puts a fresh 100 x 100 x 100 size in its place
            // and writes it back to SizeProperty. OnSizeChanged then sees m_size already equal to
            // that object and does not call this method again.
            m_size = value;
            if (m_size != null)
            {
                // The new size object reports its own changes to this model, which lets later
                // edits of its components mark the model for update.
                m_size.SetOwner(this);
            }
            else
            {
                this.ResetSize();
            }

            // The ModelChanged override below sets m_needsUpdate before forwarding, so each size
            // change is picked up by the next RenderVolume through UpdateWorldMatrix.
            this.ModelChanged(this, this, HighlightingChange.None, string.Empty);
        }

        /// <summary>
        /// Sets model rotating angles, in degrees.
        /// </summary>
        /// <param name="value">Model rotation angles.</param>
        void SetRotation(PointDoubleXYZ value)
        {
            // Null is replaced by a zero rotation through ResetRotation, which also updates
            // RotationProperty, so the Rotation getter never returns null after this runs.
            m_rotation = value;
            if (m_rotation != null)
            {
                m_rotation.SetOwner(this);
            }
            else
            {
                this.ResetRotation();
            }

            this.ModelChanged(this, this, HighlightingChange.None, string.Empty);
        }

        /// <summary>
        /// Sets model position.
        /// </summary>
        /// <param name="value">Model position.</param>
        void SetPosition(PointDoubleXYZ value)
        {
            // As with size and rotation, a null position is swapped for the default from
            // ResetPosition before the change is reported.
            m_position = value;
            if (m_position != null)
            {
                m_position.SetOwner(this);
            }
            else
            {
                this.ResetPosition();
            }

            this.ModelChanged(this, this, HighlightingChange.None, string.Empty);
        }

        /// <summary>
        /// Sets X axis binding.
        /// </summary>
        /// <param name="value">X axis binding</param>
        void SetXAxisBinding(Axis3DBinding value)
        {
            // The field is written first so that UpdateAxisBindings, which reads only the fields,
            // agrees with the axis picked here.
            m_xAxisBinding = value;

            // With no View3D owner yet, the axis stays unresolved until SetOwner resolves it.
            View3D chart = this.m_Owner as View3D;
            // Any binding other than Primary resolves to the secondary axis of the view.
            if (chart != null && m_xAxisBinding == Axis3DBinding.Primary)
            {
                m_xAxis = chart.m_XAxisPrimary3D;
            }
            else if (chart != null)
            {
                m_xAxis = chart.m_XAxisSecondary3D;
            }

            this.ModelChanged(this, this, 96, string.Empty);
        }

        /// <summary>
        /// Sets Y axis binding.
        /// </summary>
        /// <param name="value">Y axis binding</param>
        void SetYAxisBinding(Axis3DBinding value)
        {
            // Same resolution as the X binding, but against the view's Y axes. A model with no
            // View3D owner keeps its previous axis until SetOwner or UpdateWorldMatrix resolves
            // it.
            m_yAxisBinding = value;

            View3D chart = this.m_Owner as View3D;
            if (chart != null && m_yAxisBinding == Axis3DBinding.Primary)
            {
                m_yAxis = chart.m_YAxisPrimary3D;
            }
            else if (chart != null)
            {
                m_yAxis = chart.m_YAxisSecondary3D;
            }

            this.ModelChanged(this, this, 4192, string.Empty);
        }

        /// <summary>
        /// Sets Z axis binding.
        /// </summary>
        /// <param name="value">Z axis binding</param>
        void SetZAxisBinding(Axis3DBinding value)
        {
            // Resolves the Z axis the same way. The axis object feeds ValueToWorld for the Z
            // position in UpdateWorldMatrix and GetBoundingBoxCorners.
            m_zAxisBinding = value;

            View3D chart = this.m_Owner as View3D;
            if (chart != null && m_zAxisBinding == Axis3DBinding.Primary)
            {
                m_zAxis = chart.m_ZAxisPrimary3D;
            }
            else if (chart != null)
            {
                m_zAxis = chart.m_ZAxisSecondary3D;
            }

            this.ModelChanged(this, this, 96, string.Empty);
        }

        #endregion
        #region Constuctors

        /// <summary>
        /// Constructor.
        /// </summary>
        public VolumeModel()
        {
            // With no chart set, messages from later load failures have nowhere to go, and
            // RenderVolume does nothing until SetChart supplies one.
            this.Construct();
        }

        public VolumeModel(LightningChart chart)
        {
            // The chart is stored before Construct and any loading, so load failures can be
            // reported and a successful load can call RequestRedraw.
            this.m_Chart = chart;
            this.Construct();
        }

        public VolumeModel(LightningChart chart, string folderPath)
        {
            this.m_Chart = chart;
            this.Construct();

            // LoadFromSlices(string) catches every exception itself, so a bad folder does not make
            // this constructor throw. The model then simply has no pixel data and RenderVolume
            // draws nothing.
            LoadFromSlices(folderPath);
        }

        public VolumeModel(string folderPath)
        {
            this.Construct();

            // Without a chart any load failure here is silent, and the model stays empty with
            // m_imgData null.
            LoadFromSlices(folderPath);
        }

        public VolumeModel(string filePath, int AmountOfSlices)
        {
            this.Construct();

            // Unlike the folder loader, this path lets exceptions other than out-of-memory and the
            // two not-found cases leave the constructor. That includes the length check in
            // LoadFromBytes.
            LoadFromSliceMap(filePath, AmountOfSlices);
        }

        public VolumeModel(LightningChart chart, string filePath, int amountOfSlices)
        {
            this.m_Chart = chart;
            this.Construct();

            LoadFromSliceMap(filePath, amountOfSlices);
        }

        public VolumeModel(LightningChart chart, BitmapFrame[] imgs)
        {
            this.m_Chart = chart;
            this.Construct();

            // The bool result is ignored here. When frame conversion yields null, the model is
            // left without pixel data.
            LoadFromSlices(imgs);
        }

        public VolumeModel(LightningChart chart, BitmapFrame img, int amountOfSlices)
        {
            this.m_Chart = chart;
            this.Construct();

            // A null image is ignored by LoadFromSliceMap, leaving an empty model.
            LoadFromSliceMap(img, amountOfSlices);
        }

        public VolumeModel(LightningChart chart, byte[] data, int width, int height, int slicesAmount)
        {
            this.m_Chart = chart;
            this.Construct();

            // LoadFromBytes throws ArgumentException when data.Length is not 4 * width * height,
            // and that exception escapes this constructor.
            LoadFromBytes(data, width, height, slicesAmount);
        }

        /// <summary>
        /// Turns a single image that already holds all slices into the byte buffer LoadFromBytes
        /// expects. A null image does nothing.
        /// </summary>
        public void LoadFromSliceMap(BitmapFrame img, int AmountOfSlices)
        {
            if (img != null)
            {
                // Four bytes per pixel match the 32-bit BGRA conversion on the next line. A 256 x
                // 256 map gives 262144 bytes with a stride of 1024.
                byte[] data = new byte[img.PixelWidth * img.PixelHeight * 4];
                ChartTools.BitmapFrameTo32BGRA(img).CopyPixels(data, img.PixelWidth * 4, 0);
                // The whole image's pixel width and height are passed, not the size of one slice,
                // and the slice count is taken as given.
                LoadFromBytes(data, img.PixelWidth, img.PixelHeight, AmountOfSlices);
            }
        }


        /// <summary>
        /// Stores the raw volume data that RenderVolume uploads. The array reference is kept rather
        /// than copied, so the caller's later writes to it appear at the next upload. Width and
        /// height here are those of the whole buffer. For example, width 128 and height 128 require
        /// exactly 65536 bytes, whatever slicesAmount is.
        /// </summary>
        public void LoadFromBytes(byte[] data, int width, int height, int slicesAmount)
        {
            // A null array or a wrong length is rejected. slicesAmount is not checked here.
            if (data != null && data.Length == 4 * width * height)
            {
                m_imgData = data;
                m_width = width;
                m_height = height;
                m_amountOfSlices = slicesAmount;

                // m_imgOutOfDate makes the next RenderVolume call UpdateVolume or CreateVolume
                // with this buffer. Without it the old texture would stay on screen.
                m_imgOutOfDate = true;
                m_needsUpdate = true;
                if (this.m_Chart != null)
                {
                    // A redraw is requested only when a chart is known. Otherwise the data waits
                    // until a render happens for another reason.
                    this.m_Chart.RequestRedraw();
                }
            }
            else
            {
                throw new ArgumentException("Sum of all data arrays should be width * height * 4");
            }
        }

        /// <summary>
        /// Loads one image file holding all slices and forwards it through LoadFromBitmapData to
        /// LoadFromBytes.
        /// </summary>
        public void LoadFromSliceMap(string filePath, int amountOfSlices)
        {
            try
            {
                IBitmapData img = ChartTools.LoadImagesFromFile(filePath);

                LoadFromBitmapData(img, amountOfSlices);
            }
            catch (OutOfMemoryException ex)
            {
                // With no chart set, these catches report nothing. Other exceptions, including the
                // ArgumentException from LoadFromBytes, are not caught here and reach the caller.
                if (m_Chart != null)
                    m_Chart.ReportMessage(MessageSeverity.Warning, MessageType.VolumeModelError, this, "Not enough memory to process file", "", false, ex);
            }
            catch (FileNotFoundException ex)
            {
                // Reported as a warning with an empty detail string, unlike the folder loader,
                // which passes the stack trace.
                if (m_Chart != null)
                    m_Chart.ReportMessage(MessageSeverity.Warning, MessageType.VolumeModelNotFound, this, "File was not found!", "", false, ex);
            }
            catch (DirectoryNotFoundException ex)
            {
                if (m_Chart != null)
                    m_Chart.ReportMessage(MessageSeverity.Warning, MessageType.VolumeModelNotFound, this, "File was not found!", "", false, ex);
            }
        }

        /// <summary>
        /// Keeps the frames before conversion, so the Data getter returns them even when conversion
        /// fails. The slices are combined into one image and the slice count is the number of
        /// frames. Returns true only when conversion produced data.
        /// </summary>
        public bool LoadFromSlices(BitmapFrame[] imgs)
        {
            this.m_bitmapFrames = imgs;
            IBitmapData[] data = ChartTools.BitmapFramesToBitmapData(m_bitmapFrames);
            if (data != null)
            {
                // The second argument given to CombineToSliceMap is true on both frame and folder
                // paths, so the two ways of loading slices produce the same layout.
                this.LoadFromBitmapData(ChartTools.CombineToSliceMap(data, true), data.Length);
            }

            return data != null;
        }

        /// <summary>
        /// Reads every image in a folder, combines them into one image and loads it with the image
        /// count as the slice count. Each failure is turned into a warning on the chart, or
        /// swallowed when there is no chart.
        /// </summary>
        public void LoadFromSlices(string folderPath)
        {
            try
            {
                // The null check below turns a failed read into an exception so that the general
                // catch clause reports it.
                IBitmapData[] img = ChartTools.LoadImagesFromFolder(folderPath);
                if (img != null)
                {
                    this.LoadFromBitmapData(ChartTools.CombineToSliceMap(img, true), img.Length);
                }
                else
                {
                    // This exception is caught by the final catch clause of this method, so it
                    // never reaches the caller.
                    throw new Exception("Couldn't process slices");
                }
            }
            catch (OutOfMemoryException ex)
            {
                if (m_Chart != null)
                    m_Chart.ReportMessage(MessageSeverity.Warning, MessageType.VolumeModelError, this, "Not enough memory to process files", ex.StackTrace, false, ex);
            }
            catch (FileNotFoundException ex)
            {
                if (m_Chart != null)
                    m_Chart.ReportMessage(MessageSeverity.Warning, MessageType.VolumeModelNotFound, this, "File is not found!", ex.StackTrace, false, ex);
            }
            catch (DirectoryNotFoundException ex)
            {
                if (m_Chart != null)
                    m_Chart.ReportMessage(MessageSeverity.Warning, MessageType.VolumeModelNotFound, this, "File is not found!", ex.StackTrace, false, ex);
            }
            catch (Exception ex)
            {
                // This general catch comes last; the more specific handlers above it run first.
                if (m_Chart != null)
                    m_Chart.ReportMessage(MessageSeverity.Warning, MessageType.VolumeModelError, this, ex.Message, ex.StackTrace, false, ex);
            }
        }

        /// <summary>
        /// Only the reference changes: no redraw is requested and the image flag is left as it is.
        /// Data loaded earlier is still flagged as out of date, so it is uploaded on the first
        /// render with this chart.
        /// </summary>
        public void SetChart(LightningChart chart)
        {
            this.m_Chart = chart;
        }

        /// <summary>
        /// Constructor2.
        /// </summary>
        /// <param name="owner">Owner of this model.</param>
        public VolumeModel(View3D owner)
            : base(owner)
        {
            // The bindings are set before Construct because Construct calls UpdateAxisBindings,
            // which reads these fields to pick the owner's axes.
            m_xAxisBinding = Axis3DBinding.Primary;
            m_yAxisBinding = Axis3DBinding.Primary;
            m_zAxisBinding = Axis3DBinding.Primary;
            this.Construct();
        }

        /// <summary>
        /// Constructor3.
        /// </summary>
        /// <param name="owner">Model owner.</param>
        /// <param name="xAxis">X-axis binding.</param>
        /// <param name="yAxis">Y-axis binding.</param>
        /// <param name="zAxis">Z-axis binding.</param>
        public VolumeModel(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner)
        {
            // The fields are filled before the dependency properties are written, so the change
            // callbacks compare equal and skip the Set…AxisBinding methods and their ModelChanged
            // calls during construction.
            m_xAxisBinding = xAxis;
            m_yAxisBinding = yAxis;
            m_zAxisBinding = zAxis;

            this.SetCurrentValue(XAxisBindingProperty, m_xAxisBinding);
            this.SetCurrentValue(YAxisBindingProperty, m_yAxisBinding);
            this.SetCurrentValue(ZAxisBindingProperty, m_zAxisBinding);

            // Construct runs last, so its UpdateAxisBindings resolves axes from the bindings given
            // to this constructor.
            this.Construct();
        }
        /// <summary>
        /// Bridges loaded image data to LoadFromBytes. The float size is cut to int, so a width of
        /// 255.9 becomes 255, and the length check in LoadFromBytes must still pass for that size.
        /// </summary>
        private void LoadFromBitmapData(IBitmapData img, int amountOfSlices)
        {
            if (img != null)
            {
                SizeFloat size = img.GetSize();
                this.LoadFromBytes(img.GetData(false), (int)size.Width, (int)size.Height, amountOfSlices);
            }
            else
            {
                // A missing image is raised as a plain Exception. The folder loader reports it as
                // a warning, while the file loader lets it reach the caller.
                throw new Exception("File not found!");
            }
        }

        /// <summary>
        /// Puts every setting to its default, shared by all constructors. Each sub-object is
        /// created with this model as owner so that its edits flow back through ModelChanged. The
        /// values are then mirrored into the dependency properties so the property getters and the
        /// fields agree.
        /// </summary>
        protected void Construct()
        {
            this.m_brightness = new PointRGB(this, 1.0, 1.0, 1.0);
            this.m_darkness = new PointRGB(this, 0.0, 0.0, 0.0);
            this.m_ClipColorRange = false;
            // Both clip bounds start at zero and clipping is off, so by default UpdateColorToClip
            // receives an empty range with the flag false.
            this.m_ColorRangeToClip = new RangeRGB(this, new PointRGB(0, 0, 0), new PointRGB(0, 0, 0));

            this.m_ColorRangeToClip.SetOwner(this);
            // The slice range starts at the full 0 to 1 span on every axis, so the whole volume is
            // rendered and the bounding box fills the model size.
            this.m_sliceRange = new RangeXYZ(this, new PointDoubleXYZ(0, 0, 0), new PointDoubleXYZ(1, 1, 1));
            this.m_sliceRange.SetOwner(this);
            this.m_threshold = new RangeRGB(this, new PointRGB(0.10000000149011612, 0.10000000149011612, 0.10000000149011612), new PointRGB(1.0, 1.0, 1.0));
            this.m_threshold.SetOwner(this);

            // RenderVolume forwards these values to UpdateVolumeSamplingRateOptions: enabled,
            // manual rate 512, target 20, range 128 to 512, and Inerthness 25.
            m_samplingRateOptions = new SamplingRateOptions() { Enabled = true, Inerthness = 25, ManualSamplingRate = 512, TargetFPS = 20, SamplingRateRange = new RangeInt(128, 512) };
            m_samplingRateOptions.SetOwner(this);

            m_rayFunction = RayFunction.Isosurface;
            m_needsUpdate = true;
            // This stays in place until a load supplies the real slice count through
            // LoadFromBytes.
            m_amountOfSlices = int.MaxValue;
            m_opacity = 1;
            m_smoothness = 1;
            m_emptySpaceSkipping = 128;

            ResetSize();
            ResetRotation();
            ResetPosition();

            // This does nothing while the model has no owner. SetOwner repeats it once one is
            // attached.
            UpdateAxisBindings();

            // These writes store the objects just created, so the change callbacks find them equal
            // to the fields and do not notify. This also replaces the metadata default objects
            // with per-model instances.
            this.SetCurrentValue(BrightnessProperty, m_brightness);
            this.SetCurrentValue(DarknessProperty, m_darkness);
            this.SetCurrentValue(SliceRangeProperty, m_sliceRange);
            this.SetCurrentValue(ThresholdProperty, m_threshold);
            this.SetCurrentValue(SamplingRateOptionsProperty, m_samplingRateOptions);

            this.SetCurrentValue(RayFunctionProperty, m_rayFunction);
            // Opacity and smoothness are kept as float but exposed as double properties, so the
            // values are widened here and narrowed again in their callbacks.
            this.SetCurrentValue(OpacityProperty, (double)m_opacity);
            this.SetCurrentValue(SmoothnessProperty, (double)m_smoothness);
            this.SetCurrentValue(EmptySpaceSkippingProperty, m_emptySpaceSkipping);
        }

        private void ResetSize()
        {
            // Default model size of 100 on each axis, also used when Size is set to null.
            this.m_size = new SizeDoubleXYZ(this, 100, 100, 100);
            this.SetCurrentValue(SizeProperty, m_size);
        }

        private void ResetRotation()
        {
            // A zero rotation gives an identity rotation matrix in UpdateWorldMatrix.
            this.m_rotation = new PointDoubleXYZ(this, 0, 0, 0);
            this.SetCurrentValue(RotationProperty, m_rotation);
        }

        private void ResetPosition()
        {
            // The position is in axis values, not world units; UpdateWorldMatrix maps it through
            // each axis's ValueToWorld.
            this.m_position = new PointDoubleXYZ(this, 55, 50, 50);
            this.SetCurrentValue(PositionProperty, m_position);
        }

        #endregion
        #region Methods

        protected override void Dispose(bool disposing)
        {
            // Sub-objects and the renderer volume are disposed only on the explicit dispose path.
            if (disposing)
            {
                if (m_position != null)
                {
                    m_position.Dispose();
                }
                if (m_rotation != null)
                {
                    m_rotation.Dispose();
                }
                if (m_size != null)
                {
                    m_size.Dispose();
                }
                if (m_brightness != null)
                {
                    m_brightness.Dispose();
                }
                if (m_darkness != null)
                {
                    m_darkness.Dispose();
                }
                if (m_sliceRange != null)
                {
                    m_sliceRange.Dispose();
                }
                if (m_threshold != null)
                {
                    m_threshold.Dispose();
                }
                if (m_ColorRangeToClip != null)
                {
                    m_ColorRangeToClip.Dispose();
                }
                if (m_samplingRateOptions != null)
                {
                    m_samplingRateOptions.Dispose();
                }
                if (m_volumeData != null)
                {
                    m_volumeData.Dispose();
                }

                this.DestroyVolume();
            }

            // References are cleared on both paths, so a model disposed from a finalizer drops its
            // buffers and axes without touching them.
            m_position = null;
            m_rotation = null;
            m_size = null;
            m_xAxis = null;
            m_yAxis = null;
            m_zAxis = null;
            m_brightness = null;
            m_darkness = null;
            m_sliceRange = null;
            m_threshold = null;
            m_samplingRateOptions = null;
            m_bitmapFrames = null;
            m_volumeData = null;
            m_imgData = null;
            m_ColorRangeToClip = null;
            // Left true so that nothing treats a disposed model as up to date.
            m_needsUpdate = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Rebuilds the volume viodel, if data source was changed.
        /// </summary>
        /// <param name="frames">New data.</param>
        private void UpdateData(BitmapFrame[] frames)
        {
            // Reloads the slices only when something differs: the first assignment, a different
            // frame count, or any frame that is not Equals to the stored one. Assigning a new
            // array holding the same ten frames in the same order does not reload.
            if (this.m_bitmapFrames == null)
            {
                this.LoadFromSlices(frames);
            }
            else
            {
                if (frames.Length != m_bitmapFrames.Length)
                {
                    this.LoadFromSlices(frames);
                }
                else
                {
                    for (int i = 0; i < frames.Length; i++)
                    {
                        // The first mismatch reloads all frames and stops the scan, since one
                        // reload covers every later difference.
                        if (!frames[i].Equals(m_bitmapFrames[i]))
                        {
                            this.LoadFromSlices(frames);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Initializes model.
        /// </summary>
        internal void InitializeVolume()
        {
            // Drops the renderer volume only when the chart is initialized and has a renderer. The
            // next RenderVolume then builds it again from m_imgData.
            if (ExtensionsClass.IsInitialized(m_Chart, false) && m_Chart.m_rd != null)
            {
                DestroyVolume();
            }
        }

        /// <summary>
        /// Destroys the volume model, if it was rendered before.
        /// </summary>
        internal void DestroyVolume()
        {
            // After disposal the image is flagged as out of date, so RenderVolume uploads the
            // buffer again instead of skipping the upload.
            if (m_volumeData != null)
            {
                m_volumeData.Dispose();
                m_volumeData = null;

                m_imgOutOfDate = true;
            }

            // Set even when there was no volume, so the model is always re-rendered after this
            // call.
            m_needsUpdate = true;
        }


        /// <summary>
        /// Draws the volume model.
        /// </summary>
        internal void RenderVolume()
        {
            // Each guard level ends the call quietly: no chart, no renderer, or no loaded data
            // means nothing is drawn.
            if (this.m_Chart != null)
            {
                if (m_Chart.m_rd != null)
                {
                    if (m_imgData != null)
                    {
                        try
                        {
                            // Upload happens only after a load or a destroy has flagged the image.
                            // Otherwise the existing GPU volume is reused and only its settings
                            // are refreshed below.
                            if (m_imgOutOfDate)
                            {
                                int maxImageSize = m_Chart.m_rd.MaxTextureSize();
                                // Width and height are those of the whole buffer. For example,
                                // with a texture limit of 16384, a 20000 x 512 image is refused
                                // and a warning is reported instead.
                                if (maxImageSize < m_width || maxImageSize < m_height)
                                {
                                    this.m_Chart.ReportMessage(MessageSeverity.Warning, MessageType.VolumeModelError, this, "Volume model can not be rendered: Enhance quality below maximum texture size", "", false, null);
                                }
                                else
                                {
                                    if (m_volumeData != null)
                                    {
                                        // An existing volume object is refilled in place rather
                                        // than created again.
                                        m_Chart.m_rd.UpdateVolume(m_volumeData, this.m_imgData, m_width, m_height, m_amountOfSlices);
                                    }
                                    else
                                    {
                                        m_volumeData = m_Chart.m_rd.CreateVolume(m_imgData, m_width, m_height, m_amountOfSlices);
                                    }

                                }

                                // Cleared even after a rejection, so an oversize warning is
                                // reported once per load rather than on every frame.
                                m_imgOutOfDate = false;
                            }

                            // After an oversize rejection, no volume is created here, and the
                            // check below returns.
                            if (m_volumeData == null && m_Chart.m_rd.MaxTextureSize() >= m_width && m_Chart.m_rd.MaxTextureSize() >= m_height)
                            {
                                this.m_volumeData = m_Chart.m_rd.CreateVolume(m_imgData, m_width, m_height, m_amountOfSlices);
                            }
                            if (m_volumeData == null)
                            {
                                return;
                            }

                            // All settings are pushed on every render call, whether or not they
                            // changed, so the renderer always matches the current field values.
                            m_Chart.m_rd.UpdateVolumeSamplingRateOptions(this.m_volumeData, this.m_samplingRateOptions.m_enabled, this.m_samplingRateOptions.m_manualSamplingRate, this.m_samplingRateOptions.m_targetFPS, this.m_samplingRateOptions.m_samplingRateRange.m_min, this.m_samplingRateOptions.m_samplingRateRange.m_max, this.m_samplingRateOptions.m_inerthness);
                            m_Chart.m_rd.UpdateVolumeBrtightness(this.m_volumeData, (float)this.m_brightness.m_dR, (float)this.m_brightness.m_dG, (float)this.m_brightness.m_dB);
                            m_Chart.m_rd.UpdateVolumeRayFunction(this.m_volumeData, this.m_rayFunction);
                            m_Chart.m_rd.UpdateVolumeDarkness(m_volumeData, (float)m_darkness.m_dR, (float)m_darkness.m_dG, (float)m_darkness.m_dB);
                            m_Chart.m_rd.UpdateVolumeSliceRange(m_volumeData, (float)m_sliceRange.m_min.m_dX, (float)m_sliceRange.m_min.m_dY, (float)m_sliceRange.m_min.m_dZ, (float)m_sliceRange.m_max.m_dX, (float)m_sliceRange.m_max.m_dY, (float)m_sliceRange.m_max.m_dZ);
                            m_Chart.m_rd.UpdateVolumeThreashold(m_volumeData, (float)m_threshold.m_min.m_dR, (float)m_threshold.m_min.m_dG, (float)m_threshold.m_min.m_dB, (float)m_threshold.m_max.m_dR, (float)m_threshold.m_max.m_dG, (float)m_threshold.m_max.m_dB);
                            m_Chart.m_rd.UpdateColorToClip(m_volumeData, (float)m_ColorRangeToClip.m_min.m_dR, (float)m_ColorRangeToClip.m_min.m_dG, (float)m_ColorRangeToClip.m_min.m_dB, (float)m_ColorRangeToClip.m_max.m_dR, (float)m_ColorRangeToClip.m_max.m_dG, (float)m_ColorRangeToClip.m_max.m_dB, m_ClipColorRange);
                            m_Chart.m_rd.UpdateVolumeOpacity(m_volumeData, m_opacity);
                            m_Chart.m_rd.UpdateVolumeSmoothness(m_volumeData, m_smoothness);
                            m_Chart.m_rd.UpdateVolumeEmptySpaceSkippingSamplingRate(m_volumeData, m_emptySpaceSkipping);

                        }
                        catch (Exception ex)
                        {
                            this.m_Chart.ReportMessage(MessageSeverity.RecoverableError, MessageType.VolumeModelError, this, "Volume Model was not rendered. Not enough DirectX resources.", ex.StackTrace, false, ex);
                        }
                        // Without an owner there are no axes or dimensions, so the matrix is not
                        // built and m_needsUpdate stays true.
                        if (m_Owner != null)
                        {
                            UpdateWorldMatrix();
                            m_needsUpdate = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds the model's world transform from size, rotation and position. IsMouseOver inverts
        /// it for picking.
        /// </summary>
        private void UpdateWorldMatrix()
        {
            // Axes can be missing when bindings were set before an owner existed, so they are
            // resolved again here.
            if (m_xAxis == null || m_yAxis == null || m_zAxis == null)
            {
                UpdateAxisBindings();
            }

            // Any missing input keeps the previous matrix instead of building a partial one.
            if (m_rotation == null || m_position == null || m_Owner == null || m_xAxis == null || m_yAxis == null || m_zAxis == null || m_Chart == null || m_Chart.m_rd == null)
            {
                return;
            }

            // SharpDX takes yaw, pitch and roll in that order, so the Y rotation is the yaw, X the
            // pitch and Z the roll. Degrees become radians, so a Y rotation of 90 gives a yaw of
            // π/2.
            Matrix matRotYawPitchRoll = Matrix.RotationYawPitchRoll((float)(Math.PI * this.m_rotation.m_dY / 180), (float)(Math.PI * this.m_rotation.m_dX / 180), (float)(Math.PI * this.m_rotation.m_dZ / 180));

            View3D chart = this.m_Owner as View3D;
            // Each position component is an axis value converted to world space against the
            // matching view dimension, so moving or rescaling an axis moves the model.
            float worldX = m_xAxis.ValueToWorld(this.m_position.X, chart.m_dimensions.m_dWidth);
            float worldY = m_yAxis.ValueToWorld(this.m_position.Y, chart.m_dimensions.m_dHeight);
            float worldZ = m_zAxis.ValueToWorld(this.m_position.Z, chart.m_dimensions.m_dDepth);

            // The size scales the model in world units on each axis, so size 100 on X makes the
            // model 100 world units wide.
            Matrix matScaling = Matrix.Scaling((float)m_size.m_dWidth, (float)m_size.m_dHeight, (float)m_size.m_dDepth);
            // The order is scale, then rotation, then translation, using SharpDX's row-vector
            // order. GetBoundingBoxCorners builds the same rotation, so the two must change
            // together.
            m_worldMatrix = matScaling * matRotYawPitchRoll * Matrix.Translation(worldX, worldY, worldZ);
        }

        /// <summary>
        /// Set binding axis from characters.
        /// </summary>
        private void UpdateAxisBindings()
        {
            // Maps each binding field to the owning view's primary or secondary axis. Without an
            // owner the axis fields are left unchanged.
            if (m_Owner == null)
            {
                return;
            }

            View3D view = this.m_Owner as View3D;
            if (m_xAxisBinding == Axis3DBinding.Primary)
            {
                m_xAxis = view.m_XAxisPrimary3D;
            }
            else
            {
                m_xAxis = view.m_XAxisSecondary3D;
            }

            if (m_yAxisBinding == Axis3DBinding.Primary)
            {
                m_yAxis = view.m_YAxisPrimary3D;
            }
            else
            {
                m_yAxis = view.m_YAxisSecondary3D;
            }

            if (m_zAxisBinding == Axis3DBinding.Primary)
            {
                m_zAxis = view.m_ZAxisPrimary3D;
            }
            else
            {
                m_zAxis = view.m_ZAxisSecondary3D;
            }
        }

        /// <summary>
        /// Checks if mouse is over this model.
        /// </summary>
        internal bool CheckMouseOver(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType type, SharpDX.Ray ray, HighlightingInfo highlight)
        {
            // The ray is stored before base processing because IsPositionOver has no ray parameter
            // and uses the last stored one.
            this.m_ray = ray;
            return base.ProcessUserInteraction(e, type, highlight, true, false, false);
        }

        public bool IsPositionOver(int x, int y)
        {
            float dist;
            // The distance output is discarded; only the hit result is returned.
            return IsMouseOver(x, y, m_ray, out dist);
        }

        /// <summary>
        /// Gets if mouse over model as a boolean. Return {true, false} to define if mouse is over the model.
        /// </summary>
        /// <param name="x">X-coordinate of the mouse over the model.</param>
        /// <param name="y">Y-coordinate of the mouse over the model.</param>
        /// <param name="ray">Ray in WPF space.</param>
        internal bool IsMouseOver(int x, int y, SharpDX.Ray ray, out float dist)
        {
            // Tests a screen position against the rendered volume. The result is false with dist
            // -1 when no volume exists or user interaction is off, and false with dist 0 when the
            // renderer reports a miss.
            this.m_ray = ray;
            dist = -1f;
            if (m_volumeData == null) return false;
            if (!m_bUserInteraction) return false;

            // Inverting the world matrix brings the ray into the model's own space, where the
            // renderer tests against the volume without scale, rotation or offset.
            Matrix invMat = m_worldMatrix;// get invert world Matrix
            invMat.Invert();

            SharpDX.Vector3 rayDir = new SharpDX.Vector3(ray.Direction.X, ray.Direction.Y, ray.Direction.Z);
            // TransformNormal ignores the translation, so the direction stays a pure direction
            // vector.
            Vector3.TransformNormal(ref rayDir, ref invMat, out rayDir);
            SharpDX.Vector3 rayPos = new SharpDX.Vector3(ray.Position.X, ray.Position.Y, ray.Position.Z);
            // TransformCoordinate applies the translation, so the ray origin moves with the
            // model's position while the direction does not.
            Vector3.TransformCoordinate(ref rayPos, ref invMat, out rayPos);
            SharpDX.Ray rayInVolumeSpace = new SharpDX.Ray(rayPos, rayDir);

            // On a hit the renderer fills dist, which callers can use to pick the nearest of
            // several models.
            if (m_Chart.m_rd.IsMouseOverVolumeData(m_volumeData, x, y, rayInVolumeSpace, null, null, out dist, true))
            {
                return true;
            }
            else
            {
                dist = 0;
                return false;
            }
        }

        /// <summary>
        /// Gets world coordintes of the voxel, on which the mouse is over.
        /// </summary>
        internal void GetBoundingBoxCorners<TList>(ref TList corners) where TList : IList<SharpDX.Vector3>
        {
            // Appends world-space corners of the visible part of the volume, set by the slice
            // range, to the caller's list without clearing it. Owners other than View3D add
            // nothing.
            if (this.m_Owner is View3D)
            {
                // The center of the slice range is shifted by 0.5 because the model is centered on
                // its origin. A range of 0 to 1 gives 0, and a range of 0.5 to 1 gives 0.5 + 0.25
                // - 0.5 = 0.25.
                float dirX = (float)(this.m_sliceRange.m_min.m_dX + ((this.m_sliceRange.m_max.m_dX - this.m_sliceRange.m_min.m_dX) / 2) - 0.5);
                float dirY = (float)(this.m_sliceRange.m_min.m_dY + ((this.m_sliceRange.m_max.m_dY - this.m_sliceRange.m_min.m_dY) / 2) - 0.5);
                float dirZ = (float)(this.m_sliceRange.m_min.m_dZ + ((this.m_sliceRange.m_max.m_dZ - this.m_sliceRange.m_min.m_dZ) / 2) - 0.5);

                // Offsets are scaled by the model size. With a width of 100, a center of 0.25 lies
                // 25 units from the middle.
                float centerX = (float)(dirX * this.m_size.m_dWidth);
                float centerY = (float)(dirY * this.m_size.m_dHeight);
                float centerZ = (float)(dirZ * this.m_size.m_dDepth);

                // The box size is the range span times the model size, so a span of 0.5 with a
                // width of 100 gives 50.
                SizeFloat3D sizeInSliceSpace = new SizeFloat3D((float)((this.m_sliceRange.m_max.m_dX - this.m_sliceRange.m_min.m_dX) * this.m_size.m_dWidth), (float)((this.m_sliceRange.m_max.m_dY - this.m_sliceRange.m_min.m_dY) * this.m_size.m_dHeight), (float)((this.m_sliceRange.m_max.m_dZ - this.m_sliceRange.m_min.m_dZ) * this.m_size.m_dDepth));

                RectFloat3D bbInSliceSpace = new RectFloat3D(new PointFloat3D(centerX, centerY, centerZ), sizeInSliceSpace);

                // The same yaw, pitch and roll mapping as in UpdateWorldMatrix. Size is already
                // applied above, so only rotation is used here.
                Matrix rotMat = Matrix.RotationYawPitchRoll((float)(Math.PI * this.m_rotation.m_dY / 180), (float)(Math.PI * this.m_rotation.m_dX / 180), (float)(Math.PI * this.m_rotation.m_dZ / 180)); //should be same as in RD

                View3D chart2 = this.m_Owner as View3D;
                SharpDX.Vector3 position = new SharpDX.Vector3(this.m_xAxis.ValueToWorld(this.m_position.m_dX, chart2.m_dimensions.m_dWidth), this.m_yAxis.ValueToWorld(this.m_position.m_dY, chart2.m_dimensions.m_dHeight), this.m_zAxis.ValueToWorld(this.m_position.m_dZ, chart2.m_dimensions.m_dDepth));

                for (int i = 0; i < bbInSliceSpace.Corners.Length; i++)
                {
                    // Each corner is rotated about the model center and then moved to the world
                    // position, matching the scale, rotate and translate order of the world
                    // matrix.
                    corners.Add(position + Vector3.TransformCoordinate(new SharpDX.Vector3(bbInSliceSpace.Corners[i].X, bbInSliceSpace.Corners[i].Y, bbInSliceSpace.Corners[i].Z), rotMat));
                }
            }
        }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        /// <returns> Empty string. </returns>
        public override String ToString()
        {
            return "";
        }
        /// <summary>
        /// Marks the model for update before forwarding, and passes this model as the sender
        /// whatever sender was given.
        /// </summary>
        internal override void ModelChanged(Object sender, Object source, UInt32 when, String value)
        {
            this.m_needsUpdate = true;

            base.ModelChanged(this, source, when, value);
        }
        internal override bool SetOwner(IChartNodeInt owner)
        {
            // The base result marks the model for update. The child results only affect the
            // returned flag.
            bool flag = base.SetOwner(owner);
            this.m_needsUpdate |= flag;
            // Axes are resolved as soon as an owner is attached, so bindings set earlier take
            // effect.
            UpdateAxisBindings();
            if (m_size != null)
            {
                flag |= m_size.SetOwner(this);
            }

            if (m_rotation != null)
            {
                flag |= m_rotation.SetOwner(this);
            }

            if (m_position != null)
            {
                flag |= m_position.SetOwner(this);
            }

            if (m_brightness != null)
            {
                flag |= m_brightness.SetOwner(this);
            }

            if (m_darkness != null)
            {
                flag |= m_darkness.SetOwner(this);
            }

            if (m_ColorRangeToClip != null)
            {
                flag |= m_ColorRangeToClip.SetOwner(this);
            }

            if (m_sliceRange != null)
            {
                flag |= m_sliceRange.SetOwner(this);
            }

            if (m_threshold != null)
            {
                flag |= m_threshold.SetOwner(this);
            }

            if (m_samplingRateOptions != null)
            {
                flag |= m_samplingRateOptions.SetOwner(this);
            }

            if (m_position != null)
            {
                flag |= m_position.SetOwner(this);
            }
            // True when any of the owner assignments reported a change.
            return flag;
        }


        #endregion

        #region DependencyProperty

        /// <summary>
        /// Starts as null in the metadata, but Construct replaces it per model, and SetSize turns a
        /// later null into the default size.
        /// </summary>
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(SizeDoubleXYZ), typeof(VolumeModel), new PropertyMetadata(null, new System.Windows.PropertyChangedCallback(VolumeModel.OnSizeChanged)));
        /// <summary>
        /// Gets or sets size. This is a dependency property.
        /// </summary>
        [Description("Gets or sets size. This is a dependency property.")]
        public SizeDoubleXYZ Size
        {
            get { return (SizeDoubleXYZ)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }
        public static readonly DependencyProperty RotationProperty = DependencyProperty.Register("Rotation", typeof(PointDoubleXYZ), typeof(VolumeModel), new PropertyMetadata(null, new System.Windows.PropertyChangedCallback(VolumeModel.OnRotationChanged)));
        /// <summary>
        /// Gets or sets rotating angles, in degrees. This is a dependency property.
        /// </summary>
        [Description("Gets or sets rotating angles, in degrees. This is a dependency property.")]
        public PointDoubleXYZ Rotation
        {
            get { return (PointDoubleXYZ)GetValue(RotationProperty); }
            set { SetValue(RotationProperty, value); }
        }
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(PointDoubleXYZ), typeof(VolumeModel), new PropertyMetadata(null, new System.Windows.PropertyChangedCallback(VolumeModel.OnPositionChanged)));
        /// <summary>
        /// Gets or sets position. This is a dependency property.
        /// </summary>
        [Description("Gets or sets position. This is a dependency property.")]
        public PointDoubleXYZ Position
        {
            get { return (PointDoubleXYZ)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }
        /// <summary>
        /// A change reaches SetXAxisBinding only when the new value differs from m_xAxisBinding,
        /// which avoids loops when the field is already in step.
        /// </summary>
        public static readonly DependencyProperty XAxisBindingProperty = DependencyProperty.Register("XAxisBinding", typeof(Axis3DBinding), typeof(VolumeModel), new PropertyMetadata(Axis3DBinding.Primary, new System.Windows.PropertyChangedCallback(VolumeModel.OnXAxisBindingChanged)));
        /// <summary>
        /// Gets or sets X axis binding. This is a dependency property.
        /// </summary>
        [Description("Gets or sets X axis binding. This is a dependency property.")]
        [DefaultValue(typeof(Axis3DBinding), "Primary")]
        public Axis3DBinding XAxisBinding
        {
            get { return (Axis3DBinding)GetValue(XAxisBindingProperty); }
            set { SetValue(XAxisBindingProperty, value); }
        }
        public static readonly DependencyProperty YAxisBindingProperty = DependencyProperty.Register("YAxisBinding", typeof(Axis3DBinding), typeof(VolumeModel), new PropertyMetadata(Axis3DBinding.Primary, new System.Windows.PropertyChangedCallback(VolumeModel.OnYAxisBindingChanged)));
        /// <summary>
        /// Gets or sets Y axis binding. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Y axis binding. This is a dependency property.")]
        [DefaultValue(typeof(Axis3DBinding), "Primary")]
        public Axis3DBinding YAxisBinding
        {
            get { return (Axis3DBinding)GetValue(YAxisBindingProperty); }
            set { SetValue(YAxisBindingProperty, value); }
        }
        public static readonly DependencyProperty ZAxisBindingProperty = DependencyProperty.Register("ZAxisBinding", typeof(Axis3DBinding), typeof(VolumeModel), new PropertyMetadata(Axis3DBinding.Primary, new System.Windows.PropertyChangedCallback(VolumeModel.OnZAxisBindingChanged)));
        /// <summary>
        /// Gets or sets Z axis binding. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Z axis binding. This is a dependency property.")]
        [DefaultValue(typeof(Axis3DBinding), "Primary")]
        public Axis3DBinding ZAxisBinding
        {
            get { return (Axis3DBinding)GetValue(ZAxisBindingProperty); }
            set { SetValue(ZAxisBindingProperty, value); }
        }
        /// <summary>
        /// Set by every change path and cleared only at the end of RenderVolume when an owner
        /// exists.
        /// </summary>
        [NonSerialized]
        internal bool m_needsUpdate = true;
        /// <summary>
        /// Gets or sets model file name. This is a dependency property.
        /// </summary>
        [Description("Gets or sets model file name. This is a dependency property.")]
        [DefaultValue("")]
        public BitmapFrame[] Data
        {
            // A plain property backed by m_bitmapFrames, not a dependency property. The getter
            // returns whatever frames LoadFromSlices last stored.
            get
            {
                return m_bitmapFrames;
            }
            set
            {
                // UpdateData may skip reloading when the frames match. The model is still marked
                // for update and a change is still reported.
                UpdateData(value);
                m_needsUpdate = true;
                this.NotifyChanged(0, null);
            }
        }

        /// <summary>
        /// The callback writes the base class's m_bVisible field and marks the model for update
        /// without a change notification.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(VolumeModel), new PropertyMetadata(true, new System.Windows.PropertyChangedCallback(VolumeModel.OnVisibleChanged)));
        /// <summary>
        /// Gets or sets if model is visible. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if model is visible. This is a dependency property.")]
        [DefaultValue(typeof(bool), "true")]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        /// <summary>
        /// The metadata default is one instance for all models; Construct overrides it per model.
        /// The getter reads the field, which the callback keeps in step with the property.
        /// </summary>
        public static readonly DependencyProperty SamplingRateOptionsProperty = DependencyProperty.Register("SamplingRateOptions", typeof(SamplingRateOptions), typeof(VolumeModel), new PropertyMetadata(new SamplingRateOptions(), new System.Windows.PropertyChangedCallback(VolumeModel.OnSamplingRateOptionsChanged)));
        /// <summary>
        /// Set of setting for Sampling Rate Manager.
        /// </summary>
        [Description("Set of setting for Sampling Rate Manager.")]
        public SamplingRateOptions SamplingRateOptions
        {
            get
            {
                return this.m_samplingRateOptions;
            }
            set
            {
                SetValue(SamplingRateOptionsProperty, value);
            }
        }

        /// <summary>
        /// The getter returns m_rayFunction, which OnRayFunctionChanged keeps in step with the
        /// property value.
        /// </summary>
        public static readonly DependencyProperty RayFunctionProperty = DependencyProperty.Register("RayFunction", typeof(RayFunction), typeof(VolumeModel), new PropertyMetadata(RayFunction.Isosurface, new System.Windows.PropertyChangedCallback(VolumeModel.OnRayFunctionChanged)));
        /// <summary>
        /// Enum specifies Ray Function, which is used to render the model.
        /// </summary>
        [Description("Enum specifies Ray Function, which is used to render the model.")]
        public RayFunction RayFunction
        {
            get
            {
                return this.m_rayFunction;
            }
            set
            {
                SetValue(RayFunctionProperty, value);
            }
        }

        /// <summary>
        /// Getter and setter go through different storage. The callback copies each new object into
        /// m_brightness and takes ownership of it.
        /// </summary>
        public static readonly DependencyProperty BrightnessProperty = DependencyProperty.Register("Brightness", typeof(PointRGB), typeof(VolumeModel), new PropertyMetadata(new PointRGB(1.0, 1.0, 1.0), new System.Windows.PropertyChangedCallback(VolumeModel.OnBrightnessChanged)));
        /// <summary>
        /// Brightness option of the transfer function.
        /// </summary>
        [Description("Brightness option of the transfer function.")]
        [DefaultValue(typeof(PointRGB), "new PointRGB(1, 1, 1)")]
        public PointRGB Brightness
        {
            get
            {
                return this.m_brightness;
            }
            set
            {
                SetValue(BrightnessProperty, value);
            }
        }

        public static readonly DependencyProperty DarknessProperty = DependencyProperty.Register("Darkness", typeof(PointRGB), typeof(VolumeModel), new PropertyMetadata(new PointRGB(0.0, 0.0, 0.0), new System.Windows.PropertyChangedCallback(VolumeModel.OnDarknessChanged)));
        /// <summary>
        /// Darkness option of the transfer function.
        /// </summary>
        [Description("Darkness option of the transfer function.")]
        [DefaultValue(typeof(PointRGB), "new PointRGB(0, 0, 0)")]
        public PointRGB Darkness
        {
            get
            {
                return this.m_darkness;
            }
            set
            {
                SetValue(DarknessProperty, value);
            }
        }

        /// <summary>
        /// The metadata default covers the full 0 to 1 range; Construct gives each model its own
        /// owned copy.
        /// </summary>
        public static readonly DependencyProperty SliceRangeProperty = DependencyProperty.Register("SliceRange", typeof(RangeXYZ), typeof(VolumeModel), new PropertyMetadata(new RangeXYZ(new PointDoubleXYZ(0, 0, 0), new PointDoubleXYZ(1, 1, 1)), new System.Windows.PropertyChangedCallback(VolumeModel.OnSliceRangeChanged)));
        /// <summary>
        /// Slice Range settings per every dimension.
        /// </summary>
        [Description("Slice Range settings per every dimension.")]
        [DefaultValue(typeof(RangeXYZ), "new PointDoubleXYZ(0, 0, 0), new PointDoubleXYZ(1, 1, 1)")]
        public RangeXYZ SliceRange
        {
            get
            {
                return this.m_sliceRange;
            }
            set
            {
                SetValue(SliceRangeProperty, value);
            }
        }

        public static readonly DependencyProperty ColorRangeToClipProperty = DependencyProperty.Register("ColorRangeToClip", typeof(RangeRGB), typeof(VolumeModel), new PropertyMetadata(new RangeRGB(new PointRGB(0, 0, 0), new PointRGB(0, 0, 0)), new System.Windows.PropertyChangedCallback(VolumeModel.OnColorRangeToClipChanged)));
        /// <summary>
        /// Color clip settings, to cut away range of colors.
        /// </summary>
        [Description("Color clip settings, to cut away range of colors.")]
        [DefaultValue(typeof(RangeRGB), "new PointRGB(0.0, 0.0, 0.0), new PointRGB(0.0, 0.0, 0.0)")]
        public RangeRGB ColorRangeToClip
        {
            get
            {
                return this.m_ColorRangeToClip;
            }
            set
            {
                SetValue(ColorRangeToClipProperty, value);
            }
        }

        /// <summary>
        /// Stored in m_ClipColorRange by its callback and read only when RenderVolume calls
        /// UpdateColorToClip.
        /// </summary>
        public static readonly DependencyProperty ClipColorRangeProperty = DependencyProperty.Register("ClipColorRange", typeof(bool), typeof(VolumeModel), new PropertyMetadata(false, new System.Windows.PropertyChangedCallback(VolumeModel.OnClipColorRangeChanged)));
        /// <summary>
        /// Enables Color clipping ability
        /// </summary>
        [Description("Enables Color clipping ability")]
        [DefaultValue(typeof(bool), "false")]
        public bool ClipColorRange
        {
            get
            {
                return this.m_ClipColorRange;
            }
            set
            {
                SetValue(ClipColorRangeProperty, value);
            }
        }

        public static readonly DependencyProperty ThresholdProperty = DependencyProperty.Register("Threshold", typeof(RangeRGB), typeof(VolumeModel), new PropertyMetadata(new RangeRGB(new PointRGB(1.0, 1.0, 1.0), new PointRGB(1.0, 1.0, 1.0)), new System.Windows.PropertyChangedCallback(VolumeModel.OnThresholdChanged)));
        /// <summary>
        /// Threshold settings, to cut away unaccepted part of the model.
        /// </summary>
        [Description("Threshold settings, to cut away unaccepted part of the model.")]
        [DefaultValue(typeof(RangeRGB), "new PointRGB(0, 0, 0), new PointRGB(1, 1, 1)")]
        public RangeRGB Threshold
        {
            get
            {
                return this.m_threshold;
            }
            set
            {
                SetValue(ThresholdProperty, value);
            }
        }

        /// <summary>
        /// Narrowed to float in the callback, so a set value of 0.1 is held as the nearest float.
        /// </summary>
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(VolumeModel), new PropertyMetadata((double)1, new System.Windows.PropertyChangedCallback(VolumeModel.OnOpacityChanged)));
        /// <summary>
        /// Opacity for semi-transparent volume rendering.
        /// </summary>
        [Description("Opacity for semi-transparent volume rendering.")]
        [DefaultValue(typeof(double), "1")]
        public double Opacity
        {
            get
            {
                return this.m_opacity;
            }
            set
            {
                SetValue(OpacityProperty, value);
            }
        }

        public static readonly DependencyProperty SmoothnessProperty = DependencyProperty.Register("Smoothness", typeof(double), typeof(VolumeModel), new PropertyMetadata((double)1, new System.Windows.PropertyChangedCallback(VolumeModel.OnSmoothnessChanged)));
        /// <summary>
        /// Smoothness settings for Iso-Surface rendering.
        /// </summary>
        [Description("Smoothness settings for Iso-Surface rendering.")]
        [DefaultValue(typeof(double), "1")]
        public double Smoothness
        {
            get
            {
                return this.m_smoothness;
            }
            set
            {
                SetValue(SmoothnessProperty, value);
            }
        }

        /// <summary>
        /// Passed to UpdateVolumeEmptySpaceSkippingSamplingRate on each render.
        /// </summary>
        public static readonly DependencyProperty EmptySpaceSkippingProperty = DependencyProperty.Register("EmptySpaceSkipping", typeof(int), typeof(VolumeModel), new PropertyMetadata(128, new System.Windows.PropertyChangedCallback(VolumeModel.OnEmptySpaceSkippingChanged)));
        /// <summary>
        /// Sampling rate for empty space skipping settings. Low level increases performance, but can reveal some artifacts.
        /// </summary>
        [Description("Sampling rate for empty space skipping settings. Low level increases performance, but can reveal some artifacts.")]
        [DefaultValue(typeof(int), "128")]
        public int EmptySpaceSkipping
        {
            get
            {
                return this.m_emptySpaceSkipping;
            }
            set
            {
                SetValue(EmptySpaceSkippingProperty, value);
            }
        }
        #endregion

        internal static void OnSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel volumeModel = (VolumeModel)d;
            SizeDoubleXYZ sizeDoubleXYZ = (SizeDoubleXYZ)e.NewValue;
            // Compares with the field so that writes made from SetSize or Construct, where the
            // field already holds the object, do not call SetSize again.
            if (volumeModel.m_size != sizeDoubleXYZ)
            {
                volumeModel.SetSize(sizeDoubleXYZ);
            }
        }
        internal static void OnRotationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel volumeModel = (VolumeModel)d;
            PointDoubleXYZ pointDoubleXYZ = (PointDoubleXYZ)e.NewValue;
            if (volumeModel.m_rotation != pointDoubleXYZ)
            {
                volumeModel.SetRotation(pointDoubleXYZ);
            }
        }
        internal static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel volumeModel = (VolumeModel)d;
            PointDoubleXYZ pointDoubleXYZ = (PointDoubleXYZ)e.NewValue;
            if (volumeModel.m_position != pointDoubleXYZ)
            {
                volumeModel.SetPosition(pointDoubleXYZ);
            }
        }
        internal static void OnXAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel volumeModel = (VolumeModel)d;
            Axis3DBinding axis3DBinding = (Axis3DBinding)e.NewValue;
            if (volumeModel.m_xAxisBinding != axis3DBinding)
            {
                volumeModel.SetXAxisBinding(axis3DBinding);
            }
        }
        internal static void OnYAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel volumeModel = (VolumeModel)d;
            Axis3DBinding axis3DBinding = (Axis3DBinding)e.NewValue;
            if (volumeModel.m_yAxisBinding != axis3DBinding)
            {
                volumeModel.SetYAxisBinding(axis3DBinding);
            }
        }
        internal static void OnZAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel volumeModel = (VolumeModel)d;
            Axis3DBinding axis3DBinding = (Axis3DBinding)e.NewValue;
            if (volumeModel.m_zAxisBinding != axis3DBinding)
            {
                volumeModel.SetZAxisBinding(axis3DBinding);
            }
        }
        internal static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel volumeModel = (VolumeModel)d;
            bool flag = (bool)e.NewValue;
            // Only a real change touches the field, so repeated writes do not force extra updates.
            if (volumeModel.m_bVisible != flag)
            {
                volumeModel.m_bVisible = flag;
                volumeModel.m_needsUpdate = true;
            }
        }
        internal static void OnSamplingRateOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel volumeModel = (VolumeModel)d;
            SamplingRateOptions samplingRateOptions = (SamplingRateOptions)e.NewValue;
            if (volumeModel.m_samplingRateOptions != samplingRateOptions)
            {
                volumeModel.m_samplingRateOptions = samplingRateOptions;
                // Ownership is taken only when the object belongs elsewhere, so changes to the new
                // options mark this model for update.
                if (volumeModel.m_samplingRateOptions.m_Owner != volumeModel)
                {
                    volumeModel.m_samplingRateOptions.SetOwner(volumeModel);
                }
                volumeModel.m_needsUpdate = true;
                volumeModel.NotifyChanged(0, null);
            }
        }
        internal static void OnRayFunctionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel volumeModel = (VolumeModel)d;
            RayFunction rayFunction = (RayFunction)e.NewValue;
            if (volumeModel.m_rayFunction != rayFunction)
            {
                volumeModel.m_rayFunction = rayFunction;
                volumeModel.m_needsUpdate = true;
                volumeModel.NotifyChanged(0, null);
            }
        }
        internal static void OnBrightnessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel volumeModel = (VolumeModel)d;
            PointRGB pointRGB = (PointRGB)e.NewValue;
            if (volumeModel.m_brightness != pointRGB)
            {
                // The field is replaced before the owner check, so the check tests the newly
                // assigned object.
                volumeModel.m_brightness = pointRGB;
                if (volumeModel.m_brightness.m_Owner != volumeModel)
                {
                    volumeModel.m_brightness.SetOwner(volumeModel);
                }
                volumeModel.m_needsUpdate = true;
                volumeModel.NotifyChanged(0, null);
            }
        }
        internal static void OnDarknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel volumeModel = (VolumeModel)d;
            PointRGB pointRGB = (PointRGB)e.NewValue;
            if (volumeModel.m_darkness != pointRGB)
            {
                volumeModel.m_darkness = pointRGB;
                if (volumeModel.m_darkness.m_Owner != volumeModel)
                {
                    volumeModel.m_darkness.SetOwner(volumeModel);
                }
                volumeModel.m_needsUpdate = true;
                volumeModel.NotifyChanged(0, null);
            }
        }
        internal static void OnSliceRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel volumeModel = (VolumeModel)d;
            RangeXYZ rangeXYZ = (RangeXYZ)e.NewValue;
            if (volumeModel.m_sliceRange != rangeXYZ)
            {
                volumeModel.m_sliceRange = rangeXYZ;
                // An object shared from elsewhere is taken over, so later edits to its bounds
                // reach this model.
                if (volumeModel.m_sliceRange.m_Owner != volumeModel)
                {
                    volumeModel.m_sliceRange.SetOwner(volumeModel);
                }
                volumeModel.m_needsUpdate = true;
                volumeModel.NotifyChanged(0, null);
            }
        }
        internal static void OnColorRangeToClipChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel volumeModel = (VolumeModel)d;
            RangeRGB rangeRGB = (RangeRGB)e.NewValue;
            if (volumeModel.m_ColorRangeToClip != rangeRGB)
            {
                volumeModel.m_ColorRangeToClip = rangeRGB;
                if (volumeModel.m_ColorRangeToClip.m_Owner != volumeModel)
                {
                    // Goes through the property getter, which returns the field assigned just
                    // above, so it is the same object as m_ColorRangeToClip.
                    volumeModel.ColorRangeToClip.SetOwner(volumeModel);
                }
                volumeModel.m_needsUpdate = true;
                volumeModel.NotifyChanged(0, null);
            }
        }
        internal static void OnClipColorRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel volumeModel = (VolumeModel)d;
            bool flag = (bool)e.NewValue;
            if (volumeModel.m_ClipColorRange != flag)
            {
                volumeModel.m_ClipColorRange = flag;
                volumeModel.m_needsUpdate = true;
                volumeModel.NotifyChanged(0, null);
            }
        }
        internal static void OnThresholdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel volumeModel = (VolumeModel)d;
            RangeRGB rangeRGB = (RangeRGB)e.NewValue;
            if (volumeModel.m_threshold != rangeRGB)
            {
                volumeModel.m_threshold = rangeRGB;
                if (volumeModel.m_threshold.m_Owner != volumeModel)
                {
                    volumeModel.m_threshold.SetOwner(volumeModel);
                }
                volumeModel.m_needsUpdate = true;
                volumeModel.NotifyChanged(0, null);
            }
        }
        internal static void OnOpacityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel volumeModel = (VolumeModel)d;
            double num = (double)e.NewValue;
            // The stored float is widened for the compare. An unchanged value skips the update and
            // notification.
            if ((double)volumeModel.m_opacity != num)
            {
                volumeModel.m_opacity = (float)num;
                volumeModel.m_needsUpdate = true;
                volumeModel.NotifyChanged(0, null);
            }
        }
        internal static void OnSmoothnessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel volumeModel = (VolumeModel)d;
            double num = (double)e.NewValue;
            if ((double)volumeModel.m_smoothness != num)
            {
                volumeModel.m_smoothness = (float)num;
                volumeModel.m_needsUpdate = true;
                volumeModel.NotifyChanged(0, null);
            }
        }
        internal static void OnEmptySpaceSkippingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VolumeModel volumeModel = (VolumeModel)d;
            int num = (int)e.NewValue;
            // Any int is accepted without a range check and is forwarded unchanged on the next
            // render.
            if (volumeModel.m_emptySpaceSkipping != num)
            {
                volumeModel.m_emptySpaceSkipping = num;
                volumeModel.m_needsUpdate = true;
                volumeModel.NotifyChanged(0, null);
            }
        }
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning starts from this instance. The new model shares the chart
            // reference but has no owner, and fields outside the dependency properties, such as
            // the pixel buffer, are not set here.
            return new VolumeModel(this.m_Chart);
        }

        /// <summary>
        /// Returns ceil(sqrt(slices)), or 0 when that many images of the larger side would reach
        /// the renderer's maximum texture size. For example, 10 slices of 256 x 200 give 4, since 4
        /// * 256 = 1024 is below a limit of 16384. It needs m_Chart and its renderer to be set.
        /// </summary>
        private int GetSlicesPerRow(int width, int height, int slices)
        {
            int val = (int)Math.Ceiling(Math.Sqrt((double)slices));
            int img1mayor = (width > height) ? width : height;

            if (val * img1mayor < this.m_Chart.m_rd.MaxTextureSize())
            {
                return val;
            }
            return 0;
        }
    }
}
