/*
 * Static file helpers. They choose an output name that does not overwrite an existing file, copy
 * an embedded schema to a temp file, and read a file as Base64 relative to a chosen directory.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace JPK.Helpers
{
    public static class FileHelper
    {
        /// <summary>
        /// Returns only the file name, not a full path: "name.xml" if free, else the first free
        /// "name (n).xml" counting from 1. Example: with report.xml and report (1).xml present, the
        /// result is "report (2).xml".
        /// </summary>
        internal static string GetDefaultXmlName(string path, string fileName)
        {
            int nr = 1;
            if (!System.IO.File.Exists(System.IO.Path.Combine(path, fileName + ".xml")))
                return fileName + ".xml";
            while (System.IO.File.Exists(System.IO.Path.Combine(path, String.Format("{0} ({1}).xml", fileName, nr))))
            {
                nr++;
            }
            return String.Format("{0} ({1}).xml", fileName, nr);
        }
        /// <summary>
        /// Same numbering as GetDefaultXmlName, with the .xlsx extension.
        /// </summary>
        internal static string GetDefaultExcelName(string path, string fileName)
        {
            int nr = 1;
            if (!System.IO.File.Exists(System.IO.Path.Combine(path, fileName + ".xlsx")))
                return fileName + ".xlsx";
            while (System.IO.File.Exists(System.IO.Path.Combine(path, String.Format("{0} ({1}).xlsx", fileName, nr))))
            {
                nr++;
            }
            return String.Format("{0} ({1}).xlsx", fileName, nr);
        }

        internal static void OpenSchema(string schemaName)
        {
            // The temp file path is kept only in this local; nothing is returned or opened.
            string path = System.IO.Path.GetTempFileName();
            using (System.IO.Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Excel.JPK.Schema." + schemaName))
            using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                stream.CopyTo(fs);
            }
        }

        /// <summary>
        /// Changes the process-wide working directory so a relative path resolves against
        /// relativeToDir. The finally block restores it even when the read throws.
        /// </summary>
        internal static string FileToBase64(string path, string relativeToDir = null)
        {
            string actualDir = System.IO.Directory.GetCurrentDirectory();
            if (relativeToDir == null)
                relativeToDir = actualDir;
            System.IO.Directory.SetCurrentDirectory(relativeToDir);

            try
            {
                return Convert.ToBase64String(System.IO.File.ReadAllBytes(path));
            }
            finally
            {
                System.IO.Directory.SetCurrentDirectory(actualDir);
            }
        }
    }
}
