/*
 * Free-text modifier that, after the base rectangle and fringe fixes, switches the default style
 * font to Calibri. Its factor of 1.0 makes AdaptFontSizeString keep the size token as written, so
 * "font:Arial 12pt" becomes "font:Calibri 12pt".
 */
using CYVIVEX.Module.Annotation;
using CYVIVEX.Module.HotSpotting.Module;

namespace CYVIVEX.Module.Annotation {
    class FreeTextHotFixModifier : FreeTextBaseModifier {

        const string CALIBRI_FONT = "Calibri";
        const double FONT_FACTOR = 1.0;      

        public override bool IsResponsible(CyvivexXfdfParser.Annotation annotation) {
            return annotation != null && annotation is CyvivexXfdfParser.FreeText;
        }

        public override void Modify(CyvivexXfdfParser.Annotation annotation) {
            base.Modify(annotation);
            if (annotation != null) {
                CyvivexXfdfParser.FreeText freeText = annotation as CyvivexXfdfParser.FreeText;
                if (freeText != null) {
                    freeText.DefaultStyle = ApplyFreeTextFontHotfix(freeText.DefaultStyle, CALIBRI_FONT, FONT_FACTOR);
                }
            }
        }
    }
}
