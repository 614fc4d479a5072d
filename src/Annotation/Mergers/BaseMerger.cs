/*
 * Shared base for mergers. It holds the content buffer a merger works on and a DPI that defaults
 * to 96, and provides static helpers to read a document's bytes and to convert bounds between PDF
 * graphics units.
 */
namespace CYVIVEX.Module.Annotation {
    using System;
    using System.Linq;
    using CYVIVEX.Document;
    using CYVIVEX.WinX.HotSpotting.Common;
    using Syncfusion.Pdf.Graphics;

    public abstract class BaseMerger {

        protected const float DEFAULT_DPI = 96.0f;
        protected float DPI { get; set; } = DEFAULT_DPI;

        private byte[] m_content;

        public void SetContent(byte[] content) {
            // A null argument throws, so a merger never starts without content.
            m_content = content ?? throw new ArgumentNullException("Content must not be null!");
        }

        public byte[] GetContent() {
            return m_content;
        }

        public void SetDPI(float dpi) {
            // Zero or negative values are ignored; for example, SetDPI(0) leaves the DPI at 96.
            if (dpi > 0) {
                DPI = dpi;
            }
        }

        public static byte[] GetDocumentContent(DocumentClass document) {
            if (document == null) {
                throw new NullReferenceException("CyvivexDocument must not be null!");
            }
            // Reads the whole file at the document's full path through the environment file
            // system.
            return document.Environment.FileSystem.ReadAllBytes(document.DocumentFullPath());
        }

        /// <summary>
        /// Converts X, Y, Width and Height separately with one PdfUnitConvertor at the given dpi.
        /// Example: at 96 dpi, converting from Pixel to Point turns 96 into 72.
        /// </summary>
        public static IBounds ConvertUnits(IBounds item, float dpi, PdfGraphicsUnit from, PdfGraphicsUnit to) {
            if (item == null) {
                throw new ArgumentNullException("item");
            }
            Bound retVal = new Bound();
            PdfUnitConvertor convertor = new PdfUnitConvertor(dpi);
            retVal.X = convertor.ConvertUnits((float)item.X, from, to);
            retVal.Y = convertor.ConvertUnits((float)item.Y, from, to);
            retVal.Width = convertor.ConvertUnits((float)item.Width, from, to);
            retVal.Height = convertor.ConvertUnits((float)item.Height, from, to);
            return retVal;
        }
    }
}
