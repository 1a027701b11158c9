namespace PeldeLia.Utilities
{
    /// <summary>
    /// Whether Shift, Ctrl or Alt is held, as WinForms reads it (Control.ModifierKeys). Other keys,
    /// the Windows keys too, cannot be read that way and count as up.
    /// </summary>
    public static class KeyboardInfo
    {
        static System.Windows.Forms.Keys MyCleared;

        static KeyboardInfo()
        {
            System.Windows.Forms.Application.AddMessageFilter(new KeyWatch());
        }

        public static bool IsPressed(Keys Key)
        {
            System.Windows.Forms.Keys Held = System.Windows.Forms.Control.ModifierKeys;
            MyCleared &= Held;
            System.Windows.Forms.Keys Modifier = Key == Keys.ShiftKey ? System.Windows.Forms.Keys.Shift
                : Key == Keys.ControlKey ? System.Windows.Forms.Keys.Control
                : Key == Keys.Menu ? System.Windows.Forms.Keys.Alt : System.Windows.Forms.Keys.None;
            return (Held & ~MyCleared & Modifier) != 0;
        }

        /// <summary>
        /// Keys held now count as up until they are seen released or the next key message arrives,
        /// so a key held while switching windows does not stay pressed.
        /// </summary>
        public static void Clear()
        {
            MyCleared = System.Windows.Forms.Control.ModifierKeys;
        }

        class KeyWatch : System.Windows.Forms.IMessageFilter
        {
            public bool PreFilterMessage(ref System.Windows.Forms.Message m)
            {
                // WM_KEYDOWN to WM_SYSKEYUP
                if (m.Msg >= 0x100 && m.Msg <= 0x105) MyCleared = System.Windows.Forms.Keys.None;
                return false;
            }
        }
    }
}
