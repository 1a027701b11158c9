/*
 * Character string held as an array of CharPlus, each pairing a char with a CharTypes tag set
 * through SetType, with string-like helpers for searching, slicing and joining. Comparison,
 * hashing and ToString use only the characters, so two values with the same text but different
 * tags are equal. A StringPlus is a struct holding an array field, so a copy refers to the same
 * array, and SetType on a copy changes the element the original sees.
 */
using System;
using PeldeLia;

namespace PeldeLia.Utilities {
    public struct StringPlus {
        public CharPlus[] Value;
        public StringPlus(char C, int Length) {
            Value = new CharPlus[Length];
            for (int i = 0; i < Length; i++) {
                Value[i] = new CharPlus(C);
            }
        }
        /// <summary>
        /// A null string gives an empty array rather than a null one.
        /// </summary>
        public StringPlus(string NewValue) {
            if (NewValue == null) {
                Value = new CharPlus[0];
                return;
            }
            Value = new CharPlus[NewValue.Length];
            for (int i = 0; i < NewValue.Length; i++) {
                Value[i] = new CharPlus(NewValue[i]);
            }
        }
        public StringPlus(char NewValue) {
            Value = new CharPlus[1];
            Value[0] = new CharPlus(NewValue);
        }
        public void SetType(int Index, CharTypes NewType) {
            Value[Index].Type = NewType;
        }
        /// <summary>
        /// Treats a null array, as in default(StringPlus), as length 0.
        /// </summary>
        public int Length {
            get {
                if (Value == null) {
                    return 0;
                }
                return Value.Length;
            }
        }
        /// <summary>
        /// Compares char by char from the start; a null or empty word, or one longer than this
        /// string, returns false.
        /// </summary>
        public bool StartsWith(string Word) {
            if (String.IsNullOrEmpty(Word) || Word.Length > Value.Length) {
                return false;
            }
            for (int i = 0; i < Word.Length; i++) {
                if (Word[i] != Value[i].Value) { return false; }
            }
            return true;
        }
        /// <summary>
        /// Start and Length are not checked here; a range past the end surfaces as the array's
        /// IndexOutOfRangeException.
        /// </summary>
        public StringPlus Substring(int Start, int Length) {
            StringPlus result = new StringPlus(null);
            result.Value = new CharPlus[Length];
            for (int i = Start; i < Start + Length; i++) {
                result.Value[i - Start] = Value[i];
            }
            return result;
        }
        /// <summary>
        /// Compares only each CharPlus's character, so tags are ignored; any object that is not a
        /// StringPlus is unequal.
        /// </summary>
        public override bool Equals(System.Object obj) {
            if (obj is StringPlus) {
                StringPlus NewString = (StringPlus)obj;
                if (NewString.Length != Value.Length) { return false; }
                for (int i = 0; i < NewString.Length; i++) {
                    if (NewString[i].Value != Value[i].Value) { return false; }
                }
                return true;
            }
            return false;
        }
        public override int GetHashCode() {
            // Derived from the characters alone, as Equals compares them.
            return ToString().GetHashCode();
        }
        public StringPlus Substring(int Start) {
            return Substring(Start, Value.Length - Start);
        }
        public CharPlus this[int Index] {
            get {
                return Value[Index];
            }
        }
        /// <summary>
        /// Scans from Start for Word. When a partial match fails, i is set back to where that match
        /// began, and the loop's i++ resumes one past it. Searching for "aab" in "aaab" matches
        /// "aa" at 0, fails on the third "a", restarts at 1 and returns 1. The length guard
        /// compares Word against the whole string, not what remains after Start.
        /// </summary>
        public int IndexOf(string Word, int Start) {
            if (String.IsNullOrEmpty(Word) || Word.Length > Value.Length) {
                return -1;
            }
            int Index = 0;
            int Result = 0;
            for (int i = Start; i < Value.Length; i++) {
                if (Word[Index] == Value[i].Value) {
                    if (Index == 0) {
                        Result = i;
                    }
                    Index++;
                    if (Index == Word.Length) {
                        return Result;
                    }
                }
                else {
                    if (Index > 0) {
                        i = Result;
                    }
                    Index = 0;
                }
            }
            return -1;
        }
        /// <summary>
        /// Builds a new array holding c1's elements followed by c2's. Length is used throughout, so
        /// an operand with a null array counts as empty.
        /// </summary>
        public static StringPlus operator +(StringPlus c1, StringPlus c2) {
            StringPlus Result = new StringPlus("");
            Result.Value = new CharPlus[c1.Length + c2.Length];
            for (int i = 0; i < c1.Length; i++) {
                Result.Value[i] = c1[i];
            }
            for (int i = 0; i < c2.Length; i++) {
                Result.Value[i + c1.Length] = c2[i];
            }
            return Result;
        }
        public override String ToString() {
            HCStringBuilder b = new HCStringBuilder();
            if (Value != null) {
                for (int i = 0; i < Value.Length; i++) {
                    b.Append(Value[i].Value);
                }
            }
            return b.ToString();
        }
    }
}
