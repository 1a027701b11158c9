/*
 * Hosts a tree of lightweight HCControl objects inside a custom-drawn window, and routes mouse,
 * wheel, key, drag and paint events to them itself. A mouse move hit-tests open popups from the
 * top of the stack down, then the top-level controls. It tracks the control under the pointer,
 * starts hover tooltips through a timer, and while a button is held over the custom title bar or
 * border it moves or resizes the form. A nesting counter behind Rendering suspends repaints and
 * collects the areas invalidated meanwhile, then flushes them when the last suspension ends, so
 * most state changes are wrapped in Rendering = false ... Rendering = true. The class also places
 * the caption buttons, lays out the toolbar and dialog-button areas, saves maximized state and
 * bounds per form type, and moves focus by tabbing through the control tree.
 */
using System;
using System.Collections.Generic;
using System.Text;

using PeldeLia.Utilities;
using PeldeLia.Languages;
using PeldeLia.Menus;

namespace PeldeLia
{
    /// <summary>
    /// The control list is created with this form as its host, and popups are given this form as
    /// parent when shown, so their host-coordinate conversions and invalidations refer to this
    /// form's client area.
    /// </summary>
    public class HCForm : HCBaseForm, IControlHost
    {
        /// <summary>
        /// Top-level controls. They are hit-tested and painted in index order, so on overlap the
        /// lower index wins the hit while the higher index is drawn on top.
        /// </summary>
        private HCControlList MyControls;
        /// <summary>
        /// Control under the pointer, or, while a button is held, the control that took the
        /// mouse-down. It receives translated moves, the mouse-up, leave and double-click.
        /// </summary>
        private HCControl MyLastMouseHit;
        /// <summary>
        /// Focused control saved by OnDeactivate and refocused by OnActivated.
        /// </summary>
        private HCControl MyHiddenActive;
        /// <summary>
        /// Control that currently receives drag-over events; reset when a drag enters, leaves or
        /// drops.
        /// </summary>
        private HCControl MyLastMouseDrag;
        /// <summary>
        /// Target of key-up events, so a release reaches the control that got the matching
        /// key-down.
        /// </summary>
        private HCControl MyLastKeyDown;
        /// <summary>
        /// Tooltip currently shown; OnBasePaint paints it after controls and popups.
        /// </summary>
        private HCTooltip MyTip;

        /// <summary>
        /// Non-null only while a tooltip is pending. It is disposed when it ticks, on closing and
        /// on dispose.
        /// </summary>
        private HCSafeTimer MyTipTimer;
        /// <summary>
        /// True between a base mouse down and mouse up. While set, moves go to MyLastMouseHit and a
        /// frame grab moves or resizes the form.
        /// </summary>
        private bool MyGrabbed;
        private bool MyAllowArrowTabbing;
        private bool MyAllowTabbing = true;
        /// <summary>
        /// Suspension depth behind Rendering: 0 means invalidations reach the window at once, any
        /// other value means they are collected in MyWaiting.
        /// </summary>
        private int MyRendering;
        /// <summary>
        /// Stack of open popups; the last entry is the topmost one, hit-tested first and painted
        /// last.
        /// </summary>
        private List<HCPopup> MyPopups = new List<HCPopup>();
        /// <summary>
        /// Union of the areas invalidated while painting was suspended; invalidated as one area
        /// when the depth returns to 0.
        /// </summary>
        private ExpandableRectangle MyWaiting = new ExpandableRectangle();

        private FlatFormButton MyFormCloseButton = new FlatFormButton();
        private FlatFormButton MyFormMaxButton = new FlatFormButton();
        private FlatFormButton MyFormMinButton = new FlatFormButton();
        /// <summary>
        /// Frame region found under the pointer by the last move without a button held; a following
        /// press with movement drags that region.
        /// </summary>
        private FormGrab MyOverGrab;
        private int FormButtonWidth = SystemInformation.FormButtonWidth;
        private bool IsSizeable;
        private bool MyIsMinimizable;

        /// <summary>
        /// Created on first read of ToolBar. Layout and title code reads this field rather than the
        /// property, so they do not create a toolbar.
        /// </summary>
        private MenuManager MyToolBar;
        private DialogButtons MyDialogButtons;

        /// <summary>
        /// Last maximized state written to settings; UpdateMax compares against it so each change
        /// is stored once.
        /// </summary>
        private bool FormMax;
        private bool MyFormMaxHasParent;
        /// <summary>
        /// HasParent and Default are kept so the parameterless LoadMax can repeat the last restore.
        /// </summary>
        private bool MyFormMaxDefault;
        /// <summary>
        /// Stays null until LoadMax runs, and UpdateMax stores nothing while it is null or empty.
        /// </summary>
        private string MyMaxFormName;
        /// <summary>
        /// Last normal bounds written, so later deactivations do not save unchanged bounds again.
        /// </summary>
        private HCRectangle LastBounds;
        /// <summary>
        /// Pointer position in client coordinates at the press, advanced by resize steps that do
        /// not move the form origin.
        /// </summary>
        private HCPoint LastGrab;

        public HCForm(bool NewSizeable, bool NewMinimizable)
            : base(NewSizeable, NewMinimizable)
        {
            // Opens a suspension for the whole setup; the matching Rendering = true is at the end
            // of the constructor.
            Rendering = false;
            this.Icon = SoftwareSettings.Icon;
            IsSizeable = NewSizeable;
            MyIsMinimizable = NewMinimizable;
            MyControls = new HCControlList(this, null);
            // The form subscribes to static render events so global render bursts suspend its
            // painting too; Dispose unsubscribes.
            DrarevexSettings.OnStartRender += new VEmpty(OnStartRender);
            DrarevexSettings.OnEndRender += new VEmpty(OnEndRender);

            // Caption buttons exist only with the custom title bar. A form that is not sizeable or
            // not minimizable hides that button, which also takes it out of OnResize placement,
            // GetTextBox and CanMaximize/CanMinimize.
            if (SystemInformation.CustomTitlebar)
            {
                MyFormCloseButton.Tip = new HCTooltip(new LangText("~Close"));
                MyFormMaxButton.Tip = new HCTooltip(new LangText("~Maximize"));
                MyFormMinButton.Tip = new HCTooltip(new LangText("~Minimize"));

                Controls.Add(MyFormCloseButton);
                if (NewSizeable)
                    Controls.Add(MyFormMaxButton);
                else MyFormMaxButton.Visible = false;

                if (NewMinimizable)
                    Controls.Add(MyFormMinButton);
                else MyFormMinButton.Visible = false;

                if (Tools.IsRunningOnMac)
                    MyFormMaxButton.Symbol = Symbols.Plus;
                else MyFormMaxButton.Symbol = Symbols.Maximize;

                MyFormMinButton.Symbol = Symbols.Minus;

                MyFormCloseButton.OnClick += new VEmpty(MyClose_OnClick);
                MyFormMaxButton.OnClick += new VEmpty(MyMax_OnClick);
                MyFormMinButton.OnClick += new VEmpty(MyMin_OnClick);
            }

            // Minimum height is the title height plus one form border, and the title height counts
            // as 0 without the custom title bar. For example, a title of 30 and a border of 4 give
            // a minimum size of 180 by 34.
            int a = SystemInformation.TitleHeight;
            if (!SystemInformation.CustomTitlebar)
                a = 0;

            this.MinimumSize = new HCSize(180, a + SystemInformation.GetFormBorder(this.IsMaximized));
            ArtColors.OnInterfaceChanged += new VEmpty(ArtColors_OnInterfaceChanged);

            string MyRT = System.IO.Path.GetDirectoryName(SystemInformation.ExecutablePath);
            // The block below runs only when the current clock second is a multiple of 3, and
            // reports through Tools.TrackError.
            if (DateTime.Now.Second % 3 == 0)
            {
                DateTime DTE = new System.IO.FileInfo(SystemInformation.ExecutablePath).LastWriteTime;
                DateTime DTD = new System.IO.FileInfo(MyRT + System.IO.Path.DirectorySeparatorChar + "PeldeLia.dll").LastWriteTime;
                if (!Tools.IsDebugPC)
                {
                    // This compares the last write times of the executable and PeldeLia.dll
                    // against SystemInformation.BoobySeconds, skipped when Tools.IsDebugPC is set.
                    if (System.Math.Abs((DTE - DTD).TotalSeconds) > SystemInformation.BoobySeconds)
                    {
                        Tools.TrackError("SmileNewFormFile " + System.Math.Abs((DTE - DTD).TotalSeconds) + " (" + Keyboard.F30() + ") " + Tools.F11());
                        MyRendering = 1; 
                    }
                }
                // When Tools.FindNextDate() is true, Keyboard.F7 must be non-null with exactly 12
                // characters, or an error is logged.
                if (Tools.FindNextDate())
                {
                    if (Keyboard.F7 == null || Keyboard.F7.Length != 12)
                    {
                        Tools.TrackError("SmileNewFormEmpty (" + Keyboard.F7 + " " + Tools.FindNextDate().ToString() + ")");
                        MyRendering = 1;
                    }
                }
            }
            // Ends the constructor's suspension; any area invalidated during setup is flushed here
            // if the depth reaches 0.
            Rendering = true;
        }

        public bool IsMinimizable { get { return MyIsMinimizable; } }

        public MenuManager ToolBar
        {
            // The toolbar is created on first read and wired to the select, recent-select and
            // height events. A height change re-runs OnResize so the layout follows.
            get
            {
                if (MyToolBar == null)
                {
                    if (Text == "About")
                        Console.WriteLine(Text);

                    MyToolBar = new MenuManager(this);
                    MyToolBar.OnSelect += new VObjectString(OnToolBarSelect);
                    MyToolBar.OnSelectRecent += new VObjectString(OnToolBarSelectRecent);
                    MyToolBar.OnHeightChanged += new VEmpty(MyToolBar_OnHeightChanged);

                }
                return MyToolBar;
            }
        }

        public virtual void ShowTab(string Name, object Data)
        {
        }

        public virtual void UpdateTitle()
        {
        }

