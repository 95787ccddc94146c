/*
 * Short text for big numbers: 950 stays "950", 12345 becomes "12.3K", 4500000 becomes "4.5M".
 */
using System;
using System.Globalization;

namespace utils
{
    public static class NumberUtils
    {
        private static readonly string[] suffixes = { "", "K", "M", "B", "T", "P", "E" };

        public static string FormatBigExp(long value)
        {
            double v = value;
            int i = 0;
            // Each pass divides by 1000 and moves one suffix up, stopping at "E"; Math.Abs lets
            // negatives scale too, so -12345 gives "-12.3K".
            while (Math.Abs(v) >= 1000 && i < suffixes.Length - 1)
            {
                v /= 1000;
                i++;
            }
            // Invariant culture always writes a dot as the decimal mark, whatever the device
            // locale.
            return i == 0 ? value.ToString() : v.ToString("0.#", CultureInfo.InvariantCulture) + suffixes[i];
        }
    }
}
