// Replacement for Syncfusion's PDF library, which no registry here serves. It holds only the members the
// HotSpotting module calls, written from those callers, and hands the PDF work on to PDFsharp 6.2.4 (editing,
// drawing, saving) and PdfPig 0.1.16 (reading text). The licence provider is a stand-in that accepts no key.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using PdfPage = PdfSharp.Pdf.PdfPage;

namespace Syncfusion.Licensing
{
    /// <summary>Stand-in for Syncfusion's licence registration: it accepts no key and unlocks nothing.</summary>
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}

namespace Syncfusion.Pdf
{
    public enum PdfPageRotateAngle
    {
        RotateAngle0,
        RotateAngle90,
        RotateAngle180,
        RotateAngle270
    }

    public enum AnnotationDataFormat
    {
        XFdf
    }
}

namespace Syncfusion.Pdf.Interactive
{
    public enum PdfAnnotationRotateAngle
    {
        RotateAngle0,
        RotateAngle90,
        RotateAngle180,
        RotateAngle270
    }

    public class PdfAnnotation
    {
        /// <summary>How far the annotation is turned when it is flattened into its page.</summary>
        public PdfAnnotationRotateAngle Rotate { get; set; }
    }
}

namespace Syncfusion.Pdf.Parsing
{
    /// <summary>A PDF opened for editing; every save writes a new file and goes on editing that.</summary>
    public class PdfLoadedDocument
    {
        private readonly string m_path;
        private PdfSharp.Pdf.PdfDocument m_document;

        public PdfLoadedDocument(byte[] content)
        {
            Open(content);
            Pages = new PdfLoadedPageCollection(this);
        }

        public PdfLoadedDocument(string path) : this(File.ReadAllBytes(path))
        {
            m_path = path;
        }

        public PdfLoadedPageCollection Pages { get; }

        internal PdfSharp.Pdf.PdfDocument Document => m_document ?? throw new InvalidOperationException("The document is closed.");

        public void ImportAnnotations(Stream stream, AnnotationDataFormat format)
        {
            XfdfAnnotations.Import(Document, stream);
        }

        public void Save(Stream stream)
        {
            byte[] content = ToArray();
            stream.Write(content, 0, content.Length);
        }

        /// <summary>Saves back to the file the document was opened from.</summary>
        public void Save()
        {
            File.WriteAllBytes(m_path, ToArray());
        }

        /// <summary>
        /// The flag is ignored: both overloads only drop the document, where Syncfusion's
        /// Close(true) also frees all it holds.
        /// </summary>
        public void Close(bool completely)
        {
            m_document = null;
        }

        public void Close()
        {
            Close(false);
        }

        /// <summary>Flattens what is marked so, writes the document and reopens what was written.</summary>
        internal byte[] ToArray()
        {
            foreach (var page in Pages)
            {
                page.FlattenAnnotations();
            }
            using (var stream = new MemoryStream())
            {
                Document.Save(stream, false);
                byte[] content = stream.ToArray();
                Open(content);
                return content;
            }
        }

        private void Open(byte[] content)
        {
            m_document = PdfReader.Open(new MemoryStream(content), PdfDocumentOpenMode.Modify);
        }
    }

    public class PdfLoadedPageCollection : IEnumerable<PdfLoadedPage>
    {
        private readonly PdfLoadedDocument m_owner;
        private readonly List<PdfLoadedPage> m_pages;

        internal PdfLoadedPageCollection(PdfLoadedDocument owner)
        {
            m_owner = owner;
            m_pages = Enumerable.Range(0, owner.Document.PageCount).Select(i => new PdfLoadedPage(this)).ToList();
        }

        public int Count => m_pages.Count;

        public PdfLoadedPage this[int index] => m_pages[index];

        /// <summary>Inserts a blank page of that size at the index (0 to Count); PDFsharp refuses any other.</summary>
        public void Insert(int index, SizeF size, PdfMargins margins)
        {
            PdfPage page = m_owner.Document.InsertPage(index);
            page.Width = XUnit.FromPoint(size.Width);
            page.Height = XUnit.FromPoint(size.Height);
            m_pages.Insert(index, new PdfLoadedPage(this));
        }

        public void RemoveAt(int index)
        {
            m_owner.Document.Pages.RemoveAt(index);
            m_pages.RemoveAt(index);
        }

        public IEnumerator<PdfLoadedPage> GetEnumerator()
        {
            return m_pages.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal PdfLoadedDocument Owner => m_owner;

        internal PdfPage PageOf(PdfLoadedPage page)
        {
            return m_owner.Document.Pages[IndexOf(page)];
        }

        internal int IndexOf(PdfLoadedPage page)
        {
            return m_pages.IndexOf(page);
        }
    }

