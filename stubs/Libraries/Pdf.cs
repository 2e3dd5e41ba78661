// Stand-in for Syncfusion PDF (Syncfusion.Pdf, Syncfusion.Pdf.Graphics) and Syncfusion.Drawing, handing on
// to PdfSharpCore: pages with margins, strings drawn at points, and a text element that word-wraps its
// text into a rectangle and goes on over new pages. Fonts come from the system's DejaVu TrueType files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharpCore.Drawing;
using PdfSharpCore.Fonts;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;
using XPdfDocument = PdfSharpCore.Pdf.PdfDocument;

namespace Syncfusion.Drawing
{
    public struct PointF
    {
        public float X, Y;
        public PointF(float x, float y) { X = x; Y = y; }
    }

    public struct SizeF
    {
        public float Width, Height;
        public SizeF(float width, float height) { Width = width; Height = height; }
    }

    public struct RectangleF
    {
        public float X, Y, Width, Height;
        public RectangleF(PointF location, SizeF size) { X = location.X; Y = location.Y; Width = size.Width; Height = size.Height; }
    }
}

namespace Syncfusion.Pdf
{
    public enum PdfPageOrientation { Portrait, Landscape }

    public class PdfMargins { public float All { get; set; } = 40; }

    public class PdfPageSettings
    {
        public PdfPageOrientation Orientation { get; set; }
        public PdfMargins Margins { get; } = new PdfMargins();
    }

    public class PdfDocument
    {
        static PdfDocument() { GlobalFontSettings.FontResolver = new DejaVuFontResolver(); }

        internal readonly XPdfDocument Document = new XPdfDocument();
        public PdfPageSettings PageSettings { get; } = new PdfPageSettings();
        public PdfPageCollection Pages { get; }

        public PdfDocument() { Pages = new PdfPageCollection(this); }

        public void Save(Stream stream)
        {
            foreach (var page in Pages.List) page.CloseGraphics();
            Document.Save(stream, false);
        }

        public void Close() => Document.Dispose();
    }

    public class PdfPageCollection
    {
        readonly PdfDocument document;
        internal readonly List<PdfPage> List = new List<PdfPage>();
        internal PdfPageCollection(PdfDocument document) { this.document = document; }

        public int Count => List.Count;
        public PdfPage this[int index] => List[index];

        public PdfPage Add()
        {
            var page = new PdfPage(document, document.Document.AddPage());
            List.Add(page);
            return page;
        }
    }

    public class PdfPage
    {
        internal readonly PdfDocument Document;
        internal readonly float Margin;
        readonly PdfSharpCore.Pdf.PdfPage page;
        PdfGraphics graphics;

        internal PdfPage(PdfDocument document, PdfSharpCore.Pdf.PdfPage page)
        {
            Document = document;
            this.page = page;
            var landscape = document.PageSettings.Orientation == PdfPageOrientation.Landscape;
            // Pages are always A4 in points, 595 by 842, with the two swapped for Landscape.
            // Syncfusion takes the page size from PageSettings.Size, which this stub does not
            // have.
            page.Width = XUnit.FromPoint(landscape ? 842 : 595);
            page.Height = XUnit.FromPoint(landscape ? 595 : 842);
            Margin = document.PageSettings.Margins.All;
        }

        public PdfGraphics Graphics => graphics ?? (graphics = new PdfGraphics(XGraphics.FromPdfPage(page),
            new SizeF((float)page.Width.Point - 2 * Margin, (float)page.Height.Point - 2 * Margin), Margin));

        internal void CloseGraphics() => graphics?.Gfx.Dispose();
    }

    // Maps every family to a DejaVu font: Courier to the monospaced one, Times to the serif one.
    class DejaVuFontResolver : IFontResolver
    {
        public string DefaultFontName => "DejaVu Sans";

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            var f = familyName.ToLowerInvariant();
            var name = f.Contains("courier") || f.Contains("mono") ? "DejaVuSansMono" : f.Contains("times") ? "DejaVuSerif" : "DejaVuSans";
            var style = (isBold ? "Bold" : "") + (isItalic ? (name == "DejaVuSerif" ? "Italic" : "Oblique") : "");
            return new FontResolverInfo(style == "" ? name : name + "-" + style);
        }

        public byte[] GetFont(string faceName)
        {
            var file = Directory.GetFiles("/usr/share/fonts", faceName + ".ttf", SearchOption.AllDirectories).FirstOrDefault()
                ?? throw new FileNotFoundException("No font file " + faceName + ".ttf under /usr/share/fonts (Debian package fonts-dejavu-core)");
            return File.ReadAllBytes(file);
        }
    }
}

