/*
 * Models a keyboard shortcut as an ordered array of Keys, built from Keys values, from
 * comma-separated text such as "ctrl,shift,s", or from one combined Keys value through Parse. Both
 * constructors rewrite the array so that on a Mac the first Control becomes LWin, and the Keys
 * constructor also turns Shift into ShiftKey. The named tests and the static shortcuts are written
 * against that rewritten form. Equality compares the arrays element by element in order.
 * GetHashCode hands out numbers from one static table shared by all instances.
 */
#region " Imports "
using System;
using System.Collections.Generic;
using System.Windows.Forms;
#endregion
namespace PeldeLia.Menus
{
    public struct ShortcutKey
    {
        /// <summary>
        /// Null for a shortcut made from null or empty text, and for default(ShortcutKey). IsEmpty,
        /// Contains(string), Equals and Duplicate allow for that, while the single-key tests,
        /// GetHashCode and ToString read Length directly.
        /// </summary>
        private Keys[] MyKeys;

        /// <summary>
        /// Works on the array it is given, so an existing array passed in is rewritten in place.
        /// Only the first Control is swapped on a Mac, e.g. (Control, Alt, Right) becomes (LWin,
        /// Alt, Right).
        /// </summary>
        public ShortcutKey(params Keys[] NewKeys)
        {
            MyKeys = NewKeys;
            if (Tools.IsRunningOnMac && MyKeys != null)
            {
                for (int X = 0; X < MyKeys.Length; X++)
                {
                    if (MyKeys[X] == Keys.Control)
                    {
                        MyKeys[X] = Keys.LWin;
                        break;
                    }
                }
            }
            // Shift is normalised to ShiftKey here so that IsShiftTab and the other Shift tests,
            // which look only for ShiftKey, match shortcuts built from Keys.Shift. The string
            // constructor gives ShiftKey for "shift" itself.
            if (MyKeys != null)
            {
                for (int X = 0; X < MyKeys.Length; X++)
                {
                    if (MyKeys[X] == Keys.Shift)
                    {
                        MyKeys[X] = Keys.ShiftKey;
                        break;
                    }
                }
            }
        }

        #region Duplicate
        /// <summary>
        /// Key is passed as the params array itself, so the duplicate holds the same array and runs
        /// the rewrites over it again. The two stay linked until Remove, RemoveModifiers or the Key
        /// setter gives one of them a new array.
        /// </summary>
        public ShortcutKey Duplicate()
        {
            return new ShortcutKey(Key);
        }
        #endregion

        /// <summary>
        /// Text is lower-cased and split on commas with no trimming, so "Ctrl,Shift,S" gives
        /// (Control, ShiftKey, S) but "ctrl, s" leaves " s" unknown. Single letters a to z, f1 to
        /// f12, home and end are parsed by enum name; the other tokens come from the switch.
        /// </summary>
        public ShortcutKey(string NewKey)
        {
            if (!string.IsNullOrEmpty(NewKey))
            {
                NewKey = Tools.StringToLower(NewKey);
                string[] K = NewKey.Split(',');
                MyKeys = new Keys[K.Length];
                for (int X = 0; X < K.Length; X++)
                {
                    if (K[X].Length == 1 && K[X][0] >= 'a' && K[X][0] <= 'z')
                    {
                        MyKeys[X] = (Keys)Enum.Parse(typeof(Keys), K[X], true);
                    }
                    else
                    {
                        switch (K[X])
                        {
                            case "f1": case "f2": case "f3": case "f4": case "f5": case "f6": case "f7": case "f8": case "f9": case "f10": case "f11": case "f12": case "home": case "end":
                                MyKeys[X] = (Keys)Enum.Parse(typeof(Keys), K[X], true);
                                break;
                            case "ctrl":
                                MyKeys[X] = Keys.Control;
                                break;
                            case "shift":
                                MyKeys[X] = Keys.ShiftKey;
                                break;
                            case "alt":
                                MyKeys[X] = Keys.Alt;
                                break;
                            case "win": MyKeys[X] = Keys.LWin; break;
                            case "del": MyKeys[X] = Keys.Delete; break;
                            case "?": MyKeys[X] = Keys.OemQuestion; break;
                            case "+": MyKeys[X] = Keys.Oemplus; break;
                            case "-": MyKeys[X] = Keys.OemMinus; break;
                            case "←": MyKeys[X] = Keys.Left; break;
                            case "→": MyKeys[X] = Keys.Right; break;
                            case "↑": MyKeys[X] = Keys.Up; break;
                            case "↓": MyKeys[X] = Keys.Down; break;
                            case "<": MyKeys[X] = Keys.Oemcomma; break;
                            case ">": MyKeys[X] = Keys.OemPeriod; break;
                            case ":": MyKeys[X] = Keys.Add; break;
                            // An unknown token, including any digit, is logged and its slot keeps
                            // the default 0, Keys.None, so the array length still equals the token
                            // count.
                            default:
                                Tools.WriteLine("Unknown Key: " + K[X]);
                                break;
                        }
                    }
                }
                // Same first-Control-only Mac swap as the Keys constructor.
                if (Tools.IsRunningOnMac && MyKeys != null)
                {
                    for (int X = 0; X < MyKeys.Length; X++)
                    {
                        if (MyKeys[X] == Keys.Control)
                        {
                            MyKeys[X] = Keys.LWin;
                            break;
                        }
                    }
                }
            }
            else
            {
                MyKeys = null;
            }
        }

