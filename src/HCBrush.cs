using System;
using System.Drawing.Drawing2D;


namespace PeldeLia
{
    /// <summary>
    /// A brush that is not from the NET framework
    /// </summary>
    public class HCBrush
    {
        /// <summary>
        /// Color parameter
        /// </summary>
        HCColor MyColor;


        /// <summary>
        /// Color2 parameter
        /// </summary>
        HCColor MyColor2;


        /// <summary>
        /// Angle parameter
        /// </summary>
        float MyAngle;


        /// <summary>
        /// The type of the brush
        /// </summary>
        HCBrushTypes MyType;


        /// <summary>
        /// The linear blend, only for light gradients
        /// </summary>
        HCLinearBlend MyLinearBlend;


        /// <summary>
        /// The bounds of this brush
        /// </summary>
        HCRectangle MyBounds;


        /// <summary>
        /// A Center of the radial
        /// </summary>
        HCPoint MyCenterPoint = new HCPoint(-1, -1);


        /// <summary>
        /// An image
        /// </summary>
        HCImage MyImage;


        /// <summary>
        /// The hatch style
        /// </summary>
        HatchStyle MyHatch;


        /// <summary>
        /// The scaling
        /// </summary>
        HCSizeD MyScale = new HCSizeD(1, 1);


        /// <summary>
        /// A radial blend encoded
        /// </summary>
        HCNonLinearBlend MyRadialBlend;


        /// <summary>
        /// The radius
        /// </summary>
        HCSize MyRadius;


        /// <summary>
        /// A real brush
        /// </summary>
        System.Drawing.Brush MyBrush;


        /// <summary>
        /// A white brush
        /// </summary>
        public static HCBrush White = new HCBrush(HCColors.White);


        /// <summary>
        /// A black brush
        /// </summary>
        public static HCBrush Black = new HCBrush(HCColors.Black);


        /// <summary>
        /// A gray brush
        /// </summary>
        public static HCBrush Gray = new HCBrush(HCColors.Gray);


        /// <summary>
        /// A dark gray
        /// </summary>
        public static HCBrush DarkGray = new HCBrush(HCColors.DarkGray);


        /// <summary>
        /// An even darker gray
        /// </summary>
        public static HCBrush DarkerGray = new HCBrush(new HCColor(80, 80, 80));


        /// <summary>
        /// Very dark gray
        /// </summary>
        public static HCBrush VeryDarkGray = new HCBrush(new HCColor(50, 50, 50));


        /// <summary>
        /// Light gray
        /// </summary>
        public static HCBrush LightGray = new HCBrush(HCColors.LightGray);


        /// <summary>
        /// Very ligth gray
        /// </summary>
        public static HCBrush VeryLightGray = new HCBrush(new HCColor(230, 230, 230));


        /// <summary>
        /// A transparent color
        /// </summary>
        public static HCBrush Transparent = new HCBrush(HCColors.Transparent);



        /// <summary>
        /// Create a solid brush
        /// </summary>
        public HCBrush(HCColor NewColor)
        {
            // The solid brush is created only when ToWinBrush is first called.
            MyColor = NewColor;
            MyType = HCBrushTypes.Solid;
        }


        /// <summary>
        /// For texture brush
        /// </summary>
        public HCBrush(HCImage NewImage)
        {
            MyImage = NewImage;
            // Color stays at its default value here. That is the color the solid fallback in
            // ToWinBrush uses for this brush.
            MyType = HCBrushTypes.Texture;
        }

        
        /// <summary>
        /// A radial gradient brush
        /// </summary>
        public HCBrush(HCRectangle NewBounds, HCPoint NewCenter, HCColor NewColor, HCColor NewColor2)
        {
            MyColor = NewColor;
            MyColor2 = NewColor2;
            MyBounds = NewBounds;
            MyCenterPoint = NewCenter;
            // MyRadius is not set, so its Width and Height are zero and ToWinBrush computes the
            // radii itself.
            MyType = HCBrushTypes.Radial;
        }


        /// <summary>
        /// A radial gradient brush
        /// </summary>
        public HCBrush(HCRectangle NewBounds, HCPoint NewCenter, HCSize NewRadius, HCColor NewColor, HCColor NewColor2)
        {
            MyRadius = NewRadius;
            MyColor = NewColor;
            MyColor2 = NewColor2;
            MyBounds = NewBounds;
            MyCenterPoint = NewCenter;
            MyType = HCBrushTypes.Radial;
        }


