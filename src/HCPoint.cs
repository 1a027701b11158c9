/*
 * Integer 2D point with value equality on X and Y, and conversions to the double-based HCPointD
 * and to System.Drawing Point and PointF.
 */
using System.Drawing;

namespace PeldeLia
{
	public struct HCPoint
	{
		public int X;
		public int Y;

		public HCPoint(int NewX, int NewY)
		{
			X = NewX;
			Y = NewY;
		}

		public HCPoint(Point P)
		{
			X = P.X;
			Y = P.Y;
		}

		public override bool Equals(object obj)
		{
			if (obj is HCPoint)
			{
				HCPoint p = (HCPoint)obj;

				return p.X == this.X && p.Y == this.Y;
			}
			else
				return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static bool operator ==(HCPoint a, HCPoint b)
		{
			return a.X == b.X && a.Y == b.Y;
		}

		public static bool operator !=(HCPoint a, HCPoint b)
		{
			return a.X != b.X || a.Y != b.Y;
		}

		/// <summary>
		/// Widening int to double is exact for every int value.
		/// </summary>
		public HCPointD ToPointF()
		{
			return new HCPointD(X, Y);
		}

		/// <summary>
		/// A float holds every int exactly only up to 16,777,216 in magnitude, so larger
		/// coordinates may be rounded.
		/// </summary>
		public PointF ToWinPointF()
		{
			return new PointF(X, Y);
		}

		public Point ToWinPoint()
		{
			return new Point(X, Y);
		}

		public override string ToString()
		{
			return "[HCPoint " + X + "," + Y + "]";
		}
	}
}
