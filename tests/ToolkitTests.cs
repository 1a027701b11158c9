/*
 * Checks toolkit pieces that need no window. CodeParser's per-character types are tested for
 * script and HTML, including a reparse that starts at a later line of a list. Lang lookups are
 * tested under a switched DrarevexSettings.Language. HCSafeTimer, HCFileSystemWatcher and HCIO
 * saving are tested against a temporary folder. Shared state, the language and the folder, is
 * restored or deleted in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using Xunit;

public class ToolkitTests
{
    /// <summary>
    /// Reads the character type at the first occurrence of Part in Whole. For "var s = 'x';" and "s
    /// =", that is index 4, the lone s.
    /// </summary>
    static CharTypes TypeAt(StringPlus Text, string Whole, string Part) => Text.Value[Whole.IndexOf(Part)].Type;

    [Fact]
    public void CodeParserMarksKeywordsStringsAndComments()
    {
        string Line = "var s = 'x'; // note";
        StringPlus Parsed = CodeParser.ParseScript(Line);
        Assert.Equal(CharTypes.Word, TypeAt(Parsed, Line, "var"));
        Assert.Equal(CharTypes.SingleQuote, TypeAt(Parsed, Line, "'x"));
        Assert.Equal(CharTypes.SimpleNote, TypeAt(Parsed, Line, "note"));
        // The s at index 4 must not get the Word type that var gets.
        Assert.NotEqual(CharTypes.Word, TypeAt(Parsed, Line, "s ="));
        string Html = "<b>x</b><!-- hidden -->";
        Assert.Equal(CharTypes.HTMLNote, TypeAt(CodeParser.ParseHTML(Html), Html, "hidden"));
        string Starred = "<!-- a */ b -->";
        Assert.Equal(CharTypes.HTMLNote, TypeAt(CodeParser.ParseHTML(Starred), Starred, "b"));
        string Quoted = "s = \"open /* still\";";
        Assert.Equal(CharTypes.DoubleQuote, TypeAt(CodeParser.ParseScript(Quoted), Quoted, "*"));
        Assert.Equal(CharTypes.DoubleQuote, TypeAt(CodeParser.ParseHTML(Quoted), Quoted, "*"));
        // Editing the second line parses from there: an open comment carries in, a closed one does not.
        var Lines = new List<StringPlus> { new StringPlus("<!-- open"), new StringPlus("still -->") };
        CodeParser.ParseHTML(Lines, 0, 2);
        CodeParser.ParseHTML(Lines, 1, 2);
        Assert.Equal(CharTypes.HTMLNote, Lines[1][0].Type);
        Lines = new List<StringPlus> { new StringPlus("/* shut */"), new StringPlus("var x") };
        CodeParser.ParseScript(Lines, 0, 2);
        CodeParser.ParseScript(Lines, 1, 2);
        Assert.Equal(CharTypes.Word, Lines[1][0].Type);
    }

    [Fact]
    public void LanguageSwitchChangesWordsAndFillsArguments()
    {
        // Each Lang.Add call takes one language block in XML. Both blocks define TestGreet with a
        // {0} placeholder that the call's argument fills.
        Lang.Add("<Language name=\"USEnglish\"><Word name=\"TestGreet\">Hello {0}</Word></Language>");
        Lang.Add("<Language name=\"French\"><Word name=\"TestGreet\">Bonjour {0}</Word></Language>");
        LanguageNames Old = DrarevexSettings.Language;
        try
        {
            DrarevexSettings.Language = LanguageNames.French;
            Assert.Equal("Bonjour Ann", Lang.Get("TestGreet", "Ann"));
            DrarevexSettings.Language = LanguageNames.USEnglish;
            // Parse takes a tilde-prefixed word name followed by comma-separated arguments.
            Assert.Equal("Hello Ann", Lang.Parse("~TestGreet,Ann"));
            // An unknown word comes back as its name with a leading !.
            Assert.Equal("!TestMissing", Lang.Get("TestMissing"));
        }
        finally
        {
            DrarevexSettings.Language = Old;
        }
    }

    [Fact]
    public void TimerTicksWatcherReportsAndFilesKeepUtf8()
    {
        string Folder = Path.Combine(Path.GetTempPath(), "PeldeLiaTest" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Folder);
        try
        {
            var Ticked = new ManualResetEvent(false);
            // Due after 10 ms with an infinite period, so it fires once; WaitOne gives it up to 5
            // s.
            using (var Timer = new HCSafeTimer(State => Ticked.Set(), 10, Timeout.Infinite))
                Assert.True(Ticked.WaitOne(5000));

            string File = Path.Combine(Folder, "a.txt");
            // The file exists before watching starts, so the save below changes an existing file.
            HCIO.Save(File, "start");
            var Changed = new ManualResetEvent(false);
            string ChangedName = null;
            var Watcher = new HCFileSystemWatcher();
            Watcher.OnChanged += (Sender, Name) => { ChangedName = Name; Changed.Set(); };
            Watcher.Start(Folder);
            HCIO.Save(File, "Grüße ✓");
            Assert.True(Changed.WaitOne(10000));
            // Events are stopped before the assertions, so no later event can overwrite
            // ChangedName.
            Watcher.EnableRaisingEvents = false;
            Assert.Equal("a.txt", ChangedName);
            // Text with non-ASCII characters must load back exactly as it was saved.
            Assert.Equal("Grüße ✓", HCIO.Load(File));
        }
        finally
        {
            Directory.Delete(Folder, true);
        }
    }
}
