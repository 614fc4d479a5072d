/*
 * Lists file kinds; NotSupported comes first, so it is the default value.
 */
namespace CYVIVEX.Module.Annotation
{
    public enum AnnotationFileTypes
    {
        NotSupported,
        PdfDocument,
        Image,
    }
}
