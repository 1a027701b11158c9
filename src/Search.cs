/*
 * Provides a search bar: a text box with a search button and, when built with TextSearch true,
 * previous and next buttons plus an index/total counter. Enter or the search button asks the
 * OnSearch handler for the match count for the text. In text-search mode, OnShowSearch is then
 * told which match to show. Pressing Enter again on unchanged text steps to the next match instead
 * of searching again, and the navigation buttons wrap around. Until the box gains focus it shows a
 * localized placeholder, tracked by IsWaiting.
 */
using System.Media;
using PeldeLia.Utilities;
using PeldeLia.Languages;

namespace PeldeLia
{
	class Search : HCControl
	{
		HCTextBox MyText = new HCTextBox();
		HCButton MySearch = new HCButton();
		HCButton MyPrevious;
		HCButton MyNext;

		/// <summary>
		/// MyIndex is 1-based within MyTotal matches, or 0 when there are none.
		/// </summary>
		int MyIndex;
		int MyTotal;
		string MyLastSearchText;

		public new event IntObjectString OnSearch;
		public event VObjectInt OnShowSearch;

		/// <summary>
		/// True while the box holds the placeholder text rather than user input.
		/// </summary>
		bool IsWaiting = true;

		public Search(bool TextSearch)
		{
			Controls.Add(MyText);
			MyText.AllowClear = true;

			Controls.Add(MySearch);
			if (TextSearch)
			{
				MyNext = new HCButton();
				MyPrevious = new HCButton();
				Controls.Add(MyPrevious);
				Controls.Add(MyNext);
				MyPrevious.Arrangement = ButtonArrangements.Symbol;
				MyNext.Arrangement = ButtonArrangements.Symbol;
				MyNext.Symbol = PeldeLia.Utilities.Symbols.Right;
				MyPrevious.Symbol = PeldeLia.Utilities.Symbols.Left;
				MyPrevious.Enabled = false;
				MyNext.Enabled = false;
				MyPrevious.Click += new VObject(MyPrevious_Click);
				MyNext.Click += new VObject(MyNext_Click);
			}
			MySearch.Arrangement = ButtonArrangements.Symbol;
			MySearch.Symbol = PeldeLia.Utilities.Symbols.Search;
			MySearch.Click += new VObject(MySearch_Click);

			MyText.OnEnterPressed += new VObject(MyText_OnEnterPressed);

			MyText.Text = Lang.Get("Search");
			MyText.GotFocus += new VObject(MyText_GotFocus);

			DrarevexSettings.OnLanguageChanged += new VEmpty(DrarevexSettings_OnLanguageChanged);

			Size = new HCSize(300, Art.PropertyMediumHeight);
			Art.OnInterfaceSizeChanged += new VEmpty(Art_OnInterfaceSizeChanged);
		}

		public override void Dispose()
		{
			// Removing the handlers from these shared events stops them calling into this control
			// after disposal. A newly built delegate removes the one added, because delegates with
			// the same target and method compare equal.
			DrarevexSettings.OnLanguageChanged -= new VEmpty(DrarevexSettings_OnLanguageChanged);
			Art.OnInterfaceSizeChanged -= new VEmpty(Art_OnInterfaceSizeChanged);
			base.Dispose();
		}

        public override bool OnDoubleClick()
        {
            return true;
        }

		public void RunSearch(string Query)
		{
			// Clearing IsWaiting first keeps the focus handler from wiping the query. If the query
			// matches the last search that found results, this advances to the next match rather
			// than searching again.
			IsWaiting = false;
			MyText.Text = Query;
			MyText.SelectAll();
			MyText_OnEnterPressed(null);
		}

		void Art_OnInterfaceSizeChanged()
		{
			Size = new HCSize(300, Art.PropertyMediumHeight);
		}

		void MyText_GotFocus(object sender)
		{
			// Only the first focus erases the placeholder; later focuses keep the user's text.
			if (IsWaiting)
			{
				IsWaiting = false;
				MyText.Text = "";
			}
		}

		public void Focus()
		{
			MyText.Focus();
		}

		void DrarevexSettings_OnLanguageChanged()
		{
			if (IsWaiting)
			{
				MyText.Text = Lang.Get("Search");
			}
		}

		void MySearch_Click(object Value)
		{
			MyText_OnEnterPressed(null);
		}

