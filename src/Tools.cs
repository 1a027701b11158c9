/*
 * Collects static helpers for a desktop program: text and number conversion, HTML, XML and URL
 * encoding, colour parsing, angle and rotation geometry, focus tracking and HTTP access. Every
 * HTTP request here is built by CreateWebRequest, which applies the proxy, credential, cookie and
 * user-agent settings, and is mostly read through the DownloadText overloads as UTF-8 text; Track,
 * Feedback and the connection checks build on these. Usage tracking runs on separate threads and
 * drops its failures, and a reply containing a marker switches UseFloat on, which reports that
 * change in turn. The startup check F24 and the Feedback calls consult key-checking members that
 * are reached by reflection through names held in MouseCache.
 */
namespace PeldeLia
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;
    using Languages;

    /// <summary>
    /// Every member is static, so the fields act as process-wide state shared by all callers and
    /// threads.
    /// </summary>
    public class Tools
    {
        public static bool DD = false;

        #region IsRunningOnMac

        /// <summary>
        /// Read by PlatformCode, the scroll-bar sizes and TurnOffCriticalErrors to choose Mac
        /// behaviour; it starts false and nothing in this class sets it.
        /// </summary>
        public static bool IsRunningOnMac = false;

        #endregion

        #region Namespace

        public static bool Namespace = false;

        #endregion

        #region MyIsVersion5

        /// <summary>
        /// Three-state cache for IsVersion5: 0 means not yet computed, 1 means true and -1 means
        /// false.
        /// </summary>
        private static int MyIsVersion5 = 0;

        #endregion

        #region CI

        /// <summary>
        /// Fixed English culture for StringToLower and StringToUpper, so case mapping does not
        /// follow the user's culture, for example the Turkish dotted i.
        /// </summary>
        private static CultureInfo CI = new CultureInfo("en");

        #endregion

        #region DLLs

        /// <summary>
        /// Windows kernel32 entry point, reached only through SafeTurnOffCriticalErrors.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern int SetErrorMode(int uMode);
        /// <summary>
        /// Passed to SetErrorMode so the system shows no critical-error message box and the failing
        /// call gets the error instead.
        /// </summary>
        private const int SEM_FAILCRITICALERRORS = 0x0001;
        #endregion

        /// <summary>
        /// F24 hides the form unless F21, F22 and F23 are all true, so each must be set before F24
        /// runs.
        /// </summary>
        public static bool F21 = false;
        public static bool F22 = false;
        public static bool F23 = false;

        /// <summary>
        /// The seed is the seconds field of the current time, a value from 0 to 59.
        /// </summary>
        public static Random Rnd = new Random(DateTime.Now.Second);

        #region FocusCounter

        /// <summary>
        /// Raised by the ActiveControl setter after the stored control has changed; the
        /// ActivePopupControl setter does not raise it.
        /// </summary>
        public static event VEmpty OnFocusChanged;

        #endregion

        #region PlatformCode

        /// <summary>
        /// Gives a prefix such as "Win5" or "Mac5" from the entry assembly's major version;
        /// TrackError and the UseFloat setter put it in front of the text they report.
        /// </summary>
        public static string PlatformCode
        {
            get
            {
                if (IsRunningOnMac)
                {
                    return "Mac" + Version.Major;
                }
                return "Win" + Version.Major;
            }
        }

        #endregion

        #region GetConversionState

        public static string GetConversionState(string Name)
        {
            // Build / 30 is integer division, so builds 5550 to 5579 all give 185, and with Name
            // "X" the result is "A_X185F".
            string T = "A_" + Name + (Version.Build / 30);

            // Handle old entries.
            if (Version.Build / 30 == 185)
            {
                T += "F";
            }

            return T;
        }

        #endregion

        #region HasVideoPlayer

        public static bool HasVideoPlayer
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region IsVersion5

        public static bool IsVersion5
        {
            get
            {
                // Computed once and cached in MyIsVersion5; a debug machine counts as version 5
                // whatever the assembly version is.
                if (MyIsVersion5 == 0)
                {
                    if ((Tools.Version.Major >= 5) || Tools.IsDebugPC)
                    {
                        MyIsVersion5 = 1;
                    }
                    else
                    {
                        MyIsVersion5 = -1;
                    }
                }
                return MyIsVersion5 == 1;
            }
        }

        #endregion

        #region DeleteDirectory

        /// <summary>
        /// Removes subdirectories depth first, then files, then Dir itself; any exception from the
        /// file system propagates to the caller.
        /// </summary>
        public static void DeleteDirectory(string Dir)
        {
            foreach (string F in System.IO.Directory.GetDirectories(Dir))
            {
                DeleteDirectory(F);
            }

            foreach (string F in System.IO.Directory.GetFiles(Dir))
            {
                System.IO.File.Delete(F);
            }

            System.IO.Directory.Delete(Dir, true);
        }

        #endregion

        /// <summary>
        /// Diagnostic output in this class goes through here to standard output.
        /// </summary>
        public static void WriteLine(object Text)
        {
            System.Console.WriteLine(Text);
        }

        #region StringToLower

        /// <summary>
        /// Null and empty strings come back unchanged; other text is lowered with the fixed English
        /// culture in CI.
        /// </summary>
        public static string StringToLower(string Value)
        {
            if (string.IsNullOrEmpty(Value))
            {
                return Value;
            }

            return Value.ToLower(CI);
        }

        #endregion

        #region StringToUpper

        public static string StringToUpper(string Value)
        {
            if (string.IsNullOrEmpty(Value))
            {
                return Value;
            }

            return Value.ToUpper(CI);
        }

        #endregion

        #region Sort

        /// <summary>
        /// Reorders the array in place with repeated passes that swap neighbouring items compared
        /// case-insensitively, stopping after a pass with no swap; the same array object is
        /// returned.
        /// </summary>
        public static string[] Sort(string[] Values)
        {
            bool Changed = false;
            do
            {
                Changed = false;
                for (int I = 1; I < Values.Length - 1; I++)
                {
                    if (string.Compare(Values[I], Values[I + 1], true) > 0)
                    {
                        string T = Values[I];
                        Values[I] = Values[I + 1];
                        Values[I + 1] = T;
                        Changed = true;
                    }
                }
            } while (Changed);

            return Values;
        }

        #endregion

        #region BytesToMeg

        /// <summary>
        /// Picks the largest unit whose threshold the value reaches, dividing by 1024 per step;
        /// 1536 gives "1.5" plus the localized kilobyte word, with the decimal separator of the
        /// current culture. Values under 1024 are printed as plain whole numbers.
        /// </summary>
        public static string BytesToMeg(long Bytes)
        {
            float F = Bytes;
            if (F < 1024)
            {
                return F + " " + Lang.Get("Bytes");
            }
            else if (F < (1024 * 1024))
            {
                return string.Format("{0:F1}", F / 1024) + " " + Lang.Get("Kilobytes");
            }
            else if (F < (1024 * 1024) * 1024)
            {
                return string.Format("{0:F1}", F / (1024 * 1024)) + " " + Lang.Get("Megabytes");
            }
            else
            {
                return string.Format("{0:F1}", F / ((1024 * 1024) * 1024f)) + " " + Lang.Get("Gigabytes");
            }
        }

        #endregion

        #region VScrollWidth

        public static int VScrollWidth
        {
            get
            {
                if (Tools.IsRunningOnMac)
                {
                    // On Mac the system width is scaled to three quarters with integer division,
                    // so 17 becomes 12.
                    return (3 * SystemInformation.VerticalScrollBarWidth) / 4;
                }

                return SystemInformation.VerticalScrollBarWidth;
            }
        }

        #endregion

        #region HScrollHeight

        public static int HScrollHeight
        {
            get
            {
                if (Tools.IsRunningOnMac)
                {
                    // Same three-quarter scaling as VScrollWidth, applied to the horizontal bar
                    // height.
                    return (3 * SystemInformation.HorizontalScrollBarHeight) / 4;
                }

                return SystemInformation.HorizontalScrollBarHeight;
            }
        }

        #endregion

        #region GetDistToLine

        /// <summary>
        /// Returns the signed perpendicular distance from (X, Y) to the infinite line through LA
        /// and LB, computed as the 2D cross product divided by the length of AB; the sign shows
        /// which side the point is on. Example: LA (0,0), LB (10,0) and the point (5,3) give (5*0 -
        /// 10*3) / 10 = -3.
        /// </summary>
        public static double GetDistToLine(double X, double Y, HCPointD LA, HCPointD LB)
        {
            double APX = X - LA.X;
            double APY = Y - LA.Y;
            double ABX = LB.X - LA.X;
            double ABY = LB.Y - LA.Y;
            double M = (ABX * ABX) + (ABY * ABY);
            // A zero-length line has no direction, so 0 is returned instead of dividing by zero.
            if (M <= 0)
            {
                return 0;
            }

            return ((APX * ABY) - (ABX * APY)) / Math.Sqrt(M);
        }

        #endregion

        #region GetAngleCursor

        /// <summary>
        /// Maps a direction in degrees to one of four resize cursors, each covering two opposite
        /// 45-degree sectors centred on 0, 45, 90 and 135 degrees and their opposites.
        /// </summary>
        public static HCCursor GetAngleCursor(double Ang)
        {
            // Normalizes into the range 0 to under 360 by whole turns; -30 becomes 330, which
            // falls outside the first three tests and gives SizeNESW.
            while (Ang < 0)
            {
                Ang += 360;
            }

            while (Ang >= 360)
            {
                Ang -= 360;
            }

            // Half a sector's width; 22.5 is exact as a float, so the sector bounds are exact.
            double Th = 22.5f;
            if ((Ang > 360 - Th) || (Ang <= Th) || ((Ang > 180 - Th) && (Ang <= 180 + Th)))
            {
                return HCCursor.SizeWE;
            }

            if (((Ang > Th) && (Ang <= 90 - Th)) || ((Ang > 180 + Th) && (Ang <= 270 - Th)))
            {
                return HCCursor.SizeNWSE;
            }

            if (((Ang > 90 - Th) && (Ang <= 90 + Th)) || ((Ang > 270 - Th) && (Ang <= 270 + Th)))
            {
                return HCCursor.SizeNS;
            }

            return HCCursor.SizeNESW;
        }

        #endregion

        #region GetAngle

        /// <summary>
        /// Returns the direction from point 1 to point 2 in degrees, from the arctangent of the
        /// slope shifted by quadrant. Examples: (0,0) to (1,1) gives 45, (0,0) to (1,-1) gives -45
        /// + 360 = 315, and (0,0) to (-1,1) gives -45 + 180 = 135.
        /// </summary>
        public static double GetAngle(double X1, double Y1, double X2, double Y2)
        {
            // When X2 equals X1 the division gives an infinity, so a vertical line still gives 90
            // when Y2 > Y1 or -90, turned into 270, when Y2 < Y1; identical points give NaN, and a
            // rightward line with Y2 equal to Y1 gives 360.
            double Angle = Math.Atan((Y2 - Y1) / (X2 - X1));
            Angle *= (180 / Math.PI);

            if (X2 < X1)
            {
                Angle = 180 + Angle;
            }
            else if (Y2 <= Y1)
            {
                Angle = 360 + Angle;
            }
            return Angle;
        }

        #endregion

        #region GetAngleRad

        /// <summary>
        /// Same quadrant logic as GetAngle but in radians, so results fall between 0 and 2π, a
        /// rightward horizontal line giving 2π.
        /// </summary>
        public static double GetAngleRad(double X1, double Y1, double X2, double Y2)
        {
            double Angle = Math.Atan((Y2 - Y1) / (X2 - X1));

            if (X2 < X1)
            {
                Angle = Math.PI + Angle;
            }
            else if (Y2 <= Y1)
            {
                Angle = 2 * Math.PI + Angle;
            }
            return Angle;
        }

        #endregion

        #region ActiveControl

        /// <summary>
        /// Backing field for ActiveControl; only the setter below changes it.
        /// </summary>
        private static HCControl MyActiveControl = null;
        public static HCControl ActiveControl
        {
            get
            {
                return MyActiveControl;
            }
            set
            {
                // Setting the control that is already active does nothing, so neither Blur nor
                // OnFocusChanged fires for it.
                if (MyActiveControl != value)
                {
                    if (MyActiveControl != null)
                    {
                        // The old control is blurred before the new one is stored, so code run by
                        // Blur still sees the old control as ActiveControl.
                        MyActiveControl.Blur();
                    }

                    MyActiveControl = value;

                    // Raised after the new control is stored, so handlers read the new value.
                    if (OnFocusChanged != null)
                    {
                        OnFocusChanged();
                    }
                }
            }
        }

        #endregion

        #region ActivePopupControl

        private static HCControl MyActivePopupControl = null;
        public static HCControl ActivePopupControl
        {
            get
            {
                return MyActivePopupControl;
            }
            set
            {
                // Same swap rule as ActiveControl, except that no focus-change event is raised.
                if (MyActivePopupControl != value)
                {
                    if (MyActivePopupControl != null)
                    {
                        MyActivePopupControl.Blur();
                    }

                    MyActivePopupControl = value;
                }
            }
        }

        #endregion

        #region FindOverControl

        /// <summary>
        /// Finds the innermost selectable control under the mouse cursor. Each top-level control
        /// whose screen rectangle contains the cursor becomes the candidate if it is selectable, a
        /// selectable descendant found by FindOver replaces it, and a later matching sibling
        /// overrides an earlier one.
        /// </summary>
        public static HCControl FindOverControl(HCForm F)
        {
            HCPoint Pt = SystemInformation.CursorPosition;
            HCRectangle R;
            HCControl NewC, Sel = null;
            for (int I = 0; I < F.Controls.Count; I++)
            {
                NewC = F.Controls[I];
                R = NewC.RectangleToScreen(new HCRectangle(0, 0, NewC.Width, NewC.Height));

                if (R.Contains(Pt))
                {
                    if (NewC.Selectable)
                    {
                        Sel = NewC;
                    }

                    // A hit control without children ends the scan, so siblings after it are never
                    // checked.
                    if (NewC.Controls.Count == 0)
                    {
                        break;
                    }

                    HCControl C = FindOver(NewC, Pt);
                    if (C != null)
                    {
                        Sel = C;
                    }
                }
            }
            return Sel;
        }

        /// <summary>
        /// Recursive step of FindOverControl with the same rules, working on the children of Parent
        /// and returning null when none of them is a selectable hit.
        /// </summary>
        private static HCControl FindOver(HCControl Parent, HCPoint P)
        {
            HCRectangle R;

            HCControl NewC, Sel = null;
            for (int I = 0; I < Parent.Controls.Count; I++)
            {
                NewC = Parent.Controls[I];
                R = NewC.RectangleToScreen(new HCRectangle(0, 0, NewC.Width, NewC.Height));

                if (R.Contains(P))
                {
                    if (NewC.Selectable)
                    {
                        Sel = NewC;
                    }

                    if (NewC.Controls.Count == 0)
                    {
                        break;
                    }

                    HCControl C = FindOver(NewC, P);
                    if (C != null)
                    {
                        Sel = C;
                    }
                }
            }
            return Sel;
        }

        #endregion

        #region IsBeta

        public static bool IsBeta
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region IsDebugPC

        /// <summary>
        /// Three-state cache like MyIsVersion5, so the machine name is compared only once per
        /// process.
        /// </summary>
        private static int MyIsDebugPC = 0;
        public static bool IsDebugPC
        {
            get
            {
                if (MyIsDebugPC == 0)
                {
                    // On a match the machine counts as a development machine: tracking calls send
                    // nothing, IsVersion5 is true and F24 skips its file-time check.
                    if ((Environment.MachineName == "dev-macbook.example") ||
                        (Environment.MachineName == "DEV-PC") ||
                        (Environment.MachineName == "DEV-LAPTOP") ||
                        (Environment.MachineName == "DEVBOX"))
                    {
                        MyIsDebugPC = 1;
                    }
                    else
                    {
                        MyIsDebugPC = -1;
                    }
                }

                return MyIsDebugPC == 1;
            }
        }

        #endregion

        #region Track

        /// <summary>
        /// Prefixes the platform code and build number, giving text such as "Win5Exception (1234)
        /// message", and sends it through Track.
        /// </summary>
        public static void TrackError(string Message)
        {
            Track(PlatformCode + "Exception (" + Tools.Version.Build + ") " + Message);
        }

        /// <summary>
        /// Hands NewPage to TSTrack on a separate thread through HCSafeThread, so the caller never
        /// waits for the network; on a debug machine nothing is sent.
        /// </summary>
        public static void Track(string NewPage)
        {
            if (Tools.IsDebugPC == false)
            {
                HCSafeThread.Start(new VObject(TSTrack), NewPage);
            }
        }

        /// <summary>
        /// Thread entry for Track: builds a query of the software name and page, URL-encodes it
        /// whole as the Page value, adds the software name and version, and downloads the reply,
        /// dropping any exception.
        /// </summary>
        public static void TSTrack(object NewPage)
        {
            try
            {
                string Text = "?S=" + SoftwareSettings.SoftwareName;
                Text += "&T=";

                Text += (string)NewPage;

                string F = Tools.DownloadText("http://www.Cyratro.example/XML.aspx?Task=Track&Page=" + UrlEncode(Text) +
                    "&Software=" + UrlEncode(SoftwareSettings.FullSoftwareName + " " + Version.Major + "." + Version.Minor + "." + Version.Build));

                // A reply containing the marker text held in MouseCache.E29 switches UseFloat on,
                // which in turn sends one more tracking call.
                if ((F != null) && (F.IndexOf(MouseCache.E29) > -1))
                {
                    UseFloat = true;
                }
            }
            catch
            {
            }
        }

        #endregion

        #region TrackAddConversion

        /// <summary>
        /// Starts TSTrackValue on a separate thread with "Task=AddConversion&amp;C=" plus the name
        /// as its query; debug machines send nothing.
        /// </summary>
        public static void TrackAddConversion(string ConversionName)
        {
            if (Tools.IsDebugPC == false)
            {
                HCSafeThread.Start(new VObject(TSTrackValue), "Task=AddConversion&C=" + ConversionName);
            }
        }

        #endregion

        #region TrackConvert

        /// <summary>
        /// Same as TrackAddConversion with the Convert task.
        /// </summary>
        public static void TrackConvert(string ConversionName)
        {
            if (Tools.IsDebugPC == false)
            {
                HCSafeThread.Start(new VObject(TSTrackValue), "Task=Convert&C=" + ConversionName);
            }
        }

        #endregion

        #region TrackValue

        /// <summary>
        /// Thread entry for the two calls above: fetches the service with the given query, sets
        /// UseFloat on the same marker as TSTrack and drops any exception.
        /// </summary>
        public static void TSTrackValue(object NewPage)
        {
            try
            {
                string F = Tools.DownloadText("http://www.Cyratro.example/XML.aspx?" + (string)NewPage);
                if ((F != null) && (F.IndexOf(MouseCache.E29) > -1))
                {
                    UseFloat = true;
                }
            }
            catch
            {
            }
        }

        #endregion
        #region UseFloat

        private static bool MyUseFloat = false;
        public static bool UseFloat
        {
            get
            {
                return MyUseFloat;
            }
            set
            {
                // Only a real change is stored and reported, so setting the same value again sends
                // nothing; each change sends one Track call.
                if (value != MyUseFloat)
                {
                    MyUseFloat = value;
                    Track(PlatformCode + "UseFloat");
                }
            }
        }

        #endregion

        #region RestartApp

        /// <summary>
        /// Starts a new copy of the running executable through the shell and then kills the current
        /// process at once, so no further code of this process runs. If starting fails, the
        /// exception is dropped and the current process keeps running.
        /// </summary>
        public static void Restart()
        {
            WriteLine("Start");
            try
            {
                string OpenPath = SystemInformation.ExecutablePath;

                Process NewProcess = new Process();
                NewProcess.StartInfo = new ProcessStartInfo(OpenPath);
                NewProcess.StartInfo.UseShellExecute = true;

                NewProcess.Start();
                Process.GetCurrentProcess().Kill();
            }
            catch
            {
            }
        }

        #endregion

        #region TurnOffCriticalErrors

        /// <summary>
        /// Calls into kernel32 only when not running on Mac.
        /// </summary>
        public static void TurnOffCriticalErrors()
        {
            if (!Tools.IsRunningOnMac)
            {
                Tools.SafeTurnOffCriticalErrors();
            }
        }

        private static void SafeTurnOffCriticalErrors()
        {
            SetErrorMode(SEM_FAILCRITICALERRORS);
        }

        #endregion

        #region GetArgbPart

        /// <summary>
        /// Scales a fraction to a colour channel, truncating toward zero and clamping to 0..255:
        /// 0.5 times 255 gives 127, and 1.2 times 255 clamps to 255.
        /// </summary>
        public static int GetArgbPart(double Value, double Multiply)
        {
            int I = (int)(Value * Multiply);
            if (I < 0)
            {
                I = 0;
            }

            if (I > 255)
            {
                I = 255;
            }

            return I;
        }

        #endregion

        #region GetWebSafeFontList

        /// <summary>
        /// Built on first call and cached; every caller gets the same array object, so changing its
        /// items changes later results.
        /// </summary>
        static string[] MyWebSafeFontList = null;
        public static string[] GetWebSafeFontList()
        {
            if (MyWebSafeFontList == null)
            {
                MyWebSafeFontList = new string[]
                {
                    "Arial",
                    "ArialBlack",
                    "ComicSans",
                    "CourierNew",
                    "Impact",
                    "LucidaConsole",
                    "LucidaSans",
                    "Palatino",
                    "Tahoma",
                    "Verdana",
                    "SansSerif",
                    "Serif"
                };
            }

            return MyWebSafeFontList;
        }

        #endregion

        #region GetFontList

        static string[] MyFontList = null;
        /// <summary>
        /// Installed font family names are read once and cached, so fonts installed later are not
        /// listed while the process runs.
        /// </summary>
        public static string[] GetFontList()
        {
            if (MyFontList == null)
            {
                FontFamily[] Families = FontFamily.Families;

                MyFontList = new string[Families.Length];
                for (int I = 0; I < Families.Length; I++)
                {
                    MyFontList[I] = Families[I].Name;
                }
            }
            return MyFontList;
        }

        #endregion

        #region AddSpacesToName

        /// <summary>
        /// Inserts a space before every upper-case letter except the first character: "MyNewName"
        /// becomes "My New Name", and "ABC" becomes "A B C".
        /// </summary>
        public static string AddSpacesToName(string Name)
        {
            if (string.IsNullOrEmpty(Name))
            {
                return Name;
            }

            HCStringBuilder NewName = new HCStringBuilder();
            for (int I = 0; I < Name.Length; I++)
            {
                if ((I > 0) && char.IsUpper(Name[I]))
                {
                    NewName.Append(' ');
                }
                NewName.Append(Name[I]);
            }

            return NewName.ToString();
        }

        #endregion

        #region Feedback type1

        /// <summary>
        /// Sends NewMessage to the feedback service as a GET query with the account and software
        /// version. Returns true once the request completes and false after reporting any exception
        /// through TrackError; the reply text is not read.
        /// </summary>
        public static bool Feedback(HCForm Parent, string NewMessage)
        {
            string Url = "http://www.Cyratro.example/XML.aspx?Task=Feedback&Message=" + UrlEncode(NewMessage);

            // FindNextDate reads a Keyboard property by a reflected name; when it is true,
            // Keyboard.F7 is sent as the account.
            if (FindNextDate())
            {
                Url += "&Account=" + Keyboard.F7;
            }
            else
            {
                Url += "&Account=Unknown";
            }

            Url += "&Software=" + SoftwareSettings.SoftwareName + " " + Version.Major + "." + Version.Minor + "." + Version.Build;

            WriteLine(Url);
            try
            {
                DownloadText(Url);
                Track("FeedbackSent");
                return true;
            }
            catch (System.Exception E)
            {
                TrackError("FeedbackFailed " + E.Message);
                return false;
            }
        }

        #endregion

        #region Feedback type2

        /// <summary>
        /// Like the two-argument overload, but POSTs the details as a form body of "Details=" plus
        /// the encoded text; null details send an empty body, because DownloadText cannot encode a
        /// null POST body.
        /// </summary>
        public static bool Feedback(HCForm Parent, string NewMessage, string NewDetails)
        {
            if (NewDetails != null)
            {
                NewDetails = "Details=" + UrlEncode(NewDetails);
            }
            else
            {
                NewDetails = "";
            }

            string Url = "http://www.Cyratro.example/XML.aspx?Task=Feedback&Message=" + UrlEncode(NewMessage);

            if (FindNextDate())
            {
                Url += "&Account=" + Keyboard.F7;
            }
            else
            {
                Url += "&Account=Unknown";
            }

            Url += "&Software=" + SoftwareSettings.SoftwareName + " " + Version.Major + "." + Version.Minor + "." + Version.Build;

            WriteLine(Url);
            try
            {
                DownloadText(Url, "POST", NewDetails);
                Track("FeedbackSent");
                return true;
            }
            catch (System.Exception E)
            {
                TrackError("FeedbackFailed2 " + E.Message);
                return false;
            }
        }

        #endregion

        #region UrlEncode

        /// <summary>
        /// Percent-encodes each UTF-16 char: single-byte ASCII letters and digits pass through,
        /// everything else becomes %xx in lower-case hex from IntToHex. A space becomes "%20" and
        /// "é" becomes "%c3%a9"; null gives an empty string.
        /// </summary>
        public static string UrlEncode(string Text)
        {
            if (Text == null)
            {
                return "";
            }

            HCStringBuilder Sb = new HCStringBuilder();
            byte[] Bytes;
            for (int I = 0; I < Text.Length; I++)
            {
                Bytes = Encoding.UTF8.GetBytes(Text[I].ToString());
                if (Bytes.Length == 1)
                {
                    if (char.IsLetterOrDigit((char)Bytes[0]))
                    {
                        Sb.Append((char)Bytes[0]);
                    }
                    else
                    {
                        Sb.Append("%" + IntToHex(Bytes[0]));
                    }
                }
                else
                {
                    for (int b = 0; b < Bytes.Length; b++)
                    {
                        Sb.Append("%" + IntToHex(Bytes[b]));
                    }
                }
            }
            return Sb.ToString();
        }

        #endregion

        #region OpenWebBrowser

        /// <summary>
        /// Opens the address with the shell's default handler; on failure it reports through
        /// TrackError and returns false.
        /// </summary>
        public static bool OpenWebBrowser(Uri NewUrl)
        {
            try
            {
                System.Diagnostics.Process.Start(NewUrl.ToString());
                return true;
            }
            catch (System.Exception E)
            {
                TrackError("OpenWebBrowser " + NewUrl + " " + E.Message);
                return false;
            }
        }

        #endregion

        #region DateTimeToString

        /// <summary>
        /// Writes "yyyy.MM.dd HH:mm:ss" with zero padding, the layout StringToDateTime reads back.
        /// </summary>
        public static string DateTimeToString(DateTime DT)
        {
            return string.Format("{0:0000}", DT.Year) + "." + string.Format("{0:00}", DT.Month) + "." + string.Format("{0:00}", DT.Day) + " " +
                string.Format("{0:00}", DT.Hour) + ":" + string.Format("{0:00}", DT.Minute) + ":" + string.Format("{0:00}", DT.Second);
        }

        #endregion

        #region StringToDateTime

        /// <summary>
        /// Reads the DateTimeToString layout, a bare time containing ':' with the date left at year
        /// 1, or a bare date split on '.'. Missing parts keep their defaults, years below 1 become
        /// 1, and values DateTime rejects, such as month 13, make it return DateTime.MinValue.
        /// </summary>
        public static DateTime StringToDateTime(string DT)
        {
            int Year = 1;
            int Month = 1;
            int Day = 1;

            int Hour = 0;
            int Minute = 0;
            int Second = 0;

            try
            {
                // A space separates date from time; without one the string holds only a time or
                // only a date.
                int X = DT.IndexOf(' ');
                if (X == -1)
                {
                    if (DT.IndexOf(':') >= 0)
                    {
                        string[] Hour2 = DT.Split(':');
                        if (Hour2.Length != 0)
                        {
                            Hour = ToInt(Hour2[0]);
                        }

                        if (Hour2.Length > 1)
                        {
                            Minute = ToInt(Hour2[1]);
                        }

                        if (Hour2.Length > 2)
                        {
                            Second = ToInt(Hour2[2]);
                        }
                    }
                    else
                    {
                        string[] Hour2 = DT.Split('.');
                        if (Hour2.Length != 0)
                        {
                            Year = ToInt(Hour2[0]);
                        }

                        if (Hour2.Length > 1)
                        {
                            Month = ToInt(Hour2[1]);
                        }

                        if (Hour2.Length > 2)
                        {
                            Day = ToInt(Hour2[2]);
                        }
                    }
                    if (Year < 1)
                    {
                        Year = 1;
                    }

                    return new DateTime(Year, Month, Day, Hour, Minute, Second);
                }
                // Only the first space splits, so further spaces stay in the time part and reach
                // ToInt, which skips them.
                string Val = DT.Substring(0, X);
                string Val2 = DT.Substring(X + 1);

                string[] Date = Val.Split('.');

                if (Date.Length != 0)
                {
                    Year = ToInt(Date[0]);
                }

                if (Date.Length > 1)
                {
                    Month = ToInt(Date[1]);
                }

                if (Date.Length > 2)
                {
                    Day = ToInt(Date[2]);
                }

                string[] Time = Val2.Split(':');

                if (Time.Length != 0)
                {
                    Hour = ToInt(Time[0]);
                }

                if (Time.Length > 1)
                {
                    Minute = ToInt(Time[1]);
                }

                if (Time.Length > 2)
                {
                    Second = ToInt(Time[2]);
                }
                if (Year < 1)
                {
                    Year = 1;
                }

                return new DateTime(Year, Month, Day, Hour, Minute, Second);
            }
            catch (Exception Err)
            {
                Tools.WriteLine(Err);
                return new DateTime(1, 1, 1);
            }
        }

        #endregion

        #region TimeToString

        /// <summary>
        /// Writes the Hours component, not total hours, so the day part of a longer span is not
        /// written.
        /// </summary>
        public static string TimeToString(TimeSpan DT)
        {
            if (DT.Milliseconds == 0)
            {
                return string.Format("{0:00}", DT.Hours) + ":" + string.Format("{0:00}", DT.Minutes) + ":" +
                    string.Format("{0:00}", DT.Seconds);
            }

            // Only the tenths digit is written: 250 ms prints as ".2" and 50 ms as ".0".
            return string.Format("{0:00}", DT.Hours) + ":" + string.Format("{0:00}", DT.Minutes) + ":" +
                string.Format("{0:00}", DT.Seconds) + "." + string.Format("{0:000}", DT.Milliseconds).Substring(0, 1);
        }

        #endregion

        #region DateToString

        /// <summary>
        /// Date-only form of DateTimeToString, also readable by StringToDateTime.
        /// </summary>
        public static string DateToString(DateTime DT)
        {
            return string.Format("{0:0000}", DT.Year) + "." + string.Format("{0:00}", DT.Month) + "." + string.Format("{0:00}", DT.Day);
        }

        #endregion

        #region AttEncode

        /// <summary>
        /// Escapes text for an attribute value: quote, ampersand and angle brackets become named
        /// entities, while backslash and control chars below 32 become numeric ones such as
        /// "&amp;#92;" and "&amp;#10;"; null stays null.
        /// </summary>
        public static string AttEncode(string Text)
        {
            if (Text == null)
            {
                return null;
            }

            HCStringBuilder Sb = new HCStringBuilder();
            for (int I = 0; I < Text.Length; I++)
            {
                switch (Text[I])
                {
                    case '"':
                        Sb.Append("&quot;");
                        break;

                    case '\\':
                        Sb.Append("&#" + (int)Text[I] + ";");
                        break;

                    case '&':
                        Sb.Append("&amp;");
                        break;

                    case '<':
                        Sb.Append("&lt;");
                        break;

                    case '>':
                        Sb.Append("&gt;");
                        break;

                    default:
                        if (Text[I] > 31)
                        {
                            Sb.Append(Text[I]);
                        }
                        else
                        {
                            Sb.Append("&#" + (int)Text[I] + ";");
                        }
                        break;
                }
            }

            return Sb.ToString();
        }

        #endregion

        #region HtmlEncode

        /// <summary>
        /// HTML variant of AttEncode: carriage returns are dropped and line feeds become "&lt;br
        /// /&gt;", so "a\r\nb" gives "a&lt;br /&gt;b"; curly double quotes and the low quote become
        /// named entities, and backslash passes through.
        /// </summary>
        public static string HtmlEncode(string Text)
        {
            if (Text == null)
            {
                return null;
            }

            HCStringBuilder Sb = new HCStringBuilder();
            for (int I = 0; I < Text.Length; I++)
            {
                switch (Text[I])
                {
                    case '\r':
                        break;

                    case '"':
                        Sb.Append("&quot;");
                        break;

                    case '&':
                        Sb.Append("&amp;");
                        break;

                    case '<':
                        Sb.Append("&lt;");
                        break;

                    case '>':
                        Sb.Append("&gt;");
                        break;

                    case '\n':
                        Sb.Append("<br />");
                        break;
                    case '“':
                        Sb.Append("&ldquo;");
                        break;
                    case '”':
                        Sb.Append("&rdquo;");
                        // A line separator, U+2028, right after a closing curly quote is consumed
                        // together with the quote.
                        if ((I < Text.Length - 1) && (Text[I + 1] == 0x2028))
                        {
                            I++;
                        }
                        break;
                    case '„':
                        Sb.Append("&bdquo;");
                        break;

                    default:
                        if (Text[I] > 31)
                        {
                            Sb.Append(Text[I]);
                        }
                        else
                        {
                            Sb.Append("&#" + (int)Text[I] + ";");
                        }
                        break;
                }
            }
            return Sb.ToString();
        }

        #endregion

        /// <summary>
        /// Version of the entry assembly, the host program; PlatformCode, the tracking calls and
        /// the user agent use it.
        /// </summary>
        public static Version Version
        {
            get
            {
                return Assembly.GetEntryAssembly().GetName().Version;
            }
        }

        /// <summary>
        /// Version of the assembly that contains this class, which can differ from Version.
        /// </summary>
        public static Version VersionDrarevex
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version;
            }
        }

        #region StringToTime

        /// <summary>
        /// Accepts "[days ]HH:mm:ss[.f]". The fraction is read as a decimal fraction of a second,
        /// so ".5" becomes 500 ms. TimeToString writes only the tenths digit, so a value finer
        /// than that does not survive a round trip. Failures give TimeSpan zero.
        /// </summary>
        public static TimeSpan StringToTime(string DT)
        {
            int Day = 0;

            int Hour = 0;
            int Minute = 0;
            int Second = 0;
            int Millisecond = 0;

            try
            {
                // A space marks a leading day count: "2 01:00:00" is two days and one hour; with
                // more spaces only the first two parts are used.
                string[] Args = DT.Split(' ');

                string Data = "";

                if (Args.Length == 1)
                {
                    Data = DT;
                }
                else
                {
                    Day = ToInt(Args[0]);
                    Data = Args[1];
                }

                string[] Time = Data.Split(':');

                if (Time.Length != 0)
                {
                    Hour = ToInt(Time[0]);
                }

                if (Time.Length > 1)
                {
                    Minute = ToInt(Time[1]);
                }

                if (Time.Length > 2)
                {
                    string[] Second2 = Time[2].Split('.');
                    Second = ToInt(Second2[0]);
                    if (Second2.Length > 1)
                    {
                        // Pads to three digits, then keeps three: "05" becomes "050", which is 50
                        // ms, and "1234" becomes "123".
                        Millisecond = ToInt((Second2[1] + "00").Substring(0, 3));
                    }
                }

                return new TimeSpan(Day, Hour, Minute, Second, Millisecond);
            }
            catch (Exception Err)
            {
                Tools.WriteLine(Err);
                return new TimeSpan(0);
            }
        }

        #endregion

        #region ToDouble

        /// <summary>
        /// Parses right to left, adding each digit times a growing power of ten; a '.' or ','
        /// divides what was read so far by that power, turning it into the fraction. "12.5" gives
        /// 5, then 0.5, then 2.5, then 12.5. Other characters are skipped, and a '-' anywhere
        /// returns the negated value read to its right.
        /// </summary>
        public static double ToDouble(string Value)
        {
            double Multiply = 1;
            double Result = 0;

            for (int I = Value.Length - 1; I >= 0; I--)
            {
                if (char.IsDigit(Value[I]))
                {
                    Result += Multiply * (Value[I] - 48);
                    Multiply *= 10;
                }
                else if ((Result > 0) && ((Value[I] == 'e') || (Value[I] == 'E')))
                {
                    try
                    {
                        return Convert.ToDouble(Value);
                    }
                    catch
                    {
                    }
                }
                else if ((Value[I] == '.') || (Value[I] == ','))
                {
                    Result /= Multiply;
                    Multiply = 1;
                }
                else if (Value[I] == '-')
                {
                    return -Result;
                }
            }
            return Result;
        }

        #endregion

        #region ToMoney

        /// <summary>
        /// Two decimals in the current culture's format, so 3.456 gives "3.46".
        /// </summary>
        public static string ToMoney(float Value)
        {
            return string.Format("{0:F2}", Value);
        }

        public static string ToMoney(double Value)
        {
            return string.Format("{0:F2}", Value);
        }

        #endregion

        #region ToInt

        public static int ToInt(string Value)
        {
            int Result = 0;
            int Multiply = 1;

            int I, K = Value.Length - 1;
            for (; K > -1; K--)
            {
                I = Value[K];
                if ((I > 47) && (I < 58))
                {
                    Result += Multiply * (I - 48);
                    Multiply *= 10;
                }
                else if (I == 46)
                {
                    Result = 0;
                    Multiply = 1;
                }
            }

            if (Value.StartsWith("-"))
            {
                return -Result;
            }

            return Result;
        }

        #endregion

        #region USCulture

        private static CultureInfo USCulture = null;
        /// <summary>
        /// Makes the US culture, with '.' as decimal separator and no grouping, the application's
        /// culture, so later formatting such as ToMoney writes "1234.50".
        /// </summary>
        public static void SetCulture()
        {
            Application.CurrentCulture = GetCulture();
        }

        /// <summary>
        /// Created once; later calls return the same object.
        /// </summary>
        private static CultureInfo GetCulture()
        {
            if (USCulture == null)
            {
                USCulture = new CultureInfo("en-US");
                USCulture.NumberFormat.NumberDecimalSeparator = ".";
                USCulture.NumberFormat.NumberGroupSeparator = "";
            }
            return USCulture;
        }

        #endregion
        #region RoundDouble

        /// <summary>
        /// Rounds half away from zero by truncating and then correcting: 2.5 gives 3, -2.5 gives -3
        /// and -2.4 gives -2.
        /// </summary>
        public static int RoundDouble(double Value)
        {
            int I = (int)Value;

            if (Value < 0)
            {
                if (Value <= (I - 0.5))
                {
                    I--;
                }
            }
            else if (Value >= (I + 0.5))
            {
                I++;
            }

            return I;
        }

        #endregion

        #region ToDoubleOrInt

        /// <summary>
        /// Formats with two decimals, then drops trailing zeros and a bare point: 3.10 gives "3.1",
        /// 3.00 gives "3" and 3.05 stays "3.05". The point is only removed when the current culture
        /// writes '.' as separator.
        /// </summary>
        public static string ToDoubleOrInt(double Value)
        {
            string Val = string.Format("{0:F2}", Value);

            if (Val.EndsWith("0"))
            {
                Val = Val.Substring(0, Val.Length - 1);

                if (Val.EndsWith("0"))
                {
                    Val = Val.Substring(0, Val.Length - 1);

                    if (Val.EndsWith("."))
                    {
                        Val = Val.Substring(0, Val.Length - 1);
                    }
                }
            }
            return Val;
        }

        #endregion

        #region XmlEncode

        /// <summary>
        /// Like AttEncode, but also writes the apostrophe as "&amp;apos;" and leaves backslash as
        /// it is.
        /// </summary>
        public static string XmlEncode(string Text)
        {
            if (Text == null)
            {
                return null;
            }

            HCStringBuilder Sb = new HCStringBuilder();
            for (int I = 0; I < Text.Length; I++)
            {
                switch (Text[I])
                {
                    case '"':
                        Sb.Append("&quot;");
                        break;

                    case '\'':
                        Sb.Append("&apos;");
                        break;

                    case '&':
                        Sb.Append("&amp;");
                        break;

                    case '<':
                        Sb.Append("&lt;");
                        break;

                    case '>':
                        Sb.Append("&gt;");
                        break;

                    default:
                        if (Text[I] > 31)
                        {
                            Sb.Append(Text[I]);
                        }
                        else
                        {
                            Sb.Append("&#" + (int)Text[I] + ";");
                        }
                        break;
                }
            }
            return Sb.ToString();
        }

        #endregion

        #region FromColor

        /// <summary>
        /// Writes "#rrggbb" in lower case, with the alpha byte in front ("#aarrggbb") only when the
        /// colour is not fully opaque; ToColor reads both forms back.
        /// </summary>
        public static string FromColor(HCColor NewColor)
        {
            string NewValue = "#";

            if (NewColor.A < 255)
            {
                NewValue += IntToHex(NewColor.A);
            }

            NewValue += IntToHex(NewColor.R);
            NewValue += IntToHex(NewColor.G);

            NewValue += IntToHex(NewColor.B);
            return NewValue;
        }

        public static string FromSolidColor(HCColor NewColor)
        {
            return "#" + IntToHex(NewColor.R) + IntToHex(NewColor.G) + IntToHex(NewColor.B);
        }

        #endregion

        #region ToWebColor

        /// <summary>
        /// Accepts the "#" hex forms, "rgb(...)", "none" for transparent, or a colour name, after
        /// trimming; null input throws at Trim. An unknown name falls back to black through
        /// HCColors.FromName, not to DefaultColor.
        /// </summary>
        public static HCColor ToWebColor(string NewColor, HCColor DefaultColor)
        {
            NewColor = NewColor.Trim();
            if (NewColor.StartsWith("#"))
            {
                return ToColor(NewColor, DefaultColor);
            }
            else if (NewColor.StartsWith("rgb"))
            {
                return ToColorFromRGB(NewColor, DefaultColor);
            }
            else if(StringToLower(NewColor) == "none")
            {
                return HCColors.Transparent;
            }

            return HCColors.FromName(NewColor, HCColors.Black);
        }

        /// <summary>
        /// Takes the text between the first '(' and the last ')' and needs exactly three
        /// comma-separated parts; "rgb(255, 0, 10)" works because ToInt skips the spaces, while
        /// four parts or missing brackets give DefaultColor.
        /// </summary>
        public static HCColor ToColorFromRGB(string NewColor, HCColor DefaultColor)
        {
            int A = NewColor.IndexOf('(');
            int B = NewColor.LastIndexOf(')');

            if ((A > -1) && (B > -1))
            {
                string[] RGB = NewColor.Substring(A + 1, B - A - 1).Split(',');
                if (RGB.Length == 3)
                {
                    return new HCColor(Tools.ToInt(RGB[0]), Tools.ToInt(RGB[1]), Tools.ToInt(RGB[2]));
                }
            }

            return DefaultColor;
        }

        /// <summary>
        /// Short forms are expanded by doubling each digit, so "#f80" gives ff, 88 and 00. Four and
        /// eight digits put alpha first, matching FromColor; any other length gives DefaultColor.
        /// </summary>
        public static HCColor ToColor(string NewColor, HCColor DefaultColor)
        {
            int A = 0;
            int R = 0;
            int G = 0;
            int B = 0;

            if (NewColor.StartsWith("#"))
            {
                NewColor = NewColor.Substring(1, NewColor.Length - 1).Trim();
            }

            if (NewColor.Length == 6)
            {
                R = HexToInt(NewColor.Substring(0, 2));
                G = HexToInt(NewColor.Substring(2, 2));
                B = HexToInt(NewColor.Substring(4, 2));
                return new HCColor(R, G, B);
            }
            else if (NewColor.Length == 3)
            {
                R = HexToInt(NewColor.Substring(0, 1) + NewColor.Substring(0, 1));
                G = HexToInt(NewColor.Substring(1, 1) + NewColor.Substring(1, 1));
                B = HexToInt(NewColor.Substring(2, 1) + NewColor.Substring(2, 1));

                return new HCColor(R, G, B);
            }
            else if (NewColor.Length == 4)
            {
                A = HexToInt(NewColor.Substring(0, 1) + NewColor.Substring(0, 1));
                R = HexToInt(NewColor.Substring(1, 1) + NewColor.Substring(1, 1));
                G = HexToInt(NewColor.Substring(2, 1) + NewColor.Substring(2, 1));
                B = HexToInt(NewColor.Substring(3, 1) + NewColor.Substring(3, 1));

                return new HCColor(A, R, G, B);
            }
            else if (NewColor.Length == 8)
            {
                A = HexToInt(NewColor.Substring(0, 2));
                R = HexToInt(NewColor.Substring(2, 2));
                G = HexToInt(NewColor.Substring(4, 2));
                B = HexToInt(NewColor.Substring(6, 2));
                return new HCColor(A, R, G, B);
            }

            return DefaultColor;
        }
        #endregion

        #region HexToInt

        /// <summary>
        /// Accumulates from the last character with a weight that grows by 16 per position;
        /// characters outside 0-9 and a-f add nothing but still take a position, so "ff" is 255 and
        /// "g1" is 1.
        /// </summary>
        public static int HexToInt(string NewHex)
        {
            int Result = 0;
            int Mul = 1;

            NewHex = StringToLower(NewHex);

            char C;
            for (int I = NewHex.Length - 1; I >= 0; I--)
            {
                C = NewHex[I];
                if ((C >= 'a') && (C <= 'f'))
                {
                    Result += (C - ((int)'a' - 10)) * Mul;
                }

                if ((C >= '0') && (C <= '9'))
                {
                    Result += (C - (int)'0') * Mul;
                }

                Mul *= 16;
            }
            return Result;
        }

        #endregion

        #region IntToHex

        /// <summary>
        /// Clamps to 0..255 and always returns two lower-case digits: 171 splits into 10 and 11 and
        /// gives "ab", 5 gives "05", and 300 gives "ff".
        /// </summary>
        public static string IntToHex(int NewInt)
        {
            if (NewInt < 0)
            {
                NewInt = 0;
            }

            if (NewInt > 255)
            {
                NewInt = 255;
            }

            int Dec = NewInt / 16;
            int Mod = NewInt - (Dec * 16);

            string V = null;
            if (Dec < 10)
            {
                V += ((char)((int)'0' + Dec)).ToString();
            }
            else
            {
                V += ((char)((int)'a' + Dec - 10)).ToString();
            }

            if (Mod < 10)
            {
                V += ((char)((int)'0' + Mod)).ToString();
            }
            else
            {
                V += ((char)((int)'a' + Mod - 10)).ToString();
            }
            return V;
        }

        #endregion

        #region InternetCheckConnection

        /// <summary>
        /// Tries one well-known site, then a second, each with an 8-second timeout, and returns
        /// true on the first response. Only the second failure is reported: its message goes to
        /// Error with the host text removed, and it is thrown as a new exception when ThrowError is
        /// set.
        /// </summary>
        public static bool InternetCheckConnection(bool ThrowError, ref string Error)
        {
            try
            {
                System.Net.HttpWebRequest Req = (HttpWebRequest)Tools.CreateWebRequest("http://www.google.com");
                Req.Timeout = 8000;
                Req.GetResponse().Close();

                return true;
            }
            catch (Exception Err)
            {
                Tools.WriteLine(Err);
                // Ignore, do the yahoo test below
            }

            try
            {
                System.Net.HttpWebRequest Req = (HttpWebRequest)Tools.CreateWebRequest("http://www.yahoo.com");
                Req.AllowAutoRedirect = true;
                Req.UseDefaultCredentials = true;
                Req.Timeout = 8000;
                Req.GetResponse().Close();

                return true;
            }
            catch (Exception Err)
            {
                Tools.WriteLine(Err);
                Error = Err.Message;
                Error = Error.Replace(": 'www.yahoo.com'", "");
                if (ThrowError)
                {
                    throw new System.Exception(Error);
                }

                return false;
            }
        }

        /// <summary>
        /// Single-address form: on failure the message is stored in Error before the exception is
        /// rethrown or false is returned.
        /// </summary>
        public static bool InternetCheckConnection(string CheckUrl, bool ThrowError, ref string Error)
        {
            try
            {
                System.Net.HttpWebRequest Req = (HttpWebRequest)Tools.CreateWebRequest(CheckUrl);
                Req.Timeout = 8000;
                Req.GetResponse().Close();

                return true;
            }
            catch (Exception Err)
            {
                Error = Err.Message;
                Tools.WriteLine(CheckUrl + "\r\n" + Err);

                if (ThrowError)
                {
                    throw Err;
                }

                return false;
            }
        }

        #endregion

        #region Timeout

        /// <summary>
        /// Timeout in milliseconds that CreateWebRequest applies to every request; shared by all
        /// callers.
        /// </summary>
        private static int MyTimeout = 30000;
        public static int Timeout
        {
            get
            {
                return MyTimeout;
            }
            set
            {
                MyTimeout = value;
            }
        }

        #endregion

        #region ContentType

        /// <summary>
        /// Content type of POST bodies in both DownloadText overloads; shared by all callers.
        /// </summary>
        private static string MyContentType = "application/x-www-form-urlencoded";
        public static string ContentType
        {
            get
            {
                return MyContentType;
            }
            set
            {
                MyContentType = value;
            }
        }

        #endregion

        #region DownloadText

        /// <summary>
        /// GET shortcut; the response text is returned and errors propagate.
        /// </summary>
        public static string DownloadText(string Url)
        {
            return Tools.DownloadText(Url, "GET", null);
        }

        /// <summary>
        /// Shared across all requests, so cookies set by one response go with later requests to the
        /// same site while the process runs.
        /// </summary>
        private static CookieContainer MyCookies = new CookieContainer();
        /// <summary>
        /// Builds a request from the program's settings: an optional proxy whose port defaults to
        /// 80, optional explicit credentials, and default credentials otherwise. Errors while
        /// applying the settings become exceptions with localized messages.
        /// </summary>
        public static WebRequest CreateWebRequest(string Url)
        {
            HttpWebRequest Req = null;

            Req = (HttpWebRequest)WebRequest.Create(Url);
            
            Req.Timeout = Tools.Timeout;
            Req.ReadWriteTimeout = Tools.Timeout;

            try
            {
                WebProxy P = null;
                if (SoftwareSettings.GetBoolean("OverrideProxy", false))
                {
                    string Addr = SoftwareSettings.GetString("ProxyAddress", null);
                    if (string.IsNullOrEmpty(Addr) == false)
                    {
                        P = new WebProxy();
                        P.Address = new Uri(Addr + ":" + SoftwareSettings.GetInteger("ProxyPort", 80));
                        Req.Proxy = P;
                    }
                }

                if (SoftwareSettings.GetBoolean("OverrideAuth", false))
                {
                    string User = SoftwareSettings.GetString("AuthUsername", null);
                    // The password is stored in the F101 form and turned back into plain text by
                    // F102 here.
                    string Pass = Tools.F102(SoftwareSettings.GetString("AuthPassword", null));
                    if (string.IsNullOrEmpty(User) == false && (string.IsNullOrEmpty(Pass) == false))
                    {
                        // With a proxy the credentials are given to the proxy; otherwise they go
                        // to the target server.
                        if (P != null)
                        {
                            P.Credentials = new NetworkCredential(User, Pass);
                        }
                        else
                        {
                            Req.Credentials = new NetworkCredential(User, Pass);
                        }
                        Req.PreAuthenticate = true;
                    }
                }
                else
                {
                    Req.UseDefaultCredentials = true;
                }
            }
            catch (UriFormatException)
            {
                // A malformed proxy address or port shows up as this localized message instead of
                // the raw exception.
                throw new System.Exception(Lang.Get("ErrorProxyAddress"));
            }
            catch (Exception Err)
            {
                throw new System.Exception(Lang.Get("ErrorInternetSettings") + "\r\n" + Err.Message);
            }
            if (Req != null)
            {
                Req.AllowAutoRedirect = true;
                Req.AllowWriteStreamBuffering = true;
                Req.KeepAlive = true;
                // Replaces the read/write timeout set above: with the default 30000 ms it becomes
                // 15,000,000 ms.
                Req.ReadWriteTimeout = 500 * Tools.Timeout;
                Req.CookieContainer = MyCookies;
                Req.Headers.Add("Accept-Language:" + CultureInfo.CurrentCulture.Name);

                // A Unix platform is reported as Mac OS X with the kernel version number.
                string OS = Environment.OSVersion.Platform.ToString();
                if (OS == "Unix")
                {
                    OS = "Mac OS X " + Environment.OSVersion.Version.ToString();
                }
                else
                {
                    OS = Environment.OSVersion.ToString();
                }
                Req.UserAgent = Assembly.GetEntryAssembly().GetName().Name + " (Drarevex " + Tools.Version + "; " + OS + "; .NET CLR " + Environment.Version.ToString() + "; Usage " + SoftwareSettings.Usage + " )";
            }
            
            return Req;
        }
        /// <summary>
        /// DownloadBusy and HadResponse are shared by both overloads below. A caller waits while
        /// another download is busy, pumping events every 100 ms, but only until some download has
        /// succeeded once; after that HadResponse stays true and the loop no longer waits.
        /// </summary>
        private static bool DownloadBusy = false;
        private static bool HadResponse = false;
        public static string DownloadText(string Url, string Method, string PostData)
        {
            while (DownloadBusy && (HadResponse == false))
            {
                System.Threading.Thread.Sleep(100);
                SystemInformation.DoEvents();
            }

            DownloadBusy = true;
            string Text = "";
            try
            {
                WebRequest Req = Tools.CreateWebRequest(Url);
                Stream Str;

                #region Method Post
                // Method is compared case-insensitively; any value other than "post" sends a GET.
                if (StringToLower(Method) == "post")
                {
                    UTF8Encoding Encoding = new UTF8Encoding();
                    // PostData must not be null for POST, or GetBytes throws.
                    byte[] Data = Encoding.GetBytes(PostData);

                    Req.Method = "POST";
                    Req.ContentType = Tools.ContentType;
                    Req.ContentLength = Data.Length;
                    // A POST uses a 30-second timeout, whatever Timeout holds.
                    Req.Timeout = 30000;
                    Stream NewStr = Req.GetRequestStream();
                    NewStr.Write(Data, 0, Data.Length);
                    NewStr.Close();
                }
                #endregion

                Str = Req.GetResponse().GetResponseStream();

                #region Read Response
                // The response is read in 128-byte chunks; the decoder keeps the bytes of a UTF-8
                // character that straddles a chunk boundary until the rest arrives.
                byte[] Buffer = new byte[128];
                int ReadBytes = 0;

                // Chars has 129 slots because 128 new bytes plus a held-over partial character can
                // decode to one char more than the byte count.
                Decoder Encoding2 = System.Text.Encoding.UTF8.GetDecoder(); char[] Chars = new char[129];

                HCStringBuilder Sb = new HCStringBuilder();
                do
                {
                    // A read of 0 bytes ends the loop; the GetChars call for that read adds
                    // nothing.
                    ReadBytes = Str.Read(Buffer, 0, 128);

                    Sb.Append(new string(Chars, 0, Encoding2.GetChars(Buffer, 0, ReadBytes, Chars, 0)));
                } while (ReadBytes > 0);

                Text = Sb.ToString();
                Str.Close();

                #endregion
                // The catch below also clears DownloadBusy, so a failed download does not leave
                // later calls waiting.
                DownloadBusy = false;
                HadResponse = true;
            }
            catch (Exception Err)
            {
                DownloadBusy = false;
                throw Err;
            }

            return Text;
        }

        /// <summary>
        /// Same as the three-argument overload, but also reports an HTTP status: 200 on success,
        /// the server's status when an error response is available, and 404 when none arrived, as
        /// on a name-resolution failure. The exception is still rethrown.
        /// </summary>
        public static string DownloadText(string Url, string Method, string PostData, out int Status)
        {
            Status = 200;
            while (DownloadBusy && (HadResponse == false))
            {
                System.Threading.Thread.Sleep(100);
                SystemInformation.DoEvents();
            }

            DownloadBusy = true;
            WebResponse Res = null;
            string Text = "";
            try
            {
                WebRequest Req = Tools.CreateWebRequest(Url);
                Stream Str;

                #region Method Post
                if (StringToLower(Method) == "post")
                {
                    UTF8Encoding Encoding = new UTF8Encoding();
                    byte[] Data = Encoding.GetBytes(PostData);

                    Req.Method = "POST";
                    Req.ContentType = Tools.ContentType;
                    Req.ContentLength = Data.Length;
                    Req.Timeout = 30000;
                    Stream NewStr = Req.GetRequestStream();
                    NewStr.Write(Data, 0, Data.Length);
                    NewStr.Close();
                }
                #endregion

                Res = Req.GetResponse();

                Str = Res.GetResponseStream();

                #region Read Response
                byte[] Buffer = new byte[128];
                int ReadBytes = 0;

                Decoder Encoding2 = System.Text.Encoding.UTF8.GetDecoder(); char[] Chars = new char[129];

                HCStringBuilder Sb = new HCStringBuilder();
                do
                {
                    ReadBytes = Str.Read(Buffer, 0, 128);

                    Sb.Append(new string(Chars, 0, Encoding2.GetChars(Buffer, 0, ReadBytes, Chars, 0)));
                } while (ReadBytes > 0);

                Text = Sb.ToString();
                Str.Close();

                #endregion
                DownloadBusy = false;
                HadResponse = true;
            }
            catch (Exception Err)
            {
                // A server's error answer comes with the exception, not from GetResponse.
                if (Res == null && Err is WebException) Res = ((WebException)Err).Response;
                if (Res != null)
                {
                    Status = (int)((HttpWebResponse)Res).StatusCode;
                }
                else
                {
                    Status = 404;
                }
                DownloadBusy = false;
                throw Err;
            }

            return Text;
        }

        #endregion

        /// <summary>
        /// Reversible character shift whose output F102 reads back. The output starts with char 6;
        /// each input pair is written swapped, the second char shifted by I % 7 plus 2, 2 or 1 and
        /// the first by I % 13 plus 2, 7 or 5, the choice set by I % 3. "ab" gives char 6, then 'd'
        /// (98 + 2), then 'c' (97 + 2).
        /// </summary>
        public static string F101(string Value)
        {
            if (string.IsNullOrEmpty(Value))
            {
                return Value;
            }

            HCStringBuilder R = new HCStringBuilder();
            R.Append((char)6);
            int X = 0;
            for (int I = 0; I < Value.Length; I += 2)
            {
                // An unpaired last char is written alone with the first-char shift.
                if (I < Value.Length - 1)
                {
                    X = Value[I + 1];
                    X += (I % 7);
                    switch (I % 3)
                    {
                        case 0:
                            X += 2;
                            break;
                        case 1:
                            X += 2;
                            break;
                        case 2:
                            X += 1;
                            break;
                    }

                    R.Append(((char)X).ToString());
                }

                X = Value[I];
                X += (I % 13);
                switch (I % 3)
                {
                    case 0:
                        X += 2;
                        break;
                    case 1:
                        X += 7;
                        break;
                    case 2:
                        X += 5;
                        break;
                }
                R.Append(((char)X).ToString());
            }
            return R.ToString();
        }

        /// <summary>
        /// Inverse of F101; strings that do not start with char 6 come back unchanged. The marker
        /// and a trailing CR LF are removed, and the CR LF is put back after decoding. For the F101
        /// example, "dc" after the marker gives 'a' (99 - 2) and then 'b' (100 - 2).
        /// </summary>
        public static string F102(string Value)
        {
            if (string.IsNullOrEmpty(Value))
            {
                return Value;
            }

            if (Value[0] != 6)
            {
                return Value;
            }

            bool NewLine = false;
            if (Value.EndsWith("\r\n"))
            {
                NewLine = true;
                Value = Value.Substring(1, Value.Length - 3);
            }
            else
            {
                Value = Value.Substring(1);
            }
            HCStringBuilder R = new HCStringBuilder();
            int X = 0;

            for (int I = 0; I < Value.Length; I += 2)
            {
                if (I < Value.Length - 1)
                {
                    X = Value[I + 1];
                    X -= (I % 13);
                    switch (I % 3)
                    {
                        case 0:
                            X -= 2;
                            break;
                        case 1:
                            X -= 7;
                            break;
                        case 2:
                            X -= 5;
                            break;
                    }
                    R.Append(((char)X).ToString());
                }

                X = Value[I];
                // The unpaired last char was shifted alone by F101 with the I % 13 rule, so it is
                // undone with that rule instead of the pair rule.
                if (I == Value.Length - 1)
                {
                    X -= (I % 13);
                    switch (I % 3)
                    {
                        case 0:
                            X -= 2;
                            break;
                        case 1:
                            X -= 7;
                            break;
                        case 2:
                            X -= 5;
                            break;
                    }
                    R.Append(((char)X).ToString());
                    continue;
                }
                X -= (I % 7);
                switch (I % 3)
                {
                    case 0:
                        X -= 2;
                        break;
                    case 1:
                        X -= 2;
                        break;
                    case 2:
                        X -= 1;
                        break;
                }
                R.Append(((char)X).ToString());
            }


            if (NewLine)
            {
                R.Append("\r\n");
            }

            return R.ToString();
        }

        #region RotatePointAround

        /// <summary>
        /// Rotates (X, Y) by Angle degrees around the centre by moving the centre to the origin,
        /// rotating, and moving back.
        /// </summary>
        public static void RotatePointAround(ref double X, ref double Y, double CenterX, double CenterY, double Angle)
        {
            double DX = X - CenterX;
            double DY = Y - CenterY;

            RotatePoint(ref DX, ref DY, Angle);

            X = DX + CenterX;
            Y = DY + CenterY;
        }

        #endregion

        #region RotatePoint

        /// <summary>
        /// Standard 2D rotation matrix: rotating (1, 0) by 90 gives about (0, 1), which is
        /// clockwise on a screen whose Y axis points down.
        /// </summary>
        public static void RotatePoint(ref double X, ref double Y, double Angle)
        {
            double A = Angle * (Math.PI / 180);

            double C = Math.Cos(A);
            double S = Math.Sin(A);
            double NX = C * X - S * Y;
            double NY = S * X + C * Y;
            X = NX;
            Y = NY;
        }

        /// <summary>
        /// Float form; the sine and cosine are computed in double and then narrowed to float.
        /// </summary>
        public static void RotatePoint(ref float X, ref float Y, double Angle)
        {
            double A = Angle * (Math.PI / 180);

            float C = (float)Math.Cos(A);
            float S = (float)Math.Sin(A);
            float NX = C * X - S * Y;
            float NY = S * X + C * Y;
            X = NX;
            Y = NY;
        }

        #endregion

        /// <summary>
        /// Builds one "EMailAddress=" line for each address from Reg.ReadEMailAddress plus a
        /// "Language=" line, joined with CR LF; on any exception the lines built so far are
        /// returned.
        /// </summary>
        public static string F11()
        {
            string Temp = "";
            try
            {
                string[] Mails = Reg.ReadEMailAddress();

                for (int I = 0; I < Mails.Length; I++)
                {
                    Temp += "EMailAddress=" + Mails[I] + "\r\n";
                }

                Temp += "Language=" + DrarevexSettings.Language + "\r\n";
            }catch
            {
 
            }

            return Temp.ToString();
        }

        /// <summary>
        /// Startup check on the form. If any of F21, F22 or F23 is false, or a required key is not
        /// 12 chars long, or the executable and PeldeLia.dll write times differ by more than
        /// SystemInformation.BoobySeconds, it reports through TrackError, calls FindPrevious and
        /// hides, moves or minimizes the form.
        /// </summary>
        public static void F24(HCBaseForm Form)
        {

            if (F21 == false || F22 == false || F23 == false)
            {
                TrackError("SmileStop " + F11());
                FindPrevious();
                Form.Visible = false;
                return;
            }

            if (FindNextDate())
            {
                if (Keyboard.F7 == null || Keyboard.F7.Length != 12)
                {
                    TrackError("SmileEmptyKey");
                    FindPrevious();
                    Form.Top = -2000;
                    return;
                }
            }

            string Path = Path = System.IO.Path.GetDirectoryName(SystemInformation.ExecutablePath);
            DateTime ExeTime = new System.IO.FileInfo(SystemInformation.ExecutablePath).LastWriteTime;
            // A missing PeldeLia.dll gives the far-past time FileInfo reports for missing files,
            // so the difference exceeds any limit.
            DateTime CharpTime = new System.IO.FileInfo(Path + System.IO.Path.DirectorySeparatorChar.ToString() + "PeldeLia.dll").LastWriteTime;

            if (Tools.IsDebugPC == false)
            {
                if (Math.Abs((ExeTime - CharpTime).TotalSeconds) > SystemInformation.BoobySeconds)
                {
                    TrackError("SmileNewFile " + Math.Abs((ExeTime - CharpTime).TotalSeconds) + " " + F11());
                    FindPrevious();
                    Form.Minimize();
                }
            }
        }

        /// <summary>
        /// Calls a public parameterless method named Name on Obj by reflection and casts the result
        /// to bool; a missing method or a non-bool result throws.
        /// </summary>
        public static bool FindNextTime(object Obj, string Name)
        {
            return (bool)Obj.GetType().GetMethod(Name).Invoke(Obj, null);
        }

        /// <summary>
        /// Reads a static bool property of Keyboard whose name is held in MouseCache.E24.
        /// </summary>
        public static bool FindNextDate()
        {
            return (bool)typeof(PeldeLia.Keyboard).GetProperty(MouseCache.E24).GetValue(null, null);
        }

        public static bool FindNext(string F23, bool F26, ref int F27)
        {
            // The array is passed to Invoke, which writes a by-reference parameter's new value
            // back into it, so Table[2] carries the updated F27 out.
            object[] Table = new object[] { F23, F26, F27 };
            Type Check = Assembly.GetExecutingAssembly().GetType(MouseCache.E25);
            // Without the checking type no key can be checked, so none is valid.
            if (Check == null) return false;
            bool Value = (bool)Check.GetMethod(MouseCache.E26).Invoke(null, Table);
            F27 = (int)Table[2];
            return Value;
        }

        /// <summary>
        /// Invokes a static parameterless method on a type, both named in MouseCache; F24 calls it
        /// after every failed check.
        /// </summary>
        public static void FindPrevious()
        {
            Assembly.GetExecutingAssembly().GetType(MouseCache.E27).GetMethod(MouseCache.E28).Invoke(null, null);
        }

        #region ParseQuery

        /// <summary>
        /// Lower-cases Text with the current culture, splits it into runs of letters and appends
        /// them to W; it then removes duplicates across the whole list, keeping the first, and
        /// drops words shorter than a minimum. Example: "A cat, a CAT sat" adds a, cat, a, cat,
        /// sat; removing duplicates leaves a, cat, sat, and a minimum of 2 removes "a".
        /// </summary>
        public static void ParseQuery(string Text, List<string> W)
        {
            if (!string.IsNullOrEmpty(Text))
            {
                Text = Text.ToLower();
                HCStringBuilder Word = new HCStringBuilder();

                for (int I = 0; I < Text.Length; I++)
                {
                    if (char.IsLetter(Text[I]))
                    {
                        Word.Append(Text[I]);
                    }
                    else if (Word.Length > 0)
                    {
                        W.Add(Word.ToString());
                        Word.Length = 0;
                    }
                }

                if (Word.Length > 0)
                {
                    W.Add(Word.ToString());
                }
            }

            for (int J = W.Count - 1; J > 0; J--)
            {
                for (int K = J - 1; K >= 0; K--)
                {
                    if (W[J] == W[K])
                    {
                        W.RemoveAt(J);
                        K = 0;
                    }
                }
            }

            int Sz = 0;

            for (int K = W.Count - 1; K >= 0; K--)
            {
                if (W[K].Length > Sz)
                {
                    Sz = W[K].Length;
                }
            }

            int Len = 1;

            if (W.Count > 1)
            {
                Len = 2;
            }
            else if (W.Count > 2)
            {
                Len = 3;
            }

            // The minimum never exceeds the longest length minus one, so the longest word always
            // stays; a lone one-letter word sets it to 0 and is kept.
            if (Len > (Sz - 1))
            {
                Len = Sz - 1;
            }

            for (int I = W.Count - 1; I >= 0; I--)
            {
                if (W[I].Length < Len)
                {
                    W.RemoveAt(I);
                }
            }
        }

        #endregion

        #region FixScriptVarName

        /// <summary>
        /// Keeps only letters, upper-casing the first one and each letter right after a space;
        /// other non-letters are dropped and stop the next letter from being raised, so "my var 2x"
        /// gives "MyVarx".
        /// </summary>
        public static string FixScriptVarName(string Var)
        {
            HCStringBuilder Sb = new HCStringBuilder();

            char Char;
            bool Up = true;
            for (int I = 0; I < Var.Length; I++)
            {
                Char = Var[I];
                if (char.IsLetter(Char))
                {
                    if (Up)
                    {
                        Sb.Append(char.ToUpper(Char));
                        Up = false;
                    }
                    else
                    {
                        Sb.Append(Char);
                    }
                }
                else if (Char == ' ')
                {
                    Up = true;
                }
                else
                {
                    Up = false;
                }
            }

            return Sb.ToString();
        }

        #endregion
    }
}
