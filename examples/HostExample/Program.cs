// The host's part, as CYVIVEX plays it, and no more: an environment in a folder, the plug-in found through MEF
// in the built CYVIVEX.Module.HotSpotting.dll, initialized and its system definitions applied; then the
// annotations of an XFDF file written into a revision of a PDF or image document.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using CYVIVEX.Data;
using CYVIVEX.Document;
using CYVIVEX.HotSpotting;
using CYVIVEX.Injection;
using CYVIVEX.Kernel;
using CYVIVEX.Module.Annotation;

namespace HostExample
{
    /// <summary>
    /// Runs the host side from the command line, from start to finish. It creates an environment in
    /// a temp folder and loads the single plug-in export from the HotSpotting assembly beside the
    /// executable. It initializes that plug-in, applies its system definitions and prints the
    /// module's record. It then copies the input file into a new document instance, optionally
    /// stores the XFDF file in that instance, and has AnnotatedDocument write a revision. The exit
    /// code is 2 for bad usage, 1 when no revision is written and 0 on success.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: mono HostExample.exe FILE.pdf|FILE.png [ANNOTATIONS.xfdf]");
                return 2;
            }
            var environment = new CYVIVEXEnvironment(Path.Combine(Path.GetTempPath(), "cyvivex-host-example"), "de", "en");

            var catalog = new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "CYVIVEX.Module.HotSpotting.dll");
            // Single() throws unless the catalog yields exactly one ICyvivexPlugin export.
            var plugin = new CompositionContainer(catalog).GetExports<ICyvivexPlugin, IDictionary<string, object>>().Single();
            foreach (var entry in plugin.Metadata)
            {
                Console.WriteLine("{0}: {1}", entry.Key, entry.Value);
            }
            // The cast throws InvalidCastException if the exported plug-in does not also implement
            // ICyvivexModule.
            var module = (ICyvivexModule)plugin.Value;
            module.Initialize(environment);
            module.SystemDefinitionsProvider.Apply(environment);
            var record = environment.GetSystemMetaClass(SystemObjects.Module).GetOrCreateInstance(HotSpottingModule.ID);
            Console.WriteLine("Module record {0}: name {1}, namespace {2}, saved {3}", record.ID, record.Name, record.Namespace, record.IsSaved());
            Console.WriteLine("  de: {0}", record.GetInternationalDescription(0));
            Console.WriteLine("  en: {0}", record.GetInternationalDescription(1));

            var metaClass = new MetaClass(environment, "Document", "ANNOTATIONS", "HOTSPOTS");
            metaClass.AllRelations.Add(new Relationship("REL_REDLINE", metaClass));
            var document = (DocumentClass)metaClass.CreateNewInstance();
            document.Description = Path.GetFileNameWithoutExtension(args[0]);
            // For example, "Plan.PDF" gives the file type "*.pdf".
            document.FileType = "*" + Path.GetExtension(args[0]).ToLowerInvariant();
            // This File.Copy overload throws IOException if the target file already exists.
            File.Copy(args[0], document.DocumentFullPath());
            if (args.Length > 1)
            {
                // The XFDF bytes are stored as Base64 text in the ANNOTATIONS field.
                document.TrySetValue("ANNOTATIONS", Convert.ToBase64String(File.ReadAllBytes(args[1])));
            }

            bool written = new AnnotatedDocument(document).WriteAnnotationToRevisionDoc(true, out DocumentClass revision);
            Console.WriteLine("Revision written: {0}", written);
            // The revision can be null, so these lines use ?. to avoid a NullReferenceException.
            Console.WriteLine("Revision: {0}", revision?.Description);
            Console.WriteLine("Revision file: {0}", revision?.DocumentFullPath());
            module.Terminate();
            return written ? 0 : 1;
        }
    }
}
