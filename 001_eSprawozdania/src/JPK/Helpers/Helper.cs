/*
 * Copies embedded resources out to files and reports whether a schema combination is supported.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace JPK.Helpers
{
    static class Helper
    {
        /// <summary>
        /// FileMode.Create overwrites an existing file at path.
        /// </summary>
        internal static void CreateNewJPK(string resourceName, string path)
        {
            using (System.IO.Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                stream.CopyTo(fs);
            }
        }

        /// <summary>
        /// Only the type matters: "RZiS" gives true for any variant or version.
        /// </summary>
        internal static bool checkIfSchemaIsValid(string type, string wariant, string wersjaSchemy)
        {
            if (type == "RZiS")
                return true;

            return false;
        }
    }
}
