/*
 * Shows a window with a scrollable grid of character codes from 32 up to 65532, from which the
 * user picks one with the mouse or the keyboard. Create makes a single shared window, and that
 * window is dropped when it is disposed. CharacterList draws the cells and tracks the hovered,
 * pressed and already used codes. When a code is picked it raises OnCharacter, and the window
 * stores that code, sets an OK dialog result and closes. Key presses move the list's selection and
 * then scroll its cell into view.
 */
using System;
using System.Collections.Generic;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using PeldeLia.Menus;


namespace PeldeLia
{
    /// <summary>
    /// A window that helps select a special character
    /// </summary>
    public class CharacterForm : HCForm
    {
        #region Static methods

        /// <summary>
        /// The single instance of this window
        /// </summary>
        private static CharacterForm MyForm;


        /// <summary>
        /// Create the window if it doesn´t exist
        /// </summary>
        public static new CharacterForm Create()
        {
            // The first call builds the window and hooks Disposed so the static reference is
            // cleared later. Later calls return the same window and only call LoadMax on it.
            if (MyForm == null)
            {
                MyForm = new CharacterForm();
                MyForm.Disposed += MyForm_Disposed;
            }
            else
            {
                MyForm.LoadMax();
            }

            return MyForm;
        }


        /// <summary>
        /// When this control is disposed
        /// </summary>
        static void MyForm_Disposed(object sender, EventArgs e)
        {
            // This drops the static handlers and the reference, so the disposed window is let go
            // and the next Create call starts over with a new window.
            DrarevexSettings.OnLanguageChanged -= MyForm.DrarevexSettings_OnLanguageChanged;
            Art.OnInterfaceSizeChanged -= MyForm.Art_OnInterfaceSizeChanged;
            MyForm = null;
        }

        #endregion

        /// <summary>
        /// The last selected character
        /// </summary>
        public int CurrentCharacter = -1;

        /// <summary>
        /// The character list
        /// </summary>
        CharacterList MyList = new CharacterList();

        /// <summary>
        /// The scroll
        /// </summary>
        ScrollControl MyScroll = new ScrollControl();


        /// <summary>
        /// Create the window
        /// </summary>
        public CharacterForm()
            : base(true, false)
        {
            // Rendering stays off while the title, icon, child controls and size are set, and is
            // switched back on only once all of them are in place.
            Rendering = false;

            Text = Lang.Get("SpecialCharacters");
            Icon = ImageManager.GetIconFromImage("Text");

            Controls.Add(MyScroll);
            // The list is handed to the scroll control as its content, so the grid scrolls inside
            // the inner bounds that OnResize gives the scroll control.
            MyScroll.Control = MyList;

            SetInnerSize(new HCSize(300, 300));
            CenterParent();
            LoadMax(true);

            DrarevexSettings.OnLanguageChanged += DrarevexSettings_OnLanguageChanged;
            Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
            MyList.OnCharacter += MyList_OnCharacter;

            Rendering = true;
        }


        /// <summary>
        /// Key pressed on the window
        /// </summary>
        protected override bool OnBaseCmdKeyPressed(ShortcutKey keyData)
        {
            // Every navigation key moves the list's current code and then calls CheckScroll so the
            // new cell stays visible. Returning true marks the key as handled, and any other key
            // falls through to false.
            if (keyData.IsDown)
            {
                MyList.GoDown(1);
                CheckScroll();
                return true;
            }
            else if (keyData.IsUp)
            {
                MyList.GoUp(1);
                CheckScroll();
                return true;
            }
            else if (keyData.IsPageDown)
            {
                // A page is the number of whole rows that fit in the inner height, less one, and
                // never fewer than five rows. Example: ToolButtonL 40 gives cells of 24 pixels,
                // and a height of 300 gives 300 / 24 = 12, so the step is 11 rows.
                int Size = (int)(Art.ToolButtonL * 0.6);
                MyList.GoDown(Math.Max(5, InnerBounds.Height / Size - 1));
                CheckScroll();
                return true;
            }
            else if (keyData.IsPageUp)
            {
                int Size = (int)(Art.ToolButtonL * 0.6);
                MyList.GoUp(Math.Max(5, InnerBounds.Height / Size - 1));
                CheckScroll();
                return true;
            }
            else if (keyData.IsLeft)
            {
                MyList.GoLeft();
                CheckScroll();
                return true;
            }
            else if (keyData.IsRight)
            {
                MyList.GoRight();
                CheckScroll();
                return true;
            }
            else if (keyData.IsHome)
            {
                MyList.GoHome();
                CheckScroll();
                return true;
            }
            else if (keyData.IsEnd)
            {
                MyList.GoEnd();
                CheckScroll();
                return true;
            }
            else if (keyData.IsReturn)
            {
                // Choose raises OnCharacter, which closes this window through MyList_OnCharacter.
                MyList.Choose();
                CheckScroll();
                return true;
            }

            return false;
        }