        /// <summary>
        /// Substring test on each key's lower-cased enum name, so Word should be lower case and
        /// partial names match: "shift" finds ShiftKey, and "f1" also finds F10, F11 and F12.
        /// </summary>
        public bool Contains(string Word)
        {
            if (Key == null) return false;
            for (int X = 0; X < Key.Length; X++)
            {
                if (Tools.StringToLower(Key[X].ToString()).IndexOf(Word) > -1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True both for the null array and for a zero-length one, e.g. after RemoveModifiers on a
        /// shortcut made only of modifiers.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return Key == null || Key.Length == 0;
            }
        }

        public Keys[] Key
        {
            get
            {
                return MyKeys;
            }
            // Stores the array as given, without the Mac and Shift rewrites the constructors
            // apply.
            set
            {
                MyKeys = value;
            }
        }

        /// <summary>
        /// Builds a text from the key codes and gives each distinct text the next number in the
        /// static HashCodes table. Equal arrays therefore get equal hashes within one process, but
        /// the numbers depend on which shortcut was hashed first. An empty array returns 0, and so
        /// does the first distinct text recorded.
        /// </summary>
        public override int GetHashCode()
        {
            string T = "";
            for (int X = 0; X < Key.Length; X++)
            {
                // From the second key on, the enum name and a comma go in front of the code, so
                // (Control, S) gives "131072S,83"; the text serves only as a table key.
                if (X > 0) T += Key[X] + ",";
                T += ((int)Key[X]).ToString();
            }
            if (string.IsNullOrEmpty(T)) return 0;
            if (HashCodes.ContainsKey(T)) return HashCodes[T];
            int C = HashCodes.Count;
            HashCodes.Add(T, C);
            return C;
        }

        /// <summary>
        /// True only for a shortcut of exactly one key; a combination containing K does not count,
        /// which is what Contains(Keys) is for.
        /// </summary>
        public bool EqualsKey(Keys K)
        {
            return Key.Length == 1 && Key[0] == K;
        }

        /// <summary>
        /// This and the other single-key tests are false for any combination, so Shift+Return is
        /// not IsReturn.
        /// </summary>
        public bool IsReturn
        {
            get
            {
                return Key.Length == 1 && Key[0] == Keys.Return;
            }
        }

        public bool IsRight
        {
            get
            {
                return Key.Length == 1 && Key[0] == Keys.Right;
            }
        }

        public bool IsLeft
        {
            get
            {
                return Key.Length == 1 && Key[0] == Keys.Left;
            }
        }

        public bool IsDown
        {
            get
            {
                return Key.Length == 1 && Key[0] == Keys.Down;
            }
        }

        public bool IsUp
        {
            get
            {
                return Key.Length == 1 && Key[0] == Keys.Up;
            }
        }

        public bool IsPageDown
        {
            get
            {
                return Key.Length == 1 && Key[0] == Keys.PageDown;
            }
        }

        public bool IsPageUp
        {
            get
            {
                return Key.Length == 1 && Key[0] == Keys.PageUp;
            }
        }

        public bool IsEscape
        {
            get
            {
                return Key.Length == 1 && Key[0] == Keys.Escape;
            }
        }

        public bool IsApps
        {
            get
            {
                return Key.Length == 1 && Key[0] == Keys.Apps;
            }
        }

        /// <summary>
        /// Unlike the single-key tests, a Home anywhere in the array counts, so Shift+Home is also
        /// true. On a Mac, LWin plus Left anywhere in the array also counts, which is what "ctrl,←"
        /// becomes there.
        /// </summary>
        public bool IsHome
        {
            get
            {
                bool MacMode = false;
                bool MacLeft = false;
                for (int X = 0; X < Key.Length; X++)
                {
                    if (Key[X] == Keys.Home) return true;
                    if (Tools.IsRunningOnMac)
                    {
                        if (Key[X] == Keys.LWin) MacMode = true;
                        if (Key[X] == Keys.Left) MacLeft = true;
                    }
                }
                if (MacMode && MacLeft) return true;
                return false;
            }
        }

        /// <summary>
        /// Mirror of IsHome, using End, and LWin plus Right on a Mac.
        /// </summary>
        public bool IsEnd
        {
            get
            {
                bool MacMode = false;
                bool MacRight = false;
                for (int X = 0; X < Key.Length; X++)
                {
                    if (Key[X] == Keys.End) return true;
                    if (Tools.IsRunningOnMac)
                    {
                        if (Key[X] == Keys.LWin) MacMode = true;
                        if (Key[X] == Keys.Right) MacRight = true;
                    }
                }
                if (MacMode && MacRight) return true;
                return false;
            }
        }

        /// <summary>
        /// On a Mac this compares with ControlR, which its constructor already turned into (LWin,
        /// R). Equals is order-sensitive, so (R, LWin) does not match.
        /// </summary>
        public bool IsRename
        {
            get
            {
                if (Tools.IsRunningOnMac)
                {
                    return this == ControlR;
                }
                else
                {
                    return Key.Length == 1 && Key[0] == Keys.F2;
                }
            }
        }

        public bool IsF11
        {
            get
            {
                return Key.Length == 1 && Key[0] == Keys.F11;
            }
        }

        public bool IsDelete
        {
            get
            {
                return Key.Length == 1 && Key[0] == Keys.Delete;
            }
        }

        public bool IsTab
        {
            get
            {
                return Key.Length == 1 && Key[0] == Keys.Tab;
            }
        }

        /// <summary>
        /// Accepts Tab and ShiftKey in either order, but only ShiftKey; both constructors turn
        /// Shift into ShiftKey.
        /// </summary>
        public bool IsShiftTab
        {
            get
            {
                return Key.Length == 2 &&
                    (Key[0] == Keys.Tab && Key[1] == Keys.ShiftKey ||
                    Key[0] == Keys.ShiftKey && Key[1] == Keys.Tab);
            }
        }

        /// <summary>
        /// Like IsShiftTab, this needs exactly two keys in either order with ShiftKey as the Shift;
        /// a third key such as Control makes it false.
        /// </summary>
        public bool IsShiftLeft
        {
            get
            {
                return Key.Length == 2 &&
                    (Key[0] == Keys.Left && Key[1] == Keys.ShiftKey ||
                    Key[0] == Keys.ShiftKey && Key[1] == Keys.Left);
            }
        }

        public bool IsShiftUp
        {
            get
            {
                return Key.Length == 2 &&
                    (Key[0] == Keys.Up && Key[1] == Keys.ShiftKey ||
                    Key[0] == Keys.ShiftKey && Key[1] == Keys.Up);
            }
        }

        public bool IsShiftDown
        {
            get
            {
                return Key.Length == 2 &&
                    (Key[0] == Keys.Down && Key[1] == Keys.ShiftKey ||
                    Key[0] == Keys.ShiftKey && Key[1] == Keys.Down);
            }
        }

        public bool IsShiftRight
        {
            get
            {
                return Key.Length == 2 &&
                    (Key[0] == Keys.Right && Key[1] == Keys.ShiftKey ||
                    Key[0] == Keys.ShiftKey && Key[1] == Keys.Right);
            }
        }

        /// <summary>
        /// Keys.None for an empty array.
        /// </summary>
        public Keys GetFirstKey()
        {
            if (Key.Length == 0) return Keys.None;
            return Key[0];
        }

        /// <summary>
        /// Matches the stored form, so on a Mac a shortcut built with Control must be asked for
        /// LWin, and one built with Shift must be asked for ShiftKey.
        /// </summary>
        public bool Contains(Keys K)
        {
            for (int X = 0; X < Key.Length; X++)
            {
                if (Key[X] == K) return true;
            }
            return false;
        }

        /// <summary>
        /// Removes every copy of K; the new array is cut to the keys kept.
        /// </summary>
        public void Remove(Keys K)
        {
            // Reassigns Key, so a duplicate still sharing the old array keeps its keys.
            if (Contains(K))
            {
                Keys[] N = new Keys[Key.Length - 1];
                int Y = 0;
                for (int X = 0; X < Key.Length; X++)
                {
                    if (Key[X] != K)
                    {
                        N[Y] = Key[X];
                        Y += 1;
                    }
                }
                Array.Resize(ref N, Y);
                Key = N;
            }
        }

        /// <summary>
        /// Keeps the other keys in their order, e.g. (LWin, ShiftKey, Z) becomes (Z). LWin is in
        /// the list, so a Mac shortcut whose Control became LWin is stripped the same way.
        /// </summary>
        public void RemoveModifiers()
        {
            List<Keys> Kept = new List<Keys>();
            Keys[] Modifiers = new Keys[] { Keys.Control, Keys.Shift, Keys.Alt, Keys.ShiftKey, Keys.ControlKey, Keys.LWin };
            bool IsModifier = false;
            for (int X = 0; X < Key.Length; X++)
            {
                IsModifier = false;
                for (int Y = 0; Y < Modifiers.Length; Y++)
                {
                    if (Key[X] == Modifiers[Y])
                    {
                        IsModifier = true;
                        break;
                    }
                }
                if (!IsModifier) Kept.Add(Key[X]);
            }
            Keys[] N = new Keys[Kept.Count];
            for (int X = 0; X < Kept.Count; X++)
            {
                N[X] = Kept[X];
            }
            Key = N;
        }

        /// <summary>
        /// Built through the Keys constructor when the type initialises, so on a Mac each Control
        /// here is already LWin. They compare equal only to shortcuts with the same keys in the
        /// same order.
        /// </summary>
        public static ShortcutKey ControlAltRight = new ShortcutKey(Keys.Control, Keys.Alt, Keys.Right);
        public static ShortcutKey ControlAltLeft = new ShortcutKey(Keys.Control, Keys.Alt, Keys.Left);
        public static ShortcutKey ControlV = new ShortcutKey(Keys.Control, Keys.V);
        public static ShortcutKey ControlC = new ShortcutKey(Keys.Control, Keys.C);
        public static ShortcutKey ControlX = new ShortcutKey(Keys.Control, Keys.X);
        public static ShortcutKey ControlD = new ShortcutKey(Keys.Control, Keys.D);
        public static ShortcutKey ControlR = new ShortcutKey(Keys.Control, Keys.R);
        public static ShortcutKey ControlRight = new ShortcutKey(Keys.Control, Keys.Right);
        public static ShortcutKey ControlH = new ShortcutKey(Keys.Control, Keys.H);
        public static ShortcutKey ControlLeft = new ShortcutKey(Keys.Control, Keys.Left);
        public static ShortcutKey ControlPlus = new ShortcutKey(Keys.Control, Keys.Oemplus);
        public static ShortcutKey ControlMinus = new ShortcutKey(Keys.Control, Keys.OemMinus);
        /// <summary>
        /// Parse takes the first entry whose bits all appear in the value, so a key whose code
        /// contains another key's bits must come before it. C (67) holds every bit of A (65), which
        /// is why the letters run from Z down to A.
        /// </summary>
        private static Keys[] NormalKeys = new Keys[] { Keys.OemBackslash, Keys.OemBackslash, Keys.Oem8, Keys.Oem7, Keys.Oem7, Keys.Oem6, Keys.Oem6, Keys.Oem5, Keys.Oem5, Keys.OemOpenBrackets, Keys.OemOpenBrackets, Keys.Oemtilde, Keys.Oemtilde, Keys.OemQuestion, Keys.OemQuestion, Keys.OemPeriod, Keys.OemMinus, Keys.Oemcomma, Keys.Oemplus, Keys.Oem1, Keys.Oem1, Keys.F12, Keys.F11, Keys.F10, Keys.F9, Keys.F8, Keys.F7, Keys.F6, Keys.F5, Keys.F4, Keys.F3, Keys.F2, Keys.F1, Keys.NumPad9, Keys.NumPad8, Keys.NumPad7, Keys.NumPad6, Keys.NumPad5, Keys.NumPad4, Keys.NumPad3, Keys.NumPad2, Keys.NumPad1, Keys.NumPad0, Keys.Z, Keys.Y, Keys.X, Keys.W, Keys.V, Keys.U, Keys.T, Keys.S, Keys.R, Keys.Q, Keys.P, Keys.O, Keys.N, Keys.M, Keys.L, Keys.K, Keys.J, Keys.I, Keys.H, Keys.G, Keys.F, Keys.E, Keys.D, Keys.C, Keys.B, Keys.A, Keys.D9, Keys.D8, Keys.D7, Keys.D6, Keys.D5, Keys.D4, Keys.D3, Keys.D2, Keys.D1, Keys.D0, Keys.Return, Keys.Delete, Keys.Down, Keys.Right, Keys.Up, Keys.Left, Keys.Home, Keys.End, Keys.Tab };
        /// <summary>
        /// Shared by every ShortcutKey; maps the text built in GetHashCode to its number, and
        /// nothing here removes entries.
        /// </summary>
        private static Dictionary<string, int> HashCodes = new Dictionary<string, int>();

        /// <summary>
        /// Defers to Equals, which also handles empty shortcuts.
        /// </summary>
        public static bool operator ==(ShortcutKey A, ShortcutKey B)
        {
            return A.Equals((object)B);
        }

        public static bool operator !=(ShortcutKey A, ShortcutKey B)
        {
            return !(A == B);
        }

        /// <summary>
        /// Compares position by position, so (Control, S) and (S, Control) are different shortcuts.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is ShortcutKey)) return false;
            ShortcutKey X = (ShortcutKey)obj;
            // A null key array (an empty shortcut) equals only another empty shortcut.
            if (X.Key == null || Key == null) return X.IsEmpty && IsEmpty;
            if (X.Key.Length != Key.Length) return false;
            for (int Y = 0; Y < X.Key.Length; Y++)
            {
                if (X.Key[Y] != Key[Y]) return false;
            }
            return true;
        }

