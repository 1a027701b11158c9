/*
 * Holds one language's word table, mapping word IDs to translated text, plus a fixed table of
 * language display names that lookups fall back to. Callers check a word with Contains, read it
 * with Get, and change it with Set, which marks the table unsaved. SaveTemp writes the table to a
 * versioned Languages folder only when a Set happened since the last save. SendTemp reads that
 * saved file back and passes it to Tools.Feedback. Save and SaveTXT write the same words to any
 * path the caller gives.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PeldeLia.Languages
{
    public class LanguageWords
    {
        private Dictionary<string, string> MyWords;
        /// <summary>
        /// Filled by LoadLanguageNames in both constructors, so Contains and Get can answer
        /// language display names even when MyWords lacks them.
        /// </summary>
        private Dictionary<string, string> MyLanguageNames;

        private LanguageNames MyName;

        /// <summary>
        /// Names already reported as missing by Contains, so each one is printed to the console
        /// only once.
        /// </summary>
        private Dictionary<string, bool> MyMissing = new Dictionary<string, bool>();

        public LanguageWords()
        {
            MyWords = new Dictionary<string, string>();
            LoadLanguageNames();
        }

        /// <summary>
        /// The given dictionary is stored, not copied, so later Set calls change the caller's
        /// dictionary too.
        /// </summary>
        public LanguageWords(LanguageNames NewName, Dictionary<string, string> NewDefault)
        {
            MyName = NewName;
            MyWords = NewDefault;
            LoadLanguageNames();
        }
        private void LoadLanguageNames()
        {
            MyLanguageNames = new Dictionary<string, string>();
            #region language names

            MyLanguageNames.Add("Dutch", "Nederlands");
            MyLanguageNames.Add("Estonian", "Eesti");
            MyLanguageNames.Add("Finnish", "suomi");
            MyLanguageNames.Add("Bulgarian", "Български");
            MyLanguageNames.Add("Arabic", "العربية");
            MyLanguageNames.Add("ChineseSimplified", "中文 (简体)");
            MyLanguageNames.Add("Czech", "Čeština");
            MyLanguageNames.Add("Danish", "dansk");
            MyLanguageNames.Add("French", "Français");
            MyLanguageNames.Add("German", "Deutsch");
            MyLanguageNames.Add("Greek", "Ελληνικά");
            MyLanguageNames.Add("Hindi", "हिंदी");
            MyLanguageNames.Add("Hungarian", "magyar");
            MyLanguageNames.Add("Indonesian", "Indonesia");
            MyLanguageNames.Add("Italian", "Italiano");
            MyLanguageNames.Add("Japanese", "日本語");
            MyLanguageNames.Add("Korean", "한국어");
            MyLanguageNames.Add("Latvian", "Latviešu");
            MyLanguageNames.Add("Lithuanian", "Lietuvių");
            MyLanguageNames.Add("Norwegian", "Norsk");
            MyLanguageNames.Add("Persian", "فارسی");
            MyLanguageNames.Add("Polish", "Polski");
            MyLanguageNames.Add("Portuguese", "Português");
            MyLanguageNames.Add("Romanian", "Română");
            MyLanguageNames.Add("Russian", "русский");
            MyLanguageNames.Add("Slovak", "slovenčina");
            MyLanguageNames.Add("Slovenian", "slovenščina");
            MyLanguageNames.Add("Spanish", "Español");
            MyLanguageNames.Add("Swedish", "Svenska");
            MyLanguageNames.Add("Thai", "ไทย");
            MyLanguageNames.Add("Turkish", "Türkçe");
            MyLanguageNames.Add("Ukrainian", "українська");
            MyLanguageNames.Add("USEnglish", "English");
            MyLanguageNames.Add("Vietnamese", "Tiếng Việt");
            #endregion
        }

        public LanguageNames Name
        {
            get { return MyName; }
            set { MyName = value; }
        }

        /// <summary>
        /// Returns only the keys of MyWords, sorted ignoring case; the language-name table is not
        /// included.
        /// </summary>
        public string[] GetValues()
        {
            string[] Temp = new string[MyWords.Count];
            int TotalCount = 0;
            foreach (KeyValuePair<string, string> cPair in MyWords)
            {
                Temp[TotalCount] = cPair.Key;
                TotalCount++;
            }
            // TotalCount always ends equal to MyWords.Count, so Result is a plain copy of Temp.
            string[] Result = new string[TotalCount];
            for (int n = 0; n < TotalCount; n++)
            {
                Result[n] = Temp[n];
            }
            Temp = Result;

            #region Sort
            string swap = null;
            bool Changed = false;
            // Bubble sort: passes repeat until one makes no swap. For example, ["b","A","c"] has
            // "b" and "A" swapped in the first pass to give ["A","b","c"], and the second pass
            // changes nothing, so the loop stops.
            do
            {
                Changed = false;
                for (int n = 0; n < Temp.Length - 1; n++)
                {
                    if (string.Compare(Temp[n], Temp[n + 1], true) > 0)
                    {
                        swap = Temp[n];
                        Temp[n] = Temp[n + 1];
                        Temp[n + 1] = swap;
                        Changed = true;
                    }
                }
            } while (Changed);
            #endregion
            return Temp;
        }

        public bool Contains(string Name)
        {
            bool Result = false;
            // A null Name makes ContainsKey throw ArgumentNullException.
            Result = MyWords.ContainsKey(Name) || MyLanguageNames.ContainsKey(Name);
            if (!Result && !MyMissing.ContainsKey(Name))
            {
                // The console line is an empty Word element in the same form that Save writes, so
                // a missing ID can be copied into a language file.
                Console.WriteLine("<Word name=\"" + Name + "\"></Word>");
                MyMissing.Add(Name, true);
            }
            return Result;
        }

        /// <summary>
        /// Get does not check first: a name in neither table makes the second indexer throw
        /// KeyNotFoundException, so callers should test with Contains.
        /// </summary>
        public string Get(string Name)
        {
            if (MyWords.ContainsKey(Name))
            {
                return MyWords[Name];
            }
            return MyLanguageNames[Name];
        }

        #region Tmp Stuff
        bool MySavedTemp = true;
        public bool SavedTemp
        {
            get { return MySavedTemp; }
            set { MySavedTemp = value; }
        }

        /// <summary>
        /// Clearing the saved flag is what lets the next SaveTemp write the file. An existing ID is
        /// overwritten, not duplicated.
        /// </summary>
        public void Set(string ID, string Text)
        {
            MySavedTemp = false;
            if (MyWords.ContainsKey(ID))
            {
                MyWords[ID] = Text;
                return;
            }
            MyWords.Add(ID, Text);
        }

        #region send
        public void SendTemp()
        {
            // Passes TSendTemp, wrapped in a VEmpty delegate, to HCSafeThread.Start.
            HCSafeThread.Start(new VEmpty(TSendTemp));
        }
        private void TSendTemp()
        {
            // The path uses DrarevexSettings.Language, not MyName, so the file sent is the one for
            // that setting. Any exception is passed to Tools.TrackError instead of reaching the
            // caller.
            if (this.MyName != LanguageNames.Unknown)
            {
                Console.WriteLine("Send " + MyName);
                try
                {
                    string LangDir = SoftwareSettings.AppDirectory + "Languages" + Tools.Version.Major + Path.DirectorySeparatorChar + DrarevexSettings.Language + ".xml";
                    Console.WriteLine("send " + LangDir);
                    if (File.Exists(LangDir))
                    {
                        Tools.Feedback(null, "Auto Send!\r\nWeb Language " + DrarevexSettings.Language.ToString() + "\r\nMachine " + Environment.MachineName
                            + "\r\n" + SoftwareSettings.FullSoftwareName + " " + Tools.Version, HCIO.Load(LangDir));
                    }
                }
                catch (Exception ex)
                {
                    Tools.TrackError("PostLanguageFailed," + ex.Message);
                }
            }
        }
        #endregion
        public void SaveTemp()
        {
            // An Unknown name skips the save and leaves SavedTemp unchanged.
            if (this.MyName != LanguageNames.Unknown)
            {
                Console.WriteLine("Save " + MyName);
                if (SavedTemp == false)
                {
                    // The flag is set before writing, so an exception while writing still leaves
                    // the table marked as saved.
                    SavedTemp = true;
                    #region Save Temp
                    // The folder name includes the major version: with major version 3 the file
                    // goes to AppDirectory + "Languages3" + separator + MyName + ".xml".
                    string Dir = SoftwareSettings.AppDirectory + "Languages" + Tools.Version.Major + Path.DirectorySeparatorChar;


                    if (!Directory.Exists(Dir))
                    {
                        Directory.CreateDirectory(Dir);
                    }

                    Dictionary<string, string>.Enumerator e = MyWords.GetEnumerator();
                    HCStringBuilder Lines = new HCStringBuilder();
                    Lines.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n");
                    Lines.Append("<Language name=\"" + MyName + "\">\r\n");

                    while (e.MoveNext())
                    {
                        // Values pass through Tools.XmlEncode but keys are inserted as they are.
                        // The order follows dictionary enumeration, not the sorted order from
                        // GetValues.
                        Lines.Append("\t<Word name=\"" + e.Current.Key + "\">" + Tools.XmlEncode(e.Current.Value) + "</Word>\r\n");
                    }
                    Lines.Append("</Language>\r\n");

                    PeldeLia.HCIO.Save(Dir + MyName + ".xml", Lines.ToString());
                    #endregion
                }
            }
        }
        #endregion
        /// <summary>
        /// Writes the same XML layout as SaveTemp, but to the given path and without checking the
        /// name or the saved flag.
        /// </summary>
        public void Save(string FN)
        {
            Dictionary<string, string>.Enumerator e = MyWords.GetEnumerator();
            HCStringBuilder Lines = new HCStringBuilder();
            Lines.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n");
            Lines.Append("<Language name=\"" + MyName + "\">\r\n");
            while (e.MoveNext())
            {
                Lines.Append("\t<Word name=\"" + e.Current.Key + "\">" + Tools.XmlEncode(e.Current.Value) + "</Word>\r\n");
            }
            Lines.Append("</Language>\r\n");
            PeldeLia.HCIO.Save(FN, Lines.ToString());
        }
        public void SaveTXT(string FN)
        {
            Dictionary<string, string>.Enumerator e = MyWords.GetEnumerator();
            HCStringBuilder Lines = new HCStringBuilder();

            while (e.MoveNext())
            {
                // Each entry takes two lines, the key in upper case and then the raw value. A
                // value containing line breaks would spread over more lines.
                Lines.Append(e.Current.Key.ToUpper() + "\r\n" + e.Current.Value + "\r\n");
            }

            PeldeLia.HCIO.Save(FN, Lines.ToString());
        }
    }
}
