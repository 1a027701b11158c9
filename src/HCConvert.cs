/*
 * Turns the program's own cursor enum into Windows Forms cursor objects. Each named shape gets the
 * matching shared system cursor, and HCCursor.None gets one custom cursor read from an embedded
 * resource.
 */
using System.Windows.Forms;

namespace PeldeLia
{
    /// <summary>
    /// Maps Drarevex cursor values to Windows Forms cursors. Unknown values fall back to Arrow.
    /// </summary>
    class HCConvert
    {
        /// <summary>
        /// Loaded from the resource CursorNone.cur in HCConvert's assembly when the class is first
        /// used, then shared by every caller.
        /// </summary>
        private static Cursor CursorNone = new Cursor(typeof(HCConvert), "CursorNone.cur");

        /// <summary>
        /// Never returns null. The returned cursors are shared instances, so callers must not
        /// dispose them.
        /// </summary>
        public static System.Windows.Forms.Cursor GetCursor(HCCursor value)
        {
            switch(value)
            {
                    case HCCursor.Arrow:
                    return Cursors.Arrow;
                    case HCCursor.Cross:
                    return Cursors.Cross;
                    case HCCursor.Hand:
                    return Cursors.Hand;
                    case HCCursor.Help:
                    return Cursors.Help;
                    case HCCursor.HSplit:
                    return Cursors.HSplit;
                    case HCCursor.IBeam:
                    return Cursors.IBeam;
                    case HCCursor.SizeAll:
                    return Cursors.SizeAll;
                    case HCCursor.SizeNESW:
                    return Cursors.SizeNESW;
                    case HCCursor.SizeNS:
                    return Cursors.SizeNS;
                    case HCCursor.SizeNWSE:
                    return Cursors.SizeNWSE;
                    case HCCursor.SizeWE:
                    return Cursors.SizeWE;
                    case HCCursor.VSplit:
                    return Cursors.VSplit;
                    case HCCursor.WaitCursor:
                    return Cursors.WaitCursor;
                    case HCCursor.None:
                    return CursorNone;
                    default:
                    return Cursors.Arrow;
            }
        }
    }
}
