using System.Windows.Forms;


namespace PeldeLia
{
    /// <summary>
    /// A thin wrapper around the Windows Forms dialog, so callers only deal with Drarevex types. One
    /// native dialog lives for the lifetime of the wrapper.
    /// </summary>
    public class OpenFileDialog
    {
        private System.Windows.Forms.OpenFileDialog MyDialog = new System.Windows.Forms.OpenFileDialog();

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
        /// <summary>
        /// Multiselect must be set before ShowDialog for this to hold more than one name.
        /// </summary>
        public string[] FileNames
        {
            get
            {
                return MyDialog.FileNames;
            }
        }
        public bool Multiselect
        {
            get
            {
                return MyDialog.Multiselect;
            }
            set
            {
                MyDialog.Multiselect = value;
            }
        }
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
        /// Converts the WinForms result into the Drarevex DialogResult by casting the numeric value.
        /// The two enums must keep matching values.
        /// </summary>
        public DialogResult ShowDialog(HCForm NewForm)
        {
            return (DialogResult)MyDialog.ShowDialog(NewForm);
        }
    }
}
