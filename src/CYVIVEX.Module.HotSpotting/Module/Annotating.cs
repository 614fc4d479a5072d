/*
 * Burns ink annotation layers into a document's file, either overwriting that file or producing a
 * new related revision document. MergeAllLayers reads the file once and passes each layer in turn
 * through the PDF or image merger, each step working on the previous step's output. UpdateRedline
 * uploads the result back to the source path. CreateRedline creates a new document through a named
 * relation, uploads the result to a temp path and links the new document to the source. The layers
 * themselves are stored under the ANNOTATIONS content property through BaseHotSpotting.
 */
using System;
using System.Linq;
using System.IO;
using CYVIVEX.Content;
using System.Reflection;
using CYVIVEX.Kernel;
using CYVIVEX.Document;
using CYVIVEX.Module.Annotation;
using CYVIVEX.WinX.HotSpotting.Models;

namespace CYVIVEX.Module.HotSpotting.Module
{
    public class Annotating : BaseHotSpotting<InkingLayer>
    {
        public const string DATA_PROPERTY = "ANNOTATIONS";

        #region BaseHotspotting Override
        protected override string DataProperty
        {
            get { return DATA_PROPERTY; }
        }
        #endregion BaseHotspotting Override

        /// <summary>
        /// Returns true only when at least one layer merged; the source file at its own path is
        /// then replaced by the merged bytes.
        /// </summary>
        public bool UpdateRedline(InkingLayer[] annotations, DocumentClass sourcedoc)
        {
            bool success = false;

            // A null array is reported through ThrowAssertion with code 101001, and the call ends
            // with false.
            if (annotations == null)
            {
                CYVIVEXKernel.ThrowAssertion(MethodBase.GetCurrentMethod(), 101001, this);
                return false;
            }

            var type = AnnotatedDocument.GetAnnotationFileType(sourcedoc);

            if (type != AnnotationFileTypes.NotSupported)
            {
                byte[] mergedContent = null;
                string outputPath = null;

                var numLayers = MergeAllLayers(annotations, sourcedoc, out mergedContent, out outputPath);

                if (numLayers > 0 && mergedContent != null)
                {
                    using (var mem = new MemoryStream(mergedContent))
                    {
                        sourcedoc.Environment.FileSystem.UploadFromStream(outputPath, mem);

                    }
                    CYVIVEXKernel.LogDebugOutput(MethodBase.GetCurrentMethod(), 30068, string.Format("Successfully merged document {0}", outputPath), this);
                    success = true;
                }
            }
            return success;
        }

        public const string DEFAULT_REDLINE_RELATION = "REL_REDLINE";

        /// <summary>
        /// Returns false without logging when the source's meta class has no relation of the given
        /// name; an unsupported file type is logged as a warning instead.
        /// </summary>
        public bool CreateRedline(InkingLayer[] annotations, DocumentClass sourcedoc, string redlineRelationName = DEFAULT_REDLINE_RELATION)
        {
            bool success = false;

            if(annotations == null)
            {
                CYVIVEXKernel.ThrowAssertion(MethodBase.GetCurrentMethod(), 101000, this);
                return false;
            }

            var type = AnnotatedDocument.GetAnnotationFileType(sourcedoc);
            if (type != AnnotationFileTypes.NotSupported)
            {
                var redlineRelation = sourcedoc.MetaClass.AllRelations.FirstOrDefault(a => a.Name == redlineRelationName);
                if (redlineRelation != null)
                {

                    var docToCreate = redlineRelation.TargetTypeRight.CreateNewInstance(null, true) as DocumentClass;
                    // The revision number is the count of the source's existing related documents:
                    // with 2 of them, a source described as Plan gives "Plan Rev. #2".
                    var revisionNumber = sourcedoc.Documents.Count;
                    docToCreate.Description = string.Format("{0} Rev. #{1}", sourcedoc.Description, revisionNumber);
                    docToCreate.FileType = sourcedoc.FileType;

                    byte[] mergedContent = null;
                    string path = null;

                    var numLayers = MergeAllLayers(annotations, sourcedoc, out mergedContent, out path);

                    if (numLayers > 0 && mergedContent != null)
                    {
                        // The path is the temp folder, then the new ID, a dot, the revision and
                        // the original extension: ID 42, revision 2 and a .pdf source give
                        // TempFilePath followed by "42.2.pdf".
                        string fullPath = string.Format("{0}{1}.{2}{3}", sourcedoc.Environment.FileSystem.TempFilePath, docToCreate.ID, revisionNumber, Path.GetExtension(path));

                        using (var mem = new MemoryStream(mergedContent))
                        {
                            sourcedoc.Environment.FileSystem.UploadFromStream(fullPath, mem);

                        }

                        docToCreate.FullPath = fullPath;
                        docToCreate.IsLocalDoc = true;
                        docToCreate.Save();

                        CYVIVEXKernel.LogDebugOutput(MethodBase.GetCurrentMethod(), 30065, string.Format("Successfully saved new document {0}", fullPath), this);

                        sourcedoc.AddRelation(redlineRelation, docToCreate);

                        CYVIVEXKernel.LogDebugOutput(MethodBase.GetCurrentMethod(), 30066, string.Format("Added new document to {0} of {1}", redlineRelationName, sourcedoc.Description), this);

                        success = true;
                    }
                    else
                    {
                        // The instance created above is deleted again when no layer merged.
                        docToCreate.Delete();
                    }
                }
            }
            else
            {
                CYVIVEXKernel.LogWarning(MethodBase.GetCurrentMethod(), 22007, this, "The file type is currently not supported by this PlugIn!");
            }
            return success;
        }

        /// <summary>
        /// Returns the number of layers that produced output, and path receives the source file
        /// path. For types other than PDF and image nothing merges: the count is 0 and
        /// mergedContent holds the unchanged file bytes.
        /// </summary>
        public int MergeAllLayers(InkingLayer[] annotations, DocumentClass sourcedoc, out byte[] mergedContent, out string path)
        {
            int numLayers = 0;
            path = sourcedoc.DocumentFullPath();
            var type = AnnotatedDocument.GetAnnotationFileType(sourcedoc);
            var content = sourcedoc.Environment.FileSystem.ReadAllBytes(path);

            for (int i = 0; i < annotations.Length; i++)
            {
                byte[] modifiedContent = null;

                if (type == AnnotationFileTypes.PdfDocument)
                {
                    modifiedContent = PdfInikingLayerMerger.MergeLayerToPdf(annotations[i], content);
                }
                if (type == AnnotationFileTypes.Image)
                {
                    modifiedContent = ImageAnnotationMerger.MergeLayerToImage(annotations[i], content);
                }

                // A layer whose merger returns null is skipped, so content stays as it was and the
                // count does not rise; with three layers where the second fails, the result is 2.
                if (modifiedContent != null)
                {
                    content = modifiedContent;
                    numLayers++;
                    CYVIVEXKernel.LogDebugOutput(MethodBase.GetCurrentMethod(), 30067, "Successfully merged annotation layer", this);
                }
            }
            mergedContent = content;
            return numLayers;
        }
    }
}