    public class PdfLoadedPage
    {
        private readonly PdfLoadedPageCollection m_pages;
        private PdfLoadedAnnotationCollection m_annotations;

        internal PdfLoadedPage(PdfLoadedPageCollection pages)
        {
            m_pages = pages;
        }

        internal PdfPage Page => m_pages.PageOf(this);

        public PdfPageRotateAngle Rotation => (PdfPageRotateAngle)((Page.Rotate % 360 + 360) % 360 / 90);

        /// <summary>The page's size in points, as its media box stands, unrotated.</summary>
        public SizeF Size => new SizeF((float)Page.MediaBox.Width, (float)Page.MediaBox.Height);

        public PdfGraphics Graphics => new PdfGraphics(this);

        /// <summary>
        /// The count is read once and kept until the next save, so annotations added after the
        /// first read get no entry and flatten unturned. Entries carry only Rotate, unlike
        /// Syncfusion's annotation objects.
        /// </summary>
        public PdfLoadedAnnotationCollection Annotations => m_annotations ?? (m_annotations = new PdfLoadedAnnotationCollection(Page.Elements.GetArray("/Annots")?.Elements.Count ?? 0));

        /// <summary>The page's text as the document now stands, read with PdfPig.</summary>
        public string ExtractText()
        {
            int index = m_pages.IndexOf(this);
            using (var document = UglyToad.PdfPig.PdfDocument.Open(m_pages.Owner.ToArray()))
            {
                return document.GetPage(index + 1).Text;
            }
        }

        internal void FlattenAnnotations()
        {
            if (m_annotations != null && m_annotations.Flatten)
            {
                XfdfAnnotations.Flatten(Page, m_annotations.Select(a => a.Rotate).ToArray());
            }
            m_annotations = null;
        }
    }

    /// <summary>A page's annotations; with Flatten they are drawn into the page content at the next save.</summary>
    public class PdfLoadedAnnotationCollection : IEnumerable<PdfAnnotation>
    {
        private readonly List<PdfAnnotation> m_annotations;

        internal PdfLoadedAnnotationCollection(int count)
        {
            m_annotations = Enumerable.Range(0, count).Select(i => new PdfAnnotation()).ToList();
        }

        public bool Flatten { get; set; }

        public IEnumerator<PdfAnnotation> GetEnumerator()
        {
            return m_annotations.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace Syncfusion.Pdf.Graphics
{
    using Syncfusion.Pdf.Parsing;

    public enum PdfGraphicsUnit
    {
        Pixel,
        Point
    }

    /// <summary>Draws on a page in points from its top-left corner.</summary>
    public class PdfGraphics
    {
        private readonly PdfLoadedPage m_page;

        internal PdfGraphics(PdfLoadedPage page)
        {
            m_page = page;
        }

        /// <summary>Draws the image at its natural size.</summary>
        public void DrawImage(PdfBitmap image, float x, float y)
        {
            DrawImage(image, x, y, (float)image.Image.PointWidth, (float)image.Image.PointHeight);
        }

        public void DrawImage(PdfBitmap image, float x, float y, float width, float height)
        {
            using (var graphics = XGraphics.FromPdfPage(m_page.Page, XGraphicsPdfPageOptions.Append))
            {
                graphics.DrawImage(image.Image, x, y, width, height);
            }
        }
    }

    public class PdfBitmap
    {
        /// <summary>Reads the whole stream from its start at once.</summary>
        public PdfBitmap(Stream stream)
        {
            var content = new MemoryStream();
            stream.Position = 0;
            stream.CopyTo(content);
            content.Position = 0;
            Image = XImage.FromStream(content);
        }

        internal XImage Image { get; }

        /// <summary>The width in pixels.</summary>
        public int Width => Image.PixelWidth;

        /// <summary>The height in pixels.</summary>
        public int Height => Image.PixelHeight;
    }

    public class PdfMargins
    {
        public float All { get; set; }
    }

    public class PdfUnitConvertor
    {
        private readonly float m_dpi;

        public PdfUnitConvertor(float dpi)
        {
            m_dpi = dpi;
        }

        public float ConvertUnits(float value, PdfGraphicsUnit from, PdfGraphicsUnit to)
        {
            return value * UnitsPerPoint(to) / UnitsPerPoint(from);
        }

        private float UnitsPerPoint(PdfGraphicsUnit unit)
        {
            return unit == PdfGraphicsUnit.Pixel ? m_dpi / 72f : 1f;
        }
    }
}
