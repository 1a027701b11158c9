/*
 * Encode copies the pixels as ARGB ints and snaps Bits up to a supported depth. In Safe mode it
 * raises the depth when there is alpha or too many colours. For palette depths it merges the
 * colours into buckets, builds the palette and maps each bucket to an index. It then packs every
 * row into a Bitmap of the target format, which GDI+ saves as a PNG. Both public methods share
 * Encode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace PeldeLia.PNG
{
    /// <summary>
    /// Bits is the PNG's bits per pixel: 32 (ARGB), 24 (RGB) or 8, 4, 1 (a palette of 256, 16, 2 colours).
    /// GDI+ writes a PNG in the bitmap's own pixel format, so the pixels are first put into that format.
    /// Unsafe, colours are merged until they fit; Safe, the depth is raised instead, so nothing is lost.
    /// </summary>
    public static class PNGCompress
    {
        public static void SaveImage(HCImage Image, string Location, int Bits, bool Safe)
        {
            File.WriteAllBytes(Location, Encode(Image, Bits, Safe));
        }
        public static string SaveImageToBase64(HCImage Image, int Bits, bool Safe)
        {
            return Convert.ToBase64String(Encode(Image, Bits, Safe));
        }

        private static byte[] Encode(HCImage Image, int Bits, bool Safe)
        {
            int W = Image.Width, H = Image.Height;
            int[] Pixels = new int[W * H];
            Marshal.Copy(Image.CreatePointerToData(), Pixels, 0, Pixels.Length);
            Image.ReleasePointerToData();
            // Any request rounds up to the next supported depth, e.g. 2 becomes 4, 16 becomes 24
            // and 30 becomes 32.
            Bits = Bits <= 1 ? 1 : Bits <= 4 ? 4 : Bits <= 8 ? 8 : Bits <= 24 ? 24 : 32;
            if (Safe)
            {
                // libgdiplus writes no palette transparency (tRNS), so only 32 bits keep alpha everywhere.
                if (Pixels.Any(P => (uint)P < 0xFF000000))
                {
                    Bits = 32;
                }
                // Counting stops at 257, which is enough to tell that 256 palette slots are too
                // few. For example, 20 colours at 4 bits is more than 16, so the depth rises to 8.
                int Count = Pixels.Distinct().Take(257).Count();
                while (Bits <= 8 && Count > 1 << Bits)
                {
                    Bits = Bits == 1 ? 4 : Bits == 4 ? 8 : 24;
                }
            }
            PixelFormat Format = Bits == 32 ? PixelFormat.Format32bppArgb : Bits == 24 ? PixelFormat.Format24bppRgb
                : Bits == 8 ? PixelFormat.Format8bppIndexed : Bits == 4 ? PixelFormat.Format4bppIndexed : PixelFormat.Format1bppIndexed;
            using (Bitmap Result = new Bitmap(W, H, Format))
            {
                int Mask = 0;
                Dictionary<int, int> Index = null;
                if (Bits <= 8)
                {
                    // Colours are merged by dropping low bits of each channel until they fit the palette
                    // (the most used ones are kept if even one bit each is too many); a bucket is its mean.
                    Dictionary<int, long[]> Buckets = null;
                    // The first pass, with Shift 0, keeps exact colours. At Shift 2 the mask is
                    // 0xFCFCFCFC, which drops the two low bits of every channel. The loop ends
                    // once the buckets fit or Shift reaches 8.
                    for (int Shift = 0; Shift < 8 && (Buckets == null || Buckets.Count > 1 << Bits); Shift++)
                    {
                        Mask = (0xFF >> Shift << Shift) * 0x01010101;
                        Buckets = new Dictionary<int, long[]>();
                        foreach (int P in Pixels)
                        {
                            long[] S;
                            if (!Buckets.TryGetValue(P & Mask, out S))
                            {
                                Buckets[P & Mask] = S = new long[5];
                            }
                            for (int K = 0; K < 4; K++)
                            {
                                // K = 0..3 picks blue, green, red and alpha from the low byte up.
                                // S[4] counts the pixels in the bucket.
                                S[K] += (P >> 8 * K) & 0xFF;
                            }
                            S[4]++;
                        }
                    }
                    int[] Keys = Buckets.Keys.ToArray();
                    // The mean is rounded by adding half the count before dividing, e.g. a sum of
                    // 5 over 2 pixels gives 3.
                    int[][] Mean = Keys.Select(Key => Enumerable.Range(0, 4).Select(K => (int)((Buckets[Key][K] + Buckets[Key][4] / 2) / Buckets[Key][4])).ToArray()).ToArray();
                    // The buckets used by the most pixels fill the palette, at most 1 << Bits of
                    // them.
                    int[][] Palette = Enumerable.Range(0, Keys.Length).OrderByDescending(I => Buckets[Keys[I]][4]).Take(1 << Bits).Select(I => Mean[I]).ToArray();
                    ColorPalette Pal = Result.Palette;
                    for (int I = 0; I < Palette.Length; I++)
                    {
                        // Mean stores channels from blue upward, so index 3 is alpha and index 0
                        // is blue.
                        Pal.Entries[I] = Color.FromArgb(Palette[I][3], Palette[I][2], Palette[I][1], Palette[I][0]);
                    }
                    Result.Palette = Pal;
                    Index = new Dictionary<int, int>();
                    for (int I = 0; I < Keys.Length; I++)
                    {
                        // Each bucket maps to the palette entry nearest its mean by squared
                        // distance over all four channels. Buckets left out of the palette
                        // therefore take their closest kept colour.
                        Index[Keys[I]] = Enumerable.Range(0, Palette.Length).OrderBy(J => Enumerable.Range(0, 4).Sum(K => (Palette[J][K] - Mean[I][K]) * (Palette[J][K] - Mean[I][K]))).First();
                    }
                }
                BitmapData Data = Result.LockBits(new Rectangle(0, 0, W, H), ImageLockMode.WriteOnly, Format);
                byte[] Row = new byte[Data.Stride];
                for (int Y = 0; Y < H; Y++)
                {
                    // Sub-byte pixels are OR-ed into the row, so it must start from zero each
                    // time.
                    Array.Clear(Row, 0, Row.Length);
                    for (int X = 0; X < W; X++)
                    {
                        // The lookup key uses the same final Mask as the buckets were built with.
                        int V = Index == null ? Pixels[Y * W + X] : Index[Pixels[Y * W + X] & Mask], Bit = X * Bits;
                        if (Bits >= 8)
                        {
                            for (int K = 0; K < Bits / 8; K++)
                            {
                                // Bytes are written low first. At 24 bits this drops alpha, and at
                                // 8 bits it writes just the index.
                                Row[Bit / 8 + K] = (byte)(V >> 8 * K);
                            }
                        }
                        else
                        {
                            // The leftmost pixel takes the high bits. At 4 bits, X = 0 shifts by 4
                            // and X = 1 by 0; at 1 bit, X = 3 shifts by 4.
                            Row[Bit / 8] |= (byte)(V << 8 - Bits - Bit % 8);
                        }
                    }
                    Marshal.Copy(Row, 0, Data.Scan0 + Y * Data.Stride, Row.Length);
                }
                Result.UnlockBits(Data);
                MemoryStream Output = new MemoryStream();
                Result.Save(Output, ImageFormat.Png);
                return Output.ToArray();
            }
        }
    }
}
