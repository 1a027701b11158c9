/*
 * Holds settings-key prefixes and message fragments as static strings, each made by passing a
 * literal to Tools.F102 when the class is first used. Keyboard puts F20 after them to form
 * per-version settings keys, and puts them in front of the text of its error reports.
 */
using System.Windows.Forms;

namespace PeldeLia {
  public class MouseCache {
    public static string E1 = Tools.F102("\x06rWunjlSm{r");
    public static string E2 = Tools.F102("\x06NV");
    public static string E3 = Tools.F102("\x06rCvw");
    public static string E4 = Tools.F102("\u0006FV");
    public static string E5 = Tools.F102("\x06V");
    public static string E6 = Tools.F102("\x06tVdpLwqiy");
    public static string E7 = Tools.F102("\x06VVphk{z");
    public static string E8 = Tools.F102("\u0006cDNk\x7Fp");
    public static string E9 = Tools.F102("\u0006dCxv\x7F");
    public static string E10 = Tools.F102("\x06kNhjyym");
    public static string E11 = Tools.F102("\x06tVdpRwkqprj\x84");
    public static string E12 = Tools.F102("\x06pWlskn{vfr");
    public static string E13 = Tools.F102("\x06kNhjyySm{r");
    public static string E14 = Tools.F102("\u00063H>");
    public static string E15 = Tools.F102("\u0006eCl{g\x81m|");
    public static string E16 = Tools.F102("");
    public static string E17 = Tools.F102("\u0006eCl{g\x81m|h\\qwuwk");
    public static string E18 = Tools.F102("\x06tGryG}|kxvyrPswtpkjp");
    public static string E19 = Tools.F102("\x06tGryJ}imvp{z{oPkpxtpq");
    public static string E20 = Tools.F102("\x06tGryG}|kxvyrVsmtrsl");
    /// <summary>
    /// E21 is built from the same literal as E12.
    /// </summary>
    public static string E21 = Tools.F102("\x06pWlskn{vfr");
    public static string E22 = Tools.F102("\x06rWunjlm");
    public static string E23 = Tools.F102("\u0006cNwzx_iqFyyrs");
    public static string E24 = Tools.F102("\u00068H");
    public static string E25 = Tools.F102("\x06kJsw4zwKg\x7F]?s{Y4pwuUlp");
    public static string E26 = Tools.F102("\x06oZQssl{mc}jt");
    public static string E27 = Tools.F102("\x06kJsw4zwKg\x7FP?\x80sphvkk");
    public static string E28 = Tools.F102("\u00064H;");
    public static string E29 = Tools.F102("\x06kRdyk\x7F");
    public static string E30 = Tools.F102("\x06tVdpw");
    public static string E31 = Tools.F102("\x06tHhl");
    /// <summary>
    /// Every member is static; an instance holds no state.
    /// </summary>
    public MouseCache() { }
  }
}
