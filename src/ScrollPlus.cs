/*
 * Implements a scroll bar control that holds an integer Value within Minimum..Maximum. The user
 * changes it by dragging a thumb, clicking the track, or holding an arrow button. OnMouseMove
 * hit-tests the pointer into a zone code kept in MyOver; OnMouseDown copies that code into MyPress
 * and acts on it. While MyPress is 2, OnMouseMove drags the thumb, and OnMouseUp or OnMouseLeave
 * ends the press. Held arrows run a timer whose ticks are passed to the control's thread and step
 * Value by SmallChange. Thumb size and pixel positions are recomputed from Width, Height, Maximum
 * and Value on each use; on Mac there are no arrow buttons and the thumb travels the whole length.
 */
using System;
using System.Drawing;
using PeldeLia.Utilities;


namespace PeldeLia
{
	public class ScrollPlus : ControlNoSelect
	{
		int MyValue;
		int MyMaximum = 100;		
		int MyMinimum;
		int MySmallChange = 5;

		/// <summary>
		/// Zone codes shared by MyOver (hovered) and MyPress (pressed): -1 none, 0 track, 1 first
		/// arrow (left or up), 2 thumb, 3 second arrow (right or down). The bar is horizontal
		/// whenever Width &gt; Height.
		/// </summary>
		int MyOver = -1;
		int MyPress = -1;
		/// <summary>
		/// Offset from the thumb's leading edge to the pointer along the drag axis, taken at mouse
		/// down. Only the one for the current orientation is set, and it is used to re-anchor
		/// MyGrabPoint as the thumb moves.
		/// </summary>
		int MyDiffY = -1;
		int MyDiffX = -1;

		/// <summary>
		/// Auto-repeat timer while an arrow is held; null when not running, so StartTimer never
		/// creates a second one.
		/// </summary>
		HCSafeTimer MyTimer;

		public event VObject OnUserChanged;
		public event VObject OnValueChanged;

		/// <summary>
		/// Pointer position the drag is measured from; moved to the thumb's new edge plus the grab
		/// offset each time the drag changes Value.
		/// </summary>
		HCPoint MyGrabPoint;

		public ScrollPlus()
		{
			IsSolid = true;
			ClipBounds = true;
		}

		public int SmallChange
		{
			get
			{
				return MySmallChange;
			}
			set
			{
				MySmallChange = value;
			}
		}

		public int Value
		{
			get
			{
				return MyValue;
			}
			set
			{
				// Clamps to Minimum..Maximum, then repaints and raises OnValueChanged only when
				// the stored value really changes. For example, with range 0..100 and Value
				// already 100, setting 130 clamps to 100 and raises nothing. Changing Minimum or
				// Maximum does not re-clamp an existing Value.
				if (value != MyValue) {
					if (value < Minimum) {
						value = Minimum;
					}
					if (value > Maximum) {
						value = Maximum;
					}
					if (MyValue != value) {
						MyValue = value;
						Invalidate();
						if (OnValueChanged != null) {
							OnValueChanged(this);
						}
					}
				}
			}
		}

		public int Minimum
		{
			get
			{
				return MyMinimum;
			}
			set
			{
				MyMinimum = value;
			}
		}

		public int Maximum
		{
			get
			{
				return MyMaximum;
			}
			set
			{
				if (MyMaximum != value) {
					MyMaximum = value;
					Invalidate();
				}
			}
		}

		bool IsRunningOnMac
		{
			get
			{
				return Tools.IsRunningOnMac;
			}
		}

		/// <summary>
		/// Thumb length along the long axis: the length scaled by length/(length+Maximum), at least
		/// 20 pixels and at most 90% of the track. The track is the whole length on Mac, or the
		/// length minus both square arrow buttons otherwise. For Width 200, Height 16, Maximum 100:
		/// 200*200/300 = 133.3, cap (200-32)*0.9 = 151.2, so 133.
		/// </summary>
		int BarLength
		{
			get
			{
				if (IsRunningOnMac) {
					if (Width > Height) {
					return (int)Math.Min(Width * 0.9, Math.Max(20, (float)Width * ((float)Width / ((float)Width + (float)Maximum))));
					}
					else {
						return (int)Math.Min(Height * 0.9, Math.Max(20, (float)Height * ((float)Height / ((float)Height + (float)Maximum))));
					}
				}
				else {
					if (Width > Height)
					{
						return (int)Math.Min((Width - Height - Height) * 0.9, Math.Max(20, (float)Width * ((float)Width / ((float)Width + (float)Maximum))));
					}
					else
					{
						return (int)Math.Min((Height - Width - Width) * 0.9, Math.Max(20, (float)Height * ((float)Height / ((float)Height + (float)Maximum))));
					}
				}
			}
		}

