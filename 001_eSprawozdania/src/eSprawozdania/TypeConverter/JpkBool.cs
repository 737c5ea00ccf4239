/*
 * Turns a cell value into boolean text for the XML. Only 1, 0, true and false are accepted, in any
 * letter case, and they are returned lowercased. Problems are appended to the caller's
 * errorMessage instead of being thrown. The two overloads differ only in whether the message names
 * the field.
 */
using System;
using System.Linq;

namespace eSprawozdania.TypeConverter
{
    public static class JpkBool
    {
        public static string ToString(object value, string filedName, bool required, ref string errorMessage)
        {
            // Null returns null and adds an error only when required is set.
            if (value == null)
            {
                if (required)
                    errorMessage += "Pole " + filedName + " jest wymagane\n";
                return null;
            }

            if (new[] { "1", "0", "true", "false" }.Contains(value.ToString().ToLower()))
                return value.ToString().ToLower();

            // An unrecognised value is reported but still returned as its original text, so "Tak"
            // comes back unchanged.
            errorMessage += "Pole " + filedName + "-błędny format.\n";

            try
            {
                return value.ToString();
            }
            catch
            { }
            return "";

        }

        public static string ToString(object value, bool required, ref string errorMessage)
        {
            if (value == null)
            {
                if (required)
                    errorMessage += "Pole jest wymagane\n";
                return null;
            }

            if (new[] { "1", "0", "true", "false" }.Contains(value.ToString().ToLower()))
                return value.ToString().ToLower();

            errorMessage += "Błędny format.\n";

            try
            {
                return value.ToString();
            }
            catch
            { }
            return "";

        }
    }
}
