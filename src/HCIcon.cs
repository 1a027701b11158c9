/*
 * Wraps a System.Drawing.Icon, optionally with the HCImage it was made from and a name for that
 * image, so the icon and its source bitmap travel together. Constructors load the icon from an
 * embedded resource, a stream, a file path or a native handle. Callers read it back with GetIcon
 * or GetImage, write it with Save, and release it with Dispose.
 */
using System;
using System.Drawing;
using System.IO;

namespace PeldeLia
{
	public class HCIcon : IDisposable
	{
        private System.Drawing.Icon MyIcon;
        private HCImage MyImage;
        private string MyImageName;

		public HCIcon(Type NewType, string Location)
		{
			MyIcon = new System.Drawing.Icon(NewType, Location);
		}
		public HCIcon(Stream Source)
		{
			MyIcon = new System.Drawing.Icon(Source);
		}
		/// <summary>
		/// A null or empty path leaves MyIcon null, and then Save and Dispose do nothing.
		/// </summary>
		public HCIcon(string Location)
		{
            if (!string.IsNullOrEmpty(Location))
            {
        		MyIcon = new System.Drawing.Icon(Location);
            }
		}
		public HCIcon(System.Drawing.Icon NewIcon)
		{
			MyIcon = NewIcon;
		}
		public HCIcon(IntPtr H, HCImage B)
		{
			// Icon.FromHandle does not take ownership of the handle, so whoever created the native
			// icon must destroy it.
			MyIcon = System.Drawing.Icon.FromHandle(H);
			MyImage = B;
		}
        public HCIcon(IntPtr H, HCImage B, string NewImageName)
        {
            MyIcon = System.Drawing.Icon.FromHandle(H);
            MyImage = B;
            MyImageName = NewImageName;
        }

        public HCImage GetImage()
        {
            return MyImage;
        }

        public string ImageName
        {
            get
            {
                return MyImageName;
            }
            set
            {
                MyImageName = value;
            }
        }

		public System.Drawing.Icon GetIcon()
		{
			return MyIcon;
		}

		public void Save(string Filename)
		{
			if (MyIcon != null)
			{
				FileStream F = HCIO.FileOpenWrite(Filename);
				MyIcon.Save(F);
				F.Close();
			}
		}
        /// <summary>
        /// Only the icon is released. MyImage stays with the caller and must be disposed
        /// separately.
        /// </summary>
        public void Dispose()
        {
            if (MyIcon != null)
            {
                MyIcon.Dispose();
                MyIcon = null;
            }
        }
	}
}
