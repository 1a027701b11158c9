/*
 * Lays out a strip of menu buttons, search boxes and other controls that wraps onto new rows, and
 * turns menu clicks and shortcut keys into actions. Menu items are kept by id in Items, and
 * shortcut keys map to those ids. A press first goes through RunStandardId, which offers editing
 * commands to the active control and its parents. If nothing handles it, the OnSelect subscribers
 * get it. Check items and the toolbar icon style are saved to SoftwareSettings when they change.
 * MyButtons sets both the layout order and which button each Alt+digit opens.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;

namespace PeldeLia.Menus {
    public class MenuBar : HCControl {

        /// <summary>
        /// The bar subscribes to static settings events until it is disposed with its form.
        /// </summary>
        public MenuBar(HCForm NewParent) {
            // Each item id here must match a ToolbarIcons enum name, because OnIconMenuPress turns
            // the id back into the enum with Enum.Parse.
            MyParent = NewParent;
            DrarevexSettings.OnLanguageChanged += DrarevexSettings_OnLanguageChanged;
            Art.OnInterfaceSizeChanged += Art_OnInterfaceSizeChanged;
            MyMenu.AddItem(new HCMenuItem("~IconsBigText","IconsBigText", null, OnIconMenuPress));	
            MyMenu.AddItem(new HCMenuItem("~IconsBigNoText","IconsBigNoText", null, OnIconMenuPress));	
            MyMenu.AddItem(new HCMenuItem("~IconsSmallNoText","IconsSmallNoText", null, OnIconMenuPress));	
        }
        /// <summary>
        /// Both handlers are on static events, so they must be removed here or the events would
        /// keep this bar reachable and keep calling it.
        /// </summary>
        public override void Dispose() {
            DrarevexSettings.OnLanguageChanged -= DrarevexSettings_OnLanguageChanged;
            Art.OnInterfaceSizeChanged -= Art_OnInterfaceSizeChanged;
            base.Dispose();
        }
        /// <summary>
        /// The control joins MyButtons, so it takes part in layout, ActualWidth and Alt+digit
        /// numbering, but it is not a menu group. A repeated Name makes Dictionary.Add throw after
        /// the control is already in Controls and MyButtons.
        /// </summary>
        public void AddControl(string Name,HCControl NewC) {
            Controls.Add(NewC);
            MyButtons.Add(NewC);
            MyHControls.Add(Name,NewC);
        }
        /// <summary>
        /// Name must have been registered through AddControl, or the lookup throws
        /// KeyNotFoundException. The layout is redone at once so the other controls close the gap
        /// or make room.
        /// </summary>
        public void ShowControl(string Name,bool Value) {
            MyHControls[Name].Visible = Value;
            OnResize();
        }

        /// <summary>
        /// The non-text search wins when both are visible. An empty rectangle comes back when
        /// neither exists or is shown.
        /// </summary>
        public HCRectangle GetSearchBounds() {
            if (MySearch != null && MySearch.Visible) {
                return MySearch.Bounds;
            }
            if (MyTextSearch != null && MyTextSearch.Visible) {
                return MyTextSearch.Bounds;
            }
            return new HCRectangle();
        }

        /// <summary>
        /// Each visible search box runs the query, so both run when both are shown.
        /// </summary>
        public void Search(string Query) {
          if (MyTextSearch != null && MyTextSearch.Visible) {
             MyTextSearch.RunSearch(Query);
          }
          if (MySearch != null && MySearch.Visible) {
            MySearch.RunSearch(Query);
        }
    }

        public void FocusSearch() {
            if (MyTextSearch != null && MyTextSearch.Visible) {
                MyTextSearch.Focus();
            }
            if (MySearch != null && MySearch.Visible) {
                MySearch.Focus();
            }
        }

        /// <summary>
        /// Only the box picked by TextSearch is touched. Refresh re-runs the layout, and it is
        /// skipped when the visibility is already the wanted value.
        /// </summary>
        public void ShowSearch(bool TextSearch,bool Visible) {
            if (TextSearch && MyTextSearch != null) {
                if (MyTextSearch.Visible != Visible) {
                    MyTextSearch.Visible = Visible;
                    Refresh();   
                }
            }
            else if (!TextSearch && MySearch != null) {
                if (MySearch.Visible != Visible) {
                    MySearch.Visible = Visible;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Both kinds forward their events to this bar's own OnSearch and OnShowSearch, which
        /// replace the original sender with the bar.
        /// </summary>
        public void AddSearch(bool TextSearch) {
            if (TextSearch) {
                MyTextSearch = new Search(TextSearch);
                Controls.Add(MyTextSearch);
                MyButtons.Add(MyTextSearch);
                MyTextSearch.OnSearch += MySearch_OnSearch;
                MyTextSearch.OnShowSearch += MySearch_OnShowSearch;
            }
            else {
                MySearch = new Search(TextSearch);
                Controls.Add(MySearch);
                MyButtons.Add(MySearch);
                MySearch.OnSearch += MySearch_OnSearch;
                MySearch.OnShowSearch += MySearch_OnShowSearch;
            }
        }
			
        public void NextSearch() {
            if (MyTextSearch != null) {
                MyTextSearch.NextSearch();
            }
        }
        /// <summary>
        /// The sender from the search box is dropped, and the bar is passed instead along with the
        /// integer value.
        /// </summary>
        private void MySearch_OnShowSearch(object Value1,int Value2) {
            if (OnShowSearch != null) {
                OnShowSearch(this,Value2);
            }	
        }
        /// <summary>
        /// With no subscriber the search result is 0.
        /// </summary>
        private int MySearch_OnSearch(object Value1,string Value2) {
            if (OnSearch != null) {
                return OnSearch(this,Value2);
            }
            return 0;
        }
        /// <summary>
        /// Rendering is off while the style changes so the form is not drawn halfway through. The
        /// style is then saved under the key "ToolbarIcons" as its enum name.
        /// </summary>
        private void OnIconMenuPress(object Sender,string Id) {
        	FindForm().Rendering = false;
        	ArtColors.ToolbarIcons = (ToolbarIcons)Enum.Parse(typeof(ToolbarIcons),Id);
        	SoftwareSettings.SetString("ToolbarIcons",ArtColors.ToolbarIcons.ToString());
			SoftwareSettings.Save();
			FindForm().Rendering = true;
        }

        /// <summary>
        /// The icon-style menu opens only when F5 is held during a right-button release inside the
        /// bar. The ticks are recomputed each time from the current style, so the one that matches
        /// is checked.
        /// </summary>
        public override void OnMouseUp(HCMouseEvent e) {
            if (Keyboard.F5 && e.Button == MouseButtons.Right) {
                if (new HCRectangle(0,0,Width,Height).Contains(e.Location)) {
                    string IconString = ArtColors.ToolbarIcons.ToString();
                    MyMenu[0].Checked = IconString == ToolbarIcons.IconsBigText.ToString();
                    MyMenu[1].Checked = IconString == ToolbarIcons.IconsBigNoText.ToString();
                    MyMenu[2].Checked = IconString == ToolbarIcons.IconsSmallNoText.ToString();
                    Controls.HostForm.ShowPopup(MyMenu,this,new HCPoint(e.X,e.Y));
                }
            }
        }
        /// <summary>
        /// Measures from the left edge of the first control, visible or not, to the right edge of
        /// the last visible one. For example, with controls spanning 0–60 and 60–130 and a hidden
        /// third, the width is 130. After wrapping onto several rows, the value does not follow the
        /// rows.
        /// </summary>
        public int ActualWidth {
            get {
                if (MyButtons.Count == 0) {
                    return 0;
                }
                else {
                    for (int Loop = MyButtons.Count -1; Loop >= 0; Loop--) {
                        if (MyButtons[Loop].Visible) {
                            return MyButtons[Loop].Right - MyButtons[0].Left;
                        }
                    }
                    return 0;
                }
            }
        }
        /// <summary>
        /// Checks Shortcuts first, then CheckShortcuts, then Alt+digit. A plain item whose key is
        /// registered returns true whenever it and its parent are enabled, even if no OnSelect
        /// subscriber exists. A disabled item returns false.
        /// </summary>
        public bool RunShortcut(ShortcutKey NewKey) {
            if (Shortcuts.ContainsKey(NewKey)) {
                HCMenuItem MyItem = Items[Shortcuts[NewKey]];
                if (MyItem.Enabled) {
                    // Passes when the item has no parent or its parent is enabled.
                    if (MyItem.Parent == null || MyItem.Parent == null || MyItem.Parent.Enabled) {
                        if (RunStandardId(MyItem.Id)) {
                            return true;
                        }
                        else {
                            if (OnSelect != null) {
                            	// Open popups are closed before OnSelect fires, so the action does
                            	// not run under a menu that is still open.
                            	FindForm()?.HidePopups();
                                OnSelect(MyItem,MyItem.Id);
                            }
                        }
                    }
                    else {
                        return false;
                    }
                }
                else {
                    return false;
                }
                return true;

            }
            else if (CheckShortcuts.ContainsKey(NewKey)) {
                // Check items toggle without looking at Enabled.
                HCMenuItem MyItem = Items[CheckShortcuts[NewKey]];
                OnCheckMenuPress(MyItem,MyItem.Id);
                return true;
            }
            else {
                // Alt+1 through Alt+9 (number row or keypad) open the menu of the control at index
                // 0 to 8 in MyButtons, and only if that control is an HCMenuButton. Only the first
                // nine controls can be reached this way. This path still returns false after
                // opening a menu.
                if (NewKey.IsEmpty == false && NewKey.Key.Length == 2 && NewKey.Key[0] == Keys.Alt) {
                    Keys[] Alt1 = {Keys.D1,Keys.D2,Keys.D3,Keys.D4,Keys.D5,Keys.D6,Keys.D7,Keys.D8,Keys.D9};
                    Keys[] AltNum1 = {Keys.NumPad1,Keys.NumPad2,Keys.NumPad3,Keys.NumPad4,Keys.NumPad5,Keys.NumPad6,Keys.NumPad7,Keys.NumPad8,Keys.NumPad9};
                    for (int Loop=0;Loop<AltNum1.Length && Loop < MyButtons.Count;Loop++) {
                        if (MyButtons[Loop] is HCMenuButton) {
                            if (NewKey.Key[1] == AltNum1[Loop] || NewKey.Key[1] == Alt1[Loop]) {
                                ((HCMenuButton)MyButtons[Loop]).ShowMenu();
                                break;
                            }
                        }
                    }
                }
            }
            return false;
        }
        private void DrarevexSettings_OnLanguageChanged() {
            for (int Loop = 0;Loop < MyButtons.Count;Loop++) {
                if (MyButtons[Loop] is HCMenuButton) {
                    LangText Text = ((HCMenuButton)MyButtons[Loop]).Text;
                    Text.Refresh();
                    // Width is 10 plus 0.6 text heights per character, capped at 140, and height
                    // is 1.6 text heights. With TextHeight 20, "File" gives 10 + 4·12 = 58 by 32,
                    // and an 11-character label gives 142, which is capped to 140.
                    MyButtons[Loop].Size = new HCSize((int)Math.Min(140,10 + Text.Text .Length * Art.TextHeight * 0.6),(int)(Art.TextHeight * 1.6));
                }
            }
            OnResize();
            MyParent.Invalidate();
        }
        /// <summary>
        /// Same sizing as a language change but without refreshing the text, since only the scale
        /// changed. The parent form is not invalidated here.
        /// </summary>
        private void Art_OnInterfaceSizeChanged() {
            for (int Loop = 0;Loop < MyButtons.Count;Loop++) {
                if (MyButtons[Loop] is HCMenuButton) {
                    LangText Text = ((HCMenuButton)MyButtons[Loop]).Text;

                    MyButtons[Loop].Size = new HCSize((int)Math.Min(140,10 + Text.Text .Length * Art.TextHeight * 0.6),(int)(Art.TextHeight * 1.6));
                }
            }
            OnResize();
        }
        /// <summary>
        /// The help text uses the count after adding, so the first control gets "Alt+1". That
        /// matches RunShortcut, where index 0 answers to D1. A repeated Id makes Dictionary.Add
        /// throw.
        /// </summary>
        public void AddButton(HCMenuButton NewButton) {
            NewButton.Size = new HCSize((int)Math.Min(140,10 + NewButton.Text.Text.Length * Art.TextHeight * 0.6),(int)(Art.TextHeight * 1.6));
            MyButtons.Add(NewButton);
            MyHButtons.Add(NewButton.Id,NewButton);
            Controls.Add(NewButton);
            NewButton.Help = new LangText("Alt+" + MyButtons.Count);
        }

        /// <summary>
        /// A MenuGroup starting with "." nests the item under an item already added with the id
        /// after the dot, so that parent must be added first. Any other group name finds or creates
        /// a top-level button with that name.
        /// </summary>
        public void Add(string NewText,string NewId,string NewImage,string MenuGroup,ShortcutKey NewShortcut,ShortcutKey NewMacShortcut,bool Pro) {
            HCMenuItem NewMenu = new HCMenuItem(NewText,NewId,NewImage,OnMenuPress);
            NewMenu.Pro = Pro;
            if (MenuGroup.StartsWith(".")) {
                Items[MenuGroup.Substring(1)].AddItem(NewMenu);
            }
            else {
                HCMenuButton Button = null;
                if (!MyHButtons.ContainsKey(MenuGroup)) {
                    Button = AddButton(MenuGroup,MenuGroup,null);
                }
                else {
                    Button = MyHButtons[MenuGroup];
                }
                Button.Menu.AddItem(NewMenu);
            }
            // Nothing is registered when the non-Mac shortcut is empty. A key that is already
            // registered makes Dictionary.Add throw.
            if (NewShortcut.IsEmpty == false) {
                NewMenu.ShowShortcut = true;
                // On Mac only the Mac shortcut is shown and registered, and that happens only when
                // the non-Mac shortcut is not empty; an empty Mac shortcut is not registered.
                if (Tools.IsRunningOnMac) {
                    NewMenu.Shortcut = NewMacShortcut;
                    if (!NewMacShortcut.IsEmpty) {
                        Shortcuts.Add(NewMacShortcut,NewId);
                    }
                }
                else {
                    NewMenu.Shortcut = NewShortcut;
                    Shortcuts.Add(NewShortcut,NewId);
                }
            }
            // Ids must be unique across plain and check items, because both share Items.
            Items.Add(NewId, NewMenu);
        }
        /// <summary>
        /// Check items always go on a top-level button, and "." nesting is not applied. Unlike Add,
        /// each platform's shortcut is registered only on its own emptiness, into CheckShortcuts.
        /// </summary>
        public void AddCheck(string NewText,string NewId,string NewImage,string MenuGroup,ShortcutKey NewShortcut,ShortcutKey NewMacShortcut,bool DefaultValue,bool IsPro) {
            HCMenuButton Button = null;
            if (!MyHButtons.ContainsKey(MenuGroup)) {
                Button = AddButton(MenuGroup,MenuGroup,null);
            }
            else {
                Button = MyHButtons[MenuGroup];
            }
            HCMenuItem NewMenu = new HCMenuItem(NewText,NewId,NewImage,OnCheckMenuPress);
            NewMenu.Pro = IsPro;
            // The saved value under the item's own id, or DefaultValue when none is saved, gives
            // the starting tick.
            if (SoftwareSettings.GetBoolean(NewId,DefaultValue)) {
                NewMenu.Checked = true;
            }
            Button.Menu.AddItem(NewMenu);
            if (Tools.IsRunningOnMac) {
                if (!NewMacShortcut.IsEmpty) {
                    NewMenu.ShowShortcut = true;
                    NewMenu.Shortcut = NewMacShortcut;
                    CheckShortcuts.Add(NewMacShortcut,NewId);
                }
            }
            else if (!NewShortcut.IsEmpty) {
                NewMenu.ShowShortcut = true;
                NewMenu.Shortcut = NewShortcut;
                CheckShortcuts.Add(NewShortcut,NewId);
            }
            Items.Add(NewId, NewMenu);
        }
        /// <summary>
        /// Used both for clicks and for check shortcuts. The new state is saved under the item id
        /// and then announced through GlobalChange with that id, so listeners can re-read the
        /// setting.
        /// </summary>
        private void OnCheckMenuPress(object Sender,string NewId) {
            HCMenuItem NewMenu = (HCMenuItem)Sender;
            NewMenu.Checked = !NewMenu.Checked;
            SoftwareSettings.SetBoolean(NewId,NewMenu.Checked);
			SoftwareSettings.Save();
			GlobalChange.ChangeValue(null,NewId);
        }
        public bool ContainsId(string NewId) {
            return Items.ContainsKey(NewId);
        }
        public bool ContainsButton(string NewId) {
            return MyHButtons.ContainsKey(NewId);
        }
        public HCMenuButton GetButton(string NewId) {
            return MyHButtons[NewId];
        }
        public HCMenuItem this[string NewId] {
            get {
                return Items[NewId];
            }
        }

        /// <summary>
        /// Only the listed editing ids are handled; any other id returns false so the caller raises
        /// OnSelect instead. The search starts at the active control, or at the active popup
        /// control while popups are open. It climbs parent by parent, offering the id to each
        /// IKeyControl, and finally offers it to the host form.
        /// </summary>
        private bool RunStandardId(string NewId) {
			switch (NewId)
				{
                                    case "Delete":
                                    case "MoveLeft":
                                    case "MoveRight":
                                    case "MoveUp":
                                    case "MoveDown":
                                    case "MoveFastLeft":
                                    case "MoveFastRight":
                                    case "MoveFastUp":
                                    case "MoveFastDown":
                                    case "PageUp":
                                    case "PageDown":
                                    case "IncreaseWidth":
                                    case "DecreaseWidth":
                                    case "IncreaseHeight":
                                    case "DecreaseHeight":
                                    case "RotateClockwise":
                                    case "RotateAnticlockwise":
                                    case "Rename":
                                    case "Duplicate":
                                    case "SelectAll":
                                    case "SelectNone":
                                    case "Undo":
                                    case "Redo":
						HCForm MyForm = FindForm();
						HCControl MyControl = Tools.ActiveControl;
						if (MyForm != null && MyForm.HasPopups) {
							MyControl = Tools.ActivePopupControl;
						}
						while (MyControl != null) {
							if (MyControl is IKeyControl && ((IKeyControl)MyControl).RunShortcut(NewId)) {
								return true;
							}
							else {
								// Stops at the edge of a popup so a shortcut aimed at the popup
								// does not reach the controls behind it.
								if (MyControl.InPopup && MyControl.Parent != null && !MyControl.Parent.InPopup) {
									return false;
								}
								MyControl = MyControl.Parent;
							}
						}
						if (Controls.HostForm is IKeyControl && ((IKeyControl)Controls.HostForm).RunShortcut(NewId)) {
							return true;
						}
						break;
					}
			return false;
		}
        private void OnMenuPress(object Sender,string NewId) {
            if (!RunStandardId(NewId)) {
                if (OnSelect != null) {
                    OnSelect(Sender,NewId);
                }
            }
        }
        /// <summary>
        /// AddButton(NewButton) first sets the Alt+N help, and the line after it replaces that with
        /// NewHelp.
        /// </summary>
        public HCMenuButton AddButton(string NewText,string NewId,string NewHelp) {
            HCMenuButton NewButton = new HCMenuButton();
            NewButton.Text = new LangText(NewText);
            NewButton.Id = NewId;
            AddButton(NewButton);
            NewButton.Help = new LangText(NewHelp);
            return NewButton;
        }
        public override void Refresh() {
            OnResize();
        }

        /// <summary>
        /// Places visible controls left to right. When the next one would pass Width, it wraps to a
        /// new row lower by TitleHeight + Art.Gap, and each control is centred within TitleHeight.
        /// For example, with Width 200, three 80-wide buttons, TitleHeight 30 and Gap 4, the third
        /// starts a row at y 34. With no controls the height is left unchanged.
        /// </summary>
        protected override void OnResize() {
            if (MyButtons.Count != 0) {
                Rendering = false;
                int MyControlEdge = 0;
                int Border = SystemInformation.GetFormBorder(MyParent.IsMaximized);
                int TitleHeight = SystemInformation.TitleHeight;

                int i = MyControlEdge;
                int j = MyControlEdge;
                // Leaves room for the form icon, one TitleHeight plus a gap, when the menu sits in
                // the title area.
                if (MyParent.IsMenuTitle && MyParent.Icon != null && MyParent.ShowIcon) {
                    i += TitleHeight + Art.Gap;
                }			    
                for (int Loop = 0;Loop < MyButtons.Count;Loop++) {
                    if (MyButtons[Loop].Visible) {
                        if (i + MyButtons[Loop].Width + MyControlEdge > Width){
                            i = MyControlEdge;
                            j += (int)TitleHeight + Art.Gap;
                        }
                        MyButtons[Loop].Location = new HCPoint(i,j + (int)Math.Round((TitleHeight - MyButtons[Loop].Height) * 0.5));
                        i += MyButtons[Loop].Width;
                    }
                }
                // Height covers the top of the last row plus Art.PropertyMediumHeight.
                Height = j + Art.PropertyMediumHeight + MyControlEdge;
                Rendering = true;
            }
        }
        private HCForm MyParent;
                private Search MyTextSearch;
                private Search MySearch;

        /// <summary>
        /// Holds every laid-out control, meaning menu buttons, search boxes and AddControl
        /// controls, in placement and Alt+digit order.
        /// </summary>
        private List<HCControl> MyButtons = new List<HCControl>();
        /// <summary>
        /// Top-level menu buttons keyed by their Id, which for generated groups is the group name.
        /// </summary>
        private Dictionary<string,HCMenuButton> MyHButtons = new Dictionary<string,HCMenuButton>();
        /// <summary>
        /// Every plain and check menu item keyed by id, used for shortcuts, nesting and the
        /// indexer.
        /// </summary>
        private Dictionary<string,HCMenuItem> Items = new Dictionary<string,HCMenuItem>();
        private Dictionary<string,HCControl> MyHControls = new Dictionary<string,HCControl>();
        /// <summary>
        /// Maps shortcut keys to plain item ids. CheckShortcuts does the same for check items, and
        /// RunShortcut checks this map first.
        /// </summary>
        private Dictionary<ShortcutKey, string> Shortcuts = new Dictionary<ShortcutKey,string>();
        private Dictionary<ShortcutKey, string> CheckShortcuts = new Dictionary<ShortcutKey,string>();
        /// <summary>
        /// Holds the three toolbar icon styles shown on F5 plus right-click.
        /// </summary>
        private PopupMenu MyMenu = new PopupMenu();
                /// <summary>
                /// Returns the integer result of a search request from either search box, with the
                /// bar as sender.
                /// </summary>
                public event IntObjectString OnSearch;
        public event VObjectInt OnShowSearch;

        public event VObjectString OnSelect;

    }
}
