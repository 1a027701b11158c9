/*
 * Tests for the drawing helpers: ArtSymbols glyphs stay inside their box and ink enough of it, a
 * path's bounds grow with parts added after it was measured, text measuring keeps blank lines and
 * a duplicated font's line height, ImageManager hands an unknown name a cached transparent
 * placeholder and a named icon, and a base form accepts every cursor value. Ink checks and
 * rasterises each glyph for EachSymbolFillsItsBox. The form test runs its window on its own STA
 * thread and reports any exception back to the test thread.
 */
using System;
using System.Threading;
using PeldeLia;
using PeldeLia.Utilities;
using Xunit;

public class ArtTests
{
    // Checks the glyph's outline lies in Box and returns how many pixels its fill inks.
    static int Ink(Symbols Symbol, HCRectangleD Box, HCPath Path)
    {
        HCRectangleD Bounds = Path.GetBounds();
        // An empty path, such as the one for None, has no bounds worth checking, so only its pixel
        // count is tested.
        if (Bounds.Width > 0)
            Assert.True(Bounds.Left >= Box.Left - 0.01 && Bounds.Top >= Box.Top - 0.01 && Bounds.Right <= Box.Right + 0.01 && Bounds.Bottom <= Box.Bottom + 0.01, Symbol + " leaves its box");
        using (var Image = new HCImage(60, 60))
        {
            var Canvas = HCGraphics.FromImage(Image);
            Canvas.FillPath(HCBrush.Black, Path);
            Canvas.Dispose();
            int Count = 0;
            // Any pixel with alpha above zero counts, so anti-aliased edge pixels add to the
            // total.
            for (int X = 0; X < 60; X++)
                for (int Y = 0; Y < 60; Y++)
                    if (Image.GetColor(X, Y).A > 0)
                        Count++;
            return Count;
        }
    }

    [Fact]
    public void EachSymbolFillsItsBox()
    {
        // Fractional offsets check that centring holds off the pixel grid.
        var Square = new HCRectangleD(10.5, 12.25, 32, 32);
        var Wide = new HCRectangle(5, 20, 48, 20);
        foreach (Symbols Symbol in Enum.GetValues(typeof(Symbols)))
        {
            int InSquare = Ink(Symbol, Square, ArtSymbols.Get(Symbol, Square));
            // The wide box goes through the integer overload; its glyph is fitted into a centred
            // 20 by 20 square, so it needs more than 40 inked pixels, against more than 102 in the
            // 32 by 32 square.
            int InWide = Ink(Symbol, Wide.ToRectangleD(), ArtSymbols.Get(Symbol, Wide));
            if (Symbol == Symbols.None)
                Assert.True(InSquare == 0 && InWide == 0, "None draws");
            else
                // At least a tenth of the square the glyph is fitted into.
                Assert.True(InSquare > 32 * 32 / 10 && InWide > 20 * 20 / 10, Symbol + " is empty");
        }
    }

    [Fact]
    public void PathTakesPartsAddedAfterItWasMeasured()
    {
        var Path = new HCPath();
        Path.AddRectangle(0, 0, 10, 10);
        Assert.Equal(10, Path.GetBounds().Width, 3);
        Path.AddRectangle(20, 0, 10, 10);
        Assert.Equal(30, Path.GetBounds().Width, 3);
    }

    [Fact]
    public void RenderedTextKeepsBlankLinesAndACopiedFontsLineHeight()
    {
        using (var Image = new HCImage(10, 10))
        {
            var Canvas = HCGraphics.FromImage(Image);
            HCFont Font = Art.GetFont(12).Duplicate();
            Font.LineHeight = 2;
            double Two = Art.MeasureRenderText(Canvas, "a\nb", Font, 500).Height;
            // The empty middle line must add more than 12 to the height rather than being dropped.
            Assert.True(Art.MeasureRenderText(Canvas, "a\n\nb", Font, 500).Height > Two + 12);
            Assert.Equal(Two, Art.MeasureRenderText(Canvas, "a\nb", Font.Duplicate(), 500).Height, 3);
            Canvas.Dispose();
        }
    }

    [Fact]
    public void UnknownImageIsABlankPlaceholder()
    {
        Assert.False(ImageManager.Contains("NoSuchImage"));
        HCImage Blank = ImageManager.Get("NoSuchImage", true);
        Assert.True(Blank.Width > 0 && Blank.GetColor(0, 0).A == 0);
        // The second request hits the cache and returns the same object.
        Assert.Same(Blank, ImageManager.Get("NoSuchImage", true));
        HCIcon Icon = ImageManager.GetIconFromImage("NoSuchImage");
        Assert.Equal("NoSuchImage", Icon.ImageName);
        Assert.NotNull(Icon.GetIcon());
    }

    [Fact]
    public void FormTakesEveryCursor()
    {
        Exception Failure = null;
        // A host's windows live on an STA thread.
        var Ui = new Thread(() =>
        {
            try
            {
                using (var Form = new HCBaseForm(true, true))
                {
                    Form.CreateControl();
                    foreach (HCCursor Cursor in Enum.GetValues(typeof(HCCursor)))
                    {
                        Form.Cursor = Cursor;
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
            }
            catch (Exception E)
            {
                // An exception on this thread would not fail the test by itself, so it is kept and
                // asserted on the test thread.
                Failure = E;
            }
        });
        Ui.SetApartmentState(ApartmentState.STA);
        Ui.Start();
        Ui.Join();
        Assert.True(Failure == null, "" + Failure);
    }
}
