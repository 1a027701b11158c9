// PLACEHOLDER: to be written for real.
namespace PeldeLia.PNG
{
    public static class PNGCompress
    {
        // Uses: HCImage.cs:252, HCImage.cs:278
        public static void SaveImage(HCImage Image, string Location, int Bits, bool Safe) { throw null; }
        // Uses: HCImage.cs:263
        public static string SaveImageToBase64(HCImage Image, int Bits, bool Safe) { throw null; }
    }
}
