/*
 * Ints are scaled by Precision on the way in, and rawValue is divided by it on the way out to
 * float. The four comparisons work on rawValue directly, and no arithmetic operators are defined
 * here.
 */
namespace MelveRel.Math
{
    /// <summary>
    /// Fixed-point number: an integer raw value in thousandths, so every machine computes the same
    /// result.
    /// </summary>
    public struct LFloat
    {
        public const long Precision = 1000;

        public long rawValue;

        public LFloat(bool isUseRawVal, long rawVal)
        {
            // With isUseRawVal false the argument is whole units, so 3 gives rawValue 3000. With
            // true, 3 stays 3, meaning 0.003.
            rawValue = isUseRawVal ? rawVal : rawVal * Precision;
        }

        public static implicit operator LFloat(int value)
        {
            return new LFloat(false, value);
        }

        public static explicit operator float(LFloat value)
        {
            return value.rawValue / (float)Precision;
        }

        public static bool operator <(LFloat a, LFloat b) => a.rawValue < b.rawValue;
        public static bool operator >(LFloat a, LFloat b) => a.rawValue > b.rawValue;
        public static bool operator <=(LFloat a, LFloat b) => a.rawValue <= b.rawValue;
        public static bool operator >=(LFloat a, LFloat b) => a.rawValue >= b.rawValue;

        public override string ToString()
        {
            // Prints up to three decimals and drops trailing zeros, so rawValue 1500 prints 1.5
            // and 2000 prints 2.
            return ((float)this).ToString("0.###");
        }
    }
}
