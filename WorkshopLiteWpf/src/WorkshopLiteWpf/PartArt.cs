/*
 * Picks a picture type for each spare part and draws a small vector icon for it; StockOperations
 * changes stock counts and the machine's used-part list. Keys and the Et, En and Ru label arrays
 * are matched by position. Kind uses a part's own PictureKind unless it is "auto" or unknown, and
 * otherwise guesses from keywords in the name, then the category. ForPart prefers a stored bitmap
 * and falls back to Create, which draws each kind once on a 100×80 canvas and caches the frozen
 * image. The stock methods change the in-memory data first, call Store.Save, and undo their
 * changes before rethrowing if the save fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace WorkshopLiteWpf
{
    public static class PartArt
    {
        /// <summary>
        /// The order of this array must match the three label arrays, because Label looks up the
        /// text at the same index. Picker also lists the entries in this order, with "auto" first
        /// at index 0.
        /// </summary>
        public static readonly string[] Keys = new[]{"auto","other","sparkplug","stator","rotor","gear","electronics","switch","housing","cable","screw","bushing","chuck","brushes","grease","bearing","seal","filter","belt"};
        static readonly string[] Et = new[]{"Automaatne nimetuse järgi","Muu varuosa","Süüteküünal","Staator","Rootor","Hammasratas","Elektroonika","Lüliti","Korpus","Juhe / kaabel","Kruvi","Puks","Padrun","Süsiharjad","Määre","Laager","Tihend","Filter","Rihm"};
        static readonly string[] En = new[]{"Automatic from name","Other part","Spark plug","Stator","Rotor","Gear","Electronics","Switch","Housing","Cable","Screw","Bushing","Chuck","Carbon brushes","Grease","Bearing","Seal","Filter","Belt"};
        static readonly string[] Ru = new[]{"По названию автоматически","Другая запчасть","Свеча зажигания","Статор","Ротор","Шестерня","Электроника","Выключатель","Корпус","Провод / кабель","Винт","Втулка","Патрон","Угольные щётки","Смазка","Подшипник","Уплотнение","Фильтр","Ремень"};
        /// <summary>
        /// In each group, the first entry is the key that is returned; only the entries after it
        /// are matched, as case-insensitive substrings. Groups are tried in this order, and the
        /// first hit wins. For example, "Korpuse kruvi" contains "korpus", so it becomes "housing"
        /// before the screw group is ever checked.
        /// </summary>
        static readonly string[][] Words = new[]{new[]{"sparkplug","küünal","kuunal","spark plug","свеч"},new[]{"stator","staator","статор"},new[]{"rotor","rootor","armatuur","armature","ротор","якорь"},new[]{"gear","hammasratas","hammasrat","hammasülekan","gear","шестер"},new[]{"electronics","elektroon","trükkplaat","kontroller","pcb","circuit","controller","электрон","плата"},new[]{"switch","lüliti","luliti","switch","выключател","переключател"},new[]{"housing","korpus","housing","casing","корпус"},new[]{"cable","juhe","juhtm","kaabel","cable","wire","кабель","провод"},new[]{"screw","kruvi","polt","mutter","screw","bolt","nut","винт","болт","гайк"},new[]{"bushing","puks","bushing","bush","втулк"},new[]{"chuck","padrun","chuck","патрон"},new[]{"brushes","harjad","süsihari","süsihar","brush","щетк","щётк"},new[]{"grease","määre","määrd","grease","смазк"},new[]{"bearing","laager","bearing","подшип"},new[]{"seal","tihend","o-ring","oring","seal","gasket","уплотн","проклад"},new[]{"filter","filter","filtri","фильтр"},new[]{"belt","rihm","belt","ремень","ремня"}};
        /// <summary>
        /// Keyed by the normalized key, so each icon is drawn at most once and the same image
        /// instance is then reused.
        /// </summary>
        static readonly Dictionary<string, ImageSource> Cache = new Dictionary<string, ImageSource>();
        static readonly Brush Metal = new LinearGradientBrush(Color.FromRgb(230,239,245), Color.FromRgb(117,143,160), 90), Copper = new LinearGradientBrush(Color.FromRgb(239,177,95), Color.FromRgb(169,89,43), 65);
        static readonly Brush Ink = B("#243E4C"), Teal = B("#278C81"), Pale = B("#E5F3F0");
        static Brush B(string color) { return (Brush)new BrushConverter().ConvertFromString(color); }
        /// <summary>
        /// The path string uses WPF path markup. Every shape drawn this way gets the same 1.6-wide
        /// Ink outline.
        /// </summary>
        static void Path(DrawingContext d, string path, Brush fill) { d.DrawGeometry(fill, new Pen(Ink,1.6), Geometry.Parse(path)); }
        static void Line(DrawingContext d, double x, double y, double x2, double y2, Brush b, double width) { d.DrawLine(new Pen(b,width),new Point(x,y),new Point(x2,y2)); }
        static void Ring(DrawingContext d, double x, double y, double radius, Brush b, double width) { d.DrawEllipse(null,new Pen(b,width),new Point(x,y),radius,radius); }
        /// <summary>
        /// Null and unrecognised keys both become "auto", so callers can index Keys with the result
        /// without a range check.
        /// </summary>
        public static string Normalize(string key) { return Array.IndexOf(Keys, key) < 0 ? "auto" : key; }
        public static string Guess(string name, string category) {
            // The whole name is checked against every group before the category is looked at. A
            // null name or category is treated as an empty string and never matches.
            foreach (string text in new[]{name ?? "", category ?? ""}) foreach (string[] group in Words) if (group.Skip(1).Any(word => text.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0)) return group[0];
            return "other";
        }
        /// <summary>
        /// A null part gives Normalize(null), which is "auto", and then Guess(null, null), so the
        /// result is "other".
        /// </summary>
        public static string Kind(Part part) { string kind = Normalize(part == null ? null : part.PictureKind); return kind != "auto" ? kind : Guess(part == null ? null : part.Name, part == null ? null : part.Category); }
        /// <summary>
        /// Normalize keeps the index valid. Any language code other than "en" or "ru" uses the
        /// Estonian labels.
        /// </summary>
        public static string Label(string key) { int i = Array.IndexOf(Keys, Normalize(key)); return (L.Code=="en" ? En : L.Code=="ru" ? Ru : Et)[i]; }
        /// <summary>
        /// large selects the preview bitmap instead of the regular one. A null result from either
        /// loader falls back to the drawn icon for the part's kind.
        /// </summary>
        public static ImageSource ForPart(Part part, bool large) { ImageSource image = large ? Store.LoadPartPreviewBitmap(part) : Store.LoadBitmap(part); return image ?? Create(Kind(part)); }
        public static ComboBox Picker(string key) {
            ComboBox combo = new ComboBox { Padding = new Thickness(6), MaxDropDownHeight = 360 };
            foreach (string item in Keys) {
                StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
                panel.Children.Add(new Image { Source = Create(item), Width = 42, Height = 32, Margin = new Thickness(0,0,10,0) });
                panel.Children.Add(new TextBlock { Text = Label(item), VerticalAlignment = VerticalAlignment.Center });
                // Tag carries the key, so the selection can be read back without parsing the
                // displayed label.
                combo.Items.Add(new ComboBoxItem { Tag = item, Content = panel });
            }
            // An unknown or null key selects the "auto" entry at index 0.
            combo.SelectedIndex = Array.IndexOf(Keys, Normalize(key));
            return combo;
        }
        public static ImageSource Create(string key) {
            // "auto" is drawn as "other", so both share a single cache entry.
            key = Normalize(key); if (key == "auto") key = "other";
            ImageSource cached; if (Cache.TryGetValue(key, out cached)) return cached;
            DrawingGroup group = new DrawingGroup();
            using (DrawingContext d = group.Open()) {
                // This draws the shared background tile and the soft shadow near the bottom. All
                // of the coordinates below use this 100×80 space.
                d.DrawRoundedRectangle(B("#F1F6F8"), null, new Rect(0,0,100,80),10,10); d.DrawEllipse(B("#19304652"),null,new Point(50,69),33,4);
                switch (key) {
                    case "sparkplug": Path(d,"M 44,8 L 56,8 56,14 59,18 59,36 65,42 61,50 57,50 57,65 53,65 53,71 48,71 48,64 43,64 43,50 39,50 35,42 41,36 41,18 44,14 Z",Metal); d.DrawRoundedRectangle(Brushes.White,new Pen(Ink,1.3),new Rect(42,18,16,19),3,3); for(int i=0;i<4;i++)Line(d,42,21+i*4,58,21+i*4,Teal,1.5); for(int i=0;i<4;i++)Line(d,43,52+i*3,57,51+i*3,Ink,1); Line(d,48,8,52,8,Ink,4); break;
                    // Six coils are drawn at 60-degree steps around the centre (50,40). Each
                    // PushTransform is matched by a Pop so the rotation does not carry over to the
                    // next coil.
                    case "stator": Ring(d,50,40,25,Ink,17); Ring(d,50,40,24,Metal,11); for(int i=0;i<6;i++){d.PushTransform(new RotateTransform(i*60,50,40));d.DrawRoundedRectangle(Copper,new Pen(Ink,1),new Rect(42,8,16,19),4,4);for(int j=0;j<3;j++)Line(d,44,12+j*4,56,12+j*4,Ink,.7);d.Pop();} break;
                    case "rotor": Line(d,10,59,88,20,Ink,6); Path(d,"M 25,37 L 58,20 75,46 42,63 Z",Metal); for(int i=0;i<5;i++)Line(d,29+i*6,38-i*3,42+i*6,59-i*3,Copper,4); Path(d,"M 70,22 L 80,17 89,31 79,36 Z", Copper); break;
                    // The 12 teeth are drawn at 30-degree steps before the disc, so the disc
                    // covers their inner ends and only the tips show.
                    case "gear": for(int i=0;i<12;i++){d.PushTransform(new RotateTransform(i*30,50,40));d.DrawRectangle(Metal,new Pen(Ink,1),new Rect(45,8,10,13));d.Pop();} d.DrawEllipse(Metal,new Pen(Ink,2),new Point(50,40),25,25); Ring(d,50,40,11,Ink,5); d.DrawEllipse(Pale,null,new Point(50,40),7,7); break;
                    case "electronics": d.DrawRoundedRectangle(Teal,new Pen(Ink,2),new Rect(15,17,70,47),4,4); for(int i=0;i<4;i++){Line(d,23,25+i*9,42,25+i*9,B("#A6D9AD"),2);Line(d,60,25+i*9,77,25+i*9,B("#A6D9AD"),2);} d.DrawRectangle(Ink,null,new Rect(38,25,24,29)); for(int i=0;i<5;i++){Line(d,34,28+i*5,38,28+i*5,Metal,2);Line(d,62,28+i*5,67,28+i*5,Metal,2);} d.DrawEllipse(Copper,null,new Point(24,56),3,3); break;
                    case "switch": Path(d,"M 27,17 L 70,17 76,59 23,59 Z",Ink); Path(d,"M 32,21 L 65,21 68,50 29,54 Z",Teal); Line(d,48,25,48,34,Brushes.White,3); Ring(d,49,43,4,Brushes.White,1.5); Line(d,35,59,35,69,Metal,5); Line(d,62,59,62,69,Metal,5); break;
                    case "housing": Path(d,"M 17,24 Q 19,14 32,14 L 66,14 Q 83,19 83,32 L 83,55 Q 80,64 68,64 L 30,64 Q 17,63 17,51 Z",Teal); Path(d,"M 27,25 L 69,25 73,32 73,51 27,51 Z",Pale); for(int i=0;i<4;i++)Line(d,37+i*7,30,37+i*7,46,Ink,2); foreach(Point p in new[]{new Point(23,20),new Point(76,20),new Point(23,58),new Point(76,58)}) d.DrawEllipse(Metal,null,p,2,2); break;
                    case "cable": d.DrawGeometry(null,new Pen(Ink,6),Geometry.Parse("M 20,26 C 75,-5 93,45 60,59 C 25,74 10,45 40,31 C 71,15 76,43 50,48")); Line(d,20,26,12,22,Ink,6); Line(d,50,48,57,56,Ink,6); d.DrawRoundedRectangle(Teal,null,new Rect(9,12,18,13),3,3); Line(d,12,11,12,5,Metal,3); Line(d,23,11,23,5,Metal,3); Line(d,57,56,62,64,Copper,2); break;
                    // The whole screw is tilted 40 degrees about the canvas centre. The single Pop
                    // at the end removes that transform.
                    case "screw": d.PushTransform(new RotateTransform(40,50,40)); Path(d,"M 36,12 L 64,12 64,23 56,27 56,62 50,70 44,62 44,27 36,23 Z",Metal); Line(d,39,17,61,17,Ink,2); for(int i=0;i<6;i++)Line(d,44,31+i*5,56,29+i*5,Ink,1.5); d.Pop(); break;
                    case "bushing": Path(d,"M 25,26 L 25,56 C 25,72 75,72 75,56 L 75,26 Z",Copper); d.DrawEllipse(Copper,new Pen(Ink,2),new Point(50,26),25,13); d.DrawEllipse(Ink,null,new Point(50,26),12,7); Line(d,30,39,30,56,B("#E9B87F"),3); break;
                    case "chuck": Path(d,"M 31,13 L 69,13 76,25 70,53 58,65 42,65 30,53 24,25 Z",Metal); d.DrawRectangle(Ink,null,new Rect(30,25,40,16)); for(int i=0;i<6;i++)Line(d,33+i*6,26,31+i*6,40,Teal,2); Path(d,"M 41,54 L 47,54 47,69 42,69 Z",Ink); Path(d,"M 53,54 L 59,54 58,69 53,69 Z",Ink); break;
                    // The same brush and spring shape is drawn twice, with left edges at 19 and
                    // 59. Every coordinate is relative to left.
                    case "brushes": int[] x=new[]{19,59}; for(int i=0;i<x.Length;i++){int left=x[i]; d.DrawRoundedRectangle(Ink,new Pen(Metal,1),new Rect(left,37,23,26),2,2); d.DrawGeometry(null,new Pen(Copper,3),Geometry.Parse($"M {left+11},38 C {left-6},25 {left+32},27 {left+13},14")); d.DrawRectangle(Metal,new Pen(Ink,1),new Rect(left+7,8,12,8)); } break;
                    case "grease": Path(d,"M 23,18 L 68,18 64,59 55,65 33,65 25,58 Z",Teal); d.DrawRectangle(Metal,new Pen(Ink,1),new Rect(22,12,47,7)); d.DrawRectangle(Brushes.White,null,new Rect(29,31,34,18)); Path(d,"M 45,32 C 29,46 46,53 51,44 Q 53,39 45,32 Z",Copper); Line(d,65,58,83,51,Metal,5); break;
                    // Eight balls sit on a radius-20 circle at π/4 steps. For example, i = 2 gives
                    // an angle of π/2, which places the ball at (50, 60).
                    case "bearing": Ring(d,50,40,26,Metal,10); Ring(d,50,40,13,Metal,6); for(int i=0;i<8;i++){double a=i*Math.PI/4;d.DrawEllipse(Brushes.White,new Pen(Ink,1),new Point(50+20*Math.Cos(a),40+20*Math.Sin(a)),4,4);} Ring(d,50,40,31,Ink,1.5); break;
                    case "seal": d.DrawEllipse(null,new Pen(Ink,9),new Point(50,40),29,22); d.DrawEllipse(null,new Pen(Teal,2),new Point(50,40),29,22); break;
                    case "filter": d.DrawRoundedRectangle(Metal,new Pen(Ink,2),new Rect(25,15,50,50),4,4); for(int i=0;i<9;i++)Line(d,29+i*5,21,29+i*5,59,i%2==0?Copper:Brushes.White,3); d.DrawRectangle(Teal,null,new Rect(25,15,50,7)); d.DrawRectangle(Teal,null,new Rect(25,58,50,7)); break;
                    // Sixteen teeth run between the 31×18 and 36×23 ellipses at π/8 steps. For
                    // example, i = 0 draws from (81, 40) to (86, 40).
                    case "belt": d.DrawEllipse(null,new Pen(Ink,8),new Point(50,40),34,21); d.DrawEllipse(null,new Pen(Teal,2),new Point(50,40),34,21); for(int i=0;i<16;i++){double a=i*Math.PI/8;Line(d,50+31*Math.Cos(a),40+18*Math.Sin(a),50+36*Math.Cos(a),40+23*Math.Sin(a),Metal,1.5);} break;
                    // Every other key in Keys has its own case, so only "other" reaches this box
                    // shape.
                    default: Path(d,"M 19,27 L 50,12 81,27 81,58 50,72 19,58 Z",Metal); Path(d,"M 19,27 L 50,42 81,27 50,12 Z",Pale); Line(d,50,42,50,72,Ink,1.5); Line(d,35,20,66,34,Teal,8); break;
                }
            }
            // Freezing the drawing and the image makes them immutable, so one cached instance can
            // be shared by every Image that shows it.
            group.Freeze(); DrawingImage image = new DrawingImage(group); image.Freeze(); Cache[key] = image; return image;
        }
    }
    public static class StockOperations
    {
        /// <summary>
        /// delta may be negative. Any result below zero is rejected before anything changes. If the
        /// save throws, the old stock is restored and the exception is rethrown.
        /// </summary>
        public static void Adjust(Part part, decimal delta) { decimal old = part.Stock, after = old + delta; if (after < 0) throw new ArgumentException(L.T("Laos pole piisavalt.")); part.Stock = after; try { Store.Save(); } catch { part.Stock = old; throw; } }
        public static void Use(Machine machine, Part part, decimal quantity) {
            // A zero or negative quantity is rejected, as is a deleted part or a quantity larger
            // than the stock. Each case throws before any data is touched.
            if (quantity <= 0) throw new ArgumentException(L.T("Sisesta korrektne kogus.")); if (part.Deleted || part.Stock < quantity) throw new ArgumentException(L.T("Laos pole piisavalt."));
            // The used entry copies the part's name, number and sell price as they are now, and
            // stamps the local time in the sortable "s" format. The stock is reduced and the entry
            // added before the save, so the rollback below must undo both.
            decimal old=part.Stock; UsedPart used=new UsedPart{PartId=part.Id,Name=part.Name,PartNo=part.PartNo,Quantity=quantity,SellPrice=part.SellPrice,AddedAt=DateTime.Now.ToString("s")}; part.Stock-=quantity; machine.UsedParts.Add(used);
            try { Store.Save(); } catch { part.Stock=old; machine.UsedParts.Remove(used); throw; }
        }
        public static void Return(Machine machine, UsedPart used) {
            // An entry that is not in the list is ignored. If its part is no longer in
            // Store.Data.Parts, only the entry is removed and no stock is restored. The index is
            // remembered so that a rollback can reinsert the entry at its original position.
            int index=machine.UsedParts.IndexOf(used); if(index<0) return; Part part=Store.Data.Parts.FirstOrDefault(x=>x.Id==used.PartId); decimal oldStock=part==null?0:part.Stock; if(part!=null)part.Stock=oldStock+used.Quantity; machine.UsedParts.RemoveAt(index);
            try { Store.Save(); } catch { if(part!=null)part.Stock=oldStock; machine.UsedParts.Insert(index,used); throw; }
        }
    }
}
