// Stand-in for Stimulsoft.Report.Export: writes the plain rendered pages as a PDF of text lines or as a blank PNG page carrying its text.
using System.Globalization;
using System.Text;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.Metadata;
using SixLabors.ImageSharp.PixelFormats;

namespace Stimulsoft.Report.Export
{
    public abstract class StiExportSettings
    {
        /// <summary>Dots per inch; 0 means the default.</summary>
        public float ImageResolution { get; set; }
        /// <summary>The page to export (only the first of the range); null means all pages.</summary>
        public StiPagesRange PageRange { get; set; }
    }

    public class StiPdfExportSettings : StiExportSettings { }

    public class StiPngExportSettings : StiExportSettings { }

    public class StiPngExportService
    {
        /// <summary>One page (PageRange, default the first) as a white 4x3 inch PNG at ImageResolution (default 96 dpi); its lines are kept as PNG text.</summary>
        public void ExportImage(StiReport report, Stream stream, StiPngExportSettings settings)
        {
            if (report.RenderedPages.Count == 0) report.Render();
            var index = (settings?.PageRange?.PageNumber ?? 1) - 1;
            if (index < 0 || index >= report.RenderedPages.Count) throw new ArgumentOutOfRangeException(nameof(settings), "Page range outside the rendered pages");
            var dpi = settings?.ImageResolution > 0 ? settings.ImageResolution : 96;
            using var image = new Image<L8>((int)(4 * dpi), (int)(3 * dpi), new L8(255));
            image.Metadata.ResolutionUnits = PixelResolutionUnit.PixelsPerInch;
            image.Metadata.HorizontalResolution = image.Metadata.VerticalResolution = dpi;
            var png = image.Metadata.GetPngMetadata();
            var lines = report.RenderedPages[index].Lines;
            png.TextData.Add(new PngTextData("Title", lines[0], "", ""));
            png.TextData.Add(new PngTextData("Description", string.Join("\n", lines), "zh", ""));
            image.SaveAsPng(stream);
        }
    }

    /// <summary>Minimal PDF: A4 pages of 55 lines each rendered page, lines in the Adobe-GB1 CJK font (UTF-16 text).</summary>
    internal class StiPdfExportService
    {
        public void ExportPdf(StiReport report, Stream stream, StiPdfExportSettings settings)
        {
            var index = (settings?.PageRange?.PageNumber ?? 0) - 1;
            // A rendered page longer than a PDF page (55 lines) goes on over further PDF pages.
            var pages = (index >= 0 ? [report.RenderedPages[index]] : report.RenderedPages)
                .SelectMany(p => p.Lines.Chunk(55)).ToList();
            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [" + string.Join(" ", pages.Select((_, i) => $"{5 + 2 * i} 0 R")) + $"] /Count {pages.Count} >>",
                "<< /Type /Font /Subtype /Type0 /BaseFont /STSong-Light /Encoding /UniGB-UCS2-H /DescendantFonts [4 0 R] >>",
                "<< /Type /Font /Subtype /CIDFontType0 /BaseFont /STSong-Light /CIDSystemInfo << /Registry (Adobe) /Ordering (GB1) /Supplement 2 >> /FontDescriptor << /Type /FontDescriptor /FontName /STSong-Light /Flags 6 /FontBBox [-25 -254 1000 880] /ItalicAngle 0 /Ascent 880 /Descent -120 /CapHeight 880 /StemV 93 >> >>",
            };
            foreach (var page in pages)
            {
                var text = new StringBuilder("BT /F1 10 Tf 14 TL 40 800 Td\n");
                foreach (var line in page)
                    text.Append('<').Append(Convert.ToHexString(Encoding.BigEndianUnicode.GetBytes(line))).Append("> Tj T*\n");
                text.Append("ET");
                objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {objects.Count + 2} 0 R >>");
                objects.Add($"<< /Length {Encoding.ASCII.GetByteCount(text.ToString())} >>\nstream\n{text}\nendstream");
            }
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Count; i++)
            {
                offsets.Add(Encoding.ASCII.GetByteCount(pdf.ToString()));
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = Encoding.ASCII.GetByteCount(pdf.ToString());
            pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
            foreach (var o in offsets) pdf.Append(o.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            var bytes = Encoding.ASCII.GetBytes(pdf.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
