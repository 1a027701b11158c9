using System;

namespace PeldeLia
{
    // The toolkit's own copies of the System.Windows.Forms and System.Drawing enums: the same
    // names and values, since the code converts between the two by number.
    [Flags]
    public enum Keys
    {
        None = 0x0, LButton = 0x1, RButton = 0x2, Cancel = 0x3, MButton = 0x4, XButton1 = 0x5, XButton2 = 0x6, Back = 0x8,
        Tab = 0x9, LineFeed = 0xA, Clear = 0xC, Return = 0xD, Enter = 0xD, ShiftKey = 0x10, ControlKey = 0x11, Menu = 0x12,
        Pause = 0x13, CapsLock = 0x14, Capital = 0x14, KanaMode = 0x15, HanguelMode = 0x15, HangulMode = 0x15, JunjaMode = 0x17, FinalMode = 0x18,
        KanjiMode = 0x19, HanjaMode = 0x19, Escape = 0x1B, IMEConvert = 0x1C, IMENonconvert = 0x1D, IMEAccept = 0x1E, IMEAceept = 0x1E, IMEModeChange = 0x1F,
        Space = 0x20, PageUp = 0x21, Prior = 0x21, PageDown = 0x22, Next = 0x22, End = 0x23, Home = 0x24, Left = 0x25,
        Up = 0x26, Right = 0x27, Down = 0x28, Select = 0x29, Print = 0x2A, Execute = 0x2B, Snapshot = 0x2C, PrintScreen = 0x2C,
        Insert = 0x2D, Delete = 0x2E, Help = 0x2F, D0 = 0x30, D1 = 0x31, D2 = 0x32, D3 = 0x33, D4 = 0x34,
        D5 = 0x35, D6 = 0x36, D7 = 0x37, D8 = 0x38, D9 = 0x39, A = 0x41, B = 0x42, C = 0x43,
        D = 0x44, E = 0x45, F = 0x46, G = 0x47, H = 0x48, I = 0x49, J = 0x4A, K = 0x4B,
        L = 0x4C, M = 0x4D, N = 0x4E, O = 0x4F, P = 0x50, Q = 0x51, R = 0x52, S = 0x53,
        T = 0x54, U = 0x55, V = 0x56, W = 0x57, X = 0x58, Y = 0x59, Z = 0x5A, LWin = 0x5B,
        RWin = 0x5C, Apps = 0x5D, Sleep = 0x5F, NumPad0 = 0x60, NumPad1 = 0x61, NumPad2 = 0x62, NumPad3 = 0x63, NumPad4 = 0x64,
        NumPad5 = 0x65, NumPad6 = 0x66, NumPad7 = 0x67, NumPad8 = 0x68, NumPad9 = 0x69, Multiply = 0x6A, Add = 0x6B, Separator = 0x6C,
        Subtract = 0x6D, Decimal = 0x6E, Divide = 0x6F, F1 = 0x70, F2 = 0x71, F3 = 0x72, F4 = 0x73, F5 = 0x74,
        F6 = 0x75, F7 = 0x76, F8 = 0x77, F9 = 0x78, F10 = 0x79, F11 = 0x7A, F12 = 0x7B, F13 = 0x7C,
        F14 = 0x7D, F15 = 0x7E, F16 = 0x7F, F17 = 0x80, F18 = 0x81, F19 = 0x82, F20 = 0x83, F21 = 0x84,
        F22 = 0x85, F23 = 0x86, F24 = 0x87, NumLock = 0x90, Scroll = 0x91, LShiftKey = 0xA0, RShiftKey = 0xA1, LControlKey = 0xA2,
        RControlKey = 0xA3, LMenu = 0xA4, RMenu = 0xA5, BrowserBack = 0xA6, BrowserForward = 0xA7, BrowserRefresh = 0xA8, BrowserStop = 0xA9, BrowserSearch = 0xAA,
        BrowserFavorites = 0xAB, BrowserHome = 0xAC, VolumeMute = 0xAD, VolumeDown = 0xAE, VolumeUp = 0xAF, MediaNextTrack = 0xB0, MediaPreviousTrack = 0xB1, MediaStop = 0xB2,
        MediaPlayPause = 0xB3, LaunchMail = 0xB4, SelectMedia = 0xB5, LaunchApplication1 = 0xB6, LaunchApplication2 = 0xB7, OemSemicolon = 0xBA, Oem1 = 0xBA, Oemplus = 0xBB,
        Oemcomma = 0xBC, OemMinus = 0xBD, OemPeriod = 0xBE, Oem2 = 0xBF, OemQuestion = 0xBF, Oem3 = 0xC0, Oemtilde = 0xC0, OemOpenBrackets = 0xDB,
        Oem4 = 0xDB, Oem5 = 0xDC, OemPipe = 0xDC, Oem6 = 0xDD, OemCloseBrackets = 0xDD, OemQuotes = 0xDE, Oem7 = 0xDE, Oem8 = 0xDF,
        OemBackslash = 0xE2, Oem102 = 0xE2, ProcessKey = 0xE5, Packet = 0xE7, Attn = 0xF6, Crsel = 0xF7, Exsel = 0xF8, EraseEof = 0xF9,
        Play = 0xFA, Zoom = 0xFB, NoName = 0xFC, Pa1 = 0xFD, OemClear = 0xFE, KeyCode = 0xFFFF, Shift = 0x10000, Control = 0x20000,
        Alt = 0x40000, Modifiers = unchecked((int)0xFFFF0000)      
    }

