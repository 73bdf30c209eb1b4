using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Globalization;
using System.ComponentModel;
using System.Reflection;
using System.Collections;
using System.Xml.Serialization;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

namespace Arction.WinForms.Charting
{

	/// <summary>
	/// Chart tools provides versatile static methods.
	/// </summary>
	[Description("Chart tools provides versatile static methods.")]
	public class ChartTools
	{
		#region Declares

		readonly internal static string msDisplacementMap = "CalveBex.Resources.displacementmap.bin";
		#endregion

		#region Chart control tools

		#region BitBitImageFromControl

		#region Declares

		const Int32 SRCCOPY = 0x00CC0020;

		[DllImport("gdi32.dll")]
		private static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int wDest,
							int hDest, IntPtr hdcSource, int xSrc, int ySrc, int RasterOp);

		[DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.Winapi)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool IsWow64Process([In] IntPtr hSourceProcessHandle, [MarshalAs(UnmanagedType.Bool)] ref bool Wow64Process);

		[DllImport("kernel32.dll", CallingConvention = CallingConvention.Winapi)]
		internal static extern uint GetSystemWow64Directory([In][Out][MarshalAs(UnmanagedType.LPStr)] StringBuilder lpBuffer, [MarshalAs(UnmanagedType.U4)] uint uSize);
		#endregion

		#region ConvertBitmapToIBitmapData
		internal static IBitmapData ConvertBitmapToIBitmapData(Bitmap sourceImage, BitmapAntialiasOptions antiAlias)
		{
			//Convert bitmap to 32bit Arghb format
			if (sourceImage.PixelFormat != PixelFormat.Format32bppArgb)
				sourceImage = (Bitmap)ConvertImageToFormat32bppArgb(sourceImage);

			//Create bitmapdata
			IBitmapData bmpData = new BitmapDataWinForms(sourceImage);

			//Add smoothing if antialias options provided
			Arction.RenderingDefinitions.BitmapAntialiasOptions antiAliasOptions = null;
			if (antiAlias != null)
			{
				// The chart-side options are copied into the rendering engine's own options type.
				antiAliasOptions = new Arction.RenderingDefinitions.BitmapAntialiasOptions()
				{
					ActualPixelWeight = antiAlias.ActualPixelWeight,
					BlurRadius = antiAlias.BlurRadius,
					ResolutionDivider = antiAlias.ResolutionDivider,
				};
			}

			if (antiAliasOptions != null)
				bmpData = RenderingEngineBase.AntiAliasBitmapData(bmpData, antiAliasOptions);


			return bmpData; 
		}

		/// <summary>
		/// Method converts bitmaps to IBitmapData array.
		/// </summary>
		/// <param name="bitmaps">Source bitmaps.</param>
		/// <returns>Converted bitmap data, or null if conversion fails.</returns>
		internal static IBitmapData[] ConvertBitmapsToIBitmapData(Bitmap[] bitmaps)
		{
			int index = 0;
			try
			{
				IBitmapData[] result = new IBitmapData[bitmaps.Length];
				foreach (Bitmap bitmap in bitmaps)
				{
					// index counts how many bitmaps were converted. Any failure returns null for
					// the whole batch.
					result[index++] = new BitmapDataWinForms(bitmap);
				}
				return result;
			}
			catch (Exception)
			{
			}
			return null;
		}
		#endregion

		#region Convert image
		/// <summary>
		/// Method converts the given image to Format32bbpArgb bit format.
		/// </summary>
		/// <param name="sourceImage">Source image.</param>
		/// <returns>Converted Image.</returns>
		public static Image ConvertImageToFormat32bppArgb(Image sourceImage)
		{
			Image result = new Bitmap(sourceImage.Width, sourceImage.Height, PixelFormat.Format32bppArgb);
			Graphics g = System.Drawing.Graphics.FromImage(result);
			g.DrawImage(sourceImage, new System.Drawing.Rectangle(0, 0, result.Width, result.Height),
			   0, 0, sourceImage.Width, sourceImage.Height,
			   System.Drawing.GraphicsUnit.Pixel);
			g.Dispose();

			return result;
		}
		#endregion


