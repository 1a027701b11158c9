/*
 * Holds translated UI text for every loaded language in one static dictionary and hands out
 * strings from whichever language is current. Languages arrive as XML from embedded resources,
 * from a folder on disk whose path includes the major version, or from a URL. Add parses each one,
 * tidies every value with FixText, and either stores a new LanguageWords or merges missing keys
 * into the existing one. Callers then use Get or Parse, which look a key up in CurrentWords and
 * fill numbered placeholders through Format. LangText wraps a raw key such as "~Save" and keeps
 * its translated text from construction until its own Refresh runs.
 */
#region " Imports "
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PeldeLia.Xml;
#endregion


namespace PeldeLia.Languages
{
    /// <summary>
    /// Static translation store: one LanguageWords per LanguageNames, with the current one chosen
    /// from DrarevexSettings.Language and falling back to US English.
    /// </summary>
    public class Lang
    {
        #region " Properties "
        /// <summary>
        /// Cache behind CurrentWords, where null means not yet resolved. Refresh overwrites it
        /// directly and Reset points it at the reloaded object.
        /// </summary>
        private static LanguageWords MyCurrentWords = null;
        /// <summary>
        /// Resolved lazily and cached. After DrarevexSettings.Language changes, Refresh must be called
        /// or the old language stays in use.
        /// </summary>
        private static LanguageWords CurrentWords
        {
            get
            {
                // Fallback order is the configured language, then US English, then an empty
                // LanguageWords, so once this getter has run the cache is never null.
                if (MyCurrentWords == null)
                {
                    if (MyLanguages.ContainsKey(DrarevexSettings.Language))
                    {
                        MyCurrentWords = MyLanguages[DrarevexSettings.Language];
                    }
                    else if (MyLanguages.ContainsKey(LanguageNames.USEnglish))
                    {
                        MyCurrentWords = MyLanguages[LanguageNames.USEnglish];
                    }
                    else
                    {
                        MyCurrentWords = new LanguageWords();
                    }
                }
                return MyCurrentWords;
            }
        }

        /// <summary>
        /// Runs the same fallback chain as CurrentWords but unconditionally, so it picks up a
        /// changed DrarevexSettings.Language. Strings already held in LangText values stay as they
        /// were until their own Refresh.
        /// </summary>
        public static void Refresh()
        {
            if (MyLanguages.ContainsKey(DrarevexSettings.Language))
            {
                MyCurrentWords = MyLanguages[DrarevexSettings.Language];
            }
            else if (MyLanguages.ContainsKey(LanguageNames.USEnglish))
            {
                MyCurrentWords = MyLanguages[LanguageNames.USEnglish];
            }
            else
            {
                MyCurrentWords = new LanguageWords();
            }
        }

        /// <summary>
        /// Only text starting with "~" is treated as a key; anything else, including null and
        /// empty, comes back unchanged. After the tilde, commas separate the key from its
        /// arguments: "~Greeting,Bob,3" calls Get("Greeting", "Bob", "3"). Arguments therefore stay
        /// strings and cannot themselves contain commas.
        /// </summary>
        public static string Parse(string Text)
        {
            if (string.IsNullOrEmpty(Text)) return Text;
            if (Text.StartsWith("~"))
            {
                if (Text.IndexOf(',') > -1)
                {
                    string[] Pieces = Text.Split(',');
                    object[] Items = new object[Pieces.Length - 1];
                    for (int X = 0; X < Items.Length; X++)
                    {
                        Items[X] = Pieces[X + 1];
                    }
                    return Get(Pieces[0].Substring(1), Items);
                }
                else
                {
                    return Get(Text.Substring(1));
                }
            }
            else
            {
                return Text;
            }
        }

        /// <summary>
        /// Resource prefix remembered by Load(string) for later Reset and LoadOriginal calls; both
        /// build resource names from it, so Load must run first.
        /// </summary>
        private static string MyFolder = null;

