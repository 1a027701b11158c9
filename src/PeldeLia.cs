/*
 * Keeps downloaded files in a disk cache and adds several composite controls built on HCControl.
 * HCCache turns a Url into a file name in a Cache folder under the app folder and returns that
 * path when the file exists. Otherwise it registers a CacheDownload in a shared static dictionary
 * and returns null, so callers poll GetStatus or call Get again later. Each CacheDownload streams
 * its response into a ".tmp" file and renames it to the final name only once the whole body is
 * written. HCControlList tracks native BaseControls placed in a host's Controls and drawn
 * HCControls parented through SetParent, moving them when the host changes; ColorPot,
 * ControlNoSelect, DialogButtons and PopupMenu sit alongside it.
 */
#region Using directives

using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Serialization;

#endregion


#region Used to cache downloaded files

namespace PeldeLia
{
    // Cache of files
    public class HCCache
    {
        /// <summary>
        /// Keyed by the Url string exactly as passed to Get. An entry stays after its download ends
        /// until Get replaces it, Clear drops it because its file is missing, or Abort empties the
        /// dictionary.
        /// </summary>
        private static Dictionary<string, CacheDownload> MyDownloads = new Dictionary<string, CacheDownload>();

        /// <summary>
        /// Uses "cache" as the extension for Urls that carry no short extension of their own.
        /// </summary>
        public static string Get(string Url, ref string Error)
        {
            return Get(Url, "cache", ref Error);
        }
        /// <summary>
        /// Returns a local path when one is ready and null otherwise. Error is set only when the
        /// Url cannot be parsed; a null from a started or still-running download leaves Error
        /// untouched, and the caller tells the cases apart through GetStatus.
        /// </summary>
        public static string Get(string Url, string DefaultExt, ref string Error)
        {
            try
            {
                // Local file Urls are handed back unchanged and never cached. new Uri throws for a
                // null, relative or malformed Url; the catch turns that into Error and a null
                // result.
                if (new Uri(Url).IsFile)
                {
                    return Url;
                }
            }
            catch (Exception e)
            {
                Error = e.Message;
                return null;
            }

            // Runs on every non-file call, so files past their age limit are deleted before the
            // lookup below and are then downloaded again.
            Clean();

            if (DefaultExt == null) { DefaultExt = "cache"; }
            // One leading dot is stripped, so ".png" and "png" produce the same file name.
            if (DefaultExt.StartsWith(".")) { DefaultExt = DefaultExt.Substring(1); }
            
            // The folder path ends with a separator so the file name can be appended directly.
            String MyLocalFolderName = SystemInformation.AppFolder + System.IO.Path.DirectorySeparatorChar + "Contoso Labs" + System.IO.Path.DirectorySeparatorChar + "Cache" + System.IO.Path.DirectorySeparatorChar;
            String MyLocalFile = MyLocalFolderName + GetFilename(Url.ToString(), DefaultExt);

            Console.WriteLine("Cache " + MyLocalFile);

            // A download writes to FN + ".tmp" and only renames to this name when done, so an
            // existing file here is a finished download.
            if (System.IO.File.Exists(MyLocalFile))
            {
                Console.WriteLine("Cache Found");
                return MyLocalFile;
            }

            Console.WriteLine("Cache Not Found");

            // Only lists the cache folder to the console; nothing is changed.
            if (System.IO.Directory.Exists(MyLocalFolderName))
            {
                String[] Files = System.IO.Directory.GetFiles(MyLocalFolderName);
                Console.WriteLine(Files.Length);
                for (int i = 0; i < Files.Length; i++)
                {
                    Console.WriteLine(Files[i]);
                }
            }

            // Only one download runs per Url. A call for a Url still downloading returns null and
            // starts nothing new; a failed one, or a finished one whose file is gone, is replaced
            // so it can be retried.
            if (!MyDownloads.ContainsKey(Url))
            {
                Console.WriteLine("Cache Download");
                MyDownloads.Add(Url, new CacheDownload(Url, MyLocalFile));
            }
            else if (MyDownloads[Url].Failed || MyDownloads[Url].Success)
            {
                MyDownloads.Remove(Url);
                Console.WriteLine("ReCache Download");
                MyDownloads.Add(Url, new CacheDownload(Url, MyLocalFile));
            }
            // Null both when a download was just started and when one is still running.
            return null;
        }

