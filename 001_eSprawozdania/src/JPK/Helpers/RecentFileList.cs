/*
 * Persists the recently used files as an XML-serialized List<RecentFileModel> in a config file;
 * every operation re-reads and rewrites the whole file, with nothing cached between calls. Entries
 * form groups by Type and Extension, kept oldest first, and AddFile caps each group at
 * AppConfig.MaxNumberOfFiles. Read and write failures are swallowed, so a broken file reads as an
 * empty list and a failed save is lost silently. When the config file is missing, the first read
 * copies an older list from the application's base directory.
 */
using JPK.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Serialization;
using eSprawozdania;
using Application = System.Windows.Forms.Application;

namespace JPK.Helpers
{
    public class RecentFileList
    {
        /// <summary>
        /// Uses the user's Personal folder, then Program Files (x86), then a config folder beside
        /// the assembly, and creates the directory on every access.
        /// </summary>
        private string path
        {
            get
            {
                string dir = String.Empty;

                if (Environment.GetFolderPath(Environment.SpecialFolder.Personal) != null)
                {
                    dir = Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Kontoria\config\");
                }
                else if (Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) != null)
                {
                    dir = Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + @"\Kontoria\config\");
                }
                else
                {
                    dir = Path.GetFullPath(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\config\");
                }

                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                return dir + @"\ostatniePliki.xml";
            }
        }

        /// <summary>
        /// If the group already holds this path, entries are removed by path and type only, and the
        /// new one is appended, which moves it to the end. Otherwise a full group loses its first,
        /// oldest entry. Example: with a cap of 5 and five entries for the type, adding a new path
        /// drops the first and leaves five.
        /// </summary>
        internal void AddFile(string path, string type, string extension)
        {
            var list = GetData();
            var newItem = new RecentFileModel { Type = type, Extension = extension, Path = path };
            var fileListForType = list.Where(w => w.Type == type && w.Extension == extension).ToList();

            if (fileListForType.Where(w => w.Path == path).Count() > 0)
            {
                list.RemoveAll(w => w.Path == path && w.Type == type);
            }
            else if (fileListForType.Count >= AppConfig.MaxNumberOfFiles)
            {
                list.Remove(fileListForType.First());
            }
            list.Add(newItem);

            SaveData(list);
        }

        /// <summary>
        /// Matches on path and type only, so entries with other extensions for that path are
        /// removed too.
        /// </summary>
        internal void RemoveFile(string path, string type, string extension)
        {
            var list = GetData();
            list.RemoveAll(w => w.Path == path && w.Type == type);
            SaveData(list);
        }

        internal void SaveData(List<RecentFileModel> values)
        {
            try
            {
                // FileMode.Create truncates an existing file before writing.
                using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Create))
                {
                    System.Xml.Serialization.XmlSerializer serializer = new XmlSerializer(typeof(List<RecentFileModel>));
                    serializer.Serialize(fs, values);
                }
            }
            catch (Exception)
            { }
        }

        internal List<RecentFileModel> GetData(string type, string extension)
        {
            return GetData().Where(w => w.Type == type && w.Extension == extension).ToList();
        }

        /// <summary>
        /// A file that exists but fails to deserialize also yields an empty list, and the next save
        /// overwrites it.
        /// </summary>
        internal List<RecentFileModel> GetData()
        {
            if (!File.Exists(path))
            {
                RewriteOldFile();
            }

            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<RecentFileModel>));
                    return serializer.Deserialize(fs) as List<RecentFileModel>;
                }
            }
            catch (Exception)
            {
                return new List<RecentFileModel>();
            }
        }

        /// <summary>
        /// The old file is left in place. A failed read of it is ignored and leaves no new file, so
        /// the copy is attempted again on the next GetData.
        /// </summary>
        private void RewriteOldFile()
        {
            //exe path
            if (!File.Exists(path))
            {
                string oldPath = AppDomain.CurrentDomain.BaseDirectory + @"\ostatniePliki.xml";
                if (File.Exists(oldPath))
                {
                    try
                    {
                        List<RecentFileModel> list = new List<RecentFileModel>();
                        using (FileStream fs = new FileStream(oldPath, FileMode.Open))
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(List<RecentFileModel>));
                            list = serializer.Deserialize(fs) as List<RecentFileModel>;
                        }

                        using (FileStream fs = new FileStream(path, FileMode.Create))
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(List<RecentFileModel>));
                            serializer.Serialize(fs, list);
                        }
                    }
                    catch (Exception)
                    { }
                }
            }
        }
    }
}
