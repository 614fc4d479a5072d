/*
 * Tests of hotspot layers: storing them on a document through Module.HotSpotting, editing them on
 * a HotSpottingPage, saving and loading a layer through its Content, the service's templates, and
 * drawing thumbnails onto PDF pages with and without colour modifiers. Layer and Spot build the
 * inputs, each spot getting a fresh UID, and results are checked through loaded layers, PdfPig or
 * System.Drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using CYVIVEX.Module.Annotation;
using CYVIVEX.WinX.HotSpotting;
using CYVIVEX.WinX.HotSpotting.Common;
using CYVIVEX.WinX.HotSpotting.Models;
using CYVIVEX.WinX.HotSpotting.Services;
using Xunit;

namespace CYVIVEX.Module.HotSpotting.Tests
{
    public class HotSpotTests
    {
        private static HotSpottingLayer Layer(int page, params IHotSpot[] hotSpots)
        {
            var layer = new HotSpottingPage(Guid.NewGuid(), page, 595, 842).CreateLayer<HotSpottingLayer>();
            foreach (var hotSpot in hotSpots)
            {
                hotSpot.UID = Guid.NewGuid();
                layer.AddHotSpot(hotSpot);
            }
            return layer;
        }

        private static T Spot<T>(string label, double x, double y, byte[] thumbnail = null) where T : IHotSpot
        {
            // The argument is wrapped in an array so Activator passes one null to the constructor;
            // a bare null would be taken as no arguments at all.
            var hotSpot = (T)Activator.CreateInstance(typeof(T), new object[] { null });
            hotSpot.Label = label;
            hotSpot.X = x;
            hotSpot.Y = y;
            hotSpot.Thumbnail = thumbnail;
            return hotSpot;
        }

        [Fact]
        public void LayersRoundTripThroughTheDocument()
        {
            var document = Fixture.Document("*.pdf", Fixture.Pdf(0, "one"));
            var link = Spot<LinkHotSpot>("link", 10, 20);
            link.Value = "target";
            var layers = new[] { Layer(1, link, Spot<InputSpot>("input", 30, 40), Spot<SignatureSpot>("signature", 50, 60)) };
            var store = new Module.HotSpotting();

            // Save then Load must keep order, types, labels, positions and the link's value, and
            // point each loaded hotspot's Layer at the loaded layer.
            Assert.True(store.Save(document, layers));
            var loaded = store.Load(document).Single();

            Assert.Equal(new[] { typeof(LinkHotSpot), typeof(InputSpot), typeof(SignatureSpot) }, loaded.HotSpots.Select(h => h.GetType()));
            Assert.Equal(new[] { "link", "input", "signature" }, loaded.HotSpots.Select(h => h.Label));
            Assert.Equal(new[] { 10.0, 30, 50 }, loaded.HotSpots.Select(h => h.X));
            Assert.Equal(new[] { 20.0, 40, 60 }, loaded.HotSpots.Select(h => h.Y));
            Assert.Equal("target", ((LinkHotSpot)loaded.HotSpots.First()).Value);
            Assert.All(loaded.HotSpots, h => Assert.Same(loaded, h.Layer));

            // After Delete, Load gives null rather than an empty list.
            store.Delete(document);
            Assert.Null(store.Load(document));
        }

        [Fact]
        public void StoreRefusesClassesWithoutHotspotsAndUnreadableData()
        {
            var environment = Fixture.Environment();
            // A class with ANNOTATIONS but no HOTSPOTS property, so there is nowhere to save.
            var document = (CYVIVEX.Document.DocumentClass)new CYVIVEX.Kernel.MetaClass(environment, "Plain", "ANNOTATIONS").CreateNewInstance();
            Assert.False(new Module.HotSpotting().Save(document, new[] { Layer(1) }));

            var garbled = Fixture.Document("*.pdf", new byte[0]);
            // Bytes that are not a stored layer make Load return null rather than throw.
            garbled.TrySetValue("HOTSPOTS", Convert.ToBase64String(new byte[] { 60, 1, 2 }));
            Assert.Null(new Module.HotSpotting().Load(garbled));
        }

        [Fact]
        public void LayerIsEditedOnAViewerPage()
        {
            var page = new HotSpottingPage(Guid.NewGuid(), 1, 595, 842);
            var layer = page.CreateLayer<HotSpottingLayer>();
            Assert.Contains(layer, page.Layers);
            var link = Spot<LinkHotSpot>("link", 0, 0);

            Assert.True(layer.AddHotSpot(link));
            Assert.False(layer.AddHotSpot(link));
            // A link added to a layer takes the page's ParentID as its value and the layer as its
            // owner; a second add of the same hotspot is refused.
            Assert.Equal(page.ParentID, link.Value);
            Assert.Same(layer, link.Layer);

            var id = Guid.NewGuid();
            var input = layer.CreateHotSpot<InputSpot>(id);
            Assert.Equal(id, input.ID);
            Assert.NotEqual(Guid.Empty, input.UID);
            // The page finds the hotspot by the ID given to CreateHotSpot, not by its UID.
            Assert.True(page.NavigateToHotSpot(id));
            Assert.True(input.IsSelected);

            var started = new List<IEditable>();
            foreach (var hotSpot in layer.HotSpots)
            {
                // started.Add is the handler, so each hotspot entering edit mode adds itself to
                // the list.
                hotSpot.EditingStarted += started.Add;
            }
            // Turning placing on sets EditMode on every hotspot and raises EditingStarted once for
            // each, in layer order.
            layer.PlacingActive = true;
            Assert.All(layer.HotSpots, h => Assert.True(h.EditMode));
            Assert.Equal(layer.HotSpots, started.Cast<IHotSpot>());

            IValueHotSpotChangedEventArgs change = null;
            link.ValueChanged += (sender, e) => change = e;
            link.Value = "new";
            // The old value is the ParentID the link took when it was added.
            Assert.Equal(page.ParentID, change.OldValue);
            Assert.Equal("new", change.NewValue);

            // A clone gets a new UID, no layer and, as the unchanged list below shows, none of the
            // original's EditingStarted handlers.
            var clone = link.Clone();
            Assert.NotEqual(link.UID, clone.UID);
            Assert.Null(clone.Layer);
            clone.EditMode = true;
            Assert.Equal(layer.HotSpots, started.Cast<IHotSpot>());

            layer.RemoveAll<LinkHotSpot>();
            Assert.Equal(new IHotSpot[] { input }, layer.HotSpots);
            layer.RemoveHotSpot(input);
            Assert.Empty(layer.HotSpots);
        }

        [Fact]
        public void LayerSavesAndLoadsThroughContent()
        {
            var layer = Layer(1, Spot<InputSpot>("input", 1, 2));
            // Without a SaveRequested handler nothing fills Content, and Save reports false.
            Assert.False(layer.Save());
            layer.SaveRequested += (sender, e) => layer.Content = new byte[0];
            Assert.True(layer.Save());

            var copy = new HotSpottingPage(Guid.NewGuid(), 1, 595, 842).CreateLayer<HotSpottingLayer>();
            copy.Content = layer.Content;
            // Loading twice must not add the hotspot twice, and the loaded one must equal an
            // original by value, since the HashSet lookup uses Equals and GetHashCode across
            // separate instances.
            Assert.True(copy.Load());
            Assert.True(copy.Load());
            Assert.Equal("input", copy.HotSpots.Single().Label);
            Assert.Contains(copy.HotSpots.Single(), new HashSet<IHotSpot>(layer.HotSpots));
            Assert.True(copy.Save());
            var length = copy.Content.Length;
            // A second Save gives content of the same length, so saving does not pile up data.
            Assert.True(copy.Save());
            Assert.Equal(length, copy.Content.Length);
        }

        [Fact]
        public void ServiceOffersTheLinkTemplates()
        {
            var templates = HotSpottingService.Instance.CreateableHotSpots;
            Assert.Equal(new[] { HotSpotShape.Angular, HotSpotShape.Round }, templates.Select(t => t.Shape).ToArray());
            Assert.All(templates, t => Assert.IsType<LinkHotSpot>(t));
        }

        [Fact]
        public void ThumbnailsAreDrawnOnTheirPages()
        {
            var document = Fixture.Document("*.pdf", Fixture.Pdf(0, "one", "two"));
            var thumbnail = Fixture.Png(20, 20, Color.Red);
            // Layers for pages 2 and 3 on two-page content; page numbers count from 1, so the
            // first lands on the second PDF page, and only pages 1 and 2 are checked.
            new Module.HotSpotting().Save(document, new[] { Layer(2, Spot<InputSpot>("a", 96, 96, thumbnail)), Layer(3, Spot<InputSpot>("b", 0, 0, thumbnail)) });
            var merger = HotSpotThumbnailMerger.Instance(document);
            merger.SetContent(Fixture.Pdf(0, "one", "two"));
            // At 96 DPI a pixel is 72/96 of a point, so the spot at 96,96 lands 72 points from the
            // left, its top at 842 − 72.
            merger.SetDPI(96);

            using (var pdf = UglyToad.PdfPig.PdfDocument.Open(merger.Merge()))
            {
                Assert.Empty(pdf.GetPage(1).GetImages());
                var image = pdf.GetPage(2).GetImages().Single();
                Assert.Equal(72, image.Bounds.Left, 1);
                Assert.Equal(842 - 72, image.Bounds.Top, 1);
            }

            var bare = Fixture.Document("*.pdf", new byte[0]);
            var none = HotSpotThumbnailMerger.Instance(bare);
            none.SetContent(Fixture.Pdf(0, "one"));
            // With no HOTSPOTS value there is nothing to draw, and Merge returns null.
            Assert.Null(none.Merge());
        }

        [Fact]
        public void ColorModifierRecoloursThumbnailsWithinTolerance()
        {
            var bitmap = new Bitmap(3, 1);
            // Pure red, a near red (off by 15, 15 and 10) and a darker red (off by 55 on red); the
            // modifier maps red to blue.
            bitmap.SetPixel(0, 0, Color.FromArgb(255, 0, 0));
            bitmap.SetPixel(1, 0, Color.FromArgb(240, 15, 10));
            bitmap.SetPixel(2, 0, Color.FromArgb(200, 0, 0));
            var stream = new MemoryStream();
            bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            var spot = Spot<InputSpot>("a", 0, 0, stream.ToArray());
            var merger = new HotSpotThumbnailMerger(new[] { Layer(1, spot) });
            merger.ApplyModifiers(new[] { new HotSpotColorModifier(Color.Red.ToArgb(), Color.Blue.ToArgb()) });
            merger.SetContent(Fixture.Pdf(0, "one"));

            Assert.NotNull(merger.Merge());

            // Merge writes the recoloured image back into the spot's Thumbnail, which is read
            // here.
            var result = new Bitmap(new MemoryStream(spot.Thumbnail));
            Assert.Equal(Color.Blue.ToArgb(), result.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), result.GetPixel(1, 0).ToArgb());
            // The near red lies within the tolerance and turns blue; the darker red lies outside
            // it and stays.
            Assert.Equal(Color.FromArgb(200, 0, 0).ToArgb(), result.GetPixel(2, 0).ToArgb());
        }

        [Fact]
        public void HostMergesThumbnailsIntoTheSourceFile()
        {
            var document = Fixture.Document("*.pdf", Fixture.Pdf(0, "one"));
            new Module.HotSpotting().Save(document, new[] { Layer(1, Spot<InputSpot>("a", 10, 10, Fixture.Png(20, 20, Color.Red))) });

            // Merged into the source file itself; with clearHotSpotProperty true the stored
            // hotspots are gone afterwards.
            Assert.True(new AnnotatedDocument(document).MergeToSourceDoc(new IAnnotationsMerger[] { HotSpotThumbnailMerger.Instance(document) }, clearHotSpotProperty: true));

            using (var pdf = Fixture.ReadPdf(document.DocumentFullPath()))
            {
                Assert.Single(pdf.GetPage(1).GetImages());
            }
            Assert.Null(new Module.HotSpotting().Load(document));
        }
    }
}