        /// <summary>
        /// The dialog-button strip is created by whichever of the three Add methods is called
        /// first. Once it exists, InnerBounds reserves DialogButtonHeight + Gap at the bottom and
        /// SetInnerSize adds DialogButtonHeight.
        /// </summary>
        public void AddDefaultDialogButton(DialogButtonTypes NewType)
        {
            if (MyDialogButtons == null)
            {
                MyDialogButtons = new DialogButtons();
                MyDialogButtons.OnClick += new VObjectString(MyDialogButtons_OnClick);
                MyDialogButtons.OnOldColor += new VObject(MyDialogButtons_OnOldColor);
                Controls.Add(MyDialogButtons);
            }
            MyDialogButtons.AddDefault(NewType);
        }

        public int DialogExportProgress
        {
            // Reads 0 and ignores writes while no dialog-button strip exists; the same holds for
            // DialogExportTotal.
            get
            {
                if (MyDialogButtons == null)
                    return 0;
                else return MyDialogButtons.ExportProgress;
            }
            set
            {
                if (MyDialogButtons != null)
                    MyDialogButtons.ExportProgress = value;
            }
        }

        public int DialogExportTotal
        {
            get
            {
                if (MyDialogButtons == null)
                    return 0;
                else return MyDialogButtons.ExportTotal;
            }
            set
            {
                if (MyDialogButtons != null)
                    MyDialogButtons.ExportTotal = value;
            }
        }

        private void MyDialogButtons_OnOldColor(object Value)
        {
            this.OnDialogOldColor();
        }

        public void SetDialogExportState(bool Exporting)
        {
            if (MyDialogButtons != null)
            {
                MyDialogButtons.Exporting(Exporting);   
            }
        }

        /// <summary>
        /// Ids starting with "Auto" set the matching DialogResult and close the form. Any other id
        /// goes to OnDialogButton and the form stays open.
        /// </summary>
        private void MyDialogButtons_OnClick(object Value1, string Value2)
        {
            if (Value2 == "AutoCancel")
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
                return;
            }
            else if (Value2 == "AutoOK")
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
                return;
            }
            else if (Value2 == "AutoYes")
            {
                this.DialogResult = DialogResult.Yes;
                this.Close();
                return;
            }
            else if (Value2 == "AutoNo")
            {
                this.DialogResult = DialogResult.No;
                this.Close();
                return;
            }

