using System.Drawing.Drawing2D;

namespace PeldeLia
{
    public interface IControl
    {
    }

    /// <summary>
    /// A control that runs keyboard commands by id and tells which keys it consumes.
    /// </summary>
    public interface IKeyControl
    {
        bool RunShortcut(string Id);
        KeyControlTypes AllowedKeyTypes { get; }
    }

    /// <summary>
    /// A list shown inside an HCPopupControlHolder.
    /// </summary>
    public interface IPopupControlList
    {
        event VObject OnSelectionChanged;
        event VString OnSelect;
        HCRectangle GetSelectionBox();
        int GetPreferredHeight(int Width);
    }

    /// <summary>
    /// Content of a ScrollControl that is told the size it may use.
    /// </summary>
    public interface IScrollControl
    {
        void Refresh(int Width, int Height);
    }

    /// <summary>
    /// One recorded part of an HCPath.
    /// </summary>
    public interface IHCPathPart
    {
        void AddToPath(GraphicsPath Path);
    }
}
