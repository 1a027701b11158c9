/*
 * Saves HCImage pixels as PNG, JPEG and ICO, then reads each file back through System.Drawing to
 * check its pixel format, size and colours. Make fills an image with a diagonal stripe pattern.
 * ReadBack loads a saved file and deletes it, and AssertPixels compares every pixel against the
 * same pattern. The PNG and JPEG base64 savers are also checked to give the same bytes as the file
 * savers.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using PeldeLia;
using Xunit;

public class ImagingTests
{
    // An image whose pixel (X, Y) is Colors[(X + Y) % Colors.Length].
    static HCImage Make(int W, int H, params Color[] Colors)
    {
        var Image = new HCImage(W, H);
        for (int Y = 0; Y < H; Y++)
            for (int X = 0; X < W; X++)
                Image.ToNative().SetPixel(X, Y, Colors[(X + Y) % Colors.Length]);
        return Image;
    }

    static Bitmap ReadBack(string Location)
    {
        // The bytes are read into memory before the file is deleted. GDI+ keeps using the stream
        // for the bitmap's lifetime, so the MemoryStream is left open.
        var Bytes = File.ReadAllBytes(Location);
        File.Delete(Location);
        return new Bitmap(new MemoryStream(Bytes));
    }

    static void AssertPixels(Bitmap Read, int W, int H, params Color[] Colors)
    {
        // Colours are compared through ToArgb, because a named colour and the same colour built
        // from numbers are not Equal as Color values.
        Assert.Equal(new Size(W, H), Read.Size);
        for (int Y = 0; Y < H; Y++)
            for (int X = 0; X < W; X++)
                Assert.Equal(Colors[(X + Y) % Colors.Length].ToArgb(), Read.GetPixel(X, Y).ToArgb());
    }

    /// <summary>
    /// Four opaque colours, so even a 4-bit palette can hold them exactly.
    /// </summary>
    static readonly Color[] Four = { Color.Red, Color.FromArgb(0, 160, 0), Color.FromArgb(32, 64, 192), Color.White };

    [Fact]
    public void PngAtEachBitDepthReadsBackInThatFormatWithItsColours()
    {
        string Location = Path.GetTempFileName();
        using (var Image = Make(7, 5, Four))
        {
            // Each bit depth is paired with the pixel format GDI+ should report when it reads the
            // file.
            foreach (var Case in new[] { (32, PixelFormat.Format32bppArgb), (24, PixelFormat.Format24bppRgb), (4, PixelFormat.Format4bppIndexed) })
            {
                Image.SavePNG(Location, Case.Item1);
                Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(Location)), Image.SavePNGToBase64(Case.Item1));
                using (var Read = ReadBack(Location))
                {
                    Assert.Equal(Case.Item2, Read.PixelFormat);
                    AssertPixels(Read, 7, 5, Four);
                }
            }
        }
    }

    [Fact]
    public void SafePngRaisesTheBitDepthRatherThanLoseColoursOrTransparency()
    {
        string Location = Path.GetTempFileName();
        // Twenty distinct colours, more than a 4-bit palette's 16; for example, I = 1 gives (12,
        // 243, 5).
        var Twenty = Enumerable.Range(0, 20).Select(I => Color.FromArgb(I * 12, 255 - I * 12, I * 5)).ToArray();
        using (var Image = Make(20, 3, Twenty))
        {
            Image.SavePNG(Location, 4);
            using (var Read = ReadBack(Location))
            {
                Assert.Equal(PixelFormat.Format4bppIndexed, Read.PixelFormat);
                // Plain SavePNG at 4 bits reduces the colours, so only between 2 and 16 distinct
                // ones remain in the first row.
                Assert.InRange(Enumerable.Range(0, 20).Select(X => Read.GetPixel(X, 0)).Distinct().Count(), 2, 16);
            }
            // SaveSafe asked for 4 bits writes 8-bit indexed, which keeps all twenty colours
            // exactly.
            Image.SaveSafe(Location, 4);
            using (var Read = ReadBack(Location))
            {
                Assert.Equal(PixelFormat.Format8bppIndexed, Read.PixelFormat);
                AssertPixels(Read, 20, 3, Twenty);
            }
        }
        // Half and fully transparent pixels: asked for 8 bits, SaveSafe writes 32-bit ARGB so the
        // alpha values survive.
        var Clear = new[] { Color.Red, Color.FromArgb(128, 10, 20, 30), Color.Transparent };
        using (var Image = Make(4, 4, Clear))
        {
            Image.SaveSafe(Location, 8);
            using (var Read = ReadBack(Location))
            {
                Assert.Equal(PixelFormat.Format32bppArgb, Read.PixelFormat);
                AssertPixels(Read, 4, 4, Clear);
            }
        }
    }

    [Fact]
    public void JpegKeepsColoursWithinToleranceAndLowerQualityIsSmaller()
    {
        string Location = Path.GetTempFileName();
        // Black dots sit where X + Y is a multiple of 7 and X is 4 to 11 within its block. Every
        // other pixel takes Four[X / 16 + Y / 16 * 2], so (20, 5) gets Four[1].
        using (var Image = new HCImage(32, 32))
        {
            // Four flat 16x16 blocks plus some texture, so that quality shows in the size.
            for (int Y = 0; Y < 32; Y++)
                for (int X = 0; X < 32; X++)
                    Image.ToNative().SetPixel(X, Y, (X + Y) % 7 == 0 && X % 16 > 3 && X % 16 < 12 ? Color.Black : Four[X / 16 + Y / 16 * 2]);
            // Quality 0.2 is saved first and then 0.9 into the same file, so the larger size must
            // come from the higher quality.
            Image.SaveJPEG(Location, 0.2f);
            long Small = new FileInfo(Location).Length;
            Image.SaveJPEG(Location, 0.9f);
            Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(Location)), Image.SaveJPEGToBase64(0.9f));
            Assert.True(new FileInfo(Location).Length > Small);
            using (var Read = ReadBack(Location))
            {
                Assert.Equal(new Size(32, 32), Read.Size);
                for (int I = 0; I < 4; I++)
                {
                    Color Got = Read.GetPixel(I % 2 * 16 + 1, I / 2 * 16 + 1), Want = Four[I];
                    Assert.True(Math.Abs(Got.R - Want.R) + Math.Abs(Got.G - Want.G) + Math.Abs(Got.B - Want.B) < 30, Got + " vs " + Want);
                }
            }
        }
    }

    [Fact]
    public void IcoOpensAsIconAndAsBitmapWithSizeAndColours()
    {
        string Location = Path.GetTempFileName();
        // Half and fully transparent colours at a 20 by 12 size, so the icon has to keep alpha and
        // a non-square size.
        var Colors = new[] { Color.Red, Color.FromArgb(128, 10, 20, 30), Color.Transparent, Color.FromArgb(0, 160, 0) };
        using (var Image = Make(20, 12, Colors))
        {
            Image.SaveICO(Location);
            // The file is opened once as an Icon to check the size it reports, then as a Bitmap to
            // check the pixels.
            using (var Icon = new Icon(Location))
                Assert.Equal(new Size(20, 12), Icon.Size);
            using (var Read = ReadBack(Location))
                AssertPixels(Read, 20, 12, Colors);
        }
    }
}
