/*
 * Places a copy of a GDI+ Metafile on the Windows clipboard in enhanced metafile format through
 * user32 and gdi32 calls. PutEnhMetafileOnClipboard takes the metafile's native handle, copies it,
 * and hands the copy to the clipboard inside an open, emptied clipboard session.
 */
namespace Arction.Wpf.ChartingMVVM.Export
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Media;
    using Brushes = System.Windows.Media.Brushes;
    using Point = System.Windows.Point;
    using Rectangle = System.Windows.Shapes.Rectangle;

    internal class MetafileClipboard
    {
        [DllImport("user32.dll", EntryPoint = "OpenClipboard")]
        private static extern Boolean OpenClipboard(IntPtr hWndNewOwner);

        [DllImport("user32.dll", EntryPoint = "EmptyClipboard")]
        private static extern Boolean EmptyClipboard();

        [DllImport("user32.dll", EntryPoint = "SetClipboardData")]
        private static extern IntPtr SetClipboardData(UInt32 format, IntPtr hMem);

        [DllImport("user32.dll", EntryPoint = "CloseClipboard")]
        private static extern Boolean CloseClipboard();

        [DllImport("gdi32.dll", EntryPoint = "CopyEnhMetaFile")]
        private static extern IntPtr CopyEnhMetaFile(IntPtr hemfSrc, IntPtr fileName);

        [DllImport("gdi32.dll", EntryPoint = "DeleteEnhMetaFile")]
        private static extern Boolean DeleteEnhMetaFile(IntPtr hemf);

        [DllImport("gdiplus.dll", EntryPoint = "GdipEmfToWmfBits")]
        private static extern UInt32 GdipEmfToWmfBits(IntPtr hEmf, UInt32 bufferSize, Byte[] buffer, Int32 mappingMode, MetafileClipboard.EmfToWmfBitsFlags flags);
        /// <summary>
        /// Returns true only when SetClipboardData returns the same handle it was given; hWnd is
        /// passed to OpenClipboard as the new clipboard owner.
        /// </summary>
        public static Boolean PutEnhMetafileOnClipboard(IntPtr hWnd, Metafile metafile)
        {
            Boolean bSuccess = false;
            // After GetHenhmetafile the Metafile object can no longer be used, so the native
            // handle is deleted here once the copy has been made.
            IntPtr emfHandle = metafile.GetHenhmetafile();
            if (!emfHandle.Equals(IntPtr.Zero))
            {
                // Passing IntPtr.Zero as the file name makes CopyEnhMetaFile create the copy in
                // memory; once SetClipboardData succeeds, the clipboard owns that copy.
                IntPtr mfHandle = CopyEnhMetaFile(emfHandle, IntPtr.Zero);
                if (!mfHandle.Equals(IntPtr.Zero))
                {
                    if (OpenClipboard(hWnd))
                    {
                        // The clipboard is closed whether or not EmptyClipboard succeeds.
                        if (EmptyClipboard())
                        {
                            bSuccess = SetClipboardData(CF_ENHMETAFILE, mfHandle).Equals(mfHandle);
                        }
                        CloseClipboard();
                    }
                }
                DeleteEnhMetaFile(emfHandle);
            }

            return bSuccess;
        }

        /// <summary>
        /// Windows mapping-mode values, of the kind passed to GdipEmfToWmfBits.
        /// </summary>
        private static Int32 MM_TEXT = 1;
        private static Int32 MM_LOMETRIC = 2;
        private static Int32 MM_HIMETRIC = 3;
        private static Int32 MM_LOENGLISH = 4;
        private static Int32 MM_HIENGLISH = 5;
        private static Int32 MM_TWIPS = 6;
        private static Int32 MM_ISOTROPIC = 7;
        private static Int32 MM_ANISOTROPIC = 8;

        private static UInt32 CF_TEXT = 1;
        private static UInt32 CF_BITMAP = 2;
        private static UInt32 CF_METAFILEPICT = 3;
        private static UInt32 CF_SYLK = 4;
        private static UInt32 CF_DIF = 5;
        private static UInt32 CF_TIFF = 6;
        private static UInt32 CF_OEMTEXT = 7;
        private static UInt32 CF_DIB = 8;
        private static UInt32 CF_PALETTE = 9;
        private static UInt32 CF_PENDATA = 10;
        private static UInt32 CF_RIFF = 11;
        private static UInt32 CF_WAVE = 12;
        private static UInt32 CF_UNICODETEXT = 13;
        /// <summary>
        /// Standard Windows clipboard format identifier for an enhanced metafile handle, used by
        /// SetClipboardData above.
        /// </summary>
        private static UInt32 CF_ENHMETAFILE = 14;
        /// <summary>
        /// Flag values for GdipEmfToWmfBits; NoXORClip is 4 so it can be combined with EmbedEmf (1)
        /// and IncludePlaceable (2).
        /// </summary>
        private enum EmfToWmfBitsFlags
        {
            Default,
            EmbedEmf,
            IncludePlaceable,
            NoXORClip = 4
        }
    }
}
