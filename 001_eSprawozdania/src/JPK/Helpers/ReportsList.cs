/*
 * Stores one ReportModel per report code in an XML file under a Sprawozdania config folder,
 * rewriting the whole list on each save. Records are matched by SprawozdanieKod, so saving a model
 * replaces the stored one with that code. GetNames does not read the file; it returns the keys of
 * the current client's report map.
 */
using JPK.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using eSprawozdania;

namespace JPK.Helpers
{
    public class ReportsList
    {
        /// <summary>
        /// Same folder fallback as RecentFileList's path, one level deeper, and the directory is
        /// created on each access.
        /// </summary>
        private string path
        {
            get
            {
                string dir = String.Empty;

                if (Environment.GetFolderPath(Environment.SpecialFolder.Personal) != null)
                {
                    dir = Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Kontoria\\Sprawozdania\\config\\");
                }
                else if (Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) != null)
                {
                    dir = Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\Kontoria\\Sprawozdania\\config\\");
                }
                else
                {
                    dir = Path.GetFullPath(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\config\\");
                }
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                return dir + "\\sprawozdania.xml";
            }
        }

        /// <summary>
        /// Unlike GetData, exceptions from opening or serializing propagate to the caller.
        /// </summary>
        internal void SaveData(List<ReportModel> values)
        {
            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<ReportModel>));
                serializer.Serialize(fs, values);
            }
        }

        public List<string> GetNames()
        {
            return AppConfig.Client.ReportsList.Select(w => w.Key).ToList();
        }

        internal List<ReportModel> GetData()
        {
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<ReportModel>));
                    return serializer.Deserialize(fs) as List<ReportModel>;
                }
            }
            catch
            {
            }
            return new List<ReportModel>();
        }

        /// <summary>
        /// Never returns null: an unknown code yields a new model with only the code set, and that
        /// model is not saved here.
        /// </summary>
        internal ReportModel GetData(string reportCode)
        {
            var result = GetData().Where(w => w.SprawozdanieKod == reportCode).FirstOrDefault();
            if (result == null)
            {
                result = new ReportModel();
                result.SprawozdanieKod = reportCode;
            }
            return result;
        }

        /// <summary>
        /// When no stored record has this code, Remove gets null and leaves the list unchanged;
        /// with duplicate codes only the first is removed. The record is then appended at the end.
        /// </summary>
        public void SaveData(ReportModel values)
        {
            var list = GetData();
            list.Remove(list.Where(w => w.SprawozdanieKod == values.SprawozdanieKod).FirstOrDefault());
            list.Add(values);
            SaveData(list);
        }
    }
}
