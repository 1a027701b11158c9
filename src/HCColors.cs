using System.Drawing;

namespace PeldeLia
{
	/// <summary>
	/// Named colors, and the lookup of a color by its name.
	/// </summary>
	public static class HCColors
	{
		public static HCColor White = new HCColor(Color.White);
		public static HCColor Black = new HCColor(Color.Black);
		public static HCColor Transparent = new HCColor(Color.Transparent);
		public static HCColor Gray = new HCColor(Color.Gray);
		public static HCColor LightGray = new HCColor(Color.LightGray);
		public static HCColor DarkGray = new HCColor(Color.DarkGray);
		public static HCColor DimGray = new HCColor(Color.DimGray);

		/// <summary>
		/// A known color name in any case (as in CSS, e.g. "red" or "DarkBlue"); else Default.
		/// </summary>
		public static HCColor FromName(string Name, HCColor Default)
		{
			Color C = Color.FromName(Name);
			return C.IsKnownColor ? new HCColor(C) : Default;
		}
	}
}
