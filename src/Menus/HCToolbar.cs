/*
 * Lays out child controls in wrapping rows or columns and lets the user switch icon size from a
 * right-click menu. AddButton stores each button in order in MyButtons and by Id in MyHButtons,
 * and sizes it from ArtColors.ToolbarIcons and Art.ToolbarPosition. Icon-size and interface-size
 * events resize every button and rerun OnResize. Buttons with an Optional group skip the normal
 * pass and can appear only through MyOptions, a round-robin list across groups that favourites
 * reorder. Clicking such a button moves its Id to the front of the favourites, which are saved
 * under the key built in SetFavs.
 */
namespace PeldeLia.Menus {
    using System;
    using PeldeLia.Languages;
    using PeldeLia.Utilities;
    using PeldeLia;
    using System.Collections.Generic;

    public class HCToolbar : HCControl {

        /// <summary>
        /// Layout order follows this list, and MoveToEnd changes that order.
        /// </summary>
        private List<HCControl> MyButtons = new List<HCControl>();
        /// <summary>
        /// Dictionary.Add throws on a repeated key, so every added button needs a distinct Id.
        /// </summary>
        private Dictionary<String, HCToolbarButton> MyHButtons = new Dictionary<string, HCToolbarButton>();
        private PopupMenu MyMenu = new PopupMenu();
        private string MyFavId;
        /// <summary>
        /// Holds favourite Ids, most recent first. Position sets the weight SortOptions gives each
        /// one.
        /// </summary>
        private List<String> MyFavs = new List<string>();
        /// <summary>
        /// Together with MyLastCount, records the Keyboard.F5 value and the button count at the
        /// last MyOptions rebuild. A change in either makes OnResize rebuild the list.
        /// </summary>
        private bool MyLastHP = Keyboard.F5;
        private int MyLastCount;
        /// <summary>
        /// Stays null until OnResize runs with at least one button. SortOptions reads its Count, so
        /// AddFav needs that first layout to have happened.
        /// </summary>
        private List<HCToolbarButton> MyOptions;
        
        /// <summary>
        /// Raised with the clicked toolbar button as its argument.
        /// </summary>
        public event VPushToolbarButton ButtonClick;

