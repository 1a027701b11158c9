/*
 * Keeps the application's settings in one static store backed by Settings.xml in a "Drarevex
 * Studios" folder under SystemInformation.AppFolder, with typed getters and setters over a
 * SettingsFile. Load creates the folder, starts a FileSystemWatcher and reads the file. A change
 * to Settings.xml on disk only sets RefreshRequired and raises OnChanged; the actual reload waits
 * until Refresh is called. Set calls change values in memory only, so Save must run to write them.
 * The Language property caches the chosen language, falls back to the current culture when none is
 * stored, and on change raises OnStartRender, OnLanguageChanged and OnEndRender in that order
 * before saving.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PeldeLia.Languages;

namespace PeldeLia
{
  public class DrarevexSettings
  {
    #region Declarations
    private static FileSystemWatcher MyWatcher = new FileSystemWatcher();
    private static SettingsFile MyFile = new SettingsFile();
    /// <summary>
    /// Holds whatever dictionary MyFile.Values returned at type initialisation; GetDouble and the
    /// double, integer and Boolean setters read and write through this reference instead of through
    /// MyFile's methods.
    /// </summary>
    private static Dictionary<String, String> MyValues = MyFile.Values;
    /// <summary>
    /// Set by the watcher's handler and consumed by Refresh, which clears it before reloading.
    /// </summary>
    private static Boolean RefreshRequired = false;
    /// <summary>
    /// Stays true until the first save failure that is actually shown, so at most one error message
    /// appears per process.
    /// </summary>
    private static Boolean SaveWarning = true;
    /// <summary>
    /// Null means the language has not been resolved yet; Refresh sets it back to null so the next
    /// read of Language reads the setting again. MyLanguageValue keeps the last parsed value,
    /// USEnglish until then.
    /// </summary>
    private static String MyLanguage = null;
    private static LanguageNames MyLanguageValue = LanguageNames.USEnglish;

    #endregion
    #region Manage

    public static event VEmpty OnStartRender;
    public static event VEmpty OnLanguageChanged;
    public static event VEmpty OnEndRender;
    public static event VEmpty OnChanged;

    /// <summary>
    /// Any folder or watcher failure is swallowed, so LoadValues still runs and the settings are
    /// read even when change watching could not start.
    /// </summary>
    public static void Load()
    {
      String TempFolder = SystemInformation.AppFolder + Path.DirectorySeparatorChar + "Drarevex Studios" + Path.DirectorySeparatorChar;
      try
      {
        if (!Directory.Exists(TempFolder))
        {
          Directory.CreateDirectory(TempFolder);
        }
        MyWatcher.Path = TempFolder;
        MyWatcher.IncludeSubdirectories = false;
        MyWatcher.Changed += new FileSystemEventHandler(MyWatcher_Changed);
        MyWatcher.EnableRaisingEvents = true;
      }
      catch { }
      LoadValues();
    }
    private static void LoadValues()
    {
      String Path = SystemInformation.AppFolder + System.IO.Path.DirectorySeparatorChar + "Drarevex Studios" + System.IO.Path.DirectorySeparatorChar + "Settings.xml";
      MyFile.Load(Path);
    }
    /// <summary>
    /// FileSystemWatcher raises Changed on a worker thread, so this handler only flags the reload
    /// and raises OnChanged there, and subscribers run on that thread too. The name test is an
    /// exact, case-sensitive match, so changes to other files in the folder are ignored.
    /// </summary>
    private static void MyWatcher_Changed(object sender, FileSystemEventArgs e)
    {
      if (e.Name == "Settings.xml")
      {
        RefreshRequired = true;
        if (OnChanged != null)
        {
          OnChanged();
        }
      }
    }
    /// <summary>
    /// Does nothing unless the watcher flagged a change. The flag is cleared first. Then the
    /// language cache is dropped so Language re-reads the file, the values are reloaded, Lang is
    /// refreshed, and the three render events fire in start, language, end order.
    /// </summary>
    public static void Refresh()
    {
      if (RefreshRequired)
      {
        RefreshRequired = false;
        MyLanguage = null;
        LoadValues();
        Lang.Refresh();
        if (OnStartRender != null)
        {
          OnStartRender();
        }
        if (OnLanguageChanged != null)
        {
          OnLanguageChanged();
        }
        if (OnEndRender != null)
        {
          OnEndRender();
        }
      }
    }
    /// <summary>
    /// Raises the same three events as Refresh, in the same order, but reloads nothing and ignores
    /// RefreshRequired.
    /// </summary>
    public static void RefreshLanguage()
    {
      if (OnStartRender != null)
      {
        OnStartRender();
      }
      if (OnLanguageChanged != null)
      {
        OnLanguageChanged();
      }
      if (OnEndRender != null)
      {
        OnEndRender();
      }
    }
    public static void StartRender()
    {
      if (OnStartRender != null)
      {
        OnStartRender();
      }
    }
    public static void EndRender()
    {
      if (OnEndRender != null)
      {
        OnEndRender();
      }
    }
    public static void Save()
    {
      // Watching is paused during the write so this process's own save does not flag a reload of
      // itself, and then set back as it was: a watcher that Load could not set up stays off.
      Boolean Watching = MyWatcher.EnableRaisingEvents;
      MyWatcher.EnableRaisingEvents = false;
      String Path = null;
      try
      {
        String TempFolder = SystemInformation.AppFolder + System.IO.Path.DirectorySeparatorChar + "Drarevex Studios";
        if (!Directory.Exists(TempFolder))
        {
          Directory.CreateDirectory(TempFolder);
        }
        Path = SystemInformation.AppFolder + System.IO.Path.DirectorySeparatorChar + "Drarevex Studios" + System.IO.Path.DirectorySeparatorChar + "Settings.xml";
        MyFile.Save(Path);
      }
      catch (Exception ex)
      {
        // The message needs Lang strings, so while none are loaded (Count 0) a failure is dropped
        // silently and SaveWarning stays true. Once a message has been shown, later failures are
        // neither shown nor tracked.
        if ((SaveWarning) && (Lang.Count > 0))
        {
          SaveWarning = false;
          MessageForm.Show(Lang.Get("ErrorSettingsFile", SystemInformation.AppFolder, ex.Message), Lang.Get("Preferences"), "Folder", MessageBoxButtons.OK);
          Tools.TrackError("Save Drarevex Settings " + ex.Message);
        }
      }
      MyWatcher.EnableRaisingEvents = Watching;
    }
    /// <summary>
    /// The one-argument getters use fixed defaults: null for strings, 0 for integers and doubles,
    /// false for Booleans.
    /// </summary>
    public static String GetString(String Name)
    {
      return MyFile.GetString(Name, null);
    }
    public static String GetString(String Name, String Default)
    {
      return MyFile.GetString(Name, Default);
    }
    public static void SetString(String Name, String Value)
    {
      MyFile.SetString(Name, Value);
    }
    public static Double GetDouble(String Name)
    {
      if (MyValues.ContainsKey(Name))
      {
        return Tools.ToDouble(MyValues[Name]);
      }
      return 0;
    }
    public static Double GetDouble(String Name, Double Default)
    {
      if (MyValues.ContainsKey(Name))
      {
        return Tools.ToDouble(MyValues[Name]);
      }
      return Default;
    }
    /// <summary>
    /// Stores Value.ToString() into MyValues, adding the key if it is absent, and writes nothing to
    /// disk until Save. SetInteger and SetBoolean follow the same pattern, with Booleans stored as
    /// "True" or "False".
    /// </summary>
    public static void SetDouble(String Name, Double Value)
    {
      if (MyValues.ContainsKey(Name))
      {
        MyValues[Name] = Value.ToString();
      }
      else
      {
        MyValues.Add(Name, Value.ToString());
      }
    }
    public static Int32 GetInteger(String Name)
    {
      return MyFile.GetInteger(Name, 0);
    }
    public static Int32 GetInteger(String Name, Int32 Default)
    {
      return MyFile.GetInteger(Name, Default);
    }
    public static void SetInteger(String Name, Int32 Value)
    {
      if (MyValues.ContainsKey(Name))
      {
        MyValues[Name] = Value.ToString();
      }
      else
      {
        MyValues.Add(Name, Value.ToString());
      }
    }
    public static Boolean GetBoolean(String Name)
    {
      return MyFile.GetBoolean(Name, false);
    }
    public static Boolean GetBoolean(String Name, Boolean Default)
    {
      return MyFile.GetBoolean(Name, Default);
    }
    public static void SetBoolean(String Name, Boolean Value)
    {
      if (MyValues.ContainsKey(Name))
      {
        MyValues[Name] = Value.ToString();
      }
      else
      {
        MyValues.Add(Name, Value.ToString());
      }
    }
    #endregion
    #region Language
    /// <summary>
    /// Resolved lazily. A stored name is parsed case-insensitively, so "german" gives German. A
    /// name that fails to parse leaves MyLanguageValue as it was (USEnglish on first use), while
    /// MyLanguage keeps the unparsed text. An empty setting picks a language from the current
    /// culture through FindLanguage, but that choice is not saved.
    /// </summary>
    public static LanguageNames Language
    {
      get
      {
        if (MyLanguage == null)
        {
          MyLanguage = GetString("Language");
          if (String.IsNullOrEmpty(MyLanguage))
          {
            MyLanguageValue = FindLanguage();
            MyLanguage = MyLanguageValue.ToString();
          }
          else
          {
            try
            {
              MyLanguageValue = (LanguageNames)Enum.Parse(typeof(LanguageNames), MyLanguage, true);
            }
            catch { }
          }
        }
        return MyLanguageValue;
      }
      set
      {
        // The test compares string forms with MyLanguage, so if Language has never been read
        // (MyLanguage null), any assignment counts as a change. Lang.Refresh runs before the three
        // events, and Save runs after them.
        if (MyLanguage != value.ToString())
        {
          MyLanguage = value.ToString();
          MyLanguageValue = value;
          SetString("Language", MyLanguage);
          Lang.Refresh();
          if (OnStartRender != null)
          {
            OnStartRender();
          }
          if (OnLanguageChanged != null)
          {
            OnLanguageChanged();
          }
          if (OnEndRender != null)
          {
            OnEndRender();
          }
          Save();
        }
      }
    }
    /// <summary>
    /// Reads Language, so it can trigger the lazy resolution; only Arabic and Persian count as
    /// right-to-left.
    /// </summary>
    public static bool LanguageRTL { get { return (Language == LanguageNames.Arabic) || (Language == LanguageNames.Persian); } }
    /// <summary>
    /// Decides from the first character that settles it. Non-letters such as digits, spaces and
    /// punctuation are skipped, a character from U+0591 to U+06FF (the Hebrew and Arabic Unicode
    /// blocks) returns true, and any other letter returns false. For "12 (" followed by an Arabic
    /// letter, the result is true; "12 abc" gives false at 'a'. Null, empty or letterless text
    /// gives false.
    /// </summary>
    public static bool TestLanguageRTL(String Text)
    {
      if (String.IsNullOrEmpty(Text))
      {
        return false;
      }
      for (int i = 0; i < Text.Length; i++)
      {
        Int32 Code = (Int32)Text[i];
        if (Code >= 0x591 && Code <= 0x6FF)
        {
          return true;
        }
        if (Char.IsLetter(Text[i]))
        {
          return false;
        }
      }
      return false;
    }
    /// <summary>
    /// Maps the current culture's two-letter language code to a LanguageNames value. Arabic
    /// cultures whose full name is one of the five listed map to French and are reported through
    /// Tools.Track; other Arabic cultures map to Arabic. Several codes share another language's
    /// value: ca, es and eu give Spanish, sr, hr and bs give Bulgarian, nb and nn give Norwegian,
    /// be gives Russian, ug gives Persian and ab gives Turkish. Any other code is reported through
    /// Tools.TrackError and falls back to USEnglish.
    /// </summary>
    private static LanguageNames FindLanguage()
    {
      // Lower-cased so the comparisons with the lower-case culture names below match however the
      // culture name is cased.
      String Name = System.Globalization.CultureInfo.CurrentCulture.Name.ToLower();

      switch (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
      {
        case "ar":// العربية
          if ((Name == "ar-ma") || (Name == "ar-tn") || (Name == "ar-eg") || (Name == "ar-lb") || (Name == "ar-dz"))
          {
            Tools.Track(Tools.PlatformCode + "FoundFrench");
            return LanguageNames.French;
          }
          else
          {
            return LanguageNames.Arabic;
          }
        case "zh":// 中文
          return LanguageNames.ChineseSimplified;
        case "ja":// 日本語
          return LanguageNames.Japanese;
        case "ko":// 한글
          return LanguageNames.Korean;
        case "fa":// فارسى
          return LanguageNames.Persian;
        case "hi":// हिन्दी
          return LanguageNames.Hindi;
        case "th":// ไทย
          return LanguageNames.Thai;
        case "bg":// Български
          return LanguageNames.Bulgarian;
        case "cs":// Česky
          return LanguageNames.Czech;
        case "da":// Dansk
          return LanguageNames.Danish;
        case "nl":// Nederlands
          return LanguageNames.Dutch;
        case "en":// English
          return LanguageNames.USEnglish;
        case "fr":// Français
          return LanguageNames.French;
        case "de":// Deutsch
          return LanguageNames.German;
        case "el":// ΕΛΛΗΝΙΚΆ
          return LanguageNames.Greek;
        case "hu":// Magyar
          return LanguageNames.Hungarian;
        case "id":// Indonesian
          return LanguageNames.Indonesian;
        case "it":// Italiano
          return LanguageNames.Italian;
        case "lv":// Latviski
          return LanguageNames.Latvian;
        case "no":// Norsk
          return LanguageNames.Norwegian;
        case "pl":// Polski
          return LanguageNames.Polish;
        case "pt":// Português
          return LanguageNames.Portuguese;
        case "ro":// Română
          return LanguageNames.Romanian;
        case "ru":// Русский
          return LanguageNames.Russian;
        case "sk":// Slovensky
          return LanguageNames.Slovak;
        case "sl":// Slovenščina
          return LanguageNames.Slovenian;
        case "ca":// Català
        case "es":// Español
        case "eu":// Euskera
          return LanguageNames.Spanish;
        case "sv":// Svensk
          return LanguageNames.Swedish;
        case "tr":// Türkçe
          return LanguageNames.Turkish;
        case "uk":// Українська
          return LanguageNames.Ukrainian;
        case "vi":// Тiếng Việt
          return LanguageNames.Vietnamese;
        case "sr":// Bugarski
        case "hr":// Bugarski
        case "bs":// Bugarski
          return LanguageNames.Bulgarian;
        case "nb":// Norsk
        case "nn":// Norsk
          return LanguageNames.Norwegian;
        case "be":// Русский
          return LanguageNames.Russian;
        case "ug":// فارسى
          return LanguageNames.Persian;
        case "ab":// Türkçe
          return LanguageNames.Turkish;
        default:
          Tools.TrackError("Missing Language " + System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
          return LanguageNames.USEnglish;
      }
    }
    #endregion
  }
}
