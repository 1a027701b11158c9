/*
 * Holds text snapshots, each with a start and an end position, in a list with a separate
 * HistoryIndex that callers move themselves; Add, Clear and RemoveAt never adjust that index.
 * TextHistoryItem's == and != compare all three fields, with Text compared by string value. ARGB
 * gives fixed positions for the four colour channels.
 */
using System;
using System.Collections.Generic;

namespace PeldeLia
{
  public struct TextHistoryItem
  {
    public String Text;
    public int Start;
    public int End;
    public TextHistoryItem(String NewText, Int32 NewStart, Int32 NewEnd)
    {
      Text = NewText;
      Start = NewStart;
      End = NewEnd;
    }
    public override bool Equals(object obj)
    {
      return base.Equals(obj);
    }
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    public static bool operator ==(TextHistoryItem A, TextHistoryItem B)
    {
      return A.Start == B.Start && A.End == B.End && A.Text == B.Text;
    }
    public static bool operator !=(TextHistoryItem A, TextHistoryItem B)
    {
      return A.Start != B.Start || A.End != B.End || A.Text != B.Text;
    }
  }
  public class TextHistory
  {
    private List<TextHistoryItem> MyHistory = new List<TextHistoryItem>();
    /// <summary>
    /// This class does not keep the index in range, so callers must keep it valid for the list's
    /// current Count.
    /// </summary>
    private int MyHistoryIndex = 0;

    public Int32 HistoryIndex { get { return MyHistoryIndex; } set { MyHistoryIndex = value; } }
    public int Count { get { return MyHistory.Count; } }

    public TextHistoryItem this[int Index]
    {
      get
      {
        return MyHistory[Index];
      }
      set
      {
        MyHistory[Index] = value;
      }
    }
    public void Add(TextHistoryItem NewHistory)
    {
      MyHistory.Add(NewHistory);
    }
    public void Clear()
    {
      MyHistory.Clear();
    }
    public void RemoveAt(int Index)
    {
      MyHistory.RemoveAt(Index);
    }
  }
  public class ARGB
  {
    public const short A = 3;
    public const short R = 2;
    public const short G = 1;
    public const short B = 0;
  }
}