namespace Syncfusion.Pdf.Graphics
{
    public class PdfGraphics
    {
        internal readonly XGraphics Gfx;
        readonly float margin;
        internal PdfGraphics(XGraphics gfx, SizeF clientSize, float margin) { Gfx = gfx; ClientSize = clientSize; this.margin = margin; }

        // The page size less the margins; coordinates are taken from the top left margin corner.
        public SizeF ClientSize { get; }

        public void DrawString(string s, PdfFont font, PdfBrush brush, PointF point) =>
            Gfx.DrawString(s, font.XFont, brush.XBrush, point.X + margin, point.Y + margin, XStringFormats.TopLeft);
    }

    public enum PdfFontFamily { Helvetica, Courier, TimesRoman }

    public abstract class PdfFont
    {
        static readonly XGraphics measure = XGraphics.CreateMeasureContext(new XSize(1000, 1000), XGraphicsUnit.Point, XPageDirection.Downwards);
        internal XFont XFont;
        public float Size { get; protected set; }

        internal float LineHeight => (float)XFont.GetHeight();
        internal float Width(string line) => (float)measure.MeasureString(line, XFont).Width;

        // Width of the widest line, height of all lines.
        public SizeF MeasureString(string text)
        {
            var lines = text.Split('\n');
            return new SizeF(lines.Max(l => Width(l.TrimEnd('\r'))), lines.Length * LineHeight);
        }
    }

    public class PdfStandardFont : PdfFont
    {
        /// <summary>
        /// Syncfusion draws the PDF standard fonts by their standard names. Here each family
        /// instead becomes a TrueType font named Arial, Courier New or Times New Roman, which
        /// DejaVuFontResolver maps to a DejaVu file read from disk.
        /// </summary>
        public PdfStandardFont(PdfFontFamily family, float size)
        {
            Size = size;
            XFont = new XFont(family == PdfFontFamily.Courier ? "Courier New" : family == PdfFontFamily.TimesRoman ? "Times New Roman" : "Arial", size);
        }
    }

    public struct PdfColor
    {
        public byte R, G, B;
        public PdfColor(byte r, byte g, byte b) { R = r; G = g; B = b; }
    }

    public abstract class PdfBrush { internal XBrush XBrush; }

    public class PdfSolidBrush : PdfBrush
    {
        public PdfSolidBrush(PdfColor color) { XBrush = new XSolidBrush(XColor.FromArgb(color.R, color.G, color.B)); }
    }

    public enum PdfLayoutType { Paginate, OnePage }

    public class PdfLayoutFormat { public PdfLayoutType Layout { get; set; } }

    public class PdfTextElement
    {
        public PdfTextElement(string text, PdfFont font) { Text = text; Font = font; }

        public string Text { get; set; }
        public PdfFont Font { get; set; }
        public PdfBrush Brush { get; set; } = new PdfSolidBrush(new PdfColor(0, 0, 0));

        // Word-wraps the text to the rectangle's width; with Paginate, lines that do not fit go on at the
        // top of the next page (added when missing). A height of 0 means down to the bottom margin.
        public void Draw(PdfPage page, RectangleF bounds, PdfLayoutFormat format)
        {
            // Returns nothing, unlike Syncfusion's Draw, which returns a layout result giving the
            // last page and the bounds used.
            float top = bounds.Y, y = top, bottom = bounds.Height > 0 ? bounds.Y + bounds.Height : page.Graphics.ClientSize.Height;
            var pages = page.Document.Pages;
            foreach (var line in Wrap(bounds.Width))
            {
                if (y + Font.LineHeight > bottom && y > top)
                {
                    if (format?.Layout != PdfLayoutType.Paginate) return;
                    int next = pages.List.IndexOf(page) + 1;
                    page = next < pages.Count ? pages[next] : pages.Add();
                    y = top = 0;
                    bottom = page.Graphics.ClientSize.Height;
                }
                page.Graphics.DrawString(line, Font, Brush, new PointF(bounds.X, y));
                y += Font.LineHeight;
            }
        }

        IEnumerable<string> Wrap(float width)
        {
            foreach (var paragraph in Text.Replace("\r\n", "\n").Split('\n'))
            {
                var line = "";
                foreach (var word in paragraph.Split(' '))
                {
                    var candidate = line.Length == 0 ? word : line + " " + word;
                    if (Font.Width(candidate) <= width) { line = candidate; continue; }
                    if (line.Length > 0) yield return line;
                    line = word;
                    while (line.Length > 1 && Font.Width(line) > width) // a word longer than the line is cut
                    {
                        int n = line.Length - 1;
                        while (n > 1 && Font.Width(line.Substring(0, n)) > width) n--;
                        yield return line.Substring(0, n);
                        line = line.Substring(n);
                    }
                }
                yield return line;
            }
        }
    }
}
