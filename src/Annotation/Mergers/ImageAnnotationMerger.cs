/*
 * Paints inking layers onto raster image content with System.Drawing. Merge applies the layers in
 * order and feeds each result into the next one. MergeLayerToImage scales a layer from the size it
 * was drawn at to the image's real size and re-encodes the image in its own format.
 */
namespace CYVIVEX.Module.Annotation {
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using CYVIVEX.Kernel;
    using CYVIVEX.WinX.HotSpotting.Common;
    using CYVIVEX.WinX.HotSpotting.Models;
    using Syncfusion.Pdf.Graphics;

    public class ImageAnnotationMerger : BaseMerger, IAnnotationsMerger {

        protected InkingLayer[] Annotations { get; private set; }

        public ImageAnnotationMerger(InkingLayer[] annotations) {
            Annotations = annotations ?? throw new ArgumentNullException("Annotations must not be null");
        }

        /// <summary>
        /// Starts from the content set through SetContent; with no layers, that content comes back
        /// unchanged. Any failed layer makes the whole result null, which MergeToFile treats as an
        /// error.
        /// </summary>
        public byte[] Merge() {
            byte[] result = GetContent();
            foreach ( InkingLayer annotation in Annotations) {
                byte[] merged = MergeLayer(annotation, result);
                if (merged == null) {
                    //hasError
                    return null;
                }
                result = merged;
            }
            return result;
        }

        /// <summary>
        /// Overridable per-layer hook; the default paints the layer onto an image.
        /// </summary>
        protected virtual byte[] MergeLayer(InkingLayer annotation, byte[] documentContent) {
            return MergeLayerToImage(annotation, documentContent);
        }

        public static byte[] MergeLayerToImage(InkingLayer annotation, byte[] documentContent)
        {
            byte[] modifiedImageContent = null;
            try
            {
                using (Image originalImage = Image.FromStream(new MemoryStream(documentContent)))
                using (Image editedImage = Image.FromStream(GetBitmap(annotation)))
                {
                    // Ratio of the drawn size to the real size. Example: TargetWidth 2000 on a
                    // 1000-pixel-wide image gives 2, so X 100 is drawn at 50 and a layer 2000 wide
                    // covers 1000 pixels.
                    double ratioX = annotation.TargetWidth / originalImage.Width;
                    double ratioY = annotation.TargetHeight / originalImage.Height;
                    using (Graphics g = Graphics.FromImage(originalImage))
                    {
                        g.DrawImage(editedImage, (float)(annotation.X / ratioX), (float)(annotation.Y / ratioY), (float)(editedImage.Width / ratioX), (float)(editedImage.Height / ratioY));
                        g.Save();
                    }
                    using (var stream = new MemoryStream())
                    {
                        // Saving with RawFormat keeps the source encoding, so a JPEG stays a JPEG.
                        originalImage.Save(stream, originalImage.RawFormat);
                        modifiedImageContent = stream.ToArray();
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and the method returns null.
                CYVIVEXKernel.LogException(100005, null, e);
            }
            return modifiedImageContent;
        }

        /// <summary>
        /// Re-encodes the layer content as PNG into a new stream; null content returns null.
        /// </summary>
        public static MemoryStream GetBitmap(InkingLayer annotation)
        {
            byte[] content = annotation.Content;
            if (content != null)
            {
                using (Bitmap image = new Bitmap(new MemoryStream(content)))
                {
                    MemoryStream ms = new MemoryStream();
                    image.Save(ms, ImageFormat.Png);
                    return ms;
                }
            }
            return null;
        }
    }
}
