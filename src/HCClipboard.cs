using System.Windows.Forms;

namespace PeldeLia
{
	/// <summary>
	/// The system clipboard, for text.
	/// </summary>
	public static class HCClipboard
	{
		public static void SetText(string Text) { Clipboard.SetText(Text); }
		public static string GetText() => Clipboard.GetText();
		public static bool ContainsText() => Clipboard.ContainsText();
	}
}
