/*
 * Implements a toolbar button control that draws its own icon, label, state background and
 * markers, and raises Click. The constructor subscribes to two static events (language change and
 * toolbar icon style change), and Dispose removes both handlers. Input handlers track hover in
 * MyOver and press in MyPressed. Hold buttons toggle MyHoldValue, while ordinary buttons fire on
 * release, and every handler checks the hiding Enabled property, which folds in the Pro and
 * Keyboard.F5 test. OnRender chooses its layout from ArtColors.ToolbarIcons and, for drop buttons
 * without an image, the arrow direction from Art.ToolbarPosition.
 */
#pragma warning disable 0108

namespace PeldeLia.Menus {
  using System;
  using ID = PeldeLia.Languages.LangText;
  using PeldeLia.Utilities;
  using PeldeLia.Languages;

  // This is single button showed in the main window toolbar. We have a collection of these objects, and pass it to the HCToolbar in the
  // window, where the RenderButtons method render them all. Member functions also exists to change color, text, visibility, etc.
  public class HCToolbarButton : HCControl {
    /// <summary>
    /// Both texts are refreshed in place on a language change, so they must be set before that
    /// event fires.
    /// </summary>
    private LangText MyText;
    private LangText MyHelp;
    private bool MyPressed;
    private string MyImage;
    private string MyId;
    private bool MyGap;
    /// <summary>
    /// Marks a toggle button: its pressed state follows MyHoldValue instead of the mouse button.
    /// </summary>
    private bool MyHold;
    private bool MyHoldValue;
    private bool MyShow = true;
    /// <summary>
    /// Changes only while the button is enabled, so disabling it mid-hover can leave this true.
    /// </summary>
    private bool MyOver;
    private bool MyDrop;
    private bool MyHighlight;
    private bool MyPro;
    private string MyOptional;

    public event VObject Click;

    /// <summary>
    /// Subscribes to static settings events until the button is disposed with its toolbar.
    /// </summary>
    public HCToolbarButton() {
      Selectable = true;
      IsSolid = true;
      Cursor = HCCursor.Hand;
      DrarevexSettings.OnLanguageChanged += DrarevexSettings_OnLanguageChanged;
      ArtColors.OnToolbarIconsChanged += ArtColors_OnToolbarIconsChanged;
    }

    /// <summary>
    /// Without removing these handlers, the static events would keep the button reachable and keep
    /// invoking it after disposal.
    /// </summary>
    public override void Dispose() {
      DrarevexSettings.OnLanguageChanged -= DrarevexSettings_OnLanguageChanged;
      ArtColors.OnToolbarIconsChanged -= ArtColors_OnToolbarIconsChanged;
      base.Dispose();
    }

    public bool Gap { // notice this is not HCSpacer but GAP!
      get {
        return this.MyGap;
      }
      set {
        this.MyGap = value;
      }
    }

    // Add space between buttons
    public Int32 WidthWithGap {
      // A drop or gap button adds one NestItemHeight of spacing. With width 40 and NestItemHeight
      // 20 this gives 60.
      get {
        if (Drop || Gap) {
          return Width + Art.NestItemHeight * 1;
        } else {
          return Width;
        }
      }
    }

    // Add space between buttons
    public Int32 HeightWithGap {
      // Vertical spacing is three quarters of NestItemHeight, truncated. With height 40 and
      // NestItemHeight 20 this gives 55.
      get {
        if (Drop || Gap) {
          return Height + (int)(Art.NestItemHeight * 0.75);
        } else {
          return Height;
        }
      }
    }

    public bool Show {
      get {
        return this.MyShow;
      }
      set {
        this.MyShow = value;
      }
    }

    public bool Pro { // if true, shows but grayed and tells. user needs Pro[edition] to get this feature
      get {
        return this.MyPro;
      }
      set {
        this.MyPro = value;
      }
    }