        /// <summary>
        /// Disk files load before the embedded resources. Because Add only fills in keys a language
        /// lacks, a disk value wins over the embedded one for the same key. Any file whose path
        /// contains "USEnglish" is skipped, so US English comes only from resources.
        /// </summary>
        public static void Load(string Folder)
        {
            MyFolder = Folder;
            // The folder path is the app directory, "Languages" and the major version concatenated
            // exactly as they are.
            string Path = string.Concat(SoftwareSettings.AppDirectory, "Languages", Tools.Version.Major);
            if (System.IO.Directory.Exists(Path))
            {
                string[] Files = System.IO.Directory.GetFiles(Path, "*.xml");
                for (int X = 0; X < Files.Length; X++)
                {
                    if (Files[X].IndexOf("USEnglish") == -1)
                    {
                        Add(HCIO.Load(Files[X]));
                    }
                }
            }
            // Tries every LanguageNames value; a language with no resource simply stays absent.
            Load(Folder, (LanguageNames[])Enum.GetValues(typeof(LanguageNames)));
        }

        /// <summary>
        /// Looks only in the current language, or in whichever fallback CurrentWords settled on.
        /// </summary>
        public static bool Contains(string Name)
        {
            return CurrentWords.Contains(Name);
        }

        /// <summary>
        /// A missing key yields the key with "!" in front, e.g. "!Save", so untranslated text stays
        /// visible instead of blank. GetWords returns "" in that case instead.
        /// </summary>
        public static string Get(string Name)
        {
            if (CurrentWords.Contains(Name))
            {
                return CurrentWords.Get(Name);
            }
            else
            {
                return "!" + Name;
            }
        }

        /// <summary>
        /// Each string argument starting with "~" is first translated as a key of its own, one
        /// level deep and without arguments, and written back into Values. An array passed in
        /// directly is therefore changed for the caller. Any exception, such as one thrown while
        /// Format reads Values, becomes "!Bad Language Value " plus the key.
        /// </summary>
        public static string Get(string Name, params object[] Values)
        {
            try
            {
                if (CurrentWords.Contains(Name))
                {
                    string S = null;
                    for (int X = 0; X < Values.Length; X++)
                    {
                        if (Values[X] is string)
                        {
                            S = (string)Values[X];
                            if (!string.IsNullOrEmpty(S) && S[0] == '~')
                            {
                                Values[X] = Get(S.Substring(1));
                            }
                        }
                    }
                    return Format(CurrentWords.Get(Name), Values);
                }
                else
                {
                    return "!" + Name;
                }
            }
            catch
            {
                return "!Bad Language Value " + Name;
            }
        }

        /// <summary>
        /// Replaces each {n} with Values[n], using Tools.ToInt on the text between the braces, and
        /// copies every other character; there is no escape for literal braces. For "Hi {0}, {1}
        /// new" with "Bob" and 3 the result is "Hi Bob, 3 new". string.Concat turns a null value
        /// into an empty string.
        /// </summary>
        private static string Format(string Text, object[] Values)
        {
            HCStringBuilder Builder = new HCStringBuilder();
            HCStringBuilder Sub_Builder = new HCStringBuilder();
            char C;
            bool IsLooking = false;
            for (int X = 0; X < Text.Length; X++)
            {
                C = Text[X];
                switch (C)
                {
                    case '{':
                        IsLooking = true;
                        break;
                    case '}':
                        IsLooking = false;
                        Builder.Append(string.Concat(Values[Tools.ToInt(Sub_Builder.ToString())]));
                        Sub_Builder.Length = 0;
                        break;
                    default:
                        if (IsLooking)
                        {
                            Sub_Builder.Append(C);
                        }
                        else
                        {
                            Builder.Append(C);
                        }
                        break;
                }
            }
            return Builder.ToString();
        }

        /// <summary>
        /// Resources are read from the entry assembly as Folder + "." + name + ".xml", e.g.
        /// "App.Lang.USEnglish.xml" for Folder "App.Lang". A missing resource is skipped silently
        /// and a failure is logged; in both cases the loop goes on to the next name.
        /// </summary>
        public static void Load(string Folder, LanguageNames[] Names)
        {
            System.Reflection.Assembly ThisAssembly = System.Reflection.Assembly.GetEntryAssembly();
            System.IO.Stream Stream = null;
            string Source = null;
            for (int X = 0; X < Names.Length; X++)
            {
                try
                {
                    Stream = ThisAssembly.GetManifestResourceStream(Folder + "." + Names[X].ToString() + ".xml");
                    if (Stream != null)
                    {
                        System.IO.StreamReader Reader = new System.IO.StreamReader(Stream);
                        Source = Reader.ReadToEnd();
                        Reader.Close();
                        Add(Source);
                    }
                }
                catch (Exception Ex)
                {
                    Tools.TrackError("Load Lang " + Folder + "." + Names[X].ToString() + ".xml " + Ex.Message);
                }
            }
        }

