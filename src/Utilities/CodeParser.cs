/*
 * Gives a highlighting type to each character of JavaScript, HTML, XML or CSS text by setting the
 * Type of the CharPlus values inside StringPlus lines. Each string entry point splits the text
 * into lines, runs the matching list parser over all of them and joins them back with "\r\n". A
 * list parser walks the characters left to right and keeps one context (a string, a // comment, a
 * block comment or an HTML comment) that decides each character's type. It also retypes finished
 * letter runs found in keyword sets, which are static, filled lazily on first use and shared by
 * every call. The list overloads can resume at a given line and stop early once retyped characters
 * match the types they already had.
 */
using System;
using System.Collections.Generic;
using PeldeLia.Languages;

namespace PeldeLia.Utilities
{
	/// <summary>
	/// Parse a source code and sets a type to each character
	/// </summary>
	public class CodeParser
	{
		/// <summary>
		/// Script keywords used as a set, since every value added is true; it stays null until
		/// LoadScriptWords fills it on the first ParseScript or ParseHTML call.
		/// </summary>
		private static Dictionary<string, bool> MyScriptWords = null;
		/// <summary>
		/// Cache of the translated names of MyCustomLangWords, keyed by DrarevexSettings.Language;
		/// CustomLangContains builds an entry the first time a language is seen and reuses it
		/// afterwards.
		/// </summary>
		private static Dictionary<LanguageNames, Dictionary<string, bool>> MyCustomLangs = new Dictionary<LanguageNames, Dictionary<string, bool>>();
		/// <summary>
		/// CSS property names, built by ParseCSS on its first call.
		/// </summary>
		private static Dictionary<string, bool> MyCSSWords = null;
		/// <summary>
		/// Object names that ParseScript types CustomWord; AddExtraWords appends to this set.
		/// </summary>
		private static Dictionary<string, bool> MyCustomWords = null;
		/// <summary>
		/// Base names whose translated forms CustomLangContains matches; it must be loaded before
		/// that method runs, which ParseScript ensures through LoadCustomWords.
		/// </summary>
		private static Dictionary<string, bool> MyCustomLangWords = null;

		#region Initializations
		/// <summary>
		/// Each set is filled only while still null, so calling this before every use costs little
		/// and never discards words that AddExtraWords has added.
		/// </summary>
		private static void LoadCustomWords() {
			if (MyCustomLangWords == null) {
				MyCustomLangWords = new Dictionary<string, bool>();
				MyCustomLangWords.Add("Number", true);
				MyCustomLangWords.Add("Boolean", true);
				MyCustomLangWords.Add("Function", true);
				MyCustomLangWords.Add("Object", true);
			}
			if (MyCustomWords == null) {
				MyCustomWords = new Dictionary<string, bool>();
				MyCustomWords.Add("Array", true);
				MyCustomWords.Add("Date", true);
				MyCustomWords.Add("RegExp", true);
				MyCustomWords.Add("Object", true);
				MyCustomWords.Add("Number", true);
				MyCustomWords.Add("String", true);
				MyCustomWords.Add("Boolean", true);
				MyCustomWords.Add("Function", true);
				MyCustomWords.Add("document", true);
				MyCustomWords.Add("navigator", true);
				MyCustomWords.Add("Math", true);
			}
		}

		/// <summary>
		/// Add a keywords list to existing words of the parser
		/// </summary>
		/// <param name="W">List of new words</param>
		public static void AddExtraWords(string[] W) {
			// Loading first makes sure the set exists, so a later lazy load cannot replace it and
			// drop the added words.
			LoadCustomWords();
			for (int i = 0; i < W.Length; i++) {
				// Dictionary.Add throws ArgumentException for a word already in the set, including
				// built-ins such as "Math"; any words added before that point remain.
				MyCustomWords.Add(W[i], true);
			}
		}

		/// <summary>
		/// Filled once; ParseHTML reuses the same set to mark script keywords inside HTML text.
		/// </summary>
		private static void LoadScriptWords() {
			if (MyScriptWords == null) {
				MyScriptWords = new Dictionary<string, bool>();
				MyScriptWords.Add("var", true);
				MyScriptWords.Add("new", true);
				MyScriptWords.Add("for", true);
				MyScriptWords.Add("if", true);
				MyScriptWords.Add("do", true);
				MyScriptWords.Add("while", true);
				MyScriptWords.Add("switch", true);
				MyScriptWords.Add("case", true);
				MyScriptWords.Add("break", true);
				MyScriptWords.Add("default", true);
				MyScriptWords.Add("try", true);
				MyScriptWords.Add("catch", true);
				MyScriptWords.Add("else", true);
				MyScriptWords.Add("function", true);
				MyScriptWords.Add("continue", true);
				MyScriptWords.Add("label", true);
				MyScriptWords.Add("return", true);
				MyScriptWords.Add("this", true);
				MyScriptWords.Add("throw", true);
				MyScriptWords.Add("null", true);
				MyScriptWords.Add("undefined", true);
				MyScriptWords.Add("alert", true);
				MyScriptWords.Add("confirm", true);
				MyScriptWords.Add("NaN", true);
				MyScriptWords.Add("Infinity", true);
				MyScriptWords.Add("parseFloat", true);
				MyScriptWords.Add("parseInt", true);
				MyScriptWords.Add("prompt", true);
				MyScriptWords.Add("escape", true);
				MyScriptWords.Add("unescape", true);
				MyScriptWords.Add("isFinite", true);
				MyScriptWords.Add("isNaN", true);
				MyScriptWords.Add("encodeURI", true);
				MyScriptWords.Add("decodeURI", true);
				MyScriptWords.Add("encodeURIComponent", true);
				MyScriptWords.Add("decodeURIComponent", true);
				MyScriptWords.Add("typeof", true);
				MyScriptWords.Add("delete", true);
				MyScriptWords.Add("void", true);
				MyScriptWords.Add("finally", true);
				MyScriptWords.Add("true", true);
				MyScriptWords.Add("false", true);
				MyScriptWords.Add("with", true);
				MyScriptWords.Add("in", true);
			}
		}
		#endregion Initializations

