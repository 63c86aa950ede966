/*
 * Rounds decimals to int by adding 0.5 and truncating, so 2.5 gives 3 and 2.49 gives 2.
 * RoundIfNotNull uses Math.Round's default to-even rounding, so 2.345 at two places gives 2.34.
 * Null stays null.
 */
using System;

namespace Posh
{
    public static class MathExtensions
    {
        public static int? Round(this decimal? d)
        {
            if (d.HasValue)
                return (int)(d.Value + 0.5m);
            
            return null;
            
        }

        public static int Round(this decimal d) => (int)(d + 0.5m);

        public static decimal? RoundIfNotNull(this decimal? value, int precision)
            => value.HasValue ? Math.Round(value.Value, precision) : null;
    }
}
