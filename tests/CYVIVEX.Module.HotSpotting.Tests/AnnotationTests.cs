/*
 * Tests of the annotation mergers and the XFDF parser: writing every annotation kind back, reading
 * colour strings, picking a colour apart from existing inks, flattening XFDF into PDFs, leaving
 * content alone when there is nothing to merge, and scaling ink layers onto a PDF page or an
 * image. Each merger test calls the constructor (and ApplyModifiers where used), then SetContent,
 * then Merge. Results are checked by reopening the merged bytes with PdfPig or System.Drawing, or
 * by reading the annotation objects, which the tests expect Merge to change in place.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using CYVIVEX.Document;
using CYVIVEX.Module.Annotation;
using CYVIVEX.Module.HotSpotting.Module;
using CYVIVEX.WinX.HotSpotting;
using CYVIVEX.WinX.HotSpotting.Models;
using Xunit;
using static CYVIVEX.Module.HotSpotting.Module.CyvivexXfdfParser;

namespace CYVIVEX.Module.HotSpotting.Tests
{
    public class AnnotationTests
    {
        /// <summary>
        /// One annotation of each of the nine kinds, in the order the round-trip test expects them
        /// back; only the circle is on page 1, so the distinct-page check sees both 0 and 1.
        /// </summary>
        private const string AllKinds = @"<?xml version=""1.0"" encoding=""utf-8""?>
<xfdf xmlns=""http://ns.adobe.com/xfdf/"" xml:space=""preserve""><annots>
<square page=""0"" color=""#FF0000"" rect=""10,10,50,50"" /><circle page=""1"" color=""#00FF00"" rect=""20,20,60,60"" />
<line page=""0"" color=""#0000FF"" rect=""0,0,90,90"" start=""0,0"" end=""90,90"" /><freetext page=""0"" color=""#000000"" rect=""5,5,95,25""><defaultstyle>font:Helvetica 12pt</defaultstyle></freetext>
<ink page=""0"" color=""#123456"" rect=""0,0,40,40""><inklist><gesture>0,0;20,40;40,0</gesture></inklist></ink><highlight page=""0"" color=""#FFFF00"" rect=""0,0,30,10"" coords=""0,10,30,10,0,0,30,0"" />
<underline page=""0"" color=""#00FFFF"" rect=""0,0,30,10"" coords=""0,10,30,10,0,0,30,0"" /><strikeout page=""0"" color=""#FF00FF"" rect=""0,0,30,10"" coords=""0,10,30,10,0,0,30,0"" />
<stamp page=""0"" color=""#FF0000"" rect=""60,60,90,90"" subject=""Approved"" /></annots></xfdf>";

        private static XfdfRoot Parse(string xfdf)
        {
            return new CyvivexXfdfParser().DeSerialize(Encoding.UTF8.GetBytes(xfdf));
        }

        [Fact]
        public void XfdfRoundTripsAllNineKinds()
        {
            var parser = new CyvivexXfdfParser();
            var root = Parse(AllKinds);
            var stream = new MemoryStream();
            parser.Serialize(stream, root);
            var again = parser.DeSerialize(stream.ToArray());

            var kinds = new[] { typeof(Square), typeof(Circle), typeof(Line), typeof(FreeText), typeof(Ink), typeof(Highlight), typeof(Underline), typeof(Strikeout), typeof(Stamp) };
            Assert.Equal(kinds, again.Annotations.AllAnnotations.Select(a => a.GetType()));
            // The two lists hold instances from two separate parses, so this passes only if the
            // annotation models compare by value.
            Assert.Equal(root.Annotations.AllAnnotations, again.Annotations.AllAnnotations);
            Assert.Equal(new[] { 0, 1 }, again.Annotations.AllAnnotations.Select(a => a.Page).Distinct());
            Assert.Equal("10,10,50,50", again.Annotations.Squares.Single().Rect);
            Assert.Equal("#123456", again.Annotations.Inks.Single().Color);
            Assert.Equal("0,0;20,40;40,0", again.Annotations.Inks.Single().InkList.Gesture.Single());
            Assert.Equal("0,10,30,10,0,0,30,0", again.Annotations.Strikeouts.Single().Coords);
        }

        [Fact]
        public void ColoursAreReadAndKeptApart()
        {
            // The eight-digit form is read alpha first: 0x80 alpha, then 0x10 red, 0x20 green and
            // 0x30 blue.
            Assert.Equal(Color.FromArgb(0x80, 0x10, 0x20, 0x30), ToColor("#80102030"));
            Assert.Equal(Color.Red, ToColor("garbage"));
            Assert.Equal(Color.Red, ToColor(null));

            // Existing inks at grey 100,100,100 and with red at 101 and 99, so the requested
            // colour and its nearest neighbours are all taken.
            var inks = new[] { new Ink { Color = "#FF646464" }, new Ink { Color = "#FF656464" }, new Ink { Color = "#FF636464" } };
            var color = GetSimilarButUniqueColor(inks, "#FF646464");
            // No existing ink may be within 2 of the result on all three channels at once;
            // 100,103,100, for example, passes because green differs by 3 from each.
            Assert.DoesNotContain(inks.Select(i => ToColor(i.Color)), c => Math.Abs(c.R - color.R) < 3 && Math.Abs(c.G - color.G) < 3 && Math.Abs(c.B - color.B) < 3);
            // The result must still be near the request: its summed channel distance from
            // 100,100,100 is at most 5.
            Assert.True(Math.Abs(color.R - 100) + Math.Abs(color.G - 100) + Math.Abs(color.B - 100) <= 5);
            Assert.Equal(Color.FromArgb(255, 100, 100, 100), GetSimilarButUniqueColor(new Ink[0], "#FF646464"));
        }

        [Fact]
        public void XfdfIsFlattenedIntoARotatedPdfAfterTheBuiltInModifiers()
        {
            // The file is left empty because the merger gets its PDF through SetContent; the XFDF
            // comes from the ANNOTATIONS property.
            var document = Fixture.Document("*.pdf", new byte[0], Fixture.Xfdf);
            var root = PdfAnnotationsMerger.GetXfdfRoot(document);
            var merger = new PdfAnnotationsMerger(root);
            merger.SetContent(Fixture.Pdf(90, "Page text"));

            using (var pdf = UglyToad.PdfPig.PdfDocument.Open(merger.Merge()))
            {
                // No annotation objects remain, yet the free text's words are in the page text, so
                // the annotations were drawn into the content.
                Assert.Empty(pdf.GetPage(1).GetAnnotations());
                Assert.Contains("Hello", pdf.GetPage(1).Text);
            }
            // The built-in modifiers are expected to empty the line's contents, swap Helvetica
            // 14pt for Calibri at the same size while keeping the colour, and widen the one-value
            // fringe to four values.
            Assert.Equal("", root.Annotations.Lines.Single().Content);
            var freeText = root.Annotations.FreeTexts.Single();
            Assert.Equal("font:Calibri 14pt;color:#00AA00", freeText.DefaultStyle);
            Assert.Equal("0,0,0,0", freeText.Fringe);
            // On this page rotated by 90 the right edge moves from 110 to 118, widening the box by
            // 8.
            Assert.Equal("100,650,118,700", freeText.Rect);

            // Replace needs the exact rect text in Fixture.Xfdf; if that text changes, nothing is
            // replaced. Here the fourth value, 690, lies below the second, 700, and is expected to
            // move down by 8 to 682.
            var low = Parse(Fixture.Xfdf.Replace("100,650,110,700", "100,700,140,690"));
            merger = new PdfAnnotationsMerger(low);
            merger.SetContent(Fixture.Pdf(90, "Page text"));
            Assert.NotNull(merger.Merge());
            Assert.Equal("100,700,140,682", low.Annotations.FreeTexts.Single().Rect);
        }

        [Fact]
        public void ChineseSupportSetsSinoTypeAtItsSizeAndUnrotatedRectsStay()
        {
            // Adds a style-less free text after the fixture's one, so First and Last below tell
            // them apart.
            var root = Parse(Fixture.Xfdf.Replace("</annots>", @"<freetext page=""0"" rect=""10,10,90,30""><contents>No style</contents></freetext></annots>"));
            var merger = new PdfAnnotationsMerger(root, true);
            merger.SetContent(Fixture.Pdf(0, "Page text"));
            Assert.NotNull(merger.Merge());
            // The font becomes SinoTypeSongLight and 14pt becomes 12.74pt, which is 14 × 0.91; the
            // colour is kept.
            Assert.Equal("font:SinoTypeSongLight 12.74pt;color:#00AA00", root.Annotations.FreeTexts.First().DefaultStyle);
            // The page rotation is 0 here, so the rect is left as it was.
            Assert.Equal("100,650,110,700", root.Annotations.FreeTexts.First().Rect);
            Assert.Null(root.Annotations.FreeTexts.Last().DefaultStyle);
        }

        [Fact]
        public void CustomModifiersRecolourTheirKindOnly()
        {
            // The green square goes before the ink, so Squares lists the fixture's red square
            // first and this one second.
            var root = Parse(Fixture.Xfdf.Replace("<ink ", @"<square page=""0"" color=""#00FF00"" rect=""0,0,9,9"" /><ink "));
            var merger = new PdfAnnotationsMerger(root);
            merger.ApplyModifiers(new IAnnotationModifier[] { new ChangeColorModifier<Square>("#FF0000", "#0000FF"), new ChangeColorModifier<FreeText>("#FFFFFF") });
            merger.SetContent(Fixture.Pdf(0, "Page text"));
            Assert.NotNull(merger.Merge());

            // Only the red square matches the Square modifier's first colour and turns blue; the
            // green square and the green ink keep their colours, and the free text's colour
            // becomes white alongside the Calibri swap.
            Assert.Equal(new[] { "#0000FF", "#00FF00" }, root.Annotations.Squares.Select(s => s.Color));
            Assert.Equal("#00FF00", root.Annotations.Inks.Single().Color);
            Assert.Equal("font:Calibri 14pt;color:#FFFFFF", root.Annotations.FreeTexts.Single().DefaultStyle);
        }

        [Fact]
        public void DocumentWithoutAnnotationsLeavesTheContent()
        {
            var document = Fixture.Document("*.pdf", new byte[0]);
            // Without an ANNOTATIONS value there is no root, and a merger on a null root hands
            // back the very array it was given.
            Assert.Null(PdfAnnotationsMerger.GetXfdfRoot(document));
            var merger = new PdfAnnotationsMerger(null);
            var content = Fixture.Pdf(0, "Page text");
            merger.SetContent(content);
            Assert.Same(content, merger.Merge());

            merger = new PdfAnnotationsMerger(Parse(@"<xfdf xmlns=""http://ns.adobe.com/xfdf/""><annots /></xfdf>"));
            merger.SetContent(content);
            Assert.Same(content, merger.Merge());
        }

        private static InkingLayer Ink(double targetWidth, double targetHeight, double x, double y, byte[] content)
        {
            // The page size given here is what the scaling tests below measure the layer's
            // position and size against.
            var layer = new HotSpottingPage(Guid.NewGuid(), 1, targetWidth, targetHeight).CreateLayer<InkingLayer>();
            layer.X = x;
            layer.Y = y;
            layer.Content = content;
            return layer;
        }

        [Fact]
        public void InkLayerIsScaledOntoItsPdfPage()
        {
            // The target is twice A4 (1190 × 1684), so all is halved: the 40 × 20 image at 200,100
            // lands at left 100 and top 842 − 50 (PDF y counts from the bottom), 20 wide and 10
            // high.
            var merged = PdfInikingLayerMerger.MergeLayerToPdf(Ink(2 * 595, 2 * 842, 200, 100, Fixture.Png(40, 20, Color.Red)), Fixture.Pdf(0, "Page text"));

            using (var pdf = UglyToad.PdfPig.PdfDocument.Open(merged))
            {
                var image = pdf.GetPage(1).GetImages().Single();
                Assert.Equal(100, image.Bounds.Left, 1);
                Assert.Equal(842 - 50, image.Bounds.Top, 1);
                Assert.Equal(20, image.Bounds.Width, 1);
                Assert.Equal(10, image.Bounds.Height, 1);
            }
        }

        [Fact]
        public void InkLayersAreScaledOntoAnImage()
        {
            var image = Fixture.Png(100, 100, Color.White);
            // The first layer's 200 × 200 target halves it on the 100 × 100 image: 20 × 20 red at
            // 100,100 becomes 10 × 10 at 50,50, covering 55,55. The second target equals the
            // image, so blue stays at 0,0 over 5,5; 45,45 stays white.
            var merger = new ImageAnnotationMerger(new[] { Ink(200, 200, 100, 100, Fixture.Png(20, 20, Color.Red)), Ink(100, 100, 0, 0, Fixture.Png(10, 10, Color.Blue)) });
            merger.SetContent(image);

            var result = new Bitmap(new MemoryStream(merger.Merge()));
            Assert.Equal(Color.Blue.ToArgb(), result.GetPixel(5, 5).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), result.GetPixel(55, 55).ToArgb());
            Assert.Equal(Color.White.ToArgb(), result.GetPixel(45, 45).ToArgb());

            // One layer with null content makes the whole Merge return null, even with a valid
            // layer before it.
            var failing = new ImageAnnotationMerger(new[] { Ink(100, 100, 0, 0, Fixture.Png(10, 10, Color.Blue)), Ink(100, 100, 0, 0, null) });
            failing.SetContent(image);
            Assert.Null(failing.Merge());
        }
    }
}
