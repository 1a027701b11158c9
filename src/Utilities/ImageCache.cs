/*
 * Process-wide cache of images fetched by URL. The first GetImage for a URL records an empty
 * entry, starts a background download and returns null. Later calls return null until the download
 * stores the image, and return the image after that. OnImageLoaded reports each stored URL, and
 * ClearTemp disposes and drops the Temp entries.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using PeldeLia;

namespace PeldeLia.Utilities {
    public class ImageCache {
        static Dictionary<string, ImageCacheItem> MyImages = new Dictionary<string, ImageCacheItem>();
        public static HCForm UIForm;
        public static event VString OnImageLoaded;
        /// <summary>
        /// The type given on the first call for a URL is the one kept. A second call while that
        /// download is pending finds the empty entry, returns null and starts no second thread.
        /// </summary>
        public static HCImage GetImage(string Url, CacheTypes NewType) {
            // The table is shared with the download threads, so every use of it holds its lock.
            lock (MyImages) {
                if (MyImages.ContainsKey(Url)) { return MyImages[Url].Image; }
                MyImages.Add(Url, new ImageCacheItem(null, NewType));
            }
            HCSafeThread.Start(new VObject(DownloadImage), Url);
            return null;
        }
        private static void DownloadImage(object OUrl) {
            string Url = (string)OUrl;
            try {
                HttpWebRequest Request = (HttpWebRequest)Tools.CreateWebRequest(Url);
                Request.AllowAutoRedirect = true;
                Request.UseDefaultCredentials = true;
                // HttpWebRequest.Timeout is in milliseconds, so this is 30 seconds.
                Request.Timeout = 30000;
                WebResponse Response = Request.GetResponse();
                HCImage Result;
                try {
                    Result = TSFromStream(Response.GetResponseStream());
                } finally {
                    Response.Close();
                }
                // Kept is false when the entry was removed during the download, for example by
                // ClearTemp, in which case the image is neither stored nor announced.
                bool Kept;
                lock (MyImages) {
                    Kept = MyImages.ContainsKey(Url);
                    if (Kept) { MyImages[Url].Image = Result; }
                }
                // Raised on the download thread, not the UI thread, and outside the lock.
                if (Kept && OnImageLoaded!=null) { OnImageLoaded(Url); }
            } catch (System.Exception e) {
                System.Console.WriteLine(e);
                // A failed download drops its placeholder, so a later GetImage tries again.
                lock (MyImages) { MyImages.Remove(Url); }
            }
        }
        private static HCImage TSFromStream(object Stream) {
            return new HCImage((System.IO.Stream)Stream);
        }
        public static void ClearTemp() {
            lock (MyImages) {
                // Keys are gathered first and removed after the loop, because removing from a
                // Dictionary while enumerating it throws.
                var D = MyImages.GetEnumerator();
                List<string> Removable = new List<string>();
                while (D.MoveNext()) {
                    if (D.Current.Value.Type == CacheTypes.Temp) {
                        Removable.Add(D.Current.Key);
                        if (D.Current.Value.Image != null) {
                            D.Current.Value.Image.Dispose();
                            D.Current.Value.Image = null;
                        }
                    }
                }
                for (int i = 0; i < Removable.Count; i++) {
                    MyImages.Remove(Removable[i]);
                }
            }
        }
    }
    /// <summary>
    /// Image stays null while the download for its URL is pending.
    /// </summary>
    class ImageCacheItem {
        public HCImage Image;
        public CacheTypes Type;
        public ImageCacheItem(HCImage NewImage, CacheTypes NewType) {
            Image = NewImage;
            Type = NewType;
        }
    }
}
