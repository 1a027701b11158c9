// PLACEHOLDER: to be written for real.
namespace PeldeLia.ICON
{
    public static class IcoEncoder
    {
        // Uses: HCImage.cs:271
        public static void Save(HCImage Image, string Location) { throw null; }
    }
}
