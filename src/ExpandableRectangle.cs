/*
 * Collects rectangles and reports the smallest rectangle enclosing all of them; every member locks
 * the instance, so adds, clears and reads from different threads do not interleave.
 */
using System.Collections.Generic;

namespace PeldeLia
{
  public class ExpandableRectangle
  {
    private List<HCRectangle> MyRects = new List<HCRectangle>();

    public void Add(HCRectangle NewRect)
    {
      lock (this)
      {
        MyRects.Add(NewRect);
      }
    }
    public void Clear()
    {
      lock (this)
      {
        MyRects.Clear();
      }
    }

    public bool IsEmpty
    {
      get
      {
        lock (this)
        {
          return MyRects.Count == 0;
        }
      }
    }
    public int Count
    {
      get
      {
        lock (this)
        {
          return MyRects.Count;
        }
      }
    }

    /// <summary>
    /// Takes the first rectangle and moves each edge outward as later ones require. For (Left 0,
    /// Top 0, Right 10, Bottom 10) and (Left 5, Top -2, Right 15, Bottom 2), the result is Left 0,
    /// Top -2, width 15, height 12. An empty list gives a default HCRectangle.
    /// </summary>
    public HCRectangle GetBounds()
    {
      lock (this)
      {
        if (MyRects.Count == 0)
        {
          return new HCRectangle();
        }
        else
        {
          HCRectangle Temp = MyRects[0];
          int Left = Temp.Left;
          int Top = Temp.Top;
          int Right = Temp.Right;
          int Bottom = Temp.Bottom;
          for (int i = 1; i < MyRects.Count; i++)
          {
            Temp = MyRects[i];
            if (Temp.Left < Left)
            {
              Left = Temp.Left;
            }
            if (Temp.Top < Top)
            {
              Top = Temp.Top;
            }
            if (Temp.Right > Right)
            {
              Right = Temp.Right;
            }
            if (Temp.Bottom > Bottom)
            {
              Bottom = Temp.Bottom;
            }
          }
          return new HCRectangle(Left, Top, Right - Left, Bottom - Top);
        }
      }
    }
  }
}
