namespace PeldeLia.Utilities
{
    /// <summary>
    /// The state a button is drawn in.
    /// </summary>
    public enum PushButtonState { Normal, Over, Pressed, Focus, Disabled, ControlOver, ControlFocus }

    /// <summary>
    /// The glyphs that ArtSymbols draws.
    /// </summary>
    public enum Symbols { None, Left, Right, Top, Bottom, LeftDelta, RightDelta, UpDelta, DownDelta, Plus, Minus, Maximize, Star, Play, Search, RoundTick, RoundClose }

    public enum Interfaces { Light, Dark }

    public enum ToolbarIcons { IconsBigText, IconsBigNoText, IconsSmallNoText }

    /// <summary>
    /// The class CodeParser gives each character of a text.
    /// </summary>
    public enum CharTypes { None, Unknown, Word, CustomWord, Symbol, SingleQuote, DoubleQuote, SimpleNote, ComplexNote, HTMLNote }

    public enum CacheTypes { Temp }

    public enum HAligns { Left, Center, Right }

    /// <summary>
    /// A badge drawn over an icon.
    /// </summary>
    public enum Additions { New, Pro, Check, ContainsNew }

    /// <summary>
    /// Where a background image goes: Fit scales it to fit inside, Fill to cover, at each anchor.
    /// </summary>
    public enum BackImageScale { None, Stretch, Center, Tile, TileHorizontal, TileVertical, Left, Right, Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Fit, FitLeft, FitRight, FitTop, FitBottom, FitTopLeft, FitTopRight, FitBottomLeft, FitBottomRight, Fill, FillLeft, FillRight, FillTop, FillBottom, FillTopLeft, FillTopRight, FillBottomLeft, FillBottomRight }
}
