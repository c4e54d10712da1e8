// Stand-in for the Syncfusion Word and PowerPoint to PDF converters: a blank page per page or slide, sized as the source's.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.Pdf;
using Syncfusion.Presentation;

namespace Syncfusion.DocIO
{
    public enum FormatType
    {
        Automatic,
        Doc,
        Docx,
        Dotx,
        Docm,
        Dotm,
        Rtf,
        Txt
    }

    internal static class OfficePackage
    {
        /// <summary>The number the pattern's first group catches in one part of an Office package, or null.</summary>
        internal static float? Find(ZipArchive package, string part, string pattern)
        {
            ZipArchiveEntry entry = package.GetEntry(part);
            if (entry == null)
                return null;
            using (var reader = new StreamReader(entry.Open()))
            {
                Match match = Regex.Match(reader.ReadToEnd(), pattern);
                return match.Success ? float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) : (float?)null;
            }
        }
    }
}

namespace Syncfusion.DocIO.DLS
{
    /// <summary>
    /// A Word document known by its pages: a Word 2007+ file gives the page count it was last saved with and its
    /// first page size; other formats count as one A4 page.
    /// </summary>
    public class WordDocument : IDisposable
    {
        public WordDocument(string file, FormatType type)
        {
            if (!File.Exists(file))
                throw new FileNotFoundException("Document not found.", file);
            var size = new SizeF(595, 842);
            int pages = 1;
            if (type == FormatType.Docx || type == FormatType.Docm || type == FormatType.Dotx || type == FormatType.Dotm)
            {
                using (var package = new ZipArchive(File.OpenRead(file)))
                {
                    pages = (int)(OfficePackage.Find(package, "docProps/app.xml", @"<Pages>(\d+)</Pages>") ?? 1);
                    float? w = OfficePackage.Find(package, "word/document.xml", @"<w:pgSz\b[^>]*\bw:w=""(\d+)""");
                    float? h = OfficePackage.Find(package, "word/document.xml", @"<w:pgSz\b[^>]*\bw:h=""(\d+)""");
                    if (w.HasValue && h.HasValue)
                        size = new SizeF(w.Value / 20, h.Value / 20); // twentieths of a point
                }
            }
            PageSizes = Enumerable.Repeat(size, Math.Max(1, pages)).ToList();
        }

        internal List<SizeF> PageSizes { get; }

        public void Dispose()
        {
        }
    }
}

namespace Syncfusion.DocToPDFConverter
{
    public class DocToPDFConverter : IDisposable
    {
        public PdfDocument ConvertToPDF(WordDocument document) => new PdfDocument(document.PageSizes);

        public void Dispose()
        {
        }
    }
}

namespace Syncfusion.Presentation
{
    public interface IPresentation : IDisposable
    {
    }

    public static class Presentation
    {
        /// <summary>Opens a PowerPoint 2007+ file; anything else throws InvalidDataException.</summary>
        public static IPresentation Open(string file)
        {
            using (var package = new ZipArchive(File.OpenRead(file)))
            {
                int slides = package.Entries.Count(e => Regex.IsMatch(e.FullName, @"^ppt/slides/slide\d+\.xml$"));
                float? cx = OfficePackage.Find(package, "ppt/presentation.xml", @"<p:sldSz\b[^>]*\bcx=""(\d+)""");
                float? cy = OfficePackage.Find(package, "ppt/presentation.xml", @"<p:sldSz\b[^>]*\bcy=""(\d+)""");
                // Slide sizes are in EMU, 12700 to the point; 16:9 when the file gives none.
                var size = cx.HasValue && cy.HasValue ? new SizeF(cx.Value / 12700, cy.Value / 12700) : new SizeF(960, 540);
                return new LoadedPresentation(Enumerable.Repeat(size, Math.Max(1, slides)).ToList());
            }
        }
    }

    internal sealed class LoadedPresentation : IPresentation
    {
        internal LoadedPresentation(List<SizeF> slideSizes)
        {
            SlideSizes = slideSizes;
        }

        internal List<SizeF> SlideSizes { get; }

        public void Dispose()
        {
        }
    }
}

namespace Syncfusion.PresentationToPdfConverter
{
    public class PresentationToPdfConverterSettings
    {
        public bool EmbedFonts { get; set; }
        public bool EmbedCompleteFonts { get; set; }
        public bool RecreateNestedMetafile { get; set; }
    }

    public static class PresentationToPdfConverter
    {
        public static PdfDocument Convert(IPresentation presentation, PresentationToPdfConverterSettings settings) =>
            new PdfDocument(((LoadedPresentation)presentation).SlideSizes);
    }
}
