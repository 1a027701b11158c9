using System.Windows.Forms;

namespace PeldeLia
{
    /// <summary>
    /// Exposes only the parts of a WinForms drag event that callers need.
    /// </summary>
    public class HCDragEvent
    {
        private DragEventArgs MyDrag;

        public HCDragEvent(DragEventArgs NewDrag)
        {
            MyDrag = NewDrag;
        }
        public string[] GetFormats()
        {
            return MyDrag.Data.GetFormats();
        }
        public object GetData(string Format)
        {
            return MyDrag.Data.GetData(Format);
        }
        /// <summary>
        /// Converts between the Drarevex and WinForms DragDropEffects enums by their numeric values,
        /// so their flag values must stay the same.
        /// </summary>
        public DragDropEffects Effect
        {
            get
            {
                return (DragDropEffects)MyDrag.Effect;
            }
            set
            {
                MyDrag.Effect = (System.Windows.Forms.DragDropEffects)value;
            }
        }
        /// <summary>
        /// These are screen coordinates, as WinForms reports them, not client coordinates.
        /// </summary>
        public int X
        {
            get
            {
                return MyDrag.X;
            }
        }
        public int Y
        {
            get
            {
                return MyDrag.Y;
            }
        }
    }
}
