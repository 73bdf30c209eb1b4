/*
 * Holds a captured chart image as raw pixel bytes with its size, and writes it to an image file by
 * copying those bytes row by row into a 32-bit ARGB bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Nordenix.Arction.Control
{
    public class NFChartCapture
    {
        public byte[] Data { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public global::Arction.Wpf.Charting.PixelFormat Format { get; set; }

        public void Save(string fileName)
        {
            var bitMap = new Bitmap(Width, Height, PixelFormat.Format32bppArgb);
            var bitmapData = bitMap.LockBits(new Rectangle(0, 0, Width, Height),
                ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            var scan0 = bitmapData.Scan0;
            // Data is read as tightly packed rows of four bytes per pixel, so Width 640 gives 2560
            // bytes per row.
            var dataLen = Width * 4;
            var idx = 0;
            for (var y = 0; y < Height; y++)
            {
                Marshal.Copy(Data, idx, scan0, dataLen);
                // The bitmap pointer steps by Stride, not dataLen, so any padding at the end of
                // each bitmap row is skipped.
                scan0 = new IntPtr(scan0.ToInt64() + bitmapData.Stride);
                idx += dataLen;
            }

            bitMap.UnlockBits(bitmapData);
            bitMap.Save(fileName);
        }
    }
}
