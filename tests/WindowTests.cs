/*
 * Tests HCForm windows end to end by feeding mouse, key and paint calls through HostForm. HostForm
 * calls the protected WinForms handlers in WinForms' order and then pumps the message queue. Each
 * test builds a form, usually shows it through Open, acts with Drag, ClickAt, ClickOn, Press, Type
 * or Wheel, and reads back bounds, focus, settings, pixels or recorded events. Where the toolkit
 * reads held modifiers through WinForms, Held presses the real key at the X server for a using
 * block. A fresh SoftwareName per test object, and the deletions in Dispose, keep saved placement
 * and theme values from leaking between tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Menus;
using PeldeLia.Utilities;
using Xunit;
using WF = System.Windows.Forms;

/// <summary>
/// Windows driven as a user drives them: input goes in where WinForms hands mouse and key messages
/// to a form, so HCBaseForm's and HCForm's routing runs.
/// </summary>
public class WindowTests : IDisposable
{
    readonly string Name = "PeldeLiaWindows" + Guid.NewGuid().ToString("N");
    /// <summary>
    /// Every form shown through Open, and the dialog in the OK test, is added here, so Dispose
    /// disposes it even when an assertion fails first.
    /// </summary>
    readonly List<HCForm> Forms = new List<HCForm>();

    public WindowTests()
    {
        SoftwareSettings.SoftwareName = Name;
    }

    public void Dispose()
    {
        foreach (HCForm Form in Forms)
            Form.Dispose();
        // The static focus fields are cleared after the forms are gone, so they do not point at a
        // disposed control in the next test.
        Tools.ActiveControl = null;
        Tools.ActivePopupControl = null;
        // Removes both settings files for this test's name, the per-program one and the global
        // one.
        File.Delete(Path.Combine(SystemInformation.AppFolder, "Drarevex Studios", Name + ".xml"));
        File.Delete(Path.Combine(SystemInformation.GlobalAppFolder, "Drarevex Studios", Name + ".xml"));
        if (Directory.Exists(SoftwareSettings.F8()))
            Directory.Delete(SoftwareSettings.F8(), true);
        SoftwareSettings.SoftwareName = null;
    }

    /// <summary>
    /// A host's window. Like the example host it lays out from InnerBounds on resize, which also places
    /// the menu bar and the dialog buttons. Input goes in through the WinForms entry points.
    /// </summary>
    public class HostForm : HCForm
    {
        /// <summary>
        /// Ids handed to OnDialogButton, in order, so a test can see which dialog buttons reached
        /// the host.
        /// </summary>
        public readonly List<string> DialogButtons = new List<string>();

        public HostForm() : base(true, true) { }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            HCRectangle Inner = InnerBounds;
        }

        public override void OnDialogButton(string Id) => DialogButtons.Add(Id);

        /// <summary>
        /// The pointer comes to (X, Y), a button goes down, the pointer moves to (ToX, ToY) and the
        /// button comes up there.
        /// </summary>
        public void Drag(int X, int Y, int ToX, int ToY, WF.MouseButtons Button = WF.MouseButtons.Left)
        {
            // Clicks count 1 on the down and up events and 0 on the moves. DoEvents at the end
            // lets work the handlers queued run before the test checks state.
            OnMouseMove(new WF.MouseEventArgs(WF.MouseButtons.None, 0, X, Y, 0));
            OnMouseDown(new WF.MouseEventArgs(Button, 1, X, Y, 0));
            OnMouseMove(new WF.MouseEventArgs(Button, 0, ToX, ToY, 0));
            OnMouseUp(new WF.MouseEventArgs(Button, 1, ToX, ToY, 0));
            WF.Application.DoEvents();
        }

        /// <summary>
        /// A drag that ends where it starts is a single press and release at (X, Y).
        /// </summary>
        public void ClickAt(int X, int Y, WF.MouseButtons Button = WF.MouseButtons.Left) => Drag(X, Y, X, Y, Button);

        public void ClickOn(HCControl Control)
        {
            // PointToHost turns the control's centre into form coordinates, which is where Drag
            // delivers its mouse events.
            HCPoint Centre = Control.PointToHost(new HCPoint(Control.Width / 2, Control.Height / 2));
            ClickAt(Centre.X, Centre.Y);
        }

        /// <summary>
        /// As WinForms hands a key on: ProcessCmdKey, then key down unless that took it; key up always.
        /// </summary>
        public void Press(WF.Keys Key)
        {
            // The message carries only the key-code bits, with the modifier flags masked off.
            // ProcessCmdKey still receives the full Key, flags included.
            var Message = WF.Message.Create(Handle, 0x100, (IntPtr)(int)(Key & WF.Keys.KeyCode), IntPtr.Zero);
            if (!ProcessCmdKey(ref Message, Key))
                OnKeyDown(new WF.KeyEventArgs(Key));
            OnKeyUp(new WF.KeyEventArgs(Key));
            WF.Application.DoEvents();
        }

        public void Type(string Text)
        {
            // Each character goes to OnKeyPress alone, with no key down or up, so control
            // characters in Text reach the text filters directly.
            foreach (char C in Text)
                OnKeyPress(new WF.KeyPressEventArgs(C));
        }

        /// <summary>
        /// Calls the deactivate handler directly, where a user would switch to another window; the
        /// placement test uses it this way.
        /// </summary>
        public void LoseFocus() => OnDeactivate(EventArgs.Empty);

        /// <summary>
        /// Delta follows the WinForms convention: -120 is one notch downward.
        /// </summary>
        public void Wheel(int X, int Y, int Delta) => OnMouseWheel(new WF.MouseEventArgs(WF.MouseButtons.None, 0, X, Y, Delta));

        public Bitmap Shot()
        {
            // Paints the whole window into an offscreen bitmap through OnPaint, so pixels can be
            // read without a screen capture. The caller must dispose the bitmap.
            var Image = new Bitmap(Width, Height);
            using (Graphics Canvas = Graphics.FromImage(Image))
                OnPaint(new WF.PaintEventArgs(Canvas, new Rectangle(0, 0, Width, Height)));
            return Image;
        }

        public Color PixelAt(int X, int Y)
        {
            // Each call paints a new bitmap, so reading several pixels this way repaints the
            // window each time.
            using (Bitmap Image = Shot())
                return Image.GetPixel(X, Y);
        }
    }

    /// <summary>
    /// A window that keeps its placement: LoadMax in the constructor, as a host writes it.
    /// </summary>
    public class PlacedForm : HostForm
    {
        public PlacedForm()
        {
            // These bounds are the fallback. The tests expect LoadMax to replace them with a
            // placement saved earlier under the same SoftwareName.
            Bounds = new HCRectangle(40, 40, 300, 200);
            LoadMax(false);
        }
    }

    /// <summary>
    /// Holds Shift or Ctrl down at the X server (XTEST), the pointer resting on the form so the key
    /// reaches it, as a user's key does; the toolkit reads held keys back through WinForms.
    /// </summary>
    sealed class Held : IDisposable
    {
        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr Name);
        [DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr Display);
        [DllImport("libX11.so.6")] static extern int XFlush(IntPtr Display);
        [DllImport("libX11.so.6")] static extern byte XKeysymToKeycode(IntPtr Display, IntPtr Keysym);
        [DllImport("libXtst.so.6")] static extern int XTestFakeKeyEvent(IntPtr Display, uint Keycode, bool Press, IntPtr Delay);
        [DllImport("libXtst.so.6")] static extern int XTestFakeMotionEvent(IntPtr Display, int Screen, int X, int Y, IntPtr Delay);

        /// <summary>
        /// One display connection per Held object, opened on the default display and closed in
        /// Dispose.
        /// </summary>
        readonly IntPtr MyDisplay = XOpenDisplay(IntPtr.Zero);
        readonly WF.Keys MyModifier;
        readonly uint MyCode;

        public Held(HCForm Form, WF.Keys Modifier)
        {
            MyModifier = Modifier;
            // Shift gets the first keysym; any other modifier gets the second, which this class
            // uses for Ctrl.
            MyCode = XKeysymToKeycode(MyDisplay, (IntPtr)(Modifier == WF.Keys.Shift ? 0xffe1 : 0xffe3));
            // Moves the pointer to the form's horizontal middle, 20 px above its bottom edge, so
            // the key event reaches this window.
            XTestFakeMotionEvent(MyDisplay, -1, Form.Left + Form.Width / 2, Form.Top + Form.Height - 20, IntPtr.Zero);
            XTestFakeKeyEvent(MyDisplay, MyCode, true, IntPtr.Zero);
            try
            {
                Wait(true);
            }
            catch
            {
                // If the key is never seen as down, Dispose releases it and closes the display
                // before the failure is rethrown. That way a held key cannot outlive the test.
                Dispose();
                throw;
            }
        }

        void Wait(bool Down)
        {
            XFlush(MyDisplay);
            // Polls up to 200 times, 10 ms apart, pumping messages each time: about 2 s for
            // WinForms to report the wanted state. The assertion fails if it never does.
            for (int i = 0; i < 200 && ((WF.Control.ModifierKeys & MyModifier) != 0) != Down; i++)
            {
                Thread.Sleep(10);
                WF.Application.DoEvents();
            }
            Assert.Equal(Down, (WF.Control.ModifierKeys & MyModifier) != 0);
        }

        public void Dispose()
        {
            XTestFakeKeyEvent(MyDisplay, MyCode, false, IntPtr.Zero);
            try
            {
                // The finally block closes the display even when the key is never seen released.
                Wait(false);
            }
            finally
            {
                XCloseDisplay(MyDisplay);
            }
        }
    }

    /// <summary>
    /// Shows the form; unless it places itself, it is placed as a host does once its content is added.
    /// </summary>
    T Open<T>(T Form, bool Place = true) where T : HCForm
    {
        // The form is recorded before it is shown, so Dispose cleans it up even if showing it
        // throws.
        Forms.Add(Form);
        if (Place)
        {
            // Placed where no test's pointer rests, not cascaded after the windows shown before.
            Form.StartPosition = WF.FormStartPosition.Manual;
            Form.Bounds = new HCRectangle(40, 40, 480, 360);
        }
        Form.Show();
        // Lets the messages from showing run before the test sends any input.
        WF.Application.DoEvents();
        return Form;
    }

    internal static HCControl Find(HCControlList List, Func<HCControl, bool> Match)
    {
        for (int i = 0; i < List.Count; i++)
        {
            // Searches depth-first: each control is matched before its children are searched, so
            // the first match in that order wins. An empty list gives null.
            HCControl Found = Match(List[i]) ? List[i] : Find(List[i].Controls, Match);
            if (Found != null)
                return Found;
        }
        return null;
    }

    /// <summary>
    /// Two enabled items, One and Two; choosing one adds its id to Chosen.
    /// </summary>
    static PopupMenu NewMenu(List<string> Chosen)
    {
        var Menu = new PopupMenu();
        Menu.AddItem(new HCMenuItem("One", "One", null, null));
        Menu.AddItem(new HCMenuItem("Two", "Two", null, null));
        Menu.OnSelect += (Sender, Id) => Chosen.Add(Id);
        return Menu;
    }

    /// <summary>
    /// Every test button is 100 by 30 at (X, Y), in its parent's coordinates.
    /// </summary>
    static HCButton NewButton(string Text, int X, int Y) =>
        new HCButton { Text = new LangText(Text), Bounds = new HCRectangle(X, Y, 100, 30) };

    // Job 1
    [Fact]
    public void MovedAndResizedWindowComesBackInTheNextOne()
    {
        // Not placed by Open, so the form keeps the bounds PlacedForm's constructor gives it.
        var Form = Open(new PlacedForm(), false);
        HCPoint Start = Form.Location;
        // A press at (60, 10) dragged to (90, 30) must move the window by 30 across and 20 down.
        Form.Drag(60, 10, 90, 30);
        Assert.Equal(new HCPoint(Start.X + 30, Start.Y + 20), Form.Location);
        // The drag starts 2 px inside the bottom right corner and moves 40 right and 20 down,
        // resizing 300 by 200 to 340 by 220.
        Form.Drag(Form.Width - 2, Form.Height - 2, Form.Width + 38, Form.Height + 18);
        var Placed = new HCRectangle(Start.X + 30, Start.Y + 20, 340, 220);
        Assert.Equal(Placed, Form.Bounds);
        // Once the window has lost focus its placement is expected to be saved, so a new
        // PlacedForm loads it instead of its default.
        Form.LoseFocus();
        Assert.Equal(Placed, Open(new PlacedForm(), false).Bounds);
    }

    // Job 1: the caption's maximise button saves the restored placement first, then maximises to the working area.
    [Fact]
    public void MaximiseButtonSavesPlacementAndUsesTheWorkingArea()
    {
        var Form = Open(new PlacedForm(), false);
        Form.Drag(60, 10, 70, 20);
        HCRectangle Moved = Form.Bounds;
        int Border = SystemInformation.GetFormBorder(false), Button = SystemInformation.FormButtonWidth;
        // Caption buttons sit right to left inside the border, and x is the middle of the second
        // button from the right. With Width 300, Border 4 and Button 40, that gives 300 - 4 - 40 -
        // 20 = 236.
        Form.ClickAt(Form.Width - Border - Button - Button / 2, SystemInformation.TitleHeight / 2);
        Assert.Equal(new HCRectangle(WF.Screen.PrimaryScreen.WorkingArea), Form.MaximizedBounds);
        // The saved placement must be the moved one, not the maximised bounds.
        Assert.Equal(Moved, Open(new PlacedForm(), false).Bounds);
    }

    /// <summary>
    /// Kept out of line so the Form local lives only in this method's frame and nothing in the
    /// caller keeps it reachable.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static WeakReference OpenAndDispose()
    {
        var Form = new HostForm();
        Form.Show();
        WF.Application.DoEvents();
        Form.Dispose();
        WF.Application.DoEvents();
        // Only a weak reference leaves the method, so the form can be collected.
        return new WeakReference(Form);
    }

    // Job 1: a window disposed over the life of the program is let go.
    [Fact]
    public void DisposedWindowIsLetGo()
    {
        WeakReference Disposed = OpenAndDispose();
        GC.Collect();
        // Finalizers run between the two collections, so objects they release are collected by the
        // second one.
        GC.WaitForPendingFinalizers();
        GC.Collect();
        Assert.False(Disposed.IsAlive);
    }

    // Job 2
    [Fact]
    public void ClickReachesTheControlUnderThePointAndTabCyclesFocus()
    {
        var Form = new HostForm();
        // Buttons inside the panel use panel coordinates. Second's centre is therefore at form
        // point (20 + 130 + 50, 60 + 10 + 15) = (200, 85).
        var Panel = new HCControl { Bounds = new HCRectangle(20, 60, 400, 100) };
        HCButton First = NewButton("First", 10, 10), Second = NewButton("Second", 130, 10), Off = NewButton("Off", 250, 10);
        Off.Enabled = false;
        var Clicked = new List<object>();
        foreach (HCButton Button in new[] { First, Second, Off })
        {
            Button.Click += Sender => Clicked.Add(Sender);
            Panel.Controls.Add(Button);
        }
        Form.Controls.Add(Panel);
        Open(Form);
        Form.ClickOn(Second);
        Assert.Equal(new object[] { Second }, Clicked);
        Assert.True(Second.Focused);
        // Off is disabled. Tab from Second is expected to skip it and wrap to First, and Shift+Tab
        // from First to wrap past Off back to Second.
        Form.Press(WF.Keys.Tab);
        Assert.True(First.Focused && !Second.Focused);
        Form.Press(WF.Keys.Shift | WF.Keys.Tab);
        Assert.True(Second.Focused && !First.Focused);
    }

    // Job 2: hiding a control repaints the area it leaves; a control on no window maps rectangles
    // by its own offsets and starts no drag.
    [Fact]
    public void HiddenControlIsRepaintedAwayAndALooseControlNeedsNoWindow()
    {
        var Form = new HostForm();
        HCButton Button = NewButton("Go", 20, 60);
        Form.Controls.Add(Button);
        Open(Form);
        var Repainted = new List<Rectangle>();
        // Records every rectangle the form invalidates from here on. Hiding the button must
        // invalidate an area covering its 100 by 30 rectangle at (20, 60).
        Form.Invalidated += (Sender, E) => Repainted.Add(E.InvalidRect);
        Button.Visible = false;
        Assert.Contains(Repainted, R => R.Contains(new Rectangle(20, 60, 100, 30)));
        var Loose = new HCControl { Bounds = new HCRectangle(10, 20, 30, 40) };
        // With no window, the loose control at (10, 20) maps (5, 6) to (15, 26) and keeps the
        // size.
        Assert.Equal(new HCRectangle(15, 26, 7, 8), Loose.RectangleToScreen(new HCRectangle(5, 6, 7, 8)));
        // Passes if it returns without throwing, though there is no window to start a drag in.
        Loose.DoDragDrop("text", DragDropEffects.Copy, Loose);
    }

    // Jobs 3, 6 and 9: the controls of a closed window leave the toolkit's shared events.
    [Fact]
    public void ClosedWindowsControlsLeaveTheSharedEvents()
    {
        var Form = new HostForm();
        var Controls = new object[] { NewButton("Go", 20, 60), new HCTextBox(), new HCControlHolder() };
        Form.Controls.Add((HCButton)Controls[0]);
        Form.Controls.Add((HCTextBox)Controls[1]);
        Form.Controls.Add((HCControlHolder)Controls[2]);
        // The form is disposed right after being shown with all three controls on it.
        Open(Form).Dispose();
        // Collects the non-public static delegate fields of DrarevexSettings and Art whose names
        // start with On. For field-like events, these fields hold the subscribed handlers.
        foreach (FieldInfo Event in new[] { typeof(DrarevexSettings), typeof(Art) }
            .SelectMany(T => T.GetFields(BindingFlags.NonPublic | BindingFlags.Static))
            .Where(F => F.Name.StartsWith("On") && F.FieldType.IsSubclassOf(typeof(Delegate))))
        {
            var Handlers = (Delegate)Event.GetValue(null);
            // A null field has no subscribers; otherwise no handler may target one of the three
            // controls.
            if (Handlers != null)
                Assert.DoesNotContain(Handlers.GetInvocationList(), H => Controls.Contains(H.Target));
        }
    }

    // Job 5
    [Fact]
    public void SearchBoxReportsTheQueryAndStepsThroughHitsWrapping()
    {
        var Form = new HostForm();
        Form.ToolBar.AddSearch(true);
        var Queries = new List<string>();
        var Shown = new List<int>();
        // The host answers a query with its hit count: 3 for cat, none for anything else. Shown
        // records the index of each hit the toolbar asks the host to show, counting from 1.
        Form.ToolBar.OnSearch += (Sender, Query) => { Queries.Add(Query); return Query == "cat" ? 3 : 0; };
        Form.ToolBar.OnShowSearch += (Sender, Index) => Shown.Add(Index);
        Form.ToolBar.Add(CommonMenus.Save, "~File");
        Form.ToolBar.Add(CommonMenus.Undo, "~Edit");
        Form.ToolBar.AddHelp(true, false, false, false, false);
        Form.Bounds = new HCRectangle(40, 40, 800, 600);
        Open(Form, false);
        // Menus too wide for the title row of an 800 px window sit in a row below the title.
        Assert.False(Form.IsMenuTitle);
        Assert.True(Form.ToolBar.GetSearchBounds().Y >= SystemInformation.TitleHeight);
        // The search box is the first text box found depth-first among the form's controls.
        HCControl Box = Find(Form.Controls, C => C is HCTextBox);
        Form.ClickOn(Box);
        Form.Type("cat");
        Form.Press(WF.Keys.Return);
        // The step buttons are found by their arrow symbols: Right for next, Left for previous.
        HCControl Next = Find(Form.Controls, C => C is HCButton B && B.Symbol == Symbols.Right);
        HCControl Previous = Find(Form.Controls, C => C is HCButton B && B.Symbol == Symbols.Left);
        // With 3 hits, Return showed 1. Next, Next, Next then show 2, 3 and wrap to 1, and
        // Previous wraps back to 3.
        Form.ClickOn(Next);
        Form.ClickOn(Next);
        Form.ClickOn(Next);
        Form.ClickOn(Previous);
        // Enter on the same query steps on instead of asking again.
        Form.ClickOn(Box);
        // Return on the unchanged query steps on from 3 and wraps to 1, without a second cat in
        // Queries.
        Form.Press(WF.Keys.Return);
        Assert.Equal(new[] { "cat" }, Queries);
        Assert.Equal(new[] { 1, 2, 3, 1, 3, 1 }, Shown);
        // A query without hits shows nothing and leaves nothing to step through.
        Form.ToolBar.Search("dog");
        Form.ClickOn(Next);
        Assert.Equal(new[] { "cat", "dog" }, Queries);
        Assert.Equal(6, Shown.Count);
    }

    // Job 6
    [Fact]
    public void TextBoxTypesSelectsCopiesPastesUndoesAndFilters()
    {
        var Form = new HostForm();
        var Box = new HCTextBox { Bounds = new HCRectangle(20, 60, 300, 30) };
        // KeyboardType Number filters typed characters, which is checked below by typing 4a2.
        var Number = new HCTextBox { Bounds = new HCRectangle(20, 110, 300, 30), KeyboardType = KeyboardTypes.Number };
        // Job 7: code coloured when the parse type comes before the text and when it comes after.
        var Early = new HCTextBox { Bounds = new HCRectangle(20, 160, 300, 30), ParseType = TextBoxParseTypes.Script, Text = "var s = 'x';" };
        var Late = new HCTextBox { Bounds = new HCRectangle(20, 200, 300, 30), Text = "var s = 'x';" };
        Form.Controls.Add(Box);
        Form.Controls.Add(Number);
        Form.Controls.Add(Early);
        Form.Controls.Add(Late);
        Open(Form);
        // Setting the parse type after the text must colour Late exactly as Early. Their 300 by 30
        // areas, 40 rows apart, are compared pixel by pixel.
        Late.ParseType = TextBoxParseTypes.Script;
        using (Bitmap Image = Form.Shot())
            for (int X = 20; X < 320; X++)
                for (int Y = 0; Y < 30; Y++)
                    Assert.Equal(Image.GetPixel(X, 160 + Y), Image.GetPixel(X, 200 + Y));
        Form.ClickOn(Box);
        Form.Type("hello");
        // Held keeps Shift down so WinForms reports it while both presses run. Each Shift+Left
        // extends the selection one character back from the end of hello, giving lo.
        using (new Held(Form, WF.Keys.Shift))
        {
            Form.Press(WF.Keys.Shift | WF.Keys.Left);
            Form.Press(WF.Keys.Shift | WF.Keys.Left);
        }
        Assert.Equal("lo", Box.SelectedText);
        using (new Held(Form, WF.Keys.Control))
            Form.Press(WF.Keys.Control | WF.Keys.C);
        // End moves the caret after hello, where the paste adds lo.
        Form.Press(WF.Keys.End);
        using (new Held(Form, WF.Keys.Control))
            Form.Press(WF.Keys.Control | WF.Keys.V);
        Assert.Equal("hellolo", Box.Text);
        using (new Held(Form, WF.Keys.Control))
        {
            // Undo takes back the paste and Redo restores it, with Ctrl held for both.
            Form.Press(WF.Keys.Control | WF.Keys.Z);
            Assert.Equal("hello", Box.Text);
            Form.Press(WF.Keys.Control | WF.Keys.Y);
        }
        Assert.Equal("hellolo", Box.Text);
        // Only ! is expected to be added; the final text shows the two control characters after it
        // are dropped.
        Form.Type("!\u001b\u0005");
        Box.SelectAll();
        // Delete with everything selected empties the box, and Undo brings back hellolo!.
        Form.Press(WF.Keys.Delete);
        using (new Held(Form, WF.Keys.Control))
            Form.Press(WF.Keys.Control | WF.Keys.Z);
        Assert.Equal("hellolo!", Box.Text);
        // The clear button empties the box as one step that Undo takes back.
        Box.AllowClear = true;
        // x = Width - PropertyMediumHeight / 2 is the middle of a PropertyMediumHeight-wide strip
        // at the box's right edge, where the clear button is expected.
        int Size = Art.PropertyMediumHeight / 2;
        HCPoint Clear = Box.PointToHost(new HCPoint(Box.Width - Size, Box.Height / 2));
        Form.ClickAt(Clear.X, Clear.Y);
        Assert.Equal("", Box.Text);
        // Undo is called directly; because the clear is one step, a single Undo restores the text.
        Box.Undo();
        Assert.Equal("hellolo!", Box.Text);
        Form.ClickOn(Number);
        Form.Type("4a2");
        Assert.Equal("42", Number.Text);
        // The box is emptied from code, then switched to the e-mail type. Letters, dots and @ in
        // the address must all be kept.
        Number.Text = "";
        Number.KeyboardType = KeyboardTypes.EMail;
        Form.Type("ann.lee@mail.com");
        Assert.Equal("ann.lee@mail.com", Number.Text);
    }

    // Job 9
    [Fact]
    public void ButtonClicksOnReleaseInsideAndOnReturnAndHoldButtonToggles()
    {
        var Form = new HostForm();
        HCButton Button = NewButton("Go", 20, 60), Hold = NewButton("Hold", 140, 60);
        Hold.Hold = true;
        int Clicks = 0, HoldClicks = 0;
        Button.Click += Sender => Clicks++;
        Hold.Click += Sender => HoldClicks++;
        Form.Controls.Add(Button);
        Form.Controls.Add(Hold);
        Open(Form);
        // Pressed inside the button at (70, 75) and released far outside at (300, 250), so no
        // click is expected.
        Form.Drag(70, 75, 300, 250);
        Assert.Equal(0, Clicks);
        Form.ClickOn(Button);
        Assert.Equal(1, Clicks);
        // The button keeps the focus from the click, so Return is expected to click it again.
        Form.Press(WF.Keys.Return);
        Assert.Equal(2, Clicks);
        // Each click on a hold button flips HoldValue and raises Click, so two clicks leave it off
        // with HoldClicks at 2.
        Form.ClickOn(Hold);
        Assert.True(Hold.HoldValue);
        Form.ClickOn(Hold);
        Assert.False(Hold.HoldValue);
        Assert.Equal(2, HoldClicks);
        // Return toggles it too, and toggled off it is drawn released again.
        Color Released = Form.PixelAt(145, 65);
        // Hold has the focus after being clicked, so Return goes to it.
        Form.Press(WF.Keys.Return);
        Assert.True(Hold.HoldValue);
        Form.Press(WF.Keys.Return);
        Assert.False(Hold.HoldValue);
        Assert.Equal(Released, Form.PixelAt(145, 65));
    }

    // Job 10
    [Fact]
    public void ChosenPopupItemRaisesOnSelectAndClosesThePopup()
    {
        var Form = Open(new HostForm());
        var Chosen = new List<string>();
        PopupMenu Menu = NewMenu(Chosen);
        Form.ShowPopup(Menu, new HCRectangle(), new HCPoint(40, 60));
        Assert.True(Form.HasPopups);
        HCControl List = Find(Menu.Controls, C => C is HCMenuList);
        // 20 px in from the list's left and half way down the second row, since 3/2 of the row
        // height falls in the row of Two.
        HCPoint Row = List.PointToHost(new HCPoint(20, Art.MenuItemHeight * 3 / 2));
        Form.ClickAt(Row.X, Row.Y);
        Assert.Equal(new[] { "Two" }, Chosen);
        Assert.False(Form.HasPopups);
    }

    // Job 10: the keyboard chooses too; a click elsewhere and Escape close without choosing.
    [Fact]
    public void PopupChoosesByKeysAndClosesOnOutsideClickOrEscape()
    {
        var Form = Open(new HostForm());
        var Chosen = new List<string>();
        PopupMenu Menu = NewMenu(Chosen);
        Form.ShowPopup(Menu, new HCRectangle(), new HCPoint(40, 60));
        // Nothing is chosen when the popup opens, so the first Down chooses One and the second
        // chooses Two.
        Form.Press(WF.Keys.Down);
        Form.Press(WF.Keys.Down);
        Form.Press(WF.Keys.Return);
        Assert.Equal(new[] { "Two" }, Chosen);
        Assert.False(Form.HasPopups);
        Form.ShowPopup(Menu, new HCRectangle(), new HCPoint(40, 60));
        // (400, 300) is inside the 480 by 360 form but far from the popup's corner at (40, 60).
        Form.ClickAt(400, 300);
        Assert.False(Form.HasPopups);
        Form.ShowPopup(Menu, new HCRectangle(), new HCPoint(40, 60));
        Form.Press(WF.Keys.Escape);
        Assert.False(Form.HasPopups);
        // Only the keyboard choice was recorded; closing by a click or by Escape selected nothing.
        Assert.Single(Chosen);
    }

    /// <summary>A host's popup list whose rows wrap, so it grows as it narrows.</summary>
    class WrappingList : HCControl, IPopupControlList
    {
        /// <summary>
        /// Adding and removing handlers does nothing, so these events never fire; the test uses
        /// only GetPreferredHeight.
        /// </summary>
        public event VObject OnSelectionChanged { add { } remove { } }
        public event VString OnSelect { add { } remove { } }
        public HCRectangle GetSelectionBox() => new HCRectangle();
        /// <summary>
        /// Height is 20000 divided by width: 200 at 100 px wide, 250 at 80. A scroll bar that takes
        /// width therefore makes the list taller.
        /// </summary>
        public int GetPreferredHeight(int Width) => 20000 / Width;
    }

    // Job 10: a popup that shows only a plain control still lets the wheel through; a popup list
    // that grows beside its scroll bar scrolls to its last row.
    [Fact]
    public void WheelReachesTheWindowWhilePopupsScroll()
    {
        var Form = Open(new HostForm());
        // A 200 px tall view over a 1000 px tall control, so it has room to scroll.
        var Scroll = new ScrollControl { Bounds = new HCRectangle(260, 120, 200, 200), Control = new HCControl { Size = new HCSize(150, 1000) } };
        Form.Controls.Add(Scroll);
        // This popup shows a plain HCControl, not a list, and must stay open while the wheel
        // reaches the window beneath it.
        var Popup = new HCPopup { Control = new HCControl() };
        Form.ShowPopup(Popup, new HCRectangle(), new HCPoint(40, 60));
        HCPoint Middle = Scroll.PointToHost(new HCPoint(50, 50));
        // One notch down on the scroll control is expected to scroll it by 50 and leave the popup
        // open.
        Form.Wheel(Middle.X, Middle.Y, -120);
        Assert.Equal(50, Scroll.VerticalValue);
        Assert.True(Form.HasPopups);

        var Holder = new HCPopupControlHolder { Bounds = new HCRectangle(0, 0, 100, 100) };
        var List = new WrappingList();
        Holder.Control = List;
        // The holder is expected to add a ScrollPlus beside the list, since the list wants more
        // than the holder's 100 px height.
        var Bar = (ScrollPlus)Find(Holder.Controls, C => C is ScrollPlus);
        // Scrolled to the end, the list's bottom must meet the holder's bottom edge, so its last
        // row is in view even after it narrowed beside the bar and grew.
        Bar.Value = Bar.Maximum;
        Assert.Equal(Holder.Height, List.Bottom);
    }

    // Job 13
    [Fact]
    public void OkButtonEndsTheDialogWithOkAndExportGoesToTheHost()
    {
        var Form = new HostForm();
        // Added by hand because ShowDialog shows this form instead of Open.
        Forms.Add(Form);
        Form.AddDialogButton(DialogButtonTypes.AutoOK);
        Form.AddDefaultDialogButton(DialogButtonTypes.Export);
        var Export = (HCButton)Find(Form.Controls, C => C is HCButton B && B.Id == "Export");
        var Ok = (HCButton)Find(Form.Controls, C => C is HCButton B && B.Id == "AutoOK");
        bool OpenAfterExport = false, ClosedByOk = false;
        // The clicks run in Shown because ShowDialog does not return until the dialog ends.
        Form.Shown += (Sender, E) =>
        {
            Form.ClickOn(Export);
            // While an export runs its button takes no clicks.
            Form.SetDialogExportState(true);
            Form.ClickOn(Export);
            Form.SetDialogExportState(false);
            OpenAfterExport = Form.Visible;
            Form.ClickOn(Ok);
            ClosedByOk = !Form.Visible;
            // Should OK not close it, the dialog still ends here and the checks below fail.
            Form.Hide();
        };
        Form.SetInnerSize(new HCSize(320, 200));
        Assert.Equal(DialogResult.OK, Form.ShowDialog());
        // Only the first export click reached the host. The click made during
        // SetDialogExportState(true) was dropped, and OK is not handed to OnDialogButton.
        Assert.Equal(new[] { "Export" }, Form.DialogButtons);
        Assert.True(OpenAfterExport && ClosedByOk);
    }

    // Job 16
    [Fact]
    public void ThemeSwitchIsAnnouncedRepaintsInOtherColoursAndLoadsFromSettings()
    {
        var Form = Open(new HostForm());
        int Changes = 0;
        // Counts OnInterfaceChanged events; the handler is removed in finally so later theme
        // changes do not count into this closure.
        VEmpty Count = () => Changes++;
        // The theme in use before the test, restored in finally.
        Interfaces Theme = ArtColors.Interface;
        ArtColors.OnInterfaceChanged += Count;
        try
        {
            // Load reads the theme from the Interface setting under the current SoftwareName.
            SoftwareSettings.SetString("Interface", "Light");
            ArtColors.Load();
            Assert.Equal(Interfaces.Light, ArtColors.Interface);
            // Reset so only the switch below is counted, not anything Load raised.
            Changes = 0;
            Color Light = Form.PixelAt(Form.Width / 2, Form.Height / 2);
            HCColor LightText = ArtColors.GetText(false, false, false);
            // One assignment must raise exactly one change, alter both the text colour and the
            // painted window centre, and write Dark to settings.
            ArtColors.Interface = Interfaces.Dark;
            Assert.Equal(1, Changes);
            Assert.NotEqual(LightText, ArtColors.GetText(false, false, false));
            Assert.NotEqual(Light, Form.PixelAt(Form.Width / 2, Form.Height / 2));
            Assert.Equal("Dark", SoftwareSettings.GetString("Interface", ""));
            // The test expects Dark after loading with no Interface setting, even after a switch
            // by name to Light just before.
            ArtColors.SetInterfaceFromName("Light");
            SoftwareSettings.SetString("Interface", null);
            ArtColors.Load();
            Assert.Equal(Interfaces.Dark, ArtColors.Interface);
        }
        finally
        {
            ArtColors.OnInterfaceChanged -= Count;
            ArtColors.Interface = Theme;
        }
    }

    // Job 16: the toolbar icon style picked from the menu bar's own menu (right click) is kept in settings.
    [Fact]
    public void ToolbarIconStylePickedOnTheMenuBarIsKept()
    {
        var Form = new HostForm();
        Form.ToolBar.Add(CommonMenus.Quit, "~File");
        Open(Form);
        var Bar = (MenuBar)Find(Form.Controls, C => C is MenuBar);
        HCControl File = Find(Bar.Controls, C => C is HCMenuButton);
        // 5 px right of the File button's right edge and 5 px below its top is free menu bar,
        // where a right click opens the bar's own menu.
        HCPoint Free = Bar.PointToHost(new HCPoint(File.Right + 5, File.Top + 5));
        Form.ClickAt(Free.X, Free.Y, WF.MouseButtons.Right);
        // The popup's list takes the focus.
        HCPoint Third = Tools.ActivePopupControl.PointToHost(new HCPoint(20, Art.MenuItemHeight * 5 / 2));
        Interfaces Theme = ArtColors.Interface;
        try
        {
            Form.ClickAt(Third.X, Third.Y);
            // The third entry is expected to select IconsSmallNoText and store it in settings.
            Assert.Equal(ToolbarIcons.IconsSmallNoText, ArtColors.ToolbarIcons);
            // Changing the value in memory and then loading must bring back the stored choice.
            ArtColors.ToolbarIcons = ToolbarIcons.IconsBigText;
            ArtColors.Load();
            Assert.Equal(ToolbarIcons.IconsSmallNoText, ArtColors.ToolbarIcons);
        }
        finally
        {
            // Reset to IconsBigText, and the theme to what it was, so later tests start from these
            // values.
            ArtColors.ToolbarIcons = ToolbarIcons.IconsBigText;
            ArtColors.Interface = Theme;
        }
    }
}
