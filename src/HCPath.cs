/*
 * Collects path drawing steps as small structs implementing IHCPathPart, each able to replay
 * itself onto a GDI+ GraphicsPath with its double values cast to float. HCPath's Add, Close and
 * Start methods only append to a list; nothing reaches GDI+ until GetPath or GetBounds runs. Parts
 * replay in the order they were added, so StartFigure and CloseFigure split figures only where
 * they sit among the shape calls. The arc part skips itself when its box has no positive size.
 */
using System;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Drawing;
namespace PeldeLia
{
    /// <summary>
    /// Records parts in order and replays them into a GraphicsPath only when asked for.
    /// </summary>
    public class HCPath
    {
        /// <summary>
        /// Parts appended after GetPath has run are added to the cached GraphicsPath at the next
        /// call; MyBuiltParts counts those already in it.
        /// </summary>
        List<IHCPathPart> MyParts = new List<IHCPathPart>();
        /// <summary>
        /// Created on the first GetPath call and kept; later calls return and extend this same
        /// object.
        /// </summary>
        GraphicsPath MyPath;
        int MyBuiltParts;

        public GraphicsPath GetPath()
        {
            if (MyPath == null)
            {
                MyPath = new GraphicsPath();
            }
            // Starts from MyBuiltParts, so parts already replayed are not added twice; with 3
            // parts built and 5 in the list, only parts 3 and 4 are added.
            for (; MyBuiltParts < MyParts.Count; MyBuiltParts++)
            {
                MyParts[MyBuiltParts].AddToPath(MyPath);
            }
            return MyPath;
        }

        public HCRectangleD GetBounds()
        {
            // Replays any pending parts first, so the bounds cover every part added so far.
            return new HCRectangleD(GetPath().GetBounds());
        }


        public void AddLine(double NewX1, double NewY1, double NewX2, double NewY2)
        {
            MyParts.Add(new HCPathLine(NewX1,NewY1,NewX2,NewY2));
        }

        public void AddArc(double NewLeft, double NewTop, double NewWidth, double NewHeight, double NewStart, double NewSweep)
        {
            MyParts.Add(new HCPathArc(NewLeft,NewTop,NewWidth,NewHeight,NewStart, NewSweep));
        }

        public void AddArc(HCRectangleD NewBox, double NewStart, double NewSweep)
        {
            MyParts.Add(new HCPathArc(NewBox.Left, NewBox.Top, NewBox.Width, NewBox.Height, NewStart, NewSweep));
        }

        public void AddEllipse(double NewLeft, double NewTop, double NewWidth, double NewHeight)
        {
            MyParts.Add(new HCPathEllipse(NewLeft,NewTop,NewWidth,NewHeight));
        }

        public void AddEllipse(HCRectangleD NewBox)
        {
            MyParts.Add(new HCPathEllipse(NewBox.Left, NewBox.Top, NewBox.Width, NewBox.Height));
        }
        /// <summary>
        /// Integer rectangle fields widen to double here and become float again at replay.
        /// </summary>
        public void AddEllipse(HCRectangle NewBox)
        {
            MyParts.Add(new HCPathEllipse(NewBox.Left, NewBox.Top, NewBox.Width, NewBox.Height));
        }

        public void AddRectangle(double NewLeft, double NewTop, double NewWidth, double NewHeight)
        {
            MyParts.Add(new HCPathRectangle(NewLeft,NewTop,NewWidth,NewHeight));
        }

        public void AddRectangle(HCRectangle NewBox)
        {
            MyParts.Add(new HCPathRectangle(NewBox.Left, NewBox.Top, NewBox.Width, NewBox.Height));
        }

        public void AddRectangle(HCRectangleD NewBox)
        {
            MyParts.Add(new HCPathRectangle(NewBox.Left, NewBox.Top, NewBox.Width, NewBox.Height));
        }

