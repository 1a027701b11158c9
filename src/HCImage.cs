/*
 * Wraps a GDI+ Bitmap and caches its width and height. Callers can read pixels, get raw pixel
 * memory and native handles, pick frames of animated images, and save in several formats. The
 * resource and file constructors copy the loaded bitmap and dispose the original, so the source is
 * not held open. Most members check MyBitmap for null first, so an image from an empty path, from
 * a null bitmap or after Dispose gives zero, null or transparent instead of throwing. PNG, JPEG
 * and ICO output is handed to PNGCompress, JPEGCompress and IcoEncoder, which receive this
 * instance.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PeldeLia.ICON;
using PeldeLia.JPEG;
using PeldeLia.PNG;

namespace PeldeLia
{
	public class HCImage : IDisposable
	{
        private Bitmap MyBitmap;
        /// <summary>
        /// Set from the bitmap at construction and after RotateFlip. Width and Height return the
        /// cached values only while MyBitmap is non-null.
        /// </summary>
        private int MyWidth;
        private int MyHeight;
        /// <summary>
        /// Holds the lock taken by CreatePointerToData until ReleasePointerToData unlocks it.
        /// </summary>
        private BitmapData MyData;
        /// <summary>
        /// Starts at 0, so SetFrame(0) on a fresh image does nothing.
        /// </summary>
        private int MyCurrentFrame;

        /// <summary>
        /// Locks the whole bitmap read-only and returns the address of its first row. The pointer
        /// is valid only until ReleasePointerToData. Rows are Width * 4 bytes apart, so a
        /// 10-pixel-wide image has 40-byte rows.
        /// </summary>
        public IntPtr CreatePointerToData()
        {
            if (MyBitmap == null)
            {
                return IntPtr.Zero;
            }
            // Asking for Format32bppArgb converts pixels of other formats during the lock, so
            // callers always read 4 bytes per pixel.
            MyData = MyBitmap.LockBits(new Rectangle(0, 0, MyWidth, MyHeight), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            return MyData.Scan0;
        }
        /// <summary>
        /// Call once after each CreatePointerToData and before locking again. Nothing is unlocked
        /// when no lock was taken or the bitmap is gone.
        /// </summary>
        public void ReleasePointerToData()
        {
            if (MyData != null)
            {
                if(MyBitmap != null)
                {
                    MyBitmap.UnlockBits(MyData);
                }
            }
        }

		public HCImage(Type NewType, string Location)
		{
			// The copy made on the next line is independent of the loaded resource, so the loaded
			// bitmap can be disposed at once.
			Bitmap B = new Bitmap(NewType, Location);
            MyBitmap = new Bitmap(B);
            B.Dispose();
            MyWidth = MyBitmap.Width;
            MyHeight = MyBitmap.Height;
		}
		public HCImage(Stream Source)
		{
			MyBitmap = new Bitmap(Source);
            MyWidth = MyBitmap.Width;
            MyHeight = MyBitmap.Height;
		}
		/// <summary>
		/// A null or empty path leaves MyBitmap null, and the image then reports zero width and
		/// height.
		/// </summary>
		public HCImage(string Location)
		{
            if (!string.IsNullOrEmpty(Location))
            {
                Bitmap B = new Bitmap(Location);
                MyBitmap = new Bitmap(B);
                B.Dispose();
                MyWidth = MyBitmap.Width;
                MyHeight = MyBitmap.Height;
            }
		}
		/// <summary>
		/// The bitmap is used as given, not copied, so disposing this HCImage also disposes the
		/// caller's bitmap.
		/// </summary>
		public HCImage(Bitmap NewBitmap)
		{
			MyBitmap = NewBitmap;
            if (MyBitmap != null)
            {
                MyWidth = MyBitmap.Width;
                MyHeight = MyBitmap.Height;
            }
		}
		public HCImage(int NewWidth, int NewHeight)
		{
            MyBitmap = new Bitmap(NewWidth, NewHeight);
            if (MyBitmap != null)
            {
                MyWidth = MyBitmap.Width;
                MyHeight = MyBitmap.Height;
            }
		}
		public HCImage(int NewWidth, int NewHeight, PixelFormat Format)
		{
			MyBitmap = new Bitmap(NewWidth, NewHeight, Format);
            if (MyBitmap != null)
            {
                MyWidth = MyBitmap.Width;
                MyHeight = MyBitmap.Height;
            }
		}
        /// <summary>
        /// The sizes are re-read after the flip because turning by 90 or 270 degrees swaps them.
        /// For example, 100x50 becomes 50x100.
        /// </summary>
        public void RotateFlip(RotateFlipType RF)
        {
            if (MyBitmap != null)
            {
                MyBitmap.RotateFlip((System.Drawing.RotateFlipType)RF);
                MyWidth = MyBitmap.Width;
                MyHeight = MyBitmap.Height;
            }
        }

        /// <summary>
        /// GetPixel throws for points outside 0..Width-1 or 0..Height-1. With no bitmap, the result
        /// is transparent.
        /// </summary>
        public HCColor GetColor(HCPoint P)
        {
            if (MyBitmap == null)
            {
                return HCColors.Transparent;
            }
            return new HCColor(MyBitmap.GetPixel(P.X, P.Y));
        }
        public HCColor GetColor(int X, int Y)
        {
            if (MyBitmap == null)
            {
                return HCColors.Transparent;
            }
            return new HCColor(MyBitmap.GetPixel(X, Y));
        }
        /// <summary>
        /// Each call creates a new native icon handle that the caller must free. HCIcon's handle
        /// constructors can wrap it.
        /// </summary>
        public IntPtr GetHicon()
        {
            if (MyBitmap == null)
            {
                return IntPtr.Zero;
            }
            return MyBitmap.GetHicon();
        }
        /// <summary>
        /// Each call creates a new native bitmap handle that the caller must delete.
        /// </summary>
        public IntPtr GetHbitmap()
        {
            if (MyBitmap == null)
            {
                return IntPtr.Zero;
            }
            return MyBitmap.GetHbitmap();
        }

        public int Width
		{
			get
			{
                if (MyBitmap == null)
                {
                    return 0;
                }
                return MyWidth;
			}
		}
        public int Height
		{
			get
			{
                if (MyBitmap == null)
                {
                    return 0;
                }
                return MyHeight;
			}
		}

        public Bitmap ToNative()
        {
            return MyBitmap;
        }

		/// <summary>
		/// Gif, Jpeg and Bmp select their GDI+ encoders. Any other value, Png included, falls
		/// through to PNG.
		/// </summary>
		public void Save(Stream Source, HCImageFormats Format)
		{
            if (MyBitmap != null)
            {
                ImageFormat TheFormat = ImageFormat.Png;
                switch (Format)
                {
                    case HCImageFormats.Gif:
                        TheFormat = ImageFormat.Gif;
                        break;
                    case HCImageFormats.Jpeg:
                        TheFormat = ImageFormat.Jpeg;
                        break;
                    case HCImageFormats.Bmp:
                        TheFormat = ImageFormat.Bmp;
                        break;
                }
                MyBitmap.Save(Source, TheFormat);
            }
		}
		public void Save(string Location, HCImageFormats Format)
		{
            if (MyBitmap != null)
            {
                ImageFormat TheFormat = ImageFormat.Png;
                switch (Format)
                {
                    case HCImageFormats.Gif:
                        TheFormat = ImageFormat.Gif;
                        break;
                    case HCImageFormats.Jpeg:
                        TheFormat = ImageFormat.Jpeg;
                        break;
                    case HCImageFormats.Bmp:
                        TheFormat = ImageFormat.Bmp;
                        break;
                }
                MyBitmap.Save(Location, TheFormat);
            }
		}
        public void SavePNG(string Location, int NewBits)
        {
            SavePNG(Location, NewBits, false);
        }
        /// <summary>
        /// NewBits and Safe go to PNGCompress unchanged. SaveSafe is this call with Safe set to
        /// true.
        /// </summary>
        public void SavePNG(string Location, int NewBits, bool Safe)
        {
            if (MyBitmap != null)
            {
                PNGCompress.SaveImage(this, Location, NewBits, Safe);
            }
        }
        public string SavePNGToBase64(int NewBits)
		{
            return SavePNGToBase64(NewBits, false);
		}
        /// <summary>
        /// Returns null when there is no bitmap, so callers must check the result.
        /// </summary>
        public string SavePNGToBase64(int NewBits, bool Safe)
        {
            if (MyBitmap != null)
            {
                return PNGCompress.SaveImageToBase64(this, NewBits, Safe);
            }
            return null;
        }
        public void SaveICO(string Location)
        {
            if (MyBitmap != null)
            {
                IcoEncoder.Save(this, Location);
            }
        }
		public void SaveSafe(string Location, int NewBits)
		{
            if (MyBitmap != null)
            {
                PNGCompress.SaveImage(this, Location, NewBits, true);
            }
		}
		/// <summary>
		/// Quality is multiplied by 100 before it is passed on, so 0.85 becomes 85.
		/// </summary>
		public void SaveJPEG(string Location, float Quality)
		{
            if (MyBitmap != null)
            {
                JPEGCompress.Save(this, Location, Quality * 100);
            }
		}
		public string SaveJPEGToBase64(float Quality)
		{
            if (MyBitmap != null)
            {
                return JPEGCompress.SaveToBase64(this, Quality * 100);
            }
            return null;
		}
		/// <summary>
		/// Scans the installed encoders for an exact, case-sensitive MIME type match such as
		/// image/jpeg, and returns null if none matches.
		/// </summary>
		internal static ImageCodecInfo GetEncoderInfo(string mimeType)
		{
			ImageCodecInfo[] encoders;
			encoders = ImageCodecInfo.GetImageEncoders();
			for (int j = 0; j < encoders.Length; j++)
			{
				if (encoders[j].MimeType == mimeType)
				{
					return encoders[j];
				}
			}
			return null;
        }
        /// <summary>
        /// Always writes PNG, whatever extension Location has.
        /// </summary>
        public void Save(string Location)
        {
            if (MyBitmap != null)
            {
                MyBitmap.Save(Location, ImageFormat.Png);
            }
        }
        /// <summary>
        /// Fixed at 12; the value is not read from the image.
        /// </summary>
        public int FrameRate
        {
            get
            {
                return 12;
            }
        }
        /// <summary>
        /// Counts frames along the bitmap's first frame dimension. A still image reports 1.
        /// </summary>
        public int FrameCount
        {
            get
            {
                if (MyBitmap == null)
                {
                    return 0;
                }
                FrameDimension Dim = new FrameDimension(MyBitmap.FrameDimensionsList[0]);
                return MyBitmap.GetFrameCount(Dim);
            }
        }
        /// <summary>
        /// The call is skipped when Index equals the stored frame. Any error from selecting the
        /// frame is ignored.
        /// </summary>
        public void SetFrame(int Index)
        {
            if (MyBitmap != null)
            {
                if (Index != MyCurrentFrame)
                {
                    MyCurrentFrame = Index;
                    try
                    {
                        FrameDimension Dim = new FrameDimension(MyBitmap.FrameDimensionsList[0]);
                        MyBitmap.SelectActiveFrame(Dim, Index);
                    }
                    catch
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Clone gives a separate Bitmap, so the copy and the original can be disposed
        /// independently.
        /// </summary>
        public HCImage Duplicate()
        {
            if (MyBitmap == null)
            {
                return null;
            }
            return new HCImage((Bitmap)MyBitmap.Clone());
        }

        public void Dispose()
        {
            if (MyBitmap != null)
            {
                MyBitmap.Dispose();
                MyBitmap = null;
            }
        }

        /// <summary>
        /// Reads the cached sizes directly, so after Dispose it still shows the last size.
        /// </summary>
        public override string ToString()
        {
            return "HCImage (" + MyWidth + "," + MyHeight + ")";
        }
    }
}
