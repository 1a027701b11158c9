// PLACEHOLDER: to be written for real.
namespace PeldeLia.Utilities
{
    public static class ShortcutArt
    {
        // Uses: Menus/HCMenuItem.cs:196
        public static int GetWidth(PeldeLia.Menus.ShortcutKey Key, HCRectangle Bounds) { throw null; }
        // Uses: Menus/HCMenuItem.cs:238
        public static void Draw(HCGraphics Canvas, PeldeLia.Menus.ShortcutKey Key, HCRectangle Bounds, HCBrush Text, HCBrush Back) { throw null; }
    }
}
