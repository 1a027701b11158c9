/*
 * Describes a text layout as an alignment type and a wrap setting, and builds a GDI+ StringFormat
 * from them on the first request. That StringFormat is cached and the same object is returned on
 * every later call, so the settings are fixed by the constructor. The format starts from a copy of
 * StringFormat.GenericTypographic, so changes to the cached object leave the shared generic format
 * untouched.
 */
using System;
using System.Drawing;
using System.Drawing.Text;

namespace PeldeLia
{
    public class HCSFormat
    {
        bool MyNoWrap;
        RenderSFormatTypes MyType;
        StringFormat MySF;

        public HCSFormat(RenderSFormatTypes NewType, bool AllowWrap)
        {
            MyType = NewType;
            MyNoWrap = !AllowWrap;
        }

        public RenderSFormatTypes Type
        {
            get { return MyType; }
        }

        public bool NoWrap
        {
            get { return MyNoWrap; }
        }

        public StringFormat GetStringFormat()
        {
            if (MySF == null)
            {
                MySF = new StringFormat(StringFormat.GenericTypographic);
                if (MyNoWrap)
                {
                    // Both branches measure trailing spaces and disable clipping; only the
                    // wrapping branch also trims at word boundaries.
                    MySF.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
                }
                else
                {
                    MySF.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
                    MySF.Trimming = StringTrimming.Word;
                }
                // Types other than Center and Far keep the alignment copied from
                // GenericTypographic.
                switch (MyType)
                {
                    case RenderSFormatTypes.Center:
                        {
                            MySF.Alignment = StringAlignment.Center;
                            break;
                        }
                    case RenderSFormatTypes.Far:
                        {
                            MySF.Alignment = StringAlignment.Far;
                            break;
                        }
                }
            }
            return MySF;
        }
    }
}
