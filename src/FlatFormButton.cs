/*
 * Draws a small flat button holding a symbol, which is the round close symbol unless Symbol is
 * set, and raises OnClick when a press is released inside it. Mouse enter, leave, down and up set
 * the Over and Press flags and repaint, and OnRender turns those flags into colors. The look also
 * depends on whether the program runs on a Mac, and on whether the containing form has focus, has
 * an Owner and is maximized.
 */
using PeldeLia.Utilities;


namespace PeldeLia
{
    /// <summary>
    /// A flat button used on flat forms
    /// </summary>
    class FlatFormButton : HCControl
    {
        /// <summary>
        /// A click event
        /// </summary>
        public event VEmpty OnClick;
        

        /// <summary>
        /// Is MouseOver
        /// </summary>
        bool Over;


        /// <summary>
        /// Is mouse down
        /// </summary>
        bool Press;


        /// <summary>
        /// The symbol
        /// </summary>
        Symbols MySymbol = Symbols.RoundClose;


        /// <summary>
        /// The close color
        /// </summary>
        HCColor MyCloseColor = IconColors.Red;


        /// <summary>
        /// The close color when the mouse is over
        /// </summary>
        HCColor MyCloseOverColor = IconColors.LightRed;


        /// <summary>
        /// The close color when pressed
        /// </summary>
        HCColor MyClosePressColor = IconColors.DarkRed;


        /// <summary>
        /// Create a flat button
        /// </summary>
        public FlatFormButton()
        {
            IsSolid = true;
            ClipBounds = true;
            Cursor = HCCursor.Hand;
        }


        /// <summary>
        /// The displayed symbol
        /// </summary>
        public Symbols Symbol
        {
            get
            {
                return MySymbol;
            }
            set
            {
                MySymbol = value;
            }
        }


        /// <summary>
        /// Focus in
        /// </summary>
        public override void OnMouseEnter()
        {
            // Over and Press are read only by OnRender, so each change asks for a repaint.
            Over = true;
            Invalidate();
        }


        /// <summary>
        /// Focus out
        /// </summary>
        public override void OnMouseLeave()
        {
            Over = false;
            Invalidate();
        }


        /// <summary>
        /// Mouse down
        /// </summary>
        public override void OnMouseDown(HCMouseEvent e)
        {
            Press = true;
            Invalidate();
            base.OnMouseDown(e);
        }


        /// <summary>
        /// Mouse up
        /// </summary>
        public override void OnMouseUp(HCMouseEvent e)
        {
            Rendering = false;

            // Press is cleared whether or not the release counts as a click.
            Press = false;
            Invalidate();

            // The release point is checked against this control's own size, so pressing and then
            // dragging off before release gives no click.
            if (e.X >= 0 && e.Y >= 0 && e.X < Width && e.Y < Height)
            {
                if (OnClick != null)
                {
                    OnClick();
                }
            }

            base.OnMouseUp(e);

            Rendering = true;
        }


