/*
 * Hosts a tree of lightweight HC controls, a stack of popups and one tooltip on a single Windows
 * Forms surface, and routes mouse, keyboard, focus and paint to them. Mouse events first hit-test
 * the popups from the last shown down, then the top-level controls in list order. The hit control
 * is remembered for later moves, releases and leaves. Keyboard input goes to the active control,
 * or to the active popup control while any popup is open. Invalidation is batched by a nesting
 * counter: while Rendering is false, requested rectangles collect in MyWaiting and are invalidated
 * together when the counter returns to zero.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PeldeLia.Menus;
namespace PeldeLia {
	public class HCControlHolder:BaseControl,IControlHost {
		public HCControlHolder() {
			VDeclareStyles();
			MyControls=new HCControlList(this,null);
			// These are static events, so they keep this instance reachable until Dispose
			// unsubscribes them.
			DrarevexSettings.OnStartRender+=OnStartRender;
			DrarevexSettings.OnEndRender+=OnEndRender;
		}
		/// <summary>
		/// The global render start suspends invalidation and the render end resumes it, so repaints
		/// requested in between are queued and issued once.
		/// </summary>
		private void OnStartRender() {
			Rendering=false;
		}
		private void OnEndRender() {
			Rendering=true;
		}
		void VDeclareStyles() {
			// With Opaque and AllPaintingInWmPaint set, the background is not erased first, so
			// OnBasePaint must paint every pixel of the clip itself.
			SetStyle(ControlStyles.AllPaintingInWmPaint,true);
			SetStyle(ControlStyles.Opaque,true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer,true);
			SetStyle(ControlStyles.UserPaint,true);
			SetStyle(ControlStyles.Selectable,true);
		}
		private HCControlList MyControls;
		private HCControl MyLastMouseHit;
		private List<HCPopup> MyPopups=new List<HCPopup>();
		private HCControl MyHiddenActive;
		HCControl MyLastKeyDown;
		HCSafeTimer MyTipTimer;
		/// <summary>
		/// Counts nested Rendering=false calls; zero means invalidations go straight to the window.
		/// </summary>
		int MyRendering;
		ExpandableRectangle MyWaiting=new ExpandableRectangle();
		public bool AllowArrowTabbing {
			get {return MyAllowArrowTabbing;}
			set {MyAllowArrowTabbing=value;}
		}
		public bool AllowTabbing {
			get {return MyAllowTabbing;}
			set {MyAllowTabbing=value;}
		}
		public bool Rendering {
			get {return MyRendering==0;}
			// Calls must come in pairs, each false adding one and each true removing one, so
			// nested suspend/resume blocks compose. For example, SetTip inside OnBaseMouseMove
			// raises the count from 1 to 2 and back to 1, and only the outer Rendering=true,
			// reaching 0, flushes MyWaiting.
			set {
				if(value) {
					MyRendering--;
				} else {
					MyRendering++;
				}
				if(MyRendering==0&&!MyWaiting.IsEmpty) {
					Invalidate(MyWaiting.GetBounds());
					MyWaiting.Clear();
				}
			}
		}
		public HCControl HiddenActive {get {return MyHiddenActive;} set {MyHiddenActive=value;}}
		HCTooltip MyTip;
		private bool MyAllowTabbing=true;
		/// <summary>
		/// Remembers and blurs the active control so OnGotFocus can restore it; the Rendering pair
		/// coalesces the repaints caused by hiding popups and blurring.
		/// </summary>
		protected override void OnLostFocus(System.EventArgs e) {
			Rendering=false;
			HidePopups();
			HiddenActive=Tools.ActiveControl;
			if(Tools.ActiveControl!=null) Tools.ActiveControl.Blur();
			if(MyLastMouseHit!=null) MyLastMouseHit.OnMouseLeave();
			Cursor=HCCursor.Arrow;
			Rendering=true;
			base.OnLostFocus(e);
		}
		protected override void OnGotFocus(System.EventArgs e) {
			Rendering=false;
			HidePopups();
			if(HiddenActive!=null) HiddenActive.Focus();
			else Controls.SelectAnyControl();
			Rendering=true;
			base.OnGotFocus(e);
		}
		public HCControlList Controls {
			get {return MyControls;}
		}
		protected override void OnDoubleClick(System.EventArgs e) {
			if(MyLastMouseHit!=null) MyLastMouseHit.OnDoubleClick();
		}
		protected override void OnBaseMouseDown(HCMouseEvent e) {
			SetTip(null,0,0);
			MouseDownEvent(e);
			// While grabbed, every following move goes to the control hit on mouse down until
			// mouse up, even after the pointer leaves it.
			MyGrabbed=true;
			LastGrab=new HCPoint(e.X,e.Y);
		}
		protected override void OnBaseMouseUp(HCMouseEvent e) {
			SetTip(null,0,0);
			MouseUpEvent(e);
			MyGrabbed=false;
		}
		protected override void OnMouseLeave(System.EventArgs e) {
			SetTip(null,0,0);
			if(MyLastMouseHit!=null) {
				MyLastMouseHit.OnMouseLeave();
				MyLastMouseHit=null;
			}
		}
		bool MyGrabbed;
		HCPoint LastGrab;
		/// <summary>
		/// Resolves the control under the pointer, then updates the enter/leave notifications, the
		/// cursor and the tooltip timer.
		/// </summary>
		protected override void OnBaseMouseMove(HCMouseEvent e) {
			HCControl mHit=null;
			if(MyGrabbed) {
				mHit=MyLastMouseHit;
				if(MyLastMouseHit!=null) {
					// Converts host coordinates into the grabbed control's own coordinates: with
					// the control's origin at host (30,10), a pointer at (50,40) arrives as
					// (20,30).
					HCPoint LocalP=MyLastMouseHit.PointToHost(new HCPoint(0,0));
					HCPoint Grab=new HCPoint(e.X-LocalP.X,e.Y-LocalP.Y);
					MyLastMouseHit.HitMouseMove(new HCMouseEvent(Grab.X,Grab.Y,e.Button,e.Delta));
				}
			} else {
				bool MyContinue=false;
				// Popups are tested from the last shown down, the reverse of their paint order, so
				// the topmost one wins; controls are tested only when no popup claims the point.
				for(int i=MyPopups.Count-1; i>=0; i--) {
					mHit=MyPopups[i].HitTest(HitTests.MouseMove,e);
					if(mHit!=null) {
						MyContinue=true;
						break;
					}
				}
				if(!MyContinue) {
					if(MyControls!=null) {
						for(int i=0; i<MyControls.Count; i++) {
							mHit=MyControls[i].HitTest(HitTests.MouseMove,e);
							if(mHit!=null) break;
						}
					}
				}
			}
			Rendering=false;
			if(MyLastMouseHit!=mHit) {
				if(MyLastMouseHit!=null) MyLastMouseHit.OnMouseLeave();
				MyLastMouseHit=mHit;
				if(MyLastMouseHit!=null) {
					Cursor=MyLastMouseHit.Cursor;
					MyLastMouseHit.OnMouseEnter();
				} else {
					Cursor=DefaultCursor;
				}
				// A control with a tip starts a 300 ms timer instead of showing the tip at once;
				// moving onto a control without a tip hides any visible tip.
				if(MyLastMouseHit==null||MyLastMouseHit.Tip==null) {
					SetTip(null,0,0);
				} else {
					if(MyTipTimer==null&&!IsDisposed) {
						MyTipTimer=new HCSafeTimer(new VObject(OnTimerTick),300,300);
					}
				}
			} else {
				// Each move over the same control pushes the timer back another 300 ms, so the tip
				// appears only once the pointer rests; if Change throws, the timer is dropped.
				if(MyTipTimer!=null) {
					try {
						MyTipTimer.Change(300,300);
					} catch {MyTipTimer=null;}
				}
				if(MyLastMouseHit!=null) {
					Cursor=MyLastMouseHit.Cursor;
				} else {
					Cursor=DefaultCursor;
				}
			}
			Rendering=true;
		}
		public HCCursor DefaultCursor {
			get {return MyDefaultCursor;}
			set {
				if(MyDefaultCursor!=value) {
					MyDefaultCursor=value;
				}
			}
		}
		HCCursor MyDefaultCursor;
		protected override void OnBaseMouseWheel(HCMouseEvent re) {
			Rendering=false;
			bool MyContinue=false;
			// While popups are open, an active control that accepts the wheel receives it wherever
			// the pointer is; otherwise the wheel goes to whatever the hit test finds.
			if(MyPopups.Count>0&&GetActiveControl().AllowWheel) {
				GetActiveControl().OnMouseWheel(re);
				MyContinue=true;
			} else {
				for(int i=MyPopups.Count-1; i>=0; i--) {
					if(MyPopups[i].HitTest(HitTests.MouseWheel,re)!=null) {
						MyContinue=true;
						break;
					}
				}
				if(!MyContinue) {
					for(int i=0; i<MyControls.Count; i++) {
						if(MyControls[i].HitTest(HitTests.MouseWheel,re)!=null) break;
					}
				}
			}
			Rendering=true;
		}
		protected override void Dispose(bool disposing) {
			DrarevexSettings.OnStartRender-=OnStartRender;
			DrarevexSettings.OnEndRender-=OnEndRender;
			if(MyTipTimer!=null) {
				MyTipTimer.Dispose();
				MyTipTimer=null;
			}
			// MyControls is null after disposal, which is why the handlers check it before use.
			if(MyControls!=null) {
				MyControls.Dispose(); MyControls=null;
			}
			base.Dispose(disposing);
		}
		~HCControlHolder() {
			if(MyTipTimer!=null) {
				MyTipTimer.Dispose();
				MyTipTimer=null;
			}
		}
		/// <summary>
		/// The timer fires once, because it is disposed on its first tick. No tip is shown while
		/// popups are open or while the host is hidden, unfocused or disposed. The callback is
		/// marshalled to the UI thread when it runs on another thread.
		/// </summary>
		private void OnTimerTick(object State) {
			if(MyTipTimer!=null) {
				MyTipTimer.Dispose();
				MyTipTimer=null;
			}
			if(MyPopups.Count==0) {
				SystemInformation.DoEvents();
				if(!IsDisposed&&Visible&&Focused) {
					if(InvokeRequired) {
						try {Invoke(new VEmpty(TSOnTimerTick));} catch {}
					} else TSOnTimerTick();
				}
			}
		}
		private void TSOnTimerTick() {
			// Checks the hover target again, because it may have changed or lost its tip between
			// the tick and this call.
			if(MyLastMouseHit!=null&&MyLastMouseHit.Tip!=null) {
				HCPoint MP=HCBaseForm.MousePosition;
				MP=PointToClient(MP);
				SetTip(MyLastMouseHit.Tip,MP.X,MP.Y);
			}
		}
		public void ShowTip(PeldeLia.Languages.LangText Text) {
			HCTooltip HP=new HCTooltip(Text);
			HCPoint MP=HCBaseForm.MousePosition;
			MP=PointToClient(MP);
			SetTip(HP,MP.X,MP.Y);
		}
		private HCPoint PointToClient(HCPoint P) {
			return P;
		}
		public void HideTip() {
			if(MyTip!=null) {
				SetTip(null,0,0);
			}
		}
		public void ResetTip() {
			if(MyTip!=null) {
				SetTip(null,0,0);
			}
			MyLastMouseHit=null;
		}
		/// <summary>
		/// Replacing the tip invalidates both the old tip's area and the new one's; passing null
		/// only hides the tip. The new tip is measured first so that its Bounds size is known
		/// before it is placed.
		/// </summary>
		private void SetTip(HCTooltip value,int X,int Y) {
			if(MyTip!=value) {
				Rendering=false;
				if(MyTip!=null) {
					HCRectangle MyBounds=MyTip.Bounds;
					MyTip=null;
					AddInvalidate(MyBounds);
				}
				MyTip=value;
				if(MyTip!=null) {
					HCGraphics MyGraphics=CreateGraphics();
					MyTip.Measure(MyGraphics);
					MyGraphics.Dispose();
					// Places the tip 12 px left of and 24 px below the point, then pulls it back
					// inside the client area with a 10 px margin. For example, with a client width
					// of 400, a tip 100 wide and X at 350, left 338 gives a right edge of 438, so
					// left becomes 400-100-10=290. The left and top checks run last, so a tip
					// larger than the client sits at the left or top margin.
					MyTip.Location=new HCPoint(X-12,Y+24);
					if(MyTip.Bounds.Right>ClientSize.Width) {
						MyTip.Location=new HCPoint(ClientSize.Width-MyTip.Bounds.Width-10,MyTip.Location.Y);
					}
					if(MyTip.Bounds.Bottom>ClientSize.Height) {
						MyTip.Location=new HCPoint(MyTip.Location.X,ClientSize.Height-MyTip.Bounds.Height-10);
					}
					if(MyTip.Bounds.Left<0) {MyTip.Location=new HCPoint(10,MyTip.Location.Y);}
					if(MyTip.Bounds.Top<0) {MyTip.Location=new HCPoint(MyTip.Location.X,10);}
					AddInvalidate(MyTip.Bounds);
				}
				Rendering=true;
			}
		}
		/// <summary>
		/// A hit in any popup takes priority; a click that lands in no popup closes all popups
		/// before the top-level controls are tested.
		/// </summary>
		void MouseDownEvent(HCMouseEvent e) {
			bool MyContinue=false;
			int NumPopups=MyPopups.Count;
			if(MyPopups.Count>0) {
				for(int i=MyPopups.Count-1; i>=0; i--) {
					MyLastMouseHit=MyPopups[i].HitTest(HitTests.MouseDown,e);
					if(MyLastMouseHit!=null) {
						MyContinue=true;
						break;
					}
				}
			}
			if(!MyContinue&&MyControls!=null) {
				HidePopups();
				for(int i=0; i<MyControls.Count; i++) {
					MyLastMouseHit=MyControls[i].HitTest(HitTests.MouseDown,e);
					if(MyLastMouseHit!=null) break;
				}
			}
			// When the hit opened or closed no popup (the count is unchanged) and it landed inside
			// a popup below the top one, every popup stacked above that one is closed.
			if(MyPopups.Count>0) {
				if(NumPopups==MyPopups.Count) {
					HCPopup Pop=FindPopup(MyLastMouseHit);
					if(Pop!=null) {
						if(MyPopups[MyPopups.Count-1]!=Pop) {
							Rendering=false;
							HCPopup p;
							for(int i=MyPopups.Count-1; i>=0; i--) {
								p=MyPopups[i];
								if(p==Pop) break;
								MyPopups.RemoveAt(i);
								AddInvalidate(p.Bounds);
							}
							Rendering=true;
						}
					}
				}
			}
		}
		/// <summary>
		/// Walks up the Parent links from the control itself and returns the first HCPopup, or null
		/// when the control is not inside a popup.
		/// </summary>
		HCPopup FindPopup(HCControl NewControl) {
			HCControl MyCurrent=NewControl;
			while(MyCurrent!=null) {
				if(MyCurrent is HCPopup) return (HCPopup)MyCurrent;
				MyCurrent=MyCurrent.Parent;
			}
			return null;
		}
		/// <summary>
		/// Delivers the release in the hit control's coordinates, then sends a leave when the
		/// control has become hidden or disabled or the pointer lies outside its 0,0,Width,Height
		/// area.
		/// </summary>
		void MouseUpEvent(HCMouseEvent e) {
			if(MyLastMouseHit!=null) {
				HCPoint LocalP=MyLastMouseHit.PointToHost(new HCPoint(0,0));
				HCPoint LocalP2=new HCPoint(e.X-LocalP.X,e.Y-LocalP.Y);
				MyLastMouseHit.HitMouseUp(new HCMouseEvent(LocalP2.X,LocalP2.Y,e.Button,e.Delta));
				// Checked again because MyLastMouseHit can change during HitMouseUp, for example
				// through ResetTip.
				if(MyLastMouseHit!=null) {
					if(!MyLastMouseHit.Visible||!MyLastMouseHit.Enabled||!new HCRectangle(0,0,MyLastMouseHit.Bounds.Width,MyLastMouseHit.Bounds.Height).Contains(LocalP2)) MyLastMouseHit.OnMouseLeave();
				}
			}
		}
		/// <summary>
		/// Paints the top-level controls in list order and skips hidden, zero-size or out-of-clip
		/// ones. Each control draws in its own coordinates, and the saved graphics state is
		/// restored so the translation and clip don't carry over to the next control.
		/// </summary>
		protected void HCControls(HCEvent e) {
			if(MyControls!=null) {
				HCControl MyControl;
				for(int i=0; i<MyControls.Count; i++) {
					MyControl=MyControls[i];
					if(MyControl.Visible) {
						if(e.Clip.IntersectsWith(MyControl.Bounds)&&MyControl.Bounds.Width>0&&MyControl.Bounds.Height>0) {
							e.Graphics.SaveState();
							e.Graphics.TranslateTransform(MyControl.Left,MyControl.Top);
							if(MyControl.ClipBounds) {
								// Bounds may differ from Left/Top, so the clip is Bounds expressed
								// relative to the control's origin.
								e.Graphics.ClipRectangle(new HCRectangle(MyControl.Bounds.Left-MyControl.Left,MyControl.Bounds.Top-MyControl.Top,MyControl.Bounds.Width,MyControl.Bounds.Height),GraphicsClipTypes.Intersect);
							}
							MyControl.OnRender(e);
							e.Graphics.RestoreState();
						}
					}
				}
			}
		}
		/// <summary>
		/// Drawn in list order so that later popups cover earlier ones, matching the reverse-order
		/// hit tests.
		/// </summary>
		protected void RenderPopups(HCEvent e) {
			for(int i=0; i<MyPopups.Count; i++) {
				if(e.Clip.IntersectsWith(MyPopups[i].Bounds)&&MyPopups[i].Bounds.Width>0&&MyPopups[i].Bounds.Height>0) {
					e.Graphics.SaveState();
					e.Graphics.TranslateTransform(MyPopups[i].Left,MyPopups[i].Top);
					MyPopups[i].OnRender(e);
					e.Graphics.RestoreState();
				}
			}
		}
		protected HCControl GetActiveControl() {
			// While any popup is open, keyboard input targets the popup's active control instead
			// of the main one.
			if(MyPopups.Count>0) return Tools.ActivePopupControl;
			return Tools.ActiveControl;
		}
		protected override void OnBaseKeyDown(HCKeyEvent e) {
			HCControl AC=GetActiveControl();
			// Input is delivered only to a visible, enabled control that is hosted by this holder.
			if(AC!=null&&AC.Controls.HostControl==this&&AC.Visible&&AC.Enabled) {
				MyLastKeyDown=AC;
				AC.OnKeyDown(e);
			}
		}
		protected override void OnBaseKeyUp(HCKeyEvent e) {
			// Key up goes to the control that received the key down, so the release still reaches
			// it after focus has moved.
			HCControl AC=MyLastKeyDown;
			if(AC!=null&&AC.Controls.HostControl==this&&AC.Visible&&AC.Enabled) AC.OnKeyUp(e);
		}
		protected override void OnBaseKeyPress(HCKeyEvent e) {
			HCControl AC=GetActiveControl();
			if(AC!=null&&AC.Controls.HostControl==this&&AC.Visible&&AC.Enabled) AC.OnKeyPress(e);
		}
		bool MyAllowArrowTabbing;
		protected override bool OnBaseCmdKeyPressed(ShortcutKey keyData) {
			// && binds tighter than ||, so this reads (AllowTabbing and Tab) or (AllowArrowTabbing
			// and Right arrow).
			if(AllowTabbing&&keyData.IsTab||AllowArrowTabbing&&keyData.IsRight) {
				HidePopups();
				SetTip(null,0,0);
				FindNextActive();
				return true;
			} else if(AllowTabbing&&keyData.IsShiftTab||AllowArrowTabbing&&keyData.IsLeft) {
				HidePopups();
				SetTip(null,0,0);
				FindPreviousActive();
				return true;
			}
			// Other command keys bubble from the active control through its parents until one
			// handles the key. The walk stops at the edge of a popup, so a popup's keys never
			// reach the controls beneath it.
			HCControl AC=GetActiveControl();
			while(AC!=null) {
				if(AC.Controls.HostControl==this&&AC.Visible&&AC.Enabled&&AC.ProcessCmdKey(keyData)) return true;
				if(AC.InPopup&&AC.Parent!=null&&!AC.Parent.InPopup) break;
				AC=AC.Parent;
			}
			return false;
		}
		/// <summary>
		/// Popups were placed against the old ClientSize, so they are closed and the whole surface
		/// is repainted.
		/// </summary>
		protected override void OnResize(System.EventArgs e) {
			Rendering=false;
			HidePopups();
			Invalidate();
			Rendering=true;
		}
		/// <summary>
		/// Moves focus to the next selectable control and wraps to the first. With no active
		/// control, GetSelectableList returns -1, so focus goes to index 0.
		/// </summary>
		void FindNextActive() {
			if(MyControls.Count>0) {
				List<HCControl> MyList=new List<HCControl>();
				int MyIndex=GetSelectableList(null,GetActiveControl(),MyList);
				if(MyList.Count==0) {
					if(MyPopups.Count==0) Tools.ActiveControl=null;
					else Tools.ActivePopupControl=null;
				} else {
					MyIndex=MyIndex+1;
					if(MyIndex>=MyList.Count) MyIndex=0;
					MyList[MyIndex].Focus();
				}
			}
		}
		/// <summary>
		/// Walks depth-first in list order, collecting visible, enabled, Selectable controls. It
		/// also visits the children of visible, enabled containers that are not themselves
		/// selectable. Returns the index of First in NewList, or -1 when First is absent.
		/// </summary>
		int GetSelectableList(HCControl Current,HCControl First,List<HCControl> NewList) {
			HCControlList MyControls=null;
			if(Current==null) MyControls=Controls;
			else MyControls=Current.Controls;
			int MyIndex=-1;
			int Result=-1;
			for(int i=0; i<MyControls.Count; i++) {
				if(MyControls[i].Visible&&MyControls[i].Enabled) {
					if(MyControls[i].Selectable) {
						NewList.Add(MyControls[i]);
						if(MyControls[i]==First) Result=NewList.Count-1;
					}
					MyIndex=GetSelectableList(MyControls[i],First,NewList);
					if(MyIndex!=-1) Result=MyIndex;
				}
			}
			return Result;
		}
		void FindPreviousActive() {
			if(MyControls.Count>0) {
				List<HCControl> MyList=new List<HCControl>();
				int MyIndex=GetSelectableList(null,GetActiveControl(),MyList);
				if(MyList.Count==0) {
					if(MyPopups.Count==0) Tools.ActiveControl=null;
					else Tools.ActivePopupControl=null;
				} else {
					// From -1 (nothing active) this becomes -2, which wraps to the last entry.
					MyIndex=MyIndex-1;
					if(MyIndex<0) MyIndex=MyList.Count-1;
					MyList[MyIndex].Focus();
				}
			}
		}
		public bool HasPopups {
			get {return MyPopups.Count>0;}
		}
		/// <summary>
		/// Maps a rectangle from NewControl's coordinates to host coordinates and grows it by one
		/// pixel. It then trims the rectangle to the client area and to each ClipBounds ancestor,
		/// and either invalidates it now or queues it while rendering is suspended.
		/// </summary>
		public void AddInvalidate(HCControl NewControl,HCRectangle B) {
			HCPoint p=NewControl.PointToHost(new HCPoint(B.Left,B.Top));
			HCRectangle MyRectangle=new HCRectangle(p.X,p.Y,B.Width+1,B.Height+1);
			MyRectangle=HCRectangle.Intersect(MyRectangle,new HCRectangle(0,0,ClientSize.Width,ClientSize.Height));
			HCControl P;
			for(P=NewControl.Parent; P!=null; P=P.Parent) {
				if(P.ClipBounds) {
					p=P.PointToHost(new HCPoint(0,0));
					MyRectangle=HCRectangle.Intersect(MyRectangle,new HCRectangle(p.X,p.Y,P.Bounds.Width+1,P.Bounds.Height+1));
				}
			}
			if(Rendering) {
				Invalidate(MyRectangle);
			} else MyWaiting.Add(MyRectangle);
		}
		public void AddInvalidate(HCControl NewControl) {
			HCControl C=NewControl;
			// Both offsets evaluate to zero because C is NewControl, so this is the control's host
			// origin; unlike the overload above, it adds no extra pixel.
			HCPoint p=C.PointToHost(new HCPoint(C.Bounds.Left-NewControl.Bounds.Left,NewControl.Bounds.Top-NewControl.Bounds.Top));
			HCRectangle MyRectangle=new HCRectangle(p.X,p.Y,NewControl.Bounds.Width,NewControl.Bounds.Height);
			MyRectangle=HCRectangle.Intersect(MyRectangle,new HCRectangle(0,0,ClientSize.Width,ClientSize.Height));
			HCControl P;
			for(P=NewControl.Parent; P!=null; P=P.Parent) {
				if(P.ClipBounds) {
					p=P.PointToHost(new HCPoint(0,0));
					MyRectangle=HCRectangle.Intersect(MyRectangle,new HCRectangle(p.X,p.Y,P.Bounds.Width,P.Bounds.Height));
				}
			}
			if(Rendering) {
				Invalidate(MyRectangle);
			} else MyWaiting.Add(MyRectangle);
		}
		public void AddInvalidate() {
			HCRectangle MyRectangle=new HCRectangle(0,0,ClientSize.Width,ClientSize.Height);
			if(Rendering) {
				Invalidate(MyRectangle);
			} else MyWaiting.Add(MyRectangle);
		}
		public void AddInvalidate(HCRectangle Clip) {
			if(Rendering) {
				Invalidate(Clip);
			} else MyWaiting.Add(Clip);
		}
		/// <summary>
		/// Closes popups from the top down and queues each one's area for repaint; the Rendering
		/// pair flushes them together once the counter returns to zero.
		/// </summary>
		public void HidePopups() {
			if(MyPopups.Count>0) {
				Rendering=false;
				HCPopup p;
				for(int i=MyPopups.Count-1; i>=0; i--) {
					p=MyPopups[i];
					MyPopups.RemoveAt(i);
					AddInvalidate(p.Bounds);
				}
				Rendering=true;
			}
		}
		public void HideLastPopup() {
			if(MyPopups.Count>0) {
				Rendering=false;
				int i=MyPopups.Count-1;
				HCPopup p=MyPopups[i];
				MyPopups.RemoveAt(i);
				AddInvalidate(p.Bounds);
				// Focus returns to the popup that is now on top.
				if(MyPopups.Count>0) MyPopups[MyPopups.Count-1].Focus();
				Rendering=true;
			}
		}
		/// <summary>
		/// Closes every popup above the one containing Control; when Control is in no popup,
		/// FindPopup returns null and all popups close.
		/// </summary>
		public void HidePopupsAfter(HCControl Control) {
			HCPopup MyPopup=FindPopup(Control);
			if(MyPopups.Count>0) {
				Rendering=false;
				HCPopup p;
				for(int i=MyPopups.Count-1; i>=0; i--) {
					if(MyPopups[i]==MyPopup) break;
					p=MyPopups[i];
					MyPopups.RemoveAt(i);
					AddInvalidate(p.Bounds);
				}
				if(MyPopups.Count>0) MyPopups[MyPopups.Count-1].Focus();
				Rendering=true;
			}
		}
		public void ShowPopup(HCPopup NewPop,HCControl From,HCPoint NewLocation) {
			// Converts the point out of From's coordinates; the zero-size anchor makes the
			// overflow cases below pin the popup against the client edge.
			NewLocation=From.PointToHost(NewLocation);
			ShowPopup(NewPop,new HCRectangle(NewLocation.X,NewLocation.Y,0,0),NewLocation);
		}
		public void ShowPopup(HCPopup NewPop,HCControl From,HCRectangle NewVisibleBounds,HCPoint NewLocation) {
			NewLocation=From.PointToHost(NewLocation);
			ShowPopup(NewPop,NewVisibleBounds,NewLocation);
		}
		public void ShowPopup(HCPopup NewPop,HCRectangle NewBounds,HCPoint NewLocation) {
			// Starts 3 px up and left of NewLocation at the preferred size, caps the height to the
			// client, and flips above the anchor on overflow. For example, with a client height of
			// 600, a popup 200 high, an anchor at Y 500 with height 20 and a location Y of 520,
			// the top 517 overflows to 717, and 500-200=300 is not negative, so the top becomes
			// 300.
			NewPop.Bounds=new HCRectangle(NewLocation.X-3,NewLocation.Y-3,NewPop.PreferredWidth,NewPop.PreferredHeight);
			if(NewPop.Height>ClientSize.Height) NewPop.Height=ClientSize.Height;
			if(NewPop.Bottom>ClientSize.Height)
				if(NewBounds.Y-NewPop.Height<0||NewBounds.Height==0) NewPop.Top=ClientSize.Height-NewPop.Height;
				else NewPop.Top=NewBounds.Y-NewPop.Height;
			if(NewPop.Top<0) NewPop.Top=0;
			if(NewPop.Right>ClientSize.Width)
				if(NewBounds.X-NewPop.Width+12<0||NewBounds.Width==0) NewPop.Left=ClientSize.Width-NewPop.Width;
				else NewPop.Left=NewBounds.X-NewPop.Width+12;
			if(NewPop.Left<0) NewPop.Left=0;
			ShowPopup(NewPop);
		}
		/// <summary>
		/// Showing a popup that is already in the stack only refocuses and repaints it, without
		/// moving it. A new popup is pushed on top, parented to this holder and focused.
		/// </summary>
		public void ShowPopup(HCPopup NewPop) {
			Rendering=false;
			for(int i=MyPopups.Count-1; i>=0; i--) {
				if(MyPopups[i]==NewPop) {
					MyPopups[i].Focus();
					AddInvalidate(MyPopups[i].Bounds);
					Rendering=true;
					return;
				}
			}
			MyPopups.Add(NewPop);
			NewPop.SetParent(this,null);
			NewPop.Focus();
			AddInvalidate(NewPop.Bounds);
			Rendering=true;
		}
		protected virtual void OnRender(HCEvent e) {
			Utilities.Art.Clear(e.Graphics,Utilities.ArtColors.Control,Controls);
		}
		/// <summary>
		/// When FindHCControl returns a control for this clip, only that control is drawn,
		/// translated to its host origin, and the background and the other controls are skipped.
		/// Otherwise the background and all top-level controls are drawn. Popups and then the tip
		/// are painted after, so they stay on top.
		/// </summary>
		protected override void OnBasePaint(HCEvent RE) {
			if(Controls!=null) {
				RE.Graphics.Smooth();
				HCControl c=Controls.FindHCControl(RE.Clip);
				if(c==null) {
					OnRender(RE);
					HCControls(RE);
				} else {
					RE.Graphics.SaveState();
					HCPoint P=c.PointToHost(new HCPoint(0,0));
					RE.Graphics.TranslateTransform(P.X,P.Y);
					c.OnRender(RE);
					RE.Graphics.RestoreState();
				}
				RenderPopups(RE);
				if(MyTip!=null) {
					if(RE.Clip.IntersectsWith(MyTip.Bounds)) MyTip.Render(RE);
				}
			}
		}
	}
}
