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
    /// What drawn controls use of the HCForm or HCControlHolder they sit in.
    /// </summary>
    public interface IControlHost
    {
        bool Rendering { get; set; }
        bool HasPopups { get; }
        void ShowPopup(HCPopup NewPop, HCControl From, HCPoint NewLocation);
        void ShowPopup(HCPopup NewPop, HCRectangle NewBounds, HCPoint NewLocation);
        void HidePopups();
        void HideLastPopup();
        void HidePopupsAfter(HCControl Control);
        HCGraphics CreateGraphics();
        HCPoint PointToScreen(HCPoint P);
        bool InvokeRequired { get; }
        object Invoke(System.Delegate Method);
        object Invoke(System.Delegate Method, params object[] Args);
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
