/*
 * Measures and draws a tooltip box with an optional bold title above optional body text, both held
 * as LangText so they can be refreshed when the language changes. Measure must run before Render,
 * since Render reads the title and text sizes that Measure stores. Location should be set after
 * Measure, because only the Location setter copies the current Size into Bounds. Each constructor
 * subscribes to the static DrarevexSettings.OnLanguageChanged event, and Dispose removes that
 * handler.
 */
using System;
using System.Drawing.Printing;
using PeldeLia.Utilities;
using PeldeLia.Languages;

namespace PeldeLia
{
    public class HCTooltip
    {
        public const int MarginLeft = 3;
        public const int MarginTop = 3;
        public const int MarginRight = 12;
        public const int MarginBottom = 12;
        public const int Padding = 2;
        LangText MyTitle;
        LangText MyText;
        HCPoint MyLocation;
        HCRectangle MyBounds;
        HCSizeD MyTextSize;
        HCSizeD MyTitleSize;
        /// <summary>
        /// Size used until Measure runs.
        /// </summary>
        HCSize MySize = new HCSize(100, 24);
        public HCTooltip() 
        {
            DrarevexSettings.OnLanguageChanged += new VEmpty(DrarevexSettings_OnLanguageChanged);
        }
        public HCTooltip(LangText NewTitle, LangText NewText) 
        {
            MyTitle = NewTitle;
            MyText = NewText;
            DrarevexSettings.OnLanguageChanged += new VEmpty(DrarevexSettings_OnLanguageChanged);
        }
        public HCTooltip(LangText NewText)
        {
            MyText = NewText;
            DrarevexSettings.OnLanguageChanged += new VEmpty(DrarevexSettings_OnLanguageChanged);
        }
        public void Dispose()
        {
            // A new delegate for the same instance and method compares equal, so this removes the
            // handler added in the constructor.
            DrarevexSettings.OnLanguageChanged -= new VEmpty(DrarevexSettings_OnLanguageChanged);
        }
        void DrarevexSettings_OnLanguageChanged()
        {
            MyText.Refresh();
            MyTitle.Refresh();
        }
        public HCPoint Location
        {
            get { return MyLocation; }
            set
            {
                MyLocation = value;
                // Bounds is rebuilt only here, so a later Measure does not change it until
                // Location is set again.
                MyBounds = new HCRectangle(Location, Size);
            }
        }
        public HCRectangle Bounds
        {
            get { return MyBounds; }
        }
        public LangText Title
        {
            get { return MyTitle; }
            set { MyTitle = value; }
        }
        public LangText Text
        {
            get { return MyText; }
            set { MyText = value; }
        }
        public void Measure(HCGraphics Canvas)
        {
            MyTextSize = new HCSizeD();
            MyTitleSize = new HCSizeD();
            // Starts at 0; a title adds 1 pixel of spacing plus its height.
            int TextH = 0;
            if (!MyTitle.IsEmpty)
            {
                TextH++;
                MyTitleSize = Art.MeasureRenderText(Canvas, MyTitle.ToString(), Art.GetFontBold(Art.TextHeight * 0.9f), 250);
                TextH += (int)MyTitleSize.Height;
            }
            if (!MyText.IsEmpty)
            {
                MyTextSize = Art.MeasureRenderText(Canvas, MyText.ToString(), Art.GetFont(Art.TextHeight * 0.9f), 250);
                TextH += (int)MyTextSize.Height;
            }
            // Example: a title of 80 x 14.4 and text of 120 x 30.6 give TextH = 1 + 14 + 30 = 45
            // after truncation. With 19 pixels of margin and border in each direction, the size is
            // 139 x 64.
            MySize = new HCSize(MarginLeft + MarginRight + 2 + 2 + (int)Math.Max(MyTextSize.Width,MyTitleSize.Width), MarginTop + MarginBottom + 2 + 2 + TextH);
        }
        public HCSize Size
        {
            get { return MySize; }
        }
        public void Render(HCEvent e)
        {
            // Panel and shadow are drawn as in HCPopup, offset by the tooltip's position, with 2 *
            // mp instead of 3 * mp passed as the radius.
            HCRectangle p = new HCRectangle(Bounds.Left + 3, Bounds.Top + 3, Bounds.Width - 3 - 12, Bounds.Height - 3 - 12);
            HCRectangle b = new HCRectangle(Bounds.Left, Bounds.Top, Bounds.Width, Bounds.Height);
            float mp = 3 / (float)System.Math.Min(p.Width, p.Height);

            HCPath shadow = new HCPath();
            shadow.AddRectangle(p);
            e.Graphics.SaveState();
            e.Graphics.ClipPath(shadow, GraphicsClipTypes.Exclude);
            Art.FillRoundRectangle(e.Graphics, new HCColor(120, 0, 0, 0), new HCColor(0, 0, 0, 0), b, 2 * mp);
            e.Graphics.Smooth();
            e.Graphics.RestoreState();

            e.Graphics.FillFlatRectangle(ArtColors.InfoBrush, p);

            // Right-to-left languages align both lines to the right.
            bool TextRightToLeft = DrarevexSettings.LanguageRTL;
            HAligns TextAlign = HAligns.Left;
            if (TextRightToLeft)
            {
                TextAlign = HAligns.Right;
            }
            int TextH = 0;
            if (!MyTitle.IsEmpty)
            {
                TextH++;
                // The width works out to Bounds.Width - 18, so a 139-wide tooltip gives 121.
                Art.RenderText(e.Graphics, MyTitle.ToString(), Art.GetFontBold(Art.TextHeight * 0.9f), ArtColors.TextBrush, p.Left + 2, Bounds.Top + 2 + 1, Bounds.Width - MarginRight - 2 - 2 - 3+1, TextAlign, true, TextRightToLeft);
                TextH += (int)MyTitleSize.Height;
            }
            // Body text starts below the title height and the 1-pixel gap counted in TextH, or 2
            // pixels below the panel top when there is no title.
            if (!MyText.IsEmpty)
                Art.RenderText(e.Graphics, MyText.ToString(), Art.GetFont(Art.TextHeight * 0.9f), ArtColors.TextBrush, p.Left + 2, p.Top + 2+TextH, Bounds.Width - MarginRight - 2 - 2 - 3+1, TextAlign, true, TextRightToLeft);
        }
    }
}
