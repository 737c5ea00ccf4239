namespace eSprawozdania.TypeConverter
{
    using System;
    using System.Globalization;

    public static class JpkKwota
    {
        /// <summary>
        /// Takes a string rather than an object, so an empty string counts as missing here, whereas
        /// the object overloads below treat only null as missing.
        /// </summary>
        public static double? ToDouble(string value, string filedName, bool required, ref string errorMessage)
        {
            if ((value == null) || (value == ""))
            {
                if (required)
                {
                    errorMessage = errorMessage + "Pole " + filedName + " jest wymagane\n";
                }
                return null;
            }
            try
            {
                return new double?(double.Parse(value.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)));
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
                // Rounds to two decimals: "7.5" gives "7.50" and "3.14159" gives "3.14", with any
                // comma from the culture turned back into a dot.
                return double.Parse(value.ToString().Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)).ToString("0.00").Replace(",", ".");
            }
            catch
            {
                errorMessage = errorMessage + "Pole " + filedName + " -błędny format liczby.\n";
            }
            // Reached only after a parse error; it returns the original text so that the recorded
            // error and the output match what was supplied.
            try
            {
                return value.ToString();
            }
            catch
            {
                return "";
            }
        }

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

        /// <summary>
        /// Returns a boxed double, or null, without writing any message; a null input makes Replace
        /// throw inside the try, which also ends as null.
        /// </summary>
        internal static object ToDouble(string value)
        {
            try
            {
                return double.Parse(value.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Extension form on object. When unit equals "tys", the value is returned as its own text,
        /// unparsed and unrounded, so no format error can be raised for it.
        /// </summary>
        public static string ToString(this object value, string filedName, bool required, string unit, ref string errorMessage)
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
                // Placed inside the try, but returning the raw text here cannot fail on parsing;
                // only other units go through the parse and round step.
                if (unit == "tys")
                {
                    return value.ToString();
                }
                return double.Parse(value.ToString().Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator)).ToString("0.00").Replace(",", ".");
            }
            catch
            {
                errorMessage = errorMessage + "Pole " + filedName + " -błędny format liczby.\n";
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

        /// <summary>
        /// Same as the overload above, with messages that omit the field name.
        /// </summary>
        public static string ToString(this object value, bool required, string unit, ref string errorMessage)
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
                if (unit == "tys")
                {
                    return value.ToString();
                }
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
