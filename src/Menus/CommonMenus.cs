namespace PeldeLia.Menus
{
    /// <summary>
    /// The standard menu entries that MenuManager.Add(CommonMenus, ...) makes.
    /// </summary>
    public enum CommonMenus { New, Open, OpenNoButton, Save, SaveAs, Quit, Undo, Redo, SelectAll, SelectNone, Delete, Duplicate, Rename, Move, Resize, Rotate, Transform, Align, Preferences, BuyFull }
}
