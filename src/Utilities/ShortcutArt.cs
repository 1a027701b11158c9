using PeldeLia.Menus;

namespace PeldeLia.Utilities
{
    /// <summary>
    /// The shortcut column of a menu item: the keys read as a caption such as "Ctrl+S", on a
    /// rounded plate at the right of the box.
    /// </summary>
    public static class ShortcutArt
    {
        static HCGraphics MyMeasure;

        /// <summary>
        /// The width the column takes from the right of the item: the plate, the 2 px the box
        /// leaves on its right, and a gap before the item's own text.
        /// </summary>
        public static int GetWidth(ShortcutKey Key, HCRectangle Bounds)
        {
            return GetPlateWidth(Key, Bounds) + 2 + Bounds.Height / 2;
        }

        public static void Draw(HCGraphics Canvas, ShortcutKey Key, HCRectangle Bounds, HCBrush Text, HCBrush Back)
        {
            int Width = GetPlateWidth(Key, Bounds);
            HCRectangle Plate = new HCRectangle(Bounds.Right - Width, Bounds.Top, Width, Bounds.Height);
            Art.FillRoundRectangle(Canvas, Back, Plate, 0.25);
            Art.DrawTextInCenter(Canvas, GetCaption(Key), Bounds.Height * 0.8, Text, Plate);
        }

        static int GetPlateWidth(ShortcutKey Key, HCRectangle Bounds)
        {
            if (MyMeasure == null)
            {
                MyMeasure = HCGraphics.FromImage(new HCImage(1, 1));
            }
            double Width = MyMeasure.MeasureString(GetCaption(Key), Art.GetFont(Bounds.Height * 0.8), 2000, Art.SFormat).Width;
            return System.Math.Min(Bounds.Width, (int)System.Math.Ceiling(Width) + Bounds.Height * 2 / 3);
        }

        /// <summary>
        /// The keys in their order, joined by "+", named as ShortcutKey's text form spells them.
        /// </summary>
        static string GetCaption(ShortcutKey Key)
        {
            HCStringBuilder Builder = new HCStringBuilder();
            for (int X = 0; X < Key.Key.Length; X++)
            {
                if (X > 0) Builder.Append("+");
                Builder.Append(GetName(Key.Key[X]));
            }
            return Builder.ToString();
        }

        static string GetName(Keys K)
        {
            switch (K)
            {
                case Keys.Control: case Keys.ControlKey: return "Ctrl";
                case Keys.Shift: case Keys.ShiftKey: return "Shift";
                case Keys.Alt: case Keys.Menu: return "Alt";
                case Keys.LWin: return Tools.IsRunningOnMac ? "Cmd" : "Win";
                case Keys.Delete: return "Del";
                case Keys.Return: return "Enter";
                case Keys.OemQuestion: return "?";
                case Keys.Oemplus: case Keys.Add: return "+";
                case Keys.OemMinus: case Keys.Subtract: return "-";
                case Keys.Oemcomma: return ",";
                case Keys.OemPeriod: return ".";
                case Keys.OemBackslash: return "\\";
                case Keys.Left: return "←";
                case Keys.Right: return "→";
                case Keys.Up: return "↑";
                case Keys.Down: return "↓";
            }
            if (K >= Keys.D0 && K <= Keys.D9) return ((char)K).ToString();
            return K.ToString();
        }
    }
}
