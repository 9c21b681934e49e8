/*
 * Parses a number with the invariant culture, so a dot is always the decimal separator whatever
 * the system locale.
 */
using System.Globalization;

namespace Assets.Scripts.VM
{
    public static class VM_Constant
    {
        public static bool TryParse(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
