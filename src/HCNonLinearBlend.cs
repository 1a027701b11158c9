using System;
using System.Drawing.Drawing2D;

namespace PeldeLia
{
    /// <summary>
    /// A non linear blend
    /// </summary>
    public class HCNonLinearBlend
    {
        /// <summary>
        /// The factors
        /// </summary>
        double[] MyFactors;


        /// <summary>
        /// The positions
        /// </summary>
        double[] MyPositions;


        /// <summary>
        /// Create a blend
        /// </summary>
        public HCNonLinearBlend(double[] NewPositions, double[] NewFactors)
        {
            MyPositions = NewPositions;
            MyFactors = NewFactors;
        }


        /// <summary>
        /// Convert to a gradient brush
        /// </summary>
        public Blend ToWinBlend()
        {
            // Positions are fractions of the gradient, from 0 to 1. Each factor is the share of
            // the surround color at that position, and GDI+ expects both arrays to be the same
            // length.
            Blend MyBlend = new Blend();

            float[] MyT = new float[MyPositions.Length];
            for (int i = 0; i < MyT.Length; i++)
            {
                MyT[i] = (float)MyPositions[i];
            }

            float[] MyT2 = new float[MyFactors.Length];
            for (int i = 0; i < MyT2.Length; i++)
            {
                MyT2[i] = (float)MyFactors[i];
            }

            // Both arrays are converted to float and passed on unchanged, with no check on length
            // or range.
            MyBlend.Factors = MyT2;
            MyBlend.Positions = MyT;

            return MyBlend;
        }


        /// <summary>
        /// The positions
        /// </summary>
        public double[] Positions
        {
            get
            {
                return MyPositions;
            }
        }


        /// <summary>
        /// The factors
        /// </summary>
        public double[] Factors
        {
            get
            {
                return MyFactors;
            }
        }
    }
}