        /// <summary>
        /// Draw the button
        /// </summary>
        public override void OnRender(HCEvent e)
        {
            HCForm MyForm = FindForm();
            // Dim is true when there is no form or the form lacks focus, and it selects the dimmed
            // text brush.
            bool Dim = MyForm == null || !MyForm.Focused;

            if (Tools.IsRunningOnMac)
            {
                // A form with no Owner uses the Control color and an owned form the DialogControl
                // color. The other branch splits its backgrounds the same way.
                if (MyForm == null || MyForm.Owner == null)
                {
                    e.Graphics.Clear(ArtColors.Control);
                }
                else
                {
                    e.Graphics.Clear(ArtColors.DialogControl);
                }

                // On a Mac the button is a fixed 12 pixel circle centered in the control. Its
                // symbol is (int)(12 * 0.45) = 5 pixels, drawn in a 6 by 6 box centered in the
                // circle.
                int SSize = 12;
                int W = (int)(SSize * 0.45);
                HCRectangle MyRect = new HCRectangle((Width - SSize) / 2, (Height - SSize) / 2, SSize, SSize);

                // Without focus only the circle outline is drawn, and the symbol is left out.
                if (MyForm == null || !MyForm.Focused)
                {
                    e.Graphics.DrawEllipse(HCPen.DarkerGray, MyRect);
                }
                else
                {
                    if (!Press)
                    {
                        // The shadow is the same circle shifted one pixel right and one down, and
                        // it is skipped while pressed.
                        e.Graphics.FillEllipse(ArtColors.ShadowBrush, new HCRectangle(MyRect.Left + 1, MyRect.Top + 1, MyRect.Width, MyRect.Height));
                    }

                    if (Press)
                    {
                        e.Graphics.FillEllipse(ArtColors.HighlightBrush, MyRect);
                    }
                    else if (Over)
                    {
                        e.Graphics.FillEllipse(ArtColors.OverBrush, MyRect);
                    }
                    else
                    {
                        e.Graphics.FillEllipse(ArtColors.CurrentGUI.GetBrush(120), MyRect);
                    }


                    // Rough drawing is turned on for every symbol except the round close. The
                    // Smooth call at the end of OnRender runs on every path.
                    if (MySymbol != Symbols.RoundClose)
                    {
                        e.Graphics.RoughDrawing();
                    }

                    e.Graphics.FillPath(ArtColors.CurrentGUI.GetBrush(255), ArtSymbols.Get(MySymbol, new HCRectangleD(MyRect.Left + (MyRect.Width - W) / 2, MyRect.Top + (MyRect.Height - W) / 2, W + 1, W + 1)));
                }
            }
            else
            {
                // Away from a Mac, the symbol box is 45% of the button height. Example: height 30
                // gives 13, placed (Width - 13) / 2 across and 8 down.
                int SSize = (int)(Height * 0.45);

                // The round close button of a form without an Owner gets red backgrounds: dark red
                // while pressed and light red on hover. Its symbol sits one pixel lower than in
                // the other layout.
                if ((MyForm == null || MyForm.Owner == null) && MySymbol == Symbols.RoundClose)
                {

                    if (Press)
                    {
                        e.Graphics.Clear(MyClosePressColor);
                    }
                    else if (Over)
                    {
                        e.Graphics.Clear(MyCloseOverColor);
                    }
                    else if (MyForm == null || MyForm.Owner == null)
                    {
                        e.Graphics.Clear(ArtColors.Control);
                    }
                    else
                    {
                        e.Graphics.Clear(ArtColors.DialogControl);
                    }

                    if (MySymbol != Symbols.RoundClose)
                    {
                        e.Graphics.RoughDrawing();
                    }

                    e.Graphics.FillPath(ArtColors.GetTextBrush(Over, Press, Dim), ArtSymbols.Get(MySymbol, new HCRectangleD((Width - SSize) / 2, 1 + (Height - SSize) / 2, SSize, SSize)));

                }
                else
                {
                    if (Press)
                    {
                        e.Graphics.Clear(ArtColors.Highlight);
                    }
                    else if (Over)
                    {
                        e.Graphics.Clear(ArtColors.Over);
                    }
                    else if (MyForm == null || MyForm.Owner == null)
                    {
                        e.Graphics.Clear(ArtColors.Control);
                    }
                    else
                    {
                        e.Graphics.Clear(ArtColors.DialogControl);
                    }


                    // A one pixel line runs along the top edge unless the form is maximized. Its
                    // pen value is 200 for forms without an Owner and 170 for owned ones.
                    if (MyForm == null || !MyForm.IsMaximized)
                    {
                        if (MyForm == null || MyForm.Owner == null)
                        {
                            e.Graphics.DrawLine(ArtColors.CurrentGUI.GetPen(200), 0, 0, Width, 0);
                        }
                        else
                        {
                            e.Graphics.DrawLine(ArtColors.CurrentGUI.GetPen(170), 0, 0, Width, 0);
                        }
                    }

                    if (MySymbol != Symbols.RoundClose)
                    {
                        e.Graphics.RoughDrawing();
                    }

                    e.Graphics.FillPath(ArtColors.GetTextBrush(Over, Press, Dim), ArtSymbols.Get(MySymbol, new HCRectangleD((Width - SSize) / 2, (Height - SSize) / 2, SSize, SSize)));
                }
            }

            e.Graphics.Smooth();
        }
    }
}