    [Flags]
    public enum MouseButtons { None = 0, Left = 0x100000, Right = 0x200000, Middle = 0x400000, XButton1 = 0x800000, XButton2 = 0x1000000 }

    [Flags]
    public enum DragDropEffects { Scroll = unchecked((int)0x80000000), All = unchecked((int)0x80000003), None = 0, Copy = 1, Move = 2, Link = 4 }

    public enum DialogResult { None = 0, OK = 1, Cancel = 2, Abort = 3, Retry = 4, Ignore = 5, Yes = 6, No = 7 }

    [Flags]
    public enum FontStyle { Regular = 0, Bold = 1, Italic = 2, Underline = 4, Strikeout = 8 }

    public enum LineJoin { Miter = 0, Bevel = 1, Round = 2, MiterClipped = 3 }

    // The toolkit's own enums.
    /// <summary>
    /// Buttons of a MessageForm; OKCancelText adds a text prompt to OK and Cancel.
    /// </summary>
    public enum MessageBoxButtons { None, OK, OKCancel, YesNo, YesNoCancel, OKCancelText }

    /// <summary>
    /// Dialog buttons; the Auto ones set the matching DialogResult and close the form.
    /// </summary>
    public enum DialogButtonTypes { AutoOK, AutoCancel, AutoYes, AutoNo, Import, Export, OpenOutputFolder }

    public enum HCCursor { Arrow, Cross, Hand, Help, HSplit, IBeam, SizeAll, SizeNESW, SizeNS, SizeNWSE, SizeWE, VSplit, WaitCursor, None, DragNone, DragCopy }

    public enum HitTests { MouseDown, MouseUp, MouseMove, MouseWheel }

    /// <summary>
    /// The part of a window's frame that the mouse holds: the title moves it, an edge or a corner sizes it.
    /// </summary>
    public enum FormGrab { None, Title, Left, Top, Right, Bottom, TopLeft, TopRight, BottomLeft, BottomRight }

    public enum GraphicsClipTypes { Add, Intersect, Exclude }

    public enum HCBrushTypes { Solid, Linear, Radial, Hatch, Texture }

    /// <summary>
    /// Solid comes first, so a pen that never sets a style draws.
    /// </summary>
    public enum BorderTypes { Solid, Dotted, Dashed, None }

    public enum ButtonArrangements { Text, Symbol, SymbolLeftText, SymbolBottom, SubText, SubTextTopLeft }

    public enum RenderSFormatTypes { Near, Center, Far }

    public enum HCPathPartTypes { Start, Close, Line, Ellipse, Rectangle, Arc }

    public enum HCImageFormats { Gif, Jpeg, Bmp }

    /// <summary>
    /// The keys a focused control consumes: Move for navigation, Delete for editing as well.
    /// </summary>
    public enum KeyControlTypes { Move, Delete }

    public enum KeyboardTypes { Text, Name, Username, Password, EMail, Url, PhoneNumber, Postcode, Number, NumberPM, Decimal, DecimalPM }

    public enum TextBoxParseTypes { None, HTML, XML, CSS, Script }

    public enum ScrollControlBars { Horizontal, Vertical, Both }
}
