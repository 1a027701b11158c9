/*
 * Stores, checks and reports a per-machine key, and runs a trial countdown. F10 and F11 write a
 * comma-joined record (a 12-character key, the machine id from Reg.ReadWindowsId4, and for F10 two
 * integers) through Tools.F101 into global settings. F31 and F9 read it back through Tools.F102
 * and accept it only when the stored id equals one of the four Reg id reads. F31 also fills
 * MyKeyVersion and MyKeyExtra, which F22 and F21 expose. F15 keeps a start-last date pair both in
 * global settings and in a file (CheckTrialFile), and throws when either pair is inconsistent or
 * the two disagree on the days left.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace PeldeLia {
  public class Keyboard {
    /// <summary>
    /// Empty when the major version is below 1, otherwise the major number; every settings key here
    /// ends with it, so each major version keeps its own key, plan and trial dates.
    /// </summary>
    public static string F20 {
      get {
        if (Tools.Version.Major < 1) {
          return "";
        }
        return Tools.Version.Major.ToString();
      }
    }
    /// <summary>
    /// Set only by F31: filled from an accepted record, reset to 0 on an id mismatch, and left as
    /// they were when the record is missing or malformed.
    /// </summary>
    private static int MyKeyVersion = 0;
    private static int MyKeyExtra = 0;
    private static HCSafeTimer MyDownloadTimer = null;
    /// <summary>
    /// Never cleared, so the download timer is created at most once per process, even after
    /// DownloadAndExit has disposed it.
    /// </summary>
    private static bool MyDownloadStarted = false;
    /// <summary>
    /// Arms the timer only when the clock's second is a multiple of 5, so most calls do nothing and
    /// a caller has to keep calling for the timer to start.
    /// </summary>
    public static void F24() {
      if (DateTime.Now.Second % 5 == 0 && MyDownloadTimer == null) {
        if (!MyDownloadStarted) {
          MyDownloadStarted = true;
          MyDownloadTimer = new HCSafeTimer(new VObject(DownloadAndExit), 10000, 60000);
        }
      }
    }
    /// <summary>
    /// Returns a comma-joined list of "ProcessName - MainWindowTitle" entries for processes that
    /// have a main window. If reading one process throws, its exception message goes into the list
    /// in that place and the loop moves on. The outer catch covers GetProcesses itself failing, so
    /// the method never throws and returns whatever it collected.
    /// </summary>
    public static string F30() {
      HCStringBuilder t = new HCStringBuilder();
      try {
        Process cp = Process.GetCurrentProcess();
        Process[] ps = Process.GetProcesses();
        for (int i = 0; i < ps.Length; i++) {
          try {
            if (cp != ps[i] && ps[i].MainWindowHandle != IntPtr.Zero) {
              if (t.Length > 0) {
                t.Append(",");
              }
              t.Append(ps[i].ProcessName + " - " + ps[i].MainWindowTitle);
            }
          } catch (Exception o) {
            if (t.Length > 0) {
              t.Append(",");
            }
            t.Append(o.Message);
          }
        }
      } catch (Exception p) {
        if (t.Length > 0) {
          t.Append(",");
        }
        t.Append(p.Message);
      }
      return t.ToString();
    }
    /// <summary>
    /// Runs from the timer. It disposes the timer first so it fires once, opens the download page,
    /// bumps a counter, saves settings and exits the program. Any exception is swallowed, so a
    /// failure leaves the program running.
    /// </summary>
    private static void DownloadAndExit(object State) {
      try {
        if (MyDownloadTimer != null) {
          MyDownloadTimer.Dispose();
          MyDownloadTimer = null;
        }
        // The Mac address puts spaces around the software name and version and ends in .pkg; the
        // other address has no spaces and ends in .exe.
        if (Tools.IsRunningOnMac) {
          Tools.OpenWebBrowser(new Uri("http://www.vendor.example/Download.aspx?Name=/Downloads/Drarevex " + SoftwareSettings.SoftwareName + " " + Tools.Version.Major + ".pkg&Smile=true"));
        } else {
          Tools.OpenWebBrowser(new Uri("http://www.vendor.example/Download.aspx?Name=/Downloads/Drarevex" + SoftwareSettings.SoftwareName + Tools.Version.Major + ".exe&Smile=true"));
        }
        // The counter key ends with the build number and DateTime.Now.Ticks / 3600000000. A tick
        // is 100 ns, so that value changes every 360 seconds, and each such window gets its own
        // counter starting at 0.
        int t = SoftwareSettings.GetInteger(MouseCache.E29 + Tools.Version.Build.ToString() + (DateTime.Now.Ticks / 3600000000L), 0);
        SoftwareSettings.SetInteger(MouseCache.E29 + Tools.Version.Build.ToString() + (DateTime.Now.Ticks / 3600000000L), t + 1);
        SoftwareSettings.Save();
        SystemInformation.Exit();
      } catch {  
      }
    }
    /// <summary>
    /// With Smile set this only tries to arm the download timer through F24. Otherwise it opens the
    /// vendor page, and beta builds add the major version to the P parameter. Errors appear in a
    /// message box titled with the localized "BuyNow" text.
    /// </summary>
    public static void F4(HCForm Parent, bool Smile) {
      try {
        if (Smile) {
          F24();
        } else if (Tools.IsBeta) {
          Tools.OpenWebBrowser(new Uri("http://www.vendor.example?S=" + SoftwareSettings.SoftwareName + "&P=" + SoftwareSettings.SoftwareName + "Price" + Tools.Version.Major + "&Language=" + DrarevexSettings.Language));
        } else {
          Tools.OpenWebBrowser(new Uri("http://www.vendor.example?S=" + SoftwareSettings.SoftwareName + "&P=" + SoftwareSettings.SoftwareName + "Price&Language=" + DrarevexSettings.Language));
        }
      } catch (Exception t) {
        MessageForm.Show(Parent, t.Message, Languages.Lang.Get("BuyNow"), "Error", MessageBoxButtons.OK);
      }
    }
    /// <summary>
    /// F3 and F2 make the same Tools.FindNext call with false: F3 returns the index it yields, F2
    /// the bool.
    /// </summary>
    public static int F3(string F23) {
      int Index = -1;
      Tools.FindNext(F23, false, ref Index);
      return Index;
    }
    public static bool F2(string F23) {
      int Index = -1;
      return Tools.FindNext(F23, false, ref Index);
    }
    private static bool MyKeyLoaded = false;
    private static string MyKey = null;
    /// <summary>
    /// Evaluates F31 on every read. The first read also stores the result in MyKey and sets
    /// MyKeyLoaded, which F10 clears again.
    /// </summary>
    public static string F7 {
      get {
        if (!MyKeyLoaded) {
          MyKey = F31;
          MyKeyLoaded = true;
        }
        return F31;
      }
    }
    /// <summary>
    /// Reads the E13 record and returns its 12-character key, or null. A missing record or an empty
    /// decode returns null quietly. Any other rejection logs the stored string, sleeps 100 ms,
    /// pumps events and returns null.
    /// </summary>
    public static string F31 {
      get {
        string k = SoftwareSettings.GetGlobalString(MouseCache.E13 + F20);
        if (string.IsNullOrEmpty(k)) {
          return null;
        }
        // A stored value must begin with character code 6, the same lead character every non-empty
        // literal in MouseCache has.
        if (k[0] != 6) {
          Tools.TrackError(MouseCache.E8 + "Mix," + k);
          System.Threading.Thread.Sleep(100);
          SystemInformation.DoEvents();
          return null;
        }
        string d = Tools.F102(k);
        if (string.IsNullOrEmpty(d)) {
          return null;
        }
        string[] s = d.Split(',');
        // The decoded record must have exactly four fields: key, machine id, version and extra,
        // the order F10 writes them in. A key containing a comma would add a field and be rejected
        // here.
        if (s.Length != 4) {
          Tools.TrackError(MouseCache.E8 + "," + k);
          System.Threading.Thread.Sleep(100);
          SystemInformation.DoEvents();
          return null;
        }
        if (string.IsNullOrEmpty(s[0]) || s[0].Length != 12) {
          Tools.TrackError(MouseCache.E8 + "Length," + k);
          System.Threading.Thread.Sleep(100);
          SystemInformation.DoEvents();
          return null;
        }
        // Any of the four id reads may match, so a record written with ReadWindowsId4 still passes
        // if the machine now reports it through another of them.
        if (s[1] == Reg.ReadWindowsId() || s[1] == Reg.ReadWindowsId2() || s[1] == Reg.ReadWindowsId3() || s[1] == Reg.ReadWindowsId4()) {
          MyKeyVersion = Tools.ToInt(s[2]);
          MyKeyExtra = Tools.ToInt(s[3]);
          return s[0];
        }
        // On a Mac with a major version below 5, a mismatched id is logged but the key is still
        // accepted.
        if (Tools.IsRunningOnMac && Tools.Version.Major < 5) {
          Tools.TrackError(MouseCache.E8 + "IdSkip," + k + " (" + s[1] + ") " + Reg.ReadWindowsId4());
          MyKeyVersion = Tools.ToInt(s[2]);
          MyKeyExtra = Tools.ToInt(s[3]);
          return s[0];
        }
        Tools.TrackError(MouseCache.E8 + "Id," + k + " " + Reg.ReadWindowsId4());
        MyKeyVersion = 0;
        MyKeyExtra = 0;
        System.Threading.Thread.Sleep(100);
        SystemInformation.DoEvents();
        return null;
      }
    }
    /// <summary>
    /// Same steps as F31 for the E1 record written by F11, which has only key and machine id. It
    /// sets no version data and has no Mac exception.
    /// </summary>
    public static string F9 {
      get {
        string k = SoftwareSettings.GetGlobalString(MouseCache.E1 + F20);
        if (string.IsNullOrEmpty(k)) {
          return null;
        }
        if (k[0] != 6) {
          Tools.TrackError(MouseCache.E8 + "MixUp," + k);
          System.Threading.Thread.Sleep(100);
          SystemInformation.DoEvents();
          return null;
        }
        string d = Tools.F102(k);
        if (string.IsNullOrEmpty(d)) {
          return null;
        }
        string[] s = d.Split(',');
        if (s.Length != 2) {
          Tools.TrackError(MouseCache.E8 + "Up," + k);
          System.Threading.Thread.Sleep(100);
          SystemInformation.DoEvents();
          return null;
        }
        if (string.IsNullOrEmpty(s[0]) || s[0].Length != 12) {
          Tools.TrackError(MouseCache.E8 + "LengthUp," + k);
          System.Threading.Thread.Sleep(100);
          SystemInformation.DoEvents();
          return null;
        }
        if (s[1] == Reg.ReadWindowsId() || s[1] == Reg.ReadWindowsId2() || s[1] == Reg.ReadWindowsId3() || s[1] == Reg.ReadWindowsId4()) {
          return s[0];
        }
        Tools.TrackError(MouseCache.E8 + "IdUp," + k);
        System.Threading.Thread.Sleep(100);
        SystemInformation.DoEvents();
        return null;
      }
    }
    /// <summary>
    /// Sums each character's distance from 'A' and reduces modulo 676 (26 × 26) to a two-letter
    /// code. For "BC": 1 + 2 = 3, and ToLetters(3, 2) gives "AD". A negative sum stays negative
    /// after %, so ToLetters returns "AA".
    /// </summary>
    public static string F17(string Value) {
      int Sum = 0;
      for (int i = 0; i < Value.Length; i++) {
        Sum += (Value[i] - 65);
      }
			return ToLetters(Sum % 676, 2);
    }
    /// <summary>
    /// Writes N in base 26 with A = 0 and pads it on the left with 'A' to length L. For 27 = 1×26 +
    /// 1 it gives "BB". Zero or a negative N gives L copies of 'A'.
    /// </summary>
    private static string ToLetters(long N, int L) {
      string Result = null;
			long Quotient = 0;
			while (N > 0) {
				Quotient = N / 26;
				Result = ((char)(65 + (N - (26 * Quotient)))).ToString() + Result;
				N = Quotient;
			}
      while (Result == null || Result.Length < L) {
        Result = "A" + Result;
      }
      return Result;
    }
    /// <summary>
    /// Clears MyKeyLoaded so the next F7 read stores a fresh value. A null key or one that isn't 12
    /// characters erases the record. Otherwise the record is tied to ReadWindowsId4. TrackConvert
    /// runs in either case.
    /// </summary>
    public static void F10(string K, int NewVersion, int NewF27) {
      MyKeyLoaded = false;
      if (K == null || K.Length != 12) {
        SoftwareSettings.SetGlobalString(MouseCache.E13 + F20, null);
      } else {
        SoftwareSettings.SetGlobalString(MouseCache.E13 + F20, Tools.F101(K + "," + Reg.ReadWindowsId4() + "," + NewVersion + "," + NewF27));
      }
      Tools.TrackConvert(Tools.GetConversionState("AS"));
    }
    /// <summary>
    /// Like F10 for the E1 record read by F9, without version data and without touching
    /// MyKeyLoaded.
    /// </summary>
    public static void F11(string K) {
      if (K == null || K.Length != 12) {
        SoftwareSettings.SetGlobalString(MouseCache.E1 + F20, null);
      } else {
        SoftwareSettings.SetGlobalString(MouseCache.E1 + F20, Tools.F101(K + "," + Reg.ReadWindowsId4()));
      }
    }
    /// <summary>
    /// Both return what the last F31 evaluation left; they stay 0 until F31 accepts a record.
    /// </summary>
    public static int F22 {
      get { return MyKeyVersion; }
    }
    public static int F21 {
      get { return MyKeyExtra; }
    }
    public static bool F12(string F23) {
      int Index = -1;
      return Tools.FindNext(F23, true, ref Index);
    }
    /// <summary>
    /// Reverses ToLetters: base 26 with A = 0, rightmost character least significant. "BB" gives
    /// 1×1 + 1×26 = 27.
    /// </summary>
    public static long F19(string N) {
      long L = 1;
      long Result = 0;
      for (int i = N.Length - 1; i >= 0; i--) {
        Result += (N[i] - 65) * L;
        L *= 26;
      }
			return Result;
    }
    public static bool F6 {
      get {
        // Reading F7 runs F31, which also refreshes the values behind F22 and F21 before F2 checks
        // the key.
        bool Valid = F2(F7);
        Tools.F22 = true;
        return Valid && Tools.F22;
      }
    }
    /// <summary>
    /// Starts true, so the F5 getter returns true without calling Tools.FindNextDate until F5 is
    /// set to false.
    /// </summary>
    private static bool MyFlag = true;
    public static bool F5 {
      get {
        return MyFlag || Tools.FindNextDate();
      }
      set {
        MyFlag = value;
        Tools.F23 = true;
      }
    }
    /// <summary>
    /// Keeps a second copy of the trial dates in a file and returns the days left by the same rules
    /// as F15. The folder name is kept in settings under E2 (stored through F101) and defaults to
    /// E3 on first use. The file lives under SoftwareSettings.F8().
    /// </summary>
    private static int CheckTrialFile() {
      DateTime t = DateTime.Now;
      string Dates = null;
      string Folder = SoftwareSettings.GetGlobalString(MouseCache.E2 + F20);
      if (string.IsNullOrEmpty(Folder)) {
        Folder = MouseCache.E3;
        SoftwareSettings.SetGlobalString(MouseCache.E2 + F20, Tools.F101(Folder));
        SoftwareSettings.SaveGlobal();
      } else {
        Folder = Tools.F102(Folder);
      }
      string Root = SoftwareSettings.F8();
      if (System.IO.File.Exists(Root + System.IO.Path.DirectorySeparatorChar + Folder + System.IO.Path.DirectorySeparatorChar + MouseCache.E5 + F20 + ".txt")) {
        Dates = HCIO.Load(Root + System.IO.Path.DirectorySeparatorChar + Folder + System.IO.Path.DirectorySeparatorChar + MouseCache.E5 + F20 + ".txt");
      }
      // The folder is created after the existence check so the saves below always have somewhere
      // to write, even on first run.
      if (!System.IO.Directory.Exists(Root + System.IO.Path.DirectorySeparatorChar + Folder)) {
        System.IO.Directory.CreateDirectory(Root + System.IO.Path.DirectorySeparatorChar + Folder);
      }
      if (string.IsNullOrEmpty(Dates)) {
				Dates = Tools.DateToString(t);
        Dates = Dates + "-" + Dates;
        HCIO.Save(Root + System.IO.Path.DirectorySeparatorChar + Folder + System.IO.Path.DirectorySeparatorChar + MouseCache.E5 + F20 + ".txt", Dates);
      }
			// The record must split on '-' into exactly two dates, so the date text from
			// Tools.DateToString must not contain '-'.
			string[] s = Dates.Split('-');
      if (s.Length != 2) {
				Dates = Tools.DateToString(new DateTime()) + "-" + Tools.DateToString(new DateTime());
        HCIO.Save(Root + System.IO.Path.DirectorySeparatorChar + Folder + System.IO.Path.DirectorySeparatorChar + MouseCache.E5 + F20 + ".txt", Dates);
        throw new Exception("~" + MouseCache.E7);
      }
      DateTime Start = Tools.StringToDateTime(s[0]).Date;
      DateTime Last = Tools.StringToDateTime(s[1]).Date;
      // Last before Start, or now before either of them, means the clock moved back. Both dates
      // are overwritten with default DateTime values and the call throws.
      if (Last < Start || t < Last || t < Start) {
        Dates = Tools.DateToString(new DateTime()) + "-" + Tools.DateToString(new DateTime());
        HCIO.Save(Root + System.IO.Path.DirectorySeparatorChar + Folder + System.IO.Path.DirectorySeparatorChar + MouseCache.E5 + F20 + ".txt", Dates);
        throw new Exception("~" + MouseCache.E7);
      }
      Dates = Tools.DateToString(Start) + "-" + Tools.DateToString(t);
      HCIO.Save(Root + System.IO.Path.DirectorySeparatorChar + Folder + System.IO.Path.DirectorySeparatorChar + MouseCache.E5 + F20 + ".txt", Dates);
      // Start is at midnight, so TimeSpan.Days rounds down. A start 10 days ago with a 30-day plan
      // at 15:00 gives 19 days 9 hours, so 19.
      return (Start.AddDays(F14) - t).Days;
    }
    /// <summary>
    /// Same date check on global settings under E5, logging codes 1 to 3. It updates the last-seen
    /// date, then compares its result with CheckTrialFile.
    /// </summary>
    public static int F15() {
      DateTime t = DateTime.Now;
      string Dates = SoftwareSettings.GetGlobalString(MouseCache.E5 + F20);
      if (string.IsNullOrEmpty(Dates)) {
				Dates = Tools.DateToString(t);
        Dates = Dates + "-" + Dates;
        SoftwareSettings.SetGlobalString(MouseCache.E5 + F20, Dates);
        SoftwareSettings.SaveGlobal();
      }
			string[] s = Dates.Split('-');
      if (s.Length != 2) {
        Tools.TrackError(MouseCache.E6 + "1");
				Dates = Tools.DateToString(new DateTime()) + "-" + Tools.DateToString(new DateTime());
        SoftwareSettings.SetGlobalString(MouseCache.E5 + F20, Dates);
        SoftwareSettings.SaveGlobal();
        throw new Exception("~" + MouseCache.E7);
      }
      DateTime Start = Tools.StringToDateTime(s[0]).Date;
      DateTime Last = Tools.StringToDateTime(s[1]).Date;
      if (Last < Start || t < Last || t < Start) {
        Tools.TrackError(MouseCache.E6 + "2");
				Dates = Tools.DateToString(new DateTime()) + "-" + Tools.DateToString(new DateTime());
        SoftwareSettings.SetGlobalString(MouseCache.E5 + F20, Dates);
        SoftwareSettings.SaveGlobal();
        throw new Exception("~" + MouseCache.E7);
      }
      Dates = Tools.DateToString(Start) + "-" + Tools.DateToString(t);
      SoftwareSettings.SetGlobalString(MouseCache.E5 + F20, Dates);
      SoftwareSettings.SaveGlobal();
      int Days = (Start.AddDays(F14) - t).Days;
			// A mismatch with the file copy only throws while Days is 0 or more, so the two copies
			// may disagree once the trial has run out.
			if (CheckTrialFile() != Days && Days > -1) {
        Tools.TrackError(MouseCache.E6 + "3");
				Dates = Tools.DateToString(new DateTime()) + "-" + Tools.DateToString(new DateTime());
        SoftwareSettings.SetGlobalString(MouseCache.E5 + F20, Dates);
        SoftwareSettings.SaveGlobal();
        throw new Exception("~" + MouseCache.E7);
      }
      return Days;
    }
    /// <summary>
    /// The plan letter picks the trial length: "B" is 60 days, "D" is 180, anything else 30. An
    /// empty plan is written as "A" and gives 30.
    /// </summary>
    public static int F14 {
      get {
        string Plan = SoftwareSettings.GetGlobalString(MouseCache.E4 + F20);
        if (string.IsNullOrEmpty(Plan)) {
          SoftwareSettings.SetGlobalString(MouseCache.E4 + F20, "A");
          SoftwareSettings.SaveGlobal();
        } else if (Plan == "B") {
          return 60;
        } else if (Plan == "D") {
          return 180;
        }
        return 30;
      }
    }
  }
}
