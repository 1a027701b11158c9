// PLACEHOLDER: to be written for real.
namespace PeldeLia.Utilities
{
    public static class KeyboardInfo
    {
        // Uses: HCTextBox.cs:1245, HCTextBox.cs:1264, HCTextBox.cs:1283 … (19 sites in 1 file)
        public static bool IsPressed(Keys Key) { throw null; }
        // Uses: HCBaseForm.cs:126, HCBaseForm.cs:131
        public static void Clear() { throw null; }
    }
}
