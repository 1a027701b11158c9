/*
 * Shared palette: six base hues given as RGB triples, shade variants derived from them through
 * Art.Adjust, and ready-made HCBrush and HCPen objects for most of them. All members are static
 * fields, so one set of objects serves the whole program, and GUIDetails and its dark subclass
 * read several of them. The fields are initialized in the order they are written, and the derived
 * fields depend on that order.
 */
using PeldeLia;

namespace PeldeLia.Utilities {
    public class IconColors {
        public static HCColor Purple = new HCColor(156, 49, 211);
        public static HCColor Green = new HCColor(160, 210, 50);
        public static HCColor Blue = new HCColor(46, 127, 210);
        public static HCColor Red = new HCColor(210, 61, 46);
        public static HCColor Orange = new HCColor(210, 139, 46);
        public static HCColor Yellow = new HCColor(210, 200, 46);

        /// <summary>
        /// Light variants pass 40 to Art.Adjust and LightishBlue passes 20. Each reads a base hue
        /// declared above it. C# runs static field initializers in declaration order, so moving one
        /// of these above its base hue would make it read that field's default value instead.
        /// </summary>
        public static HCColor LightPurple = Art.Adjust(Purple, 40);
        public static HCColor LightGreen = Art.Adjust(Green, 40);
        public static HCColor LightBlue = Art.Adjust(Blue, 40);
        public static HCColor LightRed = Art.Adjust(Red, 40);
        public static HCColor LightOrange = Art.Adjust(Orange, 40);
        public static HCColor LightYellow = Art.Adjust(Yellow, 40);
        public static HCColor LightishBlue = Art.Adjust(Blue, 20);

        /// <summary>
        /// Dark variants pass -40 to Art.Adjust.
        /// </summary>
        public static HCColor DarkPurple = Art.Adjust(Purple, -40);
        public static HCColor DarkGreen = Art.Adjust(Green, -40);
        public static HCColor DarkBlue = Art.Adjust(Blue, -40);
        public static HCColor DarkRed = Art.Adjust(Red, -40);
        public static HCColor DarkOrange = Art.Adjust(Orange, -40);
        public static HCColor DarkYellow = Art.Adjust(Yellow, -40);

        /// <summary>
        /// Very dark variants pass -80, except orange and yellow, which pass -120.
        /// </summary>
        public static HCColor VeryDarkPurple = Art.Adjust(Purple, -80);
        public static HCColor VeryDarkGreen = Art.Adjust(Green, -80);
        public static HCColor VeryDarkBlue = Art.Adjust(Blue, -80);
        public static HCColor VeryDarkRed = Art.Adjust(Red, -80);
        public static HCColor VeryDarkOrange = Art.Adjust(Orange, -120);
        public static HCColor VeryDarkYellow = Art.Adjust(Yellow, -120);

        /// <summary>
        /// Brushes and pens are built from the color fields as they stand when these initializers
        /// run. Assigning a new object to a color field later does not rebuild them.
        /// </summary>
        public static HCBrush PurpleBrush = new HCBrush(Purple);
        public static HCBrush GreenBrush = new HCBrush(Green);
        public static HCBrush BlueBrush = new HCBrush(Blue);
        public static HCBrush RedBrush = new HCBrush(Red);
        public static HCBrush OrangeBrush = new HCBrush(Orange);
        public static HCBrush YellowBrush = new HCBrush(Yellow);

        public static HCPen PurplePen = new HCPen(Purple);
        public static HCPen GreenPen = new HCPen(Green);
        public static HCPen BluePen = new HCPen(Blue);
        public static HCPen RedPen = new HCPen(Red);
        public static HCPen OrangePen = new HCPen(Orange);
        public static HCPen YellowPen = new HCPen(Yellow);

        public static HCBrush DarkPurpleBrush = new HCBrush(DarkPurple);
        public static HCBrush DarkGreenBrush = new HCBrush(DarkGreen);
        public static HCBrush DarkBlueBrush = new HCBrush(DarkBlue);
        public static HCBrush DarkRedBrush = new HCBrush(DarkRed);
        public static HCBrush DarkOrangeBrush = new HCBrush(DarkOrange);
        public static HCBrush DarkYellowBrush = new HCBrush(DarkYellow);

        /// <summary>
        /// Very dark brushes exist for all six hues, but there are no very dark pens, and
        /// LightishBlue has only a brush.
        /// </summary>
        public static HCBrush VeryDarkPurpleBrush = new HCBrush(VeryDarkPurple);
        public static HCBrush VeryDarkGreenBrush = new HCBrush(VeryDarkGreen);
        public static HCBrush VeryDarkBlueBrush = new HCBrush(VeryDarkBlue);
        public static HCBrush VeryDarkRedBrush = new HCBrush(VeryDarkRed);
        public static HCBrush VeryDarkOrangeBrush = new HCBrush(VeryDarkOrange);
        public static HCBrush VeryDarkYellowBrush = new HCBrush(VeryDarkYellow);

        public static HCPen DarkPurplePen = new HCPen(DarkPurple);
        public static HCPen DarkGreenPen = new HCPen(DarkGreen);
        public static HCPen DarkBluePen = new HCPen(DarkBlue);
        public static HCPen DarkRedPen = new HCPen(DarkRed);
        public static HCPen DarkOrangePen = new HCPen(DarkOrange);
        public static HCPen DarkYellowPen = new HCPen(DarkYellow);

        public static HCBrush LightPurpleBrush = new HCBrush(LightPurple);
        public static HCBrush LightGreenBrush = new HCBrush(LightGreen);
        public static HCBrush LightBlueBrush = new HCBrush(LightBlue);
        public static HCBrush LightRedBrush = new HCBrush(LightRed);
        public static HCBrush LightOrangeBrush = new HCBrush(LightOrange);
        public static HCBrush LightYellowBrush = new HCBrush(LightYellow);

        public static HCPen LightPurplePen = new HCPen(LightPurple);
        public static HCPen LightGreenPen = new HCPen(LightGreen);
        public static HCPen LightBluePen = new HCPen(LightBlue);
        public static HCPen LightRedPen = new HCPen(LightRed);
        public static HCPen LightOrangePen = new HCPen(LightOrange);
        public static HCPen LightYellowPen = new HCPen(LightYellow);

        public static HCBrush LightishBlueBrush = new HCBrush(LightishBlue);
    }
}
