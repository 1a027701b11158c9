namespace PeldeLia
{
    // Event and callback signatures shared by the toolkit's classes.
    public delegate void VEmpty();
    public delegate void VObject(object Sender);
    public delegate void VString(string Value);
    public delegate void VInt(int Value);
    public delegate void VObjectString(object Sender, string Value);
    public delegate void VObjectInt(object Sender, int Value);
    public delegate int IntObjectString(object Sender, string Value);
    public delegate void VObjectMouse(object Sender, HCMouseEvent e);
    public delegate void VObjectDrag(object Sender, HCDragEvent e);
    public delegate void VObjectKey(object Sender, HCKeyEvent e);
    /// <summary>
    /// Draws one printed page; the result tells whether more pages follow.
    /// </summary>
    public delegate bool BoolDrawPage(object Sender, HCGraphics Graphics, System.Drawing.Rectangle MarginBounds, int Page);
    public delegate DialogResult ResEmpty();
    public delegate HCRectangle RectGraphicsRect(HCEvent e, HCRectangle Bounds);
    public delegate HCRectangle RectRect(HCRectangle Bounds);
}

namespace PeldeLia.Menus
{
    public delegate void VPushToolbarButton(HCToolbarButton Button);
}
