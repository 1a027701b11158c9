/*
 * Wraps a form's menu bar and toolbar so that each command, registered once by a string id, can
 * appear in a menu group, as a toolbar button, and as an item in a toolbar drop-down popup. The
 * constructor attaches both controls to the form and routes their events through this class. Menu
 * selections, toolbar clicks and popup presses all end in DoSelect, which handles a few built-in
 * ids itself and raises OnSelect for every other id. Drops and DropItems are shared by AddDrop,
 * Add, Show and SetCheck so the popup copy of a command follows its menu and toolbar copies.
 * AllowedBounds must accept a positive box before ForceResize and Bottom have a layout box to work
 * from.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PeldeLia.Menus;
using PeldeLia.Utilities;

namespace PeldeLia.Menus
{
	/// <summary>
	/// Manages the menu bar and toolbar of a form.
	/// </summary>
	public class MenuManager
	{
		/// <summary>
		/// Created in the constructor for the form; receives every menu-group entry, check item,
		/// search box and named control.
		/// </summary>
		MenuBar MyMenuBar;
		HCForm  MyForm;
		/// <summary>
		/// Last box accepted by AllowedBounds; ForceResize and Bottom reuse it, and it stays at its
		/// default until the first accepted call.
		/// </summary>
		HCRectangle MyAllowedBounds;
		HCToolbar MyToolBar = new HCToolbar();
		/// <summary>
		/// Popup menus keyed by drop-button id. AddDrop creates them, Add fills them when its
		/// MenuDrop names one, and MyToolbar_ButtonClick opens them.
		/// </summary>
		Dictionary<string, PopupMenu> Drops = new Dictionary<string, PopupMenu>();
		/// <summary>
		/// Popup items keyed by command id, so Show and SetCheck can update the popup copy of a
		/// command. Dictionary.Add is used, so adding the same id to a drop twice throws
		/// ArgumentException.
		/// </summary>
		Dictionary<string, HCMenuItem> DropItems = new Dictionary<string, HCMenuItem>();
		/// <summary>
		/// Sets a new Form as this menu's Form.
		/// </summary>
		public MenuManager(HCForm NewForm)
		{
			MyForm=NewForm;
			NewForm.Controls.Add(MyToolBar);
			// Both the toolbar and the menu bar send SizeChanged to the same handler, so a size
			// change in either raises OnHeightChanged.
			MyToolBar.ButtonClick+=MyToolbar_ButtonClick;
			MyToolBar.SizeChanged+=MyToolbar_SizeChanged;
			MyMenuBar=new MenuBar(NewForm);
			NewForm.Controls.Add(MyMenuBar);
			MyMenuBar.SizeChanged+=MyToolbar_SizeChanged;
			MyMenuBar.OnSelect+=MyMenuBar_OnSelect;
			MyMenuBar.OnSearch+=MyToolbar_OnSearch;
			MyMenuBar.OnShowSearch+=MyToolbar_OnShowSearch;
			// These are static events that hold a reference to this manager; the Disposed handler
			// removes them so a closed form is no longer called or kept reachable through them.
			Art.OnInterfaceSizeChanged+=Art_OnInterfaceSizeChanged;
			DrarevexSettings.OnLanguageChanged+=DrarevexSettings_OnLanguageChanged;
			NewForm.Disposed+=delegate {
				Art.OnInterfaceSizeChanged-=Art_OnInterfaceSizeChanged;
				DrarevexSettings.OnLanguageChanged-=DrarevexSettings_OnLanguageChanged;
			};
		}
		/// <summary>
		/// Gets the bounds of the serach box.
		/// </summary>
		public HCRectangle GetSearchBounds()
		{
			// The menu bar reports the search box relative to itself; adding the bar's own offset
			// gives form coordinates. Example: box at (200,4) in a bar at (80,0) gives (280,4).
			HCRectangle Temp=MyMenuBar.GetSearchBounds();
			Temp.X+=MyMenuBar.Bounds.X;
			Temp.Y+=MyMenuBar.Bounds.Y;
			return Temp;
		}
		void DrarevexSettings_OnLanguageChanged()
		{
			// Show skips ids that were never registered, so this is harmless when AddHelp was
			// called without the translation entry.
			if (DrarevexSettings.Language==Languages.LanguageNames.USEnglish)
			{
				Show("LanguageEditor", false);
			}
			else
			{	
				Show("LanguageEditor", true);
			}
		}
		/// <summary>
		/// Refreshed the toolbar.
		/// </summary>
		public void RefreshToolbar()
		{
			MyToolBar.Refresh();
		}
		void Art_OnInterfaceSizeChanged()
		{
			// A change in interface size re-runs the whole layout with the stored box.
			ForceResize();
		}
		/// <summary>
		/// Resize this object after a change.
		/// </summary>
		public void ForceResize()
		{
			// Force=true makes AllowedBounds lay everything out again even though the box itself
			// has not changed.
			MyMenuBar.Width=MyAllowedBounds.Width;
			AllowedBounds(MyAllowedBounds, true);
		}
		/// <summary>
		/// Complete a Query in the search box.
		/// </summary>
		public void Search(string Query)
		{
			MyMenuBar.Search(Query);
		}
		/// <summary>
		/// Sets the overall bounds of the menu.
		/// </summary>
		public void AllowedBounds(HCRectangle Box, bool Force)
		{
			// Because | binds tighter than &&, this runs when the box differs or Force is set, and
			// in both cases only for a positive width and height; a zero-size box is ignored and
			// the previous bounds are kept.
			if (MyAllowedBounds!=Box|Force&&Box.Width>0&&Box.Height>0)
			{
				MyAllowedBounds=Box;
				// Border thickness for the current maximized state; it is used below as the top
				// offset of a title-bar menu and as a deduction from the width.
				int Temp=SystemInformation.GetFormBorder(MyForm.IsMaximized);
				// The bar is laid out at the box's width first, so that IsMenuTitle measures it in one row.
				MyMenuBar.Width=Box.Width-Temp;
				if (MyForm.IsMenuTitle)
				{
					// On Mac the bar starts after the window buttons: one button width, plus one
					// each for maximize and minimize when available. Example: W=20 with both gives
					// Right=60, so x is Left+60+Gap.
					if (Tools.IsRunningOnMac)
					{
				    	int W=SystemInformation.FormButtonWidth;
				    	int Right=W;
				    	if (MyForm.CanMaximize)
				    	{
				    		Right+=W;
				    	}
				    	if (MyForm.CanMinimize)
				    	{
				    		Right+=W;
				    	}
						MyMenuBar.Location=new HCPoint(MyAllowedBounds.Left+Right+Art.Gap,Temp);
					}
					else
					{
						MyMenuBar.Location=new HCPoint(MyAllowedBounds.Left, Temp);
					}
				}
				else
				{
					// When the menu is not in the title, the bar sits at the box's top-left corner
					// with no border offset.
					MyMenuBar.Location=MyAllowedBounds.Location;
				}
				// Width is recomputed from the final Left so the bar's right edge stays at
				// Box.Width-Temp. Example: Box.Width 1000, Temp 8, Left 90 gives 902.
				MyMenuBar.Width=Box.Width-Temp-MyMenuBar.Left;
				// Any unrecognized ToolbarPosition falls to the default case, which places the
				// toolbar across the top directly below the menu bar.
				switch (Art.ToolbarPosition)
				{
					case "Left":
						MyToolBar.Location=new HCPoint(MyAllowedBounds.Left, MyMenuBar.Bottom);
						MyToolBar.Size=new HCSize(0, Box.Height);
					break;
					case "Right":
						// Size is set before Location because the x coordinate is computed from
						// MyToolBar.Width; the Bottom case likewise reads Height after setting
						// Size.
						MyToolBar.Size=new HCSize(0, Box.Height);
						MyToolBar.Location=new HCPoint(MyAllowedBounds.Right-MyToolBar.Width, MyMenuBar.Bottom);
					break;
					case "Bottom":
						MyToolBar.Size=new HCSize(Box.Width, 0);
						MyToolBar.Location=new HCPoint(MyAllowedBounds.Left, MyAllowedBounds.Bottom-MyToolBar.Height);
					break;
					default:
						MyToolBar.Size=new HCSize(Box.Width, 0);
						MyToolBar.Location=new HCPoint(MyAllowedBounds.Left, MyMenuBar.Bottom);
			    		MyToolBar.Width=Box.Width;
				    break;
				}
			}
		}
		/// <summary>
		/// Pass any keyboard interaction for shortcuts.
		/// </summary>
		public bool RunShortcut(ShortcutKey keyData)
		{
			return MyMenuBar.RunShortcut(keyData);
		}
		void MyMenuBar_OnSelect(object Value1, string Value2)
		{
			// The menu bar's sender is replaced with this manager before dispatch.
			DoSelect(this, Value2);
		}
		void MyToolbar_SizeChanged(object sender)
		{
			if (OnHeightChanged!=null)
			{
				OnHeightChanged();
			}
		}
		void MyToolbar_ButtonClick(HCToolbarButton Button)
		{
			// Drop buttons open their popup instead of running a command, anchored at half the
			// button width and three quarters of its height. Example: a 32x32 button anchors at
			// (16,24). The popup must have been created by AddDrop under the button's id.
			if (Button.Drop)
			{
				Button.Controls.HostForm.ShowPopup(Drops[Button.Id], Button, new HCPoint(Button.Width/2, (int)(Button.Height*0.75)));
			}
			else
			{
				DoSelect(Button, Button.Id);
			}
		}
		/// <summary>
		/// Gives the user interaction to the search box.
		/// </summary>
		public void FocusSearch()
		{
			MyMenuBar.FocusSearch();
		}
		/// <summary>
		/// Adds the search box.
		/// </summary>
		public void AddSearch(bool TextSearch)
		{
			MyMenuBar.AddSearch(TextSearch);
		}
		/// <summary>
		/// Adds a named control to the menu bar.
		/// </summary>
		public void AddControl(string Name, HCControl NewC)
		{
			MyMenuBar.AddControl(Name, NewC);
		}
		/// <summary>
		/// Shows a control by name.
		/// </summary>
		public void ShowControl(string Name, bool Value)
		{
			MyMenuBar.ShowControl(Name, Value);
		}
		/// <summary>
		/// Goes to the next search result.
		/// </summary>
		public void NextSearch()
		{
			MyMenuBar.NextSearch();
		}
		/// <summary>
		/// OnShowSearch is re-raised by MyToolbar_OnShowSearch with this manager as sender and the
		/// menu bar's integer passed through.
		/// </summary>
		public event VObjectInt OnShowSearch;
		public event VObjectString OnSelect;
		public event VObjectString OnSelectRecent;
		void MyToolbar_OnShowSearch(object Value1, int Value2)
		{
			if (OnShowSearch!=null)
			{
				OnShowSearch(this, Value2);
			}
		}
		/// <summary>
		/// Receives changes from the toolbar.
		/// </summary>
		public event IntObjectString OnSearch;
		/// <summary>
		/// Returns the subscriber's result, or 0 when nothing is subscribed to OnSearch.
		/// </summary>
		int MyToolbar_OnSearch(object Value1, string Value2)
		{
			if (OnSearch!=null)
			{
				return OnSearch(this, Value2);
			}
			return 0;
		}
		/// <summary>
		/// Sets an item's Favorites string.
		/// </summary>
		public void SetFavs(string NewId, string Favs)
		{
			MyToolBar.SetFavs(NewId, Favs);
		}
		/// <summary>
		/// Adds an additional popup button.
		/// </summary>
		public HCToolbarButton AddDrop(string NewId, string NewHelp)
		{
			// A toolbar button is added on every call, but the popup is created only for a new id;
			// repeating an id keeps the existing popup and its items.
			HCToolbarButton Temp=MyToolBar.AddDropButton(NewId, NewHelp);
			PopupMenu Active=null;
			if (Drops.ContainsKey(NewId))
			{}
			else
			{
				Active=new PopupMenu();
				Drops.Add(NewId, Active);
			}
			return Temp;
		}
		/// <summary>
		/// Adds a simple menu option without a shortcut that is available on the toolbar.
		/// </summary>
		public HCToolbarButton Add(string NewText, string NewId, string NewHelp, string NewImage, string MenuGroup)
		{
			return Add(NewText, NewId, NewHelp, NewImage, MenuGroup, null, new ShortcutKey(), new ShortcutKey(), true, false);
		}
		/// <summary>
		/// Adds a simple menu option on the toolbar.
		/// </summary>
		public HCToolbarButton Add(string NewText, string NewId, string NewHelp, string NewImage, string MenuGroup, ShortcutKey NewShortcut)
		{
			return Add(NewText, NewId, NewHelp, NewImage, MenuGroup, null, NewShortcut,NewShortcut,true, false);
		}
		/// <summary>
		/// Adds a simple menu option end specifies whether it should be added to the toolbar or not.
		/// </summary>
		public HCToolbarButton Add(string NewText, string NewId, string NewHelp, string NewImage, string MenuGroup, ShortcutKey NewShortcut, bool AddToToolbar)
		{
			return Add(NewText, NewId, NewHelp, NewImage, MenuGroup, null, NewShortcut,NewShortcut,AddToToolbar, false);
		}
		/// <summary>
		/// Adds a simple menu option end specifies whether it should be added to the toolbar or not.
		/// </summary>
		public HCToolbarButton Add(string NewText, string NewId, string NewHelp, string NewImage, string MenuGroup, ShortcutKey NewShortcut, bool AddToToolbar, bool Pro)
		{
			return Add(NewText, NewId, NewHelp, NewImage, MenuGroup, null, NewShortcut,NewShortcut,AddToToolbar, Pro);
		}
		/// <summary>
		/// Adds a simple menu option on the toolbar with a specified mac shortcut.
		/// </summary>
		public HCToolbarButton Add(string NewText, string NewId, string NewHelp, string NewImage, string MenuGroup, ShortcutKey NewShortcut, ShortcutKey NewMacShortcut, bool AddToToolbar)
		{
			return Add(NewText, NewId, NewHelp, NewImage, MenuGroup, null, NewShortcut, NewMacShortcut,AddToToolbar, false);
		}
		/// <summary>
		/// Adds a simple menu option on the toolbar with a specified mac shortcut.
		/// </summary>
		public HCToolbarButton Add(string NewText, string NewId, string NewHelp, string NewImage, string MenuGroup, ShortcutKey NewShortcut, ShortcutKey NewMacShortcut, bool AddToToolbar, bool Pro)
		{
			return Add(NewText, NewId, NewHelp, NewImage, MenuGroup, null, NewShortcut, NewMacShortcut, AddToToolbar, Pro);
		}
		
		/// <summary>
		/// Adds a simple menu option on the toolbar with a specified mac shortcut.
		/// </summary>
		public HCToolbarButton Add(string NewText, string NewId, string NewHelp, string NewImage, string MenuGroup, string MenuDrop, ShortcutKey NewShortcut, ShortcutKey NewMacShortcut, bool AddToToolbar)
		{
			return Add(NewText, NewId, NewHelp, NewImage, MenuGroup, MenuDrop, NewShortcut, NewMacShortcut, AddToToolbar, false);
		}
		/// <summary>
		/// Adds a simple menu option on the toolbar with a specified mac shortcut.
		/// </summary>
		public HCToolbarButton Add(string NewText, string NewId, string NewHelp, string NewImage, string MenuGroup, string MenuDrop, ShortcutKey NewShortcut, ShortcutKey NewMacShortcut, bool AddToToolbar, bool Pro)
		{
			// The toolbar, popup and menu-bar destinations are independent; the method returns
			// null when AddToToolbar is false, so callers must check before using the result.
			HCToolbarButton Button1=null;
			if (AddToToolbar)
			{
					Button1=MyToolBar.AddButton(NewText, NewId, NewHelp, NewImage);
					Button1.Pro=Pro;
					// A toolbar button that belongs to a drop starts hidden and records the drop
					// id in Optional.
					if (MenuDrop!=null)
					{
						Button1.Optional=MenuDrop;
						Button1.Visible=false;
					}
			}
			if (MenuDrop!=null)
			{
				// If MenuDrop was never registered through AddDrop, no popup item is created and
				// the command is not added to any drop.
				if (Drops.ContainsKey(MenuDrop))
				{
					HCMenuItem Temp=new HCMenuItem(NewText, NewId, NewImage, new VObjectString(OnMenuPress));
					PopupMenu Active=Drops[MenuDrop];
					Temp.Pro=Pro;
					Active.AddItem(Temp);
					DropItems.Add(NewId, Temp);
					// Each item added to a drop moves that drop's button to the end of the
					// toolbar.
					MyToolBar.MoveToEnd(MenuDrop);
				}
			}
			// A null MenuGroup leaves the command off the menu bar entirely, so it exists only on
			// the toolbar or in a popup.
			if (MenuGroup!=null)
			{
				MyMenuBar.Add(NewText, NewId, NewImage, MenuGroup, NewShortcut, NewMacShortcut, Pro);
			}
			return Button1;
		}
		/// <summary>
		/// Adds a checkable menu option.
		/// </summary>
		public void AddCheckMenu(string NewText, string NewId, string NewImage, string MenuGroup, ShortcutKey NewShortcut, bool DefaultValue, bool IsPro)
		{
			// This overload passes an empty Mac shortcut, unlike the Add overloads, which reuse
			// NewShortcut when no Mac shortcut is given.
			MyMenuBar.AddCheck(NewText, NewId, NewImage, MenuGroup, NewShortcut,new ShortcutKey(), DefaultValue, IsPro);
		}
		/// <summary>
		/// Adds a checkable menu option with a specified mac shortcut.
		/// </summary>
		public void AddCheckMenu(string NewText, string NewId, string NewImage, string MenuGroup, ShortcutKey NewShortcut, ShortcutKey NewMacShortcut, bool DefaultValue, bool IsPro)
		{
			MyMenuBar.AddCheck(NewText, NewId, NewImage, MenuGroup, NewShortcut,NewMacShortcut, DefaultValue, IsPro);
		}
		/// <summary>
		/// Adds a recent list option in the menu.
		/// </summary>
		public void AddRecentList(string MenuGroup)
		{
			// Adds the parent "Recent" entry with no shortcut and not marked Pro, then fills it;
			// UpdateRecent depends on this entry existing.
			MyMenuBar.Add("~Recent", "Recent", null, MenuGroup, new ShortcutKey(),new ShortcutKey(), false);
			UpdateRecent();
		}
		/// <summary>
		/// Called to update the recents list name.
		/// </summary>
		public void UpdateRecent()
		{
			// Rebuilds the list from settings keys Recent1 up to Recent{RecentMax}, skipping null
			// entries and files that no longer exist. Each item shows the file name but carries
			// the full path as its Id. Example: with RecentMax 3 and only Recent2 present on disk,
			// the list holds one item.
			HCMenuItem Temp2=null;
			Temp2=MyMenuBar["Recent"];
			Temp2.Clear();
			string Temp=null;
			for (int i=0; i<SoftwareSettings.RecentMax; i++)
			{
				Temp=SoftwareSettings.GetString("Recent"+(i+1));
				if (Temp!=null&&File.Exists(Temp))
				{
					HCMenuItem NewItem=new HCMenuItem(Path.GetFileName(Temp), null, "Document", new VObjectString(OnRecentMenuPress));
					NewItem.Id=Temp;
					Temp2.AddItem(NewItem);
				}
			}
		}
		/// <summary>
		/// Enables or disables a specific option.
		/// </summary>
		public void Enable(string NewId, bool Value)
		{
			// The menu-bar entry is updated unconditionally; the toolbar button only when one was
			// created for this id.
			MyMenuBar[NewId].Enabled=Value;
			if (MyToolBar[NewId]!=null)
			{
				MyToolBar[NewId].Enabled=Value;
			}
		}
		/// <summary>
		/// Shows or hides the search button.
		/// </summary>
		public void ShowSearch(bool TextSearch, bool Visible)
		{
			MyMenuBar.ShowSearch(TextSearch, Visible);
		}
		/// <summary>
		/// Shows or hides a specific option.
		/// </summary>
		public void Show(string NewId, bool Value)
		{
			// Up to three places are updated: the menu item, the toolbar button together with its
			// popup item, and a menu-bar button of that name. Each is redrawn only when its
			// visibility actually changes.
			if (MyMenuBar.ContainsId(NewId))
			{
				HCMenuItem Temp=MyMenuBar[NewId];
				if (Temp.Visible!=Value)
				{
					Temp.Visible=Value;
					MyMenuBar.Invalidate();
				}
			}
			if (MyToolBar[NewId]!=null)
			{
				HCToolbarButton Temp=MyToolBar[NewId];
				if (Temp.Show!=Value)
				{
					Temp.Show=Value;
				}
				// The popup item is updated only inside the toolbar branch, so a drop item whose
				// command has no toolbar button keeps its visibility.
				if (DropItems.ContainsKey(NewId))
				{
					DropItems[NewId].Visible=Value;
				}
			}
			if (MyMenuBar.ContainsButton(NewId))
			{
				if (MyMenuBar.GetButton(NewId).Visible!=Value)
				{
					MyMenuBar.GetButton(NewId).Visible = Value;
					MyMenuBar.Refresh();
					MyMenuBar.Invalidate();
				}
			}
		}
		/// <summary>
		/// Show a menu button as highlighted.
		/// </summary>
		public void Highlight(string NewId, bool Value)
		{
			if (MyToolBar[NewId]!=null)
			{
				MyToolBar[NewId].Highlight=Value;
			}
		}
		/// <summary>
		/// Sets the toggle menu option as checked or not checked.
		/// </summary>
		public void SetCheck(string NewId, bool Value, bool Save)
		{
			// Nothing happens when the menu item already has this value, so the toolbar, popup,
			// saved setting and change notification are touched only on a real change.
			if (MyMenuBar[NewId].Checked!=Value)
			{
				MyMenuBar[NewId].Checked=Value;
				MyToolBar.SetCheck(NewId, Value);
				if (DropItems.ContainsKey(NewId))
				{
					DropItems[NewId].Checked=Value;
				}
				// The setting is written and saved only when Save is requested and the stored
				// value differs.
				if (Save&&SoftwareSettings.GetBoolean(NewId)!=Value)
				{
					SoftwareSettings.SetBoolean(NewId, Value);
					SoftwareSettings.Save();
				}
				// Notifies listeners of the new value under the command id, with a null sender.
				GlobalChange.ChangeValue(null, NewId);
			}
		}
		void OnMenuPress(object Sender, string NewId)
		{
			// A popup press records the id as a toolbar favorite before dispatching it.
			MyToolBar.AddFav(NewId);
			DoSelect(Sender, NewId);
		}
		/// <summary>
		/// Runs a command based on its string ID as if the option is pressed.
		/// </summary>
		public void Run(string NewId)
		{
			// Goes through the same path as a user press, so built-in ids are handled here; for
			// example Run("Quit") closes the form.
			DoSelect(this, NewId);
		}
		void OnRecentMenuPress(object Sender, string NewId)
		{
			// The id passed on is the full file path that UpdateRecent stored on the item.
			if (OnSelectRecent!=null)
			{
				OnSelectRecent(Sender, NewId);
			}
		}
		/// <summary>
		/// Gets the width used by the menu bar.
		/// </summary>
		public int MenuWidth
		{
			get
			{
				return MyMenuBar.ActualWidth;
			}
		}
		/// <summary>
		/// Gets the height used by the menu bar.
		/// </summary>
		public int MenuHeight
		{
			get
			{
				// When the menu is drawn in the title bar, the title height is part of the bar and
				// is not counted as menu height.
				if (MyForm.IsMenuTitle)
				{
					return MyMenuBar.Height-SystemInformation.TitleHeight;
				}
				else
				{
					return MyMenuBar.Height;
				}
			}
		}
		/// <summary>
		/// Gets the height of the toolbar.
		/// </summary>
		public int ToolbarHeight
		{
			get
			{
				// Half the gap is added using integer division; with Art.Gap 5 this adds 2.
				return MyToolBar.Height+Art.Gap/2;
			}
		}
		/// <summary>
		/// Gets the width used by the toolbar.
		/// </summary>
		public int ToolbarWidth
		{
			get
			{
				return MyToolBar.Width+Art.Gap/2;
			}
		}
		/// <summary>
		/// Gets the allowed bottom bounds of the toolbar and menu.
		/// </summary>
		public int Bottom
		{
			get
			{
				// In title mode the title height and two more pixels are removed. Example: Top 0,
				// toolbar 40, menu 60, title 30 gives 68.
				if (MyForm.IsMenuTitle)
				{
					return MyAllowedBounds.Top+MyToolBar.Height+MyMenuBar.Height-SystemInformation.TitleHeight-2;
				}
				else
				{
					return MyAllowedBounds.Top+MyToolBar.Height+MyMenuBar.Height;
				}
			}
		}
		/// <summary>
		/// Adds all help options.
		/// </summary>
		public void AddAllHelp()
		{
			AddHelp(true,true,true,true,true);
		}
		/// <summary>
		/// Raised when the size of the menu or toolbar changes.
		/// </summary>
		public event VEmpty OnHeightChanged;
		/// <summary>
		/// Adds specified help menus.
		/// </summary>
		public void AddHelp(bool IncludeHelp, bool IncludeTranslation, bool IncludeDemos, bool IncludeGoPro, bool IncludeStart)
		{
			// All entries go into the "~TopHelp" group. Only Help, and Demos when FindNextDate
			// returns false, get toolbar buttons; Update and the link and About entries are added
			// whatever the flags say.
			if (IncludeHelp)
			{
				Add("~Help", "Help", "~HelpHelp", "Help", "~TopHelp", new ShortcutKey(Keys.F1), new ShortcutKey(Keys.Control, Keys.OemBackslash), true);
			}
			if (IncludeGoPro&&!Keyboard.F5)
			{
				Add("~TryPro", "TryPro", "~TryProHelp", "BuyFull", "~TopHelp", new ShortcutKey(), false, false);
			}
			if (IncludeDemos)
			{
				Add("~Demos", "Demos", "~DemosHelp", "Download", "~TopHelp", new ShortcutKey(Keys.Control, Keys.Shift, Keys.M), !Tools.FindNextDate(), false);
			}
			Add("~Update", "Update", "~UpdateHelp", "Update", "~TopHelp", new ShortcutKey(Keys.Control, Keys.U), false);
			if (IncludeStart)
			{
				Add("~Start", "Start", "~StartHelp", "LightBulb", "~TopHelp", new ShortcutKey(), false);
			}
			if (IncludeTranslation)
			{
				Add("~LanguageEditor", "LanguageEditor", "~LanguageEditorHelp", "Earth", "~TopHelp", new ShortcutKey(Keys.F4), new ShortcutKey(Keys.Control, Keys.Shift, Keys.L), false);
			}
			Add("www.contoso.example", "Drarevex", "", "Drarevex", "~TopHelp", new ShortcutKey(), false);
			Add ("info@contoso.example", "EMail", "", "EMail", "~TopHelp", new ShortcutKey(), false);
			Add ("Twitter", "Twitter", "", "Twitter", "~TopHelp", new ShortcutKey(), false);
			Add ("Facebook", "Facebook", "", "Facebook", "~TopHelp", new ShortcutKey(), false);
			Add ("Google+", "Google+", "", "Google+", "~TopHelp", new ShortcutKey(), false);
			Add ("~Forum", "Forum", "", "Feedback", "~TopHelp", new ShortcutKey(), false);
			Add("~About", "About", "", "Info", "~TopHelp", new ShortcutKey(), false);
			// The editor is hidden for US English unless Tools.IsDebugPC; the language-change
			// handler later shows or hides it without that exception.
			if (DrarevexSettings.Language==Languages.LanguageNames.USEnglish && !Tools.IsDebugPC)
			{
				Show("LanguageEditor", false);
			}
		}
		/// <summary>
		/// Adds a common menu option defined by the enumerator.
		/// </summary>
		public void Add(CommonMenus NewMenu, string MenuGroup)
		{
			// New, Open, Save and BuyFull are placed on the toolbar as well; the other cases add
			// menu entries only. Grouped cases first add a parent entry in MenuGroup, then add
			// children to a group named by a dot followed by the parent's id.
			switch (NewMenu)
			{
				case CommonMenus.Preferences:
					Add("~Preferences", "Preferences", null, "Edit", MenuGroup, new ShortcutKey(Keys.F3), new ShortcutKey(Keys.Control, Keys.Oemcomma), false);
				break;
				case CommonMenus.BuyFull:
					Add("~BuyFull", "BuyFull", "~BuyFullHelp", "BuyFull", MenuGroup, new ShortcutKey(), new ShortcutKey(),true,false);
				break;
				case CommonMenus.Quit:
					Add("~Quit", "Quit", null, "Close", MenuGroup, new ShortcutKey(Keys.Control, Keys.Q), false);
				break;
				case CommonMenus.New:
					Add("~New", "New", "~NewHelp", "New", MenuGroup, new ShortcutKey(Keys.Control, Keys.N));
				break;
				case CommonMenus.Open:
					Add("~Open", "Open", "~OpenHelp", "Open", MenuGroup, new ShortcutKey(Keys.Control, Keys.O));
				break;
				case CommonMenus.OpenNoButton:
					Add("~Open", "Open", "~OpenHelp", "Open", MenuGroup, new ShortcutKey(Keys.Control, Keys.O), false);
				break;
				case CommonMenus.Save:
					// Setting Gap works because this overload always adds a toolbar button, so the
					// returned button is never null here.
					Add("~Save", "Save", "~SaveHelp", "Save", MenuGroup, new ShortcutKey(Keys.Control, Keys.S)).Gap=true;
				break;
				case CommonMenus.SaveAs:
					Add("~SaveAs", "SaveAs", null, "SaveAs", MenuGroup, new ShortcutKey(Keys.Control, Keys.Shift, Keys.S), false);
				break;
				case CommonMenus.Undo:
					Add("~Undo", "Undo", null, "Undo", MenuGroup, new ShortcutKey(Keys.Control, Keys.Z), false);
				break;
				case CommonMenus.Redo:
					Add("~Redo", "Redo", null, "Redo", MenuGroup, new ShortcutKey(Keys.Control, Keys.Y), new ShortcutKey(Keys.LWin, Keys.Shift, Keys.Z), false);
				break;
				case CommonMenus.Duplicate:
					Add("~Duplicate", "Duplicate", null, "Copy", MenuGroup, new ShortcutKey(Keys.Control, Keys.D), false);
				break;
				case CommonMenus.SelectAll:
					Add("~SelectAll", "SelectAll", null, null, MenuGroup, new ShortcutKey(Keys.Control, Keys.A), false);
				break;
				case CommonMenus.SelectNone:
					Add("~SelectNone", "SelectNone", null, null, MenuGroup, new ShortcutKey(Keys.Control, Keys.B), false);
				break;
				case CommonMenus.Rename:
					Add("~Rename", "Rename", null, "InputText", MenuGroup, new ShortcutKey(Keys.F2), new ShortcutKey(Keys.Control, Keys.R), false);
				break;
				case CommonMenus.Delete:
					Add("~Delete", "Delete", null, "Delete", MenuGroup, new ShortcutKey(Keys.Delete), new ShortcutKey(Keys.Back), false);
				break;
				case CommonMenus.Move:
					Add("~Move", "Move", null, null, MenuGroup, new ShortcutKey(), false);
					Add("~MoveLeft", "MoveLeft", null, null, ".Move", new ShortcutKey(Keys.Left), false);
					Add("~MoveRight", "MoveRight", null, null, ".Move", new ShortcutKey(Keys.Right), false);
					Add("~MoveUp", "MoveUp", null, null, ".Move", new ShortcutKey(Keys.Up), false);
					Add("~MoveDown", "MoveDown", null, null, ".Move", new ShortcutKey(Keys.Down), false);
					Add("~PageUp", "PageUp", null, null, ".Move", new ShortcutKey(Keys.PageUp), false);
					Add("~PageDown", "PageDown", null, null, ".Move", new ShortcutKey(Keys.PageDown), false);
					Add("~MoveFastLeft", "MoveFastLeft", null, null, ".Move", new ShortcutKey(Keys.Shift, Keys.Left), false);
					Add("~MoveFastRight", "MoveFastRight", null, null, ".Move", new ShortcutKey(Keys.Shift, Keys.Right), false);
					Add("~MoveFastUp", "MoveFastUp", null, null, ".Move", new ShortcutKey(Keys.Shift, Keys.Up), false);
					Add("~MoveFastDown", "MoveFastDown", null, null, ".Move", new ShortcutKey(Keys.Shift, Keys.Down), false);
				break;
				case CommonMenus.Resize:
					Add("~Resize", "Resize", null, null, MenuGroup, new ShortcutKey(), false);
					Add("~DecreaseWidth", "DecreaseWidth", null, null, ".Resize", new ShortcutKey(Keys.Control, Keys.Shift, Keys.Left), false);
					Add("~IncreaseWidth", "IncreaseWidth", null, null, ".Resize", new ShortcutKey(Keys.Control, Keys.Shift, Keys.Right), false);
					Add("~IncreaseHeight", "IncreaseHeight", null, null, ".Resize", new ShortcutKey(Keys.Control, Keys.Shift, Keys.Up), false);
					Add("~DecreaseHeight", "DecreaseHeight", null, null, ".Resize", new ShortcutKey(Keys.Control, Keys.Shift, Keys.Down), false);
				break;
				case CommonMenus.Rotate:
					Add("~Rotate", "Rotate", null, null, MenuGroup, new ShortcutKey(), false);
					Add("~RotateClockwise", "RotateClockwise", null, null, ".Rotate", new ShortcutKey(Keys.Shift, Keys.OemPeriod), false);
					Add("~RotateAnticlockwise", "RotateAnticlockwise", null, null, ".Rotate", new ShortcutKey(Keys.Shift, Keys.Oemcomma), false);
				break;
				case CommonMenus.Align:
					Add("~Align", "Align", null, null, MenuGroup, new ShortcutKey(), false);
					Add("~AlignTops", "AlignTops", null, "AlignTop", ".Align", new ShortcutKey(), false);
					Add("~AlignBottoms", "AlignBottoms", null, "AlignBottom", ".Align", new ShortcutKey(), false);
					Add("~AlignLefts", "AlignLefts", null, "AlignLeft", ".Align", new ShortcutKey(), false);
					Add("~AlignRights", "AlignRights", null, "AlignRight", ".Align", new ShortcutKey(), false);
					Add("~AlignVCenters", "AlignVCenters", null, "AlignVerticalCenter", ".Align", new ShortcutKey(), false);
					Add("~AlignHCenters", "AlignHCenters", null, "AlignHorizontalCenter", ".Align", new ShortcutKey(), false);
					Add("~AlignHeights", "AlignHeights", null, "AlignSameHeight", ".Align", new ShortcutKey(), false);
					Add("~AlignWidths", "AlignWidths", null, "AlignSameWidth", ".Align", new ShortcutKey(), false); 
					Add("~AlignSizes", "AlignSize", null, "AlignSameSize", ".Align", new ShortcutKey(), false); 
					Add("~AlignSpaceH", "AlignSpaceH", null, "AlignSpaceHorizontally", ".Align", new ShortcutKey(), false); 
					Add("~AlignSpaceV", "AlignSpaceV", null, "AlignSpaceVertically", ".Align", new ShortcutKey(), false); 
					Add("~AlignSpaceCentersH", "AlignSpaceCentersH", null, "AlignSpaceCenterHorizontally", ".Align", new ShortcutKey(), false); 
					Add("~AlignSpaceCentersV", "AlignSpaceCentersV", null, "AlignSpaceCenterVertically", ".Align", new ShortcutKey(), false); 
					Add("~AlignCenterH", "AlignCenterH", null, "AlignCenterHorizontally", ".Align", new ShortcutKey(), false); 
					Add("~AlignCenterV", "AlignCenterV", null, "AlignCenterVertically", ".Align", new ShortcutKey(), false);
				break;
				case CommonMenus.Transform:
					Add("~Transform", "Transform", null, "ResizeMovie", MenuGroup, new ShortcutKey(Keys.Control, Keys.T), false);
				break;
			}
		}
		/// <summary>
		/// Built-in ids are handled here and not forwarded; every other id raises OnSelect with the
		/// original sender, which is this manager, a toolbar button, or the pressing popup item.
		/// </summary>
		void DoSelect(object Value1, string Value2)
		{
			switch (Value2)
			{
				case "Quit":
					MyForm.Close();
					break;
				case "TryPro":
					// Clears the FV setting, records a tracking event, and stores a date one day
					// before now under a global key; both settings stores are saved before
					// Tools.Restart so the values are in place for the next run.
					SoftwareSettings.SetBoolean("FV", false);
					Tools.Track(Tools.PlatformCode+"TryPro");
					SoftwareSettings.Save();
					DateTime Times=DateTime.Now;
					Times=Times.AddDays(-1);
					SoftwareSettings.SetGlobalString(MouseCache.E23, Tools.DateTimeToString(Times));
					SoftwareSettings.SaveGlobal();
					Tools.Restart();
				break;
				case "Facebook":
					Tools.OpenWebBrowser(new Uri("http://www.facebook.com/ContosoApps"));
					break;
				case "Google+":
					Tools.OpenWebBrowser(new Uri("https://plus.google.com/+ContosoApps"));
					break;
				case "Twitter":
					Tools.OpenWebBrowser(new Uri("https://twitter.com/ContosoApps"));
					break;
				case "Forum":
					Tools.OpenWebBrowser(new Uri("http://forum.contoso.example/"));
					break;
				case "Drarevex":
					Tools.OpenWebBrowser(new Uri("http://www.contoso.example"));
				break;
				case "BuyFull":
					// Beta builds add the major version to the price parameter. Example: software
					// name X with major version 3 sends P=XPrice3 instead of P=XPrice.
					if (Tools.IsBeta)
					{
						Tools.OpenWebBrowser(new Uri("http://www.contoso.example?S="+SoftwareSettings.SoftwareName+"&P="+SoftwareSettings.SoftwareName+"Price"+Tools.Version.Major+"&Language="+DrarevexSettings.Language));
					}
					else
					{
						Tools.OpenWebBrowser(new Uri("http://www.contoso.example?S="+SoftwareSettings.SoftwareName+"&P="+SoftwareSettings.SoftwareName+"Price&Language="+DrarevexSettings.Language));
					}
				break;
				case "EMail":
					Tools.OpenWebBrowser(new Uri("mailto:info@contoso.example"));
				break;
				default:
					// An id with no OnSelect subscriber is dropped silently.
					if (OnSelect!=null)
					{
						OnSelect(Value1, Value2);
					}
				break;
			}
		}
	}
}
