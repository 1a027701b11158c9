/*
 * Holds one popup-menu row's data (localized text, icon name, shortcut, check, visible, enabled
 * and Pro flags, click handler) and draws that row when HCMenuList renders it. The item becomes a
 * submenu holder once AddItem creates its PopupMenu, and IsSubMenu, ShowSubMenu and Render's
 * right-hand arrow all depend on that PopupMenu being non-null. Each constructor subscribes to
 * DrarevexSettings.OnLanguageChanged so the LangText is refreshed when the language changes.
 * Render lays out an icon slot on the left, then the text, then either a shortcut label or a
 * submenu arrow on the right, using the item's own flags plus the hover, selection and press flags
 * passed in by the list.
 */
namespace PeldeLia.Menus {
  using ID = PeldeLia.Languages.LangText;
  using PeldeLia.Utilities;
  using PeldeLia.Languages;

  public class HCMenuItem {
    /// <summary>
    /// HCMenuList invokes this with the item and its Id when a row that has no submenu is
    /// activated.
    /// </summary>
    public VObjectString OnClick;
    public bool MyVisible = true;
    public bool MyEnabled = true;
    private string MyImage;
    public bool MyShowShortcut = true;
    private ShortcutKey MyShortcut;
    public string URL;
    public string Id;
    public bool MyChecked;
    /// <summary>
    /// When set, both Enabled here and HCMenuList's visibility test report false unless Keyboard.F5
    /// is true.
    /// </summary>
    public bool MyPro;

    /// <summary>
    /// Refreshes the text so the next Render shows it in the newly selected language.
    /// </summary>
    private void DrarevexSettings_OnLanguageChanged() {
      MyText.Refresh();
    }

    public HCMenuItem(string NewText, string NewId, string NewImage, VObjectString E) {
      Text = new LangText(NewText);
      this.Id = NewId;
      this.MyImage = NewImage;
      OnClick += E;
      DrarevexSettings.OnLanguageChanged += DrarevexSettings_OnLanguageChanged;
    }

    public HCMenuItem(string NewText, string NewId, string NewImage, VObjectString E, ShortcutKey NewShortcut) {
      this.Id = NewId;
      Text = new LangText(NewText);
      this.MyImage = NewImage;
      Shortcut = NewShortcut;
      OnClick += E;
      DrarevexSettings.OnLanguageChanged += DrarevexSettings_OnLanguageChanged;
    }

    public HCMenuItem(string NewText, string NewId, string NewImage, VObjectString E, ShortcutKey NewShortcut, ShortcutKey NewMacShortcut) {
      this.Id = NewId;
      Text = new LangText(NewText);
      this.MyImage = NewImage;
      // Only one of the two shortcuts is stored, so the Mac or non-Mac choice is fixed when the
      // item is built.
      if (Tools.IsRunningOnMac) {
        Shortcut = NewMacShortcut;
      } else {
        Shortcut = NewShortcut;
      }
      OnClick += E;
      DrarevexSettings.OnLanguageChanged += DrarevexSettings_OnLanguageChanged;
    }

    public bool Pro {
      get {
        return this.MyPro;
      }
      set {
        this.MyPro = value;
      }
    }

    public bool ShowShortcut {
      get {
        return this.MyShowShortcut;
      }
      set {
        this.MyShowShortcut = value;
      }
    }

    private HCMenuItem MyParent;
    
    public HCMenuItem Parent {
      get {
        return MyParent;
      }
      set {
        this.MyParent = value;
      }
    }
    
    /// <summary>
    /// Dropping the PopupMenu makes IsSubMenu false, so the item renders and activates as a plain
    /// clickable row again.
    /// </summary>
    public void Clear() {
      MySubMenu = null;
    }

    /// <summary>
    /// The PopupMenu is created on the first added child, and each child's Parent is pointed back
    /// at this item.
    /// </summary>
    public void AddItem(HCMenuItem NewItem) {
      if (MySubMenu == null) {
        MySubMenu = new PopupMenu();
      }
      NewItem.Parent = this;
      MySubMenu.AddItem(NewItem);
    }
    
    public bool Visible {
      
      get {
        return this.MyVisible;
      }
      set {
        this.MyVisible = value;
      }
    }
    
    public bool Checked {
      
      get {
        return this.MyChecked;
      }
      set {
        this.MyChecked = value;
      }
    }
    
    private LangText MyText;
    
    public LangText Text {
      
      get {
        return this.MyText;
      }
      set {
        this.MyText = value;
      }
    }
    
    public string Image {
      
      get {
        return this.MyImage;
      }
      set {
        this.MyImage = value;
      }
    }
    
    public ShortcutKey Shortcut {
      
      get {
        
        return this.MyShortcut;
      }
      set {
        this.MyShortcut = value;
      }
    }
    private PopupMenu MySubMenu;
    
    public bool IsSubMenu {
      get {
        return MySubMenu != null;
      }
    }
    
    /// <summary>
    /// Does nothing for a plain item, so callers may call it without checking IsSubMenu first.
    /// </summary>
    public void ShowSubMenu(IControlHost NewHost, HCRectangle VisibleBounds, HCPoint NewLocation) {
      if (MySubMenu != null) {
        NewHost.ShowPopup (MySubMenu, VisibleBounds, NewLocation);
      }
    }
    
    public bool Enabled {
      
      get {
        // MyEnabled alone is not enough: a Pro item reads as disabled unless Keyboard.F5 is true.
        return MyEnabled && (!Pro || Keyboard.F5);
      }
      set {
        this.MyEnabled = value;
      }
    }

