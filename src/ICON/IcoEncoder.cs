using System.IO;
using System.Runtime.InteropServices;

namespace PeldeLia.ICON
{
    /// <summary>
    /// GDI+ has no icon encoder, so the .ico is written here: one 32bpp image at the image's own size,
    /// stored as a bottom-up BMP with an empty AND mask (the alpha channel carries the transparency).
    /// </summary>
    public static class IcoEncoder
    {
        public static void Save(HCImage Image, string Location)
        {
            int W = Image.Width, H = Image.Height, MaskSize = (W + 31) / 32 * 4 * H;
            byte[] Pixels = new byte[W * H * 4];
            Marshal.Copy(Image.CreatePointerToData(), Pixels, 0, Pixels.Length);
            Image.ReleasePointerToData();
            using (BinaryWriter Output = new BinaryWriter(File.Create(Location)))
            {
                // ICONDIR (reserved, type 1 = icon, one entry), then the entry (a side of 256 or more is written as 0).
                Output.Write((short)0);
                Output.Write((short)1);
                Output.Write((short)1);
                Output.Write((byte)(W < 256 ? W : 0));
                Output.Write((byte)(H < 256 ? H : 0));
                Output.Write((short)0);
                Output.Write((short)1);
                Output.Write((short)32);
                Output.Write(40 + Pixels.Length + MaskSize);
                Output.Write(22);
                // BITMAPINFOHEADER; the height counts the colour rows and the mask rows.
                Output.Write(40);
                Output.Write(W);
                Output.Write(H * 2);
                Output.Write((short)1);
                Output.Write((short)32);
                Output.Write(0);
                Output.Write(Pixels.Length + MaskSize);
                Output.Write(new byte[16]);
                for (int Y = H - 1; Y >= 0; Y--)
                {
                    Output.Write(Pixels, Y * W * 4, W * 4);
                }
                Output.Write(new byte[MaskSize]);
            }
        }
    }
}
