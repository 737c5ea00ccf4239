/*
 * Checks quantity values and turns them into numbers, or into text with exactly six decimals and a
 * dot separator whatever the current culture. Dots in the input are first swapped for the
 * culture's decimal separator, so text like "2.5" also parses under a comma culture. Errors are
 * appended to the shared ref message. Unlike the date converter, a missing value yields null.
 */
namespace eSprawozdania.TypeConverter
{
    using System;
    using System.Globalization;

    public static class JpkIlosc
    {
        /// <summary>
        /// Returns null both for a missing value and for one that fails to parse, so only
        /// errorMessage tells the two cases apart.
        /// </summary>
        public static double? ToDouble(object value, string filedName, bool required, ref string errorMessage)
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
                return new double?(double.Parse(value.ToString().Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)));
            }
            catch
            {
                errorMessage = errorMessage + "Pole " + filedName + " -błędny format liczby.\n";
            }
            return null;
        }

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
                // Under a comma culture, "2.5" becomes "2,5", parses to 2.5 and formats as
                // "2,500000", and the final Replace gives "2.500000".
                return double.Parse(value.ToString().Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)).ToString("0.000000").Replace(",", ".");
            }
            catch
            {
                errorMessage = errorMessage + "Pole " + filedName + " -błędny format liczby.\n";
            }
            // After a parse error, the original text is passed through unchanged; an empty string
            // is returned only if ToString itself throws.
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
        /// Same as the overload above, without the field name in messages.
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
                return double.Parse(value.ToString().Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)).ToString("0.000000").Replace(",", ".");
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
