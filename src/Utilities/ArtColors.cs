/*
 * Keeps the application's look as static state: the toolbar icon style and the Light/Dark
 * interface choice, both restored from SoftwareSettings by Load. It exposes colors, brushes and
 * pens, nearly all read on each access from CurrentGUI, the GUIDetails object for the active
 * interface. Many values come from CurrentGUI.GetColor, GetBrush or GetPen with a numeric level.
 * Selector methods pick text and button brushes or pens from control state in a fixed priority.
 * Both selections may differ from their defaults only while Keyboard.F5 is true: otherwise the
 * getters reset them and the setters ignore or coerce new values. Changes raise
 * OnToolbarIconsChanged or OnInterfaceChanged.
 */
using System;
using System.Text;

namespace PeldeLia.Utilities
{
  public class ArtColors
  {

    /// <summary>
    /// Backing field for ToolbarIcons. Load writes it directly, bypassing the setter, so restoring
    /// a saved style raises no event and does not call Art.ResizeInterface.
    /// </summary>
    private static ToolbarIcons MyToolbarIcons = ToolbarIcons.IconsBigText;
    public static ToolbarIcons ToolbarIcons
    {
      // Reading can have side effects: while Keyboard.F5 is false and the stored style is not
      // IconsBigText, the getter resets it, raises OnToolbarIconsChanged and resizes the interface
      // before returning.
      get
      {
        if (Keyboard.F5) return MyToolbarIcons;
        if (MyToolbarIcons != ToolbarIcons.IconsBigText)
        {
          MyToolbarIcons = ToolbarIcons.IconsBigText;
          if (OnToolbarIconsChanged != null) OnToolbarIconsChanged();
          Art.ResizeInterface();
        }
        return MyToolbarIcons;
      }
      set
      {
        // While Keyboard.F5 is false, assignments are dropped silently. Setting the current value
        // also returns early, so handlers and the resize run only on a real change.
        if (Keyboard.F5 == false) return;
        if (MyToolbarIcons == value) return;
        MyToolbarIcons = value;
        // Handlers run before Art.ResizeInterface, so during the event the layout still reflects
        // the old style.
        if (OnToolbarIconsChanged != null) OnToolbarIconsChanged();
        Art.ResizeInterface();
      }
    }
    /// <summary>
    /// Restores the interface first, defaulting to "Dark". Because the Interface setter coerces to
    /// Light while Keyboard.F5 is false, a stored or default "Dark" then ends up as Light.
    /// </summary>
    public static void Load()
    {
      SetInterfaceFromName(SoftwareSettings.GetString("Interface", "Dark"));
      string TempStr;
      TempStr = SoftwareSettings.GetString("ToolbarIcons", "IconsBigText");
      // Parsing ignores case. Any failure is swallowed, leaving MyToolbarIcons at its previous
      // value (IconsBigText unless set earlier).
      try
      {
        MyToolbarIcons = (ToolbarIcons)Enum.Parse(typeof(ToolbarIcons), TempStr, true);
      }
      catch
      {
      }
    }

    /// <summary>
    /// Both details objects are built once and CurrentGUI points at one of them. These initializers
    /// run in textual order, so MyLightGUI exists before CurrentGUI copies it. Assigning the public
    /// CurrentGUI field directly does not update MyInterface or raise OnInterfaceChanged.
    /// </summary>
    private static GUIDetails MyLightGUI = new GUIDetails();
    private static GUIDetails MyDarkGUI = new DarkGUIDetails();
    public static GUIDetails CurrentGUI = MyLightGUI;
    private static Interfaces MyInterface = Interfaces.Light;

#region Events

    public static event VEmpty OnToolbarIconsChanged;
    public static event VEmpty OnInterfaceChanged;

#endregion


