/*
 * Turns images into a byte buffer with four bytes per pixel (stride = width * 4) for
 * BitmapDataBase, and turns such buffers back into WPF bitmaps for saving. The BitmapFrame and
 * Stream constructors fill m_aData, m_size and m_iStride. They also set
 * m_bConvertedToPremultiplied to record whether the bytes hold premultiplied alpha. The
 * IBitmapData constructor takes its values from another bitmap object. Save passes the result of
 * ToBitmapSource to an encoder chosen by format.
 */
using System;
using System.IO;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;

class BitmapFrameData : BitmapDataBase
{
    /// <summary>
    /// A 10 x 4 frame gives a stride of 40 and a 160-byte buffer. A null image leaves the empty
    /// values passed to the base constructor.
    /// </summary>
    public BitmapFrameData(BitmapFrame image)
        : base((byte[])null, new SizeFloat(), 0)
    {
        if (null != image)
        {
            m_iStride = image.PixelWidth * 4;
            m_aData = new byte[m_iStride * image.PixelHeight];
            m_size = new SizeFloat(image.PixelWidth, image.PixelHeight);
            // Bgra32 and Bgr32 already use four bytes per pixel, so rows are copied as they are
            // and marked not premultiplied. Pbgra32 is copied the same way but marked
            // premultiplied.
            if (image.Format == System.Windows.Media.PixelFormats.Bgra32 || image.Format == System.Windows.Media.PixelFormats.Bgr32)
            {
                image.CopyPixels(m_aData, m_iStride, 0);
                m_bConvertedToPremultiplied = false;
            }
            else if (image.Format == System.Windows.Media.PixelFormats.Pbgra32)
            {
                image.CopyPixels(m_aData, m_iStride, 0);
                m_bConvertedToPremultiplied = true;
            }
            else
            {
                //Clone to Bmp32x4 first, then copy pixels to destination
                MemoryStream ms = new MemoryStream();
                // Any other format is written as BMP into memory, reloaded with System.Drawing and
                // locked as Format32bppPArgb, so the bytes arrive premultiplied whatever the
                // source format was.
                BmpBitmapEncoder encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(image);
                encoder.Save(ms);
                ms.Position = 0;
                using (System.Drawing.Bitmap bitmapLoaded = (System.Drawing.Bitmap)System.Drawing.Image.FromStream(ms))
                {
                    System.Drawing.Imaging.BitmapData bmpData = bitmapLoaded.LockBits(
                        new System.Drawing.Rectangle(0, 0, bitmapLoaded.Width, bitmapLoaded.Height),
                        System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                    m_bConvertedToPremultiplied = true;
                    // Matching strides allow one block copy. Otherwise each row copies m_iStride
                    // bytes while the source pointer steps by bmpData.Stride, which skips any
                    // extra bytes at the end of each source row.
                    if (bmpData.Stride == m_iStride)
                    {
                        Marshal.Copy(bmpData.Scan0, m_aData, 0, m_iStride * bitmapLoaded.Height);
                    }
                    else
                    {
                        IntPtr ptr = bmpData.Scan0;
                        for (int i = 0; i < bitmapLoaded.Height; i++)
                        {
                            Marshal.Copy(ptr, m_aData, i * m_iStride, m_iStride);
                            ptr += bmpData.Stride;
                        }
                    }
                    // Unlocked inside the using block, before the bitmap is disposed.
                    bitmapLoaded.UnlockBits(bmpData);
                }
            }
        }
    }

    /// <summary>
    /// Follows the same decode-and-lock path as the fallback above, with the size taken from the
    /// decoded bitmap.
    /// </summary>
    public BitmapFrameData(Stream streamImage)
        : base((byte[])null, new SizeFloat(), 0)
    {
        if (null != streamImage)
        {
            using (System.Drawing.Bitmap bitmapLoaded = (System.Drawing.Bitmap)System.Drawing.Image.FromStream(streamImage))
            {

                m_iStride = bitmapLoaded.Width * 4;
                m_aData = new byte[m_iStride * bitmapLoaded.Height];
                m_size = new SizeFloat(bitmapLoaded.Width, bitmapLoaded.Height);

                System.Drawing.Imaging.BitmapData bmpData = bitmapLoaded.LockBits(
                    new System.Drawing.Rectangle(0, 0, bitmapLoaded.Width, bitmapLoaded.Height),
                    System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

                m_bConvertedToPremultiplied = true;
                if (bmpData.Stride == m_iStride)
                {
                    Marshal.Copy(bmpData.Scan0, m_aData, 0, m_iStride * bitmapLoaded.Height);
                }
                else
                {
                    IntPtr ptr = bmpData.Scan0;
                    for (int i = 0; i < bitmapLoaded.Height; i++)
                    {
                        Marshal.Copy(ptr, m_aData, i * m_iStride, m_iStride);
                        ptr += bmpData.Stride;
                    }
                }
                bitmapLoaded.UnlockBits(bmpData);
            }
        }
    }

    /// <summary>
    /// Keeps whatever array GetData(false) returns, along with the source's size and stride; the
    /// premultiplied flag is not set here.
    /// </summary>
    public BitmapFrameData(IBitmapData bmp)
        : base((byte[])null, new SizeFloat(), 0)
    {
        if (null != bmp)
        {
            m_aData = bmp.GetData(false);
            m_size = bmp.GetSize();
            m_iStride = bmp.GetStride();
        }
    }

    /// <summary>
    /// Returns null for a null image. The array is pinned so its address stays fixed while
    /// BitmapSource.Create reads it. The bytes are always described as Bgra32 at 96 DPI, and the
    /// width and height are truncated to int.
    /// </summary>
    public static unsafe BitmapSource ToBitmapSource(IBitmapData image)
    {
        if (null == image)
            return null;
#pragma warning disable CS8605

        SizeFloat size = image.GetSize();
        byte[] aData = image.GetData(false);

        fixed (byte* pData = aData)
        {
            IntPtr ptr = new IntPtr(pData);
            return BitmapSource.Create((int)size.Width, (int)size.Height, 96, 96,
            System.Windows.Media.PixelFormats.Bgra32, null, ptr,
                    aData.Length, image.GetStride());
        }
#pragma warning restore CS8605
    }

    /// <summary>
    /// Unmatched format values fall back to BMP. Any exception from conversion or encoding gives
    /// false instead of propagating; true means the encoder finished writing to the stream.
    /// </summary>
    public override bool Save(Stream stream, BitmapSaveFormat format)
    {
        try
        {
            BitmapSource src = ToBitmapSource(this);
            BitmapEncoder encoder = null;
            switch (format)
            {
                case BitmapSaveFormat.gif: encoder = new GifBitmapEncoder(); break;
                case BitmapSaveFormat.jpeg: encoder = new JpegBitmapEncoder(); break;
                case BitmapSaveFormat.png: encoder = new PngBitmapEncoder(); break;
                case BitmapSaveFormat.tiff: encoder = new TiffBitmapEncoder(); break;
                case BitmapSaveFormat.wmp: encoder = new WmpBitmapEncoder(); break;
                default: encoder = new BmpBitmapEncoder(); break;
            }//switch

            encoder.Frames.Add(BitmapFrame.Create(src));
            encoder.Save(stream);

            return true;
        }
        catch
        {
        }
        return false;
    }
}