		public override void OnMouseLeave()
		{
			// Clearing both zones and stopping the timer ends auto-repeat when the pointer leaves
			// while an arrow is held; the repaint runs only if a zone was set.
			if ((MyOver != -1) || (MyPress != -1))
			{
				MyOver = -1;
				MyPress = -1;
				StopTimer();
				Invalidate();
			}
		}

        public override void OnMouseDown(HCMouseEvent e)
		{
			Rendering = false;
			// The action comes from the zone found by the last OnMouseMove; a press with no
			// hovered zone changes nothing.
			if (MyOver > -1)
			{
				MyPress = MyOver;
				MyOver = -1;
				Invalidate();

				// Arrow presses change Value only through the repeat timer's ticks, not here.
				if ((MyPress == 1) || (MyPress == 3))
				{
					StartTimer();
				}

				if (MyPress == 2)
				{
					// For the thumb, remember where the drag started and how far the pointer sits
					// from the thumb's leading edge. The edge uses the same formula as hit-testing
					// and dragging, off Mac Height + 1 + round(fraction * (Width - 2*Height -
					// BarLength - 1)).
					MyGrabPoint = new HCPoint(e.X, e.Y);
					if (IsRunningOnMac) {
						if (Width > Height) {
							int X = 1 + Tools.RoundDouble((float)(Value - Minimum) / (float)(Maximum - Minimum) * (Width - BarLength - 3));
							MyDiffX = (e.X - X);
						}
						else {
							int X = 1 + Tools.RoundDouble((float)(Value - Minimum) / (float)(Maximum - Minimum) * (Height - BarLength - 3));
							MyDiffY = (e.Y - X);
						}
					}
					else {
						if (Width > Height)
						{
							int X = Height + 1 + Tools.RoundDouble((float)(Value - Minimum) / (float)(Maximum - Minimum) * (Width - Height - Height - BarLength - 1));
							MyDiffX = (e.X - X);
						}
						else
						{
							int Y = Width + 1 + Tools.RoundDouble((float)(Value - Minimum) / (float)(Maximum - Minimum) * (Height - Width - Width - BarLength - 1));
							MyDiffY = (e.Y - Y);
						}
					}
				}

				// A track click jumps so the thumb centres on the pointer. Off Mac with Height 16,
				// BarLength 133 and travel 200-32-133-1 = 34, a click at x 100 gives
				// (100-16-66)/34 = 0.53 of range 0..100, so Value 53. The setter clamps clicks
				// beyond either end.
				if (MyPress == 0)
				{
					if (IsRunningOnMac) {
						if (Width > Height) {
							Value = Minimum + Tools.RoundDouble((Maximum - Minimum) * ((float)(e.X - 1 - (BarLength / 2)) / (float)(Width - BarLength - 3)));
						}
						else {
							Value = Minimum + Tools.RoundDouble((Maximum - Minimum) * ((float)(e.Y - 1 - (BarLength / 2)) / (float)(Height - BarLength - 3)));
						}
					}
					else {
						if (Width > Height)
						{
							Value = Minimum + Tools.RoundDouble((Maximum - Minimum) * ((float)(e.X - Height - (BarLength / 2)) / (float)(Width - Height - Height - BarLength - 1)));
						}
						else
						{
							Value = Minimum + Tools.RoundDouble((Maximum - Minimum) * ((float)(e.Y - Width - (BarLength / 2)) / (float)(Height - Width - Width - BarLength - 1)));
						}
					}
				}
			}
			Rendering = true;
		}

		void StartTimer()
		{
			if (MyTimer == null)
			{
				MyTimer = new HCSafeTimer(new VObject(OnTick), 1, 50);
			}
		}

		void StopTimer()
		{
			if (MyTimer != null)
			{
				MyTimer.Dispose();
				MyTimer = null;
			}
		}

		new void OnTick(object state)
		{
			// Timer callbacks may arrive off the control's thread, so the step is forwarded
			// through Invoke before it touches Value or paints.
			if (InvokeRequired)
			{
				Invoke(new VEmpty(TSTick));
				return;
			}

			TSTick();
		}

