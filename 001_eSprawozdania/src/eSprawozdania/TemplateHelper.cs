/*
 * Copies an embedded resource into a new temp file and opens it as an ExcelPackage. The single
 * fileName field tracks that file, so the next OpenTemplate call or an explicit DeleteTempFile
 * call removes it.
 */
using System.IO;
using System.Reflection;
using OfficeOpenXml;

namespace eSprawozdania.Templates
{
    public class TemplateHelper
    {
        private string fileName;
        internal ExcelPackage OpenTemplate(string resourceName)
        {
            // fileName starts as null, which also passes this check; the delete error that follows
            // is swallowed in DeleteTempFile.
            if (fileName != "")
            {
                DeleteTempFile();
            }
            fileName = Path.GetTempFileName();
            using (Stream res = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    res.CopyTo(fs);
                }
            }
            return new ExcelPackage(new FileInfo(fileName));
        }
        internal void DeleteTempFile()
        {
            // Any exception, such as one from a file still held open, is ignored, and fileName
            // then keeps its old value.
            try
            {
                File.Delete(fileName);
                fileName = "";
            }
            catch
            {
            }
        }

    }
}
