using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using PeldeLia;
using Xunit;
using WinForms = System.Windows.Forms;

public class DialogTests
{
    const int WM_MOUSEMOVE = 0x200, WM_LBUTTONDOWN = 0x201, WM_LBUTTONUP = 0x202, WM_MOUSEWHEEL = 0x20A, WM_CHAR = 0x102, WM_KEYDOWN = 0x100, WM_KEYUP = 0x101;

    public DialogTests()
    {
        SoftwareSettings.SoftwareName = "PeldeLiaDialogTest";
    }

    /// <summary>
    /// Runs Body on an STA thread, as a host's Main does, and fails rather than hang if a modal
    /// loop never ends.
    /// </summary>
    static void OnUi(Action Body)
    {
        Exception Failure = null;
        var Ui = new Thread(() =>
        {
            try { Body(); }
            catch (Exception E) { Failure = E; }
        });
        Ui.IsBackground = true;
        Ui.SetApartmentState(ApartmentState.STA);
        Ui.Start();
        Assert.True(Ui.Join(60000), "the UI thread hangs");
        Assert.True(Failure == null, "" + Failure);
    }

    /// <summary>
    /// A window message handled as the system would deliver it.
    /// </summary>
    static void Send(WinForms.Control Target, int Msg, int WParam, int X, int Y)
    {
        var M = WinForms.Message.Create(Target.Handle, Msg, (IntPtr)WParam, (IntPtr)((Y << 16) | (X & 0xFFFF)));
        typeof(WinForms.Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Target, new object[] { M });
    }

    static void PressEnter(WinForms.Control Target)
    {
        Send(Target, WM_KEYDOWN, 13, 0, 0);
        Send(Target, WM_KEYUP, 13, 0, 0);
    }

    static void Click(WinForms.Control Target, int X, int Y)
    {
        Send(Target, WM_MOUSEMOVE, 0, X, Y);
        Send(Target, WM_LBUTTONDOWN, 1, X, Y);
        Send(Target, WM_LBUTTONUP, 0, X, Y);
    }

    static void ClickButton(HCForm Form, string Id)
    {
        HCButton Button = (HCButton)WindowTests.Find(Form.Controls, C => C is HCButton B && B.Id == Id);
        Assert.True(Button.Width > 0, Id + " is not laid out");
        HCPoint P = Button.PointToHost(new HCPoint(Button.Width / 2, Button.Height / 2));
        Click(Form, P.X, P.Y);
    }

    /// <summary>
    /// Shows a modal window and, from a timer on the same thread, hands the first visible open
    /// form of type T, painted (which lays out its buttons), to Act. A window still open 5 s later
    /// is closed, so the test fails instead of hanging. The toolkit's own windows are disposed
    /// afterwards unless Keep is set.
    /// </summary>
    static R Modal<T, R>(Func<R> Show, Action<T> Act, bool Keep = false) where T : WinForms.Form
    {
        var Timer = new WinForms.Timer { Interval = 50 };
        T Open = null;
        int Ticks = 0;
        Timer.Tick += (S, E) =>
        {
            if (Open == null)
            {
                Open = WinForms.Application.OpenForms.OfType<T>().FirstOrDefault(F => F.Visible);
                if (Open != null)
                {
                    Open.Refresh();
                    Act(Open);
                }
            }
            else if (++Ticks == 100 && Open.Visible)
                Open.Close();
        };
        Timer.Start();
        try
        {
            return Show();
        }
        finally
        {
            Timer.Dispose();
            if (Open is HCForm && !Keep)
                Open.Dispose();
        }
    }

