// Stand-in for Syncfusion.Pdf (PDF documents): a PDF document held by PDFsharp.
using System;
using System.IO;

namespace Syncfusion.Pdf
{
    public class PdfDocument : IDisposable
    {
        internal PdfSharp.Pdf.PdfDocument Inner { get; } = new PdfSharp.Pdf.PdfDocument();

        public void Save(Stream stream) => Inner.Save(stream, false);
        public void Save(string fileName) => Inner.Save(fileName);
        public void Close(bool completely = false) { if (completely) Inner.Dispose(); }
        public void Dispose() => Inner.Dispose();
    }
}
