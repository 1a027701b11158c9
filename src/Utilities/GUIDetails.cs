/*
 * Supplies the colors, pens and brushes the drawing code uses, as a light scheme (GUIDetails) and
 * a dark one (DarkGUIDetails) that overrides only some of the virtual color properties. Most pens
 * and brushes are built from those virtual colors on first read and then kept in a field, so a
 * subclass's colors reach them without further overrides. GetColor maps an index onto a two-part
 * ramp from BottomColor through MidColor to TopColor. GetTintColor, GetShadowColor and
 * GetAdjustColor each map an index along a straight line from a bottom to a top color, alpha
 * included. The matching Get*Brush and Get*Pen methods keep one object per index in a dictionary
 * for the life of the instance.
 */
using System.Collections.Generic;
using PeldeLia;

namespace PeldeLia.Utilities {
    /// <summary>
    /// Dark scheme: its GetColor ramp starts at white, passes (200,200,200) at index 128 and ends
    /// at (30,30,0). The ends of the adjust ramp are swapped and Lighten negates its argument.
    /// Every member it does not override comes from GUIDetails. Its fields are separate from the
    /// base class's private fields of the same names.
    /// </summary>
    class DarkGUIDetails : GUIDetails {
        /// <summary>
        /// Static, so it is built once and shared by every dark instance: IconColors.Red passed
        /// through Art.Adjust with -120, with 230 as the first HCColor argument.
        /// </summary>
        private static HCColor MyDarkInfo = new HCColor(230, Art.Adjust(IconColors.Red, -120));
        /// <summary>
        /// MyBottomColor is what TopColor returns, and MyMidColor backs both MidColor and
        /// TopTintColor.
        /// </summary>
        HCColor MyMidColor = new HCColor(200, 200, 200); HCColor MyBottomColor = new HCColor(30, 30, 0); HCColor MyHighlight = IconColors.DarkBlue; HCColor MyDarkFocus = IconColors.Blue; HCColor MyDarkOver = IconColors.LightBlue;
        /// <summary>
        /// Negates the amount, so 30 comes back as -30, the opposite sign from the base class,
        /// which returns it unchanged.
        /// </summary>
        public override int Lighten(int Amount) {
            return -Amount;
        }
        public override HCColor Border {
            get {
                return HCColors.Black;
            }
        }
        /// <summary>
        /// Uses a fixed white brush in place of the base GetBrush(255), which under this scheme's
        /// ramp would be (30,30,0).
        /// </summary>
        public override HCBrush PanelActiveTextBrush {
            get {
                return HCBrush.White;
            }
        }
        public override HCColor Input {
            get {
                return new HCColor(245, 245, 245);
            }
        }
        public override HCColor OverText {
            get {
                return HCColors.White;
            }
        }
        public override HCColor Info {
            get {
                return MyDarkInfo;
            }
        }
        public override HCColor Highlight {
            get {
                return MyHighlight;
            }
        }
        public override HCColor Focus {
            get {
                return MyDarkFocus;
            }
        }
        public override HCColor Over {
            get {
                return MyDarkOver;
            }
        }
        /// <summary>
        /// White at the bottom and (30,30,0) at the top reverse the base ramp. GetColor(0) is
        /// therefore white here, and every pen the base class builds from GetColor(0), such as
        /// TransitionPen and SoundWavePen, draws white.
        /// </summary>
        public override HCColor BottomColor {
            get {
                return HCColors.White;
            }
        }
        public override HCColor TopColor {
            get {
                return MyBottomColor;
            }
        }
        public override HCColor MidColor {
            get {
                return MyMidColor;
            }
        }
        /// <summary>
        /// The tint ramp here runs from the inherited Transparent bottom to (200,200,200) instead
        /// of white.
        /// </summary>
        public override HCColor TopTintColor {
            get {
                return MyMidColor;
            }
        }
        /// <summary>
        /// Together with TopAdjustColor these are the base ends swapped, so GetAdjustColor gives R,
        /// G and B of 255 − Index at alpha 100; index 55 yields 200.
        /// </summary>
        public override HCColor BottomAdjustColor {
            get {
                return new HCColor(100, 255, 255, 255);
            }
        }
        public override HCColor TopAdjustColor {
            get {
                return new HCColor(100, 0, 0, 0);
            }
        }
        /// <summary>
        /// The shadow ramp here starts from HCColors.Black and keeps the inherited top shadow
        /// color.
        /// </summary>
        public override HCColor BottomShadowColor {
            get {
                return HCColors.Black;
            }
        }
    }
    /// <summary>
    /// Light scheme and base class. Color properties are virtual so a subclass can restyle them.
    /// The cached pens and brushes are mostly non-virtual and pick up the subclass's colors through
    /// those virtual calls. Each instance keeps its own caches.
    /// </summary>
    public class GUIDetails {
        /// <summary>
        /// Passes the amount through unchanged.
        /// </summary>
        public virtual int Lighten(int Amount) {
            return Amount;
        }
        public virtual HCColor Border {
            get {
                return MyBorder;
            }
        }
        public virtual HCColor Focus {
            get {
                return MyLightFocus;
            }
        }
        public virtual HCColor Over {
            get {
                return MyLightOver;
            }
        }
        /// <summary>
        /// Each backing field stays null until its property is first read. From then on it holds
        /// the object every later read returns, so the color property it was built from is not
        /// consulted again for that instance.
        /// </summary>
        HCBrush MyInfoTextBrush;
        HCBrush MyGrabBrush;
        HCBrush MyPressBrush;
        HCBrush MyFocusBrush;
        HCBrush MyHighlightBrush;
        HCBrush MyHighlightTextBrush;
        HCBrush MyOverBrush;
        HCBrush MyCarotBrush;
        HCBrush MyInfoBrush;
        HCBrush MyInputBrush;
        HCBrush MyInputTextBrush;
        HCBrush MyOverTextBrush;
        HCPen MyButtonOverBorder;
        HCPen MyButtonFocusBorder;
        HCPen MyInputTextPen;
        HCPen MyFocusPen;
        HCPen MyInputOverEdgePen;
        HCPen MyInputFocusEdgePen;
        HCPen MyGrabPen2;
        /// <summary>
        /// Virtual, unlike most cached pens here. Its color is Focus passed through Art.Adjust with
        /// 30, read through the virtual Focus so a subclass's override is used.
        /// </summary>
        public virtual HCPen ButtonFocusBorder {
            get {
                if (MyButtonFocusBorder == null) {
                    MyButtonFocusBorder = new HCPen(Art.Adjust(Focus, 30));
                }
                return MyButtonFocusBorder;
            }
        }
        /// <summary>
        /// Same pattern as ButtonFocusBorder, built from Over.
        /// </summary>
        public virtual HCPen ButtonOverBorder {
            get {
                if (MyButtonOverBorder == null) {
                    MyButtonOverBorder = new HCPen(Art.Adjust(Over, 30));
                }
                return MyButtonOverBorder;
            }
        }
        public virtual HCBrush PressBrush {
            get {
                if (MyPressBrush == null) {
                    MyPressBrush = new HCBrush(MyPress);
                }
                return MyPressBrush;
            }
        }
        /// <summary>
        /// In the base ramp, index 255 is white and index 0 is black. The inactive brush stays on
        /// GetBrush(0) in the dark scheme, where that index is white too.
        /// </summary>
        public virtual HCBrush PanelActiveTextBrush {
            get {
                return GetBrush(255);
            }
        }
        public virtual HCBrush PanelInactiveTextBrush {
            get {
                return GetBrush(0);
            }
        }
        /// <summary>
        /// Goes through ArtColors.CurrentGUI rather than this instance, so the pen comes from that
        /// object's ramp and cache. In the base ramp, index 180 gives (180,180,180).
        /// </summary>
        public HCPen BorderPen {
            get {
                return ArtColors.CurrentGUI.GetPen(180);
            }
        }
        /// <summary>
        /// Width-2 edge pens, built from the virtual Focus and Over colors.
        /// </summary>
        public HCPen InputFocusEdgePen {
            get {
                if (MyInputFocusEdgePen == null) {
                    MyInputFocusEdgePen = new HCPen(Focus, 2);
                }
                return MyInputFocusEdgePen;
            }
        }
        public HCPen InputOverEdgePen {
            get {
                if (MyInputOverEdgePen == null) {
                    MyInputOverEdgePen = new HCPen(Over, 2);
                }
                return MyInputOverEdgePen;
            }
        }
        /// <summary>
        /// Loop pens are dotted and use GetColor(20), which is (20,20,20) in the base scheme, or
        /// Highlight for the highlight form. The Narrow variants further down repeat this at width
        /// 1 instead of 2.
        /// </summary>
        HCPen MyLoopPen;
        public HCPen LoopPen {
            get {
                if (MyLoopPen == null) {
                    MyLoopPen = new HCPen(GetColor(20), 2);
                    MyLoopPen.DashStyle = BorderTypes.Dotted;
                }
                return MyLoopPen;
            }
        }
        HCPen MyHighlightLoopPen;
        public HCPen HighlightLoopPen {
            get {
                if (MyHighlightLoopPen == null) {
                    MyHighlightLoopPen = new HCPen(Highlight, 2);
                    MyHighlightLoopPen.DashStyle = BorderTypes.Dotted;
                }
                return MyHighlightLoopPen;
            }
        }
        /// <summary>
        /// Transition pens are solid, width 3 (width 1 for the Narrow ones), and use either
        /// GetColor(0), black in the base scheme, or Highlight.
        /// </summary>
        HCPen MyNormalPlayPen;
        HCPen MyHighlightTransitionPen;
        HCPen MyTransitionPen;
        public HCPen TransitionPen {
            get {
                if (MyTransitionPen == null) {
                    MyTransitionPen = new HCPen(GetColor(0), 3);
                }
                return MyTransitionPen;
            }
        }
        public HCPen HighlightTransitionPen {
            get {
                if (MyHighlightTransitionPen == null) {
                    MyHighlightTransitionPen = new HCPen(Highlight, 3);
                }
                return MyHighlightTransitionPen;
            }
        }
        HCPen MyNarrowLoopPen;
        public HCPen NarrowLoopPen {
            get {
                if (MyNarrowLoopPen == null) {
                    MyNarrowLoopPen = new HCPen(GetColor(20), 1);
                    MyNarrowLoopPen.DashStyle = BorderTypes.Dotted;
                }
                return MyNarrowLoopPen;
            }
        }
        HCPen MyNarrowHighlightLoopPen;
        public HCPen NarrowHighlightLoopPen {
            get {
                if (MyNarrowHighlightLoopPen == null) {
                    MyNarrowHighlightLoopPen = new HCPen(Highlight, 1);
                    MyNarrowHighlightLoopPen.DashStyle = BorderTypes.Dotted;
                }
                return MyNarrowHighlightLoopPen;
            }
        }
        HCPen MyNarrowNormalPlayPen;
        HCPen MyNarrowHighlightTransitionPen;
        HCPen MyNarrowTransitionPen;
        public HCPen NarrowTransitionPen {
            get {
                if (MyNarrowTransitionPen == null) {
                    MyNarrowTransitionPen = new HCPen(GetColor(0), 1);
                }
                return MyNarrowTransitionPen;
            }
        }
        public HCPen NarrowHighlightTransitionPen {
            get {
                if (MyNarrowHighlightTransitionPen == null) {
                    MyNarrowHighlightTransitionPen = new HCPen(Highlight, 1);
                }
                return MyNarrowHighlightTransitionPen;
            }
        }
        /// <summary>
        /// Sound-wave pens are solid at width 1, built from GetColor(0) or Highlight.
        /// </summary>
        HCPen MySoundWavePen;
        public HCPen SoundWavePen {
            get {
                if (MySoundWavePen == null) {
                    MySoundWavePen = new HCPen(GetColor(0), 1);
                }
                return MySoundWavePen;
            }
        }
        HCPen MyHighlightSoundWavePen;
        public HCPen HighlightSoundWavePen {
            get {
                if (MyHighlightSoundWavePen == null) {
                    MyHighlightSoundWavePen = new HCPen(Highlight, 1);
                }
                return MyHighlightSoundWavePen;
            }
        }
        /// <summary>
        /// Dotted, from GetColor(60): (60,60,60) in the base scheme. In the dark scheme the value
        /// is 255 + (200 − 255) × 60/128 ≈ 255 − 25.8, so about (229,229,229).
        /// </summary>
        public HCPen NormalPlayPen {
            get {
                if (MyNormalPlayPen == null) {
                    MyNormalPlayPen = new HCPen(GetColor(60), 2);
                    MyNormalPlayPen.DashStyle = BorderTypes.Dotted;
                }
                return MyNormalPlayPen;
            }
        }
        public HCPen NarrowNormalPlayPen {
            get {
                if (MyNarrowNormalPlayPen == null) {
                    MyNarrowNormalPlayPen = new HCPen(GetColor(60), 1);
                    MyNarrowNormalPlayPen.DashStyle = BorderTypes.Dotted;
                }
                return MyNarrowNormalPlayPen;
            }
        }
        /// <summary>
        /// Width shared by the grab pens and read only when each pen is first built; HiddenGrabPen
        /// uses twice this, so 2.
        /// </summary>
        float GrabPenWidth = 1;
        HCPen MyGrabPen;
        public HCPen GrabPen {
            get {
                if (MyGrabPen == null) {
                    MyGrabPen = new HCPen(GrabColor, GrabPenWidth);
                    MyGrabPen.DashStyle = BorderTypes.Dashed;
                }
                return MyGrabPen;
            }
        }
        /// <summary>
        /// Uses a fixed IconColors.Red rather than GrabColor, so overriding GrabColor does not
        /// change this pen.
        /// </summary>
        public HCPen GrabPen2 {
            get {
                if (MyGrabPen2 == null) {
                    MyGrabPen2 = new HCPen(IconColors.Red, GrabPenWidth);
                    MyGrabPen2.DashStyle = BorderTypes.Dashed;
                }
                return MyGrabPen2;
            }
        }
        HCPen MyLightGrabPen;
        public HCPen LightGrabPen {
            get {
                if (MyLightGrabPen == null) {
                    // Built from GrabColor with 50 as the first HCColor argument, and dashed like
                    // GrabPen.
                    MyLightGrabPen = new HCPen(new HCColor(50, GrabColor), GrabPenWidth);
                    MyLightGrabPen.DashStyle = BorderTypes.Dashed;
                }
                return MyLightGrabPen;
            }
        }
        HCPen MyHiddenGrabPen;
        public HCPen HiddenGrabPen {
            get {
                if (MyHiddenGrabPen == null) {
                    MyHiddenGrabPen = new HCPen(IconColors.Yellow, GrabPenWidth * 2);
                    MyHiddenGrabPen.DashStyle = BorderTypes.Dotted;
                }
                return MyHiddenGrabPen;
            }
        }
        HCPen MyBackGrabPen;
        /// <summary>
        /// Solid white, the one grab pen with no dash style set.
        /// </summary>
        public HCPen BackGrabPen {
            get {
                if (MyBackGrabPen == null) {
                    MyBackGrabPen = new HCPen(HCColors.White, GrabPenWidth);
                }
                return MyBackGrabPen;
            }
        }
        /// <summary>
        /// Virtual; GrabPen, LightGrabPen and GrabBrush read it when first built.
        /// </summary>
        public virtual HCColor GrabColor {
            get {
                return IconColors.Blue;
            }
        }
        public HCBrush GrabBrush {
            get {
                if (MyGrabBrush == null) {
                    MyGrabBrush = new HCBrush(GrabColor);
                }
                return MyGrabBrush;
            }
        }
        /// <summary>
        /// Each virtual color below is paired with a brush built from it on first read, so
        /// overriding the color alone restyles the brush.
        /// </summary>
        public virtual HCColor OverText {
            get {
                return MyOverText;
            }
        }
        public HCBrush OverTextBrush {
            get {
                if (MyOverTextBrush == null) {
                    MyOverTextBrush = new HCBrush(OverText);
                }
                return MyOverTextBrush;
            }
        }
        public virtual HCColor HighlightText {
            get {
                return MyHighlightText;
            }
        }
        public HCBrush HighlightTextBrush {
            get {
                if (MyHighlightTextBrush == null) {
                    MyHighlightTextBrush = new HCBrush(HighlightText);
                }
                return MyHighlightTextBrush;
            }
        }
        public virtual HCColor Highlight {
            get {
                return MyHighlight;
            }
        }
        public HCBrush HighlightBrush {
            get {
                if (MyHighlightBrush == null) {
                    MyHighlightBrush = new HCBrush(Highlight);
                }
                return MyHighlightBrush;
            }
        }
        public virtual HCColor InputText {
            get {
                return MyInputText;
            }
        }
        public HCBrush InputTextBrush {
            get {
                if (MyInputTextBrush == null) {
                    MyInputTextBrush = new HCBrush(InputText);
                }
                return MyInputTextBrush;
            }
        }
        public HCPen InputTextPen {
            get {
                if (MyInputTextPen == null) {
                    MyInputTextPen = new HCPen(InputText);
                }
                return MyInputTextPen;
            }
        }
        public virtual HCColor Input {
            get {
                return MyInput;
            }
        }
        public HCBrush InputBrush {
            get {
                if (MyInputBrush == null) {
                    MyInputBrush = new HCBrush(Input);
                }
                return MyInputBrush;
            }
        }
        public virtual HCColor Info {
            get {
                return MyInfo;
            }
        }
        public HCBrush InfoBrush {
            get {
                if (MyInfoBrush == null) {
                    MyInfoBrush = new HCBrush(Info);
                }
                return MyInfoBrush;
            }
        }
        /// <summary>
        /// Builds a new HCColor on every read, while InfoTextBrush reads it only once.
        /// </summary>
        public virtual HCColor InfoText {
            get {
                return new HCColor(40, 40, 40);
            }
        }
        public HCBrush InfoTextBrush {
            get {
                if (MyInfoTextBrush == null) {
                    MyInfoTextBrush = new HCBrush(InfoText);
                }
                return MyInfoTextBrush;
            }
        }
        public virtual HCColor Carot {
            get {
                return MyCarot;
            }
        }
        public HCBrush CarotBrush {
            get {
                if (MyCarotBrush == null) {
                    MyCarotBrush = new HCBrush(Carot);
                }
                return MyCarotBrush;
            }
        }
        public HCBrush FocusBrush {
            get {
                if (MyFocusBrush == null) {
                    MyFocusBrush = new HCBrush(Focus);
                }
                return MyFocusBrush;
            }
        }
        public HCPen FocusPen {
            get {
                if (MyFocusPen == null) {
                    MyFocusPen = new HCPen(Focus);
                }
                return MyFocusPen;
            }
        }
        public HCBrush OverBrush {
            get {
                if (MyOverBrush == null) {
                    MyOverBrush = new HCBrush(Over);
                }
                return MyOverBrush;
            }
        }
        /// <summary>
        /// One cache per Get* method, keyed by the index passed. An index gets its object on the
        /// first call and the same object on every later call. No entry is ever removed, so each
        /// distinct index used adds one object for the instance's lifetime.
        /// </summary>
        Dictionary<int, HCBrush> MyBrushes = new Dictionary<int, HCBrush>();
        Dictionary<int, HCBrush> MyDisabledBrushes = new Dictionary<int, HCBrush>();
        Dictionary<int, HCPen> MyPens = new Dictionary<int, HCPen>();
        Dictionary<int, HCBrush> MyTintBrushes = new Dictionary<int, HCBrush>();
        Dictionary<int, HCBrush> MyShadowBrushes = new Dictionary<int, HCBrush>();
        Dictionary<int, HCPen> MyShadowPens = new Dictionary<int, HCPen>();
        Dictionary<int, HCBrush> MyAdjustBrushes = new Dictionary<int, HCBrush>();
        Dictionary<int, HCPen> MyAdjustPens = new Dictionary<int, HCPen>();
        /// <summary>
        /// Base colors. MyInfo is IconColors.LightYellow passed through Art.Adjust with 80, with
        /// 235 as the first HCColor argument.
        /// </summary>
        HCColor MyPress = IconColors.Red; HCColor MyInput = new HCColor(250, 250, 250); HCColor MyInputText = new HCColor(40, 40, 40); HCColor MyOverText = HCColors.White; HCColor MyHighlightText = HCColors.White; HCColor MyInfo = new HCColor(235, Art.Adjust(IconColors.LightYellow, 80)); HCColor MyCarot = IconColors.Red; HCColor MyBorder = new HCColor(140, 140, 140);
        HCColor MyMidColor = new HCColor(128, 128, 128);
        /// <summary>
        /// Both shadow ends are black, with A of 150 at the bottom and 20 at the top. The four
        /// HCColor arguments are taken in the A, R, G, B order that GetShadowColor passes them.
        /// </summary>
        HCColor MyBottomShadowColor = new HCColor(150, 0, 0, 0); HCColor MyTopShadowColor = new HCColor(20, 0, 0, 0);
        /// <summary>
        /// The adjust ends hold A at 100 and run R, G and B from 0 to 255.
        /// </summary>
        HCColor MyBottomAdjustColor = new HCColor(100, 0, 0, 0);
        HCColor MyTopAdjustColor = new HCColor(100, 255, 255, 255);
        HCColor MyHighlight = IconColors.DarkBlue;
        HCColor MyLightFocus = IconColors.Blue;
        HCColor MyLightOver = IconColors.LightBlue;