    /// <summary>
    /// In the big-text style the label already shows under the icon, so the tooltip title is
    /// cleared. Other styles put the text in the title instead. Does nothing until the Help setter
    /// has created a tooltip.
    /// </summary>
    private void ArtColors_OnToolbarIconsChanged() {
      if (Tip != null) {
        if (ArtColors.ToolbarIcons == ToolbarIcons.IconsBigText) {
          Tip.Title = default(LangText);
        } else {
          Tip.Title = Text;
        }
      }
    }

    public string Optional { //id
      get {
        return this.MyOptional;
      }
      set {
        this.MyOptional = value;
      }
    }

    /// <summary>
    /// The repaint is needed because the label drawn in the big-text style comes from MyText.
    /// </summary>
    private void DrarevexSettings_OnLanguageChanged() {
      MyText.Refresh();
      MyHelp.Refresh();
      Invalidate();
    }

    public bool Drop { // like a ctiveX, onclick you need to drop something. this tells which buttons in toolbar have this feature
      get {
        return this.MyDrop;
      }
      set {
        this.MyDrop = value;
      }
    }

    public bool Highlight { // for example Preview-Button tells this when needed (from process button panel)
      get {
        return this.MyHighlight;
      }
      set {
        if (this.MyHighlight != value) {
          this.MyHighlight = value;
          Invalidate();
        }
      }
    }

    public ID Text {
      get {
        return this.MyText;
      }
      set {
        // Does not repaint or rebuild the tooltip. A later Help assignment picks up the new text.
        if (value != this.MyText) {
          this.MyText = value;
        }
      }
    }

    public ID Help {
      get {
        return this.MyHelp;
      }
      // Builds the tooltip from the current Text, so Text should be assigned first. An empty help
      // value keeps whatever tooltip already existed.
      set {
        if (value != this.MyHelp) {
          this.MyHelp = value;
          if (!MyHelp.IsEmpty) {
            Tip = new HCTooltip(Text, value);
          }
        }
      }
    }

    public string Id {
      get {
        return this.MyId;
      }
      set {
        this.MyId = value;
      }
    }

    public bool HoldValue { // for buttons such as Accuracy (these 3 toggled buttons)
      get {
        return this.MyHoldValue;
      }
      // Setting this from code keeps MyPressed equal to the value and repaints, but does not raise
      // Click.
      set {
        if (this.MyHoldValue != value) {
          this.MyHoldValue = value;
          if (value) {
            this.MyPressed = true;
          } else {
            this.MyPressed = false;
          }
          Invalidate();
        }
      }
    }

    public bool Hold { // for buttons such as Accuracy (these 3 toggled buttons)
      get {
        return this.MyHold;
      }
      set {
        this.MyHold = value;
      }
    }

    /// <summary>
    /// OnRender draws a focus state, so focus changes need a repaint.
    /// </summary>
    protected override void OnGotFocus() {
      Invalidate();
    }

    protected override void OnLostFocus() {
      Invalidate();
    }

    // Show image
    public string Image {
      get {
        return this.MyImage;
      }
      set {
        this.MyImage = value;
      }
    }

    public override void OnMouseEnter() {
      if (Enabled) {
        MyOver = true;
        Invalidate();
      }
    }

    public override void OnMouseLeave() {
      if (Enabled) {
        MyOver = false;
        Invalidate();
      }
    }

    /// <summary>
    /// Hold buttons toggle and fire Click on press, while ordinary buttons fire on release; each
    /// path raises Click once per click. A right button only opens the toolbar menu on release.
    /// </summary>
    public override void OnMouseDown(HCMouseEvent e) {
      if (Enabled) {
        if (!Hold) {
          Pressed = true;
        } else if (e.Button != MouseButtons.Right) {
          // Flips the field directly, bypassing the HoldValue setter, so pressed turns true here
          // and turns false only in OnMouseUp. For a toggle that is off, a down press turns it on,
          // marks it pressed and fires Click. The next down turns it off and fires Click, and the
          // release clears the pressed state.
          this.MyHoldValue = !this.HoldValue;
          if (this.HoldValue) {
            Pressed = true;
          }
        }
        Invalidate();
        if (Hold && e.Button != MouseButtons.Right) {
          if (Click != null) {
            Click(this);
          }
        }
      }
    }