		/// <summary>
		/// The comment type that a line leaves open at its end, or None when its last character is
		/// no comment or the line ends in the mark that closes that comment.
		/// </summary>
		private static CharTypes OpenNote(StringPlus MyLine) {
			CharTypes MyType = MyLine[MyLine.Length - 1].Type;
			if (MyType == CharTypes.ComplexNote && !MyLine.ToString().EndsWith("*/")) return MyType;
			if (MyType == CharTypes.HTMLNote && !MyLine.ToString().EndsWith("-->")) return MyType;
			return CharTypes.None;
		}

		#region Public functions
		/// <summary>
		/// Parse javascript code
		/// </summary>
		/// <param name="Text">Code to parse</param>
		public static StringPlus ParseScript(string Text) {
			List<StringPlus> MyLines = GetLines(Text);
			// EndLine equals the line count, so the early stop never triggers and every line is
			// typed.
			ParseScript(MyLines, 0, MyLines.Count);
			return JoinLines(MyLines);
		}

		/// <summary>
		/// Parse XML code
		/// </summary>
		/// <param name="Text">Code to parse</param>
		public static StringPlus ParseXML(string Text) {
			List<StringPlus> MyLines = GetLines(Text);
			// Covers all lines, so no early stop can happen.
			ParseXML(MyLines, 0, MyLines.Count);
			return JoinLines(MyLines);
		}

		/// <summary>
		/// Parse CSS code
		/// </summary>
		/// <param name="Text">Code to parse</param>
		public static StringPlus ParseCSS(string Text) {
			List<StringPlus> MyLines = GetLines(Text);
			// Covers all lines, so no early stop can happen.
			ParseCSS(MyLines, 0, MyLines.Count);
			return JoinLines(MyLines);
		}

		/// <summary>
		/// Parse HTML code
		/// </summary>
		/// <param name="Text">Code to parse</param>
		public static StringPlus ParseHTML(string Text) {
			List<StringPlus> MyLines = GetLines(Text);
			// Covers all lines, so no early stop can happen.
			ParseHTML(MyLines, 0, MyLines.Count);
			return JoinLines(MyLines);
		}
		#endregion Public functions

		#region Parsing functions
		/// <summary>
		/// Puts "\r\n" between lines and none after the last one, so a single line comes back as
		/// that line alone.
		/// </summary>
		private static StringPlus JoinLines(List<StringPlus> MyLines) {
			StringPlus Result = new StringPlus();
			for (int i = 0; i < MyLines.Count; i++) {
				if (i > 0) {
					Result += new StringPlus("\r\n");
				}
				Result += MyLines[i];
			}
			return Result;
		}

		/// <summary>
		/// Splits on "\r\n" while one remains after Start and falls back to a lone "\n" only when
		/// none is left; for example "a\nb\r\nc" gives "a\nb" and "c". Empty input gives one empty
		/// line, and a trailing break adds no empty last line: "a\r\n" gives just "a".
		/// </summary>
		private static List<StringPlus> GetLines(string value) {
			List<StringPlus> Lines = new List<StringPlus>();
			int Start = 0;
			int End = 0;
			// Increase is the width of the break just found, 2 for "\r\n" and 1 for "\n", so Start
			// moves past it.
			int Increase = 2;
			do {
				End = value.IndexOf("\r\n", Start);
				if (End == -1) {
					Increase = 1;
					End = value.IndexOf("\n", Start);
				} else {
					Increase = 2;
				}
				if (End == -1) {
					// No break is left, so the rest of the text becomes the last line and Start
					// jumps to the end, which ends the loop.
					Lines.Add(new StringPlus(value.Substring(Start, value.Length - Start)));
					Start = value.Length;
				} else {
					Lines.Add(new StringPlus(value.Substring(Start, End - Start)));
					Start = End + Increase;
				}
			} while (Start < value.Length);
			return Lines;
		}

		/// <summary>
		/// Builds the translated set for the current language on its first use, then tests S
		/// against it; MyCustomLangWords must already be loaded or the enumeration fails.
		/// </summary>
		private static bool CustomLangContains(string S) {
			if (!MyCustomLangs.ContainsKey(DrarevexSettings.Language)) {
				var LW = MyCustomLangWords.GetEnumerator();
				var NewDict = new Dictionary<string, bool>();
				while (LW.MoveNext()) {
					// Dictionary.Add throws if two base words come out as the same translated
					// name.
					NewDict.Add(Tools.FixScriptVarName(Lang.Get(LW.Current.Key)), true);
				}
				MyCustomLangs.Add(DrarevexSettings.Language, NewDict);
			}
			return MyCustomLangs[DrarevexSettings.Language].ContainsKey(S);
		}

