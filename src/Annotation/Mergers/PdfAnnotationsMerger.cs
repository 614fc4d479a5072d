/*
 * Turns an XFDF annotation tree into drawn content of a PDF. GetXfdfRoot parses the tree from a
 * Base64 property of a document. Merge passes that tree and the base merger's content to
 * MergeAnnotationLayerToPdf. That method runs each annotation through two built-in modifiers plus
 * any custom ones added with ApplyModifiers, serializes the tree back to XFDF and imports it into
 * the loaded PDF. It then saves, reloads, flattens annotations on each page that has a collection,
 * and returns the new bytes. Modifiers must be added before Merge to take effect.
 */
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Interactive;
using Syncfusion.Pdf.Parsing;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CYVIVEX.Document;
using CYVIVEX.Kernel;

#pragma warning disable 1591

namespace CYVIVEX.Module.Annotation
{
    using CYVIVEX.Module.HotSpotting.Module;
    using static CYVIVEX.Module.HotSpotting.Module.CyvivexXfdfParser;

    public class PdfAnnotationsMerger : BaseMerger, IAnnotationsMerger
    {
        /// <summary>
        /// Custom modifiers appended by ApplyModifiers. This stays null until the first non-null
        /// call, and these modifiers run after the built-in ones.
        /// </summary>
        private List<IAnnotationModifier> m_customModifiers;
        /// <summary>
        /// Guards appends to m_customModifiers.
        /// </summary>
        private object lockObj = new object();

        /// <summary>
        /// Chooses which free-text modifier runs: true picks FreeTextChineseCharacterModifier, and
        /// false, the value left by the one-argument constructor, picks FreeTextHotFixModifier.
        /// </summary>
        private bool m_supportChineseCharacterSet;
        /// <summary>
        /// Parsed annotation tree to merge; when it is null, Merge returns the content unchanged.
        /// </summary>
        private XfdfRoot m_root;

        public PdfAnnotationsMerger(XfdfRoot root)
            : base()
        {

            m_root = root;
        }

        public PdfAnnotationsMerger(XfdfRoot root, bool supportChineseCharacterSet)
            : base()
        {
            m_root = root;
            m_supportChineseCharacterSet = supportChineseCharacterSet;
        }

