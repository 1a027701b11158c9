/*
 * A self-drawn text box that holds its text as a list of StringPlus lines, moves a caret and
 * selection through keyboard, mouse and menu input, and paints the result with optional syntax
 * colouring and an undo history. Input handlers such as ProcessCmdKey, OnKeyPress and the mouse
 * overrides call small movement helpers (GoLeft, GoUp and the like) and editing helpers (AddChar,
 * AddText, GoDelete, AddEnter); these change MyLines and the caret fields, then call Invalidate so
 * OnRender repaints. Positions are kept both as a (column, line) pair and as a flat offset in
 * which each line break counts two characters, matching the "\r\n" joins of the Text getter;
 * GetPos and SetPos convert between the two forms. The selection runs from the flat anchor
 * MySelectionStart to the caret at (SelectPos, SelectLine), in either order. Editing helpers set
 * AddedText, and AddHistory turns that flag into a snapshot for Undo and Redo, while a timer
 * advances the caret blink on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using PeldeLia.Menus;
using PeldeLia.Utilities;

namespace PeldeLia {
    /// <summary>
    /// Besides the control overrides, it implements IKeyControl through AllowedKeyTypes and
    /// RunShortcut, which map named actions onto the same helpers the keyboard uses.
    /// </summary>
    public class HCTextBox : HCControl, IKeyControl {
	/// <summary>
	/// Measured size of each grapheme string under the current font. FontName, FontSize and an
	/// interface size change clear it, because cached widths are only valid for the font they were
	/// measured with.
	/// </summary>
	private Dictionary<string, HCSizeD> MyCharWidths = new Dictionary<string, HCSizeD>();
	/// <summary>
	/// One entry per line, without line terminators. Most methods index MyLines[SelectLine]
	/// directly, so they rely on SetText leaving at least one line, even for empty text.
	/// </summary>
	private List<StringPlus> MyLines = new List<StringPlus>();
	private TextBoxParseTypes MyParseType;
	private KeyboardTypes MyKeyboardType = KeyboardTypes.Text;
	/// <summary>
	/// -1 means no limit. The limit is checked against the Text length, where every line break
	/// counts as two characters.
	/// </summary>
	private int MyMaxLength = -1;
	/// <summary>
	/// Caret column in UTF-16 units within line SelectLine. GoLeft writes this field directly to
	/// see it drop below zero, because the SelectPos property clamps negatives to 0.
	/// </summary>
	private int MySelectPos;
	private int MyPaddingLeft = 2;
	private int Padding = 2;
	/// <summary>
	/// Index in MyLines of the line that holds the caret.
	/// </summary>
	private int SelectLine;
	/// <summary>
	/// Flat offset of the selection anchor. The selected range lies between this and
	/// GetPos(SelectPos, SelectLine), and the anchor may come after the caret.
	/// </summary>
	private int MySelectionStart;
	/// <summary>
	/// First line shown at the top when multiline text is taller than the box. OnRender and
	/// FindPosition move it so the caret line stays on screen.
	/// </summary>
	private int StartLine;
	/// <summary>
	/// X coordinate where line text starts drawing. It goes below PaddingLeft, even negative, when
	/// a long line is scrolled sideways to keep the caret visible.
	/// </summary>
	private int StartLeft;
	private char MyPasswordChar = '•';
	private bool MyShowNumbers;
	private bool ScrollGrabbed;
	private bool MyMultiline;
	private bool MyPassword;
	private bool Grabbed;
	private bool MyReadOnly;
	private bool MyOverClear;
	private bool MyPressedClear;
	private HCFont MyFont;
	private HCSafeTimer MyTimer;
	private TextHistory MyHistory = new TextHistory();
	/// <summary>
	/// Caret rectangle, set by OnRender while focused. VTick invalidates only this area for a
	/// blink, and the Menu or Apps key opens the popup at its position.
	/// </summary>
	private HCRectangle CarotBox;
	private bool MyOver;
	private bool MyAllowTab;
	/// <summary>
	/// Time gathered since the caret was last reset. OnRender draws the caret only while the
	/// Milliseconds part is below 500, so it shows for the first half of each second: 1.3 s gives
	/// 300 and is visible, 1.7 s gives 700 and is hidden.
	/// </summary>
	private TimeSpan MyCarotTime;
	private DateTime MyLastTime = DateTime.Now;
	private bool MyAllowClear;
	private bool ShowScrollbar;
	/// <summary>
	/// Set by every editing helper. AddHistory records a new undo entry only when this is set, or
	/// while the history holds fewer than two entries, and then clears it.
	/// </summary>
	private bool AddedText;
	private PopupMenu MyMenu = new PopupMenu();
	private event VObject MyTextChanged;
	public event VObject TextChanged {
	    add { MyTextChanged += value; }
	    remove { MyTextChanged -= value; }
	}
	private event VObject MyOnEnterPressed;
	public event VObject OnEnterPressed {
	    add { MyOnEnterPressed += value; }
	    remove { MyOnEnterPressed -= value; }
	}
	private event VObject MyOnEscapePressed;
	public event VObject OnEscapePressed {
	    add { MyOnEscapePressed += value; }
	    remove { MyOnEscapePressed -= value; }
	}
	private event VObjectInt MyOnUpDown;
	public event VObjectInt OnUpDown {
	    add { MyOnUpDown += value; }
	    remove { MyOnUpDown -= value; }
	}
	private event VObjectInt MyOnKeyPressed;
	public event VObjectInt OnKeyPressed {
	    add { MyOnKeyPressed += value; }
	    remove { MyOnKeyPressed -= value; }
	}

	/// <summary>
	/// Assigning Text = "" runs SetText, ClearHistory and AddHistory, so the box starts with one
	/// empty line and one history entry. UpdateMenu refers to the menu items by index, so their
	/// order (Cut, Copy, Paste, Undo, Redo, SelectAll, SelectNone) has to stay as added. The
	/// interface size handler added here is removed again in Dispose.
	/// </summary>
	public HCTextBox() {
	    ClipBounds = true;
	    IsSolid = true;
	    MyFont = Art.GetFont(Art.TextItemHeight * 0.5f);
	    Selectable = true;
	    Cursor = HCCursor.IBeam;
	    Text = "";
	    Height = Art.TextItemHeight + 4;
	    MyMenu.AddItem(new HCMenuItem("~Cut", "Cut", "Cut", new VObjectString(OnMenuPress), new ShortcutKey(Keys.Control, Keys.X)));
	    MyMenu.AddItem(new HCMenuItem("~Copy", "Copy", "Copy", new VObjectString(OnMenuPress), new ShortcutKey(Keys.Control, Keys.C)));
	    MyMenu.AddItem(new HCMenuItem("~Paste", "Paste", "Paste", new VObjectString(OnMenuPress), new ShortcutKey(Keys.Control, Keys.V)));
	    MyMenu.AddItem(new HCMenuItem("~Undo", "Undo", "Undo", new VObjectString(OnMenuPress), new ShortcutKey(Keys.Control, Keys.Z)));
	    MyMenu.AddItem(new HCMenuItem("~Redo", "Redo", "Redo", new VObjectString(OnMenuPress), new ShortcutKey(Keys.Control, Keys.Y), new ShortcutKey(Keys.LWin, Keys.Shift, Keys.Z)));
	    MyMenu.AddItem(new HCMenuItem("~SelectAll", "SelectAll", null, new VObjectString(OnMenuPress), new ShortcutKey(Keys.Control, Keys.A)));
	    MyMenu.AddItem(new HCMenuItem("~SelectNone", "SelectNone", null, new VObjectString(OnMenuPress), new ShortcutKey(Keys.Control, Keys.B)));
	    MyMenu.AddItem(new HCMenuItem("~SpecialCharacters", "SpecialCharacters", null, new VObjectString(OnMenuPress), new ShortcutKey(Keys.Control, Keys.Shift, Keys.K)));
	    Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
	}

	public bool ShowNumbers { get { return MyShowNumbers; } set { MyShowNumbers = value; } }

	/// <summary>
	/// Left margin for text. With line numbers on, the gutter widens as the line count gains
	/// digits. For example, 42 lines with TextHeight 20 give 2 + 10 + (int)(20 × 1.2) = 36.
	/// </summary>
	private int PaddingLeft {
	    get {
		if (ShowNumbers) {
		    if (MyLines.Count < 10) {
			return MyPaddingLeft + 10 + (int)(Art.TextHeight * 0.6F);
		    } else if (MyLines.Count < 100) {
			return MyPaddingLeft + 10 + (int)(Art.TextHeight * 1.2F);
		    } else if (MyLines.Count < 1000) {
			return MyPaddingLeft + 10 + (int)(Art.TextHeight * 1.8F);
		    } else {
			return MyPaddingLeft + 10 + (int)(Art.TextHeight * 2.4F);
		    }
		} else {
		    return MyPaddingLeft;
		}
	    }
	}

	/// <summary>
	/// Before swapping, the current state is written into the outgoing history (if an edit is
	/// pending), so that history still ends with the latest text. An empty incoming history is
	/// seeded with the current state, so Undo has a base entry to return to.
	/// </summary>
	public TextHistory History {
	    get { return MyHistory; }
	    set {
		if (MyHistory != value) {
		    AddHistory();
		    MyHistory = value;
		    if (MyHistory.Count == 0)
			AddHistory();
		}
	    }
	}

	/// <summary>
	/// Negative values are stored as 0, so code that needs to detect a step past column 0 must use
	/// MySelectPos instead.
	/// </summary>
	private int SelectPos {
	    get { return MySelectPos; }
	    set {
		MySelectPos = value;
		if (MySelectPos < 0)
		    MySelectPos = 0;
	    }
	}

	private HCFont GetFont() {
	    if (MyCustomFont == null)
		return MyFont;
	    else
		return MyCustomFont;
	}

	/// <summary>
	/// Line height is 1.3 times the active font size, truncated. A size of 10 gives 13 pixels.
	/// Scrolling, hit testing and the scrollbar all step by this value.
	/// </summary>
	private int GetLineHeight() {
	    if (MyCustomFont == null)
		return (int)(MyFont.Size * 1.3);
	    else
		return (int)(MyCustomFont.Size * 1.3);
	}

	/// <summary>
	/// The first change copies the default font into MyCustomFont. Later changes only edit that
	/// copy, and MyFont itself is left as it was.
	/// </summary>
	public string FontName {
	    get { return MyFont.Name; }
	    set {
		if (MyCustomFont == null)
		    MyCustomFont = MyFont.Duplicate();
		if (MyCustomFont.Name != value) {
		    MyCustomFont.Name = value;
		    MyCharWidths.Clear();
		}
	    }
	}

	public double FontSize {
	    get { return MyFont.Size; }
	    set {
		if (MyCustomFont == null)
		    MyCustomFont = MyFont.Duplicate();
		if (MyCustomFont.Size != value) {
		    MyCustomFont.Size = value;
		    MyCharWidths.Clear();
		}
	    }
	}

	/// <summary>
	/// A new parse type reparses every line, so each character's CharTypes matches the new language
	/// before the next paint.
	/// </summary>
	public TextBoxParseTypes ParseType {
	    get { return MyParseType; }
	    set {
		if (MyParseType != value) {
		    MyParseType = value;
		    Parse();
		    Invalidate();
		}
	    }
	}

	/// <summary>
	/// OnRender looks at the Over and Focus sets only inside the MyCustom branch, so CustomizeOver
	/// and CustomizeFocus change nothing on screen until Customize has also been called.
	/// </summary>
	private bool MyCustom;
	private bool MyCustomOver;
	private bool MyCustomFocus;
	private HCBrush CBackBrush;
	private HCBrush CFontBrush;
	private BorderTypes CBorderType;
	private HCPen CBorderPen;
	private HCFont MyCustomFont;
	private HCBrush COverBackBrush;
	private HCBrush COverFontBrush;
	private HCPen COverBorderPen;
	private HCBrush CFocusBackBrush;
	private HCBrush CFocusFontBrush;
	private HCPen CFocusBorderPen;

	/// <summary>
	/// CustomizeOver and CustomizeFocus build their pens from this width and from CBorderType, so
	/// Customize must run first for all three borders to match.
	/// </summary>
	private int CBorderWidth = 1;

	/// <summary>
	/// Both paddings grow with the border width (a width of 3 gives 5), so text and caret stay
	/// clear of the border.
	/// </summary>
	public void Customize(HCColor NewBackColor, HCColor NewFontColor, BorderTypes NewBorderType, HCColor NewBorderColor, int NewBorderWidth) {
	    MyCustom = true;
	    CBackBrush = new HCBrush(NewBackColor);
	    CFontBrush = new HCBrush(NewFontColor);
	    CBorderType = NewBorderType;
	    CBorderWidth = NewBorderWidth;
	    Padding = NewBorderWidth + 2;
	    MyPaddingLeft = NewBorderWidth + 2;
	    CBorderPen = new HCPen(NewBorderColor, NewBorderWidth);
	    CBorderPen.DashStyle = NewBorderType;
	}

	public void CustomizeOver(HCColor NewBackColor, HCColor NewFontColor, HCColor NewBorderColor) {
	    MyCustomOver = true;
	    COverBackBrush = new HCBrush(NewBackColor);
	    COverFontBrush = new HCBrush(NewFontColor);
	    COverBorderPen = new HCPen(NewBorderColor, CBorderWidth);
	    COverBorderPen.DashStyle = CBorderType;
	}

	public void CustomizeFocus(HCColor NewBackColor, HCColor NewFontColor, HCColor NewBorderColor) {
	    MyCustomFocus = true;
	    CFocusBackBrush = new HCBrush(NewBackColor);
	    CFocusFontBrush = new HCBrush(NewFontColor);
	    CFocusBorderPen = new HCPen(NewBorderColor, CBorderWidth);
	    CFocusBorderPen.DashStyle = CBorderType;
	}


	/// <summary>
	/// X and Y are in control coordinates. Callers pass -1,-1 to mean the pointer is outside, so
	/// the scrollbar then shows only while focused. The grab zone is a strip at the right edge,
	/// half a system scroll bar wide plus 3 pixels. When every line already fits in Height - 4, the
	/// scrollbar is hidden again.
	/// </summary>
	private void CheckShowScrollbar(int X, int Y) {
	    ShowScrollbar = Multiline && Enabled & Visible && (Focused || (X >= 0 && Y >= 0 && X < Width && Y < Height));
	    if (ShowScrollbar && X >= Width - 3 - SystemInformation.VerticalScrollBarWidth / 2) {
		if (GetLineHeight() * MyLines.Count > Height - 4) {
		    Cursor = HCCursor.Hand;
		} else {
		    ShowScrollbar = false;
		    Cursor = HCCursor.IBeam;
		}
	    } else {
		Cursor = HCCursor.IBeam;
	    }
	}

	public bool AllowClear { get { return MyAllowClear; } set { MyAllowClear = value; } }

	/// <summary>
	/// Only the default font is rebuilt here. A custom font keeps its size, but the width cache is
	/// cleared anyway.
	/// </summary>
	private void Art_OnInterfaceSizeChanged() {
	    MyFont = Art.GetFont(Art.TextItemHeight * 0.5f);
	    MyCharWidths.Clear();
	}

	/// <summary>
	/// AddHistory runs first so a pending edit becomes a history entry before Undo and Redo
	/// visibility is judged. HistoryIndex counts entries up to the current state, so Undo needs
	/// more than one entry behind it, and Redo needs entries beyond it. The local Text is the
	/// selection; this.Text is the whole content.
	/// </summary>
	private void UpdateMenu() {
	    AddHistory();
	    string Text = SelectedText;
	    MyMenu[0].Visible = !ReadOnly & Text.Length > 0;
	    MyMenu[1].Visible = Text.Length > 0;
	    bool Exists = false;
	    Exists = HCClipboard.ContainsText();
	    MyMenu[2].Visible = !ReadOnly & Exists;
	    MyMenu[3].Visible = !ReadOnly & MyHistory.HistoryIndex > 1;
	    MyMenu[4].Visible = !ReadOnly & MyHistory.HistoryIndex < MyHistory.Count;
	    MyMenu[5].Visible = MyLines.Count > 1 | this.Text.Length > 0;
	    MyMenu[6].Visible = Text.Length > 0;
	}

	/// <summary>
	/// A Cut in a read-only box still copies to the clipboard but leaves the text unchanged.
	/// AddText("") replaces the selection with nothing.
	/// </summary>
	private void OnMenuPress(object Sender, string NewId) {
	    string Text = null;
	    switch (NewId) {
		case "Cut": Text = SelectedText;
		    if (Text.Length > 0) {
			HCClipboard.SetText(Text);
			if (!ReadOnly) {
			    AddText("");
			    Invalidate();
			}
		    }
		    break;
		case "Copy": Text = SelectedText;
		    if (Text.Length > 0) {
			HCClipboard.SetText(Text);
		    }
		    break;
		case "Paste": if (!ReadOnly && HCClipboard.ContainsText()) {
			AddText(HCClipboard.GetText());
			Invalidate();
		    }
		    break;
		case "Undo": if (!ReadOnly) {
			Undo();
			Invalidate();
		    }
		    break;
		case "Redo": if (!ReadOnly) {
			Redo();
			Invalidate();
		    }
		    break;
		case "SelectAll": SelectAll();
		    break;
		case "SelectNone": SelectNone();
		    break;
		case "SpecialCharacters": SpecialCharacters();
		    break;
	    }
	}

	/// <summary>
	/// A CurrentCharacter of -1 means nothing was chosen. The character goes through AddChar, so
	/// its filtering of values applies here too.
	/// </summary>
	private void SpecialCharacters() {
	    CharacterForm Form1 = CharacterForm.Create();
	    if (Form1.ShowDialog(FindForm()) == DialogResult.OK) {
		if (Form1.CurrentCharacter > -1) {
		    AddChar(Form1.CurrentCharacter);
		}
	    }
	}

	/// <summary>
	/// Puts the anchor at offset 0 and the caret after the last character of the last line.
	/// </summary>
	public void SelectAll() {
	    MySelectionStart = 0;
	    SelectLine = MyLines.Count - 1;
	    SelectPos = MyLines[SelectLine].Length;
	    Invalidate();
	    AddHistory();
	}

	/// <summary>
	/// Collapses the selection by moving the anchor onto the caret. The caret itself stays where it
	/// is.
	/// </summary>
	public void SelectNone() {
	    MySelectionStart = GetPos(SelectPos, SelectLine);
	    Invalidate();
	}

	~HCTextBox() {
	    if (MyTimer != null) {
		MyTimer.Dispose();
		MyTimer = null;
	    }
	}

	/// <summary>
	/// Disposes every custom brush and pen that Customize, CustomizeOver and CustomizeFocus may
	/// have created, and stops the blink timer.
	/// </summary>
	public override void Dispose() {
	    Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
	    if (MyTimer != null) {
		MyTimer.Dispose();
		MyTimer = null;
	    }
	    if (CBackBrush != null) CBackBrush.Dispose();
	    if (CFontBrush != null) CFontBrush.Dispose();
	    if (CBorderPen != null) CBorderPen.Dispose();
	    if (COverBackBrush != null) COverBackBrush.Dispose();
	    if (COverFontBrush != null) COverFontBrush.Dispose();
	    if (COverBorderPen != null) COverBorderPen.Dispose();
	    if (CFocusBackBrush != null) CFocusBackBrush.Dispose();
	    if (CFocusFontBrush != null) CFocusFontBrush.Dispose();
	    if (CFocusBorderPen != null) CFocusBorderPen.Dispose();
	    base.Dispose();
	}

	public bool AllowTab { get { return MyAllowTab; } set { MyAllowTab = value; } }

	/// <summary>
	/// The value is clamped to 0 through Text.Length, counting each line break as two characters,
	/// the same way GetPos does.
	/// </summary>
	public int SelectionStart {
	    get { return MySelectionStart; }
	    set {
		if (value < 0) {
		    value = 0;
		} else {
		    string Text = this.Text;
		    if (value > Text.Length) {
			value = Text.Length;
		    }
		}
		MySelectionStart = value;
		Invalidate();
	    }
	}

	/// <summary>
	/// The next paint keeps this StartLine as long as the text is taller than the box, because the
	/// caret line then sits exactly at the top edge.
	/// </summary>
	public void MoveSelectionToTop() {
	    StartLine = SelectLine;
	    Invalidate();
	}

	public int SelectionLength {
	    get { return GetPos(SelectPos, SelectLine) - MySelectionStart; }
	    set {
		int Val = MySelectionStart + value;
		if (Val < 0) {
		    Val = 0;
		} else {
		    string Text = this.Text;
		    if (Val > Text.Length) {
			Val = Text.Length;
		    }
		}
		SetPos(Val);
	    }
	}

	/// <summary>
	/// A grapheme that measures zero width is given 35% of the width of "A" so it still takes up
	/// space. A tab is then given TextItemHeight as its width. Each result is cached per string, so
	/// later lookups skip the canvas.
	/// </summary>
	private HCSizeD MeasureChar(HCGraphics Canvas, string C) {
	    if (string.IsNullOrEmpty(C)) {
		return new HCSizeD(0, 0);
	    } else {
		if (MyCharWidths.ContainsKey(C)) {
		    return MyCharWidths[C];
		} else {
		    HCSizeD Result = Canvas.MeasureString(C, GetFont(), 1000, Art.SFormat);
		    if (Result.Width == 0) {
			Result = Canvas.MeasureString("A", GetFont(), 1000, Art.SFormat);
			Result.Width *= 0.35F;
		    }
		    // Tabs
		    if (C[0] == 9) {
			Result = new HCSizeD(Art.TextItemHeight, Result.Height);
		    }
		    MyCharWidths.Add(C, Result);
		    return Result;
		}
	    }
	}

	private HCSizeD MeasureString(HCGraphics Canvas, StringPlus Text) {
	    if (Text.Length == 0) {
		return new HCSizeD(0, 0);
	    } else {
		double HResult = 0;
		double VResult = 0;
		HCSizeD Size;
		string SText = Text.ToString();
		int[] CP = StringInfo.ParseCombiningCharacters(SText);
		int L = 0;
		for (int C = 0; C < CP.Length; C++) {
		    L = 1;
		    if (C == (CP.Length - 1)) {
			L = SText.Length - CP[C];
		    } else {
			L = CP[C + 1] - CP[C];
		    }
		    Size = MeasureChar(Canvas, SText.Substring(CP[C], L));
		    HResult += Size.Width;
		    if (Size.Height > VResult) {
			VResult = Size.Height;
		    }
		}
		return new HCSizeD(HResult, VResult);
	    }
	}

	public bool ReadOnly { get { return MyReadOnly; } set { MyReadOnly = value; } }

	/// <summary>
	/// Draws Text one grapheme at a time from X. Pos is the flat offset where Text begins and
	/// SelectionEnd is the caret offset; together with the anchor they decide which graphemes get
	/// the highlight. Highlighting happens only while focused. Otherwise, with a parser active, the
	/// colour comes from the CharTypes of the first character of each grapheme.
	/// </summary>
	private void DrawString(HCGraphics Canvas, StringPlus Text, HCBrush B, double X, double Y, int Pos, int SelectionEnd) {
	    bool S = false;
	    if (Text.Length > 0) {
		string SText = Text.ToString();
		int[] CP = StringInfo.ParseCombiningCharacters(SText);
		int L = 0;
		HCSizeD Size;
		string CText;
		for (int C = 0; C < CP.Length; C++) {
		    L = 1;
		    if (C == (CP.Length - 1)) {
			L = SText.Length - CP[C];
		    } else {
			L = CP[C + 1] - CP[C];
		    }
		    CText = SText.Substring(CP[C], L);
		    Size = MeasureChar(Canvas, CText);
		    // The selected range is half-open, from the smaller end up to but not including the
		    // larger. When anchor and caret are equal, S stays false.
		    if (MySelectionStart < SelectionEnd) {
			S = ((Pos + C) >= MySelectionStart && (Pos + C) < SelectionEnd);
		    } else if (MySelectionStart > SelectionEnd) {
			S = ((Pos + C) >= SelectionEnd && (Pos + C) < MySelectionStart);
		    }
		    if (S && Focused) {
			Canvas.FillFlatRectangle(ArtColors.HighlightBrush, new HCRectangle((int)Math.Round(X), (int)Math.Round(Y), (int)Math.Ceiling(Size.Width), (int)Math.Round(Size.Height)));
			Canvas.DrawString(CText, GetFont(), ArtColors.HighlightTextBrush, X, Y, Art.SFormat);
		    } else if (ParseType == TextBoxParseTypes.None) {
			Canvas.DrawString(CText, GetFont(), B, X, Y, Art.SFormat);
		    } else {
			switch (Text[CP[C]].Type) {
			    case CharTypes.DoubleQuote:
			    case CharTypes.SingleQuote:
				Canvas.DrawString(CText, GetFont(), IconColors.VeryDarkPurpleBrush, X, Y, Art.SFormat);
				break;
			    case CharTypes.SimpleNote:
			    case CharTypes.ComplexNote:
			    case CharTypes.HTMLNote:
				Canvas.DrawString(CText, GetFont(), IconColors.VeryDarkGreenBrush, X, Y, Art.SFormat);
				break;
			    case CharTypes.Symbol:
				Canvas.DrawString(CText, GetFont(), IconColors.VeryDarkRedBrush, X, Y, Art.SFormat);
				break;
			    case CharTypes.Word:
				Canvas.DrawString(CText, GetFont(), IconColors.VeryDarkBlueBrush, X, Y, Art.SFormat);
				break;
			    case CharTypes.CustomWord:
				Canvas.DrawString(CText, GetFont(), IconColors.LightishBlueBrush, X, Y, Art.SFormat);
				break;
			    default:
				Canvas.DrawString(CText, GetFont(), B, X, Y, Art.SFormat);
				break;
			}
		    }
		    X += Size.Width;
		}
	    }
	}

	/// <summary>
	/// Shortening existing text goes through the Text setter, which also clears the undo history.
	/// </summary>
	public int MaxLength {
	    get { return MyMaxLength; }
	    set {
		MyMaxLength = value;
		if (Text != null)
		    if (MyMaxLength > -1 && Text.Length > MyMaxLength) {
			Text = Text.Substring(0, MyMaxLength);
		    }
	    }
	}

	public char PasswordChar {
	    get { return MyPasswordChar; }
	    set { MyPasswordChar = value; }
	}

	public bool Password { get { return MyPassword; } set { MyPassword = value; } }

	public KeyboardTypes KeyboardType { get { return MyKeyboardType; } set { MyKeyboardType = value; } }

	/// <summary>
	/// Adds a trailing empty line only when the last line has text. No history entry or TextChanged
	/// event follows.
	/// </summary>
	public void ForceEmptyLine() {
	    if (Multiline) {
		if (MyLines[MyLines.Count - 1].Length != 0) {
		    MyLines.Add(new StringPlus(""));
		    Invalidate();
		}
	    }
	}

	public bool Multiline { get { return MyMultiline; } set { MyMultiline = value; } }

	/// <summary>
	/// The blink timer is created only if none exists, with a 500 ms period that matches the
	/// half-second test in OnRender.
	/// </summary>
	protected override void OnGotFocus() {
	    CheckShowScrollbar(-1, -1);
	    ResetCarot();
	    Invalidate();
	    if (MyTimer == null) MyTimer = new HCSafeTimer(new VObject(OnTick), 500, 500);
	}

	/// <summary>
	/// Resets the blink to its visible phase and recreates the timer, so the next tick comes a full
	/// period after the input. No timer is created while unfocused.
	/// </summary>
	private void ResetTimer() {
	    MyLastTime = DateTime.Now;
	    MyCarotTime = new TimeSpan();
	    if (MyTimer != null) {
		MyTimer.Dispose();
		MyTimer = null;
	    }
	    if (Focused)
		MyTimer = new HCSafeTimer(new VObject(OnTick), 500, 500);
	}

	/// <summary>
	/// Unlike ResetTimer, this keeps the running timer and only restarts the visible phase.
	/// </summary>
	private void ResetCarot() {
	    MyLastTime = DateTime.Now;
	    MyCarotTime = new TimeSpan();
	}

	/// <summary>
	/// Runs on the timer's thread. It stops the timer once the control has no host, and
	/// otherwise moves the blink update onto the UI thread. Exceptions from Invoke are discarded.
	/// </summary>
	private void OnTick(object State) {
	    if (Controls.Host == null) {
		if (MyTimer != null) {
		    MyTimer.Dispose();
		    MyTimer = null;
		}
	    } else {
		if (InvokeRequired) {
		    try {
			Invoke(new VEmpty(VTick));
		    } catch {
		    }
		} else {
		    VTick();
		}
	    }
	}

	/// <summary>
	/// Only CarotBox is invalidated, so a blink repaints just the caret. Nothing is repainted while
	/// the host has popups open.
	/// </summary>
	private void VTick() {
	    Rendering = false;
	    DateTime NewTime = DateTime.Now;
	    // Time is added between ticks instead of counting ticks, so a late tick still moves the
	    // blink phase by the real time that passed.
	    MyCarotTime = MyCarotTime.Add(NewTime - MyLastTime);
	    MyLastTime = NewTime;
	    if (Controls.Host != null && !Controls.Host.HasPopups) {
		Invalidate(CarotBox);
	    }
	    Rendering = true;
	}

	/// <summary>
	/// Stops the blink and drops any hover or press state on the clear button, which is only drawn
	/// while focused or hovered.
	/// </summary>
	protected override void OnLostFocus() {
	    CheckShowScrollbar(-1, -1);
	    if (MyTimer != null) {
		MyTimer.Dispose();
		MyTimer = null;
	    }
	    MyOverClear = false;
	    MyPressedClear = false;
	    Invalidate();
	}

	/// <summary>
	/// Selects the run of letters and digits around the caret. The first loop walks back to the
	/// run's start and places the anchor there; the caret is then restored and walks forward to the
	/// first non-letter-or-digit. For "foo bar" with the caret at 5, the walk back stops at 4
	/// because position 3 is a space, and the walk forward stops at 7, the line end, so "bar" is
	/// selected.
	/// </summary>
	public override bool OnDoubleClick() {
	    ResetTimer();
	    if (MyLines[SelectLine].Length > 0) {
		int P = SelectPos;
		int L = SelectLine;
		// First go back
		while (SelectPos > 0 || SelectLine > 0) {
		    SelectPos--;
		    if (SelectPos < 0) {
			SelectLine--;
			SelectPos = MyLines[SelectLine].Length;
		    } else {
			if (SelectPos == 0) break;
			if (!Char.IsLetterOrDigit(MyLines[SelectLine][SelectPos - 1].Value)) break;
		    }
		}
		MySelectionStart = GetPos(SelectPos, SelectLine);
		SelectPos = P;
		SelectLine = L;
		// Now go forward
		while (SelectPos < MyLines[SelectLine].Length) {
		    SelectPos++;
		    if (SelectPos >= MyLines[SelectLine].Length || !Char.IsLetterOrDigit((MyLines[SelectLine][SelectPos]).Value)) {
			break;
		    }
		}
		Invalidate();
	    }
	    return true;
	}

	/// <summary>
	/// Right button: focuses the box, refreshes item visibility and opens the context menu at the
	/// pointer. Left button: starts a clear-button press if hovering it, starts a scrollbar drag in
	/// the right-edge strip, or else places the caret at the pointer and collapses the selection
	/// onto it. Grabbed then lets OnMouseMove drag out a selection.
	/// </summary>
	public override void OnMouseDown(HCMouseEvent e) {
	    ResetTimer();
	    if (e.Button == MouseButtons.Right) {
		Rendering = false;
		if (!Focused) {
		    Focus();
		    Invalidate();
		}
		UpdateMenu();
		Controls.Host.ShowPopup(MyMenu, this, new HCPoint(e.X, e.Y));
		Rendering = true;
	    } else {
		Rendering = false;
		if (MyOverClear) {
		    MyPressedClear = true;
		    Invalidate();
		} else if (ShowScrollbar && e.X >= Width - 3 - SystemInformation.VerticalScrollBarWidth / 2) {
		    int Height = GetLineHeight();
		    // The pointer height maps to a fraction of the track, which sets the target first line
		    // NL = (lines - visible rows) × fraction. With Height 106, line height 20, 50 lines
		    // and Y 53: fraction 0.5, rows 100 / 20 = 5, so NL = 45 × 0.5 = 22. The view scrolls
		    // by moving the caret d lines, and OnRender then scrolls to keep the caret line
		    // visible. If the caret reaches the first or last line, each remaining step raises
		    // OnUpDown.
		    double P = (e.Y - 3) / (this.Height - 6.0);
		    if (P < 0) {
			P = 0;
		    } else if (P > 1) {
			P = 1;
		    }
		    int RC = (this.Height - 6) / Height;
		    int NL = (int)((MyLines.Count - RC) * P);
		    int d = Math.Abs(NL - StartLine);
		    if (NL > StartLine) {
			for (int i = 0; i < d; i++) {
			    GoDown();
			}
		    } else if (NL < StartLine) {
			for (int i = 0; i < d; i++) {
			    GoUp();
			}
		    }
		    ScrollGrabbed = true;
		    Focus();
		    Invalidate();
		} else {
		    HCPoint P = FindPosition(e.X, e.Y);
		    SelectPos = P.X;
		    SelectLine = P.Y;
		    MySelectionStart = GetPos(SelectPos, SelectLine);
		    Focus();
		    Invalidate();
		    Grabbed = true;
		    AddHistory();
		}
		Rendering = true;
	    }
	}

	/// <summary>
	/// Adds length + 2 for each line before Line, then Pos. With lines "ab" and "cde", GetPos(1, 1)
	/// = 4 + 1 = 5, which is the index of 'd' in Text "ab\r\ncde". A Line past the end yields the
	/// total over all lines.
	/// </summary>
	private int GetPos(int Pos, int Line) {
	    int Total = 0;
	    for (int i = 0; i < MyLines.Count; i++) {
		if (i == Line) {
		    Total += Pos;
		    break;
		} else {
		    Total += MyLines[i].Length + 2;
		}
	    }
	    return Total;
	}

	private void SetPos(int Pos) {
	    for (int i = 0; i < MyLines.Count; i++) {
		if (Pos > MyLines[i].Length) {
		    Pos -= MyLines[i].Length + 2;
		} else {
		    SelectLine = i;
		    SelectPos = Pos;
		    break;
		}
	    }
	}

	/// <summary>
	/// Each wheel event moves the caret one line, and the view follows it, so the selection
	/// collapses unless Shift is held.
	/// </summary>
	public override void OnMouseWheel(HCMouseEvent e) {
	    if (Multiline) {
		if (e.Delta < 0) {
		    GoDown();
		} else {
		    GoUp();
		}
	    }
	}

	/// <summary>
	/// A scrollbar drag uses the same fraction-to-line mapping as OnMouseDown. A selection drag
	/// moves only the caret, so the anchor set on mouse down stays fixed. Otherwise it tracks hover
	/// over the clear button.
	/// </summary>
	public override void OnMouseMove(HCMouseEvent e) {
	    if (ScrollGrabbed) {
		Rendering = false;
		int Height = GetLineHeight();
		double P = (e.Y - 3) / (this.Height - 6.0);
		if (P < 0) {
		    P = 0;
		} else if (P > 1) {
		    P = 1;
		}
		int RC = (this.Height - 6) / Height;
		int NL = (int)((MyLines.Count - RC) * P);
		int d = Math.Abs(NL - StartLine);
		if (NL > StartLine) {
		    for (int i = 0; i < d; i++) {
			GoDown();
		    }
		} else if (NL < StartLine) {
		    for (int i = 0; i < d; i++) {
			GoUp();
		    }
		}
		Invalidate();
		Rendering = true;
	    } else {
		Rendering = false;
		CheckShowScrollbar(e.X, e.Y);
		if (Grabbed) {
		    ResetTimer();
		    HCPoint P = FindPosition(e.X, e.Y);
		    if (SelectPos != P.X || SelectLine != P.Y) {
			SelectPos = P.X;
			SelectLine = P.Y;
			Invalidate();
		    }
		} else if (AllowClear & !ReadOnly & Enabled && (Focused || MyOver)) {
		    if (Text.Length > 0) {
			int Size = (int)(Art.PropertyMediumHeight * 0.5F);
			// Geometry must match the ClearButton computed in OnRender: a square half of
			// PropertyMediumHeight, inset half its size from the right and top, or centred
			// vertically in a box shorter than PropertyMediumHeight.
			HCRectangle ClearButton = new HCRectangle(Width - Size - Size / 2, Size / 2, Size, Size);
			if (Height < Art.PropertyMediumHeight) {
			    ClearButton = new HCRectangle(Width - Size - Size / 2, (Height - Size) / 2, Size, Size);
			}
			if (ClearButton.Contains(e.X, e.Y)) {
			    if (!MyOverClear) {
				MyOverClear = true;
				Cursor = HCCursor.Hand;
				Invalidate();
			    }
			} else {
			    if (MyOverClear) {
				MyOverClear = false;
				Cursor = HCCursor.IBeam;
				Invalidate();
			    }
			}
		    }
		}
		Rendering = true;
	    }
	}

	/// <summary>
	/// Ends any drag and snapshots the new caret. The clear action runs only if the button was
	/// pressed and the pointer is still over it on release. Because it sets AddedText and calls
	/// AddHistory, rather than using the Text setter, the clearing can be undone.
	/// </summary>
	public override void OnMouseUp(HCMouseEvent e) {
	    AddHistory();
	    Grabbed = false;
	    ScrollGrabbed = false;
	    if (MyPressedClear) {
		MyPressedClear = false;
		if (MyOverClear) {
		    SetText(new StringPlus(""), true);
		    MyOverClear = false;
		    Cursor = HCCursor.IBeam;
		    AddedText = true;
		    AddHistory();
		    if (MyTextChanged != null) {
			MyTextChanged(this);
		    }
		}
		Invalidate();
	    }
	}

	/// <summary>
	/// CheckShowScrollbar(0, 0) counts as inside the box, so the scrollbar appears on hover. The
	/// blink is reset only during a drag.
	/// </summary>
	public override void OnMouseEnter() {
	    CheckShowScrollbar(0, 0);
	    if (Grabbed) {
		ResetTimer();
	    }
	    MyOver = true;
	    Invalidate();
	}

	public override void OnMouseLeave() {
	    CheckShowScrollbar(-1, -1);
	    if (Grabbed) {
		ResetTimer();
	    }
	    MyOver = false;
	    MyOverClear = false;
	    MyPressedClear = false;
	    Invalidate();
	}

	/// <summary>
	/// Maps a control-space point to a (column, line) pair. It first repeats OnRender's horizontal
	/// and vertical scroll adjustments, so the hit test uses the offsets the user sees. The Step
	/// strings record how far it got for the error report. On any exception it logs the line
	/// contents (unless Password is set) and returns (0, 0).
	/// </summary>
	private HCPoint FindPosition(int X, int Y) {
	    string Step = "A";
	    try {
		if (StartLine > MyLines.Count) {
		    StartLine = MyLines.Count;
		}
		StringPlus Text = new StringPlus("");
		StringPlus LeftPart = new StringPlus("");
		StringPlus RightPart = new StringPlus("");
		if (Password) {
		    Text = new StringPlus(PasswordChar, SelectPos);
		    LeftPart = new StringPlus(PasswordChar, MyLines[SelectLine].Length - SelectPos);
		} else {
		    Text = MyLines[SelectLine].Substring(0, SelectPos);
		    LeftPart = MyLines[SelectLine].Substring(SelectPos);
		}
		HCSizeD Size;
		HCGraphics Graphics = CreateGraphics();
		HCSizeD LeftSize = MeasureString(Graphics, Text);
		HCSizeD RightSize = MeasureString(Graphics, LeftPart);
		double TX = LeftSize.Width + RightSize.Width;
		int VP = Padding;
		int LH = GetLineHeight();
		int TH = MyLines.Count * LH;
		int TP = SelectLine * LH;
		// Sideways scrolling happens only when the caret line is wider than Width - 10. The caret
		// is kept between PaddingLeft and half a line height before the right edge; otherwise text
		// starts at PaddingLeft.
		if (TX > Width - 10) {
		    if (StartLeft + LeftSize.Width > Width - Padding - LH * 0.5) {
			StartLeft = Width - Padding - (int)(LH * 0.5) - (int)LeftSize.Width;
		    } else if (StartLeft + LeftSize.Width < PaddingLeft) {
			StartLeft = PaddingLeft - (int)LeftSize.Width;
		    }
		} else {
		    StartLeft = PaddingLeft;
		}
		if (Multiline) {
		    if (TH > Height - 2) {
			VP = Padding - (StartLine * LH);
			if (VP + TP < Padding) {
			    StartLine = SelectLine;
			    VP = Padding - (StartLine * LH);
			} else if (VP + TP > Height - Padding - LH) {
			    StartLine = SelectLine - (Height - Padding - Padding) / LH + 1;
			    VP = Padding - (StartLine * LH);
			}
		    } else {
			StartLine = 0;
		    }
		} else {
		    VP = (Height - LH) / 2;
		}
		Step = "F";
		double P = 0;
		// Row is the distance below the first line's top divided by the line height, clamped to an
		// existing line. With VP 2, line height 20 and Y 45 it is 43 / 20 = 2.
		int R = (-VP + Y) / LH;
		int SelPos = 0;
		if (R >= MyLines.Count) R = MyLines.Count - 1;
		if (R < 0) R = 0;
		int L = -StartLeft + X;
		Step = "G(" + R + ")";
		StringPlus LineText = MyLines[R];
		bool Found = false;
		string SText = LineText.ToString();
		Step = "H(" + SText.Length + ")";
		if (SText.Length > 0) {
		    int[] CP = StringInfo.ParseCombiningCharacters(SText);
		    Step = "I(" + CP.Length + ")";
		    int Len = 0;
		    for (int C = 0; C < CP.Length; C++) {
			Len = 1;
			if (C == (CP.Length - 1)) {
			    Len = SText.Length - CP[C];
			} else {
			    Len = CP[C + 1] - CP[C];
			}
			Size = MeasureChar(Graphics, SText.Substring(CP[C], Len));

			P += Size.Width;
			// The caret goes before a grapheme when the click lands in its left half, and after it
			// otherwise. With 8-pixel letters in "abc" and L = 13, the loop passes 'a' (P = 8) and
			// stops at 'b' (P = 16); 13 is not below the midpoint 12, so the column is 2. A click
			// past the line's end leaves Found false and puts the caret at the line end.
			if (L < P) {
			    if (L < P - Size.Width / 2) {
				SelPos = C;
			    } else {
				SelPos = C + 1;
			    }
			    Found = true;
			    break;
			}
		    }
		}
		Graphics.Dispose();
		if (!Found) SelPos = LineText.Length;
		return new HCPoint(SelPos, R);
	    } catch (Exception Exp) {
		HCStringBuilder T = new HCStringBuilder();
		if (MyLines != null && !Password) {
		    for (int i = 0; i < MyLines.Count; i++) {
			T.Append(" Line " + (i + 1) + " " + MyLines[i]);
		    }
		}
		Tools.TrackError("TEMP Textbox FindPosition " + Exp.Message + " " + X + "," + Y + " " + Step + " " + T.ToString());
		return new HCPoint(0, 0);
	    }
	}

	/// <summary>
	/// Empties the undo list and clears the pending-edit flag; callers add a fresh base entry
	/// afterwards.
	/// </summary>
	private void ClearHistory() {
	    MyHistory.Clear();
	    MyHistory.HistoryIndex = 0;
	    AddedText = false;
	}

	/// <summary>
	/// HistoryIndex counts entries up to and including the current state, so entry HistoryIndex - 1
	/// is what Undo returns from. With no pending edit and more than one entry, nothing is
	/// recorded. Otherwise redo entries beyond the index are dropped. An entry equal to the current
	/// one is not repeated. An entry with the same text but a new selection replaces the current
	/// entry, so caret moves add no undo steps.
	/// </summary>
	private void AddHistory() {
	    if (!AddedText && MyHistory.Count > 1) {
		AddedText = false;
		return;
	    }
	    AddedText = false;
	    while (MyHistory.Count > MyHistory.HistoryIndex) {
		MyHistory.RemoveAt(MyHistory.HistoryIndex);
	    }
	    string Text = this.Text;
	    int End = GetPos(SelectPos, SelectLine);
	    TextHistoryItem Item = new TextHistoryItem(Text, MySelectionStart, End);
	    if (MyHistory.HistoryIndex > 0 && MyHistory[MyHistory.HistoryIndex - 1] == Item) return;
	    if (MyHistory.HistoryIndex > 0 && MyHistory[MyHistory.HistoryIndex - 1].Text == Item.Text) {
		MyHistory[MyHistory.HistoryIndex - 1] = new TextHistoryItem(Text, MySelectionStart, End);
	    } else {
		MyHistory.Add(new TextHistoryItem(Text, MySelectionStart, End));
		MyHistory.HistoryIndex++;
	    }
	}

	/// <summary>
	/// A pending edit is first stored so it can itself be undone. With entries A, B and C and index
	/// 3, the index drops to 2 and B is restored. The anchor is clamped to the restored text
	/// length, and SetPos places the caret at the stored end offset.
	/// </summary>
	public bool Undo() {
	    if (AddedText) AddHistory();
	    if (MyHistory.HistoryIndex > 1) {
		Tools.WriteLine("Undo " + MyHistory.HistoryIndex);
		MyHistory.HistoryIndex--;
		TextHistoryItem Item = MyHistory[MyHistory.HistoryIndex - 1];
		SetText(new StringPlus(Item.Text), false);
		MySelectionStart = Item.Start;
		if (MySelectionStart > Item.Text.Length) {
		    MySelectionStart = Item.Text.Length;
		}
		SetPos(Item.End);
		return true;
	    } else {
		return false;
	    }
	}

	/// <summary>
	/// A pending edit is stored first; as in AddHistory, storing it drops any redo entries beyond
	/// the index. Stepping forward restores entry HistoryIndex - 1 after the increment.
	/// </summary>
	public bool Redo() {
	    if (AddedText) AddHistory();
	    if (MyHistory.HistoryIndex < MyHistory.Count) {
		Tools.WriteLine("Redo " + MyHistory.HistoryIndex);
		MyHistory.HistoryIndex++;
		TextHistoryItem Item = MyHistory[MyHistory.HistoryIndex - 1];
		SetText(new StringPlus(Item.Text), false);
		MySelectionStart = Item.Start;
		SetPos(Item.End);
		return true;
	    } else {
		return false;
	    }
	}

	/// <summary>
	/// Lines are joined with "\r\n" whatever endings the text was set with, so every offset in the
	/// class counts a break as two characters. Setting Text replaces the whole history with one
	/// entry, so a programmatic set cannot be undone.
	/// </summary>
	public override string Text {
	    get {
		HCStringBuilder SB = new HCStringBuilder();
		for (int i = 0; i < MyLines.Count; i++) {
		    if (i > 0) SB.Append("\r\n");
		    SB.Append(MyLines[i].ToString());
		}
		return SB.ToString();
	    }
	    set {
		SetText(new StringPlus(value), true);
		ClearHistory();
		AddHistory();
		Invalidate();
	    }
	}

	/// <summary>
	/// Flat offset of the first character of the caret line, using the same two-per-break counting
	/// as GetPos.
	/// </summary>
	public int LineStart {
	    get {
		int Result = 0;
		for (int i = 0; i < SelectLine; i++) {
		    Result += MyLines[i].Length + 2;
		}
		return Result;
	    }
	}

	/// <summary>
	/// Returns {column, line, length} for the start of the selection. If the caret is before the
	/// anchor, the caret is the start. Otherwise the walk goes back length offsets from the caret,
	/// spending an extra step at each break. With "ab" and "cd", anchor 1 and caret (1, 1) (offset
	/// 5, length 4), it yields {1, 0, 4}. The setter puts the anchor at that start and the caret
	/// length offsets after it.
	/// </summary>
	public int[] CurrentPosition {
	    get {
		int StartPos = SelectPos;
		int StartLine = SelectLine;
		int Len = SelectionLength;
		if (Len < 0) {
		    Len = -Len;
		} else {
		    int C = Len;
		    while (C > 0) {
			StartPos--;
			C--;
			if (StartPos < 0) {
			    if (StartLine > 0) {
				StartLine--;
				C--;
				StartPos = MyLines[StartLine].Length;
			    } else {
				StartPos = 0;
				break;
			    }
			}
		    }
		}
		return new int[3] { StartPos, StartLine, Len };
	    }
	    set {
		SelectPos = value[0];
		SelectLine = value[1];
		if (SelectLine >= MyLines.Count) SelectLine = MyLines.Count - 1;
		MySelectionStart = GetPos(SelectPos, SelectLine);
		SelectionLength = value[2];
	    }
	}

	/// <summary>
	/// Truncates to MaxLength, then splits on "\r\n" or "\n". A trailing break adds an empty last
	/// line, so "a\r\nb\r\n" gives "a", "b", "". The do-while adds at least one line even for empty
	/// input, and it loops only when Multiline, so a single-line box keeps only the text before the
	/// first break. With GoToEnd, multiline puts the caret at the very start, and single-line
	/// selects the whole line with the caret at its end. The lines are reparsed even after a logged
	/// failure.
	/// </summary>
	private void SetText(StringPlus value, bool GoToEnd) {
	    try {
		if (MaxLength > -1 && value.Length > MaxLength) {
		    value = value.Substring(0, MaxLength);
		}
		MyLines.Clear();
		int Start = 0;
		int NL = 0;
		int CC = 2;
		do {
		    NL = value.IndexOf("\r\n", Start);
		    if (NL == -1) {
			CC = 1;
			NL = value.IndexOf("\n", Start);
		    } else {
			CC = 2;
		    }
		    if (NL == -1) {
			MyLines.Add(value.Substring(Start, value.Length - Start));
			Start = value.Length;
		    } else {
			MyLines.Add(value.Substring(Start, NL - Start));
			Start = NL + CC;
			if (Start == value.Length) {
			    MyLines.Add(new StringPlus(""));
			}
		    }
		} while (Start < value.Length & Multiline);
		if (GoToEnd) {
		    if (Multiline) {
			SelectLine = 0;
			SelectPos = 0;
			MySelectionStart = GetPos(SelectPos, SelectLine);
		    } else {
			SelectLine = MyLines.Count - 1;
			SelectPos = MyLines[SelectLine].Length;
			SelectionLength = MyLines[SelectLine].Length;
			MySelectionStart = GetPos(0, SelectLine);
		    }
		}
	    } catch (Exception Exp) {
		Tools.TrackError("Set Text - " + Exp.Message + " - " + (Password ? "" : Tools.UrlEncode(value.ToString())) + " - " + (Password ? "" : Tools.UrlEncode(Text)) + " " + SelectionStart + " to " + SelectionLength);
	    }
	    Parse();
	}

	private void Parse() {
	    Parse(0, MyLines.Count);
	}

	/// <summary>
	/// Callers pass the first line and one past the last: Count to cover every line, or SelectLine
	/// + 1 for just the caret line. The None parse type leaves the lines as they are.
	/// </summary>
	private void Parse(int LineStart, int LineEnd) {
	    switch (MyParseType) {
		case TextBoxParseTypes.Script:
		    CodeParser.ParseScript(MyLines, LineStart, LineEnd);
		    break;
		case TextBoxParseTypes.CSS:
		    CodeParser.ParseCSS(MyLines, LineStart, LineEnd);
		    break;
		case TextBoxParseTypes.HTML:
		    CodeParser.ParseHTML(MyLines, LineStart, LineEnd);
		    break;
		case TextBoxParseTypes.XML:
		    CodeParser.ParseXML(MyLines, LineStart, LineEnd);
		    break;
		default:
		    break;
	    }
	}

	/// <summary>
	/// The column is clamped to the shorter line. The anchor follows the caret unless Shift is
	/// held, which extends the selection. On the first line, OnUpDown is raised with 1 so a
	/// listener can act on the key.
	/// </summary>
	private void GoUp() {
	    Rendering = false;
	    ResetCarot();
	    if (SelectLine > 0) {
		SelectLine--;
		if (SelectPos > MyLines[SelectLine].Length) {
		    SelectPos = MyLines[SelectLine].Length;
		}
		if (!KeyboardInfo.IsPressed(Keys.ShiftKey)) {
		    MySelectionStart = GetPos(SelectPos, SelectLine);
		}
		Invalidate();
		AddHistory();
	    } else if (MyOnUpDown != null) {
		MyOnUpDown(this, 1);
	    }
	    Rendering = true;
	}

	/// <summary>
	/// Same as GoUp in the other direction; on the last line it raises OnUpDown with -1.
	/// </summary>
	private void GoDown() {
	    Rendering = false;
	    ResetCarot();
	    if (SelectLine < MyLines.Count - 1) {
		SelectLine++;
		if (SelectPos > MyLines[SelectLine].Length) {
		    SelectPos = MyLines[SelectLine].Length;
		}
		if (!KeyboardInfo.IsPressed(Keys.ShiftKey)) {
		    MySelectionStart = GetPos(SelectPos, SelectLine);
		}
		Invalidate();
		AddHistory();
	    } else if (MyOnUpDown != null) {
		MyOnUpDown(this, -1);
	    }
	    Rendering = true;
	}

	/// <summary>
	/// With Ctrl, it steps back until the character just before the caret is either of the two
	/// space literals, crossing line starts as needed. Without Ctrl, it steps one position and
	/// wraps to the end of the previous line. MySelectPos is used so the step to -1 is seen before
	/// the property clamps it. At the start of the text without Shift, any selection collapses onto
	/// the caret.
	/// </summary>
	private void GoLeft() {
	    Rendering = false;
	    ResetCarot();
	    if (KeyboardInfo.IsPressed(Keys.ControlKey)) {
		while (SelectPos > 0 || SelectLine > 0) {
		    MySelectPos--;
		    if (MySelectPos < 0) {
			SelectLine--;
			MySelectPos = MyLines[SelectLine].Length;
		    } else {
			if (MySelectPos == 0) break;
			CharPlus C = MyLines[SelectLine][MySelectPos - 1];
			if (C.Value == ' ' || C.Value == ' ') break;
		    }
		}
		if (!KeyboardInfo.IsPressed(Keys.ShiftKey)) {
		    MySelectionStart = GetPos(MySelectPos, SelectLine);
		}
		Invalidate();
	    } else {
		if (MySelectPos > 0 || SelectLine > 0) {
		    MySelectPos--;
		    if (MySelectPos < 0) {
			SelectLine--;
			MySelectPos = MyLines[SelectLine].Length;
		    }
		    if (!KeyboardInfo.IsPressed(Keys.ShiftKey)) {
			MySelectionStart = GetPos(MySelectPos, SelectLine);
		    }
		    Invalidate();
		} else {
		    if (!KeyboardInfo.IsPressed(Keys.ShiftKey)) {
			int Pos = GetPos(MySelectPos, SelectLine);
			if (MySelectionStart != Pos) {
			    SelectionStart = Pos;
			    Invalidate();
			}
		    }
		}
	    }
	    AddHistory();
	    Rendering = true;
	}

	private void GoRight() {
	    Rendering = false;
	    ResetCarot();
	    // With Ctrl, it steps forward until the character just passed is a space literal. Passing
	    // a line end stops at column 0 of the next line.
	    if (KeyboardInfo.IsPressed(Keys.ControlKey)) {
		while (SelectPos < MyLines[SelectLine].Length ||
			SelectLine < MyLines.Count - 1) {
		    SelectPos++;
		    if (SelectPos > MyLines[SelectLine].Length) {
			SelectPos = 0;
			SelectLine++;
			break;
		    }
		    CharPlus C = MyLines[SelectLine][SelectPos - 1];
		    if (C.Value == ' ' || C.Value == ' ') break;
		}
		if (!KeyboardInfo.IsPressed(Keys.ShiftKey)) {
		    MySelectionStart = GetPos(SelectPos, SelectLine);
		}
		Invalidate();
	    } else {
		if (SelectPos < MyLines[SelectLine].Length ||
			SelectLine < MyLines.Count - 1) {
		    SelectPos++;
		    if (SelectPos > MyLines[SelectLine].Length) {
			SelectPos = 0;
			SelectLine++;
		    }
		    if (!KeyboardInfo.IsPressed(Keys.ShiftKey)) {
			MySelectionStart = GetPos(SelectPos, SelectLine);
		    }
		    Invalidate();
		} else {
		    if (!KeyboardInfo.IsPressed(Keys.ShiftKey)) {
			int Pos = GetPos(SelectPos, SelectLine);
			if (MySelectionStart != Pos) {
			    SelectionStart = Pos;
			    Invalidate();
			}
		    }
		}
	    }
	    AddHistory();
	    Rendering = true;
	}

	/// <summary>
	/// Ctrl also moves to the first line. Shift keeps the anchor so the selection grows.
	/// </summary>
	private void GoHome() {
	    ResetCarot();
	    SelectPos = 0;
	    if (KeyboardInfo.IsPressed(Keys.ControlKey)) {
		SelectLine = 0;
	    }
	    if (!KeyboardInfo.IsPressed(Keys.ShiftKey)) {
		MySelectionStart = GetPos(SelectPos, SelectLine);
	    }
	    Invalidate();
	    AddHistory();
	}

	/// <summary>
	/// Ctrl also moves to the last line before the column is set to its end.
	/// </summary>
	private void GoEnd() {
	    ResetCarot();
	    if (KeyboardInfo.IsPressed(Keys.ControlKey)) {
		SelectLine = MyLines.Count - 1;
	    }
	    SelectPos = MyLines[SelectLine].Length;
	    if (!KeyboardInfo.IsPressed(Keys.ShiftKey)) {
		MySelectionStart = GetPos(SelectPos, SelectLine);
	    }
	    Invalidate();
	    AddHistory();
	}

	/// <summary>
	/// The limit test uses the Text length, and the new break itself adds two characters to it. The
	/// caret line is split at the caret, the right part becomes the next line, and the caret and
	/// anchor move to its start.
	/// </summary>
	private void AddEnter() {
	    ResetCarot();
	    if (MaxLength == -1 || Text.Length < MaxLength) {
		AddedText = true;
		StringPlus LeftText = new StringPlus("");
		StringPlus RightText = new StringPlus("");
		LeftText = MyLines[SelectLine].Substring(0, SelectPos);
		RightText = MyLines[SelectLine].Substring(SelectPos);
		MyLines[SelectLine] = LeftText;
		SelectLine++;
		SelectPos = 0;
		MyLines.Insert(SelectLine, RightText);
		MySelectionStart = GetPos(SelectPos, SelectLine);
		Invalidate();
		if (MyTextChanged != null) {
		    MyTextChanged(this);
		}
		AddHistory();
	    }
	}

	/// <summary>
	/// A selection is removed by rebuilding the text without it and placing the caret at its start.
	/// Otherwise the character after the caret is removed, or, at a line end in multiline mode, the
	/// next line is joined onto this one. TextChanged is raised in every case.
	/// </summary>
	private void GoDelete() {
	    Rendering = false;
	    ResetCarot();
	    AddedText = true;
	    StringPlus LeftText = new StringPlus("");
	    StringPlus RightText = new StringPlus("");
	    int SelEnd = GetPos(SelectPos, SelectLine);
	    if (MySelectionStart != SelEnd) {
		int NP = SplitText(MySelectionStart, SelEnd, ref LeftText, ref RightText);
		SetText(LeftText + RightText, false);
		SetPos(NP);
		MySelectionStart = GetPos(SelectPos, SelectLine);
	    } else {
		LeftText = MyLines[SelectLine].Substring(0, SelectPos);
		RightText = MyLines[SelectLine].Substring(SelectPos);
		if (SelectPos < MyLines[SelectLine].Length) {
		    MyLines[SelectLine] = LeftText + RightText.Substring(1);
		} else if (Multiline && SelectLine < MyLines.Count - 1) {
		    MyLines[SelectLine] += MyLines[SelectLine + 1];
		    MyLines.RemoveAt(SelectLine + 1);
		}
	    }
	    Invalidate();
	    if (MyTextChanged != null) {
		MyTextChanged(this);
	    }
	    Rendering = true;
	}

	public override bool ProcessCmdKey(ShortcutKey keyData) {
	    // Home and End are tested on the full key before modifiers are stripped, so their Ctrl and
	    // Shift forms reach GoHome and GoEnd, which read the modifier keys themselves.
	    if (keyData.IsHome) {
		GoHome();
		return true;
	    } else if (keyData.IsEnd) {
		GoEnd();
		return true;
	    } else {
		keyData = keyData.Duplicate();
		keyData.RemoveModifiers();
		Keys Main = keyData.GetFirstKey();
		bool Ctrl;
		// Cut, copy and paste accept Ctrl or the left Windows key. Other shortcuts also require
		// Alt (Keys.Menu) to be up, so Ctrl+Alt combinations, which AltGr produces, are not taken
		// as shortcuts.
		if ((Main == Keys.V) || (Main == Keys.C) || (Main == Keys.X)) {
		    Ctrl = KeyboardInfo.IsPressed(Keys.ControlKey) || KeyboardInfo.IsPressed(Keys.LWin);
		} else {
		    Ctrl = !KeyboardInfo.IsPressed(Keys.Menu) && (KeyboardInfo.IsPressed(Keys.ControlKey) || KeyboardInfo.IsPressed(Keys.LWin));
		}
		string SText = null;
		switch (Main) {
		    case Keys.Menu:
		    case Keys.Apps:
			UpdateMenu();
			Controls.Host.ShowPopup(MyMenu, this, new HCPoint(CarotBox.Left, CarotBox.Top + CarotBox.Height / 2));
			break;
		    // Keys.Tab has the value 9, so it goes into the text as a tab character.
		    case Keys.Tab:
			if (!ReadOnly && AllowTab) {
			    AddChar((int)keyData.GetFirstKey());
			    Invalidate();
			    return true;
			}
			break;
		    case Keys.Z:
			if (!ReadOnly & Ctrl) {
			    Undo();
			    Invalidate();
			    return true;
			}
			break;
		    case Keys.Y:
			if (!ReadOnly & Ctrl) {
			    Redo();
			    Invalidate();
			    return true;
			}
			break;
		    case Keys.A:
			if (Ctrl) {
			    SelectAll();
			    return true;
			}
			break;
		    case Keys.B:
			if (Ctrl) {
			    SelectNone();
			    return true;
			}
			break;
		    case Keys.V:
			if (!ReadOnly & Ctrl) {
			    Paste();
			    return true;
			}
			break;
		    case Keys.C:
			if (Ctrl) {
			    SText = SelectedText;
			    if (!string.IsNullOrEmpty(SText)) {
				HCClipboard.SetText(SText);
			    }
			    return true;
			}
			break;
		    // Ctrl+Insert copies and Shift+Insert pastes. The key counts as handled even when
		    // neither applies.
		    case Keys.Insert:
			if (Ctrl) {
			    SText = SelectedText;
			    if (!string.IsNullOrEmpty(SText)) {
				HCClipboard.SetText(SText);
			    }
			} else if (!ReadOnly && KeyboardInfo.IsPressed(Keys.ShiftKey)) {
			    Paste();
			}
			return true;
		    case Keys.X:
			if (Ctrl) {
			    SText = SelectedText;
			    if (!string.IsNullOrEmpty(SText)) {
				HCClipboard.SetText(SText);
				if (!ReadOnly) {
				    AddText("");
				    Invalidate();
				}
			    }
			    return true;
			}
			break;
		    case Keys.Left:
			GoLeft();
			return true;
		    case Keys.Right:
			GoRight();
			return true;
		    case Keys.Home:
			GoHome();
			return true;
		    case Keys.End:
			GoEnd();
			return true;
		    case Keys.Up:
			GoUp();
			return true;
		    case Keys.Down:
			GoDown();
			return true;
		    case Keys.PageUp:
			for (int i = 0; i < 5; i++)
			    GoUp();
			return true;
		    case Keys.PageDown:
			for (int i = 0; i < 5; i++)
			    GoDown();
			return true;
		    // Shift+Delete acts as cut; a plain Delete removes forward.
		    case Keys.Delete:
			if (KeyboardInfo.IsPressed(Keys.ShiftKey)) {
			    SText = SelectedText;
			    if (!string.IsNullOrEmpty(SText)) {
				HCClipboard.SetText(SText);
				if (!ReadOnly) {
				    AddText("");
				    Invalidate();
				}
			    }
			} else if (!ReadOnly) {
			    GoDelete();
			}
			return true;
		    // Multiline inserts a break, reports 13 and consumes the key. Single-line only reports
		    // 13 and returns false, so the host can still handle Enter.
		    case Keys.Return:
			if (!ReadOnly) {
			    if (Multiline) {
				AddEnter();
				if (MyOnKeyPressed != null) {
				    MyOnKeyPressed(this, 13);
				}
				return true;
			    } else {
				if (MyOnKeyPressed != null) {
				    MyOnKeyPressed(this, 13);
				}
			    }
			}
			break;
		    case Keys.Escape:
			if (!ReadOnly && MyOnKeyPressed != null) {
			    MyOnKeyPressed(this, 27);
			}
			break;
		    case Keys.K:
			if (!ReadOnly & Ctrl && KeyboardInfo.IsPressed(Keys.ShiftKey)) {
			    Tools.Track(Tools.PlatformCode + "SpecialCharacters");
			    SpecialCharacters();
			    return true;
			}
			break;
		}
	    }
	    // False tells the caller the key was not used here.
	    return false;
	}

	/// <summary>
	/// No ReadOnly test here; each caller checks it first.
	/// </summary>
	private void Paste() {
	    if (HCClipboard.ContainsText()) {
		AddText(HCClipboard.GetText());
		Invalidate();
	    }
	}

	/// <summary>
	/// Enter and Escape events fire on key release, apart from the character reports that
	/// ProcessCmdKey sends through OnKeyPressed.
	/// </summary>
	public override void OnKeyUp(HCKeyEvent e) {
	    ResetTimer();
	    if (e.Key.IsReturn) {
		if (MyOnEnterPressed != null) {
		    MyOnEnterPressed(this);
		}
	    } else if (e.Key.IsEscape) {
		if (MyOnEscapePressed != null) {
		    MyOnEscapePressed(this);
		}
	    }
	    base.OnKeyUp(e);
	}

	/// <summary>
	/// Filters typed characters by KeyboardType. Backspace passes every filter, and types without a
	/// case here allow any character.
	/// </summary>
	private bool AllowKey(char NewKey) {
	    // Always allow backspace
	    if (NewKey == 8) {
		return true;
	    } else {
		switch (KeyboardType) {
		    case KeyboardTypes.Name:
			if (!Char.IsLetter(NewKey) && NewKey != '\'' && NewKey != '-' && NewKey != ' ') {
			    return false;
			}
			break;
		    case KeyboardTypes.EMail:
			if (!Char.IsLetterOrDigit(NewKey) && NewKey != '@' && NewKey != '-' && NewKey != '_' && NewKey != '.') {
			    return false;
			}
			break;
		    case KeyboardTypes.Url:
			if (!Char.IsLetterOrDigit(NewKey) && NewKey != ':' && NewKey != '-' && NewKey != '_' && NewKey != '+' && NewKey != '=' && NewKey != '?' && NewKey != '/' && NewKey != '.') {
			    return false;
			}
			break;
		    case KeyboardTypes.Number:
			if (!Char.IsDigit(NewKey)) {
			    return false;
			}
			break;
		    case KeyboardTypes.Decimal:
			if (!Char.IsDigit(NewKey) && NewKey != '.') {
			    return false;
			}
			break;
		    case KeyboardTypes.NumberPM:
			if (!Char.IsDigit(NewKey) && NewKey != '+' && NewKey != '-') {
			    return false;
			}
			break;
		    case KeyboardTypes.DecimalPM:
			if (!Char.IsDigit(NewKey) && NewKey != '.' && NewKey != '+' && NewKey != '-') {
			    return false;
			}
			break;
		    case KeyboardTypes.PhoneNumber:
			if (!Char.IsDigit(NewKey) && NewKey != '(' && NewKey != '+' && NewKey != ')' && NewKey != ' ') {
			    return false;
			}
			break;
		    case KeyboardTypes.Postcode:
			if (!Char.IsLetterOrDigit(NewKey) && NewKey != ' ') {
			    return false;
			}
			break;
		    case KeyboardTypes.Password:
			if (!Char.IsLetterOrDigit(NewKey)) {
			    return false;
			}
			break;
		    case KeyboardTypes.Username:
			if (!Char.IsLetterOrDigit(NewKey) && NewKey != ' ' && NewKey != '-' && NewKey != '_') {
			    return false;
			}
			break;
		}
	    }
	    return true;
	}

	public override void OnKeyPress(HCKeyEvent e) {
	    Rendering = false;
	    ResetTimer();
	    if (!ReadOnly) {
		if (AllowKey(e.KeyChar)) {
		    // Whitespace other than a plain space and control characters other than 8 and 127
		    // (deletions in AddChar) are not inserted here. Tabs come in through ProcessCmdKey
		    // when AllowTab is set.
		    if (e.KeyChar == ' ' || e.KeyChar == 8 || e.KeyChar == 127 || (!Char.IsControl(e.KeyChar) && !string.IsNullOrEmpty(e.KeyChar.ToString().Trim()))) {
			int KeyInt = e.KeyChar;
			AddChar(KeyInt);
			Invalidate();
		    }
		}
	    }
	    // Listeners get every key press, including those refused by ReadOnly or AllowKey.
	    if (MyOnKeyPressed != null) {
		MyOnKeyPressed(this, e.KeyChar);
	    }
	    Rendering = true;
	}

	/// <summary>
	/// Values 13, 3 and those above 0xFF0A are ignored, though AddedText is still set. A selection
	/// is replaced by the new character, or simply removed for 8 and 127. With no selection, both 8
	/// and 127 remove the character before the caret, joining with the previous line at column 0 in
	/// multiline mode. Insertion stops at MaxLength and at 5000 characters per line.
	/// </summary>
	private void AddChar(int L) {
	    AddedText = true;
	    if (L == 13 || L == 3 || L > 0xFF0A) {
		// Ignore
	    } else {
		int End = GetPos(SelectPos, SelectLine);
		StringPlus LeftText = new StringPlus("");
		StringPlus RightText = new StringPlus("");
		if (MySelectionStart != End) {
		    // Text is selected, remove it first
		    int NP = SplitText(MySelectionStart, End, ref LeftText, ref RightText);
		    if (L == 8 || L == 127) {
			SetText(LeftText + RightText, false);
			SetPos(NP);
		    } else {
			// SetText also applies MaxLength here, because this path skips the length check made
			// on the plain insert path.
			SetText(LeftText + new StringPlus((char)L) + RightText, false);
			SetPos(NP + 1);
		    }
		    MySelectionStart = GetPos(SelectPos, SelectLine);
		} else {
		    LeftText = MyLines[SelectLine].Substring(0, SelectPos);
		    RightText = MyLines[SelectLine].Substring(SelectPos);
		    if (L == 8 || L == 127) {
			if (SelectPos > 0) {
			    MyLines[SelectLine] = LeftText.Substring(0, LeftText.Length - 1) + RightText;
			    SelectPos -= 1;
			} else {
			    if (Multiline && SelectLine > 0) {
				SelectLine--;
				SelectPos = MyLines[SelectLine].Length;
				MyLines[SelectLine] += RightText;
				MyLines.RemoveAt(SelectLine + 1);
			    }
			}
			MySelectionStart = GetPos(SelectPos, SelectLine);
		    } else {
			if (MaxLength == -1 || Text.Length < MaxLength) {
			    if (MyLines[SelectLine].Length < 5000) {
				MyLines[SelectLine] = LeftText + new StringPlus((char)L) + RightText;
				SelectPos += 1;
				MySelectionStart = GetPos(SelectPos, SelectLine);
			    }
			}
		    }
		    // Only the caret line is reparsed on this path; the selection path reparsed everything
		    // through SetText.
		    Parse(SelectLine, SelectLine + 1);
		}
		if (MyTextChanged != null) {
		    MyTextChanged(this);
		}
	    }
	}

	public void Indent() {
	    AddHistory();
	    AddedText = true;
	    int SelStartLine = GetSelStartLine();
	    int SelEndLine = GetSelEndLine();
	    bool Inc = SelStartLine <= SelEndLine;
	    // Make the start line the lower line
	    if (!Inc) {
		int Bob = SelStartLine;
		SelStartLine = SelEndLine;
		SelEndLine = Bob;
	    }
	    for (int i = SelStartLine; i <= SelEndLine; i++) {
		MyLines[i] = new StringPlus("\t") + MyLines[i];
	    }
	    int SelCount = SelEndLine - SelStartLine + 1;
	    if (Inc) {
		MySelectionStart++;
		SelectPos++;
	    } else {
		MySelectionStart += SelCount;
		SelectPos++;
	    }
	    Parse();
	    Invalidate();
	}

	/// <summary>
	/// Removes one leading tab or space from each line in the range, and moves anchor and caret
	/// back the way Indent moves them forward. The caret is not moved below column 0.
	/// </summary>
	public void Unindent() {
	    AddHistory();
	    AddedText = true;
	    int SelStartLine = GetSelStartLine();
	    int SelEndLine = GetSelEndLine();
	    int SelStartLinePos = GetSelStartLinePos();
	    bool Inc = SelStartLine <= SelEndLine;
	    // Make the start line the lower line
	    if (!Inc) {
		int Bob = SelStartLine;
		SelStartLine = SelEndLine;
		SelEndLine = Bob;
	    }
	    int Indents = 0;
	    for (int i = SelStartLine; i <= SelEndLine; i++) {
		if (MyLines[i].StartsWith("\t") || MyLines[i].StartsWith(" ")) {
		    Indents++;
		    MyLines[i] = MyLines[i].Substring(1);
		}
	    }
	    if (Indents > 0) {
		if (Inc) {
		    MySelectionStart--;
		    if (SelectPos > 0) {
			SelectPos--;
		    }
		} else {
		    MySelectionStart -= Indents;
		    if (SelectPos > 0) {
			SelectPos--;
		    }
		}
		if (MySelectionStart < SelStartLinePos) {
		    MySelectionStart = SelStartLinePos;
		}
		Parse();
		Invalidate();
	    }
	}

	/// <summary>
	/// Prefixes "//" to each line in the range, moving positions two per line in the way Indent
	/// moves them one per line.
	/// </summary>
	public void Comment() {
	    AddHistory();
	    AddedText = true;
	    int SelStartLine = GetSelStartLine();
	    int SelEndLine = GetSelEndLine();
	    bool Inc = SelStartLine <= SelEndLine;
	    // Make the start line the lower line
	    if (!Inc) {
		int Bob = SelStartLine;
		SelStartLine = SelEndLine;
		SelEndLine = Bob;
	    }
	    for (int i = SelStartLine; i <= SelEndLine; i++) {
		MyLines[i] = new StringPlus("//") + MyLines[i];
	    }
	    int SelCount = SelEndLine - SelStartLine + 1;
	    if (Inc) {
		MySelectionStart += 2;
		SelectPos += 2;
	    } else {
		MySelectionStart += SelCount * 2;
		SelectPos += 2;
	    }
	    Parse();
	    Invalidate();
	}

	/// <summary>
	/// Removes a leading "//" from each line that has one, moving anchor and caret back by two per
	/// removal in the pattern of Comment.
	/// </summary>
	public void Uncomment() {
	    AddHistory();
	    AddedText = true;
	    int SelStartLine = GetSelStartLine();
	    int SelEndLine = GetSelEndLine();
	    int SelStartLinePos = GetSelStartLinePos();
	    bool Inc = SelStartLine <= SelEndLine;
	    // Make the start line the lower line
	    if (!Inc) {
		int Bob = SelStartLine;
		SelStartLine = SelEndLine;
		SelEndLine = Bob;
	    }
	    int Slashes = 0;
	    for (int i = SelStartLine; i <= SelEndLine; i++) {
		if (MyLines[i].StartsWith("//")) {
		    Slashes++;
		    MyLines[i] = MyLines[i].Substring(2);
		}
	    }
	    if (Slashes > 0) {
		if (Inc) {
		    MySelectionStart -= 2;
		    if (SelectPos > 1) {
			SelectPos -= 2;
		    }
		} else {
		    MySelectionStart -= Slashes * 2;
		    if (SelectPos > 1) {
			SelectPos -= 2;
		    }
		}
		if (MySelectionStart < SelStartLinePos) MySelectionStart = SelStartLinePos;
		Parse();
		Invalidate();
	    }
	}

	/// <summary>
	/// Line holding the anchor offset. An offset at a line's end counts as that line, one inside a
	/// break falls to the next, and one past the text gives 0.
	/// </summary>
	private int GetSelStartLine() {
	    int C = 0;
	    int Pos = MySelectionStart;
	    for (int i = 0; i < MyLines.Count; i++) {
		if (Pos <= C + MyLines[i].Length) {
		    return i;
		}
		C += MyLines[i].Length + 2;
	    }
	    return 0;
	}

	/// <summary>
	/// Anchor's column within its own line, found by the same scan as GetSelStartLine.
	/// </summary>
	private int GetSelStartLinePos() {
	    int C = 0;
	    int Pos = MySelectionStart;
	    for (int i = 0; i < MyLines.Count; i++) {
		if (Pos <= C + MyLines[i].Length) {
		    return Pos - C;
		}
		C += MyLines[i].Length + 2;
	    }
	    return 0;
	}

	/// <summary>
	/// Line holding the caret, found by re-scanning its flat offset.
	/// </summary>
	private int GetSelEndLine() {
	    int C = 0;
	    int Pos = GetPos(SelectPos, SelectLine);
	    for (int i = 0; i < MyLines.Count; i++) {
		if (Pos <= C + MyLines[i].Length) {
		    return i;
		}
		C += MyLines[i].Length + 2;
	    }
	    return 0;
	}

	/// <summary>
	/// Replaces the selection (or inserts at the caret) with L through SetText, so breaks in pasted
	/// text become lines in multiline mode and MaxLength applies. The caret lands after the
	/// inserted text and the selection collapses there.
	/// </summary>
	public void AddText(string L) {
	    AddedText = true;
	    int End = GetPos(SelectPos, SelectLine);
	    StringPlus LeftText = new StringPlus("");
	    StringPlus RightText = new StringPlus("");
	    int NP = SplitText(MySelectionStart, End, ref LeftText, ref RightText);
	    SetText(LeftText + new StringPlus(L) + RightText, false);
	    if (L == null) {
		SetPos(NP);
	    } else {
		SetPos(NP + L.Length);
	    }
	    MySelectionStart = GetPos(SelectPos, SelectLine);
	    if (MyTextChanged != null) {
		MyTextChanged(this);
	    }
	}

	/// <summary>
	/// Cuts the range from Text, whose "\r\n" joins match the two-per-break offsets, with the ends
	/// put in order. An out-of-range pair yields "" rather than throwing.
	/// </summary>
	public string SelectedText {
	    get {
		int Start = MySelectionStart;
		int End = GetPos(SelectPos, SelectLine);
		if (Start == End) {
		    return "";
		} else {
		    if (Start > End) {
			int A = Start;
			Start = End;
			End = A;
		    }
		    string T = Text;
		    if (Start >= 0 && End - Start <= T.Length - Start) {
			return T.Substring(Start, End - Start);
		    } else {
			return "";
		    }
		}
	    }
	}

	/// <summary>
	/// LeftText gets everything before the smaller offset and RightText everything after the
	/// larger, with "\r\n" between lines; the return is the smaller offset for the caller's new
	/// caret. With "ab" and "cd", offsets 1 and 5 give "a" and "d". An end exactly at a line end
	/// takes nothing from that line, and the next line starts with "\r\n": offsets 0 and 2 give ""
	/// and "\r\ncd".
	/// </summary>
	private int SplitText(int Start, int End, ref StringPlus LeftText, ref StringPlus RightText) {
	    if (Start > End) {
		int A = Start;
		Start = End;
		End = A;
	    }
	    int P = 0;
	    for (int i = 0; i < MyLines.Count; i++) {
		if (Start <= P + MyLines[i].Length) {
		    LeftText = LeftText + (MyLines[i].Substring(0, Start - P));
		    break;
		} else {
		    LeftText = LeftText + (MyLines[i] + new StringPlus("\r\n"));
		}
		P += MyLines[i].Length + 2;
	    }
	    P = 0;
	    for (int i = 0; i < MyLines.Count; i++) {
		if (End - P >= 0 && End - P < MyLines[i].Length) {
		    RightText = RightText + (MyLines[i].Substring(End - P));
		} else {
		    if (End < P) {
			RightText = RightText + (new StringPlus("\r\n") + MyLines[i]);
		    }
		}
		P += MyLines[i].Length + 2;
	    }
	    return Start;
	}

	/// <summary>
	/// Paints background, gutter, lines, caret, scrollbar, clear button and border, in that order.
	/// The scroll logic repeats FindPosition's, so hit testing matches the drawn layout. Any
	/// exception is logged with the caret state, and with the text unless Password is set.
	/// </summary>
	public override void OnRender(HCEvent e) {
	    e.Graphics.Smooth();
	    try {
		HCRectangle Area = new HCRectangle(0, 0, Width, Height);
		HCColor BackColor = ArtColors.Input;
		if (Enabled) {
		    if (MyCustom) {
			if (Focused && MyCustomFocus) {
			    e.Graphics.FillFlatRectangle(CFocusBackBrush, Area);
			    BackColor = CFocusBackBrush.Color;
			} else if (MyOver && MyCustomOver) {
			    e.Graphics.FillFlatRectangle(COverBackBrush, Area);
			    BackColor = COverBackBrush.Color;
			} else {
			    e.Graphics.FillFlatRectangle(CBackBrush, Area);
			    BackColor = CBackBrush.Color;
			}
			if (CBorderPen == null) {
			    Art.FillCutout(e.Graphics, ArtColors.ShadowBrush, Area);
			} else {
			    int O = (int)CBorderPen.Width - 1;
			    Art.FillCutout(e.Graphics, ArtColors.ShadowBrush, new HCRectangle(Area.Left + O, Area.Top + O, Area.Width - O - O, Area.Height - O - O));
			}
		    } else {
			e.Graphics.FillFlatRectangle(ArtColors.InputBrush, Area);
			Art.FillCutout(e.Graphics, ArtColors.ShadowBrush, Area);
		    }
		}
		// While the clear button can show, the width used for sideways scrolling is reduced, so
		// the caret is not hidden under the button.
		int NewWidth = Width;
		if (AllowClear && !ReadOnly && Enabled) {
		    if (Focused || MyOver) {
			NewWidth -= (int)(Art.PropertySmallHeight * 0.6);
		    }
		}
		if (StartLine > MyLines.Count) {
		    StartLine = MyLines.Count;
		}
		int SelEnd = GetPos(SelectPos, SelectLine);
		HCBrush FontBrush = null;
		if (Enabled) {
		    if (MyCustom) {
			if (Focused && MyCustomFocus) {
			    FontBrush = CFocusFontBrush;
			} else if (MyOver && MyCustomOver) {
			    FontBrush = COverFontBrush;
			} else {
			    FontBrush = CFontBrush;
			}
		    } else {
			FontBrush = ArtColors.InputTextBrush;
		    }
		} else {
		    FontBrush = ArtColors.CurrentGUI.GetBrush(128);
		}
		StringPlus LeftText = new StringPlus("");
		StringPlus RightText = new StringPlus("");
		StringPlus Text = new StringPlus("");
		if (Password) {
		    LeftText = new StringPlus(PasswordChar, SelectPos);
		    RightText = new StringPlus(PasswordChar, MyLines[SelectLine].Length - SelectPos);
		} else {
		    LeftText = MyLines[SelectLine].Substring(0, SelectPos);
		    RightText = MyLines[SelectLine].Substring(SelectPos);
		}
		HCSizeD LeftSize = MeasureString(e.Graphics, LeftText);
		HCSizeD RightSize = MeasureString(e.Graphics, RightText);
		double TX = LeftSize.Width + RightSize.Width;
		int HP = PaddingLeft;
		int VP = Padding;
		int L = 0;
		int LH = GetLineHeight();
		int TH = MyLines.Count * LH;
		int TP = SelectLine * LH;
		if (TX > NewWidth - 10) {
		    if (StartLeft + LeftSize.Width > NewWidth - Padding - LH * 0.5) {
			StartLeft = NewWidth - Padding - (int)(LH * 0.5) - (int)LeftSize.Width;
		    } else if (StartLeft + LeftSize.Width < PaddingLeft) {
			StartLeft = PaddingLeft - (int)LeftSize.Width;
		    }
		} else {
		    StartLeft = PaddingLeft;
		}
		HP = StartLeft;
		if (Multiline) {
		    if (TH > Height - 2) {
			VP = Padding - (StartLine * LH);
			if (VP + TP < Padding) {
			    StartLine = SelectLine;
			    VP = Padding - (StartLine * LH);
			} else if (VP + TP > Height - Padding - LH) {
			    StartLine = SelectLine - (Height - Padding - Padding) / LH + 1;
			    VP = Padding - (StartLine * LH);
			}
		    } else {
			StartLine = 0;
		    }
		} else {
		    VP = (Height - LH) / 2;
		}
		if (ShowNumbers) {
		    // Number splitter
		    e.Graphics.FillFlatRectangle(ArtColors.LightShadowBrush, StartLeft - PaddingLeft, 0, PaddingLeft - 2, Height);
		    e.Graphics.DrawLine(ArtColors.ShadowPen, StartLeft - MyPaddingLeft - 2, 0, StartLeft - MyPaddingLeft - 2, Height);
		}
		// L2 is the flat offset where the next drawn segment begins. It is advanced for lines
		// outside the clip too, so selection tests on later lines still use correct offsets.
		int L2 = 0;
		for (int i = 0; i < MyLines.Count; i++) {
		    L = VP + (i * LH);
		    if (L < e.Clip.Bottom) {
			if (L > e.Clip.Top - LH) {
			    if (ShowNumbers) {
				e.Graphics.DrawString((i + 1).ToString(), GetFont(), ArtColors.DarkShadowBrush, new HCRectangle(StartLeft - PaddingLeft + 4, L, PaddingLeft - 10, LH), Art.SRFormat);
			    }
			    // The caret line is drawn in two halves so the caret can sit exactly at the
			    // measured width of the left half.
			    if (i == SelectLine) {
				DrawString(e.Graphics, LeftText, FontBrush, HP, L + (LH - LeftSize.Height) / 2, L2, SelEnd);
				L2 += LeftText.Length;
				if (Focused) {
				    CarotBox = new HCRectangle(HP + (int)LeftSize.Width, L + 2, 2, LH - 3);
				    if (MyCarotTime.Milliseconds < 500) {
					e.Graphics.FillFlatRectangle(ArtColors.ShadowBrush, new HCRectangle(CarotBox.Left + 1, CarotBox.Top + 1, 1, CarotBox.Height - 1));
					e.Graphics.FillFlatRectangle(ArtColors.CarotBrush, new HCRectangle(CarotBox.Left, CarotBox.Top, 1, CarotBox.Height - 1));
				    }
				}
				DrawString(e.Graphics, RightText, FontBrush, HP + LeftSize.Width, L + (LH - RightSize.Height) / 2, L2, SelEnd);
				L2 += RightText.Length + 2;
			    } else {
				if (Password) {
				    Text = new StringPlus(PasswordChar, MyLines[i].Length);
				} else {
				    Text = MyLines[i];
				}
				HCSizeD MyS = MeasureString(e.Graphics, Text);
				DrawString(e.Graphics, Text, FontBrush, HP, L + (LH - MyS.Height) / 2, L2, SelEnd);
				L2 += Text.Length + 2;
			    }
			} else {
			    L2 += MyLines[i].Length + 2;
			}
		    } else {
			L2 += MyLines[i].Length + 2;
		    }
		}
		if (ShowScrollbar) {
		    if (Area.Height > 6) {
			// The thumb height is the visible share of the total text height, and its top is
			// StartLine's share of the line count. With a 106-pixel box, 50 lines and line height
			// 20, the thumb is 100 × 0.1 = 10 pixels, and StartLine 25 puts its top at 3 + 50.
			double HeightP = ((double)(Area.Height - 6)) / ((double)(MyLines.Count * LH));
			if (HeightP < 1) {
			    double CurrP = ((double)(Area.Height - 6)) * (StartLine / (double)MyLines.Count);
			    int ScrollSize = SystemInformation.VerticalScrollBarWidth / 2;
			    HCRectangle ScrollBar = new HCRectangle(Area.Right - 3 - ScrollSize, 3 + (int)(CurrP), ScrollSize, (int)((Area.Height - 6) * HeightP));
			    Art.FillRoundRectangle(e.Graphics, ArtColors.ShadowBrush, ScrollBar);
			}
		    }
		}

		if (AllowClear && !ReadOnly && Enabled) {
		    if (Focused || MyOver) {
			if (this.Text.Length > 0) {
			    HCRectangle ClearHolder = new HCRectangle(Width - Art.PropertySmallHeight - 6, 1, Art.PropertySmallHeight + 5, Height - 2);
			    // A gradient from transparent to a darkened background fades text out under the
			    // clear button.
			    HCBrush B = new HCBrush(ClearHolder, HCColors.Transparent, BackColor, 0);
			    HCColor Dark = new HCColor(180, BackColor);
			    B.LinearBlend = new HCLinearBlend(new HCColor[] { HCColors.Transparent, Dark, Dark }, new double[] { 0, 0.3, 1 });
			    e.Graphics.FillRectangle(B, ClearHolder);
			    B.Dispose();
			    int Size = (int)(Art.PropertyMediumHeight * 0.5F);
			    HCRectangle ClearButton = new HCRectangle(Width - Size - Size / 2, Size / 2, Size, Size);
			    if (Height < Art.PropertyMediumHeight) {
				ClearButton = new HCRectangle(Width - Size - Size / 2, (Height - Size) / 2, Size, Size);
			    }
			    if (MyPressedClear) {
				Art.DrawCircleButton(e.Graphics, ClearButton, PushButtonState.Pressed);
				e.Graphics.FillPath(ArtColors.GetTextBrush(false, true, false), ArtSymbols.Get(Symbols.RoundClose, new HCRectangleD(ClearButton.Left + 3, ClearButton.Top + 3, ClearButton.Width - 7, ClearButton.Height - 7)));
			    } else {
				if (MyOverClear) {
				    Art.DrawCircleButton(e.Graphics, ClearButton, PushButtonState.Over);
				    e.Graphics.FillPath(ArtColors.GetTextBrush(true, false, false), ArtSymbols.Get(Symbols.RoundClose, new HCRectangleD(ClearButton.Left + 3, ClearButton.Top + 3, ClearButton.Width - 7, ClearButton.Height - 7)));
				} else {
				    Art.DrawCircleButton(e.Graphics, ClearButton, PushButtonState.Normal);
				    e.Graphics.FillPath(ArtColors.GetTextBrush(false, false, false), ArtSymbols.Get(Symbols.RoundClose, new HCRectangleD(ClearButton.Left + 3, ClearButton.Top + 3, ClearButton.Width - 7, ClearButton.Height - 7)));
				}
			    }
			}
		    }
		}
		if (Enabled) {
		    // Borders are drawn without smoothing and smoothing is turned back on afterwards. A
		    // custom border is inset by half its pen width so the whole stroke stays inside the
		    // box.
		    e.Graphics.Rough();
		    if (MyCustom) {
			if (CBorderPen != null) {
			    int O = (int)CBorderPen.Width / 2;
			    if (Focused && MyCustomFocus) {
				e.Graphics.DrawRectangle(CFocusBorderPen, new HCRectangle(Area.Left + O, Area.Top + O, Area.Width - O - O, Area.Height - O - O));
			    } else if (MyOver && MyCustomOver) {
				e.Graphics.DrawRectangle(COverBorderPen, new HCRectangle(Area.Left + O, Area.Top + O, Area.Width - O - O, Area.Height - O - O));
			    } else {
				e.Graphics.DrawRectangle(CBorderPen, new HCRectangle(Area.Left + O, Area.Top + O, Area.Width - O - O, Area.Height - O - O));
			    }
			}
		    } else {
			if (Focused) {
			    e.Graphics.DrawRectangle(ArtColors.InputFocusEdgePen, Area);
			} else if (MyOver) {
			    e.Graphics.DrawRectangle(ArtColors.InputOverEdgePen, Area);
			} else {
			    e.Graphics.DrawRectangle(ArtColors.InputEdgePen, Area);
			}
		    }
		    e.Graphics.Smooth();
		}
	    } catch (Exception Exp) {
		Tools.TrackError("TextBox " + Exp.Message + " " + (Password ? "" : Text) + " " + SelectPos + "," + SelectLine + "," + MyLines.Count + "," + MySelectionStart);
	    }
	}

	public KeyControlTypes AllowedKeyTypes {
	    get {
		return KeyControlTypes.Delete;
	    }
	}

	/// <summary>
	/// Returns true for every name it knows, even when the action changed nothing, and false
	/// otherwise.
	/// </summary>
	public bool RunShortcut(string NewId) {
	    switch (NewId) {
		case "MoveLeft": GoLeft(); return true;
		case "MoveRight": GoRight(); return true;
		case "MoveUp": GoUp(); return true;
		case "MoveDown": GoDown(); return true;
		case "SelectAll": SelectAll(); return true;
		case "SelectNone": SelectNone(); return true;
		case "Undo": if (Undo()) Invalidate(); return true;
		case "Redo": if (Redo()) Invalidate(); return true;
		case "Delete": GoDelete(); return true;
	    }
	    return false;
	}
    }
}
