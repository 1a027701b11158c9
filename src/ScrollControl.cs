/*
 * Shows one child control inside a clipping Box and scrolls it by setting the child's Left and Top
 * to the negated values of two ScrollPlus bars. OnResize decides from the child's size and the
 * Bars setting which bars are visible and what their maxima are, and it runs again whenever the
 * child reports SizeChanged. Scrolling can come from the bars, the mouse wheel, shortcut ids
 * through IKeyControl, or dragging inside the child just past the visible edge. User changes on
 * either bar are passed on as OnUserChanged. AutoCenter centres a child smaller than the view, or
 * keeps the relative scroll position across layouts.
 */
using System.Collections.Generic;
using PeldeLia.Utilities;

namespace PeldeLia {
	public class ScrollControl : HCControl, IKeyControl {
        /// <summary>
        /// The bars and Box are children of this control. The hosted child is placed inside Box, so
        /// Box's size is the visible area.
        /// </summary>
        ScrollPlus hScrollBar1;
        ScrollPlus vScrollBar1;
        ControlNoSelect Box;
        HCControl MyControl;
        /// <summary>
        /// EH holds the SizeChanged handler added in AddControl, so the same delegate can be
        /// removed in RemoveControl and around the layout in OnResize.
        /// </summary>
        VObject EH;
        ScrollControlBars MyBars = ScrollControlBars.Both;
        bool MyAutoCenter;
        public event VObject OnUserChanged;

        bool MyHasRulers;

		public ScrollControl() {
            this.IsSolid = true;
            this.ClipBounds = true;
            this.hScrollBar1 = new ScrollPlus();
            this.vScrollBar1 = new ScrollPlus();

            this.hScrollBar1.OnValueChanged += hScrollBar1_ValueChanged;
            this.vScrollBar1.OnValueChanged += vScrollBar1_ValueChanged;
            this.hScrollBar1.OnUserChanged += hScrollBar1_OnUserChanged;
            this.vScrollBar1.OnUserChanged += vScrollBar1_OnUserChanged;


            this.Box = new ControlNoSelect();
            Box.ClipBounds = true;
            Controls.Add(hScrollBar1);
            Controls.Add(vScrollBar1);
            Controls.Add(Box);


            this.hScrollBar1.Minimum = 0;
            this.vScrollBar1.Minimum = 0;

            BackColor = ArtColors.Window;
            // A press on Box moves focus to the child and is also handled as a press on this
            // control.
            Box.MouseDown += Box_MouseDown;
            this.AllowWheel = true;
        }

        /// <summary>
        /// Both bars raise OnUserChanged with this control as the sender, so subscribers don't see
        /// which bar moved.
        /// </summary>
        void vScrollBar1_OnUserChanged(object Value) {
            if (OnUserChanged != null)
                OnUserChanged(this);
        }

        void hScrollBar1_OnUserChanged(object Value) {
            if (OnUserChanged != null)
                OnUserChanged(this);
        }


        public bool HasRulers {
            get {
                return MyHasRulers;
            }
            set {
                MyHasRulers = value;
            }
        }

        /// <summary>
        /// Scrolls vertically only, by the smallest step that brings Bounds (in child coordinates)
        /// fully into view. Example: with a Box height of 200, a value of 100 and Bounds with top
        /// 500 and height 40, 500 − 100 = 400 exceeds 160, so the value becomes 540 − 200 = 340 and
        /// the rectangle shows at the bottom. A rectangle above the view is aligned to the top
        /// instead.
        /// </summary>
        public void ShowBox(HCRectangle Bounds) {
            if (Bounds.Top - vScrollBar1.Value > (Box.Height - Bounds.Height)) {
                vScrollBar1.Value = Bounds.Bottom - Box.Height;
            } else if (Bounds.Top - vScrollBar1.Value < 0) {
                vScrollBar1.Value = Bounds.Top;
            }
        }

        /// <summary>
        /// Focus is handed straight to the hosted child when there is one.
        /// </summary>
        protected override void OnGotFocus() {
            if (MyControl != null)
                MyControl.Focus();
        }

