/*
 * Shows a modal message dialog, reusing one instance. Create builds the form once and afterwards
 * only reconfigures it through SetMessage; the Disposed handler clears the cached instance so the
 * next Create builds a new one. All Show overloads end in the HCForm overload. It returns Cancel
 * while a dialog is already up, shows the form modally, and copies any prompt text into the static
 * PromptValue, which also fills the text box the next time it appears. SetMessage sizes the window
 * from the measured text, OnResize places the prompt box, and OnRender draws the icon and text in
 * the space above it.
 */
using System;
using PeldeLia.Utilities;

namespace PeldeLia {
	public class MessageForm : HCForm {
    private HCTextBox MyPrompt;
    private string MyValue;
    private string MyIcon;
    private static string MyPromptValue;
    private const int TextWidth = 400;
    private const int IconSize = 64;
    private static MessageForm MyForm;
    private static bool MyShowing;
    /// <summary>
    /// Buttons and the prompt box are rebuilt only when the requested set differs from this value;
    /// Show resets it to None after each dialog.
    /// </summary>
    private MessageBoxButtons MyLastButtons = MessageBoxButtons.None;

    public MessageForm(string NewText, string NewTitle, string Icon, MessageBoxButtons Buttons) : base(false, false) {
      AllowArrowTabbing = true;
      SetMessage(NewText, NewTitle, Icon, Buttons);
    }

    public static MessageForm Create(string NewText, string NewTitle, string Icon, MessageBoxButtons Buttons) {
      if (MyForm == null) {
        MyForm = new MessageForm(NewText, NewTitle, Icon, Buttons);
        MyForm.Disposed += new EventHandler(MyForm_Disposed);
      } else {
        MyForm.SetMessage(NewText, NewTitle, Icon, Buttons);
      }
      return MyForm;
    }
    private static void MyForm_Disposed(object sender, EventArgs e) {
      MyForm = null;
    }
    protected void SetMessage(string NewText, string NewTitle, string Icon, MessageBoxButtons Buttons) {
      // Prefers the "Medium" version of the image and keeps the plain name when there is none,
      // logging that to the console.
      if (Utilities.ImageManager.Contains("Medium" + Icon)) {
        Icon = "Medium" + Icon;
      } else {
        System.Console.WriteLine("Medium Image not found: " + Icon);
      }
      MyIcon = Icon;
      if (!string.IsNullOrEmpty(MyIcon)) {
				this.Icon = Utilities.ImageManager.GetIconFromImage(MyIcon);
      } else {
        this.Icon = null;
      }
      ShowIcon = false;
      if (MyLastButtons != Buttons) {
        // Rebuilding also removes the old prompt box; only OKCancelText creates a new one, and an
        // unknown button set leaves the dialog with no buttons.
        ClearDialogButtons();
        if (MyPrompt != null) {
          Controls.Remove(MyPrompt);
          MyPrompt = null;
        }
        switch (Buttons) {
          case MessageBoxButtons.OK:
            AddDefaultDialogButton(DialogButtonTypes.AutoOK);
            break;
          case MessageBoxButtons.OKCancel:
            AddDefaultDialogButton(DialogButtonTypes.AutoOK);
            AddDialogButton(DialogButtonTypes.AutoCancel);
            break;
          case MessageBoxButtons.YesNo:
            AddDefaultDialogButton(DialogButtonTypes.AutoYes);
            AddDialogButton(DialogButtonTypes.AutoNo);
            break;
          case MessageBoxButtons.YesNoCancel:
            AddDefaultDialogButton(DialogButtonTypes.AutoYes);
            AddDialogButton(DialogButtonTypes.AutoNo);
            AddDialogButton(DialogButtonTypes.AutoCancel);
            break;
          case MessageBoxButtons.OKCancelText:
            MyPrompt = new HCTextBox();
            Controls.Add(MyPrompt);

            AddDefaultDialogButton(DialogButtonTypes.AutoOK);
            AddDialogButton(DialogButtonTypes.AutoCancel);
            break;
          default:
            break;
        }
        MyLastButtons = Buttons;
      }
      int TBHeight = 0;
      if (MyPrompt != null) {
        MyPrompt.Text = MyPromptValue;
        MyPrompt.Focus();
        MyPrompt.SelectAll();
        // Room kept for the prompt box; OnRender subtracts the same height so the icon and text
        // stay centred above it.
        TBHeight = (int)Art.Gap + (int)Art.PropertyMediumHeight - 2;
      }

			Text = NewTitle;
			MyValue = NewText;
			HCGraphics g = CreateGraphics();
      HCSizeD NewSize = g.MeasureString(NewText, Art.GetFont(Art.TextHeight), TextWidth, Art.SFormat);
			g.Dispose();
      // Width is icon + 5 gaps + 400 of text. Height is 4 gaps + the button row + the taller of
      // the 64-pixel icon and the measured text, + the prompt strip. Text one line high therefore
      // still gets 64 pixels.
      SetInnerSize(new HCSize(IconSize + (Art.Gap * 5) + TextWidth, 0 + (Art.Gap * 4) + Art.DialogButtonHeight + (int)Math.Max(IconSize, NewSize.Height) + TBHeight));
      // Lays out the prompt box for the new size before the form is centred and redrawn.
      OnResize(null);
			CenterParent();
			AddInvalidate();
		}

