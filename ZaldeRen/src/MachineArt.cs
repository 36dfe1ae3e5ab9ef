/*
 * Draws small vector pictures of vehicles and hands them out as frozen, cached WPF images for use
 * elsewhere in the interface. Create picks the picture from a key and the current CarbonTheme
 * state, then memoizes the result per key and theme. Header and Picker both build on Create:
 * Header lays three pictures over a diagonal grid, and Picker wraps every key in a combo box row.
 * Keys and Names are parallel arrays, so index i of one must stay matched to index i of the other.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZaldeRen
{
    public static class MachineArt
    {
        /// <summary>
        /// Only these five keys pass Normalize. Any key added here also needs a branch in Create
        /// and a matching entry at the same index in Names.
        /// </summary>
        public static readonly string[] Keys = new[] { "car", "motorcycle", "van", "truck", "tractor" };
        /// <summary>
        /// Display texts paired with Keys by position. Picker passes each one through L.T before
        /// showing it.
        /// </summary>
        public static readonly string[] Names = new[] { "Auto", "Mootorratas", "Kaubik", "Veoauto", "Traktor" };

        /// <summary>
        /// Keyed by the normalized key plus an optional "|carbon" suffix, so each key holds at most
        /// two entries, one per theme.
        /// </summary>
        private static readonly Dictionary<string, ImageSource> cache = new Dictionary<string, ImageSource>();

        /// <summary>
        /// Parses the colour string anew on every call, so each drawing step gets its own fresh
        /// brush.
        /// </summary>
        private static Brush B(string hex) { return (Brush)new BrushConverter().ConvertFromString(hex); }
        /// <summary>
        /// Fills a path-markup outline and always strokes it with the same dark pen, 1.4 units
        /// wide.
        /// </summary>
        private static void Path(DrawingContext d, string geometry, Brush fill)
        { d.DrawGeometry(fill, new Pen(B("#20364B"), 1.4), Geometry.Parse(geometry)); }
        /// <summary>
        /// Draws three concentric discs: a tyre of radius r, a hub of 0.46r and a cap of 0.19r. For
        /// example, r = 10 gives radii 10, 4.6 and 1.9.
        /// </summary>
        private static void Wheel(DrawingContext d, double x, double y, double r)
        { d.DrawEllipse(B("#263849"), null, new Point(x, y), r, r); d.DrawEllipse(B("#B3C9D6"), null, new Point(x, y), r * .46, r * .46); d.DrawEllipse(B("#607C8D"), null, new Point(x, y), r * .19, r * .19); }

        /// <summary>
        /// Any key not found in Keys, null included since Array.IndexOf then returns -1, falls back
        /// to Keys[0], "car".
        /// </summary>
        public static string Normalize(string key)
        { return Array.IndexOf(Keys, key) < 0 ? Keys[0] : key; }

        /// <summary>
        /// Returns the picture for a key on a 100 by 76 canvas. A later call with the same key and
        /// theme gets the same cached instance.
        /// </summary>
        public static ImageSource Create(string key)
        {
            key = Normalize(key);
            // The theme is part of the key because it changes the body gradient, and later the
            // header grid colour too. Without the suffix, switching themes would keep serving
            // pictures in the old colours.
            string cacheKey = key + (CarbonTheme.Enabled() ? "|carbon" : "");
            ImageSource cached; if (cache.TryGetValue(cacheKey, out cached)) return cached;
            DrawingGroup g = new DrawingGroup();
            using (DrawingContext d = g.Open())
            {
                // This invisible rectangle fixes the drawing's bounds to the whole canvas. Every
                // picture then keeps the same size and shared ground line, whatever its shapes
                // actually cover.
                d.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, 100, 76));
                // A flat ellipse under the vehicle, centred at y = 68, serves as its ground
                // shadow.
                d.DrawEllipse(B("#180E2539"), null, new Point(50, 68), 37, 4);
                // Both theme gradients run at 65 degrees. Only the colour pair depends on
                // CarbonTheme.
                Brush body = CarbonTheme.Enabled() ? new LinearGradientBrush(Color.FromRgb(225, 102, 116), Color.FromRgb(121, 37, 53), 65) : new LinearGradientBrush(Color.FromRgb(113,206,186), Color.FromRgb(30,115,118), 65);
                Brush glass = new LinearGradientBrush(Color.FromRgb(232,242,247), Color.FromRgb(120,148,167), 90);
                switch (key)
                {
                    case "drill":
                        Path(d, "M 20,17 L 63,17 76,24 76,39 56,43 50,58 51,63 29,63 35,40 20,37 Z", body);
                        Path(d, "M 76,24 L 88,26 88,36 76,38 Z", glass);
                        d.DrawLine(new Pen(B("#64798C"), 4), new Point(88, 31), new Point(97, 31));
                        d.DrawRoundedRectangle(B("#263849"), null, new Rect(23, 59, 35, 9), 3, 3);
                        for (int i = 0; i < 3; i++) d.DrawLine(new Pen(B("#CBECE3"), 2), new Point(27 + i * 6, 23), new Point(27 + i * 6, 32));
                        break;
                    case "generator":
                        d.DrawRoundedRectangle(null, new Pen(B("#314A5A"), 5), new Rect(15, 16, 72, 47), 6, 6);
                        d.DrawRoundedRectangle(body, null, new Rect(21, 24, 60, 31), 4, 4);
                        d.DrawRoundedRectangle(glass, null, new Rect(22, 17, 42, 10), 3, 3);
                        d.DrawEllipse(B("#273E50"), null, new Point(42, 43), 13, 13);
                        for (int i = 0; i < 4; i++) d.DrawLine(new Pen(B("#74939F"), 2), new Point(32, 35 + i * 5), new Point(51, 35 + i * 5));
                        d.DrawRectangle(B("#DFEBF1"), null, new Rect(61, 32, 14, 16));
                        Wheel(d, 23, 63, 6); Wheel(d, 79, 63, 6);
                        break;
                    case "mower":
                        Path(d, "M 17,50 L 27,38 63,38 80,50 83,60 14,60 Z", body);
                        d.DrawRoundedRectangle(B("#344C5E"), null, new Rect(35, 28, 29, 19), 4, 4);
                        d.DrawRoundedRectangle(glass, null, new Rect(39, 25, 21, 8), 2, 2);
                        d.DrawLine(new Pen(B("#4E697C"), 4), new Point(68, 44), new Point(85, 10));
                        d.DrawLine(new Pen(B("#273E50"), 5), new Point(83, 10), new Point(96, 10));
                        Wheel(d, 24, 60, 9); Wheel(d, 73, 60, 10);
                        break;
                    case "chainsaw":
                        Path(d, "M 49,36 L 84,23 Q 98,21 94,33 L 57,51 Z", glass);
                        d.DrawLine(new Pen(B("#526D80"), 2), new Point(58, 39), new Point(87, 28));
                        d.DrawRoundedRectangle(body, null, new Rect(12, 34, 44, 27), 5, 5);
                        d.DrawRoundedRectangle(null, new Pen(B("#263849"), 5), new Rect(18, 21, 26, 20), 6, 6);
                        d.DrawRectangle(B("#314A5A"), null, new Rect(11, 49, 14, 10));
                        break;
                    case "trimmer":
                        d.DrawLine(new Pen(B("#627F91"), 5), new Point(25, 62), new Point(76, 19));
                        d.DrawRoundedRectangle(body, null, new Rect(69, 10, 21, 21), 6, 6);
                        Path(d, "M 10,60 Q 24,49 40,61 L 37,67 10,67 Z", body);
                        d.DrawLine(new Pen(B("#273E50"), 4), new Point(45, 41), new Point(38, 28)); d.DrawLine(new Pen(B("#273E50"), 4), new Point(38, 28), new Point(28, 29));
                        break;
                    case "compressor":
                        d.DrawRoundedRectangle(body, new Pen(B("#20364B"), 1), new Rect(12, 39, 74, 23), 11, 11);
                        d.DrawRectangle(glass, null, new Rect(29, 23, 30, 18));
                        d.DrawRectangle(B("#314A5A"), null, new Rect(31, 18, 23, 8));
                        d.DrawEllipse(Brushes.White, new Pen(B("#314A5A"), 2), new Point(71, 32), 7, 7); d.DrawLine(new Pen(B("#314A5A"), 2), new Point(71, 32), new Point(75, 28));
                        Wheel(d, 26, 64, 7); Wheel(d, 76, 64, 7);
                        break;
                    case "washer":
                        d.DrawRoundedRectangle(body, new Pen(B("#20364B"), 1), new Rect(27, 24, 38, 39), 8, 8);
                        d.DrawRoundedRectangle(null, new Pen(B("#314A5A"), 4), new Rect(35, 10, 22, 26), 5, 5);
                        Wheel(d, 34, 64, 7); Wheel(d, 59, 64, 7);
                        d.DrawLine(new Pen(B("#4C697A"), 3), new Point(73, 61), new Point(83, 17));
                        d.DrawLine(new Pen(B("#273E50"), 5), new Point(81, 26), new Point(87, 30));
                        d.DrawGeometry(null, new Pen(B("#334D5D"), 2), Geometry.Parse("M 64,44 C 94,69 58,76 74,60"));
                        break;
                    case "saw":
                        d.DrawEllipse(glass, new Pen(B("#577383"), 2), new Point(57, 47), 22, 22); d.DrawEllipse(B("#314A5A"), null, new Point(57, 47), 5, 5);
                        Path(d, "M 15,46 L 25,29 57,24 Q 77,28 78,43 L 49,43 42,54 15,54 Z", body);
                        d.DrawRoundedRectangle(null, new Pen(B("#314A5A"), 5), new Rect(22, 17, 28, 17), 5, 5);
                        d.DrawLine(new Pen(B("#647F90"), 4), new Point(12, 66), new Point(84, 66));
                        break;
                    // The four four-wheeled keys share one branch. Inside it, tractor gets its own
                    // shapes, and the rest pick an outline by height.
                    case "car": case "van": case "truck": case "tractor":
                        if (key == "tractor")
                        {
                            // The wheels are drawn before the body so the body covers their upper
                            // parts. The rear wheel has radius 16 and the front one radius 9.
                            Wheel(d, 28, 55, 16); Wheel(d, 78, 61, 9);
                            Path(d, "M 38,54 L 38,22 61,22 65,40 86,43 86,56 Z", body);
                            Path(d, "M 43,26 L 57,26 60,39 43,39 Z", glass);
                        }
                        else
                        {
                            // Van and truck share the same tall box outline and differ only in
                            // their key. Car gets the low, sloped outline.
                            bool tall = key != "car";
                            Path(d, tall ? "M 12,55 L 12,25 61,25 79,42 90,45 90,59 12,59 Z" : "M 9,49 L 24,43 36,27 64,27 78,42 91,47 91,59 9,59 Z", body);
                            Path(d, tall ? "M 53,29 L 60,29 73,41 53,41 Z" : "M 39,31 L 60,31 70,42 30,42 Z", glass);
                            // A small pale rectangle at the front right acts as the headlight. It
                            // is drawn for car, van and truck only.
                            d.DrawRectangle(B("#F7DE9B"), null, new Rect(83, 48, 7, 5));
                            Wheel(d, 28, 59, 10); Wheel(d, 75, 59, 10);
                        }
                        break;
                    case "motorcycle":
                        // Both wheels have radius 13 and are drawn first, so the frame line and
                        // body drawn after them sit on top.
                        Wheel(d, 21, 58, 13); Wheel(d, 79, 58, 13);
                        d.DrawGeometry(null, new Pen(B("#577383"), 4), Geometry.Parse("M 21,58 L 41,38 58,57 21,58 M 58,57 L 69,31 79,58"));
                        Path(d, "M 36,33 Q 50,20 62,34 L 55,43 36,42 Z", body);
                        d.DrawLine(new Pen(B("#263849"), 5), new Point(22, 34), new Point(39, 34)); d.DrawLine(new Pen(B("#263849"), 4), new Point(66, 26), new Point(77, 26));
                        break;
                    default:
                        d.DrawRoundedRectangle(body, new Pen(B("#20364B"), 1), new Rect(17, 28, 67, 35), 5, 5); d.DrawRoundedRectangle(null, new Pen(B("#314A5A"), 5), new Rect(37, 16, 26, 18), 5, 5);
                        d.DrawLine(new Pen(glass, 4), new Point(18, 42), new Point(83, 42)); d.DrawRectangle(glass, null, new Rect(46, 37, 10, 12));
                        break;
                }
            }
            // Freezing makes the drawing read-only, which lets the cached image be shared by many
            // elements. It is stored in the cache only after it is frozen and complete.
            g.Freeze();
            DrawingImage result = new DrawingImage(g); result.Freeze(); cache[cacheKey] = result; return result;
        }

        /// <summary>
        /// Builds a 450 by 112 banner and is not cached. Each call reads the theme again and draws
        /// fresh, while the vehicle pictures inside come from Create's cache.
        /// </summary>
        public static ImageSource Header()
        {
            DrawingGroup g = new DrawingGroup();
            using (DrawingContext d = g.Open())
            {
                d.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, 450, 112));
                Pen grid = new Pen(CarbonTheme.Enabled() ? B("#5E3540") : B("#31586A"), 1);
                // Seven parallel slanted lines spaced 60 units apart. For i = 0 the line runs from
                // (10,108) to (100,7), and for i = 6 from (370,108) to (460,7).
                for (int i = 0; i < 7; i++) d.DrawLine(grid, new Point(10 + i * 60, 108), new Point(100 + i * 60, 7));
                d.DrawLine(grid, new Point(3, 107), new Point(448, 107));
                // The pictures are drawn in the order car, motorcycle, truck, so later ones cover
                // earlier ones where their boxes overlap. The motorcycle covers the car between x
                // 278 and 290, and the truck covers it between x 150 and 153.
                d.DrawImage(Create(Keys[0]), new Rect(150, 12, 140, 102)); // auto
                d.DrawImage(Create(Keys[1]), new Rect(278, 9, 137, 104));   // mootorratas
                d.DrawImage(Create(Keys[3]), new Rect(28, 20, 125, 95));    // veoauto
            }
            g.Freeze(); return new DrawingImage(g);
        }

        /// <summary>
        /// Builds one row per key, each a picture plus a translated name. The key itself sits in
        /// the item's Tag, so a caller can read the chosen key back from the selected item.
        /// </summary>
        public static ComboBox Picker(string current)
        {
            ComboBox c = new ComboBox { Padding = new Thickness(6) };
            for (int i = 0; i < Keys.Length; i++)
            {
                StackPanel p = new StackPanel { Orientation = Orientation.Horizontal };
                p.Children.Add(new Image { Source = Create(Keys[i]), Width = 52, Height = 40, Margin = new Thickness(0, 0, 12, 0) });
                p.Children.Add(new TextBlock { Text = L.T(Names[i]), VerticalAlignment = VerticalAlignment.Center });
                // Items are added in Keys order, which keeps an item's index equal to its key's
                // index in Keys.
                c.Items.Add(new ComboBoxItem { Tag = Keys[i], Content = p });
            }
            // Normalize ensures the index is never -1. An unknown or null current therefore
            // preselects the first row, car, rather than leaving nothing selected.
            c.SelectedIndex = Array.IndexOf(Keys, Normalize(current));
            return c;
        }
    }
}
