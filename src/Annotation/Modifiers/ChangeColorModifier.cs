/*
 * Recolors XFDF annotations of type T. Free-text annotations get the color entry in their default
 * style rewritten, and other annotations get their Color property replaced. When an old color is
 * set, only exact matches change; when it is not, every color changes.
 */
namespace CYVIVEX.Module.Annotation {
    using System;
    using CYVIVEX.Module.HotSpotting.Module;

    public class ChangeColorModifier<T> : IAnnotationModifier {

        const string COLOR = "color";
    
        private string m_oldColor;
        private string m_newColor;

        public ChangeColorModifier(string oldColor, string newColor) {
            if (string.IsNullOrEmpty(newColor)) {
                throw new ArgumentException("Invalid Color!");
            }
            m_oldColor = oldColor;
            m_newColor = newColor;
        }

        /// <summary>
        /// No old color is stored, so every color is replaced.
        /// </summary>
        public ChangeColorModifier(string newColor) {
            if (string.IsNullOrEmpty(newColor)) {
                throw new ArgumentException("Invalid Color!");
            }
            m_newColor = newColor;
        }

        public virtual bool IsResponsible(CyvivexXfdfParser.Annotation annotation ) {
            // T selects which annotation class this modifier handles.
            return annotation != null && annotation is T;
        }

        public virtual void Modify(CyvivexXfdfParser.Annotation annotation ) {
            if (annotation != null) {
                var freeText = annotation as CyvivexXfdfParser.FreeText;
                if (freeText != null) {
                    //parse for "color" and replace that section with the new color
                    var style = freeText.DefaultStyle;
                    freeText.DefaultStyle = ChangeFreeTextColor(style);
                }
                else if (annotation.Color != null) {
                    // The comparison is exact and case-sensitive; a null Color is left alone.
                    if (string.IsNullOrEmpty(m_oldColor) || annotation.Color.Equals(m_oldColor)) {
                        annotation.Color = m_newColor;
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites each ';'-separated entry that starts with "color", reading the value between
        /// the first ':' and any second ':'. Example: "font:Arial 12pt;color:#FF0000" with old
        /// "#FF0000" and new "#0000FF" gives "font:Arial 12pt;color:#0000FF". A null or empty style
        /// returns null.
        /// </summary>
        private string ChangeFreeTextColor(string style) {
			if (!string.IsNullOrEmpty(style)) {
				string newstyle = "";
				string[] styles = style.Split(';');
				foreach (var st in styles) {
					string val = st;
					if (st.StartsWith(COLOR)) {
						string color = null;
						string[] sp = st.Split(':');
						if (sp.Length > 1) {
							color = sp[1];
							if (string.IsNullOrEmpty(m_oldColor) || color.Equals(m_oldColor)) {
								color = m_newColor;
							}
						}
						// An entry such as "color" with no ':' is kept as written.
						if (!string.IsNullOrEmpty(color)) {
							val = "color:" + color;
						}
					}
					if (string.IsNullOrEmpty(newstyle)) {
						newstyle = val;
					}
					else {
						newstyle = newstyle + ";" + val;
					}
				}
				return newstyle;
			}
			return null;
		}
    }
}
