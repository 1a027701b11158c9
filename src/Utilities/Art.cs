using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using PeldeLia.Languages;
namespace PeldeLia.Utilities
{
    /// <summary>
    /// Every member is static, so all state here is shared by the whole process: the metric fields,
    /// both font caches, the lazily built drop pen, the cached toolbar position and the two drawing
    /// hooks.
    /// </summary>
    public class Art
    {
        public static bool ShowNestIcons = true;
        /// <summary>
        /// Optional hook for DrawDialogBack. When set it does all the drawing, and its return value
        /// goes straight back to the caller in place of the bounds.
        /// </summary>
        public static RectGraphicsRect OnDrawDialogBack;
        /// <summary>
        /// Optional hook for MeasureDialogMenu. When set, its returned rectangle replaces the
        /// bounds the caller passed in.
        /// </summary>
        public static RectRect OnMeasureDialogMenu;
        private const int MinFontSize = 8;
        /// <summary>
        /// Raised by the InterfaceSize setter after UpdateSize has refreshed every metric field, so
        /// handlers already see the new values, and also by ResizeInterface without any size
        /// change.
        /// </summary>
        public static event VEmpty OnInterfaceSizeChanged;
        /// <summary>
        /// With no hook installed nothing is drawn and Bounds is returned unchanged, so callers
        /// always get a usable rectangle back whether or not a hook exists.
        /// </summary>
        public static HCRectangle DrawDialogBack(HCEvent e, HCRectangle Bounds)
        {
            if (OnDrawDialogBack != null)
                return OnDrawDialogBack(e, Bounds);
            return Bounds;
        }
        /// <summary>
        /// Same pass-through rule as DrawDialogBack: with no hook the caller's rectangle comes back
        /// as it was.
        /// </summary>
        public static HCRectangle MeasureDialogMenu(HCRectangle Bounds)
        {
            if (OnMeasureDialogMenu != null)
                return OnMeasureDialogMenu(Bounds);
            return Bounds;
        }
        /// <summary>
        /// Stays null until DropPen is first read. From then on the same pen object is returned on
        /// every read.
        /// </summary>
        private static HCPen MyDropPen = null;
        /// <summary>
        /// A red, dashed pen, one pixel wide, built once on first read. Every caller shares this
        /// one instance, so a caller that disposed or restyled it would affect every later caller.
        /// </summary>
        public static HCPen DropPen
        {
            get
            {
                if (MyDropPen == null)
                {
                    MyDropPen = new HCPen(IconColors.Red, 1);
                    MyDropPen.DashStyle = BorderTypes.Dashed;
                }
                return MyDropPen;
            }
        }
        /// <summary>
        /// The metric fields below are set once from their Get* formulas and then overwritten by
        /// UpdateSize on every size change. Code that copies a value at startup will not see later
        /// changes. At interface size 6 this one is 3 + (int)3.6 = 6.
        /// </summary>
        public static int SplitWidth = GetSplitWidth();
        public static int TimelineSmallItemHeight = GetTimelineSmallItemHeight();
        public static int TimelineItemHeight = GetTimelineItemHeight();
        public static int MenuItemHeight = GetMenuItemHeight();
        public static int TextItemHeight = GetTextItemHeight();
        public static int ComboItemHeight = GetComboItemHeight();
        public static int NestItemHeight = GetNestItemHeight();
        public static int NestFolderHeight = GetNestFolderHeight();
        public static int PanelTitleHeight = GetPanelTitleHeight();
        public static int Gap = GetGap();
        public static int DialogButtonWidth = GetDialogButtonWidth();
        public static int DialogButtonHeight = GetDialogButtonHeight();
        /// <summary>
        /// Stored as a double, but its formula truncates the scaled part to an integer, so it
        /// always holds a whole number, for example 16 at size 6.
        /// </summary>
        public static double TextHeight = GetTextHeight();
        public static int ToolButtonLWT = GetToolButtonLWT();
        public static int ToolButtonL = GetToolButtonL();
        public static int ToolButtonS = GetToolButtonS();
        public static int RulerWidth = GetRulerWidth();
        public static int ColorPotWidth = GetColorPotWidth();
        public static int PropertySmallHeight = GetPropertySmallHeight();
        public static int PropertyMediumHeight = GetPropertyMediumHeight();
        public static int PropertyLargeHeight = GetPropertyLargeHeight();
        public static int PropertyTitleHeight = GetPropertyTitleHeight();
        /// <summary>
        /// The property panel title grows by two pixels per size step: 30 + 2·6 = 42 at size 6.
        /// </summary>
        private static int GetPropertyTitleHeight()
        {
            return 30 + InterfaceSize * 2;
        }
        /// <summary>
        /// The largest tool button grows by one pixel per size step: 54 + 6 = 60 at size 6.
        /// </summary>
        private static int GetToolButtonLWT()
        {
            return 54 + InterfaceSize;
        }
        /// <summary>
        /// The large tool button is 38 + size, so 44 at size 6.
        /// </summary>
        private static int GetToolButtonL()
        {
            return 38 + InterfaceSize;
        }
        /// <summary>
        /// The small tool button grows by two pixels per step from a base of 23, giving 35 at size
        /// 6. Above size 15 it passes ToolButtonL.
        /// </summary>
        private static int GetToolButtonS()
        {
            return 23 + InterfaceSize * 2;
        }
        /// <summary>
        /// The cast truncates the scaled part: size 3 gives 1.8 → 1, so the width is 4; size 6
        /// gives 3.6 → 3, so the width is 6.
        /// </summary>
        private static int GetSplitWidth()
        {
            return 3 + (int)(InterfaceSize * 0.6);
        }
        /// <summary>
        /// The same truncation as the split width is applied to base 13, so at size 6 the text
        /// height is 16. The dialog and property text sizes used below are fractions of this value.
        /// </summary>
        private static double GetTextHeight()
        {
            return 13 + (int)(InterfaceSize * 0.6);
        }
        /// <summary>
        /// Dialog buttons widen by four pixels per size step: 80 + 24 = 104 at size 6.
        /// </summary>
        private static int GetDialogButtonWidth()
        {
            return 80 + InterfaceSize * 4;
        }
        /// <summary>
        /// Tools.IsRunningOnMac picks a base eight pixels smaller than on other platforms. At size
        /// 6 the result is 34 on that branch and 42 otherwise.
        /// </summary>
        private static int GetDialogButtonHeight()
        {
            if (Tools.IsRunningOnMac)
                return 22 + InterfaceSize * 2;
            else
                return 30 + InterfaceSize * 2;
        }
        /// <summary>
        /// Uses exactly the same formula as GetSplitWidth, so Gap and SplitWidth always hold the
        /// same value.
        /// </summary>
        private static int GetGap()
        {
            return 3 + (int)(InterfaceSize * 0.6);
        }
        /// <summary>
        /// The ruler and the panel title share the formula 19 + size, which is 25 at size 6.
        /// </summary>
        private static int GetRulerWidth()
        {
            return 19 + InterfaceSize;
        }
        private static int GetPanelTitleHeight()
        {
            return 19 + InterfaceSize;
        }
        /// <summary>
        /// The colour pot is 23 + size, so 29 at size 6.
        /// </summary>
        private static int GetColorPotWidth()
        {
            return 23 + InterfaceSize;
        }
        /// <summary>
        /// The small and normal timeline rows differ by a fixed 7 pixels at every size: 20 and 27
        /// at size 6.
        /// </summary>
        private static int GetTimelineSmallItemHeight()
        {
            return 14 + InterfaceSize;
        }
        private static int GetTimelineItemHeight()
        {
            return 21 + InterfaceSize;
        }
        /// <summary>
        /// Math.Round rounds the scaled part to the nearest integer instead of truncating it: 1.2 ×
        /// 6 = 7.2 → 7, so a menu item is 29 high at size 6.
        /// </summary>
        private static int GetMenuItemHeight()
        {
            return 22 + (int)System.Math.Round(1.2 * InterfaceSize);
        }
        /// <summary>
        /// The same scaling as the menu items but two pixels taller, so 31 at size 6.
        /// </summary>
        private static int GetTextItemHeight()
        {
            return 24 + (int)System.Math.Round(1.2 * InterfaceSize);
        }
        /// <summary>
        /// Combo rows are 20 + size, so 26 at size 6.
        /// </summary>
        private static int GetComboItemHeight()
        {
            return 20 + InterfaceSize;
        }
        /// <summary>
        /// The three property heights use growing bases and factors. At size 6 they give 20 +
        /// round(7.2) = 27, 23 + round(8.4) = 31 and 26 + round(9.6) = 36.
        /// </summary>
        private static int GetPropertySmallHeight()
        {
            return 20 + (int)System.Math.Round(1.2 * InterfaceSize);
        }
        private static int GetPropertyMediumHeight()
        {
            return 23 + (int)System.Math.Round(1.4 * InterfaceSize);
        }
        private static int GetPropertyLargeHeight()
        {
            return 26 + (int)System.Math.Round(1.6 * InterfaceSize);
        }
        /// <summary>
        /// Nest items and nest folders differ by a fixed 6 pixels: 27 and 21 at size 6.
        /// </summary>
        private static int GetNestItemHeight()
        {
            return 21 + InterfaceSize;
        }
        private static int GetNestFolderHeight()
        {
            return 15 + InterfaceSize;
        }
        /// <summary>
        /// Null means the position has not been read from the settings yet.
        /// </summary>
        private static string MyToolbarPosition = null;
        public static string ToolbarPosition
        {
            get
            {
                // The value is read from SoftwareSettings only once, with "Top" as the default.
                // Later reads return the cached string, so changes made to the settings store by
                // other code are not seen.
                if (MyToolbarPosition == null)
                    MyToolbarPosition = SoftwareSettings.GetString("ToolbarPosition", "Top");
                return MyToolbarPosition;
            }
            set
            {
                // Assigning the current value does nothing. Any other value is cached, written and
                // saved straight away, so each real change costs one settings save.
                if (MyToolbarPosition != value)
                {
                    MyToolbarPosition = value;
                    SoftwareSettings.SetString("ToolbarPosition", value);
                    SoftwareSettings.Save();
                }
            }
        }
        /// <summary>
        /// -1 marks the size as not loaded yet. The getter treats any value below 1 the same way.
        /// </summary>
        private static int MyInterfaceSize = -1;
        public static int InterfaceSize
        {
            get
            {
                // When Keyboard.F5 is false, the getter pins the size to 6 and ignores the stored
                // setting. When it is true, the stored "InterfaceSize" value is loaded once, with
                // 3 as the default. In both branches UpdateSize runs only when the field changes,
                // so repeated reads cost nothing.
                if (Keyboard.F5)
                {
                    if (MyInterfaceSize < 1)
                    {
                        // The field is assigned before UpdateSize runs because every Get* formula
                        // reads this property again. With a stored value of 1 or more, those
                        // nested reads return the field directly instead of reloading it.
                        MyInterfaceSize = SoftwareSettings.GetInteger("InterfaceSize", 3);
                        UpdateSize();
                    }                        
                    return MyInterfaceSize;
                }
                else
                {
                    if (MyInterfaceSize != 6)
                    {
                        // Setting the field to 6 before UpdateSize means the nested reads made by
                        // the Get* formulas find 6 and skip this branch.
                        MyInterfaceSize = 6;
                        UpdateSize();
                    }                        
                    return 6;
                }
            }
            set
            {
                // Assignments are ignored entirely unless Keyboard.F5 is true and the value
                // differs; in that case they are not even saved. The order matters: the setting is
                // saved and the field updated before UpdateSize, so the formulas read the new
                // size, and the event fires only after every metric field has been refreshed.
                if (Keyboard.F5 && MyInterfaceSize != value)
                {
                    DrarevexSettings.StartRender();
                    SoftwareSettings.SetInteger("InterfaceSize", value);
                    MyInterfaceSize = value;
                    UpdateSize();
                    if (OnInterfaceSizeChanged != null)
                        OnInterfaceSizeChanged();
                    DrarevexSettings.EndRender();
                }
            }
        }
        /// <summary>
        /// Reassigns every metric field from its formula. A new metric field needs a line here as
        /// well as its initializer; without it, the field keeps its startup value after a size
        /// change.
        /// </summary>
        private static void UpdateSize()
        {
            TimelineSmallItemHeight = GetTimelineSmallItemHeight();
            TimelineItemHeight = GetTimelineItemHeight();
            MenuItemHeight = GetMenuItemHeight();
            TextItemHeight = GetTextItemHeight();
            NestItemHeight = GetNestItemHeight();
            NestFolderHeight = GetNestFolderHeight();
            PanelTitleHeight = GetPanelTitleHeight();
            TextHeight = GetTextHeight();
            ComboItemHeight = GetComboItemHeight();
            DialogButtonWidth = GetDialogButtonWidth();
            DialogButtonHeight = GetDialogButtonHeight();
            Gap = GetGap();
            SplitWidth = GetSplitWidth();
            ToolButtonLWT = GetToolButtonLWT();
            ToolButtonL = GetToolButtonL();
            ToolButtonS = GetToolButtonS();
            RulerWidth = GetRulerWidth();
            ColorPotWidth = GetColorPotWidth();
            PropertySmallHeight = GetPropertySmallHeight();
            PropertyMediumHeight = GetPropertyMediumHeight();
            PropertyLargeHeight = GetPropertyLargeHeight();
            PropertyTitleHeight = GetPropertyTitleHeight();
        }
        /// <summary>
        /// Raises the same event as a real size change but leaves the size and the metrics
        /// untouched. Callers can use it to make listeners run their handlers again with the
        /// current values.
        /// </summary>
        public static void ResizeInterface()
        {
            if (OnInterfaceSizeChanged != null)
                OnInterfaceSizeChanged();
        }
        /// <summary>
        /// Used as the family of every font that GetFont and GetFontBold create. The caches are
        /// keyed only by size, so changing this after fonts have been cached does not affect the
        /// entries already stored.
        /// </summary>
        public static string FontName = "Lucida Grande";
        /// <summary>
        /// Default corner diameter is Corner × 2 = 30 pixels. The rounded-shape helpers then limit
        /// it by CornerFit.
        /// </summary>
        public static int Corner = 15;
        /// <summary>
        /// Pixel offset used by the shadow and cutout helpers, both for the band width and for the
        /// shifted copy of the shape.
        /// </summary>
        public static int ShadowOffset = 2;
        /// <summary>
        /// With the default 0.2, a corner's diameter is capped at 0.4 × the box's shorter side. For
        /// example, a 50×20 box gets corners 8 pixels across instead of 30.
        /// </summary>
        private static double DefaultCornerFit = .2f;
        /// <summary>
        /// The formats differ in alignment: Near for NoFormat and SFormat, Center for SCFormat, Far
        /// for SRFormat. NoFormat is the only one built with false as the second argument, and the
        /// wrapped-text code uses it to measure and draw single words.
        /// </summary>
        public static HCSFormat NoFormat = new HCSFormat(RenderSFormatTypes.Near, false);
        public static HCSFormat SFormat = new HCSFormat(RenderSFormatTypes.Near, true);
        public static HCSFormat SCFormat = new HCSFormat(RenderSFormatTypes.Center, true);
        public static HCSFormat SRFormat = new HCSFormat(RenderSFormatTypes.Far, true);
        /// <summary>
        /// Fonts are cached by rounded pixel size, one dictionary for regular and one for bold.
        /// Entries are never removed, so each distinct size creates one font that lives for the
        /// rest of the process.
        /// </summary>
        private static Dictionary<double, HCFont> MySystemFonts = new Dictionary<double, HCFont>();
        private static Dictionary<double, HCFont> MySystemFontsBold = new Dictionary<double, HCFont>();
        /// <summary>
        /// Draws a red error banner 10 pixels from the top-left of the canvas. For FullWidth 400
        /// the banner is 380 wide; the message is measured at 307 pixels of wrapping width, and the
        /// banner grows to the measured height plus 6, but never below 30.
        /// </summary>
        public static void DrawError(HCGraphics Canvas, string Error, int Index, int Count, int FullWidth)
        {
            // The 150-pixel floor keeps the banner usable when the available width is tiny or
            // negative.
            int FWidth = System.Math.Max(FullWidth - 20, 150);
            HCSizeD ss = Canvas.MeasureString(Error, Art.GetFont(12), FWidth - 73, SFormat);
            // The 30-pixel minimum leaves room for the 24-pixel icon with its 3-pixel margins,
            // even when the message is a single short line.
            HCRectangle BackBox = new HCRectangle(10, 10, FWidth, System.Math.Max(30, 6 + (int)ss.Height));
            // The shadow is drawn first, offset 2 pixels down and right, so the red box painted
            // next covers all but a thin edge of it.
            Canvas.FillFlatRectangle(ArtColors.ShadowBrush, new HCRectangle(BackBox.Left + 2, BackBox.Top + 2, BackBox.Width, BackBox.Height));
            Canvas.FillFlatRectangle(IconColors.RedBrush, BackBox);
            Art.DrawImageInCentre(Canvas, ImageManager.Get("Alert", false), new HCRectangle(BackBox.Left + 3, BackBox.Top + 3, 24, 24), 0);
            // With Count above 0 the label reads "Error i/n :"; otherwise it is just "Error :".
            // Either way it must fit a 60-pixel box, and DrawBoldTextInCenterLeft shrinks the font
            // until it does or reaches its lower limit.
            if (Count > 0)
                Art.DrawBoldTextInCenterLeft(Canvas, Lang.Get("Error") + " " + Index + "/" + Count + " :", 14.0, HCBrush.White, new HCRectangle(BackBox.Left + 30, BackBox.Top + 3, 60, 24));
            else
                Art.DrawBoldTextInCenterLeft(Canvas, Lang.Get("Error") + " :", 14.0, HCBrush.White, new HCRectangle(BackBox.Left + 30, BackBox.Top + 3, 60, 24));
            // The message starts 95 pixels into the banner, past the icon and the label, and keeps
            // a 3-pixel inset on the right, top and bottom.
            Art.DrawTextInCenterLeft(Canvas, Error, 12.0, HCBrush.White, new HCRectangle(BackBox.Left + 95, BackBox.Top + 3, BackBox.Width - 98, BackBox.Height - 6));
        }
        /// <summary>
        /// Same layout as DrawError, but with rounded corners, the info brush and the normal text
        /// colour. It has no label, so the message starts 30 pixels in, right after the icon.
        /// </summary>
        public static void DrawInfo(HCGraphics Canvas, string Info, int FullWidth)
        {
            int FWidth = System.Math.Max(FullWidth - 20, 150);
            HCSizeD ss = Canvas.MeasureString(Info, Art.GetFont(12), FWidth - 73, SFormat);
            HCRectangle BackBox = new HCRectangle(10, 10, FWidth, System.Math.Max(30, 6 + (int)ss.Height));
            Art.FillRoundRectangle(Canvas, ArtColors.ShadowBrush, new HCRectangle(BackBox.Left + 2, BackBox.Top + 2, BackBox.Width, BackBox.Height));
            Art.FillRoundRectangle(Canvas, ArtColors.InfoBrush, BackBox);
            Art.DrawImageInCentre(Canvas, ImageManager.Get("Info"), new HCRectangle(BackBox.Left + 3, BackBox.Top + 3, 24, 24), 0);
            Art.DrawTextInCenterLeft(Canvas, Info, 12.0, ArtColors.TextBrush, new HCRectangle(BackBox.Left + 30, BackBox.Top + 3, BackBox.Width - 33, BackBox.Height - 6));
        }
        /// <summary>
        /// Sizes are rounded with Tools.RoundDouble and floored at 1 before the lookup. The
        /// shrinking loops in the text helpers therefore reuse one cached font for every size that
        /// rounds to the same key, instead of creating a new font on each step.
        /// </summary>
        public static HCFont GetFontBold(double FSize)
        {
            double RSize = Tools.RoundDouble(FSize);
            if (RSize < 1)
                RSize = 1;
            if (MySystemFontsBold.ContainsKey(RSize))
                return MySystemFontsBold[RSize];
            else
            {
                // Fonts are built in pixel units, so a size here is a pixel height, independent of
                // the display's DPI.
                HCFont MyFont = new HCFont(FontName, RSize, FontStyle.Bold, GraphicsUnit.Pixel);
                MySystemFontsBold.Add(RSize, MyFont);
                return MyFont;
            }
        }
        /// <summary>
        /// The regular-weight twin of GetFontBold, with the same rounding, the same floor of 1 and
        /// the same never-emptied cache.
        /// </summary>
        public static HCFont GetFont(double FSize)
        {
            double RSize = Tools.RoundDouble(FSize);
            if (RSize < 1)
                RSize = 1;
            if (MySystemFonts.ContainsKey(RSize))
                return MySystemFonts[RSize];
            else
            {
                HCFont MyFont = new HCFont(FontName, RSize, FontStyle.Regular, GraphicsUnit.Pixel);
                MySystemFonts.Add(RSize, MyFont);
                return MyFont;
            }
        }
        /// <summary>
        /// Property names are drawn right-aligned with a 10-pixel margin, at 0.9 × TextHeight
        /// (about 14.4 at size 6). Only the brush changes when the property is disabled.
        /// </summary>
        public static void DrawPropertyName(HCGraphics Canvas, String Name, bool Enabled, HCRectangle Bounds)
        {
            if (Enabled)
                DrawTextRight(Canvas, Name, TextHeight * 0.9f, ArtColors.TextBrush, new HCRectangle(Bounds.Left, Bounds.Top, Bounds.Width - 10, Bounds.Height));
            else
                DrawTextRight(Canvas, Name, TextHeight * 0.9f, ArtColors.DisabledTextBrush, new HCRectangle(Bounds.Left, Bounds.Top, Bounds.Width - 10, Bounds.Height));
        }
        /// <summary>
        /// Convenience overload with no padding.
        /// </summary>
        public static void DrawImageInCentre(HCGraphics Canvas, HCImage Img, HCRectangle Box)        
        {
            DrawImageInCentre(Canvas, Img, Box, 0);
        }
        /// <summary>
        /// Scales the image down so it fits the box, never up, then centres it. A 64×32 image in a
        /// 40×40 box keeps zoom 1 for the height, then 64 &gt; 40 sets zoom 0.625, so it is drawn
        /// 40×20 at the box's left edge, 10 pixels down. A null image draws nothing.
        /// </summary>
        public static void DrawImageInCentre(HCGraphics Canvas, HCImage Img, HCRectangle Box, int Padding)
        {
            if (Img != null)
            {
                // Padding is taken off all four sides, so a padding above half the box's width or
                // height leaves a negative target size.
                if (Padding > 0)
                    Box = new HCRectangle(Box.Left + Padding, Box.Top + Padding, Box.Width - Padding - Padding, Box.Height - Padding - Padding);
                double ZoomFit = 1;
                // Height is checked first and width second against the already-reduced zoom. The
                // second test can only shrink the zoom further, so both sides end up fitting.
                if (Img.Height > Box.Height)
                    ZoomFit = Box.Height / (double)Img.Height;
                if (Img.Width * ZoomFit > Box.Width)
                    ZoomFit = Box.Width / (double)Img.Width;
                Canvas.DrawImage(Img, Box.Left + (Box.Width - Img.Width * ZoomFit) / 2, Box.Top + (Box.Height - Img.Height * ZoomFit) / 2, 
                    Img.Width * ZoomFit, Img.Height * ZoomFit);
            }
        }      
        /// <summary>
        /// Uses the same fit-and-centre rule but without padding, and rounds the target to an
        /// integer rectangle. Scale is passed through DrawImageDisabled as the last argument of
        /// Canvas.DrawImage.
        /// </summary>
        public static void DrawImageCentredDisabled(HCGraphics Canvas, HCImage Img, HCRectangle Box, float Scale)
        {
            if (Img != null)
            {
                double ZoomFit = 1;
                if (Img.Height > Box.Height)
                    ZoomFit = Box.Height / (double)Img.Height;
                if (Img.Width * ZoomFit > Box.Width)
                    ZoomFit = Box.Width / (double)Img.Width;
                Art.DrawImageDisabled(Canvas, Img, new HCRectangle((int)Math.Round(Box.Left + (Box.Width - Img.Width * ZoomFit) / 2), 
                    (int)Math.Round(Box.Top + (Box.Height - Img.Height * ZoomFit) / 2), 
                    (int)Math.Round(Img.Width * ZoomFit), (int)Math.Round(Img.Height * ZoomFit)), Scale);
            }
        }
        /// <summary>
        /// Convenience overload with no padding.
        /// </summary>
        public static void DrawImageInCentreLeft(HCGraphics Canvas, HCImage Img, HCRectangle Box)
        {
            DrawImageInCentreLeft(Canvas, Img, Box, 0);
        }
        /// <summary>
        /// Fits the image like DrawImageInCentre but pins it to the box's left edge and centres it
        /// only vertically.
        /// </summary>
        public static void DrawImageInCentreLeft(HCGraphics Canvas, HCImage Img, HCRectangle Box, int Padding)
        {
            if (Img != null)
            {
                if (Padding > 0)
                    Box = new HCRectangle(Box.Left + Padding, Box.Top + Padding, Box.Width - Padding - Padding, Box.Height - Padding - Padding);

                double ZoomFit = 1;
                if (Img.Height > Box.Height)
                    ZoomFit = Box.Height / (double)Img.Height;
                if (Img.Width * ZoomFit > Box.Width)
                    ZoomFit = Box.Width / (double)Img.Width;
                Canvas.DrawImage(Img, Box.Left, Box.Top + (Box.Height - Img.Height * ZoomFit) / 2, Img.Width * ZoomFit, Img.Height * ZoomFit);
            }
        }           
        /// <summary>
        /// Returns without drawing for null text, a negative box size or a font size of exactly 0.
        /// The box loses one pixel on the right and bottom so the text stays inside its edge.
        /// </summary>
        public static void DrawBoldTextInCenter(HCGraphics Canvas, String Text, double FontSize, HCBrush B, HCRectangle Box)
        {
            if (Text == null || Box.Width < 0 || Box.Height < 0 || FontSize == 0)
                return;
            Box = new HCRectangle(Box.Left, Box.Top, Box.Width - 1, Box.Height - 1);
            HCFont MyFont = Art.GetFontBold(FontSize);
            HCSizeD ss = Canvas.MeasureString(Text, MyFont, Box.Width, SCFormat);
            // Shrinks the font by 10% per pass while the text is too tall or too wide and the size
            // is still above 8. Starting from 14, the sizes go 12.6, 11.34, 10.21, 9.18, 8.27 and
            // finally 7.44, where the loop stops even if the text still overflows.
            while (FontSize > 8 && (ss.Height > Box.Height || ss.Width > Box.Width))
            {
                FontSize *= .9f;
                MyFont = Art.GetFontBold(FontSize);
                ss = Canvas.MeasureString(Text, MyFont, Box.Width, SCFormat);
            }
            // The draw rectangle has the measured height and is placed so the text is centred
            // vertically in the box. Because GetFontBold rounds the size, several passes above may
            // reuse the same font.
            Canvas.DrawString(Text, MyFont, B, new HCRectangle(Box.Left, Box.Top + Tools.RoundDouble((Box.Height - ss.Height) / 2), Box.Width, Tools.RoundDouble(ss.Height)), SCFormat);
        }
        /// <summary>
        /// Same guards, shrinking and placement as DrawBoldTextInCenter; the two methods produce
        /// the same output for the same arguments.
        /// </summary>
        public static void DrawBoldValueInCenter(HCGraphics Canvas, String Text, double FontSize, HCBrush B, HCRectangle Box)
        {
            if (Text == null || Box.Width < 0 || Box.Height < 0 || FontSize == 0)
                return;
            Box = new HCRectangle(Box.Left, Box.Top, Box.Width - 1, Box.Height - 1);
            HCFont MyFont = Art.GetFontBold(FontSize);
            HCSizeD ss = Canvas.MeasureString(Text, MyFont, Box.Width, SCFormat);
            while (FontSize > 8 && (ss.Height > Box.Height || ss.Width > Box.Width))
            {
                FontSize *= .9f;
                MyFont = Art.GetFontBold(FontSize);
                ss = Canvas.MeasureString(Text, MyFont, Box.Width, SCFormat);
            }
            Canvas.DrawString(Text, MyFont, B, new HCRectangle(Box.Left, Box.Top + Tools.RoundDouble((Box.Height - ss.Height) / 2), Box.Width, Tools.RoundDouble(ss.Height)), SCFormat);
        }
        /// <summary>
        /// Only the width is tested here, because the text is measured wrapped at NewWidth and can
        /// always grow downwards. The result is rounded up to whole pixels, and null text, a
        /// negative width or a zero font size give 0×0.
        /// </summary>
        public static HCSize MeasureBoldTextBox(HCGraphics Canvas, String Text, double FontSize, int NewWidth)
        {
            if (Text == null || NewWidth < 0 || FontSize == 0)
                return new HCSize(0, 0);
            HCFont MyFont = Art.GetFontBold(FontSize);
            HCSizeD ss = Canvas.MeasureString(Text, MyFont, NewWidth, SCFormat);
            while (FontSize > 8 && ss.Width > NewWidth)
            {
                FontSize *= .9f;
                MyFont = Art.GetFontBold(FontSize);
                ss = Canvas.MeasureString(Text, MyFont, NewWidth, SCFormat);
            }
            return new HCSize((int)System.Math.Ceiling(ss.Width), (int)System.Math.Ceiling(ss.Height));
        }
        /// <summary>
        /// Regular-weight twin of MeasureBoldTextBox, with the same width-only shrink rule and the
        /// same rounding up.
        /// </summary>
        public static HCSize MeasureTextBox(HCGraphics Canvas, String Text, double FontSize, int NewWidth)
        {
            if (Text == null || NewWidth < 0 || FontSize == 0)
                return new HCSize(0, 0);
            HCFont MyFont = Art.GetFont(FontSize);
            HCSizeD ss = Canvas.MeasureString(Text, MyFont, NewWidth, SCFormat);
            while (FontSize > 8 && ss.Width > NewWidth)
            {
                FontSize *= .9f;
                MyFont = Art.GetFont(FontSize);
                ss = Canvas.MeasureString(Text, MyFont, NewWidth, SCFormat);
            }
            return new HCSize((int)System.Math.Ceiling(ss.Width), (int)System.Math.Ceiling(ss.Height));
        }
        /// <summary>
        /// Unlike the centred bold variant, this has no check for a font size of 0. It returns the
        /// measured size of the text at the final font size, so callers can place other content
        /// after the text.
        /// </summary>
        public static HCSizeD DrawBoldTextInCenterLeft(HCGraphics Canvas, String Text, double FontSize, HCBrush B, HCRectangle Box)
        {            
            if (Text == null || Box.Width < 0 || Box.Height < 0)
                return new HCSizeD(0, 0);
            Box = new HCRectangle(Box.Left, Box.Top, Box.Width - 1, Box.Height - 1);
            HCFont MyFont = Art.GetFontBold(FontSize);
            HCSizeD ss = Canvas.MeasureString(Text, MyFont, Box.Width, SFormat);
            while (FontSize > 8 && (ss.Height > Box.Height || ss.Width > Box.Width))
            {
                FontSize *= .9f;
                MyFont = Art.GetFontBold(FontSize);
                ss = Canvas.MeasureString(Text, MyFont, Box.Width, SFormat);
            }
            Canvas.DrawString(Text, MyFont, B, new HCRectangle(Box.Left, Box.Top + Tools.RoundDouble((Box.Height - ss.Height) / 2), Box.Width, Tools.RoundDouble(ss.Height)), SFormat);
            return ss;
        }
        /// <summary>
        /// Draws text with a one-pixel offset copy and does no fitting. The brush's average RGB
        /// decides where the copy goes: above 128 (light text, e.g. white averages 255) a shadow
        /// goes up-left; otherwise a tint goes down-right. The text is measured with SFormat but
        /// drawn with SF, and B must expose a Color.
        /// </summary>
        public static HCSizeD DrawBoldIndentText(HCGraphics Canvas, String Text, double FontSize, HCBrush B, HCRectangle Box, HCSFormat SF)
        {
            HCFont MyFont = Art.GetFontBold(FontSize);
            HCSizeD ss = Canvas.MeasureString(Text, MyFont, Box.Width, SFormat);
            int BR = (B.Color.R + B.Color.G + B.Color.B) / 3;
            // The vertical offset centres the measured text block in the box. The cast truncates
            // it, so an odd leftover pixel ends up below the text.
            int Deltaoff = (int)((Box.Height - ss.Height) / 2f);
            if (BR > 128)
                Canvas.DrawString(Text, MyFont, ArtColors.CurrentGUI.GetShadowBrush(120), new HCRectangle(Box.Left - 1, Box.Top - 1 + Deltaoff, Box.Width, Box.Height), SF);
            else
                Canvas.DrawString(Text, MyFont, ArtColors.CurrentGUI.GetTintBrush(120), new HCRectangle(Box.Left + 1, Box.Top + 1 + Deltaoff, Box.Width, Box.Height), SF);
            Canvas.DrawString(Text, MyFont, B, new HCRectangle(Box.Left, Box.Top + Deltaoff, Box.Width, Box.Height), SF);
            return ss;
        }
        /// <summary>
        /// Same offset-copy drawing as DrawBoldIndentText, but with the regular font. The text is
        /// measured at a width of 5000, so the centring offset is based on the height of an
        /// unwrapped line.
        /// </summary>
        public static HCSizeD DrawIndentText(HCGraphics Canvas, String Text, double FontSize, HCBrush B, HCRectangle Box, HCSFormat SF)
        {
            HCFont MyFont = Art.GetFont(FontSize);
            HCSizeD ss = Canvas.MeasureString(Text, MyFont, 5000, SFormat);
            int BR = (B.Color.R + B.Color.G + B.Color.B) / 3;
            int Deltaoff = (int)((Box.Height - ss.Height) / 2f);
            if (BR > 128)
                Canvas.DrawString(Text, MyFont, ArtColors.CurrentGUI.GetShadowBrush(120), new HCRectangle(Box.Left - 1, Box.Top - 1 + Deltaoff, Box.Width, Box.Height), SF);
            else
                Canvas.DrawString(Text, MyFont, ArtColors.CurrentGUI.GetTintBrush(120), new HCRectangle(Box.Left + 1, Box.Top + 1 + Deltaoff, Box.Width, Box.Height), SF);
            Canvas.DrawString(Text, MyFont, B, new HCRectangle(Box.Left, Box.Top + Deltaoff, Box.Width, Box.Height), SF);
            return ss;
        }
        /// <summary>
        /// Here the guard also rejects boxes with a width or height of 0, not just negative ones,
        /// and there is no check on the font size.
        /// </summary>
        public static void DrawTextInCenter(HCGraphics Canvas, String Text, double FontSize, HCBrush B, HCRectangle Box)
        {
            if (Text == null || Box.Width < 1 || Box.Height < 1)
                return;
            Box = new HCRectangle(Box.Left, Box.Top, Box.Width - 1, Box.Height - 1);
            HCFont MyFont = Art.GetFont(FontSize);
            HCSizeD ss = Canvas.MeasureString(Text, MyFont, Box.Width, SCFormat);
            while (FontSize > 8 && (ss.Height > Box.Height || ss.Width > Box.Width))
            {
                FontSize *= .9f;
                MyFont = Art.GetFont(FontSize);
                ss = Canvas.MeasureString(Text, MyFont, Box.Width, SCFormat);
            }
            Canvas.DrawString(Text, MyFont, B, new HCRectangle(Box.Left, Box.Top + Tools.RoundDouble((Box.Height - ss.Height) / 2), Box.Width, Tools.RoundDouble(ss.Height)), SCFormat);
        }
        /// <summary>
        /// Fits text in two phases. First, while the size is above 10 and the text is too tall yet
        /// narrower than the box (it has wrapped), the font shrinks by 5% per pass. Then the text
        /// is shortened until it fits: each pass cuts three characters and appends "..", so
        /// "Timeline" becomes "Timel.." and then "Time..", losing one net character per pass.
        /// </summary>
        public static void DrawEllipseTextInCenter(HCGraphics Canvas, String Text, double FontSize, HCBrush B, HCRectangle Box)
        {
            if (Text == null || Box.Width < 0 || Box.Height < 0)
                return;
            Box = new HCRectangle(Box.Left, Box.Top, Box.Width - 1, Box.Height - 1);
            HCFont MyFont = Art.GetFont(FontSize);
            HCSizeD ss = Canvas.MeasureString(Text, MyFont, Box.Width, SCFormat);
            while (FontSize > 10 && ss.Height > Box.Height && ss.Width < Box.Width)
            {
                FontSize *= .95f;
                MyFont = Art.GetFont(FontSize);
                ss = Canvas.MeasureString(Text, MyFont, Box.Width, SCFormat);
            }
            // Height may exceed the box by up to 10% before truncation starts. Text of three
            // characters or fewer is never cut, even if it overflows.
            while (Text.Length > 3 && ((ss.Height > Box.Height * 1.1) || (ss.Width > Box.Width)))
            {
                Text = Text.Substring(0, Text.Length - 3) + "..";
                ss = Canvas.MeasureString(Text, MyFont, Box.Width, SCFormat);
            }
            Canvas.DrawString(Text, MyFont, B, new HCRectangle(Box.Left, Box.Top + Tools.RoundDouble((Box.Height - ss.Height) / 2), Box.Width, Tools.RoundDouble(ss.Height)), SCFormat);
        }
        /// <summary>
        /// Same fitting and truncation as DrawEllipseTextInCenter, measured with the centred
        /// format, but drawn with the near-aligned SFormat so the text starts at the left.
        /// </summary>
        public static void DrawEllipseTextInCenterLeft(HCGraphics Canvas, String Text, double FontSize, HCBrush B, HCRectangle Box)
        {
            if (Text == null || Box.Width < 0 || Box.Height < 0)
                return;
            Box = new HCRectangle(Box.Left, Box.Top, Box.Width - 1, Box.Height - 1);
            HCFont MyFont = Art.GetFont(FontSize);
            HCSizeD ss = Canvas.MeasureString(Text, MyFont, Box.Width, SCFormat);
            while (FontSize > 10 && ss.Height > Box.Height && ss.Width < Box.Width)
            {
                FontSize *= .95f;
                MyFont = Art.GetFont(FontSize);
                ss = Canvas.MeasureString(Text, MyFont, Box.Width, SCFormat);
            }
            while (Text.Length > 3 && ((ss.Height > Box.Height * 1.1) || (ss.Width > Box.Width)))
            {
                Text = Text.Substring(0, Text.Length - 3) + "..";
                ss = Canvas.MeasureString(Text, MyFont, Box.Width, SCFormat);
            }
            Canvas.DrawString(Text, MyFont, B, new HCRectangle(Box.Left, Box.Top + Tools.RoundDouble((Box.Height - ss.Height) / 2), Box.Width, Tools.RoundDouble(ss.Height)), SFormat);
        }
        /// <summary>
        /// Truncates like the other ellipsis helpers but never shrinks the font. The result is
        /// drawn into the whole reduced box with no vertical centring.
        /// </summary>
        public static void DrawEllipseText(HCGraphics Canvas, String Text, double FontSize, HCBrush B, HCRectangle Box)
        {
            if (Text == null || Box.Width < 0 || Box.Height < 0)
                return;
            Box = new HCRectangle(Box.Left, Box.Top, Box.Width - 1, Box.Height - 1);
            HCFont MyFont = Art.GetFont(FontSize);
            HCSizeD ss = Canvas.MeasureString(Text, MyFont, Box.Width, SCFormat);            
            while (Text.Length > 3 && ((ss.Height > Box.Height * 1.1) || (ss.Width > Box.Width)))
            {
                Text = Text.Substring(0, Text.Length - 3) + "..";
                ss = Canvas.MeasureString(Text, MyFont, Box.Width, SCFormat);
            }
            Canvas.DrawString(Text, MyFont, B, Box, SFormat);
        }
        /// <summary>
        /// Right-aligned counterpart of DrawTextInCenterLeft: the same 10% shrinking loop, measured
        /// and drawn with SRFormat.
        /// </summary>
        public static void DrawTextRight(HCGraphics Canvas, String Text, double FontSize, HCBrush B, HCRectangle Box)
        {
            if (Text == null || Box.Width < 0 || Box.Height < 0)
                return;
            Box = new HCRectangle(Box.Left, Box.Top, Box.Width - 1, Box.Height - 1);
            HCFont MyFont = Art.GetFont(FontSize);
            HCSizeD ss = Canvas.MeasureString(Text, MyFont, Box.Width, SRFormat);
            while (FontSize > 8 && (ss.Height > Box.Height || ss.Width > Box.Width))
            {
                FontSize *= .9f;
                MyFont = Art.GetFont(FontSize);
                ss = Canvas.MeasureString(Text, MyFont, Box.Width, SRFormat);
            }
            Canvas.DrawString(Text, MyFont, B, new HCRectangle(Box.Left, Box.Top + Tools.RoundDouble((Box.Height - ss.Height) / 2), Box.Width, Tools.RoundDouble(ss.Height)), SRFormat);
        }
        /// <summary>
        /// Same guards, shrink loop and centring as DrawTextInCenter, except that boxes with a
        /// width or height of exactly 0 pass the guard.
        /// </summary>
        public static void DrawValueInCenter(HCGraphics Canvas, String Text, double FontSize, HCBrush B, HCRectangle Box)
        {
            if (Text == null || Box.Width < 0 || Box.Height < 0)
                return;
            Box = new HCRectangle(Box.Left, Box.Top, Box.Width - 1, Box.Height - 1);
            HCFont MyFont = Art.GetFont(FontSize);
            HCSizeD ss = Canvas.MeasureString(Text, MyFont, Box.Width, SCFormat);
            while (FontSize > 8 && (ss.Height > Box.Height || ss.Width > Box.Width))
            {
                FontSize *= .9f;
                MyFont = Art.GetFont(FontSize);
                ss = Canvas.MeasureString(Text, MyFont, Box.Width, SCFormat);
            }
            Canvas.DrawString(Text, MyFont, B, new HCRectangle(Box.Left, Box.Top + Tools.RoundDouble((Box.Height - ss.Height) / 2), Box.Width, Tools.RoundDouble(ss.Height)), SCFormat);
        }
        /// <summary>
        /// With an empty ScriptId only the text is drawn (if any), and the whole box is returned.
        /// Otherwise a red badge is placed at the right end and the rectangle left of it is
        /// returned for the caller's use. Example: box height 30 gives MinPx 1 and SegH (30−4)/3 =
        /// 8; an id measuring 40 wide gives a badge 8 + 40 + 3 = 51 wide.
        /// </summary>
        public static HCRectangle DrawScriptId(HCGraphics Canvas, String Text, string ScriptId, double FontSize, HCBrush B, HCRectangle Box)
        {
            if (String.IsNullOrEmpty(ScriptId))
            {
                if (!String.IsNullOrEmpty(Text))
                    Art.DrawEllipseTextInCenterLeft(Canvas, Text, FontSize, B, Box);
                return Box;
            }
            // The id is measured unwrapped (width 5000) at 90% of the font size, the same size it
            // is drawn at below, so the badge width matches the drawn text.
            HCSizeD ss = Canvas.MeasureString(ScriptId, Art.GetFont(FontSize * .9f), 5000, Art.SFormat);            
            // MinPx keeps a margin of 5% of the height above and below the badge. The remaining
            // height, less one pixel each side, is split into three equal segments for the white
            // squares.
            int MinPx = (int)(Box.Height * .05);
            int SegH = (Box.Height - 2 - MinPx - MinPx) / 3;
            int TargetWidth = SegH + (int)ss.Width + 3;
            // Badges are capped at 100 pixels; a longer id is truncated by
            // DrawEllipseTextInCenterLeft instead of widening the badge.
            int MeterWidth = 100;
            if (TargetWidth < MeterWidth)
                MeterWidth = TargetWidth;
            HCRectangle MeterBox = new HCRectangle(Box.Right - MeterWidth, Box.Top + 1 + MinPx, MeterWidth, Box.Height - 2 - MinPx - MinPx);
            // The text area ends 2 pixels before the badge, so caller text never touches it.
            HCRectangle TextBox = new HCRectangle(Box.Left, Box.Top, MeterBox.Left - Box.Left - 2, Box.Height);
            Canvas.FillFlatRectangle(IconColors.RedBrush, MeterBox);
            // Three white squares are stacked in the badge's left column, each SegH−2 wide and
            // SegH−1 tall and spaced SegH apart. With SegH 8 they are 6×7 at offsets 1, 9 and 17.
            Canvas.FillRectangle(HCBrush.White, MeterBox.Left + 1, MeterBox.Top + 1, SegH - 2, SegH - 1);
            Canvas.FillRectangle(HCBrush.White, MeterBox.Left + 1, MeterBox.Top + 1 + SegH, SegH - 2, SegH - 1);
            Canvas.FillRectangle(HCBrush.White, MeterBox.Left + 1, MeterBox.Top + 1 + SegH + SegH, SegH - 2, SegH - 1);
            if (!String.IsNullOrEmpty(Text))
                Art.DrawEllipseTextInCenterLeft(Canvas, Text, FontSize, B, TextBox);
            // The id text starts just right of the square column and is drawn in white, so it
            // depends on the red fill painted earlier.
            Art.DrawEllipseTextInCenterLeft(Canvas, ScriptId, FontSize * .9f, HCBrush.White, 
                new HCRectangle(MeterBox.Left + SegH + 1, MeterBox.Top, MeterBox.Width - SegH, MeterBox.Height));
            return TextBox;
        }
        /// <summary>
        /// Left-aligned counterpart of the centred helpers, with the same one-pixel inset, 10%
        /// shrink loop and vertical centring, using SFormat.
        /// </summary>
        public static void DrawTextInCenterLeft(HCGraphics Canvas, String Text, double FontSize, HCBrush B, HCRectangle Box)
        {
            if (Text == null || Box.Width < 0 || Box.Height < 0)
                return;
            Box = new HCRectangle(Box.Left, Box.Top, Box.Width - 1, Box.Height - 1);
            HCFont MyFont = Art.GetFont(FontSize);
            HCSizeD ss = Canvas.MeasureString(Text, MyFont, Box.Width, SFormat);
            while (FontSize > 8 && (ss.Height > Box.Height || ss.Width > Box.Width))
            {
                FontSize *= .9f;
                MyFont = Art.GetFont(FontSize);
                ss = Canvas.MeasureString(Text, MyFont, Box.Width, SFormat);
            }
            Canvas.DrawString(Text, MyFont, B, new HCRectangle(Box.Left, Box.Top + Tools.RoundDouble((Box.Height - ss.Height) / 2), Box.Width, Tools.RoundDouble(ss.Height)), SFormat);
        }
        /// <summary>
        /// Shrinks like DrawTextInCenterLeft but is anchored to the top of the box instead of
        /// centred vertically.
        /// </summary>
        public static void DrawTextLeft(HCGraphics Canvas, String Text, double FontSize, HCBrush B, HCRectangle Box)
        {
            if (Text == null || Box.Width < 0 || Box.Height < 0)
                return;
            Box = new HCRectangle(Box.Left, Box.Top, Box.Width - 1, Box.Height - 1);
            HCFont MyFont = Art.GetFont(FontSize);
            HCSizeD ss = Canvas.MeasureString(Text, MyFont, Box.Width, SFormat);
            while (FontSize > 8 && (ss.Height > Box.Height || ss.Width > Box.Width))
            {
                FontSize *= .9f;
                MyFont = Art.GetFont(FontSize);
                ss = Canvas.MeasureString(Text, MyFont, Box.Width, SFormat);
            }
            Canvas.DrawString(Text, MyFont, B, new HCRectangle(Box.Left, Box.Top, Box.Width, Tools.RoundDouble(ss.Height)), SFormat);
        }
        /// <summary>
        /// Averages each channel, alpha included, with a right shift. A + ((B − A) &gt;&gt; 1)
        /// equals the floor of (A + B) / 2, so 10 and 5 give 7, and 10 and 15 give 12.
        /// </summary>
        public static HCColor MixColors(HCColor ColorA, HCColor ColorB)
        {
            return new HCColor(ColorA.A + ((ColorB.A - ColorA.A) >> 1), ColorA.R + ((ColorB.R - ColorA.R) >> 1), ColorA.G + ((ColorB.G - ColorA.G) >> 1), ColorA.B + ((ColorB.B - ColorA.B) >> 1));
        }
        /// <summary>
        /// Each channel moves the given fraction of the way from ColorA to ColorB, and the int cast
        /// truncates toward zero, so results lean toward ColorA: 0→255 at 0.5 gives 127, while
        /// 255→0 at 0.5 gives 128.
        /// </summary>
        public static HCColor MixColors(HCColor ColorA, HCColor ColorB, double Fraction)
        {
            //Fraction should be between 0 and 1...
            return new HCColor(ColorA.A + (int)((ColorB.A - ColorA.A) * Fraction), ColorA.R + (int)((ColorB.R - ColorA.R) * Fraction), ColorA.G + (int)((ColorB.G - ColorA.G) * Fraction), ColorA.B + (int)((ColorB.B - ColorA.B) * Fraction));
        }
        /// <summary>
        /// Adds the same amount to red, green and blue and clamps each to 0–255, keeping alpha. For
        /// example, (250, 10, 128) + 20 gives (255, 30, 148). A negative adjustment darkens the
        /// colour.
        /// </summary>
        public static HCColor Adjust(HCColor NewColor, int Adjustment)
        {
            int r, g, b;
            r = NewColor.R + Adjustment;
            g = NewColor.G + Adjustment;
            b = NewColor.B + Adjustment;
            if (r < 0) r = 0;
            if (g < 0) g = 0;
            if (b < 0) b = 0;
            if (r > 255) r = 255;
            if (g > 255) g = 255;
            if (b > 255) b = 255;
            return new HCColor(NewColor.A, r, g, b);
        }       
        /// <summary>
        /// Uses DefaultCornerFit, so corners are at most 0.4 × the shorter side.
        /// </summary>
        public static void FillRoundRectangle(HCGraphics Canvas, HCBrush B, HCRectangle Box)
        {
            FillRoundRectangle(Canvas, B, Box, DefaultCornerFit);
        }
        /// <summary>
        /// Corner diameter starts at Corner × 2 and is capped at shorter side × CornerFit × 2, with
        /// a floor of 1. For a 200×40 box at fit 0.2 the cap is 16, so every corner is 16 pixels
        /// across. The four 90° arcs go clockwise from the top-left, and the path joins them with
        /// straight edges.
        /// </summary>
        public static void FillRoundRectangle(HCGraphics Canvas, HCBrush B, HCRectangle Box, double CornerFit)
        {
            if (Box.Width > 0 && Box.Height > 0)
            {
                int d = Corner * 2;
                int BSm = System.Math.Min(Box.Width, Box.Height);
                if (d > BSm * CornerFit * 2)
                    d = (int)(BSm * CornerFit * 2);
                if (d < 1)
                    d = 1;
                HCPath MyPath = new HCPath();
                AddArc(MyPath, Box.Left, Box.Top, d, d, 180f, 90f);
                AddArc(MyPath, Box.Right - d, Box.Top, d, d, 270f, 90f);
                AddArc(MyPath, Box.Right - d, Box.Bottom - d, d, d, 0f, 90f);
                AddArc(MyPath, Box.Left, Box.Bottom - d, d, d, 90f, 90f);
                Canvas.FillPath(B, MyPath);
            }
        }        
        /// <summary>
        /// Builds a capsule whose ends are semicircles as tall as the box: the left arc sweeps 180°
        /// from the bottom through the left, and the right arc sweeps 180° from the top through the
        /// right. A box narrower than it is tall makes the two ends overlap.
        /// </summary>
        public static void FillPill(HCGraphics Canvas, HCBrush B, HCRectangle Box)
        {
            if (Box.Width > 0 && Box.Height > 0)
            {                
                HCPath MyPath = new HCPath();
                AddArc(MyPath, Box.Left, Box.Top, Box.Height, Box.Height, 90, 180);
                AddArc(MyPath, Box.Right - Box.Height, Box.Top, Box.Height, Box.Height, 270, 180);
                MyPath.CloseFigure();
                Canvas.FillPath(B, MyPath);
            }
        }
        /// <summary>
        /// Outline version of FillPill with the same two half-circle arcs and closed figure.
        /// </summary>
        public static void DrawPill(HCGraphics Canvas, HCPen B, HCRectangle Box)
        {
            if (Box.Width > 0 && Box.Height > 0)
            {
                HCPath MyPath = new HCPath();
                AddArc(MyPath, Box.Left, Box.Top, Box.Height, Box.Height, 90, 180);
                AddArc(MyPath, Box.Right - Box.Height, Box.Top, Box.Height, Box.Height, 270, 180);
                MyPath.CloseFigure();
                Canvas.DrawPath(B, MyPath);
            }
        }
        /// <summary>
        /// Two-colour rounded rectangle using DefaultCornerFit.
        /// </summary>
        public static void FillRoundRectangle(HCGraphics Canvas, HCColor ColA, HCColor ColB, HCRectangle Box)
        {
            FillRoundRectangle(Canvas, ColA, ColB, Box, DefaultCornerFit);
        }
        /// <summary>
        /// Builds the gradient from nine pieces: a solid ColA centre, four quarter-disc corners
        /// with radial brushes centred on each inner corner, and four edge strips with linear
        /// brushes. The diameter is forced even through r, so the pieces tile exactly. For a 100×60
        /// box at fit 0.2, d = 24 and r = 12, and the centre is 76×36 at (Left+12, Top+12).
        /// </summary>
        public static void FillRoundRectangle(HCGraphics Canvas, HCColor ColA, HCColor ColB, HCRectangle Box, double CornerFit)
        {
            if (Box.Width > 0 && Box.Height > 0)
            {
                int d = Corner * 2;
                int BSm = System.Math.Min(Box.Width, Box.Height);
                if (d > BSm * CornerFit * 2)
                    d = (int)(BSm * CornerFit * 2);
                if (d < 2)
                    d = 2;
                int r = d / 2;
                d = r * 2;
                Canvas.RoughDrawing();
                HCBrush NewB = new HCBrush(ColA);
                Canvas.FillRectangle(NewB, Box.Left + r, Box.Top + r, Box.Width - d, Box.Height - d);
                NewB.Dispose();
                HCPath MyPath = new HCPath();
                AddArc(MyPath, Box.Left, Box.Top, d, d, 180f, 90f);
                // Each corner path is an arc plus a line to the inner corner; closing it gives a
                // wedge filled only by its own radial brush, with no overlap onto the strips.
                MyPath.AddLine(Box.Left + r, Box.Top, Box.Left + r, Box.Top + r);
                MyPath.CloseFigure();
                NewB = new HCBrush(new HCRectangle(Box.Left, Box.Top, d, d), new HCPoint(Box.Left + r, Box.Top + r), new HCSize(r, r), ColA, ColB);
                Canvas.FillPath(NewB, MyPath);
                NewB.Dispose();
                MyPath = new HCPath();
                AddArc(MyPath, Box.Right - d, Box.Top, d, d, 270f, 90f);
                MyPath.AddLine(Box.Right, Box.Top + r, Box.Right - r, Box.Top + r);
                MyPath.CloseFigure();
                NewB = new HCBrush(new HCRectangle(Box.Right - d, Box.Top, d, d), new HCPoint(Box.Right - r, Box.Top + r), new HCSize(r, r), ColA, ColB);
                Canvas.FillPath(NewB, MyPath);
                NewB.Dispose();
                MyPath = new HCPath();
                AddArc(MyPath, Box.Right - d, Box.Bottom - d, d, d, 0f, 90f);
                MyPath.AddLine(Box.Right - r, Box.Bottom, Box.Right - r, Box.Bottom - r);
                MyPath.CloseFigure();
                NewB = new HCBrush(new HCRectangle(Box.Right - d, Box.Bottom - d, d, d), new HCPoint(Box.Right - r, Box.Bottom - r), new HCSize(r, r), ColA, ColB);
                Canvas.FillPath(NewB, MyPath);
                NewB.Dispose();
                MyPath = new HCPath();
                AddArc(MyPath, Box.Left, Box.Bottom - d, d, d, 90f, 90f);
                MyPath.AddLine(Box.Left, Box.Bottom - r, Box.Left + r, Box.Bottom - r);
                MyPath.CloseFigure();
                NewB = new HCBrush(new HCRectangle(Box.Left, Box.Bottom - d, d, d), new HCPoint(Box.Left + r, Box.Bottom - r), new HCSize(r, r), ColA, ColB);
                Canvas.FillPath(NewB, MyPath);
                NewB.Dispose();
                // The edge strips use linear brushes at angles 270, 90, 180 and 0 for the top,
                // bottom, left and right strips. Each brush rectangle reaches one pixel further
                // outward than the strip it fills, and every brush is disposed right after use.
                NewB = new HCBrush(new HCRectangle(Box.Left + r, Box.Top - 1, Box.Width - d, r + 1), ColA, ColB, 270);
                Canvas.FillRectangle(NewB, new HCRectangle(Box.Left + r, Box.Top, Box.Width - d, r));
                NewB.Dispose();
                NewB = new HCBrush(new HCRectangle(Box.Left + r, Box.Bottom - r - 1, Box.Width - d, r + 1), ColA, ColB, 90);
                Canvas.FillRectangle(NewB, new HCRectangle(Box.Left + r, Box.Bottom - r, Box.Width - d, r));
                NewB.Dispose();
                NewB = new HCBrush(new HCRectangle(Box.Left - 1, Box.Top + r, r + 1, Box.Height - d), ColA, ColB, 180);
                Canvas.FillRectangle(NewB, new HCRectangle(Box.Left, Box.Top + r, r, Box.Height - d));
                NewB.Dispose();
                NewB = new HCBrush(new HCRectangle(Box.Right - r - 1, Box.Top + r, r + 1, Box.Height - d), ColA, ColB, 0);
                Canvas.FillRectangle(NewB, new HCRectangle(Box.Right - r, Box.Top + r, r, Box.Height - d));
                NewB.Dispose();
            }
        }
        /// <summary>
        /// Rounds only the left corners, using DefaultCornerFit.
        /// </summary>
        public static void FillLeftRoundRectangle(HCGraphics Canvas, HCBrush B, HCRectangle Box)
        {
            FillLeftRoundRectangle(Canvas, B, Box, DefaultCornerFit);
        }
        /// <summary>
        /// Corner sizing is the same as in FillRoundRectangle. The path is the top-left arc, a
        /// straight line down the right side and the bottom-left arc, and the fill closes the shape
        /// back to the first arc, so the right corners stay square.
        /// </summary>
        public static void FillLeftRoundRectangle(HCGraphics Canvas, HCBrush B, HCRectangle Box, double CornerFit)
        {
            if (Box.Width > 0 && Box.Height > 0)
            {
                int d = Corner * 2;
                int BSm = System.Math.Min(Box.Width, Box.Height);
                if (d > BSm * CornerFit * 2)
                    d = (int)(BSm * CornerFit * 2);
                if (d < 1)
                    d = 1;
                HCPath MyPath = new HCPath();
                AddArc(MyPath, Box.Left, Box.Top, d, d, 180f, 90f);
                MyPath.AddLine(Box.Right, Box.Top, Box.Right, Box.Bottom);
                AddArc(MyPath, Box.Left, Box.Bottom - d, d, d, 90f, 90f);
                Canvas.FillPath(B, MyPath);
            }
        }
        /// <summary>
        /// Each corner value is a percentage, scaled by shorter side × 2: in a 100×40 box, 25 gives
        /// a 20-pixel diameter and 50 gives 40, which is a full half-circle on the short side. A
        /// value that rounds to 0 adds a zero-length line, so the corner stays sharp but still
        /// fixes a point of the outline.
        /// </summary>
        public static void FillRoundRectangle(HCGraphics Canvas, HCBrush B, HCRectangle Box, int TopLeft, int TopRight, int BottomLeft, int BottomRight)
        {
            if (Box.Width != 0 && Box.Height != 0)
            {
                int d = System.Math.Min(System.Math.Abs(Box.Width), System.Math.Abs(Box.Height));
                TopLeft = Tools.RoundDouble(((float)TopLeft / 100) * (float)d * 2f);
                TopRight = Tools.RoundDouble(((float)TopRight / 100) * (float)d * 2f);
                BottomLeft = Tools.RoundDouble(((float)BottomLeft / 100) * (float)d * 2f);
                BottomRight = Tools.RoundDouble(((float)BottomRight / 100) * (float)d * 2f);
                // wi and he carry the box's sign, so a box with a negative width or height gets
                // mirrored arc rectangles. AddArc then turns them back into positive rectangles
                // with mirrored angles.
                int wi = 1;
                int he = 1;
                if (Box.Width < 0)
                    wi = -1;
                if (Box.Height < 0)
                    he = -1;
                HCPath MyPath = new HCPath();
                if (TopLeft > 0)
                    AddArc(MyPath, Box.Left, Box.Top, wi * TopLeft, he * TopLeft, 180, 90);
                else
                    MyPath.AddLine(Box.Left, Box.Top, Box.Left, Box.Top);
                if (TopRight > 0)
                    AddArc(MyPath, Box.Right - wi * TopRight, Box.Top, wi * TopRight, he * TopRight, 270, 90);
                else
                    MyPath.AddLine(Box.Right, Box.Top, Box.Right, Box.Top);
                if (BottomRight > 0)
                    AddArc(MyPath, Box.Right - wi * BottomRight, Box.Bottom - he * BottomRight, wi * BottomRight, he * BottomRight, 0, 90);
                else
                    MyPath.AddLine(Box.Right, Box.Bottom, Box.Right, Box.Bottom);
                if (BottomLeft > 0)
                    AddArc(MyPath, Box.Left, Box.Bottom - he * BottomLeft, wi * BottomLeft, he * BottomLeft, 90, 90);
                else
                    MyPath.AddLine(Box.Left, Box.Bottom, Box.Left, Box.Bottom);
                MyPath.CloseAllFigures();
                Canvas.FillPath(B, MyPath);
            }
        }
        /// <summary>
        /// Outline version of the per-corner rounded rectangle, with identical sizing and mirroring
        /// rules.
        /// </summary>
        public static void DrawRoundRectangle(HCGraphics Canvas, HCPen P, HCRectangle Box, int TopLeft, int TopRight, int BottomLeft, int BottomRight)
        {
            if (Box.Width != 0 && Box.Height != 0)
            {
                int d = System.Math.Min(System.Math.Abs(Box.Width), System.Math.Abs(Box.Height));
                TopLeft = Tools.RoundDouble(((float)TopLeft / 100) * (float)d * 2f);
                TopRight = Tools.RoundDouble(((float)TopRight / 100) * (float)d * 2f);
                BottomLeft = Tools.RoundDouble(((float)BottomLeft / 100) * (float)d * 2f);
                BottomRight = Tools.RoundDouble(((float)BottomRight / 100) * (float)d * 2f);
                int wi = 1;
                int he = 1;
                if (Box.Width < 0)
                    wi = -1;
                if (Box.Height < 0)
                    he = -1;
                HCPath MyPath = new HCPath();
                if (TopLeft > 0)
                    AddArc(MyPath, Box.Left, Box.Top, wi * TopLeft, he * TopLeft, 180, 90);
                else
                    MyPath.AddLine(Box.Left, Box.Top, Box.Left, Box.Top);
                if (TopRight > 0)
                    AddArc(MyPath, Box.Right - wi * TopRight, Box.Top, wi * TopRight, he * TopRight, 270, 90);
                else
                    MyPath.AddLine(Box.Right, Box.Top, Box.Right, Box.Top);
                if (BottomRight > 0)
                    AddArc(MyPath, Box.Right - wi * BottomRight, Box.Bottom - he * BottomRight, wi * BottomRight, he * BottomRight, 0, 90);
                else
                    MyPath.AddLine(Box.Right, Box.Bottom, Box.Right, Box.Bottom);
                if (BottomLeft > 0)
                    AddArc(MyPath, Box.Left, Box.Bottom - he * BottomLeft, wi * BottomLeft, he * BottomLeft, 90, 90);
                else
                    MyPath.AddLine(Box.Left, Box.Bottom, Box.Left, Box.Bottom);
                MyPath.CloseAllFigures();
                Canvas.DrawPath(P, MyPath);
            }
        }
        /// <summary>
        /// Returns the per-corner rounded outline as a path instead of drawing it. A box with zero
        /// width or height gives an empty path. The caller receives a new path each time and owns
        /// it.
        /// </summary>
        public static HCPath GetRoundRectanglePath(HCRectangle Box, int TopLeft, int TopRight, int BottomLeft, int BottomRight)
        {
            HCPath MyPath = new HCPath();
            if (Box.Width != 0 && Box.Height != 0)
            {
                int d = System.Math.Min(System.Math.Abs(Box.Width), System.Math.Abs(Box.Height));
                TopLeft = Tools.RoundDouble(((float)TopLeft / 100) * (float)d * 2f);
                TopRight = Tools.RoundDouble(((float)TopRight / 100) * (float)d * 2f);
                BottomLeft = Tools.RoundDouble(((float)BottomLeft / 100) * (float)d * 2f);
                BottomRight = Tools.RoundDouble(((float)BottomRight / 100) * (float)d * 2f);
                int wi = 1;
                int he = 1;
                if (Box.Width < 0)
                    wi = -1;
                if (Box.Height < 0)
                    he = -1;                
                if (TopLeft > 0)
                    AddArc(MyPath, Box.Left, Box.Top, wi * TopLeft, he * TopLeft, 180, 90);
                else
                    MyPath.AddLine(Box.Left, Box.Top, Box.Left, Box.Top);
                if (TopRight > 0)
                    AddArc(MyPath, Box.Right - wi * TopRight, Box.Top, wi * TopRight, he * TopRight, 270, 90);
                else
                    MyPath.AddLine(Box.Right, Box.Top, Box.Right, Box.Top);
                if (BottomRight > 0)
                    AddArc(MyPath, Box.Right - wi * BottomRight, Box.Bottom - he * BottomRight, wi * BottomRight, he * BottomRight, 0, 90);
                else
                    MyPath.AddLine(Box.Right, Box.Bottom, Box.Right, Box.Bottom);
                if (BottomLeft > 0)
                    AddArc(MyPath, Box.Left, Box.Bottom - he * BottomLeft, wi * BottomLeft, he * BottomLeft, 90, 90);
                else
                    MyPath.AddLine(Box.Left, Box.Bottom, Box.Left, Box.Bottom);
                MyPath.CloseAllFigures();
            }
            return MyPath;
        }
        /// <summary>
        /// Here CornerFit is used directly as the arc diameter in pixels, with no scaling or
        /// clamping: 10 gives every corner a 10-pixel arc, whatever the box size.
        /// </summary>
        public static HCPath GetRoundRectanglePath(HCRectangle Box, int CornerFit)
        {
            HCPath MyPath = new HCPath();
            if (Box.Width != 0 && Box.Height != 0)
            {
                AddArc(MyPath, Box.Left, Box.Top, CornerFit, CornerFit, 180, 90);
                AddArc(MyPath, Box.Right - CornerFit, Box.Top, CornerFit, CornerFit, 270, 90);
                AddArc(MyPath, Box.Right - CornerFit, Box.Bottom - CornerFit, CornerFit, CornerFit, 0, 90);
                AddArc(MyPath, Box.Left, Box.Bottom - CornerFit, CornerFit, CornerFit, 90, 90);
                MyPath.CloseAllFigures();
            }
            return MyPath;
        }
        /// <summary>
        /// Rounds only the top corners, using DefaultCornerFit.
        /// </summary>
        public static void FillTopRoundRectangle(HCGraphics Canvas, HCBrush B, HCRectangle Box)
        {
            FillTopRoundRectangle(Canvas, B, Box, DefaultCornerFit);
        }
        /// <summary>
        /// The top two corners are sized as in FillRoundRectangle. A line from bottom-right to
        /// bottom-left closes the shape with square bottom corners.
        /// </summary>
        public static void FillTopRoundRectangle(HCGraphics Canvas, HCBrush B, HCRectangle Box, double CornerFit)
        {
            if (Box.Width > 0 && Box.Height > 0)
            {
                int d = Corner * 2;
                int BSm = System.Math.Min(Box.Width, Box.Height);
                if (d > BSm * CornerFit * 2)
                    d = (int)(BSm * CornerFit * 2);
                if (d < 1)
                    d = 1;
                HCPath MyPath = new HCPath();
                AddArc(MyPath, Box.Left, Box.Top, d, d, 180f, 90f);
                AddArc(MyPath, Box.Right - d, Box.Top, d, d, 270f, 90f);
                MyPath.AddLine(Box.Right, Box.Bottom, Box.Left, Box.Bottom);
                Canvas.FillPath(B, MyPath);
            }
        }
        /// <summary>
        /// Shadow variant using the shared shadow brush and DefaultCornerFit.
        /// </summary>
        public static void FillRoundShadow(HCGraphics Canvas, HCRectangle Box)
        {
            FillRoundShadow(Canvas, ArtColors.ShadowBrush, Box, DefaultCornerFit);
        }
        /// <summary>
        /// Fills a band ShadowOffset pixels wide just inside the right and bottom edges. The outer
        /// side follows the box's own rounded outline from 315° at the top-right, round the
        /// bottom-right, to 135° at the bottom-left. The path then comes back over the same arcs
        /// shifted up-left by ShadowOffset, with negative sweeps, and closing the figure turns the
        /// gap between the two outlines into one filled shape.
        /// </summary>
        public static void FillRoundShadow(HCGraphics Canvas, HCBrush B, HCRectangle Box, double CornerFit)
        {
            if (Box.Width > 0 && Box.Height > 0)
            {
                int d = Corner * 2;
                int BSm = System.Math.Min(Box.Width, Box.Height);
                if (d > BSm * CornerFit * 2)
                    d = (int)(BSm * CornerFit * 2);
                if (d < 1)
                    d = 1;
                HCPath MyPath = new HCPath();
                AddArc(MyPath, Box.Right - d, Box.Top, d, d, 315f, 45f);
                AddArc(MyPath, Box.Right - d, Box.Bottom - d, d, d, 0, 90);
                AddArc(MyPath, Box.Left, Box.Bottom - d, d, d, 90, 45);
                AddArc(MyPath, Box.Left - ShadowOffset, Box.Bottom - d - ShadowOffset, d, d, 135, -45f);
                AddArc(MyPath, Box.Right - d - ShadowOffset, Box.Bottom - d - ShadowOffset, d, d, 90, -90);
                AddArc(MyPath, Box.Right - d - ShadowOffset, Box.Top - ShadowOffset, d, d, 0, -45);
                MyPath.CloseFigure();
                Canvas.FillPath(B, MyPath);
            }
        }
        /// <summary>
        /// Right-edge-only shadow using the shared shadow brush and DefaultCornerFit.
        /// </summary>
        public static void FillTopRoundShadow(HCGraphics Canvas, HCRectangle Box)
        {
            FillTopRoundShadow(Canvas, ArtColors.ShadowBrush, Box, DefaultCornerFit);
        }
        /// <summary>
        /// Fills only a strip along the right edge: from the top-right arc's lower half, down to
        /// the bottom, across ShadowOffset pixels, and back up the shifted arc. The bottom edge
        /// gets no shadow, which suits shapes with square bottom corners.
        /// </summary>
        public static void FillTopRoundShadow(HCGraphics Canvas, HCBrush B, HCRectangle Box, double CornerFit)
        {
            if (Box.Width > 0 && Box.Height > 0)
            {
                int d = Corner * 2;
                int BSm = System.Math.Min(Box.Width, Box.Height);
                if (d > BSm * CornerFit * 2)
                    d = (int)(BSm * CornerFit * 2);
                if (d < 1)
                    d = 1;
                HCPath MyPath = new HCPath();
                AddArc(MyPath, Box.Right - d, Box.Top, d, d, 315f, 45f);
                MyPath.AddLine(Box.Right, Box.Bottom, Box.Right - ShadowOffset, Box.Bottom);
                AddArc(MyPath, Box.Right - d - ShadowOffset, Box.Top - ShadowOffset, d, d, 0, -45);
                Canvas.FillPath(B, MyPath);
            }
        }
        /// <summary>
        /// Uses Art.ShadowOffset for both axes.
        /// </summary>
        public static void FillCutout(HCGraphics Canvas, HCBrush B, HCRectangle Box)
        {
            Art.FillCutout(Canvas, B, Box, Art.ShadowOffset, Art.ShadowOffset);
        }
        /// <summary>
        /// The path holds the box and a copy shifted by the offsets; with an even-odd fill their
        /// overlap stays empty. After clipping to the box, only the strip along the top and left
        /// edges that the shifted copy leaves uncovered is painted. SaveState and RestoreState
        /// bracket the clip, so the caller's clip is back in place afterwards.
        /// </summary>
        public static void FillCutout(HCGraphics Canvas, HCBrush B, HCRectangle Box, int ShadowOffsetX, int ShadowOffsetY)
        {
            if (Box.Width > 0 && Box.Height > 0)
            {
                Canvas.SaveState();
                HCPath ClipPath = new HCPath();
                ClipPath.AddRectangle(Box);
                Canvas.ClipPath(ClipPath, GraphicsClipTypes.Intersect);
                HCPath MyPath = new HCPath();
                MyPath.AddRectangle(Box);
                MyPath.AddRectangle(new HCRectangle(Box.Left + ShadowOffsetX, Box.Top + ShadowOffsetY, Box.Width, Box.Height));
                Canvas.FillPath(B, MyPath);
                Canvas.RestoreState();
            }
        }
        public static void FillRoundCutout(HCGraphics Canvas, HCBrush B, HCRectangle Box)
        {
            FillRoundCutout(Canvas, B, Box, DefaultCornerFit);
        }
        /// <summary>
        /// Rounded version of FillCutout. It always uses Art.ShadowOffset for both axes, and it
        /// clips to the plain rectangle rather than the rounded outline, so the rounded corners of
        /// the shifted copy decide the band's shape.
        /// </summary>
        public static void FillRoundCutout(HCGraphics Canvas, HCBrush B, HCRectangle Box, double CornerFit)
        {
            if (Box.Width > 0 && Box.Height > 0)
            {
                int d = Corner * 2;
                int BSm = System.Math.Min(Box.Width, Box.Height);
                if (d > BSm * CornerFit * 2)
                    d = (int)(BSm * CornerFit * 2);
                if (d < 1)
                    d = 1;
                Canvas.SaveState();
                Canvas.ClipRectangle(Box, GraphicsClipTypes.Intersect);
                HCPath MyPath = new HCPath();
                AddArc(MyPath, Box.Left, Box.Top, d, d, 180f, 90f);
                AddArc(MyPath, Box.Right - d, Box.Top, d, d, 270f, 90f);
                AddArc(MyPath, Box.Right - d, Box.Bottom - d, d, d, 0f, 90f);
                AddArc(MyPath, Box.Left, Box.Bottom - d, d, d, 90f, 90f);
                MyPath.CloseFigure();
                AddArc(MyPath, Box.Left + Art.ShadowOffset, Box.Top + Art.ShadowOffset, d, d, 180f, 90f);
                AddArc(MyPath, Box.Right - d + Art.ShadowOffset, Box.Top + Art.ShadowOffset, d, d, 270f, 90f);
                AddArc(MyPath, Box.Right - d + Art.ShadowOffset, Box.Bottom - d + Art.ShadowOffset, d, d, 0f, 90f);
                AddArc(MyPath, Box.Left + Art.ShadowOffset, Box.Bottom - d + Art.ShadowOffset, d, d, 90f, 90f);
                MyPath.CloseFigure();
                Canvas.FillPath(B, MyPath);
                Canvas.RestoreState();
            }
        }
        /// <summary>
        /// Elliptical cutout. Here the clip is the ellipse itself, so only the crescent between the
        /// ellipse and its shifted copy inside the original ellipse can be painted.
        /// </summary>
        public static void FillEllipseCutout(HCGraphics Canvas, HCBrush B, HCRectangle Box, int ShadowOffsetX, int ShadowOffsetY)
        {
            if (Box.Width > 0 && Box.Height > 0)
            {
                Canvas.SaveState();
                HCPath ClipPath = new HCPath();
                ClipPath.AddEllipse(Box);
                Canvas.ClipPath(ClipPath, GraphicsClipTypes.Intersect);
                HCPath MyPath = new HCPath();
                MyPath.AddEllipse(Box);
                MyPath.AddEllipse(new HCRectangle(Box.Left + ShadowOffsetX, Box.Top + ShadowOffsetY, Box.Width, Box.Height));
                Canvas.FillPath(B, MyPath);
                Canvas.RestoreState();
            }
        }
        /// <summary>
        /// Pill-shaped cutout. The clip path is built from the same two half-circle arcs as
        /// FillPill, and the filled path holds the pill and its shifted copy as two closed figures.
        /// </summary>
        public static void FillPillCutout(HCGraphics Canvas, HCBrush B, HCRectangle Box, int ShadowOffsetX, int ShadowOffsetY)
        {
            if (Box.Width > 0 && Box.Height > 0)
            {
                Canvas.SaveState();
                HCPath ClipPath = new HCPath();
                AddArc(ClipPath, Box.Left, Box.Top, Box.Height, Box.Height, 90, 180);
                AddArc(ClipPath, Box.Right - Box.Height, Box.Top, Box.Height, Box.Height, 270, 180);
                Canvas.ClipPath(ClipPath, GraphicsClipTypes.Intersect);
                HCPath MyPath = new HCPath();
                AddArc(MyPath, Box.Left, Box.Top, Box.Height, Box.Height, 90, 180);
                AddArc(MyPath, Box.Right - Box.Height, Box.Top, Box.Height, Box.Height, 270, 180);
                MyPath.CloseFigure();
                AddArc(MyPath, Box.Left + ShadowOffsetX, Box.Top + ShadowOffsetY, Box.Height, Box.Height, 90, 180);
                AddArc(MyPath, Box.Right - Box.Height + ShadowOffsetX, Box.Top + ShadowOffsetY, Box.Height, Box.Height, 270, 180);
                MyPath.CloseFigure();
                Canvas.FillPath(B, MyPath);
                Canvas.RestoreState();
            }
        }
        /// <summary>
        /// Rounded outline using DefaultCornerFit.
        /// </summary>
        public static void DrawRoundRectangle(HCGraphics Canvas, HCPen P, HCRectangle Box)
        {
            DrawRoundRectangle(Canvas, P, Box, DefaultCornerFit);
        }
        /// <summary>
        /// Corner sizing is the same as in FillRoundRectangle, then the path is closed and stroked
        /// instead of filled.
        /// </summary>
        public static void DrawRoundRectangle(HCGraphics Canvas, HCPen P, HCRectangle Box, double CornerFit)
        {
            if (Box.Width > 0 && Box.Height > 0)
            {
                int d = Corner * 2;
                int BSm = System.Math.Min(Box.Width, Box.Height);
                if (d > BSm * CornerFit * 2)
                    d = (int)(BSm * CornerFit * 2);
                if (d < 1)
                    d = 1;
                HCPath MyPath = new HCPath();
                AddArc(MyPath, Box.Left, Box.Top, d, d, 180f, 90f);
                AddArc(MyPath, Box.Right - d, Box.Top, d, d, 270f, 90f);
                AddArc(MyPath, Box.Right - d, Box.Bottom - d, d, d, 0f, 90f);
                AddArc(MyPath, Box.Left, Box.Bottom - d, d, d, 90f, 90f);
                MyPath.CloseFigure();
                Canvas.DrawPath(P, MyPath);
            }
        }
        /// <summary>
        /// Normalises negative sizes before passing the arc on. A negative height moves Top up and
        /// mirrors both angles about the horizontal axis (360 − a); a negative width moves Left
        /// left and mirrors them about the vertical axis (180 − a). The sweep is then recomputed as
        /// end minus start. Example: Height −20, Start 180, Sweep 90 → Top −= 20, Start 180, end
        /// 90, sweep −90.
        /// </summary>
        private static void AddArc(HCPath Path, int Left, int Top, int Width, int Height, double Start, double Sweep)
        {
            double MyB = Start + Sweep;
            if (Height < 0)
            {
                Top += Height;
                Height = -Height;
                Start = 360 - Start;
                MyB = 360 - MyB;
            }
            if (Width < 0)
            {
                Left += Width;
                Width = -Width;
                Start = 180 - Start;
                MyB = 180 - MyB;
            }
            // MyB + 360 − (Start + 360) is just MyB − Start, so for positive sizes the original
            // sweep passes through unchanged.
            Path.AddArc(Left, Top, Width, Height, Start, MyB + 360 - (Start + 360));
        }
        /// <summary>
        /// Draws a round tick for true or a round cross for false. The fill is the highlight text
        /// colour when Selected, otherwise green for the tick and red for the cross. The brush is
        /// created here and disposed at the end.
        /// </summary>
        public static void DrawCheck(HCGraphics Canvas, bool Value, HCRectangle Bounds, bool Selected)
        {
            HCBrush MyBrush = null;
            if (Value)
            {
                if (Selected)
                    MyBrush = new HCBrush(ArtColors.HighlightText);
                else
                    MyBrush = new HCBrush(IconColors.Green);
                Canvas.FillPath(MyBrush, ArtSymbols.Get(Symbols.RoundTick, Bounds));
            }
            else
            {
                if (Selected)
                    MyBrush = new HCBrush(ArtColors.HighlightText);
                else
                    MyBrush = new HCBrush(IconColors.Red);
                Canvas.FillPath(MyBrush, ArtSymbols.Get(Symbols.RoundClose, Bounds));
            }
            MyBrush.Dispose();
        }
        /// <summary>
        /// Same symbols with the caller's brush, which is neither created nor disposed here.
        /// </summary>
        public static void DrawCheck(HCGraphics Canvas, bool Value, HCRectangle Bounds, HCBrush Fill)
        {
            if (Value)
                Canvas.FillPath(Fill, ArtSymbols.Get(Symbols.RoundTick, Bounds));
            else
                Canvas.FillPath(Fill, ArtSymbols.Get(Symbols.RoundClose, Bounds));
        }
        /// <summary>
        /// Angle picks where the point faces: 0 gives a downward point, 180 an upward one, and 270
        /// one facing right. Only these three values assign the three points before the polygon is
        /// filled.
        /// </summary>
        public static void FillTriangle(HCGraphics Canvas, HCBrush B, int Angle, int Left, int Top, int Width, int Height)
        {
            HCPoint[] MyPoints = new HCPoint[3];
            switch (Angle)
            {
                case 0:
                    MyPoints[0] = new HCPoint(Left, Top);
                    MyPoints[1] = new HCPoint(Left + Width, Top);
                    MyPoints[2] = new HCPoint(Left + Width / 2, Top + Height);
                    break;
                case 180:
                    MyPoints[0] = new HCPoint(Left, Top + Height);
                    MyPoints[1] = new HCPoint(Left + Width, Top + Height);
                    MyPoints[2] = new HCPoint(Left + Width / 2, Top);
                    break;
                case 270:
                    MyPoints[0] = new HCPoint(Left, Top);
                    MyPoints[1] = new HCPoint(Left + Width, Top + Height / 2);
                    MyPoints[2] = new HCPoint(Left, Top + Height);
                    break;
            }
            Canvas.FillPolygon(B, MyPoints);
        }
        /// <summary>
        /// Draws the whole source image stretched into Box, with 0.3 as the final DrawImage
        /// argument. The Scale overload below lets callers choose that value.
        /// </summary>
        public static void DrawImageDisabled(HCGraphics Canvas, HCImage Bit, HCRectangle Box)
        {
            Canvas.DrawImage(Bit, Box, 0, 0, Bit.Width, Bit.Height, .3f);
        }
        public static void DrawImageDisabled(HCGraphics Canvas, HCImage Bit, HCRectangle Box, float Scale)
        {
            Canvas.DrawImage(Bit, Box, 0, 0, Bit.Width, Bit.Height, Scale);
        }
        /// <summary>
        /// Boxes under 2 pixels in either direction are skipped. Drawing is switched to
        /// RoughDrawing for the crisp rectangle and set back with Smooth at the end. Face and edge
        /// come from ArtColors for the given state; Pressed and Disabled get only the face, every
        /// other state a face and an edge.
        /// </summary>
        public static void DrawButton(HCGraphics Canvas, HCRectangle Box, PushButtonState State)
        {
            if (Box.Width < 2 || Box.Height < 2)
                return;
            Canvas.RoughDrawing();
            HCBrush MyFace = ArtColors.GetButtonFace(Box, State);
            HCPen MyEdge = ArtColors.GetButtonEdge(Box, State);
            switch (State)
            {
                case PushButtonState.Normal:                    
                    if (Box.Width > 0 && Box.Height > 0)
                    {
                        Canvas.FillRectangle(MyFace, Box);
                        Canvas.DrawRectangle(MyEdge, Box);
                    }
                    break;
                case PushButtonState.Focus:
                    if (Box.Width > 0 && Box.Height > 0)
                    {
                        Canvas.FillRectangle(MyFace, Box);
                        Canvas.DrawRectangle(MyEdge, Box);
                    }
                    break;
                case PushButtonState.ControlFocus:
                    if (Box.Width > 0 && Box.Height > 0)
                    {
                        Canvas.FillRectangle(MyFace, Box);
                        Canvas.DrawRectangle(MyEdge, Box);
                    }
                    break;
                case PushButtonState.Over:
                    if (Box.Width > 0 && Box.Height > 0)
                    {
                        Canvas.FillRectangle(MyFace, Box);
                        Canvas.DrawRectangle(MyEdge, Box);
                    }
                    break;
                case PushButtonState.ControlOver:
                    if (Box.Width > 0 && Box.Height > 0)
                    {
                        Canvas.FillRectangle(MyFace, Box);
                        Canvas.DrawRectangle(MyEdge, Box);
                    }
                    break;
                case PushButtonState.Pressed:
                    if (Box.Width > 0 && Box.Height > 0)                        
                        Canvas.FillRectangle(MyFace, Box);                    
                    break;
                case PushButtonState.Disabled:
                    if (Box.Width > 0 && Box.Height > 0)                        
                        Canvas.FillRectangle(MyFace, Box);                    
                    break;
            }
            Canvas.Smooth();
        }
        /// <summary>
        /// The box loses one pixel on the right and bottom so the stroked circle is not cut off.
        /// Pressed fills without an outline, Disabled only outlines, and ControlFocus matches no
        /// case. Every state then gets a ghost disc inset by a quarter of the width on all sides: a
        /// 40×40 box gives NewBox 39, offset 9 and a 21×21 disc.
        /// </summary>
        public static void DrawCircleButton(HCGraphics Canvas, HCRectangle Box, PushButtonState State)
        {
            HCRectangle NewBox = new HCRectangle(Box.Left, Box.Top, Box.Width - 1, Box.Height - 1);
            HCBrush MyFace = ArtColors.GetButtonFace(NewBox, State);
            HCPen MyEdge = ArtColors.GetButtonEdge(NewBox, State);
            switch (State)
            {
                case PushButtonState.Normal:
                    Canvas.FillEllipse(MyFace, NewBox);
                    Canvas.DrawEllipse(MyEdge, NewBox);
                    break;
                case PushButtonState.Focus:
                    Canvas.FillEllipse(MyFace, NewBox);
                    Canvas.DrawEllipse(MyEdge, NewBox);
                    break;
                case PushButtonState.Over:
                case PushButtonState.ControlOver:
                    Canvas.FillEllipse(MyFace, NewBox);
                    Canvas.DrawEllipse(MyEdge, NewBox);
                    break;
                case PushButtonState.Pressed:
                    Canvas.FillEllipse(MyFace, NewBox);
                    break;
                case PushButtonState.Disabled:
                    Canvas.DrawEllipse(MyEdge, NewBox);
                    break;
            }
            int offset = (int)(NewBox.Width * 0.25f);
            Canvas.FillEllipse(ArtColors.Ghost, NewBox.Left + offset, NewBox.Top + offset, NewBox.Width - offset - offset, NewBox.Height - offset - offset);
        }
        /// <summary>
        /// Flat fill for the Normal, Focus, Over and Pressed states, a shadow-pen outline for
        /// Disabled, and nothing at all for ControlOver and ControlFocus. NewBox is an exact copy
        /// of Box.
        /// </summary>
        public static void DrawRecButton(HCGraphics Canvas, HCRectangle Box, PushButtonState State)
        {
            HCRectangle NewBox = new HCRectangle(Box.Left, Box.Top, 
                Box.Width, Box.Height);
            HCBrush MyFace = ArtColors.GetButtonFaceBrush(NewBox, State);
            switch (State)
            {
                case PushButtonState.Normal:
                    Canvas.FillFlatRectangle(MyFace, NewBox);
                    break;
                case PushButtonState.Focus:
                    Canvas.FillFlatRectangle(MyFace, NewBox);
                    break;
                case PushButtonState.Over:
                    Canvas.FillFlatRectangle(MyFace, NewBox);
                    break;
                case PushButtonState.Pressed:
                    Canvas.FillFlatRectangle(MyFace, NewBox);
                    break;
                case PushButtonState.Disabled:
                    Canvas.DrawRectangle(ArtColors.ShadowPen, NewBox);
                    break;
                case PushButtonState.ControlOver:
                    break;
                case PushButtonState.ControlFocus:
                    break;
            }
        }
        /// <summary>
        /// Same state handling as DrawRecButton: flat fills, a shadow outline when disabled, and
        /// nothing for the two control states.
        /// </summary>
        public static void DrawFlatButton(HCGraphics Canvas, HCRectangle Box, PushButtonState State)
        {
            HCRectangle NewBox = new HCRectangle(Box.Left, Box.Top,
                Box.Width, Box.Height);
            HCBrush MyFace = ArtColors.GetButtonFaceBrush(NewBox, State);
            switch (State)
            {
                case PushButtonState.Normal:
                    Canvas.FillFlatRectangle(MyFace, NewBox);
                    break;
                case PushButtonState.Focus:
                    Canvas.FillFlatRectangle(MyFace, NewBox);
                    break;
                case PushButtonState.Over:
                    Canvas.FillFlatRectangle(MyFace, NewBox);
                    break;
                case PushButtonState.Pressed:
                    Canvas.FillFlatRectangle(MyFace, NewBox);
                    break;
                case PushButtonState.Disabled:
                    Canvas.DrawRectangle(ArtColors.ShadowPen, NewBox);
                    break;
                case PushButtonState.ControlOver:
                    break;
                case PushButtonState.ControlFocus:
                    break;
            }
        }
        /// <summary>
        /// Predicts the size RenderText would produce with wrapping on, without drawing. Example:
        /// Width 100, font size 20 and three 40-pixel words; with a space of 5.8, words one and two
        /// fill 85.8 pixels and word three wraps. The result is 85.8 wide, and its height is the
        /// second line's top (about 19.33) plus that word's height.
        /// </summary>
        public static HCSizeD MeasureRenderText(HCGraphics Canvas, string Text, HCFont F, double Width)
        {
            if (string.IsNullOrEmpty(Text))
                return new HCSizeD(0, 0);
            Text = Text.Trim();
            List<string> Words = SplitWords(Text);
            Canvas.MeasureString("A", F, 2000, NoFormat);
            HCSizeD cs;
            // Line height = size × 1.12 × (−0.03 + 0.893 × F.LineHeight). For size 20 and
            // LineHeight 1 that is 20 × 1.12 × 0.863 ≈ 19.33 pixels. The same formula is used by
            // every layout routine below, so measured and drawn text line up.
            double LineHeight = F.Size * FontSizeToPixels * (HeightOffset + HeightSize * F.LineHeight);
            double TotalWidth = 0;
            double TotalHeight = 0;
            double LineWidth = 0;
            double LineRetHeight = 0;
            double SpaceW = F.Size * SpaceSize;
            for (int i = 0; i < Words.Count; i++)
            {
                // A newline marker starts a new line. Consecutive markers each add a full line
                // height, so blank lines count toward the height.
                if (Words[i] == "\n")
                {
                    TotalWidth = 0;
                    TotalHeight += LineHeight;
                }
                else
                {
                    Words[i] = Words[i].Trim();
                    cs = Canvas.MeasureString(Words[i], F, (int)Width, Art.NoFormat);
                    // A word moves to the next line only when it would overflow and is not the
                    // first word of its line. A single word wider than Width therefore stays on
                    // its own line and widens the result.
                    if (TotalWidth + cs.Width > Width && TotalWidth != 0)
                    {
                        TotalWidth = 0;
                        TotalHeight += LineHeight;
                    }
                    if (TotalWidth + cs.Width > LineWidth)
                        LineWidth = (TotalWidth + cs.Width);
                    // Height is tracked as each word's line top plus that word's measured height,
                    // so the result ends at the bottom of the tallest word on the last line, not
                    // at a full line height.
                    if (TotalHeight + cs.Height > LineRetHeight)
                        LineRetHeight = (TotalHeight + cs.Height);
                    TotalWidth += cs.Width + SpaceW;
                }
            }
            return new HCSizeD(LineWidth, LineRetHeight);
        }
        /// <summary>
        /// Words are collected into Line and LineSize and handed to RenderTextLine at each newline,
        /// when Wrap is on and the next word would overflow, and once more at the end. The width
        /// passed on is MatchLeft − SpaceW − Left, which removes the trailing space after the last
        /// word.
        /// </summary>
        public static void RenderText(HCGraphics Canvas, string Text, HCFont F, HCBrush B, double Left, double Top, double Width, HAligns Align, bool Wrap, bool RightToLeft)
        {
            if (string.IsNullOrEmpty(Text))
                return;
            Text = Text.Trim();
            List<string> Words = SplitWords(Text);
            HCSizeD cs;
            HCSizeD sz = Canvas.MeasureString("A", F, 2000, Art.NoFormat);
            double MatchLeft = Left;
            double TotalTop = Top;
            double LineHeight = F.Size * FontSizeToPixels * (HeightOffset + HeightSize * F.LineHeight);
            // OffTop centres the measured height of "A" inside the computed line height, so every
            // line's glyphs sit in the middle of their slot.
            double OffTop = (LineHeight - sz.Height) / 2d;
            List<string> Line = new List<string>();
            List<HCSizeD> LineSize = new List<HCSizeD>();
            double SpaceW = F.Size * SpaceSize;
            for (int i = 0; i < Words.Count; i++)
            {
                if (Words[i] == "\n")
                {
                    RenderTextLine(Canvas, Line, LineSize, F, B, Left, TotalTop + OffTop, Width, MatchLeft - SpaceW - Left, Align, RightToLeft);
                    MatchLeft = Left;
                    TotalTop += LineHeight;
                }
                else
                {
                    Words[i] = Words[i].Trim();
                    // For right-to-left text, a final character that is not a letter, a digit or
                    // '+' is moved to the front of its word, so "hello," becomes ",hello".
                    // RenderTextLine then reverses the word order.
                    if (Words[i].Length > 0 & RightToLeft)
                    {
                        char ch = Words[i][Words[i].Length - 1];
                        if ((Char.IsLetterOrDigit(ch) == false) && ch != '+')
                            Words[i] = ch.ToString() + Words[i].Substring(0, Words[i].Length - 1);                        
                    }
                    cs = Canvas.MeasureString(Words[i], F, (int)Width, Art.NoFormat);
                    // The first word on a line is never wrapped (MatchLeft != Left), so an
                    // over-long word is drawn in full past the right edge instead of looping
                    // forever.
                    if (Wrap && MatchLeft + cs.Width > Left + Width && MatchLeft != Left)
                    {
                        RenderTextLine(Canvas, Line, LineSize, F, B, Left, TotalTop + OffTop, Width, MatchLeft - SpaceW - Left, Align, RightToLeft);
                        MatchLeft = Left;
                        TotalTop += LineHeight;
                    }
                    Line.Add(Words[i]);
                    LineSize.Add(cs);
                    MatchLeft += cs.Width + SpaceW;
                }
            }
            if (Line.Count > 0)
                RenderTextLine(Canvas, Line, LineSize, F, B, Left, TotalTop + OffTop, Width, MatchLeft - SpaceW - Left, Align, RightToLeft);
        }
        /// <summary>
        /// Draws one collected line. For right-to-left text the word and size lists are reversed in
        /// place, so both must be the caller's working buffers. They are cleared at the end so the
        /// caller can collect the next line into them. With Width 200 and LineWidth 120, centred
        /// text starts at Left + 40 and right-aligned text at Left + 80.
        /// </summary>
        private static void RenderTextLine(HCGraphics Canvas, List<string> Line, List<HCSizeD> LineSize, HCFont F, HCBrush B, double Left, double Top, double Width, double LineWidth, HAligns Align, bool RightToLeft)
        {
            if (RightToLeft)
            {
                Line.Reverse();
                LineSize.Reverse();
            }
            double SpaceW = F.Size * SpaceSize;
            double NewLeft = Left;
            if (Align == HAligns.Center)
                NewLeft = Left + (Width - LineWidth) / 2;
            else if (Align == HAligns.Right)
                NewLeft = Left + Width - LineWidth;
            for (int i = 0; i < Line.Count; i++)
            {
                Canvas.DrawString(Line[i], F, B, NewLeft, Top, Art.NoFormat);
                NewLeft += LineSize[i].Width + SpaceW;
            }
            Line.Clear();
            LineSize.Clear();
        }
        /// <summary>
        /// Uses RenderText's layout with wrapping always on and no right-to-left handling, but
        /// instead of painting, each word's outline is combined into the canvas clip with the given
        /// clip type. Callers are responsible for saving and restoring the canvas state around it.
        /// </summary>
        public static void ClipRenderTextPath(HCGraphics Canvas, string Text, HCFont F, double Left, double Top, double Width, HAligns Align, GraphicsClipTypes Clip)
        {
            Text = Text.Trim();
            List<string> Words = SplitWords(Text);
            HCSizeD cs;
            HCSizeD sz = Canvas.MeasureString("A", F, 2000, Art.NoFormat);
            double LineHeight = F.Size * FontSizeToPixels * (HeightOffset + HeightSize * F.LineHeight);
            double OffTop = (LineHeight - sz.Height) / 2d;
            double MatchLeft = Left;
            double TotalTop = Top;
            List<string> Line = new List<string>();
            List<HCSizeD> LineSize = new List<HCSizeD>();
            double SpaceW = F.Size * SpaceSize;
            for (int i = 0; i < Words.Count; i++)
            {
                if (Words[i] == "\n")
                {
                    ClipRenderTextLinePath(Canvas, Line, LineSize, F, Left, TotalTop + OffTop, Width, MatchLeft - SpaceW - Left, Align, Clip);
                    MatchLeft = Left;
                    TotalTop += LineHeight;
                }
                else
                {
                    Words[i] = Words[i].Trim();
                    cs = Canvas.MeasureString(Words[i], F, (int)Width, Art.NoFormat);
                    if (MatchLeft + cs.Width > Left + Width && MatchLeft != Left)
                    {
                        ClipRenderTextLinePath(Canvas, Line, LineSize, F, Left, TotalTop + OffTop, Width, MatchLeft - SpaceW - Left, Align, Clip);
                        MatchLeft = Left;
                        TotalTop += LineHeight;
                    }
                    Line.Add(Words[i]);
                    LineSize.Add(cs);
                    MatchLeft += cs.Width + SpaceW;
                }
            }
            if (Line.Count > 0)
                ClipRenderTextLinePath(Canvas, Line, LineSize, F, Left, TotalTop + OffTop, Width, MatchLeft - SpaceW - Left, Align, Clip);
        }
        /// <summary>
        /// Per-line counterpart of RenderTextLine for clipping: the same alignment arithmetic, and
        /// ClipString for each word at its computed position.
        /// </summary>
        private static void ClipRenderTextLinePath(HCGraphics Canvas, List<string> Line, List<HCSizeD> LineSize, HCFont F, double Left, double Top, double Width, double LineWidth, HAligns Align, GraphicsClipTypes Clip)
        {
            double SpaceW = F.Size * SpaceSize;
            double NewLeft = Left;
            if (Align == HAligns.Center)
                NewLeft = Left + (Width - LineWidth) / 2;
            else if (Align == HAligns.Right)
                NewLeft = Left + Width - LineWidth;
            for (int i = 0; i < Line.Count; i++)
            {
                Canvas.ClipString(Line[i], F, (float)NewLeft, (float)Top, Clip);
                NewLeft += LineSize[i].Width + SpaceW;
            }
            Line.Clear();
            LineSize.Clear();
        }
        /// <summary>
        /// Same layout as RenderText with wrapping always on and no right-to-left handling. Its
        /// per-line writer draws with SFormat rather than NoFormat.
        /// </summary>
        public static void RenderTextPath(HCGraphics Canvas, string Text, HCFont F, HCBrush B, double Left, double Top, double Width, HAligns Align)
        {
            Text = Text.Trim();
            List<string> Words = SplitWords(Text);
            HCSizeD cs;
            HCSizeD sz = Canvas.MeasureString("A", F, 2000, Art.NoFormat);
            double LineHeight = F.Size * FontSizeToPixels * (HeightOffset + HeightSize * F.LineHeight);
            double OffTop = (LineHeight - sz.Height) / 2d;
            double MatchLeft = Left;
            double TotalTop = Top;
            List<string> Line = new List<string>();
            List<HCSizeD> LineSize = new List<HCSizeD>();
            double SpaceW = F.Size * SpaceSize;
            for (int i = 0; i < Words.Count; i++)
            {
                if (Words[i] == "\n")
                {
                    RenderTextLinePath(Canvas, Line, LineSize, F, B, Left, TotalTop + OffTop, Width, MatchLeft - SpaceW - Left, Align);
                    MatchLeft = Left;
                    TotalTop += LineHeight;
                }
                else
                {
                    Words[i] = Words[i].Trim();
                    cs = Canvas.MeasureString(Words[i], F, (int)Width, Art.NoFormat);
                    if (MatchLeft + cs.Width > Left + Width && MatchLeft != Left)
                    {
                        RenderTextLinePath(Canvas, Line, LineSize, F, B, Left, TotalTop + OffTop, Width, MatchLeft - SpaceW - Left, Align);
                        MatchLeft = Left;
                        TotalTop += LineHeight;
                    }
                    Line.Add(Words[i]);
                    LineSize.Add(cs);
                    MatchLeft += cs.Width + SpaceW;
                }
            }
            if (Line.Count > 0)
            {
                RenderTextLinePath(Canvas, Line, LineSize, F, B, Left, TotalTop + OffTop, Width, MatchLeft - SpaceW - Left, Align);
            }
        }
        /// <summary>
        /// Aligns and draws one line with SFormat, then clears the shared buffers just as
        /// RenderTextLine does.
        /// </summary>
        private static void RenderTextLinePath(HCGraphics Canvas, List<string> Line, List<HCSizeD> LineSize, HCFont F, HCBrush B, double Left, double Top, double Width, double LineWidth, HAligns Align)
        {
            double SpaceW = F.Size * SpaceSize;
            double NewLeft = Left;
            if (Align == HAligns.Center)
                NewLeft = Left + (Width - LineWidth) / 2;
            else if (Align == HAligns.Right)
                NewLeft = Left + Width - LineWidth;
            for (int i = 0; i < Line.Count; i++)
            {
                Canvas.DrawString(Line[i], F, B, NewLeft, Top, Art.SFormat);
                NewLeft += LineSize[i].Width + SpaceW;
            }
            Line.Clear();
            LineSize.Clear();
        }
        /// <summary>
        /// A space is 0.29 × the font size wide, for example 5.8 pixels at size 20. The next three
        /// values feed the line-height formula shared by all the wrapped-text routines.
        /// </summary>
        private static double SpaceSize = 0.29f;
        private static double HeightSize = 0.893f;
        private static double HeightOffset = -.03f;
        private static double FontSizeToPixels = 1.12;
        /// <summary>
        /// Splits on spaces and tabs, which are dropped, and turns every line break into a "\n"
        /// token, with "\r\n" counting as one. Runs of spaces produce no empty words: "a  b\r\nc"
        /// gives ["a", "b", "\n", "c"]. Null or empty input gives an empty list.
        /// </summary>
        private static List<string> SplitWords(string Text)
        {
            List<string> MyWords = new List<string>();
            if (!string.IsNullOrEmpty(Text))
            {
                char ch;
                HCStringBuilder Holder = new HCStringBuilder();
                for (int i = 0; i < Text.Length; i++)
                {
                    ch = Text[i];
                    if (ch == '\r' || ch == '\n')
                    {
                        if (Holder.Length > 0)
                            MyWords.Add(Holder.ToString());
                        MyWords.Add("\n");
                        Holder.Length = 0;
                        // Skipping the '\n' after a '\r' keeps a Windows line ending from
                        // producing two newline tokens, which would otherwise add an extra blank
                        // line.
                        if (ch == '\r' && i < Text.Length - 1 && Text[i + 1] == '\n')
                            i++;
                    }
                    else if (ch == ' ' || ch == '\t')
                    {
                        if (Holder.Length > 0)
                            MyWords.Add(Holder.ToString());
                        Holder.Length = 0;
                    }
                    else
                        Holder.Append(ch);
                }
                if (Holder.Length > 0)
                    MyWords.Add(Holder.ToString());
            }
            return MyWords;
        }        
        /// <summary>
        /// CX and CY are percentages measured from the box centre: 0 is the centre, −50 the left or
        /// top edge, and 50 the right or bottom edge. For a 200-wide box at Left 0, CX 25 puts the
        /// gradient centre at x = 200 × 0.75 = 150.
        /// </summary>
        public static HCBrush CreateRadialGradient(HCRectangle Box, HCColor ColA, HCColor ColB, double CX, double CY)
        {            
            return new HCBrush(Box, new HCPoint(Box.Left + Tools.RoundDouble(Box.Width * ((CX + 50) / 100)), Box.Top +
                Tools.RoundDouble(Box.Height * ((CY + 50) / 100))), ColA, ColB);
        }
        /// <summary>
        /// Converts the integer rectangle and uses the double-precision overload.
        /// </summary>
        public static void DrawAddition(HCGraphics Canvas, Additions Addition, HCRectangle ABox)
        {
            DrawAddition(Canvas, Addition, ABox.ToRectangleD());
        }
        /// <summary>
        /// Check draws nothing. Pro is a green disc with a white plus at 70% of the width, and New
        /// a red disc with a full-size white star. ContainsNew first shrinks the whole badge to 70%
        /// and centres it; a 20-wide box gives a 14-pixel badge inset by 3.
        /// </summary>
        public static void DrawAddition(HCGraphics Canvas, Additions Addition, HCRectangleD ABox)
        {
            switch (Addition)
            {
                case Additions.Check:
                    break;
                case Additions.Pro:
                    Canvas.FillEllipseD(IconColors.GreenBrush, ABox);
                    int s = (int)(ABox.Width * (7 / 10.0));
                    ABox = new HCRectangleD(ABox.Left + ((ABox.Width - s) / 2.0), ABox.Top + ((ABox.Height - s) / 2.0), s, s);
                    Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Plus, ABox));
                    break;  
                case Additions.New:
                    Canvas.FillEllipseD(IconColors.RedBrush, ABox);
                    Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Star, ABox));
                    break;
                case Additions.ContainsNew:
                    int size = (int)(ABox.Width * (7 / 10.0));
                    ABox = new HCRectangleD(ABox.Left + ((ABox.Width - size) / 2.0), ABox.Top + ((ABox.Height - size) / 2.0), size, size);
                    Canvas.FillEllipseD(IconColors.RedBrush, ABox);
                    Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Star, ABox));
                    break;
            }
        }
        /// <summary>
        /// Splits the box into six equal vertical colour bands. Each band's width is computed from
        /// truncated boundaries, so the bands meet without gaps and add up to the full width: 100
        /// pixels give 16, 17, 17, 16, 17 and 17.
        /// </summary>
        public static void DrawBlankVideo(HCGraphics Canvas, HCRectangle Box)
        {
            HCBrush[] BoxBrushes = new HCBrush[6] { IconColors.RedBrush, IconColors.OrangeBrush, IconColors.YellowBrush, IconColors.GreenBrush, IconColors.BlueBrush, IconColors.PurpleBrush, };
            double Division = (double)Box.Width / (double)BoxBrushes.Length;
            for (int i = 0; i < BoxBrushes.Length; i++)
            {
                Canvas.FillFlatRectangle(BoxBrushes[i], new HCRectangle((int)(Box.Left + Division * i), Box.Top, (int)(Division * (i + 1)) - (int)(Division * i), Box.Height));
            }
        }        
        /// <summary>
        /// Places a background image by mode. In Edit mode the image goes into EditZoomBounds, and
        /// the modes without fitting scale by d = EditZoomBounds.Width / EditNonZoomWidth, so 800
        /// over 400 draws a 100×50 image at 200×100. Otherwise it goes into Bounds at d = 1. Fit
        /// uses the smaller side ratio, so the whole image shows; Fill uses the larger, so it
        /// covers the area and overflows it, with no clipping here. A null image draws nothing.
        /// </summary>
        public static void DrawBackImageScale(HCGraphics Canvas, HCImage BackI, HCRectangle EditZoomBounds, int EditNonZoomWidth, int EditNonZoomHeight, HCRectangle Bounds, BackImageScale BackgroundImageScale, bool Edit)
        {
            if (BackI == null)
                return;
            double d;
            if (Edit)
            {
                switch (BackgroundImageScale)
                {
                    // None and TopLeft produce the same result: the image at the zoomed size,
                    // pinned to the top-left.
                    case BackImageScale.None:
                        d = EditZoomBounds.Width / (double)EditNonZoomWidth;
                        Canvas.DrawImage(BackI, EditZoomBounds.Left, EditZoomBounds.Top, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.Center:
                        d = EditZoomBounds.Width / (double)EditNonZoomWidth;
                        Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - d * BackI.Width) / 2,
                            EditZoomBounds.Top + (EditZoomBounds.Height - d * BackI.Height) / 2, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.Fill:
                        // Fill example: a 400×300 area and a 200×200 image give d = max(2, 1.5) =
                        // 2, so the image is 400×400 and starts 50 pixels above the area.
                        d = Math.Max(EditZoomBounds.Width / (double)BackI.Width, EditZoomBounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - d * BackI.Width) / 2, EditZoomBounds.Top + (EditZoomBounds.Height - d * BackI.Height) / 2, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.Fit:
                        // Fit example: the same 400×300 area and 200×200 image give d = min(2,
                        // 1.5) = 1.5, so the image is 300×300 and starts 50 pixels in from the
                        // left.
                        d = Math.Min(EditZoomBounds.Width / (double)BackI.Width, EditZoomBounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - d * BackI.Width) / 2, EditZoomBounds.Top + (EditZoomBounds.Height - d * BackI.Height) / 2, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.Stretch:
                        // Stretch ignores the aspect ratio and fills the rectangle exactly.
                        Canvas.DrawImage(BackI, EditZoomBounds);
                        break;
                    // The tiling brush is scaled by the zoom factor so the tiles grow and shrink
                    // with the editor zoom. Each brush is disposed right after its single fill.
                    case BackImageScale.Tile:
                        d = EditZoomBounds.Width / (double)EditNonZoomWidth;
                        HCBrush MyFillB = new HCBrush(BackI);
                        MyFillB.Scale = new HCSizeD(d, d);
                        Canvas.FillRectangle(MyFillB, EditZoomBounds);
                        MyFillB.Dispose();
                        break;
                    // Horizontal tiling fills only one strip, as tall as the zoomed image, along
                    // the top edge.
                    case BackImageScale.TileHorizontal:
                        d = EditZoomBounds.Width / (double)EditNonZoomWidth;
                        HCBrush MyFillB2 = new HCBrush(BackI);
                        MyFillB2.Scale = new HCSizeD(d, d);
                        Canvas.FillRectangle(MyFillB2, new HCRectangle(EditZoomBounds.Left, EditZoomBounds.Top, EditZoomBounds.Width, (int)Math.Round(BackI.Height * d)));
                        MyFillB2.Dispose();
                        break;
                    // Vertical tiling fills only one strip, as wide as the zoomed image, down the
                    // left edge.
                    case BackImageScale.TileVertical:
                        d = EditZoomBounds.Width / (double)EditNonZoomWidth;
                        HCBrush MyFillB3 = new HCBrush(BackI);
                        MyFillB3.Scale = new HCSizeD(d, d);
                        Canvas.FillRectangle(MyFillB3, new HCRectangle(EditZoomBounds.Left, EditZoomBounds.Top, (int)Math.Round(BackI.Width * d), EditZoomBounds.Height));
                        MyFillB3.Dispose();
                        break;
                    // The anchored modes keep the zoomed image size and only change the offset: no
                    // offset for left or top, half the spare space for centre, all of it for right
                    // or bottom.
                    case BackImageScale.TopLeft:
                        d = EditZoomBounds.Width / (double)EditNonZoomWidth;
                        Canvas.DrawImage(BackI, EditZoomBounds.Left, EditZoomBounds.Top, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.Top:
                        d = EditZoomBounds.Width / (double)EditNonZoomWidth;
                        Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - d * BackI.Width) / 2, EditZoomBounds.Top, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.TopRight:
                        d = EditZoomBounds.Width / (double)EditNonZoomWidth;
                        Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - d * BackI.Width), EditZoomBounds.Top, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.Right:
                        d = EditZoomBounds.Width / (double)EditNonZoomWidth;
                        Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - d * BackI.Width), EditZoomBounds.Top + (EditZoomBounds.Height - d * BackI.Height) / 2, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.BottomRight:
                        d = EditZoomBounds.Width / (double)EditNonZoomWidth;
                        Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - d * BackI.Width), EditZoomBounds.Top + (EditZoomBounds.Height - d * BackI.Height), (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.Bottom:
                        d = EditZoomBounds.Width / (double)EditNonZoomWidth;
                        Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - d * BackI.Width) / 2, EditZoomBounds.Top + (EditZoomBounds.Height - d * BackI.Height), (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.BottomLeft:
                        d = EditZoomBounds.Width / (double)EditNonZoomWidth;
                        Canvas.DrawImage(BackI, EditZoomBounds.Left, EditZoomBounds.Top + (EditZoomBounds.Height - d * BackI.Height), (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.Left:
                        d = EditZoomBounds.Width / (double)EditNonZoomWidth;
                        Canvas.DrawImage(BackI, EditZoomBounds.Left, EditZoomBounds.Top + (EditZoomBounds.Height - d * BackI.Height) / 2, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    // The Fit anchors use the same fit scale as Fit but pin the image to an edge
                    // or corner instead of centring it.
                    case BackImageScale.FitTopLeft:
                        d = Math.Min(EditZoomBounds.Width / (double)BackI.Width, EditZoomBounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, EditZoomBounds.Left, EditZoomBounds.Top, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FitTop:
                        d = Math.Min(EditZoomBounds.Width / (double)BackI.Width, EditZoomBounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - d * BackI.Width) / 2, EditZoomBounds.Top, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FitTopRight:
                        d = Math.Min(EditZoomBounds.Width / (double)BackI.Width, EditZoomBounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - d * BackI.Width), EditZoomBounds.Top, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FitRight:
                        d = Math.Min(EditZoomBounds.Width / (double)BackI.Width, EditZoomBounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - d * BackI.Width), EditZoomBounds.Top + (EditZoomBounds.Height - d * BackI.Height) / 2, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FitBottomRight:
                        d = Math.Min(EditZoomBounds.Width / (double)BackI.Width, EditZoomBounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - d * BackI.Width), EditZoomBounds.Top + (EditZoomBounds.Height - d * BackI.Height), (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FitBottom:
                        d = Math.Min(EditZoomBounds.Width / (double)BackI.Width, EditZoomBounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - d * BackI.Width) / 2, EditZoomBounds.Top + (EditZoomBounds.Height - d * BackI.Height), (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FitBottomLeft:
                        d = Math.Min(EditZoomBounds.Width / (double)BackI.Width, EditZoomBounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, EditZoomBounds.Left, EditZoomBounds.Top + (EditZoomBounds.Height - d * BackI.Height), (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FitLeft:
                        d = Math.Min(EditZoomBounds.Width / (double)BackI.Width, EditZoomBounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, EditZoomBounds.Left, EditZoomBounds.Top + (EditZoomBounds.Height - d * BackI.Height) / 2, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    // The Fill anchors use the cover scale and pin the image to an edge or corner,
                    // so the overflow all falls on the opposite sides.
                    case BackImageScale.FillTopLeft:
                        d = Math.Max(EditZoomBounds.Width / (double)BackI.Width, EditZoomBounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, EditZoomBounds.Left, EditZoomBounds.Top, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FillTop:
                        d = Math.Max(EditZoomBounds.Width / (double)BackI.Width, EditZoomBounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - d * BackI.Width) / 2, EditZoomBounds.Top, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FillTopRight:
                        d = Math.Max(EditZoomBounds.Width / (double)BackI.Width, EditZoomBounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - d * BackI.Width), EditZoomBounds.Top, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FillRight:
                        d = Math.Max(EditZoomBounds.Width / (double)BackI.Width, EditZoomBounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - d * BackI.Width), EditZoomBounds.Top + (EditZoomBounds.Height - d * BackI.Height) / 2, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FillBottomRight:
                        d = Math.Max(EditZoomBounds.Width / (double)BackI.Width, EditZoomBounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - d * BackI.Width), EditZoomBounds.Top + (EditZoomBounds.Height - d * BackI.Height), (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FillBottom:
                        d = Math.Max(EditZoomBounds.Width / (double)BackI.Width, EditZoomBounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, EditZoomBounds.Left + (EditZoomBounds.Width - d * BackI.Width) / 2, EditZoomBounds.Top + (EditZoomBounds.Height - d * BackI.Height), (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FillBottomLeft:
                        d = Math.Max(EditZoomBounds.Width / (double)BackI.Width, EditZoomBounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, EditZoomBounds.Left, EditZoomBounds.Top + (EditZoomBounds.Height - d * BackI.Height), (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FillLeft:
                        d = Math.Max(EditZoomBounds.Width / (double)BackI.Width, EditZoomBounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, EditZoomBounds.Left, EditZoomBounds.Top + (EditZoomBounds.Height - d * BackI.Height) / 2, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                }
            }
            else
            {
                switch (BackgroundImageScale)
                {
                    // Outside Edit mode the unscaled modes use d = 1, so the image keeps its
                    // natural pixel size.
                    case BackImageScale.None:
                        d = 1;
                        Canvas.DrawImage(BackI, Bounds.Left, Bounds.Top, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.Center:
                        d = 1;
                        Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - d * BackI.Width) / 2, Bounds.Top + (Bounds.Height - d * BackI.Height) / 2, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    // Fill and Fit use the same ratio rules as in Edit mode, but against Bounds.
                    case BackImageScale.Fill:
                        d = Math.Max(Bounds.Width / (double)BackI.Width, Bounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - d * BackI.Width) / 2, Bounds.Top + (Bounds.Height - d * BackI.Height) / 2, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.Fit:
                        d = Math.Min(Bounds.Width / (double)BackI.Width, Bounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - d * BackI.Width) / 2, Bounds.Top + (Bounds.Height - d * BackI.Height) / 2, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.Stretch:
                        Canvas.DrawImage(BackI, Bounds);
                        break;
                    // Tiling brushes here are not scaled, so tiles keep their natural size.
                    case BackImageScale.Tile:
                        HCBrush MyFillB = new HCBrush(BackI);
                        Canvas.FillRectangle(MyFillB, Bounds);
                        MyFillB.Dispose();
                        break;
                    // The strip is exactly one image tall and spans the width of Bounds.
                    case BackImageScale.TileHorizontal:
                        HCBrush MyFillB2 = new HCBrush(BackI);
                        Canvas.FillRectangle(MyFillB2, new HCRectangle(Bounds.Left, Bounds.Top, Bounds.Width, BackI.Height));
                        MyFillB2.Dispose();
                        break;
                    case BackImageScale.TileVertical:
                        HCBrush MyFillB3 = new HCBrush(BackI);
                        Canvas.FillRectangle(MyFillB3, new HCRectangle(Bounds.Left, Bounds.Top, BackI.Width, Bounds.Height));
                        MyFillB3.Dispose();
                        break;
                    case BackImageScale.TopLeft:
                        d = 1;
                        Canvas.DrawImage(BackI, Bounds.Left, Bounds.Top, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.Top:
                        d = 1;
                        Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - d * BackI.Width) / 2, Bounds.Top, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.TopRight:
                        d = 1;
                        Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - d * BackI.Width), Bounds.Top, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.Right:
                        d = 1;
                        Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - d * BackI.Width), Bounds.Top + (Bounds.Height - d * BackI.Height) / 2, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.BottomRight:
                        d = 1;
                        Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - d * BackI.Width), Bounds.Top + (Bounds.Height - d * BackI.Height), (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.Bottom:
                        d = 1;
                        Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - d * BackI.Width) / 2, Bounds.Top + (Bounds.Height - d * BackI.Height), (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.BottomLeft:
                        d = 1;
                        Canvas.DrawImage(BackI, Bounds.Left, Bounds.Top + (Bounds.Height - d * BackI.Height), (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.Left:
                        d = 1;
                        Canvas.DrawImage(BackI, Bounds.Left, Bounds.Top + (Bounds.Height - d * BackI.Height) / 2, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FitTopLeft:
                        d = Math.Min(Bounds.Width / (double)BackI.Width, Bounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, Bounds.Left, Bounds.Top, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FitTop:
                        d = Math.Min(Bounds.Width / (double)BackI.Width, Bounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - d * BackI.Width) / 2, Bounds.Top, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FitTopRight:
                        d = Math.Min(Bounds.Width / (double)BackI.Width, Bounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - d * BackI.Width), Bounds.Top, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FitRight:
                        d = Math.Min(Bounds.Width / (double)BackI.Width, Bounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - d * BackI.Width), Bounds.Top + (Bounds.Height - d * BackI.Height) / 2, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FitBottomRight:
                        d = Math.Min(Bounds.Width / (double)BackI.Width, Bounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - d * BackI.Width), Bounds.Top + (Bounds.Height - d * BackI.Height), (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FitBottom:
                        d = Math.Min(Bounds.Width / (double)BackI.Width, Bounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - d * BackI.Width) / 2, Bounds.Top + (Bounds.Height - d * BackI.Height), (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FitBottomLeft:
                        d = Math.Min(Bounds.Width / (double)BackI.Width, Bounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, Bounds.Left, Bounds.Top + (Bounds.Height - d * BackI.Height), (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FitLeft:
                        d = Math.Min(Bounds.Width / (double)BackI.Width, Bounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, Bounds.Left, Bounds.Top + (Bounds.Height - d * BackI.Height) / 2, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FillTopLeft:
                        d = Math.Max(Bounds.Width / (double)BackI.Width, Bounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, Bounds.Left, Bounds.Top, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FillTop:
                        d = Math.Max(Bounds.Width / (double)BackI.Width, Bounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - d * BackI.Width) / 2, Bounds.Top, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FillTopRight:
                        d = Math.Max(Bounds.Width / (double)BackI.Width, Bounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - d * BackI.Width), Bounds.Top, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FillRight:
                        d = Math.Max(Bounds.Width / (double)BackI.Width, Bounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - d * BackI.Width), Bounds.Top + (Bounds.Height - d * BackI.Height) / 2, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FillBottomRight:
                        d = Math.Max(Bounds.Width / (double)BackI.Width, Bounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - d * BackI.Width), Bounds.Top + (Bounds.Height - d * BackI.Height), (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FillBottom:
                        d = Math.Max(Bounds.Width / (double)BackI.Width, Bounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, Bounds.Left + (Bounds.Width - d * BackI.Width) / 2, Bounds.Top + (Bounds.Height - d * BackI.Height), (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FillBottomLeft:
                        d = Math.Max(Bounds.Width / (double)BackI.Width, Bounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, Bounds.Left, Bounds.Top + (Bounds.Height - d * BackI.Height), (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                    case BackImageScale.FillLeft:
                        d = Math.Max(Bounds.Width / (double)BackI.Width, Bounds.Height / (double)BackI.Height);
                        Canvas.DrawImage(BackI, Bounds.Left, Bounds.Top + (Bounds.Height - d * BackI.Height) / 2, (int)Math.Round(d * BackI.Width), (int)Math.Round(d * BackI.Height));
                        break;
                }
            }
        }
        /// <summary>
        /// size is a quarter of the box's shorter side and playsize three quarters of that,
        /// computed before size gets its floor of 6; playsize has a floor of 4. A 200×120 box gives
        /// size 30 and playsize 22. With a poster, a shadow disc, a white play symbol and a white
        /// ring are drawn, and the disc's rectangle is returned.
        /// </summary>
        public static HCRectangle DrawVideoPlay(HCGraphics Canvas, HCRectangle Box, bool HasPoster)
        {
            int size = (int)Math.Min(Box.Width * (1 / 4.0), Box.Height * (1 / 4.0));
            int playsize = (int)(size * (3.0/4.0));
            if (playsize < 4)
                playsize = 4;
            if (size < 6)
                size = 6;            
            if (HasPoster)
            {
                Canvas.FillEllipse(ArtColors.ShadowBrush, new HCRectangle(Box.Left + (Box.Width - size) / 2, Box.Top + (Box.Height - size) / 2, size, size));
                Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Play, new HCRectangle(Box.Left + (Box.Width - playsize) / 2, Box.Top + (Box.Height - playsize) / 2, playsize, playsize)));
                // The ring's pen width is 1% of the shorter side, truncated to an integer, so a
                // 120-pixel box gives a 1-pixel ring.
                HCPen NewP = new HCPen(HCColors.White, (int)Math.Min(Box.Width * .01, Box.Height * .01));
                Canvas.DrawEllipse(NewP, new HCRectangle(Box.Left + (Box.Width - size) / 2, Box.Top + (Box.Height - size) / 2, size, size));
                NewP.Dispose();
                return new HCRectangle(Box.Left + (Box.Width - size) / 2, Box.Top + (Box.Height - size) / 2, size, size);
            }
            else
            {
                // Without a poster, the video image and the play symbol sit side by side, each
                // half of playsize square (11 pixels when playsize is 22). The returned rectangle
                // covers both: playsize wide and half as tall.
                Canvas.DrawImage(ImageManager.Get("Video"), Box.Left + (Box.Width - playsize) / 2, Box.Top + (Box.Height - playsize) / 2 + playsize / 4, playsize / 2, playsize / 2);
                Canvas.FillPath(HCBrush.White, ArtSymbols.Get(Symbols.Play, new HCRectangle(Box.Left + (Box.Width - playsize) / 2 + playsize / 2, Box.Top + (Box.Height - playsize) / 2 + playsize / 4, playsize / 2, playsize / 2)));
                return new HCRectangle(Box.Left + (Box.Width - playsize) / 2, Box.Top + (Box.Height - playsize) / 2 + playsize / 4, playsize, playsize / 2);
            }
        }
        /// <summary>
        /// Clears the form with a regular color as well as transparency values.
        /// </summary>
        /// <param name="Canvas">The graphics object to clear.</param>
        /// <param name="Color">Regular color</param>
        /// <param name="Controls">Temporarily Clippes region</param>
        public static void Clear(HCGraphics Canvas, HCColor Color, HCControlList Controls)
        {
            // The state is saved first so the exclusions below can be undone. Each visible solid
            // control's bounds are removed from the clip, so Clear paints only the area around
            // them, and RestoreState then gives the caller back the original clip.
            Canvas.SaveState();
            for (int i = 0; i < Controls.Count; i++)
            {
                if (Controls[i].IsSolid && Controls[i].Visible)
                    Canvas.ClipRectangle(Controls[i].Bounds, GraphicsClipTypes.Exclude);
            }            
            Canvas.Clear(Color);
            Canvas.RestoreState();
        }
    }

}