        public void CloseAllFigures()
        {
            // All selects CloseAllFigures at replay; the parameterless CloseFigure leaves it false
            // and closes only the current figure.
            MyParts.Add(new HCPathClose { All = true });
        }
        public void CloseFigure()
        {
            MyParts.Add(new HCPathClose());
        }
        public void StartFigure()
        {
            MyParts.Add(new HCPathStart());
        }
    }

    struct HCPathClose : IHCPathPart
    {
        public bool All;
        public HCPathPartTypes Type
        {
            get { return HCPathPartTypes.Close; }
        }

        public void AddToPath(GraphicsPath Path)
        {
            if (All)
                Path.CloseAllFigures();
            else
                Path.CloseFigure();
        }
    }

    struct HCPathStart : IHCPathPart
    {
        public HCPathPartTypes Type
        {
            get { return HCPathPartTypes.Start; }
        }

        public void AddToPath(GraphicsPath Path)
        {
            Path.StartFigure();
        }
    }

    struct HCPathLine : IHCPathPart
    {
        double X1;
        double Y1;
        double X2;
        double Y2;
        public HCPathLine(double NewX1, double NewY1, double NewX2, double NewY2)
        {
            X1 = NewX1;
            X2 = NewX2;
            Y1 = NewY1;
            Y2 = NewY2;
        }
        public HCPathPartTypes Type
        {
            get { return HCPathPartTypes.Line; }
        }

        public void AddToPath(GraphicsPath Path)
        {
            Path.AddLine((float)X1, (float)Y1, (float)X2, (float)Y2);
        }
    }
    struct HCPathEllipse : IHCPathPart
    {
        double Left;
        double Top;
        double Width;
        double Height;

        public HCPathEllipse(double NewLeft, double NewTop, double NewWidth, double NewHeight)
        {
            Left = NewLeft;
            Width = NewWidth;
            Top = NewTop;
            Height = NewHeight;
        }
        
        public HCPathPartTypes Type
        {
            get { return HCPathPartTypes.Ellipse; }
        }

        public void AddToPath(GraphicsPath Path)
        {
            Path.AddEllipse((float)Left, (float)Top, (float)Width, (float)Height);
        }
    }
    struct HCPathRectangle : IHCPathPart
    {
        double Left;
        double Top;
        double Width;
        double Height;

        public HCPathRectangle(double NewLeft, double NewTop, double NewWidth, double NewHeight)
        {
            Left = NewLeft;
            Width = NewWidth;
            Top = NewTop;
            Height = NewHeight;
        }

        public HCPathPartTypes Type
        {
            get { return HCPathPartTypes.Rectangle; }
        }

        public void AddToPath(GraphicsPath Path)
        {
            // Goes through HCRectangleD so the rectangle reaches GDI+ as a RectangleF.
            Path.AddRectangle(new HCRectangleD(Left, Top, Width, Height).ToWinRectangleF());
        }
    }
    struct HCPathArc : IHCPathPart
    {
        /// <summary>
        /// X1 and Y1 hold the left and top of the arc's box, and X2 and Y2 its width and height, as
        /// AddArc passes them.
        /// </summary>
        double X1;
        double Y1;
        double X2;
        double Y2;
        double Start;
        double Sweep;
        public HCPathArc(double NewX1, double NewY1, double NewX2, double NewY2, double NewStart, double NewSweep)
        {
            X1 = NewX1;
            X2 = NewX2;
            Y1 = NewY1;
            Y2 = NewY2;
            Start = NewStart;
            Sweep = NewSweep;
        }

        public HCPathPartTypes Type
        {
            get { return HCPathPartTypes.Arc; }
        }

        public void AddToPath(GraphicsPath Path)
        {
            // A box with zero or negative width or height adds nothing to the path; Start and
            // Sweep are passed through as given.
            if (X2>0 && Y2 > 0)
            Path.AddArc((float)X1, (float)Y1, (float)X2, (float)Y2, (float)Start, (float)Sweep);
        }
    }
}
