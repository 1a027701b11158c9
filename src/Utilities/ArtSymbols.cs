// PLACEHOLDER: to be written for real.
namespace PeldeLia.Utilities
{
    public static class ArtSymbols
    {
        // Uses: FlatFormButton.cs:201, FlatFormButton.cs:237, FlatFormButton.cs:279 … (11 sites in 5 files)
        public static HCPath Get(Symbols Symbol, HCRectangleD Bounds) { throw null; }
        // Uses: Menus/HCMenuItem.cs:247, Menus/HCToolbarButton.cs:421, ScrollPlus.cs:532 … (12 sites in 4 files)
        public static HCPath Get(Symbols Symbol, HCRectangle Bounds) { throw null; }
    }
}
