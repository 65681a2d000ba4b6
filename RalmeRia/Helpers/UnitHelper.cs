using System;
using Humanizer;
using Humanizer.Localisation;

namespace RalmeRia.Helpers
{
    /// <summary>
    /// Display texts for times, powder amounts and costs. They also go into the semicolon separated
    /// cost-per-job CSV, so none of them contains a ';'.
    /// </summary>
    public static class UnitHelper
    {
        /// <summary>
        /// Up to three units from hours down to seconds, e.g. "2 hours, 5 minutes, 3 seconds".
        /// </summary>
        public static string SecondsToReadableTimeString(int seconds)
        {
            return TimeSpan.FromSeconds(seconds).Humanize(3, maxUnit: TimeUnit.Hour, minUnit: TimeUnit.Second);
        }

        /// <summary>
        /// Grams below 1000 g, kilograms with two decimals from there on.
        /// </summary>
        public static string GramToReadableString(int grams)
        {
            return Math.Abs(grams) < 1000 ? $"{grams} g" : $"{grams / 1000m:0.00} kg";
        }

        public static string NumberToReadableCurrencyString(decimal value, string currency)
        {
            return $"{value:0.00} {currency}";
        }
    }
}
