/*
 * A control that hosts one child control inside a framed panel with a drop shadow and passes focus
 * on to that child. The margins set aside 3 pixels on the left and top and 12 on the right and
 * bottom, where the shadow is drawn. OnResize fits the child inside the margins with 2 more pixels
 * on each side, and clicks in the margins close all pop-ups through the host.
 */
using PeldeLia.Utilities;

namespace PeldeLia
{
    public class HCPopup : HCControl
    {
        public const int MarginLeft=3;
        public const int MarginTop=3;
        public const int MarginRight=12;
        public const int MarginBottom=12;
        public const int Padding=2;

        HCControl MyControl;

        public HCPopup() 
        {
        }
        public override bool InPopup
        {
            get
            {
                return true;
            }
        }
        public override void Focus()
        {
            if (MyControl != null)
                MyControl.Focus();
        }
        public virtual int PreferredWidth { get { return 200+Art.InterfaceSize*4; } }
        public virtual int PreferredHeight { get { return 220; } }
        
        public HCControl Control
        {
            get { return MyControl; }
            set
            {
                // The old child leaves Controls before the new one is added; null leaves the popup
                // empty.
                if (MyControl != null)
                    Controls.Remove(MyControl);
                MyControl = value;
                if (MyControl != null)
                    Controls.Add(MyControl);

            }
        }
        public override void OnMouseDown(HCMouseEvent e)
        {
            // A click inside the margin band, including the shadow area, hides all pop-ups instead
            // of focusing.
            if (e.X<=MarginLeft || e.Y<=MarginTop || e.X>=Width-MarginRight || e.Y>=Height-MarginBottom)
            {
                Controls.Host.HidePopups();
                return;
            }
            Focus();
        }
        protected override void OnResize()
        {
            if (MyControl != null)
            {
                // Example: a 200 x 220 popup gives the child (5, 5, 181, 201).
                MyControl.Bounds = new HCRectangle(MarginLeft + 2, MarginTop + 2, Width - MarginLeft - MarginRight - 2 - 2, Height - MarginTop - MarginBottom - 2 - 2);
            }
        }
        public override void OnRender(HCEvent e)
        {
            // The same panel rectangle the margin constants describe, with the values written out.
            HCRectangle p = new HCRectangle(3,3,Width-3-12, Height-3-12);
            HCRectangle b = new HCRectangle(0, 0, Width, Height);
            float mp = 3 / (float)System.Math.Min(p.Width, p.Height);

            HCPath shadow = new HCPath();
            shadow.AddRectangle(p);
            // The clip excludes the panel, so the shadow fill shows only in the margin band;
            // RestoreState lifts the clip before the panel and children are drawn.
            e.Graphics.SaveState();
            e.Graphics.ClipPath(shadow, GraphicsClipTypes.Exclude);
            // The shadow fades from translucent black to transparent; the radius argument is
            // scaled by mp, which is 3 divided by the panel's smaller side.
            Art.FillRoundRectangle(e.Graphics, new HCColor(120, 0, 0, 0), new HCColor(0, 0, 0, 0), b, 3*mp);
            e.Graphics.Smooth();
            e.Graphics.RestoreState();

            e.Graphics.FillFlatRectangle(ArtColors.InfoBrush, p);

            // Children render after the panel fill, so they appear on top of it.
            base.OnRender(e);
        }
    }
}