        public override void OnMouseDown(HCMouseEvent e)
		{
			MyText.Focus();
			base.OnMouseDown(e);
		}

		void MyNext_Click(object Value)
		{
			Rendering = false;

			MyIndex++;
			// Wraps from the last match back to 1; with 3 matches, Next at 3 shows 1, and Previous
			// at 1 shows 3.
			if (MyIndex > MyTotal)
			{
				MyIndex = 1;
			}
			Invalidate();
			ShowSearch(MyIndex);

			Rendering = true;
		}

		void MyPrevious_Click(object Value)
		{
			Rendering = false;

			MyIndex--;
			if (MyIndex < 1)
			{
				MyIndex = MyTotal;
			}
			Invalidate();
			ShowSearch(MyIndex);

			Rendering = true;
		}

		void MyText_OnEnterPressed(object Value)
		{
			Tools.WriteLine(MyLastSearchText + " " + MyText.Text);
			// Same text with results already found acts as Next.
			if ((MyNext != null) && (MyLastSearchText == MyText.Text) && (MyTotal > 0))
			{
				MyNext_Click(MyNext);
				return;
			}
			if (OnSearch != null)
			{
				// The handler's return value is the match count. No matches also plays the system
				// error sound, and having no handler resets the counter to 0/0.
				MyTotal = OnSearch(this, MyText.Text);
				if (MyTotal > 0)
				{
					MyIndex = 1;
				}
				else
				{
					MyIndex = 0;
					SystemSounds.Hand.Play();
				}
			}
			else
			{
				MyTotal = 0;
				MyIndex = 0;
			}

			Rendering = false;

			if (MyPrevious != null)
			{
				MyPrevious.Enabled = MyTotal > 0;
				MyNext.Enabled = MyTotal > 0;
			}
			Invalidate();
			MyLastSearchText = MyText.Text;

			// Only a search with results moves the view to its first match.
			if (MyIndex == 1)
			{
				ShowSearch(MyIndex);
			}

			Rendering = true;
		}

		void ShowSearch(int NewIndex)
		{
			// Navigation is reported only in text-search mode.
			if ((MyNext != null) && (OnShowSearch != null))
			{
				OnShowSearch(this, NewIndex);
			}
		}

		public void NextSearch()
		{
			if ((MyNext != null) &&  (MyNext.Enabled))
			{
				MyNext_Click(MyNext);
			}
		}

        protected override void OnResize()
		{
			// Buttons are squares of Height - 2. For Width 300 and Height 24 (Use 22): Next sits
			// at x 278, Previous at 223 and Search at 197. The text box runs from 4 to 194,
			// leaving 245..278 for the counter drawn in OnRender.
			int Use = Height - 2;
			if (MyNext != null)
			{
				MyNext.Bounds = new HCRectangle(Width - Use, 1, Use, Use);
				MySearch.Bounds = new HCRectangle(Width - (int)(Use * 4.5) - 4, 1, Use, Use);
				MyPrevious.Bounds = new HCRectangle(Width - (int)(Use * 3.5), 1, Use, Use);
				MyText.Bounds = new HCRectangle(4, 1, Width - 11 - (int)(Use * 4.5), Use);
			}
			else
			{
				MySearch.Bounds = new HCRectangle(Width - Use - 2, 1, Use, Use);
				MyText.Bounds = new HCRectangle(4, 1, Width - 13 - Use, Use);
			}
		}

        public override void OnRender(HCEvent e)
		{
			if (MyNext != null)
			{
				int ButtonSize = Height - 2;
				// The counter text is greyed when there are no matches.
				if (MyTotal > 0)
				{
					Art.DrawTextInCenter(e.Graphics, MyIndex + "/" + MyTotal, Art.TextHeight, ArtColors.TextBrush, new HCRectangle(Width - (int)(ButtonSize * 2.5), 1, (int)(ButtonSize * 1.5), ButtonSize));
				}
				else
				{
					Art.DrawTextInCenter(e.Graphics, MyIndex + "/" + MyTotal, Art.TextHeight, ArtColors.DisabledTextBrush, new HCRectangle(Width - (int)(ButtonSize * 2.5), 1, (int)(ButtonSize * 1.5), ButtonSize));
				}
			}

			base.OnRender(e);
		}
	}
}
