/*
 * Holds pen settings (color, width, dash style, line join, miter limit and round caps) and builds
 * a System.Drawing pen from them on first use. The built pen is cached until Dispose.
 */
using hp=System.Drawing.Pen;
using da=System.Drawing.Drawing2D;
namespace PeldeLia {
	public class HCPen {
		HCColor MyColor;
		float MyWidth;
		LineJoin MyLineJoin;
		BorderTypes MyDashStyle;
		bool MyRound;
		hp MyPen;
		public HCPen(HCColor NewColor) {
			MyColor=NewColor;
			MyWidth=1;
		}
		public HCPen(HCColor NewColor,float NewWidth) {
			MyColor=NewColor;
			MyWidth=NewWidth;
		}
		public hp ToWinPen() {
			if(MyPen==null) {
				// A width of zero or less, or a None dash style, yields null; because nothing is
				// cached in that case, each call tries again. Settings changed after the pen is
				// built have no effect until Dispose clears the cache.
				if(Width>0&&DashStyle!=BorderTypes.None) {
					MyPen=new hp(Color.ToWinColor(),Width);
					switch(DashStyle) {
					case BorderTypes.Solid: MyPen.DashStyle=da.DashStyle.Solid; break;
					case BorderTypes.Dotted: MyPen.DashStyle=da.DashStyle.Dot; break;
					case BorderTypes.Dashed: MyPen.DashStyle=da.DashStyle.Dash; break;
					}
					MyPen.MiterLimit=MiterLimit;
					// The cast relies on LineJoin's values matching those of System.Drawing's
					// LineJoin.
					MyPen.LineJoin=(da.LineJoin)LineJoin;
					if(Round) {
						MyPen.StartCap=da.LineCap.Round;
						MyPen.EndCap=da.LineCap.Round;
					}
				}
			}
			return MyPen;
		}
		public void Dispose() {
			if(MyPen!=null) {
				MyPen.Dispose();
				MyPen=null;
			}
		}
		public HCColor Color {get {return MyColor;}}
		public float Width {get {return MyWidth;}}
		public bool Round {get {return MyRound;} set {MyRound=value;}}
		/// <summary>
		/// These are shared static instances; calling Dispose on one of them only drops its cached
		/// pen, which the next ToWinPen rebuilds.
		/// </summary>
		public static HCPen LightGray=new HCPen(HCColors.LightGray);
		public static HCPen Gray=new HCPen(HCColors.Gray);
		public static HCPen Black=new HCPen(HCColors.Black);
		public static HCPen White=new HCPen(HCColors.White);
		public static HCPen DarkerGray=new HCPen(new HCColor(80,80,80));
		float MyMiterLimit=10;
		public float MiterLimit {
			get {return MyMiterLimit;}
			set {MyMiterLimit=value;}
		}
		public LineJoin LineJoin {
			get {return MyLineJoin;}
			set {MyLineJoin=value;}
		}
		public BorderTypes DashStyle {
			get {return MyDashStyle;}
			set {MyDashStyle=value;}
		}
	}
}