		void TSTick()
		{
			// Each tick moves Value by SmallChange: the first arrow decreases it and the second
			// increases it, and the Value setter stops it at Minimum or Maximum.
			if (MyPress == 1)
			{
				Value = Value - SmallChange;
				return;
			}

			if (MyPress == 3)
			{
				Value = Value + SmallChange;
				return;
			}
		}

        public override void OnMouseUp(HCMouseEvent e)
		{
			// Only arrow and thumb presses (1 to 3) are released here. Replaying the move after
			// clearing MyPress recomputes the hover zone and cursor at the release point before
			// OnUserChanged is raised.
			if (MyPress > 0)
			{
				MyPress = -1;
				StopTimer();
				OnMouseMove(e);
				if (OnUserChanged != null) {
					OnUserChanged(this);
				}
			}
			base.OnMouseUp(e);
		}

        public override void OnMouseMove(HCMouseEvent e)
		{
			Rendering = false;
			// The guard keeps Maximum - Minimum positive for the divisions below; with an empty
			// range the pointer is ignored.
			if (Maximum > Minimum)
			{
				if (MyPress > 0)
				{
					// Dragging converts the pointer's distance from MyGrabPoint into whole value
					// units, truncated toward zero, so small moves add up until they reach one
					// unit. After a step, the grab point is reset to the new thumb edge plus the
					// grab offset, so the leftover stays in the next delta. Off Mac with travel 34
					// and range 100, a 1 pixel move gives (int)2.94 = 2.
					if (MyPress == 2)
					{
						if (IsRunningOnMac) {
							if (Width > Height)
							{
								int MoveX = e.X - MyGrabPoint.X;
								MoveX = (int)((Maximum - Minimum) * ((float)MoveX / (float)(Width - BarLength - 3)));
								if (MoveX != 0)
								{
									int NewValue = Value + MoveX;
									if (NewValue < Minimum) {
										NewValue = Minimum;
									}
									if (NewValue > Maximum) {
										NewValue = Maximum;
									}
									int Use = (1 + Tools.RoundDouble((float)(NewValue - Minimum) / (float)(Maximum - Minimum) * (Width - BarLength - 3)));
									MyGrabPoint = new HCPoint(Use + MyDiffX, MyGrabPoint.Y);
									Value = NewValue;
								}
							}
							else {
								int MoveY = e.Y - MyGrabPoint.Y;
								MoveY = (int)((Maximum - Minimum) * ((float)MoveY / (float)(Height - BarLength - 3)));
								if (MoveY != 0) {
									int NewValue = Value + MoveY;
									if (NewValue < Minimum) {
										NewValue = Minimum;
									}
									if (NewValue > Maximum) {
										NewValue = Maximum;
									}
                                    int Use = (1 + Tools.RoundDouble((float)(NewValue - Minimum) / (float)(Maximum - Minimum) * (Height - BarLength - 3)));
									MyGrabPoint = new HCPoint(MyGrabPoint.X, Use + MyDiffY);
									Value = NewValue;
								}									
							}
						}
						else {
							if (Width > Height)
							{
								int MoveX = e.X - MyGrabPoint.X;
								MoveX = (int)((Maximum - Minimum) * ((float)MoveX / (float)(Width - Height - Height - BarLength - 1)));
								if (MoveX != 0)
								{
									int NewValue = Value + MoveX;
									if (NewValue < Minimum) {
										NewValue = Minimum;
									}
									if (NewValue > Maximum) {
										NewValue = Maximum;
									}
									int Use = (Height + 1 + Tools.RoundDouble((float)(NewValue - Minimum) / (float)(Maximum - Minimum) * (Width - Height - Height - BarLength - 1)));
									MyGrabPoint = new HCPoint(Use + MyDiffX, MyGrabPoint.Y);
									Value = NewValue;
								}
							}
							else
							{
								int MoveY = e.Y - MyGrabPoint.Y;
								MoveY = (int)((Maximum - Minimum) * ((float)MoveY / (float)(Height - Width - Width - BarLength - 1)));
								if (MoveY != 0)
								{
									int NewValue = Value + MoveY;
									if (NewValue < Minimum) {
										NewValue = Minimum;
									}
									if (NewValue > Maximum) {
										NewValue = Maximum;
									}
									int Use = (Width + 1 + Tools.RoundDouble((float)(NewValue - Minimum) / (float)(Maximum - Minimum) * (Height - Width - Width - BarLength - 1)));
									MyGrabPoint = new HCPoint(MyGrabPoint.X, Use + MyDiffY);
									Value = NewValue;
								}
							}
						}
					}
				}
				else
				{
					// Old keeps the previous zone so a repaint is requested only when the hovered
					// zone changes.
					int Old = MyOver;

					if (IsRunningOnMac) {
						if (Width > Height) {
							if (new HCRectangle(1 + Tools.RoundDouble((float)(Value - Minimum) / (float)(Maximum - Minimum) * (Width - BarLength - 3)), 1, BarLength, Height - 3).Contains(e.X, e.Y))
							{
								MyOver = 2;
							}
							else
							{
								MyOver = 0;
							}
						}
						else {
							if (new HCRectangle(1, 1 + Tools.RoundDouble((float)(Value - Minimum) / (float)(Maximum - Minimum) * (Height - BarLength - 3)), Width - 3, BarLength).Contains(e.X, e.Y))
							{
								MyOver = 2;
							}
							else
							{
								MyOver = 0;
							}
						}
					}
					else {
						if (Width > Height)
						{
							// Arrow hit boxes are squares of Height + 2 at each end, checked
							// before the thumb, so a point in both counts as an arrow.
							if (new HCRectangle(0, 0, Height + 2, Height + 2).Contains(e.X, e.Y))
							{
								MyOver = 1;
							}
							else if (new HCRectangle(Width - Height - 1, 0, +Height + 2, Height + 2).Contains(e.X, e.Y))
							{
								MyOver = 3;
							}
							else if (new HCRectangle(Height + 1 + Tools.RoundDouble((float)(Value - Minimum) / (float)(Maximum - Minimum) * (Width - Height - Height - BarLength - 1)), 0, BarLength, Height + 2).Contains(e.X, e.Y))
							{
								MyOver = 2;
							}
							else
							{
								MyOver = 0;
							}
						}
						else
						{
							if (new HCRectangle(0, 0, Width + 2, Width + 2).Contains(e.X, e.Y))
							{
								MyOver = 1;
							}
							else if (new HCRectangle(0, Height - Width - 1, Width + 2, Width + 2).Contains(e.X, e.Y))
							{
								MyOver = 3;
							}
							else if (new HCRectangle(0, Width + 1 + Tools.RoundDouble((float)(Value - Minimum) / (float)(Maximum - Minimum) * (Height - Width - Width - BarLength - 1)), Width + 2, BarLength).Contains(e.X, e.Y))
							{
								MyOver = 2;
							}
							else
							{
								MyOver = 0;
							}
						}
					}

					// Arrows and thumb show a hand cursor; the bare track shows an arrow cursor.
					if (MyOver > 0)
					{
						Cursor = HCCursor.Hand;
					}
					else
					{
						Cursor = HCCursor.Arrow;
					}

					if (Old != MyOver)
					{
						Invalidate();
					}
				}
			}
			Rendering = true;
		}