        /// <summary>
        /// A radial gradient brush
        /// </summary>
        public HCBrush(HCRectangle NewBounds, HCColor NewColor, HCColor NewColor2)
        {
            MyColor = NewColor;
            MyColor2 = NewColor2;
            MyBounds = NewBounds;
            // The center is the middle of the bounds, using integer division.
            MyCenterPoint = new HCPoint(NewBounds.Left + NewBounds.Width / 2, NewBounds.Top + NewBounds.Height / 2);
            MyType = HCBrushTypes.Radial;
        }


        /// <summary>
        /// A radial gradient brush
        /// </summary>
        public HCBrush(HCRectangleD NewBounds, HCPointD NewCenter, HCColor NewColor, HCColor NewColor2)
        {
            MyColor = NewColor;
            MyColor2 = NewColor2;
            // The double bounds and center are cut to whole pixels.
            MyBounds = new HCRectangle((int)NewBounds.Left, (int)NewBounds.Top, (int)NewBounds.Width, (int)NewBounds.Height);
            MyCenterPoint = new HCPoint((int)NewCenter.X, (int)NewCenter.Y);
            MyType = HCBrushTypes.Radial;
        }


        /// <summary>
        /// A radial gradient brush
        /// </summary>
        public HCBrush(HCRectangleD NewBounds, HCColor NewColor, HCColor NewColor2)
        {
            MyColor = NewColor;
            MyColor2 = NewColor2;
            MyBounds = new HCRectangle((int)NewBounds.Left, (int)NewBounds.Top, (int)NewBounds.Width, (int)NewBounds.Height);
            MyCenterPoint = new HCPoint((int)(NewBounds.Left + NewBounds.Width / 2), (int)(NewBounds.Top + NewBounds.Height / 2));
            MyType = HCBrushTypes.Radial;
        }


        /// <summary>
        /// Create a hatch brush
        /// </summary>
        public HCBrush(HatchStyle NewHatch, HCColor NewColor, HCColor NewColor2)
        {
            MyColor = NewColor;
            MyColor2 = NewColor2;
            MyHatch = NewHatch;
            MyType = HCBrushTypes.Hatch;
        }


        /// <summary>
        /// Create a linear gradient brush
        /// </summary>
        public HCBrush(HCRectangle NewBounds, HCColor NewColor, HCColor NewColor2, float NewAngle)
        {
            MyColor = NewColor;
            MyColor2 = NewColor2;
            MyAngle = NewAngle;
            MyBounds = NewBounds;
            MyType = HCBrushTypes.Linear;
        }


        /// <summary>
        /// Convert to system brush
        /// </summary>
        public System.Drawing.Brush ToWinBrush()
        {
            // The native brush is built once and cached. Later changes to the blends, scale or
            // center do not take effect until Dispose clears the cache.
            if (MyBrush == null)
            {
                switch (MyType)
                {
                    case HCBrushTypes.Linear:
                        // Bounds 2px or smaller in width or height give a solid brush of the first
                        // color instead of a gradient.
                        if (MyBounds.Width > 2 && MyBounds.Height > 2)
                        {
                            MyBrush = new LinearGradientBrush(MyBounds.ToWinRectangle(), Color.ToWinColor(), Color2.ToWinColor(), Angle);
                            if (MyLinearBlend != null)
                            {
                                ((LinearGradientBrush)MyBrush).InterpolationColors = MyLinearBlend.ToWinBlend();
                            }
                        }
                        else
                        {
                            MyBrush = new System.Drawing.SolidBrush(Color.ToWinColor());
                        }
                        break;


                    case HCBrushTypes.Radial:

                        if (Bounds.Width > 2 && Bounds.Height > 2)
                        {
                            HCPath MyPath = new HCPath();
                            int W = Bounds.Width / 2;
                            int H = Bounds.Height / 2;
                            // D1 is the distance from the center to a corner. D2 is the distance
                            // to the 45 degree point of the inscribed ellipse, which is D1 /
                            // sqrt(2), so R is always sqrt(2).
                            double D1 = Math.Sqrt(W * W + H * H);
                            double X = W * Math.Cos(Math.PI / 4);
                            double Y = H * Math.Sin(Math.PI / 4);
                            double D2 = Math.Sqrt(X * X + Y * Y);
                            double R = D1 / D2;
                            // Scaling both half-axes by sqrt(2) makes the ellipse pass through the
                            // corners of the bounds. For example, W = 50 and H = 30 give radii of
                            // about 70.7 and 42.4.
                            double K = W * R;
                            double K2 = H * R;

                            // A positive radius given in the constructor replaces the computed
                            // value on that axis only.
                            if (MyRadius.Width > 0)
                            {
                                K = MyRadius.Width;
                            }
                            if (MyRadius.Height > 0)
                            {
                                K2 = MyRadius.Height;
                            }

                            MyPath.AddEllipse((float)(Bounds.Left + W - K), (float)(Bounds.Top + H - K2), (float)(K + K), (float)(K2 + K2));

                            PathGradientBrush MyBrush2;
                            MyBrush = (MyBrush2 = new System.Drawing.Drawing2D.PathGradientBrush(MyPath.GetPath()));

                            if (MyRadialBlend != null)
                            {
                                MyBrush2.Blend = MyRadialBlend.ToWinBlend();
                            }

                            MyBrush2.CenterColor = Color.ToWinColor();
                            MyBrush2.SurroundColors = new System.Drawing.Color[] { Color2.ToWinColor() };
                            // The center point defaults to (-1, -1) only if no constructor sets
                            // it. The radial constructors always set it.
                            MyBrush2.CenterPoint = CenterPoint.ToWinPointF();
                        }
                        else
                        {
                            MyBrush = new System.Drawing.SolidBrush(Color.ToWinColor());
                        }
                        break;


                    case HCBrushTypes.Hatch:

                        // The local HatchStyle is cast straight to the GDI+ enum, so its values
                        // must match.
                        MyBrush = new System.Drawing.Drawing2D.HatchBrush((System.Drawing.Drawing2D.HatchStyle)MyHatch, Color.ToWinColor(), Color2.ToWinColor());
                        break;


                    case HCBrushTypes.Texture:

                        try
                        {
                            // A missing image, a missing native image, or a failure while building
                            // the brush each give a solid brush instead.
                            if (MyImage != null && MyImage.ToNative() != null)
                            {
                                MyBrush = new System.Drawing.TextureBrush(MyImage.ToNative());
                                ((System.Drawing.TextureBrush)MyBrush).ScaleTransform((float)MyScale.Width, (float)MyScale.Height);
                            }
                            else
                            {
                                MyBrush = new System.Drawing.SolidBrush(Color.ToWinColor());
                            }
                        }
                        catch
                        {
                            MyBrush = new System.Drawing.SolidBrush(Color.ToWinColor());
                        }
                        break;


                    default:

                        // Solid brushes and any other type get a SolidBrush of the first color.
                        MyBrush = new System.Drawing.SolidBrush(Color.ToWinColor());
                        break;
                }
            }

            return MyBrush;
        }


