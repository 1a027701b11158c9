// PLACEHOLDER: to be written for real.
namespace PeldeLia.Utilities
{
    public static class ImageManager
    {
        // Uses: Utilities/Art.cs:355, Utilities/Art.cs:2294
        public static HCImage Get(string Name) { throw null; }
        // Uses: HCButton.cs:373, HCGraphics.cs:146, Menus/HCMenuItem.cs:203 … (6 sites in 6 files)
        public static HCImage Get(string Name, bool Light) { throw null; }
        // Uses: CharacterForm.cs:85, MessageForm.cs:41
        public static HCIcon GetIconFromImage(string Name) { throw null; }
        // Uses: MessageForm.cs:34
        public static bool Contains(string Name) { throw null; }
    }
}