    public override void OnMouseUp(HCMouseEvent e) {
      if (Enabled) {
        if (!Hold || !this.HoldValue) {
          Pressed = false;
        }
        Invalidate();
        // Releasing outside the button cancels the click. The right-button menu position is
        // converted into the parent toolbar's coordinates by adding the button's Bounds offset.
        if (new HCRectangle(0, 0, Width, Height).Contains(e.Location)) {
          if (e.Button == MouseButtons.Right) {
            if (Parent is HCToolbar) {
              ((HCToolbar)Parent).ShowMenu(Bounds.Left + e.X, Bounds.Top + e.Y);
            }
          } else {
            if (!Hold) {
              if (Click != null) {
                Click(this);
              }
            }
          }
        }
      }
    }

    private bool Pressed {
      get {
        return this.MyPressed;
      }
      set {
        this.MyPressed = value;
      }
    }

    public override void OnKeyDown(HCKeyEvent e) {
      if (Enabled) {
        if (e.Key.IsReturn) {
          // Only shows the pressed look. Click is raised on key up.
          Pressed = true;
          Invalidate();
        }
      }
    }

    /// <summary>
    /// Return fires Click on key up even for Hold buttons and does not flip HoldValue; a held
    /// button that is switched on stays pressed.
    /// </summary>
    public override void OnKeyUp(HCKeyEvent e) {
      if (Enabled) {
        if (e.Key.IsReturn) {
          if (!Hold || !this.HoldValue) {
            Pressed = false;
          }
          if (Click != null) {
            Click(this);
          }
          Invalidate();
        }
      }
    }

    /// <summary>
    /// This hides the base member rather than overriding it, so code that reads Enabled through a
    /// base-class reference sees base.Enabled without the Pro test.
    /// </summary>
    public new bool Enabled {
      get {
        return base.Enabled && (!Pro || Keyboard.F5);
      }
      set {
        base.Enabled = value;
      }
    }