        public bool AutoCenter {
            get {
                return MyAutoCenter;
            }
            set {
                MyAutoCenter = value;
                // Jumps to the middle of both scroll ranges; with no child set, only the flag is
                // stored.
                if (value && MyControl != null) {
                    this.hScrollBar1.Value = hScrollBar1.Maximum / 2;
                    this.vScrollBar1.Value = vScrollBar1.Maximum / 2;
                }
            }
        }

        public ScrollControlBars Bars {
            get {
                return MyBars;
            }
            set {
                MyBars = value;
                if (MyControl != null)
                    OnResize();
            }
        }

        void Box_MouseDown(object sender, HCMouseEvent e) {
            if (MyControl != null) {
                MyControl.Focus();
            }
            this.OnMouseDown(e);
        }

        /// <summary>
        /// Fills the square in the bottom-right corner between the two bars before drawing the
        /// rest.
        /// </summary>
        public override void OnRender(HCEvent e) {
            e.Graphics.FillFlatRectangle(ArtColors.ControlBrush, Width - vScrollBar1.Width, Height - hScrollBar1.Height, vScrollBar1.Width, hScrollBar1.Height);
            base.OnRender(e);
        }

        protected override void OnResize() {
            if (MyControl == null) {
                hScrollBar1.Visible = false;
                vScrollBar1.Visible = false;
            } else {
                // Detaches the child's SizeChanged handler for the whole layout, so size changes
                // the child makes in Refresh don't re-enter OnResize. The handler is reattached at
                // the end.
                MyControl.SizeChanged -= EH;
                int NewHMax = 0;
                int NewVMax = 0;
                int _Width = Width;
                int _Height = Height;
                bool V = false;
                bool H = false;
                double PosV = 0;
                double PosH = 0;
                // Runs three times so an IScrollControl child can react to the available size on
                // the first pass, the bars can be recomputed from its new size, and once more from
                // the size it takes beside those bars.
                for (int x = 0; x < 3; x++) {
                    // Relative scroll positions are read before the maxima change and are reused
                    // under AutoCenter. Example: a value of 50 out of a maximum of 100 gives 0.5,
                    // so a new maximum of 60 yields a value of 30.
                    PosV = (double)vScrollBar1.Value / (double)vScrollBar1.Maximum;
                    PosH = (double)hScrollBar1.Value / (double)hScrollBar1.Maximum;
                    _Width = Width;
                    _Height = Height;
                    V = false;
                    H = false;
                    if (MyBars == ScrollControlBars.Both || MyBars == ScrollControlBars.Vertical) {
                        if (MyControl.Height > _Height) {
                            _Width -= Tools.VScrollWidth;
                            V = true;
                        }
                    }
                    if (MyBars == ScrollControlBars.Both || MyBars == ScrollControlBars.Horizontal) {
                        if (MyControl.Width > _Width) {
                            _Height -= Tools.HScrollHeight;
                            H = true;
                        }
                    }
                    // The vertical need is checked again after the horizontal bar takes height,
                    // because the shorter area may now require it. Example, if both bar sizes are
                    // 17: a 300 by 200 view with a 310 by 195 child needs no vertical bar at
                    // first. The horizontal bar leaves a height of 183, so the vertical bar is
                    // added, the width becomes 283, and the maxima are 27 and 12.
                    if (MyBars == ScrollControlBars.Both || MyBars == ScrollControlBars.Vertical) {
                        if (V == false && MyControl.Height > _Height) {
                            _Width -= Tools.VScrollWidth;
                            V = true;
                        }
                    }

                    if (_Width < 0)
                        _Width = 0;
                    if (_Height < 0)
                        _Height = 0;
                    NewHMax = 0;
                    NewVMax = 0;
                    // An axis excluded by Bars keeps a maximum of 0. Negative maxima, which come
                    // from a child smaller than the view, are clamped to 0.
                    if (MyBars == ScrollControlBars.Both || MyBars == ScrollControlBars.Horizontal) {
                        NewHMax = MyControl.Width - _Width;
                    }
                    if (MyBars == ScrollControlBars.Both || MyBars == ScrollControlBars.Vertical) {
                        NewVMax = MyControl.Height - _Height;
                    }
                    if (NewHMax < 0)
                        NewHMax = 0;
                    if (NewVMax < 0)
                        NewVMax = 0;
                    // An IScrollControl child is given the size now available so it can resize
                    // before the next pass.
                    if (MyControl is IScrollControl) {
                        ((IScrollControl)MyControl).Refresh(_Width, _Height);
                    }
                }
                // Box becomes the visible area left after the bars.
                Box.Size = new HCSize(_Width, _Height);
                this.hScrollBar1.Visible = H;
                this.vScrollBar1.Visible = V;
                if (H) {
                    hScrollBar1.Maximum = NewHMax;
                    hScrollBar1.Bounds = new HCRectangle(0, _Height, _Width, Tools.HScrollHeight);
                    // Clamps the current value when the range shrinks, before the child is
                    // positioned.
                    if (hScrollBar1.Value > NewHMax)
                        hScrollBar1.Value = NewHMax;
                    if (AutoCenter) {
                        hScrollBar1.Value = (int)(PosH * hScrollBar1.Maximum);
                    }
                    MyControl.Left = -hScrollBar1.Value;
                } else {
                    // Without a horizontal bar, AutoCenter centres the child in the full control
                    // width; otherwise the child is pinned to the left.
                    if (AutoCenter) {
                        MyControl.Left = (this.Size.Width - MyControl.Width) / 2;
                    } else {
                        MyControl.Left = 0;
                    }
                }
                if (V) {
                    vScrollBar1.Maximum = NewVMax;
                    vScrollBar1.Bounds = new HCRectangle(_Width, 0, Tools.VScrollWidth, _Height);
                    if (vScrollBar1.Value > NewVMax)
                        vScrollBar1.Value = NewVMax;
                    if (AutoCenter) {
                        vScrollBar1.Value = (int)(PosV * vScrollBar1.Maximum);
                    }
                    MyControl.Top = -vScrollBar1.Value;
                } else {
                    if (AutoCenter) {
                        MyControl.Top = (this.Size.Height - MyControl.Height) / 2;
                    } else {
                        MyControl.Top = 0;
                    }
                }
                MyControl.SizeChanged += EH;
            }
        }

