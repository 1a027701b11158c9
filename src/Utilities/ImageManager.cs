using System.Collections.Generic;

namespace PeldeLia.Utilities
{
    /// <summary>
    /// Named images: PNG resources embedded beside this class, "Name.png", with "NameLight.png"
    /// as the variant for a light surface. A name that ships no image gets a blank (transparent)
    /// placeholder, so callers can draw whatever they get. Images are made once and shared.
    /// </summary>
    public static class ImageManager
    {
        static Dictionary<string, HCImage> MyImages = new Dictionary<string, HCImage>();
        static HCImage MyBlank;

        public static HCImage Get(string Name)
        {
            return Get(Name, false);
        }

        /// <summary>
        /// Light asks for the variant drawn on a light surface at rest; where none ships, the
        /// plain image stands in.
        /// </summary>
        public static HCImage Get(string Name, bool Light)
        {
            string Key = (Light ? "L:" : ":") + Name;
            lock (MyImages)
            {
                HCImage Result;
                if (!MyImages.TryGetValue(Key, out Result))
                {
                    if (Light && Contains(Name + "Light"))
                    {
                        Result = new HCImage(typeof(ImageManager), Name + "Light.png");
                    }
                    else if (Contains(Name))
                    {
                        Result = new HCImage(typeof(ImageManager), Name + ".png");
                    }
                    else
                    {
                        if (MyBlank == null) MyBlank = new HCImage(32, 32);
                        Result = MyBlank;
                    }
                    MyImages.Add(Key, Result);
                }
                return Result;
            }
        }

        public static bool Contains(string Name)
        {
            return typeof(ImageManager).Assembly.GetManifestResourceInfo(typeof(ImageManager).Namespace + "." + Name + ".png") != null;
        }

        /// <summary>
        /// The icon carries the image and its name, so HCGraphics.DrawIcon draws the named image
        /// in the theme of the moment.
        /// </summary>
        public static HCIcon GetIconFromImage(string Name)
        {
            HCImage Image = Get(Name);
            return new HCIcon(Image.GetHicon(), Image, Name);
        }
    }
}
