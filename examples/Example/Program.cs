/*
 * Main fills in the host's settings (name, folder, icon, size of the recent list), then loads
 * culture, settings, colours and words before it runs MainForm. MainForm is a one-file text
 * editor. Toolbar ids drive New, Open, Save and SaveAs, and both ways of opening a file (the
 * dialog and the recent list) go through OpenFile. Every open or save moves the file name to the
 * top of the recent list through AddRecent. Search takes two calls: OnSearch stores the query and
 * counts the matches, then OnShowSearch walks to the nth match using that stored query. A null
 * MyFileName means the text has never been saved or opened.
 */
using System;
using System.IO;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Menus;
using PeldeLia.Utilities;

namespace Example
{
    /// <summary>
    /// A short host program: it does the host's part (identity, settings, theme, words) and opens
    /// one window with a menu bar, a toolbar and a text box.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            SoftwareSettings.SoftwareName = "PeldeLiaExample";
            SoftwareSettings.FullSoftwareName = "PeldeLia Example";
            // Trimming and then appending one separator leaves exactly one at the end, whether the
            // base directory had one or not, e.g. "C:\App\" becomes "C:\App" and then "C:\App\".
            SoftwareSettings.AppDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            SoftwareSettings.Icon = ImageManager.GetIconFromImage("Text");
            SoftwareSettings.RecentMax = 5;
            Tools.SetCulture();
            DrarevexSettings.Load();
            ArtColors.Load();
            Lang.Load("Example.Languages");
            Lang.Refresh();
            // All the setup above runs before MainForm's constructor, which reads SoftwareSettings
            // and builds the toolbar.
            System.Windows.Forms.Application.Run(new MainForm());
        }
    }

    public class MainForm : HCForm
    {
        private HCTextBox MyText = new HCTextBox();
        private string MyFileName;
        private string MyQuery;

        public MainForm()
            : base(true, true)
        {
            Text = SoftwareSettings.FullSoftwareName;
            ToolBar.Add(CommonMenus.New, "~File");
            ToolBar.Add(CommonMenus.Open, "~File");
            ToolBar.Add(CommonMenus.Save, "~File");
            ToolBar.Add(CommonMenus.SaveAs, "~File");
            ToolBar.AddRecentList("~File");
            ToolBar.Add(CommonMenus.Quit, "~File");
            ToolBar.Add(CommonMenus.Undo, "~Edit");
            ToolBar.Add(CommonMenus.Redo, "~Edit");
            ToolBar.Add(CommonMenus.SelectAll, "~Edit");
            ToolBar.AddCheckMenu("~WordWrap", "WordWrap", null, "~Edit", new ShortcutKey(Keys.Control, Keys.W), true, false);
            ToolBar.Add(CommonMenus.Preferences, "~Edit");
            ToolBar.AddSearch(true);
            // The search box uses these two handlers together: the count comes first, and the
            // selection of one match relies on the query it stored.
            ToolBar.OnSearch += new IntObjectString(ToolBar_OnSearch);
            ToolBar.OnShowSearch += new VObjectInt(ToolBar_OnShowSearch);
            ToolBar.AddHelp(true, false, false, false, false);
            MyText.Multiline = true;
            Controls.Add(MyText);
            Bounds = new HCRectangle(100, 100, 800, 600);
            LoadMax(false);
            MyText.Focus();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // On every resize the text box is made to fill the form's inner area.
            MyText.Bounds = InnerBounds;
        }

        protected override void OnToolBarSelect(object Value1, string NewId)
        {
            switch (NewId)
            {
                case "New":
                    MyFileName = null;
                    MyText.Text = "";
                    break;
                case "Open":
                    OpenFileDialog Open = new OpenFileDialog();
                    Open.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    if (Open.ShowDialog(this) == DialogResult.OK)
                        OpenFile(Open.FileName);
                    break;
                case "Save":
                case "SaveAs":
                    // Save with no file yet behaves like SaveAs. If the dialog is cancelled, the
                    // break leaves before anything is written, so MyFileName keeps its old value.
                    if (MyFileName == null || NewId == "SaveAs")
                    {
                        SaveFileDialog Save = new SaveFileDialog();
                        Save.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        if (Save.ShowDialog(this) != DialogResult.OK) break;
                        MyFileName = Save.FileName;
                    }
                    HCIO.Save(MyFileName, MyText.Text);
                    AddRecent(MyFileName);
                    break;
            }
        }

        /// <summary>
        /// The number of matches of the query in the text, found without regard to case.
        /// </summary>
        private int ToolBar_OnSearch(object Value1, string Value2)
        {
            MyQuery = Value2;
            int Count = 0;
            // Each search restarts one character after the previous hit, so overlapping matches
            // count: "aa" in "aaa" gives 2, at indices 0 and 1.
            for (int i = FindMatch(0); i >= 0; i = FindMatch(i + 1))
                Count++;
            return Count;
        }

        /// <summary>
        /// Selects match number Value2, counted from 1, in the text box.
        /// </summary>
        private void ToolBar_OnShowSearch(object Value1, int Value2)
        {
            int Start = -1;
            // Each step searches from one past the last hit. For Value2 = 2 with "ab" in "abxab",
            // the first call returns 0 and the second FindMatch(1) returns 3.
            for (int i = 0; i < Value2; i++)
                Start = FindMatch(Start + 1);
            MyText.Focus();
            MyText.SelectionStart = Start;
            MyText.SelectionLength = MyQuery.Length;
        }

        private int FindMatch(int From)
        {
            // A null or empty query finds nothing, so the count is 0.
            if (string.IsNullOrEmpty(MyQuery)) return -1;
            return MyText.Text.IndexOf(MyQuery, From, StringComparison.OrdinalIgnoreCase);
        }

        protected override void OnToolBarSelectRecent(object Value1, string Value2)
        {
            OpenFile(Value2);
        }

        public override void OnBaseClosing(HCCancelEvent e)
        {
            e.Destroy = true;
            base.OnBaseClosing(e);
        }

        private void OpenFile(string NewFileName)
        {
            MyFileName = NewFileName;
            MyText.Text = HCIO.Load(NewFileName);
            AddRecent(NewFileName);
        }

        /// <summary>
        /// The newest file goes first in Recent1..RecentMax, each file once.
        /// </summary>
        private void AddRecent(string NewFileName)
        {
            string Last = NewFileName;
            // Each slot takes the carried name and passes its old one down. The loop stops when
            // the new name is met again or a slot was empty. With A, B, C, adding B gives B, A, C.
            // With the list full, the oldest name falls off the end.
            for (int i = 1; i <= SoftwareSettings.RecentMax && Last != null; i++)
            {
                string Old = SoftwareSettings.GetString("Recent" + i);
                SoftwareSettings.SetString("Recent" + i, Last);
                Last = Old == NewFileName ? null : Old;
            }
            SoftwareSettings.Save();
            ToolBar.UpdateRecent();
        }
    }
}
