/*
 * Adapts a WinForms Control to the toolkit. Each mouse, key and paint event is wrapped in the
 * toolkit's event type and passed to an empty virtual OnBase* hook that subclasses override. The
 * overrides do not call the base On* methods, so the Control's own MouseMove, Paint and key events
 * are not raised. Cursor, CreateGraphics, Invalidate and PointToScreen take the toolkit's types
 * and convert them at the boundary.
 */
using System.Windows.Forms;
using PeldeLia.Menus;

namespace PeldeLia
{
    /// <summary>
    /// The Control twin of HCBaseForm: WinForms events go to the same OnBase* hooks, and Cursor,
    /// CreateGraphics and Invalidate take the toolkit's types.
    /// </summary>
    public class BaseControl : Control
    {
        HCCursor MyCursor;

        public new HCCursor Cursor
        {
            get { return MyCursor; }
            set
            {
                // The WinForms cursor is converted and set only when the value changes.
                if (MyCursor != value)
                {
                    MyCursor = value;
                    base.Cursor = HCConvert.GetCursor(value);
                }
            }
        }

        public new HCGraphics CreateGraphics()
        {
            return new HCGraphics(base.CreateGraphics());
        }

        public void Invalidate(HCRectangle Box)
        {
            base.Invalidate(Box.ToWinRectangle());
        }

        public HCPoint PointToScreen(HCPoint P)
        {
            return new HCPoint(base.PointToScreen(P.ToWinPoint()));
        }

        protected override bool ProcessCmdKey(ref Message msg, System.Windows.Forms.Keys keyData)
        {
            // Returning true consumes the key, so the base handler never sees it.
            if (OnBaseCmdKeyPressed(ShortcutKey.Parse((Keys)keyData)))
            {
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected virtual bool OnBaseCmdKeyPressed(ShortcutKey keyData)
        {
            return false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            OnBaseMouseMove(new HCMouseEvent(e));
        }

        protected virtual void OnBaseMouseMove(HCMouseEvent e)
        {
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            OnBaseMouseDown(new HCMouseEvent(e));
        }

        protected virtual void OnBaseMouseDown(HCMouseEvent e)
        {
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            OnBaseMouseUp(new HCMouseEvent(e));
        }

        protected virtual void OnBaseMouseUp(HCMouseEvent e)
        {
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            OnBaseMouseWheel(new HCMouseEvent(e));
        }

        protected virtual void OnBaseMouseWheel(HCMouseEvent e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // A paint whose clip area is empty in either direction is skipped, so hooks never draw
            // into nothing.
            if (e.ClipRectangle.Width > 0 && e.ClipRectangle.Height > 0)
            {
                OnBasePaint(new HCEvent(e));
            }
        }

        protected virtual void OnBasePaint(HCEvent RE)
        {
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            OnBaseKeyDown(new HCKeyEvent(e));
        }

        protected virtual void OnBaseKeyDown(HCKeyEvent e)
        {
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            OnBaseKeyUp(new HCKeyEvent(e));
        }

        protected virtual void OnBaseKeyUp(HCKeyEvent e)
        {
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // A key press carries only its character, not a key code.
            OnBaseKeyPress(new HCKeyEvent(e.KeyChar));
        }

        protected virtual void OnBaseKeyPress(HCKeyEvent e)
        {
        }
    }
}
