// Stand-in for PdfiumViewer.PdfDocument: page sizes and page rendering of a PDF file, done by PDFium
// through Docnet.Core.
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Docnet.Core;
using Docnet.Core.Models;

namespace PdfiumViewer
{
    public class PdfDocument : IDisposable
    {
        private readonly string _path;

        private PdfDocument(string path, IList<SizeF> pageSizes)
        {
            _path = path;
            PageSizes = pageSizes;
        }

        /// <summary>
        /// Page sizes in points (1/72 inch).
        /// </summary>
        public IList<SizeF> PageSizes { get; }

        public int PageCount => PageSizes.Count;

        public static PdfDocument Load(string path)
        {
            var pageSizes = new List<SizeF>();
            using (var docReader = DocLib.Instance.GetDocReader(path, new PageDimensions(1.0)))
            {
                for (int i = 0; i < docReader.GetPageCount(); i++)
                {
                    using var pageReader = docReader.GetPageReader(i);
                    pageSizes.Add(new SizeF(pageReader.GetPageWidth(), pageReader.GetPageHeight()));
                }
            }
            return new PdfDocument(path, pageSizes);
        }

        /// <summary>
        /// Renders the page stretched to width × height pixels; dpiX and dpiY only set the image
        /// resolution. Parts of the page with no content stay transparent.
        /// </summary>
        public Image Render(int page, int width, int height, float dpiX, float dpiY, bool forPrinting)
        {
            using var docReader = DocLib.Instance.GetDocReader(_path, new PageDimensions(width, height));
            using var pageReader = docReader.GetPageReader(page);
            int pageWidth = pageReader.GetPageWidth();
            int pageHeight = pageReader.GetPageHeight();
            byte[] bgra = pageReader.GetImage(RenderFlags.RenderAnnotations);
            using var rendered = new Bitmap(pageWidth, pageHeight, PixelFormat.Format32bppArgb);
            var data = rendered.LockBits(new Rectangle(0, 0, pageWidth, pageHeight), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int row = 0; row < pageHeight; row++)
            {
                Marshal.Copy(bgra, row * pageWidth * 4, data.Scan0 + row * data.Stride, pageWidth * 4);
            }
            rendered.UnlockBits(data);
            var result = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            result.SetResolution(dpiX, dpiY);
            using (var graphics = Graphics.FromImage(result))
            {
                graphics.DrawImage(rendered, new Rectangle(0, 0, width, height));
            }
            return result;
        }

        public void Dispose()
        {
        }
    }
}
