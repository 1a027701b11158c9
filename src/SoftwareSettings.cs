using System;
using System.IO;

namespace PeldeLia
{
    /// <summary>
    /// The host program's identity, which the host sets before its first window, and its settings:
    /// its own values in "Drarevex Studios/SoftwareName.xml" under SystemInformation.AppFolder, and
    /// machine-wide values in the same place under SystemInformation.GlobalAppFolder. Each file is
    /// read on first use, and read again when SoftwareName has changed since.
    /// </summary>
    public static class SoftwareSettings
    {
        public static string SoftwareName;
        /// <summary>
        /// The title of the program's message boxes.
        /// </summary>
        public static string FullSoftwareName;
        /// <summary>
        /// The program's own folder, ending with a directory separator.
        /// </summary>
        public static string AppDirectory;
        public static HCIcon Icon;
        /// <summary>
        /// How many "Recent1".."RecentN" entries the recent-files menu reads.
        /// </summary>
        public static int RecentMax;
        public static string Usage;

        private static SettingsFile MyValues;
        private static SettingsFile MyGlobalValues;

        private static SettingsFile Values
        {
            get { return Open(ref MyValues, SystemInformation.AppFolder); }
        }

        private static SettingsFile GlobalValues
        {
            get { return Open(ref MyGlobalValues, SystemInformation.GlobalAppFolder); }
        }

        private static SettingsFile Open(ref SettingsFile Store, string Folder)
        {
            string NewPath = Path.Combine(Folder, "Drarevex Studios", SoftwareName + ".xml");
            if (Store == null || Store.Path != NewPath)
            {
                Store = new SettingsFile();
                Store.Load(NewPath);
            }
            return Store;
        }

        /// <summary>
        /// The machine-wide folder under which Keyboard keeps its own copy of the trial dates:
        /// beside the machine-wide file, not in it.
        /// </summary>
        public static string F8()
        {
            return Path.Combine(SystemInformation.GlobalAppFolder, "Drarevex Studios", SoftwareName);
        }

        public static void Save()
        {
            Save(Values);
        }

        public static void SaveGlobal()
        {
            Save(GlobalValues);
        }

        /// <summary>
        /// A failed write is reported through Tools.TrackError; the values stay in memory.
        /// </summary>
        private static void Save(SettingsFile Store)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Store.Path));
                Store.Save(Store.Path);
            }
            catch (Exception ex)
            {
                Tools.TrackError("Save Software Settings " + ex.Message);
            }
        }

        public static string GetString(string Name)
        {
            return Values.GetString(Name, null);
        }

        public static string GetString(string Name, string Default)
        {
            return Values.GetString(Name, Default);
        }

        /// <summary>
        /// A null value removes the entry.
        /// </summary>
        public static void SetString(string Name, string Value)
        {
            Values.SetString(Name, Value);
        }

        public static int GetInteger(string Name, int Default)
        {
            return Values.GetInteger(Name, Default);
        }

        public static void SetInteger(string Name, int Value)
        {
            Values.SetString(Name, Value.ToString());
        }

        public static bool GetBoolean(string Name)
        {
            return Values.GetBoolean(Name, false);
        }

        public static bool GetBoolean(string Name, bool Default)
        {
            return Values.GetBoolean(Name, Default);
        }

        public static void SetBoolean(string Name, bool Value)
        {
            Values.SetString(Name, Value.ToString());
        }

        public static string GetGlobalString(string Name)
        {
            return GlobalValues.GetString(Name, null);
        }

        /// <summary>
        /// A null value removes the entry.
        /// </summary>
        public static void SetGlobalString(string Name, string Value)
        {
            GlobalValues.SetString(Name, Value);
        }
    }
}
