/*
 * Drives a form's menu shortcuts and popups by calling its key and mouse entry points directly.
 * MenuForm hands a key to ProcessCmdKey and records the id passed to OnToolBarSelect. The popup
 * and hold-button tests use WindowTests.HostForm, whose Press also runs key down and key up, and
 * whose ClickAt sends whole mouse clicks. Items added after the form is shown must answer their
 * shortcuts too. Dispose clears the static active control and popup control, so one test's focus
 * does not carry into the next.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PeldeLia;
using PeldeLia.Menus;
using Xunit;
using WF = System.Windows.Forms;

public class MenuTests : System.IDisposable
{
    // Popups left open on a disposed form keep the app-wide focus; the next test starts without it.
    public void Dispose()
    {
        Tools.ActiveControl = null;
        Tools.ActivePopupControl = null;
    }

    class MenuForm : HCForm
    {
        public string Selected;
        public MenuForm() : base(true, true) { }
        /// <summary>
        /// Passes only the key data, with an empty Message, to ProcessCmdKey and returns whether
        /// the form handled it. Unlike HostForm.Press, no key down or key up follows.
        /// </summary>
        public bool Press(System.Windows.Forms.Keys Key)
        {
            var Msg = new Message();
            return ProcessCmdKey(ref Msg, Key);
        }
        /// <summary>
        /// Keeps the id of the last item a shortcut chose, so each assertion reads the latest
        /// choice.
        /// </summary>
        protected override void OnToolBarSelect(object Value1, string NewId) { Selected = NewId; }
    }

    [Fact]
    public void ShortcutKeyReachesOnToolBarSelect()
    {
        // Settings are kept under this name, and the Wrap check item below writes its state there.
        SoftwareSettings.SoftwareName = "PeldeLiaMenuTest";
        using (var Form = new MenuForm())
        {
            Form.ToolBar.Add(CommonMenus.Save, "~File");
            Form.ToolBar.Add("~Export", "Export", null, null, "~File", new ShortcutKey(PeldeLia.Keys.Control, PeldeLia.Keys.E), false);
            Form.Show();
            Application.DoEvents();
            // Ctrl+S comes from CommonMenus.Save, and the next line expects that item's id to be
            // Save.
            Assert.True(Form.Press(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S));
            Assert.Equal("Save", Form.Selected);
            Assert.True(Form.Press(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E));
            Assert.Equal("Export", Form.Selected);
            // The check item stores its state as the boolean setting Wrap. Ctrl+W must flip
            // whatever value the store held before, so the test reads that value first instead of
            // assuming false.
            Form.ToolBar.AddCheckMenu("~WordWrap", "Wrap", null, "~File", new ShortcutKey(PeldeLia.Keys.Control, PeldeLia.Keys.W), false, false);
            bool Wrap = SoftwareSettings.GetBoolean("Wrap", false);
            Assert.True(Form.Press(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.W));
            Assert.NotEqual(Wrap, SoftwareSettings.GetBoolean("Wrap", false));
            // Cleared so the next check can see that an unbound key selects nothing.
            Form.Selected = null;
            // Ctrl+J is bound to no item, so ProcessCmdKey returns false and OnToolBarSelect is
            // not called.
            Assert.False(Form.Press(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.J));
            Assert.Null(Form.Selected);
            // A shortcut can also be given as text: this one names Ctrl+Shift+F and is added after
            // the form is shown.
            Form.ToolBar.Add("~Find", "Find", null, null, "~File", new ShortcutKey("ctrl,shift,f"), false);
            Assert.True(Form.Press(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.F));
            Assert.Equal("Find", Form.Selected);
            Assert.False(ShortcutKey.Parse(PeldeLia.Keys.F) == new ShortcutKey(""));
        }
    }

    // Job 4: on a Mac, items with a shortcut only for other systems still go in; the Mac shortcut runs.
    [Fact]
    public void MacMenuTakesItemsWithoutAMacShortcut()
    {
        SoftwareSettings.SoftwareName = "PeldeLiaMenuTest";
        // IsRunningOnMac is static, so the finally block resets it. That keeps later tests on the
        // non-Mac path even when an assertion here fails.
        Tools.IsRunningOnMac = true;
        try
        {
            using (var Form = new MenuForm())
            {
                // The second ShortcutKey argument is empty, so Print and Close have no Mac
                // shortcut. They must still be accepted into the menu.
                Form.ToolBar.Add("~Print", "Print", null, null, "~File", new ShortcutKey(PeldeLia.Keys.Control, PeldeLia.Keys.P), new ShortcutKey(), false);
                Form.ToolBar.Add("~Close", "Close", null, null, "~File", new ShortcutKey(PeldeLia.Keys.Control, PeldeLia.Keys.F4), new ShortcutKey(), false);
                // Export carries F5 as its first shortcut and Ctrl+E as its second. On a Mac,
                // Ctrl+E is expected to select it.
                Form.ToolBar.Add("~Export", "Export", null, null, "~File", new ShortcutKey(PeldeLia.Keys.F5), new ShortcutKey(PeldeLia.Keys.Control, PeldeLia.Keys.E), false);
                Assert.True(Form.Press(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E));
                Assert.Equal("Export", Form.Selected);
            }
        }
        finally
        {
            Tools.IsRunningOnMac = false;
        }
    }

    // Job 4: a right click on a hold toolbar button leaves its toggle alone; a left click toggles it.
    [Fact]
    public void HoldButtonTogglesOnLeftClickOnly()
    {
        SoftwareSettings.SoftwareName = "PeldeLiaMenuTest";
        using (var Form = new WindowTests.HostForm())
        {
            HCToolbarButton Bold = Form.ToolBar.Add("~Bold", "Bold", null, null, "~Edit");
            Bold.Hold = true;
            int Clicks = 0;
            // Counts Click events, to show that the right click raised none.
            Bold.Click += Sender => Clicks++;
            Form.Bounds = new HCRectangle(40, 40, 480, 360);
            Form.Show();
            Application.DoEvents();
            // The button's centre in form coordinates, which is where ClickAt delivers its mouse
            // events.
            HCPoint Centre = Bold.PointToHost(new HCPoint(Bold.Width / 2, Bold.Height / 2));
            Form.ClickAt(Centre.X, Centre.Y, WF.MouseButtons.Right);
            Assert.False(Bold.HoldValue);
            Assert.Equal(0, Clicks);
            // Closes any popup the right click opened, so the left click reaches the button
            // instead of only closing a popup.
            Form.HidePopups();
            Form.ClickAt(Centre.X, Centre.Y);
            Assert.True(Bold.HoldValue);
            Assert.Equal(1, Clicks);
        }
    }

    // Job 10: Up, End and Home in a popup with nothing to choose, or an empty one, change nothing;
    // a popup cleared and refilled starts with nothing chosen.
    [Fact]
    public void PopupKeysWithNothingToChooseAndARefilledPopup()
    {
        SoftwareSettings.SoftwareName = "PeldeLiaMenuTest";
        using (var Form = new WindowTests.HostForm())
        {
            var Chosen = new List<string>();
            var Menu = new PopupMenu();
            Menu.OnSelect += (Sender, Id) => Chosen.Add(Id);
            // The only item is disabled, so the keys below have nothing they may choose and
            // CurrentSelected stays at -1.
            Menu.AddItem(new HCMenuItem("One", "One", null, null) { Enabled = false });
            Form.Show();
            Form.ShowPopup(Menu, new HCRectangle(), new HCPoint(40, 60));
            Form.Press(WF.Keys.Up);
            Form.Press(WF.Keys.End);
            Form.Press(WF.Keys.Home);
            Assert.Equal(-1, Menu.CurrentSelected);
            // Home on the emptied popup must neither fail nor choose anything.
            Menu.Clear();
            Form.Press(WF.Keys.Home);
            Menu.AddItem(new HCMenuItem("One", "One", null, null));
            Menu.AddItem(new HCMenuItem("Two", "Two", null, null));
            // End picks Two in the refilled list; the Clear that follows must drop that choice.
            Form.Press(WF.Keys.End);
            Menu.Clear();
            Menu.AddItem(new HCMenuItem("Three", "Three", null, null));
            // No key has chosen Three, so Return selects nothing and OnSelect is never raised.
            Form.Press(WF.Keys.Return);
            Assert.Empty(Chosen);
        }
    }
}
