/*
 * Builds the host side the tests need: each call to Environment makes a new temp folder, Document
 * creates a "Drawing" class instance whose file is written there and whose ANNOTATIONS may hold
 * XFDF, and Pdf, Png and ReadPdf make and read the bytes the mergers work on.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using CYVIVEX.Document;
using CYVIVEX.Kernel;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using UglyToad.PdfPig;

namespace CYVIVEX.Module.HotSpotting.Tests
{
    /// <summary>Makes the host's part for the tests: an environment, documents and their files.</summary>
    static class Fixture
    {
        /// <summary>Sets PDFsharp's font resolver once, before any test thread draws text or reaches the PDF replacement.</summary>
        static Fixture()
        {
            GlobalFontSettings.FontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();
        }

        /// <summary>
        /// Tests edit this text with Replace on exact substrings (the free text rect,
        /// "&lt;/annots&gt;", "&lt;ink "), and AssertFlattened looks for the free text's words;
        /// changing them here breaks those tests without any compile error. All four annotations
        /// are on page 0.
        /// </summary>
        public const string Xfdf = @"<?xml version=""1.0"" encoding=""utf-8""?>
<xfdf xmlns=""http://ns.adobe.com/xfdf/"" xml:space=""preserve""><annots>
<square page=""0"" color=""#FF0000"" rect=""100,500,200,600"" width=""2"" title=""Tester"" />
<line page=""0"" color=""#0000FF"" rect=""100,400,300,450"" start=""100,400"" end=""300,450""><contents>Annotation</contents></line>
<freetext page=""0"" color=""#000000"" rect=""100,650,110,700"" fringe=""0""><contents>Hello annotated world</contents><defaultstyle>font:Helvetica 14pt;color:#00AA00</defaultstyle></freetext>
<ink page=""0"" color=""#00FF00"" rect=""300,300,400,400"" width=""3""><inklist><gesture>300,300;350,380;400,300</gesture></inklist></ink>
</annots></xfdf>";

        public static CYVIVEXEnvironment Environment()
        {
            // The GUID in the folder name gives each call its own folder, so tests running side by
            // side share no files.
            return new CYVIVEXEnvironment(Path.Combine(Path.GetTempPath(), "hotspotting-" + Guid.NewGuid()), "de", "en");
        }

        /// <summary>A document of a class with the ANNOTATIONS and HOTSPOTS properties and a REL_REDLINE relation.</summary>
        public static DocumentClass Document(string fileType, byte[] content, string xfdf = null, CYVIVEXEnvironment environment = null)
        {
            var metaClass = new MetaClass(environment ?? Environment(), "Drawing", "ANNOTATIONS", "HOTSPOTS");
            metaClass.AllRelations.Add(new Relationship("REL_REDLINE", metaClass));
            var document = (DocumentClass)metaClass.CreateNewInstance();
            document.FileType = fileType;
            document.Description = "Drawing";
            // The file name is the document ID plus fileType without its leading '*'; "*.pdf", for
            // example, gives the ID followed by ".pdf" in the environment folder.
            document.FullPath = Path.Combine(document.Environment.Folder, document.ID + fileType.TrimStart('*'));
            File.WriteAllBytes(document.DocumentFullPath(), content);
            if (xfdf != null)
            {
                // The XFDF is stored as base64 of its UTF-8 bytes.
                document.TrySetValue("ANNOTATIONS", Convert.ToBase64String(Encoding.UTF8.GetBytes(xfdf)));
            }
            return document;
        }

        /// <summary>A PDF of A4 pages, each with its text.</summary>
        public static byte[] Pdf(int rotate, params string[] texts)
        {
            var document = new PdfSharp.Pdf.PdfDocument();
            foreach (var text in texts)
            {
                var page = document.AddPage();
                // 595 × 842 points is A4 portrait; rotate becomes the page's Rotate value, and
                // each text is drawn at 50,50 in Arial 12.
                page.Width = XUnit.FromPoint(595);
                page.Height = XUnit.FromPoint(842);
                page.Rotate = rotate;
                using (var graphics = XGraphics.FromPdfPage(page))
                {
                    graphics.DrawString(text, new XFont("Arial", 12), XBrushes.Black, 50, 50);
                }
            }
            using (var stream = new MemoryStream())
            {
                // false keeps the MemoryStream open so ToArray can still read it.
                document.Save(stream, false);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Despite the name, any ImageFormat can be passed; PNG is the default, and the whole
        /// bitmap is filled with one colour.
        /// </summary>
        public static byte[] Png(int width, int height, Color color, ImageFormat format = null)
        {
            using (var bitmap = new Bitmap(width, height))
            using (var stream = new MemoryStream())
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(color);
                }
                bitmap.Save(stream, format ?? ImageFormat.Png);
                return stream.ToArray();
            }
        }

        public static UglyToad.PdfPig.PdfDocument ReadPdf(string path)
        {
            // The file is read fully into memory first; the caller owns the returned document and
            // must dispose it.
            return UglyToad.PdfPig.PdfDocument.Open(File.ReadAllBytes(path));
        }
    }
}
