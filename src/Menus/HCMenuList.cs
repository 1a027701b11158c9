/*
 * Shows a vertical popup list of HCMenuItem rows, each Art.MenuItemHeight tall, where hidden items
 * take no row. Three indexes into MyItems track state, with -1 meaning none: MyOver for the
 * hovered row, MyPress for the pressed row and MyCurrentSelected for the keyboard selection. Mouse
 * movement restarts a 300 ms timer, and its tick either opens the hovered item's submenu or closes
 * popups opened after this list. A mouse release, Return, Right or the MoveRight shortcut goes
 * through ShowSubMenu, which opens a submenu, or hides all popups and runs the item's OnClick, and
 * then raises OnSelect. Arrow, Home and End keys and the mouse wheel move the selection through
 * the Select helpers, which skip hidden and disabled items.
 */
namespace PeldeLia.Menus {
  using System;
  
  using System.Collections.Generic;
  using PeldeLia.Utilities;

  public class HCMenuList : HCControl, IPopupControlList, IKeyControl {
    private List<HCMenuItem> MyItems = new List<HCMenuItem>();
    private int MyOver = -1;
    private int MyPress = -1;
    /// <summary>
    /// The Select helpers write this field directly, so keyboard moves do not raise
    /// OnSelectionChanged. Only assignments through CurrentSelected do.
    /// </summary>
    private int MyCurrentSelected = -1;
    private HCSafeTimer MyTimer;

    public event VString OnSelect;
    public event VObject OnSelectionChanged;

    public HCMenuList() {
      Cursor = HCCursor.Hand;
      Selectable = true;
      AllowWheel = true;
    }

    public void Clear() {
      MyItems.Clear();
      // Resets only the selection. MyOver and MyPress are left as they were.
      MyCurrentSelected = -1;
    }

    public int Count {
      
      get {
        return MyItems.Count;
      }
    }

    public int CurrentSelected {
      get {
        return this.MyCurrentSelected;
      }
      set {
        if (this.MyCurrentSelected != value) {
          this.MyCurrentSelected = value;
          if (OnSelectionChanged != null) {
            OnSelectionChanged(this);
          }
        }
      }
    }

    /// <summary>
    /// Applies the same Pro and Keyboard.F5 test as HCMenuItem.Enabled, so a Pro item is both
    /// hidden and disabled unless F5 is true.
    /// </summary>
    private bool IsItemVisible(HCMenuItem Item) {
      return Item.Visible && (!Item.Pro || Keyboard.F5);
    }

    /// <summary>
    /// Searches from the top for the first visible enabled item; it stops at the current selection,
    /// so if that is already first, nothing changes and false is returned. With nothing selected it
    /// stops after the last item.
    /// </summary>
    private bool SelectHome() {
      int p = 0;
      while (p != MyCurrentSelected && p < MyItems.Count) {
        if (IsItemVisible(MyItems[p])) {
          if (MyItems[p].Enabled) {
            MyCurrentSelected = p;
            return true;
          }
        }
        p++;
        if (p == MyItems.Count && MyCurrentSelected != -1) {
          p = 0;
        }
      }
      return false;
    }

