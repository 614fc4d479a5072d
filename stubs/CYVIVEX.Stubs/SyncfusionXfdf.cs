// Part of the replacement for Syncfusion's PDF library (see SyncfusionPdf.cs): imports the XFDF that
// CyvivexXfdfParser writes as real PDF annotations, and flattens a page's annotations into its content,
// through PDFsharp 6.2.4. Text is set in the fonts of PDFsharp's own FailsafeFontResolver.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using Syncfusion.Pdf.Interactive;

namespace Syncfusion.Pdf.Parsing
{
    internal static class XfdfAnnotations
    {
        private static readonly Dictionary<string, string> Subtypes = new Dictionary<string, string>
        {
            { "square", "/Square" }, { "circle", "/Circle" }, { "line", "/Line" }, { "freetext", "/FreeText" }, { "ink", "/Ink" },
            { "highlight", "/Highlight" }, { "underline", "/Underline" }, { "strikeout", "/StrikeOut" }, { "stamp", "/Stamp" }
        };

        static XfdfAnnotations()
        {
            if (GlobalFontSettings.FontResolver == null)
            {
                GlobalFontSettings.FontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();
            }
        }

        /// <summary>Adds the annotations of an XFDF (pages 0-based, points from the bottom left) to their pages.</summary>
        public static void Import(PdfSharp.Pdf.PdfDocument document, Stream xfdf)
        {
            var elements = XDocument.Load(xfdf).Root.Elements().Where(e => e.Name.LocalName == "annots").Elements();
            foreach (var element in elements)
            {
                int page = int.TryParse(Attribute(element, "page"), out int p) ? p : 0;
                // XFDF elements other than the nine named in Subtypes, such as polygon, polyline
                // or text, are skipped without any error in this stub, whereas Syncfusion's XFDF
                // import also brings those annotation types in.
                if (!Subtypes.TryGetValue(element.Name.LocalName, out string subtype) || page < 0 || page >= document.PageCount)
                {
                    continue;
                }
                var annotation = new Annotation(document);
                var keys = annotation.Elements;
                keys.SetName("/Subtype", subtype);
                double[] rect = Numbers(Attribute(element, "rect"));
                if (rect.Length == 4)
                {
                    annotation.Rectangle = new PdfRectangle(new XPoint(rect[0], rect[1]), new XPoint(rect[2], rect[3]));
                }
                if (TryGetColor(Attribute(element, "color"), out XColor color))
                {
                    annotation.Color = color;
                }
                keys["/Border"] = Array(document, 0, 0, Numbers(Attribute(element, "width")).DefaultIfEmpty(1).First());
                double[] opacity = Numbers(Attribute(element, "opacity"));
                if (opacity.Length == 1)
                {
                    annotation.Opacity = opacity[0];
                }
                SetString(keys, "/T", Attribute(element, "title"));
                SetString(keys, "/Subj", Attribute(element, "subject"));
                SetString(keys, "/Contents", Child(element, "contents"));
                SetString(keys, "/DS", Child(element, "defaultstyle"));
                SetArray(keys, "/L", Array(document, Numbers(Attribute(element, "start") + "," + Attribute(element, "end"))));
                SetArray(keys, "/QuadPoints", Array(document, Numbers(Attribute(element, "coords"))));
                var gestures = element.Descendants().Where(e => e.Name.LocalName == "gesture").Select(g => (PdfItem)Array(document, Numbers(g.Value)));
                SetArray(keys, "/InkList", new PdfArray(document, gestures.ToArray()));
                document.Pages[page].Annotations.Add(annotation);
            }
        }

        /// <summary>Draws every annotation of the page into its content, turned as given, and removes them.</summary>
        public static void Flatten(PdfPage page, PdfAnnotationRotateAngle[] rotations)
        {
            // Each annotation is redrawn from its own keys (rectangle, colour, border, points,
            // text) and never from an appearance stream under /AP, whereas Syncfusion flattens an
            // annotation by drawing its appearance; subtypes outside the switch in Draw draw
            // nothing here but are still removed with the rest of /Annots.
            PdfArray annotations = page.Elements.GetArray("/Annots");
            if (annotations == null)
            {
                return;
            }
            double top = page.MediaBox.Height;
            using (var graphics = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append))
            {
                for (int i = 0; i < annotations.Elements.Count; i++)
                {
                    var keys = annotations.Elements.GetDictionary(i).Elements;
                    Draw(graphics, keys, top, i < rotations.Length ? rotations[i] : PdfAnnotationRotateAngle.RotateAngle0);
                }
            }
            page.Elements.Remove("/Annots");
        }