        /// <summary>
        /// The color
        /// </summary>
        public HCColor Color
        {
            get
            {
                return MyColor;
            }
        }


        /// <summary>
        /// The second color
        /// </summary>
        public HCColor Color2
        {
            get
            {
                return MyColor2;
            }
        }


        /// <summary>
        /// The radial radius
        /// </summary>
        public HCSize Radius
        {
            get
            {
                return MyRadius;
            }
        }


        /// <summary>
        /// The gradient angle if linear
        /// </summary>
        public float Angle
        {
            get
            {
                return MyAngle;
            }
        }


        /// <summary>
        /// The bounds of the brush
        /// </summary>
        public HCRectangle Bounds
        {
            get
            {
                return MyBounds;
            }
        }


        /// <summary>
        /// The center used for radial
        /// </summary>
        public HCPoint CenterPoint
        {
            get
            {
                return MyCenterPoint;
            }
            set
            {
                MyCenterPoint = value;
            }
        }


        /// <summary>
        /// Linear blend
        /// </summary>
        public HCLinearBlend LinearBlend
        {
            get
            {
                return MyLinearBlend;
            }
            set
            {
                MyLinearBlend = value;
            }
        }


        /// <summary>
        /// Hatch style
        /// </summary>
        public HatchStyle Hatch
        {
            get
            {
                return MyHatch;
            }
        }


        /// <summary>
        /// Non linear blend
        /// </summary>
        public HCNonLinearBlend RadialBlend
        {
            get
            {
                return MyRadialBlend;
            }
            set
            {
                MyRadialBlend = value;
            }
        }


        /// <summary>
        /// An image
        /// </summary>
        public HCImage Image
        {
            get
            {
                return MyImage;
            }
        }


        /// <summary>
        /// The scaling
        /// </summary>
        public HCSizeD Scale
        {
            get
            {
                return MyScale;
            }
            set
            {
                MyScale = value;
            }
        }


        /// <summary>
        /// The type
        /// </summary>
        public HCBrushTypes Type
        {
            get
            {
                return MyType;
            }
        }


        /// <summary>
        /// Dispose the brush
        /// </summary>
        public void Dispose()
        {
            if (MyBrush != null)
            {
                // Clearing the cache lets the next ToWinBrush call build a new native brush from
                // the current settings.
                MyBrush.Dispose();
                MyBrush = null;
            }
        }
    }
}