    public override void OnRender(HCEvent e) {
      var R = new HCRectangle(0, 0, Width, Height);
      HCRectangle RT = new HCRectangle();
      HCRectangle RI = new HCRectangle();

      if (ArtColors.ToolbarIcons == ToolbarIcons.IconsBigText) {
        // In the big-text style the bottom TextHeight+2 pixels hold the label and a square icon is
        // centered above it. For a 60 by 60 button with TextHeight 14, the label strip starts at y
        // 44 and the icon is 43 pixels, placed at x Math.Round(8.5), which is 8.
        RT = new HCRectangle(R.Left, R.Bottom - (int)Art.TextHeight - 2, R.Width - 1, (int)Art.TextHeight + 2);
        var size = Tools.RoundDouble(R.Height - (int)Art.TextHeight - 3);
        RI = new HCRectangle (R.Left + (int)Math.Round((R.Width - size) * 0.5), R.Top, size, size);
      } else {
        RI = new HCRectangle (R.Left, R.Top, R.Width - 1, R.Height - 1);
      }

      
      // Background precedence is pressed or highlighted, then focused, then hovered, then a flat
      // dialog fill. A disabled button always gets the flat fill.
      if (Enabled) {
        if (Pressed || Highlight) {
          Art.DrawButton (e.Graphics, R, PushButtonState.Pressed);
        } else {
          if (Focused) {
            Art.DrawButton (e.Graphics, R, PushButtonState.Focus);
          } else {
            if (MyOver) {
              Art.DrawButton (e.Graphics, R, PushButtonState.ControlOver);
            } else {
              e.Graphics.FillFlatRectangle (ArtColors.GetDialogBrush(FindForm()), R);
            }
          }
        }
      } else {
        e.Graphics.FillFlatRectangle (ArtColors.GetDialogBrush(FindForm()), R);
      }

      if (ArtColors.ToolbarIcons == ToolbarIcons.IconsBigText) {
        if (!Text.IsEmpty) {
          Art.DrawEllipseTextInCenter (e.Graphics, Text, Art.TextHeight * 0.80f, ArtColors.GetControlTextBrush(MyOver, Focused, Pressed || Highlight, !Enabled), RT);
        }
      }
      
      if (RI.Width > 0) {
        if (!string.IsNullOrEmpty (Image)) {
          // The second argument to ImageManager.Get is true only when the button is not focused,
          // pressed or highlighted and the interface is light.
          var idi = ImageManager.Get (Image, !(Focused || Pressed || Highlight) && ArtColors.Interface == Interfaces.Light);
          if (idi != null) {
            // The image is 80% of RI's width with a 10% inset, and the width sets both sides. For
            // an RI width of 43 the image is 35 pixels at offset 4.
            int RIsize = (int)Math.Round (RI.Width * 0.80f + 1);
            if (Enabled) {
              e.Graphics.DrawImage (idi, new HCRectangle((int)Math.Round (RI.X + RI.Width * 0.10f), (int)Math.Round (RI.Y + RI.Height * 0.10f), RIsize, RIsize));
            } else {
              Art.DrawImageDisabled(e.Graphics, idi, new HCRectangle((int)Math.Round(RI.X + RI.Width * 0.10f), (int)Math.Round(RI.Y + RI.Height * 0.10f), RIsize, RIsize));
            }
          }
        } else {
          if (Drop) {
            var size = (int)Math.Min (R.Width * 0.75, R.Height * 0.75);
            var destination = new HCRectangle(R.Left + (R.Width - size) / 2, R.Top + (R.Height - size) / 2, size, size);
            Symbols S = Symbols.Right;
            // The position string is matched exactly. Right, Top and Bottom get Left, Bottom and
            // Top symbols, and any other value takes the default branch with a Right symbol.
            switch (Art.ToolbarPosition) {
            case "Right":
              S = Symbols.Left;
              destination.X = size;
              break;
            case "Top":
              S = Symbols.Bottom;
              destination.Y = R.Height - size * 2;
              break;
            case "Bottom":
              S = Symbols.Top;
              destination.Y = size;
              break;
            default: //left
              destination.X = R.Width - size * 2;
              break;
            }
            e.Graphics.FillPath(ArtColors.GetControlTextBrush(MyOver, Focused, Pressed || Highlight, !Enabled),  
              ArtSymbols.Get(S, destination));
          }
        }
      }
      
      // Marks a toggled-on hold button with a green disc 35% of the smaller side, plus a shadow
      // offset by 2 pixels and a white tick. For a 40 by 40 button the disc is 14 pixels and the
      // tick inset is 2.
      if (Hold && MyPressed) {
        var size = (int)Math.Min (Width * 0.35f, Height * 0.35f);
        var dest1 = new HCRectangle (2, 2, size, size);
        var dest2 = new HCRectangle (4, 4, size, size);
        var shadow = ArtColors.ShadowBrush;
        e.Graphics.FillEllipse (shadow, dest2);
        e.Graphics.FillEllipse (IconColors.GreenBrush, dest1);
        var offset = (int)(size * 0.21f);
        e.Graphics.FillPath (HCBrush.White, ArtSymbols.Get (Symbols.RoundTick, new HCRectangleD(dest1.Left + offset, dest1.Top + offset + offset / 2, dest1.Width - offset - offset, dest1.Height - offset - offset)));
      }

    }

    public override string ToString() {
      return "[HCToolbarButton " + Help + "]";
    }
  }
}