    [Fact]
    public void WheelScrollsAndShowBoxBringsABoxIntoView()
    {
        OnUi(() =>
        {
            using (var Form = new HCForm(true, true))
            {
                Form.SetInnerSize(new HCSize(200, 200));
                var Scroll = new ScrollControl { Bounds = Form.InnerBounds };
                var Content = new HCControl { Size = new HCSize(150, 1000) };
                Form.Controls.Add(Scroll);
                Scroll.Control = Content;
                Form.Show();
                WinForms.Application.DoEvents();

                HCPoint Middle = Scroll.PointToHost(new HCPoint(50, 50));
                Send(Form, WM_MOUSEWHEEL, -120 << 16, Middle.X, Middle.Y);
                Assert.Equal(50, Scroll.VerticalValue);
                Assert.Equal(-50, Content.Top);

                Scroll.ShowBox(new HCRectangle(0, 600, 20, 20));
                Assert.True(Content.Top + 600 >= 0 && Content.Top + 620 <= Scroll.Height, "box below the view");
                Scroll.ShowBox(new HCRectangle(0, 10, 20, 20));
                Assert.Equal(-10, Content.Top);
                Scroll.ShowBox(new HCRectangle(0, 5, 20, 20));
                Assert.Equal(-5, Content.Top);

                // Without content the bars go and the wheel scrolls nothing.
                Scroll.Control = null;
                Send(Form, WM_MOUSEWHEEL, -120 << 16, Middle.X, Middle.Y);
                Assert.Equal(0, Scroll.VerticalValue);

                // A bar whose range starts at 50 has its thumb at the top at 50, so a click low
                // on the track moves it on.
                Scroll.Visible = false;
                var Bar = new ScrollPlus { Bounds = new HCRectangle(Scroll.Left, Scroll.Top, 16, 200), Minimum = 50, Maximum = 100, Value = 50 };
                Form.Controls.Add(Bar);
                HCPoint Low = Bar.PointToHost(new HCPoint(8, 180));
                Click(Form, Low.X, Low.Y);
                Assert.True(Bar.Value > 50);
                Form.Close();
            }
        });
    }

    [Fact]
    public void MessageBoxReturnsTheClickedButton()
    {
        OnUi(() =>
        {
            Func<DialogResult> Ask = () => MessageForm.Show("Save changes?", "Test", "Info", MessageBoxButtons.YesNo);
            Assert.Equal(DialogResult.No, Modal<MessageForm, DialogResult>(Ask, Form =>
            {
                // A second message while this one is open is refused and leaves this one as it is.
                Assert.Equal(DialogResult.Cancel, MessageForm.Show("Other"));
                Assert.Equal("Test", Form.Text);
                ClickButton(Form, "AutoNo");
            }, true));
            // Shown again, Enter answers with the default button.
            Assert.Equal(DialogResult.Yes, Modal<MessageForm, DialogResult>(Ask, Form => PressEnter(Form)));
        });
    }

    [Fact]
    public void PromptReturnsTheTypedText()
    {
        OnUi(() =>
        {
            int PlainHeight = 0;
            Modal<MessageForm, DialogResult>(() => MessageForm.Show("Done"), Form => { PlainHeight = Form.Height; PressEnter(Form); }, true);
            DialogResult Result = Modal<MessageForm, DialogResult>(
                () => MessageForm.Show("Name?", "Test", "Info", MessageBoxButtons.OKCancelText),
                Form =>
                {
                    // The box stands below the question, which fills the inner area above it.
                    HCTextBox Box = (HCTextBox)WindowTests.Find(Form.Controls, C => C is HCTextBox);
                    Assert.True(Box.Top >= Form.InnerBounds.Bottom - Box.Height - PeldeLia.Utilities.Art.Gap, "the box covers the question");
                    foreach (char C in "Ann")
                        Send(Form, WM_CHAR, C, 0, 0);
                    ClickButton(Form, "AutoOK");
                }, true);
            Assert.Equal(DialogResult.OK, Result);
            Assert.Equal("Ann", MessageForm.PromptValue);
            // A plain box after the prompt has its own height and closes on Enter.
            Assert.Equal(DialogResult.OK, Modal<MessageForm, DialogResult>(() => MessageForm.Show("Done"), Form =>
            {
                Assert.Equal(PlainHeight, Form.Height);
                PressEnter(Form);
            }));
        });
    }

