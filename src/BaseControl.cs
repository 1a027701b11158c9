// PLACEHOLDER: to be written for real.
namespace PeldeLia
{
    public class BaseControl : System.Windows.Forms.Control
    {
        // overridden at HCControlHolder.cs:101
        protected virtual void OnBaseMouseDown(HCMouseEvent e) { }
        // overridden at HCControlHolder.cs:107
        protected virtual void OnBaseMouseUp(HCMouseEvent e) { }
        // overridden at HCControlHolder.cs:126
        protected virtual void OnBaseMouseMove(HCMouseEvent e) { }
        // overridden at HCControlHolder.cs:197
        protected virtual void OnBaseMouseWheel(HCMouseEvent e) { }
        // overridden at HCControlHolder.cs:432
        protected virtual void OnBaseKeyDown(HCKeyEvent e) { }
        // overridden at HCControlHolder.cs:443
        protected virtual void OnBaseKeyUp(HCKeyEvent e) { }
        // overridden at HCControlHolder.cs:447
        protected virtual void OnBaseKeyPress(HCKeyEvent e) { }
        // overridden at HCControlHolder.cs:452
        protected virtual bool OnBaseCmdKeyPressed(PeldeLia.Menus.ShortcutKey keyData) { throw null; }
        // overridden at HCControlHolder.cs:683
        protected virtual void OnBasePaint(HCEvent RE) { }
        // Uses: HCControlHolder.cs:77, HCControlHolder.cs:162, HCControlHolder.cs:165 … (5 sites in 1 file)  (assigned HCCursor values; hides Control.Cursor)
        public new HCCursor Cursor { get { throw null; } set { } }
        // Uses: HCControlHolder.cs:302  (result assigned to HCGraphics)
        public new HCGraphics CreateGraphics() { throw null; }
        // Uses: HCControlHolder.cs:59, HCControlHolder.cs:560, HCControlHolder.cs:576 … (5 sites in 1 file)
        public void Invalidate(HCRectangle Box) { throw null; }
    }
}
