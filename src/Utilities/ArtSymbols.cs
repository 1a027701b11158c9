using System;

namespace PeldeLia.Utilities
{
    /// <summary>
    /// Vector glyphs for callers to fill. Each is laid out in a unit square that is fitted, centred,
    /// into the largest square of the box, so it keeps its shape. The path fills in alternate mode:
    /// a glyph is one outline, or outlines that either meet without overlapping or nest to cut a
    /// hole.
    /// </summary>
    public static class ArtSymbols
    {
        // Point lists drawn pointing right; Glyph.Polygon turns them to the other sides.
        static readonly double[] Chevron = { 0.19, 0.12, 0.31, 0, 0.81, 0.5, 0.31, 1, 0.19, 0.88, 0.57, 0.5 };
        static readonly double[] Delta = { 0.3, 0.15, 0.75, 0.5, 0.3, 0.85 };
        static readonly double[] Play = { 0.15, 0.05, 0.9, 0.5, 0.15, 0.95 };
        static readonly double[] Bar = { 0, 0.4, 1, 0.4, 1, 0.6, 0, 0.6 };

        public static HCPath Get(Symbols Symbol, HCRectangle Bounds)
        {
            return Get(Symbol, Bounds.ToRectangleD());
        }

        public static HCPath Get(Symbols Symbol, HCRectangleD Bounds)
        {
            Glyph G = new Glyph(Bounds);
            if (G.Size <= 0)
            {
                return G.Path;
            }
            switch (Symbol)
            {
                case Symbols.Right: G.Polygon(Chevron, 0); break;
                case Symbols.Left: G.Polygon(Chevron, 1); break;
                case Symbols.Bottom: G.Polygon(Chevron, 2); break;
                case Symbols.Top: G.Polygon(Chevron, 3); break;
                case Symbols.RightDelta: G.Polygon(Delta, 0); break;
                case Symbols.LeftDelta: G.Polygon(Delta, 1); break;
                case Symbols.DownDelta: G.Polygon(Delta, 2); break;
                case Symbols.UpDelta: G.Polygon(Delta, 3); break;
                case Symbols.Play: G.Polygon(Play, 0); break;
                case Symbols.Minus: G.Polygon(Bar, 0); break;
                case Symbols.Plus: G.Cross(0, 0.5, 0.1, false); break;
                case Symbols.RoundClose: G.Cross(45, 0.4 * Math.Sqrt(2), 0.1, true); break;
                case Symbols.RoundTick: G.Tick(0.12, 0.52, 0.38, 0.8, 0.88, 0.22, 0.09); break;
                case Symbols.Maximize:
                    // A window: the inner rectangle cuts the pane out of the outer one.
                    G.Rectangle(0, 0, 1, 1);
                    G.Rectangle(0.12, 0.26, 0.76, 0.62);
                    break;
                case Symbols.Star:
                    for (int i = 0; i < 10; i++)
                    {
                        double R = i % 2 == 0 ? 0.5 : 0.2;
                        G.To(0.5 + R * Cos(36 * i - 90), 0.55 + R * Sin(36 * i - 90));
                    }
                    G.Close();
                    break;
                case Symbols.Search:
                    // A ring, and a handle whose inner end follows the ring's outer edge.
                    G.Ellipse(0, 0, 0.8);
                    G.Ellipse(0.12, 0.12, 0.56);
                    double D = Math.Asin(0.08 / 0.4) * 180 / Math.PI, U = 0.37 * Math.Sqrt(0.5);
                    G.Arc(0.4, 0.4, 0.4, 45 - D, D + D);
                    G.To(G.X + U, G.Y + U);
                    G.To(0.4 + 0.4 * Cos(45 - D) + U, 0.4 + 0.4 * Sin(45 - D) + U);
                    G.Close();
                    break;
            }
            return G.Path;
        }

        /// <summary>
        /// Draws into a path in unit coordinates. To and Arc continue the current outline (the
        /// path joins them with lines); X and Y are where it now ends, in unit coordinates.
        /// </summary>
        sealed class Glyph
        {
            public HCPath Path = new HCPath();
            public double Size, X, Y;
            double MyLeft, MyTop;
            bool MyOpen;

            public Glyph(HCRectangleD Bounds)
            {
                Size = Math.Min(Bounds.Width, Bounds.Height);
                MyLeft = Bounds.Left + (Bounds.Width - Size) / 2;
                MyTop = Bounds.Top + (Bounds.Height - Size) / 2;
            }

