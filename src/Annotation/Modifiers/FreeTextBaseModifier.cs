/*
 * Shared fixes applied to XFDF free-text annotations before PDF merging. Modify enlarges
 * rectangles that are too small when a rotation is set, and replaces the fringe "0" with
 * "0,0,0,0". Subclasses add font replacement through ApplyFreeTextFontHotfix, which uses
 * AdaptFontSizeString to rescale the size. Rotation is set from outside through
 * IRotationRelevantModifier.
 */
namespace CYVIVEX.Module.Annotation {
    using System;
    using System.Globalization;
    using System.Windows;
    using Syncfusion.Pdf.Interactive;
    using HotSpotting.Module;
    using CYVIVEX.Service;

    abstract class FreeTextBaseModifier : IRotationRelevantModifier, IAnnotationModifier {

        const string FONT = "font";
        /// <summary>
        /// Smallest width and height, in the rectangle's own units, kept for rotated free text.
        /// </summary>
        const double MIN_SIZE = 18.0;
        const string INVALID_FRINGE = "0";
        const string VALID_FRINGE = "0,0,0,0";

        public abstract bool IsResponsible(CyvivexXfdfParser.Annotation annotation);

        /// <summary>
        /// Replaces every entry starting with "font:" (case-insensitive) with the given family and
        /// the adapted size; other entries keep their place. Example: "font:Helvetica
        /// 12pt;color:#000" with "Calibri" and 1.0 gives "font:Calibri 12pt;color:#000".
        /// </summary>
        protected string ApplyFreeTextFontHotfix(string style, string font, double fontFactor) {
            if (string.IsNullOrEmpty(style)) {
                return style;
            }
            string[] ss = style.Split(';');
            for (int z = 0; z < ss.Length; z++) {
                if (ss[z].StartsWith("font:", StringComparison.OrdinalIgnoreCase)) {
                    string fs = AdaptFontSizeString(ss[z], fontFactor);
                    ss[z] = "font:" + font + " " + fs;
                }
            }
            return string.Join(";", ss);
        }

        /// <summary>
        /// Takes the second space-separated token as the size. Example: "font:Arial 12pt" with 0.91
        /// gives "10.92pt". A factor of exactly 1.0 or a token that cannot be parsed returns the
        /// token unchanged, and fewer than two tokens returns "6pt".
        /// </summary>
        protected string  AdaptFontSizeString(string style, double fontFactor) {
            if (!string.IsNullOrEmpty(style)) {
                string[] fnts = style.Split(' ');
                if (fnts.Length > 1) {
                    double size;
                    if (fontFactor != 1.0 && double.TryParse(CYVIVEXSerializer.CleanNumberString(fnts[1].Replace("pt","")), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out size)) {
                        //Please do not add more decimal places, it could be that the receiving parser, of the annotations in Web, reads the xfdf file totaly different from the Desktop/WPF parser
                        double neu = size * fontFactor;
                        // The format keeps at most five decimals and drops trailing zeros.
                        return string.Format("{0:0.#####}", neu) + "pt"; 
                    }
                    return fnts[1]; 
                }
            }
            return "6pt";
        }

        /// <summary>
        /// Rect is "x1,y1,x2,y2"; only the second point moves, and each span keeps its sign.
        /// Example: "10,10,20,50" is 10 wide, so x2 becomes 28 and "10,10,28,50" is returned. A
        /// rect that does not parse is returned as it was.
        /// </summary>
        protected string ResizeRectIfNecessary(CyvivexXfdfParser.FreeText freeText) {
            if (freeText != null) {
                Point topLeft;
                Point bottomRight;
                if (TryGetRectangle(freeText.Rect, out topLeft, out bottomRight)) {

                    bool needsChange = false;
                    double diffHor = bottomRight.X - topLeft.X;
                    double diffVer = bottomRight.Y - topLeft.Y;

                    if (Math.Abs(diffHor) < MIN_SIZE) {
                        needsChange = true;
                        // A span of exactly zero falls into the else branch and grows in the
                        // negative direction.
                        if (diffHor > 0) {
                            bottomRight = new Point(topLeft.X + MIN_SIZE, bottomRight.Y);
                        }
                        else {
                            bottomRight = new Point(topLeft.X - MIN_SIZE, bottomRight.Y);
                        }
                    }
                    if (Math.Abs(diffVer) < MIN_SIZE) {
                        needsChange = true;
                        if (diffVer > 0) {
                            bottomRight = new Point(bottomRight.X, topLeft.Y + MIN_SIZE);
                        }
                        else {
                            bottomRight = new Point(bottomRight.X, topLeft.Y - MIN_SIZE);
                        }
                    }
                    if (needsChange) {
                        // Invariant formatting gives '.' decimals, so the string keeps the
                        // comma-separated form that TryGetRectangle reads.
                        return topLeft.ToString(CultureInfo.InvariantCulture.NumberFormat) + "," + bottomRight.ToString(CultureInfo.InvariantCulture.NumberFormat);
                    }
                }
                return freeText.Rect;
            }
            return null;
        }

        /// <summary>
        /// The Annotation Tool uses "0" as default, but SyncFusion's FreeText is not able to rotate it, once you changed it ot 90 degree or another fringe to "0,0,0,0".  
        /// </summary>
        protected virtual string CorrectFringeIfNecessary(string fringe) {
            if (!string.IsNullOrEmpty(fringe) && fringe.Equals(INVALID_FRINGE)) {
                return VALID_FRINGE;
            }
            return fringe;
        }

        private bool TryGetRectangle(string rect, out Point topLeft, out Point bottomRight) {
            topLeft = new Point();
            bottomRight = new Point();
            if (!string.IsNullOrEmpty(rect)) {
                string[] split = rect.Split(',');
                // Exactly four values are required.
                if (split.Length == 4) {
                    return TryConvert(split[0], split[1], out topLeft) && TryConvert(split[2], split[3], out bottomRight);
                }
            }
            return false;
        }

        private bool TryConvert(string x, string y, out Point p) {
            p = new Point();
            double dbl_x;
            double dbl_y;
            // Only digits and a decimal point are accepted, so a negative or exponent value fails
            // and the whole rectangle is left unchanged.
            if (!string.IsNullOrEmpty(x) && !string.IsNullOrEmpty(y) && double.TryParse(x, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out dbl_x) 
                && double.TryParse(y, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out dbl_y)) {
                p = new Point(dbl_x, dbl_y);
                return true;
            }
            return false;
        }

        public virtual PdfAnnotationRotateAngle Rotation { get; set; }

        public virtual void Modify(CyvivexXfdfParser.Annotation annotation) {
            if (annotation != null) {
                CyvivexXfdfParser.FreeText freeText = annotation as CyvivexXfdfParser.FreeText;
                if (freeText != null) {
                    // Resizing runs only for rotated annotations.
                    if (Rotation != PdfAnnotationRotateAngle.RotateAngle0) {
                        freeText.Rect = ResizeRectIfNecessary(freeText);
                    }
                    if (!string.IsNullOrEmpty(freeText.Fringe)) {
                        freeText.Fringe = CorrectFringeIfNecessary(freeText.Fringe);
                    }
                }
            }

        }
    }
}
