using System.Windows.Forms;
using PeldeLia;
using PeldeLia.Menus;
using Xunit;

public class MenuTests
{
    class MenuForm : HCForm
    {
        public string Selected;
        public MenuForm() : base(true, true) { }
        public bool Press(System.Windows.Forms.Keys Key)
        {
            var Msg = new Message();
            return ProcessCmdKey(ref Msg, Key);
        }
        protected override void OnToolBarSelect(object Value1, string NewId) { Selected = NewId; }
    }

    [Fact]
    public void ShortcutKeyReachesOnToolBarSelect()
    {
        SoftwareSettings.SoftwareName = "PeldeLiaMenuTest";
        using (var Form = new MenuForm())
        {
            Form.ToolBar.Add(CommonMenus.Save, "~File");
            Form.ToolBar.Add("~Export", "Export", null, null, "~File", new ShortcutKey(PeldeLia.Keys.Control, PeldeLia.Keys.E), false);
            Form.Show();
            Application.DoEvents();
            Assert.True(Form.Press(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S));
            Assert.Equal("Save", Form.Selected);
            Assert.True(Form.Press(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E));
            Assert.Equal("Export", Form.Selected);
            Form.ToolBar.AddCheckMenu("~WordWrap", "Wrap", null, "~File", new ShortcutKey(PeldeLia.Keys.Control, PeldeLia.Keys.W), false, false);
            bool Wrap = SoftwareSettings.GetBoolean("Wrap", false);
            Assert.True(Form.Press(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.W));
            Assert.NotEqual(Wrap, SoftwareSettings.GetBoolean("Wrap", false));
            Form.Selected = null;
            Assert.False(Form.Press(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.J));
            Assert.Null(Form.Selected);
        }
    }
}
