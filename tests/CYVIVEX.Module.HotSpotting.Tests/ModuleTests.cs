/*
 * Tests load the HotSpotting plugin through MEF from the test's base directory and check its
 * metadata, its initialize and terminate state, and the saved module record its system definitions
 * create. They also check that XFDF annotations are burned into a PDF, and that an unsupported
 * file type is left unchanged. Each test builds its own environment or document through Fixture.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using CYVIVEX.Data;
using CYVIVEX.HotSpotting;
using CYVIVEX.Injection;
using CYVIVEX.Module.Annotation;
using Xunit;

namespace CYVIVEX.Module.HotSpotting.Tests
{
    public class ModuleTests
    {
        [Fact]
        public void HostFindsInitializesAndAppliesTheModule()
        {
            var environment = Fixture.Environment();
            var catalog = new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "CYVIVEX.Module.HotSpotting.dll");
            // Single() fails the test if the DLL exports no plugin or more than one.
            var export = new CompositionContainer(catalog).GetExports<ICyvivexPlugin, IDictionary<string, object>>().Single();
            Assert.Equal("70CEE406-1B36-4253-AA0F-A2C0CCCF8586", export.Metadata["ID"]);
            Assert.Equal("CYVIVEX HotSpotting", export.Metadata["Name"]);
            var module = (ICyvivexModule)export.Value;

            // The null call is checked first, so it must throw without marking the module
            // initialized.
            Assert.Throws<ArgumentNullException>(() => module.Initialize(null));
            Assert.False(module.Initialized());
            module.Initialize(environment);
            Assert.True(module.Initialized());

            // Definitions are applied to the same environment that was just initialized.
            module.SystemDefinitionsProvider.Apply(environment);
            var record = environment.GetSystemMetaClass(SystemObjects.Module).GetOrCreateInstance(HotSpottingModule.ID);
            Assert.Equal("HotSpotting", record.Name);
            Assert.Equal("HotSpotting", record.Namespace);
            Assert.Equal("CYVIVEX HotSpotting Module. (C) Fentalin GmbH", record.GetInternationalDescription(0));
            Assert.Equal("CYVIVEX HotSpotting Module. (C) Fentalin GmbH", record.GetInternationalDescription(1));
            Assert.True(record.IsSaved());

            module.Terminate();
            Assert.False(module.Initialized());
        }

        [Fact]
        public void XfdfAnnotationsAreWrittenIntoTheSourcePdf()
        {
            var document = Fixture.Document("*.pdf", Fixture.Pdf(0, "Page text"), Fixture.Xfdf);

            Assert.True(new AnnotatedDocument(document).WriteAnnotationToSourceDoc(true));

            using (var pdf = Fixture.ReadPdf(document.DocumentFullPath()))
            {
                var page = pdf.GetPage(1);
                // No annotations may remain on the page, yet their text must now be part of the
                // page text. Newlines are turned into spaces before the search.
                Assert.Empty(page.GetAnnotations());
                Assert.Contains("Hello annotated world", page.Text.Replace("\n", " "));
            }
            // After writing, the document's ANNOTATIONS value must be gone and its thumbnail
            // refreshed exactly once.
            document.TryGetValue("ANNOTATIONS", out string annotations);
            Assert.Null(annotations);
            Assert.Equal(1, document.ThumbnailUpdates);
        }

        [Fact]
        public void UnsupportedFileTypeIsLeftAlone()
        {
            byte[] content = { 1, 2, 3 };
            var document = Fixture.Document("*.docx", content, Fixture.Xfdf);

            Assert.False(new AnnotatedDocument(document).WriteAnnotationToSourceDoc(true));

            // Byte equality shows the failed write left the file unchanged.
            Assert.Equal(content, File.ReadAllBytes(document.DocumentFullPath()));
            Assert.Equal(AnnotationFileTypes.NotSupported, AnnotatedDocument.GetAnnotationFileType(document));
        }
    }
}