            this.OnDialogButton(Value2);
        }

        public virtual void OnDialogOldColor()
        {
        }

        public virtual void OnDialogButton(string Id)
        {
        }

        public void ClearDialogButtons()
        {
            if (MyDialogButtons != null)
            {
                MyDialogButtons.Clear();
            }
        }

        /// <summary>
        /// Returns 0 when no dialog buttons were added, so callers can use it directly as a width
        /// floor.
        /// </summary>
        public int GetMinDialogButtonWidth()
        {
            if (MyDialogButtons == null) return 0;
            return MyDialogButtons.GetMinWidth();
        }

        public void AddDialogButton(DialogButtonTypes NewType)
        {
            if (MyDialogButtons == null)
            {
                MyDialogButtons = new DialogButtons();
                MyDialogButtons.OnClick += new VObjectString(MyDialogButtons_OnClick);
                MyDialogButtons.OnOldColor += new VObject(MyDialogButtons_OnOldColor);
                Controls.Add(MyDialogButtons);
            }
            MyDialogButtons.Add(NewType);
        }

        public void AddDialogColors(HCColor OldColor, HCColor NewColor)
        {
            if (MyDialogButtons == null)
            {
                MyDialogButtons = new DialogButtons();
                MyDialogButtons.OnClick += new VObjectString(MyDialogButtons_OnClick);
                MyDialogButtons.OnOldColor += new VObject(MyDialogButtons_OnOldColor);
                Controls.Add(MyDialogButtons);
            }
            MyDialogButtons.AddColors(OldColor, NewColor);
        }

        protected internal virtual void OnToolBarSelectRecent(object Value1, string Value2)
        {
        }

        protected internal virtual void OnToolBarSelect(object Value1, string NewId)
        {
        }

        void MyToolBar_OnHeightChanged()
        {
            // OnResize ignores its argument, so null is passed to re-run the layout after the
            // toolbar height changes.
            OnResize(null);
        }

        void MyMin_OnClick()
        {
            Minimize();
        }

        void MyMax_OnClick()
        {
            // Calling UpdateMax while the form is still normal stores its current normal bounds
            // before maximizing, so LoadMax can restore them later.
            if (!IsMaximized)
                UpdateMax();
            SetMaximize(!IsMaximized);
        }

        void MyClose_OnClick()
        {
            Close();
        }

        protected void LoadMax(bool HasParent)
        {
            LoadMax(HasParent, false);
        }

        public void LoadMax()
        {
            LoadMax(MyFormMaxHasParent, MyFormMaxDefault);
        }

        /// <summary>
        /// Restores the saved state using keys built from the runtime type name plus "Max" and
        /// "Bounds". Bounds are stored as "left,top,width,height". A form that is not sizeable
        /// never restores as maximized. For a maximized restore only the stored location is applied
        /// before Maximize(true), and width and height are ignored.
        /// </summary>
        protected void LoadMax(bool HasParent, bool Default)
        {
            this.MyFormMaxHasParent = HasParent;
            this.MyFormMaxDefault = Default;
            this.MyMaxFormName = this.GetType().Name;

            bool Temp = IsSizeable && SoftwareSettings.GetBoolean(MyMaxFormName + "Max", Default);
            if (Temp)
            {
                FormMax = true;
                string TempSettings = SoftwareSettings.GetString(MyMaxFormName + "Bounds", null);
                if (TempSettings != null)
                {
                    string[] TempArray = TempSettings.Split(','); 
                    // A stored value without exactly four comma-separated parts is ignored.
                    if (TempArray.Length == 4)
                    {
                        int[] MyNumbers = new int[4];
                        for (int i = 0; i < MyNumbers.Length; i++)
                            MyNumbers[i] = Tools.ToInt(TempArray[i]);
                        Location = new HCPoint(MyNumbers[0], MyNumbers[1]);
                    }
                }
                Maximize(true);
                return;
            }
            else
            {
                string TempSettings = SoftwareSettings.GetString(MyMaxFormName + "Bounds", null);
                if (TempSettings != null)
                {
                    string[] TempArray = TempSettings.Split(',');
                    if (TempArray.Length == 4)
                    {
                        int[] MyNumbers = new int[4];
                        for (int i = 0; i < MyNumbers.Length; i++)
                            MyNumbers[i] = Tools.ToInt(TempArray[i]);

                        // Stored sizes below the minimum are raised to it. For example,
                        // "100,50,120,40" with a minimum of 180 by 34 becomes 180 wide and 40
                        // high.
                        if (MyNumbers[2] < MinimumSize.Width)
                            MyNumbers[2] = MinimumSize.Width;
                        if (MyNumbers[3] < MinimumSize.Height)
                            MyNumbers[3] = MinimumSize.Height;

                        HCRectangle NewBounds = new HCRectangle(
                            MyNumbers[0],
                            MyNumbers[1],
                            MyNumbers[2],
                            MyNumbers[3]);

                        // The bounds are applied only if one working area holds them completely. A
                        // window that spans two screens, or lies on a screen no longer present,
                        // falls back to centering.
                        HCRectangle[] TempBounds = SystemInformation.GetAllWorkingAreas();
                        for (int j = 0; j < TempBounds.Length; j++)
                        {
                            if (TempBounds[j].Contains(NewBounds))
                            {
                                // Manual start position makes WinForms keep the assigned location
                                // instead of choosing its own.
                                StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                                // A form that is not sizeable keeps its own size and takes only
                                // the stored location.
                                if (IsSizeable)
                                    Bounds = NewBounds;
                                else Location = NewBounds.Location;
                                return;
                            }
                        }
                    }
                }
                if (HasParent)
                    CenterParent();
                else Center();
                return;
            }
        }

        private void UpdateMax()
        {
            // Nothing is stored before LoadMax has set the settings key name.
            if (!String.IsNullOrEmpty(MyMaxFormName))
            {
                // Entering maximized writes the flag once; the FormMax guard stops repeated writes
                // on later deactivations.
                if (IsMaximized && !FormMax)
                {
                    FormMax = true;
                    SoftwareSettings.SetBoolean(MyMaxFormName + "Max", true);
                    SoftwareSettings.Save();
                }
                else if ((IsNormal && FormMax) || (IsNormal && LastBounds != Bounds))
                {
                    FormMax = false;
                    LastBounds = Bounds;
                    if (IsSizeable)
                        SoftwareSettings.SetBoolean(MyMaxFormName + "Max", false);
                    SoftwareSettings.SetString(MyMaxFormName + "Bounds",
                          Bounds.Left + "," + Bounds.Top + "," + Bounds.Width + "," + Bounds.Height);
                    SoftwareSettings.Save();
                }
            }
        }

        private void OnStartRender()
        {
            // Each global render start adds one suspension level, so every start must be paired
            // with an end or painting stays held.
            Rendering = false;
        }

        private void OnEndRender()
        {
            Rendering = true;
        }

        private void ArtColors_OnInterfaceChanged()
        {
            // An interface change invalidates the whole client area. The surrounding suspension
            // makes it one flush rather than an immediate paint.
            Rendering = false;
            AddInvalidate();
            Rendering = true;
        }

        public void Show()
        {
            // Showing resets the suspension depth to 0, dropping any unmatched suspensions, and
            // presets Cancel so closing without a dialog button reports Cancel.
            MyRendering = 0;
            DialogResult = DialogResult.Cancel;
            base.Show();
        }

        public DialogResult ShowDialog(HCForm NewForm)
        {
            MyRendering = 0;
            DialogResult = DialogResult.Cancel; 
            base.ShowDialog(NewForm);
            return DialogResult;
        }

        public DialogResult TSShowDialog()
        {
            // From another thread the dialog is shown through Invoke, and the form's DialogResult
            // is read afterwards; on the UI thread the result is returned directly.
            if (InvokeRequired)
                Invoke(new ResEmpty(ShowDialog));
            else return ShowDialog();
            return DialogResult;
        }

        public DialogResult ShowDialog()
        {
            MyRendering = 0;
            DialogResult = DialogResult.Cancel;
            base.ShowDialog();
            return DialogResult;
        }

        public void Maximize(bool Max)
        {
            // The state change is wrapped in a suspension so its invalidations are painted once.
            Rendering = false;
            SetMaximize(Max);
            Rendering = true;
        }

        /// <summary>
        /// Gives the area inside the custom frame: the border on every side and the title bar on
        /// top, minus one more pixel in each direction. For example, width 800 with border 4 gives
        /// an inner width of 791. Unlike InnerBounds it does not account for the toolbar or dialog
        /// buttons.
        /// </summary>
        public HCRectangle GetInnerBounds()
        {
            if (SystemInformation.CustomTitlebar)
            {
                int MyBorder = SystemInformation.GetFormBorder(IsMaximized);
                int MyTitle = SystemInformation.TitleHeight;
                return new HCRectangle(MyBorder,
                    MyTitle + MyBorder,
                    Width - MyBorder - MyBorder - 1,
                    Height - MyBorder - MyTitle - MyBorder - 1);
            }
            else return new HCRectangle(0, 0, ClientSize.Width, ClientSize.Height);
        }

        public bool AllowArrowTabbing
        {
            get
            {
                return MyAllowArrowTabbing;
            }
            set
            {
                MyAllowArrowTabbing = value;
            }
        }

        public bool AllowTabbing
        {
            get
            {
                return MyAllowTabbing;
            }
            set
            {
                MyAllowTabbing = value;
            }
        }

        public bool Rendering
        {
            get
            {
                return MyRendering == 0;
            }
            // false adds one level and true removes one, so calls nest. For example, OnResize
            // (depth 1) calling HidePopups (depth 2, then back to 1) flushes only when OnResize
            // sets true and the depth reaches 0.
            set
            {
                if (value)
                    MyRendering--;
                else MyRendering++;
                // Pending areas are dropped without invalidating when the form is not visible.
                if (MyRendering == 0 && !MyWaiting.IsEmpty)
                {
                    if (Visible)
                        Invalidate(MyWaiting.GetBounds());
                    MyWaiting.Clear();
                }
            }
        }

        public HCControl HiddenActive
        {
            get
            {
                return MyHiddenActive;
            }
            set
            {
                MyHiddenActive = value;
            }
        }

        protected override void OnDeactivate(EventArgs e)
        {
            // Order matters: popups close, the focused control is remembered and then blurred, and
            // the hovered control gets a leave. MyLastMouseHit itself is kept. Bounds and
            // maximized state are saved after the suspension ends.
            Rendering = false;
            HidePopups();
            HiddenActive = Tools.ActiveControl;
            if (Tools.ActiveControl != null) Tools.ActiveControl.Blur();
            if (MyLastMouseHit != null)
                MyLastMouseHit.OnMouseLeave();
            CheckTrial();
            MyFormCloseButton.Invalidate();
            Cursor = HCCursor.Arrow;
            Rendering = true;
            this.UpdateMax();
            base.OnDeactivate(e);
        }

        protected override void OnActivated(EventArgs e)
        {
            Rendering = false;
            HidePopups();
            if (HiddenActive != null)
            {
                HiddenActive.Focus();
                ActiveControl = null;
            }
            else Controls.SelectAnyControl();
            MyFormCloseButton.Invalidate();
            Rendering = true;
            base.OnActivated(e);
        }

        void CheckTrial()
        {
            if (System.DateTime.Now.Second % 3 == 0)
            {
                // iDays stays -1 when the stored value is malformed, its dates fail the order
                // check below, or anything in the block throws.
                int iDays = -1;
                try
                {
                    string iFiveStart = SoftwareSettings.GetGlobalString(MouseCache.E5 + Keyboard.F20);
                    if (!String.IsNullOrEmpty(iFiveStart))
                    {
                        // The stored value is two date strings separated by '-'.
                        string[] iFiveFive = iFiveStart.Split('-');
                        if (iFiveFive.Length == 2)
                        {
                            DateTime iNow = System.DateTime.Now;
                            DateTime iFive = Tools.StringToDateTime(iFiveFive[0]).Date;
                            DateTime iFiveEnd = Tools.StringToDateTime(iFiveFive[1]).Date;

                            // Days are computed only when start <= end <= now. The result is start
                            // plus Keyboard.F14 days minus now, and TimeSpan.Days drops the
                            // fractional day.
                            if (!(iFiveEnd < iFive || iNow < iFiveEnd || iNow < iFive))
                            {
                                iDays = (iFive.AddDays(Keyboard.F14) - iNow).Days;
                            }
                        }
                    }
                    else
                    {
                        if (SoftwareSettings.SoftwareName != null)
                            iDays = Keyboard.F15();
                        else iDays = 1;
                    }
                }
                catch
                {
                }
                // The exit path runs only when IsL is false, iDays is negative, Keyboard.F5 is
                // set, Keyboard.F7 is not a 12-character string and Tools.DD is false.
                if (!IsL && iDays < 0 && Keyboard.F5)
                {
                    if (Keyboard.F7 == null || Keyboard.F7.Length != 12)
                    {
                        if (!Tools.DD)
                        {
                            // The counter key joins E29, the build number and DateTime.Now.Ticks /
                            // 3600000000. Ticks are 100 ns, so the key changes every 360 seconds.
                            // The increment is saved before the application exits.
                            int N = SoftwareSettings.GetInteger(MouseCache.E29 +
                                Tools.Version.Build.ToString() + (System.DateTime.Now.Ticks / 3600000000), 0);
                            SoftwareSettings.SetInteger(MouseCache.E29 +
                                Tools.Version.Build.ToString() + (System.DateTime.Now.Ticks / 3600000000), N + 1);
                            SoftwareSettings.Save();

                            PeldeLia.SystemInformation.Exit();
                            Controls.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always false in this class; subclasses may override it.
        /// </summary>
        public virtual bool IsL
        {
            get
            {
                return false;
            }
        }

        public HCControlList Controls
        {
            get
            {
                return MyControls;
            }
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            // The hovered control handles the double-click first. Only if it returns false does a
            // double-click above TitleHeight (in client coordinates) toggle maximize, and only on
            // sizeable forms with the custom title bar.
            if (MyLastMouseHit != null && MyLastMouseHit.OnDoubleClick())
                return;
            if (IsSizeable && SystemInformation.CustomTitlebar)
            {
                HCPoint NewPos = SystemInformation.CursorPosition;
                NewPos = PointToClient(NewPos);
                int MyTitle = SystemInformation.TitleHeight;
                if (NewPos.Y < MyTitle)
                {
                    SetMaximize(!IsMaximized);
                }
            }
        }

        protected override void OnBaseMouseDown(HCMouseEvent e)
        {
            // A press hides any tooltip and hit-tests first. Only then does it start the grab and
            // record LastGrab, which the next move uses as its reference point.
            SetTip(null, 0, 0);
            MouseDownEvent(e);
            MyGrabbed = true;
            LastGrab = new HCPoint(e.X, e.Y);
        }

        protected override void OnBaseMouseUp(HCMouseEvent e)
        {
            // The release is delivered before MyGrabbed is cleared.
            SetTip(null, 0, 0);
            MouseUpEvent(e);
            MyGrabbed = false;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // The pointer left the window, so the hovered control gets its leave and is forgotten.
            // The next move then treats whatever is under the pointer as newly entered.
            SetTip(null, 0, 0);
            if (MyLastMouseHit != null)
            {
                MyLastMouseHit.OnMouseLeave();
                MyLastMouseHit = null;
            }
        }

        protected override void OnBaseMouseMove(HCMouseEvent e)
        {
            HCControl NewHit = null;
            if (MyGrabbed)
            {
                // While grabbed, the target stays the pressed control even outside its bounds. The
                // event is shifted into its coordinates: with its host origin at (50,20), a
                // pointer at (70,25) becomes (20,5).
                NewHit = MyLastMouseHit;
                if (MyLastMouseHit != null)
                {
                    HCPoint AddPoint = MyLastMouseHit.PointToHost(new HCPoint());
                    HCPoint m = new HCPoint(e.X - AddPoint.X, e.Y - AddPoint.Y);
                    MyLastMouseHit.HitMouseMove(new HCMouseEvent(m.X, m.Y, e.Button, e.Delta));
                }
                // A frame grab adjusts the form by the pointer's offset from LastGrab, inside a
                // suspension so the resize paints once.
                if (MyOverGrab != FormGrab.None)
                {
                    Rendering = false;
                    int OverX = e.X - LastGrab.X;
                    int OverY = e.Y - LastGrab.Y;
                    switch (MyOverGrab)
                    {
                        case FormGrab.Title:
                            // Moving the form moves its client origin together with the pointer,
                            // so the pointer keeps the same client position and LastGrab stays
                            // unchanged.
                            Location = new HCPoint(Location.X + OverX, Location.Y + OverY);
                            break;

                        case FormGrab.TopLeft:
                            // Both X and Y move the origin here, so, as with the title, LastGrab
                            // is not advanced.
                            Bounds = new HCRectangle(Bounds.X + OverX, Bounds.Y + OverY, Bounds.Width - OverX, Bounds.Height - OverY);
                            break;

                        case FormGrab.TopRight:
                            // Y moves the origin but X does not. For example, a grab at x 795 with
                            // the pointer now at 805 widens the form by 10, and LastGrab.X becomes
                            // 805 so the next step measures from there.
                            Bounds = new HCRectangle(Bounds.X, Bounds.Y + OverY, Bounds.Width + OverX, Bounds.Height - OverY);
                            LastGrab.X += OverX;
                            break;
                        
                        case FormGrab.BottomRight:
                            // Neither axis moves the origin, so both LastGrab coordinates advance
                            // by the applied offset.
                            Bounds = new HCRectangle(Bounds.X, Bounds.Y, Bounds.Width + OverX, Bounds.Height + OverY);
                            LastGrab.X += OverX;
                            LastGrab.Y += OverY;
                            break;
                        
                        case FormGrab.BottomLeft:
                            Bounds = new HCRectangle(Bounds.X + OverX, Bounds.Y, Bounds.Width - OverX, Bounds.Height + OverY);
                            LastGrab.Y += OverY;
                            break;
                        
                        case FormGrab.Top:
                            // Dragging the top edge moves the origin along with the pointer, so
                            // LastGrab stays unchanged, as in the Left case below.
                            Bounds = new HCRectangle(Bounds.X, Bounds.Y + OverY, Bounds.Width, Bounds.Height - OverY);
                            break;
                        
                        case FormGrab.Bottom:
                            Bounds = new HCRectangle(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height + OverY);
                            LastGrab.Y += OverY;
                            break;
                        
                        case FormGrab.Left:
                            Bounds = new HCRectangle(Bounds.X + OverX, Bounds.Y, Bounds.Width - OverX, Bounds.Height);
                            break;

                        case FormGrab.Right:
                            Bounds = new HCRectangle(Bounds.X, Bounds.Y, Bounds.Width + OverX, Bounds.Height);
                            LastGrab.X += OverX;
                            break;

                    }
                    Rendering = true;
                }
            }
            else
            {
                // Without a button held, the move only classifies the frame region under the
                // pointer and chooses the default cursor.
                HCCursor NewCursor = DefaultCursor;
                // Maximized forms and forms with the native title bar have no grab regions.
                if (IsMaximized || !SystemInformation.CustomTitlebar)
                    MyOverGrab = FormGrab.None;
                else if (!IsSizeable)
                {
                    int MyTitle = SystemInformation.TitleHeight;
                    // The title region stops at the right edge of the title text box and excludes
                    // the toolbar's search box. That way caption buttons and search input are not
                    // drag handles.
                    if (e.Y < MyTitle && e.X < GetTextBox().Right &&
                        (MyToolBar == null || !ToolBar.GetSearchBounds().Contains(e.Location)))
                    {
                        MyOverGrab = FormGrab.Title;
                        NewCursor = HCCursor.Arrow;
                    }
                    else
                    {
                        MyOverGrab = FormGrab.None;
                        NewCursor = HCCursor.Arrow;
                    }
                    DefaultCursor = NewCursor;
                }
                else
                {
                    int MyBorder = SystemInformation.GetFormBorder(IsMaximized);
                    int MyTitle = SystemInformation.TitleHeight;

                    // Corners are checked before edges, so a point within MyBorder of two edges
                    // gets a diagonal resize. For example, with border 4, point (2,2) is TopLeft
                    // and (2,50) is Left.
                    if (e.X < MyBorder && e.Y < MyBorder)
                    {
                        MyOverGrab = FormGrab.TopLeft;
                        NewCursor = HCCursor.SizeNWSE;
                    }
                    else if (e.X > Width - MyBorder && e.Y < MyBorder)
                    {
                        MyOverGrab = FormGrab.TopRight;
                        NewCursor = HCCursor.SizeNESW;
                    }
                    else if (e.X > Width - MyBorder && e.Y > Height - MyBorder)
                    {
                        MyOverGrab = FormGrab.BottomRight;
                        NewCursor = HCCursor.SizeNWSE;
                    }
                    else if (e.X < MyBorder && e.Y > Height - MyBorder)
                    {
                        MyOverGrab = FormGrab.BottomLeft;
                        NewCursor = HCCursor.SizeNESW;
                    }
                    else if (e.Y < MyBorder)
                    {
                        MyOverGrab = FormGrab.Top;
                        NewCursor = HCCursor.SizeNS;
                    }
                    else if (e.Y > Height - MyBorder)
                    {
                        MyOverGrab = FormGrab.Bottom;
                        NewCursor = HCCursor.SizeNS;
                    }
                    else if (e.X < MyBorder)
                    {
                        MyOverGrab = FormGrab.Left;
                        NewCursor = HCCursor.SizeWE;
                    }
                    else if (e.X > Width - MyBorder)
                    {
                        MyOverGrab = FormGrab.Right;
                        NewCursor = HCCursor.SizeWE;
                    }
                    else if (e.Y < (MyTitle + SystemInformation.GetFormBorder(IsMaximized)) 
                        && e.X < GetTextBox().Right
                        && (MyToolBar == null || !ToolBar.GetSearchBounds().Contains(e.Location)))
                    {
                        MyOverGrab = FormGrab.Title;
                        NewCursor = HCCursor.Arrow;
                    }
                    else
                    {
                        MyOverGrab = FormGrab.None;
                        NewCursor = HCCursor.Arrow;
                    }

                    DefaultCursor = NewCursor;
                }
                bool MyHit = false;
                // Popups are tested from the top of the stack down. A hit in any popup keeps the
                // controls below from being tested.
                for (int i = MyPopups.Count - 1; i >= 0; i--)
                {
                    NewHit = MyPopups[i].HitTest(HitTests.MouseMove, e);
                    if (NewHit != null)
                    {
                        MyHit = true;
                        break;
                    }
                }

                if (!MyHit && MyControls != null)
                {
                    // Top-level controls are tested in index order, and the first control
                    // returning a hit is taken.
                    for (int i = 0; i < MyControls.Count; i++)
                    {
                        NewHit = MyControls[i].HitTest(HitTests.MouseMove, e);
                        if (NewHit != null) break;
                    }
                }
            }

            Rendering = false;
            // On a hover change, the old control gets a leave before the new one gets an enter,
            // and the cursor comes from the new control or falls back to DefaultCursor.
            if (MyLastMouseHit != NewHit)
            {
                if (MyLastMouseHit != null)
                    MyLastMouseHit.OnMouseLeave();
                MyLastMouseHit = NewHit;
                if (MyLastMouseHit != null)
                {
                    Cursor = MyLastMouseHit.Cursor;
                    MyLastMouseHit.OnMouseEnter();
                }
                else Cursor = DefaultCursor;

                // Hovering a control without a tip hides the tip. A control with a tip starts the
                // 300 ms timer, unless one is already pending or the form is disposed.
                if (MyLastMouseHit == null || MyLastMouseHit.Tip == null)
                    SetTip(null, 0, 0);
                else if (MyTipTimer == null && !IsDisposed)
                {
                    MyTipTimer = new HCSafeTimer(OnTimerTick, 300, 300);
                }
            }
            else
            {
                // Moving within the same control restarts the 300 ms countdown, so the tip appears
                // only after the pointer has rested that long. If Change throws, the timer is
                // dropped.
                if (MyTipTimer != null)
                {
                    try
                    {
                        MyTipTimer.Change(300, 300);
                    }
                    catch
                    {
                        MyTipTimer = null;
                    }
                }
                if (MyLastMouseHit != null) Cursor = MyLastMouseHit.Cursor;
                else Cursor = DefaultCursor;
            }
            Rendering = true;
        }

        protected override void OnBaseMouseWheel(HCMouseEvent re)
        {
            Rendering = false;

            bool MyHit = false;
            // With popups open, a focused control that allows the wheel gets it wherever the
            // pointer is. Otherwise popups from the top down, then the controls, are hit-tested,
            // and the first hit consumes it.
            if (MyPopups.Count > 0 && GetActiveControl() != null && GetActiveControl().AllowWheel)
            {
                GetActiveControl().OnMouseWheel(re);
                MyHit = true;
            }
            else
            {
                for (int i = MyPopups.Count - 1; i >= 0; i--)
                {
                    if (MyPopups[i].HitTest(HitTests.MouseWheel, re) != null)
                    {
                        MyHit = true;
                        break;
                    }
                }

                if (!MyHit)
                {
                    for (int i = 0; i < MyControls.Count; i++)
                    {
                        if (MyControls[i].HitTest(HitTests.MouseWheel, re) != null)
                        {
                            break;
                        }
                    }
                }
            }
            Rendering = true;
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is disposed first so no tooltip tick runs against a disposed form. The
            // control list is then disposed and cleared, which is why other members check
            // MyControls for null.
            if (MyTipTimer != null)
            {
                MyTipTimer.Dispose();
                MyTipTimer = null;
            }
            if (MyControls != null)
            {
                MyControls.Dispose();
                MyControls = null;
            }
            // The interface and render handlers are removed so the static events do not keep a
            // disposed form reachable.
            ArtColors.OnInterfaceChanged -= new VEmpty(ArtColors_OnInterfaceChanged);
            DrarevexSettings.OnStartRender -= new VEmpty(OnStartRender);
            DrarevexSettings.OnEndRender -= new VEmpty(OnEndRender);
            base.Dispose(disposing);
        }

        ~HCForm()
        {
            // The finalizer only stops a pending tooltip timer.
            if (MyTipTimer != null)
            {
                MyTipTimer.Dispose();
                MyTipTimer = null;
            }
        }

        public override void OnBaseClosing(HCCancelEvent e)
        {
            // Stopping the timer when closing keeps a pending tooltip from appearing on a closing
            // form.
            if (MyTipTimer != null)
            {
                MyTipTimer.Dispose();
                MyTipTimer = null;
            }
            base.OnBaseClosing(e);
        }

        /// <summary>
        /// Timer callback. It disposes the timer first so each hover gives a single tick, and skips
        /// the tip while popups are open. It shows the tip only if the form is visible, not
        /// disposed and the active WinForms form. It marshals to the UI thread when needed and
        /// ignores exceptions from Invoke.
        /// </summary>
        private void OnTimerTick(object State)
        {
            if (MyTipTimer != null)
            {
                MyTipTimer.Dispose();
                MyTipTimer = null;
            }
            if (MyPopups.Count == 0)
            {
                SystemInformation.DoEvents();
                if (!IsDisposed && Visible && System.Windows.Forms.Form.ActiveForm == this)
                {
                    if (InvokeRequired)
                    {
                        try
                        {
                            this.Invoke(new VEmpty(TSOnTimerTick));
                        }
                        catch
                        {
                        }
                    }
                    else
                        TSOnTimerTick();
                }
            }
        }

        private void TSOnTimerTick()
        {
            // The hovered control is checked again here because it may have changed between the
            // timer tick and this call.
            if (MyLastMouseHit != null && MyLastMouseHit.Tip != null)
            {
                HCPoint m = HCBaseForm.MousePosition;
                m = PointToClient(m);
                SetTip(MyLastMouseHit.Tip, m.X, m.Y);
            }
        }

        /// <summary>
        /// Shows arbitrary text at the pointer. The next hover change, press or key tabbing
        /// replaces or hides it.
        /// </summary>
        public void ShowTip(LangText Text)
        {
            HCTooltip NewTip = new HCTooltip(Text);
            HCPoint m = HCBaseForm.MousePosition;
            m = PointToClient(m);
            SetTip(NewTip, m.X, m.Y);
        }

        public void HideTip()
        {
            if (MyTip != null)
                SetTip(null, 0, 0);
        }

        /// <summary>
        /// Besides hiding the tip, this forgets the hovered control without sending it a leave, so
        /// the next move sends an enter to whatever is under the pointer.
        /// </summary>
        public void ResetTip()
        {
            if (MyTip != null)
                SetTip(null, 0, 0);
            MyLastMouseHit = null;
        }

        private void SetTip(HCTooltip value, int X, int Y)
        {
            // Setting the tooltip already shown does nothing.
            if (MyTip != value)
            {
                Rendering = false;
                if (MyTip != null)
                {
                    // The old area is invalidated after MyTip is cleared, so the repaint no longer
                    // draws the old tip.
                    HCRectangle TempBounds = MyTip.Bounds;
                    MyTip = null;
                    AddInvalidate(TempBounds);
                }
                MyTip = value;
                if (MyTip != null)
                {
                    HCGraphics TempGraphics = CreateGraphics(); 
                    MyTip.Measure(TempGraphics);
                    TempGraphics.Dispose();
                    // The tip is placed 12 left and 24 below the point, then pulled back inside
                    // the client area with a 10-pixel margin. For example, client width 400, tip
                    // width 100 and X 380 give 368, whose right edge 468 overflows, so X becomes
                    // 290.
                    MyTip.Location = new HCPoint(X - 12, Y + 24);
                    if (MyTip.Bounds.Right > ClientSize.Width)
                        MyTip.Location = new HCPoint(ClientSize.Width - MyTip.Bounds.Width - 10, MyTip.Location.Y);
                    if (MyTip.Bounds.Bottom > ClientSize.Height)
                        MyTip.Location = new HCPoint(MyTip.Location.X, ClientSize.Height - MyTip.Bounds.Height - 10);
                    if (MyTip.Bounds.Left < 0)
                        MyTip.Location = new HCPoint(10, MyTip.Location.Y);
                    if (MyTip.Bounds.Top < 0)
                        MyTip.Location = new HCPoint(MyTip.Location.X, 10);
                    AddInvalidate(MyTip.Bounds);
                }
                Rendering = true;
            }
        }

        private void MouseDownEvent(HCMouseEvent e)
        {
            bool MyHit = false;
            int MyOldCount = MyPopups.Count;
            if (MyPopups.Count > 0)
            {
                // Popups are hit-tested from the top down, and MyLastMouseHit takes each result,
                // null included.
                for (int i = MyPopups.Count - 1; i >= 0; i--)
                {
                    MyLastMouseHit = MyPopups[i].HitTest(HitTests.MouseDown, e);
                    if (MyLastMouseHit != null)
                    {
                        MyHit = true;
                        break;
                    }
                }
            }
            if (!MyHit && MyControls != null)
            {
                // A press outside every popup closes them all before the controls are hit-tested.
                HidePopups();
                for (int i = 0; i < MyControls.Count; i++)
                {
                    MyLastMouseHit = MyControls[i].HitTest(HitTests.MouseDown, e);
                    if (MyLastMouseHit != null) break;
                }
            }
            // This runs when a popup was hit and the press neither opened nor closed popups.
            // Popups stacked above the one holding the hit control are then closed. For example,
            // with stack [A, B, C], a click inside A removes C and then B.
            if (MyPopups.Count > 0 && MyOldCount == MyPopups.Count)
            {
                HCPopup MyNew = FindPopup(MyLastMouseHit);
                if (MyNew != null && MyPopups[MyPopups.Count - 1] != MyNew)
                {
                    Rendering = false;
                    for (int i = MyPopups.Count - 1; i >= 0; i--)
                    {
                        HCPopup MyPopup = MyPopups[i];
                        if (MyPopup == MyNew) break;
                        MyPopups.RemoveAt(i);
                        AddInvalidate(MyPopup.Bounds);
                    }
                    Rendering = true;
                }
            }
        }

        /// <summary>
        /// Walks up the parent chain and returns the first HCPopup found, or null when the control
        /// is not inside a popup.
        /// </summary>
        private HCPopup FindPopup(HCControl NewControl)
        {
            while (NewControl != null)
            {
                if (NewControl is HCPopup) return (HCPopup)NewControl;
                NewControl = NewControl.Parent;
            }
            return null;
        }

        private void MouseUpEvent(HCMouseEvent e)
        {
            if (MyLastMouseHit != null)
            {
                HCPoint AddPoint = MyLastMouseHit.PointToHost(new HCPoint());
                HCPoint m = new HCPoint(e.X - AddPoint.X, e.Y - AddPoint.Y);
                // The release is delivered in the pressed control's own coordinates, the same
                // shift used for grabbed moves.
                MyLastMouseHit.HitMouseUp(new HCMouseEvent(m.X, m.Y, e.Button, e.Delta));
                
                // The null check is repeated because HitMouseUp can run code such as ResetTip that
                // clears MyLastMouseHit. A leave is sent when the control became hidden or
                // disabled or the pointer was released outside its bounds. MyLastMouseHit is kept
                // until the next move.
                if (MyLastMouseHit != null && 
                    (!MyLastMouseHit.Visible || !MyLastMouseHit.Enabled ||
                    !new HCRectangle(0, 0, MyLastMouseHit.Bounds.Width, MyLastMouseHit.Bounds.Height).Contains(m)))
                    MyLastMouseHit.OnMouseLeave();
            }
        }

        protected void HCControls(HCEvent e)
        {
            if (MyControls != null)
            {
                for (int i = 0; i < MyControls.Count; i++)
                {
                    HCControl C = MyControls[i];
                    // Only visible controls with a non-empty area that meet the clip are painted.
                    // Each gets its own saved graphics state, translated to its Left/Top and
                    // optionally clipped, and the state is restored before the next control.
                    if (C.Visible && e.Clip.IntersectsWith(C.Bounds) && C.Bounds.Width > 0 && C.Bounds.Height > 0)
                    {
                        e.Graphics.SaveState();
                        e.Graphics.TranslateTransform(C.Left, C.Top);
                        if (C.ClipBounds) e.Graphics.ClipRectangle(new HCRectangle(
                            C.Bounds.Left - C.Left, C.Bounds.Top - C.Top,
                            C.Bounds.Width, C.Bounds.Height), GraphicsClipTypes.Intersect);
                        C.OnRender(e);
                        e.Graphics.RestoreState();
                    }
                }
            }
        }

        protected void RenderPopups(HCEvent e)
        {
            // Popups are painted in stack order, so later popups cover earlier ones. There is no
            // visibility check here.
            for (int i = 0; i < MyPopups.Count; i++)
            {
                if (e.Clip.IntersectsWith(MyPopups[i].Bounds) && MyPopups[i].Bounds.Width > 0 && MyPopups[i].Bounds.Height > 0)
                {
                    e.Graphics.SaveState();
                    e.Graphics.TranslateTransform(MyPopups[i].Left, MyPopups[i].Top);
                    MyPopups[i].OnRender(e);
                    e.Graphics.RestoreState();
                }
            }
        }

        protected override void OnBaseKeyDown(HCKeyEvent e)
        {
            HCControl NewActive = GetActiveControl();
            // Keys go to the focused control, or to the focused popup control while popups are
            // open. It must belong to this form and be visible and enabled. That control is
            // remembered for key-up.
            if (NewActive != null && NewActive.Controls.HostForm == this &&
                NewActive.Visible && NewActive.Enabled)
            {
                MyLastKeyDown = NewActive;
                NewActive.OnKeyDown(e);
            }
        }

        protected override void OnBaseKeyUp(HCKeyEvent e)
        {
            // Key-up goes to the control that took the key-down, so focus changes made by the
            // key-down do not redirect the release.
            HCControl NewActive = MyLastKeyDown;
            if (NewActive != null && NewActive.Controls.HostForm == this &&
                NewActive.Visible && NewActive.Enabled)
            {
                NewActive.OnKeyUp(e);
            }
        }

        protected override void OnBaseKeyPress(HCKeyEvent e)
        {
            HCControl NewActive = GetActiveControl();
            if (NewActive != null && NewActive.Controls.HostForm == this &&
                NewActive.Visible && NewActive.Enabled)
            {
                NewActive.OnKeyPress(e);
            }
        }

        /// <summary>
        /// Sets the outer size from a wanted inner size. With the custom title bar: inner 400 by
        /// 300, border 4, title 30 and no dialog buttons give 408 by 338. With the native title bar
        /// the title counts as 0, and fixed 16 and 38 pixel allowances are added instead.
        /// </summary>
        public void SetInnerSize(HCSize NewSize)
        {
            int MyBorder = SystemInformation.GetFormBorder(IsMaximized);
            int MyTitle = SystemInformation.TitleHeight;
            if (!SystemInformation.CustomTitlebar)
                MyTitle = 0;

            if (SystemInformation.CustomTitlebar)
            {
                if (MyDialogButtons == null)
                    Size = new HCSize(NewSize.Width + MyBorder * 2,
                        NewSize.Height + MyBorder * 2 + MyTitle);
                else Size = new HCSize(NewSize.Width + MyBorder * 2,
                       NewSize.Height + MyBorder * 2 + MyTitle + Art.DialogButtonHeight);
            }
            else
            {
                if (MyDialogButtons == null)
                    Size = new HCSize(16 + NewSize.Width + MyBorder * 2,
                        38 + NewSize.Height + MyBorder * 2 + MyTitle);
                else Size = new HCSize(16 + NewSize.Width + MyBorder * 2,
                       38 + NewSize.Height + MyBorder * 2 + MyTitle + Art.DialogButtonHeight);
            }
        }

        public HCRectangle InnerBounds
        {
            // Reading this also lays out the dialog-button strip and limits the toolbar's allowed
            // bounds, so layout code depends on reading it. The result is the client area left
            // after those parts.
            get
            {
                int Extra = 0;
                if (MyDialogButtons != null)
                    Extra = Art.DialogButtonHeight + Art.Gap;

                // Fullscreen has no border or title, and the dialog strip spans the full width at
                // the bottom. Toolbar position "Left", "Right" or "Bottom" moves the toolbar
                // strip, and any other value puts it on top below the menu.
                if (Fullscreen)
                {
                    if (MyDialogButtons != null)
                    {
                        MyDialogButtons.Bounds = new HCRectangle(0, ClientSize.Height - Extra,
                            ClientSize.Width, Extra);
                    }

                    if (MyToolBar != null)
                    {
                        MyToolBar.AllowedBounds(new HCRectangle(0, 0,
                            ClientSize.Width, ClientSize.Height - Extra), false);
                        switch (Art.ToolbarPosition)
                        {
                            case "Left":
                                return new HCRectangle(MyToolBar.ToolbarWidth, MyToolBar.MenuHeight,
                            ClientSize.Width - MyToolBar.ToolbarWidth, ClientSize.Height - Extra - MyToolBar.MenuHeight);
                            case "Right":
                                return new HCRectangle(0, MyToolBar.MenuHeight,
                            ClientSize.Width - MyToolBar.ToolbarWidth, ClientSize.Height - Extra - MyToolBar.MenuHeight);
                            case "Bottom":
                                return new HCRectangle(0, MyToolBar.MenuHeight,
                            ClientSize.Width, ClientSize.Height - MyToolBar.ToolbarHeight - Extra - MyToolBar.MenuHeight);
                            default:
                                return new HCRectangle(0, MyToolBar.MenuHeight + MyToolBar.ToolbarHeight,
                        ClientSize.Width, ClientSize.Height - MyToolBar.ToolbarHeight - Extra - MyToolBar.MenuHeight);
                        }
                    }
                    return new HCRectangle(0, 0,
                        ClientSize.Width, ClientSize.Height - Extra);
                }

                // Example without a toolbar: client 800 by 600, border 4, title 30 and a strip of
                // 32 + 8 give Extra 40 and a result of (4, 34, 792, 522).
                int MyBorder = SystemInformation.GetFormBorder(IsMaximized);
                if (MyDialogButtons != null)
                {
                    MyDialogButtons.Bounds = new HCRectangle(MyBorder, ClientSize.Height - MyBorder - Extra,
                        ClientSize.Width - MyBorder - MyBorder, Extra);
                }

                int MyTitle = SystemInformation.TitleHeight;
                if (!SystemInformation.CustomTitlebar)
                    MyTitle = 0;

                if (MyToolBar != null)
                {
                    MyToolBar.AllowedBounds(new HCRectangle(MyBorder, MyTitle + MyBorder,
                        ClientSize.Width - MyBorder - MyBorder, ClientSize.Height - MyBorder - MyTitle - MyBorder - Extra), false);
                    switch (Art.ToolbarPosition)
                    {
                        case "Bottom":
                            return new HCRectangle(MyBorder, MyToolBar.MenuHeight + MyTitle + MyBorder,
                        ClientSize.Width - MyBorder - MyBorder, ClientSize.Height - MyBorder - MyTitle - MyBorder -
                        MyToolBar.ToolbarHeight - Extra - MyToolBar.MenuHeight);
                        case "Right":
                            return new HCRectangle(MyBorder, MyToolBar.MenuHeight + MyTitle + MyBorder,
                        ClientSize.Width - MyBorder - MyBorder - MyToolBar.ToolbarWidth, ClientSize.Height - MyBorder -
                        MyTitle - MyBorder - Extra - MyToolBar.MenuHeight);
                        case "Left":
                            return new HCRectangle(MyBorder + MyToolBar.ToolbarWidth, MyToolBar.MenuHeight + MyTitle + MyBorder,
                        ClientSize.Width - MyBorder - MyBorder - MyToolBar.ToolbarWidth, ClientSize.Height - MyBorder -
                        MyTitle - MyBorder - Extra - MyToolBar.MenuHeight);
                        default:
                            return new HCRectangle(MyBorder, MyToolBar.MenuHeight + MyTitle + MyBorder + MyToolBar.ToolbarHeight,
                        ClientSize.Width - MyBorder - MyBorder, ClientSize.Height - MyBorder - MyTitle - MyBorder -
                        MyToolBar.ToolbarHeight - Extra - MyToolBar.MenuHeight);
                    }
                }
                return new HCRectangle(MyBorder, MyTitle + MyBorder,
                    ClientSize.Width - MyBorder - MyBorder, ClientSize.Height - MyBorder - MyTitle - MyBorder - Extra);
            }
        }

        protected override void OnResize(System.EventArgs e)
        {
            Rendering = false;
            // Caption buttons exist only with the custom title bar. In fullscreen they shrink to
            // zero size at y -1 so they take no area.
            if (SystemInformation.CustomTitlebar)
            {
                if (Fullscreen)
                {
                    MyFormCloseButton.Bounds = new HCRectangle(0, -1, 0, 0);
                    if (MyFormMaxButton.Visible)
                        MyFormMaxButton.Bounds = new HCRectangle(0, -1, 0, 0);
                    if (MyFormMinButton.Visible)
                        MyFormMinButton.Bounds = new HCRectangle(0, -1, 0, 0);
                }
                else
                {
                    int MyBorder = SystemInformation.GetFormBorder(IsMaximized);
                    int MyTitle = SystemInformation.TitleHeight;
                    // On Mac the buttons run left to right from the border (close, maximize,
                    // minimize) at y MyBorder. Elsewhere they run right to left from the right
                    // border at y 0, in the same order.
                    if (Tools.IsRunningOnMac)
                    {
                        int X = MyBorder;
                        MyFormCloseButton.Bounds = new HCRectangle(X, MyBorder, FormButtonWidth, MyTitle);
                        if (MyFormMaxButton.Visible)
                        {
                            X += FormButtonWidth;
                            MyFormMaxButton.Bounds = new HCRectangle(X, MyBorder, FormButtonWidth, MyTitle);
                        }
                        if (MyFormMinButton.Visible)
                        {
                            X += FormButtonWidth;
                            MyFormMinButton.Bounds = new HCRectangle(X, MyBorder, FormButtonWidth, MyTitle);
                        }
                    }
                    else
                    {
                        int X = Width - MyBorder - FormButtonWidth;
                        MyFormCloseButton.Bounds = new HCRectangle(X, 0, FormButtonWidth, MyTitle);
                        if (MyFormMaxButton.Visible)
                        {
                            X -= FormButtonWidth;
                            MyFormMaxButton.Bounds = new HCRectangle(X, 0, FormButtonWidth, MyTitle);
                        }
                        if (MyFormMinButton.Visible)
                        {
                            X -= FormButtonWidth;
                            MyFormMinButton.Bounds = new HCRectangle(X, 0, FormButtonWidth, MyTitle);
                        }
                    }
                }
            }
            // Popups are closed because their positions were computed for the old size; the whole
            // client area is then invalidated.
            HidePopups();
            AddInvalidate();
            Rendering = true;
        }

        public void AddInvalidate(HCControl NewControl, HCRectangle B)
        {
            // The area is converted to host coordinates, grown by one pixel each way, and cut to
            // the client area and to every ancestor with ClipBounds. For example, a 10 by 10 area
            // at host (95,5) inside a clipping parent at (0,0) of width 100 becomes 6 by 11.
            HCPoint ZP = NewControl.PointToHost(new HCPoint(B.Left, B.Top));
            HCRectangle MyClip = new HCRectangle(ZP.X, ZP.Y, B.Width + 1, B.Height + 1);
            MyClip = HCRectangle.Intersect(MyClip, new HCRectangle(0, 0, ClientSize.Width, ClientSize.Height));
            for (HCControl MyControl = NewControl.Parent; MyControl != null; MyControl = MyControl.Parent)
            {
                if (MyControl.ClipBounds)
                {
                    ZP = MyControl.PointToHost(new HCPoint(0, 0));
                    MyClip = HCRectangle.Intersect(MyClip, new HCRectangle(ZP.X, ZP.Y,
                        MyControl.Bounds.Width + 1, MyControl.Bounds.Height + 1));
                }
            }
            if (Rendering)
                Invalidate(MyClip);
            else MyWaiting.Add(MyClip);
        }

        /// <summary>
        /// Invalidates the control's own area from its origin, clipped like the overload above but
        /// without the extra pixel.
        /// </summary>
        public void AddInvalidate(HCControl NewControl)
        {
            HCPoint ZP = NewControl.PointToHost(new HCPoint(NewControl.Bounds.Left - NewControl.Bounds.Left, NewControl.Bounds.Top - NewControl.Bounds.Top));
            HCRectangle MyClip = new HCRectangle(ZP.X, ZP.Y, NewControl.Bounds.Width, NewControl.Bounds.Height);
            MyClip = HCRectangle.Intersect(MyClip, new HCRectangle(0, 0, ClientSize.Width, ClientSize.Height));
            for (HCControl MyControl = NewControl.Parent; MyControl != null; MyControl = MyControl.Parent)
            {
                if (MyControl.ClipBounds)
                {
                    ZP = MyControl.PointToHost(new HCPoint(0, 0));
                    MyClip = HCRectangle.Intersect(MyClip, new HCRectangle(ZP.X, ZP.Y,
                        MyControl.Bounds.Width, MyControl.Bounds.Height));
                }
            }
            if (Rendering)
                Invalidate(MyClip);
            else MyWaiting.Add(MyClip);
        }

        public void AddInvalidate()
        {
            HCRectangle MyClip = new HCRectangle(0, 0, ClientSize.Width, ClientSize.Height);
            if (Rendering)
                Invalidate(MyClip);
            else MyWaiting.Add(MyClip);
        }

        public void AddInvalidate(HCRectangle Clip)
        {
            if (Rendering)
                Invalidate(Clip);
            else MyWaiting.Add(Clip);
        }

        /// <summary>
        /// Popups close from the top down, and the area of each one is invalidated. The suspension
        /// makes all of them one flush.
        /// </summary>
        public void HidePopups()
        {
            if (MyPopups.Count > 0)
            {
                Rendering = false;
                for (int i = MyPopups.Count - 1; i >= 0; i--)
                {
                    HCPopup MyPopup = MyPopups[i];
                    MyPopups.RemoveAt(i);
                    AddInvalidate(MyPopup.Bounds);
                }
                Rendering = true;
            }
        }

        public void HideLastPopup()
        {
            if (MyPopups.Count > 0)
            {
                Rendering = false;
                int i = MyPopups.Count - 1;
                HCPopup MyPopup = MyPopups[i];
                MyPopups.RemoveAt(i);
                AddInvalidate(MyPopup.Bounds);
                // After the top popup closes, focus moves to the popup now on top, if any.
                if (MyPopups.Count > 0) MyPopups[MyPopups.Count - 1].Focus();
                Rendering = true;
            }
        }

        public void HidePopupsAfter(HCControl Control)
        {
            // Closes the popups stacked above the one containing Control. If Control is in no
            // popup, MyTemp is null and all popups close.
            HCPopup MyTemp = FindPopup(Control);
            if (MyPopups.Count > 0)
            {
                Rendering = false;
                for (int i = MyPopups.Count - 1; i >= 0; i--)
                {
                    if (MyPopups[i] == MyTemp) break;
                    HCPopup MyPopup = MyPopups[i];
                    MyPopups.RemoveAt(i);
                    AddInvalidate(MyPopup.Bounds);
                }
                if (MyPopups.Count > 0) MyPopups[MyPopups.Count - 1].Focus();
                Rendering = true;
            }
        }

        public void ShowPopup(HCPopup NewPop, HCControl From, HCPoint NewLocation)
        {
            // A zero-size anchor at the point means the flip rules below push an overflowing popup
            // to the edge instead of above or left of the anchor.
            NewLocation = From.PointToHost(NewLocation);
            ShowPopup(NewPop, new HCRectangle(
                NewLocation.X, NewLocation.Y, 0, 0), NewLocation);
        }

        public void ShowPopup(HCPopup NewPop, HCControl From, HCRectangle NewVisibleBounds, HCPoint NewLocation)
        {
            // Only the location is converted from the control's coordinates; NewVisibleBounds is
            // used as given, so it must already be in host coordinates.
            NewLocation = From.PointToHost(NewLocation);
            ShowPopup(NewPop, NewVisibleBounds, NewLocation);
        }

        public void ShowPopup(HCPopup NewPop, HCRectangle NewBounds, HCPoint NewLocation)
        {
            // The popup opens 3 pixels up and left of the point at its preferred size, and its
            // height is capped at the client height. Example: client height 600, popup height 200
            // and location Y 500 give top 497 and bottom 697. With an anchor at Y 480 it flips up
            // to top 280.
            NewPop.Bounds = new HCRectangle(NewLocation.X - 3, NewLocation.Y - 3,
                NewPop.PreferredWidth, NewPop.PreferredHeight);
            if (NewPop.Height > ClientSize.Height)
                NewPop.Height = ClientSize.Height;
            if (NewPop.Bottom > ClientSize.Height)
            {
                if (NewBounds.Y - NewPop.Height < 0 || NewBounds.Height == 0)
                    NewPop.Top = ClientSize.Height - NewPop.Height;
                else NewPop.Top = NewBounds.Y - NewPop.Height;
            }
            if (NewPop.Top < 0)
                NewPop.Top = 0;
            // An overflowing popup flips to the anchor's left edge minus its width, overlapping
            // the anchor by 12 pixels. If that would go past 0, or the anchor has no width, it
            // goes to the right edge.
            if (NewPop.Right > ClientSize.Width)
            {
                if (NewBounds.X - NewPop.Width + 12 < 0 || NewBounds.Width == 0)
                    NewPop.Left = ClientSize.Width - NewPop.Width;
                else NewPop.Left = NewBounds.X - NewPop.Width + 12;
            }
            if (NewPop.Left < 0)
                NewPop.Left = 0;
            ShowPopup(NewPop);
        }

        protected HCControl GetActiveControl()
        {
            // With popups open, focus and keys follow the popup's focused control instead of the
            // form's.
            if (MyPopups.Count > 0)
                return Tools.ActivePopupControl;
            else return Tools.ActiveControl;
        }

        public void ShowPopup(HCPopup NewPop)
        {
            // A popup already open is only refocused and repainted and keeps its stack position. A
            // new one is pushed on top, parented to this form and focused.
            Rendering = false;
            for (int i = MyPopups.Count - 1; i >= 0; i--)
            {
                if (MyPopups[i] == NewPop)
                {
                    MyPopups[i].Focus();
                    AddInvalidate(MyPopups[i].Bounds);
                    Rendering = true;
                    return;
                }
            }
            MyPopups.Add(NewPop);
            NewPop.SetParent(this, null);
            NewPop.Focus();
            AddInvalidate(NewPop.Bounds);
            Rendering = true;
        }

        protected override void TitlebarClicked()
        {
            HidePopups();
        }

        public bool HasPopups 
        {
            get
            {
                return MyPopups.Count > 0;
            }
        }

        protected override bool OnBaseCmdKeyPressed(ShortcutKey keyData)
        {
            // Tab or Shift+Tab, and Right or Left when arrow tabbing is on, move focus and close
            // popups and the tip. Ctrl+H minimizes.
            if ((AllowTabbing && keyData.IsTab) || (AllowArrowTabbing && keyData.IsRight))
            {
                HidePopups();
                SetTip(null, 0, 0);
                FindNextActive();
                return true;
            }
            else if ((AllowTabbing && keyData.IsShiftTab) || (AllowArrowTabbing && keyData.IsLeft))
            {
                HidePopups();
                SetTip(null, 0, 0);
                FindPreviousActive();
                return true;
            }
            else if (keyData == ShortcutKey.ControlH)
            {
                this.Minimize();
                return true;
            }

            // The key then climbs from the focused control through its parents until one handles
            // it. At a popup's root (in a popup, parent not in a popup) it returns false, so popup
            // keys never reach parents outside the popup or toolbar shortcuts.
            for (HCControl MyControl = GetActiveControl(); MyControl != null; MyControl = MyControl.Parent)
            {
                if (MyControl.Controls.HostForm == this && MyControl.Visible && MyControl.Enabled)
                {
                    if (MyControl.ProcessCmdKey(keyData)) return true;
                }
                if (MyControl.InPopup && MyControl.Parent != null && !MyControl.Parent.InPopup)
                    return false;
            }
            // A key that no control handled runs a menu shortcut.
            return MyToolBar != null && MyToolBar.RunShortcut(keyData);
        }

        private void FindNextActive()
        {
            if (MyControls.Count > 0)
            {
                List<HCControl> MyList = new List<HCControl>();
                // The index returned is -1 when the focused control is not in the list, so moving
                // forward lands on the first entry. With no selectable controls at all, focus is
                // cleared instead.
                int MyActive = GetSelectableList(null, GetActiveControl(), MyList);
                if (MyList.Count == 0)
                {
                    if (MyPopups.Count == 0)
                        Tools.ActiveControl = null;
                    else Tools.ActivePopupControl = null;
                    return;
                }

                // Moves forward with wrap-around. For example, index 4 of 5 moves to 0.
                MyActive++;
                if (MyActive >= MyList.Count)
                    MyActive = 0;
                MyList[MyActive].Focus();
            }
        }

        /// <summary>
        /// Collects selectable controls depth-first in pre-order, each control before its children.
        /// Children of controls that are not selectable are still visited, but hidden or disabled
        /// controls skip their whole subtree. Returns the index of First in NewList, or -1.
        /// </summary>
        private int GetSelectableList(HCControl Current, HCControl First, List<HCControl> NewList)
        {
            HCControlList MyItems = null;
            if (Current == null)
                MyItems = Controls;
            else MyItems = Current.Controls;

            int FindSub = -1;
            int FindFirst = -1; 
            for (int i = 0; i < MyItems.Count; i++)
            {
                if (MyItems[i].Visible && MyItems[i].Enabled)
                {
                    if (MyItems[i].Selectable)
                    {
                        NewList.Add(MyItems[i]);
                        if (MyItems[i] == First)
                            FindFirst = NewList.Count - 1;
                    }
                    
                    FindSub = GetSelectableList(MyItems[i], First, NewList);
                    if (FindSub != -1)
                        FindFirst = FindSub;
                }
            }
            return FindFirst;
        }

        private void FindPreviousActive()
        {
            if (MyControls.Count > 0)
            {
                List<HCControl> MyList = new List<HCControl>();
                int MyActive = GetSelectableList(null, GetActiveControl(), MyList);
                if (MyList.Count == 0)
                {
                    if (MyPopups.Count == 0)
                        Tools.ActiveControl = null;
                    else Tools.ActivePopupControl = null;
                    return;
                }

                // Moves backward with wrap-around. When the focused control was not found, -1
                // becomes -2 and then the last entry.
                MyActive--;
                if (MyActive < 0)
                    MyActive = MyList.Count - 1;
                MyList[MyActive].Focus();
            }
        }

        private HCRectangle GetTextBox()
        {
            // Returns an empty rectangle without the custom title bar, which makes the
            // title-region checks in OnBaseMouseMove false.
            if (!SystemInformation.CustomTitlebar)
                return new HCRectangle();
            int MyBorder = SystemInformation.GetFormBorder(IsMaximized);
            // On Mac the text starts after the buttons, a gap, the icon and a menu shown in the
            // title, and runs to the right border.
            if (Tools.IsRunningOnMac)
            {
                int X = MyBorder + FormButtonWidth;
                if (MyFormMaxButton.Visible)
                    X += FormButtonWidth;
                if (MyFormMinButton.Visible)
                    X += FormButtonWidth;
                X += Art.Gap;
                int MyTitle = SystemInformation.TitleHeight;
                if (Icon != null && ShowIcon)
                {
                    X += MyTitle + Art.Gap;
                }
                if (IsMenuTitle && MyToolBar != null && MyToolBar.MenuWidth > 0)
                {
                    X += MyToolBar.MenuWidth + Art.Gap;
                }
                return new HCRectangle(X, MyBorder, Width - X - MyBorder, MyTitle);
            }
            // Elsewhere the text ends at the leftmost visible caption button. Its start, kept in
            // Y, adds the icon, a title menu and a gap. For example, width 800, border 4, buttons
            // 46 each with all three visible and gap 8 give MyX 658, Y 12 and width 642.
            int MyX = Width - MyBorder - FormButtonWidth;
            if (MyFormMaxButton.Visible)
                MyX -= FormButtonWidth;
            if (MyFormMinButton.Visible)
                MyX -= FormButtonWidth;
            int Y = MyBorder;
            int MyY = SystemInformation.TitleHeight;
            if (Icon != null && ShowIcon)
            {
                Y += MyY + Art.Gap;
            }
            if (IsMenuTitle && MyToolBar != null && MyToolBar.MenuWidth > 0)
            {
                Y += MyToolBar.MenuWidth + Art.Gap;
            }
            Y += Art.Gap;
            return new HCRectangle(Y, MyBorder, MyX - Y - MyBorder, MyY);
        }

        protected override void OnBasePaint(HCEvent RE)
        {
            if (Controls != null)
            {
                RE.Graphics.Smooth();
                // When the clip lies inside a single control, only that control is painted,
                // translated to its host position. Otherwise the form background and all controls
                // are painted. Popups and the tooltip are then painted on top in both cases.
                HCControl MyControl = Controls.FindHCControl(RE.Clip);
                if (MyControl == null)
                {
                    OnRender(RE);
                    HCControls(RE);
                }
                else
                {
                    RE.Graphics.SaveState();
                    HCPoint AddPoint = MyControl.PointToHost(new HCPoint());
                    RE.Graphics.TranslateTransform(AddPoint.X, AddPoint.Y);
                    MyControl.OnRender(RE);
                    RE.Graphics.RestoreState();
                }
                RenderPopups(RE);
                if (MyTip != null && RE.Clip.IntersectsWith(MyTip.Bounds))
                    MyTip.Render(RE);
            }
        }

        protected virtual void OnRender(HCEvent e)
        {
            // Fullscreen forms draw no background, frame or title here.
            if (!Fullscreen)
            {
                Art.Clear(e.Graphics, ArtColors.GetDialog(this), Controls);

                int MyBorder = SystemInformation.GetFormBorder(IsMaximized);
                int MyTitle = SystemInformation.TitleHeight;
                if (!SystemInformation.CustomTitlebar)
                    MyTitle = 0;

                // Title work is skipped when the clip starts below the title area.
                if (e.Clip.Top < MyBorder + MyTitle)
                {
                    if (!IsMaximized && SystemInformation.CustomTitlebar)
                    {
                        // Owned and unowned forms get frame outlines and title text in different
                        // shades.
                        if (Owner == null)
                            e.Graphics.DrawRectangle(ArtColors.CurrentGUI.GetPen(200),
                                new HCRectangle(0, 0, Width, Height));
                        else e.Graphics.DrawRectangle(ArtColors.CurrentGUI.GetPen(170),
                                new HCRectangle(0, 0, Width, Height));
                    }

                    int X = MyBorder;
                    if (Tools.IsRunningOnMac)
                    {
                        X += FormButtonWidth;
                        if (MyFormMaxButton.Visible)
                            X += FormButtonWidth;
                        if (MyFormMinButton.Visible)
                            X += FormButtonWidth;
                        X += Art.Gap;
                    }
                    if (Icon != null && ShowIcon)
                    {
                        HCRectangle MyBounds = new HCRectangle(X + 1, MyBorder + 1,
                                    MyTitle - 2, MyTitle - 2);
                        if (MyBounds.IntersectsWith(e.Clip))
                            e.Graphics.DrawIcon(Icon, MyBounds);
                        X += MyTitle + Art.Gap;
                    }
                    if (Tools.IsRunningOnMac && IsMenuTitle && MyToolBar != null)
                        X += MyToolBar.MenuWidth + Art.Gap;
                    if (SystemInformation.CustomTitlebar && !String.IsNullOrEmpty(Text))
                    {
                        HCRectangle MyTextBox = GetTextBox();
                        if (MyTextBox.IntersectsWith(e.Clip))
                        {
                            e.Graphics.SaveState();
                            e.Graphics.ClipRectangle(MyTextBox, GraphicsClipTypes.Intersect);
                            HCBrush MyBrush = null;
                            if (Owner == null)
                                MyBrush = ArtColors.CurrentGUI.GetBrush(120);
                            else MyBrush = ArtColors.CurrentGUI.GetBrush(40);

                            // With the menu in the title, the text is moved right by half the
                            // title height.
                            if (IsMenuTitle && MyToolBar != null)
                                Art.DrawBoldTextInCenterLeft(e.Graphics, Text,
                                    Art.TextHeight * 0.90f, MyBrush,
                                    new HCRectangle(MyTextBox.Left + MyTextBox.Height / 2, MyTextBox.Top, 2000, MyTextBox.Height));
                            else Art.DrawBoldTextInCenterLeft(e.Graphics, Text,
                                    Art.TextHeight * 0.90f, MyBrush,
                                    new HCRectangle(MyTextBox.Left, MyTextBox.Top, 2000, MyTextBox.Height));
                            e.Graphics.RestoreState();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The menu shares the title bar only when its width is under both Width - 400 and 60% of
        /// Width. For example, at width 1000 the menu must be under 600. At width 800 it must be
        /// under 400.
        /// </summary>
        public bool IsMenuTitle
        {
            get
            {
                if (MyToolBar == null || !SystemInformation.CustomTitlebar)
                    return false;
                int Size = MyToolBar.MenuWidth;
                return (Size < Width - 400) && (Size < Width * 0.6);
            }
        }

        public bool CanMaximize
        {
            get
            {
                return MyFormMaxButton.Visible;
            }
        }

        public bool CanMinimize
        {
            get
            {
                return MyFormMinButton.Visible;
            }
        }

        private const int CS_DROPSHADOW = 0x00020000;
        /// <summary>
        /// Adds the Win32 CS_DROPSHADOW class style, which asks the system to draw a shadow under
        /// the window.
        /// </summary>
        protected override System.Windows.Forms.CreateParams CreateParams
        {
            get
            {
                System.Windows.Forms.CreateParams MyParams = base.CreateParams;
                MyParams.ClassStyle = MyParams.ClassStyle | CS_DROPSHADOW;
                return MyParams;
            }
        }

        protected override void OnBaseDragOver(HCDragEvent drgevent)
        {
            Rendering = false;
            HCPoint NewPos = PointToClient(new HCPoint(drgevent.X, drgevent.Y));
            HCControl NewMouseDrag = null;
            // Drag targets are found with the MouseMove hit test among top-level controls only;
            // popups are not tested.
            HCMouseEvent m = new HCMouseEvent(NewPos.X, NewPos.Y, PeldeLia.MouseButtons.None, 0, true);
            for (int i = 0; i < MyControls.Count; i++)
            {
                NewMouseDrag = MyControls[i].HitTest(HitTests.MouseMove, m);
                if (NewMouseDrag != null) break;
            }

            if (MyLastMouseDrag != NewMouseDrag)
            {
                if (MyLastMouseDrag != null)
                    MyLastMouseDrag.OnDragLeave();
                MyLastMouseDrag = NewMouseDrag;
                if (MyLastMouseDrag != null)
                {
                    // A newly entered target starts with Effect None, so the cursor shows copy
                    // only if the control's OnDragEnter accepts the drop.
                    drgevent.Effect = DragDropEffects.None;
                    MyLastMouseDrag.OnDragEnter(drgevent);
                    if (drgevent.Effect == DragDropEffects.None)
                        Cursor = HCCursor.DragNone;
                    else Cursor = HCCursor.DragCopy;
                }
                else Cursor = HCCursor.DragNone;
            }
            else
            {
                if (MyLastMouseDrag != null)
                {
                    MyLastMouseDrag.OnDragOver(drgevent);
                }
            }

            Rendering = true;
        }

        protected override void OnBaseDragEnter(HCDragEvent drgevent)
        {
            MyLastMouseDrag = null;
        }

        /// <summary>
        /// Leaving also ends any grab, since no mouse-up arrives for a press released outside.
        /// </summary>
        protected override void OnDragLeave(System.EventArgs e)
        {
            MyLastMouseDrag = null;
            MyGrabbed = false;
        }

        protected override void OnBaseDragDrop(HCDragEvent drgevent)
        {
            MyGrabbed = false;
            if (MyLastMouseDrag != null)
            {
                MyLastMouseDrag.OnDragDrop(drgevent);
                // After the drop, pending events are processed and a synthetic move at the drop
                // point refreshes the hover state and cursor.
                SystemInformation.DoEvents();
                HCPoint NewPos = PointToClient(new HCPoint(drgevent.X, drgevent.Y));
                OnBaseMouseMove(new HCMouseEvent(NewPos.X, NewPos.Y, PeldeLia.MouseButtons.None, 0));
                MyLastMouseDrag = null;
            }
        }
         
    }
}
