/*
 * Formats percentage values as text with two decimals and a dot separator, following the same
 * parse-then-format steps as the amount converter. A null value gives null and, when required, a
 * message. Input that cannot be parsed is reported through the ref errorMessage and returned as
 * its original text.
 */
namespace eSprawozdania.TypeConverter
{
    using System;
    using System.Globalization;

    public static class JpkProcent
    {
        public static string ToString(object value, string filedName, bool required, ref string errorMessage)
        {
            if (value == null)
            {
                if (required)
                {
                    errorMessage = errorMessage + "Pole " + filedName + " jest wymagane\n";
                }
                return null;
            }
            try
            {
                // No scaling is applied: "0.25" stays 0.25 and becomes "0.25", not 25.
                return double.Parse(value.ToString().Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)).ToString("0.00").Replace(",", ".");
            }
            catch
            {
                errorMessage = errorMessage + "Pole " + filedName + " -błędny format liczby.\n";
            }
            // After a parse error, the raw text is returned so that output continues; an empty
            // string is returned only if ToString throws.
            try
            {
                return value.ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Same as the overload above, with messages that lack the field name.
        /// </summary>
        public static string ToString(object value, bool required, ref string errorMessage)
        {
            if (value == null)
            {
                if (required)
                {
                    errorMessage = errorMessage + "Pole jest wymagane\n";
                }
                return null;
            }
            try
            {
                return double.Parse(value.ToString().Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)).ToString("0.00").Replace(",", ".");
            }
            catch
            {
                errorMessage = errorMessage + "Błędny format liczby.\n";
            }
            try
            {
                return value.ToString();
            }
            catch
            {
                return "";
            }
        }
    }
}