    public static HCPen GrabBackPen
    {
      get { return CurrentGUI.BackGrabPen; }
    }
    /// <summary>
    /// An unknown, empty or null name makes Enum.Parse throw, and the catch then falls back to
    /// Light. Matching ignores case, so "dark" selects Dark.
    /// </summary>
    public static void SetInterfaceFromName(string NewInterface)
    {
      try
      {
        Interface = (Interfaces)Enum.Parse(typeof(Interfaces), NewInterface, true);
      }
      catch
      {
        Interface = Interfaces.Light;
      }

    }
    public static Interfaces Interface
    {
      // While Keyboard.F5 is false, a non-Light value is reset to Light together with CurrentGUI.
      // Unlike the setter, this path neither saves the setting nor raises OnInterfaceChanged.
      get
      {
        if (Keyboard.F5) return MyInterface;
        if (MyInterface != Interfaces.Light)
        {
          MyInterface = Interfaces.Light;
          CurrentGUI = MyLightGUI;
        }
        return MyInterface;
      }
      set
      {

        // Unlike the ToolbarIcons setter, a blocked value is coerced to Light rather than ignored,
        // so it can still switch the interface back to Light.
        if (Keyboard.F5 == false) value = Interfaces.Light;

        if (MyInterface == value) return;
        MyInterface = value;
        // The name is saved before CurrentGUI is swapped, and the event fires last, so handlers
        // already see the new details. A value other than Dark or Light leaves CurrentGUI
        // unchanged.
        SoftwareSettings.SetString("Interface", value.ToString());
        switch (value)
        {
          case Interfaces.Dark:
            CurrentGUI = MyDarkGUI;
            break;
          case Interfaces.Light:
            CurrentGUI = MyLightGUI;
            break;
        }
        if (OnInterfaceChanged != null) OnInterfaceChanged();

      }
    }
    /// <summary>
    /// Pass-through properties read CurrentGUI on every access, so callers that do not cache the
    /// result follow interface switches automatically.
    /// </summary>
    public static HCColor Focus { get { return CurrentGUI.Focus; } }
    public static HCColor Over { get { return CurrentGUI.Over; } }
    public static HCColor Highlight { get { return CurrentGUI.Highlight; } }

