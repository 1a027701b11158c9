/*
 * Checks the toolkit's own XML parser and its string converters. XML text is parsed, queried by
 * tag and by attribute, written back with ToXML and parsed again, and loose HTML-like markup is
 * also accepted. The Tools helpers turn strings into numbers, dates, time spans and colours, and
 * turn dates, spans and colours back into strings.
 */
using System;
using PeldeLia;
using PeldeLia.Xml;
using Xunit;

public class CoreTests
{
    [Fact]
    public void XmlReadsAttributesAndNestedTextAndWritesBack()
    {
        var Doc = new XmlDocument();
        // The escaped ampersand in the first word's text is read back decoded, so its value holds
        // a plain ampersand.
        Doc.LoadXml("<Language name=\"USEnglish\"><Word name=\"Cut\">Cu&amp;t</Word><Word name=\"Copy\">Copy</Word></Language>");
        Assert.Equal("USEnglish", Doc.DocumentElement["name"].Value);
        var Words = Doc.GetElementsByTagName("Word");
        Assert.Equal(2, Words.Count);
        Assert.Equal("Cut", Words[0]["name"].Value);
        Assert.Equal("Cu&t", Words[0].FirstChild.Value);
        var Again = new XmlDocument();
        // A fresh document parses the written text, so the second word's text has to survive both
        // writing and reparsing.
        Again.LoadXml(Doc.ToXML());
        Assert.Equal("Copy", Again.GetElementsByTagName("Word")[1].FirstChild.Value);
        // A comment keeps the text beside it; the blank text between a comment and an element goes.
        Again.LoadXml("<a>Hello<!--n--></a>");
        Assert.Equal("Hello", Again.DocumentElement.InnerText);
        Again.LoadXml("<a><!--c-->\n  <b/></a>");
        // Writing, reparsing and writing again must give the same text, so the dropped blank text
        // neither comes back nor grows on each pass.
        string Written = Again.ToXML();
        Again.LoadXml(Written);
        Assert.Equal(Written, Again.ToXML());
        Assert.Equal("", Again.DocumentElement.InnerText);
    }

    [Fact]
    public void XmlTagEndsAfterABareOrUnquotedAttributeAndNamesKeepHyphens()
    {
        var Doc = new XmlDocument();
        // The first item has a bare attribute and the second an unquoted value. Each tag must
        // still end at its >, so the following text becomes that item's content, and the
        // self-closing third item still counts.
        Doc.LoadXml("<word-list><item checked>one</item><item id=2>two</item><item/></word-list>");
        Assert.Equal("word-list", Doc.DocumentElement.Name);
        var Items = Doc.GetElementsByTagName("item");
        Assert.Equal(3, Items.Count);
        Assert.Equal("one", Items[0].InnerText);
        Assert.Equal("2", Items[1]["id"].Value);
        Assert.Equal("two", Items[1].InnerText);
    }

    [Fact]
    public void ToolsConvertNumbersDatesAndColors()
    {
        Assert.Equal(-42, Tools.ToInt("-42"));
        // 3.9 gives 3, so ToInt truncates rather than rounds, and "1,5" gives 1.5, so a comma is
        // read as the decimal point.
        Assert.Equal(3, Tools.ToInt("3.9"));
        Assert.Equal(1.5, Tools.ToDouble("1,5"), 6);
        var When = new DateTime(2024, 2, 29, 13, 5, 9);
        Assert.Equal("2024.02.29 13:05:09", Tools.DateTimeToString(When));
        Assert.Equal(When, Tools.StringToDateTime(Tools.DateTimeToString(When)));
        // 50 ms is written as .0 and .5 reads back as 500 ms, so one digit of tenths is written
        // and read.
        Assert.Equal("01:02:03.0", Tools.TimeToString(new TimeSpan(0, 1, 2, 3, 50)));
        Assert.Equal(new TimeSpan(0, 1, 2, 3, 500), Tools.StringToTime("01:02:03.5"));
        // Each digit of the short form is doubled: f becomes 255, 0 becomes 0 and a becomes 170.
        // Black is the fallback colour.
        var Color = Tools.ToColor("#f0a", HCColors.Black);
        Assert.Equal(new HCColor(255, 0, 170), Color);
        Assert.Equal("#FF00AA", Tools.FromColor(Color).ToUpper());
        // ToWebColor also accepts colour names.
        Assert.Equal(new HCColor(255, 0, 0), Tools.ToWebColor("red", HCColors.White));
    }
}
