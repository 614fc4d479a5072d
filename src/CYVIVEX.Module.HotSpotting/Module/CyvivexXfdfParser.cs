/*
 * Reads and writes XFDF annotation XML through XmlSerializer and helps pick annotation colors. The
 * nested classes mirror the xfdf root, its annots element and one class per annotation kind, and
 * each kind shares the page, color, rect and text attributes of Annotation. Two annotations count
 * as equal when type, page and color match and every rect coordinate differs by less than ten; Ink
 * ignores the rect. GetSimilarButUniqueColor nudges a requested color one channel at a time until
 * no existing ink color lies within two steps of it on every channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;

namespace CYVIVEX.Module.HotSpotting.Module
{
    public class CyvivexXfdfParser
    {
        /// <summary>
        /// Each parser instance has one serializer bound to XfdfRoot, so input must have an xfdf
        /// root element in the namespace declared on XfdfRoot.
        /// </summary>
        private readonly XmlSerializer serializer = new XmlSerializer(typeof(XfdfRoot));

        public void Serialize(Stream stream, XfdfRoot root)
        {
            serializer.Serialize(stream, root);
        }

        public XfdfRoot DeSerialize(Stream stream)
        {
            return (XfdfRoot)serializer.Deserialize(stream);
        }

        public XfdfRoot DeSerialize(byte[] data)
        {
            // The stream only wraps the given bytes and is disposed after deserialization
            // finishes.
            using (MemoryStream ms = new MemoryStream(data))
            {
                return DeSerialize(ms);
            }
        }

        public static System.Drawing.Color GetSimilarButUniqueColor(IEnumerable<Ink> annotations, string color)
        {
            System.Drawing.Color desiredColor = ToColor(color);

            var list = annotations.Select(ink => ToColor(ink.Color)).ToList();
            
            System.Drawing.Color currentColor = System.Drawing.Color.Red;
            // Step i tries the offsets +i and -i on red, then green, then blue, each clamped to
            // 0..255, and stops at the first candidate that HasSimilarColor rejects. Alpha is kept
            // from the desired color. For desired (255, 0, 0) with an existing ink of that color,
            // steps 1 and 2 give only candidates within 2. At step 3, red + 3 clamps to 255, but
            // red - 3 = 252 differs by 3 and is returned.
            for (int i = 0; i < byte.MaxValue + 1; i++)
            {
                currentColor = System.Drawing.Color.FromArgb(desiredColor.A, Math.Min(byte.MaxValue, desiredColor.R + i), desiredColor.G, desiredColor.B);
                if (!HasSimilarColor(list, currentColor))
                {
                    break;
                }
                currentColor = System.Drawing.Color.FromArgb(desiredColor.A, Math.Max(byte.MinValue, desiredColor.R - i), desiredColor.G, desiredColor.B);
                if (!HasSimilarColor(list, currentColor))
                {
                    break;
                }
                currentColor = System.Drawing.Color.FromArgb(desiredColor.A, desiredColor.R, Math.Min(byte.MaxValue, desiredColor.G + i), desiredColor.B);
                if (!HasSimilarColor(list, currentColor))
                {
                    break;
                }
                currentColor = System.Drawing.Color.FromArgb(desiredColor.A, desiredColor.R, Math.Max(byte.MinValue, desiredColor.G - i), desiredColor.B);
                if (!HasSimilarColor(list, currentColor))
                {
                    break;
                }
                currentColor = System.Drawing.Color.FromArgb(desiredColor.A, desiredColor.R, desiredColor.G, Math.Min(byte.MaxValue, desiredColor.B + i));
                if (!HasSimilarColor(list, currentColor))
                {
                    break;
                }
                currentColor = System.Drawing.Color.FromArgb(desiredColor.A, desiredColor.R, desiredColor.G, Math.Max(byte.MinValue, desiredColor.B - i));
                if (!HasSimilarColor(list, currentColor))
                {
                    break;
                }
            }
            // If all 256 steps stay close to existing colors, the last candidate tried is
            // returned: blue lowered by 255 and clamped to 0.
            return currentColor;
        }

        static bool HasSimilarColor(IEnumerable<System.Drawing.Color> annotations, System.Drawing.Color color)
        {
            // Alpha is ignored, and all three channels must differ by less than 3, so a difference
            // of 3 on any one channel already counts as distinct.
            return annotations.Any(a => Math.Abs(a.R - color.R) < 3 && Math.Abs(a.G - color.G) < 3 && Math.Abs(a.B - color.B) < 3);
        }

        /// <summary>
        /// Parses the hex digits after any leading '#' as one packed ARGB integer, so "#FF00FF00"
        /// gives alpha 255, red 0, green 255, blue 0; a null string throws inside as well.
        /// </summary>
        public static System.Drawing.Color ToColor(string color)
        {
            try
            {
                //creates a color from the ARGB value of the string
                return System.Drawing.Color.FromArgb(int.Parse(color.TrimStart('#'), System.Globalization.NumberStyles.HexNumber));
            }
            catch (Exception)
            {
                //returns red in case no ARGB (opacity, red, green, blue) value could be found
                return System.Drawing.Color.Red;
            }
        }


        #region XML Schema classes
        [XmlRoot(ElementName = "xfdf", Namespace = "http://ns.adobe.com/xfdf/")]
        public class XfdfRoot
        {
            [XmlAttribute("xml:space")]
            public string Space { get; set; }
            [XmlAttribute("xmlns")]
            public string Xmlns { get; set; }

            [XmlElement("annots")]
            public Annotations Annotations { get; set; }
        }

        public class Annotations
        {
            [XmlElement("square")]
            public List<Square> Squares { get; set; }
            [XmlElement("circle")]
            public List<Circle> Circles { get; set; }
            [XmlElement("line")]
            public List<Line> Lines { get; set; }
            [XmlElement("freetext")]
            public List<FreeText> FreeTexts { get; set; }
            [XmlElement("ink")]
            public List<Ink> Inks { get; set; }
            [XmlElement("highlight")]
            public List<Highlight> Highlights { get; set; }
            [XmlElement("underline")]
            public List<Underline> Underlines { get; set; }
            [XmlElement("strikeout")]
            public List<Strikeout> Strikeouts { get; set; }
            [XmlElement("stamp")]
            public List<Stamp> Stamps { get; set; }

            /// <summary>
            /// Lists are concatenated in a fixed order, squares first and stamps last; the first
            /// list is cast to Annotation so the others can be appended as the common base type.
            /// </summary>
            public IEnumerable<Annotation> AllAnnotations =>
                Squares.OfType<Annotation>()
                    .Concat(Circles)
                    .Concat(Lines)
                    .Concat(FreeTexts)
                    .Concat(Inks)
                    .Concat(Highlights)
                    .Concat(Underlines)
                    .Concat(Strikeouts)
                    .Concat(Stamps);
        }

        public class Annotation
        {
            private string subject;

            [XmlAttribute("page")]
            public int Page { get; set; }
            [XmlAttribute("color")]
            public string Color { get; set; }
            [XmlAttribute("rect")]
            public string Rect { get; set; }
            [XmlAttribute("width")]
            public string Width { get; set; }
            [XmlAttribute("title")]
            public string Author { get; set; }
            /// <summary>
            /// XmlSerializer reads this getter when writing, so an annotation with no subject is
            /// written with its Author value as subject.
            /// </summary>
            [XmlAttribute("subject")]
            public string Subject
            {
                get
                {
                    //returns author if subject is null
                    return subject ?? Author;
                }
                set
                {
                    subject = value;
                }
            }
            [XmlElement("contents")]
            public string Content { get; set; }

            /// <summary>
            /// Two squares on page 1 with the same color and rects "10,20,30,40" and
            /// "15,20,30,49.5" are equal, since every coordinate differs by less than 10.
            /// </summary>
            public override bool Equals(object obj)
            {
                var a = obj as Annotation;
                if (a == null)
                {
                    return false;
                }

                if (GetType() != a.GetType() || Page != a.Page || Color != a.Color)
                {
                    return false;
                }

                return ArrayFuzzyEquals(Rect, a.Rect);
            }

            /// <summary>
            /// Both strings are comma-separated numbers parsed with the invariant culture and only
            /// a decimal point allowed. A value that fails to parse, a null string or a count
            /// mismatch gives false. Rects "0,0,10,10" and "0,0,20,10" differ by exactly 10 in one
            /// coordinate and are unequal.
            /// </summary>
            protected bool ArrayFuzzyEquals(string a, string b)
            {
                try
                {
                    if (a == null || b == null)
                    {
                        return false;
                    }

                    float[] a_ar = a.Split(',').Select(x => float.Parse(x.Trim(), System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    float[] b_ar = b.Split(',').Select(x => float.Parse(x.Trim(), System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    if (a_ar.Length != b_ar.Length)
                    {
                        return false;
                    }

                    for (int i = 0; i < a_ar.Length; i++)
                    {
                        // The tolerance is tested in pt. Therefore, we did not use
                        // System.Math.Abs (a_ar [i] - b_ar [i]) < float.Epsilon. Which might have
                        // been more adequate.
                        if (System.Math.Abs(a_ar[i] - b_ar[i]) >= 10)
                        {
                            return false;
                        }
                    }

                    return true;
                }
                catch (System.Exception)
                {
                    return false;
                }
            }
        }

        public class Stamp : Annotation
        {
            [XmlElement("appearance")]
            public string Appearance { get; set; }
        }

        public class Square : Annotation
        {
            [XmlAttribute("opacity")]
            public float Opacity { get; set; } = 1;
        }
        public class Circle : Annotation
        {
            [XmlAttribute("opacity")]
            public float Opacity { get; set; } = 1;
        }

        public class Line : Annotation
        {
            [XmlAttribute("start")]
            public string Start { get; set; }
            [XmlAttribute("end")]
            public string End { get; set; }
            [XmlAttribute("head")]
            public string Head { get; set; }
            [XmlAttribute("tail")]
            public string Tail { get; set; }
            [XmlAttribute("IT")]
            public string It { get; set; }
            [XmlAttribute("leaderExtend")]
            public string LeaderExtend { get; set; }
            [XmlAttribute("leaderLength")]
            public string LeaderLength { get; set; }
            [XmlAttribute("opacity")]
            public float Opacity { get; set; } = 1;
            [XmlAttribute("caption-style")]
            public string CaptionStyle { get; set; }
            [XmlAttribute("caption")]
            public string Caption { get; set; }
        }

        public class FreeText : Annotation
        {
            [XmlAttribute("border")]
            public string Border { get; set; }
            [XmlAttribute("fringe")]
            public string Fringe { get; set; }
            [XmlAttribute("IT")]
            public string It { get; set; }
            [XmlAttribute("head")]
            public string Head { get; set; }
            [XmlElement("defaultappearance")]
            public string DefaultAppearance { get; set; }
            [XmlElement("defaultstyle")]
            public string DefaultStyle { get; set; }
        }

        public class Ink : Annotation
        {
            /// <summary>
            /// The name inklist is mapped twice: here as an attribute holding raw text, and below
            /// as an element holding gesture entries.
            /// </summary>
            [XmlAttribute("inklist")]
            public string InkListString { get; set; }

            [XmlElement("inklist")]
            public InkList InkList { get; set; }

            /// <summary>
            /// Ink equality ignores Rect and the stroke data, so any two inks with the same type,
            /// page and color string compare equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                var a = obj as Ink;
                if (a == null)
                {
                    return false;
                }

                if (GetType() != a.GetType() || Page != a.Page || Color != a.Color)
                {
                    return false;
                }

                return true;
            }

            [XmlAttribute("opacity")]
            public float Opacity { get; set; } = 1;
        }

        public class InkList
        {
            /// <summary>
            /// Each gesture element becomes one string in the list.
            /// </summary>
            [XmlElement("gesture")]
            public List<string> Gesture { get; set; }
        }

        public class HighlightAnnotation : Annotation
        {
            [XmlAttribute("coords")]
            public string Coords { get; set; }
        }

        public class Highlight : HighlightAnnotation
        {
            /// <summary>
            /// Unlike the other Opacity properties this one has no initializer, so a highlight
            /// without the attribute reads 0 rather than 1.
            /// </summary>
            [XmlAttribute("opacity")]
            public double Opacity { get; set; }
        }

        public class Underline : HighlightAnnotation
        {
        }

        public class Strikeout : HighlightAnnotation
        {
        }
        #endregion
    }
}
