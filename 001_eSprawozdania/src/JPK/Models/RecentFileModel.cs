/*
 * One recent-file entry serialized by RecentFileList; Type together with Extension groups entries.
 */
using System;

namespace JPK.Models
{
    [Serializable()]
    public class RecentFileModel
    {
        public string Extension { get; set; }
        public string Type { get; set; }
        public string Path { get; set; }
    }
}
