/*
 * Wraps a System.Drawing.Printing PrintDocument and hands each printed page to a BoolDrawPage
 * delegate, passing the page's margin bounds and a zero-based page number. Print shows the
 * standard print dialog and starts the job only when the dialog returns OK. BeginPrint then
 * re-reads the margins and page size and resets the page counter. The delegate's return value
 * decides whether another page follows.
 */
using System;
using System.Drawing.Printing;

namespace PeldeLia
{
    public class HCPrintDocument : IDisposable
    {
        int MyMLeft;
        int MyMTop;
        int MyMRight;
        int MyMBottom;
        HCSize MyPageSize;
        HCSize MyInnerPageSize;
        int MyCurrentPage;

        public event BoolDrawPage OnDrawPage;

        HCForm MyParent;
        PrintDocument MyPrinter;

        public HCPrintDocument(HCForm NewParent, string NewName, BoolDrawPage NewDel)
        {
            MyParent = NewParent;
            // Assigning replaces any handler already attached, so this delegate is the only one
            // until more are added.
            OnDrawPage = NewDel;
            MyPrinter = new PrintDocument();
            MyPrinter.DocumentName = NewName;
            MyPrinter.PrintPage += new PrintPageEventHandler(MyPrinter_PrintPage);
            MyPrinter.BeginPrint += new PrintEventHandler(MyPrinter_BeginPrint);
            UpdateMargins();
        }

        void MyPrinter_BeginPrint(object sender, PrintEventArgs e)
        {
            UpdateMargins();
            // Reset for each job, so a second print starts again at page 0.
            MyCurrentPage = 0;
        }

        void MyPrinter_PrintPage(object sender, PrintPageEventArgs e)
        {
            if (OnDrawPage != null)
            {
                // If no handler is attached, HasMorePages keeps its default of false and the job
                // ends after this page.
                e.HasMorePages = OnDrawPage(this, new HCGraphics(e.Graphics), e.MarginBounds, MyCurrentPage);
                MyCurrentPage++;
            }
        }

        void UpdateMargins()
        {
            // With no installed printer the margin and size fields keep their previous values,
            // which are zero until a printer is found.
            if (PrinterSettings.InstalledPrinters.Count > 0)
            {
                MyMLeft = MyPrinter.DefaultPageSettings.Margins.Left;
                MyMTop = MyPrinter.DefaultPageSettings.Margins.Top;
                MyMRight = MyPrinter.DefaultPageSettings.Margins.Right;
                MyMBottom = MyPrinter.DefaultPageSettings.Margins.Bottom;
                MyPageSize = new HCSize(MyPrinter.DefaultPageSettings.Bounds.Size);
                // Example: an 850 x 1100 page with 100 on every side gives 650 x 900, in the units
                // PageSettings reports.
                MyInnerPageSize = new HCSize(MyPageSize.Width - MyMLeft - MyMRight, MyPageSize.Height - MyMTop - MyMBottom);
            }
        }

        public DialogResult Print(HCForm NewParent)
        {
            System.Windows.Forms.PrintDialog d = new System.Windows.Forms.PrintDialog();
            d.Document = MyPrinter;
            System.Windows.Forms.DialogResult NewResult = d.ShowDialog((System.Windows.Forms.IWin32Window)NewParent);
            if (NewResult == System.Windows.Forms.DialogResult.OK)
                MyPrinter.Print();
            return (DialogResult)NewResult;
        }

        public int MarginLeft { get { return MyMLeft; } }
        public int MarginTop { get { return MyMTop; } }
        public int MarginRight { get { return MyMRight; } }
        public int MarginBottom { get { return MyMBottom; } }
        public HCSize PageSize { get { return MyPageSize; } }
        public HCSize InnerPageSize { get { return MyInnerPageSize; } }

        public void Dispose()
        {
            // Nulls the printer so a second Dispose does nothing.
            if (MyPrinter != null)
            {
                MyPrinter.Dispose();
                MyPrinter = null;
            }
        }
    }
}
