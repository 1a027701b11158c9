/*
 * Draws a custom push button whose background shows its disabled, pressed, focused or hovered
 * state, and lays out its text, symbol or icon and sub-text according to Arrangement. The mouse
 * and Return-key handlers update the pressed and hold flags, request a repaint and raise Click.
 * With Hold set, the button works as a toggle whose on state is kept in HoldValue. Setting Total
 * above zero reserves a thin bar along the bottom edge, filled in proportion to Progress. The
 * constructor subscribes to the shared language-changed event, and Dispose unsubscribes.
 */
using System;
using System.Windows.Forms;
using PeldeLia.Utilities;
using PeldeLia.Languages;

namespace PeldeLia {
    public class HCButton : HCControl {
        string MyTextValue;
        /// <summary>
        /// Drives the pressed look in OnRender; in hold mode it stays true while the toggle is on.
        /// </summary>
        bool MyPressed;
        ButtonArrangements MyArrangement;
        Symbols MySymbol;
        string MySubText;
        string MyId;
        /// <summary>
        /// When true the button toggles instead of pressing momentarily, and MyHoldValue holds the
        /// toggle's current state.
        /// </summary>
        bool MyHold;
        bool MyHoldValue;
        /// <summary>
        /// True between OnMouseEnter and OnMouseLeave; it selects the hover background and text
        /// brush.
        /// </summary>
        bool MyOver;
        LangText MyText;
        LangText MyHelp;
        string MyIcon;
        /// <summary>
        /// MyProgress and MyTotal feed the progress bar drawn in OnRender; no bar is drawn while
        /// MyTotal is zero or negative.
        /// </summary>
        int MyProgress;
        int MyTotal;
        public event VObject Click;

        public HCButton() {
            Selectable = true;
            Cursor = HCCursor.Hand;
            IsSolid = true;
            // The handler re-reads the localized text and repaints.
            DrarevexSettings.OnLanguageChanged += DrarevexSettings_OnLanguageChanged;
        }

        public override void Dispose() {
            // Unsubscribes first so the shared settings event no longer holds or calls this button
            // after disposal.
            DrarevexSettings.OnLanguageChanged -= DrarevexSettings_OnLanguageChanged;
            base.Dispose();
        }

