/*
 * Draws one inking layer's bitmap onto a page of a PDF and returns the saved bytes. The MergeLayer
 * override forwards to the static MergeLayerToPdf, which can also be called without an instance.
 */
using System;
using System.Linq;
using CYVIVEX.WinX.HotSpotting.Models;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;
using System.IO;
using CYVIVEX.Kernel;

#pragma warning disable 1591

namespace CYVIVEX.Module.Annotation
{
    public class PdfInikingLayerMerger : ImageAnnotationMerger,IAnnotationsMerger
    {
        public PdfInikingLayerMerger(InkingLayer[] annotations) :
            base(annotations)
        {
        }

        protected override byte[] MergeLayer(InkingLayer annotation, byte[] documentContent)
        {
            return MergeLayerToPdf(annotation, documentContent);
        }

        public static byte[] MergeLayerToPdf(InkingLayer annotation, byte[] documentContent)
        {
            byte[] result = null;
            PdfLoadedDocument loadedDoc = null;

            try
            {
                loadedDoc = new PdfLoadedDocument(documentContent);

                // Page is 1-based: Page 1 reads Pages[0].
                PdfLoadedPage page = loadedDoc.Pages[annotation.Page - 1] as PdfLoadedPage;

                // The ratios convert the target's coordinates to page points. For example,
                // TargetWidth 1224 on a 612-point page gives a ratio of 2, so X 100 draws at 50
                // and a 400-wide bitmap spans 200.
                double widthRatio = annotation.TargetWidth / page.Size.Width;
                double heightRatio = annotation.TargetHeight / page.Size.Height;

                PdfGraphics graphics = page.Graphics;

                PdfBitmap bitmap = new PdfBitmap(GetBitmap(annotation));

                graphics.DrawImage(bitmap, (float)(annotation.X / widthRatio), (float)(annotation.Y / heightRatio), (float)(bitmap.Width / widthRatio), (float)(bitmap.Height / heightRatio));

                using (MemoryStream memStream = new MemoryStream())
                {
                    loadedDoc.Save(memStream);
                    loadedDoc.Close(true);
                    result = memStream.ToArray();
                }
            }

            catch (Exception ex)
            {
                // Any exception is logged, the document is closed if it was opened, and null is
                // returned.
                CYVIVEXKernel.LogException(100007, null, ex);
                loadedDoc?.Close(true);
            }

            return result;
        }
    }
}
