/*
 * Injects real X11 key events through the XTest extension into WinForms windows. The tests check
 * focus inside an HCControlHolder, the key state KeyboardInfo reports, and where a native control
 * goes when it is added to an HCForm. Every key event goes through one display connection, shared
 * by the whole class, so the events take the same path as a physical keyboard's.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using PeldeLia;
using PeldeLia.Utilities;
using Xunit;

public class HolderTests
{
    [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr Name);
    [DllImport("libX11.so.6")] static extern int XKeysymToKeycode(IntPtr Display, IntPtr Keysym);
    [DllImport("libX11.so.6")] static extern int XSetInputFocus(IntPtr Display, IntPtr Window, int RevertTo, IntPtr Time);
    [DllImport("libX11.so.6")] static extern int XFlush(IntPtr Display);
    [DllImport("libXtst.so.6")] static extern int XTestFakeKeyEvent(IntPtr Display, int Keycode, bool Press, IntPtr Delay);

    const int Shift = 0xffe1, Left = 0xff51;
    /// <summary>
    /// Opened with the default display from the environment; every X call in the class uses this
    /// connection.
    /// </summary>
    static readonly IntPtr Display = XOpenDisplay(IntPtr.Zero);

    /// <summary>Presses (keysym) or releases (-keysym) a key on the X server, as a keyboard does.</summary>
    static void Key(int Keysym)
    {
        // The sign chooses press or release and the absolute value is the keysym, so -'a' releases
        // the key for keysym 97. The keysym is mapped to the server's keycode, the flush sends the
        // event at once, and the sleep gives the form time to receive it.
        XTestFakeKeyEvent(Display, XKeysymToKeycode(Display, (IntPtr)Math.Abs(Keysym)), Keysym > 0, IntPtr.Zero);
        XFlush(Display);
        Thread.Sleep(100);
    }

    static void Pump()
    {
        // Ten rounds of DoEvents with 20 ms pauses, about 200 ms, so queued events reach the form.
        for (int i = 0; i < 10; i++) { Application.DoEvents(); Thread.Sleep(20); }
    }

    /// <summary>
    /// Runs F in a real message loop (Mono's DoEvents skips ProcessCmdKey), gives it the keyboard,
    /// types Keysyms from another thread and closes it.
    /// </summary>
    static void RunTyping(Form F, Action OnShown, params int[] Keysyms)
    {
        F.Shown += (s, e) =>
        {
            OnShown();
            // The window gets the X focus in Shown, after OnShown has set the control focus inside
            // the form.
            XSetInputFocus(Display, F.Handle, 2, IntPtr.Zero);
            // Typing runs on another thread because Application.Run blocks this one. Even if
            // typing throws, the form is closed through BeginInvoke on its own thread, which ends
            // Application.Run.
            new Thread(() =>
            {
                try { foreach (int K in Keysyms) Key(K); }
                finally { F.BeginInvoke(new Action(F.Close)); }
            }).Start();
        };
        Application.Run(F);
    }

    [Fact]
    public void KeysTypedIntoAHolderReachItsTextBoxAndShiftLeftSelects()
    {
        var Holder = new HCControlHolder { Bounds = new System.Drawing.Rectangle(0, 0, 300, 60) };
        var Box = new HCTextBox { Bounds = new HCRectangle(10, 10, 200, 30) };
        Holder.Controls.Add(Box);
        var F = new Form();
        F.Controls.Add(Holder);
        // Holder is focused before Box so that focus passes into the holder. The keys type a and
        // then b, and Shift+Left moves back one character with a selection, so only b ends up
        // selected.
        RunTyping(F, () => { Holder.Focus(); Box.Focus(); }, 'a', -'a', 'b', -'b', Shift, Left, -Left, -Shift);
        Assert.Equal("ab", Box.Text);
        Assert.Equal("b", Box.SelectedText);
        // Clears the toolkit's active control so it no longer refers to this test's box after the
        // form is disposed.
        Tools.ActiveControl = null;
        F.Dispose();
    }

    [Fact]
    public void KeyboardInfoSeesShiftWhileHeldButNotAfterClearUntilPressedAgain()
    {
        using (var F = new Form())
        {
            F.Show();
            Pump();
            XSetInputFocus(Display, F.Handle, 2, IntPtr.Zero);
            Key(Shift);
            try
            {
                Pump();
                Assert.True(KeyboardInfo.IsPressed(PeldeLia.Keys.ShiftKey));
                // After Clear, Shift reads as up although it is still held down. Only a fresh
                // release and press makes it read as pressed again.
                KeyboardInfo.Clear();
                Assert.False(KeyboardInfo.IsPressed(PeldeLia.Keys.ShiftKey));
                Key(-Shift);
                Key(Shift);
                Pump();
                Assert.True(KeyboardInfo.IsPressed(PeldeLia.Keys.ShiftKey));
            }
            finally { Key(-Shift); Pump(); }
        }
    }

    [Fact]
    public void ANativeControlAddedToAnHCFormGoesIntoItsWinFormsControls()
    {
        using (var F = new HCForm(true, true))
        {
            // Adding the control through the HCForm's Controls must set its WinForms Parent to the
            // form, and removing it must clear that Parent.
            var Native = new BaseControl();
            F.Controls.Add(Native);
            Assert.Same(F, Native.Parent);
            F.Controls.Remove(Native);
            Assert.Null(Native.Parent);
        }
    }
}
