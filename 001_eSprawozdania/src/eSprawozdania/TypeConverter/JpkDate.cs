/*
 * Turns dates from mixed sources into fixed text of the form year-month-day, checking them along
 * the way. Each object overload only appends to the shared ref errorMessage, so one string can
 * gather messages over many fields. On failure a method still returns something, either an empty
 * string or the raw text, so the caller can carry on. The two object overloads differ only in
 * whether messages include the field name.
 */
namespace eSprawozdania.TypeConverter
{
    using System;

    public static class JpkDate
    {
        /// <summary>
        /// Keeps the time of day with a literal T between the date and the time, unlike the object
        /// overloads, which cut the output to the date alone.
        /// </summary>
        public static string ToString(DateTime val)
        {
            return val.ToString("yyyy-MM-ddTHH:mm:ss");
        }

        /// <summary>
        /// Checks the value in this order: null, boxed DateTime, string, then any other type read
        /// as a number. A missing or empty value gives an empty string, never null.
        /// </summary>
        public static string ToString(object value, string filedName, bool required, ref string errorMessage)
        {
            if (value == null)
            {
                if (required)
                {
                    errorMessage = errorMessage + "Pole " + filedName + " jest wymagane\n";
                }
                return "";
            }
            try
            {
                // A boxed DateTime passes the nullable type check, so it is formatted directly
                // with no parsing.
                if (value is DateTime?)
                {
                    return (value as DateTime?).Value.ToString("yyyy-MM-dd");
                }
                if (value is string)
                {
                    if (value.ToString() == "")
                    {
                        if (required)
                        {
                            errorMessage = errorMessage + "Pole " + filedName + " jest wymagane\n";
                        }
                        return "";
                    }
                    // DateTime.Parse uses the current culture, so which text forms are accepted
                    // depends on the machine's settings.
                    return DateTime.Parse(value.ToString()).ToString("yyyy-MM-dd");
                }
                // Any other type, such as a number, is read as an OLE Automation date: the whole
                // part counts days, and the fraction holds the time of day, which the format
                // drops.
                return DateTime.FromOADate(double.Parse(value.ToString())).ToString("yyyy-MM-dd");
            }
            catch
            {
                // The error is recorded, but execution falls through to return the raw text, so
                // the output still shows what was given.
                errorMessage = errorMessage + "Pole " + filedName + " -błędny format daty.\n";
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
        /// Follows the same steps as the overload above, with messages that omit the field name.
        /// </summary>
        public static string ToString(object value, bool required, ref string errorMessage)
        {
            if (value == null)
            {
                if (required)
                {
                    errorMessage = errorMessage + "Pole jest wymagane\n";
                }
                return "";
            }
            try
            {
                if (value is DateTime?)
                {
                    return (value as DateTime?).Value.ToString("yyyy-MM-dd");
                }
                if (value is string)
                {
                    if (value.ToString() == "")
                    {
                        if (required)
                        {
                            errorMessage = errorMessage + "Pole jest wymagane\n";
                        }
                        return "";
                    }
                    return DateTime.Parse(value.ToString()).ToString("yyyy-MM-dd");
                }
                return DateTime.FromOADate(double.Parse(value.ToString())).ToString("yyyy-MM-dd");
            }
            catch
            {
                errorMessage = errorMessage + "Błędny format daty.\n";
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