        public static XfdfRoot GetXfdfRoot(DocumentClass document)
        {

            if (document == null) throw new ArgumentNullException("document");

            string encoded;
            // The property must be present and non-empty; otherwise the method returns null rather
            // than an empty tree.
            if (document.TryGetValue(Annotating.DATA_PROPERTY, out encoded) && !string.IsNullOrEmpty(encoded))
            {
                // Decoding runs before the try, so only errors from the parser are logged before
                // being rethrown.
                byte[] content = Convert.FromBase64String(encoded);
                try
                {

                    using (MemoryStream ms = new MemoryStream(content))
                    {
                        CyvivexXfdfParser parser = new CyvivexXfdfParser();
                        return parser.DeSerialize(ms);
                    }
                }
                catch (Exception ex)
                {
                    CYVIVEXKernel.LogException(100006, null, ex);
                    throw ex;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds modifiers under the lock. Calls accumulate in order, duplicates are kept, and a
        /// null sequence is ignored.
        /// </summary>
        public void ApplyModifiers(IEnumerable<IAnnotationModifier> modifiers)
        {
            lock (lockObj)
            {
                if (modifiers != null)
                {
                    if (m_customModifiers == null) m_customModifiers = new List<IAnnotationModifier>();
                    m_customModifiers.AddRange(modifiers);
                }
            }
        }

        /// <summary>
        /// Builds a new list in a fixed order: LineHotFixModifier, then one free-text modifier
        /// picked by m_supportChineseCharacterSet, then the custom ones in the order they were
        /// added. The built-in modifiers are new instances on each call, while the custom ones are
        /// the same instances every time.
        /// </summary>
        protected IAnnotationModifier[] GetAnnotationModifiers()
        {
            List<IAnnotationModifier> modifiers = new List<IAnnotationModifier>();

            modifiers.Add(new LineHotFixModifier());

            if (m_supportChineseCharacterSet)
            {
                modifiers.Add(new FreeTextChineseCharacterModifier());
            }
            else
            {
                modifiers.Add(new FreeTextHotFixModifier());
            }

            if (m_customModifiers != null)
            {
                modifiers.AddRange(m_customModifiers);
            }

            return modifiers.ToArray();
        }

        /// <summary>
        /// For each annotation, every modifier that claims it changes it in list order, so a later
        /// modifier sees the earlier changes. Rotation-aware modifiers get the rotation set just
        /// before Modify. A null sequence does nothing.
        /// </summary>
        protected void ApplyAnnotationModifiers(IEnumerable<Annotation> annotations, PdfAnnotationRotateAngle rotation)
        {
            if (annotations != null)
            {
                foreach (Annotation annotation in annotations)
                {
                    // The modifier array is rebuilt for each annotation, so each annotation gets
                    // new built-in modifier instances.
                    foreach (IAnnotationModifier modifier in GetAnnotationModifiers())
                    {
                        if (modifier.IsResponsible(annotation))
                        {
                            IRotationRelevantModifier rotationAwareModifier = modifier as IRotationRelevantModifier;
                            if (rotationAwareModifier != null)
                            {
                                rotationAwareModifier.Rotation = rotation;
                            }
                            modifier.Modify(annotation);
                        }
                    }
                }
            }
        }



        #region IAnnotationMerger

        /// <summary>
        /// With no tree, the content from the base merger is returned as is. Otherwise the merged
        /// bytes are returned, and these are null if merging failed.
        /// </summary>
        public virtual byte[] Merge()
        {
            if (m_root != null)
            {
                return MergeAnnotationLayerToPdf(m_root, GetContent());
            }
            else
            {
                return GetContent();
            }
        }

        /// <summary>
        /// Returns null for null content and the input bytes unchanged when the tree is null or
        /// holds no annotations. It returns the merged PDF on success and null after a logged
        /// failure.
        /// </summary>
        protected virtual byte[] MergeAnnotationLayerToPdf(XfdfRoot root, byte[] documentContent)
        {
            byte[] result = null;

            if (documentContent != null)
            {
                PdfLoadedDocument loadedDoc = null;
                try
                {

                    if (root != null && root.Annotations.AllAnnotations.Count() > 0)
                    {
                        // Only the first page's rotation is passed to the modifiers; a PDF with no
                        // pages keeps RotateAngle0.
                        PdfPageRotateAngle rotation = PdfPageRotateAngle.RotateAngle0;

                        loadedDoc = new PdfLoadedDocument(documentContent);

                        CyvivexXfdfParser parser = new CyvivexXfdfParser();

                        if (loadedDoc.Pages.Count > 0)
                        {
                            rotation = loadedDoc.Pages[0].Rotation;
                        }

                        // Modifiers change the tree in place before it is serialized, so their
                        // changes are what gets imported. Calling Merge again therefore runs the
                        // modifiers over annotations they already changed.
                        ApplyAnnotationModifiers(root.Annotations.AllAnnotations, Translate2PdfAnnotationRotateAngle(rotation));

                        using (var stream = new MemoryStream())
                        {
                            parser.Serialize(stream, root);
                            // Rewinds the stream so the import reads the XFDF from its start
                            // rather than from the end left by Serialize.
                            stream.Seek(0, SeekOrigin.Begin);
                            loadedDoc.ImportAnnotations(stream, AnnotationDataFormat.XFdf);
                        }

                        // The document is saved and closed, then reloaded from the saved bytes, so
                        // the flatten pass works on pages that include the imported annotations.
                        byte[] newDocumentContent = null;
                        using (MemoryStream memStream = new MemoryStream())
                        {
                            loadedDoc.Save(memStream);
                            loadedDoc.Close(true);
                            newDocumentContent = memStream.ToArray();
                        }

                        loadedDoc = new PdfLoadedDocument(newDocumentContent);

                        foreach (PdfLoadedPage page in loadedDoc.Pages)
                        {
                            if (page.Annotations != null)
                            {
                                // Marks the page's annotations to be flattened when the document
                                // is saved.
                                page.Annotations.Flatten = true;
                                // On rotated pages each annotation's Rotate is set to match the
                                // page; for example, a page at RotateAngle270 gives its
                                // annotations RotateAngle270. Annotations on pages at RotateAngle0
                                // are left as imported.
                                if (page.Rotation != PdfPageRotateAngle.RotateAngle0)
                                {
                                    foreach (PdfAnnotation annot in page.Annotations)
                                    {
                                        annot.Rotate = Translate2PdfAnnotationRotateAngle(page.Rotation);
                                    }
                                }
                            }
                        }

                        using (MemoryStream memStream = new MemoryStream())
                        {
                            loadedDoc.Save(memStream);
                            loadedDoc.Close(true);
                            result = memStream.ToArray();
                        }
                    }
                    else
                    {
                        result = documentContent;
                    }
                }
                catch (Exception ex)
                {
                    // The failure is logged and the document is closed if it was opened; result is
                    // still null here.
                    CYVIVEXKernel.LogException(6133, null, ex);
                    loadedDoc?.Close(true);
                }
            }

            return result;
        }

        /// <summary>
        /// Maps a page rotation to the annotation rotation of the same angle, so RotateAngle180
        /// gives RotateAngle180; any other value falls back to RotateAngle0.
        /// </summary>
        private PdfAnnotationRotateAngle Translate2PdfAnnotationRotateAngle(PdfPageRotateAngle angle)
        {
            switch (angle)
            {
                case PdfPageRotateAngle.RotateAngle0:
                    return PdfAnnotationRotateAngle.RotateAngle0;
                case PdfPageRotateAngle.RotateAngle90:
                    return PdfAnnotationRotateAngle.RotateAngle90;
                case PdfPageRotateAngle.RotateAngle180:
                    return PdfAnnotationRotateAngle.RotateAngle180;
                case PdfPageRotateAngle.RotateAngle270:
                    return PdfAnnotationRotateAngle.RotateAngle270;
                default:
                    return PdfAnnotationRotateAngle.RotateAngle0;
            }
        }

        #endregion


    }
}