        public int Progress {
            get {
                return MyProgress;
            }
            set {
                // Setting an equal value returns at once, which skips the repaint and event
                // pumping below.
                if (MyProgress != value) {
                    MyProgress = value;
                    //Anti flicker
                    int C = 0;
                    // Clears Rendering, counting in C how many assignments it takes before the
                    // property reads false. After the repaint and SystemInformation.DoEvents, the
                    // loop below sets it true the same number of times to restore it.
                    while (Rendering) {
                        C++;
                        Rendering = false;
                    }
                    // When InvokeRequired is true, Invalidate is routed through Invoke, so the
                    // setter can be called from code that isn't on the control's own thread.
                    if (InvokeRequired) {
                        Invoke(new VEmpty(Invalidate));
                    } else {
                        Invalidate();
                    }
                    SystemInformation.DoEvents();
                    for (int i = 0; i < C; i++) {
                        Rendering = true;
                    }
                }
            }
        }
        public int Total {
            get {
                return MyTotal;
            }
            set {
                if (MyTotal != value) {
                    MyTotal = value;
                    if (InvokeRequired) {
                        Invoke(new VEmpty(Invalidate));
                    } else {
                        Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true for every double click and does nothing else.
        /// </summary>
        public override bool OnDoubleClick() {
            return true;
        }

        public string Icon {
            get {
                return MyIcon;
            }
            set {
                MyIcon = value;
            }
        }

        public override void OnMouseEnter() {
            MyOver = true;
            Invalidate();
        }

        public override void OnMouseLeave() {
            MyOver = false;
            Invalidate();
        }

        /// <summary>
        /// Refreshes MyText for the new language, then repaints so the new string is drawn.
        /// </summary>
        void DrarevexSettings_OnLanguageChanged() {
            MyText.Refresh();
            Invalidate();
        }

        public LangText Help {
            get {
                return MyHelp;
            }
            set {
                if (value != MyHelp) {
                    MyHelp = value;
                    // A tooltip is built only from a non-empty help text.
                    if (!MyHelp.IsEmpty)
                        this.Tip = new HCTooltip(MyHelp);
                }
            }
        }

        public LangText Text {
            get {
                return MyText;
            }
            set {
                if ((string)value != MyTextValue) {
                    MyText = value;
                }
            }
        }

        public string Id {
            get {
                return MyId;
            }
            set {
                MyId = value;
            }
        }

        public bool HoldValue {
            get {
                return MyHoldValue;
            }
            set {
                // Turning the toggle off also clears the pressed flag, so the button is drawn
                // released on the next paint.
                MyHoldValue = value;
                if (!value)
                    MyPressed = false;
            }
        }

        public bool Hold {
            get {
                return MyHold;
            }
            set {
                MyHold = value;
            }
        }


        protected override void OnGotFocus() {
            Invalidate();
        }

        protected override void OnLostFocus() {
            Invalidate();
        }


        public override void OnKeyDown(HCKeyEvent e) {
            // Return presses the button on key down; any other key goes to the base handler.
            if (e.Key.IsReturn) {
                Pressed = true;
                Invalidate();
            } else {
                base.OnKeyDown(e);
            }
        }

        public override void OnKeyUp(HCKeyEvent e) {
            if (e.Key.IsReturn) {
                // A normal button is released on key up. A hold button toggles through HoldValue,
                // whose setter also clears Pressed when the toggle turns off. Click fires on
                // Return in both modes.
                if (!Hold)
                    Pressed = false;
                else
                    HoldValue = !HoldValue;
                if (Click != null)
                    Click(this);
                Invalidate();
            }
        }

        public string SubText {
            get {
                return MySubText;
            }
            set {
                MySubText = value;
            }
        }

        public Symbols Symbol {
            get {
                return MySymbol;
            }
            set {
                MySymbol = value;
            }
        }


        public ButtonArrangements Arrangement {
            get {
                return MyArrangement;
            }
            set {
                MyArrangement = value;
            }
        }

        public override void OnMouseDown(HCMouseEvent e) {
            // In normal mode the button stays pressed until mouse up. In hold mode MyHoldValue is
            // flipped directly, bypassing the HoldValue setter, so Pressed is left unchanged when
            // the toggle turns off and OnMouseUp clears it. Example: from off, a press turns it
            // on, sets Pressed and fires Click, and the release keeps it pressed. The next press
            // turns it off, and the following release draws it released.
            if (!Hold)
                Pressed = true;
            else {
                MyHoldValue = !HoldValue;
                if (HoldValue)
                    Pressed = true;
            }
            this.Focus();
            Invalidate();
            // Hold buttons raise Click on mouse down, while normal buttons wait for mouse up.
            if (Hold && Click != null)
                Click(this);
        }

        public override void OnMouseUp(HCMouseEvent e) {
            // The button stays pressed only for a hold button whose toggle is on.
            if (!Hold || !HoldValue)
                Pressed = false;
            // For a normal button, Click fires only if the release point lies within the button's
            // own bounds, so dragging off before releasing cancels it.
            Invalidate();
            //Click
            if (new HCRectangle(0, 0, Width, Height).Contains(e.Location))
                if (!Hold && Click != null)
                    Click(this);
        }

        bool Pressed {
            get {
                return MyPressed;
            }
            set {
                MyPressed = value;
            }
        }

        /// <summary>
        /// Computes the layout rectangles first, then draws the background, text, symbol or icon,
        /// sub-text and progress bar, in that order.
        /// </summary>
        public override void OnRender(HCEvent e) {
            HCRectangle B = new HCRectangle(0, 0, Width, Height);
            HCRectangle R = new HCRectangle();
            HCRectangle HSym = new HCRectangle();
            HCRectangle HSub = new HCRectangle();
            int Needed = 0;
            int m = 2;
            // W is the content area, inset 2 px on the left and top and 4 px on the right and
            // bottom. Example: a 106 by 46 button gives a W of 100 by 40 starting at (2,2).
            HCRectangle W = new HCRectangle(m, m, B.Width - m - m - 2, B.Height - m - m - 2);

            // Needed is the side of the square symbol box. For every arrangement except Symbol it
            // is 80% of the smaller of 40% of the width and the height: for W 100 by 40 that is
            // min(40, 40) × 0.8 = 32. For Symbol it is the smaller of the width and 80% of the
            // height: min(100, 32) = 32.
            if (Arrangement != ButtonArrangements.Symbol)
                Needed = (int)(Math.Min(W.Width * 0.4, W.Height) * 0.8);
            else
                Needed = (int)Math.Min(W.Width, W.Height * 0.8);

            // R holds the text, HSym the symbol and HSub the sub-text. A rectangle that an
            // arrangement doesn't assign keeps the value from new HCRectangle(), and the symbol
            // and sub-text steps below run only when its width is positive.
            switch (Arrangement) {
                case ButtonArrangements.Text:
                    R = new HCRectangle(W.Left, W.Top + Tools.RoundDouble(W.Height * 0.1f), W.Width, Tools.RoundDouble(W.Height * 0.8f));
                    break;
                case ButtonArrangements.SymbolLeftText:
                    // The symbol square sits at the left, vertically centred, and the text fills
                    // the rest of the width.
                    HSym = new HCRectangle(W.Left + m, W.Top + Tools.RoundDouble(W.Height * 0.5f) - (Needed / 2), Needed, Needed);
                    R = new HCRectangle(W.Left + Needed + 2, W.Top, W.Width - Needed - 4, W.Height);
                    break;
                case ButtonArrangements.Symbol:
                    HSym = new HCRectangle(W.Left + Tools.RoundDouble(W.Width * 0.5) - (Needed / 2), W.Top + Tools.RoundDouble(W.Height * 0.5f) - (Needed / 2), Needed, Needed);
                    break;
                case ButtonArrangements.SubText:
                    // The main text spans 5% to 65% of the height and the sub-text 65% to 95%.
                    R = new HCRectangle(W.Left, W.Top + Tools.RoundDouble(W.Height * 0.05f), W.Width, Tools.RoundDouble(W.Height * 0.6f));
                    HSub = new HCRectangle(W.Left, W.Top + Tools.RoundDouble(W.Height * 0.65f), W.Width, Tools.RoundDouble(W.Height * 0.3f));
                    break;
                case ButtonArrangements.SubTextTopLeft:
                    // The main text takes the lower 60%. The sub-text gets a square with a side of
                    // 30% of the height at the top left, and the symbol box is that square grown
                    // by 1 px on each side.
                    R = new HCRectangle(W.Left, W.Top + Tools.RoundDouble(W.Height * 0.35f), W.Width, Tools.RoundDouble(W.Height * 0.6f));
                    HSub = new HCRectangle(W.Left + Tools.RoundDouble(W.Width * 0.05f), W.Top + Tools.RoundDouble(W.Height * 0.05f), Tools.RoundDouble(W.Height * 0.3f), Tools.RoundDouble(W.Height * 0.3f));
                    HSym = new HCRectangle(HSub.Left - 1, HSub.Top - 1, HSub.Width + 2, HSub.Height + 2);
                    break;
                case ButtonArrangements.SymbolBottom:
                    R = new HCRectangle(W.Left, W.Top + Tools.RoundDouble(W.Height * 0.05f), W.Width, Tools.RoundDouble(W.Height * 0.25f));
                    // Needed is recomputed as 65% of the height: with W 100 by 40, Needed = 26 and
                    // the square starts at x = 2 + 37 = 39, y = 2 + 12 = 14, below a label in the
                    // top 25%.
                    Needed = Tools.RoundDouble(W.Height * 0.65f);
                    HSym = new HCRectangle(W.Left + (W.Width - Needed) / 2, W.Top + Tools.RoundDouble(W.Height * 0.3f), Needed, Needed);
                    break;
            }

            // Background state priority is disabled, then pressed, then focused, then hovered,
            // else normal.
            if (!Enabled) {
                Art.DrawButton(e.Graphics, B, PushButtonState.Disabled);
            } else {
                if (Pressed) {
                    Art.DrawButton(e.Graphics, B, PushButtonState.Pressed);
                } else {
                    if (this.Focused) {
                        Art.DrawButton(e.Graphics, B, PushButtonState.ControlFocus);
                    } else {
                        if (MyOver) {
                            Art.DrawButton(e.Graphics, B, PushButtonState.ControlOver);
                        } else {
                            Art.DrawButton(e.Graphics, B, PushButtonState.Normal);
                        }
                    }
                }
            }

            // Shifts all content up 2 px to clear the 3 px progress bar drawn at Height − 5.
            if (Total > 0) {
                R.Y -= 2;
                HSym.Y -= 2;
                HSub.Y -= 2;
            }

            if (!string.IsNullOrEmpty((string)this.Text)) {
                Art.DrawBoldTextInCenter(e.Graphics, (string)this.Text, Art.TextHeight, ArtColors.GetControlTextBrush(MyOver, this.Focused, Pressed, !Enabled), R);
            }

            if (HSym.Width > 0) {
                // An icon takes precedence over Symbol. Both are drawn in the inner 80% of HSym,
                // leaving a 10% margin on each side.
                if (Icon != null) {
                    // The second argument is true only when the button is neither focused nor
                    // pressed and the interface is Light.
                    HCImage Ic = ImageManager.Get(Icon, !this.Focused && !Pressed && ArtColors.Interface == Interfaces.Light);
                    if (Ic != null) {
                        Art.DrawImageInCentre(e.Graphics, Ic, new HCRectangle(HSym.Left + (int)(HSym.Width * 0.1f), HSym.Top + (int)(HSym.Height * 0.1f), (int)(HSym.Width * 0.8f), (int)(HSym.Height * 0.8f)));
                    }
                } else if (this.Symbol != Symbols.None) {
                    e.Graphics.FillPath(ArtColors.GetControlTextBrush(MyOver, this.Focused, Pressed, !Enabled), ArtSymbols.Get(this.Symbol, new HCRectangleD(HSym.Left + (HSym.Width * 0.1f), HSym.Top + (HSym.Height * 0.1f), (HSym.Width * 0.8f), (HSym.Height * 0.8f))));
                }
            }

            if (!string.IsNullOrEmpty(SubText) && HSub.Width > 0 && HSub.Height > 0) {
                // The sub-text uses 75% of the normal text height.
                Art.DrawBoldTextInCenter(e.Graphics, SubText, Art.TextHeight * 0.75, ArtColors.GetControlTextBrush(MyOver, this.Focused, Pressed, !Enabled), HSub);
            }

            if (Total > 0) {
                HCRectangle R2 = new HCRectangle(2, this.Height - 5, this.Width - 4, 3);
                e.Graphics.FillFlatRectangle(ArtColors.DarkShadowBrush, R2);
                if (Progress > 0) {
                    // The fill width is R2.Width × Progress / Total, rounded. Example: a 104 px
                    // button gives an R2.Width of 100, so Progress 25 of Total 80 fills 31 px.
                    HCRectangle P = new HCRectangle(R2.X, R2.Y, (int)Math.Round(R2.Width * ((float)Progress / (float)Total)), R2.Height);
                    e.Graphics.FillFlatRectangle(ArtColors.GetControlTextBrush(MyOver, this.Focused, Pressed, !Enabled), P);
                }
            }
        }
    }
}
