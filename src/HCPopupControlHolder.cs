/*
 * Hosts one list control in a clipped area and shows a vertical ScrollPlus when the list is taller
 * than the holder. Scrolling moves the child up by the scroll value, selection changes from the
 * child keep the selected item in view, and the child's OnSelect is passed on to this holder's
 * OnSelect subscribers. The list's preferred height at a given width drives both the layout and
 * the scroll range.
 */
using System.Drawing;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PeldeLia
{
  public class HCPopupControlHolder : HCControl
  {
    private HCControl MyControl;
    private ScrollPlus MyScroll = new ScrollPlus();
    public event VString OnSelect;
    public HCPopupControlHolder()
    {
      ClipBounds = true;
      Controls.Add(MyScroll);
      MyScroll.Visible = false;
      MyScroll.OnValueChanged += new VObject(MyScroll_OnValueChanged);
    }
    public override void Focus()
    {
      if (MyControl != null)
      {
        MyControl.Focus();
      }
    }
    public override void OnMouseDown(HCMouseEvent e)
    {
      Focus();
    }
    private void MyScroll_OnValueChanged(object Value)
    {
      if (MyControl != null)
      {
        if (Controls.HostForm != null)
        {
          Rendering = false;
        }
        // The child's Top is the negative scroll value: at value 40, the child's row 40 sits at
        // the holder's top edge.
        MyControl.Top = -MyScroll.Value;
        if (Controls.HostForm != null)
        {
          Rendering = true;
        }
      }
    }

    public PeldeLia.HCControl Control
    {
      get
      {
        return MyControl;
      }
      set
      {
        // The old control is unhooked before the new one is hooked. A new delegate to the same
        // method on this instance compares equal, so -= removes the earlier subscription. Layout
        // is redone even when the control is set to null.
        if (MyControl != null)
        {
          Controls.Remove(MyControl);
          if (MyControl is IPopupControlList)
          {
            ((IPopupControlList)MyControl).OnSelectionChanged -= new VObject(PopupControlHolder_OnSelectionChanged);
            ((IPopupControlList)MyControl).OnSelect -= new VString(PopupControlHolder_OnSelect);
          }
        }
        MyControl = value;
        if (MyControl != null)
        {
          Controls.Add(MyControl);
          if (MyControl is IPopupControlList)
          {
            ((IPopupControlList)MyControl).OnSelectionChanged += new VObject(PopupControlHolder_OnSelectionChanged);
            ((IPopupControlList)MyControl).OnSelect += new VString(PopupControlHolder_OnSelect);
          }
        }
        OnResize();
      }
    }

    private void PopupControlHolder_OnSelect(string Value1)
    {
      if (OnSelect != null)
      {
        OnSelect(Value1);
      }
    }

    private void PopupControlHolder_OnSelectionChanged(object Value)
    {
      FitScroll();
    }
    /// <summary>
    /// Scrolls by the least amount that keeps the child's selection box visible. With Height 100
    /// and value 0, a box from 120 to 140 sets the value to 40; a box starting at 10 while the
    /// value is 30 sets it to 10. The cast expects the child to implement IPopupControlList, as
    /// GetPreferredHeight and OnResize also do.
    /// </summary>
    private void FitScroll()
    {
      if (MyControl != null && Height > 0)
      {
        HCRectangle Rect = ((IPopupControlList)MyControl).GetSelectionBox();
        if (Rect.Bottom - MyScroll.Value > Height)
        {
          MyScroll.Value = Rect.Bottom - Height;
        }
        else if (Rect.Top < MyScroll.Value)
        {
          MyScroll.Value = Rect.Top;
        }
      }
    }
    public void Arrange()
    {
      OnResize();
    }
    public int GetPreferredHeight(Int32 NewWidth)
    {
      if (MyControl != null)
      {
        return ((IPopupControlList)MyControl).GetPreferredHeight(NewWidth);
      }
      return 0;
    }
    protected override void OnResize()
    {
      int TempHeight = 0;
      if (MyControl != null)
      {
        TempHeight = ((IPopupControlList)MyControl).GetPreferredHeight(Width);
      }
      // When the list overflows, it is measured again at the width left beside the scroll bar,
      // and the scroll range is the excess of that height.
      if (MyControl != null && TempHeight > Height)
      {
        MyScroll.Visible = true;
        TempHeight = ((IPopupControlList)MyControl).GetPreferredHeight(Width - Tools.VScrollWidth);
        // For example, Height 100 and a re-measured height of 170 give a Maximum of 70, the
        // farthest the child can move up.
        MyScroll.Maximum = TempHeight - Height;
      }
      else
      {
        MyScroll.Visible = false;
      }
      if (MyScroll.Visible)
      {
        int ScrollWidth = Tools.VScrollWidth;
        MyScroll.Bounds = new HCRectangle(Size.Width - ScrollWidth, 0, ScrollWidth, Size.Height);
        if (MyControl != null)
        {
          MyControl.Bounds = new HCRectangle(0, -MyScroll.Value, Size.Width - ScrollWidth, TempHeight);
        }
      }
      else if (MyControl != null)
      {
        MyControl.Bounds = new HCRectangle(0, 0, Size.Width, TempHeight);
      }
      // Runs after the layout, so a change in size still keeps the selection in view.
      FitScroll();
    }
  }
}