		#region Image from resource
		/// <summary>
		/// Method creates and loads the Image from the assembly.
		/// </summary>
		/// <param name="resourceName">Full name of the resource.</param>
		/// <param name="resourceAssembly">Assembly that contains resource.</param>
		/// <returns>Image.</returns>
		public static Image ImageFromResource(string resourceName, Assembly resourceAssembly)
		{
			// The resource name is built as "<assembly name>.Resources.<resourceName>", the usual
			// naming of embedded resources in a Resources folder.
			string resource = resourceAssembly.GetName().Name + ".Resources." + resourceName;
			Stream imgStream = resourceAssembly.GetManifestResourceStream(resource);
			if (imgStream == null)
				return null;
			return Image.FromStream(imgStream);
		}
		/// <summary>
		/// Method creates and loads the Image from the assembly for WPF.
		/// </summary>
		/// <param name="resourceName">Full name of the resource.</param>
		/// <param name="resourceAssembly">Assembly that contains resource.</param>
		/// <returns>Image.</returns>
		public static BitmapFrame ImageFromResourceWpf(string resourceName, Assembly resourceAssembly)
		{
			string resource = resourceAssembly.GetName().Name + ".Resources." + resourceName;
			// The stream is disposed after BitmapFrame.Create. OnLoad decodes the frame before
			// the stream closes.
			using (Stream imgStream = resourceAssembly.GetManifestResourceStream(resource))
			{
				if (imgStream != null)
				{
					return BitmapFrame.Create(imgStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
				}
				return null;
			}
		}
		/// <summary>
		/// Method creates and loads the Image from the assembly fully qualified name.
		/// </summary>
		/// <param name="fullyQualifiedName">Fully qualified name.</param>
		/// <param name="resourceAssembly">Assembly that contains resource.</param>
		/// <returns>Image.</returns>
		public static Image ImageFromResourceFullName(string fullyQualifiedName, Assembly resourceAssembly)
		{
			Stream imgStream = resourceAssembly.GetManifestResourceStream(fullyQualifiedName);
			if (imgStream == null)
				return null;
			return Image.FromStream(imgStream);
		}
		#endregion

		#region CaptureControlToBitmap
		/// <summary>
		/// Method creates Bitmap from WinForms control.
		/// </summary>
		/// <param name="control">WinForms control used as source.</param>
		/// <returns>Bitmap produced from WinForms control.</returns>
		public static Bitmap CaptureControlToBitmap(Control control)
		{
			//Get a control's graphics object
			using (Graphics grfxControl = control.CreateGraphics())
			{
				//Create a bitmap with the same dimensions as the control display area			
				Bitmap imgTemp = new Bitmap(control.Width, control.Height, grfxControl);

				//Create another graphics associated with the bitmap
				using (Graphics grfxTemp = Graphics.FromImage(imgTemp))
				{
					//Request the DC of each graphics-type
					IntPtr hdcControl = grfxControl.GetHdc();
					// Both device contexts stay open only for the BitBlt. They must be released
					// before the Graphics objects are disposed.
					IntPtr hdcTemp = grfxTemp.GetHdc();

					//Use Winforms interface to bitblt in only the display content of 
					//the control.
					BitBlt(hdcTemp, 0, 0, control.Width, control.Height, hdcControl, 0, 0, SRCCOPY);

					//Cleanup
					grfxControl.ReleaseHdc(hdcControl);
					grfxTemp.ReleaseHdc((hdcTemp));

					return imgTemp;
				}
			}
		}
		#endregion

		#region Write line to log file
		/// <summary>
		/// Method writes line to log file.
		/// </summary>
		/// <param name="entry">Entry in log file</param>
		public static void WriteLog(string entry)
		{
			// The path is relative, so it resolves against the current working directory.
			string fileName = "Charting\\log.txt";
			StreamWriter sw;
			if (File.Exists(fileName))
				sw = File.AppendText(fileName);
			else
				sw = File.CreateText(fileName);
			if (sw != null)
			{
				// ToLongTimeString uses the current culture, so the format of the time varies
				// between machines.
				sw.WriteLine(entry + "..., " + DateTime.Now.ToLongTimeString() + "..., ");
				sw.Close();
			}
		}
		/// <summary>
		/// Method writes line to log file.
		/// </summary>
		/// <param name="entry">Entry in log file</param>
		/// <param name="fileName">File name with full path used for logging</param>
		public static void WriteLog(string entry, string fileName)
		{
			string sendingFileName = fileName;
			StreamWriter sw;
			if (File.Exists(sendingFileName))
				sw = File.AppendText(sendingFileName);
			else
				sw = File.CreateText(sendingFileName);
			if (sw != null)
			{
				sw.WriteLine(entry + "," + DateTime.Now.ToLongTimeString() + ",");
				sw.Close();
			}
		}
		#endregion

		#region Convert 2d array to 1d
		/// <summary>
		/// Method converts 2 dimensional array to 1 dimensional array.
		/// </summary>
		/// <typeparam name="T">Type of the array.</typeparam>
		/// <param name="array">Source array.</param>
		/// <returns>Converted array.</returns>
		public static T[] Convert2DArrayTo1D<T>(T[,] array)
			where T : struct
		{
			int sourceRows = array.GetLength(0);
			// An empty dimension returns null and not an empty array.
			if (sourceRows == 0)
				return null;

			int sourceColumns = array.GetLength(1);
			if (sourceColumns == 0)
				return null;


			//Destination needs to be filled by columns.
			T[] destinationArray = new T[sourceRows * sourceColumns];
			int valueIndex = 0;
			for (int columnIndex = 0; columnIndex < sourceColumns; columnIndex++)
			{
				for (int rowIndex = 0; rowIndex < sourceRows; rowIndex++)
				{
					destinationArray[valueIndex++] = array[rowIndex, columnIndex];
				}
			}

			return destinationArray;
		}

		#endregion
		#endregion

		#endregion


		#region Generic

		#region Antialias

		#region Antialias grid

		/// <summary>
		/// Function anti aliases bitmapIn.
		/// </summary>
		/// <param name="bitmapIn">Bitmap to be anti aliased.</param>
		/// <param name="options">Anti aliasing options: the pixel weight a compared to itself, 
		/// blur radius, resolution divider determining how porous tested data is. </param>
		/// <returns>New bitmap</returns>
		internal static Bitmap AntiAliasBitmap(Bitmap bitmapIn, global::Arction.RenderingDefinitions.BitmapAntialiasOptions options)
		{
			//Convert rendering definitions options to chart options
			BitmapAntialiasOptions options2 = new BitmapAntialiasOptions();
			options2.ActualPixelWeight = options.ActualPixelWeight;
			options2.BlurRadius = options.BlurRadius;
			options2.ResolutionDivider = options.ResolutionDivider;
			return ChartTools.AntiAliasBitmap(bitmapIn, options2);
		}

		/// <summary>
		/// Function anti aliases bitmapIn.
		/// </summary>
		/// <param name="bitmapIn">Bitmap to be anti aliased.</param>
		/// <param name="options">Anti aliasing options.</param>
		/// <returns>New bitmap</returns>
		public unsafe static Bitmap AntiAliasBitmap(Bitmap bitmapIn, BitmapAntialiasOptions options)
		{
			//Validate input parameters
			if (bitmapIn == null)
			{
				return null;
			}
			Bitmap source32bppARGB = bitmapIn;
			if (bitmapIn.PixelFormat != PixelFormat.Format32bppArgb)
			{
				//Convert bitmap to 32bppARGB pixel format
				source32bppARGB = (Bitmap)ConvertImageToFormat32bppArgb(bitmapIn);
			}
			int actualPixelWeight = options.ActualPixelWeight;
			int resolutionDivider = options.ResolutionDivider;
			int blurRadius = options.BlurRadius;
			int aa = 0;         //output alpha
			int bb = 0;			//output blue
			int gg = 0;			//output green
			int rr = 0;			//output red
			int tests = 0;		//tested points count
			// A divider of 0 or less is rejected before it is used as a divisor and as a modulus.
			if (resolutionDivider <= 0)
				return null;

			//Original image dimensions
			int imageWidth = source32bppARGB.Width;			//Image width in pixels
			int imageHeight = source32bppARGB.Height;		//Image height in pixels
			if (imageWidth == 0 || imageHeight == 0)
			{
				//No data to process?
				return null;
			}
			//Validate redundancy
			if (actualPixelWeight <= 0)
				return null;

			//In and out indexing
			int inX = 0;
			int inY = 0;
			int tmpY = 0;
			int tmpX = 0;
			int resX = 0;
			int resY = 0;
			int weight;

			//Calculate resulting image dimensions
			int outWidth = imageWidth / resolutionDivider;
			int outHeight = imageHeight / resolutionDivider;

			BitmapData data1 = source32bppARGB.LockBits(new Rectangle(0, 0, imageWidth, imageHeight), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			Bitmap bitmap2 = new Bitmap(outWidth, outHeight, PixelFormat.Format32bppArgb);
			BitmapData data2 = bitmap2.LockBits(new Rectangle(0, 0, outWidth, outHeight), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			try
			{
				//Pointer to the first pixel data of first source bitmap.
				byte* sourceData = (byte*)(void*)data1.Scan0;
				//Pointer to the first pixel data of destination bitmap.
				byte* outData = (byte*)(void*)data2.Scan0;

				//Stride = bytes per source bitmap row, note that stride value can be negative, 
				//depending on the pixel format and two dimensional orientation of image.
				int srcStride = data1.Stride;

				//Destination bitmap bytes per bitmap row
				int destStride = outWidth * 4;
				int destCountTotal = destStride * outHeight;
				//Total source bitmap byte count
				int srcCountTotal = imageWidth * imageHeight * 4;

				//Set to zero because only output pixels are iterated one by one.
				tmpY = 0;

				//Iterate source bitmap rows/pixels
				for (inY = 0; inY < imageHeight; inY++)
				{
					tmpX = 0;
					//Iterate source bitmap pixel columns.
					for (inX = 0; inX < imageWidth; inX++)
					{
						//Initialize alpha, blue, green, red and tested points count.
						aa = 0;
						bb = 0;
						gg = 0;
						rr = 0;
						tests = 0;

						// Only every resolutionDivider-th pixel in each direction is sampled. In
						// the 101 pixel wide example, columns 0, 2, ..., 100 give 51 samples for
						// 50 output columns, and the index checks below stop writes outside the
						// output.
						if (inX % resolutionDivider == 0 && inY % resolutionDivider == 0)
						{
							// A (2 * blurRadius + 1) square around the sample is averaged.
							// Neighbours outside the image are skipped, so edge samples average
							// fewer pixels.
							for (resY = inY - blurRadius; resY <= inY + blurRadius; resY++)
							{
								for (resX = inX - blurRadius; resX <= inX + blurRadius; resX++)
								{
									if (resX >= 0 && resX <= imageWidth - 1 && resY >= 0 && resY <= imageHeight - 1)
									{
										weight = 1;
										// The centre pixel counts actualPixelWeight times. For
										// example, radius 1 and weight 4 in the interior give 8
										// neighbours + 4 = 12 as the divisor.
										if (resX == inX && resY == inY)
											weight = actualPixelWeight;

										// The same byte offsets are read and written, so each
										// channel keeps its position in the pixel even though the
										// variable names differ from the byte order.
										rr += weight * sourceData[resY * srcStride + resX * 4 + 0];
										gg += weight * sourceData[resY * srcStride + resX * 4 + 1];
										bb += weight * sourceData[resY * srcStride + resX * 4 + 2];
										aa += weight * sourceData[resY * srcStride + resX * 4 + 3];
										tests += weight;
									}
								}
							}
							// tests can only be 0 when no sampled pixel lies inside the image. In
							// that case the source pixel is copied as one 32-bit value.
							if (tests == 0)
							{
								//Write target pixel value directly
								int destIndex = tmpY * destStride + tmpX * 4;
								int sourceIndex = inY * srcStride + inX * 4;
								//Check index to avoid access violation exceptions while writhing  data to bitmap
								//by using pointers.
								if (destIndex < destCountTotal - 4 && sourceIndex < srcCountTotal)
									*((int*)(&outData[destIndex])) = ((int*)sourceData)[sourceIndex / 4];
							}
							else
							{
								//Write weighted average value to destination
								int destIndex = tmpY * destStride + tmpX * 4;
								//Check index to avoid access violation exceptions while writhing  data to bitmap
								//by using pointers.
								try
								{
									if (destIndex < destCountTotal - 3 && tmpY < outHeight && tmpX < outWidth)
									{
										outData[destIndex + 0] = (byte)(rr / tests);
										outData[destIndex + 1] = (byte)(gg / tests);
										outData[destIndex + 2] = (byte)(bb / tests);
										outData[destIndex + 3] = (byte)(aa / tests);
									}
								}
								catch (Exception) { }
							}

							// tmpX counts output columns and tmpY counts output rows. Both advance
							// only on sampled positions, so they map the sample grid onto the
							// smaller output bitmap.
							if (inX % resolutionDivider == 0)
								tmpX++;
						}
					}
					if (inY % resolutionDivider == 0)
						tmpY++;
				}
				return bitmap2;
			}
			catch (Exception ex)
			{
				//Unable to lock bitmap bits. Bitmap is already locked?
				string msg = ex.Message;
				return null;
			}
			finally
			{
				//Unlock bitmaps to release memory.
				source32bppARGB.UnlockBits(data1);
				bitmap2.UnlockBits(data2);
			}
		}

		/// <summary>
		/// Function returns the ARGB value of source bitmap as color element array.
		/// </summary>
		/// <param name="bitmapIn">source bitmap</param>
		/// <returns>The ARGB value of source bitmap as color element array</returns>
		public unsafe static Color[,] GetPixelColors(Bitmap bitmapIn)
		{
			//Validate input parameters
			if (bitmapIn == null)
			{
				return null;
			}
			Bitmap source32bppARGB = bitmapIn;
			if (bitmapIn.PixelFormat != PixelFormat.Format32bppArgb)
			{
				//Convert bitmap to 32bppARGB pixel format
				source32bppARGB = (Bitmap)ConvertImageToFormat32bppArgb(bitmapIn);
			}
			//Original image dimensions
			int imageWidth = source32bppARGB.Width;
			int imageHeight = source32bppARGB.Height;
			// The array is indexed as [x, y], with width first, which is the transpose of the
			// usual [row, column] order.
			Color[,] pixelColors = new System.Drawing.Color[imageWidth, imageHeight];
			BitmapData data1 = source32bppARGB.LockBits(new Rectangle(0, 0, imageWidth, imageHeight), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			//Pointer to the first pixel data of first source bitmap.
			byte* sourceData = (byte*)(void*)data1.Scan0;
			//Stride = bytes per source bitmap row, note that stride value can be negative, 
			//depending on the pixel format and two dimensional orientation of image.
			int srcStride = data1.Stride;
			for (Int32 inY = 0; inY < imageHeight; inY++)
			{
				for (Int32 inX = 0; inX < imageWidth; inX++)
				{
					// Format32bppArgb stores B, G, R, A in memory. The values are read in that
					// order and passed to FromArgb as A, R, G, B.
					byte b = sourceData[inY * srcStride + inX * 4 + 0];
					byte g = sourceData[inY * srcStride + inX * 4 + 1];
					byte r = sourceData[inY * srcStride + inX * 4 + 2];
					byte a = sourceData[inY * srcStride + inX * 4 + 3];
					pixelColors[inX, inY] = Color.FromArgb(a, r, g, b);
				}
			}
			source32bppARGB.UnlockBits(data1);
			return pixelColors;
		}
		/// <summary>
		/// Method converts input map RGB values to grayscale values and places gray values to alfa channel. 
		/// RGB values are set to 255.
		/// </summary>
		/// <param name="bitmapIn">Input map.</param>
		/// <returns>New bitmap containing gray scale values in alfa channel.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		public unsafe static Bitmap CreateGrayscaleAlphaMap(Bitmap bitmapIn)
		{
			Bitmap source32bppARGB = bitmapIn;
			if (bitmapIn.PixelFormat != PixelFormat.Format32bppArgb)
			{
				//Convert bitmap to 32bppARGB pixel format
				source32bppARGB = (Bitmap)ConvertImageToFormat32bppArgb(bitmapIn);
			}
			//Original image dimensions
			int imageWidth = source32bppARGB.Width;
			int imageHeight = source32bppARGB.Height;

			BitmapData data1 = source32bppARGB.LockBits(new Rectangle(0, 0, imageWidth, imageHeight), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			Bitmap bitmap2 = new Bitmap(imageWidth, imageHeight, PixelFormat.Format32bppArgb);
			BitmapData data2 = bitmap2.LockBits(new Rectangle(0, 0, imageWidth, imageHeight), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);


			//Pointer to the first pixel data of first source bitmap.
			byte* pSource = (byte*)(void*)data1.Scan0;
			//Pointer to the first pixel data of destination bitmap.
			byte* pDest = (byte*)(void*)data2.Scan0;

			//Stride = bytes per source bitmap row, note that stride value can be negative, 
			//depending on the pixel format and two dimensional orientation of image.
			int srcStride = data1.Stride;

			//Variables
			for (int y = 0; y < imageHeight; y++)
			{
				for (int x = 0; x < imageWidth; x++)
				{
					byte b, g, r, a;

					// The source stride is reused for the destination. Both bitmaps are 32bpp with
					// the same width, so their strides are equal.
					int idx = (y * srcStride) + (x * 4);
					b = pSource[idx + 0];
					g = pSource[idx + 1];
					r = pSource[idx + 2];
					// The gray value is the mean of the three color bytes. It is stored in the
					// alpha byte and the color bytes are set to 255.
					a = (byte)((b + g + r) / 3);
					pDest[idx + 0] = 255;
					pDest[idx + 1] = 255;
					pDest[idx + 2] = 255;
					pDest[idx + 3] = a;
				}
			}


			source32bppARGB.UnlockBits(data1);
			bitmap2.UnlockBits(data2);


			return bitmap2;
		}

		/// <summary>
		/// Method creates displacement map from bitmap images contained in folder.
		/// </summary>
		/// <param name="filePath">Path to folder containing images.</param>
		/// <returns>New displacement map.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		public static Bitmap CreateMap(string filePath)
		{
			Bitmap[] imgs = LoadImages(filePath);
			Bitmap res = imgs.Length > 0 ? CreateMap(imgs) : null;

			//Release bitmaps and return result
			foreach (Bitmap img in imgs)
				img.Dispose();

			return res;
		}

		#endregion

		#region Load multiple images from folder
		/// <summary>
		/// Method loads images from source folder.
		/// </summary>
		/// <param name="folderName">Source folder name.</param>
		/// <returns>Array of loaded images.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		public static Bitmap[] LoadImages(string folderName)
		{
			List<Bitmap> loadedImages = new List<Bitmap>();
			foreach (string filename in Directory.EnumerateFiles(folderName, "*"))
			{
				if (IsImageFile(filename))
				{
					loadedImages.Add((Bitmap)Image.FromFile(filename));
				}
			}
			return loadedImages.ToArray();
		}

		/// <summary>
		/// Method converts the load images to IBitmapData array. 
		/// </summary>
		/// <param name="folderName">Folder containing images.</param>
		/// <returns>New IBitmapData collection.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static IBitmapData[] LoadImagesIBitmapData(string folderName)
		{
			List<IBitmapData> loadedImages = new List<IBitmapData>();
			foreach (string filename in Directory.EnumerateFiles(folderName, "*"))
			{
				if (IsImageFile(filename))
				{
					loadedImages.Add(new BitmapDataWinForms((Bitmap)System.Drawing.Image.FromFile(filename)));
				}
			}
			return loadedImages.ToArray();
		}

		#endregion

		#region Create map
		/// <summary>
		/// Method creates bitmap intensity map.
		/// </summary>
		/// <param name="data">Source spectrum data containing tree-dimensional array of arrays of doubles.</param>
		/// <param name="colors">Color collection used to create map.</param>
		/// <param name="minValue">Minimum value.</param>
		/// <param name="maxValue">Maximum value.</param>
		/// <returns>New bitmap</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		public static Bitmap CreateMap(double[][][] data, Color[] colors, double minValue, double maxValue)
		{
			Bitmap[] imgs = new Bitmap[data.Length];
			// Each bitmap is produced independently in its own slot, so the parallel writes do not
			// overlap.
			Parallel.For(0, data.Length, buf =>
			{
				imgs[buf] = ConvertDoubleArrayToBitmap(data[buf], colors, minValue, maxValue);
			});



			Bitmap res = CreateMap(imgs);

			//Release bitmaps and return result
			foreach (Bitmap img in imgs)
				img.Dispose();

			return res;
		}

		/// <summary>
		/// Method creates bitmap map from array of bitmaps.
		/// </summary>
		/// <param name="imgs">Bitmap array.</param>
		/// <returns>New bitmap.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		public unsafe static Bitmap CreateMap(Bitmap[] imgs)
		{
			if (imgs[0] != null)
			{
				int cellw = imgs[0].Width;
				int cellh = imgs[0].Height;
				// Cells are laid out on a square grid of cellCount by cellCount, so the grid
				// always has at least as many cells as there are images. For example, 5 images
				// give Ceiling(Sqrt(5)) = 3, which is a 3 x 3 grid with 4 cells left empty. All
				// cells take their size from the first image, so every image in the array is
				// expected to have the same width and height.
				int cellCount = (int)Math.Ceiling(Math.Sqrt(imgs.Length));
				// Each cell is given 2 extra pixels in each direction. That leaves a 1 pixel
				// margin on both sides of every tile, so neighbouring tiles never touch. For
				// example, 3 cells of width 10 give 10 * 3 + 3 * 2 = 36 pixels.
				int img2w = cellw * cellCount + cellCount * 2;
				int img2h = cellh * cellCount + cellCount * 2;
				Bitmap img2 = new Bitmap(img2w, img2h, PixelFormat.Format32bppPArgb);
				// The bitmap is created as PArgb but locked as Argb. Whole 32-bit pixels are then
				// copied as int values, so each source pixel lands unchanged in the locked buffer.
				// Indexing with int* assumes that the stride equals width * 4, which holds for 32
				// bits per pixel.
				BitmapData d2 = img2.LockBits(new Rectangle(0, 0, img2w, img2h), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
				int* p2 = (int*)(void*)d2.Scan0;
				// The parallel path is used only above 2^24 source pixels in total. Each task
				// writes only inside its own cell, so tasks never write the same destination
				// pixels and no locking is needed.
				if (imgs.Length * imgs[0].Width * imgs[0].Height > 16777216)
				{
					Parallel.For(0, imgs.Length, buf =>
					{
						// main_ix is the cell row, which is why it is multiplied by cellh * img2w.
						// main_iy is the cell column. The order is row-major: images
						// 0..cellCount-1 fill the first row.
						int main_ix = buf / cellCount;
						int main_iy = buf % cellCount;
						// This is the destination start pixel. The terms are: column offset
						// (main_iy * cellw), row offset (main_ix * cellh * img2w), the 2 pixel
						// gaps of the preceding cells in both directions, and then +1 + img2w to
						// step past the 1 pixel margin. Example with 5 images of 10 x 8 pixels
						// (img2w = 36), image 4: 10 + 288 + 2 + 72 + 1 + 36 = 409, which is row
						// 11, column 13.
						int idx = main_iy * cellw + main_ix * cellh * img2w + main_iy * 2 + main_ix * img2w * 2 + 1 + img2w;
						int ix = 0;
						BitmapData d1 = imgs[buf].LockBits(new Rectangle(0, 0, cellw, cellh), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
						int* p1 = (int*)(void*)d1.Scan0;
						for (int iy = 0; iy < cellh; iy++)
						{
							for (int ix2 = 0; ix2 < cellw; ix2++)
							{
								p2[idx++] = p1[ix++];
							}
							// After cellw pixels have been copied, this skips the rest of the
							// destination row, so the next source row starts directly below the
							// previous one.
							idx += img2w - cellw;
						}
						imgs[buf].UnlockBits(d1);
					});
				}
				else
				{
					for (int i = 0; i < imgs.Length; i++)
					{
						int main_ix = i / cellCount;
						int main_iy = i % cellCount;
						int idx = main_iy * cellw + main_ix * cellh * img2w + main_iy * 2 + main_ix * img2w * 2 + 1 + img2w;
						int ix = 0;
						BitmapData d1 = imgs[i].LockBits(new Rectangle(0, 0, cellw, cellh), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
						int* p1 = (int*)(void*)d1.Scan0;
						for (int iy = 0; iy < cellh; iy++)
						{
							for (int ix2 = 0; ix2 < cellw; ix2++)
							{
								p2[idx++] = p1[ix++];
							}
							idx += img2w - cellw;
						}
						imgs[i].UnlockBits(d1);
					}
				}
				img2.UnlockBits(d2);
				return img2;
			}
			return null;
		}

		/// <summary>
		/// Method converts double[][] collection to colored bitmap.
		/// </summary>
		/// <param name="array">Double[][] collection.</param>
		/// <param name="colors">Color collection that is used to display bitmap.</param>
		/// <param name="minValue">Minimum value.</param>
		/// <param name="maxValue">Maximum value.</param>
		/// <returns>New map.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		public unsafe static Bitmap ConvertDoubleArrayToBitmap(double[][] array, Color[] colors, double minValue, double maxValue)
		{
			//Validate user input
			if (array == null || array.Length == 0)
				return null;
			if (colors == null || colors.Length == 0)
				return null;
			//Vars
			int rowCount = array.Length;
			int colCount = array[0].Length;
			int paletteCount = colors.Length;
			byte[] palA = new byte[paletteCount];
			byte[] palR = new byte[paletteCount];
			byte[] palG = new byte[paletteCount];
			byte[] palB = new byte[paletteCount];
			for (int i = 0; i < paletteCount; i++)
			{
				palA[i] = colors[i].A;
				palR[i] = colors[i].R;
				palG[i] = colors[i].G;
				palB[i] = colors[i].B;
			}

			//Create new bitmap
			Bitmap img2 = new Bitmap(colCount, rowCount, PixelFormat.Format32bppArgb);
			BitmapData d2 = img2.LockBits(
				new Rectangle(0, 0, colCount, rowCount),
				ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

			//Pointer to the first pixel data of destination bitmap.
			byte* pDest = (byte*)(void*)d2.Scan0;
			//Stride = bytes per source bitmap row, note that stride value can be negative, 
			//depending on the pixel format and two dimensional orientation of image.
			int srcStride = d2.Stride;

			//Variables
			int row, col, idxDest;
			// The palette colors are spread evenly over the range from minValue to maxValue. For
			// example, min 0, max 100 and 5 colors give a step of 25 between neighbouring palette
			// entries.
			double stepSize = (maxValue - minValue) / (paletteCount - 1);

			for (row = 0; row < rowCount; row++)
			{
				for (col = 0; col < colCount; col++)
				{
					double value = array[row][col] - minValue;
					int p1, p2;
					// index selects the lower palette entry and diff is the fractional position
					// towards the next entry. For example, a value of 60 with a step of 25 gives
					// index 2 and diff 0.4, so the result is 40 % of the way from color 2 to color
					// 3.
					int index = (int)(value / stepSize);
					double diff = (value % stepSize) / stepSize;
					p1 = index;
					p2 = index + 1;
					// Values at or above the top step, and values below minValue, are clamped to
					// the last or the first color. This keeps p2 inside the palette arrays.
					if (index >= paletteCount - 1)
						p1 = p2 = paletteCount - 1;
					if (index < 0)
						p1 = p2 = 0;
					// Bytes are written in the order B, G, R, A. This is the in-memory order of
					// Format32bppArgb on little-endian Windows.
					idxDest = (row * srcStride) + (col * 4);
					pDest[idxDest + 0] = (byte)(palB[p1] + diff * (palB[p2] - palB[p1]));
					pDest[idxDest + 1] = (byte)(palG[p1] + diff * (palG[p2] - palG[p1]));
					pDest[idxDest + 2] = (byte)(palR[p1] + diff * (palR[p2] - palR[p1]));
					pDest[idxDest + 3] = (byte)(palA[p1] + diff * (palA[p2] - palA[p1]));
				}
			}
			img2.UnlockBits(d2);
			return img2;
		}
		#endregion

		#region Adjust image alpha
		/// <summary>
		/// Method returns adjusted bitmap with new alfa value.
		/// </summary>
		/// <param name="bitmapIn">Input bitmap.</param>
		/// <param name="alpha">Value of alfa that will be adjusted to bitmap.</param>
		/// <returns>New adjusted bitmap.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		public unsafe static Bitmap AdjustBitmapAlpha(Bitmap bitmapIn, int alpha)
		{
			Bitmap source32bppARGB = bitmapIn;
			if (bitmapIn.PixelFormat != PixelFormat.Format32bppArgb)
			{
				//Convert bitmap to 32bppARGB pixel format
				source32bppARGB = (Bitmap)ChartTools.ConvertImageToFormat32bppArgb(bitmapIn);
			}
			//Original image dimensions
			int imageWidth = source32bppARGB.Width;
			int imageHeight = source32bppARGB.Height;

			BitmapData data1 = source32bppARGB.LockBits(new Rectangle(0, 0, imageWidth, imageHeight), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			Bitmap bitmap2 = new Bitmap(imageWidth, imageHeight, PixelFormat.Format32bppArgb);
			BitmapData data2 = bitmap2.LockBits(new Rectangle(0, 0, imageWidth, imageHeight), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);


			//Pointer to the first pixel data of first source bitmap.
			byte* pSource = (byte*)(void*)data1.Scan0;
			//Pointer to the first pixel data of destination bitmap.
			byte* pDest = (byte*)(void*)data2.Scan0;

			//Stride = bytes per source bitmap row, note that stride value can be negative, 
			//depending on the pixel format and two dimensional orientation of image.
			int srcStride = data1.Stride;

			//Variables
			for (int y = 0; y < imageHeight; y++)
			{
				for (int x = 0; x < imageWidth; x++)
				{
					byte r, g, b;

					int idx = (y * srcStride) + (x * 4);
					b = pSource[idx + 0];
					g = pSource[idx + 1];
					r = pSource[idx + 2];
					pDest[idx + 0] = b;
					pDest[idx + 1] = g;
					pDest[idx + 2] = r;
					// The color bytes are copied unchanged and every pixel gets the same alpha.
					// Values of alpha outside 0..255 wrap when cast to byte, so 256 becomes 0.
					pDest[idx + 3] = (byte)alpha;
				}
			}


			source32bppARGB.UnlockBits(data1);
			bitmap2.UnlockBits(data2);


			return bitmap2;
		}
		#endregion

		#region Get bitmap segment from bitmap
		/// <summary>
		/// Method copies bitmap segment from source bitmap into new bitmap.
		/// </summary>
		/// <param name="bitmapIn">Source bitmap.</param>
		/// <param name="firstColumnIndex">Index of the first column that is copied.</param>
		/// <param name="segmentWidth">Segment width for new bitmap.</param>
		/// <param name="firstRowIndex">Index of the first row that is copied.</param>
		/// <param name="segmentHeight">Segment height for new bitmap.</param>
		/// <returns>New bitmap segment.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		public unsafe static Bitmap BitmapSegmentFromBitmap(Bitmap bitmapIn, Int32 firstColumnIndex, Int32 segmentWidth, Int32 firstRowIndex, Int32 segmentHeight)
		{
			//Validate input parameters
			if (bitmapIn == null)
			{
				return null;
			}
			Bitmap source32bppARGB = bitmapIn;
			if (bitmapIn.PixelFormat != PixelFormat.Format32bppArgb)
			{
				//Input bitmap must be of 32bppARGB pixel format.
				return null;
			}
			//Original image dimensions
			int imageWidth = source32bppARGB.Width;
			int imageHeight = source32bppARGB.Height;
			if (imageWidth < 1 || imageHeight < 1)
			{
				//No data to process?
				return null;
			}
			//Correct too large dimensions
			if (firstColumnIndex + segmentWidth > imageWidth)
				segmentWidth = imageWidth - firstColumnIndex;
			if (firstRowIndex + segmentHeight > imageHeight)
				segmentHeight = imageHeight - firstRowIndex;

			//Create new bitmap
			Bitmap newBmp = new Bitmap(segmentWidth, segmentHeight, bitmapIn.PixelFormat);

			//Copy data to new bitmap
			BitmapData data1 = source32bppARGB.LockBits(new Rectangle(0, 0, imageWidth, imageHeight), ImageLockMode.ReadOnly, bitmapIn.PixelFormat);
			BitmapData data2 = newBmp.LockBits(new Rectangle(0, 0, segmentWidth, segmentHeight), ImageLockMode.ReadWrite, newBmp.PixelFormat);

			//Pointer to the first pixel data of source bitmap.
			byte* pSource = (byte*)(void*)data1.Scan0;
			//Pointer to the first pixel data of destination bitmap.
			byte* pDest = (byte*)(void*)data2.Scan0;

			//Stride = bytes per source bitmap row, note that stride value can be negative, 
			//depending on the pixel format and two dimensional orientation of image.
			int srcStride = data1.Stride;
			// factorW is the number of bytes per pixel, derived from the stride. The input is
			// already restricted to 32bpp above, so it is 4 unless rows are padded.
			int factorW = ((int)srcStride) / imageWidth;
			int segWstride = segmentWidth * factorW;

			//Loop y
			for (int main_iy = firstRowIndex; main_iy < firstRowIndex + segmentHeight; main_iy++)
			{
				//Loop x
				for (int main_ix = firstColumnIndex; main_ix < firstColumnIndex + segmentWidth; main_ix++)
				{
					int dest_ix = main_ix - firstColumnIndex;
					int dest_iy = main_iy - firstRowIndex;
					int sourceIndex = main_iy * srcStride + main_ix * 4;
					// The destination row length is computed from the segment width and not taken
					// from data2.Stride. This relies on the destination being 32bpp, where the
					// stride is width * 4.
					int destIndex = dest_iy * segWstride + dest_ix * 4;		//It is already known that dest bitmap pixel format is 32bit and stride positive!

					*((int*)(&pDest[destIndex])) = ((int*)pSource)[sourceIndex / 4];
				}
			}

			source32bppARGB.UnlockBits(data1);
			newBmp.UnlockBits(data2);

			return newBmp;
		}
		#endregion

		#region Get all controls
		/// <summary>
		/// Method returns all child controls of the given control.
		/// </summary>
		/// <param name="control">Control to test.</param>
		/// <param name="getSubControls">True to get sub controls also,
		/// false otherwise.</param>
		/// <returns>Child controls.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		public static List<Control> GetAllControls(System.Windows.Forms.Control control, bool getSubControls)
		{
			List<Control> allControls = new List<Control>();
			foreach (Control childControl in control.Controls)
			{
				allControls.Add(childControl);
				if (getSubControls)
				{
					var subControls = GetAllControls(childControl, getSubControls);
					allControls.AddRange(subControls);
				}
			}
			return allControls;
		}
		#endregion

		#region Create map from bitmap data

		internal unsafe static IBitmapData CreateMap(IBitmapData[] imgs, bool disposeSourceImages = true)
		{
			if (imgs != null && imgs.Length > 0)
			{
				Arction.RenderingDefinitions.SizeFloat sourceImgSize = imgs[0].GetSize();
				int cellw = (int)sourceImgSize.Width;
				int cellh = (int)sourceImgSize.Height;
				int cellCount = (int)Math.Ceiling(Math.Sqrt(imgs.Length));
				// The pixel layout here matches CreateMapBlit: every cell gets 2 extra pixels per
				// axis for the 1 pixel margins.
				int img2w = (cellw + 2) *cellCount;
				int img2h = (cellh + 2) * cellCount;
				// The buffer starts zeroed, so margins and unused cells stay fully transparent
				// black.
				byte[] img2 = new byte[img2h * img2w *4];
				Parallel.For(0, imgs.Length, i3 =>
				{
					byte[] img = imgs[i3].GetData(false);
					CreateMapBlit(i3, cellCount, cellw, cellh, img, img2);
					// Only the array slot is cleared when disposeSourceImages is set. The caller's
					// array loses its references, so the source data can be collected after its
					// tile has been copied.
					if (disposeSourceImages)
						imgs[i3] = null;
				});
				IBitmapData img22 = new BitmapDataBase(img2, new Arction.RenderingDefinitions.SizeFloat(img2w, img2h), img2w * 4);
				return img22;
			}
			return null;
		}

		#endregion

		#region Map blit


		/// <summary>
		/// Method copies source bitmap to destination bitmap in specified location.
		/// </summary>
		/// <param name="cellNum">Source cell index.</param>
		/// <param name="cellCount">Square root of cell count.</param>
		/// <param name="cellWidth">Cell width.</param>
		/// <param name="cellHeight">Cell height.</param>
		/// <param name="sourceBmp">Source bitmap bytes.</param>
		/// <param name="destinationBmp">Destination bitmap bytes.</param>
		/// <exception cref="">No exceptions thrown.</exception>
		private unsafe static void CreateMapBlit(int cellNum, int cellCount, int cellWidth, int cellHeight, byte[] sourceBmp, byte[] destinationBmp)
		{
			//Loop all images
			int main_ix = cellNum / cellCount;
			int main_iy = cellNum % cellCount;
			// The destination stride in bytes matches the width of img2 in CreateMap: (cellWidth +
			// 2) * cellCount pixels * 4 bytes.
			int dest_stride = (cellWidth + 2) * cellCount * 4;
			int src_stride = cellWidth * 4;
			int row_width = src_stride;
			// This is the same placement as the bitmap version, but in bytes. Each pixel term is
			// multiplied by 4, and the + 4 + dest_stride skips the 1 pixel left margin and the 1
			// pixel top margin. Cells write disjoint byte ranges, which makes the Parallel.For in
			// the caller valid.
			int idx =
				main_iy * cellWidth * 4 +
				main_ix * cellHeight * dest_stride +
				main_iy * 2 * 4 +
				main_ix * dest_stride * 2 +
				4 +
				dest_stride;
			int ix = 0;
			for (int iy = 0; iy < cellHeight; iy++)
			{
				// Whole rows are copied with Array.Copy. The source is assumed to be tightly
				// packed at cellWidth * 4 bytes per row, with no padding.
				System.Array.Copy(sourceBmp, ix, destinationBmp, idx, row_width);
				ix += row_width;
				idx += dest_stride;
			}

		}

		/// <summary>
		/// Method checks whether the given file is image file.
		/// </summary>
		/// <param name="filePath">Full path to the file.</param>
		/// <returns>True if file is image file, false otherwise.</returns>
		static bool IsImageFile(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
				return false;

			// The extension is compared in upper case, so ".png" and ".PNG" are both accepted.
			string ext = Path.GetExtension(filePath).ToUpper();
			return (ext == ".BMP" ||
				ext == ".JPG" ||
				ext == ".JPEG" ||
				ext == ".PNG" ||
				ext == ".TIF" ||
				ext == ".TIFF" ||
				ext == ".GIF");

		}

		#endregion


		#region Dispose
		/// <summary>
		/// Method copies array elements into destination array.
		/// </summary>
		/// <typeparam name="T">Type of element.</typeparam>
		/// <param name="array">Array containing elements.</param>
		/// <param name="newArray">Destination array, reallocated if its length differs.</param>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static void DisposeArray<T>(T[] array, ref T[] newArray)
		{
			if (array != null)
			{
				int cnt = array.Length;
				// The destination is reallocated only when the length differs. Otherwise the
				// existing array is reused and overwritten.
				if (newArray == null || newArray.Length != cnt)
					newArray = new T[cnt];
				Array.Copy(array, newArray, cnt);
			}
		}

		/// <summary>
		/// Method releases disposable value.
		/// </summary>
		/// <typeparam name="T">Object type.</typeparam>
		/// <param name="value">Disposable value.</param>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static void Dispose<T>(ref T value)
			where T : IDisposable
		{
			if (value != null)
			{
				value.Dispose();
				// The reference is cleared after disposal, so a second call does nothing.
				value = default(T);
			}
		}
		#endregion


		#region Colors

		internal static void ConvertRGBAtoARGB(ref System.Drawing.Color result, System.Drawing.Color src, ref Arction.RenderingDefinitions.ColorRD out3c)
		{
			result = src;
			out3c = ExtensionsClass.ToColorRD(result);
		}

		internal static void ConvertARGBtoRGBA(ref Arction.RenderingDefinitions.ColorRD result, Arction.RenderingDefinitions.ColorRD src, ref System.Drawing.Color out3)
		{
			result = src;
			out3 = ExtensionsClass.ToColor(result);
		}

		/// <summary>
		/// Method converts color string (e.g #FF33FFBB) to Color structure.
		/// </summary>
		/// <param name="hex">Color srting.</param>
		/// <returns>Color structure.</returns>
		public static System.Drawing.Color ConvertFromString(string hex)
		{
			return System.Drawing.ColorTranslator.FromHtml(hex);
		}


		/// <summary>
		/// Returns a Color (System.Drawing) from HSVA values.
		/// </summary>
		/// <param name="hue"></param>
		/// <param name="saturation"></param>
		/// <param name="value"></param>
		/// <param name="alfa"></param>
		/// <returns></returns>
		public static System.Drawing.Color ColorHSVA(double hue, double saturation = 1, double value = 1, double alfa = 1)
		{
			// Hue is given in degrees and normalised to 0..1 here. Saturation, value and alpha are
			// expected in 0..1 and are scaled to bytes at the end.
			hue = hue / 360;
			double r, g, b;
			// i is the 60 degree sector and f is the position inside it. For example, hue 90 gives
			// 90 / 360 * 6 = 1.5, so sector 1 with f = 0.5.
			var i = Math.Floor(hue * 6);
			var f = hue * 6 - i;
			var p = value * (1 - saturation);
			var q = value * (1 - f * saturation);
			var t = value * (1 - (1 - f) * saturation);
			// i % 6 wraps hue 360 back to sector 0, so red is returned. A negative hue gives a
			// negative remainder and falls to the default branch.
			switch (i % 6)
			{
				case 0:
					r = value;
					g = t;
					b = p;
					break;
				case 1:
					r = q;
					g = value;
					b = p;
					break;
				case 2:
					r = p;
					g = value;
					b = t;
					break;
				case 3:
					r = p;
					g = q;
					b = value;
					break;
				case 4:
					r = t;
					g = p;
					b = value;
					break;
				case 5:
					r = value;
					g = p;
					b = q;
					break;
				default:
					r = value;
					g = p;
					b = q;
					break;
			}
			return System.Drawing.Color.FromArgb(
				(Byte)(alfa * 255),
				(Byte)(r * 255),
				(Byte)(g * 255),
				(Byte)(b * 255));
		}

		/// <summary>
		/// Method converts RenderingDefinitions ColorRD to Color structure.
		/// </summary>
		/// <param name="src">Source color.</param>
		/// <param name="dest">Destination color structure.</param>
		/// <returns>Source color.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		internal Arction.RenderingDefinitions.ColorRD ConvertColorRD(Arction.RenderingDefinitions.ColorRD src, ref System.Drawing.Color dest)
		{
			dest = ExtensionsClass.ToColor(src);
			return src;
		}
		#endregion

		#region Rect

		internal static RectangleXY ToRectangle(Arction.RenderingDefinitions.RectangleRD source)
		{
			return new RectangleXY()
			{
				Height = (int)source.Height,
				Width = (int)source.Width,
				X = (int)source.X,
				Y = (int)source.Y,
			};
		}

		internal static Arction.RenderingDefinitions.RectangleRD ToRectangleRD(RectangleXY source)
		{
			return new Arction.RenderingDefinitions.RectangleRD()
			{
				Height = (float)source.Height,
				Width = (float)source.Width,
				X = (float)source.X,
				Y = (float)source.Y,
			};
		}
		#endregion

		#region Custom axis ticks
		/// <summary>
		/// Method sorts custom axis ticks and puts the ticks to the destination collection.
		/// </summary>
		/// <param name="ticks">Source ticks.</param>
		/// <param name="targetTicks">Sorted destination ticks.</param>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static void CustomAxisTicksToIList(List<Axes.CustomAxisTick> ticks, ref IList<Axes.CustomAxisTick> targetTicks)
		{
			if (targetTicks == null)
				targetTicks = new List<Axes.CustomAxisTick>(ticks.Count);
			else
				targetTicks.Clear();
			foreach (Axes.CustomAxisTick r in ticks)
			{
				targetTicks.Add(r);
			}

			//Sort
			for (int it = 1; it < targetTicks.Count; it++)
			{
				//Instering sort
				Axes.CustomAxisTick insValue = targetTicks[it];
				int j = it - 1;
				while (j >= 0)
				{
					if (!(insValue.m_dValue < targetTicks[j].m_dValue))
						break;
					targetTicks[j + 1] = targetTicks[j--];
					// The held tick is rewritten one slot lower at each shift, so it is always at
					// j + 1 when the loop breaks.
					targetTicks[j + 1] = insValue;
				}
			}
		}
		/// <summary>
		/// Method copy source ticks into result collection by filtering the duplicate target values
		/// to possible values where the overriding tick is always selected. 
		/// </summary>
		/// <param name="ticks">Source ticks.</param>
		/// <returns>Filtered ticks.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static List<Axes.CustomAxisTick> CustomDuplicateAxisTicksToList(IList<Axes.CustomAxisTick> ticks)
		{
			List<Axes.CustomAxisTick> ticks3 = new List<Axes.CustomAxisTick>();
			ticks3.AddRange(ticks);
			//Distinct by target only
			for (int i = 1; i < ticks3.Count; i++)
			{
				// Only neighbours are compared, so the list is expected to be sorted by value. A
				// tick is dropped when it matches the previous one in value and visibility, and
				// its style is the same or only differs between Tick and TickAndGrid. Invisible
				// ticks and Grid-only ticks are dropped regardless.
				if (ticks3[i].m_dValue == ticks3[i - 1].m_dValue &&
					ticks3[i].m_bVisible == ticks3[i - 1].m_bVisible &&
					(ticks3[i].m_style == ticks3[i - 1].m_style ||
					ticks3[i].m_style == CustomTickStyle.Tick && ticks3[i - 1].m_style == CustomTickStyle.TickAndGrid ||
					ticks3[i].m_style == CustomTickStyle.TickAndGrid && ticks3[i - 1].m_style == CustomTickStyle.Tick
					) ||
					(!ticks3[i].m_bVisible || ticks3[i].m_style == CustomTickStyle.Grid)
					)
				{
					// i-- makes the loop test the new element at the same index against the same
					// predecessor after the removal.
					ticks3.RemoveAt(i--);
				}
			}
			if (ticks3.Count > 0)
			{
				// The loop starts at index 1, so the first tick is checked here against the same
				// visibility and style rule.
				if (!ticks3[0].m_bVisible || ticks3[0].m_style == CustomTickStyle.Grid)
					ticks3.RemoveAt(0);
			}
			return ticks3;
		}
		/// <summary>
		/// Method copy source ticks into result collection by filtering the duplicate target values
		/// to possible values where the overriding tick is always selected. 
		/// </summary>
		/// <param name="ticks">Source ticks.</param>
		/// <returns>Filtered ticks.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static List<Axes.CustomAxisTick> CustomDuplicateAxisTicksToListX(IList<Axes.CustomAxisTick> ticks)
		{
			List<Axes.CustomAxisTick> ticks3 = new List<Axes.CustomAxisTick>();
			ticks3.AddRange(ticks);
			//Distinct by target only
			for (int i = 1; i < ticks3.Count; i++)
			{
				// This is the grid variant of the filter: Grid and TickAndGrid are treated as
				// equal, and Tick-only or invisible entries are removed.
				if (ticks3[i].m_dValue == ticks3[i - 1].m_dValue &&
					ticks3[i].m_bVisible == ticks3[i - 1].m_bVisible &&
					(ticks3[i].m_style == ticks3[i - 1].m_style ||
					ticks3[i].m_style == CustomTickStyle.Grid && ticks3[i - 1].m_style == CustomTickStyle.TickAndGrid ||
					ticks3[i].m_style == CustomTickStyle.TickAndGrid && ticks3[i - 1].m_style == CustomTickStyle.Grid
					) ||
					(!ticks3[i].m_bVisible || ticks3[i].m_style == CustomTickStyle.Tick)
					)
				{
					ticks3.RemoveAt(i--);
				}
			}
			if (ticks3.Count > 0)
			{
				if (!ticks3[0].m_bVisible || ticks3[0].m_style == CustomTickStyle.Tick)
					ticks3.RemoveAt(0);
			}
			return ticks3;
		}
		internal static List<Axes.CustomAxisTick> CustomDuplicateAxisTicksToListY(List<Axes.CustomAxisTick> ticks)
		{
			List<Axes.CustomAxisTick> ticks3 = new List<Axes.CustomAxisTick>();
			ticks3.AddRange(ticks);
			//Distinct by target only
			for (int i = 1; i < ticks3.Count; i++)
			{
				// Duplicates are removed here only when value, visibility and style all match.
				// Invisible ticks are always removed.
				if (ticks3[i].m_dValue == ticks3[i - 1].m_dValue &&
					ticks3[i].m_bVisible == ticks3[i - 1].m_bVisible
					&& ticks3[i].m_style == ticks3[i - 1].m_style
					|| (!ticks3[i].m_bVisible)
					)
				{
					ticks3.RemoveAt(i--);
				}
			}
			if (ticks3.Count > 0)
			{
				if (!ticks3[0].m_bVisible)
					ticks3.RemoveAt(0);
			}
			return ticks3;
		}
		#endregion

		#endregion

		#region Drawing

		/// <summary>
		/// Method checks whether WinForms timer is running.
		/// </summary>
		/// <param name="timer"></param>
		/// <returns></returns>
		internal static bool IsEnabled(System.Windows.Forms.Timer timer)
		{
			if (timer == null)
				return false;
			return timer.Enabled;
		}
		#endregion

		#endregion

		#region Math

		#region Convert ticks to seconds
		/// <summary>
		/// Method converts ticks to seconds presentation.
		/// </summary>
		/// <param name="ticks">Ticks to be converted.</param>
		/// <returns>Ticks in seconds.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		public static double ConvertTicksToSeconds(long ticks)
		{
			// The value is converted to text and back using the current culture for both steps, so
			// the round trip does not change the value's meaning.
			return Convert.ToDouble((ticks / (double)TimeSpan.TicksPerSecond).ToString());
		}
		#endregion

		#region CalcGradient
		/// <summary>
		/// Method calculates the gradient between two colors.
		/// </summary>
		/// <param name="colorFrom">Color from</param>
		/// <param name="colorTo">Color to</param>
		/// <param name="positionPercents">Position percents. 0.0 equals to ColorFrom and 100 to ColorTo.</param>
		/// <returns>Result value</returns>
		public static Color CalcGradient(Color colorFrom, Color colorTo, double positionPercents)
		{
			// Out-of-range percentages return an end color unchanged, so the byte casts below
			// never see a value outside the two colors.
			if (positionPercents <= 0.0)
				return colorFrom;
			if (positionPercents >= 100.0)
				return colorTo;

			// The interpolation is linear in percent. For example, going from A = 0 to A = 200 at
			// 25 % gives 0 + (int)(25 * 200 / 100) = 50.
			byte A = (byte)(colorFrom.A + (int)(positionPercents * (colorTo.A - colorFrom.A) / 100));
			byte R = (byte)(colorFrom.R + (int)(positionPercents * (colorTo.R - colorFrom.R) / 100));
			byte G = (byte)(colorFrom.G + (int)(positionPercents * (colorTo.G - colorFrom.G) / 100));
			byte B = (byte)(colorFrom.B + (int)(positionPercents * (colorTo.B - colorFrom.B) / 100));

			return Color.FromArgb(A, R, G, B);
		}
		/// <summary>
		/// Method calculates the gradient between two colors.
		/// </summary>
		/// <param name="colorFrom">Color from</param>
		/// <param name="colorTo">Color to</param>
		/// <param name="positionPercents">Position percents. 0.0 equals to ColorFrom and 100 to ColorTo.</param>
		/// <returns>Result value</returns>
		internal static int CalcGradient(int colorFrom, int colorTo, double positionPercents)
		{
			if (positionPercents <= 0.0)
				return colorFrom;
			if (positionPercents >= 100.0)
				return colorTo;
			float posPer = (float)positionPercents / (float)100;

			// The alpha is shifted as uint so that the top bit is not sign-extended. For example,
			// 0xFF000000 gives 255 and not -1.
			int iA1 = (int)((uint)(colorFrom & unchecked((int)0xff000000)) >> 24);
			int iR1 = ((int)colorFrom & 0x00ff0000) >> 16;
			int iG1 = ((int)colorFrom & 0x0000ff00) >> 8;
			int iB1 = ((int)colorFrom & 0x000000ff);

			int iA2 = (int)((uint)(colorTo & unchecked((int)0xff000000)) >> 24);
			int iR2 = ((int)colorTo & 0x00ff0000) >> 16;
			int iG2 = ((int)colorTo & 0x0000ff00) >> 8;
			int iB2 = ((int)colorTo & 0x000000ff);

			int A = iA1 + (int)(posPer * (iA2 - iA1));
			uint R = (uint)(iR1 + (int)(posPer * (iR2 - iR1)));
			uint G = (uint)(iG1 + (int)(posPer * (iG2 - iG1)));
			uint B = (uint)(iB1 + (int)(posPer * (iB2 - iB1)));

			// A << 24 puts alpha back into the top byte. Alpha values of 128 and above make the
			// result negative as an int, which is the normal signed form of an ARGB value.
			return A << 24 | (int)(R << 16) | (int)(G << 8) | (int)B;
		}
		#endregion

		#region Rotate and round
		/// <summary>
		/// Method rotates 3D coordinate about the X, Y and Z axes.
		/// </summary>
		/// <param name="point">Point to rotate.</param>
		/// <param name="angleAboutXAxis">Rotation angle about X axis in degrees.</param>
		/// <param name="angleAboutYAxis">Rotation angle about Y axis in degrees.</param>
		/// <param name="angleAboutZAxis">Rotation angle about Z axis in degrees.</param>
		/// <returns>Rotated point.</returns>
		public static PointDouble3D Rotate3DCoordinate(PointDouble3D point, double angleAboutXAxis, double angleAboutYAxis, double angleAboutZAxis)
		{
			SharpDX.Vector3 source = new SharpDX.Vector3((float)point.X, (float)point.Y, (float)point.Z);
			SharpDX.Matrix rotation = SharpDX.Matrix.RotationYawPitchRoll(
				(float)(Math.PI * angleAboutYAxis / 180.0),
				(float)(Math.PI * angleAboutXAxis / 180.0),
				(float)(Math.PI * angleAboutZAxis / 180.0));
			SharpDX.Vector4 rotated = SharpDX.Vector3.Transform(source, rotation);
			return new PointDouble3D(rotated.X, rotated.Y, rotated.Z);
		}

		/// <summary>
		/// Method rounds value to the nearest multiple of interval.
		/// </summary>
		/// <param name="value">Value to round.</param>
		/// <param name="interval">Rounding interval.</param>
		/// <returns>Rounded value.</returns>
		public static double RoundToNearestInterval(double value, double interval)
		{
			// This takes the lower multiple and the next one. Ties go to the upper value. For
			// example, 7 with interval 5 gives 5 and 10, and 2 < 3 picks 5. 7.5 gives 10.
			double lower = value - value % interval;
			double upper = lower + interval;
			if (value - lower < upper - value)
				return lower;
			return upper;
		}

		/// <summary>
		/// Method rounds value to the nearest integer power of the given base.
		/// </summary>
		/// <param name="value">Value to round.</param>
		/// <param name="powerBase">Power base.</param>
		/// <returns>Rounded value.</returns>
		internal static double RoundToNearestPower(double value, double powerBase)
		{
			// The comparison is done on the value and not on the exponent. For example, 30 in base
			// 10 lies between 10 and 100, and 20 < 70 picks 10.
			double exponent = Math.Log(value, powerBase);
			double lower = Math.Pow(powerBase, (int)Math.Floor(exponent));
			double upper = Math.Pow(powerBase, (int)Math.Ceiling(exponent));
			if (value - lower < upper - value)
				return lower;
			return upper;
		}
		#endregion

		#region CalcPolygonArea
		/// <summary>
		/// Method calculates the area of polygon described by points.
		/// Resulting area is signed value. If result is negative, the polygon is in clockwise order.
		/// </summary>
		/// <param name="points">Array of 2D points that describes polygon.</param>
		/// <returns>Signed area of the polygon.</returns>
		public static double CalcPolygonArea(PointDouble2D[] points)
		{
			int pnum = points.Length;
			double resultArea = 0.0;
			int i, j = pnum - 1;
			for (i = 0; i < pnum; i++)
			{
				// This is the shoelace sum, which includes the closing edge from the last point to
				// the first. For example, the square (0,0), (1,0), (1,1), (0,1) gives +1, and the
				// counter-clockwise order gives a positive area.
				resultArea += (points[j].X * points[i].Y) - (points[i].X * points[j].Y);
				j = i;
			}
			return resultArea * 0.5;
		}
		#endregion

		#region CalcPolygonCenterOfGravity
		/// <summary>
		/// Method calculates polygon center of gravity.
		/// </summary>
		/// <param name="points">Array of 2D points that describes polygon.</param>
		/// <returns>Center of gravity of the polygon.</returns>
		public static PointDouble2D CalcPolygonCenterOfGravity(PointDouble2D[] points)
		{
			int sides = points.Length;
			PointDouble2D result = new PointDouble2D(0, 0);
			double cgx = 0.0;
			double cgy = 0.0;
			double sumArea = 0.0;
			double pairArea = 0.0;
			// Only consecutive pairs are summed. The closing edge is included only if the last
			// point repeats the first.
			for (int i = 0; i < sides - 1; i++)
			{
				pairArea = (points[i].X * points[i + 1].Y) - (points[i + 1].X * points[i].Y);
				sumArea += pairArea;
				cgx += (points[i].X + points[i + 1].X) * pairArea;
				cgy += (points[i].Y + points[i + 1].Y) * pairArea;
			}

			double area = sumArea / 2.0;
			// A zero area returns (0, 0). This avoids division by zero for degenerate or collinear
			// input.
			if (area != 0.0)
			{
				result.X = cgx / area / 6.0;
				result.Y = cgy / area / 6.0;
			}
			return result;
		}
		#endregion

		#region ConvertDataToColorsByFixedIntervalPalette
		/// <summary>
		/// Method converts data values to colors by fixed interval palette.
		/// </summary>
		/// <param name="dataValues">Data to be converted to color array.</param>
		/// <param name="paletteStepValues">Color palette values.</param>
		/// <param name="paletteStepColors">Color palette color values.</param>
		/// <returns>Array of integer where color values are converted to integers. Integer is ARGB representation.</returns>
		public static int[] ConvertDataToColorsByFixedIntervalPalette(double[] dataValues,
			double[] paletteStepValues, Color[] paletteStepColors)
		{
			if (paletteStepColors == null || paletteStepValues == null || dataValues == null)
				return null;

			int dataCount = dataValues.Length;
			int paletteCount = paletteStepColors.Length;
			// Only the first and last step values are used. The steps are treated as evenly
			// spaced, so values between them in paletteStepValues are ignored. For example, steps
			// 0, 10, 20 with 3 colors give an interval of 10.
			double paletteInterval = (paletteStepValues[paletteCount - 1] - paletteStepValues[0]) / (paletteCount - 1);

			//Convert palette colors to integers
			int[] paletteColorsIntArray = new int[paletteCount];
			for (int i = 0; i < paletteCount; i++)
			{
				paletteColorsIntArray[i] = paletteStepColors[i].ToArgb();
			}

			int firstColorInt = paletteColorsIntArray[0];
			int lastColorInt = paletteColorsIntArray[paletteCount - 1];

			double minPaletteValue = paletteStepValues[0];
			double maxPaletteValue = paletteStepValues[paletteCount - 1];

			//Iterate all values and resolve their index in array
			int[] result = new int[dataCount];
			for (int valueIndex = 0; valueIndex < dataCount; valueIndex++)
			{
				double curValue = dataValues[valueIndex];
				//Check that value is in allowed range
				if (curValue <= minPaletteValue)
				{
					result[valueIndex] = firstColorInt;
					continue;
				}
				else if (curValue >= maxPaletteValue)
				{
					result[valueIndex] = lastColorInt;
					continue;
				}
				else
				{
					//Need to interpolate color from two colors
					double curValueTransformed = curValue - minPaletteValue;
					// Example: steps 0..20 and a value of 15 give index 1 and diffPercents 0.5,
					// which blends colors 1 and 2 halfway. Values equal to the extremes were
					// already handled above, so firstValueIndex + 1 stays inside the palette.
					int firstValueIndex = (int)(curValueTransformed / paletteInterval);
					float diffPercents = (float)((curValueTransformed % paletteInterval) / paletteInterval);

					uint firstColorInt2 = (uint)paletteColorsIntArray[firstValueIndex];
					int lastColorInt2 = paletteColorsIntArray[firstValueIndex + 1];

					//Separate colors
					int alfa1 = (int)(firstColorInt2 >> 24);
					int red1 = (int)firstColorInt2 & 0x00FF0000;
					int green1 = (int)firstColorInt2 & 0x0000FF00;
					int blue1 = (int)firstColorInt2 & 0x000000FF;

					int alfaDiff2 = (int)((uint)lastColorInt2 >> 24) - alfa1;
					int redDiff2 = (lastColorInt2 & 0x00FF0000) - red1;
					int greenDiff2 = (lastColorInt2 & 0x0000FF00) - green1;
					int blueDiff2 = (lastColorInt2 & 0x000000FF) - blue1;

					//Interpolate color parts for new color value
					uint alfa2 = (uint)(alfa1 + (int)(diffPercents * alfaDiff2)) << 24;
					uint red2 = (uint)(red1 + (int)(diffPercents * redDiff2));
					uint green2 = (uint)(green1 + (int)(diffPercents * greenDiff2));
					uint blue2 = (uint)(blue1 + (int)(diffPercents * blueDiff2));

					// The & operator binds tighter than |, so each channel is masked before the
					// channels are combined.
					int newColor = (int)alfa2 & unchecked((int)0xFF000000) |
						(int)red2 & unchecked((int)0x00FF0000) |
						(int)green2 & unchecked((int)0x0000FF00) |
						(int)blue2 & unchecked((int)0x000000FF);

					result[valueIndex] = newColor;
				}
			}

			return result;
		}
		#endregion

		#region ExtractValues
		/// <summary>
		/// Method extracts IntensityValues from double array of IntensityPoints.
		/// </summary>
		/// <param name="data">Source data</param>
		/// <returns>Extracted values</returns>
		public static double[][] ExtractValues(IntensityPoint[,] data)
		{
			if (data == null)
				return null;
			int rows = data.GetLength(0);
			int cols = data.GetLength(1);
			if (rows == 0 || cols == 0)
				return null;
			//Create result
			double[][] res = new double[rows][];
			for (int i = 0; i < rows; i++) res[i] = new double[cols];
			//Copy values
			for (int irow = 0; irow < rows; irow++)
				for (int icol = 0; icol < cols; icol++)
					res[irow][icol] = data[irow, icol].Value;
			return res;
		}
		#endregion

		#region IntensityValuesToIntensityGridPoints
		/// <summary>
		/// Method processes double array by creating new IntensityPoint2D array.
		/// </summary>
		/// <param name="values">Source values.</param>
		/// <returns>IntensityPoint2D array.</returns>
		public static IntensityPoint[,] IntensityValuesToIntensityGridPoints(double[][] values)
		{
			if (values == null)
				return null;
			int rows = values.GetLength(0);
			if (rows == 0)
				return null;
			if (values[0] == null)
				return null;
			int columns = values[0].Length;
			IntensityPoint[,] res = new IntensityPoint[rows, columns];
			for (int irow = 0; irow < rows; irow++)
				for (int icol = 0; icol < columns; icol++)
					res[irow, icol].Value = values[irow][icol];
			return res;
		}
		#endregion



		#region InterpolateBilinear
		/// <summary>
		/// Method interpolates source matrix by allowing bilinear interpolation.<br></br>
		/// Note that method reduces performance if interpolation factors are high.
		/// </summary>
		/// <param name="sourceArray">Source data.</param>
		/// <param name="factorX">Horizontal interpolation factor.</param>
		/// <param name="factorY">Vertical interpolation factor.</param>
		/// <returns>Interpolated result array.</returns>
		public static double[][] InterpolateBilinear(double[][] sourceArray, int factorX, int factorY)
		{
			if (sourceArray == null)
				return null;
			if (factorX < 1)
				factorX = 1;
			if (factorY < 1)
				factorY = 1;
			//Validate source array
			int inRowCount = sourceArray.GetLength(0);
			if (inRowCount == 0)
				return null;
			if (sourceArray[0] == null)
				return null;
			int inColumnCount = sourceArray[0].Length;

			//Variables
			double xstep = 1.0;
			double ystep = 1.0;
			double hPer = xstep / factorX;
			double vPer = ystep / factorY;
			// Each input interval is split into factor sub-steps, keeping the original end points.
			// For example, 3 rows with factorX 4 give (3 - 1) * 4 + 1 = 9 rows.
			int dataRows = (inRowCount - 1) * factorX + 1;
			int dataColumns = (inColumnCount - 1) * factorY + 1;
			double[][] result = new double[dataRows][];
			for (int i = 0; i < dataRows; i++)
				result[i] = new double[dataColumns];
			//Apply the index values
			// On the last row and column the upper neighbour index is clamped to the source edge.
			for (int irow = 0; irow < dataRows; irow++)
			{
				int taulukko_alku = irow / factorX;
				int taulukko_loppu = Math.Min(taulukko_alku + 1, inRowCount - 1);
				// x is the fractional position in the current cell, in steps of 1 / factor. For
				// example, row 5 with factor 4 lies in cell 1 at x = 0.25.
				double x = irow % factorX * hPer;
				for (int icol = 0; icol < dataColumns; icol++)
				{
					int matriisi_alku = icol / factorY;
					int matriisi_loppu = Math.Min(matriisi_alku + 1, inColumnCount - 1);
					double y = icol % factorY * vPer;
					double res = InterpolateBilinearPatch(x, y,
						sourceArray[taulukko_alku][matriisi_alku], sourceArray[taulukko_loppu][matriisi_alku],
						sourceArray[taulukko_alku][matriisi_loppu], sourceArray[taulukko_loppu][matriisi_loppu]);
					result[irow][icol] = res;
				}
			}
			return result;
		}
		/// <summary>
		/// Method executes Tridrag algorithm on the x-dimension. For detailed information see:<br></br>
		/// "Numerical Recipes in C: The Art of Scientific Computing (ISBN 0-521-43108-5)".
		/// </summary>
		/// <param name="x">Source coordinate.</param>
		/// <param name="y">Source coordinate.</param>
		/// <param name="c1">Source value.</param>
		/// <param name="c2">Source value.</param>
		/// <param name="c3">Source value.</param>
		/// <param name="c4">Source value.</param>
		/// <param name="p1">Source value.</param>
		/// <param name="p2">Source value.</param>
		/// <param name="p3">Source value.</param>
		/// <param name="p4">Source value.</param>
		/// <returns>Result of Tridrag over x-dimension.</returns>
		static double InterpolateBilinearTridrag(double x, double y, double c1, double c2, double c3, double c4,
			double p1, double p2, double p3, double p4)
		{
			double a1 = (c4 - y) / (c4 - c3) * ((c2 - x) / (c2 - c1) * p1 + (x - c1) / (c2 - c1) * p2);
			double a2 = (y - c3) / (c4 - c3) * ((c2 - x) / (c2 - c1) * p3 + (x - c1) / (c2 - c1) * p4);
			return a1 + a2;
		}
		/// <summary>
		/// Method executes bilinear interpolation to nearby values. For detailed information see:<br></br>
		/// "Numerical Recipes in C: The Art of Scientific Computing (ISBN 0-521-43108-5)".
		/// </summary>
		/// <param name="x">Source coordinate.</param>
		/// <param name="y">Source coordinate.</param>
		/// <param name="c1">Source value.</param>
		/// <param name="c2">Source value.</param>
		/// <param name="p1">Source value.</param>
		/// <param name="p2">Source value.</param>
		/// <returns>Interpolated result value.</returns>
		static double InterpolateBilinearPatch(double x, double y, double c1, double c2, double p1, double p2)
		{
			// This is the standard bilinear blend. At x = 0 and y = 0 it returns c1 exactly. At x
			// = 1 and y = 1 it returns p2.
			return (1.0 - y) * ((1.0 - x) * c1 + x * c2) + y * ((1.0 - x) * p1 + x * p2);
		}
		#endregion

		#region Point1-Point2 find X,Y by using distance
		/// <summary>
		/// Function returns point between two reference points in specified distance.
		/// </summary>
		/// <param name="point1">Point 1.</param>
		/// <param name="point2">Point 2.</param>
		/// <param name="distanceFromP1">Distance from point1 to result point.</param>
		/// <param name="result">Resulting point located on the same line than point1 and point2.</param>
		/// <returns>True if operation succeed, false if points are on top of each other and result point can not be resolved.</returns>
		public static bool SolvePointBetweenPoints(PointFloat point1, PointFloat point2, float distanceFromP1, out PointFloat result)
		{
			result = new PointFloat();
			//Get distance between the points
			float distance = (float)Math.Sqrt((point1.X - point2.X) * (point1.X - point2.X) + (point1.Y - point2.Y) * (point1.Y - point2.Y));
			if (distance == 0)
				return false;
			// distanceFromP1 is not clamped. Values above the segment length extrapolate beyond
			// point2, and negative values extrapolate before point1.
			float distanceFromP2 = distance - distanceFromP1;
			//Solve result by basic trigonometry
			result.X = (distanceFromP2 * point1.X + distanceFromP1 * point2.X) / distance;
			result.Y = (distanceFromP2 * point1.Y + distanceFromP1 * point2.Y) / distance;
			return true;
		}


		internal static bool SolvePointBetweenPoints(Arction.RenderingDefinitions.PointFloat point1, Arction.RenderingDefinitions.PointFloat point2, float distanceFromP1, out Arction.RenderingDefinitions.PointFloat result)
		{
			result = new Arction.RenderingDefinitions.PointFloat();
			//Get distance between the points
			float distance = (float)Math.Sqrt((point1.X - point2.X) * (point1.X - point2.X) + (point1.Y - point2.Y) * (point1.Y - point2.Y));
			if (distance == 0)
				return false;
			float distanceFromP2 = distance - distanceFromP1;
			//Solve result by basic trigonometry
			result.X = (distanceFromP2 * point1.X + distanceFromP1 * point2.X) / distance;
			result.Y = (distanceFromP2 * point1.Y + distanceFromP1 * point2.Y) / distance;
			return true;
		}
		#endregion

		#region Point1-Point2
		/// <summary>
		/// Function returns point between two reference points in specified distance.
		/// </summary>
		/// <param name="point1">Point 1.</param>
		/// <param name="point2">Point 2.</param>
		/// <param name="fPointPositionFromP1">Value from interval [0,1], where the value 0 equals to reference point 1 and value 1 equals to reference point 2.</param>
		/// <returns>New point located on the same line with reference points in specified position.</returns>
		public static PointFloatXYZ SolvePointBetweenPoints(PointFloatXYZ point1, PointFloatXYZ point2, float fPointPositionFromP1)
		{
			PointFloatXYZ result = new PointFloatXYZ();
			// The position is clamped to 0..1, so the result always lies on the segment itself.
			if (fPointPositionFromP1 < 0)
				fPointPositionFromP1 = 0;
			if (fPointPositionFromP1 > 1)
				fPointPositionFromP1 = 1;
			//Solve result by basic trigonometry
			result.X = (1 - fPointPositionFromP1) * point1.X + fPointPositionFromP1 * point2.X;
			result.Y = (1 - fPointPositionFromP1) * point1.Y + fPointPositionFromP1 * point2.Y;
			result.Z = (1 - fPointPositionFromP1) * point1.Z + fPointPositionFromP1 * point2.Z;
			return result;
		}

		/// <summary>
		/// Method converts separator enumeration to valid separator character.
		/// </summary>
		/// <param name="separator">CSV separator filter</param>
		/// <param name="sep">Resulting value separator.</param>
		/// <param name="decimalSep">Resulting decimal separator.</param>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static void ConvSep(SeparatorCSV separator, out char sep, out char decimalSep)
		{
			//Default
			sep = ',';
			decimalSep = '.';
			//Decode
			if (separator == SeparatorCSV.Semicolon)
			{
				sep = ';';
				decimalSep = ',';
			}
			else if (separator == SeparatorCSV.Comma)
			{
				sep = ',';
				decimalSep = '.';
			}
			else if (separator == SeparatorCSV.Auto)
			{
				//Auto. Preferred separator depends on current culture.
				string curSep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
				// In cultures that use a decimal comma, the comma cannot also separate values, so
				// a semicolon is chosen instead.
				if (curSep.Length != 0 && curSep[0] == ',')
				{
					//Use semicolon
					sep = ';';
					decimalSep = ',';
				}
			}
		}
		/// <summary>
		/// Method converts double to culture safe string.
		/// </summary>
		/// <param name="value">Value to convert.</param>
		/// <param name="separator">Sepearator.</param>
		/// <returns>Culture safe string.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static string ToString(double value, char separator)
		{
			string temp = value.ToString(CultureInfo.InvariantCulture);
			// The invariant culture never emits a comma for a plain double, so in practice only
			// '.' is replaced.
			return temp.Replace(',', separator).Replace('.', separator);
		}
		/// <summary>
		/// Method converts float to culture safe string.
		/// </summary>
		/// <param name="value">Value to convert.</param>
		/// <param name="separator">Separator.</param>
		/// <returns>Culture safe string.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static string ToString(float value, char separator)
		{
			string temp = value.ToString(CultureInfo.InvariantCulture);
			return temp.Replace(',', separator).Replace('.', separator);
		}
		/// <summary>
		/// Method extracts double value from the string.
		/// </summary>
		/// <param name="valueStr">Value string.</param>
		/// <param name="separator">Separator.</param>
		/// <param name="doubleResult">Parsed result.</param>
		/// <returns>True if parsing succeed, false otherwise.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static bool ToDouble(string valueStr, char separator, out double doubleResult)
		{
			//Try to replace all possible separators
			valueStr = valueStr.Replace(',', separator);
			// Both comma and dot are first mapped to the separator and then to '.'. Either
			// character is therefore accepted as the decimal point. A number with thousands
			// separators, such as "1,234.5", becomes "1.234.5" and does not parse.
			valueStr = valueStr.Replace('.', separator);
			//Not it should be in "bravo mode" where all separators should be same
			valueStr = valueStr.Replace(separator, '.');

			doubleResult = double.NaN;
			try
			{
				// TryParse does not throw on bad text. It sets the result to 0 and returns false,
				// and that false is returned here.
				if (!double.TryParse(valueStr, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out doubleResult))
					return false;
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Method extracts float value from the string.
		/// </summary>
		/// <param name="valueStr">Value string.</param>
		/// <param name="separator">Separator.</param>
		/// <param name="floatResult">Parsed result.</param>
		/// <returns>True if parsing succeed, false otherwise.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static bool ToSingle(string valueStr, char separator, out float floatResult)
		{
			//Try to replace all possible separators
			valueStr = valueStr.Replace(',', separator);
			valueStr = valueStr.Replace('.', separator);
			//Not it should be in "bravo mode" where all separators should be same
			valueStr = valueStr.Replace(separator, '.');

			floatResult = float.NaN;
			try
			{
				if (!float.TryParse(valueStr, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out floatResult))
					return false;
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Method converts string with custom separator to double.
		/// </summary>
		/// <param name="valueStr">Value to convert.</param>
		/// <param name="separator">Separator.</param>
		/// <returns>Parsed value or NaN if parsing fails.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static double ToDouble(string valueStr, char separator)
		{
			//Try to replace all possible separators
			valueStr = valueStr.Replace(',', separator);
			valueStr = valueStr.Replace('.', separator);
			//Not it should be in "bravo mode" where all separators should be same
			valueStr = valueStr.Replace(separator, '.');

			double result = double.NaN;
			try
			{
				if (!double.TryParse(valueStr, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out result))
					result = double.NaN;
			}
			catch
			{
			}
			return result;
		}
		/// <summary>
		/// Method converts date into string.
		/// </summary>
		/// <param name="date">Source value.</param>
		/// <returns>Result value.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static string ToString(DateTime date)
		{
			return date.ToShortDateString();
		}
		/// <summary>
		/// Method converts Color to string.
		/// </summary>
		/// <param name="color">Source value.</param>
		/// <returns>Result value.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static string ToString(Color color)
		{
			return color.ToArgb().ToString();
		}
		#endregion

		#endregion

		#region Misc

		#region Tools for checking operation system architecture.
		/// <summary>
		/// Method checks if the process is running on 64-bit OS.
		/// </summary>
		/// <returns>True - 64 bit, False - 32 bit</returns>
		public static bool Is64BitProcess()
		{
			bool result = false;
			Process currentProcess = Process.GetCurrentProcess();
			bool retVal;
			// 32-bit process on 64-bit windows
			if (!IsWow64Process(currentProcess.Handle, ref result))
			{ return false; }
			if (result)
				retVal = false;
			else
			{// Only 64-bit windows has a WOW64 system directory
				StringBuilder stringBuilder = new StringBuilder(256);
				// The WOW64 system directory exists only on 64-bit Windows. A non-WOW64 process
				// there is therefore 64-bit.
				if (GetSystemWow64Directory(stringBuilder, (uint)stringBuilder.Length) == 0)
				{
					retVal = false; // This is 32-bit process erunning on 32-bit windows.
				}
				else
				{
					retVal = true;// This is 64-bit process running on 64-bit windows.
				}
			}
			return retVal;
		}
		#endregion


		#region Calculate Earth distance
		/// <summary>
		/// Method calculates the distance between two points in kilometers.
		/// </summary>
		/// <param name="coord1">Map coordinate (longitude and latitude).</param>
		/// <param name="coord2">Map coordinate (longitude and latitude).</param>
		/// <returns>Distance between coordinates.</returns>
		public static double CalculateMapDistance(PointFloat coord1, PointFloat coord2)
		{
			// X is passed as longitude and Y as latitude, in the order expected by the overload
			// that takes four numbers.
			return CalculateMapDistance(coord1.X, coord1.Y, coord2.X, coord2.Y);
		}
		/// <summary>
		/// Method calculates the distance between two points in kilometers.
		/// </summary>
		/// <param name="coord1">Map coordinate (longitude and latitude).</param>
		/// <param name="coord2">Map coordinate (longitude and latitude).</param>
		/// <returns>Distance between coordinates.</returns>
		public static double CalculateMapDistance(PointF coord1, PointF coord2)
		{
			return CalculateMapDistance(coord1.X, coord1.Y, coord2.X, coord2.Y);
		}

		/// <summary>
		/// Utility method for calculating map distances.
		/// </summary>
		/// <param name="coordinate1">Coordinate 1.</param>
		/// <param name="coordinate2">Coordinate 2.</param>
		/// <returns>Latitude and longitude distance in kilometers.</returns>
		public static double CalculateMapDistance(MapCoordinate coordinate1, MapCoordinate coordinate2)
		{
			return CalculateMapDistance(coordinate1.Longitude, coordinate1.Latitude, coordinate2.Longitude, coordinate2.Latitude);
		}

		/// <summary>
		/// Method calculates the distance between two points in kilometers.
		/// </summary>
		/// <param name="longitude1">Longitude of the first point.</param>
		/// <param name="latitude1">Latitude of the first point.</param>
		/// <param name="longitude2">Longitude of the second point.</param>
		/// <param name="latitude2">Latitude of the second point.</param>
		/// <returns>Distance between coordinates.</returns>
		public static double CalculateMapDistance(double longitude1, double latitude1, double longitude2, double latitude2)
		{
			longitude1 = (longitude1 * Math.PI) / 180; // convert to radians
			longitude2 = (longitude2 * Math.PI) / 180;
			latitude1 = (latitude1 * Math.PI) / 180;
			latitude2 = (latitude2 * Math.PI) / 180;
			double delta_lat = latitude2 - latitude1;
			double delta_long = longitude2 - longitude1;
			double v = Math.Sin(delta_lat / 2);
			double u = Math.Sin(delta_long / 2);
			// This is the haversine formula. Math.Min(1, ...) keeps rounding error from pushing
			// the Asin argument above 1 for nearly antipodal points.
			double aa = v * v + Math.Cos(latitude1) * Math.Cos(latitude2) * u * u;
			double c = 2 * Math.Asin(Math.Min(1, Math.Sqrt(aa)));
			// 6371 km is the mean Earth radius. One degree of arc is about 111.19 km.
			double distance = c * 6371.0;
			return distance;
		}
		#endregion

		#region Convert map coordinate to 3D point on sphere
		/// <summary>
		/// Method calculates the 3D point on sphere that represents the map coordinates.
		/// </summary>
		/// <param name="mapCoordinate">Map coordinate.</param>
		/// <param name="sphereRadius">Sphere radius.</param>
		/// <returns>3D point on sphere.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		public static PointDouble3D ConvertMapCoordTo3DPointOnSphere(MapCoordinate mapCoordinate, double sphereRadius)
		{
			PointDouble3D result = new PointDouble3D();

			//Convert degrees to radians
			double phi = mapCoordinate.Latitude * Math.PI / 180.0;
			double theta = mapCoordinate.Longitude * Math.PI / 180.0;

			double sphereAngle1 = phi;
			// Y points to the north pole. Longitude 0 lies on -Z, and positive longitudes rotate
			// towards +X.
			result.Y = sphereRadius * Math.Sin(sphereAngle1);
			double rangeAngle = Math.Cos(sphereAngle1) * sphereRadius;

			double sphereAngle2 = theta;
			result.X = rangeAngle * Math.Sin(sphereAngle2);
			result.Z = -rangeAngle * Math.Cos(sphereAngle2);
			return result;
		}

		#endregion

		#region Calculate map coordinate phi and theta angles
		/// <summary>
		/// Method calculates the phi and theta angles from map coordinate that are used when spin transforming 3D sphere.
		/// </summary>
		/// <param name="coordinate">Map coordinate.</param>
		/// <param name="sphereRadius">Actual sphere radius.</param>
		/// <param name="phi">Resulting phy angle in degrees.</param>
		/// <param name="theta">Resulting theta angle in degrees.</param>
		/// <exception cref="">No exceptions thrown.</exception>
		public static void CalculateMapCoordSphericalAngles(MapCoordinate coordinate, double sphereRadius, out double phi, out double theta)
		{
			//Calculate 3D point on the sphere that represents this map coordinate
			PointDouble3D convertedPoint = ConvertMapCoordTo3DPointOnSphere(coordinate, sphereRadius);

			//Calculate the spherical angle
			phi = Math.Asin(convertedPoint.Z / sphereRadius) * 180d / Math.PI;
			// The angles are returned in degrees. The Acos term is undefined when the point lies
			// on the Z axis, where X and Y are both 0.
			theta = -Math.Acos(convertedPoint.X / Math.Sqrt(convertedPoint.X * convertedPoint.X + convertedPoint.Y * convertedPoint.Y)) * 180 / Math.PI;
		}


		#endregion

		#region Calculate full spherical routes
		/// <summary>
		/// Method calculates the route coordinates along a meridian when both points have the same longitude.
		/// Iteration is started from the smaller latitude and ended to the larger latitude.
		/// </summary>
		/// <param name="beginPoint">Begin point of the spherical route.</param>
		/// <param name="endPoint">End point of the spherical route.</param>
		/// <param name="angleStep">Angle step in degrees.</param>
		/// <param name="useExtremeAngles">True to iterate latitudes from -180 to 180.</param>
		/// <returns>Coordinate collection that contains the spherical route.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		private static MapCoordinate[] CalculateMeridianCoords(MapCoordinate beginPoint, MapCoordinate endPoint, double angleStep, bool useExtremeAngles)
		{
			double first = System.Math.Min(beginPoint.Latitude, endPoint.Latitude);
			double second = System.Math.Max(beginPoint.Latitude, endPoint.Latitude);

			double fixedLongitude = beginPoint.Longitude;
			if (useExtremeAngles)
			{
				first = -180;
				second = 180;
			}

			List<MapCoordinate> coords = new List<MapCoordinate>();
			// The loop runs one step past second, and the last value is clamped to second, so the
			// end latitude is always included. For example, 0 to 10 with step 4 gives 0, 4, 8, 10.
			for (double latitude = first; latitude < second + angleStep; latitude += angleStep)
			{
				double ltd = latitude;
				if (latitude > second)
					ltd = second;
				// The MapCoordinate constructor receives latitude first and longitude second.
				coords.Add(new MapCoordinate(ltd, fixedLongitude));
			}
			return coords.ToArray();
		}

		/// <summary>
		/// Method calculates the full great circle coordinates that pass through beginPoint and endPoint.
		/// Iteration goes through all longitudes from -180 to 180.
		/// </summary>
		/// <param name="beginPoint">Begin point of the spherical route.</param>
		/// <param name="endPoint">End point of the spherical route.</param>
		/// <param name="angleStep">Angle step in degrees.</param>
		/// <returns>Coordinate collection that contains the spherical route.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		public static MapCoordinate[] CalculateSphereFullGreatCircleCoords(MapCoordinate beginPoint, MapCoordinate endPoint, double angleStep)
		{
			//Trivial case when both points have the same longitude
			if (beginPoint.Longitude == endPoint.Longitude)
				return CalculateMeridianCoords(beginPoint, endPoint, angleStep, true);

			//Calculate spherical angles phi, phi2 and theta
			double phi, phi2, theta;
			if (!SolvePhiThetaAngle(beginPoint, endPoint, out phi, out phi2, out theta))
				return null;

			//Add longitude angles
			return CalculateSphericalCoordinates(-180, 180, angleStep, phi, phi2);
		}

		private static bool SolvePhiThetaAngle(MapCoordinate p0, MapCoordinate p1, out double phi, out double phi2, out double theta)
		{
			double beginLat = p0.Latitude;
			double beginLong = p0.Longitude;
			double endLat = p1.Latitude;
			double endLong = p1.Longitude;
			theta = 0;
			phi = 0;
			phi2 = 0;


			//Evaluate trigonometric values
			if (beginLat == endLat && beginLong == endLong)
				return false;	//Same point !

			double beginWend = endLong - beginLong;
			// The sign of the longitude difference is kept so that the direction can be restored
			// after wrapping. Equal longitudes are handled by the callers before this method is
			// reached.
			double end_beginLongDifferenceSign = -beginWend / System.Math.Abs(beginWend);

			// The longitude difference is wrapped to the shorter way around. For example, 350
			// becomes -10.
			if (System.Math.Abs(beginWend) > 180)
				beginWend = (360 - System.Math.Abs(beginWend)) * end_beginLongDifferenceSign;

			double L1 = beginLat * System.Math.PI / 180.0;
			double latRad = beginLong * System.Math.PI / 180.0;
			double J = endLat * System.Math.PI / 180.0;
			double K = beginWend * System.Math.PI / 180.0;
			// This is the spherical law of cosines. After Acos, A is the central angle between the
			// points in radians.
			double A = System.Math.Sin(L1) * System.Math.Sin(J) +
				System.Math.Cos(L1) * System.Math.Cos(J) * System.Math.Cos(K);

			A = System.Math.Acos(A);

			//If end point = begin point then exit
			if (A * 180.0 / System.Math.PI == 180.0)
				return false;

			double cosn = (System.Math.Sin(J) - System.Math.Cos(A) * System.Math.Sin(L1)) /
				(System.Math.Sin(A) * System.Math.Cos(L1));

			cosn = System.Math.Acos(cosn);

			theta = cosn * 180.0 / System.Math.PI;
			// theta is the initial bearing, mirrored into 180..360 when heading west.
			if (beginWend < 0)
				theta = 360 - theta;

			cosn = theta * System.Math.PI / 180.0;
			double a = System.Math.Atan(System.Math.Sin(L1) * System.Math.Tan(cosn));
			if (System.Math.Tan(cosn) < 0)
				a += Math.PI;
			double latLong = latRad;
			if (latRad < 0)
				latLong += System.Math.PI * 2.0;
			a = latLong - a;
			// a is normalised into 0..2π, so the sine in CalculateSphericalCoordinates sees a
			// consistent phase.
			if (a < 0)
				a += 2 * System.Math.PI;
			if (a > 2 * System.Math.PI)
				a = a - 2 * System.Math.PI;


			double phiP2 = System.Math.Acos(System.Math.Sin(cosn) * System.Math.Cos(L1));

			//Great circle through the poles can not be resolved
			if (phiP2 == HALF_PI)
				return false;

			phiP2 = System.Math.Abs(System.Math.Tan(phiP2));

			phi = a;
			phi2 = phiP2;
			return true;
		}

		private static MapCoordinate[] CalculateSphericalCoordinates(double startTheta, double stopTheta, double angleStep,
			double phi, double phi2)
		{
			List<MapCoordinate> coords = new List<MapCoordinate>();
			//Add longitude angles
			for (double theta = startTheta; theta < stopTheta + angleStep; theta += angleStep)
			{
				double tht = theta;
				if (tht > stopTheta)
					tht = stopTheta;
				// Longitudes are shifted into 0..360 to match the range of phi.
				if (tht < 0)
					tht = tht + 360;

				double THETA = tht * System.Math.PI / 180.0 - phi;
				if (THETA < 0)
					THETA = THETA + (2 * System.Math.PI);

				// Latitude follows the great-circle relation tan(lat) = tan(inclination) *
				// sin(longitude - node). phi2 holds the tangent, and phi holds the node longitude
				// in radians.
				double PHI = (System.Math.Atan(System.Math.Sin(THETA) * phi2) * 180.0 / System.Math.PI);

				coords.Add(new MapCoordinate(PHI, tht));
			}

			return coords.ToArray();
		}
		/// <summary>
		/// Method calculates the spherical coordinates between beginPoint and endPoint.
		/// Iteration is started from beginPoint Latitude and ended to endPoint Latitude.
		/// </summary>
		/// <param name="beginPoint">Begin point of the spherical route.</param>
		/// <param name="endPoint">End point of the spherical route.</param>
		/// <param name="sphereRadius">Sphere radius.</param>
		/// <param name="angleStep">Angle step in degrees.</param>
		/// <returns>Coordinate collection that contains the spherical route.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		public static MapCoordinate[] CalculateSphericalRoute(MapCoordinate beginPoint, MapCoordinate endPoint, double sphereRadius, double angleStep)
		{
			//Trivial case when both points have the same longitude
			if (beginPoint.Longitude == endPoint.Longitude)
				return CalculateMeridianCoords(beginPoint, endPoint, angleStep, false);


			//Calculate spherical angles phi, phi2 and theta
			double phi, phi2, theta;
			if (!SolvePhiThetaAngle(beginPoint, endPoint, out phi, out phi2, out theta))
				return null;

			//Define longitude angles
			double startTheta = System.Math.Min(beginPoint.Longitude, endPoint.Longitude);
			double stopTheta = System.Math.Max(beginPoint.Longitude, endPoint.Longitude);

			//If longitude difference is larger than 180 degrees, change angle direction
			if (stopTheta - startTheta > 180)
			{
				//Choose new start and stop values
				startTheta = System.Math.Max(beginPoint.Longitude, endPoint.Longitude);
				stopTheta = System.Math.Min(beginPoint.Longitude, endPoint.Longitude) + 360;
			}

			//Add longitude angles
			return CalculateSphericalCoordinates(startTheta, stopTheta, angleStep, phi, phi2);
		}
		#endregion
		#region Convert map coordinate degrees, minutes, and seconds (DMS) to decimal degrees
		/// <summary>
		/// Method converts map coordinate degrees minutes and seconds values to decimal degrees.
		/// </summary>
		/// <param name="degrees">Degree amount.</param>
		/// <param name="arcMinutes">Minutes amount.</param>
		/// <param name="arcSeconds">Seconds amount.</param>
		/// <param name="postfix">Coordinate postfix that indicates direction.</param>
		/// <returns>Converted double precision decimal value.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		public static double ConvertMapCoordDMSToDegrees(uint degrees, uint arcMinutes, double arcSeconds, CoordPostfix postfix)
		{
			//Correct arc seconds
			if (arcSeconds < 0.0)
				arcSeconds = -arcSeconds;
			// Example: 12° 30' 36" gives (30 * 60 + 36) / 3600 = 0.51, so 12.51 degrees.
			double w = (double)((double)arcMinutes * 60 + arcSeconds) / (double)3600;
			double w2 = (double)degrees + w;
			//West and south directions are presented as negative values
			if (postfix == CoordPostfix.W || postfix == CoordPostfix.S)
				return -w2;
			return w2;
		}
		/// <summary>
		/// Method converts map coordinate degrees minutes and seconds values to decimal degrees.
		/// </summary>
		/// <param name="degrees">Degree amount.</param>
		/// <param name="arcMinutes">Minutes amount.</param>
		/// <param name="arcSeconds">Seconds amount.</param>
		/// <returns>Converted double precision decimal value.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		public static double ConvertMapCoordDMSToDegrees(int degrees, uint arcMinutes, double arcSeconds)
		{
			//Correct arc seconds
			if (arcSeconds < 0.0)
				arcSeconds = -arcSeconds;
			double w = (double)((double)arcMinutes * 60 + arcSeconds) / (double)3600;
			double w2 = (double)degrees + w;
			//Decimal value spans from -180 to 180, therefore there's no need to explicitly provide direction as minus sign as 
			//degree value already takes that into account.
			return w2;
		}
		#endregion

		public static bool SamePoint(PointFloat p1, PointFloat p2)
		{
			// The tolerance is 0.1 in each axis independently, not a Euclidean distance.
			return (Math.Abs(p1.X - p2.X) < 0.1f && Math.Abs(p1.Y - p2.Y) < 0.1f);
		}

		/// <summary>
		/// Method resolves vertex counts used when rendering line with given line style.
		/// </summary>
		/// <param name="lineStyle">Line style.</param>
		/// <returns>Vertex counts per line segment and per line join.</returns>
		internal static LineVertexCounts GetLineVertexCounts(LineStyle lineStyle)
		{
			LineVertexCounts result = new LineVertexCounts();
			// A one-pixel solid line needs one vertex per segment. Thick lines are built from two
			// triangles, which is 6 vertices.
			if (lineStyle.m_dWidth == 1 && lineStyle.m_enumPattern == LinePattern.Solid)
			{
				result.VerticesPerSegment = 1;
				result.VerticesPerJoin = 0;
			}
			else if (lineStyle.m_enumPattern == LinePattern.Solid)
			{
				result.VerticesPerSegment = 6;
				if (lineStyle.m_joinStyle == LineJoinStyle.Round)
				{
					// Round joins get more triangles as the width grows. For example, width 4
					// gives 4 + 2 * (int)Sqrt(8) = 8 triangles, which is 24 vertices.
					int joinTriangles = 4 + 2 * (int)Math.Sqrt(lineStyle.m_dWidth + lineStyle.m_dWidth);
					result.VerticesPerJoin = joinTriangles * 3;
				}
				else if (lineStyle.m_joinStyle == LineJoinStyle.Bevel)
				{
					result.VerticesPerJoin = 3;
				}
			}
			else
			{
				result.VerticesPerSegment = 1;
				result.VerticesPerJoin = 0;
			}
			return result;
		}

		/// <summary>
		/// Method converts color to ARGB integer.
		/// </summary>
		/// <param name="color">Source color.</param>
		/// <returns>ARGB integer value.</returns>
		public static int ColorToInt(Color color)
		{
			return color.ToArgb();
		}

		#endregion

		#region Messagebox
		/// <summary>
		/// Method creates messagebox.
		/// </summary>
		/// <param name="text">Text displayed in messagebox.</param>
		/// <param name="caption">Messagebox caption.</param>
		/// <param name="buttons">Buttons to be used in messagebox. Default: OK/Cancel.</param>
		/// <param name="icon">Icon to be used in messagebox. Default: Question.</param>
		/// <returns>Result of the messagebox pressing.</returns>
		internal static UIResult Msgbox(string text, string caption = null,
			UIButtons buttons = UIButtons.OKCancel, UIIcon icon = UIIcon.Question)
		{
			DialogResult res = MessageBox.Show(text, caption, ExtensionsClass.ToMessageBoxButtons(buttons), ExtensionsClass.ToMessageBoxIcon(icon));
			return ExtensionsClass.ToUIResult(res);
		}
		/// <summary>
		/// Method displays loaded assemblies.
		/// </summary>
		/// <exception cref="">No exceptions thrown.</exception>
		public static void ShowLoadedAssemblies()
		{
			StringBuilder buf = new StringBuilder();
			Assembly[] asm = AppDomain.CurrentDomain.GetAssemblies();
			foreach (Assembly ass in asm)
			{
				buf.AppendLine(ass.GetName().Name);
			}
			MessageBox.Show(buf.ToString(), "Assemblies");
		}
		#endregion

		#region Convert angle to north
		internal static double ConvertAngleToNorth(double angle, double lat)
		{
			// This returns 0 at the poles, where the cosine divisor would otherwise be 0.
			if (Math.Abs(lat % 180.0) == 90.0)
				return 0;
			// The metres are converted to degrees of longitude at this latitude. The length of the
			// equator, 2π * 6371000 m, is reduced by cos(lat).
			return 360.0 * angle
				/ (Math.Cos(Arction.WinForms.Charting.MathRoutines.DegreesAsRadians(lat))
				* 6371000.0 * 2.0 * Math.PI);
		}

		internal static double CalculateLengthAtLatitude(double distance)
		{
			// This converts metres to degrees along a great circle. For example, 111195 m is about
			// 1 degree.
			return (360 * distance) / ((2 * Math.PI) * 6371000.0);
		}


		#endregion

		#region Find angle from collection of points
		/// <summary>
		/// Method fits line to points by using least squares method.
		/// </summary>
		/// <param name="points">Points to fit the line.</param>
		/// <param name="upPositive">Up positive if true, down positive otherwise.</param>
		/// <returns>Angle of the fitted line.</returns>
		internal static double CalculateLineFromPointsLeastSquares(PointFloat[] points, bool upPositive)
		{
			//Pseudo code
			//For each dimension
			//  X_dimension(x)=x;
			//
			//Calculate A
			//[N Sum(x)]
			//[Sum(x) Sum(x^2)]
			//Calculate B
			//[Sum(y)]
			//[Sum(xy)]
			//Calculate A and B
			//[A3*] = [N	Sum(x)  ] * [Sum(y)]
			//[B3*]   [Sum(x)  Sum(x^2)]   [Sum(xy)]
			//  @*: estimator of *


			int N = points.Length;
			double dN = N;
			double sum_x = 0.0;
			double sum_x2 = 0.0;
			double sum_y = 0.0;
			double sum_xy = 0.0;
			for (int i = 0; i < N; i++)
			{
				double x = points[i].X;
				double y = points[i].Y;
				sum_x += x;
				sum_x2 += x * x;
				sum_y += y;
				sum_xy += x * y;
			}
			// a_f is zero when all x values are equal, for example for a vertical point set. At
			// least two distinct x values are required for a finite slope.
			double a_f = dN * sum_x2 - sum_x * sum_x;
			double a = (dN * sum_xy - sum_x * sum_y) / a_f;


			//Calculate angle!
			double xx = 1.0;
			// The slope is returned as an angle in degrees. In screen coordinates, where Y grows
			// downward, the sign is flipped when up is positive.
			double yy = upPositive ? -a : a;
			double angle = 360 * Math.Atan2(yy, xx) / (2 * Math.PI);
			return angle;

		}


		#endregion

		#region Solve point that is located between points

		internal static Arction.RenderingDefinitions.PointFloat SolveMapPointBetweenPoints(Arction.RenderingDefinitions.PointFloat mapP1, Arction.RenderingDefinitions.PointFloat mapP2, float fPointPositionFromP1)
		{
			Arction.RenderingDefinitions.PointFloat result = new Arction.RenderingDefinitions.PointFloat();

			//Solve location of the desired point
			if (fPointPositionFromP1 < 0)
				fPointPositionFromP1 = 0;
			if (fPointPositionFromP1 > 1)
				fPointPositionFromP1 = 1;
			//Solve result by basic trigonometry
			result.X = (1 - fPointPositionFromP1) * mapP1.X + fPointPositionFromP1 * mapP2.X;
			result.Y = (1 - fPointPositionFromP1) * mapP1.Y + fPointPositionFromP1 * mapP2.Y;
			return result;
		}
		#endregion

		#region Utilities

		/// <summary>
		/// Method checks wheter nan.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static bool IsNan(double value)
		{
			return double.IsNaN(value);
		}

		/// <summary>
		/// Method checks whether nan.
		/// </summary>
		/// <param name="value">Value to check.</param>
		/// <returns></returns>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static bool IsNan(float value)
		{
			return float.IsNaN(value);
		}
		/// <summary>
		/// Method suspends thread.
		/// </summary>
		/// <param name="millisecs">Amount of milliseconds to suspend.</param>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static void ThreadSuspend(int millisecs)
		{
			System.Threading.Thread.Sleep(millisecs);
		}

		/// <summary>
		/// Method checks whether file exists.
		/// </summary>
		/// <param name="fileName">Name of a file.</param>
		/// <returns>True if file exists.</returns>
		internal static bool FileExists(string fileName)
		{
			return File.Exists(fileName);
		}

		/// <summary>
		/// Method deletes file.
		/// </summary>
		/// <param name="fileNameIn">Name of the file to delete.</param>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static void FileDelete(string fileNameIn)
		{
			//Check first
			if (File.Exists(fileNameIn))
			{
				try
				{
					File.Delete(fileNameIn);
				}
				catch
				{ }
			}
		}

		/// <summary>
		/// Method returns assembly fullname and version string.
		/// </summary>
		/// <param name="objIn">Source object.</param>
		/// <param name="name">Name of the object type.</param>
		/// <param name="version">Version of the object type.</param>
		/// <returns>Assembly of the object type.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static System.Reflection.Assembly GetAssemblyNameAndVersion(object objIn, out string name, out string version)
		{
			Type objType = objIn.GetType();
			name = objType.Name;
			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetAssembly(objType);
			version = assembly.GetName().Version.ToString();
			return assembly;
		}

		/// <summary>
		/// Method gathers support file information.
		/// </summary>
		/// <param name="fileNameIn">Source file to read.</param>
		/// <param name="separator">File separator.</param>
		/// <param name="checkLine">Check method to determine wheter gathering should proceed.</param>
		/// <returns>Success flag and file header.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static Tuple<bool, string> GatherSupportFileInfo(string fileNameIn, SeparatorCSV separator, CheckLineDelegate checkLine)
		{
			bool cont = true;
			//Check if file exists
			if (!FileExists(fileNameIn))
				return new Tuple<bool, string>(false, "");

			//Open file
			string header = "";
			try
			{
				using (StreamReader sr = new StreamReader(fileNameIn))
				{
					// The first line is taken as the header. The remaining lines are checked until
					// checkLine returns false or the file ends.
					header = sr.ReadLine();
					string line = sr.ReadLine();
					bool f = true;
					while (f && line != null)
					{
						f = checkLine(line);
						//Read another line
						line = sr.ReadLine();
					}
					cont = f;
				}
			}
			catch
			{
				cont = false;
			}

			//Return result
			return new Tuple<bool, string>(cont, header);
		}

		internal delegate bool CheckLineDelegate(string line);


		#region Exception data gatherer
		/// <summary>
		/// Method gathers exception information.
		/// </summary>
		/// <param name="info">Exception information.</param>
		/// <param name="options">Context gathering information options.</param>
		/// <param name="chart">Chart object to be used for data gathering.</param>
		/// <returns>Exception information instance.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static ExceptionInfo GatherExceptionInfo(ExceptionInfo info, GatherDataOptions options, LightningChart chart = null)
		{
			try
			{
				// Only the requested sections are filled. Any exception marks the info as
				// incomplete instead of throwing.
				if (options.HasFlag(GatherDataOptions.GetSystemInfo))
				{
					info.SystemInfo = new SystemInfo();
					info.SystemInfo.GatherSystemInfo(false);
				}
				if (options.HasFlag(GatherDataOptions.GetChartInfo) && chart != null)
				{
					info.ChartInfo = new ChartInfo();
					info.ChartInfo.GatherChartInfo(chart);
				}

				//Return resulted info
				info.DataGatheringSuccessful = true;
				return info;
			}
			catch
			{
				info.DataGatheringSuccessful = false;
				return info;
			}
		}
		#endregion


		#region Support data gatherer


		#region Flags
		/// <summary>
		/// Enumeration defines context data to be collected.
		/// </summary>
		[Flags]
		public enum GatherDataOptions
		{
			/// <summary>
			/// Only exception information and data version is provided.
			/// </summary>
			None = 0,

			/// <summary>
			/// Displays system settings and info.
			/// </summary>
			GetSystemInfo = 0x01,

			/// <summary>
			/// Displays chart settings.
			/// </summary>
			GetChartInfo = 0x02,

			/// <summary>
			/// Displays process information.
			/// </summary>
			GetProcessInfo = 0x04,

			/// <summary>
			/// Displays dx diag information.
			/// </summary>
			GetDxDiagInfo = 0x08,

			/// <summary>
			/// Gathers hotfix information.
			/// </summary>
			GetHotfixInfo = 0x010,

			/// <summary>
			/// Displays everything.
			/// </summary>
			All = GetSystemInfo | GetChartInfo | GetProcessInfo | GetDxDiagInfo | GetHotfixInfo
		}
		#endregion


		#region Gather data
		/// <summary>
		/// Method gathers support data to string.
		/// </summary>
		/// <param name="options">Flags defining context data to be collected.</param>
		/// <param name="chart">LightningChart instance.</param>
		/// <param name="path">Path where to save everything.</param>
		/// <param name="fileName">Name of the default saving file.</param>
		/// <returns>Resulting string</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		[System.Security.SecurityCritical]
		public static string GatherApplicationInformation(GatherDataOptions options, LightningChart chart = null, string path = null,
			string fileName = null)
		{
			string result = "";
			if (options.HasFlag(GatherDataOptions.GetSystemInfo))
			{
				try
				{
					result = "SystemInfo";
					SystemInfo ss = new SystemInfo();
					ss.GatherSystemInfo(true);
					result = FillText(result, ss);
				}
				catch (Exception ex)
				{
					result = result + Environment.NewLine + Environment.NewLine + "Exception while gathering SystemInfo " + ex?.ToString();
				}
			}

			if (options.HasFlag(GatherDataOptions.GetChartInfo))
			{
				try
				{
					result = result + Environment.NewLine + Environment.NewLine + "ChartInfo";
					ChartInfo cs = new ChartInfo();
					cs.GatherChartInfo(chart);
					result = FillText(result, cs);
				}
				catch (Exception ex)
				{
					result = result + Environment.NewLine + Environment.NewLine + "Exception while gathering ChartInfo " + ex?.ToString();
				}
			}
			if (options.HasFlag(GatherDataOptions.GetProcessInfo))
			{
				try
				{
					result = result + Environment.NewLine + Environment.NewLine + "ProcessInfo";
					System.Diagnostics.Process[] processList = System.Diagnostics.Process.GetProcesses();
					foreach (System.Diagnostics.Process p in processList)
					{
						result = result + Environment.NewLine + "   " + p.ProcessName;
						p.Dispose();
					}
				}
				catch (Exception ex)
				{
					result = result + Environment.NewLine + Environment.NewLine + "Exception while gathering ProcessInfo " + ex?.ToString();
				}
			}

			if (options.HasFlag(GatherDataOptions.GetDxDiagInfo))
			{
				try
				{
					result = result + Environment.NewLine + Environment.NewLine + "DirectXInfo" + Environment.NewLine;
					result += RunDxDiag();
				}
				catch (Exception ex)
				{
					result = result + Environment.NewLine + Environment.NewLine + "Exception while gathering DirectXInfo " + ex?.ToString();
				}
			}

			if (options.HasFlag(GatherDataOptions.GetHotfixInfo))
			{
				try
				{
					result = result + Environment.NewLine + Environment.NewLine + "HotfixInfo" + Environment.NewLine;
					result += RunHotfixLog();
				}
				catch (Exception ex)
				{
					result = result + Environment.NewLine + Environment.NewLine + "Exception while gathering HotfixInfo " + ex?.ToString();
				}
			}

			if (path != null)
			{
				try
				{
					DateTime now = DateTime.Now;
					if (fileName != null)
					{
						// A missing .txt extension is added. The check ignores case.
						if (!fileName.ToLowerInvariant().EndsWith(".txt"))
							path += string.Format(@"\{0}.txt", fileName);
						else
							path = path + @"\" + fileName;
					}
					else
						path += string.Format(@"\MachineInfo_{0}.txt", now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture));
					using (StreamWriter outputFile = new StreamWriter(File.Create(path)))
					{
						outputFile.WriteLine(result);
					}
				}
				catch (Exception ex)
				{
					result = result + Environment.NewLine + Environment.NewLine + "Exception while writing results " + ex?.ToString();
				}
			}
			return result;
		}
		#endregion

		#region Methods to fill out the text.
		/// <summary>
		/// Method fills the text from source.
		/// </summary>
		/// <param name="text">File text result.</param>
		/// <param name="source">Text source object.</param>
		/// <returns>File text result.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static string FillText(string text, object source)
		{
			Type myType = source.GetType();
			PropertyInfo[] properties = myType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
			FieldInfo[] fields = myType.GetFields(BindingFlags.Public | BindingFlags.Instance);
			//Read every property to text
			foreach (PropertyInfo property in properties)
			{
				// Null members are reported explicitly so that they still appear in the report.
				object value = property.GetValue(source, null);
				if (value != null)
					text = GatherListValues(text, property.Name, value);
				else
					text = text + Environment.NewLine + property.Name + ": null";
			}
			//Read every field to text
			foreach (FieldInfo field in fields)
			{
				object value = field.GetValue(source);
				if (value != null)
					text = GatherListValues(text, field.Name, value);
				else
					text = text + Environment.NewLine + field.Name + ": null";
			}
			return text;
		}

		private static string GatherListValues(string result, string propertyName, object value)
		{
			// Lists print each element followed by its public properties. Every other value prints
			// as "name: value".
			IList valueList = value as IList;
			if (valueList != null)
			{
				result = result + Environment.NewLine + propertyName.ToString();
				foreach (object val in valueList)
				{
					result = result + Environment.NewLine + val.ToString();
					PropertyInfo[] valueProperties = val.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
					foreach (PropertyInfo valueProperty in valueProperties)
					{
						object propertyValue = valueProperty.GetValue(val, null);
						if (propertyValue != null)
							result = GatherListValues(result, valueProperty.Name, propertyValue);
						else
							result = result + Environment.NewLine + valueProperty.Name + ": null";
					}
				}
			}
			else
				result = result + Environment.NewLine + propertyName + ": " + value.ToString();
			return result;
		}
		#endregion

		#region Methods to help with logging the files.
		/// <summary>
		/// Run the DirectX Diagnostic Tool application.
		/// </summary>
		/// <returns>Exported report text.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		private static string RunDxDiag()
		{
			//Click on Start > Files and Settings > WindowsInformation > File > Export
			//To View a Report:	DxDiag /t filename
			//Input
			//	/whql:check	Verifies whether drivers are digitally signed.
			//  /t filename Sends all output text to filename.
			//  /x filename	Sends all output XML to filename.
			//	Return Code
			//  A return code of 0 indicates that the tool was run successfully.
			ProcessStartInfo startInfo = new ProcessStartInfo();
			startInfo.FileName = Path.Combine(Environment.SystemDirectory, "dxdiag.exe");
			string tempFileName = Path.GetTempFileName();
			try
			{
				// The temp path is quoted because it can contain spaces.
				startInfo.Arguments = @"/whql:off /t " + "\"" + tempFileName + "\"";
				using (Process exeProcess = Process.Start(startInfo))
				{
					exeProcess.WaitForExit();
					//Check exit code
					if (exeProcess.ExitCode != 0)
						throw new Exception("DxDiag.exe returned with an exit code: " + exeProcess.ExitCode);
				}
				return File.ReadAllText(tempFileName);
			}
			finally
			{
				// The temp file is deleted even when the tool fails or returns a nonzero exit
				// code.
				try { ChartTools.FileDelete(tempFileName); } catch { }
			}
		}
		/// <summary>
		/// Run the Hotfix Log Report application.
		/// </summary>
		/// <returns>Exported report text.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		private static string RunHotfixLog()
		{
			//Click on Start > Files and Settings > WindowsInformation > Hotfix
			ProcessStartInfo startInfo = new ProcessStartInfo();
			//Hide the powershell process
			startInfo.WindowStyle = ProcessWindowStyle.Hidden;
			startInfo.FileName = "powershell";
			string tempFileName = Path.GetTempFileName();
			try
			{
				// Single quotes are doubled because the path goes inside a PowerShell
				// single-quoted string.
				startInfo.Arguments = @"/c Get-WmiObject -Class ""Win32_QuickFixEngineering"" | Select-Object -Property ""Description"", ""HotFixID"", ""InstalledOn"" | Out-File " + "'" + tempFileName.Replace("'", "''") + "'";
				using (Process exeProcess = Process.Start(startInfo))
				{
					exeProcess.WaitForExit();
					//Check exit code
					if (exeProcess.ExitCode != 0)
						throw new Exception("Powershell Get-WmiObject Win32_QuickFixEngineering returned with an exit code: " + exeProcess.ExitCode);
				}
				return File.ReadAllText(tempFileName);
			}
			finally
			{
				try { ChartTools.FileDelete(tempFileName); } catch { }
			}
		}
		#endregion
		#endregion

		#endregion


		#region Zoom
		/// <summary>
		/// Method zooms chart to data area.
		/// </summary>
		/// <param name="chart">Target chart.</param>
		/// <exception cref="">No exceptions thrown.</exception>
		public static void ZoomToDataAndLabelsArea(LightningChart chart)
		{
			if (chart == null)
				return;

			//Postpone this action to exact point of rendering process if chart has not parent available
			//Add parent changed handler which perfroms this zooming to parentchanged unsubscribing behavior
			if (chart.Parent != null)
			{
				// Removing the handler before adding it keeps repeated calls from subscribing it
				// twice.
				chart.BeforeRendering -= OnZoomToDataAndLabelsArea_BeforeRendering_SubTesting;
				chart.BeforeRendering += OnZoomToDataAndLabelsArea_BeforeRendering_SubTesting;
				chart.Invalidate();
			}
			else
			{
				// When there is no parent yet, zooming waits until the chart is placed in a
				// parent, and the handler is then removed again.
				chart.ParentChanged -= OnParentChanged_ZoomToDataAndLabels;
				chart.ParentChanged += OnParentChanged_ZoomToDataAndLabels;
			}
		}


		/// <summary>
		/// Function handles parent changed event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		/// <exception cref="">No exceptions thrown.</exception>
		static void OnParentChanged_ZoomToDataAndLabels(object sender, EventArgs e)
		{
			LightningChart chart = sender as LightningChart;
			if (chart == null)
				return;

			chart.ParentChanged -= OnParentChanged_ZoomToDataAndLabels;
			ChartTools.ZoomToDataAndLabelsArea(chart);
		}

		/// <summary>
		/// Method is postponed zooming before rendering.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event argument.</param>
		/// <exception cref="">No exceptions thrown.</exception>
		static void OnZoomToDataAndLabelsArea_BeforeRendering_SubTesting(object sender, BeforeRenderingEventArgs e)
		{
			LightningChart chart = sender as LightningChart;
			if (chart == null)
				return;

			// Both handlers are removed, so the zoom runs once per request.
			chart.ParentChanged -= OnParentChanged_ZoomToDataAndLabels;
			chart.BeforeRendering -= OnZoomToDataAndLabelsArea_BeforeRendering_SubTesting;
			//Check which view is active
			switch (chart.ActiveView)
			{
				case ActiveView.View3D:
					if (chart.m_view3D != null)
						chart.m_view3D.ZoomToFit(ZoomArea3D.DataAndLabelsArea);
					break;
				case ActiveView.ViewPie3D:
					if (chart.m_viewPie3D != null)
						chart.m_viewPie3D.ZoomToFit(ZoomArea3D.DataAndLabelsArea);
					break;
				case ActiveView.ViewPolar:
					if (chart.m_viewPolar != null)
						chart.m_viewPolar.ZoomToFit(ZoomAreaRound.LabelsArea);
					break;
				case ActiveView.ViewSmith:
					if (chart.m_viewSmith != null)
						chart.m_viewSmith.ZoomToFit(ZoomAreaRound.LabelsArea);
					break;
				case ActiveView.ViewXY:
					if (chart.m_viewXY != null)
						chart.m_viewXY.ZoomToFit();
					break;
				default:
					break;
			}
		}

		#endregion

		#region Solve Max and Min values from compared variables
		/// <summary>
		/// Method solves greater and less than values from compared variables.
		/// </summary>
		/// <param name="compare1">Variable 1.</param>
		/// <param name="compare2">Variable 2.</param>
		/// <param name="less">Less than variable.</param>
		/// <param name="greater">Greater than variable.</param>
		internal static void SolveOrderValues<T>(T compare1, T compare2, out T less, out T greater)
			where T : IComparable
		{
			if (compare1.CompareTo(compare2) < 0)
			{
				less = compare1;
				greater = compare2;
			}
			else
			{
				less = compare2;
				greater = compare1;
			}
			return;
		}
		#endregion

		#region Get Y value on non-zero starting point sinusoidal line

		/// <summary>
		/// Method gets approximated angle of the given point.
		/// </summary>
		/// <param name="y">Y coordinate.</param>
		/// <param name="x">X coordinate.</param>
		/// <returns>Angle in radians.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static float GetAngle(float y, float x)
		{
			if (x == 0.0)
			{
				if (y > 0.0)
					return ARCTANC1;
				else if (y == 0.0)
					return 0.0f;
				else
					return -1 * ARCTANC1;
			}
			float fygg = y / x;
			float fAngle;
			// The arctangent is approximated as z / (1 + 0.28 z²) for |z| < 1, and as π/2 - z /
			// (z² + 0.28) otherwise. The error is a few thousandths of a radian.
			if ((fygg < 0 ? -fygg : fygg) < 1.0)
			{
				float tmp = fygg / (1f + ATANC * fygg * fygg);
				if (x < 0)
				{
					// For x < 0 the angle is moved into the correct half-plane by ±π.
					return tmp + (y < 0.0 ? -M_PI : M_PI);
				}
				else
				{
					return tmp;
				}
			}
			else
			{
				fAngle = ARCTANC1 - fygg / (fygg * fygg + ATANC);
				if (y < 0)
				{
					return fAngle - (float)System.Math.PI;
				}
				else
				{
					return fAngle;
				}
			}
		}

		#endregion

		#region Bitmap data from file
		/// <summary>
		/// Method gets image from path.
		/// </summary>
		/// <param name="path">Path to the image.</param>
		/// <returns>New bitmap instance.</returns>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static IBitmapData GetBitmapDataFromPath(string path)
		{
			// The bitmap is disposed when the using block ends, so BitmapDataWinForms is expected
			// to have copied what it needs during construction.
			using (Bitmap bitmap = (Bitmap)System.Drawing.Image.FromFile(path))
			{
				return (IBitmapData)new BitmapDataWinForms(bitmap);
			}
		}

		#endregion

		#region Swap values
		/// <summary>
		/// Method sorts values in such a way that min value equals to min and max to max. 
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="min1">Min 1.</param>
		/// <param name="max1">Max 1.</param>
		/// <param name="min2">Min 2.</param>
		/// <param name="max2">Max 2.</param>
		/// <exception cref="">No exceptions thrown.</exception>
		internal static void SwapMinMax<T>(T min1, T max1, ref T min2, ref T max2)
			where T : IComparable
		{
			// Both values are clamped inside [min1, max1]. For example, min1 0, max1 10, min2 -5
			// and max2 20 become 0 and 10.
			if (min2.CompareTo(min1) < 0)
				min2 = min1;
			if (max1.CompareTo(max2) < 0)
				max2 = max1;
		}
		#endregion

		#region Constants

		//Arc tangent constants
		const float M_PI = (float)(Math.PI);
		private const float ARCTANC1 = (float)(Math.PI / 2.0);
		const float ATANC = 0.28f;
		private const double HALF_PI = Math.PI / 2.0;
		#endregion
	}
}