        /// <summary>
        /// Each menu item's Id is the enum name, which OnMenuPress parses back. Both static events
        /// go to the same resize handler.
        /// </summary>
        public HCToolbar() {
            this.IsSolid = true;
            this.ClipBounds = true;
            Art.OnInterfaceSizeChanged += ArtColors_OnToolbarIconsChanged;
            ArtColors.OnToolbarIconsChanged += ArtColors_OnToolbarIconsChanged;
            MyMenu.AddItem(new HCMenuItem("~" + ToolbarIcons.IconsBigText.ToString(), ToolbarIcons.IconsBigText.ToString(), null, OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~" + ToolbarIcons.IconsBigNoText.ToString(), ToolbarIcons.IconsBigNoText.ToString(), null, OnMenuPress));
            MyMenu.AddItem(new HCMenuItem("~" + ToolbarIcons.IconsSmallNoText.ToString(), ToolbarIcons.IconsSmallNoText.ToString(), null, OnMenuPress));
        }
        public override void Dispose() {
            Art.OnInterfaceSizeChanged -= ArtColors_OnToolbarIconsChanged;
            ArtColors.OnToolbarIconsChanged -= ArtColors_OnToolbarIconsChanged;
            base.Dispose();
        }
        /// <summary>
        /// An unknown Id, or one mapped to null, is ignored without error.
        /// </summary>
        public void SetCheck(String NewId, bool Value) {
            if (MyHButtons.ContainsKey(NewId)) {
                if (MyHButtons[NewId] != null) {
                    MyHButtons[NewId].HoldValue = Value;
                }
            }
        }
        /// <summary>
        /// Enum.Parse accepts only ToolbarIcons names, which the three menu Ids are. The choice is
        /// stored under "ToolbarIcons" and saved, with the form's rendering off during the change.
        /// </summary>
        private void OnMenuPress(object Sender, String Id) {
            this.FindForm().Rendering = false;
            ArtColors.ToolbarIcons = (ToolbarIcons)Enum.Parse(typeof(ToolbarIcons), Id);
            SoftwareSettings.SetString("ToolbarIcons", ArtColors.ToolbarIcons.ToString());
            SoftwareSettings.Save();
            this.FindForm().Rendering = true;
        }
        /// <summary>
        /// The indexer on MyHButtons throws for an unknown group. Removing and re-adding puts the
        /// button last in both the layout list and the child controls, but positions are not
        /// recomputed here.
        /// </summary>
        public void MoveToEnd(String MenuGroup) {
            HCToolbarButton TButton = MyHButtons[MenuGroup];
            MyButtons.Remove(TButton);
            this.Controls.Remove(TButton);
            MyButtons.Add(TButton);
            this.Controls.Add(TButton);
        }
        /// <summary>
        /// Only a right-button release opens the icon-size menu, at the pointer position.
        /// </summary>
        public override void OnMouseUp(HCMouseEvent e) {
            if (e.Button == MouseButtons.Right) {
                this.ShowMenu(e.X, e.Y);
            }
        }
        public override void OnRender(HCEvent e) {
            Art.Clear(e.Graphics, ArtColors.GetDialog(this.FindForm()), this.Controls);
            base.OnRender(e);
        }
        /// <summary>
        /// Nothing opens unless Keyboard.F5 is true and the point lies inside the toolbar. The
        /// check marks compare the current setting by enum name.
        /// </summary>
        public void ShowMenu(int X, int Y) {
            if (Keyboard.F5) {
                if (new HCRectangle(0, 0, this.Width, this.Height).Contains(new HCPoint(X, Y))) {
                    String Value = ArtColors.ToolbarIcons.ToString();
                    MyMenu[0].Checked = (Value == ToolbarIcons.IconsBigText.ToString());
                    MyMenu[1].Checked = (Value == ToolbarIcons.IconsBigNoText.ToString());
                    MyMenu[2].Checked = (Value == ToolbarIcons.IconsSmallNoText.ToString());
                    this.Controls.HostForm.ShowPopup(MyMenu, this, new HCPoint(X, Y));
                }
            }
        }
        /// <summary>
        /// Only toolbar buttons are resized. The layout then reruns because button sizes changed.
        /// </summary>
        private void ArtColors_OnToolbarIconsChanged() {
            for (int i = 0; i < MyButtons.Count; i++) {
                if (MyButtons[i] is HCToolbarButton) {
                    this.ResizeButton((HCToolbarButton)MyButtons[i]);
                }
            }
            this.OnResize();
            this.Invalidate();
        }
        /// <summary>
        /// The button is sized before it joins the lists, so the next layout already sees its final
        /// Size.
        /// </summary>
        public void AddButton(HCToolbarButton NewButton) {
            this.ResizeButton(NewButton);
            MyButtons.Add(NewButton);
            MyHButtons.Add(NewButton.Id, NewButton);
            this.Controls.Add(NewButton);
            NewButton.Click += NewButton_Click;
        }
        /// <summary>
        /// Example with ToolButtonLWT 50 and IconsBigText: a drop button is 40×20 on a Left or
        /// Right toolbar and 20×50 otherwise, and a plain button is 40×50 in either position. With
        /// ToolButtonS 20 and IconsSmallNoText, a drop button is 20×12 or 12×20. Any other enum
        /// value leaves Size unchanged.
        /// </summary>
        private void ResizeButton(HCToolbarButton NewButton) {
            switch (ArtColors.ToolbarIcons) {
                case ToolbarIcons.IconsBigText:
                    if (NewButton.Drop) {
                        if (Art.ToolbarPosition == "Left" || Art.ToolbarPosition == "Right") {
                            NewButton.Size = new HCSize((int)(Art.ToolButtonLWT * 0.8), (int)(Art.ToolButtonLWT * 0.4));
                        } else {
                            NewButton.Size = new HCSize((int)(Art.ToolButtonLWT * 0.4), Art.ToolButtonLWT);
                        }
                    } else {
                        if (Art.ToolbarPosition == "Left" || Art.ToolbarPosition == "Right") {
                            NewButton.Size = new HCSize((int)(Art.ToolButtonLWT * 0.8), Art.ToolButtonLWT);
                        } else {
                            NewButton.Size = new HCSize((int)(Art.ToolButtonLWT * 0.8), Art.ToolButtonLWT);
                        }
                    }
                    break;
                case ToolbarIcons.IconsBigNoText:
                    if (NewButton.Drop) {
                        if (Art.ToolbarPosition == "Left" || Art.ToolbarPosition == "Right") {
                            NewButton.Size = new HCSize((int)(Art.ToolButtonL), (int)(Art.ToolButtonLWT * 0.4));
                        } else {
                            NewButton.Size = new HCSize((int)(Art.ToolButtonLWT * 0.4), Art.ToolButtonL);
                        }
                    } else {
                        NewButton.Size = new HCSize(Art.ToolButtonL, Art.ToolButtonL);
                    }
                    break;
                case ToolbarIcons.IconsSmallNoText:
                    if (NewButton.Drop) {
                        if (Art.ToolbarPosition == "Left" || Art.ToolbarPosition == "Right") {
                            NewButton.Size = new HCSize(Art.ToolButtonS, (int)(Art.ToolButtonS * 0.6));
                        } else {
                            NewButton.Size = new HCSize((int)(Art.ToolButtonS * 0.6), Art.ToolButtonS);
                        }
                    } else {
                        NewButton.Size = new HCSize(Art.ToolButtonS, Art.ToolButtonS);
                    }
                    break;
            }
        }
        /// <summary>
        /// With no ButtonClick subscriber nothing happens, including the favourite update. Only
        /// buttons with an Optional group become favourites, and only after the handler returns.
        /// </summary>
        private void NewButton_Click(object Value) {
            if (ButtonClick != null) {
                HCToolbarButton CButton = (HCToolbarButton)Value;
                ButtonClick((HCToolbarButton)Value);
                if (!String.IsNullOrEmpty(CButton.Optional)) {
                    this.AddFav(CButton.Id, CButton.Optional);
                }
            }
        }
        /// <summary>
        /// Unlike the two-argument form, this overload also reruns the layout.
        /// </summary>
        public void AddFav(String Id) {
            this.AddFav(Id, null);
            this.OnResize();
        }
        /// <summary>
        /// The first matching Id is removed and then reinserted at index 0. For example, favourites
        /// [b,a] and AddFav("a") give [a,b]. The list is saved as "a,b" only when SortOptions
        /// actually moved an option.
        /// </summary>
        public void AddFav(String Id, String Drop) {
            for (int x = 0; x < MyFavs.Count; x++) {
                if (MyFavs[x] == Id) {
                    MyFavs.RemoveAt(x);
                    break;
                }
            }
            MyFavs.Insert(0, Id);
            if (this.SortOptions()) {
                HCStringBuilder S = new HCStringBuilder();
                for (int x = 0; x < MyFavs.Count; x++) {
                    if (x > 0) {
                        S.Append(",");
                    }
                    S.Append(MyFavs[x]);
                }
                SoftwareSettings.SetString(MyFavId, S.ToString());
                SoftwareSettings.Save();
            }
        }
        /// <summary>
        /// The text, Id and image are set before AddButton so sizing and the Id lookup see them.
        /// Help is assigned after the button is added.
        /// </summary>
        public HCToolbarButton AddButton(String NewText, String NewId, String NewHelp, String NewImage) {
            HCToolbarButton N = new HCToolbarButton();
            N.Text = new LangText(NewText);
            N.Id = NewId;
            N.Image = NewImage;
            this.AddButton(N);
            N.Help = new LangText(NewHelp);
            return N;
        }
        /// <summary>
        /// The weight is Count+1-index, so favourites [a,b,c] weigh 4, 3 and 2, and non-favourites
        /// weigh 0. A repeated Id in MyFavs, such as from a saved "a,a", makes Favs.Add throw.
        /// </summary>
        private bool SortOptions() {
            bool Moved = false;
            Dictionary<String, int> Favs = new Dictionary<string, int>();
            for (int c = 0; c < MyFavs.Count; c++) {
                Favs.Add(MyFavs[c], MyFavs.Count + 1 - c);
            }
            int pVal = 0;
            int cVal = 0;
            bool Done = false;
            HCToolbarButton T;
            T = null;
            // Bubble sort, heaviest first. Swapping only on a strict less-than keeps equal
            // weights, including all non-favourites, in their round-robin order. Passes repeat
            // until one makes no swap.
            do {
                Done = false;
                for (int c = 0; c < MyOptions.Count-1; c++) {
                    if (Favs.ContainsKey(MyOptions[c].Id)) {
                        pVal = Favs[MyOptions[c].Id];
                    } else {
                        pVal = 0;
                    }
                    if (Favs.ContainsKey(MyOptions[c+1].Id)) {
                        cVal = Favs[MyOptions[c+1].Id];
                    } else {
                        cVal = 0;
                    }
                    if (pVal < cVal) {
                        T = MyOptions[c];
                        MyOptions[c] = MyOptions[c + 1];
                        MyOptions[c + 1] = T;
                        Done = true;
                        Moved = true;
                    }
                }
            } while(Done);
            return Moved;
        }
        /// <summary>
        /// With an empty or null FavId the list stays empty and MyFavId keeps its old value. Favs
        /// is passed to GetString as the second argument.
        /// </summary>
        public void SetFavs(String FavId, String Favs) {
            MyFavs.Clear();
            if (!String.IsNullOrEmpty(FavId)) {
                MyFavId = "TBFav_" + FavId;
                String Sanity = SoftwareSettings.GetString(MyFavId, Favs);
                if (!String.IsNullOrEmpty(Sanity)) {
                    // Splitting does not trim, so "a, b" yields the Id " b".
                    String[] SS = Sanity.Split(',');
                    for (int c = 0; c < SS.Length; c++) {
                        MyFavs.Add(SS[c]);
                    }
                }
            }
        }
        /// <summary>
        /// A drop button has no text or image, and ResizeButton gives it the narrow drop size.
        /// </summary>
        public HCToolbarButton AddDropButton(String NewId, String NewHelp) {
            HCToolbarButton N = new HCToolbarButton();
            N.Id = NewId;
            N.Drop = true;
            this.AddButton(N);
            N.Help = new LangText(NewHelp);
            return N;
        }
        public override void Refresh() {
            this.OnResize();
        }
        /// <summary>
        /// Returns null for an unknown Id, whereas MoveToEnd throws.
        /// </summary>
        public HCToolbarButton this[String Id] {
            get {
                if (MyHButtons.ContainsKey(Id)) {
                    return MyHButtons[Id];
                } else {
                    return null;
                }
            }
        }

        /// <summary>
        /// Does nothing with no buttons, and lays out when either dimension is positive. The host
        /// form's rendering is off until the end.
        /// </summary>
        protected override void OnResize() {
            if (MyButtons.Count == 0) {
                return;
            }
            if (this.Width > 0 || this.Height > 0) {
                HCForm F = this.Controls.HostForm;
                if (F != null) {
                    F.Rendering = false;
                }
                int Edge = 1;
                int X = Edge;
                int Y = Edge;
                int MW = 0;
                bool Moved = false;
                // MyOptions is rebuilt on first use, when Keyboard.F5 changes, or when the button
                // count changes. Otherwise the earlier order and favourite sorting are kept.
                if (MyOptions == null || MyLastHP != Keyboard.F5 || MyLastCount != MyButtons.Count) {
                    MyLastHP = Keyboard.F5;
                    MyLastCount = MyButtons.Count;
                    MyOptions = new List<HCToolbarButton>();
                    HCToolbarButton SB = null;
                    Dictionary<String, List<HCToolbarButton>> SBs = new Dictionary<string, List<HCToolbarButton>>();
                    List<HCToolbarButton> SBL = null;
                    // Groups Optional buttons by group name. Pro buttons are left out unless
                    // Keyboard.F5 is true.
                    for (int m = 0; m < MyButtons.Count; m++) {
                        if (MyButtons[m] is HCToolbarButton) {
                            if (!((HCToolbarButton)MyButtons[m]).Pro || Keyboard.F5) {
                                SB = (HCToolbarButton)MyButtons[m];
                                if (!String.IsNullOrEmpty(SB.Optional)) {
                                    if (SBs.ContainsKey(SB.Optional)) {
                                        SBL = SBs[SB.Optional];
                                    } else {
                                        SBL = new List<HCToolbarButton>();
                                        SBs.Add(SB.Optional, SBL);
                                    }
                                    SBL.Add(SB);
                                }
                            }
                        }
                    }
                    // Takes one button from each group per round, in the order the dictionary
                    // enumerates its groups. Groups A=[a1,a2] and B=[b1] give a1, b1, a2, which
                    // SortOptions then reorders by favourites.
                    var SBE = SBs.GetEnumerator();
                    List<List<HCToolbarButton>> SBLOut = new List<List<HCToolbarButton>>();
                    while (SBE.MoveNext()) {
                        SBLOut.Add(SBE.Current.Value);
                    }
                    bool Moving = false;
                    do {
                        Moving = false;
                        for (int c = 0; c < SBLOut.Count; c++) {
                            if (SBLOut[c].Count > 0) {
                                Moving = true;
                                MyOptions.Add(SBLOut[c][0]);
                                SBLOut[c].RemoveAt(0);
                            }
                        }
                    } while(Moving);
                    this.SortOptions();
                }
                // The toolbar's shape picks the orientation: taller than wide stacks buttons in
                // columns.
                if (this.Height > this.Width) {
                    // Vertical
                    for (int i = 0; i < MyButtons.Count; i++) {
                        if (MyButtons[i] is HCToolbarButton && ((HCToolbarButton)MyButtons[i]).Pro && !Keyboard.F5) {
                            MyButtons[i].Visible = false;
                        } else if (MyButtons[i] is HCToolbarButton) {
                            HCToolbarButton SB = (HCToolbarButton)MyButtons[i];
                            if (SB.Optional == null) {
                                if (SB.Show) {
                                    // When the next button would pass the bottom edge, a new
                                    // column starts at X plus the widest button so far plus Edge.
                                    // Moved records that a wrap happened.
                                    if (Y + SB.HeightWithGap + Edge > this.Height) {
                                        Y = Edge;
                                        X += MW + Edge;
                                        MW = 0;
                                        Moved = true;
                                    }
                                    SB.Visible = true;
                                    SB.Location = new HCPoint(X, Y);
                                    Y += SB.HeightWithGap;
                                    if (MW < SB.Width) {
                                        MW = SB.Width;
                                    }
                                } else {
                                    SB.Visible = false;
                                }
                            } else {
                                // Optional buttons are hidden in this pass and can only reappear
                                // through the MyOptions pass below.
                                SB.Visible = false;
                            }
                        } else if (!(MyButtons[i] is HCToolbarButton)) {
                            // Other controls keep their own Visible flag and advance by Height,
                            // with no gap.
                            if (MyButtons[i].Visible) {
                                if (Y + MyButtons[i].Height + Edge > this.Height) {
                                    Y = Edge;
                                    X += MW + Edge;
                                    MW = 0;
                                    Moved = true;
                                }
                                MyButtons[i].Location = new HCPoint(X, Y);
                                Y += MyButtons[i].Height;
                                if (MW < MyButtons[i].Width) {
                                    MW = MyButtons[i].Width;
                                }
                            } else {
                                MyButtons[i].Visible = false;
                            }
                        } else {
                            MyButtons[i].Visible = false;
                        }
                    }
                    // Options are added only when everything fit in one column. They fill the
                    // remaining space in MyOptions order and stop at the first that does not fit.
                    // For example, with Height 100, Edge 1, Y at 61 and options 20 high, one fits
                    // (Y becomes 81) and the next would reach 102.
                    if (!Moved && MyOptions.Count > 0) {
                        for (int i = 0; i < MyOptions.Count; i++) {
                            if (MyOptions[i].Show) {
                                if (Y + MyOptions[i].HeightWithGap + Edge > this.Height) {
                                    break;
                                } else {
                                    Y += MyOptions[i].HeightWithGap;
                                    MyOptions[i].Visible = true;
                                }
                            }
                        }
                        // The second pass places every visible control from the top in MyButtons
                        // order, so a shown option sits at its list position, not its MyOptions
                        // rank.
                        X = Edge;
                        Y = Edge;
                        MW = 0;
                        for (int i = 0; i < MyButtons.Count; i++) {
                            if (MyButtons[i].Visible) {
                                if (MyButtons[i] is HCToolbarButton) {
                                    HCToolbarButton SB = (HCToolbarButton)MyButtons[i];
                                    if (Y + SB.HeightWithGap + Edge > this.Height) {
                                        Y = Edge;
                                        X += MW + Edge;
                                        MW = 0;
                                        Moved = true;
                                    }
                                    MyButtons[i].Location = new HCPoint(X, Y);
                                    Y += SB.HeightWithGap;
                                    if (MW < SB.Width) {
                                        MW = SB.Width;
                                    }
                                } else {
                                    if (Y + MyButtons[i].Height + Edge > this.Height) {
                                        Y = Edge;
                                        X += MW + Edge;
                                        MW = 0;
                                        Moved = true;
                                    }
                                    MyButtons[i].Location = new HCPoint(X, Y);
                                    Y += MyButtons[i].Height;
                                    if (MW < MyButtons[i].Width) {
                                        MW = MyButtons[i].Width;
                                    }
                                }
                            }
                        }
                    }
                    // The width shrinks or grows to fit the columns. Two columns of 30-wide
                    // buttons end with X 32, giving a width of 32+30+1=63.
                    this.Width = X + MW + Edge;
                } else {
                    // Horizontal
                    for (int i = 0; i < MyButtons.Count; i++) {
                        if (MyButtons[i] is HCToolbarButton && ((HCToolbarButton)MyButtons[i]).Pro && !Keyboard.F5) {
                            MyButtons[i].Visible = false;
                        } else if (MyButtons[i] is HCToolbarButton) {
                            HCToolbarButton SB = (HCToolbarButton)MyButtons[i];
                            if (SB.Optional == null) {
                                if (SB.Show) {
                                    if (X + SB.WidthWithGap + Edge > this.Width) {
                                        X = Edge;
                                        Y += MW + Edge;
                                        MW = 0;
                                        Moved = true;
                                    }
                                    SB.Visible = true;
                                    SB.Location = new HCPoint(X, Y);
                                    X += SB.WidthWithGap;
                                    if (MW < SB.Height) {
                                        MW = SB.Height;
                                    }
                                } else {
                                    SB.Visible = false;
                                }
                            } else {
                                SB.Visible = false;
                            }
                        } else if (!(MyButtons[i] is HCToolbarButton)) {
                            if (MyButtons[i].Visible) {
                                if (X + MyButtons[i].Width + Edge > this.Width) {
                                    X = Edge;
                                    Y += MW + Edge;
                                    MW = 0;
                                    Moved = true;
                                }
                                MyButtons[i].Location = new HCPoint(X, Y);
                                X += MyButtons[i].Width;
                                if (MW < MyButtons[i].Height) {
                                    MW = MyButtons[i].Height;
                                }
                            } else {
                                MyButtons[i].Visible = false;
                            }
                        } else {
                            MyButtons[i].Visible = false;
                        }
                    }
                    
                    // Optional buttons fill leftover row space only when no wrap happened, then
                    // the whole row is placed again.
                    if (!Moved && MyOptions.Count > 0) {
                        for (int i = 0; i < MyOptions.Count; i++) {
                            if (MyOptions[i].Show) {
                                if (X + MyOptions[i].WidthWithGap + Edge > this.Width) {
                                    break;
                                } else {
                                    X += MyOptions[i].WidthWithGap;
                                    MyOptions[i].Visible = true;
                                }
                            }
                        }
                        X = Edge;
                        Y = Edge;
                        MW = 0;
                        for (int i = 0; i < MyButtons.Count; i++) {
                            if (MyButtons[i].Visible) {
                                if (MyButtons[i] is HCToolbarButton) {
                                    HCToolbarButton SB = (HCToolbarButton)MyButtons[i];
                                    if (X + SB.WidthWithGap + Edge > this.Width) {
                                        X = Edge;
                                        Y += MW + Edge;
                                        MW = 0;
                                        Moved = true;
                                    }
                                    MyButtons[i].Location = new HCPoint(X, Y);
                                    X += SB.WidthWithGap;
                                    if (MW < SB.Height) {
                                        MW = SB.Height;
                                    }
                                } else {
                                    if (X + MyButtons[i].Width + Edge > this.Width) {
                                        X = Edge;
                                        Y += MW + Edge;
                                        MW = 0;
                                        Moved = true;
                                    }
                                    MyButtons[i].Location = new HCPoint(X, Y);
                                    X += MyButtons[i].Width;
                                    if (MW < MyButtons[i].Height) {
                                        MW = MyButtons[i].Height;
                                    }
                                }
                            }
                        }
                    }
                    // Height becomes the last row's Y plus its tallest control plus Edge.
                    this.Height = Y + MW + Edge;
                }
                // Rendering is turned back on only when a host form was found earlier.
                if (F != null) {
                    F.Rendering = true;
                }
            }
        }
    }
}
