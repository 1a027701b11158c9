// PLACEHOLDER: to be written for real.
namespace PeldeLia
{
    public static class SoftwareSettings
    {
        // Uses: HCForm.cs:713, Keyboard.cs:63, Keyboard.cs:65 … (10 sites in 4 files)
        public static string SoftwareName;
        // Uses: Languages/LanguageWords.cs:190, MessageForm.cs:126, MessageForm.cs:129 … (4 sites in 3 files)
        public static string FullSoftwareName;
        // Uses: Languages/DictionaryWords.cs:108, Languages/LanguageWords.cs:184, Languages/LanguageWords.cs:212  (string ending in a separator; "Languages"+major is appended)
        public static string AppDirectory;
        // Uses: HCForm.cs:52  (assigned to HCBaseForm.Icon, type HCIcon)
        public static HCIcon Icon;
        // Uses: Menus/MenuManager.cs:416  (number of "Recent<n>" keys read)
        public static int RecentMax;
        // Uses: Tools.cs:1941  (only concatenated into the HTTP User-Agent; type free)
        public static string Usage;
        // Uses: Keyboard.cs:276  (returns a root folder path for the trial-file check, Keyboard.CheckTrialFile)
        public static string F8() { throw null; }
        // Uses: HCForm.cs:470, HCForm.cs:482, HCForm.cs:734 … (11 sites in 6 files)
        public static void Save() { throw null; }
        // Uses: Keyboard.cs:272, Keyboard.cs:312, Keyboard.cs:319 … (8 sites in 2 files)
        public static void SaveGlobal() { throw null; }
        // Uses: Menus/MenuManager.cs:418
        public static string GetString(string Name) { throw null; }
        // Uses: HCForm.cs:387, HCForm.cs:407, Menus/HCToolbar.cs:255 … (9 sites in 5 files)
        public static string GetString(string Name, string Default) { throw null; }
        // Uses: HCForm.cs:480, Menus/HCToolbar.cs:53, Menus/HCToolbar.cs:192 … (5 sites in 4 files)
        public static void SetString(string Name, string Value) { throw null; }
        // Uses: HCForm.cs:730, Keyboard.cs:67, PeldeLia.cs:110 … (5 sites in 5 files)
        public static int GetInteger(string Name, int Default) { throw null; }
        // Uses: HCForm.cs:732, Keyboard.cs:68, Utilities/Art.cs:256
        public static void SetInteger(string Name, int Value) { throw null; }
        // Uses: Menus/MenuManager.cs:517
        public static bool GetBoolean(string Name) { throw null; }
        // Uses: HCForm.cs:383, Menus/MenuBar.cs:286, Tools.cs:1874 … (4 sites in 3 files)
        public static bool GetBoolean(string Name, bool Default) { throw null; }
        // Uses: HCForm.cs:469, HCForm.cs:479, Menus/MenuBar.cs:310 … (5 sites in 3 files)
        public static void SetBoolean(string Name, bool Value) { throw null; }
        // Uses: HCForm.cs:691, Keyboard.cs:109, Keyboard.cs:157 … (6 sites in 2 files)
        public static string GetGlobalString(string Name) { throw null; }
        // Uses: Keyboard.cs:216, Keyboard.cs:218, Keyboard.cs:224 … (12 sites in 2 files)  (null clears)
        public static void SetGlobalString(string Name, string Value) { throw null; }
    }
}
