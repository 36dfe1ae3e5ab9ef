/*
 * Draws a spool icon and a header banner as frozen vector images. Create stacks fixed-coordinate
 * layers in a given colour and caches the result per colour string. HeaderIllustration draws line
 * art in Appearance.Highlight and places three Create spools on top. Its result is not cached and
 * reads the brush at call time, so it reflects whichever theme was applied last.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
namespace FilamentLite
{
    public static class SpoolArt
    {
        public static ImageSource HeaderIllustration()
        {
            DrawingGroup group = new DrawingGroup();
            // The transparent 440x100 rectangle fixes the drawing bounds. Without it, the image
            // would shrink to its visible content, which starts at x=35.
            using (DrawingContext cx = group.Open())
            {
                cx.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, 440, 100));
                Pen pen = new Pen(Appearance.Highlight, 1.5);
                cx.PushOpacity(0.18);
                // Six parallel diagonals spaced 58 apart: the first runs from (50,88) to (135,8),
                // the last (i=5) from (340,88) to (425,8).
                for (int i = 0; i < 6; i++)
                    cx.DrawLine(pen, new Point(50 + i * 58, 88), new Point(135 + i * 58, 8));
                cx.DrawLine(pen, new Point(35, 88), new Point(432, 88));
                cx.Pop();
                cx.PushOpacity(0.55);
                cx.DrawRoundedRectangle(null, pen, new Rect(254, 10, 133, 75), 5, 5);
                cx.DrawLine(pen, new Point(266, 28), new Point(375, 28));
                cx.DrawLine(pen, new Point(318, 12), new Point(318, 41));
                cx.DrawRoundedRectangle(Appearance.Highlight, null, new Rect(311, 35, 14, 10), 2, 2);
                cx.DrawLine(pen, new Point(318, 45), new Point(318, 51));
                for (int i = 0; i < 5; i++) cx.DrawLine(pen, new Point(299, 73 - i * 4), new Point(336, 73 - i * 4));
                cx.DrawLine(pen, new Point(275, 78), new Point(365, 78));
                cx.Pop();
                // The spools are drawn in order, so each one overlaps the one before it. The third
                // is smaller and drawn at 65% opacity.
                cx.DrawImage(Create("#4ABCAA"), new Rect(113, 21, 62, 62));
                cx.DrawImage(Create("#57A3D9"), new Rect(165, 9, 74, 74));
                cx.PushOpacity(0.65);
                cx.DrawImage(Create("#E8AB57"), new Rect(212, 39, 45, 45));
                cx.Pop();
            }
            // Freezing makes the drawing and the image read-only, so they can be shared between
            // elements and threads.
            group.Freeze();
            DrawingImage image = new DrawingImage(group);
            image.Freeze();
            return image;
        }

        public static ImageSource Create(string hex)
        {
            // The substituted default also becomes the cache key, so null and empty input share
            // one cached image.
            hex = string.IsNullOrEmpty(hex) ? "#8995A3" : hex;
            // The cache is keyed by the exact string, so "#fff" and "#FFFFFF" are stored as
            // separate entries.
            ImageSource cached; if (cache.TryGetValue(hex, out cached)) return cached;
            Color color;
            // A string that cannot be parsed falls back to gray and is still cached under that
            // string.
            try { color = (Color)ColorConverter.ConvertFromString(hex); }
            catch { color = Colors.Gray; }
            DrawingGroup g = new DrawingGroup();
            using (DrawingContext cx = g.Open())
            {
                // Тень
                cx.DrawEllipse(new SolidColorBrush(Color.FromArgb(30, 0, 0, 0)), null, new Point(34, 58), 24, 4);
                // Спиндл (серые диски)
                LinearGradientBrush spindBrush = new LinearGradientBrush(Color.FromRgb(108, 119, 130), Color.FromRgb(39, 48, 60), 35);
                // The layer order is: back disc at (27,29), coloured strip, ten dark lines over
                // the strip, then the front disc at (39,31) covering part of it.
                cx.DrawEllipse(spindBrush, new Pen(Ui.Brush("#273644"), 1), new Point(27, 29), 22, 25);
                cx.DrawRoundedRectangle(new SolidColorBrush(color), null, new Rect(25, 9, 17, 43), 2, 2);
                // For i from 0 to 9, the lines sit at y=12 to y=48 in steps of 4, inside the
                // strip's span of y=9 to y=52.
                for (int i = 0; i < 10; i++) cx.DrawLine(new Pen(new SolidColorBrush(Color.FromArgb(55, 0, 0, 0)), .7), new Point(28, 12 + i * 4), new Point(44, 12 + i * 4));
                cx.DrawEllipse(spindBrush, new Pen(Ui.Brush("#283440"), 1), new Point(39, 31), 22, 26);

                // Филамент в спиндле: свод цвета + блик света
                RadialGradientBrush body = new RadialGradientBrush();
                // The gradient runs from the lightened colour near the upper-left origin, through
                // the base colour at 55%, to the darkened colour at the rim.
                body.GradientOrigin = new Point(.3, .22);
                body.GradientStops.Add(new GradientStop(Light(color), 0));
                body.GradientStops.Add(new GradientStop(color, 0.55));
                body.GradientStops.Add(new GradientStop(Dark(color), 1));
                cx.DrawEllipse(body, new Pen(new SolidColorBrush(Color.FromArgb(120, 255, 255, 255)), .7), new Point(39, 31), 18, 22);
                // Six faint rings grow from radii 8x10 to 16.25x20, staying inside the 18x22 body.
                for (int i = 0; i < 6; i++) cx.DrawEllipse(null, new Pen(new SolidColorBrush(Color.FromArgb(65, 255, 255, 255)), .65), new Point(39, 31), 8 + i * 1.65, 10 + i * 2.0);
                cx.DrawEllipse(Ui.Brush("#CFD7DC"), new Pen(Ui.Brush("#52616D"), 1), new Point(39, 31), 7, 9);
                cx.DrawEllipse(Ui.Brush("#293744"), null, new Point(39, 31), 4, 5.5);
                cx.DrawEllipse(new SolidColorBrush(Color.FromArgb(125, 255, 255, 255)), null, new Point(30, 16), 3.5, 5);
            }
            // The cache stops growing at 512 entries. Later colours are still drawn and returned,
            // just not stored, and nothing is ever evicted.
            g.Freeze(); DrawingImage image = new DrawingImage(g); image.Freeze(); if (cache.Count < 512) cache[hex] = image; return image;
        }
        /// <summary>
        /// Light moves each channel 40% of the way toward 255, for example R=100 becomes
        /// 100+155*0.4=162. Dark scales each channel to 70%, so 100 becomes 70. Both stay within 0
        /// to 255, and the byte cast truncates.
        /// </summary>
        static Color Light(Color c) { return Color.FromRgb((byte)(c.R + (255 - c.R) * .4), (byte)(c.G + (255 - c.G) * .4), (byte)(c.B + (255 - c.B) * .4)); }
        static Color Dark(Color c) { return Color.FromRgb((byte)(c.R * .7), (byte)(c.G * .7), (byte)(c.B * .7)); }
        static Dictionary<string, ImageSource> cache = new Dictionary<string, ImageSource>();
    }
}
