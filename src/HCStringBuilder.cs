/*
 * Wraps System.Text.StringBuilder; Append(object) ignores null and otherwise appends ToString().
 */
using Sb=System.Text.StringBuilder;
namespace PeldeLia {
	public class HCStringBuilder {
		Sb MyBody=new Sb();
		public void Append(string value) {MyBody.Append(value);}
		public void Append(char value) {MyBody.Append(value);}
		public void Append(object value) {
			if(value!=null) MyBody.Append(value.ToString());
		}
		public int Length {
			get {return MyBody.Length;}
			// Setting a shorter length truncates; a longer one pads with '\0' characters.
			set {MyBody.Length=value;}
		}
		public char this[int Index] {
			get {return MyBody[Index];}
			set {MyBody[Index]=value;}
		}
		public override string ToString() {
			return MyBody.ToString();
		}
	}
}
