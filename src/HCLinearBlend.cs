using System;
using System.Drawing.Drawing2D;

namespace PeldeLia
{
    /// <summary>
    /// A linear blend
    /// </summary>
    public class HCLinearBlend
    {
        /// <summary>
        /// The colors
        /// </summary>
        HCColor[] MyColors;


        /// <summary>
        /// The positions
        /// </summary>
        double[] MyPositions;


        /// <summary>
        /// Create the blend
        /// </summary>
        public HCLinearBlend(HCColor[] NewColors, double[] NewPositions)
        {
            MyColors = NewColors;
            MyPositions = NewPositions;
        }


        /// <summary>
        /// Convert to a real object
        /// </summary>
        public ColorBlend ToWinBlend()
        {
            // GDI+ expects as many colors as positions, with positions running from 0 to 1. This
            // method passes the arrays through without checking them.
            ColorBlend MyBlend = new ColorBlend();

            System.Drawing.Color[] MyT = new System.Drawing.Color[MyColors.Length];
            for (int i = 0; i < MyT.Length; i++)
            {
                // Colors and positions are converted separately, so their lengths are not compared
                // here.
                MyT[i] = MyColors[i].ToWinColor();
            }

            float[] MyT2 = new float[MyPositions.Length];
            for (int i = 0; i < MyT2.Length; i++)
            {
                MyT2[i] = (float)MyPositions[i];
            }

            MyBlend.Colors = MyT;
            MyBlend.Positions = MyT2;

            return MyBlend;
        }


        /// <summary>
        /// The colors
        /// </summary>
        public HCColor[] Colors
        {
            get
            {
                return MyColors;
            }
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
    }
}