        public HCControl Control {
            get {
                return MyControl;
            }
            set {
                // The old child loses its drag handler and is taken out of Box before the new one
                // is attached.
                if (MyControl != null) {
                    MyControl.MouseDrag -= new VObjectMouse(MyControl_MouseDrag);
                    RemoveControl();
                }
                MyControl = value;
                if (MyControl != null) {
                    MyControl.MouseDrag += new VObjectMouse(MyControl_MouseDrag);
                    AddControl();
                } else {
                    // With no child, OnResize only hides both bars.
                    OnResize();
                }
            }
        }

        void MyControl_MouseDrag(object Value, HCMouseEvent e) {
            // B is the visible area in child coordinates. When a drag point lies outside it by
            // less than 20 px on a side, the view scrolls toward that point by half the overshoot.
            // Example: with B.Top 100 and e.Y 90, the vertical value drops by 5. Points 20 px or
            // more beyond a side don't scroll on that side.
            HCRectangle B = new HCRectangle(-MyControl.Left, -MyControl.Top, Box.Width, Box.Height);
            if (e.X < B.Left || e.Y < B.Top || e.X > B.Right || e.Y > B.Bottom) {
                // Rendering is cleared while both axes are adjusted and set again afterwards.
                Rendering = false;
                if (e.Y < B.Top && e.Y > B.Top - 20) {
                    VerticalValue -= (B.Top - e.Y) / 2;
                }
                if (e.X < B.Left && e.X > B.Left - 20) {
                    HorizontalValue -= (B.Left - e.X) / 2;
                }
                if (e.Y > B.Bottom && e.Y < B.Bottom + 20) {
                    VerticalValue += (e.Y - B.Bottom) / 2;
                }
                if (e.X > B.Right && e.X < B.Right + 20) {
                    HorizontalValue += (e.X - B.Right) / 2;
                }
                Rendering = true;
            }
        }

        void AddControl() {
            if (MyControl != null) {
                Box.Controls.Add(MyControl);
                // The child starts at the origin, and OnResize then sets its actual offset.
                this.MyControl.Location = new HCPoint(0, 0);
                this.EH = MyControl_Resize;
                this.MyControl.SizeChanged += EH;
                OnResize();
                // With AutoCenter the view starts in the middle of both ranges computed by
                // OnResize.
                if (AutoCenter && MyControl != null) {
                    this.hScrollBar1.Value = hScrollBar1.Maximum / 2;
                    this.vScrollBar1.Value = vScrollBar1.Maximum / 2;
                }
            }
        }