    public void Render(HCGraphics Canvas, HCRectangle Bounds, bool Over, bool Selected, bool Press) {
      // Sizes scale with the row height. For a 40-pixel row, XS is 2 and CheckWidth is 30, so the
      // icon square is 30 by 30 at x 2, five pixels below the row top.
      var XS = (int)(Bounds.Height * 0.05);
      var CheckWidth = (int)(Bounds.Height * 0.75);
      HCRectangle StringBounds = new HCRectangle(2, Bounds.Top + (Bounds.Height - CheckWidth) / 2, CheckWidth, CheckWidth);
      int ShortCutWidth = 90;
      // This box is built while ShortCutWidth is still 90, so the shortcut is always drawn in the
      // rightmost 88 pixels. For a 300-pixel row it starts at x 210. Later changes to
      // ShortCutWidth only narrow or widen the text area.
      HCRectangle StringBounds2 = new HCRectangle(Bounds.Width - ShortCutWidth, Bounds.Top + (int)((Bounds.Height - Art.TextHeight) / 2), ShortCutWidth - 2, (int)Art.TextHeight);
      // An empty shortcut reserves 2 pixels, and a drawable shortcut reserves its measured width.
      // A submenu row, or one with ShowShortcut off, keeps the full 90 pixels reserved.
      if ((Shortcut.IsEmpty)) {
        ShortCutWidth = 2;
      } else if (((MySubMenu == null) && (ShowShortcut))) {
        if ((!Shortcut.IsEmpty)) {
          ShortCutWidth = ShortcutArt.GetWidth(Shortcut, StringBounds2);
        }
      }

      HCImage image = null;
      if (!string.IsNullOrEmpty(Image)) {
        var imgName = Image;
        // The second argument to ImageManager.Get is true only for an idle row (not hovered,
        // selected or pressed) under the light interface.
        image = ImageManager.Get(imgName, !Over && !Selected && !Press && ArtColors.Interface == Interfaces.Light);
      }
      
      // Hover, focus and press backgrounds, the check mark, the shortcut and the submenu arrow are
      // drawn only for enabled rows. A disabled row gets just a dimmed icon and text.
      if (Enabled) {
        if (Press) {
          Art.DrawFlatButton(Canvas, Bounds, PushButtonState.Pressed);
        } else if (Selected) {
          Art.DrawFlatButton(Canvas, Bounds, PushButtonState.Focus);
        } else if (Over) {
          Art.DrawFlatButton(Canvas, Bounds, PushButtonState.Over);
        }
        if (image != null) {
          Canvas.DrawImage (image, StringBounds);
        }
        
        // The text box starts right after the icon slot. With a 300-pixel row, a 40-pixel height
        // and a measured shortcut of 60, it is 214 wide starting at x 34.
        Art.DrawEllipseTextInCenterLeft (Canvas, Text, Art.TextHeight * 0.9f, ArtColors.GetTextBrush(Over || Selected, Press, !Enabled),
                              new HCRectangle(CheckWidth + 4, Bounds.Top + XS, Bounds.Width - 26 - ShortCutWidth, Bounds.Height - XS - XS));
        if ((MySubMenu == null)) {
          if ((Checked)) {
            // The check mark goes just past the measured text end, clamped so it cannot run into
            // the shortcut area.
            int w = (int)Canvas.MeasureString(Text, Art.GetFont(Art.TextHeight * 0.9f), 2000, Art.SFormat).Width;
            if ((w > (Bounds.Width - CheckWidth - 4 - ShortCutWidth))) {
              w = (Bounds.Width - CheckWidth - 4 - ShortCutWidth);
            }
            int checkWidth = (int)(Bounds.Height * 0.45);
            if ((Over | Press)) {
              Art.DrawCheck (Canvas, true, new HCRectangle(CheckWidth + 5 + w, Bounds.Top + (Bounds.Height - checkWidth) / 2, checkWidth, checkWidth), ArtColors.GetTextBrush(Over || Selected, Press, !Enabled));
            } else {
              Art.DrawCheck (Canvas, true, new HCRectangle(CheckWidth + 5 + w, Bounds.Top + (Bounds.Height - checkWidth) / 2, checkWidth, checkWidth), false);
            }
          }

          if ((ShowShortcut)) {
            if ((!Shortcut.IsEmpty)) {
              ShortcutArt.Draw(Canvas, MyShortcut, StringBounds2, ArtColors.GetShortcutTextBrush(Over || Selected, Press, !Enabled), ArtColors.CurrentGUI.GetAdjustBrush(100));
            }
          }

        } else {
          // The arrow fills a square inset by three XS from the right end. For a 40-pixel row s is
          // 6, so it is 28 by 28 and starts 34 pixels left of the right edge.
          int s = XS * 3;
          HCRectangle path3 = new HCRectangle (Bounds.Right - Bounds.Height + s, Bounds.Top + s, Bounds.Height - s - s, Bounds.Height - s - s);
          Canvas.FillPath (ArtColors.GetTextBrush(Over || Selected, Press, !Enabled),ArtSymbols.Get(Symbols.Right, path3));
        }
        
      } else {
        // Disabled text is drawn with DrawTextInCenterLeft instead of the ellipsis variant used
        // above.
        if (image != null) {
          Art.DrawImageDisabled(Canvas, image, StringBounds);
        }
        
        Art.DrawTextInCenterLeft (Canvas, Text, Art.TextHeight * 0.9f, ArtColors.DisabledTextBrush,
                                  new HCRectangle(CheckWidth + 4, Bounds.Top + XS, Bounds.Width - 26 - ShortCutWidth, Bounds.Height - XS - XS));
      }
    }
  }
}
