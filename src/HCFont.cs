/*
 * Describes a font by name, size, style, unit and line height, and builds the matching
 * System.Drawing.Font only when ToWinFont is first called, caching it from then on. Setting Name
 * or Size disposes the cached font so the next ToWinFont rebuilds it, while Style and Unit are
 * fixed at construction. LineHeight is stored and copied but is not used in building the font.
 */
using System;

namespace PeldeLia
{
  public class HCFont
  {
    #region Declarations
    private Double MySize;
    private String MyName;
    private FontStyle MyStyle;
    private System.Drawing.Font MyFont;
    private Double MyLineHeight = 1.0;
    private System.Drawing.GraphicsUnit MyUnit = System.Drawing.GraphicsUnit.Pixel;
    public HCFont(string NewName, double NewSize)
    {
      MyName = NewName;
      MySize = NewSize;
    }
    public HCFont(string NewName, double NewSize, FontStyle NewStyle)
    {
      MyName = NewName;
      MySize = NewSize;
      MyStyle = NewStyle;
    }
    public HCFont(string NewName, double NewSize, FontStyle NewStyle, System.Drawing.GraphicsUnit NewUnit)
    {
      MyName = NewName;
      MySize = NewSize;
      MyStyle = NewStyle;
      MyUnit = NewUnit;
    }
    #endregion
    #region Manage
    /// <summary>
    /// Copies the description only, never the cached font, so the copy builds and disposes its own
    /// System.Drawing.Font.
    /// </summary>
    public HCFont Duplicate()
    {
      return new HCFont(Name, Size, Style, Unit) { LineHeight = LineHeight };
    }
    #endregion
    #region Win32
    /// <summary>
    /// If the named font cannot be built, the default system font name is used instead, with the
    /// size raised to at least 1 because System.Drawing rejects sizes of zero or less. The raised
    /// size is kept in MySize, so Size then reports 1. Style is cast by number, so HCFont's
    /// FontStyle values must match System.Drawing.FontStyle's.
    /// </summary>
    public System.Drawing.Font ToWinFont()
    {
      if (MyFont == null)
      {
        try
        {
          MyFont = new System.Drawing.Font(MyName, (float)MySize, (System.Drawing.FontStyle)MyStyle, MyUnit);
        }
        catch
        {
          if (MySize < 1)
          {
            MySize = 1;
          }
          MyFont = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont.Name, (float)MySize, (System.Drawing.FontStyle)MyStyle, MyUnit);
        }
      }
      return MyFont;
    }
    public void Dispose()
    {
      if (MyFont != null)
      {
        MyFont.Dispose();
        MyFont = null;
      }
    }
    #endregion
    #region Properties

    public String Name
    {
      get
      {
        return MyName;
      }
      set
      {
        MyName = value;
        Dispose();
      }
    }
    public Double Size
    {
      get
      {
        return MySize;
      }
      set
      {
        MySize = value;
        Dispose();
      }
    }
    public FontStyle Style { get { return MyStyle; } }
    public Double LineHeight { get { return MyLineHeight; } set { MyLineHeight = value; } }
    public System.Drawing.GraphicsUnit Unit { get { return MyUnit; } }

    #endregion
  }
}
