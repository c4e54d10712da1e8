// Stand-in for the Syncfusion PDF library: reads page sizes of a PDF and writes blank pages of given sizes (PDFsharp).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;
using Sharp = PdfSharp.Pdf;

namespace Syncfusion.Pdf
{
    public class PdfPageBase
    {
        internal PdfPageBase(SizeF size)
        {
            Size = size;
        }

        /// <summary>Page size in points, as the page is shown (rotation applied).</summary>
        public SizeF Size { get; }
    }

    public class PdfLoadedPageCollection
    {
        private readonly List<PdfPageBase> pages;

        internal PdfLoadedPageCollection(List<PdfPageBase> pages)
        {
            this.pages = pages;
        }

        public int Count => pages.Count;
        public PdfPageBase this[int index] => pages[index];
    }

    /// <summary>A PDF made by a converter: one blank page per page of the source, written by Save.</summary>
    public class PdfDocument : IDisposable
    {
        private readonly List<SizeF> pageSizes;

        internal PdfDocument(IEnumerable<SizeF> pageSizes)
        {
            this.pageSizes = pageSizes.ToList();
        }

        public void Save(string fileName)
        {
            using (var document = new Sharp.PdfDocument())
            {
                foreach (SizeF size in pageSizes)
                {
                    Sharp.PdfPage page = document.AddPage();
                    page.Width = XUnit.FromPoint(size.Width);
                    page.Height = XUnit.FromPoint(size.Height);
                }
                document.Save(fileName);
            }
        }

        /// <summary>Nothing is held open between calls, so closing has nothing to release.</summary>
        public void Close(bool completely)
        {
        }

        public void Dispose()
        {
        }
    }
}

namespace Syncfusion.Pdf.Parsing
{
    public class PdfLoadedDocument
    {
        public PdfLoadedDocument(string file)
        {
            using (Sharp.PdfDocument document = PdfReader.Open(file, PdfDocumentOpenMode.Import))
            {
                Pages = new PdfLoadedPageCollection(document.Pages.Cast<Sharp.PdfPage>()
                    .Select(p => new PdfPageBase(new SizeF((float)p.Width.Point, (float)p.Height.Point))).ToList());
            }
        }

        public PdfLoadedPageCollection Pages { get; }
    }
}