        /// <summary>
        /// Walks the enum in declaration order, so the result follows that order rather than
        /// loading order. The array is sized from MyLanguages.Count before filling.
        /// </summary>
        public static LanguageNames[] GetLoaded()
        {
            LanguageNames[] Names = new LanguageNames[MyLanguages.Count];
            int Y = 0;
            LanguageNames[] Enums = (LanguageNames[])Enum.GetValues(typeof(LanguageNames));
            for (int X = 0; X < Enums.Length; X++)
            {
                if (MyLanguages.ContainsKey(Enums[X]))
                {
                    Names[Y] = Enums[X];
                    Y += 1;
                }
            }
            return Names;
        }

        public static LangText[] GetLoadedNames()
        {
            LangText[] Names = new LangText[MyLanguages.Count];
            int Y = 0;
            LanguageNames[] Enums = (LanguageNames[])Enum.GetValues(typeof(LanguageNames));
            for (int X = 0; X < Enums.Length; X++)
            {
                if (MyLanguages.ContainsKey(Enums[X]))
                {
                    // Each entry uses the language's own name as a key, so the LangText shows it
                    // translated into the language that is current when this runs.
                    Names[Y] = new LangText("~" + Enums[X].ToString());
                    Y += 1;
                }
            }
            return Names;
        }

        public static int Count
        {
            get
            {
                return MyLanguages.Count;
            }
        }

        /// <summary>
        /// Throws away the current language's in-memory changes, such as those from SetWords or
        /// from disk files, by reloading it only from the embedded resources under MyFolder. The
        /// final lookup indexes MyLanguages directly, so that resource must exist and load.
        /// </summary>
        public static void Reset()
        {
            if (CurrentWords == null) return;
            MyLanguages.Remove(CurrentWords.Name);
            Load(MyFolder, new LanguageNames[] { CurrentWords.Name });
            // Without this the cache would keep serving the removed object.
            MyCurrentWords = MyLanguages[MyCurrentWords.Name];
        }
        #endregion

        /// <summary>
        /// Every language whose SavedTemp is false is saved first, and only then are they all sent.
        /// Languages merged by Add(string) have SavedTemp set to true and so are left out.
        /// </summary>
        public static void SaveTempAndSend()
        {
            Dictionary<LanguageNames, LanguageWords>.Enumerator E = MyLanguages.GetEnumerator();
            List<LanguageWords> Items = new List<LanguageWords>();
            while (E.MoveNext())
            {
                if (E.Current.Value.SavedTemp == false)
                {
                    E.Current.Value.SaveTemp();
                    Items.Add(E.Current.Value);
                }
            }
            for (int X = 0; X < Items.Count; X++)
            {
                Items[X].SendTemp();
            }
        }

        public static string[] GetValues()
        {
            if (CurrentWords == null) return new string[] { };
            return CurrentWords.GetValues();
        }

        /// <summary>
        /// Returns the raw stored text without formatting, and "" for an unknown ID, unlike Get.
        /// </summary>
        public static string GetWords(string ID)
        {
            if (CurrentWords == null || CurrentWords.Contains(ID) == false) return "";
            return CurrentWords.Get(ID);
        }

        /// <summary>
        /// Changes only the in-memory current language; Reset brings back the resource text.
        /// </summary>
        public static void SetWords(string ID, string Text)
        {
            if (CurrentWords != null) CurrentWords.Set(ID, Text);
        }

        /// <summary>
        /// Reads any loaded language regardless of the current one; returns "" if either the
        /// language or the ID is missing.
        /// </summary>
        public static string GetWords(string ID, LanguageNames LangName)
        {
            if (MyLanguages.ContainsKey(LangName))
            {
                LanguageWords C = MyLanguages[LangName];
                if (C.Contains(ID))
                {
                    return C.Get(ID);
                }
                else
                {
                    return "";
                }
            }
            return "";
        }

        #region " Loading "
        /// <summary>
        /// One LanguageWords per language; every loading path fills it through one of the Add
        /// overloads.
        /// </summary>
        private static Dictionary<LanguageNames, LanguageWords> MyLanguages = new Dictionary<LanguageNames, LanguageWords>();

        public static void Load(System.Uri Url)
        {
            string Source = Tools.DownloadText(Url.ToString());
            // 65279 is the byte order mark U+FEFF; it is dropped before the text is parsed as XML.
            if (Source[0] == 65279) Source = Source.Substring(1);
            Add(Source);
        }

