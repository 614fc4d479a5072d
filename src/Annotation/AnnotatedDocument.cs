/*
 * Burns annotations stored on a CYVIVEX document into its file content, either back into the
 * source file or into a new revision document linked through a redline relation. The file type
 * picks the merger: image files get ImageAnnotationMerger when inking layers exist, and PDFs get
 * an inking-layer merger or an XFDF-based PdfAnnotationsMerger carrying any registered modifiers
 * and the Chinese font flag. MergeToFile runs the mergers as a chain and writes the result through
 * the environment file system. DocumentStream carries source content fetched by
 * CopyDocumentContentToRevision to the next WriteAnnotationToDestination call, which reads it once
 * and disposes it.
 */
namespace CYVIVEX.Module.Annotation {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using HotSpotting.Module;
    using CYVIVEX.Document;
    using CYVIVEX.Kernel;
    using CYVIVEX.WinX.HotSpotting.Models;

    public class AnnotatedDocument {

        /// <summary>
        /// When this is null or empty, GetRedlineRelationName falls back to
        /// Annotating.DEFAULT_REDLINE_RELATION.
        /// </summary>
        private string m_redlineRelationName = null;
        /// <summary>
        /// Filled by ApplyModifiers and applied only when a PdfAnnotationsMerger is created, so
        /// modifiers must be registered before a write call.
        /// </summary>
        private List<IAnnotationModifier> m_customModifiers = null;
        /// <summary>
        /// Passed into PdfAnnotationsMerger when it is created; it has no effect on image or
        /// inking-layer merging.
        /// </summary>
        private bool m_supportChineseCharacterSet = false;
        public DocumentClass CyvivexDocument { get; private set; }
        /// <summary>
        /// Set only when CopyDocumentContentToRevision had to fetch a stream; it holds source
        /// content for one write and is disposed and cleared once read.
        /// </summary>
        protected Stream DocumentStream { get; set; }
        private object lockObj = new object();

        public AnnotatedDocument(DocumentClass sourceDoc) {
            CyvivexDocument = sourceDoc ?? throw new ArgumentNullException("sourceDoc");
        }

        public virtual bool WriteAnnotationToSourceDoc(bool clearAnnotationProperty) {
            return WriteAnnotationToDestination(clearAnnotationProperty, CyvivexDocument.DocumentFullPath());
        }

        /// <summary>
        /// Returns false for an empty destination, an unsupported file type, or any exception,
        /// which is logged with 100004.
        /// </summary>
        private bool WriteAnnotationToDestination(bool clearAnnotationProperty, string destinationFile) {
            if (!string.IsNullOrEmpty(destinationFile)) {
                try {
                    IAnnotationsMerger merger = CreateAnnotationsMergerInstance(CyvivexDocument);
                    if (merger != null) {

                        // Without a cached stream the content is read from the source document's
                        // file, not from destinationFile.
                        if (DocumentStream == null)
                            return MergeToFile(new[] { merger }, destinationFile, clearAnnotationProperty);

                        byte[] content = null;
                        using (MemoryStream ms = new MemoryStream()) {
                            DocumentStream.CopyTo(ms);
                            content = ms.ToArray();
                        }
                        // The stream is used once; clearing it keeps a later call from reusing a
                        // stream that has already been read to its end.
                        DocumentStream.Dispose();
                        DocumentStream = null;
                        return MergeToFile(new[] { merger }, content, destinationFile, clearAnnotationProperty);
                    }
                }
                catch (Exception e) {
                    CYVIVEXKernel.LogException(100004, this, e);
                }
            }
            return false;
        }

        /// <summary>
        /// Annotating.Load returns null when the document has no inking layer data, and that null
        /// selects the XFDF path for PDFs.
        /// </summary>
        private bool UsesInkingLayerAnnotationFormat(DocumentClass document, out InkingLayer[] annotations) {
            //Check if a "InkingLayer"-Annotation exists
            annotations = new Annotating().Load(document);
            return annotations != null;
        }

