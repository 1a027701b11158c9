/*
 * Double-precision counterpart of HCRectangle, with the same origin-plus-size layout, derived
 * Right and Bottom edges, overlap and point tests, and Union and Intersect. Equals accepts an
 * HCRectangle holding the same values, while == compares only two HCRectangleD values.
 */
using System;
using System.Drawing;

namespace PeldeLia
{
	public struct HCRectangleD
	{
		public double X;
		public double Y;
		public double Width;
		public double Height;

		public HCRectangleD(double NewX, double NewY, double NewWidth, double NewHeight)
		{
			X = NewX;
			Y = NewY;
			Width = NewWidth;
			Height = NewHeight;
		}


		public HCRectangleD(Rectangle Rec)
		{
			X = Rec.X;
			Y = Rec.Y;
			Width = Rec.Width;
			Height = Rec.Height;
		}
		/// <summary>
		/// Float widens to double without loss, so no rounding happens here, unlike the RectangleF
		/// constructor of HCRectangle.
		/// </summary>
		public HCRectangleD(RectangleF Rec)
		{
			X = Rec.X;
			Y = Rec.Y;
			Width = Rec.Width;
			Height = Rec.Height;
		}

		/// <summary>
		/// Uses exact double comparison: values reached by different arithmetic may differ in the
		/// last bits and compare unequal, and a NaN field never matches.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is HCRectangleD)
			{
				HCRectangleD R = (HCRectangleD)obj;

				return R.X == this.X && R.Y == this.Y && R.Width == this.Width && R.Height == this.Height;
			}
			else if (obj is HCRectangle)
			{
				HCRectangle r = (HCRectangle)obj;

				return r.X == this.X && r.Y == this.Y && r.Width == this.Width && r.Height == this.Height;
			}
			else
				return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static bool operator ==(HCRectangleD a, HCRectangleD b)
		{
			return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height;
		}

		public static bool operator !=(HCRectangleD a, HCRectangleD b)
		{
			return a.X != b.X || a.Y != b.Y || a.Width != b.Width || a.Height != b.Height;
		}

		public double Left
		{
			get
			{
				return X;
			}
		}

		public double Top
		{
			get
			{
				return Y;
			}
		}

		public double Right
		{
			get
			{
				return X + Width;
			}
		}

		public double Bottom
		{
			get
			{
				return Y + Height;
			}
		}

		public HCPointD Location
		{
			get
			{
				return new HCPointD(X, Y);
			}
			set
			{
				X = value.X;
				Y = value.Y;
			}
		}

		public HCSizeD Size
		{
			get
			{
				return new HCSizeD(Width, Height);
			}
			set
			{
				Width = value.Width;
				Height = value.Height;
			}
		}

		/// <summary>
		/// Narrows each field to float, keeping about seven significant digits.
		/// </summary>
		public RectangleF ToWinRectangleF()
		{
			return new RectangleF((float)X, (float)Y, (float)Width, (float)Height);
		}

		public HCRectangleD ToHCRectangle()
		{
			return new HCRectangleD((int)Math.Round(X), (int)Math.Round(Y), (int)Math.Round(Width), (int)Math.Round(Height));
		}

		public bool IntersectsWith(HCRectangle Rec)
		{
			return Rec.Right >= Left && Rec.Left < Right && Rec.Bottom >= Top && Rec.Top < Bottom;
		}

		/// <summary>
		/// Same edge rule as HCRectangle: a rectangle whose Right equals this Left counts as
		/// overlapping, but one whose Left equals this Right does not.
		/// </summary>
		public bool IntersectsWith(HCRectangleD Rec)
		{
			return Rec.Right >= Left && Rec.Left < Right && Rec.Bottom >= Top && Rec.Top < Bottom;
		}

		public bool Contains(HCPoint P)
		{
			return P.X >= Left && P.Y >= Top && P.X < Right && P.Y < Bottom;
		}

		/// <summary>
		/// Half-open on the right and bottom: for (0,0,1.5,1.5) the point 1.49,0 is inside and
		/// 1.5,0 is outside.
		/// </summary>
		public bool Contains(HCPointD P)
		{
			return P.X >= Left && P.Y >= Top && P.X < Right && P.Y < Bottom;
		}

		/// <summary>
		/// Clamps each edge to the inner one. With no overlap, it returns a zero-size rectangle at
		/// the exact midpoint of the origins: (0,0,1,1) and (3,5,1,1) give (1.5,2.5,0,0).
		/// </summary>
		public static HCRectangleD Intersect(HCRectangleD A, HCRectangleD B)
		{
			if (A.IntersectsWith(B))
			{
				double Lft = A.X;
				double Tp = A.Y;
				double Rt = A.Right;
				double Bt = A.Bottom;

				if (B.X > Lft)
					Lft = B.X;

				if (B.Y > Tp)
					Tp = B.Y;

				if (B.Right < Rt)
					Rt = B.Right;

				if (B.Bottom < Bt)
					Bt = B.Bottom;

				return new HCRectangleD(Lft, Tp, Rt - Lft, Bt - Tp);
			}
			else
				return new HCRectangleD((A.X + B.X) / 2, (A.Y + B.Y) / 2, 0, 0);
		}

		/// <summary>
		/// Smallest box around both: (0,0,1,1) and (0.5,2,1,1) give (0,0,1.5,3).
		/// </summary>
		public static HCRectangleD Union(HCRectangleD A, HCRectangleD B)
		{
			double Lft = A.X;
			double Tp = A.Y;
			double Rt = A.Right;
			double Bt = A.Bottom;

			if (B.X < Lft)
				Lft = B.X;

			if (B.Y < Tp)
				Tp = B.Y;

			if (B.Right > Rt)
				Rt = B.Right;

			if (B.Bottom > Bt)
				Bt = B.Bottom;

			return new HCRectangleD(Lft, Tp, Rt - Lft, Bt - Tp);
		}

		public override string ToString()
		{
			return "[RectangleD " + X + "," + Y + " : " + Width + "," + Height + "]";
		}
	}
}
