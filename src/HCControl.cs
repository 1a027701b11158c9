/*
 * A lightweight control tree that draws itself inside a host form or host control. HCControl keeps
 * bounds, colours, text, focus and visibility state, and owns an HCControlList that holds both its
 * children and the link to its host. Mouse input enters through HitTest, which recurses into
 * children and dispatches only on the deepest control hit. Drawing flows from OnRender into
 * HCControls, which translates the graphics to each child. Every geometry change goes through
 * CheckResize, which repaints the union of the old and new area and raises the change events. The
 * small event classes at the end carry paint, mouse and key data.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PeldeLia.Menus;

namespace PeldeLia
{
	public class HCControl: IControl
	{
		private bool MySelectable;
		private bool MyFocused;
		private bool MyVisible = true;
		private bool MyEnabled = true;
		private bool MyAllowDrop;
		private bool MyIsDisposed;
		/// <summary>
		/// When true, HCControls clips this control's drawing to its own width and height.
		/// </summary>
		private bool MyClipBounds;
		/// <summary>
		/// When true, a wheel hit test stops at this control instead of searching its children.
		/// </summary>
		private bool MyAllowWheel;
		private bool MyIsSolid;
		/// <summary>
		/// Holds the children and the host references; Host, HostForm and HostControl are all read
		/// through this list.
		/// </summary>
		private HCControlList MyControls;
		private HCRectangle MyBounds;
		private HCColor MyBackColor = HCColors.Transparent;
		private HCColor MyForeColor = HCColors.Transparent;
		private string MyText;
		private HCCursor MyCursor;
		private HCControl MyParent;
		private HCTooltip MyTip;
		/// <summary>
		/// Copied from the new parent in SetParent; it decides whether focus is recorded in
		/// Tools.ActivePopupControl or Tools.ActiveControl.
		/// </summary>
		private bool MyInPopup;
		public event VObjectMouse MouseDown;
		public event VObjectMouse MouseUp;
		public event VObjectMouse MouseDrag;
		public event VObjectMouse MouseWheel;
		public event VObjectDrag DragDrop;
		public event VObjectDrag DragEnter;
		public event VObjectKey KeyDown;
		public event VObject DragLeave;
		public event VObject GotFocus;
		public event VObject LostFocus;
		public event VObject SizeChanged;
		public event VObject LocationChanged;
		public event VObject EnabledChanged;

		/// <summary>
		/// The typed null local selects the list constructor overload that takes an HCForm, so the
		/// list starts with no host form.
		/// </summary>
		public HCControl()
		{
			HCForm P = null;
			MyControls = new HCControlList(P,this);
		}
		/// <summary>
		/// Set by a mouse-down hit and cleared by mouse-up, HitMouseUp and DoDragDrop; while it is
		/// set, mouse moves also raise MouseDrag.
		/// </summary>
		private bool MyGrab;
		/// <summary>
		/// Forwards to the host; without a host it reads false and the setter does nothing.
		/// </summary>
		public bool Rendering
		{
			get
			{
				if(MyControls==null || MyControls.Host==null) return false;
				return MyControls.Host.Rendering;
			}
			set
			{
				if(MyControls!=null && MyControls.Host!=null) MyControls.Host.Rendering = value;
			}
		}
		/// <summary>
		/// Bounds measured from the host form's InnerBounds, e.g. InnerBounds at (4,20) and Bounds
		/// at (10,30) give (6,10); the setter adds the offset back.
		/// </summary>
		public HCRectangle AdjustedBounds
		{
			get
			{
				HCForm P = FindForm();
				if(P==null) return Bounds;
				else return new HCRectangle(Bounds.Left - P.InnerBounds.Left, Bounds.Top-P.InnerBounds.Top, Bounds.Width, Bounds.Height);
			}
			set
			{
				HCForm P = FindForm();
				if(P==null) Bounds = value;
				else Bounds = new HCRectangle(P.InnerBounds.Left + value.Left, P.InnerBounds.Top+value.Top, value.Width, value.Height);
			}
		}
		/// <summary>
		/// The popup flag is inherited only from a non-null parent. The control is removed from
		/// whichever global active slot matches its popup state, then the hook runs last.
		/// </summary>
		public void SetParent(HCForm NewHost, HCControl NewParent)
		{
			MyControls.HostForm = NewHost;
			MyParent = NewParent;
			if(NewParent!=null) MyInPopup = NewParent.InPopup;
			if(InPopup && Tools.ActivePopupControl==this) Tools.ActivePopupControl = null;
			else if(Tools.ActiveControl == this) Tools.ActiveControl = null; 
			OnParentChanged();
		}
		public void SetParent(HCControlHolder NewHost, HCControl NewParent)
		{
			MyControls.HostControl = NewHost;
			MyParent = NewParent;
			if(NewParent!=null) MyInPopup = NewParent.InPopup;
			if(InPopup && Tools.ActivePopupControl==this) Tools.ActivePopupControl = null;
			else if(Tools.ActiveControl == this) Tools.ActiveControl = null; 
			OnParentChanged();
		}
		/// <summary>
		/// MyInPopup is left unchanged, so the active-slot check still uses the popup state from
		/// the previous parent.
		/// </summary>
		public void RemoveParent()
		{
			MyControls.HostControl = null;
			MyControls.HostForm = null;
			MyParent = null;
			if(InPopup && Tools.ActivePopupControl==this) Tools.ActivePopupControl = null;
			else if(Tools.ActiveControl == this) Tools.ActiveControl = null; 
			OnParentChanged();
		}
		public virtual bool InPopup
		{
			get {return MyInPopup;}
		}
		public bool IsSolid
		{
			get {return MyIsSolid;}
			set {MyIsSolid = value;}
		}
		public bool ClipBounds
		{
			get {return MyClipBounds;}
			set {MyClipBounds = value;}
		}
		public bool AllowWheel
		{
			get {return MyAllowWheel;}
			set {MyAllowWheel = value;}
		}
		protected virtual void OnParentChanged()
		{
		}
		public HCControl Parent
		{
			get {return MyParent;}
		}
		public bool IsDisposed
		{
			get {return MyIsDisposed;}
		}
		public HCTooltip Tip
		{
			get {return MyTip;}
			set {MyTip = value;}
		}
		public bool AllowDrop
		{
			get {return MyAllowDrop;}
			set {MyAllowDrop = value;}
		}
		public virtual void OnDragEnter(HCDragEvent drgevent)
		{
			if(DragEnter!=null) DragEnter(this,drgevent);
		}
		/// <summary>
		/// Default does nothing and raises no event.
		/// </summary>
		public virtual void OnDragOver(HCDragEvent drgevent)
		{
		}
		public virtual void OnDragLeave()
		{
			if(DragLeave!=null) DragLeave(this);
		}
		public virtual void OnDragDrop(HCDragEvent drgevent)
		{
			if(DragDrop!=null) DragDrop(this,drgevent);
		}
		/// <summary>
		/// Clears the grab first, so moves after the drag don't raise MouseDrag; without a host
		/// form no drag starts.
		/// </summary>
		public void DoDragDrop(object Drag, DragDropEffects Effect)
		{
			MyGrab = false;
			if(Controls.HostForm!=null)
				Controls.HostForm.DoDragDrop(Drag,Effect);
		}
		public void DoDragDrop(object Drag, DragDropEffects Effect, HCControl DragScroll)
		{
			MyGrab = false;
			if(Controls.HostForm!=null)
				Controls.HostForm.DoDragDrop(Drag,Effect,DragScroll);
		}
		public bool SelectAnyControl()
		{
			return MyControls.SelectAnyControl();
		}
		public bool Contains(HCControl Control)
		{
			return MyControls.Contains(Control);
		}
		public bool ContainsFocus()
		{
			if(Focused) return true;
			return MyControls.ContainsFocus();
		}

		/// <summary>
		/// Returns only this control's own host form and does not walk up through parents.
		/// </summary>
		protected HCForm FindForm()
		{
			if(MyControls.HostForm!=null) return MyControls.HostForm;
			else return null;
		}

		protected HCGraphics CreateGraphics()
		{
			if(MyControls.Host!=null) return MyControls.Host.CreateGraphics();
			return null;
		}

		/// <summary>
		/// The flag makes repeated calls do nothing; children are disposed through the list, and
		/// event subscriptions are kept.
		/// </summary>
		public virtual void Dispose()
		{
			if(!MyIsDisposed)
			{
				MyIsDisposed = true;
				Controls.Dispose();
				MyParent = null;
			}
		}

		/// <summary>
		/// False when there is no list or no host, so callers then run directly.
		/// </summary>
		public bool InvokeRequired
		{
			get {return Controls!=null && Controls.Host!=null && Controls.Host.InvokeRequired;}
		}
		/// <summary>
		/// Needs a host; unlike InvokeRequired, this does not check for null.
		/// </summary>
		public void Invoke(Delegate Del)
		{
			Controls.Host.Invoke(Del);
		}
		public void Invoke(Delegate Del, object Param)
		{
			Controls.Host.Invoke(Del,new object[]{Param});
		}
		/// <summary>
		/// Inverse of PointToScreen: subtracts the screen position of the local origin, e.g. origin
		/// at (100,50) maps screen (130,70) to (30,20).
		/// </summary>
		public HCPoint ScreenToPoint(HCPoint P)
		{
			HCPoint Zero = new HCPoint();
			Zero = PointToScreen(Zero);
			return new HCPoint(P.X-Zero.X,P.Y-Zero.Y);
		}
		/// <summary>
		/// Adds Left and Top of this control and of every ancestor, e.g. (1,1) in a control at
		/// (5,5) inside a root at (10,20) gives (16,26).
		/// </summary>
		public HCPoint PointToHost(HCPoint P)
		{
			HCControl C = this;
			do
			{
				P.X+=C.Left; P.Y+=C.Top;
				C = C.Parent;
			}while(C!=null);
			return P;
		}
		/// <summary>
		/// On an exception the error is logged and P is returned, which may already be
		/// host-relative if the failure came after PointToHost.
		/// </summary>
		public HCPoint PointToScreen(HCPoint P)
		{
			try
			{
				P = PointToHost(P);
				if(Controls==null || Controls.Host==null) return P;
				return Controls.Host.PointToScreen(P);
			}
			catch(Exception E)
			{
				Tools.TrackError("PointToScreen " + E);
				return P;
			}
		}
		/// <summary>
		/// Only the location is converted and the size is kept; unlike PointToScreen, there is no
		/// exception handling here.
		/// </summary>
		public HCRectangle RectangleToScreen(HCRectangle R)
		{
			HCPoint P = PointToHost(R.Location);
			if(Controls==null || Controls.Host==null) return new HCRectangle(P, R.Size);
			return new HCRectangle(Controls.Host.PointToScreen(P), R.Size);
		}
		/// <summary>
		/// The last bounds seen by CheckResize, used as the baseline for change detection and for
		/// the repaint area.
		/// </summary>
		private HCRectangle OldBounds;
		public HCColor BackColor
		{
			get {return MyBackColor;}
			set {MyBackColor = value;}
		}
		public HCColor ForeColor
		{
			get {return MyForeColor;}
			set {MyForeColor = value;}
		}
		public HCCursor Cursor
		{
			get {return MyCursor;}
			set {MyCursor = value;}
		}
		public virtual string Text
		{
			get {return MyText;}
			// Invalidates even when the text is unchanged.
			set {MyText = value; Invalidate();}
		}
		public HCRectangle Bounds
		{
			get {return MyBounds;}
			set
			{
				// The whole rectangle is compared, so OnResize runs even when only the location
				// changed.
				if(MyBounds!=value)
				{
					MyBounds = value;
					OnResize();
					CheckResize();
				}
			}
		}
		/// <summary>
		/// The union of the old and new bounds is shifted into this control's new local
		/// coordinates. For example, old (0,0,10,10) and new (5,0,10,10) give a union of
		/// (0,0,15,10), repainted as (-5,0,15,10). OldBounds is updated before the repaint and the
		/// events, so handlers that move the control again start from a fresh baseline.
		/// LocationChanged fires before SizeChanged.
		/// </summary>
		private void CheckResize()
		{
			if(OldBounds!=MyBounds)
			{
				bool SizeChanged = false;
				bool LocationChanged = false;
				if(OldBounds.Size != MyBounds.Size) SizeChanged = true;
				if(OldBounds.Location != MyBounds.Location) LocationChanged = true;
				HCRectangle R = HCRectangle.Union(OldBounds,MyBounds);
				R.X-=MyBounds.Left;
				R.Y-=MyBounds.Top;
					
				OldBounds = MyBounds;
				Invalidate(R);
				if(LocationChanged && this.LocationChanged!=null) this.LocationChanged(this);
				if(SizeChanged && this.SizeChanged!=null) this.SizeChanged(this);
			}
		}
		/// <summary>
		/// Position-only setters skip OnResize and go straight to CheckResize.
		/// </summary>
		public int Left
		{
			get {return MyBounds.X;}
			set
			{
				if(MyBounds.X!=value)
				{
					MyBounds.X = value;
					CheckResize();
				}
			}
		}
		public int Top
		{
			get {return MyBounds.Y;}
			set
			{
				if(MyBounds.Y!=value)
				{
					MyBounds.Y = value;
					CheckResize();
				}
			}
		}
		/// <summary>
		/// Size setters call OnResize before CheckResize, so overrides see the new size before
		/// repainting and events happen.
		/// </summary>
		public int Width
		{
			get {return MyBounds.Width;}
			set
			{
				if(MyBounds.Width!=value)
				{
					MyBounds.Width = value;
					OnResize();
					CheckResize();
				}
			}
		}
		public int Height
		{
			get {return MyBounds.Height;}
			set
			{
				if(MyBounds.Height!=value)
				{
					MyBounds.Height = value;
					OnResize();
					CheckResize();
				}
			}
		}
		public int Right
		{
			get {return MyBounds.Right;}
		}
		public int Bottom
		{
			get {return MyBounds.Bottom;}
		}
		public HCSize Size
		{
			get {return MyBounds.Size;}
			set
			{
				if(MyBounds.Size!=value)
				{
					MyBounds.Size = value;
					OnResize();
					CheckResize();
				}
			}
		}
		public HCPoint Location
		{
			get {return MyBounds.Location;}
			set
			{
				if(MyBounds.Location!=value)
				{
					MyBounds.Location = value;
					CheckResize();
				}
			}
		}
		/// <summary>
		/// Acts only on a selectable, enabled, visible control that isn't already focused. Host
		/// rendering is switched off while GotFocus and OnGotFocus run, then switched back on. The
		/// previous active control is not blurred here.
		/// </summary>
		public virtual void Focus()
		{
			if(Selectable && Enabled && Visible && !Focused)
			{
				if(Controls.Host!=null) Rendering = false;
				MyFocused = true;
				if(InPopup) Tools.ActivePopupControl = this;
				else Tools.ActiveControl = this;
				if(GotFocus!=null) GotFocus(this);
				OnGotFocus();
				if(Controls.Host!=null) Rendering = true;
			}
		}
		/// <summary>
		/// Clears the focus flag but leaves the Tools active slots untouched.
		/// </summary>
		public void Blur()
		{
			if(Focused)
			{
				MyFocused = false;
				if(LostFocus!=null) LostFocus(this);
				OnLostFocus();
			}
		}
		/// <summary>
		/// Raises LostFocus without changing Focused and without calling OnLostFocus.
		/// </summary>
		public void RunBlur()
		{
			if(LostFocus!=null) LostFocus(this);
		}
		protected virtual void OnVisibleChanged(EventArgs e)
		{
		}
		public virtual void OnKeyUp(HCKeyEvent e)
		{
		}
		public virtual void OnKeyDown(HCKeyEvent e)
		{
			if(KeyDown!=null) KeyDown(this,e);
		}
		public virtual bool ProcessCmdKey(PeldeLia.Menus.ShortcutKey keyData)
		{
			return false;
		}
		public virtual void OnKeyPress(HCKeyEvent e)
		{
		}
		/// <summary>
		/// The event coordinates are in the parent's space, and both edges are inclusive. On a hit
		/// they are made local, e.g. a child at (10,20) turns (15,25) into (5,5). Children are
		/// tried in list order and the first hit wins. Handlers run only when this control is the
		/// final target. For drag-drop tests no handler runs: this control is returned when
		/// AllowDrop is set, otherwise null, and a null makes the parent keep searching and then
		/// fall back to itself. A disabled or invisible control, or a miss, returns null.
		/// </summary>
		public HCControl HitTest(HitTests Test, HCMouseEvent e)
		{
			HCControl OldController = null;
			if(Enabled && Visible &&
				(e.X >= Left && e.X <= Left + Width) &&
				(e.Y >= Top && e.Y <= Top + Height))
			{
				e = new HCMouseEvent(e.X - Left, e.Y - Top, e.Button,e.Delta,e.DragDrop);
				OldController = this;
				HCControl NewC = null;
				if(AllowWheel && Test==HitTests.MouseWheel) OldController = this;
				else
				{
					for(int i = 0; i < MyControls.Count; i++)
					{
						NewC = MyControls[i].HitTest(Test,e);
						if(NewC!=null) {OldController = NewC; break;}
					}
				}
				if(OldController == this)
				{
					if(!e.DragDrop)
					{
						switch(Test)
						{
							case HitTests.MouseDown:
								MyGrab = true;
								OnMouseDown(e); break;
							case HitTests.MouseUp:
								MyGrab = false;
								OnMouseUp(e); break;
							case HitTests.MouseMove:
								if(MyGrab) OnMouseDrag(e);
								OnMouseMove(e); break;
							case HitTests.MouseWheel:
								OnMouseWheel(e); break;
						}
					}
					else if(AllowDrop) return OldController;
					else return null;
				}
			}
			return OldController;
		}
		public virtual void OnMouseWheel(HCMouseEvent e)
		{
			if(MouseWheel!=null) MouseWheel(this,e);
		}
		/// <summary>
		/// Runs the same handlers as the MouseMove hit branch, but without any hit testing.
		/// </summary>
		public void HitMouseMove(HCMouseEvent e)
		{
			if(MyGrab) OnMouseDrag(e);
			OnMouseMove(e);
		}
		public virtual void OnMouseDrag(HCMouseEvent e)
		{
			if(MouseDrag!=null) MouseDrag(this,e);
		}
		public virtual void OnMouseMove(HCMouseEvent e)
		{
		}
		public virtual void OnMouseDown(HCMouseEvent e)
		{
			if(MouseDown!=null) MouseDown(this,e);
		}
		public void HitMouseUp(HCMouseEvent e)
		{
			MyGrab = false;
			OnMouseUp(e);
		}
		public virtual void OnMouseUp(HCMouseEvent e)
		{
			if(MouseUp!=null) MouseUp(this,e);
		}
		/// <summary>
		/// Returns false by default, which reports the double click as not handled.
		/// </summary>
		public virtual bool OnDoubleClick()
		{
			return false;
		}
		public virtual void OnMouseEnter()
		{
		}
		public virtual void OnMouseLeave()
		{
		}
		protected virtual void OnResize()
		{
		}
		protected virtual void OnGotFocus()
		{
		}
		protected virtual void OnLostFocus()
		{
		}
		public virtual void Refresh()
		{
		}
		public virtual void OnRender(HCEvent e)
		{
			HCControls(e);
		}
		/// <summary>
		/// Children are drawn in list order, so later ones paint over earlier ones, while HitTest
		/// gives earlier ones priority. Children that are empty, hidden or outside the clip are
		/// skipped.
		/// </summary>
		protected void HCControls(HCEvent e)
		{
			HCRectangle R;
			HCControl C;
			for(int i = 0; i<MyControls.Count;i++)
			{
				C = MyControls[i];
				R = C.Bounds;
				if(R.Width>0 && R.Height > 0 && C.Visible)
					if(e.Clip.IntersectsWith(R))
					{
						// Saving and restoring the state keeps each child's translation and clip
						// from leaking into its siblings.
						e.Graphics.SaveState();
						e.Graphics.TranslateTransform(C.Left,C.Top);
						// This rectangle works out to (0,0,Width,Height) in the translated child
						// space.
						if(C.ClipBounds) e.Graphics.ClipRectangle(new HCRectangle(C.Bounds.Left-C.Left,
							C.Bounds.Top - C.Top,C.Bounds.Width,C.Bounds.Height),GraphicsClipTypes.Intersect);
						C.OnRender(e);
						e.Graphics.RestoreState();
					}
			}
		}
		/// <summary>
		/// Queues the whole control, preferring the host form over the host control; a hidden or
		/// zero-sized control queues nothing.
		/// </summary>
		public void Invalidate()
		{
			if(Visible && MyBounds.Width > 0 && MyBounds.Height > 0)
			{	
				if(MyControls.HostForm!=null)
					MyControls.HostForm.AddInvalidate(this);
				else if(MyControls.HostControl!=null)
					MyControls.HostControl.AddInvalidate(this);
			}
		}
		/// <summary>
		/// The rectangle is in this control's local coordinates, and only its size is checked, not
		/// the control's.
		/// </summary>
		public void Invalidate(HCRectangle NewBox)
		{
			if(Visible && NewBox.Width > 0 && NewBox.Height > 0)
			{	
				if(MyControls.HostForm!=null)
					MyControls.HostForm.AddInvalidate(this,NewBox);
				else if(MyControls.HostControl!=null)
					MyControls.HostControl.AddInvalidate(this,NewBox);
			}
		}
		public HCControlList Controls
		{
			get {return MyControls;}
			set {MyControls = value;}
		}
		public bool Focused
		{
			get {return MyFocused;}
		}
		public bool Selectable
		{
			get {return MySelectable;}
			set {MySelectable = value;}
		}
		public bool Visible
		{
			get {return MyVisible;}
			// When hiding, the first call repaints the old area while the control is still
			// visible; the second does nothing. When showing, only the second call repaints.
			set {if(MyVisible!=value) {if(MyVisible) Invalidate(); MyVisible = value; Invalidate();}}
		}
		public bool Enabled
		{
			get {return MyEnabled;}
			set
			{
				if(MyEnabled!=value)
				{
					MyEnabled = value;
					// Disabling the active or active popup control blurs it instead of repainting
					// it.
					if(!Enabled && (this==Tools.ActiveControl || this == Tools.ActivePopupControl)) Blur();
					else Invalidate();
					OnEnabledChanged();
				}
			}
		}
		protected virtual void OnEnabledChanged()
		{
			if(EnabledChanged!=null) EnabledChanged(this);
		}
	}
	/// <summary>
	/// Carries two flags only; nothing in this class reads them.
	/// </summary>
	public class HCCancelEvent
	{
		public bool Cancel;
		public bool Destroy;
	}
	public class HCEvent
	{
		/// <summary>
		/// Recomputed from the graphics' current clip on every read and truncated to ints, so it
		/// follows translations. OriginalClip stays fixed.
		/// </summary>
		public HCRectangle Clip
		{
			get
			{
				HCRectangleD R = Graphics.ClipBounds;
				return new HCRectangle((int)R.Left,(int)R.Top,(int)R.Width,(int)R.Height);
			}
		}
		public HCRectangle OriginalClip;
		public HCGraphics Graphics;
		public HCEvent(HCGraphics NewGraphics, HCRectangle NewClip) 
		{
			OriginalClip = NewClip;
			Graphics = NewGraphics;
		}
		internal HCEvent(PaintEventArgs e) : this(new HCGraphics(e.Graphics), new HCRectangle(e.ClipRectangle)) {}
	}
	public class HCMouseEvent
	{
		public MouseButtons Button;
		public int X;
		public int Y;
		public int Delta;
		public bool DragDrop;
		public HCMouseEvent(int NewX, int NewY, MouseButtons NewButton, int NewDelta)
		{
			X = NewX;
			Y = NewY;
			Delta = NewDelta;
			Button = NewButton;
		}
		public HCMouseEvent(int NewX, int NewY, MouseButtons NewButton, int NewDelta, bool NewDragDrop)
		{
			X = NewX;
			Y = NewY;
			Delta = NewDelta;
			Button = NewButton;
			DragDrop = NewDragDrop;
		}
		/// <summary>
		/// DragDrop stays false for events built from WinForms mouse data.
		/// </summary>
		internal HCMouseEvent(MouseEventArgs e) : this(e.X, e.Y, (MouseButtons)e.Button, e.Delta) {}
		public HCPoint Location {get {return new HCPoint(X,Y);}}
	}
	public class HCKeyEvent
	{
		public char KeyChar;
		public ShortcutKey Key;
		public HCKeyEvent(char NewKeyChar, ShortcutKey NewKey)
		{
			// Two codes are mapped to backspace and carriage return; every other character is kept
			// as given.
			switch(((int)NewKeyChar))
			{
				case 0xFF08: NewKeyChar = '\b'; break;
				case 0xFF0D: NewKeyChar = '\r'; break;
			}
			KeyChar = NewKeyChar;
			Key = NewKey;
		}
		public HCKeyEvent(ShortcutKey NewKey)
		{
			KeyChar = '\0';
			Key = NewKey;
		}
		/// <summary>
		/// Key events from WinForms carry no character, so KeyChar is '\0'.
		/// </summary>
		internal HCKeyEvent(KeyEventArgs e) : this(ShortcutKey.Parse((Keys)e.KeyCode)) {}
		public HCKeyEvent(char NewKeyChar)
		{
			KeyChar = NewKeyChar;
			// A character-only event gets a default ShortcutKey.
			Key = new ShortcutKey();
		}
	}
}