    public static HCBrush GrabBrush { get { return CurrentGUI.GrabBrush; } }
    public static HCBrush HighlightBrush { get { return CurrentGUI.HighlightBrush; } }
    public static HCBrush HighlightTextBrush { get { return CurrentGUI.HighlightTextBrush; } }
    public static HCColor HighlightText { get { return CurrentGUI.HighlightText; } }
    public static HCBrush FocusBrush { get { return CurrentGUI.FocusBrush; } }
    public static HCPen FocusPen { get { return CurrentGUI.FocusPen; } }
    public static HCBrush OverBrush { get { return CurrentGUI.OverBrush; } }
    public static HCPen GrabPen { get { return CurrentGUI.GrabPen; } }
    public static HCPen GrabPen2 { get { return CurrentGUI.GrabPen2; } }
    public static HCPen GrabLightPen { get { return CurrentGUI.LightGrabPen; } }
    public static HCPen GrabHiddenPen { get { return CurrentGUI.HiddenGrabPen; } }
    /// <summary>
    /// Priority is Disabled, then Press, then Over, then normal. For example, Over and Press both
    /// true returns PressTextBrush.
    /// </summary>
    public static HCBrush GetTextBrush(bool Over, bool Press, bool Disabled)
    {
      if (Disabled) return DisabledTextBrush;
      if (Press) return PressTextBrush;
      if (Over) return OverTextBrush;
      return TextBrush;
    }
    /// <summary>
    /// The Over argument is not read; Focus selects OverTextBrush, with Disabled and Press still
    /// taking precedence.
    /// </summary>
    public static HCBrush GetControlTextBrush(bool Over, bool Focus, bool Press, bool Disabled)
    {
      if (Disabled) return DisabledTextBrush;
      if (Press) return PressTextBrush;
      if (Focus) return OverTextBrush;
      return TextBrush;
    }
    /// <summary>
    /// Same priority as GetTextBrush, but the normal state uses level 50 instead of the level 40 of
    /// TextBrush.
    /// </summary>
    public static HCBrush GetShortcutTextBrush(bool Over, bool Press, bool Disabled)
    {
      if (Disabled) return DisabledTextBrush;
      if (Press) return PressTextBrush;
      if (Over) return OverTextBrush;
      return CurrentGUI.GetBrush(50);
    }
    /// <summary>
    /// Same priority, with the input text brush as the normal state.
    /// </summary>
    public static HCBrush GetHelpTextBrush(bool Over, bool Press, bool Disabled)
    {
      if (Disabled) return DisabledTextBrush;
      if (Press) return PressTextBrush;
      if (Over) return OverTextBrush;
      return InputTextBrush;
    }
    public static HCColor GetText(bool Over, bool Press, bool Disabled)
    {
      if (Disabled) return DisabledText;
      if (Press) return PressText;
      if (Over) return OverText;
      return Text;
    }
    /// <summary>
    /// A box with zero or negative width or height returns HCBrush.Black whatever the state. Only
    /// four states are handled here; any other returns null. GetButtonFace also covers
    /// ControlFocus, ControlOver and Disabled.
    /// </summary>
    public static HCBrush GetButtonFaceBrush(HCRectangle Box, PushButtonState State)
    {
      if (Box.Width <= 0 || Box.Height <= 0) return HCBrush.Black;
      switch (State)
      {
        case PushButtonState.Normal:
          return ButtonFaceBrush;
        case PushButtonState.Focus:
          return FocusBrush;
        case PushButtonState.Over:
          return OverBrush;
        case PushButtonState.Pressed:
          return PressBrush;
      }
      return null;
    }
    public static HCBrush GetButtonFace(HCRectangle Box, PushButtonState State)
    {
      if (Box.Width <= 0 || Box.Height <= 0) return HCBrush.Black;
      switch (State)
      {
        case PushButtonState.Normal:
          return ButtonFaceBrush;
        case PushButtonState.Focus:
          return FocusBrush;
        case PushButtonState.ControlFocus:
          return FocusBrush;
        case PushButtonState.Over:
          return OverBrush;
        case PushButtonState.ControlOver:
          return ButtonFaceOverBrush;
        case PushButtonState.Pressed:
          return PressBrush;
        case PushButtonState.Disabled:
          return ControlBrush;
      }
      return null;
    }
    /// <summary>
    /// An empty box gets a new black pen on each call. States without a case, including Pressed,
    /// return null.
    /// </summary>
    public static HCPen GetButtonEdge(HCRectangle Box, PushButtonState State)
    {
      if (Box.Width <= 0 || Box.Height <= 0) return new HCPen(HCColors.Black);
      switch (State)
      {
        case PushButtonState.Normal:
          return ArtColors.ButtonFaceBorder;
        case PushButtonState.ControlFocus:
        case PushButtonState.Focus:
          return CurrentGUI.ButtonFocusBorder;
        case PushButtonState.Over:
          return CurrentGUI.ButtonOverBorder;
        case PushButtonState.ControlOver:
          return ButtonFaceOverBorder;
        case PushButtonState.Disabled:
          return CurrentGUI.GetAdjustPen(100);
      }
      return null;
    }
    /// <summary>
    /// Adds whatever CurrentGUI.Lighten(30) returns to level 180, so the offset depends on the
    /// active details object.
    /// </summary>
    public static HCPen ButtonFaceOverBorder
    {
      get
      {
        return CurrentGUI.GetPen(180 + CurrentGUI.Lighten(30));
      }
    }
    public static HCPen ButtonFaceBorder
    {
      get { return CurrentGUI.GetPen(210 + CurrentGUI.Lighten(10)); }
    }
    /// <summary>
    /// Levels used below: text 40, workspace 128 plus Lighten(-40), dark 160, hover 180, dialog
    /// 200, face 210, control 220, scroll 230, light 245, window 250, lightest 255.
    /// </summary>
    public static HCBrush DialogMenuBrush { get { return CurrentGUI.GetAdjustBrush(255); } }
    public static HCPen BorderPen { get { return CurrentGUI.BorderPen; } }
    public static HCBrush ControlBrush { get { return CurrentGUI.GetBrush(230); } }
    public static HCColor ButtonFace { get { return CurrentGUI.GetColor(210); } }
    public static HCBrush ButtonFaceBrush { get { return CurrentGUI.GetBrush(210); } }
    public static HCColor ButtonFaceOver { get { return CurrentGUI.GetColor(180); } }
    public static HCBrush ButtonFaceOverBrush { get { return CurrentGUI.GetBrush(180); } }
    public static HCBrush ControlDarkBrush { get { return CurrentGUI.GetBrush(160); } }
    public static HCColor ControlDark { get { return CurrentGUI.GetColor(160); } }

    public static HCColor Window { get { return CurrentGUI.GetColor(250); } }
    public static HCBrush WindowBrush { get { return CurrentGUI.GetBrush(250); } }
    public static HCBrush InfoBrush { get { return CurrentGUI.InfoBrush; } }
    public static HCColor AppWorkspace { get { return CurrentGUI.GetColor(128 + CurrentGUI.Lighten(-40)); } }
    public static HCBrush AppWorkspaceBrush { get { return CurrentGUI.GetBrush(128 + CurrentGUI.Lighten(-40)); } }
    public static HCColor ControlLight { get { return CurrentGUI.GetColor(245); } }
    public static HCBrush ControlLightBrush { get { return CurrentGUI.GetBrush(245); } }
    public static HCColor ControlLightLight { get { return CurrentGUI.GetColor(255); } }
    public static HCBrush ControlLightLightBrush { get { return CurrentGUI.GetBrush(255); } }
    public static HCPen ControlLightPen { get { return CurrentGUI.GetPen(245); } }
    public static HCPen ControlDarkPen { get { return CurrentGUI.GetPen(160); } }
    public static HCColor DialogControl { get { return CurrentGUI.GetColor(200); } }
    /// <summary>
    /// A null form, or one with no Owner, gets level 220 (the Control level). Owned forms get 200,
    /// matching DialogControl and DialogBrush.
    /// </summary>
    public static HCColor GetDialog(HCForm Form)
    {
      if (Form == null || Form.Owner == null) return CurrentGUI.GetColor(220);
      return CurrentGUI.GetColor(200);
    }

