// PLACEHOLDER: to be written for real.
namespace PeldeLia.JPEG
{
    public static class JPEGCompress
    {
        // Uses: HCImage.cs:288
        public static void Save(HCImage Image, string Location, float Quality) { throw null; }
        // Uses: HCImage.cs:295
        public static string SaveToBase64(HCImage Image, float Quality) { throw null; }
    }
}
