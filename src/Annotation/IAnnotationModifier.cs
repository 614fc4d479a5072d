/*
 * Contracts for merging annotation data into document bytes and for modifiers that check, then
 * change, a parsed annotation; rotation-aware modifiers also receive a page rotation.
 */
using Syncfusion.Pdf.Interactive;
using CYVIVEX.Kernel;

namespace CYVIVEX.Module.Annotation
{
    using static CYVIVEX.Module.HotSpotting.Module.CyvivexXfdfParser;

    public interface IAnnotationsMerger
    {
        void SetContent(byte[] content);

        byte[] Merge();
    }

    public interface IAnnotationModifier
    {
        bool IsResponsible(Annotation annotation);

        void Modify(Annotation annotation);
    }

    public interface IRotationRelevantModifier: IAnnotationModifier
    {
        PdfAnnotationRotateAngle Rotation { get; set; }
    }
}