            public void To(double NewX, double NewY)
            {
                if (MyOpen)
                {
                    Path.AddLine(MyLeft + X * Size, MyTop + Y * Size, MyLeft + NewX * Size, MyTop + NewY * Size);
                }
                X = NewX;
                Y = NewY;
                MyOpen = true;
            }

            /// <summary>
            /// Angles in degrees, clockwise from the right, as GraphicsPath takes them.
            /// </summary>
            public void Arc(double CX, double CY, double R, double Start, double Sweep)
            {
                // A line to the arc's start keeps a point that no line has reached yet.
                To(CX + R * Cos(Start), CY + R * Sin(Start));
                if (Sweep != 0)
                {
                    Path.AddArc(MyLeft + (CX - R) * Size, MyTop + (CY - R) * Size, 2 * R * Size, 2 * R * Size, Start, Sweep);
                }
                X = CX + R * Cos(Start + Sweep);
                Y = CY + R * Sin(Start + Sweep);
                MyOpen = true;
            }

            public void Close()
            {
                Path.CloseFigure();
                MyOpen = false;
            }

            public void Rectangle(double Left, double Top, double Width, double Height)
            {
                Path.AddRectangle(MyLeft + Left * Size, MyTop + Top * Size, Width * Size, Height * Size);
            }

            public void Ellipse(double Left, double Top, double Width)
            {
                Path.AddEllipse(MyLeft + Left * Size, MyTop + Top * Size, Width * Size, Width * Size);
            }

            /// <summary>
            /// Turn 0 keeps the points (pointing right), 1 mirrors them to the left, 2 turns them
            /// down and 3 up.
            /// </summary>
            public void Polygon(double[] Points, int Turn)
            {
                for (int i = 0; i < Points.Length; i += 2)
                {
                    double PX = Points[i], PY = Points[i + 1];
                    switch (Turn)
                    {
                        case 0: To(PX, PY); break;
                        case 1: To(1 - PX, PY); break;
                        case 2: To(PY, PX); break;
                        default: To(PY, 1 - PX); break;
                    }
                }
                Close();
            }

            /// <summary>
            /// Four arms of half-width H from the centre, the first at Angle degrees, each Length
            /// long (to the centre of a round end), as one outline.
            /// </summary>
            public void Cross(double Angle, double Length, double H, bool Round)
            {
                for (int k = 0; k < 4; k++)
                {
                    double A = Angle + 90 * k;
                    To(0.5 + H * Math.Sqrt(2) * Cos(A - 45), 0.5 + H * Math.Sqrt(2) * Sin(A - 45));
                    double EX = 0.5 + Length * Cos(A), EY = 0.5 + Length * Sin(A);
                    if (Round)
                    {
                        Arc(EX, EY, H, A - 90, 180);
                    }
                    else
                    {
                        To(EX + H * Cos(A - 90), EY + H * Sin(A - 90));
                        To(EX + H * Cos(A + 90), EY + H * Sin(A + 90));
                    }
                }
                Close();
            }

            /// <summary>
            /// Outline of the stroke A-B-C of half-width H with round ends: round on the outside of
            /// the bend at B, a sharp corner on the inside.
            /// </summary>
            public void Tick(double AX, double AY, double BX, double BY, double CX, double CY, double H)
            {
                double A1 = Math.Atan2(BY - AY, BX - AX) * 180 / Math.PI, A2 = Math.Atan2(CY - BY, CX - BX) * 180 / Math.PI;
                double Turn = A2 - A1;
                if (Turn > 180) Turn -= 360;
                if (Turn < -180) Turn += 360;
                // The inside corner: where the two offset edges meet.
                double M = H / (1 + Cos(A2 - A1));
                double MX = M * (Cos(A1 + 90) + Cos(A2 + 90)), MY = M * (Sin(A1 + 90) + Sin(A2 + 90));
                Arc(AX, AY, H, A1 + 90, 180);
                if (Turn > 0) Arc(BX, BY, H, A1 - 90, Turn); else To(BX - MX, BY - MY);
                Arc(CX, CY, H, A2 - 90, 180);
                if (Turn > 0) To(BX + MX, BY + MY); else Arc(BX, BY, H, A2 + 90, -Turn);
                Close();
            }
        }

        static double Cos(double Degrees)
        {
            return Math.Cos(Degrees * Math.PI / 180);
        }

        static double Sin(double Degrees)
        {
            return Math.Sin(Degrees * Math.PI / 180);
        }
    }
}
