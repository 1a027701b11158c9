/*
 * Wraps a WinForms Form so the rest of the program works with its own geometry, icon, cursor,
 * graphics and event types. Shadowing properties convert between HC types and System.Drawing
 * types. The input, paint and drag overrides forward converted events to empty virtual OnBase
 * methods that subclasses override. The constructor turns on user painting with no background
 * erase, so OnBasePaint has to fill every pixel. Closing goes through OnBaseClosing, which can
 * cancel the close, hide the form or let it close. The window-state helpers keep saved bounds in
 * fields, and SetMaximize and Fullscreen restore them later.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using System.Diagnostics;

namespace PeldeLia {
	public class HCBaseForm : Form {
		HCCursor MyDefaultCursor;
		HCIcon MyIcon;
		/// <summary>
		/// Control that gets synthetic drag moves while a drag started by DoDragDrop passes over
		/// this form. It stays set until the next DoDragDrop call.
		/// </summary>
		HCControl MyDragScroll;
		/// <summary>
		/// Win32 non-client left-button-down message and the hit-test code for the caption. WndProc
		/// uses them to spot presses on the title bar.
		/// </summary>
		private const int WM_NCLBUTTONDOWN = 0xA1;
		private const int HTCAPTION = 0x2;
		HCCursor MyCursor;
		bool MyShowIcon = true;
		
		/// <summary>
		/// NewSizeable false only removes the maximize box. NewMinimizable false removes the
		/// minimize box and also keeps the form out of the taskbar.
		/// </summary>
		public HCBaseForm(bool NewSizeable, bool NewMinimizable) {
			SetStyle(ControlStyles.Selectable, false);
			// Opaque, together with the empty OnPaintBackground, means the background is never
			// erased before painting. OnBasePaint must cover the whole clip area or stale pixels
			// remain.
			SetStyle(ControlStyles.Opaque, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.UserMouse, true);
			
			// A non-STA thread is only logged here, and construction continues.
			if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA) {
				Tools.TrackError("Bad State " + new StackTrace().ToString());
			}
			
			// With a custom title bar the native border and caption are removed entirely.
			if (SystemInformation.CustomTitlebar) {
				FormBorderStyle = FormBorderStyle.None;
			}
			
			AllowDrop = true;
			
			if (!NewSizeable) {
				MaximizeBox = false;
			}
			
			if (!NewMinimizable) {
				MinimizeBox = false;
				ShowInTaskbar = false;
			}
		}
		
		/// <summary>
		/// These shadowing properties convert on every get and set. Code holding a plain Form
		/// reference reaches the base members instead, because new hides rather than overrides.
		/// </summary>
		public new HCPoint Location {
			get { return new HCPoint(base.Location); }
			set { base.Location = new Point(value.X, value.Y); }
		}
		
		public new HCSize Size {
			get { return new HCSize(base.Size); }
			set { base.Size = new Size(value.Width, value.Height); }
		}
		
		public new HCSize MinimumSize {
			get { return new HCSize(base.MinimumSize); }
			set { base.MinimumSize = new Size(value.Width, value.Height); }
		}
		
		public new HCRectangle Bounds {
			get { return new HCRectangle(base.Bounds); }
			set { base.Bounds = new Rectangle(value.X, value.Y, value.Width, value.Height); }
		}
		
		public new HCRectangle MaximizedBounds {
			get { return new HCRectangle(base.MaximizedBounds); }
			set { base.MaximizedBounds = new Rectangle(value.X, value.Y, value.Width, value.Height); }
		}
		
		public bool ShowIcon {
			// Returns true only when custom title bars are on and the flag is set, so the stored
			// flag alone has no effect.
			get { return MyShowIcon && SystemInformation.CustomTitlebar; }
			set { MyShowIcon = value; }
		}
		
		/// <summary>
		/// Only stores the cursor. Unlike Cursor below, it does not change the base cursor.
		/// </summary>
		public HCCursor DefaultCursor {
			get { return MyDefaultCursor; }
			set {
				if (MyDefaultCursor != value) {
					MyDefaultCursor = value;
				}
			}
		}
		
		public void Minimize() {
			// Does nothing on forms built as not minimizable, because they have MinimizeBox turned
			// off.
			if (MinimizeBox) {
				WindowState = FormWindowState.Minimized;
			}
		}
		
		public HCIcon Icon {
			get {
				// When no icon has been set through this property, each read returns a new HCIcon
				// wrapping base.Icon.
				if (MyIcon == null) {
					return new HCIcon(base.Icon);
				} else {
					return MyIcon;
				}
			}
			set {
				// The HCIcon is kept so the getter returns the same object that was set, while
				// base receives the native icon.
				MyIcon = value;
				if (value == null) {
					base.Icon = null;
				} else {
					base.Icon = value.GetIcon();
				}
			}
		}
		
		protected override void OnActivated(EventArgs e) {
			// Clears Utilities.KeyboardInfo both when the form gains activation and when it loses
			// it. The clear happens before the base raises the event, so Activated and Deactivate
			// handlers already see it cleared.
			Utilities.KeyboardInfo.Clear();
			base.OnActivated(e);
		}
		
		protected override void OnDeactivate(EventArgs e) {
			Utilities.KeyboardInfo.Clear();
			base.OnDeactivate(e);
		}
		
		public new HCGraphics CreateGraphics() {
			return new HCGraphics(base.CreateGraphics());
		}
		
		public event VObject OnClosed;
		
		protected override void OnFormClosed(FormClosedEventArgs e) {
			// Base runs first, so FormClosed handlers fire before OnClosed.
			base.OnFormClosed(e);
			if (OnClosed != null) {
				OnClosed(this);
			}
		}
		
		public void DoDragDrop(Object Drag, DragDropEffects Effect) {
			// Clearing the scroll target stops the control from an earlier drag from receiving
			// drag moves during this one.
			MyDragScroll = null;
			base.DoDragDrop(Drag, (System.Windows.Forms.DragDropEffects)Effect);
		}
		
		public void DoDragDrop(Object Drag, DragDropEffects Effect, HCControl DragScroll) {
			MyDragScroll = DragScroll;
			base.DoDragDrop(Drag, (System.Windows.Forms.DragDropEffects)Effect);
		}
		
		public new HCCursor Cursor {
			get { return MyCursor; }
			set {
				// Converts and assigns to base only when the value changes, so setting the same
				// cursor again skips HCConvert.
				if (MyCursor != value) {
					MyCursor = value;
					base.Cursor = HCConvert.GetCursor(value);
				}
			}
		}
		
		/// <summary>
		/// Called from WndProc before the system handles a caption press, so overrides run before
		/// any window move starts.
		/// </summary>
		protected virtual void TitlebarClicked() {
		}
		
		protected override void OnClosing(CancelEventArgs e) {
			// real.Owner() must do this first incase of closing
			// otherwise window disappears
			if (Owner != null) {
				Owner.Activate();
			}
			
			// The subclass decides in OnBaseClosing. Cancel keeps the window open. Without Destroy
			// the close of a modeless form is turned into a hide, so the form and its state survive
			// for reuse. A modal form closes normally: it is hidden, not disposed.
			HCCancelEvent NewE = new HCCancelEvent();
			OnBaseClosing(NewE);
			
			e.Cancel = NewE.Cancel;
			if (!NewE.Cancel) {
				if (!NewE.Destroy && !Modal) {
					e.Cancel = true;
					base.Hide();
				}
				// The owner is activated again once the outcome is decided, on both the hide path
				// and the close path.
				if (Owner != null) {
					Owner.Activate();
				}
			}
		}
		
		/// <summary>
		/// Overrides set Cancel or Destroy on e. The base implementation sets neither.
		/// </summary>
		public virtual void OnBaseClosing(HCCancelEvent e) {
		}
		
		protected override void OnHandleCreated(EventArgs e) {
			// Any exception in this handler, including one from the base, is caught and logged
			// with the form's type and a stack trace.
			try {
				if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA) {
					Thread.CurrentThread.SetApartmentState(ApartmentState.STA);
					Tools.TrackError("Bad State " + GetType().ToString());
				}
				base.OnHandleCreated(e);
				if (Tools.FindNextDate()) {
					if (Keyboard.F7 == null || Keyboard.F7.Length != 12) {
						Dispose();
						Tools.TrackError("SmileNewHandle (" + Keyboard.F7 + " " + Tools.FindNextDate().ToString() + ")");
					}
				}
			} catch {
				Tools.TrackError("Unable to set State " + GetType().ToString() + " " + new StackTrace().ToString());
			}
		}
		
		protected override void WndProc(ref Message m) {
			// A left press on the caption area calls TitlebarClicked. The message still goes on to
			// base, so normal activation and window dragging still happen.
			if (m.Msg == WM_NCLBUTTONDOWN) {
				if (m.WParam.ToInt32() == HTCAPTION) {
					TitlebarClicked();
				}
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// Left empty so nothing is erased before OnPaint. See the Opaque style set in the
		/// constructor.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent) {
		}
		
		/// <summary>
		/// Bounds last seen in the Normal state, captured by SetMaximize.
		/// </summary>
		HCRectangle LastNormal;
		bool MyFullscreen;
		
		public void SetMaximize(bool Max) {
			// Bounds are captured only while the window is Normal, so calling SetMaximize(true)
			// twice keeps the original bounds for the restore.
			if (WindowState == FormWindowState.Normal) {
				LastNormal = Bounds;
			}
			if (Max) {
				// MaximizedBounds is set to the working area of this form's screen before
				// maximizing. The maximized window then stops at the taskbar even without a system
				// border.
				HCRectangle WorkingArea = SystemInformation.GetWorkingArea(this);
				MaximizedBounds = WorkingArea;
				WindowState = FormWindowState.Maximized;
			} else {
				WindowState = FormWindowState.Normal;
				Bounds = LastNormal;
			}
		}
		
		public bool IsMaximized {
			get {
				return WindowState == FormWindowState.Maximized;
			}
		}
		
		public bool IsNormal {
			get {
				return WindowState == FormWindowState.Normal;
			}
		}
		
		/// <summary>
		/// Saved by Fullscreen on entry and put back on exit.
		/// </summary>
		HCRectangle OldBounds = new HCRectangle();
		FormWindowState OldState;
		
		public bool Fullscreen {
			get {
				return MyFullscreen;
			}
			set {
				// Setting the same value again does nothing, so the saved bounds are never
				// overwritten by the full-screen ones.
				if (MyFullscreen != value) {
					MyFullscreen = value;
					if (value) {
						OldState = WindowState;
						// The state is forced to Normal before Bounds is read, so OldBounds holds
						// the normal rectangle rather than a maximized one.
						WindowState = FormWindowState.Normal;
						OldBounds = Bounds;
						
						Screen MyScreen = Screen.FromHandle(Handle);
						// Uses the whole screen, taskbar included, unlike the working area
						// SetMaximize uses.
						Bounds = new HCRectangle(MyScreen.Bounds);
					} else {
						WindowState = OldState;
						Bounds = OldBounds;
					}
				}
			}
		}
		
		public void CenterParent() {
			// Only StartPosition changes, and it takes effect when the form is shown. With no
			// active form, or a minimized one, it falls back to centering on the screen.
			if (ActiveForm == null || ActiveForm.WindowState == FormWindowState.Minimized) {
				StartPosition = FormStartPosition.CenterScreen;
				return;
			}
			StartPosition = FormStartPosition.CenterParent;
		}
		
		public void Center() {
			Screen MyScreen = Screen.FromHandle(this.Handle);
			StartPosition = FormStartPosition.Manual;
			HCRectangle Box = new HCRectangle(MyScreen.Bounds);
			// Centers on the full screen bounds, not the working area, using integer division. For
			// a 1920x1080 screen at (0, 0) and an 800x600 form, the location is (560, 240).
			Location = new HCPoint(Box.Left + (Box.Width - this.Width) / 2, Box.Top + (Box.Height - this.Height) / 2);
		}
		
		public new void SetStyle(ControlStyles NewStyle, bool Value) {
			base.SetStyle((System.Windows.Forms.ControlStyles)NewStyle, Value);
		}
		
		protected override bool ProcessCmdKey(ref Message msg, System.Windows.Forms.Keys keyData) {
			// When OnBaseCmdKeyPressed returns true, the key is consumed before base processing
			// sees it.
			if (OnBaseCmdKeyPressed(Menus.ShortcutKey.Parse((Keys)keyData))) {
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}
		
		protected virtual bool OnBaseCmdKeyPressed(Menus.ShortcutKey keyData) {
			return false;
		}
		
		protected override void OnMouseMove(MouseEventArgs e) {
			// This override and the other mouse, key and drag overrides do not call base. The
			// form's own MouseMove, KeyDown, DragOver and similar events are therefore not raised,
			// and subclasses react only through the OnBase methods.
			OnBaseMouseMove(new HCMouseEvent(e));
		}
		
		protected virtual void OnBaseMouseMove(HCMouseEvent e) {
		}
		
		protected override void OnMouseDown(MouseEventArgs e) {
			OnBaseMouseDown(new HCMouseEvent(e));
		}
		
		protected virtual void OnBaseMouseDown(HCMouseEvent e) {
		}
		
		protected override void OnMouseUp(MouseEventArgs e) {
			OnBaseMouseUp(new HCMouseEvent(e));
		}
		
		protected virtual void OnBaseMouseUp(HCMouseEvent e) {
		}
		
		protected override void OnMouseWheel(MouseEventArgs e) {
			OnBaseMouseWheel(new HCMouseEvent(e));
		}
		
		protected virtual void OnBaseMouseWheel(HCMouseEvent e) {
		}
		
		public new void Invalidate() {
			// Both Invalidate overloads run the debug render check before invalidating.
			CheckForRendering();
			base.Invalidate();
		}
		
		public void Invalidate(HCRectangle Box) {
			CheckForRendering();
			base.Invalidate(Box.ToWinRectangle());
		}
		
		DateTime MyLastRender = new DateTime();
		string MyLastRenderDetails = "";

		/// <summary>
		/// Runs only on debug machines while Rendering is set. It prints to the console when an
		/// invalidate comes from exactly the same stack trace as the previous one, less than 0.1 s
		/// earlier. Traces passing through set_Rendering, MoviePlayer.Loop or InvokeMethod are
		/// ignored. For example, two calls from one call site 0.05 s apart print the gap and the
		/// trace, while a call 0.2 s later only updates MyLastRender.
		/// </summary>
		void CheckForRendering() {
			if (Tools.IsDebugPC && ((HCForm)(object)this).Rendering) {
				DateTime Now = DateTime.Now;
				if ((Now - MyLastRender).TotalSeconds < 0.1) {
					string NewType = new StackTrace().ToString();
					if (NewType.IndexOf("set_Rendering") == -1
					    && NewType.IndexOf("MoviePlayer.Loop") == -1
					    && NewType.IndexOf("InvokeMethod") == -1
					    && NewType == MyLastRenderDetails) {
						Console.WriteLine("Double Render " + (Now - MyLastRender).TotalSeconds.ToString());
						Console.WriteLine(NewType);
					}
					MyLastRenderDetails = NewType;
				}
				MyLastRender = Now;
			}
		}
		
		public HCPoint PointToClient(HCPoint P) {
			return new HCPoint(base.PointToClient(P.ToWinPoint()));
		}
		
		public HCPoint PointToScreen(HCPoint P) {
			return new HCPoint(base.PointToScreen(P.ToWinPoint()));
		}
		
		public static HCPoint MousePosition {
			get {
				return new HCPoint(Control.MousePosition);
			}
		}
		
		protected override void OnPaint(PaintEventArgs e) {
			// Paint calls with an empty clip are dropped. Because base.OnPaint is not called, the
			// Paint event never fires.
			if (e.ClipRectangle.Width > 0 && e.ClipRectangle.Height > 0) {
				OnBasePaint(new HCEvent(e));
			}
		}
		
		protected virtual void OnBasePaint(HCEvent RE) {
		}
		
		protected override void OnDragEnter(DragEventArgs drgevent) {
			OnBaseDragEnter(new HCDragEvent(drgevent));
		}
		
		protected virtual void OnBaseDragEnter(HCDragEvent drgevent) {
		}
		
		protected override void OnDragOver(DragEventArgs drgevent) {
			// DragEventArgs gives screen coordinates, which ScreenToPoint converts for the scroll
			// control. That control then gets a synthetic left-button drag on every drag-over of
			// this form.
			if (MyDragScroll != null) {
				HCPoint NewPoint = new HCPoint(drgevent.X, drgevent.Y);
				NewPoint = MyDragScroll.ScreenToPoint(NewPoint);
				MyDragScroll.OnMouseDrag(new HCMouseEvent(NewPoint.X, NewPoint.Y, PeldeLia.MouseButtons.Left, 0));
			}
			OnBaseDragOver(new HCDragEvent(drgevent));
		}
		
		protected virtual void OnBaseDragOver(HCDragEvent drgevent) {
		}
		
		protected override void OnDragDrop(DragEventArgs drgevent) {
			OnBaseDragDrop(new HCDragEvent(drgevent));
		}
		
		protected virtual void OnBaseDragDrop(HCDragEvent drgevent) {
		}
		
		protected override void OnKeyDown(KeyEventArgs e) {
			OnBaseKeyDown(new HCKeyEvent(e));
		}
		
		protected virtual void OnBaseKeyDown(HCKeyEvent e) {
		}
		
		protected override void OnKeyUp(KeyEventArgs e) {
			OnBaseKeyUp(new HCKeyEvent(e));
		}
		
		protected virtual void OnBaseKeyUp(HCKeyEvent e) {
		}
		
		protected override void OnKeyPress(KeyPressEventArgs e) {
			// Only the character reaches the subclass. Key codes and modifiers arrive through
			// OnBaseKeyDown.
			OnBaseKeyPress(new HCKeyEvent(e.KeyChar));
		}
		
		protected virtual void OnBaseKeyPress(HCKeyEvent e) {
		}
		
		DialogResult MyResult = DialogResult.Cancel;
		
		/// <summary>
		/// Defaults to Cancel and only stores the value. base.DialogResult, whose setter closes a
		/// modal form and supplies ShowDialog's return value, is never touched, so setting this
		/// neither closes the form nor changes that return value.
		/// </summary>
		public new DialogResult DialogResult {
			get { return MyResult; }
			set { MyResult = value; }
		}
	}
}
