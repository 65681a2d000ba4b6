/*
 * Converts airflow between scfm and Nm3 with a single factor, rounding each result to four
 * decimals before narrowing to float.
 */
using System;

namespace RalmeRia.Helpers
{
    public static class ConversionHelper
    {
        /// <summary>
        /// http://www.csgnetwork.com/aircondconvert.html
        /// </summary>
        private static readonly double AirConversionFactor = 0.5885;

        public static float ScfmToNm3(float scfmValue)
        {
            // Divides by the factor, so 1 scfm gives 1 / 0.5885 ≈ 1.6992.
            return Convert.ToSingle(Math.Round(scfmValue / AirConversionFactor /*Airpressure*/, 4));
        }

        public static float Nm3ToScfm(float nm3Value)
        {
            // Inverse of ScfmToNm3: 1.6992 × 0.5885 = 0.99998, which rounds to 1.0000.
            return Convert.ToSingle(Math.Round(nm3Value * AirConversionFactor, 4));
        }
    }
}