        /// <summary>Adds translations.</summary>
        public static void Add(string Source)
        {
            // The root's "name" value must match a LanguageNames member exactly. Each child of the
            // root becomes one pair, keyed by its own "name" value, with its inner text as the
            // value. A repeated key, an unknown language name or bad XML lands in the catch, which
            // shows a message box. MyLanguages is touched only after all pairs are built, so none
            // of these failures changes it.
            try
            {
                XmlDocument Doc = new XmlDocument();
                Doc.LoadXml(Source);
                Dictionary<string, string> Pairs = new Dictionary<string, string>();
                LanguageNames Name = (LanguageNames)Enum.Parse(typeof(LanguageNames), Doc.DocumentElement["name"].Value);
                for (XmlNode Scan = Doc.DocumentElement.FirstChild; Scan != null; Scan = Scan.NextSibling)
                {
                    Pairs.Add(Scan["name"].Value, Scan.InnerText);
                }
                Dictionary<string, string>.Enumerator E = Pairs.GetEnumerator();
                Dictionary<string, string> Dic = new Dictionary<string, string>();
                while (E.MoveNext())
                {
                    // FixText receives the raw pairs, so a {~Key} reference resolves to another
                    // entry's unprocessed text.
                    Dic.Add(E.Current.Key, FixText(E.Current.Value, Pairs));
                }
                // A new language is stored as it is. For a known one only missing keys are added,
                // so whatever loaded first keeps its values, and the merged language is marked
                // SavedTemp so SaveTempAndSend skips it.
                if (MyLanguages.ContainsKey(Name) == false)
                {
                    MyLanguages.Add(Name, new LanguageWords(Name, Dic));
                }
                else
                {
                    LanguageWords Cur = MyLanguages[Name];
                    E = Dic.GetEnumerator();
                    while (E.MoveNext())
                    {
                        if (!Cur.Contains(E.Current.Key))
                        {
                            Cur.Set(E.Current.Key, E.Current.Value);
                        }
                    }
                    Cur.SavedTemp = true;
                }
            }
            catch (Exception Ex)
            {
                MessageForm.Show("Unable to load language.\r\n\r\n" + Ex.Message, "Languages", (string)null, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Prepares stored text for Format. An empty {} and any {n} whose first character is a
        /// digit are kept as placeholders. {~Key} becomes the quoted raw text of Key, e.g. "{~Ok}"
        /// with Ok = "OK" gives "'OK'", or "~Key" without braces if Key is unknown. Any other
        /// {word} keeps just the word.
        /// </summary>
        private static string FixText(string Text, Dictionary<string, string> DefaultWords)
        {
            if (string.IsNullOrEmpty(Text)) return Text;
            HCStringBuilder Builder = new HCStringBuilder();
            HCStringBuilder SmallBuilder = new HCStringBuilder();
            char C;
            bool HasOpened = false;
            // True at the start and after each line break, so spaces that indent a line are
            // dropped; after '}' spaces are kept. For "\r\n   Hi {0}\r\n  " the result is "\r\nHi
            // {0}" once TrimEnd removes the tail.
            bool SaveSpace = true;
            for (int X = 0; X < Text.Length; X++)
            {
                C = Text[X];
                switch (C)
                {
                    case '{':
                        HasOpened = true;
                        break;
                    case '}':
                        SaveSpace = false;
                        HasOpened = false;
                        if (SmallBuilder.Length == 0 || char.IsNumber(SmallBuilder[0]))
                        {
                            Builder.Append("{" + SmallBuilder.ToString() + "}");
                        }
                        else if (SmallBuilder.ToString().StartsWith("~"))
                        {
                            if (DefaultWords.ContainsKey(SmallBuilder.ToString().Substring(1)))
                            {
                                Builder.Append("'" + DefaultWords[SmallBuilder.ToString().Substring(1)] + "'");
                            }
                            else
                            {
                                Builder.Append(SmallBuilder.ToString());
                            }
                        }
                        else
                        {
                            Builder.Append(SmallBuilder.ToString());
                        }
                        SmallBuilder.Length = 0;
                        SaveSpace = false;
                        break;
                    default:
                        if (HasOpened)
                        {
                            SmallBuilder.Append(C);
                        }
                        else
                        {
                            if ((!SaveSpace) || C != ' ')
                            {
                                SaveSpace = (C == '\r') || C == '\n';
                                Builder.Append(C);
                            }
                        }
                        break;
                }
            }
            return Builder.ToString().TrimEnd();
        }
        #endregion

        /// <summary>
        /// Unlike Add(string) there is no merge: Dictionary.Add throws if the language is already
        /// present, and the words are stored without FixText.
        /// </summary>
        public static void Add(LanguageNames Language, Dictionary<string, string> DefaultWords)
        {
            MyLanguages.Add(Language, new LanguageWords(Language, DefaultWords));
        }

        /// <summary>
        /// Rebuilds one language straight from its embedded resource under MyFolder and returns it
        /// without touching MyLanguages. The root's name is not read; the Name argument labels the
        /// result. Returns null when the resource is missing or fails to load, the latter after
        /// logging and a message box.
        /// </summary>
        public static LanguageWords LoadOriginal(LanguageNames Name)
        {
            System.Reflection.Assembly Assembly = null;
            System.IO.Stream Stream = null;
            string Source = null;
            Assembly = System.Reflection.Assembly.GetEntryAssembly();
            try
            {
                Stream = Assembly.GetManifestResourceStream(MyFolder + "." + Name.ToString() + ".xml");
                if (Stream != null)
                {
                    System.IO.StreamReader Reader = new System.IO.StreamReader(Stream);
                    Source = Reader.ReadToEnd();
                    Reader.Close();
                    XmlDocument Doc = new XmlDocument();
                    Doc.LoadXml(Source);
                    Dictionary<string, string> Pairs = new Dictionary<string, string>();
                    for (XmlNode Scan = Doc.DocumentElement.FirstChild; Scan != null; Scan = Scan.NextSibling)
                    {
                        Pairs.Add(Scan["name"].Value, Scan.InnerText);
                    }
                    Dictionary<string, string>.Enumerator E = Pairs.GetEnumerator();
                    Dictionary<string, string> Dic = new Dictionary<string, string>();
                    while (E.MoveNext())
                    {
                        Dic.Add(E.Current.Key, FixText(E.Current.Value, Pairs));
                    }
                    return new LanguageWords(Name, Dic);
                }
            }
            catch (Exception Ex)
            {
                Tools.TrackError("Load Original Lang " + MyFolder + "." + Name.ToString() + ".xml " + Ex.Message);
                MessageForm.Show("Unable to load language.\r\n\r\n" + Ex.Message, "Languages", (string)null, MessageBoxButtons.OK);
            }
            return null;
        }
    }

    /// <summary>
    /// Pairs a raw value such as "~Save" with the text Lang.Parse gave for it when built or last
    /// refreshed; default(LangText) has both null.
    /// </summary>
    public struct LangText
    {
        /// <summary>
        /// Parsing happens here, so Text reflects the language that was current at construction.
        /// </summary>
        public LangText(string NewValue)
        {
            MyValue = NewValue;
            if (MyValue != null)
            {
                MyText = Lang.Parse(MyValue);
            }
            else
            {
                MyText = null;
            }
        }

        private string MyValue;
        private string MyText;

        public bool IsEmpty
        {
            get
            {
                // Tests the translated text, so a missing key, which gives "!key", is not empty.
                return string.IsNullOrEmpty(MyText);
            }
        }

        /// <summary>
        /// Equality and hashing use the raw Value, not the text, so two LangTexts for the same key
        /// match even if they were built under different languages.
        /// </summary>
        public override int GetHashCode()
        {
            if (MyValue != null) return MyValue.GetHashCode();
            return 0;
        }

        public override bool Equals(object obj)
        {
            if (obj is LangText)
            {
                return ((LangText)obj).Value == MyValue;
            }
            return false;
        }

        public static bool operator ==(LangText x, LangText y)
        {
            return x.Value == y.Value;
        }

        public static bool operator !=(LangText x, LangText y)
        {
            return x.Value != y.Value;
        }

        /// <summary>
        /// Gives the translated text as of construction or the last Refresh.
        /// </summary>
        public static implicit operator string(LangText x)
        {
            return x.Text;
        }

        /// <summary>
        /// Re-parses after a language change; a default instance stays null.
        /// </summary>
        public void Refresh()
        {
            if (MyValue != null) MyText = Lang.Parse(MyValue);
        }

        public string Value
        {
            get
            {
                return MyValue;
            }
        }

        public override string ToString()
        {
            return MyText;
        }

        public string Text
        {
            get
            {
                return MyText;
            }
        }
    }
}
