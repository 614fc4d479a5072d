/*
 * Tests of writing annotations and ink layers into documents built by Fixture. AnnotatedDocument
 * writes flattened XFDF into a revision or into the source, picks the revision relation by name,
 * runs mergers in array order and writes the original bytes when a merger fails; Annotating stores
 * ink layers and creates or updates redlines; the PDF wrapper finds text and adds or removes
 * pages. Results are read back from disk with PdfPig or System.Drawing.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using CYVIVEX.Document;
using CYVIVEX.Kernel;
using CYVIVEX.Module.Annotation;
using CYVIVEX.Module.HotSpotting.Module;
using CYVIVEX.WinX.HotSpotting;
using CYVIVEX.WinX.HotSpotting.Models;
using PdfSharp.Drawing;
using Xunit;

namespace CYVIVEX.Module.HotSpotting.Tests
{
    public class DocumentTests
    {
        /// <summary>
        /// Passes when no annotation objects remain and the free text's words are in the page text;
        /// newlines become spaces so a line break in the extracted text does not break the match.
        /// </summary>
        private static void AssertFlattened(string path)
        {
            using (var pdf = Fixture.ReadPdf(path))
            {
                Assert.Empty(pdf.GetPage(1).GetAnnotations());
                Assert.Contains("Hello annotated world", pdf.GetPage(1).Text.Replace("\n", " "));
            }
        }

        [Fact]
        public void AnnotationsAreWrittenIntoARevision()
        {
            byte[] source = Fixture.Pdf(0, "Page text");
            var document = Fixture.Document("*.pdf", source, Fixture.Xfdf);

            Assert.True(new AnnotatedDocument(document).WriteAnnotationToRevisionDoc(true, out DocumentClass revision));

            // The source's Description "Drawing", set in Fixture, with revision number 0.
            Assert.Equal("Drawing Rev. #0", revision.Description);
            Assert.Equal(new[] { revision }, document.Documents);
            AssertFlattened(revision.DocumentFullPath());
            // The source file must keep its bytes; only the revision is flattened.
            Assert.Equal(source, File.ReadAllBytes(document.DocumentFullPath()));
            // The first argument above was true, and the ANNOTATIONS property is expected to be
            // gone afterwards.
            document.TryGetValue("ANNOTATIONS", out string annotations);
            Assert.Null(annotations);
        }

        [Fact]
        public void RevisionFollowsTheRelationSet()
        {
            var document = Fixture.Document("*.pdf", Fixture.Pdf(0, "Page text"), Fixture.Xfdf);
            // A second relation beside Fixture's REL_REDLINE, so the name set below chooses
            // between them.
            document.MetaClass.AllRelations.Add(new Relationship("REL_MARKUP", document.MetaClass));
            var annotated = new AnnotatedDocument(document);

            annotated.SetRedlineRelationName("REL_MISSING");
            // An unknown relation name fails without creating a revision and leaves the out value
            // null.
            Assert.False(annotated.WriteAnnotationToRevisionDoc(true, out DocumentClass none));
            Assert.Null(none);

            annotated.SetRedlineRelationName("REL_MARKUP");
            Assert.True(annotated.WriteAnnotationToRevisionDoc(false, out DocumentClass revision));
            AssertFlattened(revision.DocumentFullPath());
            Assert.True(annotated.WriteAnnotationToSourceDoc(false));
            AssertFlattened(document.DocumentFullPath());
        }

        [Fact]
        public void MergersRunInOrderIntoARevision()
        {
            var document = Fixture.Document("*.pdf", Fixture.Pdf(0, "Page text"), Fixture.Xfdf);
            var layer = new HotSpottingPage(document.ID, 1, 595, 842).CreateLayer<HotSpottingLayer>();
            layer.CreateHotSpot<InputSpot>(Guid.NewGuid()).Thumbnail = Fixture.Png(20, 20, Color.Red);
            new Module.HotSpotting().Save(document, new[] { layer });
            // The thumbnail merger runs first, then the XFDF merger; the revision must show both
            // the image and the flattened text.
            var mergers = new IAnnotationsMerger[] { HotSpotThumbnailMerger.Instance(document), new PdfAnnotationsMerger(PdfAnnotationsMerger.GetXfdfRoot(document)) };

            Assert.True(new AnnotatedDocument(document).MergeToRevisionDoc(mergers, out DocumentClass revision, true, true));

            AssertFlattened(revision.DocumentFullPath());
            using (var pdf = Fixture.ReadPdf(revision.DocumentFullPath()))
            {
                Assert.Single(pdf.GetPage(1).GetImages());
            }
            // With both flags true, the hotspot and annotation stores are both expected empty
            // afterwards.
            Assert.Null(new Module.HotSpotting().Load(document));
            Assert.Null(PdfAnnotationsMerger.GetXfdfRoot(document));
        }

        [Fact]
        public void FailingMergerWritesTheOriginalContent()
        {
            var document = Fixture.Document("*.pdf", Fixture.Pdf(0, "Page text"), Fixture.Xfdf);
            // Three bytes that are not a PDF, so the merger fails; MergeToFile then writes them to
            // the target unchanged and returns false.
            byte[] original = { 1, 2, 3 };
            string target = document.DocumentFullPath() + ".out";
            var merger = new PdfAnnotationsMerger(PdfAnnotationsMerger.GetXfdfRoot(document));

            Assert.False(new AnnotatedDocument(document).MergeToFile(new IAnnotationsMerger[] { merger }, original, target, true));

            Assert.Equal(original, File.ReadAllBytes(target));
            // A failed merge leaves the ANNOTATIONS property in place.
            Assert.NotNull(PdfAnnotationsMerger.GetXfdfRoot(document));
        }

        private static InkingLayer[] InkLayers()
        {
            // One ink layer drawn on an A4-sized page, holding a 10 × 10 red PNG.
            var layer = new HotSpottingPage(Guid.NewGuid(), 1, 595, 842).CreateLayer<InkingLayer>();
            layer.Content = Fixture.Png(10, 10, Color.Red);
            return new[] { layer };
        }

        [Fact]
        public void InkLayersAreStoredAndMergedIntoTheSourceImage()
        {
            var document = Fixture.Document("*.png", Fixture.Png(595, 842, Color.White));
            var annotating = new Annotating();
            Assert.True(annotating.Save(document, InkLayers()));
            var layers = annotating.Load(document);
            Assert.Equal(10, new Bitmap(new MemoryStream(layers.Single().Content)).Width);

            Assert.True(annotating.UpdateRedline(layers, document));
            // The image is the same 595 × 842 size as the layer's page, so the layer lands
            // unscaled and pixel 5,5 turns red.
            Assert.Equal(Color.Red.ToArgb(), new Bitmap(document.DocumentFullPath()).GetPixel(5, 5).ToArgb());

            annotating.Delete(document);
            Assert.Null(annotating.Load(document));
        }

        [Fact]
        public void RedlineIsCreatedAsARelatedPdf()
        {
            var document = Fixture.Document("*.pdf", Fixture.Pdf(0, "Page text"));

            Assert.True(new Annotating().CreateRedline(InkLayers(), document));

            var redline = document.Documents.Single();
            Assert.Equal("Drawing Rev. #0", redline.Description);
            Assert.True(redline.IsSaved());
            // The redline is written under the environment's temp path with a .pdf name and
            // becomes the only related document.
            Assert.StartsWith(document.Environment.FileSystem.TempFilePath, redline.FullPath);
            Assert.EndsWith(".pdf", redline.FullPath);
            using (var pdf = Fixture.ReadPdf(redline.FullPath))
            {
                Assert.Single(pdf.GetPage(1).GetImages());
            }
        }

        [Fact]
        public void RedlineRefusesMissingLayersAndUnsupportedTypes()
        {
            // Console.Error is redirected to capture the messages; finally restores it even when
            // an assertion fails, so later tests do not write into this writer.
            var error = Console.Error;
            var log = new StringWriter();
            Console.SetError(log);
            try
            {
                // Null layers for create and for update, and a .docx source, must each be refused;
                // the log must hold all three codes.
                Assert.False(new Annotating().CreateRedline(null, Fixture.Document("*.pdf", Fixture.Pdf(0, "x"))));
                Assert.False(new Annotating().UpdateRedline(null, Fixture.Document("*.pdf", Fixture.Pdf(0, "x"))));
                Assert.False(new Annotating().CreateRedline(InkLayers(), Fixture.Document("*.docx", new byte[0])));
            }
            finally
            {
                Console.SetError(error);
            }
            Assert.Contains("ASSERTION 101000", log.ToString());
            Assert.Contains("ASSERTION 101001", log.ToString());
            Assert.Contains("WARNING 22007", log.ToString());
        }

        [Fact]
        public void PdfPagesAreFoundAddedAndRemoved()
        {
            // The empty file is overwritten below with two pages: 595 wide reading "First page"
            // and 842 wide reading "Hello World"; only the width is set.
            var document = Fixture.Document("*.pdf", new byte[0]);
            var pdf = new PdfSharp.Pdf.PdfDocument();
            foreach (var width in new[] { 595, 842 })
            {
                var page = pdf.AddPage();
                page.Width = XUnit.FromPoint(width);
                using (var graphics = XGraphics.FromPdfPage(page))
                {
                    graphics.DrawString(width == 842 ? "Hello World" : "First page", new XFont("Arial", 12), XBrushes.Black, 50, 50);
                }
            }
            var stream = new MemoryStream();
            pdf.Save(stream, false);
            File.WriteAllBytes(document.DocumentFullPath(), stream.ToArray());

            var wrapper = new DocumentWrapper.PdfDocument(document);
            // The search ignores case and pageNo counts from 1, so "Hello World" is reported on
            // page 2.
            Assert.True(wrapper.TextExists("hello", out int pageNo));
            Assert.Equal(2, pageNo);
            Assert.False(wrapper.TextExists("absent", out pageNo));
            // AddPage returns 2 here, and the saved file then has three pages, the new last one
            // 842 wide like the page before it.
            Assert.Equal(2, wrapper.AddPage());
            // There is no page 5, so nothing is removed and false comes back.
            Assert.False(wrapper.RemovePage(5));
            wrapper.SaveAndClose();

            using (var saved = Fixture.ReadPdf(document.LocalFullPath))
            {
                Assert.Equal(3, saved.NumberOfPages);
                Assert.Equal(842, saved.GetPage(3).Width, 1);
            }
            wrapper = new DocumentWrapper.PdfDocument(document);
            // RemovePage counts from 0: removing 0 drops "First page" and leaves "Hello" on page
            // 1, unlike TextExists' page number that counts from 1.
            Assert.True(wrapper.RemovePage(0));
            wrapper.SaveAndClose();
            using (var saved = Fixture.ReadPdf(document.LocalFullPath))
            {
                Assert.Equal(2, saved.NumberOfPages);
                Assert.Contains("Hello", saved.GetPage(1).Text);
            }
        }
    }
}
