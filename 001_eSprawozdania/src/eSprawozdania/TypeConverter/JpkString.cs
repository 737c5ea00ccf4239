/*
 * Extension methods on object that pass text through unchanged, treating null and an empty
 * ToString result alike as missing and returning null for both.
 */
namespace eSprawozdania.TypeConverter
{
    public static class JpkString
    {
        /// <summary>
        /// Non-empty values come back untouched, with no trimming, so a string of spaces counts as
        /// present.
        /// </summary>
        public static string ToString(this object value, string filedName, bool required, ref string errorMessage)
        {
            if ((value == null) || (value.ToString() == ""))
            {
                if (required)
                {
                    errorMessage = errorMessage + "Pole " + filedName + " jest wymagane\n";
                }
                return null;
            }
            return value.ToString();
        }

        public static string ToString(this object value, bool required, ref string errorMessage)
        {
            if ((value == null) || (value.ToString() == ""))
            {
                if (required)
                {
                    errorMessage = errorMessage + "Pole jest wymagane\n";
                }
                return null;
            }
            return value.ToString();
        }
    }
}
