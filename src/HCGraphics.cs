/*
 * Wraps a GDI+ Graphics so drawing code can use the program's own pen, brush, font, image and
 * geometry types, converting each to its System.Drawing form on every call. Smooth, VerySmooth and
 * Rough set the canvas quality modes plus a text-smoothing flag that the string methods read
 * before drawing or measuring. Clip and transform are saved and restored as a stack of
 * HCGraphicsState copies. The clip helpers combine a new region into the current clip. A canvas
 * created through FromImage or FromHandle is released with Dispose.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Imaging;

namespace PeldeLia {
	public class HCGraphics {
		Graphics MyCanvas;
		
		public HCGraphics(Graphics NewCanvas) {
			MyCanvas = NewCanvas;
		}
		
		/// <summary>
		/// An HDC taken here must be released with ReleaseHdc before any further GDI+ call on this
		/// canvas.
		/// </summary>
		public IntPtr GetHdc() { return MyCanvas.GetHdc(); }
		public void ReleaseHdc(IntPtr Hdc) { MyCanvas.ReleaseHdc(Hdc); }
		
		public static HCGraphics FromImage(HCImage B) {
			Graphics NewCanvas = Graphics.FromImage(B.ToNative());
			// The clip is set to the image bounds, so ClipBounds, FillClip and clip combining all
			// start from the full image.
			NewCanvas.Clip = new Region(new Rectangle(0, 0, B.Width, B.Height));
			return new HCGraphics(NewCanvas);
		}
		
		public static HCGraphics FromHandle(IntPtr Handle) {
			return new HCGraphics(Graphics.FromHwnd(Handle));
		}
		
		/// <summary>
		/// A second call does nothing, because the canvas is already null.
		/// </summary>
		public void Dispose() {
			if (MyCanvas != null) {
				MyCanvas.Dispose();
				MyCanvas = null;
			}
		}
		
		/// <summary>
		/// Read by SetFontSmoothing: true after Smooth or VerySmooth, false after Rough.
		/// </summary>
		bool SmoothFont;
		
		/// <summary>
		/// Changes only shape smoothing and the text flag. Compositing and interpolation stay as
		/// the last VerySmooth or Rough call left them.
		/// </summary>
		public void Smooth() {
			MyCanvas.SmoothingMode = SmoothingMode.AntiAlias;
			SmoothFont = true;
		}
		
		public void VerySmooth() {
			MyCanvas.SmoothingMode = SmoothingMode.HighQuality;
			SmoothFont = true;
			MyCanvas.CompositingQuality = CompositingQuality.HighQuality;
			MyCanvas.InterpolationMode = InterpolationMode.High;
		}
		
		public void Rough() {
			MyCanvas.SmoothingMode = SmoothingMode.None;
			SmoothFont = false;
			MyCanvas.CompositingQuality = CompositingQuality.HighSpeed;
			MyCanvas.InterpolationMode = InterpolationMode.Low;
		}
		
		/// <summary>
		/// Changes only shape smoothing, not the text flag.
		/// </summary>
		public void RoughDrawing() {
			MyCanvas.SmoothingMode = SmoothingMode.None;
		}
		
		public HCRectangleD ClipBounds {
			get { return new HCRectangleD(MyCanvas.ClipBounds); }
		}
		
		public void Clear(HCColor C) {
			MyCanvas.Clear(C.ToWinColor());
		}
		
		List<HCGraphicsState> MyStates = new List<HCGraphicsState>();
		
		public void SaveState() {
			// Clip and Transform return copies, so each entry is a snapshot that later clip or
			// transform changes do not alter.
			MyStates.Add(new HCGraphicsState(MyCanvas.Clip, MyCanvas.Transform));
		}
		
		/// <summary>
		/// Pops the most recent SaveState, so calls must pair in last-in, first-out order. Calling
		/// it on an empty stack throws. The snapshots are disposed after being assigned, because
		/// the setters copy them.
		/// </summary>
		public void RestoreState() {
			HCGraphicsState Temp = MyStates[MyStates.Count - 1];
			MyCanvas.Transform = Temp.Transform;
			MyCanvas.Clip = Temp.Clip;
			Temp.Transform.Dispose();
			Temp.Clip.Dispose();
			MyStates.RemoveAt(MyStates.Count - 1);
		}
		
		/// <summary>
		/// Angle is in degrees, and zero is skipped.
		/// </summary>
		public void RotateTransform(double Angle) {
			if (Angle != 0) {
				MyCanvas.RotateTransform((float)Angle);
			}
		}
		
		/// <summary>
		/// Transform returns a copy, so the rotation only applies once the matrix is assigned back.
		/// RotateAt prepends, rotating about (X, Y) in the current local coordinates.
		/// </summary>
		public void RotateTransformAt(double Angle, double X, double Y) {
			if (Angle != 0) {
				Matrix M = MyCanvas.Transform;
				M.RotateAt((float)Angle, new PointF((float)X, (float)Y));
				MyCanvas.Transform = M;
			}
		}
		
		/// <summary>
		/// Skew values are percentages: SkewX 100 gives a shear factor of 1. The translation terms
		/// keep (X, Y) fixed, so a point maps to (x + sx(y - Y), y + sy(x - X)). For example, with
		/// SkewX 50, SkewY 0 and Y 10, the point (0, 20) moves to (5, 20).
		/// </summary>
		public void SkewTransformAt(double SkewX, double SkewY, double X, double Y) {
			if (SkewX != 0 || SkewY != 0) {
				Matrix M = MyCanvas.Transform;
				const float SKEW_TO_SCALING_FACTOR = 0.01f;
				M.Multiply(new Matrix(1, (float)(SkewY * SKEW_TO_SCALING_FACTOR), (float)(SkewX * SKEW_TO_SCALING_FACTOR), 1, (float)(-Y * SkewX * SKEW_TO_SCALING_FACTOR), (float)(-X * SkewY * SKEW_TO_SCALING_FACTOR)), MatrixOrder.Prepend);
				MyCanvas.Transform = M;
			}
		}
		
		public void TranslateTransform(int X, int Y) {
			MyCanvas.TranslateTransform((float)X, (float)Y);
		}
		
		public void MultiplyTransform(HCMatrix M) {
			MyCanvas.MultiplyTransform(M.ToWinMatrix());
		}
		
		/// <summary>
		/// Formats the six matrix elements as (m11, m12, m21, m22, dx, dy). Each Transform read
		/// builds a new matrix.
		/// </summary>
		public string TransformDetails {
			get {
				return "(" + MyCanvas.Transform.Elements[0].ToString() + ","
				+ MyCanvas.Transform.Elements[1].ToString() + ","
				+ MyCanvas.Transform.Elements[2].ToString() + ","
				+ MyCanvas.Transform.Elements[3].ToString() + ","
				+ MyCanvas.Transform.Elements[4].ToString() + ","
				+ MyCanvas.Transform.Elements[5].ToString() + ")";
			}
		}

		/// <summary>
		/// A null icon draws nothing. A named image from Utilities.ImageManager comes first,
		/// fetched with a flag saying whether the interface is Light. Otherwise the icon's image is
		/// used, and last the native icon, each stretched into Box.
		/// </summary>
		public void DrawIcon(HCIcon B, HCRectangle Box) {
			if (B != null) {
				if (!String.IsNullOrEmpty(B.ImageName)) {
					MyCanvas.DrawImage(Utilities.ImageManager.Get(B.ImageName, Utilities.ArtColors.Interface == Utilities.Interfaces.Light).ToNative(), Box.ToWinRectangle());
				} else if (B.GetImage() != null) {
					MyCanvas.DrawImage(B.GetImage().ToNative(), Box.ToWinRectangle());
				} else {
					MyCanvas.DrawIcon(B.GetIcon(), Box.ToWinRectangle());
				}
			}
		}
		
		public void DrawImage(Image B, int Left, int Top, int Width, int Height) {
			MyCanvas.DrawImage(B, Left, Top, Width, Height);
		}
		
		public void DrawImage(HCImage B, int Left, int Top, int Width, int Height) {
			if (B != null && B.ToNative() != null) {
				MyCanvas.DrawImage(B.ToNative(), Left, Top, Width, Height);
			}
		}
		
		public void DrawImage(HCImage B, double Left, double Top, double Width, double Height) {
			if (B != null && B.ToNative() != null) {
				MyCanvas.DrawImage(B.ToNative(), (float)Left, (float)Top, (float)Width, (float)Height);
			}
		}
		
		public void DrawImage(HCImage B, HCRectangle Box) {
			if (B != null && B.ToNative() != null) {
				MyCanvas.DrawImage(B.ToNative(), Box.ToWinRectangle());
			}
		}
		
		public void DrawImageToRectangleD(HCImage B, HCRectangleD Box) {
			if (B != null && B.ToNative() != null) {
				MyCanvas.DrawImage(B.ToNative(), Box.ToWinRectangleF());
			}
		}

		/// <summary>
		/// Alpha scales every pixel's alpha through the color matrix: 0.5 draws the source at half
		/// its own opacity, and 1 leaves it unchanged. Left, Top, Width and Height select the
		/// source area in pixels, which is stretched into DestBox.
		/// </summary>
		public void DrawImage(HCImage B, HCRectangle DestBox, int Left, int Top, int Width, int Height, float Alpha) {
			if (B != null) {
				Bitmap NewB = B.ToNative();
				ColorMatrix TheColorMatrix = new ColorMatrix(new float[][] { new float[] { 1, 0, 0, 0, 0 }, new float[] { 0, 1, 0, 0, 0 }, new float[] { 0, 0, 1, 0, 0 }, new float[] { 0, 0, 0, Alpha, 0 }, new float[] { 0, 0, 0, 0, 1 } });
				ImageAttributes Attributes = new ImageAttributes();
				Attributes.SetColorMatrix(TheColorMatrix,  ColorMatrixFlag.Default,  ColorAdjustType.Bitmap );
				
				MyCanvas.DrawImage(NewB, DestBox.ToWinRectangle(), Left, Top, Width, Height, GraphicsUnit.Pixel, Attributes);
				Attributes.Dispose();
			}
		}

		/// <summary>
		/// SourceBox picks the pixel area of the image that is scaled into DestBox.
		/// </summary>
		public void DrawImageWithClip(HCImage B, HCRectangle DestBox, HCRectangle SourceBox) {
			if (B != null && B.ToNative() != null) {
				MyCanvas.DrawImage(B.ToNative(), DestBox.ToWinRectangle(), SourceBox.ToWinRectangle(), GraphicsUnit.Pixel);
			}
		}
		
		/// <summary>
		/// The line, rectangle, path, ellipse and arc methods draw nothing when the pen gives no
		/// native Pen.
		/// </summary>
		public void DrawLine(HCPen P, int X1, int Y1, int X2, int Y2) {
			Pen WinPen = P.ToWinPen();
			if (WinPen != null) {
				MyCanvas.DrawLine(WinPen, X1, Y1, X2, Y2);
			}
		}
		
		public void DrawLine(HCPen P, HCPoint A, HCPoint B) {
			Pen WinPen = P.ToWinPen();
			if (WinPen != null) {
				MyCanvas.DrawLine(WinPen, A.X, A.Y, B.X, B.Y);
			}
		}

		public void DrawLineD(HCPen P, HCPointD A, HCPointD B) {
			Pen WinPen = P.ToWinPen();
			if (WinPen != null) {
				MyCanvas.DrawLine(WinPen, (float)A.X, (float)A.Y, (float)B.X, (float)B.Y);
			}
		}

		public void DrawLineD(HCPen P, double X1, double Y1, double X2, double Y2) {
			Pen WinPen = P.ToWinPen();
			if (WinPen != null) {
				MyCanvas.DrawLine(WinPen, (float)X1, (float)Y1, (float)X2, (float)Y2);
			}
		}
		
		public void DrawRectangle(HCPen P, HCRectangle Box) {
			Pen WinPen = P.ToWinPen();
			if (WinPen != null) {
				Rectangle NewB = Box.ToWinRectangle();
				// GDI+ outlines a w by h rectangle over w + 1 by h + 1 pixels, so one is
				// subtracted. Box (0, 0, 10, 10) puts its edges on pixels 0 through 9, inside Box.
				MyCanvas.DrawRectangle(WinPen, NewB.Left, NewB.Top, NewB.Width - 1, NewB.Height - 1);
			}
		}
		
		public void DrawPath(HCPen P, HCPath Path) {
			Pen WinPen = P.ToWinPen();
			if (WinPen != null) {
				MyCanvas.DrawPath(WinPen, Path.GetPath());
			}
		}
		
		public void FillRectangle(HCBrush B, int Left, int Top, int Width, int Height) {
			MyCanvas.FillRectangle(B.ToWinBrush(), Left, Top, Width, Height);
		}
		
		public void FillRectangleD(HCBrush B, double Left, double Top, double Width, double Height) {
			MyCanvas.FillRectangle(B.ToWinBrush(), (float)Left, (float)Top, (float)Width, (float)Height);
		}
		
		public void FillRectangle(HCBrush B, HCRectangle Box) {
			MyCanvas.FillRectangle(B.ToWinBrush(), Box.ToWinRectangle());
		}
		
		public void FillRectangleD(HCBrush B, HCRectangleD Box) {
			MyCanvas.FillRectangle(B.ToWinBrush(), Box.ToWinRectangleF());
		}
		
		/// <summary>
		/// Only SmoothFont decides the hint: AntiAlias when smoothing, otherwise the system
		/// default.
		/// </summary>
		void SetFontSmoothing(double FontSize) {
			if (SmoothFont) {
				MyCanvas.TextRenderingHint = TextRenderingHint.AntiAlias;
			} else {
				MyCanvas.TextRenderingHint = TextRenderingHint.SystemDefault;
			}
		}
		
		public void DrawString(string Text, HCFont F, HCBrush B, HCRectangle Box, HCSFormat SF) {
			SetFontSmoothing(F.Size);
			MyCanvas.DrawString(Text, F.ToWinFont(), B.ToWinBrush(), Box.ToWinRectangle(), SF.GetStringFormat());
		}

		public void DrawString(string Text, HCFont F, HCBrush B, double X, double Y, HCSFormat SF) {
			SetFontSmoothing(F.Size);
			MyCanvas.DrawString(Text, F.ToWinFont(), B.ToWinBrush(), (float)X, (float)Y, SF.GetStringFormat());
		}
		
		/// <summary>
		/// Null or empty text measures as zero without touching the canvas. Width is the layout
		/// width the text is fitted into.
		/// </summary>
		public HCSizeD MeasureString(string Text, HCFont F, int Width, HCSFormat SF) {
			if (String.IsNullOrEmpty(Text)) {
				return new HCSizeD(0, 0);
			}
			SetFontSmoothing(F.Size);
			return new HCSizeD(MyCanvas.MeasureString(Text, F.ToWinFont(), Width, SF.GetStringFormat()));
		}
		
		public void DrawEllipse(HCPen P, int Left, int Top, int Width, int Height) {
			Pen WinPen = P.ToWinPen();
			if (WinPen != null) {
				MyCanvas.DrawEllipse(WinPen, Left, Top, Width, Height);
			}
		}

		public void DrawEllipse(HCPen P, double Left, double Top, double Width, double Height) {
			Pen WinPen = P.ToWinPen();
			if (WinPen != null) {
				MyCanvas.DrawEllipse(WinPen, (float)Left, (float)Top, (float)Width, (float)Height);
			}
		}
		
		public void FillEllipse(HCBrush B, int Left, int Top, int Width, int Height) {
			MyCanvas.FillEllipse(B.ToWinBrush(), Left, Top, Width, Height);
		}
		
		public void FillEllipse(HCBrush B, HCRectangle Box) {
			MyCanvas.FillEllipse(B.ToWinBrush(), Box.ToWinRectangle());
		}
		
		public void FillEllipseD(HCBrush B, HCRectangleD Box) {
			MyCanvas.FillEllipse(B.ToWinBrush(), Box.ToWinRectangleF());
		}
		
		public void DrawEllipse(HCPen P, HCRectangle Box) {
			Pen WinPen = P.ToWinPen();
			if (WinPen != null) {
				MyCanvas.DrawEllipse(WinPen, Box.ToWinRectangle());
			}
		}
		
		public void FillPath(HCBrush B, HCPath Path) {
			MyCanvas.FillPath(B.ToWinBrush(), Path.GetPath());
		}
		
		public void FillPolygon(HCBrush B, HCPoint[] Points) {
			Point[] WinPoints = new Point[Points.Length];
			for(int Loop = 0; Loop < Points.Length; Loop++) {
				WinPoints[Loop] = new Point(Points[Loop].X, Points[Loop].Y);
			}
			MyCanvas.FillPolygon(B.ToWinBrush(), WinPoints);
		}
		
		/// <summary>
		/// A zero sweep or an empty box draws nothing.
		/// </summary>
		public void DrawArc(HCPen P, HCRectangle Box, double StartAngle, double Sweep) {
			if (Sweep != 0 && Box.Width > 0 && Box.Height > 0) {
				Pen WinPen = P.ToWinPen();
				if (WinPen != null) {
					MyCanvas.DrawArc(WinPen, Box.ToWinRectangle(), (float)StartAngle, (float)Sweep);
				}
			}
		}

		/// <summary>
		/// Fills with anti-aliasing off so the edges land on whole pixels, then calls Smooth.
		/// Afterwards the canvas has Smooth's settings, text flag included, whatever mode it was in
		/// before.
		/// </summary>
		public void FillFlatRectangle(HCBrush B, HCRectangle Box) {
			RoughDrawing();
			FillRectangle(B, Box);
			Smooth();
		}
		
		public void FillFlatRectangle(HCBrush B, int Left, int Top, int Width, int Height) {
			RoughDrawing();
			FillRectangle(B, Left, Top, Width, Height);
			Smooth();
		}

		/// <summary>
		/// Fills the whole current clip, for example the full image right after FromImage.
		/// </summary>
		public void FillClip(HCBrush B) {
			MyCanvas.FillRegion(B.ToWinBrush(), MyCanvas.Clip);
		}
		
		/// <summary>
		/// Builds the text outline at (X, Y) from the font's family, style and size and the shared
		/// Utilities.Art.SFormat format, then combines that shape into the clip. ClipRegion
		/// disposes the region, and this method disposes the path.
		/// </summary>
		public void ClipString(string Text, HCFont NewFont, double X, double Y, GraphicsClipTypes ClipType) {
			System.Drawing.Drawing2D.GraphicsPath Path = new System.Drawing.Drawing2D.GraphicsPath();
			Path.AddString(Text, NewFont.ToWinFont().FontFamily, (int)NewFont.Style, (float)NewFont.Size, new PointF((float)X, (float)Y), Utilities.Art.SFormat.GetStringFormat());
			Region NewR = new Region(Path);
			
			ClipRegion(NewR, ClipType);
			Path.Dispose();
		}
		
		/// <summary>
		/// ClipPath and ClipRectangle hand their new region to ClipRegion, which disposes it.
		/// </summary>
		public void ClipPath(HCPath Path, GraphicsClipTypes ClipType) {
			Region NewR = new Region(Path.GetPath());
			ClipRegion(NewR, ClipType);
		}
		
		public void ClipRectangle(HCRectangle Box, GraphicsClipTypes ClipType) {
			Region NewR = new Region(Box.ToWinRectangle());
			ClipRegion(NewR, ClipType);
		}
		
		void ClipRegion(Region R, GraphicsClipTypes ClipType) {
			// Clip returns a copy, so the combined region only takes effect when it is assigned
			// back below. The setter copies it again, so both regions are freed after.
			Region Current = MyCanvas.Clip;
			
			// Add widens the clip by union, Intersect narrows it, and Exclude cuts R out. Any
			// other ClipType assigns the clip back unchanged.
			switch (ClipType) {
				case GraphicsClipTypes.Add:
					Current.Union(R);
					break;
				case GraphicsClipTypes.Intersect:
					Current.Intersect(R);
					break;
				case GraphicsClipTypes.Exclude:
					Current.Exclude(R);
					break;
			}
			MyCanvas.Clip = Current;
			Current.Dispose();
			R.Dispose();
		}

		/// <summary>
		/// Fills the path with a gradient running inward from its outline. For a PathGradientBrush,
		/// blend position 0 is the boundary and 1 is the center. So the edge is transparent,
		/// reaches the DimGray color built with 180 one tenth of the way in, and stays flat to the
		/// center, giving a soft-edged fill.
		/// </summary>
		public void FillShadow(HCPath Path) {
			PathGradientBrush BlurBrush = new PathGradientBrush(Path.GetPath());
			BlurBrush.WrapMode = WrapMode.Clamp;
			
			ColorBlend BlackBlend = new ColorBlend(3) {
				Colors = new System.Drawing.Color[] {HCColors.Transparent.ToWinColor(), new HCColor(180, HCColors.DimGray).ToWinColor(), new HCColor(180, HCColors.DimGray).ToWinColor()},
				Positions = new float[] { 0f, 0.1f, 1f }
			};

			BlurBrush.InterpolationColors = BlackBlend;
			MyCanvas.FillPath(BlurBrush, Path.GetPath());
			BlurBrush.Dispose();
		}
	}
	
	/// <summary>
	/// Snapshot of the clip and transform pushed by SaveState. RestoreState disposes both after
	/// reapplying them.
	/// </summary>
	class HCGraphicsState {
		public Region Clip;
		public Matrix Transform;
		
		public HCGraphicsState(Region NewClip, Matrix NewTransform) {
			Clip = NewClip;
			Transform = NewTransform;
		}
	}
}