        /// <summary>
        /// A value below 255 has no modifier flags and becomes a one-key shortcut. Otherwise the
        /// Control, Shift and Alt flags are taken in that order, then at most one key from
        /// NormalKeys. For example, Keys.Control | Keys.S gives (Control, S), and the constructor
        /// then applies the Mac and Shift rewrites.
        /// </summary>
        public static ShortcutKey Parse(Keys Key)
        {
            if ((int)Key < 255)
            {
                return new ShortcutKey(Key);
            }
            else
            {
                List<Keys> MyKeys = new List<Keys>();
                Keys[] Checks = { Keys.Control, Keys.Shift, Keys.Alt };
                for (int X = 0; X < Checks.Length; X++)
                {
                    if ((Checks[X] & Key) == Checks[X])
                    {
                        MyKeys.Add(Checks[X]);
                    }
                }
                for (int X = 0; X < NormalKeys.Length; X++)
                {
                    if ((NormalKeys[X] & Key) == NormalKeys[X])
                    {
                        MyKeys.Add(NormalKeys[X]);
                        break;
                    }
                }
                Keys[] K = new Keys[MyKeys.Count];
                for (int X = 0; X < MyKeys.Count; X++)
                {
                    K[X] = MyKeys[X];
                }
                return new ShortcutKey(K);
            }
        }

        /// <summary>
        /// Lists the enum names in order, e.g. "Shortcut(Control,S)".
        /// </summary>
        public override string ToString()
        {
            HCStringBuilder Builder = new HCStringBuilder();
            Builder.Append("Shortcut(");
            for (int X = 0; X < Key.Length; X++)
            {
                if (X > 0) Builder.Append(",");
                Builder.Append(Key[X].ToString());
            }
            Builder.Append(")");
            return Builder.ToString();
        }
    }
}