        /// <summary>
        /// Returns null for NotSupported file types and for images without inking layers;
        /// WriteAnnotationToDestination then returns false.
        /// </summary>
        protected virtual IAnnotationsMerger CreateAnnotationsMergerInstance(DocumentClass document) {

            IAnnotationsMerger merger = null;
            AnnotationFileTypes contentType = GetAnnotationFileType(document);
            InkingLayer[] annotations;
            //If valid InkingLayer-Annotation exists create ImageAnnotationMerger
            if (contentType == AnnotationFileTypes.Image) {
                if (UsesInkingLayerAnnotationFormat(document, out annotations)) {
                    merger = new ImageAnnotationMerger(annotations);
                }
            }
            if (contentType == AnnotationFileTypes.PdfDocument) {
                if (UsesInkingLayerAnnotationFormat(document, out annotations)) {
                    merger = new PdfInikingLayerMerger(annotations);
                }
                else {
                    // Modifiers are applied here at creation, so modifiers registered afterwards
                    // do not affect this merger.
                    merger = new PdfAnnotationsMerger(PdfAnnotationsMerger.GetXfdfRoot(document), m_supportChineseCharacterSet);
                    if (m_customModifiers != null) {
                        (merger as PdfAnnotationsMerger).ApplyModifiers(m_customModifiers);
                    }
                }
            }
            return merger;
        }

        
        /// <summary>
        /// Each call adds to the list rather than replacing it, and a null argument is ignored.
        /// </summary>
        public void ApplyModifiers(IEnumerable<IAnnotationModifier> modifiers) {
            lock (lockObj) {
                if (modifiers != null) {
                    if (m_customModifiers == null) {
                        m_customModifiers = new List<IAnnotationModifier>();
                    }
                    m_customModifiers.AddRange(modifiers);
                }
            }
        }

        public void SupportChineseCharacterSet(bool value = true) {
            m_supportChineseCharacterSet = value;
        }

      
        /// <summary>
        /// Reads the source file's current bytes and writes the merged result back to the same
        /// path.
        /// </summary>
        public virtual bool MergeToSourceDoc(IAnnotationsMerger[] mergers, bool clearAnnotationProperty = false, bool clearHotSpotProperty = false) {
            return MergeToFile(mergers, BaseMerger.GetDocumentContent(CyvivexDocument), CyvivexDocument.DocumentFullPath(), clearAnnotationProperty, clearHotSpotProperty);
        }
        

        public virtual bool MergeToRevisionDoc(IAnnotationsMerger[] mergers, out DocumentClass revision, bool clearAnnotationProperty = false, bool clearHotSpotProperty = false) {
            revision = CreateRevision();
            if (revision != null) {
                CopyDocumentContentToRevision(revision);
                // This path reads the revision's own file, so a stream cached by the copy step is
                // dropped unread.
                DocumentStream?.Dispose();
                DocumentStream = null;
                // Property clearing and the thumbnail refresh in MergeToFile act on the source
                // document, not on the revision.
                return MergeToFile(mergers, BaseMerger.GetDocumentContent(revision), revision.DocumentFullPath(), clearAnnotationProperty, clearHotSpotProperty);
            }
            return false;
        }

        public virtual bool MergeToFile(IAnnotationsMerger[] mergers, string targetFileName, bool clearAnnotationProperty = false, bool clearHotSpotProperty = false) {
            return MergeToFile(mergers, BaseMerger.GetDocumentContent(CyvivexDocument), targetFileName, clearAnnotationProperty, clearHotSpotProperty);
        }

        /// <summary>
        /// A null mergers array throws before the try block; any other exception, including one
        /// caused by a null pdfContent, is logged with 6131 and returns false.
        /// </summary>
        public virtual bool MergeToFile(IAnnotationsMerger[] mergers, byte[] pdfContent, string targetFileName, bool clearAnnotationProperty = false, bool clearHotSpotProperty = false) {

            bool hasError = false;
            if (mergers == null) {
                throw new ArgumentNullException("Mergers must not be null");
            }
            try {
                // The working copy leaves the caller's array untouched and is what gets restored
                // when a merger fails.
                byte[] content = new byte[pdfContent.Length];
                pdfContent.CopyTo(content, 0);
                foreach (var merger in mergers) {
                    // Each merger receives the previous merger's output, so the order of the array
                    // matters.
                    merger.SetContent(content);
                    content = merger.Merge();
                    // On a null result the unmodified copy is written instead, so the target still
                    // receives the original bytes. Example: with mergers A and B where B fails,
                    // the file gets the original content, the properties are kept and the call
                    // returns false.
                    if (content == null) {
                        hasError = true;
                        content = new byte[pdfContent.Length];
                        pdfContent.CopyTo(content, 0);
                        break;
                    }
                }
                // A failed write returns false without refreshing the thumbnail or touching the
                // properties.
                if (WriteToFile(content, targetFileName)) {
                    CyvivexDocument.UpdateThumbnailImage();
                    if (!hasError) {
                        if (clearAnnotationProperty) {
                            // Stored annotation data is cleared only after a clean merge, so it
                            // stays available when any merger failed.
                            hasError = !CyvivexDocument.TrySetValue<string>(Annotating.DATA_PROPERTY, null);
                        }
                        if (clearHotSpotProperty) {
                            // The |= keeps a failure from the annotation property; either failed
                            // set makes the result false.
                            hasError |= !CyvivexDocument.TrySetValue<string>(HotSpotting.DATA_PROPERTY, null);
                        }
                    }
                    return !hasError;
                }
            }
            catch (Exception e) {
                CYVIVEXKernel.LogException(6131, this, e);
            }
            return false;
        }