        /// <summary>
        /// Black, 128 gray and white make the base ramp an identity: GetColor(i) is (i,i,i) for i
        /// from 0 to 255.
        /// </summary>
        public virtual HCColor BottomColor {
            get {
                return HCColors.Black;
            }
        }
        public virtual HCColor TopColor {
            get {
                return HCColors.White;
            }
        }
        /// <summary>
        /// The tint ramp runs from Transparent at index 0 to white at 255.
        /// </summary>
        public virtual HCColor BottomTintColor {
            get {
                return HCColors.Transparent;
            }
        }
        public virtual HCColor TopTintColor {
            get {
                return HCColors.White;
            }
        }
        public virtual HCColor BottomShadowColor {
            get {
                return MyBottomShadowColor;
            }
        }
        public virtual HCColor TopShadowColor {
            get {
                return MyTopShadowColor;
            }
        }
        public virtual HCColor BottomAdjustColor {
            get {
                return MyBottomAdjustColor;
            }
        }
        public virtual HCColor TopAdjustColor {
            get {
                return MyTopAdjustColor;
            }
        }
        public virtual HCColor MidColor {
            get {
                return MyMidColor;
            }
        }
        /// <summary>
        /// Indexes up to 128 blend BottomColor into MidColor by Index/128, and higher ones blend
        /// MidColor into TopColor by (Index − 128)/127, so 0, 128 and 255 land exactly on the three
        /// colors. Base example: 64 gives 0 + 128 × 0.5 = 64 per channel, and 191 gives 128 + 127 ×
        /// 63/127 = 191. Only R, G and B are blended; the end colors' alpha is not passed on. An
        /// index outside 0–255 extrapolates past the end colors with no clamping, and the
        /// components go to HCColor as computed.
        /// </summary>
        public HCColor GetColor(int Index) {
            float RelValue = 0;
            if (Index <= 128) {
                RelValue = Index / (128f);
                return new HCColor(BottomColor.R + Tools.RoundDouble((MidColor.R - BottomColor.R) * RelValue),
                              BottomColor.G + Tools.RoundDouble((MidColor.G - BottomColor.G) * RelValue),
                              BottomColor.B + Tools.RoundDouble((MidColor.B - BottomColor.B) * RelValue));
            }
            RelValue = (Index - 128) / (127f);
            return new HCColor(MidColor.R + Tools.RoundDouble((TopColor.R - MidColor.R) * RelValue),
                          MidColor.G + Tools.RoundDouble((TopColor.G - MidColor.G) * RelValue),
                          MidColor.B + Tools.RoundDouble((TopColor.B - MidColor.B) * RelValue));
        }
        /// <summary>
        /// Cached brush of GetColor; PanelActiveTextBrush and PanelInactiveTextBrush come through
        /// here.
        /// </summary>
        public HCBrush GetBrush(int Index) {
            if (MyBrushes.ContainsKey(Index)) { return MyBrushes[Index]; }
            HCBrush Result = new HCBrush(GetColor(Index));
            MyBrushes.Add(Index, Result);
            return Result;
        }
        /// <summary>
        /// Cached brush of GetColor(Index) with 100 as the first HCColor argument; GetDisabledColor
        /// builds the same color without caching.
        /// </summary>
        public HCBrush GetDisabledBrush(int Index) {
            if (MyDisabledBrushes.ContainsKey(Index)) { return MyDisabledBrushes[Index]; }
            HCBrush Result = new HCBrush(new HCColor(100, GetColor(Index)));
            MyDisabledBrushes.Add(Index, Result);
            return Result;
        }
        public HCColor GetDisabledColor(int Index) {
            return new HCColor(100, GetColor(Index));
        }
        /// <summary>
        /// Cached pen of GetColor; BorderPen reaches index 180 here through ArtColors.CurrentGUI.
        /// </summary>
        public HCPen GetPen(int Index) {
            if (MyPens.ContainsKey(Index)) { return MyPens[Index]; }
            HCPen Result = new HCPen(GetColor(Index));
            MyPens.Add(Index, Result);
            return Result;
        }
        /// <summary>
        /// A single straight ramp over 0–255 that blends all four components, alpha included, by
        /// Index/255. Index 0 gives BottomTintColor and 255 gives TopTintColor; unlike GetColor,
        /// there is no middle color.
        /// </summary>
        public HCColor GetTintColor(int Index) {
            float RelValue = Index / (255f);
            return new HCColor(BottomTintColor.A + Tools.RoundDouble((TopTintColor.A - BottomTintColor.A) * RelValue),
                          BottomTintColor.R + Tools.RoundDouble((TopTintColor.R - BottomTintColor.R) * RelValue),
                          BottomTintColor.G + Tools.RoundDouble((TopTintColor.G - BottomTintColor.G) * RelValue),
                          BottomTintColor.B + Tools.RoundDouble((TopTintColor.B - BottomTintColor.B) * RelValue));
        }
        public HCBrush GetTintBrush(int Index) {
            if (MyTintBrushes.ContainsKey(Index)) { return MyTintBrushes[Index]; }
            HCBrush Result = new HCBrush(GetTintColor(Index));
            MyTintBrushes.Add(Index, Result);
            return Result;
        }
        /// <summary>
        /// Same scheme over the shadow ends. In the base scheme A falls from 150 at 0 to 20 at 255,
        /// and index 128 gives 150 − 130 × 128/255 ≈ 150 − 65.3, about 85, while R, G and B stay 0.
        /// </summary>
        public HCColor GetShadowColor(int Index) {
            float RelValue = Index / (255f);
            return new HCColor(BottomShadowColor.A + Tools.RoundDouble((TopShadowColor.A - BottomShadowColor.A) * RelValue),
                          BottomShadowColor.R + Tools.RoundDouble((TopShadowColor.R - BottomShadowColor.R) * RelValue),
                          BottomShadowColor.G + Tools.RoundDouble((TopShadowColor.G - BottomShadowColor.G) * RelValue),
                          BottomShadowColor.B + Tools.RoundDouble((TopShadowColor.B - BottomShadowColor.B) * RelValue));
        }
        public HCBrush GetShadowBrush(int Index) {
            if (MyShadowBrushes.ContainsKey(Index)) { return MyShadowBrushes[Index]; }
            HCBrush Result = new HCBrush(GetShadowColor(Index));
            MyShadowBrushes.Add(Index, Result);
            return Result;
        }
        public HCPen GetShadowPen(int Index) {
            if (MyShadowPens.ContainsKey(Index)) { return MyShadowPens[Index]; }
            HCPen Result = new HCPen(GetShadowColor(Index));
            MyShadowPens.Add(Index, Result);
            return Result;
        }
        /// <summary>
        /// Same scheme over the adjust ends. In the base scheme R, G and B come out equal to Index,
        /// since 255 × Index/255 is exact, and A stays 100.
        /// </summary>
        public HCColor GetAdjustColor(int Index) {
            float RelValue = Index / (255f);
            return new HCColor(BottomAdjustColor.A + Tools.RoundDouble((TopAdjustColor.A - BottomAdjustColor.A) * RelValue),
                          BottomAdjustColor.R + Tools.RoundDouble((TopAdjustColor.R - BottomAdjustColor.R) * RelValue),
                          BottomAdjustColor.G + Tools.RoundDouble((TopAdjustColor.G - BottomAdjustColor.G) * RelValue),
                          BottomAdjustColor.B + Tools.RoundDouble((TopAdjustColor.B - BottomAdjustColor.B) * RelValue));
        }
        /// <summary>
        /// Adjust brushes and pens have separate caches, so a given index yields one brush and one
        /// pen.
        /// </summary>
        public HCBrush GetAdjustBrush(int Index) {
            if (MyAdjustBrushes.ContainsKey(Index)) { return MyAdjustBrushes[Index]; }
            HCBrush Result = new HCBrush(GetAdjustColor(Index));
            MyAdjustBrushes.Add(Index, Result);
            return Result;
        }
        public HCPen GetAdjustPen(int Index) {
            if (MyAdjustPens.ContainsKey(Index)) { return MyAdjustPens[Index]; }
            HCPen Result = new HCPen(GetAdjustColor(Index));
            MyAdjustPens.Add(Index, Result);
            return Result;
        }
    }
}
