/*
 * Holds a 2D affine transform as a 3x3 array E indexed [row, column], with the translation in
 * column 2; the constructors set the bottom row to 0,0,1. Rotate, Translate, Scale and Sheer each
 * build a small matrix and pass it to Multiply. Multiply appends that matrix so it acts after the
 * transform already held, unless the argument's Before flag sends it to MultiplyBefore.
 * TransformPoints applies E to point arrays in place. ToWinMatrix caches a System.Drawing Matrix,
 * and each change to E clears NativeSet so the next call rebuilds it.
 */
using System;
using System.Drawing.Drawing2D;

namespace PeldeLia
{
    public class HCMatrix
    {
        /// <summary>
        /// Read only on the argument of Multiply: when true, that matrix is applied before this one
        /// instead of after.
        /// </summary>
        public bool Before;
        double[,] E = new double[3, 3];
        Matrix MyNative = new Matrix();
        /// <summary>
        /// True while MyNative matches E; cleared by every change to E.
        /// </summary>
        bool NativeSet;

        public HCMatrix()
        {
            E[0, 0] = 1;
            E[1, 1] = 1;
            E[2, 2] = 1;
        }
        /// <summary>
        /// Arguments follow the System.Drawing Matrix order: E1,E2 form the first column, E3,E4 the
        /// second, and E5,E6 the translation, so X' = E1*X + E3*Y + E5 and Y' = E2*X + E4*Y + E6.
        /// </summary>
        public HCMatrix(double E1, double E2, double E3, double E4, double E5, double E6)
        {
            E[0, 0] = E1;
            E[1, 0] = E2;
            E[0, 1] = E3;
            E[1, 1] = E4;
            E[0, 2] = E5;
            E[1, 2] = E6;
            E[2, 2] = 1;
        }

        /// <summary>
        /// Copies all nine entries; Before is not copied, so the copy starts with Before false.
        /// </summary>
        public HCMatrix Duplicate()
        {
            HCMatrix Result = new HCMatrix();

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    Result[i, j] = this[i, j];
                }
            }
            return Result;
        }

        public double this[int i, int j]
        {
            get { return E[i, j]; }
            set 
            { 
                E[i, j] = value;
                NativeSet=false;
            }
        }

        /// <summary>
        /// Results go to PTemp first so that Y is computed from the original X rather than the one
        /// just written.
        /// </summary>
        public void TransformPoints(HCPointD[] P)
        {
            HCPointD[] PTemp = new HCPointD[P.Length];

            for (int i = 0; i < P.Length; i++)
            {
                PTemp[i].X = E[0, 0] * P[i].X + E[0, 1] * P[i].Y + E[0, 2];
                PTemp[i].Y = E[1, 0] * P[i].X + E[1, 1] * P[i].Y + E[1, 2];
            }

            for (int i = 0; i < P.Length; i++)
            {
                P[i].X = PTemp[i].X;
                P[i].Y = PTemp[i].Y;
                
            }
            NativeSet = false;
        }

        public void TransformPoints(HCPoint[] P)
        {
            HCPoint[] PTemp = new HCPoint[P.Length];

            for (int i = 0; i < P.Length; i++)
            {
                // Math.Round with no mode rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
                PTemp[i].X = (int)Math.Round(E[0, 0] * P[i].X + E[0, 1] * P[i].Y + E[0, 2]);
                PTemp[i].Y = (int)Math.Round(E[1, 0] * P[i].X + E[1, 1] * P[i].Y + E[1, 2]);
            }

            for (int i = 0; i < P.Length; i++)
            {
                P[i].X = PTemp[i].X;
                P[i].Y = PTemp[i].Y;

            }
            NativeSet = false;
        }

        public void Multiply(HCMatrix M)
        {
            if (M.Before)
            {
                MultiplyBefore(M);
                return;
            }
            // Temp = M·E, so for a point E is applied first and then M. Example: E translates by
            // (5,0) and M scales by 2, so (1,0) goes to (6,0) and then to (12,0).
            double[,] Temp = new double[3, 3];

            for (int x = 0; x < 3; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        Temp[x, y] += E[i, y] * M[x, i];
                    }
                }
            }
            E = Temp;
            NativeSet=false;
        }

        public void MultiplyBefore(HCMatrix M)
        {
            // Temp = E·M, so M acts on points before the transform already held.
            double[,] Temp = new double[3, 3];

            for (int x = 0; x < 3; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        Temp[x, y] += M[i, y] * E[x, i];
                    }
                }
            }
            E = Temp;
            NativeSet = false;
        }

        public void Rotate(double Angle)
        {
            // Converts degrees to radians; the float cast drops precision before the sine and
            // cosine are taken.
            Angle = (float)((Angle/180)*Math.PI);

            float Angs = (float)Math.Cos(Angle);
            float Angc = (float)Math.Sin(Angle);
            // Angs holds the cosine and Angc the sine, giving X' = cos*X - sin*Y and Y' = sin*X +
            // cos*Y; at 90 degrees (1,0) maps to about (0,1).
            HCMatrix M = new HCMatrix(Angs, Angc, -Angc, Angs, 0, 0);
            Multiply(M);
            NativeSet = false;
        }

        public void RotateAt(double Angle, HCPointD P)
        {
            // Each step is appended, so points are moved until P is the origin, rotated, then
            // moved back. With P=(10,0) and 90 degrees, (11,0) goes to (1,0), then about (0,1),
            // then (10,1).
            Translate(-P.X, -P.Y);
            Rotate(Angle);
            Translate(P.X, P.Y);
            NativeSet = false;
        }

        public void Translate(double X, double Y)
        {
            HCMatrix M = new HCMatrix(1,0,0,1,X,Y);
            Multiply(M);
            NativeSet = false;
        }

        public void Scale(double X, double Y)
        {
            HCMatrix M = new HCMatrix(X,0,0,Y,0,0);
            Multiply(M);
            NativeSet = false;
        }

        public void Sheer(double X, double Y)
        {
            // For a point (x, y) this matrix gives X' = x + X*y and Y' = Y*x + y.
            HCMatrix M = new HCMatrix(1,Y,X,1,0,0);
            Multiply(M);
            NativeSet = false;
        }

        public Matrix ToWinMatrix()
        {
            if (!NativeSet)
            {
                // Returns the same Matrix object on each call until E changes.
                MyNative = new Matrix((float)E[0, 0], (float)E[1, 0], (float)E[0, 1], (float)E[1, 1], (float)E[0, 2], (float)E[1, 2]);
                NativeSet = true;
            }
            return MyNative;
        }

        public override string ToString()
        {
            return "RMatrix[" + E[0, 0] + "," + E[1, 0] + "," + E[0, 1] + "," + E[1, 1] + "," + E[0, 2] + "," + E[1, 2] + "]";
        }
    }
}
