/*
 * Draws each hotspot's thumbnail image onto the matching page of a PDF. The merger holds hotspot
 * layers, either passed in directly or loaded by Instance from a document's stored hotspot data.
 * Callers may register extra modifiers first with ApplyModifiers. Merge then opens the content
 * from GetContent as a PDF and runs the registered modifiers over each hotspot. It draws each
 * thumbnail at its converted position and returns the saved PDF bytes, or null on failure or when
 * there are no layers.
 */
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CYVIVEX.Kernel;
using CYVIVEX.Module.Annotation;
using CYVIVEX.Module.HotSpotting.Module;
using CYVIVEX.WinX.HotSpotting;
using CYVIVEX.WinX.HotSpotting.Common;

namespace CYVIVEX.Module.HotSpotting
{
    public class HotSpotThumbnailMerger : BaseMerger, IAnnotationsMerger
    {
        /// <summary>
        /// Stays null until the first ApplyModifiers call with a non-null argument; modifiers are
        /// appended in call order and never removed.
        /// </summary>
        private List<IHotSpotModifier> m_customModifiers = null;
        private object lockObj = new object();
        private readonly WinX.HotSpotting.Models.HotSpottingLayer[] m_layers;

        public HotSpotThumbnailMerger(WinX.HotSpotting.Models.HotSpottingLayer[] layers)
        {
            m_layers = layers;
        }

        public static HotSpotThumbnailMerger Instance(Document.DocumentClass document)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));

            // When the document holds no readable hotspot data, Load yields null and Merge later
            // returns null.
            return new HotSpotThumbnailMerger(new Module.HotSpotting().Load(document));
        }

        public void ApplyModifiers(IEnumerable<IHotSpotModifier> modifiers)
        {
            lock (lockObj)
            {
                if (modifiers != null)
                {
                    if (this.m_customModifiers == null)
                        this.m_customModifiers = new List<IHotSpotModifier>();

                    m_customModifiers.AddRange(modifiers);
                }
            }
        }

        protected IHotSpotModifier[] GetHotSpotModifiers()
        {
            // Returns a fresh array, so the caller iterates a copy of the current list.
            var modifiers = new List<IHotSpotModifier>();
            if (m_customModifiers != null)
                modifiers.AddRange(m_customModifiers);

            /* Keine Standardmodifier angewendet */

            return modifiers.ToArray();
        }

        protected void ApplyHotSpotModifiers(IHotSpot hotspot)
        {
            if (hotspot != null)
            {
                // Modifiers run in registration order, and each one checks responsibility against
                // the thumbnail as the previous one left it.
                foreach (var modifier in GetHotSpotModifiers())
                {
                    if (modifier.IsResponsible(hotspot))
                        modifier.Modify(hotspot);
                }
            }
        }

        public byte[] Merge()
        {
            byte[] result = null;
            var content = GetContent();

            if (m_layers != null)
            {
                PdfLoadedDocument pdf = null;
                try
                {
                    pdf = new PdfLoadedDocument(content);

                    foreach (var layer in m_layers)
                    {
                        foreach (var hs in layer.HotSpots)
                        {
                            // Modifiers replace hs.Thumbnail on the layer objects themselves, so a
                            // second Merge call on the same instance runs them over images that
                            // were already changed.
                            ApplyHotSpotModifiers(hs);
                            // Layer.Page is one-based, as the index Page - 1 below shows; hotspots
                            // on pages past the end of the PDF are skipped, although their
                            // modifiers have already run.
                            if (hs.Thumbnail != null && layer.Page <= pdf.Pages.Count)
                            {
                                var gs = (pdf.Pages[layer.Page - 1] as PdfLoadedPage).Graphics;
                                PdfBitmap b = null;

                                using (MemoryStream ms = new MemoryStream(hs.Thumbnail))
                                {
                                    b = new PdfBitmap(ms);
                                }

                                // Bounds are converted from pixels at DPI into PDF points; only X
                                // and Y are used, and no width or height is passed to DrawImage.
                                var bounds = ConvertUnits(hs, DPI, PdfGraphicsUnit.Pixel, PdfGraphicsUnit.Point);

                                gs.DrawImage(b, (float)bounds.X, (float)bounds.Y);
                            }
                        }
                    }

                    using (MemoryStream ms = new MemoryStream())
                    {
                        pdf.Save(ms);
                        pdf.Close(true);
                        result = ms.ToArray();
                    }
                }
                catch (Exception e)
                {
                    // Any failure while loading, drawing or saving is logged with code 6130, the
                    // document is closed, and result stays null.
                    CYVIVEXKernel.LogException(6130, this, e);
                    pdf?.Close(true);
                }
            }
            return result;
        }
    }
}