        public override void OnRender(HCEvent e)
		{
			// Nothing at all is drawn when Maximum is not above Minimum.
			if (Maximum > Minimum)
			{
				if (IsRunningOnMac) {

					e.Graphics.FillFlatRectangle(ArtColors.ScrollBackBrush, new HCRectangle(0, 0, Width, Height));

					HCRectangle BarBounds;
					if (Width > Height) {
						BarBounds = new HCRectangle(1 + Tools.RoundDouble((float)(Value - Minimum) / (float)(Maximum - Minimum) * (Width - BarLength - 3)), 1, BarLength, Height - 4);
					}
					else {
						BarBounds = new HCRectangle(1, 1 + Tools.RoundDouble((float)(Value - Minimum) / (float)(Maximum - Minimum) * (Height - BarLength - 3)), Width - 4, BarLength);
					}

					// The Mac thumb uses the highlight brush both while hovered and while dragged.
					if ((MyOver == 2) || (MyPress == 2))
					{
						Art.FillRoundRectangle(e.Graphics, ArtColors.CurrentGUI.GetBrush(100), BarBounds, 0.5);
					}
					else
					{
						Art.FillRoundRectangle(e.Graphics, ArtColors.ControlDarkBrush, BarBounds, 0.5);
					}

				}
				else {
					e.Graphics.FillFlatRectangle(ArtColors.ScrollBackBrush, new HCRectangle(0, 0, Width, Height));

					if (Width > Height)
					{	
						HCRectangle OneBounds = new HCRectangle(0, 0, Height, Height);
						// Hover is checked before press, but mouse down clears MyOver and moves do
						// not reset it while pressed, so Pressed is what shows during a hold.
						if (MyOver == 1)
						{
							Art.DrawButton(e.Graphics, OneBounds, PushButtonState.Focus);
						}
						else if (MyPress == 1)
						{
							Art.DrawButton(e.Graphics, OneBounds, PushButtonState.Pressed);
						}
						else
						{
							Art.DrawButton(e.Graphics, OneBounds, PushButtonState.Normal);
						}
						e.Graphics.FillPath(ArtColors.GetControlTextBrush(MyOver == 1, false, MyPress == 1, false), ArtSymbols.Get(Symbols.LeftDelta, new HCRectangle(OneBounds.Left + 1, OneBounds.Top + 1, OneBounds.Width - 4, OneBounds.Height - 4)));

						HCRectangle TwoBounds = new HCRectangle(Width - Height, 0, Height, Height);
						if (MyOver == 3)
						{
							Art.DrawButton(e.Graphics, TwoBounds, PushButtonState.Focus);
						}
						else if (MyPress == 3)
						{
							Art.DrawButton(e.Graphics, TwoBounds, PushButtonState.Pressed);
						}
						else
						{
							Art.DrawButton(e.Graphics, TwoBounds, PushButtonState.Normal);
						}
						e.Graphics.FillPath(ArtColors.GetControlTextBrush(MyOver == 3, false, MyPress == 3, false), ArtSymbols.Get(Symbols.RightDelta, new HCRectangle(TwoBounds.Left + 1, TwoBounds.Top + 1, TwoBounds.Width - 4, TwoBounds.Height - 4)));

						// The painted thumb is inset by one pixel inside the box used for
						// hit-testing.
						HCRectangle BarBounds = new HCRectangle(Height + Tools.RoundDouble((float)(Value - Minimum) / (float)(Maximum - Minimum) * ((float)Width - (float)Height - (float)Height - (float)BarLength)) + 1, 1, BarLength - 2, Height - 2);
						if (MyOver == 2)
						{
							Art.DrawButton(e.Graphics, BarBounds, PushButtonState.Focus);
						}
						else if (MyPress == 2)
						{
							Art.DrawButton(e.Graphics, BarBounds, PushButtonState.Pressed);
						}
						else
						{
							Art.DrawButton(e.Graphics, BarBounds, PushButtonState.Normal);
						}
					}
					else
					{
						HCRectangle OneBounds = new HCRectangle(0, 0, Width, Width);
						if (MyOver == 1)
						{
							Art.DrawButton(e.Graphics, OneBounds, PushButtonState.Focus);
						}
						else if (MyPress == 1)
						{
							Art.DrawButton(e.Graphics, OneBounds, PushButtonState.Pressed);
						}
						else
						{
							Art.DrawButton(e.Graphics, OneBounds, PushButtonState.Normal);
						}
						e.Graphics.FillPath(ArtColors.GetControlTextBrush(MyOver == 1, false, MyPress == 1, false), ArtSymbols.Get(Symbols.UpDelta, new HCRectangle(OneBounds.Left + 1, OneBounds.Top + 1, OneBounds.Width - 4, OneBounds.Height - 4)));

						HCRectangle TwoBounds = new HCRectangle(0, Height - Width, Width, Width);
						if (MyOver == 3)
						{
							Art.DrawButton(e.Graphics, TwoBounds, PushButtonState.Focus);
						}
						else if (MyPress == 3)
						{
							Art.DrawButton(e.Graphics, TwoBounds, PushButtonState.Pressed);
						}
						else
						{
							Art.DrawButton(e.Graphics, TwoBounds, PushButtonState.Normal);
						}
						e.Graphics.FillPath(ArtColors.GetControlTextBrush(MyOver == 3, false, MyPress == 3, false), ArtSymbols.Get(Symbols.DownDelta, new HCRectangle(TwoBounds.Left + 1, TwoBounds.Top + 1, TwoBounds.Width - 4, TwoBounds.Height - 4)));

						HCRectangle BarBounds = new HCRectangle(1, Width + Tools.RoundDouble((float)(Value - Minimum) / (float)(Maximum - Minimum) * ((float)Height - (float)Width - (float)Width - (float)BarLength)) + 1, Width - 2, BarLength - 2);
						if (MyOver == 2)
						{
							Art.DrawButton(e.Graphics, BarBounds, PushButtonState.Focus);
						}
						else if (MyPress == 2)
						{
							Art.DrawButton(e.Graphics, BarBounds, PushButtonState.Pressed);
						}
						else
						{
							Art.DrawButton(e.Graphics, BarBounds, PushButtonState.Normal);
						}
					}
				}
			}
		}
	}
}
