/*
 * Writes values to the per-program and global settings stores, then switches SoftwareName away and
 * back so both are read from disk again, and checks what comes back. Each test object uses its own
 * GUID-based name. Dispose deletes both XML files and the folder named by SoftwareSettings.F8, so
 * no store outlives its test.
 */
using System;
using System.IO;
using PeldeLia;
using Xunit;

public class SettingsTests : IDisposable
{
    private readonly string Name = "PeldeLiaTest" + Guid.NewGuid().ToString("N");

    public SettingsTests()
    {
        SoftwareSettings.SoftwareName = Name;
    }

    public void Dispose()
    {
        File.Delete(Path.Combine(SystemInformation.AppFolder, "Drarevex Studios", Name + ".xml"));
        File.Delete(Path.Combine(SystemInformation.GlobalAppFolder, "Drarevex Studios", Name + ".xml"));
        if (Directory.Exists(SoftwareSettings.F8()))
            Directory.Delete(SoftwareSettings.F8(), true);
        SoftwareSettings.SoftwareName = null;
    }

    /// <summary>
    /// The stores follow SoftwareName, so using another name and coming back reads both files again.
    /// </summary>
    private void ReadAgain()
    {
        // Nothing is stored under the other name, so both lookups return null. Returning to Name
        // then shows the saved values came back from the files.
        SoftwareSettings.SoftwareName = Name + "Other";
        Assert.Null(SoftwareSettings.GetString("MainFormBounds"));
        Assert.Null(SoftwareSettings.GetGlobalString("Key"));
        SoftwareSettings.SoftwareName = Name;
    }

    [Fact]
    public void SavedValuesAreReadBackFromDisk()
    {
        // The value from Tools.F101 is stored as it is in the global store. The test checks only
        // its first character and that it comes back unchanged.
        string Hidden = Tools.F101("2024.01.01-2024.01.31");
        SoftwareSettings.SetString("MainFormBounds", "10,20,300,200");
        SoftwareSettings.SetInteger("InterfaceSize", 5);
        SoftwareSettings.SetBoolean("MainFormMax", true);
        SoftwareSettings.SetString("Recent1", "a.txt");
        SoftwareSettings.Save();
        SoftwareSettings.SetGlobalString("Key", Hidden);
        // Gone exists only so it can be removed later by setting null.
        SoftwareSettings.SetGlobalString("Gone", "x");
        SoftwareSettings.SaveGlobal();
        ReadAgain();
        Assert.Equal("10,20,300,200", SoftwareSettings.GetString("MainFormBounds", null));
        Assert.Equal(5, SoftwareSettings.GetInteger("InterfaceSize", 3));
        Assert.True(SoftwareSettings.GetBoolean("MainFormMax"));
        Assert.Equal((char)6, Hidden[0]);
        Assert.Equal(Hidden, SoftwareSettings.GetGlobalString("Key"));

        // Setting null removes the entry, so after saving and rereading, the caller's default is
        // returned.
        SoftwareSettings.SetString("Recent1", null);
        SoftwareSettings.Save();
        SoftwareSettings.SetGlobalString("Gone", null);
        SoftwareSettings.SaveGlobal();
        ReadAgain();
        Assert.Equal("none", SoftwareSettings.GetString("Recent1", "none"));
        Assert.Null(SoftwareSettings.GetGlobalString("Gone"));
    }

    [Fact]
    public void TrialStartsOnAnEmptyStoreWithThePlansDays()
    {
        // F15 must return F14 or one less, and must give the same value when asked again on this
        // store.
        int Days = Keyboard.F15();
        Assert.InRange(Days, Keyboard.F14 - 1, Keyboard.F14);
        Assert.Equal(Days, Keyboard.F15());
    }
}