        /// <summary>
        /// Check that we see the current character on screen
        /// </summary>
        void CheckScroll()
        {
            // Columns are counted over the inner width minus the vertical scroll bar, and the row
            // of the current code is its offset from 32 divided by that count. Example: cells of
            // 24, an inner width of 300 and a 17 pixel bar give 283 / 24 = 11 columns. Code 65 is
            // offset 33, which is row 3, so the box to show starts at Y 72.
            int Size = (int)(Art.ToolButtonL * 0.6);
            int ShowSize = (int)Math.Floor((InnerBounds.Width - SystemInformation.VerticalScrollBarWidth) / (double)Size);

            int Y = (int)Math.Floor((MyList.CurrentCharacter - 32) / (double)ShowSize);
            MyScroll.ShowBox(new HCRectangle(0, Y * Size, Size, Size));
        }


        /// <summary>
        /// A character has been chosen
        /// </summary>
        private void MyList_OnCharacter(int Value)
        {
            // The code is stored before Close, so it can still be read from CurrentCharacter after
            // the dialog ends with OK.
            CurrentCharacter = Value;
            DialogResult = DialogResult.OK;
            Close();
        }


        /// <summary>
        /// Refresh the text
        /// </summary>
        private void DrarevexSettings_OnLanguageChanged()
        {
            Text = Lang.Get("SpecialCharacters");
        }


        /// <summary>
        /// Refresh the sizes
        /// </summary>
        private void Art_OnInterfaceSizeChanged()
        {
            // The inner size goes back to 300 by 300 each time the interface size changes, the
            // same size the constructor sets.
            SetInnerSize(new HCSize(300, 300));
        }


        /// <summary>
        /// Resize the control
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            Rendering = false;

            MyScroll.Bounds = InnerBounds;

            base.OnResize(e);

