using System;
using System.Globalization;

namespace Utils
{
    public static class SimpleMath
    {
        /// <summary>
        /// A float in [min, max), so a truncated result can index an array of length max.
        /// </summary>
        public static float GetRandomNumber(float min, float max)
        {
            return min + Random.Shared.NextSingle() * (max - min);
        }

        /// <summary>
        /// Short money text: under 1000 as is, else at most one decimal (truncated) and K, M, B or T.
        /// For example, 1500 gives 1.5K and 2000000 gives 2M.
        /// </summary>
        public static string ConvertLongToString(long value)
        {
            if (value < 1000)
                return value.ToString();

            double shortValue = value;
            var suffix = -1;
            while (shortValue >= 1000 && suffix < 3)
            {
                shortValue /= 1000;
                suffix++;
            }
            return (Math.Floor(shortValue * 10) / 10).ToString("0.#", CultureInfo.InvariantCulture) + "KMBT"[suffix];
        }
    }
}