        void RemoveControl() {
            if (MyControl != null) {
                Box.Controls.Remove(MyControl);
                this.MyControl.SizeChanged -= EH;
            }
        }

        public override void OnMouseWheel(HCMouseEvent e) {
            // The wheel delta is integer-divided by 12 and scaled by SmallChange, and a positive
            // delta scrolls up. Example: a delta of 120 moves 10 × SmallChange, while a delta
            // smaller than 12 in magnitude moves nothing.
            VerticalValue -= (e.Delta/12) * vScrollBar1.SmallChange;
        }

        void hScrollBar1_ValueChanged(object sender) {
            // Moves the child opposite to the bar value and repaints, with Rendering cleared for
            // the move and set again after.
            Rendering = false;
            if (MyControl != null && MyControl.Left != hScrollBar1.Value) {
                MyControl.Left = -hScrollBar1.Value;
                Invalidate();
            }
            Rendering = true;
        }

        void vScrollBar1_ValueChanged(object sender) {
            Rendering = false;
            if (MyControl != null && MyControl.Top != vScrollBar1.Value) {
                MyControl.Top = -vScrollBar1.Value;
                Invalidate();
            }
            Rendering = true;
        }

        /// <summary>
        /// Any change in the child's size triggers a full re-layout.
        /// </summary>
        void MyControl_Resize(object sender) {
            OnResize();
        }

        public int HorizontalCenter {
            get {
                // Gives the child x coordinate at the centre of the visible area; it needs a
                // hosted child.
                return -MyControl.Left + Box.Width / 2;
            }
        }

        public int VerticalCenter {
            get {
                return -MyControl.Top + Box.Height / 2;
            }
        }

        public int HorizontalMax {
            get {
                return hScrollBar1.Maximum;
            }
        }

        public int VerticalMax {
            get {
                return vScrollBar1.Maximum;
            }
        }

        public int HorizontalValue {
            get {
                return hScrollBar1.Value;
            }
            set {
                // Clamps to the range 0 to Maximum and forces 0 when the bar is hidden, so callers
                // can add or subtract freely. Example: with a Maximum of 80, setting 100 stores
                // 80.
                if (value < 0)
                    value = 0;
                if (value > hScrollBar1.Maximum)
                    value = hScrollBar1.Maximum;
                if (!hScrollBar1.Visible)
                    value = 0;
                hScrollBar1.Value = value;
            }
        }

        public int VerticalValue {
            get {
                return vScrollBar1.Value;
            }
            set {
                // Applies the same clamping as HorizontalValue, on the vertical bar.
                if (value < 0)
                    value = 0;
                if (value > vScrollBar1.Maximum)
                    value = vScrollBar1.Maximum;
                if (!vScrollBar1.Visible)
                    value = 0;
                vScrollBar1.Value = value;
            }
        }



        /// <summary>
        /// The Move ids step 5 px, the MoveFast ids 25 px, and PageUp and PageDown 200 px
        /// vertically, all through the clamping setters. Any other id returns false and leaves the
        /// value unchanged.
        /// </summary>
        public bool RunShortcut(string NewId) {
            switch (NewId) {
                case "MoveLeft":
                    HorizontalValue -= 5;
                    return true;
                case "MoveRight":
                    HorizontalValue += 5;
                    return true;
                case "MoveUp":
                    VerticalValue -= 5;
                    return true;
                case "MoveDown":
                    VerticalValue += 5;
                    return true;

                case "MoveFastLeft":
                    HorizontalValue -= 25;
                    return true;
                case "MoveFastRight":
                    HorizontalValue += 25;
                    return true;
                case "MoveFastUp":
                    VerticalValue -= 25;
                    return true;
                case "MoveFastDown":
                    VerticalValue += 25;
                    return true;

                case "PageUp":
                    VerticalValue -= 200;
                    return true;
                case "PageDown":
                    VerticalValue += 200;
                    return true;

            }

            return false;
        }

        public KeyControlTypes AllowedKeyTypes {
            get {
                // Always reports Move, whatever the state of the control.
                return KeyControlTypes.Move;
            }
        }
    }
}
