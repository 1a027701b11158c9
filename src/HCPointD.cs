/*
 * Double-precision 2D point with value equality and a conversion to System.Drawing PointF.
 */
using System.Drawing;

namespace PeldeLia
{
	public struct HCPointD
	{
		public double X;
		public double Y;

		public HCPointD(double NewX, double NewY)
		{
			X = NewX;
			Y = NewY;
		}

		/// <summary>
		/// Both fields use exact double equality, so 0.1 + 0.2 and 0.3 differ, and a NaN coordinate
		/// never matches.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is HCPointD)
			{
				HCPointD p = (HCPointD)obj;

				return p.X == this.X && p.Y == this.Y;
			}
			else
				return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static bool operator ==(HCPointD a, HCPointD b)
		{
			return a.X == b.X && a.Y == b.Y;
		}

		public static bool operator !=(HCPointD a, HCPointD b)
		{
			return a.X != b.X || a.Y != b.Y;
		}

		/// <summary>
		/// Casting to float keeps about seven significant digits.
		/// </summary>
		public PointF ToWinPointF()
		{
			return new PointF((float)X, (float)Y);
		}

		public override string ToString()
		{
			return "[HCPointD " + X + "," + Y + "]";
		}
	}
}