    /// <summary>
    /// Turns rendering off while the prompt box moves to the bottom of the inner area, in line with
    /// the text column.
    /// </summary>
    protected override void OnResize(EventArgs e) {
      Rendering = false;
      if (MyPrompt != null) {
        MyPrompt.Bounds = new HCRectangle(InnerBounds.Left + IconSize + Art.Gap * 4, InnerBounds.Bottom - Art.Gap - Art.PropertyMediumHeight + 2, TextWidth, Art.PropertyMediumHeight - 2);
      }
      base.OnResize(e);
      Rendering = true;
    }

    protected override void OnRender(HCEvent e) {
      base.OnRender(e);
      int TBHeight = 0;
      if (MyPrompt != null) {
        TBHeight = Art.Gap + Art.PropertyMediumHeight - 2;
      }
      int ContentHeight = InnerBounds.Height - TBHeight;
      if (!string.IsNullOrEmpty(MyIcon)) {
        try {
          // Picks the light image variant when the interface is Light; a failed image load is
          // logged and the text is still drawn.
          e.Graphics.DrawImage(Utilities.ImageManager.Get(MyIcon, ArtColors.Interface == Interfaces.Light), new HCRectangle(InnerBounds.Left + Art.Gap, InnerBounds.Top + (ContentHeight - IconSize) / 2, IconSize, IconSize));
        } catch {
          Tools.TrackError("Icon " + MyIcon);
        }
      }
      if (!string.IsNullOrEmpty(MyValue)) {
        Art.DrawTextInCenterLeft(e.Graphics, MyValue, Art.TextHeight, ArtColors.TextBrush, new HCRectangle(InnerBounds.Left + IconSize + Art.Gap * 5, InnerBounds.Top, TextWidth, ContentHeight));
      }
    }

    public static DialogResult Show(object NewText) {
      // Appending "" turns any object into text; a null becomes an empty message.
      return Show((HCForm)null, NewText + "", SoftwareSettings.FullSoftwareName, "Info", MessageBoxButtons.OK);
    }
    public static DialogResult Show(string NewText) {
      return Show((HCForm)null, NewText, SoftwareSettings.FullSoftwareName, "Info", MessageBoxButtons.OK);
    }
    public static DialogResult Show(string NewText, string NewTitle, string Icon, MessageBoxButtons Buttons) {
      return Show((HCForm)null, NewText, NewTitle, Icon, Buttons);
    }
    public static DialogResult Show(HCControl Parent, string NewText, string NewTitle, string Icon, MessageBoxButtons Buttons) {
      if (Parent == null) {
        return Show((HCForm)null, NewText, NewTitle, Icon, Buttons);
      }
      // A control is shown over the form that hosts it.
      return Show(Parent.Controls.HostForm, NewText, NewTitle, Icon, Buttons);
    }
    /// <summary>
    /// Re-entry returns Cancel without showing anything, and the single shared form is reconfigured
    /// only after this check.
    /// </summary>
    public static DialogResult Show(HCForm Parent, string NewText, string NewTitle, string Icon, MessageBoxButtons Buttons) {
      if (Showing) {
        return DialogResult.Cancel;
      }
      MessageForm Form = Create(NewText, NewTitle, Icon, Buttons);
      Showing = true;
      DialogResult Result = Form.ShowDialog(Parent);
      Showing = false;
      // The buttons are built again on the next Show, so the default button takes the focus.
      Form.MyLastButtons = MessageBoxButtons.None;
      if (Form.MyPrompt != null) {
        PromptValue = Form.MyPrompt.Text;
      }
      return Result;
    }

    private static bool Showing {
      get { return MyShowing; }
      set { MyShowing = value; }
    }

    public static string PromptValue {
      get { return MyPromptValue; }
      set { MyPromptValue = value; }
    }
	}
}