		/// <summary>
		/// Parse the javascript code
		/// </summary>
		/// <param name="MyLines">Lines of the text</param>
		/// <param name="StartLine">Number of selected line where the parsing begins</param>
		/// <param name="EndLine">Number of selected line where the parsing stops</param>
		public static void ParseScript(List<StringPlus> MyLines, int StartLine, int EndLine) {
			// Both loads must come first, because the lookups below read the sets with no null
			// check and CustomLangContains reads MyCustomLangWords.
			LoadScriptWords();
			LoadCustomWords();
			StringPlus MyLine;
			char MyChar;
			// MyContext is the open string or comment; None and Unknown both count as plain code,
			// since the branches only test for the quote and note types.
			CharTypes MyContext = CharTypes.None;
			// Holds a character's type from before this pass, read before it is retyped, for the
			// early-stop test.
			CharTypes MyFinalContext = CharTypes.None;
			// Collects the current run of letters that lies outside strings and comments.
			HCStringBuilder MyWord = new HCStringBuilder();
			string MyWordFound;
			// Walks back from the line before StartLine to the nearest non-empty line and resumes
			// an unclosed block or HTML comment from it; StartLine 0 skips the loop and starts in
			// plain code.
			for (int CurLine = StartLine - 1; CurLine > -1 && CurLine < MyLines.Count; CurLine--) {
				MyLine = MyLines[CurLine];
				if (MyLine.Length > 0) {
					MyContext = OpenNote(MyLine);
					break;
				}
			}
			// Runs to the end of the list unless the early stop below pushes CurLine past it.
			for (int CurLine = StartLine; CurLine < MyLines.Count; CurLine++) {
				MyLine = MyLines[CurLine];
				// A // comment ends with its line, while block comments and strings carry on to
				// the next line within the same pass.
				if (MyContext == CharTypes.SimpleNote) MyContext = CharTypes.None;
				for (int CurPos = 0; CurPos < MyLine.Length; CurPos++) {
					MyChar = MyLine[CurPos].Value;
					MyFinalContext = MyLine[CurPos].Type;
					// A word ends at the first non-letter, so digits split it: in "var1" the run
					// "var" is still found when '1' arrives and is typed Word.
					if (MyWord.Length > 0 && !char.IsLetter(MyChar)) {
						MyWordFound = MyWord.ToString();
						if (MyScriptWords.ContainsKey(MyWordFound)) {
							// The word fills the positions just before CurPos; in "new x" the
							// space at CurPos 3 retypes positions 0 to 2.
							for (int i = CurPos - MyWordFound.Length; i < CurPos; i++) {
								MyLine.SetType(i, CharTypes.Word);
							}
						} else if (MyCustomWords.ContainsKey(MyWordFound)) {
							for (int i = CurPos - MyWordFound.Length; i < CurPos; i++) {
								MyLine.SetType(i, CharTypes.CustomWord);
							}
						} else if (CustomLangContains(MyWordFound)) {
							for (int i = CurPos - MyWordFound.Length; i < CurPos; i++) {
								MyLine.SetType(i, CharTypes.CustomWord);
							}
						}
						MyWord.Length = 0;
					}
					// Every branch types the current character; inside a string or comment a mark
					// only takes that context's type, while in plain code it may open or close a
					// context.
					switch (MyChar) {
						case '"':
							if (MyContext == CharTypes.SingleQuote || MyContext == CharTypes.SimpleNote || MyContext == CharTypes.ComplexNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								// Outside comments and single-quoted strings a double quote
								// toggles the context, and both the opening and closing quote get
								// type DoubleQuote.
								if (MyContext != CharTypes.DoubleQuote) {
									MyContext = CharTypes.DoubleQuote;
								} else {
									MyContext = CharTypes.None;
								}
								MyLine.SetType(CurPos, CharTypes.DoubleQuote);
							}
							break;
						case '\'':
							if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SimpleNote || MyContext == CharTypes.ComplexNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								if (MyContext != CharTypes.SingleQuote) {
									MyContext = CharTypes.SingleQuote;
								} else {
									MyContext = CharTypes.None;
								}
								MyLine.SetType(CurPos, CharTypes.SingleQuote);
							}
							break;
						case '\\':
							if (MyContext == CharTypes.SimpleNote || MyContext == CharTypes.ComplexNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								MyLine.SetType(CurPos, MyContext);
								// In a string the backslash also claims the next character and
								// skips it, so in "a\"b" the escaped quote does not close the
								// string; at the end of a line there is nothing to skip.
								if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SingleQuote) {
									if (CurPos + 1 < MyLine.Length) {
										MyLine.SetType(CurPos + 1, MyContext);
										CurPos++;
									}
								}
							}
							break;
						case '/':
							if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SingleQuote || MyContext == CharTypes.SimpleNote || MyContext == CharTypes.ComplexNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								// The two-character openers are typed together and CurPos moves
								// past the second one; the CurPos + 1 check keeps a '/' at the end
								// of a line from reading past it.
								if (CurPos + 1 < MyLine.Length && MyLine[CurPos + 1].Value == '/') {
									MyContext = CharTypes.SimpleNote;
									MyLine.SetType(CurPos, MyContext);
									MyLine.SetType(CurPos + 1, MyContext);
									CurPos++;
								} else if (CurPos + 1 < MyLine.Length && MyLine[CurPos + 1].Value == '*') {
									MyContext = CharTypes.ComplexNote;
									MyLine.SetType(CurPos, MyContext);
									MyLine.SetType(CurPos + 1, MyContext);
									CurPos++;
								} else {
									MyLine.SetType(CurPos, CharTypes.Symbol);
								}
							}
							break;
						case '*':
							if (MyContext == CharTypes.ComplexNote) {
								if (CurPos + 1 < MyLine.Length && MyLine[CurPos + 1].Value == '/') {
									MyLine.SetType(CurPos, MyContext);
									MyLine.SetType(CurPos + 1, MyContext);
									CurPos++;
									MyContext = CharTypes.Unknown;
								} else {
									MyLine.SetType(CurPos, MyContext);
								}
							} else if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SingleQuote || MyContext == CharTypes.SimpleNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								MyLine.SetType(CurPos, CharTypes.Symbol);
							}
							break;
						case '!':
						case '%':
						case '&':
						case '(':
						case ')':
						case '+':
						case ',':
						case '-':
						case ':':
						case ';':
						case '<':
						case '=':
						case '>':
						case '?':
						case '[':
						case ']':
						case '^':
						case '{':
						case '|':
						case '}':
						case '~':
							// These operators become Symbols only in plain code.
							if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SingleQuote || MyContext == CharTypes.SimpleNote || MyContext == CharTypes.ComplexNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								MyLine.SetType(CurPos, CharTypes.Symbol);
							}
							break;
						default:
							// Any character inside a string or comment clears the pending word, so
							// "return" written inside quotes stays typed as string text.
							if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SingleQuote || MyContext == CharTypes.SimpleNote || MyContext == CharTypes.ComplexNote) {
								MyWord.Length = 0;
							} else if (char.IsLetter(MyChar)) {
								MyWord.Append(MyChar);
							}
							MyLine.SetType(CurPos, MyContext);
							break;
					}
					if (CurLine >= EndLine && MyFinalContext == MyLine[CurPos].Type) {
						CurLine = MyLines.Count;
					}
				}
				// A word that touches the end of the line has no following non-letter, so it is
				// checked here against the script and custom sets.
				if (MyWord.Length > 0) {
					MyWordFound = MyWord.ToString();
					if (MyScriptWords.ContainsKey(MyWordFound)) {
						// The word ends the line, so it starts at Length minus its own length.
						for (int i = MyLine.Length - MyWordFound.Length; i < MyLine.Length; i++) {
							MyLine.SetType(i, CharTypes.Word);
						}
					} else if (MyCustomWords.ContainsKey(MyWordFound)) {
						for (int i = MyLine.Length - MyWordFound.Length; i < MyLine.Length; i++) {
							MyLine.SetType(i, CharTypes.CustomWord);
						}
					}
					// Cleared so that letters from two lines never join into one word.
					MyWord.Length = 0;
				}
			}
		}

		/// <summary>
		/// Parse the HTML code
		/// </summary>
		/// <param name="MyLines">Lines of the text</param>
		/// <param name="StartLine">Number of selected line where the parsing begins</param>
		/// <param name="EndLine">Number of selected line where the parsing stops</param>
		public static void ParseHTML(List<StringPlus> MyLines, int StartLine, int EndLine) {
			// Only script keywords are looked up here, so only that set needs loading.
			LoadScriptWords();
			StringPlus MyLine;
			char MyChar;
			CharTypes MyContext = CharTypes.None;
			CharTypes MyFinalContext = CharTypes.None;
			HCStringBuilder MyWord = new HCStringBuilder();
			string MyWordFound;
			// Set by a '<' that does not open a comment and cleared by the next space or '>' in
			// plain code; while set, letters are typed Word, so in "<div id" only "div" becomes
			// Word. It starts false on each call and is not reset between lines.
			bool IsAttributeName = false;
			// Resumes an unclosed block or HTML comment from the nearest earlier non-empty line,
			// as ParseScript does.
			for (int CurLine = StartLine - 1; CurLine > -1 && CurLine < MyLines.Count; CurLine--) {
				MyLine = MyLines[CurLine];
				if (MyLine.Length > 0) {
					MyContext = OpenNote(MyLine);
					break;
				}
			}
			for (int CurLine = StartLine; CurLine < MyLines.Count; CurLine++) {
				MyLine = MyLines[CurLine];
				// A // comment ends with its line; HTML and block comments carry on.
				if (MyContext == CharTypes.SimpleNote) MyContext = CharTypes.None;
				for (int CurPos = 0; CurPos < MyLine.Length; CurPos++) {
					MyChar = MyLine[CurPos].Value;
					MyFinalContext = MyLine[CurPos].Type;
					// Letter runs in plain text are checked against the script keywords, so "for"
					// in ordinary HTML text is typed Word.
					if (MyWord.Length > 0 && !char.IsLetter(MyChar)) {
						MyWordFound = MyWord.ToString();
						if (MyScriptWords.ContainsKey(MyWordFound)) {
							for (int i = CurPos - MyWordFound.Length; i < CurPos; i++) {
								MyLine.SetType(i, CharTypes.Word);
							}
						}
						MyWord.Length = 0;
					}
					switch (MyChar) {
						case '"':
							// HTMLNote is added to the contexts in which quotes are plain content.
							if (MyContext == CharTypes.SingleQuote || MyContext == CharTypes.SimpleNote || MyContext == CharTypes.ComplexNote || MyContext == CharTypes.HTMLNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								if (MyContext != CharTypes.DoubleQuote) {
									MyContext = CharTypes.DoubleQuote;
								} else {
									MyContext = CharTypes.None;
								}
								MyLine.SetType(CurPos, CharTypes.DoubleQuote);
							}
							break;
						case '\'':
							if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SimpleNote || MyContext == CharTypes.ComplexNote || MyContext == CharTypes.HTMLNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								if (MyContext != CharTypes.SingleQuote) {
									MyContext = CharTypes.SingleQuote;
								} else {
									MyContext = CharTypes.None;
								}
								MyLine.SetType(CurPos, CharTypes.SingleQuote);
							}
							break;
						case '\\':
							if (MyContext == CharTypes.SimpleNote || MyContext == CharTypes.ComplexNote || MyContext == CharTypes.HTMLNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								MyLine.SetType(CurPos, MyContext);
								if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SingleQuote) {
									if (CurPos + 1 < MyLine.Length) {
										MyLine.SetType(CurPos + 1, MyContext);
										CurPos++;
									}
								}
							}
							break;
						case '/':
							// Script comment openers are also recognised in HTML text when outside
							// strings and comments.
							if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SingleQuote || MyContext == CharTypes.SimpleNote || MyContext == CharTypes.ComplexNote || MyContext == CharTypes.HTMLNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								if (CurPos + 1 < MyLine.Length && MyLine[CurPos + 1].Value == '/') {
									MyContext = CharTypes.SimpleNote;
									MyLine.SetType(CurPos, MyContext);
									MyLine.SetType(CurPos + 1, MyContext);
									CurPos++;
								} else if (CurPos + 1 < MyLine.Length && MyLine[CurPos + 1].Value == '*') {
									MyContext = CharTypes.ComplexNote;
									MyLine.SetType(CurPos, MyContext);
									MyLine.SetType(CurPos + 1, MyContext);
									CurPos++;
								} else {
									MyLine.SetType(CurPos, CharTypes.Symbol);
								}
							}
							break;
						case '*':
							if (MyContext == CharTypes.ComplexNote) {
								if (CurPos + 1 < MyLine.Length && MyLine[CurPos + 1].Value == '/') {
									MyLine.SetType(CurPos, MyContext);
									MyLine.SetType(CurPos + 1, MyContext);
									CurPos++;
									MyContext = CharTypes.Unknown;
								} else {
									MyLine.SetType(CurPos, MyContext);
								}
							} else if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SingleQuote || MyContext == CharTypes.SimpleNote || MyContext == CharTypes.HTMLNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								MyLine.SetType(CurPos, CharTypes.Symbol);
							}
							break;
						// '-', '<', ' ' and '>' are left out here because each has its own case
						// below.
						case '!':
						case '%':
						case '&':
						case '(':
						case ')':
						case '+':
						case ',':
						case ':':
						case ';':
						case '=':
						case '?':
						case '[':
						case ']':
						case '^':
						case '{':
						case '|':
						case '}':
						case '~':
							if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SingleQuote || MyContext == CharTypes.SimpleNote || MyContext == CharTypes.ComplexNote || MyContext == CharTypes.HTMLNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								MyLine.SetType(CurPos, CharTypes.Symbol);
							}
							break;
						case '<':
							if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SingleQuote || MyContext == CharTypes.SimpleNote || MyContext == CharTypes.ComplexNote || MyContext == CharTypes.HTMLNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								// Needs the three following characters on the same line, so "<!--"
								// split across lines does not open a comment; all four are typed
								// HTMLNote and CurPos moves to the last dash.
								if (CurPos + 3 < MyLine.Length && MyLine[CurPos + 1].Value == '!' && MyLine[CurPos + 2].Value == '-' && MyLine[CurPos + 3].Value == '-') {
									MyContext = CharTypes.HTMLNote;
									MyLine.SetType(CurPos, MyContext);
									MyLine.SetType(CurPos + 1, MyContext);
									MyLine.SetType(CurPos + 2, MyContext);
									MyLine.SetType(CurPos + 3, MyContext);
									CurPos += 3;
								} else {
									MyLine.SetType(CurPos, CharTypes.Symbol);
									IsAttributeName = true;
								}
							}
							break;
						case ' ':
						// In plain code a space or '>' ends the run of letters typed Word after
						// '<'.
						case '>':
							if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SingleQuote || MyContext == CharTypes.SimpleNote || MyContext == CharTypes.ComplexNote || MyContext == CharTypes.HTMLNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								MyLine.SetType(CurPos, CharTypes.Symbol);
								IsAttributeName = false;
							}
							break;
						// Only "-->" ends an HTML comment and sets context to Unknown. Outside
						// comments and strings a dash is a symbol.
						case '-':
							if (MyContext == CharTypes.HTMLNote) {
								// Needs two more characters on the line, so "--" at the end of a
								// line does not close the comment; CurPos then skips to the '>'.
								if (CurPos + 2 < MyLine.Length && MyLine[CurPos + 1].Value == '-' && MyLine[CurPos + 2].Value == '>') {
									MyLine.SetType(CurPos, MyContext);
									MyLine.SetType(CurPos + 1, MyContext);
									MyLine.SetType(CurPos + 2, MyContext);
									CurPos += 2;
									MyContext = CharTypes.Unknown;
								} else {
									MyLine.SetType(CurPos, MyContext);
								}
							} else if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SingleQuote || MyContext == CharTypes.SimpleNote || MyContext == CharTypes.ComplexNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								MyLine.SetType(CurPos, CharTypes.Symbol);
							}
							break;
						default:
							// In a string or comment the pending word is dropped and the character
							// keeps the context type.
							if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SingleQuote || MyContext == CharTypes.SimpleNote || MyContext == CharTypes.ComplexNote || MyContext == CharTypes.HTMLNote) {
								MyWord.Length = 0;
								MyLine.SetType(CurPos, MyContext);
							} else if (char.IsLetter(MyChar)) {
								MyWord.Append(MyChar);
								// Letters after '<' are typed Word directly and are still
								// collected for the keyword check.
								if (IsAttributeName) MyLine.SetType(CurPos, CharTypes.Word);
								else MyLine.SetType(CurPos, MyContext);
							} else {
								// Digits and other characters take the context type.
								MyLine.SetType(CurPos, MyContext);
							}
							break;
					}
					// Same early stop as in ParseScript: past EndLine, the pass ends after the
					// first line in which a character keeps its earlier type.
					if (CurLine >= EndLine && MyFinalContext == MyLine[CurPos].Type) {
						CurLine = MyLines.Count;
					}
				}
				// A word at the end of a line is checked here, because no later character ends it.
				if (MyWord.Length > 0) {
					MyWordFound = MyWord.ToString();
					if (MyScriptWords.ContainsKey(MyWordFound)) {
						for (int i = MyLine.Length - MyWordFound.Length; i < MyLine.Length; i++) {
							MyLine.SetType(i, CharTypes.Word);
						}
					}
					MyWord.Length = 0;
				}
			}
		}

		/// <summary>
		/// Parse the XML code
		/// </summary>
		/// <param name="MyLines">Lines of the text</param>
		/// <param name="StartLine">Number of selected line where the parsing begins</param>
		/// <param name="EndLine">Number of selected line where the parsing stops</param>
		public static void ParseXML(List<StringPlus> MyLines, int StartLine, int EndLine) {
			// There are no keyword sets, no // or block comments and no pending word; only quotes
			// and HTML-style comments open contexts.
			StringPlus MyLine;
			char MyChar;
			CharTypes MyContext = CharTypes.None;
			CharTypes MyFinalContext = CharTypes.None;
			// Set by a '<' in plain code and cleared by a space or '>'; while set, every plain
			// character in the default case is typed Word, so in "<ns.item a" all of "ns.item"
			// becomes Word.
			bool IsAttributeName = false;
			// Only an unclosed comment, seen as a last character typed HTMLNote, carries in.
			for (int CurLine = StartLine - 1; CurLine > -1 && CurLine < MyLines.Count; CurLine--) {
				MyLine = MyLines[CurLine];
				if (MyLine.Length > 0) {
					MyContext = OpenNote(MyLine);
					break;
				}
			}
			// No per-line reset is needed, since this parser never opens a // comment; a string
			// left open continues on the next line.
			for (int CurLine = StartLine; CurLine < MyLines.Count; CurLine++) {
				MyLine = MyLines[CurLine];
				for (int CurPos = 0; CurPos < MyLine.Length; CurPos++) {
					MyChar = MyLine[CurPos].Value;
					MyFinalContext = MyLine[CurPos].Type;
					switch (MyChar) {
						case '"':
							// Quotes are handled as in ParseScript, except that HTMLNote is the
							// only comment context.
							if (MyContext == CharTypes.SingleQuote || MyContext == CharTypes.HTMLNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								if (MyContext != CharTypes.DoubleQuote) {
									MyContext = CharTypes.DoubleQuote;
								} else {
									MyContext = CharTypes.None;
								}
								MyLine.SetType(CurPos, CharTypes.DoubleQuote);
							}
							break;
						case '\'':
							if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.HTMLNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								if (MyContext != CharTypes.SingleQuote) {
									MyContext = CharTypes.SingleQuote;
								} else {
									MyContext = CharTypes.None;
								}
								MyLine.SetType(CurPos, CharTypes.SingleQuote);
							}
							break;
						case '\\':
							// In a comment a backslash is comment text; elsewhere it takes the
							// context type, and inside a string it also claims the next character.
							if (MyContext == CharTypes.HTMLNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								MyLine.SetType(CurPos, MyContext);
								if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SingleQuote) {
									if (CurPos + 1 < MyLine.Length) {
										MyLine.SetType(CurPos + 1, MyContext);
										CurPos++;
									}
								}
							}
							break;
						// '/' and '*' are plain Symbols here, since XML has no script comments.
						case '!':
						case '%':
						case '&':
						case '(':
						case ')':
						case '*':
						case '+':
						case ',':
						case '/':
						case ':':
						case ';':
						case '=':
						case '?':
						case '[':
						case ']':
						case '^':
						case '{':
						case '|':
						case '}':
						case '~':
							if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SingleQuote || MyContext == CharTypes.HTMLNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								MyLine.SetType(CurPos, CharTypes.Symbol);
							}
							break;
						case '<':
							if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SingleQuote || MyContext == CharTypes.HTMLNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								// Same "<!--" detection as ParseHTML; all four characters are
								// typed HTMLNote and CurPos moves to the last dash.
								if (CurPos + 3 < MyLine.Length && MyLine[CurPos + 1].Value == '!' && MyLine[CurPos + 2].Value == '-' && MyLine[CurPos + 3].Value == '-') {
									MyContext = CharTypes.HTMLNote;
									MyLine.SetType(CurPos, MyContext);
									MyLine.SetType(CurPos + 1, MyContext);
									MyLine.SetType(CurPos + 2, MyContext);
									MyLine.SetType(CurPos + 3, MyContext);
									CurPos += 3;
								} else {
									MyLine.SetType(CurPos, CharTypes.Symbol);
									IsAttributeName = true;
								}
							}
							break;
						case ' ':
						case '>':
							if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SingleQuote || MyContext == CharTypes.HTMLNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								MyLine.SetType(CurPos, CharTypes.Symbol);
								IsAttributeName = false;
							}
							break;
						case '-':
							if (MyContext == CharTypes.HTMLNote) {
								// "-->" closes the comment and sets the context to Unknown, so the
								// text after it counts as plain code.
								if (CurPos + 2 < MyLine.Length && MyLine[CurPos + 1].Value == '-' && MyLine[CurPos + 2].Value == '>') {
									MyLine.SetType(CurPos, MyContext);
									MyLine.SetType(CurPos + 1, MyContext);
									MyLine.SetType(CurPos + 2, MyContext);
									CurPos += 2;
									MyContext = CharTypes.Unknown;
								} else {
									MyLine.SetType(CurPos, MyContext);
								}
							} else if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SingleQuote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								MyLine.SetType(CurPos, CharTypes.Symbol);
							}
							break;
						default:
							// Inside quotes every other character keeps the string type.
							if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SingleQuote) {
								MyLine.SetType(CurPos, MyContext);
							} else if (IsAttributeName) {
								MyLine.SetType(CurPos, CharTypes.Word);
							} else {
								MyLine.SetType(CurPos, MyContext);
							}
							break;
					}
					// Same early stop as in the other parsers once CurLine reaches EndLine.
					if (CurLine >= EndLine && MyFinalContext == MyLine[CurPos].Type) {
						CurLine = MyLines.Count;
					}
				}
			}
		}

		/// <summary>
		/// Parse the CSS code
		/// </summary>
		/// <param name="MyLines">Lines of the text</param>
		/// <param name="StartLine">Number of selected line where the parsing begins</param>
		/// <param name="EndLine">Number of selected line where the parsing stops</param>
		public static void ParseCSS(List<StringPlus> MyLines, int StartLine, int EndLine) {
			// The property set is built on the first call; each entry must be distinct, because
			// Dictionary.Add throws on a repeated key.
			if (MyCSSWords == null) {
				MyCSSWords = new Dictionary<string, bool>();
				string[] AllWords = new string[] {"background", "background-color", "font",
				"color", "opacity","cursor","direction","unicode-bidi","page-break-before",
				"page-break-after","page-break-inside","orphans","widows","content",
				"counter-increment","counter-reset","quotes","table-layout","border-collapse",
				"border-spacing","empty-cells","caption-side","list-style","list-style-type",
				"list-style-image","list-style-position","position","top","right","bottom",
				"left","clip","overflow","z-index","float","clear","display",
				"visibility","padding","padding-top","padding-right","padding-bottom",
				"padding-left","border","border-top","border-right","border-bottom",
				"border-left","border-style","border-top-style","border-right-style",
				"border-bottom-style","border-left-style","border-color","border-top-color",
				"border-right-color","border-bottom-color","border-left-color","border-width",
				"border-top-width","border-right-width","border-bottom-width","border-left-width",
				"outline","outline-style","outline-color","outline-width","margin, margin-top, margin-right, margin-bottom, margin-left",
				"width","height","min-width","max-width","min-height","max-height","background-image","background-repeat",
				"background-position","background-attachment","font-family","font-size","font-weight",
				"font-style","font-variant","line-height","letter-spacing","word-spacing",
				"text-align","text-decoration","text-indent","text-transform","vertical-align","white-space",
				"margin","margin-top","margin-bottom","margin-left","margin-right"};
				for (int Pos = 0; Pos < AllWords.Length; Pos++) {
					MyCSSWords.Add(AllWords[Pos], true);
				}
			}
			StringPlus MyLine;
			char MyChar;
			CharTypes MyContext = CharTypes.None;
			CharTypes MyFinalContext = CharTypes.None;
			HCStringBuilder MyWord = new HCStringBuilder();
			string MyWordFound;
			// Resumes an unclosed block comment from the nearest earlier non-empty line.
			for (int CurLine = StartLine - 1; CurLine > -1 && CurLine < MyLines.Count; CurLine--) {
				MyLine = MyLines[CurLine];
				if (MyLine.Length > 0) {
					MyContext = OpenNote(MyLine);
					break;
				}
			}
			for (int CurLine = StartLine; CurLine < MyLines.Count; CurLine++) {
				MyLine = MyLines[CurLine];
				// A // comment ends with its line.
				if (MyContext == CharTypes.SimpleNote) MyContext = CharTypes.None;
				for (int CurPos = 0; CurPos < MyLine.Length; CurPos++) {
					MyChar = MyLine[CurPos].Value;
					MyFinalContext = MyLine[CurPos].Type;
					// A property word ends at a character that is neither a letter nor '-', so in
					// "border-top:" the ':' triggers a lookup of "border-top" and its ten
					// characters are typed Word.
					if (MyWord.Length > 0 && !char.IsLetter(MyChar) && MyChar!='-') {
						MyWordFound = MyWord.ToString();
						if (MyCSSWords.ContainsKey(MyWordFound)) {
							// The word fills the positions just before CurPos.
							for (int i = CurPos - MyWordFound.Length; i < CurPos; i++) {
								MyLine.SetType(i, CharTypes.Word);
							}
						}
						MyWord.Length = 0;
					}
					switch (MyChar) {
						case '"':
							if (MyContext == CharTypes.SingleQuote || MyContext == CharTypes.SimpleNote || MyContext == CharTypes.ComplexNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								if (MyContext != CharTypes.DoubleQuote) {
									MyContext = CharTypes.DoubleQuote;
								} else {
									MyContext = CharTypes.None;
								}
								MyLine.SetType(CurPos, CharTypes.DoubleQuote);
							}
							break;
						case '\'':
							if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SimpleNote || MyContext == CharTypes.ComplexNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								if (MyContext != CharTypes.SingleQuote) {
									MyContext = CharTypes.SingleQuote;
								} else {
									MyContext = CharTypes.None;
								}
								MyLine.SetType(CurPos, CharTypes.SingleQuote);
							}
							break;
						case '\\':
							if (MyContext == CharTypes.SimpleNote || MyContext == CharTypes.ComplexNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								MyLine.SetType(CurPos, MyContext);
								if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SingleQuote) {
									if (CurPos + 1 < MyLine.Length) {
										MyLine.SetType(CurPos + 1, MyContext);
										CurPos++;
									}
								}
							}
							break;
						case '/':
							if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SingleQuote || MyContext == CharTypes.SimpleNote || MyContext == CharTypes.ComplexNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								if (CurPos + 1 < MyLine.Length && MyLine[CurPos + 1].Value == '/') {
									MyContext = CharTypes.SimpleNote;
									MyLine.SetType(CurPos, MyContext);
									MyLine.SetType(CurPos + 1, MyContext);
									CurPos++;
								} else if (CurPos + 1 < MyLine.Length && MyLine[CurPos + 1].Value == '*') {
									MyContext = CharTypes.ComplexNote;
									MyLine.SetType(CurPos, MyContext);
									MyLine.SetType(CurPos + 1, MyContext);
									CurPos++;
								} else {
									// A lone '/' in plain CSS takes the context type instead of
									// Symbol.
									MyLine.SetType(CurPos, MyContext);
								}
							}
							break;
						case '*':
							if (MyContext == CharTypes.ComplexNote) {
								if (CurPos + 1 < MyLine.Length && MyLine[CurPos + 1].Value == '/') {
									MyLine.SetType(CurPos, MyContext);
									MyLine.SetType(CurPos + 1, MyContext);
									CurPos++;
									MyContext = CharTypes.Unknown;
								} else {
									MyLine.SetType(CurPos, MyContext);
								}
							} else {
								MyLine.SetType(CurPos, MyContext);
							}
							break;
						// Only these characters become Symbols in CSS; others such as '#', '.' and
						// '>' take the context type.
						case '(':
						case ')':
						case ',':
						case ':':
						case ';':
						case '=':
						case '{':
						case '}':
							if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SingleQuote || MyContext == CharTypes.SimpleNote || MyContext == CharTypes.ComplexNote) {
								MyLine.SetType(CurPos, MyContext);
							} else {
								MyLine.SetType(CurPos, CharTypes.Symbol);
							}
							break;
						default:
							// Inside strings and comments the pending word is dropped, so a
							// property name in quotes is not typed Word.
							if (MyContext == CharTypes.DoubleQuote || MyContext == CharTypes.SingleQuote || MyContext == CharTypes.SimpleNote || MyContext == CharTypes.ComplexNote) {
								MyWord.Length = 0;
							} else if (char.IsLetter(MyChar) || MyChar=='-') {
								MyWord.Append(MyChar);
							}
							MyLine.SetType(CurPos, MyContext);
							break;
					}
					// Same early stop as in the other parsers once CurLine reaches EndLine.
					if (CurLine >= EndLine && MyFinalContext == MyLine[CurPos].Type) {
						CurLine = MyLines.Count;
					}
				}
				// A property name at the end of a line, as in "  color", is checked here, because
				// no later character ends it.
				if (MyWord.Length > 0) {
					MyWordFound = MyWord.ToString();
					if (MyCSSWords.ContainsKey(MyWordFound)) {
						for (int i = MyLine.Length - MyWordFound.Length; i < MyLine.Length; i++) {
							MyLine.SetType(i, CharTypes.Word);
						}
					}
					MyWord.Length = 0;
				}
			}
		}

		#endregion Parsing functions
	}

	/// <summary>
	/// Contains a char and type
	/// </summary>
	public struct CharPlus
	{
		public char Value;
		/// <summary>
		/// The type given by the parsers; it is Unknown until a parser sets it.
		/// </summary>
		public CharTypes Type;

		/// <summary>
		/// Init a new char
		/// </summary>
		/// <param name="NewValue">Character</param>
		public CharPlus(char NewValue) {
			this.Value = NewValue;
			// New characters start as Unknown, the same type plain code gets after a block or HTML
			// comment closes.
			this.Type = CharTypes.Unknown;
		}

		/// <summary>
		/// Init a new char wit a certain type
		/// </summary>
		/// <param name="NewValue">Character</param>
		/// <param name="NewType">Type of character</param>
		public CharPlus(char NewValue, CharTypes NewType) {
			this.Value = NewValue;
			this.Type = NewType;
		}
	}
}
