/*
 * Shows a flat button whose popup menu opens just below it, at (0, Height-1) on the host form.
 * Mouse and Return-key handlers set the hover and pressed flags and invalidate, so OnRender
 * redraws with the new state. Releasing the mouse inside the button, or releasing Return, opens
 * MyMenu. A static language-change handler refreshes both texts and repaints, and Dispose removes
 * that handler.
 */
namespace PeldeLia.Menus {
    using PeldeLia;
    using PeldeLia.Utilities;
    using PeldeLia.Languages;

    public class HCMenuButton : HCControl {

        private LangText MyText;
        private LangText MyHelp;
        private bool MyPressed;
        private string MyId;
        private bool MyOver;
        /// <summary>
        /// Created once with the button and exposed read-only through Menu, so callers add items to
        /// this instance rather than replacing it.
        /// </summary>
        private PopupMenu MyMenu = new PopupMenu();

        public HCMenuButton() {
            this.IsSolid = true;
            this.Cursor = HCCursor.Hand;
            // Subscribes to a static event until the button is disposed with its form.
            DrarevexSettings.OnLanguageChanged += DrarevexSettings_OnLanguageChanged;
        }
        /// <summary>
        /// Removing the handler before disposing stops the static event from holding this button
        /// and calling Refresh on its texts later.
        /// </summary>
        public override void Dispose() {
            DrarevexSettings.OnLanguageChanged -= DrarevexSettings_OnLanguageChanged;
            base.Dispose();
        }
        public override bool OnDoubleClick() {
            return true;
        }
        public PopupMenu Menu {
            get { return MyMenu; }
        }
        /// <summary>
        /// Both Text and Help must be assigned before a language change fires, because this handler
        /// calls Refresh on each of them.
        /// </summary>
        private void DrarevexSettings_OnLanguageChanged() {
            MyText.Refresh();
            MyHelp.Refresh();
            this.Invalidate();
        }
        public LangText Text {
            get { return MyText; }
            set {
                if (value != MyText) {
                    MyText = value;
                }
            }
        }
        /// <summary>
        /// A tooltip is created only for non-empty help, so assigning empty help leaves any earlier
        /// tooltip in place.
        /// </summary>
        public LangText Help {
            get { return MyHelp; }
            set {
                if (value != MyHelp) {
                    MyHelp = value;
                    if (!MyHelp.IsEmpty) {
                        this.Tip = new HCTooltip(value);
                    }
                }
            }
        }
        public string Id {
            get { return MyId; }
            set { MyId = value; }
        }
        public override void OnMouseEnter() {
            MyOver = true;
            this.Invalidate();
        }
        public override void OnMouseLeave() {
            MyOver = false;
            this.Invalidate();
        }
        public override void OnMouseDown(HCMouseEvent e) {
            this.Pressed = true;
            this.Invalidate();
        }
        /// <summary>
        /// Rendering is off while the pressed state clears and the popup opens. The menu opens only
        /// if the release point lies inside the button's bounds, so dragging off before releasing
        /// cancels it.
        /// </summary>
        public override void OnMouseUp(HCMouseEvent e) {
            this.Pressed = false;
            this.Rendering = false;
            this.Invalidate();
            if (new HCRectangle(0, 0, this.Width, this.Height).Contains(e.Location)) {
                this.Controls.HostForm.ShowPopup(MyMenu, this, new HCPoint(0, this.Height-1));
            }
            this.Rendering = true;
        }
        /// <summary>
        /// Unlike the mouse and key paths, this closes any open popups first and then opens this
        /// menu at the same anchor.
        /// </summary>
        public void ShowMenu() {
            this.Controls.HostForm.HidePopups();
            this.Controls.HostForm.ShowPopup(MyMenu, this, new HCPoint(0, this.Height-1));
        }
        private bool Pressed {
            get { return MyPressed; }
            set { MyPressed = value; }
        }
        public override void OnKeyDown(HCKeyEvent e) {
            if (e.Key.IsReturn) {
                this.Pressed = true;
                this.Invalidate();
            }
            base.OnKeyDown(e);
        }
        public override void OnKeyUp(HCKeyEvent e) {
            if (e.Key.IsReturn) {
                this.Pressed = false;
                this.Invalidate();
                // A key release has no pointer location, so the menu opens without the bounds test
                // used in OnMouseUp.
                this.Controls.HostForm.ShowPopup(this.Menu, this, new HCPoint(0, this.Height-1));
            }
            base.OnKeyUp(e);
        }
        /// <summary>
        /// With m at 0, the text rectangle equals AR: for Width 80 and Height 24 both are
        /// (0,0,79,23). A pressed state wins over hover, and a disabled button gets no background,
        /// only text drawn with the disabled brush.
        /// </summary>
        public override void OnRender(HCEvent e) {
            HCRectangle AR = new HCRectangle(0, 0, this.Width-1, this.Height-1);
            HCRectangle SR = default(HCRectangle);
            int m = 0;
            HCRectangle TR = new HCRectangle(m, m, AR.Width - m - m, AR.Height - m - m);
            SR = new HCRectangle(TR.Left, TR.Top, TR.Width, TR.Height);
            if (this.Enabled) {
                if (Pressed) {
                    Art.DrawButton(e.Graphics, AR, PushButtonState.Pressed);
                } else if (MyOver) {
                    Art.DrawButton(e.Graphics, AR, PushButtonState.ControlOver);
                } else {
                    e.Graphics.FillFlatRectangle(ArtColors.GetDialogBrush(this.FindForm()), AR);
                }
            }
            if (!this.Text.IsEmpty) {
                Art.DrawTextInCenter(e.Graphics, this.Text, Art.TextHeight * 0.9f, ArtColors.GetControlTextBrush(MyOver, this.Focused, Pressed, !this.Enabled), SR);
            }
        }
    }
}