        private static void Draw(XGraphics graphics, PdfDictionary.DictionaryElements keys, double top, PdfAnnotationRotateAngle rotation)
        {
            PdfRectangle r = keys.GetRectangle("/Rect");
            var rect = new XRect(new XPoint(r.X1, top - r.Y1), new XPoint(r.X2, top - r.Y2));
            double[] c = Numbers(keys.GetArray("/C"));
            var color = c.Length == 3 ? XColor.FromArgb((int)(c[0] * 255), (int)(c[1] * 255), (int)(c[2] * 255)) : XColors.Black;
            color = XColor.FromArgb((int)(255 * (keys.ContainsKey("/CA") ? keys.GetReal("/CA") : 1)), color);
            var pen = new XPen(color, Numbers(keys.GetArray("/Border")).Skip(2).DefaultIfEmpty(1).First());
            var quads = Points(Numbers(keys.GetArray("/QuadPoints")), top).Select((point, i) => new { point, i }).GroupBy(q => q.i / 4)
                .Select(q => new XRect(q.First().point, q.Last().point)).ToList();
            switch (keys.GetName("/Subtype"))
            {
                case "/Square":
                    graphics.DrawRectangle(pen, rect);
                    break;
                case "/Circle":
                    graphics.DrawEllipse(pen, rect);
                    break;
                case "/Line":
                    DrawLines(graphics, pen, Points(Numbers(keys.GetArray("/L")), top));
                    break;
                case "/Ink":
                    var strokes = keys.GetArray("/InkList");
                    for (int i = 0; strokes != null && i < strokes.Elements.Count; i++)
                    {
                        DrawLines(graphics, pen, Points(Numbers(strokes.Elements.GetArray(i)), top));
                    }
                    break;
                case "/Highlight":
                    quads.ForEach(q => graphics.DrawRectangle(new XSolidBrush(color), q));
                    break;
                case "/Underline":
                    quads.ForEach(q => graphics.DrawLine(pen, q.BottomLeft, q.BottomRight));
                    break;
                case "/StrikeOut":
                    quads.ForEach(q => graphics.DrawLine(pen, q.Left, q.Center.Y, q.Right, q.Center.Y));
                    break;
                case "/FreeText":
                    DrawText(graphics, keys.GetString("/Contents"), keys.GetString("/DS"), rect, rotation);
                    break;
                // A stamp comes out as an outlined box with its /Subj text centred in Arial, not
                // as the stamp artwork that Syncfusion draws from its appearance.
                case "/Stamp":
                    graphics.DrawRectangle(pen, rect);
                    graphics.DrawString(keys.GetString("/Subj"), new XFont("Arial", 10), new XSolidBrush(color), rect, XStringFormats.Center);
                    break;
            }
        }

        /// <summary>Sets the text in the font, size and colour of its default style ("font:Calibri 12pt;color:#FF0000").</summary>
        private static void DrawText(XGraphics graphics, string text, string style, XRect rect, PdfAnnotationRotateAngle rotation)
        {
            string family = "Arial";
            double size = 12;
            XColor color = XColors.Black;
            foreach (var part in (style ?? "").Split(';').Select(s => s.Split(new[] { ':' }, 2)).Where(s => s.Length == 2))
            {
                string value = part[1].Trim();
                if (part[0].Trim().Equals("font", StringComparison.OrdinalIgnoreCase))
                {
                    var words = value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    if (words.Count > 1 && words.Last().EndsWith("pt") && double.TryParse(words.Last().Replace("pt", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out size))
                    {
                        words.RemoveAt(words.Count - 1);
                    }
                    family = string.Join(" ", words);
                }
                else if (part[0].Trim().Equals("color", StringComparison.OrdinalIgnoreCase) && TryGetColor(value, out XColor textColor))
                {
                    color = textColor;
                }
            }
            var font = new XFont(family, size);
            var state = graphics.Save();
            graphics.RotateAtTransform(-90 * (int)rotation, rect.Center);
            var box = (int)rotation % 2 == 1 ? new XRect(rect.Center.X - rect.Height / 2, rect.Center.Y - rect.Width / 2, rect.Height, rect.Width) : rect;
            double y = box.Top;
            foreach (var line in (text ?? "").Split('\n'))
            {
                graphics.DrawString(line.TrimEnd('\r'), font, new XSolidBrush(color), box.Left, y, XStringFormats.TopLeft);
                y += font.GetHeight();
            }
            graphics.Restore(state);
        }

        private static void DrawLines(XGraphics graphics, XPen pen, XPoint[] points)
        {
            if (points.Length > 1)
            {
                graphics.DrawLines(pen, points);
            }
        }

        private static XPoint[] Points(double[] numbers, double top)
        {
            return Enumerable.Range(0, numbers.Length / 2).Select(i => new XPoint(numbers[2 * i], top - numbers[2 * i + 1])).ToArray();
        }

        /// <summary>Reads "#RRGGBB" or "#AARRGGBB"; the alpha is left to the opacity.</summary>
        private static bool TryGetColor(string text, out XColor color)
        {
            bool valid = uint.TryParse((text ?? "").TrimStart('#'), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint argb);
            color = XColor.FromArgb((int)(argb >> 16 & 0xFF), (int)(argb >> 8 & 0xFF), (int)(argb & 0xFF));
            return valid;
        }

        private static double[] Numbers(string text)
        {
            return (text ?? "").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(n => double.TryParse(n, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : double.NaN)
                .Where(d => !double.IsNaN(d)).ToArray();
        }

        private static double[] Numbers(PdfArray array)
        {
            return array == null ? new double[0] : Enumerable.Range(0, array.Elements.Count).Select(i => array.Elements.GetReal(i)).ToArray();
        }

        private static PdfArray Array(PdfSharp.Pdf.PdfDocument document, params double[] numbers)
        {
            return new PdfArray(document, numbers.Select(n => (PdfItem)new PdfReal(n)).ToArray());
        }

        private static string Attribute(XElement element, string name)
        {
            return element.Attribute(name)?.Value;
        }

        private static string Child(XElement element, string name)
        {
            return element.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value;
        }

        private static void SetString(PdfDictionary.DictionaryElements keys, string key, string value)
        {
            if (value != null)
            {
                keys.SetString(key, value);
            }
        }

        private static void SetArray(PdfDictionary.DictionaryElements keys, string key, PdfArray value)
        {
            if (value.Elements.Count > 0)
            {
                keys[key] = value;
            }
        }

        /// <summary>An annotation of any subtype, as the XFDF names it.</summary>
        private class Annotation : PdfSharp.Pdf.Annotations.PdfAnnotation
        {
            public Annotation(PdfSharp.Pdf.PdfDocument document) : base(document)
            {
            }
        }
    }
}
