/*
 * Static helpers for a WPF charting library. They cover bitmap conversion, tiling, antialiasing
 * and colour mapping, colour and gradient arithmetic, plane geometry, great-circle map routes, CSV
 * number text, axis tick ordering and deduplication, and diagnostic report gathering.
 * Pointer-based bitmap routines first redraw non-32bpp input through ConvertImageToFormat32bppArgb
 * so every pixel can be read as four bytes. CreateMap and CreateBitmapDataFromFrames (through
 * ConvertData2Map) share one square-grid tile layout with a one-pixel border per cell. Route
 * methods call CalcBeginVectorAngle before GenerateGreatCircleCoordsHelper, and CSV callers pair
 * GetSeparatorCharacters with the text and parse helpers; the class keeps no mutable static state.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Text;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Globalization;
using Arction.Wpf.ChartingMVVM.Axes;
using System.IO;
using Arction.RenderingEngine;
using UICustomAxisTick = Arction.Wpf.ChartingMVVM.Axes.CustomAxisTick;
using RDColor = Arction.RenderingDefinitions.ColorRD;
using RDSizeF = Arction.RenderingDefinitions.SizeFloat;
using RDIBitmapData = Arction.RenderingDefinitions.IBitmapData;
using RDRectangle = Arction.RenderingDefinitions.RectangleRD;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Apart from the instance method GetRDColorValue every member is static, and the class holds
    /// no fields beyond the constants below, so no call depends on another having run first.
    /// </summary>
    [Description("Chart tools provides versatile static methods.")]
    public class ChartTools
    {
		#region Constants fields

        /// <summary>
        /// Single-precision quarter turn returned by Atan2f for vertical directions and used as the
        /// offset in its steep-slope formula.
        /// </summary>
        const float PIHalf = (float)(Math.PI / 2.0);
        /// <summary>
        /// Double-precision counterpart, compared against the tilt angle in CalcBeginVectorAngle,
        /// where an exact right angle makes the route unsolvable.
        /// </summary>
        const double PIHalfD = Math.PI / 2.0;
        /// <summary>
        /// Raster-operation code handed to BitBlt in CaptureControlToBitmap; in Win32 the name
        /// SRCCOPY denotes a plain copy of the source pixels.
        /// </summary>
        const int SRCCOPY = 0x00CC0020;

		#endregion

        #region Windows DLL imports

        /// <summary>
        /// GDI block transfer between two device contexts; CaptureControlToBitmap uses it to copy
        /// the control's on-screen pixels into a memory bitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth,
          int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, int dwRop);

        /// <summary>
        /// Retrieves a value that indicates whether the specified process is running under WOW64 (emu).
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static internal extern bool IsWow64Process(IntPtr hProcess, ref bool wow64Process);

        /// <summary>
        /// Gets directory where 32 bit OS files are located when running under WOW64 (emu).
        /// </summary>
        [DllImport("kernel32.dll")]
        static internal extern UInt32 GetSystemWow64Directory(
           [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpBuffer, [MarshalAs(UnmanagedType.U4)] UInt32 uSize);        

        #endregion

        #region Utility methods
        /// <summary>
        /// Wraps a WinForms bitmap for the rendering engine. When options are given, the
        /// chart-level values are copied into the rendering engine's own options type and the
        /// wrapper is replaced by an antialiased copy; with null options the plain wrapper is
        /// returned.
        /// </summary>
        static internal RDIBitmapData GetBitmapData(Bitmap bitmap, BitmapAntialiasOptions options)
        {
            RDIBitmapData bitmapData = new Arction.RenderingEngine.BitmapDataWinForms(bitmap);
            Arction.RenderingDefinitions.BitmapAntialiasOptions optionsRendering = null;
            if(options != null)
            {
                optionsRendering = new Arction.RenderingDefinitions.BitmapAntialiasOptions()
                {
                    ActualPixelWeight = options.ActualPixelWeight,
                    BlurRadius = options.BlurRadius,
                    ResolutionDivider = options.ResolutionDivider
                };
            }
            // optionsRendering is non-null exactly when options was non-null, so this branch runs
            // only for callers that asked for antialiasing.
            if(optionsRendering != null)
            {
                bitmapData = RenderingEngineBase.AntiAliasBitmapData(bitmapData, optionsRendering);
            }
            return bitmapData;
        }

		/// <summary>
        /// Copies (clone) read-only source image and convert pixelformat to 32bppArgb.
        /// </summary>
        /// <param name="sourceImage">Source image</param>
        public static Image ConvertImageToFormat32bppArgb(Image sourceImage) // PixelFormat.Format32bppArgb
        {
            // A fresh 32bpp ARGB bitmap of the same pixel size; drawing the source into it
            // converts any input format, including indexed ones whose pixels can't be locked as
            // 32bpp directly.
            Image bitmapIn = new Bitmap(sourceImage.Width, sourceImage.Height, PixelFormat.Format32bppArgb);
            Graphics g = Graphics.FromImage(bitmapIn);
            // Source and destination rectangles match in pixels, so the image is copied one to one
            // without scaling.
            g.DrawImage(sourceImage, new Rectangle(0, 0, bitmapIn.Width, bitmapIn.Height), 0, 0, sourceImage.Width,
                sourceImage.Height, GraphicsUnit.Pixel);
            // The Graphics is released before returning; the caller owns the returned bitmap.
            g.Dispose();
            return bitmapIn;
        }

        /// <summary>
        /// Load resource by the name. Specify 'namespace.resourceName' as 'resourceName'. Specifiy run time assembly of chart application 
        /// as 'resourceAssembly', for example 'GetType().Assembly'.
        /// </summary>
        public static Image ImageFromResource(string resourceName, Assembly resourceAssembly)
        {
            // The manifest name is built as "<assembly simple name>.<resourceName>", so for an
            // assembly named App and resourceName "Images.logo.png" the lookup is
            // "App.Images.logo.png".
            string nameSpace = resourceAssembly.GetName().Name;
            String resourceLocation = nameSpace + "." + resourceName;
            System.IO.Stream fileStream = resourceAssembly.GetManifestResourceStream(resourceLocation);
            // A resource that isn't found yields a null stream, and the method then returns null
            // instead of throwing.
            if (fileStream == null)
            {
                return null;
            }
            return Image.FromStream(fileStream);
        }

        /// <summary>
        /// Load resource by the name, WPF version. Specify 'namespace.resourceName' as 'resourceName'. Specifiy run time assembly of chart application 
        /// as 'resourceAssembly', for example 'GetType().Assembly'.
        /// </summary>
        public static BitmapFrame ImageFromResourceWpf(string resourceName, Assembly resourceAssembly)
        {
            // Same name rule as ImageFromResource, but the result is a WPF frame decoded fully
            // before the stream is disposed.
            string nameSpace = resourceAssembly.GetName().Name;
            String resourceLocation = nameSpace + "." + resourceName;
            using (System.IO.Stream fileStream = resourceAssembly.GetManifestResourceStream(resourceLocation))
            {
                if (fileStream != null)
                {
                    // The stream is disposed after Create. OnLoad decodes the frame
                    // before the stream closes.
                    return BitmapFrame.Create(fileStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                }
            }
            // Reached only when no resource matches the composed name.
            return null;
        }

        /// <summary>
        /// Load resource by the named, assumes that the fully qualified resource name is provided. Specifiy run time assembly of chart application 
        /// as 'resourceAssembly', for example 'GetType().Assembly'.
        /// </summary>
        public static Image ImageFromResourceFullName(string fullyQualifiedName, Assembly resourceAssembly)
        {
            // No prefix is added here, so the caller passes the exact manifest resource name.
            System.IO.Stream fileStream = resourceAssembly.GetManifestResourceStream(fullyQualifiedName);
            if (fileStream == null)
            {
                return null;
            }
            return Image.FromStream(fileStream);
        }

        /// <summary>
        /// Creates an image of the control.
        /// </summary>
        /// <param name="control">The control to create.</param>
        /// <returns>The <see cref="Bitmap"/> of the control.</returns>
        public static Bitmap CaptureControlToBitmap(System.Windows.Forms.Control control)
        {
            // Copies what the control currently shows on screen; nothing is re-rendered.
            Bitmap bitmap;
            using (Graphics graphic = control.CreateGraphics())
            {
                // The bitmap is sized to the control and created from the control's Graphics, so
                // it takes that surface's resolution.
                bitmap = new Bitmap(control.Width, control.Height, graphic);
                using (Graphics memoryGraphics = Graphics.FromImage(bitmap))
                {
                    // Each GetHdc is paired with ReleaseHdc on the same Graphics, and both
                    // releases happen before the using blocks dispose the Graphics objects.
                    IntPtr deviceContext = graphic.GetHdc();
                    IntPtr memoryGraphicsHdc = memoryGraphics.GetHdc();
                    BitBlt(memoryGraphicsHdc, 0, 0, control.Width, control.Height, deviceContext, 0, 0, SRCCOPY);
                    graphic.ReleaseHdc(deviceContext);
                    memoryGraphics.ReleaseHdc(memoryGraphicsHdc);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Wraps each bitmap for the rendering engine in input order. Any exception, including one
        /// from a null array, discards the partial result and returns null, so callers get either
        /// every wrapper or none.
        /// </summary>
        static internal RDIBitmapData[] CreateBitmapDatasForManyBitmaps(Bitmap[] bitmaps)
        {
            int i = 0;
            try
            {
                RDIBitmapData[] bitmapsData = new RDIBitmapData[bitmaps.Length];

                foreach (Bitmap frame in bitmaps)
                {
                    bitmapsData[i++] = new Arction.RenderingEngine.BitmapDataWinForms(frame);
                }
                return bitmapsData;
            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// Write string to the debug log.
        /// </summary>
        public static void WriteLog(string entry)
        {
            // A relative name, so the log lands in the process's current working directory.
            string filePath = "debuggers_statistics_log_file.txt";

            StreamWriter streamWriter = null;

            // Creates the file on first use and appends afterwards, so entries from earlier runs
            // are kept.
            if (!File.Exists(filePath))
            {
                // Create a file to write to.
                streamWriter = File.CreateText(filePath);
            }
            else
            {
                streamWriter = File.AppendText(filePath);
            }

            // Each entry is one line: the text, " - ", then the current local time in long time
            // format.
            if (streamWriter != null)
            {
                // Write some debug info data.
                streamWriter.WriteLine(entry + " - " + DateTime.Now.ToLongTimeString());

                // Close the stream:
                streamWriter.Close();
            }
        }

        /// <summary>
        /// Write string to a user specified log file.
        /// </summary>
        public static void WriteLog(string entry, string fileName)
        {
            // Same create-or-append flow as the other overload, but the caller chooses the path
            // and each line reads "entry : time)".
            string filePath = fileName;

            StreamWriter streamWriter = null;

            if (!File.Exists(filePath))
            {
                // Create a file to write to.
                streamWriter = File.CreateText(filePath);
            }
            else
            {
                streamWriter = File.AppendText(filePath);
            }

            if (streamWriter != null)
            {
                // Write some debug info data.
                streamWriter.WriteLine(entry + " : " + DateTime.Now.ToLongTimeString() + ")");

                // Close the stream:
                streamWriter.Close();
            }
        }

        // Copies with no value change.
        public static T[] Convert2DArrayTo1D<T>(T[,] array) where T : struct
        {
            // Flattens array[x, y] with the first index varying fastest: a [2,3] input is emitted
            // as [0,0], [1,0], [0,1], [1,1], [0,2], [1,2].
            int dim1 = array.GetLength(0);
            // An empty dimension in either direction returns null, not an empty array.
            if (dim1 == 0)
            {
                return null;
            }
            int dim2 = array.GetLength(1);
            if (dim2 == 0)
            {
                return null;
            }
            T[] newArr = new T[dim1 * dim2];
            int index = 0;
            for (int y = 0; y < dim2; y++)
            {
                for (int x = 0; x < dim1; x++)
                {
                    newArr[index++] = array[x, y];
                }
            }
            return newArr;
        }

        /// <summary>
        /// Antialias source Bitmap with rendering engine antialias options.
        /// </summary>
        static internal Bitmap AntiAliasBitmapWithRenderingOptions(Bitmap bitmapIn, Arction.RenderingDefinitions.BitmapAntialiasOptions options)
        {
            // Copies the three rendering-engine option values into the chart's option type so the
            // single pointer-based implementation in AntiAliasBitmap serves both option types.
            BitmapAntialiasOptions chartOptions = new BitmapAntialiasOptions();
            chartOptions.ActualPixelWeight = options.ActualPixelWeight;
            chartOptions.BlurRadius = options.BlurRadius;
            chartOptions.ResolutionDivider = options.ResolutionDivider;
            return AntiAliasBitmap(bitmapIn, chartOptions);
        }

        /// <summary>
        /// Antialias source Bitmap (works with Format32bppArgb pixelformat images),
        /// with AntialiasOptions
        /// </summary>
        public static unsafe Bitmap AntiAliasBitmap(Bitmap bitmapIn, BitmapAntialiasOptions options)
        {
            // Null input returns null; so do a non-positive ResolutionDivider, a zero-size image
            // or a non-positive ActualPixelWeight, all checked below before any pixels are locked.
            if (bitmapIn == null)
            {
                return null;
            }

            Bitmap bitmapSorce = bitmapIn;

            // Make sure that the source image has format Format32bppArgb.
            // This includes converting to PixelFormat.Format32bppArgb when source is Format1bppIndexed or Format8bppIndexed.
            if (bitmapIn.PixelFormat != PixelFormat.Format32bppArgb)
            {
                // Non-32bpp input is redrawn into a new 32bpp copy so the loops below can read
                // every pixel as four bytes in blue, green, red, alpha order.
                bitmapSorce = (Bitmap)ConvertImageToFormat32bppArgb(bitmapIn);
            }

            // PixelWeight = the weighting of the centre pixel versus the surrounding pixels (higher value = blurrier output).
            // Pixelweight as used internally is the centerPixelWeight (surroundingPixelWeight =1)
            int pixelWeight = options.ActualPixelWeight;
            // ResolutionDivider = the ratio of the resolution of the input and output images (must be integer>0)
            int resolutionDivider = options.ResolutionDivider;
            // BlurRadius = the rangethe blurring is applied over (integer>=0,0=no blurring);
            int blurRadius = options.BlurRadius;

            // Color of the antialiased pixel
            int alpha = 0;
            int green = 0;
            int red = 0;
            int blue = 0;
            int totalpixels = 0;

            // A divider of zero would divide by zero in the size computation below; negative
            // values are refused as well.
            if (resolutionDivider <= 0)
            {
                return null;
            }
            int width = bitmapSorce.Width;
            int height = bitmapSorce.Height;
            if (width == 0 || height == 0)
            {
                return null;
            }
            if (pixelWeight <= 0)
            {
                return null;
            }

            int destSizeX = 0;
            int destY = 0;
            int destX = 0;
            int spicInX = 0;
            int spicInY = 0;
            int destIndex;
            // The output size is an integer quotient, so leftover source rows and columns at the
            // far edges are dropped: a 7×5 image with divider 2 gives 3×2.
            int destSizeY = height / resolutionDivider;
            int destWidth = width / resolutionDivider;

            // Both bitmaps stay locked until the finally block, which unlocks them whether the
            // loops finish or throw.
            BitmapData srcData = bitmapSorce.LockBits(
                new Rectangle(0, 0, width, height),
                ImageLockMode.ReadOnly,
                PixelFormat.Format32bppArgb);

            Bitmap destBitmap = new Bitmap(destWidth, destSizeY, PixelFormat.Format32bppArgb);
            BitmapData destData = destBitmap.LockBits(
                new Rectangle(0, 0, destWidth, destSizeY),
                ImageLockMode.ReadWrite,
                PixelFormat.Format32bppArgb);
            destIndex = 0;

            try
            {
                byte* ptrSrc = (byte*)srcData.Scan0;
                byte* ptrDest = (byte*)destData.Scan0;
                int srcStride = srcData.Stride;
                int destIndex2;

                // destRowWidth is the output row length in bytes, four per pixel; destMaxIndex is
                // the byte size of the whole output buffer and bounds every write.
                int destRowWidth = destWidth * 4;
                int destMaxIndex = destRowWidth * destSizeY;
                int srcMaxIndex = width * height * 4;

                // The loops walk every source pixel; destX and destY are source coordinates. Only
                // pixels whose X and Y are both multiples of resolutionDivider produce output,
                // with destSizeX counting output rows and destIndex counting output columns in the
                // current row.
                for (destY = 0; destY < height; destY++)
                {
                    destIndex = 0;
                    for (destX = 0; destX < width; destX++)
                    {
                        // Color of antialiased pixel
                        alpha = 0;
                        red = 0;
                        green = 0;
                        blue = 0;
                        totalpixels = 0;

                        // With divider 2 and blurRadius 1, source pixel (4, 2) becomes output
                        // pixel (2, 1) and averages the 3×3 block from (3, 1) to (5, 3).
                        if ((destX % resolutionDivider == 0) && (destY % resolutionDivider == 0))
                        {
                            // The window reaches blurRadius pixels in each direction; window
                            // pixels outside the image fail the bounds test and are skipped, so
                            // edge pixels average over fewer samples.
                            for (spicInY = destY - blurRadius; spicInY <= destY + blurRadius; spicInY++)
                            {
                                for (spicInX = destX - blurRadius; spicInX <= destX + blurRadius; spicInX++)
                                {
                                    if (spicInX >= 0 && spicInX <= width - 1 && spicInY >= 0 && spicInY <= height - 1)
                                    {
                                        // Surrounding pixels weigh 1 and the centre pixel weighs
                                        // pixelWeight. With pixelWeight 4 and blurRadius 1, an
                                        // interior pixel divides its sums by 8 + 4 = 12 and a
                                        // corner pixel by 3 + 4 = 7.
                                        int pixelweight2 = 1;
                                        if ((spicInX == destX) && (spicInY == destY))
                                        {
                                            // Color of the new pixel is given a "weighted" average of this pixel and the radius pixels
                                            pixelweight2 = pixelWeight;
                                        }
                                        // Byte offsets 0 to 3 of a 32bpp ARGB pixel in memory are
                                        // blue, green, red and alpha; each channel sum uses the
                                        // same weight.
                                        blue += pixelweight2 * ptrSrc[spicInY * srcStride + spicInX * 4 + 0];
                                        green += pixelweight2 * ptrSrc[spicInY * srcStride + spicInX * 4 + 1];
                                        red += pixelweight2 * ptrSrc[spicInY * srcStride + spicInX * 4 + 2];
                                        alpha += pixelweight2 * ptrSrc[spicInY * srcStride + spicInX * 4 + 3];
                                        totalpixels += pixelweight2;
                                    }
                                }
                            }
                            if (totalpixels == 0)
                            {
                                int destIndex32 = destSizeX * destRowWidth + destIndex * 4;
                                destIndex2 = destY * srcStride + destX * 4;
                                if ((destIndex32 < destMaxIndex - 4) && (destIndex2 < srcMaxIndex))
                                {
                                    *(int*)(ptrDest + destIndex32) = *(int*)(ptrSrc + destIndex2);
                                }
                            }
                            else
                            {
                                // Byte offset of the output pixel: output row destSizeX times the
                                // row length, plus four bytes per output column.
                                int destIndex32 = destSizeX * destRowWidth + destIndex * 4;
                                try
                                {
                                    // The write is skipped when the counters run past the output
                                    // size. With width 5 and divider 2, source columns 0, 2 and 4
                                    // qualify but the output is only 2 wide, so the third one
                                    // (destIndex 2) is not written.
                                    if ((destIndex32 < destMaxIndex - 3) && (destSizeX < destSizeY) && (destIndex < destWidth))
                                    {
                                        // Integer division truncates each weighted mean; the
                                        // result stays within 0..255 because it averages byte
                                        // values.
                                        ptrDest[destIndex32 + 0] = (byte)(blue / totalpixels);
                                        ptrDest[destIndex32 + 1] = (byte)(green / totalpixels);
                                        ptrDest[destIndex32 + 2] = (byte)(red / totalpixels);
                                        ptrDest[destIndex32 + 3] = (byte)(alpha / totalpixels);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                            if (destX % resolutionDivider == 0)
                            {
                                destIndex++;
                            }
                        }
                    }
                    // The output row counter advances only after a qualifying source row, matching
                    // the column rule above.
                    if (destY % resolutionDivider == 0)
                    {
                        destSizeX++;
                    }
                }
                // The finally block unlocks this bitmap before the caller receives it.
                return destBitmap;
            }
            catch (Exception ex)
            {
                // Any exception inside the loops turns into a null result; the message is read but
                // nothing is rethrown.
                string s = ex.Message;
                return null;
            }
            finally
            {
                bitmapSorce.UnlockBits(srcData);
                destBitmap.UnlockBits(destData);
            }
        }

        /// <summary>
        /// Get Bitmap pixels as Color[,] array
        /// </summary>
        public static unsafe Color[,] GetPixelColors(Bitmap bitmapIn)
        {
            // Null input returns null.
            if (bitmapIn == null)
            {
                return null;
            }
            Bitmap bitmapSorce = bitmapIn;

            // Make sure that the source image has format Format32bppArgb.
            // This includes converting to PixelFormat.Format32bppArgb when source is Format1bppIndexed or Format8bppIndexed.
            if (bitmapIn.PixelFormat != PixelFormat.Format32bppArgb)
            {
                // The converted copy guarantees every pixel can be read as four bytes.
                bitmapSorce = (Bitmap)ConvertImageToFormat32bppArgb(bitmapIn);
            }

            int width = bitmapSorce.Width;
            int height = bitmapSorce.Height;

            // The result is indexed [x, y], so its first dimension is the image width.
            Color[,] colorArray = new Color[width, height];

            BitmapData srcData = bitmapSorce.LockBits(
                new Rectangle(0, 0, width, height),
                ImageLockMode.ReadOnly,
                PixelFormat.Format32bppArgb);

            byte* ptrSrc = (byte*)srcData.Scan0;
            int srcStride = srcData.Stride;

            for (int srcY = 0; srcY < height; srcY++)
            {
                for (int srcX = 0; srcX < width; srcX++)
                {
                    // Bytes are stored blue, green, red, alpha; Color.FromArgb takes them in
                    // alpha, red, green, blue order.
                    byte b = ptrSrc[srcY * srcStride + srcX * 4 + 0];
                    byte g = ptrSrc[srcY * srcStride + srcX * 4 + 1];
                    byte r = ptrSrc[srcY * srcStride + srcX * 4 + 2];
                    byte a = ptrSrc[srcY * srcStride + srcX * 4 + 3];

                    colorArray[srcX, srcY] = Color.FromArgb(a, r, g, b);
                }
            }
            bitmapSorce.UnlockBits(srcData);

            return colorArray;
        }

        /// <summary>
        /// Creates a bitmap that replaces color with grayscale based on 
        /// color alpha.  0 = pure alpha, transparent, 255 = black alpha (opaque)
        /// </summary>
        public static unsafe Bitmap CreateGrayscaleAlphaMap(Bitmap bitmapIn)
        {
            // Each output pixel is an opaque gray whose level equals the source alpha: alpha 0
            // gives black, alpha 255 white, and alpha 128 gives (128, 128, 128).
            Bitmap bitmapSorce = bitmapIn;
            if (bitmapIn.PixelFormat != PixelFormat.Format32bppArgb)
            {
                bitmapSorce = (Bitmap)ConvertImageToFormat32bppArgb(bitmapIn);
            }

            int width = bitmapSorce.Width;
            int height = bitmapSorce.Height;

            BitmapData bitmapSorceData = bitmapSorce.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Bitmap bitmapDestination = new Bitmap(width, height, PixelFormat.Format32bppArgb);

            BitmapData bitmapDestinationData = bitmapDestination.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            byte* ptrSrc = (byte*)bitmapSorceData.Scan0;
            byte* ptrDest = (byte*)bitmapDestinationData.Scan0;
            // Source and destination share size and 32bpp format, so the source stride indexes
            // both buffers.
            int stride = bitmapSorceData.Stride;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int currentPixelIndex = y * stride + x * 4;

                    byte theAlpha = ptrSrc[currentPixelIndex + 3];

                    ptrDest[currentPixelIndex + 0] = theAlpha;
                    ptrDest[currentPixelIndex + 1] = theAlpha;
                    ptrDest[currentPixelIndex + 2] = theAlpha;
                    // Output alpha is forced to 255 so the map is fully opaque whatever the source
                    // alpha was.
                    ptrDest[currentPixelIndex + 3] = 255;
                }
            }
            bitmapSorce.UnlockBits(bitmapSorceData);
            bitmapDestination.UnlockBits(bitmapDestinationData);

            return bitmapDestination;
        }

        // WPF versions...
        static internal RDIBitmapData[] CreateBitmapDatasForManyBitmaps(BitmapFrame[] frames)
        {
            // WPF counterpart of the bitmap overload: frames are wrapped in input order, and any
            // exception returns null instead of a partial array.
            int i = 0;
            try
            {
                RDIBitmapData[] bitmapsData = new RDIBitmapData[frames.Length];

                foreach (BitmapFrame frame in frames)
                {
                    bitmapsData[i++] = new BitmapDataGeneric(frame);
                }
                return bitmapsData;
            }
            catch (Exception)
            {

            }
            return null;
        }
        /// <summary>
        /// Loads every supported image file in the folder the argument names and tiles them into
        /// one frame through CreateMap(BitmapFrame[]).
        /// </summary>
        public static BitmapFrame CreateMap(String filePath)
        {
            return CreateMap(LoadImages(filePath));
        }

        /// <summary>
        /// Every file with a listed image extension is decoded with GDI+ and wrapped for the
        /// rendering engine; other files are ignored, and the order follows the directory
        /// enumeration.
        /// </summary>
        static internal RDIBitmapData[] CreateBitmapDataFromFiles(String folderName)
        {
            List<RDIBitmapData> bitmapsData = new List<RDIBitmapData>();

            foreach (string file in Directory.EnumerateFiles(folderName, "*"))
            {
                if (HasImageExtension(file))
                {
                    bitmapsData.Add(new Arction.RenderingEngine.BitmapDataWinForms((Bitmap)Bitmap.FromFile(file)));
                }
            }
            return bitmapsData.ToArray();
        }

        /// <summary>
        /// Decodes each image file in the folder into a BitmapFrame; files without a listed
        /// extension are skipped, and an empty folder yields an empty array.
        /// </summary>
        public static BitmapFrame[] LoadImages(string folderName)
        {
            List<BitmapFrame> bitmapFrames = new List<BitmapFrame>();

            foreach (string file in Directory.EnumerateFiles(folderName, "*"))
            {
                if (HasImageExtension(file))
                {
                    bitmapFrames.Add(BitmapFrame.Create(new Uri(file)));
                }
            }
            return bitmapFrames.ToArray();
        }
        /// <summary>
        /// Each outer element is one layer, rendered with the same palette and value range, and the
        /// layers are then tiled into one frame. Ten layers give a 4×4 grid because ceil(sqrt(10))
        /// = 4.
        /// </summary>
        public static BitmapFrame CreateMap(double[][][] data, System.Windows.Media.Color[] colors, double minValue, double maxValue)
        {
            BitmapFrame[] bitmapFrames = new BitmapFrame[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                bitmapFrames[i] = ConvertDoubleArrayToBitmap(data[i], colors, minValue, maxValue);
            }
            return ChartTools.CreateMap(bitmapFrames);
        }

        /// <summary>
        /// Normalises a frame to 32bpp BGRA so CreateMap can copy it as one int per pixel. 8-bit
        /// input becomes gray with alpha 255, 24-bit input gets alpha 255 appended to each
        /// three-byte pixel, and any other depth is returned as is.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapFrame BitmapFrameTo32BGRA(System.Windows.Media.Imaging.BitmapFrame img)
        {
            if (img.Format.BitsPerPixel == 8)
            {
                // The 8-bit buffer uses a stride of PixelWidth bytes, one byte per pixel.
                byte[] writeData8 = new byte[(img.PixelHeight) * (img.PixelWidth)];
                byte[] destination = new byte[writeData8.Length * 4];
                img.CopyPixels(writeData8, img.PixelWidth, 0);
                int count = 0;
                int count4 = 0;
                for (; count < writeData8.Length; count++)
                {
                    // A value v becomes blue = green = red = v with alpha 255.
                    destination[count4++] = writeData8[count];
                    destination[count4++] = writeData8[count];
                    destination[count4++] = writeData8[count];
                    destination[count4++] = 255;
                }

                // Rebuilt at 72 DPI with a stride of PixelWidth × 4.
                return System.Windows.Media.Imaging.BitmapFrame.Create(System.Windows.Media.Imaging.BitmapSource.Create(img.PixelWidth, img.PixelHeight, 72, 72, System.Windows.Media.PixelFormats.Bgra32, null, destination, img.PixelWidth * 4));
            }
            else if (img.Format.BitsPerPixel == 24)
            {
                // The 24-bit read uses a stride of PixelWidth × 3. In the loop, array32count walks
                // the 24-bit source and array24count the 32-bit destination; each triple is copied
                // in its stored order and 255 is appended as the fourth byte.
                byte[] writeData24 = new byte[(img.PixelHeight) * (img.PixelWidth) * 3];
                byte[] destination = new byte[(img.PixelHeight) * (img.PixelWidth) * 4];
                int array32count = 0;
                int array24count = 0;
                img.CopyPixels(writeData24, img.PixelWidth * 3, 0);
                while (array32count < writeData24.Length && array24count < destination.Length)
                {
                    destination[array24count++] = writeData24[array32count++];
                    destination[array24count++] = writeData24[array32count++];
                    destination[array24count++] = writeData24[array32count++];
                    destination[array24count++] = 255;
                }

                return System.Windows.Media.Imaging.BitmapFrame.Create(System.Windows.Media.Imaging.BitmapSource.Create(img.PixelWidth, img.PixelHeight, 72, 72, System.Windows.Media.PixelFormats.Bgra32, null, destination, img.PixelWidth * 4));
            }
            else
            {
                // Frames at any depth other than 8 or 24 bits pass through unchanged.
                return img;
            }
        }
        /// <summary>
        /// Tiles frames into a square grid with a one-pixel empty border around each frame. Every
        /// frame is taken to be the size of the first, the result is frozen, and an empty array
        /// returns null.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapFrame CreateMap(System.Windows.Media.Imaging.BitmapFrame[] imgs)
        {
            if (imgs.Length > 0)
            {
                int width = imgs[0].PixelWidth;
                int height = imgs[0].PixelHeight;
                // The grid side is the ceiling of the square root of the frame count: 5 frames
                // give a 3×3 grid with four cells left transparent.
                int csize = (int)Math.Ceiling(Math.Sqrt(imgs.Length));
                // Each cell is two pixels wider and taller than a frame, so w = (width + 2) ×
                // csize and h = (height + 2) × csize.
                int w = width * csize + csize * 2;
                int h = height * csize + csize * 2;
                int[] pixeldest = new int[h * w];

                for (int i = 0; i < imgs.Length; i++)
                {
                    // Frames fill the grid row by row.
                    int row = i / csize;
                    int col = i % csize;
                    // The start offset simplifies to (row × (height + 2) + 1) × w + col × (width +
                    // 2) + 1, one pixel right of and below the cell corner. With width 10, height
                    // 8 and 5 frames (w = 36), frame 4 lands at x = 13, y = 11.
                    int desti = col * width + row * height * w + col * 2 + row * w * 2 + 1 + w;
                    int cnt = 0;
                    System.Windows.Media.Imaging.BitmapFrame frame32 = BitmapFrameTo32BGRA(imgs[i]);
                    // The buffer is sized from the converted frame, while the copy loop reads
                    // width × height entries taken from the first frame.
                    int[] writeData = new int[frame32.PixelHeight * frame32.PixelWidth];
                    frame32.CopyPixels(writeData, frame32.PixelWidth * 4, 0);
                    for (int j = 0; j < height; j++)
                    {
                        for (int k = 0; k < width; k++)
                        {
                            pixeldest[desti++] = writeData[cnt++];
                        }
                        // After one frame row, skip the rest of the map row to reach this cell's
                        // next row.
                        desti = desti + w - width;
                    }
                }

                System.Windows.Media.Imaging.BitmapFrame mymap = System.Windows.Media.Imaging.BitmapFrame.Create(System.Windows.Media.Imaging.BitmapSource.Create(w, h, 72, 72,
                    System.Windows.Media.PixelFormats.Bgra32, null, pixeldest, w * 4));
                // Freezing makes the frame immutable so it can be used from threads other than the
                // one that created it.
                mymap.Freeze();
                return mymap;
            }
            return null;
        }

        /// <summary>
        /// Converts double[y][x] dataset to colored WPF Bitmap.
        /// </summary>
        /// <param name="array">Input array.</param>
        /// <param name="colors">Colors to use.</param>
        /// <param name="minValue">Minimum value of input data.</param>
        /// <param name="maxValue">Maximum value of input data.</param>
        public static System.Windows.Media.Imaging.BitmapFrame ConvertDoubleArrayToBitmap(double[][] array, System.Windows.Media.Color[] colors, double minValue, double maxValue)
        {
            // Null or empty data or palette returns null.
            if (array == null || array.Length == 0)
            {
                return null;
            }
            if (colors == null || colors.Length == 0)
            {
                return null;
            }
            // The palette is split into per-channel byte arrays for the overload below; width
            // comes from the first row and height from the row count, so the input is read as
            // array[y][x].
            int stepCount = colors.Length;
            byte[] colorsA = new byte[stepCount];
            byte[] colorsR = new byte[stepCount];
            byte[] colorsG = new byte[stepCount];
            byte[] colorsB = new byte[stepCount];
            for (int i = 0; i < stepCount; i++)
            {
                colorsA[i] = colors[i].A;
                colorsR[i] = colors[i].R;
                colorsG[i] = colors[i].G;
                colorsB[i] = colors[i].B;
            }
            // The overload takes maxValue before minValue, and the arguments here follow that
            // order.
            return ConvertDoubleArrayToBitmap(array, array[0].Length, array.Length, maxValue, minValue, colors.Length, colorsA, colorsR, colorsG, colorsB);
        }

        /// <summary>
        /// Converts double[y][x] dataset to colored WPF Bitmap.
        /// </summary>
        /// <param name="array">Input array.</param>
        /// <param name="width">Width of the input array.</param>
        /// <param name="height">Height of the input array.</param>
        /// <param name="colorsA">Colors to use.</param>
        /// <param name="minValue">Minimum value of input data.</param>
        /// <param name="maxValue">Maximum value of input data.</param>
        public static System.Windows.Media.Imaging.BitmapFrame ConvertDoubleArrayToBitmap(double[][] array, int width, int height, double maxValue, double minValue, int stepCount, byte[] colorsA, byte[] colorsR, byte[] colorsG, byte[] colorsB)
        {
            // Pixels are written as BGRA bytes with row y at offset y × width × 4, so input row 0
            // becomes the top row of the bitmap.
            byte[] pixeldest = new byte[width * height * 4];
            int desti = width * 4;
            int row, col, i;
            // Palette colours are spread evenly over the range: with 0..100 and 3 colours the
            // interval is 50, placing the colours at 0, 50 and 100.
            double interval = (maxValue - minValue) / (stepCount - 1);
            for (row = 0; row < height; row++)
            {
                for (col = 0; col < width; col++)
                {
                    // Traced with that palette, value 75 gives feature 75, index 1 and relval 0.5,
                    // so the pixel lies halfway between colours 1 and 2.
                    double relval, feature = array[row][col] - minValue;
                    int index = (int)(feature / interval), nextindex;
                    relval = (feature % interval) / interval;
                    int previndex = index; nextindex = index + 1;
                    // Values at or past the last colour are clamped: 120 gives index 2, both
                    // neighbours become colour 2, and relval no longer changes the result.
                    if (index >= stepCount - 1)
                    {
                        previndex = nextindex = stepCount - 1;
                    }
                    if (index < 0)
                    {
                        previndex = nextindex = 0;
                    }
                    i = row * desti + col * 4;
                    // Each channel is a linear blend of the two neighbouring palette colours,
                    // truncated to a byte.
                    pixeldest[i] = (byte)(colorsB[previndex] + relval * (colorsB[nextindex] - colorsB[previndex]));
                    pixeldest[i + 1] = (byte)(colorsG[previndex] + relval * (colorsG[nextindex] - colorsG[previndex]));
                    pixeldest[i + 2] = (byte)(colorsR[previndex] + relval * (colorsR[nextindex] - colorsR[previndex]));
                    pixeldest[i + 3] = (byte)(colorsA[previndex] + relval * (colorsA[nextindex] - colorsA[previndex]));
                }
            }
            // Built at 72 DPI as Bgra32 with a stride of width × 4.
            return System.Windows.Media.Imaging.BitmapFrame.Create(System.Windows.Media.Imaging.BitmapSource.Create(
                width, height, 72, 72, System.Windows.Media.PixelFormats.Bgra32, null, pixeldest, width * 4));
        }

        /// <summary>
        /// Adjusts all pixels of source Bitmap to desired alpha value (works with Format32bppArgb pixelformat images),
        /// </summary>
        /// <param name="bitmapIn">Input bitmap.</param>
        /// <param name="alpha">New alpha value [0,255]</param>
        public static unsafe Bitmap AdjustBitmapAlpha(Bitmap bitmapIn, int alpha)
        {
            // Non-32bpp input is converted first so the source can be read as four bytes per
            // pixel.
            Bitmap bitmapSorce = bitmapIn;
            if (bitmapIn.PixelFormat != PixelFormat.Format32bppArgb)
            {
                bitmapSorce = (Bitmap)ConvertImageToFormat32bppArgb(bitmapIn);
            }

            int width = bitmapSorce.Width;
            int height = bitmapSorce.Height;
            // The result is a new bitmap; the input pixels are not modified.
            BitmapData bitmapSorceData = bitmapSorce.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Bitmap bitmapDestination = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData bitmapDestinationData = bitmapDestination.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            byte* ptrSrc = (byte*)bitmapSorceData.Scan0;
            byte* ptrDest = (byte*)bitmapDestinationData.Scan0;
            int stride = bitmapSorceData.Stride;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    byte b, g, r;
                    int currentPixelIndex = y * stride + x * 4;
                    b = ptrSrc[currentPixelIndex];
                    g = ptrSrc[currentPixelIndex + 1];
                    r = ptrSrc[currentPixelIndex + 2];
                    ptrDest[currentPixelIndex] = b;
                    ptrDest[currentPixelIndex + 1] = g;
                    ptrDest[currentPixelIndex + 2] = r;
                    // Colour bytes are copied and only alpha is replaced. The byte cast keeps the
                    // low eight bits, so 256 becomes 0 and 300 becomes 44.
                    ptrDest[currentPixelIndex + 3] = (byte)alpha;
                }
            }
            bitmapSorce.UnlockBits(bitmapSorceData);
            bitmapDestination.UnlockBits(bitmapDestinationData);
            return bitmapDestination;
        }
        /// <summary>
        /// Copies range of pixels from source Bitmap to a new Bitmap (works with Format32bppArgb pixelformat images),
        /// </summary>
        /// <param name="bitmapIn">Input bitmap.</param>
        /// <param name="firstColumnIndex">First column to copy.</param>
        /// <param name="segmentWidth">Column count to copy from firstColumnIndex.</param>
        /// <param name="firstRowIndex">First row to copy.</param>
        /// <param name="segmentHeight">Row count to copy from firstRowIndex.</param>
        public static unsafe Bitmap BitmapSegmentFromBitmap(Bitmap bitmapIn, int firstColumnIndex, int segmentWidth, int firstRowIndex, int segmentHeight)
        {
            // Null input, non-32bpp input or an empty image returns null; this helper does not
            // convert formats.
            if (bitmapIn == null)
            {
                return null;
            }
            Bitmap bitmapSorce = bitmapIn;
            if (bitmapIn.PixelFormat != PixelFormat.Format32bppArgb)
            {
                return null;
            }
            int width = bitmapSorce.Width;
            int height = bitmapSorce.Height;
            if (width < 1 || height < 1) return null;

            // Segments reaching past the right or bottom edge are trimmed: in a 100-pixel-wide
            // image, first column 90 with width 20 becomes width 10.
            if (firstColumnIndex + segmentWidth > width)
            {
                segmentWidth = width - firstColumnIndex;
            }
            if (firstRowIndex + segmentHeight > height)
            {
                segmentHeight = height - firstRowIndex;
            }

            Bitmap bitmapDestination = new Bitmap(segmentWidth, segmentHeight, bitmapIn.PixelFormat);
            BitmapData bitmapSorceData = bitmapSorce.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, bitmapIn.PixelFormat);
            BitmapData bitmapDestinationData = bitmapDestination.LockBits(new Rectangle(0, 0, segmentWidth, segmentHeight), ImageLockMode.ReadWrite, bitmapDestination.PixelFormat);
            byte* ptrSrc = (byte*)bitmapSorceData.Scan0;
            byte* ptrDest = (byte*)bitmapDestinationData.Scan0;
            int stride = bitmapSorceData.Stride;
            // strideDiv is the bytes per pixel derived from the stride, 4 for a 32bpp image whose
            // stride is width × 4, and destStride is the segment row length in bytes.
            int strideDiv = stride / width;
            int rows, cols;
            int destStride = segmentWidth * strideDiv;

            // Each pixel moves as one 32-bit word from its source position to the same position
            // relative to the segment's top-left corner.
            for (rows = firstRowIndex; rows < firstRowIndex + segmentHeight; rows++)
            {
                for (cols = firstColumnIndex; cols < firstColumnIndex + segmentWidth; cols++)
                {
                    int destRow, destCol;
                    destRow = rows - firstRowIndex;
                    destCol = cols - firstColumnIndex;

                    *(int*)(ptrDest + destRow * destStride + destCol * 4) = (int)*(uint*)(ptrSrc + rows * stride + cols * 4);
                }
            }

            bitmapSorce.UnlockBits(bitmapSorceData);
            bitmapDestination.UnlockBits(bitmapDestinationData);
            return bitmapDestination;
        }

        /// <summary>
        /// Collects child controls depth first: each child is added, then its descendants when
        /// getSubControls is true. The starting control itself is not included.
        /// </summary>
        public static List<System.Windows.Forms.Control> GetAllControls(System.Windows.Forms.Control control, bool getSubControls)
        {
            List<System.Windows.Forms.Control> subs = new List<System.Windows.Forms.Control>();
            foreach (System.Windows.Forms.Control sub in control.Controls)
            {
                subs.Add(sub);
                if (getSubControls)
                {
                    List<System.Windows.Forms.Control> subsubs = GetAllControls(sub, getSubControls);
                    subs.AddRange(subsubs);
                }
            }
            return subs;
        }
		
		/// <summary>
		/// Byte-level counterpart of CreateMap: frames are tiled into a square grid of (width + 2)
		/// × (height + 2) cells, the size taken from the first frame. Null or empty input returns
		/// null.
		/// </summary>
		static internal RDIBitmapData CreateBitmapDataFromFrames(RDIBitmapData[] frames, bool clearMemory = true)
        {
            if (frames == null || frames.Length == 0)
            {
                return null;
            }
            RDSizeF size = frames[0].GetSize();
            int width = (int)size.Width, height = (int)size.Height;
            int countX = (int)Math.Ceiling(Math.Sqrt(frames.Length));
            int w = (width + 2) * countX, h = (height + 2) * countX;
            byte[] pixeldest = new byte[h * w * 4];
            // Frames are copied in parallel; each writes only its own cell of pixeldest, so the
            // writes do not overlap.
            Parallel.For(0, frames.Length, (j) =>
            {
                byte[] srcData = frames[j].GetData(false);
                ConvertData2Map(j, countX, width, height, srcData, pixeldest);
                // With clearMemory set, each slot of the caller's array is set to null once
                // copied, so the caller's frames array is emptied by this call.
                if (clearMemory)
                {
                    frames[j] = null;
                }
            });
            // The result stride is w × 4 bytes; border pixels and unused cells stay zero.
            return new BitmapDataBase(pixeldest, new RDSizeF(w, h), w * 4);
        }

        #region Implementation static rotate functions

        /// <summary>
        /// Rotates a 3D point about X, Y and Z axes. Angles are given in degrees.
        /// </summary>
        public static PointDouble3D Rotate3DCoordinate(PointDouble3D point, double angleAboutXAxis, double angleAboutYAxis, double angleAboutZAxis)
        {
            // Coordinates pass through single precision, so large or finely resolved values lose
            // digits.
            SharpDX.Vector3 vector = new SharpDX.Vector3((float)point.X, (float)point.Y, (float)point.Z);
            // Degrees become radians; the Y angle is passed as yaw, X as pitch and Z as roll.
            SharpDX.Matrix rotation = SharpDX.Matrix.RotationYawPitchRoll(
                (float)(Math.PI * angleAboutYAxis / 180.0),
                (float)(Math.PI * angleAboutXAxis / 180.0),
                (float)(Math.PI * angleAboutZAxis / 180.0));
            // Vector3.Transform yields a four-component result, and its W part is dropped.
            SharpDX.Vector4 rotated = SharpDX.Vector3.Transform(vector, rotation);
            return new PointDouble3D(rotated.X, rotated.Y, rotated.Z);
        }

        #endregion

        /// <summary>
        /// Use this function to round any double value to nearest interval.
        /// </summary>
        /// <param name="value">Value to round.</param>
        /// <param name="interval">Interval.</param>
        public static double RoundToNearestInterval(double value, double interval)
        {
            // Value 7 with interval 5 gives floor 5 and ceiling 10; 7 is 2 from 5 and 3 from 10,
            // so 5 is returned. At 7.5 both distances are equal and the ceiling, 10, wins.
            double intervalFloor = value - (value % interval);
            double intervalCeiling = intervalFloor + interval;
            return ((value - intervalFloor) < (intervalCeiling - value)) ? intervalFloor : intervalCeiling;
        }

        static internal double RoundToNearestDecimal(double value, double logBase)
        {
            // Rounds to the nearest whole power of logBase, judged by linear distance: 300 in base
            // 10 lies between 100 and 1000 and is closer to 100.
            double exponent = Math.Log(value, logBase);
            double lower = Math.Pow(logBase, (int)Math.Floor(exponent));
            double upper = Math.Pow(logBase, (int)Math.Ceiling(exponent));
            return ((value - lower) < (upper - value)) ? lower : upper;
        }
        public static double ConvertTicksToSeconds(long ticks)
        {
            // A tick is 100 nanoseconds, so 15,000,000 ticks give 1.5 seconds. The value makes a
            // round trip through a current-culture string before being returned.
            return System.Convert.ToDouble((ticks / (double)TimeSpan.TicksPerSecond).ToString());
        }

        /// <summary>
        /// This helper calculates color between two colors as a gradient.
        /// </summary>
        public static System.Windows.Media.Color CalcGradient(System.Windows.Media.Color colorFrom, System.Windows.Media.Color colorTo, double positionPercents)
        {
            // positionPercents is on a 0..100 scale and clamped at both ends.
            if (positionPercents <= 0)
            {
                return colorFrom;
            }
            if (positionPercents >= 100)
            {
                return colorTo;
            }
            // Each channel moves linearly: 25 percent from red 0 to red 200 gives 50. Each
            // channel's step is truncated toward zero before it is added.
            return System.Windows.Media.Color.FromArgb(
                (byte)(colorFrom.A + (int)(positionPercents * (colorTo.A - colorFrom.A) / 100.0)),
                (byte)(colorFrom.R + (int)(positionPercents * (colorTo.R - colorFrom.R) / 100.0)),
                (byte)(colorFrom.G + (int)(positionPercents * (colorTo.G - colorFrom.G) / 100.0)),
                (byte)(colorFrom.B + (int)(positionPercents * (colorTo.B - colorFrom.B) / 100.0)));
        }

        /// <summary>
        /// Same blend as CalcGradient on packed ARGB integers, with alpha in the top byte and blue
        /// in the low byte.
        /// </summary>
        static internal int CalcGradientArgb(int argbFrom, int argbTo, double positionPercents)
        {
            if(positionPercents <= 0)
            {
                return argbFrom;
            }
            if (positionPercents >= 100)
            {
                return argbTo;
            }
            // The fraction is single precision: 50 percent becomes 0.5.
            float fProc = (float)positionPercents / 100;
            unchecked
            {
                int colorFromA, colorFromR, colorFromG, colorFromB;
                int colorToA, colorToR, colorToG, colorToB;
                UInt32 colorRB, colorRG, colorRR;
                // Each channel is masked out and shifted down to the range 0..255.
                colorFromA = (int)((argbFrom & 0xff000000) >> 24);
                colorFromR = (int)((argbFrom & 0x00ff0000) >> 16);
                colorFromG = (int)((argbFrom & 0x0000ff00) >> 8);
                colorFromB = (int)((argbFrom & 0x000000ff));
                colorToA = (int)((argbTo & 0xff000000) >> 24);
                colorToR = (int)((argbTo & 0x00ff0000) >> 16);
                colorToG = (int)((argbTo & 0x0000ff00) >> 8);
                colorToB = (int)((argbTo & 0x000000ff));
                int colorNewA = colorFromA + (int)(fProc * (colorToA - colorFromA));
                colorRR = (uint)(colorFromR + (int)(fProc * (colorToR - colorFromR)));
                colorRG = (uint)(colorFromG + (int)(fProc * (colorToG - colorFromG)));
                colorRB = (uint)(colorFromB + (int)(fProc * (colorToB - colorFromB)));
                // Channels are reassembled in alpha, red, green, blue order; an alpha of 128 or
                // more in the top byte makes the integer negative.
                return (int)(colorNewA << 24 | (int)((colorRR << 16)) | (int)((colorRG << 8)) | (int)(colorRB));
            }
        }

        /// <summary>
        /// Calculate polygon area from corner points. The points should be defined in clockwise direction.
        /// </summary>
        /// <returns>Polygon area value. The value is negative, if the corner points are defined in anticlockwise direction.</returns>
        public static double CalcPolygonArea(PointDouble2D[] points)
        {
            // Shoelace formula with the last point linked back to the first. Points (0,0), (1,0),
            // (1,1), (0,1) give +1, the same points in reverse give −1, and an empty array gives
            // 0.
            int numPoints = points.Length;
            double area = 0;
            int prevIndex = numPoints - 1;
            for (int i = 0; i < numPoints; i++)
            {
                area += points[prevIndex].X * points[i].Y - points[i].X * points[prevIndex].Y;
                prevIndex = i;
            }
            return area * 0.5;
        }

        /// <summary>
        /// Calculate the center of gravity of a 2D polygon. The polygon is defined by the provided corner points.
        /// </summary>
        public static PointDouble2D CalcPolygonCenterOfGravity(PointDouble2D[] points)
        {
            // Uses consecutive pairs only, with no wrap from the last point to the first, so the
            // closing edge counts only when the last point repeats the first. Points (0,0), (2,0),
            // (2,2), (0,2), (0,0) give area 4 and centre (1, 1); zero area returns (0, 0).
            int numPoints = points.Length;
            PointDouble2D centerPoint = new PointDouble2D(0, 0);
            double pointsX = 0, pointsY = 0, total = 0, cross = 0;
            for (int i = 0; i < numPoints - 1; i++)
            {
                cross = points[i].X * points[i + 1].Y - points[i + 1].X * points[i].Y;
                total += cross;
                pointsX += (points[i].X + points[i + 1].X) * cross;
                pointsY += (points[i].Y + points[i + 1].Y) * cross;
            }
            double area = total / 2;
            if (area != 0)
            {
                centerPoint.X = pointsX / area / 6;
                centerPoint.Y = pointsY / area / 6;
            }
            return centerPoint;
        }

        /// <summary>
        /// Use this method to convert double values to colors by fixed interval palette.
        /// </summary>
        /// <returns>Colors ARGB for input values.</returns>
        public static int[] ConvertDataToColorsByFixedIntervalPalette(double[] dataValues, double[] paletteStepValues, System.Windows.Media.Color[] paletteStepColors)
        {
            // Only the first and last step values are read: colours are placed evenly between
            // them, so inner entries of paletteStepValues do not move the colour positions. Any
            // null argument returns null.
            if (paletteStepColors == null || paletteStepValues == null || dataValues == null)
            {
                return null;
            }
            int valueCount = dataValues.Length;
            int stepCount = paletteStepColors.Length;
            // Step values from 0 to 20 with three colours give interval 10, placing the colours at
            // 0, 10 and 20.
            double interval = (paletteStepValues[stepCount - 1] - paletteStepValues[0]) / (stepCount - 1);
            int[] argb = new int[stepCount];
            for (int i = 0; i < stepCount; i++)
            {
                argb[i] = paletteStepColors[i].ToArgb();
            }

            int firstArgb = argb[0];
            int lastArgb = argb[stepCount - 1];
            double firstAt = paletteStepValues[0];
            double lastAt = paletteStepValues[stepCount - 1];

            int[] newArgb = new int[valueCount];
            for (int i = 0; i < valueCount; i++)
            {
                double val = dataValues[i];

                // Values at or beyond either end take that end's colour without blending.
                if (val <= firstAt)
                {
                    newArgb[i] = firstArgb;
                }
                else if (val >= lastAt)
                {
                    newArgb[i] = lastArgb;
                }
                else
                {
                    double feature = (double)(val - firstAt);
                    // In that example value 15 gives index 1 and relval 0.5, halfway between
                    // colours 1 and 2.
                    int index = (int)(feature / interval);
                    float relval = (float)((feature % interval) / interval);
                    UInt32 a1 = (uint)argb[index];
                    UInt32 a2 = (uint)argb[(index + 1)];

                    // Colour channels are blended in place, without shifting; alpha is shifted
                    // down so its difference keeps its sign. The masks drop any carry.
                    int r1a = (int)(a1 >> 24);
                    int r1r = (int)(a1 & (uint)0x00ff0000);
                    int r1g = (int)(a1 & (uint)0x0000ff00);
                    int r1b = (int)(a1 & (uint)0x000000ff);
                    int ra = (int)(a2 >> 24) - r1a;
                    int rr = (int)((a2) & (uint)0x00ff0000) - r1r;
                    int rg = (int)((a2) & (uint)0x0000ff00) - r1g;
                    int rb = (int)((a2) & (uint)0x000000ff) - r1b;
                    UInt32 tmpA = (uint)(r1a + (int)(relval * ra)) << 24;
                    // Red going from 0x10 to 0x30 at relval 0.5: the masked values 0x100000 and
                    // 0x300000 differ by 0x200000, half of that added back gives 0x200000, which
                    // is red 0x20.
                    UInt32 tmpR = (uint)(r1r + (int)(relval * rr));
                    UInt32 tmpG = (uint)(r1g + (int)(relval * rg));
                    UInt32 tmpB = (uint)(r1b + (int)(relval * rb));
                    newArgb[i] = (int)(tmpA & (uint)0xff000000) | (int)(tmpR & (uint)0x00ff0000) | (int)(tmpG & (uint)0x0000ff00) | (int)(tmpB & (uint)0x000000ff);
                }
            }
            return newArgb;
        }

        #endregion

        #region ExtractValues

        /// <summary>
        /// Extracts double value array from intensity grid.
        /// </summary>
        public static double[][] ExtractValues(IntensityPoint[,] data)
        {
            // The result is indexed [column][row] and copies only each point's Value; null or
            // empty grids return null.
            if (data == null)
            {
                return null;
            }
            int columns, rows;
            columns = data.GetLength(0);
            rows = data.GetLength(1);
            if (columns == 0 || rows == 0)
            {
                return null;
            }
            double[][] dataArray = new double[columns][];
            for (int x = 0; x < columns; x++)
            {
                dataArray[x] = new double[rows];
            }
            for (int col = 0; col < columns; col++)
            {
                for (int row = 0; row < rows; row++)
                {
                    dataArray[col][row] = data[col, row].Value;
                }
            }
            return dataArray;
        }

        public static IntensityPoint[,] IntensityValuesToIntensityGridPoints(double[][] values)
        {
            if (values == null)
            {
                return null;
            }
            int columns;
            // For a jagged array GetLength(0) is the outer length.
            columns = values.GetLength(0);
            if (columns == 0)
            {
                return null;
            }
            if (values[0] == null)
            {
                return null;
            }
            int rows;
            // The row count comes from the first column, and every column is expected to hold at
            // least that many entries.
            rows = values[0].Length;

            IntensityPoint[,] data = new IntensityPoint[columns, rows];

            for (int col = 0; col < columns; col++)
            {
                for (int row = 0; row < rows; row++)
                {
                    // Only Value is set; the other members of each grid point keep their defaults.
                    data[col, row].Value = values[col][row];
                }
            }
            return data;
        }

        #endregion

        #region Interpolation

        /// <summary>
        /// Perform bilinear interpolation to array[x][y] type of double dataset.
        /// </summary>
        public static double[][] InterpolateBilinear(double[][] sourceArray, int factorX, int factorY)
        {
            // Factors below 1 become 1, which returns the source values at their own positions.
            if (sourceArray == null) return null;
            if (factorX < 1) factorX = 1;
            if (factorY < 1) factorY = 1;
            int xCnt = sourceArray.GetLength(0);
            if (xCnt == 0) return null;
            int yCnt;
            if (sourceArray[0] == null) return null;
            yCnt = sourceArray[0].Length;
            double xInput = 1d;
            double yInput = 1d;
            double xStep = xInput / factorX;
            double yStep = yInput / factorY;
            // Output keeps the source end points and inserts factor − 1 points between neighbours:
            // 3 source columns with factor 2 give 5.
            int newXCnt = (xCnt - 1) * factorX + 1;
            int newYCnt = (yCnt - 1) * factorY + 1;
            double[][] result = new double[newXCnt][];
            for (int i = 0; i < newXCnt; i++) result[i] = new double[newYCnt];
            // On the last row and column the upper neighbour index is clamped to the source edge.
            for (int xNew = 0; xNew < newXCnt; xNew++)
            {
                // With factor 2, output column 3 uses source columns 1 and 2 with weight xa = 0.5;
                // output column 4 uses column 2 twice with weight 0.
                int x1idx = xNew / factorX;
                int x2idx = Math.Min(x1idx + 1, xCnt - 1);
                double xa = (xNew % factorX) * xStep;
                for (int yNew = 0; yNew < newYCnt; yNew++)
                {
                    int y1idx = yNew / factorY;
                    int y2idx = Math.Min(y1idx + 1, yCnt - 1);
                    double ya = (yNew % factorY) * yStep;
                    double nval = bilinear(xa, ya,
                        sourceArray[x1idx][y1idx], sourceArray[x2idx][y1idx],
                        sourceArray[x1idx][y2idx], sourceArray[x2idx][y2idx]);
                    result[xNew][yNew] = nval;
                }
            }
            return result;
        }
        /// <summary>
        /// a weights the second x neighbour and b the second y neighbour: a = b = 0 returns Pa
        /// unchanged and a = b = 1 returns Pd.
        /// </summary>
        private static double bilinear(double a, double b, double Pa, double Pb, double Pc, double Pd)
        {
            double val = (1 - a) * ((1 - b) * Pa + b * Pc) + a * ((1 - b) * Pb + b * Pd);
            return val;
        }

		#endregion

		#region Interpollation and coordinate calculation methods.

        /// <summary>
        /// Point at a given distance from point1 toward point2, not clamped: distances past the
        /// segment extrapolate beyond point2 and negative ones go behind point1. From (0,0) to
        /// (3,4) at distance 2.5 the result is (1.5, 2). Coinciding points return false with result
        /// left at its default.
        /// </summary>
        public static bool SolvePointBetweenPoints(PointFloat point1, PointFloat point2, float distanceFromP1, out PointFloat result)
        {
            result = default(PointFloat);
            float d = (float)Math.Sqrt((point1.X - point2.X) * (point1.X - point2.X) + (point1.Y - point2.Y) * (point1.Y - point2.Y));
            if (d == 0)
            {
                return false;
            }
            float d2 = d - distanceFromP1;
            result.X = (d2 * point1.X + distanceFromP1 * point2.X) / d;
            result.Y = (d2 * point1.Y + distanceFromP1 * point2.Y) / d;
            return true;
        }

        /// <summary>
        /// Returns coordinates of the point in between of provided two points..
        /// </summary>
        /// <param name="distanceFromP1">Distance of calculated point from point1.</param>
        static internal bool SolvePointBetweenPoints(Arction.RenderingDefinitions.PointFloat point1, Arction.RenderingDefinitions.PointFloat point2, float distanceFromP1, out Arction.RenderingDefinitions.PointFloat result)
        {
            // Same computation for the rendering-engine point type.
            result = default(Arction.RenderingDefinitions.PointFloat);
            float d = (float)Math.Sqrt((point1.X - point2.X) * (point1.X - point2.X) + (point1.Y - point2.Y) * (point1.Y - point2.Y));
            if (d == 0)
            {
                return false;
            }
            float d2 = d - distanceFromP1;
            result.X = (d2 * point1.X + distanceFromP1 * point2.X) / d;
            result.Y = (d2 * point1.Y + distanceFromP1 * point2.Y) / d;
            return true;
        }

        /// <summary>
        /// Fractional variant: the position is clamped to 0..1, so 0 returns point1, 1 returns
        /// point2 and 0.25 lies a quarter of the way along.
        /// </summary>
        static internal Arction.RenderingDefinitions.PointFloat SolvePointBetweenPointsBackEnd(Arction.RenderingDefinitions.PointFloat point1, Arction.RenderingDefinitions.PointFloat point2, float fPointPositionFromP1)
        {
            if (fPointPositionFromP1 < 0)
            {
                fPointPositionFromP1 = 0;
            }
            if (fPointPositionFromP1 > 1)
            {
                fPointPositionFromP1 = 1;
            }
            Arction.RenderingDefinitions.PointFloat newPoint;
            newPoint.X = (1 - fPointPositionFromP1) * point1.X + fPointPositionFromP1 * point2.X;
            newPoint.Y = (1 - fPointPositionFromP1) * point1.Y + fPointPositionFromP1 * point2.Y;
            return newPoint;
        }

        /// <summary>
        /// Returns coordinates of the point in between of provided two points.
        /// </summary>
        /// <param name="fPointPositionFromP1">Relative position of calculated point from point1 (0-1).</param>
        public static PointFloatXYZ SolvePointBetweenPoints(PointFloatXYZ point1, PointFloatXYZ point2, float fPointPositionFromP1)
        {
            // 3D version of the clamped fractional interpolation.
            PointFloatXYZ result = new PointFloatXYZ();
            if (fPointPositionFromP1 < 0)
            {
                fPointPositionFromP1 = 0;
            }
            if (fPointPositionFromP1 > 1)
            {
                fPointPositionFromP1 = 1;
            }
            result.X = (1 - fPointPositionFromP1) * point1.X + fPointPositionFromP1 * point2.X;
            result.Y = (1 - fPointPositionFromP1) * point1.Y + fPointPositionFromP1 * point2.Y;
            result.Z = (1 - fPointPositionFromP1) * point1.Z + fPointPositionFromP1 * point2.Z;
            return result;
        }

		#endregion
		
		#region CSV value conversion functions

        /// <summary>
        /// Maps the option to a field separator and a decimal separator; options not handled below
        /// keep comma and point.
        /// </summary>
        static internal void GetSeparatorCharacters(SeparatorCSV separator, out char cToken, out char cDecSep)
        {
            cToken = ',';
            cDecSep = '.';
            if (separator == SeparatorCSV.Semicolon)
            {
                cToken = ';';
                cDecSep = ',';
            }
            else if (separator == SeparatorCSV.Comma)
            {
                cToken = ',';
                cDecSep = '.';
            }
            else if (separator == SeparatorCSV.Auto)
            {
                // Determine from locale...
                string decSep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                // A culture whose decimal separator begins with a comma switches to semicolon
                // fields with comma decimals; any other culture keeps comma and point.
                if (decSep.Length >= 0 && decSep[0] == ',')
                {
                    cToken = ';';
                    cDecSep = ',';
                }
            }
        }
        /// <summary>
        /// Invariant formatting always writes a point, which is then swapped for cDecSep: 1.5 with
        /// ',' becomes "1,5".
        /// </summary>
        static internal string ValueToCSVText(double value, char cDecSep)
        {
            return value.ToString(CultureInfo.InvariantCulture).Replace(',', cDecSep).Replace('.', cDecSep);
        }
        static internal string ValueToCSVText(float value, char cDecSep)
        {
            return value.ToString(CultureInfo.InvariantCulture).Replace(',', cDecSep).Replace('.', cDecSep);
        }
        static internal bool ReadCSVValueFromString(string cSubstringDoubleFormat, char cDecSep, out double rtVal)
        {
            // The three replacements turn both ',' and '.' into '.', whichever cDecSep is given,
            // so "3,14" and "3.14" both read as 3.14.
            cSubstringDoubleFormat = cSubstringDoubleFormat.Replace(',', cDecSep);
            cSubstringDoubleFormat = cSubstringDoubleFormat.Replace('.', cDecSep);
            cSubstringDoubleFormat = cSubstringDoubleFormat.Replace(cDecSep, '.');
            rtVal = double.NaN;
            // Only a leading sign and a decimal point are allowed, so surrounding whitespace,
            // thousands separators and exponent forms such as "1E5" fail to parse.
            try
            {
                // A parse failure or an exception returns false.
                if (!double.TryParse(cSubstringDoubleFormat,
                    NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                    CultureInfo.InvariantCulture,
                    out rtVal))
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Float variant with the same separator normalisation and parse rules.
        /// </summary>
        static internal bool ReadCSVValueFromString(string cSubstringDoubleFormat, char cDecSep, out float rtVal)
        {
            cSubstringDoubleFormat = cSubstringDoubleFormat.Replace(',', cDecSep);
            cSubstringDoubleFormat = cSubstringDoubleFormat.Replace('.', cDecSep);
            cSubstringDoubleFormat = cSubstringDoubleFormat.Replace(cDecSep, '.');
            rtVal = float.NaN;
            try
            {
                if (!float.TryParse(cSubstringDoubleFormat,
                    NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                    CultureInfo.InvariantCulture, out rtVal))
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same normalisation and rules, but the result itself carries failure: NaN when parsing
        /// fails.
        /// </summary>
        static internal double ReadCSVValueFromString(string cSubstringDoubleFormat, char cDecSep)
        {
            cSubstringDoubleFormat = cSubstringDoubleFormat.Replace(',', cDecSep);
            cSubstringDoubleFormat = cSubstringDoubleFormat.Replace('.', cDecSep);
            cSubstringDoubleFormat = cSubstringDoubleFormat.Replace(cDecSep, '.');
            double rtVal = double.NaN;
            try
            {
                if (!double.TryParse(cSubstringDoubleFormat,
                    NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                    CultureInfo.InvariantCulture, out rtVal))
                {
                    rtVal = double.NaN;
                }
            }
            catch
            {
            }
            return rtVal;
        }
        static internal string ValueToCSVText(DateTime dt)
        {
            // Uses the current culture's short date pattern, so the text differs between locales.
            return dt.ToShortDateString();
        }
        static internal string ValueToCSVText(System.Windows.Media.Color color)
        {
            // The colour is written as its packed ARGB integer in decimal.
            return color.ToArgb().ToString();
        }
        #endregion

		
        /// <summary>
        /// Determine whether the current process is a 64-bit process. Works reliably
        /// on any version of Windows.
        /// </summary>
        /// <returns>True if the current process is a 64-bit process.</returns>
        public static bool Is64BitProcess()
        {
            // Returns true only when the process is not running under WOW64 and the system reports
            // a WOW64 directory, which a 32-bit system lacks.
            bool wow64Process = false;
            Process currentProcess = Process.GetCurrentProcess();
            bool is64BitProcess = false;

            if (!IsWow64Process(currentProcess.Handle, ref wow64Process))
            {
                // If API fails for any reason, assume that the
                // process being tested is 32-bit. This function ends
                // if current OS version is 32-bit.

                is64BitProcess = false;
            }
            else
            {
                if (wow64Process)
                {
                    //If it is emulating 32 bits, it is NOT a 64 bit process
                    is64BitProcess = false;
                }
                else
                {
                    // To be sure it is a 64 bit (and not 32) OS check if "C:\Windows\SYSWOW64" exists
                    StringBuilder sb = new StringBuilder(256);

                    // sb.Length is 0 here, 256 being only its capacity, so the buffer size passed
                    // is zero; any non-zero return, which reports the needed length, counts as
                    // success.
                    if (GetSystemWow64Directory(sb, (uint)sb.Length) == 0)
                    {
                        // If API fails, assume the process cannot be a 64 bit process.
                        is64BitProcess = false;
                    }
                    else
                    {
                        // it is a real 64 bit executing both a 64 bit process and a 64 bit OS
                        is64BitProcess = true;
                    }
                }
            }

            return is64BitProcess;
        }

        /// <summary>
        /// The PointFloat and PointF overloads treat X as longitude and Y as latitude, in degrees.
        /// </summary>
        public static double CalculateMapDistance(PointFloat coord1, PointFloat coord2)
        {
            return CalculateMapDistance(coord1.X, coord1.Y, coord2.X, coord2.Y);
        }

        public static double CalculateMapDistance(System.Drawing.PointF coord1, System.Drawing.PointF coord2)
        {
            return CalculateMapDistance(coord1.X, coord1.Y, coord2.X, coord2.Y);
        }

        public static double CalculateMapDistance(MapCoordinate coordinate1, MapCoordinate coordinate2)
        {
            return CalculateMapDistance(coordinate1.Longitude, coordinate1.Latitude, coordinate2.Longitude, coordinate2.Latitude);
        }

        /// <summary>
        /// Haversine distance: degrees become radians and the central angle is multiplied by 6371.
        /// Two points on the equator one degree apart give about 0.01745 × 6371 ≈ 111.2.
        /// </summary>
        public static double CalculateMapDistance(double longitude1, double latitude1, double longitude2, double latitude2)
        {
            longitude1 = Math.PI * longitude1 / 180;
            longitude2 = Math.PI * longitude2 / 180;
            latitude1 = Math.PI * latitude1 / 180;
            latitude2 = Math.PI * latitude2 / 180;
            double angleFromYDir = latitude2 - latitude1;
            double angleFromXDir = longitude2 - longitude1;
            double shortAngleSin = Math.Sin(angleFromYDir / 2);
            double longAngleSin = Math.Sin(angleFromXDir / 2);
            double sdt = shortAngleSin * shortAngleSin +
              Math.Cos(latitude1) * Math.Cos(latitude2) * longAngleSin * longAngleSin;
            // Math.Min keeps the asin argument at most 1 when rounding pushes it slightly over.
            return 2 * Math.Asin(Math.Min(1, Math.Sqrt(sdt))) * 6371;
        }

        /// <summary>
        /// Y points toward latitude +90, longitude 0 maps to −Z and longitude 90 to +X: latitude 0,
        /// longitude 0 on a unit sphere gives (0, 0, −1).
        /// </summary>
        public static PointDouble3D ConvertMapCoordTo3DPointOnSphere(MapCoordinate mapCoordinate, double sphereRadius)
        {
            PointDouble3D point3D = new PointDouble3D();
            double latrad = mapCoordinate.Latitude * Math.PI / 180;
            double lonrad = mapCoordinate.Longitude * Math.PI / 180;

            double phi = latrad;
            point3D.Y = (sphereRadius * Math.Sin(phi));

            double xyradiuslen = Math.Cos(phi) * sphereRadius;

            double theta = lonrad;
            point3D.X = (xyradiuslen * Math.Sin(theta));
            point3D.Z = (-xyradiuslen * Math.Cos(theta));

            return point3D;
        }

        /// <summary>
        /// Calculates spherical angles phi and theta to align map coordinate to the middle of the view area in the sphere.
        /// </summary>
        public static void CalculateMapCoordSphericalAngles(MapCoordinate coordinate, double sphereRadius, out double phi, out double theta)
        {
            // phi comes from the point's Z component and theta from its X component against its
            // radius in the XY plane, both in degrees.
            PointDouble3D p3D = ConvertMapCoordTo3DPointOnSphere(coordinate, sphereRadius);
            phi = Math.Asin(p3D.Z / sphereRadius) * 180 / Math.PI;
            theta = -Math.Acos(p3D.X / Math.Sqrt(p3D.X * p3D.X + p3D.Y * p3D.Y)) * 180 / Math.PI;
        }

        /// <summary>
        /// Meridian route for endpoints sharing a longitude: latitudes from the smaller to the
        /// larger in angleStep increments, with the last step clamped so the end is always
        /// included. From 10 to 25 with step 10 the latitudes are 10, 20 and 25; isFullRound widens
        /// the span to −180..180.
        /// </summary>
        private static MapCoordinate[] CalcSameLongsRoute(MapCoordinate beginPoint, MapCoordinate endPoint, double angleStep, bool isFullRound)
        {
            double beginLat = Math.Min(beginPoint.Latitude, endPoint.Latitude);
            double endLat = Math.Max(beginPoint.Latitude, endPoint.Latitude);
            double lon = beginPoint.Longitude;

            if (isFullRound)
            {
                beginLat = -180;
                endLat = 180;
            }

            List<MapCoordinate> result = new List<MapCoordinate>();
            for (double lat = beginLat; lat < endLat + angleStep; lat += angleStep)
            {
                double newLat = lat;
                if (lat > endLat)
                {
                    newLat = endLat;
                }
                result.Add(new MapCoordinate(newLat, lon));
            }

            return result.ToArray();
        }

        /// <summary>
        /// Equal longitudes take the full meridian path; otherwise the circle through both points
        /// is sampled over longitudes −180..180. Identical or antipodal points return null.
        /// </summary>
        public static MapCoordinate[] CalculateSphereFullGreatCircleCoords(MapCoordinate beginPoint, MapCoordinate endPoint, double angleStep)
        {
            if (beginPoint.Longitude == endPoint.Longitude)
            {
                return CalcSameLongsRoute(beginPoint, endPoint, angleStep, true);
            }
            double angleWay, angleSmg, alFi0;
            if (!CalcBeginVectorAngle(beginPoint, endPoint, out angleWay, out angleSmg, out alFi0))
            {
                return null;
            }
            return GenerateGreatCircleCoordsHelper(-180, 180, angleStep, angleWay, angleSmg);
        }

        /// <summary>
        /// Calculates beginning angle of vector (circle on sphere) for later formula usage.
        /// </summary>
        /// <returns>False if route can't be calculated (coordinates are the same).</returns>
        private static bool CalcBeginVectorAngle(MapCoordinate beginPoint, MapCoordinate endPoint, out double angleWay, out double angleSmg, out double alFi0)
        {
            // Describes the great circle through both points as tan(lat) = angleSmg × sin(lon −
            // angleWay), where angleWay (radians) is the longitude at which the circle meets the
            // equator and angleSmg the tangent of its tilt against the equator; alFi0 receives the
            // start bearing in degrees.
            double latSrc = beginPoint.Latitude;
            double lonSrc = beginPoint.Longitude;
            double latDst = endPoint.Latitude;
            double lonDst = endPoint.Longitude;

            angleWay = angleSmg = alFi0 = 0.0;

            if (latSrc == latDst && lonSrc == lonDst)
            {
                return false;
            }

            // The longitude difference is wrapped into ±180 so the shorter way round is used: from
            // 170 to −170 the difference −340 becomes +20, and from −170 to 170 it becomes −20.
            double aLowLen = lonDst - lonSrc;

            double directionAmount = aLowLen < 0 ? 1 : -1;

            if (Math.Abs(aLowLen) > 180)
            {
                aLowLen = (360 - Math.Abs(aLowLen)) * directionAmount;
            }

            double Fi1Rad = latSrc * Math.PI / 180;
            double Lam1Rad = lonSrc * Math.PI / 180;
            double Fi2Rad = latDst * Math.PI / 180;
            double LamRad = aLowLen * Math.PI / 180;

            // Central angle between the points by the spherical law of cosines; exactly 180
            // degrees means antipodal points, through which no single circle is defined.
            double Fic = Math.Sin(Fi1Rad) * Math.Sin(Fi2Rad) + Math.Cos(Fi1Rad) * Math.Cos(Fi2Rad) * Math.Cos(LamRad);
            Fic = Math.Acos(Fic);

            if (Fic * 180 / Math.PI == 180)
            {
                return false;
            }
            // Start bearing at point 1, measured from north; westward routes, with a negative
            // difference, take 360 minus that angle.
            double Fic_Fi2 = (Math.Sin(Fi2Rad) - Math.Cos(Fic) * Math.Sin(Fi1Rad)) / (Math.Sin(Fic) * Math.Cos(Fi1Rad));
            Fic_Fi2 = Math.Acos(Fic_Fi2);
            alFi0 = Fic_Fi2 * 180 / Math.PI;
            if (aLowLen < 0)
            {
                alFi0 = 360 - alFi0;
            }

            Fic_Fi2 = alFi0 * Math.PI / 180;
            // Moves point 1's longitude back along the circle to where it meets the equator, then
            // folds the result into 0..2π.
            double diffAngl = Math.Atan(Math.Sin(Fi1Rad) * Math.Tan(Fic_Fi2));
            if (Math.Tan(Fic_Fi2) < 0) diffAngl += Math.PI;

            double temp = Lam1Rad;
            if (Lam1Rad < 0) temp += Math.PI * 2;

            diffAngl = temp - diffAngl;
            if (diffAngl < 0) diffAngl += Math.PI * 2;
            if (diffAngl > Math.PI * 2) diffAngl -= Math.PI * 2;

            // Tilt of the circle against the equator from the bearing and start latitude; a right
            // angle would make the tangent infinite, so that case returns false.
            double tag_aK = Math.Acos(Math.Sin(Fic_Fi2) * Math.Cos(Fi1Rad));

            if (tag_aK == PIHalfD)
            {
                return false;
            }

            tag_aK = Math.Abs(Math.Tan(tag_aK));

            angleWay = diffAngl;
            angleSmg = tag_aK;

            return true;
        }

        /// <summary>
        /// Generates great circle coords depending on provided start/end values and the angle between points.
        /// </summary>
        /// <param name="start">Usually long.</param>
        /// <param name="end">Usually long.</param>
        /// <param name="angleStep">Calculating angle grade (0-90, 5).</param>
        /// <param name="angleWay">Calculated angle in radians.</param>
        /// <param name="angleSmg">Calculated angle in radians.</param>
        /// <returns>Array of MapCoordinates.</returns>
        private static MapCoordinate[] GenerateGreatCircleCoordsHelper(double start, double end, double angleStep, double angleWay, double angleSmg)
        {
            // Samples longitudes from start to end in angleStep increments, clamping the last to
            // end, and gets each latitude from the circle equation. Longitudes below zero are
            // shifted by 360, so start −180, end 180 and step 90 give 180, 270, 0, 90 and 180.
            double da_aKoe;
            List<MapCoordinate> result = new List<MapCoordinate>();
            for (double grad = start; grad < end + angleStep; grad += angleStep)
            {
                double grad2 = grad;
                if (grad > end)
                {
                    grad2 = end;
                }
                if (grad2 < 0)
                {
                    grad2 += 360;
                }
                double aWayGrad = grad2 * Math.PI / 180;
                da_aKoe = aWayGrad - angleWay;
                if (da_aKoe < 0)
                {
                    da_aKoe += Math.PI * 2;
                }
                // Latitude in degrees from tan(lat) = angleSmg × sin(lon − angleWay), with the
                // longitude difference first folded into 0..2π.
                double aLowLen = Math.Atan(Math.Sin(da_aKoe) * angleSmg) * 180 / Math.PI;

                // Each point pairs that latitude with the sampled longitude.
                result.Add(new MapCoordinate(aLowLen, grad2));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Calculates and returns mapcoordinate array along sphere in that way that it shows great circles visualy.
        /// </summary>
        /// <param name="sphereRadius">Sphere radius.</param>
        /// <param name="angleStep">Angle step between points.</param>
        public static MapCoordinate[] CalculateSphericalRoute(MapCoordinate beginPoint, MapCoordinate endPoint, double sphereRadius, double angleStep)
        {
            // Unlike the full-circle variant, only the arc between the endpoints' longitudes is
            // sampled.
            if (beginPoint.Longitude == endPoint.Longitude)
            {
                return CalcSameLongsRoute(beginPoint, endPoint, angleStep, false);
            }
            double angleWay, angleSmg, alFi0;
            if (!CalcBeginVectorAngle(beginPoint, endPoint, out angleWay, out angleSmg, out alFi0))
            {
                return null;
            }
            double minLon, maxLon;
            minLon = Math.Min(beginPoint.Longitude, endPoint.Longitude);
            maxLon = Math.Max(beginPoint.Longitude, endPoint.Longitude);
            // Spans over 180 degrees go the other way round through 180: longitudes 170 and −170
            // give the range 170..190 instead of −170..170.
            if (maxLon - minLon > 180)
            {
                minLon = Math.Max(beginPoint.Longitude, endPoint.Longitude);
                maxLon = Math.Min(beginPoint.Longitude, endPoint.Longitude) + 360;
            }
            return GenerateGreatCircleCoordsHelper(minLon, maxLon, angleStep, angleWay, angleSmg);
        }

        /// <summary>
        /// Minutes and seconds are always added to the degrees: 60° 30′ 36″ gives 60 + 1836 / 3600
        /// = 60.51, negated for W or S. A negative arcSeconds is taken as positive.
        /// </summary>
        public static double ConvertMapCoordDMSToDegrees(uint degrees, uint arcMinutes, double arcSeconds, CoordPostfix postfix)
        {
            if (arcSeconds < 0)
            {
                arcSeconds = -arcSeconds;
            }
            double decimalMinutes = (arcMinutes * 60 + arcSeconds) / 3600.0;
            double result = degrees + decimalMinutes;
            if (postfix == CoordPostfix.W || postfix == CoordPostfix.S)
            {
                return -result;
            }
            return result;
        }

        /// <summary>
        /// Signed-degrees variant with no postfix; minutes and seconds are added exactly as in the
        /// other overload.
        /// </summary>
        public static double ConvertMapCoordDMSToDegrees(int degrees, uint arcMinutes, double arcSeconds)
        {
            if (arcSeconds < 0)
            {
                arcSeconds = -arcSeconds;
            }
            double decimalMinutes = (arcMinutes * 60 + arcSeconds) / 3600.0;
            double result = degrees + decimalMinutes;
            return result;
        }

        /// <summary>
        /// Check if two points are the same (meaning the difference is in less than a 0.1 pixel).
        /// </summary>
        public static bool SamePoint(PointFloat p1, PointFloat p2)
        {
            // The tolerance of 0.1 applies to each axis separately, not to the straight-line
            // distance.
            return (Math.Abs(p1.X - p2.X) < 0.1) && (Math.Abs(p1.Y - p2.Y) < 0.1);
        }

        #region Message box wrappers with string resources

        /// <summary>
        /// Enum values are cast by number between the rendering-definition types and WinForms, so
        /// both enum sets must keep matching values.
        /// </summary>
        static internal RDDialogResult ShowMessageBox(string text, string caption = null, RDMessageBoxButtons buttons = RDMessageBoxButtons.OK, RDMessageBoxIcon icon = RDMessageBoxIcon.None)
        {
            return (RDDialogResult)MessageBox.Show(text, caption, (MessageBoxButtons)buttons, (MessageBoxIcon)icon);
        }
        /// <summary>
        /// Lists the simple name of each assembly loaded in the current AppDomain, one per line, in
        /// a message box.
        /// </summary>
        public static void ShowLoadedAssemblies()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                sb.AppendLine(assembly.GetName().Name);
            }
            MessageBox.Show(sb.ToString(), "Loaded assemblies");
        }


        #endregion
        #region Map data handling utils

        /// <summary>
        /// Longitudes that are exact multiples of 90 (0, ±90, 180) return 0 without dividing by the
        /// cosine; other values divide 360 × latitude by cos(longitude) × 6371000 × 2π.
        /// </summary>
        static internal double ConvertLatToMeters(double latitude, double longitude)
        {
            if (longitude % 90 != 0.0)
            {
                return (360 * latitude) / (Math.Cos(MathRoutines.DegreesAsRadians(longitude)) * 6371000.0 * 2.0 * Math.PI);
            }
            return 0.0;
        }

        /// <summary>
        /// A plain linear scale of x.
        /// </summary>
        static internal double ConvertXToMeters(double x)
        {
            return 360 * x / (40030173.59204114);
        }

        /// <summary>
        /// Least-squares slope of Y on X turned into an angle in degrees; rotationRadians holds
        /// that slope. Points (0,0), (1,1), (2,2) give slope 1 and 45 degrees, or −45 with
        /// bAxisOffset.
        /// </summary>
        static internal double CalcLonRotationAngle(PointFloat[] points, bool bAxisOffset)
        {
            int nCount = points.Length;
            double dCount = nCount;
            double sumX = 0;
            double sumXX = 0;
            double sumY = 0;
            double sumXY = 0;
            for (int i = 0; i < nCount; i++)
            {
                double x = points[i].X;
                double y = points[i].Y;
                sumXX += x * x;
                sumXY += x * y;
                sumX += x;
                sumY += y;
            }
            double perDiv = dCount * sumXX - sumX * sumX;
            double rotationRadians = (dCount * sumXY - sumX * sumY) / perDiv;
            double rotationDegrees = 180 * Math.Atan2(bAxisOffset ? -rotationRadians : rotationRadians, 1) / Math.PI;
            return rotationDegrees;
        }

        #endregion
        /// <summary>
        /// Maps a line style to two engine values: width-1 solid lines and all patterned lines get
        /// dashOffset 1 and iPattern 0, while other solid lines get dashOffset 6 and an iPattern
        /// chosen by the antialias mode.
        /// </summary>
        static internal LineStyleInternal GetIAppearanceRDLineStyle(LineStyle lineStyle)
        {
            LineStyleInternal result = default(LineStyleInternal);
            if (lineStyle.m_dWidth == 1.0 && lineStyle.m_enumPattern == LinePattern.Solid)
            {
                result.dashOffset = 1;
                result.iPattern = 0;
            }
            else if (lineStyle.m_enumPattern == LinePattern.Solid)
            {
                result.dashOffset = 6;
                if (lineStyle.antiAliasing == LineAntialias.AlwaysSoft)
                {
                    // Width 8 gives sqrt(16) = 4, so 4 + 2 × 4 = 12 and iPattern 36. Antialias
                    // modes other than AlwaysSoft and AlwaysHard leave iPattern at 0.
                    int iAntiAliasingExtraPixelCount = 4 + 2 * (int)Math.Sqrt(lineStyle.m_dWidth + lineStyle.m_dWidth);
                    result.iPattern = iAntiAliasingExtraPixelCount * 3;
                }
                else if (lineStyle.antiAliasing == LineAntialias.AlwaysHard)
                {
                    result.iPattern = 3;
                }
            }
            else
            {
                result.dashOffset = 1;
                result.iPattern = 0;
            }
            return result;
        }
        public static int ColorToInt(System.Drawing.Color color)
        {
            return color.ToArgb();
        }
        public static int ColorToInt(System.Windows.Media.Color color)
        {
            // Alpha goes in the top byte down to blue in the low byte; opaque red gives
            // 0xFFFF0000, which is −65536 as an int.
            return (color.A << 24) | (color.R << 16) | (color.G << 8) | color.B;
        }

        public static System.Drawing.Color MediaColorToDrawingColor(System.Windows.Media.Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        static internal bool IsNaN(double val)
        {
            return double.IsNaN(val);
        }

        static internal bool IsNaN(float val)
        {
            return float.IsNaN(val);
        }
        static internal void ThreadSleep(int ms)
        {
            System.Threading.Thread.Sleep(ms);
        }
        static internal bool FileExists(string filePath)
        {
            return System.IO.File.Exists(filePath);
        }
        /// <summary>
        /// A missing file is ignored, and a failed delete is swallowed.
        /// </summary>
        static internal void FileDelete(string filePath)
        {
            if (System.IO.File.Exists(filePath))
            {
                try
                {
                    System.IO.File.Delete(filePath);
                }
                catch
                {
                }
            }
        }
        #region Application info gathering
        /// <summary>
        /// assemblyName receives the object's type name; the version comes from the assembly that
        /// defines that type.
        /// </summary>
        static internal System.Reflection.Assembly GetApplicationInfo(object obj, out string assemblyName, out string assemblyVersion)
        {
            System.Type t = obj.GetType();
            assemblyName = t.Name;
            System.Reflection.Assembly assemblyInfo = System.Reflection.Assembly.GetAssembly(t);
            assemblyVersion = assemblyInfo.GetName().Version.ToString();

            return assemblyInfo;
        }

        /// <summary>
        /// Returns the first line as the header and passes each later line to fnReadLine until the
        /// callback returns false or the file ends; the flag reports whether every line was
        /// accepted. A missing file returns false with an empty header, and an exception returns
        /// false.
        /// </summary>
        static internal Tuple<bool, string> ReadFirstLinesOfCSVFile(string filePath, SeparatorCSV Separator, ReadCSVLine fnReadLine)
        {
            if (!FileExists(filePath))
            {
                return new Tuple<bool, string>(false, "");
            }

            bool bResult = true;
            string csvFirstHeaderLine = "";
            try
            {
                using (System.IO.StreamReader sr = new System.IO.StreamReader(filePath))
                {
                    // For an empty file the header is null.
                    csvFirstHeaderLine = sr.ReadLine();
                    string line = sr.ReadLine();
                    bool bReadOK = true;
                    while (bReadOK && line != null)
                    {
                        bReadOK = fnReadLine(line);
                        line = sr.ReadLine();
                    }
                    bResult = bReadOK;
                }
            }
            catch (Exception)
            {
                bResult = false;
            }

            return new Tuple<bool, string>(bResult, csvFirstHeaderLine);
        }
        /// <summary>
        /// Fills the caller's info object in place and returns it; chart info is gathered only when
        /// a chart is passed, and any exception marks the gathering unsuccessful.
        /// </summary>
        static internal ExceptionInfo GatherApplicationInformationCore(ExceptionInfo info, GatherDataOptions options, LightningChart chart = null)
        {
            try
            {
                if (options.HasFlag(GatherDataOptions.GetSystemInfo))
                {
                    info.SystemInfo = new SystemInfo();
                    info.SystemInfo.GatherSystemInfo(false);
                }
                if (options.HasFlag(GatherDataOptions.GetChartInfo))
                {
                    if (chart != null)
                    {
                        info.ChartInfo = new ChartInfo();
                        info.ChartInfo.GatherChartInfo(chart);
                    }
                }
                info.DataGatheringSuccessful = true;
                return info;
            }
            catch
            {
                info.DataGatheringSuccessful = false;
                return info;
            }
        }

        /// <summary>
        /// Gathers LightningChart's and other information (system info, chart info, process list, dxdiag output, hotfix list) and returns it as text.
        /// </summary>
        /// <param name="options">To specify what data should be gathered.</param>
        /// <param name="chart">To specify chart property values collected.</param>
        /// <param name="path">To specify file path to save the report.</param>
        /// <param name="fileName">To specify file name to save the report.</param>
        /// <returns>Information as string.</returns>
        [System.Security.SecurityCritical]
        public static string GatherApplicationInformation(GatherDataOptions options, LightningChart chart = null, string path = null, string fileName = null)
        {
            // Each section runs in its own try block, so a failing section appends an error line
            // and the remaining sections still run.
            string output = "";

            // Gather system info
            if (options.HasFlag(GatherDataOptions.GetSystemInfo))
            {
                try
                {
                    output = "System info:";
                    SystemInfo systemInfo = new SystemInfo();
                    systemInfo.GatherSystemInfo(true);
                    output = GatherDataFromObject(output, systemInfo);
                }
                catch (Exception exp)
                {
                    output += Environment.NewLine + Environment.NewLine + "ERROR IN SYSTEM INFO GATHERING: " + exp;
                }
            }
            if (options.HasFlag(GatherDataOptions.GetChartInfo))
            {
                // Gather LightningChart info
                try
                {
                    output = output + Environment.NewLine + Environment.NewLine + "LightningChart Trial object static values:";
                    ChartInfo chartInfo = new ChartInfo();
                    chartInfo.GatherChartInfo(chart);
                    output = GatherDataFromObject(output, chartInfo);
                }
                catch (Exception exp)
                {
                    output += Environment.NewLine + Environment.NewLine + "ERROR IN CHART INFO GATHERING: " + exp;
                }
            }
            if (options.HasFlag(GatherDataOptions.GetProcessInfo))
            {
                // Gather process info
                try
                {
                    output = output + Environment.NewLine + Environment.NewLine + "Process info:";
                    // Each Process object is disposed right after its name is read.
                    foreach (var process in Process.GetProcesses())
                    {
                        output += Environment.NewLine + "Process name : " + process.ProcessName;
                        process.Dispose();
                    }
                }
                catch (Exception exp)
                {
                    output += Environment.NewLine + Environment.NewLine + "ERROR IN PROCESS INFO GATHERING: " + exp;
                }
            }
            if (options.HasFlag(GatherDataOptions.GetDxDiagInfo))
            {
                // Gather dxdiag information
                try
                {
                    output = output + Environment.NewLine + Environment.NewLine + "DxDiag output:" + Environment.NewLine;
                    output += GatherDxDiagOutput();
                }
                catch (Exception exp)
                {
                    output += Environment.NewLine + Environment.NewLine + "ERROR IN DXDIAG GATHERING: " + exp;
                }
            }
            if (options.HasFlag(GatherDataOptions.GetHotfixInfo))
            {
                // Gather hotfix list
                try
                {
                    output = output + Environment.NewLine + Environment.NewLine + "Hotfix list:" + Environment.NewLine;
                    output += GatherHotfixList();
                }
                catch (Exception exp)
                {
                    output += Environment.NewLine + Environment.NewLine + "ERROR IN HOTFIX LIST GATHERING: " + exp;
                }
            }
            
            // Save the info file if wanted
            if (path != null)
            {
                try
                {
                    // The report goes under path: fileName gets ".txt" appended unless it already
                    // ends that way, and without fileName a time-stamped name with no extension is
                    // used. A backslash joins the parts.
                    DateTime now = DateTime.Now;
                    if (fileName != null)
                    {
                        if (!fileName.ToLowerInvariant().EndsWith(".txt"))
                        {
                            path += string.Format(@"\{0}.txt", fileName);
                        }
                        else
                        {
                            path += @"\" + fileName;
                        }
                    }
                    else
                    {
                        path += string.Format(@"\ErrorReport_{0:dd-MM-yyyy_HH-mm-ss}", now);
                    }

                    using (StreamWriter sw = new StreamWriter(File.Create(path)))
                    {
                        // Write the file
                        sw.WriteLine(output);
                    }
                }
                catch (Exception exp)
                {
                    // A save failure is reported only in the returned text.
                    output += Environment.NewLine + Environment.NewLine + "ERROR IN INFO SAVING: " + exp;
                }
            }
            return output;
        }
        /// <summary>
        /// Appends one line per public instance property, then per public field, of data; null
        /// values are reported as "returned null." and list values are expanded by addInfo.
        /// </summary>
        static internal string GatherDataFromObject(string output, object data)
        {
            foreach (PropertyInfo info in data.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                object appValue = info.GetValue(data, null);
                if (appValue != null)
                {
                    output = addInfo(output, info.Name, appValue);
                }
                else
                {
                    output += Environment.NewLine + info.Name + " returned null.";
                }
            }
            foreach (FieldInfo info in data.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object appValue = info.GetValue(data);
                if (appValue != null)
                {
                    output = addInfo(output, info.Name, appValue);
                }
                else
                {
                    output += Environment.NewLine + info.Name + " returned null.";
                }
            }
            return output;
        }
        /// <summary>
        /// Non-list values print as "name : value". Lists print the member name, then each item's
        /// ToString followed by its public properties, formatted by recursing into this method.
        /// </summary>
        static private string addInfo(string output, string memberName, object memberValue)
        {
            if (!(memberValue is System.Collections.IList list))
            {
                output += Environment.NewLine + memberName + " : " + memberValue.ToString();
            }
            else
            {
                output += Environment.NewLine + memberName.ToString();
                foreach (object item in list)
                {
                    output += Environment.NewLine + item.ToString();
                    foreach (PropertyInfo info in item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    {
                        object appValue = info.GetValue(item, null);
                        output = addInfo(output, info.Name, appValue);
                    }
                }
            }

            return output;
        }
        /// <summary>
        /// Runs dxdiag from the system directory, which writes its text report to a fresh temp
        /// file; the call blocks until dxdiag exits. A non-zero exit code throws, and the temp file
        /// is deleted either way.
        /// </summary>
        static private string GatherDxDiagOutput()
        {
            ProcessStartInfo processStartInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(Environment.SystemDirectory, "dxdiag.exe")
            };
            string tempFilePath = Path.GetTempFileName();
            try
            {
                processStartInfo.Arguments = @"/whql:off /t " + "\"" + tempFilePath + "\"";
                using (Process process = Process.Start(processStartInfo))
                {
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        throw new Exception("DxDiag process failed with exit code " + process.ExitCode);
                    }
                }

                return File.ReadAllText(tempFilePath);
            }
            finally
            {
                try
                {
                    FileDelete(tempFilePath);
                }
                catch { }
            }
        }
        /// <summary>
        /// Same pattern with wmic writing the installed update list as text to a temp file; the
        /// window is hidden and the call blocks until the process exits.
        /// </summary>
        static private string GatherHotfixList()
        {
            ProcessStartInfo processStartInfo = new ProcessStartInfo
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                FileName = "wmic"
            };
            string tempFilePath = Path.GetTempFileName();
            try
            {
                processStartInfo.Arguments = @"/OUTPUT:" + "\"" + tempFilePath + "\"" + " QFE LIST FULL /Format:Textvaluelist";
                using (Process process = Process.Start(processStartInfo))
                {
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                    {
                        throw new Exception("Hotfix list process failed with exit code " + process.ExitCode);
                    }
                }

                return File.ReadAllText(tempFilePath);
            }
            finally
            {
                try
                {
                    FileDelete(tempFilePath);
                }
                catch { }
            }
        }
        #endregion
        /// <summary>
        /// Removing the handler before adding it keeps a single subscription however often this is
        /// called; InvalidateVisual then triggers a render, before which the handler runs.
        /// </summary>
        static public void ZoomToDataAndLabelsArea(LightningChart chart)
        {
            // Safety check.
            if (chart == null)
            {
                return;
            }

            chart.BeforeRendering -= DataAndLabelsAreaZoomHelper;
            chart.BeforeRendering += DataAndLabelsAreaZoomHelper;
            chart.InvalidateVisual();
        }

        /// <summary>
        /// Helper when using the ZoomToDataAndLabels methods.
        /// </summary>
        private static void DataAndLabelsAreaZoomHelper(object sender, BeforeRenderingEventArgs e)
        {
            LightningChart chart = sender as LightningChart;
            if (chart == null)
            {
                return;
            }

            // The handler detaches itself first, so the zoom is applied on one render only.
            chart.BeforeRendering -= DataAndLabelsAreaZoomHelper;
            // 3D and pie views zoom to data and labels, polar and Smith views to the labels area,
            // and XY to fit; a view without an instance is skipped.
            switch (chart.ActiveView)
            {
                case ActiveView.View3D:
                    if (chart.m_view3D != null)
                    {
                        chart.m_view3D.ZoomToFit(ZoomArea3D.DataAndLabelsArea);
                    }
                    break;
                case ActiveView.ViewPie3D:
                    if (chart.m_viewPie3D != null)
                    {
                        chart.m_viewPie3D.ZoomToFit(ZoomArea3D.DataAndLabelsArea);
                    }
                    break;
                case ActiveView.ViewPolar:
                    if (chart.m_viewPolar != null)
                    {
                        chart.m_viewPolar.ZoomToFit(ZoomAreaRound.LabelsArea);
                    }
                    break;
                case ActiveView.ViewSmith:
                    if (chart.m_viewSmith != null)
                    {
                        chart.m_viewSmith.ZoomToFit(ZoomAreaRound.LabelsArea);
                    }
                    break;
                case ActiveView.ViewXY:
                    if (chart.m_viewXY != null)
                    {
                        chart.m_viewXY.ZoomToFit();
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// first always receives the lesser value by CompareTo and second the greater; on a tie
        /// first gets the smaller argument and second the bigger one.
        /// </summary>
        static internal void Swap<T>(T bigger, T smaller,
            out T first, out T second)
            where T : IComparable
        {
            if (bigger.CompareTo(smaller) < 0)
            {
                first = bigger;
                second = smaller;
            }
            else
            {
                first = smaller;
                second = bigger;
            }
        }

        /// <summary>
        /// Calculate arc tangent value with atan2(y, x) function, provided that domain check is already done.
        /// </summary>
        /// <param name="y">Y (a.k.a. opposite in triangle)</param>
        /// <param name="x">X (a.k.a. adjacent in triangle)</param>
        /// <returns>Angle in radians.</returns>
        static internal float Atan2f(float y, float x)
        {
            // For x = 0 the result is ±π/2 by the sign of y, and (0, 0) returns 0.
            if (x == 0.0f)
            {
                if (y > 0.0f)
                {
                    return PIHalf;
                }
                else if (y == 0.0f)
                {
                    return 0.0f;
                }
                else
                {
                    return -PIHalf;
                }
            }
            float atan;
            float z = y / x;
            if (Math.Abs(z) < 1.0f)
            {
                // Rational approximation of atan for |z| < 1; when x < 0 the angle is moved into
                // the left half by ±π according to the sign of y.
                atan = z / (1.0f + 0.28f * z * z);
                if (x < 0.0f)
                {
                    if (y < 0.0f)
                    {
                        return atan - (float)Math.PI;
                    }
                    else
                    {
                        return atan + (float)Math.PI;
                    }
                }
                else
                {
                    return atan;
                }
            }
            else
            {
                // For |z| ≥ 1 the complementary form is used: y = 1, x = 1 gives 1.5708 − 1/1.28 ≈
                // 0.7895 against the exact 0.7854. The sign of z already places x < 0 with y > 0,
                // so only y < 0 needs the −π shift: y = −2, x = 1 gives about −1.104.
                atan = PIHalf - z / (z * z + 0.28f);
                if (y < 0.0)
                {
                    return atan - (float)Math.PI;
                }
                else
                {
                    return atan;
                }
            }
        }
        /// <summary>
        /// Decodes the file at path with WPF and wraps the frame for the rendering engine.
        /// </summary>
        static internal RDIBitmapData LoadBitmapFile(string path)
        {
            return new BitmapDataGeneric(BitmapFrame.Create(new Uri(path)));
        }
        /// <summary>
        /// Narrows the range: min only rises to newMin and max only falls to newMax. With min 0,
        /// max 10, newMin 2 and newMax 8 the result is 2..8, while newMin −5 leaves min at 0.
        /// </summary>
        static internal void SetExtremesMinMax<T>(T newMin, T newMax, ref T min, ref T max)
            where T : IComparable
        {
            if (min.CompareTo(newMin) < 0)
            {
                min = newMin;
            }
            if (max.CompareTo(newMax) > 0)
            {
                max = newMax;
            }
        }
        /// <summary>
        /// Byte form of the CreateMap layout: frames fill the grid row by row, each cell is (width
        /// + 2) × (height + 2) pixels, and each frame starts one pixel right of and one row below
        /// its cell corner. Each of its rows is copied whole with Array.Copy.
        /// </summary>
        private static void ConvertData2Map(int index, int countX, int width, int height, byte[] data, byte[] destination)
        {
            int row = index / countX, col = index % countX;
            int strideS = width * 4, strideD = (width + 2) * countX * 4, xdStride = (width + 2) * 4;
            // The extra 4 bytes skip one pixel and the trailing strideD skips one map row.
            int desti = col * xdStride + 4 + row * strideD * (height + 2) + strideD, cnt = 0;
            int rowWidth = width * 4;
            for (int i = 0; i < height; i++)
            {
                int oldDesti = desti;
                Array.Copy(data, cnt, destination, desti, rowWidth); cnt += rowWidth;
                desti = oldDesti + strideD;
            }
        }

        /// <summary>
        /// Copies array contents and if array size has been changed then makes new array.
        /// </summary>
        /// <typeparam name="T">Array type</typeparam>
        /// <param name="sourceArr">Source array to copy.</param>
        /// <param name="destArr">Destination array to be modified if size is different.</param>
        static internal void CopyArrayAndCorrectSize<T>(T[] sourceArr, ref T[] destArr)
        {
            // Copy everything.
            if (sourceArr != null)
            {
                // A null source leaves destArr as it was; a destination of the right length is
                // reused instead of reallocated.
                int size = sourceArr.Length;
                if (destArr == null || destArr.Length != size)
                {
                    destArr = new T[size];
                }
                Array.Copy(sourceArr, destArr, size);
            }
        }
        static bool HasImageExtension(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }
            // The compare is case-insensitive through upper-casing; a file with no extension gives
            // an empty string and is rejected.
            string ext = System.IO.Path.GetExtension(filePath).ToUpper();
            return ext == ".BMP" || ext == ".JPG" || ext == ".PNG" || ext == ".TIF" || ext == ".TIFF"
                || ext == ".JPEG" || ext == ".ICO";
        }
        /// <summary>
        /// Disposes and clears the caller's variable, so a second call on the same variable does
        /// nothing.
        /// </summary>
        static internal void DisposeObject<T>(ref T resource)
            where T : IDisposable
        {
            if (resource != null)
            {
                resource.Dispose();
                resource = default(T);
            }
        }
        /// <summary>
        /// Stores setTo in the WPF colour and mirrors it into the rendering colour through the
        /// explicit conversion; the overload below does the reverse.
        /// </summary>
        internal static void GetColorValues(ref System.Windows.Media.Color colorWpf, System.Windows.Media.Color setTo, ref RDColor colorRD)
        {
            colorWpf = setTo;
            colorRD = (RDColor)colorWpf;
        }
        internal static void GetColorValues(ref RDColor colorRD, RDColor setTo, ref System.Windows.Media.Color colorWpf)
        {
            colorRD = setTo;
            colorWpf = (System.Windows.Media.Color)colorRD;
        }

        /// <summary>
        /// Coordinates are cast to int, which truncates toward zero: 10.7 becomes 10.
        /// </summary>
        static internal RectangleXY Convert(RDRectangle rc)
        {
            return new RectangleXY() { Height = (int)rc.Height, Width = (int)rc.Width, X = (int)rc.X, Y = (int)rc.Y };
        }
        static internal RDRectangle Convert(RectangleXY rc)
        {
            return new RDRectangle() { Height = rc.Height, Width = rc.Width, X = rc.X, Y = rc.Y };
        }
		
        /// <summary>
        /// Copies the ticks into sortedTicks, reusing the caller's list when one is given, then
        /// insertion-sorts them by value. The comparison is strict, so ticks with equal values keep
        /// their collection order; values 3, 1, 2 become 1, 2, 3.
        /// </summary>
        static internal void SortTicks(CustomAxisTickCollection oldTicks, ref IList<UICustomAxisTick> sortedTicks)
        {
            if (sortedTicks == null)
            {
                sortedTicks = new List<UICustomAxisTick>(oldTicks.Count);
            }
            else
            {
                sortedTicks.Clear();
            }
            foreach (UICustomAxisTick tick in oldTicks)
            {
                sortedTicks.Add(tick);
            }
            for (int i = 1; i < sortedTicks.Count; i++)
            {
                UICustomAxisTick tick = sortedTicks[i];
                int j = i - 1;
                // Each step shifts a larger tick up one slot and puts the current tick into the
                // freed slot.
                while (j >= 0 && tick.m_dValue < sortedTicks[j].m_dValue)
                {
                    sortedTicks[j + 1] = sortedTicks[j];
                    j--;
                    sortedTicks[j + 1] = tick;
                }
            }
        }
        /// <summary>
        /// Walks the ticks from index 1 and drops any hidden tick, any Grid-style tick, and any
        /// tick matching its kept predecessor in value, visibility and style, where Tick and Line
        /// count as the same style. Duplicates are found only when adjacent, so the input is
        /// expected sorted; the first tick is checked separately afterwards.
        /// </summary>
        static internal CustomAxisTickCollection RemoveIdenticalTicksLineGridStyle(IList<UICustomAxisTick> oldTicks)
        {
            CustomAxisTickCollection newTicks = new CustomAxisTickCollection();
            newTicks.AddRange(oldTicks);

            // Remove ticks which have the same value and style.
            for (int i = 1; i < newTicks.Count; i++)
            {
                // By operator precedence this reads (same value, same visibility and matching
                // style) or hidden or Grid; RemoveAt(i--) then compares the next tick with the
                // same kept predecessor.
                if (newTicks[i].m_dValue == newTicks[i - 1].m_dValue
                    && newTicks[i].m_bVisible == newTicks[i - 1].m_bVisible
                    && (newTicks[i].m_style == newTicks[i - 1].m_style || (newTicks[i].m_style == CustomTickStyle.Tick && newTicks[i - 1].m_style == CustomTickStyle.Line)
                    || (newTicks[i].m_style == CustomTickStyle.Line && newTicks[i - 1].m_style == CustomTickStyle.Tick))
                    || (!newTicks[i].m_bVisible || newTicks[i].m_style == CustomTickStyle.Grid))
                {
                    // Remove the identical tick
                    newTicks.RemoveAt(i--);
                }
            }

            if (newTicks.Count > 0)
            {
                // Remove the first tick if it is hidden or a grid tick.
                if (!newTicks[0].m_bVisible || newTicks[0].m_style == CustomTickStyle.Grid)
                {
                    newTicks.RemoveAt(0);
                }
            }
            return newTicks;
        }
        /// <summary>
        /// Mirror of the line/grid variant: Grid and Line count as the same style, and hidden or
        /// Tick-style ticks are dropped.
        /// </summary>
        static internal CustomAxisTickCollection RemoveIdenticalTicksGridTickStyle(IList<UICustomAxisTick> oldTicks)
        {
            CustomAxisTickCollection newTicks = new CustomAxisTickCollection();
            newTicks.AddRange(oldTicks);

            // Remove ticks which have the same value and style.
            for (int i = 1; i < newTicks.Count; i++)
            {
                // Same precedence as the line/grid variant, with Tick in place of Grid as the
                // style removed outright.
                if (newTicks[i].m_dValue == newTicks[i - 1].m_dValue
                    && newTicks[i].m_bVisible == newTicks[i - 1].m_bVisible
                    && (newTicks[i].m_style == newTicks[i - 1].m_style || (newTicks[i].m_style == CustomTickStyle.Grid && newTicks[i - 1].m_style == CustomTickStyle.Line)
                    || (newTicks[i].m_style == CustomTickStyle.Line && newTicks[i - 1].m_style == CustomTickStyle.Grid))
                    || (!newTicks[i].m_bVisible || newTicks[i].m_style == CustomTickStyle.Tick))
                {
                    // Remove the identical tick
                    newTicks.RemoveAt(i--);
                }
            }

            if (newTicks.Count > 0)
            {
                // Remove the first tick if it is hidden or a tick-only tick.
                if (!newTicks[0].m_bVisible || newTicks[0].m_style == CustomTickStyle.Tick)
                {
                    newTicks.RemoveAt(0);
                }
            }
            return newTicks;
        }

        /// <summary>
        /// Use this method to remove identical (visible or hidden) ticks from Custom axis ticks collection...
        /// </summary>
        static internal CustomAxisTickCollection RemoveIdenticalTicksPerspective(Axes.CustomAxisTickCollection oldTicks)
        {
            // Here the style must match exactly, and hidden ticks are dropped whatever their
            // neighbour.
            CustomAxisTickCollection newTicks = new CustomAxisTickCollection();
            newTicks.AddRange(oldTicks);

            // Remove ticks which have the same value and style.
            for (int i = 1; i < newTicks.Count; i++)
            {
                if (newTicks[i].m_dValue == newTicks[i - 1].m_dValue
                    && newTicks[i].m_bVisible == newTicks[i - 1].m_bVisible
                    && newTicks[i].m_style == newTicks[i - 1].m_style
                    || (!newTicks[i].m_bVisible))
                {
                    // Remove the identical tick
                    newTicks.RemoveAt(i--);
                }
            }

            if (newTicks.Count > 0)
            {
                // Remove the first tick if it is hidden.
                if (!newTicks[0].m_bVisible)
                {
                    newTicks.RemoveAt(0);
                }
            }
            return newTicks;
        }

        /// <summary>
        /// Instance method: writes the WPF form of colorRd through the caller's reference and
        /// returns colorRd unchanged.
        /// </summary>
        internal RDColor GetRDColorValue(RDColor colorRd, ref System.Windows.Media.Color colorWpf)
        {
            colorWpf = (System.Windows.Media.Color)colorRd;
            return colorRd;
        }
        /// <summary>
        /// Defines if the provided timer exists and is enabled.
        /// </summary>
        static internal bool IsTimerEnabled(System.Windows.Threading.DispatcherTimer timer)
        {
            // A null timer counts as not enabled.
            if (timer == null)
            {
                return false;
            }
            return timer.IsEnabled;
        }

        /// <summary>
        /// Converts color string (for example hex "#FF00FF00") to Color.
        /// </summary>
        public static System.Windows.Media.Color ConvertFromString(string hex)
        {
            // Parses through WPF's ColorConverter, so "#AARRGGBB" hex and the other forms it
            // accepts work; the boxed result is unboxed to Color.
            return (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(hex);
        }
		
		/// <summary>
        /// Creates Color based on input parameters.
        /// </summary>
        /// <param name="hue">Parameter [0, 360]</param>
        /// <param name="saturation">Optional parameter [0,1]</param>
        /// <param name="value">Optional parameter [0,1]</param>
        /// <param name="alfa">Optional parameter [0,1]</param>
        public static System.Windows.Media.Color ColorHSVA(double hue, double saturation = 1, double value = 1, double alfa = 1)
        {
            // Hue is scaled to 0..1 and split into six sectors, hi being the sector and f the
            // position inside it. Hue 120 with full saturation and value gives hi 2, f 0, p 0, q
            // 1, t 0, so case 2 yields pure green.
            hue /= 360; //[0,1]
            double hi = Math.Floor(hue * 6);
            double f = hue * 6 - hi;
            double p = value * (1 - saturation);
            double q = value * (1 - f * saturation);
            double t = value * (1 - (1 - f) * saturation);

            double red, green, blue;
            // hi % 6 folds hue 360 back into sector 0, red.
            switch ((int)(hi % 6))
            {
                case 0:
                    red = value;
                    green = t;
                    blue = p;
                    break;
                case 1:
                    red = q;
                    green = value;
                    blue = p;
                    break;
                case 2:
                    red = p;
                    green = value;
                    blue = t;
                    break;
                case 3:
                    red = p;
                    green = q;
                    blue = value;
                    break;
                case 4:
                    red = t;
                    green = p;
                    blue = value;
                    break;
                default:
                    red = value;
                    green = p;
                    blue = q;
                    break;
            }
            // Each component in 0..1 is multiplied by 255 and truncated to a byte.
            return System.Windows.Media.Color.FromArgb((byte)(alfa * 255), (byte)(red * 255), (byte)(green * 255), (byte)(blue * 255));
        }

        /// <summary>
        /// Options to specify which data is gathered into application information report.
        /// </summary>
        [Flags]
        public enum GatherDataOptions : int
        {
            None = 0,
            GetSystemInfo = 1,
            GetChartInfo = 2,
            GetProcessInfo = 4,
            GetDxDiagInfo = 8,
            GetHotfixInfo = 16,
            /// <summary>
            /// 31 is 1 + 2 + 4 + 8 + 16, every flag above combined.
            /// </summary>
            All = 31,
        }

        /// <summary>
        /// Callback for ReadFirstLinesOfCSVFile; returning false stops reading and makes that
        /// method report failure.
        /// </summary>
        internal delegate bool ReadCSVLine(string line);
    }
}
