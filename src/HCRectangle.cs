/*
 * Integer axis-aligned rectangle stored as origin plus size, with Right = X + Width and Bottom = Y
 * + Height. The overlap and containment tests, Union and Intersect all work on these derived
 * edges. Equals also accepts an HCRectangleD holding the same values, while == compares only two
 * HCRectangle values.
 */
using System;
using System.Drawing;

namespace PeldeLia
{
	public struct HCRectangle
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;

		public HCRectangle(int NewX, int NewY, int NewWidth, int NewHeight)
		{
			X = NewX;
			Y = NewY;
			Width = NewWidth;
			Height = NewHeight;
		}

		public HCRectangle(Rectangle Rec)
		{
			X = Rec.X;
			Y = Rec.Y;
			Width = Rec.Width;
			Height = Rec.Height;
		}
		/// <summary>
		/// Each float is rounded with Math.Round, which by default rounds halves to even: 2.5
		/// becomes 2 and 3.5 becomes 4.
		/// </summary>
		public HCRectangle(RectangleF Rec)
		{
			X = (int)Math.Round((double)Rec.X);
			Y = (int)Math.Round((double)Rec.Y);
			Width = (int)Math.Round((double)Rec.Width);
			Height = (int)Math.Round((double)Rec.Height);
		}

		public HCRectangle(HCPoint Location, HCSize NewSize)
		{
			X = Location.X;
			Y = Location.Y;
			Width = NewSize.Width;
			Height = NewSize.Height;
		}

		public override bool Equals(object obj)
		{
			if (obj is HCRectangle)
			{
				HCRectangle r = (HCRectangle)obj;

				return r.X == this.X && r.Y == this.Y && r.Width == this.Width && r.Height == this.Height;
			}
			else if (obj is HCRectangleD)
			{
				// The int fields widen to double, so an X of 3.0 matches 3, but 3.2 never matches.
				HCRectangleD r = (HCRectangleD)obj;

				return r.X == this.X && r.Y == this.Y && r.Width == this.Width && r.Height == this.Height;
			}
			else
				return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static bool operator ==(HCRectangle a, HCRectangle b)
		{
			return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height;
		}

		public static bool operator !=(HCRectangle a, HCRectangle b)
		{
			return a.X != b.X || a.Y != b.Y || a.Width != b.Width || a.Height != b.Height;
		}

		public int Left
		{
			get
			{
				return X;
			}
		}

		public int Top
		{
			get
			{
				return Y;
			}
		}

		public int Right
		{
			get
			{
				return X + Width;
			}
		}

		public int Bottom
		{
			get
			{
				return Y + Height;
			}
		}

		public HCPoint Location
		{
			get
			{
				return new HCPoint(X, Y);
			}
			set
			{
				X = value.X;
				Y = value.Y;
			}
		}

		public HCSize Size
		{
			get
			{
				return new HCSize(Width, Height);
			}
			set
			{
				Width = value.Width;
				Height = value.Height;
			}
		}

		public Rectangle ToWinRectangle()
		{
			return new Rectangle(X, Y, Width, Height);
		}

		public HCRectangleD ToRectangleD()
		{
			return new HCRectangleD(X, Y, Width, Height);
		}


		/// <summary>
		/// A rectangle whose Right equals this Left counts as intersecting, but one whose Left
		/// equals this Right does not. The same rule holds vertically for Bottom and Top.
		/// </summary>
		public bool IntersectsWith(HCRectangle Rec)
		{
			return Rec.Right >= Left && Rec.Left < Right && Rec.Bottom >= Top && Rec.Top < Bottom;
		}

		public bool IntersectsWith(HCRectangleD Rec)
		{
			return Rec.Right >= Left && Rec.Left < Right && Rec.Bottom >= Top && Rec.Top < Bottom;
		}

		public bool Contains(HCRectangle Rec)
		{
			return Rec.Left >= Left && Rec.Right <= Right && Rec.Top >= Top && Rec.Bottom <= Bottom;
		}

		/// <summary>
		/// Half-open test: for (0,0,10,10) the point 9,5 is inside and 10,5 is outside.
		/// </summary>
		public bool Contains(int X, int Y)
		{
			return X >= Left && Y >= Top && X < Right && Y < Bottom;
		}

		public bool Contains(HCPoint P)
		{
			return P.X >= Left && P.Y >= Top && P.X < Right && P.Y < Bottom;
		}

		public bool Contains(HCPointD P)
		{
			return P.X >= Left && P.Y >= Top && P.X < Right && P.Y < Bottom;
		}

		/// <summary>
		/// Smallest box around both: (0,0,10,10) and (5,-5,10,10) give (0,-5,15,15). A zero-size
		/// input still widens the box.
		/// </summary>
		public static HCRectangle Union(HCRectangle A, HCRectangle B)
		{
			int Lft = A.X;
			int Tp = A.Y;
			int Rt = A.Right;
			int Bt = A.Bottom;

			if (B.X < Lft)
				Lft = B.X;

			if (B.Y < Tp)
				Tp = B.Y;

			if (B.Right > Rt)
				Rt = B.Right;

			if (B.Bottom > Bt)
				Bt = B.Bottom;

			return new HCRectangle(Lft, Tp, Rt - Lft, Bt - Tp);
		}

		/// <summary>
		/// Clamps each edge to the inner of the two: (0,0,10,10) and (5,5,10,10) give (5,5,5,5).
		/// </summary>
		public static HCRectangle Intersect(HCRectangle A, HCRectangle B)
		{
			// With no overlap, the result is a zero-size rectangle at the truncated midpoint of
			// the two origins: (0,0,2,2) and (10,20,2,2) give (5,10,0,0).
			if (A.IntersectsWith(B))
			{
				int Lft = A.X;
				int Tp = A.Y;
				int Rt = A.Right;
				int Bt = A.Bottom;

				if (B.X > Lft)
					Lft = B.X;

				if (B.Y > Tp)
					Tp = B.Y;

				if (B.Right < Rt)
					Rt = B.Right;

				if (B.Bottom < Bt)
					Bt = B.Bottom;

				return new HCRectangle(Lft, Tp, Rt - Lft, Bt - Tp);
			}
			else
				return new HCRectangle((A.X + B.X) / 2, (A.Y + B.Y) / 2, 0, 0);
		}

		public override string ToString()
		{
			return "[Rectangle " + X + "," + Y + " : " + Width + "," + Height + "]";
		}
	}
}
