/*
 * Wraps one Windows Forms save dialog that lives as long as the wrapper. Settings made through
 * these properties therefore persist between showings, and FileName holds the last chosen path.
 */
using System.Windows.Forms;

namespace PeldeLia
{
    public class SaveFileDialog
    {
        private System.Windows.Forms.SaveFileDialog MyDialog = new System.Windows.Forms.SaveFileDialog();

        /// <summary>
        /// Converts the WinForms result into the Drarevex DialogResult by its numeric value, so both
        /// enums must keep matching values.
        /// </summary>
        public DialogResult ShowDialog(HCForm NewForm)
        {
            return (DialogResult)MyDialog.ShowDialog(NewForm);
        }
        /// <summary>
        /// Given without the dot. It is added when the user types a name with no extension.
        /// </summary>
        public string DefaultExt
        {
            get
            {
                return MyDialog.DefaultExt;
            }
            set
            {
                MyDialog.DefaultExt = value;
            }
        }
        public string FileName
        {
            get
            {
                return MyDialog.FileName;
            }
            set
            {
                MyDialog.FileName = value;
            }
        }
        public string InitialDirectory
        {
            get
            {
                return MyDialog.InitialDirectory;
            }
            set
            {
                MyDialog.InitialDirectory = value;
            }
        }
        /// <summary>
        /// Takes description|pattern pairs joined by |, such as "Text|*.txt|All|*.*". An odd number
        /// of parts makes the setter throw.
        /// </summary>
        public string Filter
        {
            get
            {
                return MyDialog.Filter;
            }
            set
            {
                MyDialog.Filter = value;
            }
        }
        /// <summary>
        /// One-based: with the filter "Text|*.txt|All|*.*", a value of 2 selects All.
        /// </summary>
        public int FilterIndex
        {
            get
            {
                return MyDialog.FilterIndex;
            }
            set
            {
                MyDialog.FilterIndex = value;
            }
        }
    }
}