        /// <summary>
        /// Returns false for null content, an empty destination, or an exception logged with 6132;
        /// otherwise it returns the upload's own result.
        /// </summary>
        protected virtual bool WriteToFile(byte[] content, string destination) {
            if (content != null && !string.IsNullOrEmpty(destination)) {
                try {
                    using (var ms = new MemoryStream(content)) {
                        return CyvivexDocument.Environment.FileSystem.UploadFromStream(destination, ms);
                    }
                }
                catch (Exception e) {
                    CYVIVEXKernel.LogException(6132, this, e);
                }
            }
            return false;
        }

        protected virtual string GetRedlineRelationName() {
            if (!string.IsNullOrEmpty(m_redlineRelationName)) {
                return m_redlineRelationName;
            }
            return Annotating.DEFAULT_REDLINE_RELATION;
        }

        public virtual void SetRedlineRelationName(string name) {
            m_redlineRelationName = name;
        }

        public virtual DocumentClass CreateRevision() {

            // The relation is looked up by name among all relations of the document's meta class;
            // when none matches, null is returned.
            Relationship rel = CyvivexDocument.MetaClass.AllRelations.FirstOrDefault(a => a.Name == GetRedlineRelationName());
            if (rel != null) {
                // The instance is created from the relation's right-hand target type; a type that
                // is not a DocumentClass yields null.
                DocumentClass doc = rel.TargetTypeRight.CreateNewInstance() as DocumentClass;
                if (doc != null) {
                    int count = CyvivexDocument.Documents.Count;
                    // The count is taken before the new relation is added. Example: description
                    // "Plan" with 2 related documents gives "Plan Rev. #2".
                    doc.Description = string.Format("{0} Rev. #{1}", CyvivexDocument.Description, count);
                    doc.FileType = CyvivexDocument.FileType;
                    doc.IsLocalDoc = true;
                    CyvivexDocument.AddRelation(rel, doc);
                    return doc;
                }
            }
            return null;
        }

        /// <summary>
        /// Base64 content is preferred; the stream route is used only when that content is empty.
        /// </summary>
        protected virtual void CopyDocumentContentToRevision(DocumentClass revision) {
            if (revision != null) {
                string base64 = CyvivexDocument.GetContentAsBase64();
                if (!string.IsNullOrEmpty(base64)) {
                    revision.SetContentAsBase64(base64);
                    return;
                }
                Stream stream = revision.Environment.GetDocumentManager().GetDocumentStream(CyvivexDocument, null);
                if (stream != null) {
                    revision.SetContent(stream);
                    DocumentStream = stream;
                    // Rewound so that WriteAnnotationToDestination copies the stream from its
                    // start.
                    DocumentStream.Position = 0;
                }
            }
        }

        public virtual bool WriteAnnotationToRevisionDoc(bool clearAnnotationProperty, out DocumentClass revision) {

            revision = CreateRevision();
            if (revision != null) {
                CopyDocumentContentToRevision(revision);
                // Writes merged source content to the revision's path; if the copy step cached a
                // stream, that stream supplies the content.
                bool retVal = WriteAnnotationToDestination(clearAnnotationProperty, revision.DocumentFullPath());
                revision.UpdateThumbnailImage();
                return retVal;
            }
            return false;
        }

        /// <summary>
        /// Matching uses lowercased substrings of the stored filter text. Example: "*.pdf All
        /// Files" gives PdfDocument and "*.JPEG" gives Image, while null, "all files (*.*)" or
        /// "pdf" without "*." gives NotSupported.
        /// </summary>
        public static AnnotationFileTypes GetAnnotationFileType(DocumentClass sourcedoc) {
            string fileType = sourcedoc.FileType?.ToLower();
            if (!string.IsNullOrEmpty(fileType)) {
                //windows default is "All Files (*.*)", chrome gives you direct names, firefox is "*.pdf All Files".
                if (fileType.Contains("*.pdf")) {
                    return AnnotationFileTypes.PdfDocument;
                }
                else if (fileType.Contains("*.png") || fileType.Contains("*.jpg") || fileType.Contains("*.jpeg")) {
                    return AnnotationFileTypes.Image;
                }
            }
            return AnnotationFileTypes.NotSupported;
        }

        public virtual bool IsSaved() {
            return CyvivexDocument.IsSaved();
        }

        public virtual bool Save() {
            return CyvivexDocument.Save();
        }
    }
}
