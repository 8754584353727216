/*
 * Number helpers.
 */
using System;

namespace Utilities
{
    public static class Numeric
    {
        private static readonly Random _random = new Random();

        /// <summary>
        /// A random whole number with the given count of digits.
        /// </summary>
        public static int GetRandomNumber(double digits)
        {
            int min = (int)Math.Pow(10, digits - 1);
            int max = (int)Math.Pow(10, digits);
            lock (_random)
                return _random.Next(min, max);
        }
    }
}