    /// <summary>
    /// Starts just after the selection and wraps. The first flag ends the search on the second
    /// wrap, which matters when nothing is selected. For example, with three unselectable items and
    /// selection -1, p runs 0,1,2, wraps (first set), runs 0,1,2 again and breaks, returning false.
    /// </summary>
    private bool SelectNext() {
      int p = MyCurrentSelected + 1;
      if (p == MyItems.Count) {
        p = 0;
      }
      bool first = false;
      while (p != MyCurrentSelected) {
        if (p >= 0 && p < MyItems.Count) {
          if (IsItemVisible(MyItems[p])) {
            if (MyItems[p].Enabled) {
              MyCurrentSelected = p;
              return true;
            }
          }
        }
        p++;
        if (p >= MyItems.Count) {
          p = 0;
          if (first) {
            break;
          } else {
            first = true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// With nothing selected (-1) the search does not wrap, so it ends at -1 after one pass.
    /// </summary>
    private bool SelectPrevious() {
      int p = MyCurrentSelected - 1;
      if (p < 0) {
        p = MyItems.Count - 1;
      }

      while (p != MyCurrentSelected) {
        if (IsItemVisible(MyItems[p])) {
          if (MyItems[p].Enabled) {
            MyCurrentSelected = p;
            return true;
          }
        }
        p--;
        if (p == -1 && MyCurrentSelected != -1) {
          p = MyItems.Count - 1;
        }
      }
      return false;
    }

    /// <summary>
    /// Walks upward from the last item and stops when it reaches the current selection, so if the
    /// last selectable item is already selected it returns false. With -1 selected, p runs down to
    /// -1 and stops without wrapping.
    /// </summary>
    private bool SelectEnd() {
      int p = MyItems.Count - 1;
      while (p != MyCurrentSelected) {
        if (IsItemVisible(MyItems[p])) {
          if (MyItems[p].Enabled) {
            MyCurrentSelected = p;
            return true;
          }
        }
        p--;
        if (p == -1 && MyCurrentSelected != -1) {
          p = MyItems.Count - 1;
        }
      }
      return false;
    }

    /// <summary>
    /// Also repairs the selection: it clamps the index to the list and steps it back past hidden
    /// items (but not below 0). It then counts visible rows before the selection. For items
    /// [visible, hidden, visible] with index 2 selected, p is 1, so the box sits one row down.
    /// </summary>
    public HCRectangle GetSelectionBox() {
      int p = 0;
      if (MyCurrentSelected >= MyItems.Count) {
        MyCurrentSelected = MyItems.Count - 1;
      }
      while ((MyCurrentSelected > 0 && !IsItemVisible(MyItems[MyCurrentSelected]))) {
        MyCurrentSelected--;
      }
      for (int I = 0; I < CurrentSelected; I++) {
        if (IsItemVisible(MyItems[I])) {
          p++;
        }
      }
      return new HCRectangle(0, Art.MenuItemHeight * p, Width, Art.MenuItemHeight);
    }

    /// <summary>
    /// Creates the timer only if none exists. Mouse moves restart it.
    /// </summary>
    public override void OnMouseEnter() {
      if (MyTimer == null) {
        MyTimer = new HCSafeTimer (OnTick, 300, 300);
      }
    }

    /// <summary>
    /// Clears hover and press so no row stays highlighted, and stops the timer so no pending tick
    /// opens a submenu.
    /// </summary>
    public override void OnMouseLeave() {
      MyOver = -1;
      MyPress = -1;
      Invalidate();

      Stop();
    }

    /// <summary>
    /// The timer calls back off the UI thread, so the work is marshalled through Invoke when
    /// required. Exceptions are caught so they do not leave the callback.
    /// </summary>
    void OnTick(object State) {
      try {
        if (InvokeRequired) {
          Invoke(new VEmpty(TSTick));
        } else {
          TSTick();
        }
      } catch {
      }
    }

    /// <summary>
    /// With nothing hovered the timer keeps running. It is stopped after the first tick that finds
    /// a hovered row.
    /// </summary>
    private void TSTick() {
      if (MyOver > -1 && MyOver < MyItems.Count) {
        HCMenuItem Item = MyItems[MyOver];
        
        if (IsItemVisible(Item) && Item.Enabled && Item.IsSubMenu) {
          // Popups opened after this list are closed first, so a sibling's submenu is replaced
          // rather than stacked.
          Controls.Host.HidePopupsAfter(this);
          ShowSubMenu(MyOver);
        } else if (MyCurrentSelected != MyOver) {
          // Hovering a plain row that differs from the selection closes any submenu left open from
          // another row.
          Controls.Host.HidePopupsAfter(this);
        }
        
        Stop();
      }
    }

    public override void OnMouseDown(HCMouseEvent e) {
      // Hovered rows are only ever enabled, so pressing over a disabled row or empty space sets -1
      // and the release does nothing.
      MyPress = MyOver;
      Invalidate();
    }

    public override void OnMouseUp(HCMouseEvent e) {
      if (MyPress != -1) {
        int Old = MyPress;
        // Goes through the property, so a mouse click does raise OnSelectionChanged.
        CurrentSelected = Old;
        MyPress = -1;
        ShowSubMenu(CurrentSelected);
      }
    }

    public override void OnMouseMove(HCMouseEvent e) {
      Rendering = false;
      // Row numbers count visible items only. With a 24-pixel row height, Y 50 gives row 2, the
      // third visible item. If that item is disabled, over stays -1.
      int i = e.Y / Art.MenuItemHeight; //row user points
      int over = -1;
      int p = 0;
      for (int I = 0; I < MyItems.Count; I++) {
        if (IsItemVisible(MyItems[I])) {
          if (p == i) {
            if (!MyItems[I].Enabled) {
              break;
            } else {
              over = I;
              break;
            }
          }
          p++;
        }
      }
      // Restarting on every move makes the tick fire 300 ms after the pointer stops.
      if (MyTimer != null) {
        MyTimer.Change(300, 300);
      } else {
        MyTimer = new HCSafeTimer(OnTick, 300, 300);
      }
      if (MyOver != over) {
        MyOver = over;
        Invalidate();
      }
      Rendering = true;
    }

    public void AddItem(HCMenuItem NewItem) {
      MyItems.Add(NewItem);
    }

    public override bool ProcessCmdKey(ShortcutKey keyData) {
      // A letter jumps to the first visible enabled item, in list order, whose text starts with
      // the key's name, compared with the default StartsWith. A letter with no match falls through
      // to the other key checks.
      if (MyItems.Count > 0 && (keyData.GetFirstKey() >= Keys.A && keyData.GetFirstKey() <= Keys.Z)) {
        String Key = keyData.GetFirstKey().ToString();
        for (int I = 0; I < MyItems.Count; I++) {
          if (IsItemVisible(MyItems[I]) && MyItems[I].Enabled) {
            if (MyItems[I].Text.Text.StartsWith(Key)) {
              CurrentSelected = I;
              MyOver = -1;
              Invalidate();
              return true;
            }
          }
        }
      }
      // Up, Down, Home and End return true only if the selection actually moved, leaving unhandled
      // keys to the caller.
      if (keyData.IsUp) {
        if (SelectPrevious()) {
          MyOver = -1;
          Invalidate();
          return true;
        }
      } else {
        if (keyData.IsDown) {
          if (SelectNext()) {
            MyOver = -1;
            Invalidate();
            return true;
          }
        } else {
          if (keyData.IsHome) {
            if (SelectHome()) {
              MyOver = -1;
              Invalidate();
              return true;
            }
          } else {
            if (keyData.IsEnd) {
              if (SelectEnd()) {
                MyOver = -1;
                Invalidate();
                return true;
              }
            } else {
              if (keyData.IsEscape) {
                Controls.Host.HidePopups();
                return true;
              } else {
                if (keyData.IsLeft) {
                  Controls.Host.HideLastPopup();
                  return true;
                } else {
                  if (keyData.IsRight) {
                    if (CurrentSelected > -1 && CurrentSelected < MyItems.Count) {
                      HCMenuItem Item = MyItems[CurrentSelected];
                      if (IsItemVisible(Item)) {
                        if (Item.Enabled) {
                          if (Item.IsSubMenu) {
                            ShowSubMenu(CurrentSelected);
                          }
                        }
                      }
                    }
                    // Right reports handled even when the selected row has no submenu.
                    return true;
                  }
                }
              }
            }
          }
        }
      }
      return false;
    }

    public override void OnKeyDown(HCKeyEvent e) {
      if (e.Key.IsReturn) {
        if (CurrentSelected > -1) {
          // Return only shows the selected row as pressed here. Activation happens in OnKeyUp.
          MyPress = CurrentSelected;
          MyOver = -1;
          Invalidate();
        }
      }
      base.OnKeyDown(e);
    }

    /// <summary>
    /// The submenu popup gets the row's rectangle in host coordinates and opens at its right edge
    /// less 5, one pixel above the row. OnSelect is raised with the item's Id in both the submenu
    /// and plain cases.
    /// </summary>
    private void ShowSubMenu(int Index) {
      if (Index > -1) {
        HCMenuItem Item = MyItems[Index];
        MyPress = -1;
        if (Item.IsSubMenu) {
          Invalidate();
          // Set before GetSelectionBox so the box is computed for this row.
          CurrentSelected = Index;
          var R = GetSelectionBox();
          var p = PointToHost(R.Location);
          Item.ShowSubMenu(Controls.Host, new HCRectangle(p.X, p.Y, R.Width, R.Height), PointToHost(new HCPoint(R.Right - 5, R.Top - 1)));
        } else {
          Controls.Host.HidePopups();
          if (Item.OnClick != null) {
            Item.OnClick (Item, Item.Id);
          }
        }
        if (OnSelect != null) {
          OnSelect (Item.Id);
        }
      }
    }

    /// <summary>
    /// Nulling the field lets OnMouseEnter and OnMouseMove create a fresh timer.
    /// </summary>
    public void Stop() {
      if (MyTimer != null) {
        MyTimer.Dispose();
        MyTimer = null;
      }
    }

    public override void OnKeyUp(HCKeyEvent e) {
      if (e.Key.IsReturn) {
        ShowSubMenu(CurrentSelected);
      }
      base.OnKeyUp(e);
    }

    /// <summary>
    /// Row positions advance for every visible item, even when a row is clipped, so drawn rows stay
    /// at the same offsets that GetSelectionBox and OnMouseMove use.
    /// </summary>
    public override void OnRender(HCEvent e) {
      HCRectangle Bounds;
      int j = 0;

      for (int I = 0; I < MyItems.Count; I++) {
        HCMenuItem Item = MyItems[I];
        if (IsItemVisible(Item)) {
          Bounds = new HCRectangle(0, j * Art.MenuItemHeight, Width, Art.MenuItemHeight);
          if (e.Clip.IntersectsWith(Bounds)) {
            Item.Render(e.Graphics, Bounds, MyOver == I, MyCurrentSelected == I, MyPress == I);
          }
          j++;
        }
      }
    }

    /// <summary>
    /// The width is ignored. Five visible items at a 24-pixel row height give 120.
    /// </summary>
    public int GetPreferredHeight(int NewWidth) {
      int H = 0;
      for (int I = 0; I < MyItems.Count; I++) {
        if (IsItemVisible(MyItems[I])) {
          H += 1;
        }
      }
      return Art.MenuItemHeight * H;
    }

    public KeyControlTypes AllowedKeyTypes {
      
      get {
        return KeyControlTypes.Move;
      }
    }

    /// <summary>
    /// A zero delta is treated as upward.
    /// </summary>
    public override void OnMouseWheel(HCMouseEvent e) {
      if (e.Delta < 0) {
        RunShortcut ("MoveDown");
      } else {
        RunShortcut ("MoveUp");
      }
    }

    public HCMenuItem this[int Index] {
      // Get One Element
      get {
        return MyItems[Index];
      }
    }

    /// <summary>
    /// Performs the same moves as the arrow keys, but each known id returns true even when nothing
    /// moved. Unknown ids return false.
    /// </summary>
    public bool RunShortcut(string NewId) {
      if (NewId == "MoveDown") {
        if (SelectNext()) {
          MyOver = -1;
          Invalidate();
        }
        return true;
      } else if (NewId == "MoveUp") {
        if (SelectPrevious()) {
          MyOver = -1;
          Invalidate();
        }
        return true;
      } else if (NewId == "MoveLeft") {
        Controls.Host.HideLastPopup ();
        return true;
      } else if (NewId == "MoveRight") {
        if (CurrentSelected > -1 && CurrentSelected < MyItems.Count) {
          HCMenuItem Item = MyItems[CurrentSelected];
          if (IsItemVisible(Item)) {
            if (Item.Enabled) {
              if (Item.IsSubMenu) {
                ShowSubMenu(CurrentSelected);
              }
            }
          }
        }
        return true;
      } else {
        return false;
      }
    }

  }
}