        /// <summary>
        /// Deletes cache files whose CreationTime is older than CacheDays days (30 when the setting
        /// is absent). A file that cannot be deleted, for example while open, is skipped and tried
        /// again on the next call.
        /// </summary>
        public static void Clean()
        {
            String MyLocalFolderName = SystemInformation.AppFolder + System.IO.Path.DirectorySeparatorChar + "Contoso Labs" + System.IO.Path.DirectorySeparatorChar + "Cache" + System.IO.Path.DirectorySeparatorChar;

            if (System.IO.Directory.Exists(MyLocalFolderName))
            {
                DateTime MinDate = DateTime.Now;
                // Example: with CacheDays 30, a file created 31 days ago is deleted even if it was
                // read yesterday, since only creation time counts. With CacheDays 0, MinDate is
                // now, so every file created before this moment counts as expired.
                MinDate = MinDate.AddDays(-SoftwareSettings.GetInteger("CacheDays", 30));

                String[] Files = System.IO.Directory.GetFiles(MyLocalFolderName);
                for (int i = 0; i < Files.Length; i++)
                {
                    FileInfo MyFileInfo = new FileInfo(Files[i]);

                    if (MyFileInfo.CreationTime < MinDate)
                    {
                        try
                        {
                            System.IO.File.Delete(Files[i]);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Deletes every file in the cache folder, then forgets downloads whose target file is gone
        /// so the next Get starts them again. Downloads still running have no final file yet
        /// either, so their entries are removed too without being aborted.
        /// </summary>
        public static void Clear()
        {
            //Delete files, ignore exceptions
            String MyLocalFolderName = SystemInformation.AppFolder + System.IO.Path.DirectorySeparatorChar + "Contoso Labs" + System.IO.Path.DirectorySeparatorChar + "Cache" + System.IO.Path.DirectorySeparatorChar;
            if (System.IO.Directory.Exists(MyLocalFolderName))
            {
                String[] Files = System.IO.Directory.GetFiles(MyLocalFolderName);

                for (int i = 0; i < Files.Length; i++)
                {
                    try
                    {
                        System.IO.File.Delete(Files[i]);
                    }
                    catch
                    {
                    }
                }

                try
                {
                    // Keys are gathered into a list first and removed afterwards, because removing
                    // from a Dictionary while enumerating it throws InvalidOperationException.
                    Dictionary<string, CacheDownload>.Enumerator e = MyDownloads.GetEnumerator();
                    List<string> MyList = new List<string>();
                    while (e.MoveNext())
                    {
                        try
                        {
                            if (!System.IO.File.Exists(e.Current.Value.Filename))
                            {
                                MyList.Add(e.Current.Key);
                            }
                        }
                        catch
                        {
                        }
                    }

                    for (int i = 0; i < MyList.Count; i++)
                    {
                        try
                        {
                            MyDownloads.Remove(MyList[i]);
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns the CacheDownload for Url so its Position, Length, Success, Failed and Error can
        /// be polled; null when none was started or it has been dropped.
        /// </summary>
        public static CacheDownload GetStatus(String Url)
        {
            if (MyDownloads.ContainsKey(Url))
            {
                return MyDownloads[Url];
            }
            return null;
        }

        /// <summary>
        /// Closes each download's request and streams and deletes its ".tmp" file, then empties the
        /// dictionary so later Get calls start fresh downloads.
        /// </summary>
        public static void Abort()
        {
            Dictionary<string, CacheDownload>.Enumerator e = MyDownloads.GetEnumerator();
            while (e.MoveNext())
            {
                e.Current.Value.Abort();
            }
            MyDownloads.Clear();
        }

        /// <summary>
        /// Builds the cache file name by keeping only letters, digits, '-' and '_' of the Url. Urls
        /// that differ only in dropped characters therefore share one cache file.
        /// </summary>
        static String GetFilename(String Url, String DefaultExt)
        {
            if (string.IsNullOrEmpty(Url)) { return Url; }

            int MyIndex = Url.LastIndexOf('.');
            if (MyIndex > Url.Length - 5)
            {
                DefaultExt = Url.Substring(MyIndex + 1);
                Url = Url.Substring(0, MyIndex);
            }

            HCStringBuilder MySB = new HCStringBuilder();
            for (int i = 0; i < Url.Length; i++)
            {
                Char KEY = Url[i];
                if (Char.IsLetterOrDigit(KEY) || KEY == '-' || KEY == '_')
                {
                    MySB.Append(KEY);
                }
            }

            String OWO = MySB.ToString();
            // Names over 100 characters are shortened to at most 20 letters from the characters
            // before the last 30 plus the last 30 characters verbatim, keeping the name at 50
            // characters or less before the extension.
            if (OWO.Length > 100)
            {
                // Example: a 130-character name gives OWO2 of 100 characters, Delta 5 and 20
                // letters, 50 characters in all. A 101-character name gives 71 characters, Delta 4
                // and 18 letters, 48 in all.
                String OWO2 = OWO.Substring(0, OWO.Length - 30);
                int Base;
                // The characters are split into steps of Ceiling(Length / 20), so the loop below
                // runs at most 20 times and yields at most 20 letters.
                int Delta = (int)Math.Ceiling(OWO2.Length / 20d);
                int Total = 0;
                HCStringBuilder TEST = new HCStringBuilder();
                for (int i = 0; i < OWO2.Length; i += Delta)
                {
                    Total = 0;
                    for (int j = 0; j < Delta && i + j < OWO2.Length; j++)
                    {
                        // Each letter comes from the sum of all the characters in its step.
                        Total += OWO2[i + j];
                    }
                    // The sum modulo 52 picks a letter: 0 to 25 map to 'A' to 'Z', and 26 to 51
                    // map to 'a' to 'z'. Example: a sum of 1000 gives 1000 % 52 = 12, which is
                    // 'M'.
                    Base = Total % 52;
                    if (Base < 26)
                    {
                        TEST.Append((char)('A' + Base));
                    }
                    else
                    {
                        TEST.Append((char)('a' + Base - 26));
                    }
                }
                OWO = TEST + OWO.Substring(OWO.Length - 30);
            }
            // DefaultExt here is either the caller's extension or the short one taken from the Url
            // above.
            return OWO + "." + DefaultExt;
        }
    }
    /// <summary>
    /// One download of MyUrl into file FN. Its fields are written by Start and read by callers
    /// through the properties; Success and Failed are both false while it is still running.
    /// </summary>
    public class CacheDownload
    {
        String MyUrl;
        String FN;
        string MyError;

        bool MyFailed;
        bool MySuccess;

        WebRequest myRequest;
        WebResponse myResponse;
        Stream DownStream;
        FileStream FS;
        /// <summary>
        /// MyLength is the response's ContentLength and MyPosition is the number of bytes written
        /// so far, so Position over Length gives progress.
        /// </summary>
        long MyLength = 0, MyPosition = 0;

        /// <summary>
        /// Hands Start to HCSafeThread.Start as soon as the object is built; there is no separate
        /// call to begin the download.
        /// </summary>
        public CacheDownload(String NewUrl, String NewFN)
        {
            MyUrl = NewUrl;
            FN = NewFN;
            HCSafeThread.Start(new VEmpty(Start));
        }

        public long Position { get { return MyPosition; } }
        public long Length { get { return MyLength; } }

        /// <summary>
        /// Each close sits in its own try so one failure does not skip the rest. Only the ".tmp"
        /// file is deleted, so a finished file at FN is kept. Start's catch also calls this.
        /// </summary>
        public void Abort()
        {
            try { if (myRequest != null) { myRequest.Abort(); } }
            catch { }
            try { if (myResponse != null) { myResponse.Close(); } }
            catch { }
            try { if (DownStream != null) { DownStream.Close(); } }
            catch { }
            try { if (FS != null) { FS.Close(); } }
            catch { }
            try { if (System.IO.File.Exists(FN + ".tmp")) { System.IO.File.Delete(FN + ".tmp"); } }
            catch { }
        }

        public String Url { get { return MyUrl; } }
        public String Filename { get { return FN; } }

        public bool Success { get { return MySuccess; } }
        public bool Failed { get { return MyFailed; } }
        public string Error { get { return MyError; } }

        void Start()
        {
            try
            {
                String MyFolder = System.IO.Path.GetDirectoryName(FN);
                // Creates the cache folder on the first download.
                if (!System.IO.Directory.Exists(MyFolder)) { System.IO.Directory.CreateDirectory(MyFolder); }

                // Create a request for the specified remote file name.
                myRequest = Tools.CreateWebRequest(MyUrl);
                // Send the request to the server and retrieve the WebResponse object. 
                myResponse = myRequest.GetResponse();

                // Once the WebResponse object has been retrieved, get the stream object associated with the response's data.
                MyLength = myResponse.ContentLength;
                // A ContentLength of -1 means the server sent no length, and that case is treated
                // as a failure whose message becomes Error. A length of 0 is accepted.
                if (MyLength == -1)
                {
                    throw (new Exception("~DownloadEmpty"));
                }

                DownStream = myResponse.GetResponseStream();

                //Delete the existing file is there is one
                if (System.IO.File.Exists(FN + ".tmp")) { System.IO.File.Delete(FN + ".tmp"); }
                // Writing to FN + ".tmp" keeps the partial file away from the File.Exists check in
                // HCCache.Get.
                FS = HCIO.FileOpenWrite(FN + ".tmp");
                //Download the file 1024 bytes at a time
                byte[] MyByte = new byte[1024];
                int BytesSize = 0;
                do
                {
                    // Read returns 0 at the end of the stream. That final zero-byte Write does
                    // nothing and ends the loop. MyPosition grows per chunk so pollers see
                    // progress while the download runs.
                    BytesSize = DownStream.Read(MyByte, 0, 1024);
                    FS.Write(MyByte, 0, BytesSize);
                    MyPosition += BytesSize;
                } while (BytesSize > 0);
                //Close streams
                FS.Close();
                DownStream.Close();

                //Remove any old file and rename
                if (System.IO.File.Exists(FN)) { System.IO.File.Delete(FN); }

                // File.Move fails when the target exists, which is why any old FN is deleted
                // first. The streams are closed before the move so the ".tmp" file is no longer
                // held open.
                System.IO.File.Move(FN + ".tmp", FN);

                // Set only after the rename, so Success means the file reached FN.
                MySuccess = true;
            }
            catch (Exception e)
            {
                // Any exception, including a failed Move, marks the download failed and keeps the
                // message. Abort then releases streams and removes the ".tmp" file, and the next
                // HCCache.Get for this Url replaces the entry and retries.
                MyFailed = true;
                MyError = e.Message;
                Abort();
                return;
            }
        }
    }
}

#endregion

#region Used to combine controls

namespace PeldeLia
{
    //Holds the list of controls.
    public class HCControlList
    {
        /// <summary>
        /// Only one of MyHostForm and MyHostControl is set by the constructors. Host and the Add
        /// and Remove methods prefer the form when both are set.
        /// </summary>
        HCForm MyHostForm;
        HCControlHolder MyHostControl;
        HCControl MyOwner;

        /// <summary>
        /// MyHCControls holds drawn children parented with SetParent. MyControls holds native
        /// controls placed directly in the host's WinForms Controls collection.
        /// </summary>
        List<HCControl> MyHCControls = new List<HCControl>();
        List<BaseControl> MyControls = new List<BaseControl>();

        public HCControlList(HCForm NewHost, HCControl NewOwner) { MyHostForm = NewHost; MyOwner = NewOwner; }
        public HCControlList(HCControlHolder NewHostControl, HCControl NewOwner) { MyHostControl = NewHostControl; MyOwner = NewOwner; }

        /// <summary>
        /// Box is in the owner's coordinates. The owner is the result if Box fits inside its size.
        /// Otherwise, or in addition, the first visible solid child in list order whose Bounds
        /// contains Box is searched recursively, and its result replaces MyFound even when that is
        /// null. Example: Box at (50,40) over a child at Left 30, Top 20 is searched inside it as
        /// (20,20).
        /// </summary>
        public HCControl FindHCControl(HCRectangle Box)
        {
            HCControl MyFound = null;

            if (MyOwner != null && Box.Left >= 0 && Box.Top >= 0 && Box.Right <= MyOwner.Width && Box.Bottom <= MyOwner.Height)
            {
                MyFound = MyOwner;
            }
            int i = 0;
            while (i < MyHCControls.Count)
            {
                HCControl MyControl = MyHCControls[i];
                if (MyControl.Visible && MyControl.IsSolid)
                {
                    if (MyControl.Bounds.Contains(Box))
                    {
                        MyFound = MyControl.Controls.FindHCControl(new HCRectangle(Box.Left - MyControl.Left, Box.Top - MyControl.Top, Box.Width, Box.Height));
                        break;
                    }
                }
                i++;
            }

            return MyFound;
        }

        /// <summary>
        /// Setting a different form moves every native control from the old form's Controls to the
        /// new one. It also passes the form down to each child's list, so the whole tree rehosts.
        /// Assigning null only removes them.
        /// </summary>
        public HCForm HostForm
        {
            get { return MyHostForm; }
            set
            {
                if (MyHostForm != value)
                {
                    if (MyHostForm != null)
                    {
                        for (int i = 0; i < MyControls.Count; i++)
                        { ((Control)MyHostForm).Controls.Remove(MyControls[i]); }
                    }

                    MyHostForm = value;

                    for (int i = 0; i < MyHCControls.Count; i++)
                    {
                        MyHCControls[i].Controls.HostForm = value;
                    }

                    if (MyHostForm != null)
                    {
                        for (int i = 0; i < MyControls.Count; i++)
                        { ((Control)value).Controls.Add(MyControls[i]); }
                    }
                }
            }
        }

        public HCControl Owner { get { return MyOwner; } set { MyOwner = value; } }

        /// <summary>
        /// Works like HostForm, for a control holder instead of a form.
        /// </summary>
        public HCControlHolder HostControl
        {
            get { return MyHostControl; }
            set
            {
                if (MyHostControl != value)
                {
                    if (MyHostControl != null)
                    {
                        for (int i = 0; i < MyControls.Count; i++)
                        { ((Control)MyHostControl).Controls.Remove(MyControls[i]); }
                    }

                    MyHostControl = value;

                    for (int i = 0; i < MyHCControls.Count; i++)
                    {
                        MyHCControls[i].Controls.HostControl = value;
                    }

                    if (MyHostControl != null)
                    {
                        for (int i = 0; i < MyControls.Count; i++)
                        { ((Control)value).Controls.Add(MyControls[i]); }
                    }
                }
            }
        }

        /// <summary>
        /// The form or holder these controls sit in, whichever there is.
        /// </summary>
        public IControlHost Host { get { return MyHostForm != null ? MyHostForm : MyHostControl; } }

        /// <summary>
        /// With no host yet, the control is only listed; it joins a host's Controls when HostForm
        /// or HostControl is later assigned.
        /// </summary>
        public void Add(BaseControl NewControl)
        {
            MyControls.Add(NewControl);

            if (MyHostForm != null) { ((Control)MyHostForm).Controls.Add(NewControl); }
            else if (MyHostControl != null) { ((Control)MyHostControl).Controls.Add(NewControl); }
        }
        /// <summary>
        /// Both loops run backwards because items are removed as they go. Native controls are
        /// detached and disposed. Each drawn child's own list is cleared before the child is
        /// disposed, so nested controls are disposed too.
        /// </summary>
        public void Clear()
        {
            for (int i = MyControls.Count - 1; i >= 0; i--)
            {
                BaseControl MyControl = MyControls[i];
                MyControls.Remove(MyControl);
                if (MyHostForm != null) { ((Control)MyHostForm).Controls.Remove(MyControl); }
                else if (MyHostControl != null) { ((Control)MyHostControl).Controls.Remove(MyControl); }
                MyControl.Dispose();
            }
            for (int i = MyHCControls.Count - 1; i >= 0; i--)
            {
                HCControl MyControl = MyHCControls[i];
                MyControl.Controls.Clear();
                MyHCControls.Remove(MyControl); MyControl.Dispose();
            }
        }
        /// <summary>
        /// Detaches native controls without disposing them and leaves drawn children in place.
        /// </summary>
        public void ClearControls()
        {
            for (int i = MyControls.Count - 1; i >= 0; i--)
            {
                BaseControl MyControl = MyControls[i];
                MyControls.Remove(MyControl);
                if (MyHostForm != null) { ((Control)MyHostForm).Controls.Remove(MyControl); }
                else if (MyHostControl != null) { ((Control)MyHostControl).Controls.Remove(MyControl); }
            }
        }
        public void Remove(BaseControl NewControl)
        {
            MyControls.Remove(NewControl);
            if (MyHostForm != null) { ((Control)MyHostForm).Controls.Remove(NewControl); }
            else if (MyHostControl != null) { ((Control)MyHostControl).Controls.Remove(NewControl); }
        }

        /// <summary>
        /// With no host, a typed null local is passed so the HCForm overload of SetParent is the
        /// one called.
        /// </summary>
        public void Add(HCControl NewControl)
        {
            MyHCControls.Add(NewControl);
            if (MyHostForm != null) { NewControl.SetParent(MyHostForm, MyOwner); }
            else if (MyHostControl != null) { NewControl.SetParent(MyHostControl, MyOwner); }
            else { HCForm MyForm = null; NewControl.SetParent(MyForm, MyOwner); }
        }
        /// <summary>
        /// Detaches the child through RemoveParent without disposing it.
        /// </summary>
        public void Remove(HCControl NewControl)
        {
            MyHCControls.Remove(NewControl);
            NewControl.RemoveParent();
        }

        /// <summary>
        /// Searches depth-first through each child's own Contains, so any descendant counts.
        /// </summary>
        public bool Contains(HCControl NewControl)
        {
            for (int i = 0; i < MyHCControls.Count; i++)
            {
                if (MyHCControls[i] == NewControl) { return true; }
                else if (MyHCControls[i].Contains(NewControl)) { return true; }
            }
            return false;
        }

        public bool ContainsFocus()
        {
            for (int i = 0; i < MyHCControls.Count; i++)
            {
                if (MyHCControls[i].Focused) { return true; }
                else if (MyHCControls[i].ContainsFocus()) { return true; }
            }
            return false;
        }

        /// <summary>
        /// Keeps focus if it is already inside this tree. Otherwise it focuses the first enabled,
        /// visible, Selectable child in list order, searching inside non-selectable ones. It
        /// returns false when nothing can take focus.
        /// </summary>
        public bool SelectAnyControl()
        {
            if (ContainsFocus()) { return true; }

            for (int i = 0; i < MyHCControls.Count; i++)
            {
                if (MyHCControls[i].Enabled && MyHCControls[i].Visible)
                {
                    if (MyHCControls[i].Selectable)
                    {
                        MyHCControls[i].Focus();
                        return true;
                    }
                    else if (MyHCControls[i].SelectAnyControl()) { return true; }
                }
            }
            return false;
        }

        public int Count { get { return MyHCControls.Count; } }
        public HCControl this[int Index] { get { return MyHCControls[Index]; } }
        /// <summary>
        /// Native controls are removed from the host and disposed. Drawn children are disposed
        /// without RemoveParent, and both lists are emptied.
        /// </summary>
        public void Dispose()
        {
            if (MyControls.Count > 0)
            {
                for (int i = 0; i < MyControls.Count; i++)
                {
                    BaseControl MyControl = MyControls[i];
                    if (MyHostForm != null) { ((Control)MyHostForm).Controls.Remove(MyControl); }
                    else if (MyHostControl != null) { ((Control)MyHostControl).Controls.Remove(MyControl); }
                    MyControl.Dispose();
                }
                MyControls.Clear();
            }
            for (int i = 0; i < MyHCControls.Count; i++)
            {
                MyHCControls[i].Dispose();
            }
            MyHCControls.Clear();
        }
    }
    //Used to select a color

    public class ColorPot : HCControl
    {
        /// <summary>
        /// A clickable swatch that shows this color and can be dragged onto another ColorPot that
        /// allows drops. MyColor and MyBrush are kept in step by the Color setter.
        /// </summary>
        HCColor MyColor = HCColors.Black;

        /// <summary>
        /// Starts black to match MyColor's default. The Color setter disposes it and builds a
        /// replacement.
        /// </summary>
        HCBrush MyBrush = new HCBrush(new HCColor(0, 0, 0));

        bool MyPressed;
        bool MyOver;
        bool MyShowDrop;

        PeldeLia.Languages.LangText MyHelp;

        public event VObject Click;

        /// <summary>
        /// Where the mouse went down. A drag starts only once the pointer is more than 2 pixels
        /// away from it on both axes.
        /// </summary>
        HCPoint GrabPoint;

        public ColorPot()
        {
            // Selectable lets it take keyboard focus, and IsSolid makes it a target for
            // HCControlList.FindHCControl.
            Selectable = true;
            Cursor = HCCursor.Hand;
            IsSolid = true;
        }

        public bool ShowDrop
        {
            get { return MyShowDrop; }
            set
            {
                if (MyShowDrop != value)
                {
                    MyShowDrop = value;
                    Invalidate();
                }
            }
        }

        public HCColor Color
        {
            get { return MyColor; }
            // Always rebuilds the brush and repaints, even when the same color is set again.
            set
            {
                MyColor = value;
                MyBrush.Dispose();
                MyBrush = new HCBrush(value);
                Invalidate();
            }
        }

        public override void OnDragDrop(HCDragEvent drgevent)
        {
            ShowDrop = false;
            // Only the data in the first offered format is read, and it is accepted only if it is
            // an HCColor. The tooltip then shows Tools.FromColor of the new color.
            String[] FMTS = drgevent.GetFormats();
            Object Value = drgevent.GetData(FMTS[0]);
            if (Value is HCColor)
            {
                Color = (HCColor)Value;
                Help = new PeldeLia.Languages.LangText(Tools.FromColor(Color));
            }
            base.OnDragDrop(drgevent);
        }
        public override void OnDragLeave()
        {
            ShowDrop = false;
        }

        /// <summary>
        /// Drops are offered only when AllowDrop is set and the first format holds an HCColor.
        /// ShowDrop then draws the outline until the drop or drag-leave clears it.
        /// </summary>
        public override void OnDragEnter(HCDragEvent drgevent)
        {
            if (AllowDrop)
            {
                String[] FMTS = drgevent.GetFormats();
                Object Value = drgevent.GetData(FMTS[0]);
                if (Value is HCColor)
                {
                    drgevent.Effect = DragDropEffects.Move;
                    ShowDrop = true;
                }
            }
        }

        public override void OnMouseMove(HCMouseEvent e)
        {
            if (Pressed)
            {
                // Example: with GrabPoint (10,10), moving to (20,11) starts no drag because Y
                // stayed within 2 pixels. Moving to (20,20) starts one.
                if (e.X < GrabPoint.X - 2 || e.X > GrabPoint.X + 2)
                {
                    if (e.Y < GrabPoint.Y - 2 || e.Y > GrabPoint.Y + 2)
                    {
                        // Pressed is cleared before DoDragDrop so the pressed fill is not drawn
                        // while the color is being dragged.
                        Pressed = false;
                        Invalidate();
                        DoDragDrop(Color, DragDropEffects.Copy | DragDropEffects.Move);
                    }
                }
            }
        }
        protected override void OnGotFocus()
        {
            Invalidate();
        }

        protected override void OnLostFocus()
        {
            Invalidate();
        }

        public override void OnMouseEnter()
        {
            MyOver = true;
            Invalidate();
        }

        public override void OnMouseLeave()
        {
            MyOver = false;
            Invalidate();
        }

        public PeldeLia.Languages.LangText Help
        {
            get
            {
                return MyHelp;
            }
            set
            {
                // A tooltip is created only for non-empty text, so setting empty text leaves any
                // previous tooltip in place.
                if (value != MyHelp)
                {
                    MyHelp = value;

                    if (!MyHelp.IsEmpty)
                    {
                        Tip = new HCTooltip(value);
                    }
                }
            }
        }

        public override void OnKeyDown(HCKeyEvent e)
        {
            // Return behaves like a mouse press: key down shows the pressed state and key up
            // raises Click.
            if (e.Key.IsReturn)
            {
                Pressed = true;
                Invalidate();
            }
            base.OnKeyDown(e);
        }
        public override void OnKeyUp(HCKeyEvent e)
        {
            if (e.Key.IsReturn)
            {
                Pressed = false;
                if (Click != null) { Click(this); }
                Invalidate();
            }
            base.OnKeyUp(e);
        }

        public override void OnMouseDown(HCMouseEvent e)
        {
            Focus();
            Pressed = true;
            GrabPoint = new HCPoint(e.X, e.Y);
            Invalidate();
        }
        /// <summary>
        /// e is not inspected, so Click is raised on mouse-up of any button.
        /// </summary>
        public override void OnMouseUp(HCMouseEvent e)
        {
            Pressed = false;
            Invalidate();
            if (Click != null) { Click(this); }
        }

        bool Pressed { get { return MyPressed; } set { MyPressed = value; } }

        /// <summary>
        /// The background state goes in priority order: pressed, then focused, then hovered, then
        /// the dialog color. The swatch is inset 2 pixels; for example a 40 by 20 pot draws it at
        /// (2,2,36,16).
        /// </summary>
        public override void OnRender(HCEvent e)
        {
            HCRectangle Rect = new HCRectangle(0, 0, Width, Height);

            e.Graphics.Rough();
            if (Pressed)
            {
                e.Graphics.FillRectangle(PeldeLia.Utilities.ArtColors.HighlightBrush, Rect);
            }
            else if (Focused)
            {
                e.Graphics.FillRectangle(PeldeLia.Utilities.ArtColors.FocusBrush, Rect);
            }
            else if (MyOver)
            {
                e.Graphics.FillRectangle(PeldeLia.Utilities.ArtColors.OverBrush, Rect);
            }
            else
            {
                e.Graphics.FillRectangle(PeldeLia.Utilities.ArtColors.GetDialogBrush(FindForm()), Rect);
            }

            int MyGap = 2;
            HCRectangle Disp = new HCRectangle(MyGap, MyGap, Rect.Width - MyGap - MyGap, Rect.Height - MyGap - MyGap);
            // For colors with alpha below 255, a hatch is drawn first so transparency shows
            // through the swatch.
            if (Color.A < 255)
            {
                HCBrush FF = new HCBrush(HatchStyle.LightDownwardDiagonal, HCColors.White, HCColors.Black);
                e.Graphics.FillRectangle(FF, Disp);
                FF.Dispose();
            }
            e.Graphics.FillRectangle(MyBrush, Disp);
            // Pure white, whatever its alpha, gets an outline so the swatch stays visible on light
            // backgrounds.
            if (MyColor.R == 255 && MyColor.G == 255 && MyColor.B == 255)
            {
                e.Graphics.DrawRectangle(PeldeLia.Utilities.ArtColors.CurrentGUI.GetPen(128), Disp);
            }

            e.Graphics.Smooth();

            if (ShowDrop)
            {
                e.Graphics.DrawRectangle(PeldeLia.Utilities.Art.DropPen, new HCRectangle(1, 1, Width - 2, Height - 2));
            }
        }
    }
    /// <summary>
    /// A filled panel that never takes focus itself. A click passes focus to the first selectable
    /// child through SelectAnyControl, and key types come from a parent IKeyControl, or Move when
    /// there is none.
    /// </summary>
    public class ControlNoSelect : HCControl
    {
        public ControlNoSelect()
        {
            IsSolid = true; ClipBounds = true;
        }

        public override void OnMouseDown(HCMouseEvent e)
        {
            SelectAnyControl();
        }

        public override void OnRender(HCEvent e)
        {
            e.Graphics.FillFlatRectangle(PeldeLia.Utilities.ArtColors.WindowBrush, 0, 0, Width, Height);
            base.OnRender(e);
        }

        public KeyControlTypes AllowedKeyTypes
        {
            get
            {
                if (Parent != null && Parent is IKeyControl)
                {
                    return ((IKeyControl)(Parent)).AllowedKeyTypes;
                }
                return KeyControlTypes.Move;
            }
        }
    }
    /// <summary>
    /// A bar of dialog buttons whose clicks raise OnClick with the button's Id, the
    /// DialogButtonTypes name. It can optionally show an old and a new color pot at the left.
    /// </summary>
    class DialogButtons : HCControl
    {
        ColorPot OldPot, NewPot;
        HCButton MyExport;
        List<HCButton> MyButtons = new List<HCButton>();

        public event VObject OnOldColor;

        //Creates the object
        public DialogButtons()
        {
        }
        /// <summary>
        /// The pots are created once; later calls only update their colors and tooltips. Only
        /// NewPot accepts dropped colors, and only OldPot's Click is wired, raising OnOldColor.
        /// </summary>
        public void AddColors(HCColor OldColor, HCColor NewColor)
        {
            if (OldPot == null)
            {
                OldPot = new ColorPot();
                OldPot.Click += new VObject(OldPot_Click);
                NewPot = new ColorPot();
                Controls.Add(NewPot);
                Controls.Add(OldPot);
                NewPot.AllowDrop = true;
            }
            OldPot.Color = OldColor;
            NewPot.Color = NewColor;

            OldPot.Help = new PeldeLia.Languages.LangText(Tools.FromColor(OldPot.Color));
            NewPot.Help = new PeldeLia.Languages.LangText(Tools.FromColor(NewPot.Color));
        }
        void OldPot_Click(object Value)
        {
            if (OnOldColor != null) { OnOldColor(this); }
        }

        public void Add(DialogButtonTypes NewType)
        {
            HCButton NewButton = new HCButton();
            // The text is "~" plus the enum name with any "Auto" removed, while Id keeps the full
            // name. For example OpenOutputFolder gives text "~OpenOutputFolder" and Id
            // "OpenOutputFolder".
            NewButton.Text = new PeldeLia.Languages.LangText("~" + NewType.ToString().Replace("Auto", ""));
            NewButton.Id = NewType.ToString();
            NewButton.Click += new VObject(B_Click);

            if (NewType == DialogButtonTypes.OpenOutputFolder)
            {
                NewButton.Arrangement = ButtonArrangements.SymbolLeftText;
                NewButton.Icon = "Folder";
            }
            else if (NewType == DialogButtonTypes.Import)
            {
                NewButton.Arrangement = ButtonArrangements.SymbolLeftText;
                NewButton.Icon = "Import";
            }

            Controls.Add(NewButton); MyButtons.Add(NewButton); OnResize();
        }
        /// <summary>
        /// Like Add, but the new button takes focus, and an Export button becomes the one whose
        /// progress Exporting and the Export properties drive.
        /// </summary>
        public void AddDefault(DialogButtonTypes NewType)
        {
            HCButton NewButton = new HCButton();
            NewButton.Id = NewType.ToString();
            NewButton.Text = new PeldeLia.Languages.LangText("~" + NewType.ToString().Replace("Auto", ""));
            NewButton.Click += new VObject(B_Click);
            if (NewType == DialogButtonTypes.Export)
            {
                NewButton.Arrangement = ButtonArrangements.SymbolLeftText;
                NewButton.Icon = "Export";
                MyExport = NewButton;
            }
            else if (NewType == DialogButtonTypes.Import)
            {
                NewButton.Arrangement = ButtonArrangements.SymbolLeftText;
                NewButton.Icon = "Import";
            }

            Controls.Add(NewButton);
            MyButtons.Add(NewButton);
            NewButton.Focus();
            OnResize();
        }
        /// <summary>
        /// Total 1 while exporting is what makes B_Click ignore the export button. Passing false
        /// sets Total back to 0, so clicks go through again. Nothing happens if no Export button
        /// was added.
        /// </summary>
        public void Exporting(bool State)
        {
            if (MyExport != null)
            {
                if (State)
                {
                    MyExport.Text = new PeldeLia.Languages.LangText("~Exporting");
                    MyExport.Cursor = HCCursor.WaitCursor;
                    MyExport.Progress = 0;
                    MyExport.Total = 1;
                }
                else
                {
                    MyExport.Text = new PeldeLia.Languages.LangText("~Export");
                    MyExport.Cursor = HCCursor.Hand;
                    MyExport.Progress = 0;
                    MyExport.Total = 0;
                }
            }
        }
        public int ExportProgress
        {
            get
            {
                if (MyExport == null)
                {
                    return 0;
                }
                return MyExport.Progress;
            }
            set
            {
                if (MyExport != null)
                {
                    MyExport.Progress = value;
                }
            }
        }
        public int ExportTotal
        {
            get
            {
                if (MyExport == null)
                {
                    return 0;
                }
                return MyExport.Total;
            }
            set
            {
                if (MyExport != null)
                {
                    MyExport.Total = value;
                }
            }
        }

        public void Clear()
        {
            for (int i = 0; i < MyButtons.Count; i++)
            {
                HCButton Temp = MyButtons[i];
                Controls.Remove(Temp);
                Temp.Click -= new VObject(B_Click);
                Temp.Dispose();
            }

            MyButtons.Clear();
            MyExport = null;
        }

        public event VObjectString OnClick;
        //ClickEvent will call all OnClick methods
        void B_Click(Object Value)
        {
            // Clicks on the export button are dropped while its Total is above 0, that is between
            // Exporting(true) and Exporting(false), or while ExportTotal is set above 0.
            if (Value == MyExport && ((HCButton)Value).Total > 0)
            {
                return;
            }

            if (OnClick != null) { OnClick(this, ((HCButton)Value).Id); }
        }

        public int GetMinWidth()
        {
            // Counts one button width plus one Gap per button; the color pots are not included.
            return (PeldeLia.Utilities.Art.DialogButtonWidth + PeldeLia.Utilities.Art.Gap) * MyButtons.Count;
        }

        protected override void OnResize()
        {
            if (Width > 0 && Height > 0)
            {
                Rendering = false;

                // Buttons are placed right to left, the first added being rightmost. Starting one
                // Gap past Width cancels the first step's Gap, so the rightmost button ends at the
                // bar's right edge, as the buttons end at its bottom edge.
                int MyLeft = Width + PeldeLia.Utilities.Art.Gap;

                for (int i = 0; i < MyButtons.Count; i++)
                {
                    MyLeft -= PeldeLia.Utilities.Art.DialogButtonWidth + PeldeLia.Utilities.Art.Gap;
                    MyButtons[i].Bounds = new HCRectangle(MyLeft, PeldeLia.Utilities.Art.Gap, PeldeLia.Utilities.Art.DialogButtonWidth, PeldeLia.Utilities.Art.DialogButtonHeight);
                }
                if (OldPot != null)
                {
                    OldPot.Bounds = new HCRectangle(PeldeLia.Utilities.Art.Gap, PeldeLia.Utilities.Art.Gap, PeldeLia.Utilities.Art.DialogButtonHeight, PeldeLia.Utilities.Art.DialogButtonHeight);
                    // NewPot starts one Gap after OldPot and ends one Gap before the leftmost
                    // button, since its right edge is MyLeft - Gap. With no buttons, MyLeft is
                    // Width + Gap and NewPot reaches the bar's right edge.
                    NewPot.Bounds = new HCRectangle(PeldeLia.Utilities.Art.Gap + PeldeLia.Utilities.Art.DialogButtonHeight + PeldeLia.Utilities.Art.Gap, PeldeLia.Utilities.Art.Gap, MyLeft - PeldeLia.Utilities.Art.Gap - PeldeLia.Utilities.Art.Gap - PeldeLia.Utilities.Art.DialogButtonHeight - PeldeLia.Utilities.Art.Gap, PeldeLia.Utilities.Art.DialogButtonHeight);
                }

                base.OnResize();

                Rendering = true;
            }
        }
    }

    /// <summary>
    /// A popup whose content is an HCPopupControlHolder hosting an HCMenuList. The holder's
    /// selection is re-raised as OnSelect with this popup as sender.
    /// </summary>
    public class PopupMenu : HCPopup
    {
        public event VObjectString OnSelect;

        HCPopupControlHolder MyHolder = new HCPopupControlHolder();
        PeldeLia.Menus.HCMenuList MyList = new PeldeLia.Menus.HCMenuList();
        /// <summary>
        /// -1 means no height cap. Any value of 0 or more caps PreferredHeight.
        /// </summary>
        int MyMaxHeight = -1;

        public PopupMenu()
        {
            Control = MyHolder;
            MyHolder.Control = MyList;
            MyHolder.OnSelect += new VString(MyHolder_OnSelect);
        }

        public int MaxHeight
        {
            get { return MyMaxHeight; }
            set { MyMaxHeight = value; }
        }

        void MyHolder_OnSelect(String Value1)
        {
            if (OnSelect != null) { OnSelect(this, Value1); }
        }

        public void Clear()
        {
            MyList.Clear();
        }

        public void AddItem(PeldeLia.Menus.HCMenuItem NewItem)
        {
            MyList.AddItem(NewItem);
        }

        public PeldeLia.Menus.HCMenuItem this[int Index] { get { return MyList[Index]; } }

        public int Count { get { return MyList.Count; } }

        public int CurrentSelected
        {
            get { return MyList.CurrentSelected; }
            set
            {
                MyList.CurrentSelected = value;
                Invalidate();
            }
        }

        public override int PreferredHeight
        {
            get
            {
                // Adds 19 pixels (3 + 12 + 2 + 2) of frame to the holder's height at
                // PreferredWidth. Example: a holder of 200 gives 219, which MaxHeight 150 caps to
                // 150.
                int MyHeight = MyHolder.GetPreferredHeight(PreferredWidth) + 3 + 12 + 2 + 2;
                if (MyMaxHeight > -1 && MyHeight > MyMaxHeight)
                {
                    MyHeight = MyMaxHeight;
                }
                return MyHeight;
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Stop is called on every visibility change, both showing and hiding.
            MyList.Stop();
            base.OnVisibleChanged(e);
        }

        protected override void OnResize()
        {
            // The holder sits at (5,5) and is 19 pixels smaller each way, the same 19 that
            // PreferredHeight adds. A popup 219 high therefore gives the holder 200.
            MyHolder.Bounds = new HCRectangle(5, 5, Width - 3 - 12 - 2 - 2, Height - 3 - 12 - 2 - 2);
        }
    }
}

#endregion
