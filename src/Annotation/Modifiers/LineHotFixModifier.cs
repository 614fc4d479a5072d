/*
 * Clears the content text of XFDF line annotations when it is the word "Annotation" in any letter
 * case; other content and other annotation types are left untouched.
 */
using CYVIVEX.Module.Annotation;
using CYVIVEX.Module.HotSpotting.Module;
using System;

namespace CYVIVEX.Module.Annotation {

    class LineHotFixModifier : IAnnotationModifier {

        public bool IsResponsible(CyvivexXfdfParser.Annotation annotation) {
            return annotation != null && annotation is CyvivexXfdfParser.Line;
        }

        public void Modify(CyvivexXfdfParser.Annotation annotation) {
            CyvivexXfdfParser.Line line = annotation as CyvivexXfdfParser.Line;
            if (line != null && !string.IsNullOrEmpty(line.Content) && line.Content.Equals("Annotation", StringComparison.OrdinalIgnoreCase)) {
                line.Content = "";
            }
        }
    }
}
