/*
 * Double-precision width and height with exact value equality, built from two doubles or from
 * System.Drawing SizeF.
 */
using System.Drawing;

namespace PeldeLia
{
	public struct HCSizeD
	{
		public double Width;
		public double Height;

		public HCSizeD(double NewWidth, double NewHeight)
		{
			Width = NewWidth;
			Height = NewHeight;
		}

		/// <summary>
		/// Widening float to double is exact, so the SizeF values carry over unchanged.
		/// </summary>
		public HCSizeD(SizeF NewSize)
		{
			Width = NewSize.Width;
			Height = NewSize.Height;
		}

		/// <summary>
		/// Uses exact double equality, so a NaN width makes a size unequal to itself, and ==
		/// agrees.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is HCSizeD)
			{
				HCSizeD s = (HCSizeD)obj;

				return s.Width == this.Width && s.Height == this.Height;
			}
			else
				return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static bool operator ==(HCSizeD a, HCSizeD b)
		{
			return a.Width == b.Width && a.Height == b.Height;
		}

		public static bool operator !=(HCSizeD a, HCSizeD b)
		{
			return a.Width != b.Width || a.Height != b.Height;
		}

		public override string ToString()
		{
			return "[SizeD " + Width + "," + Height + "]";
		}
	}
}
