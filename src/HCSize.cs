/*
 * Integer width and height with value equality, built from System.Drawing Size or SizeF and
 * converted back to either.
 */
using System;
using System.Drawing;

namespace PeldeLia
{
	public struct HCSize
	{
		public int Width;
		public int Height;

		public HCSize(int NewWidth, int NewHeight)
		{
			Width = NewWidth;
			Height = NewHeight;
		}

		public HCSize(Size S)
		{
			Width = S.Width;
			Height = S.Height;
		}

		/// <summary>
		/// Math.Round rounds halves to even by default, so a width of 2.5 becomes 2 and 3.5 becomes
		/// 4.
		/// </summary>
		public HCSize(SizeF S)
		{
			Width = (int)Math.Round((double)S.Width);
			Height = (int)Math.Round((double)S.Height);
		}

		public override bool Equals(object obj)
		{
			if (obj is HCSize)
			{
				HCSize s = (HCSize)obj;

				return s.Width == this.Width && s.Height == this.Height;
			}
			else
				return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static bool operator ==(HCSize a, HCSize b)
		{
			return a.Width == b.Width && a.Height == b.Height;
		}

		public static bool operator !=(HCSize a, HCSize b)
		{
			return a.Width != b.Width || a.Height != b.Height;
		}

		public override string ToString()
		{
			return "[Size " + Width + "," + Height + "]";
		}

		public Size ToWinSize()
		{
			return new Size(Width, Height);
		}

		/// <summary>
		/// Int to float is exact only up to 16,777,216, so larger sizes may be rounded.
		/// </summary>
		public SizeF ToWinSizeF()
		{
			return new SizeF((float)Width, (float)Height);
		}
	}
}