            Rendering = true;
        }
    }



    /// <summary>
    /// A grid of characters to choose from
    /// </summary>
    class CharacterList : HCControl, IScrollControl
    {
        /// <summary>
        /// A character has been chosen
        /// </summary>
        public event VInt OnCharacter;


        /// <summary>
        /// Maximum unicode code
        /// </summary>
        int Max = 65532;


        /// <summary>
        /// The last selected character
        /// </summary>
        public int CurrentCharacter = -1;

        /// <summary>
        /// Current pressed character
        /// </summary>
        int PressC = -1;

        /// <summary>
        /// Pressed
        /// </summary>
        bool Pressed;

        /// <summary>
        /// The characters that have been used
        /// </summary>
        Dictionary<int, bool> Chosen = new Dictionary<int, bool>();


        /// <summary>
        /// Create the box
        /// </summary>
        public CharacterList()
        {
            Cursor = HCCursor.Hand;
        }


        /// <summary>
        /// Go to the beginning
        /// </summary>
        public void GoHome()
        {
            // Code 32 is the first cell of the grid, and FindCharacter and OnRender both count
            // cells from it.
            CurrentCharacter = 32;
            Invalidate();
        }


        /// <summary>
        /// Go to the end
        /// </summary>
        public void GoEnd()
        {
            CurrentCharacter = Max;
            Invalidate();
        }


        /// <summary>
        /// Go down
        /// </summary>
        public void GoDown(int Step)
        {
            // With no selection (-1) or a code below 32, the first move only lands on 32 instead
            // of stepping from there.
            if (CurrentCharacter < 32)
            {
                CurrentCharacter = 32;
            }
            else
            {
                // The step is Step whole rows, using the column count OnRender uses: the width
                // divided by the cell size, rounded down. Example: width 264 and cells of 24 give
                // 11 columns, so GoDown(1) from 40 lands on 51. The result is held at Max.
                int Size = (int)(Art.ToolButtonL * 0.6);
                int ShowSize = (int)Math.Floor(Width / (double)Size);

                CurrentCharacter += ShowSize * Step;
                if (CurrentCharacter > Max)
                {
                    CurrentCharacter = Max;
                }
            }

            Invalidate();
        }


        /// <summary>
        /// Go right
        /// </summary>
        public void GoRight()
        {
            // A move to the right adds one code and moves on to the next row as the grid flows. It
            // is held at Max.
            if (CurrentCharacter < 32)
            {
                CurrentCharacter = 32;
            }
            else
            {
                CurrentCharacter++;
                if (CurrentCharacter > Max)
                {
                    CurrentCharacter = Max;
                }
            }

            Invalidate();
        }


        /// <summary>
        /// Go up
        /// </summary>
        public void GoUp(int Step)
        {
            // Moving up does nothing while there is no selection or the selection is already 32.
            // Otherwise it steps back whole rows and stops at 32.
            if (CurrentCharacter > 32)
            {
                int Size = (int)(Art.ToolButtonL * 0.6);
                int ShowSize = (int)Math.Floor(Width / (double)Size);

                CurrentCharacter -= ShowSize * Step;
                if (CurrentCharacter < 32)
                {
                    CurrentCharacter = 32;
                }
            }

            Invalidate();
        }


        /// <summary>
        /// Go left
        /// </summary>
        public void GoLeft()
        {
            if (CurrentCharacter > 32)
            {
                CurrentCharacter--;
            }

            Invalidate();
        }


        /// <summary>
        /// Choose a character
        /// </summary>
        public void Choose()
        {
            // Nothing happens without a selection. The event is raised first, then the code is
            // recorded in Chosen so OnRender fills it red, and then the selection is cleared. The
            // ContainsKey check stops Dictionary.Add from throwing when a code is used twice.
            if (CurrentCharacter > -1)
            {
                if (OnCharacter != null)
                {
                    OnCharacter(CurrentCharacter);
                }

                if (!Chosen.ContainsKey(CurrentCharacter))
                {
                    Chosen.Add(CurrentCharacter, true);
                }

                CurrentCharacter = -1;
            }
        }


        /// <summary>
        /// On mouse down
        /// </summary>
        public override void OnMouseDown(HCMouseEvent e)
        {
            // The cell under the pointer, as last set by OnMouseMove, is kept in PressC so the
            // release can be matched to it. PressC is -1 when nothing was hovered.
            Pressed = true;
            PressC = CurrentCharacter;
            Invalidate();

            base.OnMouseDown(e);
        }


        /// <summary>
        /// On mouse up
        /// </summary>
        public override void OnMouseUp(HCMouseEvent e)
        {
            Pressed = false;
            if (PressC > -1)
            {
                // A pick counts only when the release lands on the same cell as the press, and
                // releasing on another cell just drops the press. A pick then does what Choose
                // does: it raises the event, records the code in Chosen and clears the selection.
                int C = FindCharacter(e.X, e.Y);
                if (C == PressC)
                {
                    if (OnCharacter != null)
                    {
                        OnCharacter(PressC);
                    }
                    
                    if (!Chosen.ContainsKey(PressC))
                    {
                        Chosen.Add(PressC, true);
                    }

                    PressC = -1;
                    CurrentCharacter = -1;
                }
                else
                {
                    PressC = -1;
                }

                FindForm().ResetTip();
            }

            Invalidate();

            base.OnMouseUp(e);
        }


        /// <summary>
        /// Mouse moved on this control
        /// </summary>
        public override void OnMouseMove(HCMouseEvent e)
        {
            Rendering = false;

            // Hovering sets the selection: the code under the pointer becomes CurrentCharacter,
            // and its tooltip shows the code in hex padded to four digits, so 65 gives U+0041. For
            // a negative code, as right of the last full column, the tooltip is removed.
            int C = FindCharacter(e.X, e.Y);

            if (C != CurrentCharacter)
            {

                CurrentCharacter = C;
                Invalidate();

                if (C < 0)
                {
                    Tip = null;
                }
                else
                {
                    Tip = new HCTooltip(new LangText("U+" + C.ToString("X4")));

                }
                
                FindForm().ResetTip();
            }

            base.OnMouseMove(e);

            Rendering = true;
        }


        /// <summary>
        /// Find the current character
        /// </summary>
        int FindCharacter(int X, int Y)
        {
            // Cells are counted row by row from code 32, and any X at or past the end of the last
            // full column returns -1. Example: cells of 24 and width 270 give 11 columns covering
            // 264 pixels. The point (50, 30) is column 2, row 1, so its index is 1 * 11 + 2 = 13
            // and its code is 45.
            int Size = (int)(Art.ToolButtonL * 0.6);
            int ShowSize = (int)Math.Floor(Width / (double)Size);


            if (X >= ShowSize * Size)
            {
                return -1;
            }


            int XX = (int)Math.Floor(X / (double)Size);
            int YY = (int)Math.Floor(Y / (double)Size);
            int Value = YY * ShowSize + XX;

            return Value + 32;
        }
        

        /// <summary>
        /// Draw this control
        /// </summary>
        public override void OnRender(HCEvent e)
        {
            Rendering = false;

            // Drawing starts at the first row that meets the clip rectangle rather than at the top
            // of the grid. Example: a clip top of 100 with cells of 24 gives row 4. With 11
            // columns the first code on that row is 32 + 44 = 76, drawn at Y 96.
            int Size = (int)(Art.ToolButtonL * 0.6);
            int X = 0, Y = 0;
            HCRectangle MyRect;
            int ShowSize = (int)Math.Floor(Width / (double)Size);

            int StartIndex = (int)Math.Floor(e.Clip.Top / (double)Size);
            int Current = 32 + StartIndex * ShowSize;

            Y += Size * StartIndex;

            for (int i = Current; i <= Max; i++)
            {
                // A row wraps once the next cell would pass the right edge. For a width of at
                // least one cell this gives the same column count as FindCharacter, and X > 0
                // keeps at least one cell on every row.
                if (X > 0 && X > Width - Size)
                {
                    X = 0;
                    Y += Size;
                }

                if (Y + Size > e.Clip.Top)
                {
                    MyRect = new HCRectangle(X, Y, Size, Size);
                    // Cells come in order, so the first cell whose top is below the clip ends the
                    // loop.
                    if (MyRect.Top > e.Clip.Bottom)
                    {
                        break;
                    }

                    // The pressed look wins over hover, and hover wins over the red fill of used
                    // codes. Every cell still gets its border and its glyph at 80% of the cell
                    // height.
                    if (Pressed && PressC == i)
                    {
                        Art.DrawButton(e.Graphics, MyRect, PushButtonState.Pressed);
                    }
                    else if (CurrentCharacter == i)
                    {
                        Art.DrawButton(e.Graphics, MyRect, PushButtonState.Over);
                    }
                    else if (Chosen.ContainsKey(i))
                    {
                        e.Graphics.FillRectangle(IconColors.RedBrush, MyRect);
                    }


                    e.Graphics.DrawRectangle(ArtColors.ControlPen, MyRect);

                    Art.DrawTextInCenter(e.Graphics, ((char)i).ToString(), MyRect.Height * 0.8, ArtColors.GetTextBrush(CurrentCharacter == i, Pressed && PressC == i, false), MyRect);
                }

                X += Size;
            }

            Rendering = true;
        }


        /// <summary>
        /// Delete the extra space
        /// </summary>
        public void Refresh(int NewParentWidth, int NewParentHeight)
        {
            double CellSize = Art.ToolButtonL * 0.6;
            // The columns are counted as the drawing code counts them, over the width this
            // list is given, so the height covers every row drawn.
            int ShowSize = (int)Math.Floor(NewParentWidth / (double)(int)CellSize);
            // Max - 31 is the count of codes from 32 to Max. Example: with 11 columns and cells of
            // 24, 65501 codes need ceil(65501 / 11) = 5955 rows, so the height is 5955 * 24 =
            // 142920.
            int MaxSize = (int)Math.Ceiling((Max - 31) / (double)ShowSize);

            Size = new HCSize(NewParentWidth, MaxSize * (int)CellSize);
        }
    }
}