    [Fact]
    public void PickerChoosesTheClickedCell()
    {
        OnUi(() =>
        {
            CharacterForm Picker = CharacterForm.Create();
            using (var Owner = new HCForm(true, true))
            {
                Owner.Show();
                DialogResult Result = Modal<CharacterForm, DialogResult>(() => Picker.ShowDialog(Owner), Form =>
                {
                    // The third cell of the first row is code 34.
                    int Cell = (int)(PeldeLia.Utilities.Art.ToolButtonL * 0.6);
                    Click(Form, Form.InnerBounds.Left + Cell * 2 + Cell / 2, Form.InnerBounds.Top + Cell / 2);
                });
                Assert.Equal(DialogResult.OK, Result);
                Assert.Equal(34, Picker.CurrentCharacter);
                // Scrolled to the end, the last character's cell is in view and can be clicked.
                Picker = CharacterForm.Create();
                Result = Modal<CharacterForm, DialogResult>(() => Picker.ShowDialog(Owner), Form =>
                {
                    var Scroll = (ScrollControl)WindowTests.Find(Form.Controls, C => C is ScrollControl);
                    Scroll.VerticalValue = Scroll.VerticalMax;
                    int Cell = (int)(PeldeLia.Utilities.Art.ToolButtonL * 0.6), Columns = Scroll.Control.Width / Cell;
                    HCPoint Last = Scroll.Control.PointToHost(new HCPoint((65500 % Columns) * Cell + Cell / 2, (65500 / Columns) * Cell + Cell / 2));
                    Click(Form, Last.X, Last.Y);
                });
                Assert.Equal(DialogResult.OK, Result);
                Assert.Equal(65532, Picker.CurrentCharacter);
                // The window beneath takes input again.
                Assert.True(Owner.Enabled);
            }
        });
    }

    /// <summary>
    /// Types a name into Mono's own file dialog and presses its accept button.
    /// </summary>
    static void ChooseFile(WinForms.Form Dialog, string Name)
    {
        Dialog.Controls.OfType<WinForms.ComboBox>().Single(C => C.DropDownStyle == WinForms.ComboBoxStyle.DropDown).Text = Name;
        ((WinForms.Button)Dialog.AcceptButton).PerformClick();
    }

    [Fact]
    public void FileDialogsReturnTheChosenNames()
    {
        string Folder = Path.Combine(Path.GetTempPath(), "PeldeLiaTest" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Folder);
        File.WriteAllText(Path.Combine(Folder, "a.txt"), "a");
        try
        {
            OnUi(() =>
            {
                using (var Host = new HCForm(true, true))
                {
                    var Open = new PeldeLia.OpenFileDialog { InitialDirectory = Folder };
                    Assert.Equal(DialogResult.OK, Modal<WinForms.Form, DialogResult>(() => Open.ShowDialog(Host), F => ChooseFile(F, "a.txt")));
                    Assert.Equal(Path.Combine(Folder, "a.txt"), Open.FileName);
                    var Save = new PeldeLia.SaveFileDialog { InitialDirectory = Folder };
                    Assert.Equal(DialogResult.OK, Modal<WinForms.Form, DialogResult>(() => Save.ShowDialog(Host), F => ChooseFile(F, "b.txt")));
                    Assert.Equal(Path.Combine(Folder, "b.txt"), Save.FileName);
                }
            });
        }
        finally
        {
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// With no printer here only the cancel path can run: the print dialog shows and nothing is
    /// printed.
    /// </summary>
    [Fact]
    public void CancelledPrintDialogPrintsNothing()
    {
        OnUi(() =>
        {
            using (var Host = new HCForm(true, true))
            using (var Document = new HCPrintDocument(Host, "Test", (Sender, Graphics, Margins, Page) => throw new Exception("printed")))
            {
                string Title = null;
                Assert.Equal(DialogResult.Cancel, Modal<WinForms.Form, DialogResult>(() => Document.Print(Host), F =>
                {
                    Title = F.Text;
                    ((WinForms.Button)F.CancelButton).PerformClick();
                }));
                Assert.NotNull(Title);
            }
        });
    }
}
