/*
 * Writes an HCImage as a JPEG, either to a file or to a Base64 string. Both routes share the
 * private stream overload, which passes the quality as the encoder's single parameter.
 */
using System;
using System.Drawing.Imaging;
using System.IO;

namespace PeldeLia.JPEG
{
    /// <summary>
    /// Quality is the JPEG encoder's 0..100 (HCImage scales its 0..1 fraction).
    /// </summary>
    public static class JPEGCompress
    {
        public static void Save(HCImage Image, string Location, float Quality)
        {
            using (FileStream Output = File.Create(Location))
            {
                Save(Image, Output, Quality);
            }
        }
        public static string SaveToBase64(HCImage Image, float Quality)
        {
            MemoryStream Output = new MemoryStream();
            Save(Image, Output, Quality);
            // ToArray copies only the bytes written, not the stream's whole buffer.
            return Convert.ToBase64String(Output.ToArray());
        }

        private static void Save(HCImage Image, Stream Output, float Quality)
        {
            EncoderParameters Parameters = new EncoderParameters(1);
            // The quality is rounded to the encoder's long value, e.g. 85.6 becomes 86.
            Parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)Math.Round(Quality));
            Image.ToNative().Save(Output, HCImage.GetEncoderInfo("image/jpeg"), Parameters);
        }
    }
}
