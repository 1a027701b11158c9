/*
 * Holds a colour as four byte channels and converts to and from System.Drawing.Color. Equals and
 * == compare all four channels, and ToString shows alpha only when the colour is not fully opaque.
 */
using System.Drawing;

namespace PeldeLia
{
	public struct HCColor
	{
		public byte R;
		public byte G;
		public byte B;
		public byte A;

		/// <summary>
		/// Alpha is left at 255, fully opaque. Each int is cast to byte, so in an unchecked context
		/// 300 becomes 44 rather than being clamped to 255.
		/// </summary>
		public HCColor(int NewRed, int NewGreen, int NewBlue)
		{
			R = (byte)NewRed;
			G = (byte)NewGreen;
			B = (byte)NewBlue;
			A = 255;
		}

		/// <summary>
		/// Alpha comes first, in the same order that Color.FromArgb uses.
		/// </summary>
		public HCColor(int NewAplha, int NewRed, int NewGreen, int NewBlue)
		{
			R = (byte)NewRed;
			G = (byte)NewGreen;
			B = (byte)NewBlue;
			A = (byte)NewAplha;
		}

		/// <summary>
		/// Copies the colour channels of C and replaces only its alpha.
		/// </summary>
		public HCColor(int NewAplha, HCColor C)
		{
			R = C.R;
			G = C.G;
			B = C.B;
			A = (byte)NewAplha;
		}

		public HCColor(Color C)
		{
			A = C.A;
			R = C.R;
			G = C.G;
			B = C.B;
		}

		public override bool Equals(object obj)
		{
			if (obj is HCColor)
			{
				HCColor c = (HCColor)obj;

				return c.A == this.A && c.R == this.R && c.G == this.G && c.B == this.B;
			}
			else
				return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static bool operator ==(HCColor a, HCColor b)
		{
			return a.A == b.A && a.R == b.R && a.G == b.G && a.B == b.B;
		}

		public static bool operator !=(HCColor a, HCColor b)
		{
			return a.R != b.R || a.G != b.G || a.B != b.B || a.A != b.A;
		}

		public Color ToWinColor()
		{
			return Color.FromArgb(A, R, G, B);
		}

		public override string ToString()
		{
			if (A == 255)
				return "[HCColor " + R + "," + G + "," + B + "]";
			else
				return "[HCColor (" + A + ") " + R + "," + G + "," + B + "]";
		}
	}
}