    /// <summary>
    /// Same owner rule as GetDialog, returning brushes instead of colors.
    /// </summary>
    public static HCBrush GetDialogBrush(HCForm Form)
    {
      if (Form == null || Form.Owner == null) return CurrentGUI.GetBrush(220);
      return CurrentGUI.GetBrush(200);
    }
    public static HCBrush DialogBrush { get { return CurrentGUI.GetBrush(200); } }
    public static HCColor Control { get { return CurrentGUI.GetColor(220); } }
    public static HCPen ControlPen { get { return CurrentGUI.GetPen(220); } }
    public static HCBrush ScrollBackBrush { get { return CurrentGUI.GetBrush(230); } }
    public static HCBrush TextBrush { get { return CurrentGUI.GetBrush(40); } }
    public static HCPen TextPen { get { return CurrentGUI.GetPen(40); } }
    public static HCBrush PressBrush { get { return CurrentGUI.PressBrush; } }
    public static HCBrush CarotBrush { get { return CurrentGUI.CarotBrush; } }
    public static HCColor Text { get { return CurrentGUI.GetColor(40); } }
    public static HCBrush OverTextBrush { get { return CurrentGUI.OverTextBrush; } }
    public static HCColor Input { get { return CurrentGUI.Input; } }
    public static HCBrush InputBrush { get { return CurrentGUI.InputBrush; } }
    public static HCColor InputText { get { return CurrentGUI.InputText; } }
    public static HCBrush InputTextBrush { get { return CurrentGUI.InputTextBrush; } }

    public static HCPen InputTextPen { get { return CurrentGUI.InputTextPen; } }
    /// <summary>
    /// Input edges use CurrentGUI's shadow variants at level 150 rather than the plain GetColor
    /// family.
    /// </summary>
    public static HCColor InputEdge { get { return CurrentGUI.GetShadowColor(150); } }
    public static HCPen InputEdgePen { get { return CurrentGUI.GetShadowPen(150); } }
    public static HCBrush InputEdgeBrush { get { return CurrentGUI.GetShadowBrush(150); } }
    public static HCPen InputFocusEdgePen { get { return CurrentGUI.InputFocusEdgePen; } }
    public static HCPen InputOverEdgePen { get { return CurrentGUI.InputOverEdgePen; } }
    public static HCColor OverText { get { return CurrentGUI.OverText; } }

    /// <summary>
    /// Fixed colors built once at type initialization and not taken from CurrentGUI, so interface
    /// switches do not change them. They are public mutable fields.
    /// </summary>
    public static HCBrush ShadowBrush = new HCBrush(new HCColor(75, 0, 0, 0));
    public static HCPen ShadowPen = new HCPen(new HCColor(75, 0, 0, 0));
    public static HCPen LightShadowPen = new HCPen(new HCColor(25, 0, 0, 0));
    public static HCBrush LightShadowBrush = new HCBrush(new HCColor(25, 0, 0, 0));
    public static HCBrush VeryLightShadowBrush = new HCBrush(new HCColor(6, 0, 0, 0));
    public static HCBrush DarkShadowBrush = new HCBrush(new HCColor(125, 0, 0, 0));

    public static HCPen LightGhostPen = new HCPen(new HCColor(25, 255, 255, 255));
    public static HCBrush Ghost = new HCBrush(new HCColor(50, 255, 255, 255));

    /// <summary>
    /// Pressed text shares the highlight text brush and color of the active details object.
    /// </summary>
    public static HCBrush PressTextBrush { get { return CurrentGUI.HighlightTextBrush; } }
    public static HCColor PressText { get { return CurrentGUI.HighlightText; } }
    /// <summary>
    /// Disabled text comes from CurrentGUI's disabled helpers, called with 0.
    /// </summary>
    public static HCBrush DisabledTextBrush { get { return CurrentGUI.GetDisabledBrush(0); } }
    public static HCColor DisabledText { get { return CurrentGUI.GetDisabledColor(0); } }
  }

}
