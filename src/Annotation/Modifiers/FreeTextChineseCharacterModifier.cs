/*
 * Free-text modifier that, after the base rectangle and fringe fixes, switches the default style
 * font to SinoTypeSongLight and scales its size by 0.91, so 12pt becomes 10.92pt.
 */
using CYVIVEX.Module.HotSpotting.Module;

namespace CYVIVEX.Module.Annotation {
    class FreeTextChineseCharacterModifier : FreeTextBaseModifier {

        const string SINO_TYPE_SONG_LIGHT_FONT = "SinoTypeSongLight";
        const double FONT_FACTOR = 0.91;      
        
        public override bool IsResponsible(CyvivexXfdfParser.Annotation annotation) {
            // Applies to every free-text annotation.
            return annotation != null && annotation is CyvivexXfdfParser.FreeText;
        }

        public override void Modify(CyvivexXfdfParser.Annotation annotation) {
            base.Modify(annotation);
            if (annotation != null) {
                CyvivexXfdfParser.FreeText freeText = annotation as CyvivexXfdfParser.FreeText;
                if (freeText != null) {
                    freeText.DefaultStyle = ApplyFreeTextFontHotfix(freeText.DefaultStyle, SINO_TYPE_SONG_LIGHT_FONT, FONT_FACTOR);
                }
            }
        }
    }
}
